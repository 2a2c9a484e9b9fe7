// Replacement for MaterialDesignThemes (not served here): PackIcon, PackIconKind and the DataGrid text column.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf;

/// <summary>The icon names a menu or toolbar entry may give (the glyphs themselves are not shipped).</summary>
public enum PackIconKind
{
    None,
    FilePlusOutline,
    FolderOpenOutline,
    FolderRemoveOutline,
    ContentSave,
    ContentSaveAll,
    CloseBoxMultipleOutline,
    HomeOutline,
    InformationOutline,
    CogOutline,
    Translate,
    CloudUploadOutline,
    CloudDownloadOutline,
    MonitorDashboard,
    DatabaseRefresh,
    ExitToApp,
}

/// <summary>A 16x16 icon of the given kind, drawn as a blank placeholder.</summary>
public class PackIcon : Control
{
    public static readonly DependencyProperty KindProperty = DependencyProperty.Register(nameof(Kind),
        typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(PackIconKind.None));

    static PackIcon()
    {
        WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
    }

    public PackIconKind Kind { get => (PackIconKind)GetValue(KindProperty); set => SetValue(KindProperty, value); }
}

public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn { }

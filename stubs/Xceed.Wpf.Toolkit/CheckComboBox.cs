// Replacement for Extended.Wpf.Toolkit (not served here): a combo box whose drop-down holds check boxes.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit;

/// <summary>A toggle showing Text (the selected items joined by the delimiter) that opens the item check boxes.</summary>
public class CheckComboBox : Primitives.Selector
{
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text),
        typeof(string), typeof(CheckComboBox), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(nameof(IsDropDownOpen),
        typeof(bool), typeof(CheckComboBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    private static readonly ControlTemplate DefaultTemplate = CreateTemplate();

    public CheckComboBox() => Template = DefaultTemplate;

    /// <summary>
    /// Delimiter is a plain property in this stub, so it cannot be bound or styled, unlike the
    /// toolkit, where it is a dependency property.
    /// </summary>
    public string Delimiter { get; set; } = ",";

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

    public bool IsDropDownOpen { get => (bool)GetValue(IsDropDownOpenProperty); set => SetValue(IsDropDownOpenProperty, value); }

    protected override void OnSelectionChanged() => Text = string.Join(Delimiter, SelectedItems.Cast<object>());

    private static ControlTemplate CreateTemplate()
    {
        Binding Parent(DependencyProperty property) =>
            new(property.Name) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay };

        var toggle = new FrameworkElementFactory(typeof(ToggleButton));
        toggle.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
        toggle.SetBinding(ContentControl.ContentProperty, new Binding(TextProperty.Name) { RelativeSource = RelativeSource.TemplatedParent });
        toggle.SetBinding(ToggleButton.IsCheckedProperty, Parent(IsDropDownOpenProperty));

        var items = new FrameworkElementFactory(typeof(ItemsPresenter));
        var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
        scroll.SetValue(FrameworkElement.MaxHeightProperty, 300.0);
        scroll.AppendChild(items);
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.BackgroundProperty, Brushes.White);
        border.SetValue(Border.BorderBrushProperty, Brushes.Gray);
        border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
        border.AppendChild(scroll);
        var popup = new FrameworkElementFactory(typeof(Popup));
        popup.SetValue(Popup.StaysOpenProperty, false);
        popup.SetBinding(Popup.IsOpenProperty, Parent(IsDropDownOpenProperty));
        popup.AppendChild(border);

        var grid = new FrameworkElementFactory(typeof(Grid));
        grid.AppendChild(toggle);
        grid.AppendChild(popup);
        return new ControlTemplate(typeof(CheckComboBox)) { VisualTree = grid };
    }
}

// Replacement for Dirkster.AvalonDock (not served here): the tab of one document or tool, which the container style binds.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using AvalonDock.Layout;

namespace AvalonDock.Controls;

/// <summary>
/// Its DataContext is itself, so a container style binds as {Binding Model.X}. Title, IconSource and (for
/// documents) a close button make the tab header; ContentId is copied to the layout element;
/// IsActive true makes its view model the manager's ActiveContent.
/// </summary>
public class LayoutItem : TabItem
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title),
        typeof(string), typeof(LayoutItem), new PropertyMetadata(null, (d, e) => ((LayoutItem)d).LayoutElement.Title = (string)e.NewValue));

    public static readonly DependencyProperty ContentIdProperty = DependencyProperty.Register(nameof(ContentId),
        typeof(string), typeof(LayoutItem), new PropertyMetadata(null, (d, e) => ((LayoutItem)d).LayoutElement.ContentId = (string)e.NewValue));

    public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register(nameof(IconSource),
        typeof(ImageSource), typeof(LayoutItem));

    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive),
        typeof(bool), typeof(LayoutItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, e) => ((LayoutItem)d).OnIsActiveChanged((bool)e.NewValue)));

    private readonly DockingManager manager;

    internal LayoutItem(DockingManager manager, LayoutContent element, bool isDocument)
    {
        this.manager = manager;
        LayoutElement = element;
        Model = element.Content;
        Content = element.Content;
        DataContext = this;
        var header = new StackPanel { Orientation = Orientation.Horizontal };
        var icon = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0) };
        icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconSource)) { Source = this });
        var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        title.SetBinding(TextBlock.TextProperty, new Binding(nameof(Title)) { Source = this });
        header.Children.Add(icon);
        header.Children.Add(title);
        if (isDocument)
        {
            // The close button calls the manager directly, and this item has no CloseCommand;
            // AvalonDock's LayoutItem exposes a CloseCommand that a container style can bind or
            // replace.
            var close = new Button { Content = "×", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0) };
            close.Click += (_, _) => manager.Close(this);
            header.Children.Add(close);
        }
        Header = header;
    }

    public LayoutContent LayoutElement { get; }

    public object Model { get; }

    public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

    public string ContentId { get => (string)GetValue(ContentIdProperty); set => SetValue(ContentIdProperty, value); }

    public ImageSource IconSource { get => (ImageSource)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }

    public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }

    private void OnIsActiveChanged(bool isActive)
    {
        if (isActive)
        {
            SetCurrentValue(IsSelectedProperty, true);
            // Only a document's view model becomes the manager's ActiveContent here; in
            // AvalonDock, activating a tool's item makes its content the active content too.
            if (LayoutElement is LayoutDocument)
            {
                manager.ActiveContent = Model;
            }
        }
    }
}

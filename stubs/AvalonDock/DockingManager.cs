// Replacement for Dirkster.AvalonDock (not served here): a plain docking manager, tools on the left and documents as tabs.
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AvalonDock.Controls;
using AvalonDock.Layout;
using AvalonDock.Themes;

namespace AvalonDock;

/// <summary>
/// Shows one tab per item of AnchorablesSource (left) and of DocumentsSource (right), following the
/// collections' changes. Each tab is a LayoutItem styled by LayoutItemContainerStyle whose content (the
/// view model) is shown through LayoutItemTemplate. ActiveContent is the view model of the selected
/// document, both ways. A document's close button raises DocumentClosing; unless cancelled, the view
/// model is removed from DocumentsSource (when it is a list) and its tab goes.
/// </summary>
public class DockingManager : FrameworkElement
{
    public static readonly DependencyProperty DocumentsSourceProperty = DependencyProperty.Register(nameof(DocumentsSource),
        typeof(IEnumerable), typeof(DockingManager), new PropertyMetadata(null, (d, e) => ((DockingManager)d).OnSourceChanged(e, true)));

    public static readonly DependencyProperty AnchorablesSourceProperty = DependencyProperty.Register(nameof(AnchorablesSource),
        typeof(IEnumerable), typeof(DockingManager), new PropertyMetadata(null, (d, e) => ((DockingManager)d).OnSourceChanged(e, false)));

    public static readonly DependencyProperty ActiveContentProperty = DependencyProperty.Register(nameof(ActiveContent),
        typeof(object), typeof(DockingManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
            (d, e) => ((DockingManager)d).OnActiveContentChanged()));

    /// <summary>
    /// Theme is only stored and nothing reads it; AvalonDock loads the theme's resources and
    /// restyles the whole manager from them.
    /// </summary>
    public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register(nameof(Theme),
        typeof(Theme), typeof(DockingManager));

    public static readonly DependencyProperty LayoutItemTemplateProperty = DependencyProperty.Register(nameof(LayoutItemTemplate),
        typeof(DataTemplate), typeof(DockingManager), new PropertyMetadata(null, (d, _) => ((DockingManager)d).Restyle()));

    public static readonly DependencyProperty LayoutItemContainerStyleProperty = DependencyProperty.Register(nameof(LayoutItemContainerStyle),
        typeof(Style), typeof(DockingManager), new PropertyMetadata(null, (d, _) => ((DockingManager)d).Restyle()));

    private readonly Grid root = new();
    private readonly TabControl anchorables = new() { TabStripPlacement = Dock.Bottom };
    private readonly TabControl documents = new();

    public DockingManager()
    {
        // The layout is fixed here, with a 250-pixel tool column, a splitter and a document
        // column. Panes cannot be dragged, floated, auto-hidden or saved, all of which AvalonDock
        // supports.
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        root.ColumnDefinitions.Add(new ColumnDefinition());
        var splitter = new GridSplitter { Width = 4, HorizontalAlignment = HorizontalAlignment.Stretch };
        Grid.SetColumn(splitter, 1);
        Grid.SetColumn(documents, 2);
        root.Children.Add(anchorables);
        root.Children.Add(splitter);
        root.Children.Add(documents);
        AddVisualChild(root);
        AddLogicalChild(root);
        // Only the document tabs feed ActiveContent, so selecting a tool tab leaves it unchanged;
        // in AvalonDock, activating a tool also sets ActiveContent.
        documents.SelectionChanged += (_, e) =>
        {
            if (e.OriginalSource == documents)
            {
                ActiveContent = (documents.SelectedItem as LayoutItem)?.Model;
            }
        };
    }

    public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

    /// <summary>No tool can be closed in this plain manager, so this never fires and keeps no handler.</summary>
    public event EventHandler<AnchorableClosedEventArgs> AnchorableClosed { add { } remove { } }

    public IEnumerable DocumentsSource { get => (IEnumerable)GetValue(DocumentsSourceProperty); set => SetValue(DocumentsSourceProperty, value); }

    public IEnumerable AnchorablesSource { get => (IEnumerable)GetValue(AnchorablesSourceProperty); set => SetValue(AnchorablesSourceProperty, value); }

    public object ActiveContent { get => GetValue(ActiveContentProperty); set => SetValue(ActiveContentProperty, value); }

    public Theme Theme { get => (Theme)GetValue(ThemeProperty); set => SetValue(ThemeProperty, value); }

    public DataTemplate LayoutItemTemplate { get => (DataTemplate)GetValue(LayoutItemTemplateProperty); set => SetValue(LayoutItemTemplateProperty, value); }

    public Style LayoutItemContainerStyle { get => (Style)GetValue(LayoutItemContainerStyleProperty); set => SetValue(LayoutItemContainerStyleProperty, value); }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => root;

    protected override IEnumerator LogicalChildren => new object[] { root }.GetEnumerator();

    protected override Size MeasureOverride(Size availableSize)
    {
        root.Measure(availableSize);
        return root.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        root.Arrange(new Rect(finalSize));
        return finalSize;
    }

    private void OnSourceChanged(DependencyPropertyChangedEventArgs e, bool isDocuments)
    {
        NotifyCollectionChangedEventHandler handler = isDocuments ? OnDocumentsChanged : OnAnchorablesChanged;
        if (e.OldValue is INotifyCollectionChanged oldSource)
        {
            oldSource.CollectionChanged -= handler;
        }
        if (e.NewValue is INotifyCollectionChanged newSource)
        {
            newSource.CollectionChanged += handler;
        }
        handler(this, null);
    }

    private void OnDocumentsChanged(object sender, NotifyCollectionChangedEventArgs e) => Sync(documents, DocumentsSource, true);

    private void OnAnchorablesChanged(object sender, NotifyCollectionChangedEventArgs e) => Sync(anchorables, AnchorablesSource, false);

    /// <summary>Keeps one tab per view model, in the source's order, reusing the tabs of the ones still there.</summary>
    private void Sync(TabControl tabs, IEnumerable source, bool isDocuments)
    {
        var models = source?.Cast<object>().ToList() ?? [];
        foreach (var item in tabs.Items.Cast<LayoutItem>().Where(x => !models.Contains(x.Model)).ToList())
        {
            tabs.Items.Remove(item);
        }
        for (int i = 0; i < models.Count; i++)
        {
            var item = tabs.Items.Cast<LayoutItem>().FirstOrDefault(x => Equals(x.Model, models[i]));
            if (item == null)
            {
                LayoutContent element = isDocuments ? new LayoutDocument() : new LayoutAnchorable();
                element.Content = models[i];
                item = new LayoutItem(this, element, isDocuments) { Style = LayoutItemContainerStyle, ContentTemplate = LayoutItemTemplate };
                tabs.Items.Insert(i, item);
            }
            else if (tabs.Items.IndexOf(item) != i)
            {
                tabs.Items.Remove(item);
                tabs.Items.Insert(i, item);
            }
        }
        OnActiveContentChanged();
    }

    private void Restyle()
    {
        foreach (var item in documents.Items.Cast<LayoutItem>().Concat(anchorables.Items.Cast<LayoutItem>()))
        {
            item.Style = LayoutItemContainerStyle;
            item.ContentTemplate = LayoutItemTemplate;
        }
    }

    private void OnActiveContentChanged()
    {
        foreach (var item in documents.Items.Cast<LayoutItem>().Concat(anchorables.Items.Cast<LayoutItem>()))
        {
            bool active = ActiveContent != null && Equals(item.Model, ActiveContent);
            // SetCurrentValue keeps the item style's two-way bindings to the model.
            item.SetCurrentValue(LayoutItem.IsActiveProperty, active);
            if (active)
            {
                item.SetCurrentValue(TabItem.IsSelectedProperty, true);
            }
        }
    }

    /// <summary>
    /// Closing raises DocumentClosing but no DocumentClosed afterwards, unlike AvalonDock, which
    /// raises both events around removing the document.
    /// </summary>
    internal void Close(LayoutItem item)
    {
        var args = new DocumentClosingEventArgs((LayoutDocument)item.LayoutElement);
        DocumentClosing?.Invoke(this, args);
        if (args.Cancel)
        {
            return;
        }
        if (DocumentsSource is IList list && list.Contains(item.Model))
        {
            list.Remove(item.Model);
        }
        documents.Items.Remove(item);
    }
}

// Replacement for Extended.Wpf.Toolkit (not served here): a multi-selector whose items are check boxes.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Primitives")]

namespace Xceed.Wpf.Toolkit.Primitives;

public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

public class ItemSelectionChangedEventArgs(RoutedEvent routedEvent, object source, object item, bool isSelected)
    : RoutedEventArgs(routedEvent, source)
{
    public object Item { get; } = item;
    public bool IsSelected { get; } = isSelected;
}

/// <summary>
/// SelectorItem is a CheckBox in this stub, with no IsSelected property, unlike the toolkit, whose
/// SelectorItem is a content control with an IsSelected property.
/// </summary>
public class SelectorItem : CheckBox { }

/// <summary>
/// Shows each item as a check box, checked while the item is in SelectedItems: the bound
/// SelectedItemsOverride list when there is one (checking edits that list), else an own list.
/// Checking or unchecking an item raises ItemSelectionChanged.
/// </summary>
public class Selector : ItemsControl
{
    public static readonly DependencyProperty SelectedItemsOverrideProperty = DependencyProperty.Register(nameof(SelectedItemsOverride),
        typeof(IList), typeof(Selector), new PropertyMetadata(null, (d, e) => ((Selector)d).OnSelectedItemsOverrideChanged(e)));

    public static readonly RoutedEvent ItemSelectionChangedEvent = EventManager.RegisterRoutedEvent(nameof(ItemSelectionChanged),
        RoutingStrategy.Bubble, typeof(ItemSelectionChangedEventHandler), typeof(Selector));

    private readonly IList ownSelection = new ObservableCollection<object>();
    private bool refreshing;

    public Selector()
    {
        AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnItemToggled));
        AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnItemToggled));
    }

    public event ItemSelectionChangedEventHandler ItemSelectionChanged
    {
        add => AddHandler(ItemSelectionChangedEvent, value);
        remove => RemoveHandler(ItemSelectionChangedEvent, value);
    }

    public IList SelectedItemsOverride { get => (IList)GetValue(SelectedItemsOverrideProperty); set => SetValue(SelectedItemsOverrideProperty, value); }

    public IList SelectedItems => SelectedItemsOverride ?? ownSelection;

    protected override DependencyObject GetContainerForItemOverride() => new SelectorItem();

    protected override bool IsItemItsOwnContainerOverride(object item) => item is SelectorItem;

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);
        refreshing = true;
        ((SelectorItem)element).IsChecked = SelectedItems.Contains(item);
        refreshing = false;
    }

    /// <summary>Called after the selection changed, from either side.</summary>
    protected virtual void OnSelectionChanged() { }

    private void OnSelectedItemsOverrideChanged(DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is INotifyCollectionChanged oldList)
        {
            oldList.CollectionChanged -= OnSelectedItemsChanged;
        }
        if (e.NewValue is INotifyCollectionChanged newList)
        {
            newList.CollectionChanged += OnSelectedItemsChanged;
        }
        OnSelectedItemsChanged(null, null);
    }

    private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        refreshing = true;
        foreach (var item in Items)
        {
            if (ItemContainerGenerator.ContainerFromItem(item) is SelectorItem container)
            {
                container.IsChecked = SelectedItems.Contains(item);
            }
        }
        refreshing = false;
        OnSelectionChanged();
    }

    private void OnItemToggled(object sender, RoutedEventArgs e)
    {
        if (refreshing || e.OriginalSource is not SelectorItem container)
        {
            return;
        }
        var item = ItemContainerGenerator.ItemFromContainer(container);
        bool isSelected = container.IsChecked == true;
        refreshing = true;
        if (isSelected && !SelectedItems.Contains(item))
        {
            SelectedItems.Add(item);
        }
        else if (!isSelected)
        {
            SelectedItems.Remove(item);
        }
        refreshing = false;
        OnSelectionChanged();
        RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, isSelected));
    }
}

// Replacement for Prism.Wpf (not served here): named regions that receive the views registered with them.
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Navigation.Regions;

public interface IRegionManager
{
    IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
}

public static class RegionManagerExtensions
{
    public static IRegionManager RegisterViewWithRegion<T>(this IRegionManager regionManager, string regionName) =>
        regionManager.RegisterViewWithRegion(regionName, typeof(T));
}

/// <summary>
/// An element becomes the region of its RegionName. A view registered with a region is resolved from the
/// container and put in it at once if the region exists, else when an element takes that name: a
/// ContentControl shows it as its content, an ItemsControl adds it to its items.
/// </summary>
public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    private static readonly Dictionary<string, DependencyObject> regions = new();
    private static readonly Dictionary<string, List<Type>> registeredViews = new();

    public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

    private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is string name)
        {
            regions[name] = element;
            foreach (var viewType in registeredViews.GetValueOrDefault(name) ?? [])
            {
                AddView(element, viewType);
            }
        }
    }

    public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
    {
        if (!registeredViews.TryGetValue(regionName, out var views))
        {
            registeredViews[regionName] = views = new();
        }
        views.Add(viewType);
        if (regions.TryGetValue(regionName, out var region))
        {
            AddView(region, viewType);
        }
        return this;
    }

    private static void AddView(DependencyObject region, Type viewType)
    {
        var view = ContainerLocator.Container.Resolve(viewType);
        MvvmHelpers.AutowireViewModel(view);
        switch (region)
        {
            case ContentControl contentControl:
                contentControl.Content = view;
                break;
            case ItemsControl itemsControl:
                itemsControl.Items.Add(view);
                break;
            default:
                throw new InvalidOperationException($"A region must be a ContentControl or an ItemsControl, not {region.GetType()}.");
        }
    }
}

// Replacement for Prism.Wpf (not served here): the application class that runs the start sequence.
using System.Windows;
using System.Windows.Markup;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Navigation.Regions")]

namespace Prism;

/// <summary>
/// OnStartup: ConfigureViewModelLocator, then the container (CreateContainerExtension), the region
/// manager, RegisterTypes, CreateShell (its view model wired when it has none), the shell becomes the
/// main window, and OnInitialized shows it.
/// </summary>
public abstract class PrismApplicationBase : Application
{
    private IContainerExtension containerExtension;

    public IContainerProvider Container => containerExtension;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        ConfigureViewModelLocator();
        Initialize();
        OnInitialized();
    }

    /// <summary>View models found by the locator are built by the container.</summary>
    protected virtual void ConfigureViewModelLocator() =>
        ViewModelLocationProvider.SetDefaultViewModelFactory((_, type) => Container.Resolve(type));

    protected virtual void Initialize()
    {
        ContainerLocator.SetContainerExtension(CreateContainerExtension());
        containerExtension = ContainerLocator.Current;
        RegisterRequiredTypes(containerExtension);
        RegisterTypes(containerExtension);
        var shell = CreateShell();
        if (shell != null)
        {
            MvvmHelpers.AutowireViewModel(shell);
            InitializeShell(shell);
        }
    }

    protected abstract IContainerExtension CreateContainerExtension();

    protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry) =>
        containerRegistry.RegisterSingleton(typeof(IRegionManager), typeof(RegionManager));

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected abstract Window CreateShell();

    protected virtual void InitializeShell(Window shell) => MainWindow = shell;

    protected virtual void OnInitialized() => MainWindow?.Show();
}

internal static class MvvmHelpers
{
    /// <summary>A view without a DataContext gets the view model that the locator finds, if any.</summary>
    public static void AutowireViewModel(object view)
    {
        if (view is FrameworkElement { DataContext: null } element)
        {
            ViewModelLocationProvider.AutoWireViewModelChanged(element, (v, vm) => ((FrameworkElement)v).DataContext = vm);
        }
    }
}

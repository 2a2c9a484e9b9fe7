// Replacement for Prism.Core (not served here): BindableBase and the view-model locator.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm;

public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Stores the value and raises PropertyChanged, unless the value is equal to the stored one.</summary>
    protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value))
        {
            return false;
        }
        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

/// <summary>
/// Finds a view's view model: first through the view resolver, then through the view-type resolver
/// (by default the naming convention X.Views.NameView -> X.ViewModels.NameViewModel in the view's
/// assembly), and creates it through the factory (by default Activator; the application sets the container).
/// </summary>
public static class ViewModelLocationProvider
{
    private static Func<object, Type> viewToViewModel = _ => null;
    private static Func<Type, Type> viewTypeToViewModel = viewType =>
    {
        var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
        return viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
    };
    private static Func<object, Type, object> factory = (_, type) => Activator.CreateInstance(type);

    public static void SetDefaultViewToViewModelTypeResolver(Func<object, Type> resolver) => viewToViewModel = resolver;

    public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type> resolver) => viewTypeToViewModel = resolver;

    public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory) => factory = viewModelFactory;

    public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallBack)
    {
        var viewModelType = viewToViewModel(view) ?? viewTypeToViewModel(view.GetType());
        if (viewModelType != null)
        {
            setDataContextCallBack(view, factory(view, viewModelType));
        }
    }
}

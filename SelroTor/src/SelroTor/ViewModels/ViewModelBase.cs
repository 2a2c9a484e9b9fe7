using CommunityToolkit.Mvvm.ComponentModel;
using DryIoc;
using XvisualCommon.Language;
using XvisualCommon.Misc;

namespace SelroTor.ViewModels;

/// <summary>
/// Base of the view models: change notification, and the texts of one language dictionary read
/// through the indexer (the key itself while no dictionary is loaded).
/// </summary>
public abstract class ViewModelBase : ObservableObject
{
    private ILanguageDictionary _dictionary;

    protected void LoadResourceDictionary(string dictName)
    {
        _dictionary = IOCHelper.Container.Resolve<ILanguageManager>()[dictName];
    }

    public string this[string key] => _dictionary != null ? _dictionary[key] : key;
}

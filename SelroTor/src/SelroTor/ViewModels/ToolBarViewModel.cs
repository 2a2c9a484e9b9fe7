/*
 * Builds the toolbar once, because it is a singleton, from the embedded "ToolBarConfig.json". Each
 * top-level item gets its command and a translated title; child items are left untouched.
 */
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using System.Collections.Generic;
using XvisualCommon.Commands;
using XvisualCommon.Language;
using Scada.Extension;
using System.Collections.ObjectModel;
using DryIoc;
using MoreLinq;

namespace SelroTor.ViewModels;

[RegisterAsService(Lifetime.Singleton)]
public class ToolBarViewModel : ViewModelBase
{
    public ObservableCollection<MenuItemViewModel> MenuItems { get; } = new ObservableCollection<MenuItemViewModel>();

    public ToolBarViewModel(ICommandCenter commandsCenter, IContainer container)
    {
        var toolBarMenuData = ResourceReader.ReadEmbeddedResourceAsJson<List<MenuItemViewModel>>("ToolBarConfig.json");
        MenuItems.AddRange(toolBarMenuData);

        var defaultDic = container.Resolve<ILanguageDictionary>("SelroTor");
        //根菜单初始化时言语设置
        MenuItems.ForEach(x =>
        {
            if (!string.IsNullOrWhiteSpace(x.Key))
            {
                // Items of type "tool" get a tool command; every other item with a key goes
                // through GetOrDefaultCommand.
                x.Command = x.Type == "tool" ? commandsCenter.GetToolCommand(x.Key) : commandsCenter.GetOrDefaultCommand(x.Key);
            }
            // Items without a dictionary name use the default "SelroTor" dictionary.
            var dictionary = string.IsNullOrWhiteSpace(x.DictionaryName) ?
                defaultDic :
                container.Resolve<ILanguageDictionary>(x.DictionaryName);

            // The JSON title acts as the dictionary key and is replaced by the translated text, so
            // this mapping runs only once per item.
            x.Title = dictionary[x.Title];
        });
    }

}

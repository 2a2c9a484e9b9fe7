/*
 * Builds the top menu from the embedded "MenuConfig.json". It is transient, so each resolution
 * reads and translates a fresh copy. Unlike the toolbar, it walks the whole tree depth-first,
 * parent before children, and gives every node with a key its command and every node a translated
 * title.
 */
using DryIoc;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using XvisualCommon.AutoRegister;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Commands;
using XvisualCommon.Language;
using Scada.Extension;

namespace SelroTor.ViewModels;

[RegisterAsService(Lifetime.Transient)]
public class TopMenuViewModel: ViewModelBase
{
    public ObservableCollection<MenuItemViewModel> MenuItems { get; } = new ObservableCollection<MenuItemViewModel>();

    public TopMenuViewModel(ICommandCenter commandsCenter, IContainer container)
    {
        var topMenuData = ResourceReader.ReadEmbeddedResourceAsJson<List<MenuItemViewModel>>("MenuConfig.json");
        MenuItems.AddRange(topMenuData);

        var defaultDic = container.Resolve<ILanguageDictionary>("SelroTor");
        //根菜单初始化时言语设置
        TraverseMenuItems(MenuItems, x =>
        {
            if (!string.IsNullOrWhiteSpace(x.Key))
            {
                x.Command = x.Type == "tool" ? commandsCenter.GetToolCommand(x.Key) : commandsCenter.GetOrDefaultCommand(x.Key);
            }
            // Items without a dictionary name use the default "SelroTor" dictionary.
            var dictionary = string.IsNullOrWhiteSpace(x.DictionaryName) ?
                defaultDic :
                container.Resolve<ILanguageDictionary>(x.DictionaryName);

            // The JSON title is the lookup key and is overwritten with the translated text.
            x.Title = dictionary[x.Title];
        });
    }

    /// <summary>
    /// Visits each root in order and its whole subtree before moving on to the next root.
    /// </summary>
    static void TraverseMenuItems(IEnumerable<MenuItemViewModel> rootItems, Action<MenuItemViewModel> action)
    {
        foreach (var item in rootItems)
        {
            TraverseMenuItem(item, action);
        }
    }

    static void TraverseMenuItem(MenuItemViewModel node, Action<MenuItemViewModel> action)
    {
        action(node);
        // Guards nodes whose JSON sets "children" to null.
        if (node.Children != null)
        {
            foreach (var child in node.Children)
            {
                TraverseMenuItem(child, action); // 递归调用处理子节点
            }
        }
    }
}

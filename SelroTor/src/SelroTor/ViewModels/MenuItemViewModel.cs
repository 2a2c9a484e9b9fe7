/*
 * Describes one menu or toolbar entry as read from JSON: its title or dictionary key, icon,
 * command key and type, with nested children; Command is set at run time and is never serialized.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using XvisualCommon.Commands;

namespace SelroTor.ViewModels;

public class MenuItemViewModel
{
    [JsonPropertyName("children")]
    public List<MenuItemViewModel> Children { get; set; } = new List<MenuItemViewModel>();
    [JsonIgnore]
    public IXvisualCommand Command { get; set; }
    [JsonPropertyName("title")]
    public string Title { get; set; }
    [JsonPropertyName("dictionary")]
    public string DictionaryName { get; set; }
    [JsonPropertyName("icon")]
    public string Icon { get; set; }
    [JsonPropertyName("key")]
    public string Key { get; set; }
    [JsonPropertyName("type")]
    public string Type { get; set; }
}

using System.Reflection;
using System.Text.Json;
using SelroTor.ViewModels;
using XvisualCommon.AutoRegister.Attributes;
using Xunit;

namespace SelroTor.Tests.IDE
{
    /// <summary>
    /// The menu and toolbar that the IDE builds from its embedded configs (job 14): every key they
    /// name is the key of a command that the registration finds.
    /// </summary>
    public class MenuConfigTests
    {
        private static readonly Assembly ide = typeof(MenuItemViewModel).Assembly;

        private static IEnumerable<MenuItemViewModel> Items(string resource)
        {
            using Stream stream = ide.GetManifestResourceStream("SelroTor." + resource);
            var items = JsonSerializer.Deserialize<List<MenuItemViewModel>>(stream);
            return items.SelectMany(Flatten);

            static IEnumerable<MenuItemViewModel> Flatten(MenuItemViewModel item) =>
                new[] { item }.Concat((item.Children ?? []).SelectMany(Flatten));
        }

        private static HashSet<string> CommandKeys()
        {
            Type[] types;
            try
            {
                types = ide.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // The views need the desktop runtime; the commands do not.
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.Select(t => t.GetCustomAttribute<RegisterAsCommandAttribute>()?.Key).Where(k => k != null).ToHashSet();
        }

        [Theory]
        [InlineData("MenuConfig.json")]
        [InlineData("ToolBarConfig.json")]
        public void EveryKeyIsACommandKey(string resource)
        {
            var keys = Items(resource).Where(x => x.Key != null).Select(x => x.Key).ToList();

            Assert.NotEmpty(keys);
            Assert.Subset(CommandKeys(), keys.ToHashSet());
        }

        [Fact]
        public void MenuNamesEveryCommand()
        {
            Assert.Equal(CommandKeys(), Items("MenuConfig.json").Select(x => x.Key).Where(k => k != null).ToHashSet());
        }
    }
}

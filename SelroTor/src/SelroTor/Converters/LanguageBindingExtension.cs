/*
 * Markup extension that copies the given binding's Source and Path into a new OneWay binding and
 * returns what that binding provides for the target.
 */
using MaterialDesignThemes.Wpf;
using System.Windows.Data;
using System.Windows.Markup;

namespace SelroTor.Converters;


public class LanguageBindingExtension : MarkupExtension
{
    public Binding Binding { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return new Binding
        {
            Source = Binding.Source,
            Path = Binding.Path,
            Mode = BindingMode.OneWay,
        }.ProvideValue(serviceProvider);
    }
}

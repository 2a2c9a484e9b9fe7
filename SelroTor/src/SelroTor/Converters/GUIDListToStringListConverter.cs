using System.Globalization;
using System.Windows.Data;
using ScadaAdminPresentation.Models;

namespace SelroTor.Converters;

/// <summary>
/// Gives the names of the view nodes, the choices of a role's default page.
/// </summary>
public class GUIDListToStringListConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is IEnumerable<ViewNode> nodes ? nodes.Select(n => n.Name).ToList() : new List<string>();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}

/*
 * Joins a user's role names into one comma-separated text for display; the conversion is one-way,
 * so edits of the text never reach the bound roles.
 */
using System.Globalization;
using System.Windows.Data;

namespace SelroTor.Converters;

/// <summary>
/// Shows a user's role names as one text.
/// </summary>
public class RoleSelectItemsToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // For example, names Admin and Operator give "Admin, Operator"; null or any value that is
        // not a string sequence shows as empty.
        return value is IEnumerable<string> names ? string.Join(", ", names) : string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}

/*
 * Maps a selected page size to its label and back. The sizes 5, 10 and 20 get the shared
 * ItemAndPage suffix, 100000 becomes "All", and other values pass through unchanged.
 */
using System.Globalization;
using System.Windows.Data;

namespace SelroTor.Converters;

public class PageSizeSelectStrToIntConverter : IValueConverter
{
    /// <summary>
    /// Static, so one suffix is shared by every instance and by every binding that uses this
    /// converter. It is empty until assigned.
    /// </summary>
    public static string ItemAndPage = string.Empty;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must be a boxed int. Sizes other than 5, 10, 20 and 100000, including negative
        // ones, are returned as the original object.
        int pagesize = (int)value;
        if (pagesize >= 0)
        {
            if (pagesize == 5)
            {
                return "5"+ItemAndPage;
            }
            else if (pagesize == 10)
            {
                return "10" + ItemAndPage;
            }
            else if (pagesize == 20)
            {
                return "20" + ItemAndPage;
            }
            else if (pagesize == 100000)
            {
                return "All";
            }
        }
        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string label = value as string;
        // Labels are matched by substring in the order "5", "10", "20", then an exact "All". For
        // example, "10 items" gives 10, and any unmatched label falls back to 5.
        if (label.Contains("5"))
        {
            return 5;
        }
        else if (label.Contains("10"))
        {
            return 10;
        }
        else if (label.Contains("20"))
        {
            return 20;
        }
        else if (label.Equals("All"))
        {
            return 100000;
        }

        return 5;
    }
}

using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

namespace SelroTor.Converters;

/// <summary>
/// Any page size above 99999 is shown as "All"; ConvertBack maps "All" back to 100000, so 100000
/// round-trips.
/// </summary>
public class PageSizeIntToStrConverter : IValueConverter
{

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        ObservableCollection<int> intcollect = value as ObservableCollection<int>;
        List<string> strCollect = new List<string>();
        // Null or empty input gives an empty array rather than null.
        if (intcollect != null && intcollect.Count > 0)
        {
            foreach (int i in intcollect)
            {
                if (i > 99999)
                {
                    strCollect.Add("All");
                }
                else
                {
                    strCollect.Add(i.ToString());
                }
            }
        }
        return strCollect.ToArray();
    }

    /// <summary>
    /// A list or array of strings, such as Convert's own output, is converted; an
    /// ObservableCollection&lt;int&gt; is passed back unchanged, and entries that are not integers are dropped.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        ObservableCollection<int> intcollect = value as ObservableCollection<int>;
        IEnumerable<string> strCollect = value as IEnumerable<string>;
        if (strCollect != null)
        {
            intcollect = new ObservableCollection<int>();
            foreach (string s in strCollect)
            {
                if (s.Equals("All"))
                {
                    intcollect.Add(100000);
                }
                else
                {
                    int v = 0;
                    if (int.TryParse(s, out v))
                    {
                        intcollect.Add(v);
                    }
                }
            }
        }
        return intcollect;
    }
}

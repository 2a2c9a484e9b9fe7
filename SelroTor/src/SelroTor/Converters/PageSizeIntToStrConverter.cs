/*
 * Converts a collection of page sizes into display labels and back. Any size above 99999 is shown
 * as "All", and "All" converts back to 100000.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

namespace SelroTor.Converters;

public class PageSizeIntToStrConverter : IValueConverter
{

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // For example, [5, 10, 150000] gives ["5", "10", "All"]. A null, non-matching or empty
        // collection gives an empty array.
        ObservableCollection<int> pageSizes = value as ObservableCollection<int>;
        List<string> labels = new List<string>();
        if (pageSizes != null && pageSizes.Count > 0)
        {
            foreach (int pageSize in pageSizes)
            {
                if (pageSize > 99999)
                {
                    labels.Add("All");
                }
                else
                {
                    labels.Add(pageSize.ToString());
                }
            }
        }
        return labels.ToArray();
    }

    /// <summary>
    /// A list or array of strings, such as Convert's own output, is converted; an
    /// ObservableCollection&lt;int&gt; is passed back unchanged, and entries that are not integers are dropped.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        ObservableCollection<int> pageSizes = value as ObservableCollection<int>;
        IEnumerable<string> labels = value as IEnumerable<string>;
        if (labels != null)
        {
            pageSizes = new ObservableCollection<int>();
            foreach (string label in labels)
            {
                if (label.Equals("All"))
                {
                    // The sentinel 100000 is above the 99999 threshold, so it shows as "All"
                    // again. A source size of 150000 therefore returns as 100000.
                    pageSizes.Add(100000);
                }
                else
                {
                    int pageSize = 0;
                    if (int.TryParse(label, out pageSize))
                    {
                        pageSizes.Add(pageSize);
                    }
                }
            }
        }
        return pageSizes;
    }
}

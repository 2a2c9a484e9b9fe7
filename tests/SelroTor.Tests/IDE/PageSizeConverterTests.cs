/*
 * PageSizeIntToStrConverter shows page sizes as text and turns that text back into the same sizes,
 * with 100000 shown as "All".
 */
using System.Collections.ObjectModel;
using System.Globalization;
using SelroTor.Converters;
using Xunit;

namespace SelroTor.Tests.IDE
{
    /// <summary>Page size choices shown as text and read back.</summary>
    public class PageSizeConverterTests
    {
        [Fact]
        public void PageSizesComeBackFromTheirOwnText()
        {
            var converter = new PageSizeIntToStrConverter();
            ObservableCollection<int> sizes = [10, 20, 100000];

            object text = converter.Convert(sizes, null, null, CultureInfo.InvariantCulture);

            // 100000 becomes "All", and the other sizes become their digits.
            Assert.Equal(["10", "20", "All"], (string[])text);
            // "All" converts back to 100000, so the round trip gives back the original list.
            Assert.Equal(sizes, (ObservableCollection<int>)converter.ConvertBack(text, null, null, CultureInfo.InvariantCulture));
        }
    }
}

using System.Globalization;
using System.Windows.Data;

namespace XvisualControls.Extension
{
    /// <summary>
    /// Shows a password as mask characters: MaskLength of them (or one per character when
    /// MaskLength is not positive), and nothing for an empty password.
    /// </summary>
    public class PasswordMaskConverter : IValueConverter
    {
        public char MaskChar { get; set; } = '*';
        public int MaskLength { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            return string.IsNullOrEmpty(text) ? "" : new string(MaskChar, MaskLength > 0 ? MaskLength : text.Length);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}

/*
 * Value converter that turns an icon string from a binding into a visual. A name ending in ".png"
 * (in any case) is loaded from this assembly's embedded resources and wrapped in an Image. Any
 * other string is parsed as a Material Design PackIconKind. Null is returned for an empty string,
 * a missing resource or an unknown kind.
 */
using MaterialDesignThemes.Wpf;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SelroTor.Converters;


public class IconPathToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string? path = value as string;

        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        if (path?.ToLower().EndsWith(".png") == true)
        {
            // The path is appended to the resource prefix as given, so folders must use dots, e.g.
            // "Icons.run.png" becomes "SelroTor.Resources.Icons.run.png".
            var bitmap = LoadBitmapFromEmbeddedResource("SelroTor.Resources." + path);
            if (bitmap != null)
            {
                return new Image { Source = bitmap };
            }

            return null;
        }

        // 尝试将路径解析为PackIconKind枚举（如果是Material Design图标）
        if (Enum.TryParse(path, out PackIconKind kind))
        {
            return new PackIcon { Kind = kind };
        }

        return null;
    }

    /// <summary>
    /// One-way only: converting back always throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

    /// <summary>
    /// Returns null when the resource name is absent or the image cannot be decoded, because any
    /// exception is swallowed.
    /// </summary>
    public static BitmapImage LoadBitmapFromEmbeddedResource(string resourcePath)
    {
        try
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            assembly.GetFiles();
            using Stream stream = assembly.GetManifestResourceStream(resourcePath);
            if (stream == null) return null;

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = stream;
            // OnLoad reads the whole stream during EndInit, so the bitmap stays valid after the
            // using block disposes the stream. Freeze makes it shareable across threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }
        catch
        {
            return null;
        }
    }
}

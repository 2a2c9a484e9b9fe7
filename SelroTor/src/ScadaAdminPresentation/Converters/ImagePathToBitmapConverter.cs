using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ScadaAdminPresentation.Converters
{
    public class ImagePathToBitmapConverter : IValueConverter
    {
        /// <summary>
        /// Conversion is one-way; bindings that write back to the source get NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null for a non-string or blank value, for a path that is neither an existing
        /// file nor a pack URI, and for any load failure.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not string path || string.IsNullOrWhiteSpace(path))
                return null;

            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad; // 加载完成后释放文件句柄

                if (File.Exists(path))
                {
                    // 文件路径处理
                    string uri = new Uri(path, UriKind.Absolute).ToString();
                    // 避免缓存
                    string bustUri = $"{uri}?v={File.GetLastWriteTimeUtc(path).Ticks}";
                    // The query carries the file's last-write ticks, so an overwritten file gets a
                    // new URI and is read again instead of served from the image cache.
                    bitmap.UriSource = new Uri(bustUri);
                }
                else if (path.StartsWith("pack://application:", StringComparison.OrdinalIgnoreCase))
                {
                    // 嵌入资源路径
                    bitmap.UriSource = new Uri(path, UriKind.Absolute);
                }
                else
                {
                    return null;
                }

                bitmap.EndInit();
                bitmap.Freeze(); // 提升性能，线程安全
                return bitmap;
            }
            catch (Exception ex)
            {
                Console.WriteLine("加载图片失败：" + ex.Message);
                return null;
            }
        }
    }
}

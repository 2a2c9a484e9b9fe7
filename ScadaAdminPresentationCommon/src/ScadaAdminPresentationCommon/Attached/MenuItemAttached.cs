/*
 * Adds an IconSource attached string property that turns an image path into a MenuItem icon.
 * Setting it runs OnIconSourceChanged, which builds an Image from the path and assigns it, or
 * clears the icon when the path is null or empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ScadaAdminPresentationCommon.Attached
{
    public static class MenuItemAttached
    {
        public static readonly DependencyProperty IconSourceProperty =
        DependencyProperty.RegisterAttached(
            "IconSource",
            typeof(string),
            typeof(MenuItemAttached),
            new PropertyMetadata(null, OnIconSourceChanged));

        public static string GetIconSource(DependencyObject obj)
        {
            return (string)obj.GetValue(IconSourceProperty);
        }

        public static void SetIconSource(DependencyObject obj, string value)
        {
            obj.SetValue(IconSourceProperty, value);
        }

        private static void OnIconSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element other than a MenuItem the value is stored but has no visible effect.
            if (d is MenuItem menuItem)
            {
                var path = e.NewValue as string;

                if (!string.IsNullOrEmpty(path))
                {
                    var image = new Image
                    {
                        Source = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute))
                    };
                    menuItem.Icon = image;
                }
                else
                {
                    menuItem.Icon = null;
                }
            }
        }
    }
}

using System.IO;
using System.Windows;
using Microsoft.VisualBasic.FileIO;
using Scada.Admin.App.Extension;

namespace ScadaAdminPresentation.Extension
{
    public static class ViewExtension
    {
        /// <summary>
        /// Shows the view in a modal window, titled by the argument or else by its view model.
        /// </summary>
        public static bool? ShowDialog(this FrameworkElement view, string title = null) => view.ShowWindow(title);
    }

    public static class FileHelper
    {
        /// <summary>
        /// Sends the file to the recycle bin; false when that fails.
        /// </summary>
        public static bool TryDeleteToRecycleBin(FileInfo file)
        {
            try
            {
                FileSystem.DeleteFile(file.FullName, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

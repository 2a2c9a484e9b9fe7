using System.ComponentModel;

namespace XvisualCommon.Interfaces
{
    /// <summary>
    /// A document view model that may refuse to close; message says why.
    /// </summary>
    public interface ICloseGuard
    {
        (bool OK, string message) CanClose();
    }

    /// <summary>
    /// A document form whose tab title follows its Title.
    /// </summary>
    public interface IDocumentForm : INotifyPropertyChanged
    {
        string Title { get; }
    }

    /// <summary>
    /// Watches a folder of images and tells when its images change.
    /// </summary>
    public interface IImageAssetsManager
    {
        public class ImageAssetsChangedEventArgs : EventArgs
        {
            public ImageAssetsChangedEventArgs(IEnumerable<string> images)
            {
                Images = images;
            }

            /// <summary>Full paths of all the images now in the folder.</summary>
            public IEnumerable<string> Images { get; }
        }

        event EventHandler<ImageAssetsChangedEventArgs> ImagesChanged;

        /// <summary>Full paths of the images in the watched folder.</summary>
        IEnumerable<string> Images { get; }

        /// <summary>Image file patterns for a file dialog's description, e.g. "*.png, *.jpg".</summary>
        string ExtsDesc { get; }

        /// <summary>Image file patterns for a file dialog's filter, e.g. "*.png;*.jpg".</summary>
        string ExtsFilter { get; }

        /// <summary>Watches the folder and raises ImagesChanged with its images at once.</summary>
        void StartWatch(string folder);

        void StopWatch();
    }
}

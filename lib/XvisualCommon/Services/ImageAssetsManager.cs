/*
 * Keeps at most one FileSystemWatcher on a folder and reports its image files, picked by
 * extension. StartWatch replaces any earlier watcher under the lock, then raises ImagesChanged at
 * once. Each later watcher event that touches an image raises it again, with a fresh listing read
 * from disk. Images reads the folder anew on each call. StopWatch disposes the watcher and clears
 * the folder, after which Images is empty.
 */
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Interfaces;

namespace XvisualCommon.Services
{
    /// <summary>
    /// Watches the project's images folder; every change of an image file raises ImagesChanged
    /// with all the images then in the folder. Events come on a worker thread.
    /// </summary>
    [RegisterAsService(Lifetime.Singleton, typeof(IImageAssetsManager))]
    public class ImageAssetsManager : IImageAssetsManager
    {
        /// <summary>
        /// Compared without regard to case, so "A.PNG" counts; this order is also the order of the
        /// patterns in ExtsDesc and ExtsFilter, e.g. "*.png, *.jpg, ...".
        /// </summary>
        private static readonly string[] Extensions = [".png", ".jpg", ".jpeg", ".gif", ".bmp", ".svg"];

        private readonly object _sync = new();
        private FileSystemWatcher _watcher;
        private string _folder;

        public event EventHandler<IImageAssetsManager.ImageAssetsChangedEventArgs> ImagesChanged;

        public IEnumerable<string> Images
        {
            get
            {
                // Read once, so the check and the listing use the same folder even if StopWatch
                // clears the field meanwhile.
                string folder = _folder;
                // A missing folder gives an empty list rather than an exception; ToList fixes the
                // result so handlers see one snapshot.
                return folder != null && Directory.Exists(folder)
                    ? Directory.EnumerateFiles(folder).Where(IsImage).Order(StringComparer.OrdinalIgnoreCase).ToList()
                    : [];
            }
        }

        public string ExtsDesc => string.Join(", ", Extensions.Select(x => "*" + x));

        public string ExtsFilter => string.Join(";", Extensions.Select(x => "*" + x));

        public void StartWatch(string folder)
        {
            lock (_sync)
            {
                // StopWatch takes the same lock; the owning thread may enter it again, so the
                // nested call does not block.
                StopWatch();
                _folder = folder;
                // A folder that does not exist makes the FileSystemWatcher constructor throw.
                _watcher = new FileSystemWatcher(folder)
                {
                    NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size
                };
                _watcher.Created += Folder_Changed;
                _watcher.Deleted += Folder_Changed;
                _watcher.Changed += Folder_Changed;
                _watcher.Renamed += Folder_Changed;
                _watcher.EnableRaisingEvents = true;
            }
            // Raised outside the lock, so handlers run without holding _sync.
            RaiseImagesChanged();
        }

        public void StopWatch()
        {
            lock (_sync)
            {
                _watcher?.Dispose();
                _watcher = null;
                _folder = null;
            }
        }

        private void Folder_Changed(object sender, FileSystemEventArgs e)
        {
            // Events from a watcher that has since been replaced are dropped. A rename counts when
            // either name is an image, so "a.png" renamed to "a.tmp" still removes the image from
            // the list.
            if (sender == _watcher && (IsImage(e.FullPath) || e is RenamedEventArgs r && IsImage(r.OldFullPath)))
                RaiseImagesChanged();
        }

        private void RaiseImagesChanged()
        {
            ImagesChanged?.Invoke(this, new IImageAssetsManager.ImageAssetsChangedEventArgs(Images));
        }

        /// <summary>
        /// GetExtension includes the dot, e.g. ".png"; a name with no extension gives "" and is not
        /// an image.
        /// </summary>
        private static bool IsImage(string path) => Extensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
    }
}

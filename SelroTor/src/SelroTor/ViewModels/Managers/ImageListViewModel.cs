/*
 * Shows the images in one folder, tracked through an image-assets manager, and lets the user add,
 * remove, rename and preview them. LoadImages sets the folder and starts the manager's watch. The
 * manager's ImagesChanged event is the only place NodeCollection gains or loses nodes. AddImages,
 * RemoveImages and renaming change only files on disk, and the list catches up when the event
 * fires. Checked nodes become SelectedItems, and the first of them drives the preview path and the
 * GIF flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32;
using MoreLinq;
using Scada.Admin.App.Extension;
using ScadaAdminPresentation.Extension;
using ScadaAdminPresentation.Models;
using ScadaAdminPresentation.ViewModels;
using ScadaAdminPresentation.ViewModels.Common;
using ScadaAdminPresentation.ViewModels.Interfaces;
using ScadaAdminPresentation.Views.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using XvisualCommon.AutoRegister.Attributes;
using XvisualCommon.Interfaces;

namespace SelroTor.ViewModels.Managers
{
    [RegisterAsService]
    public partial class ImageListViewModel : ViewModelBase, ICloseEventVM
    {
        /// <summary>
        /// Raises ImagesChanged with the full current list of image paths, and supplies the
        /// extension filter for the open-file dialog.
        /// </summary>
        private readonly IImageAssetsManager _manager;
        private readonly IMessenger _messenger;
        /// <summary>
        /// Rebuilt as a new list on every check change, so the change notification fires and the
        /// preview updates.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(RemoveImagesCommand))]
        private IList selectedItems;

        [ObservableProperty]
        private bool isGif;

        [ObservableProperty]
        private string previewImage = string.Empty;

        [ObservableProperty]
        private ObservableCollection<AssetsNode> nodeCollection = new();

        [ObservableProperty]
        private string previewUrl;

        /// <summary>
        /// Set by LoadImages; AddImages combines target paths with it, so LoadImages must run
        /// first.
        /// </summary>
        private string folderPath;

        [ObservableProperty]
        private bool batchMode;

        public ImageListViewModel(IImageAssetsManager manager,IMessenger messenger)
        {
            LoadResourceDictionary("ScadaAdminPresentation.ManagerTree.Assets");
            _manager = manager;
            _messenger = messenger;
            // Each change notification carries the whole file list, not a diff, and is merged by
            // _manager_ImagesChanged.
            _manager.ImagesChanged += _manager_ImagesChanged;
        }
        private void _manager_ImagesChanged(object sender, IImageAssetsManager.ImageAssetsChangedEventArgs e)
        {
            // Runs the merge on the UI thread so the bound collection is changed there.
            Application.Current.Dispatcher.Invoke(() =>
            {
                List<FileInfo> fileInfos = e.Images.Select(x => new FileInfo(x)).ToList();
                Dictionary<string,AssetsNode> sourceNodeInfos = NodeCollection.ToDictionary(d => d.FileInfo.FullName,d => d);

                var toRemove = new List<AssetsNode>();
                foreach (var node in NodeCollection)
                {
                    // Drops nodes whose full path is no longer reported by the manager.
                    if (fileInfos.All(newImage => newImage.FullName != node.FileInfo.FullName))
                    {
                        toRemove.Add(node);
                    }
                }
                foreach (var node in toRemove)
                {
                    NodeCollection.Remove(node);
                }

                var newItems = new List<AssetsNode>();

                foreach (var fileInfo in fileInfos)
                {
                    // Reuses the existing node for a known path so its checked state survives; for
                    // example, a checked a.png stays checked after another file is added.
                    if (sourceNodeInfos.TryGetValue(fileInfo.FullName,out var existingNode))
                    {
                        existingNode.FileInfo = fileInfo;
                        existingNode.Title = fileInfo.Name;
                        newItems.Add(existingNode);
                        continue;
                    }

                    newItems.Add(new AssetsNode(fileInfo));
                }
                // Rebuilding in one pass makes the list follow the order of e.Images.
                NodeCollection.Clear();
                NodeCollection.AddRange(newItems);
            });
        }

        public void LoadImages(string path)
        {

            folderPath = path;
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            _manager.StartWatch(folderPath);

        }

        public void ClearImages()
        {
            _manager.StopWatch();
        }

        [RelayCommand]
        private void ItemIsCheckedChanegd()
        {
            // Assigning a fresh list raises OnSelectedItemsChanged and refreshes RemoveImages'
            // CanExecute.
            SelectedItems = NodeCollection.Where(x => x.IsChecked).ToList();
        }
        
        [RelayCommand]
        private void SelectAll()
        {
            NodeCollection.ForEach(x => x.IsChecked = true);
            ItemIsCheckedChanegd();
        }

        [RelayCommand]
        private void UnSelectAll()
        {
            NodeCollection.ForEach(x => x.IsChecked = false);
            ItemIsCheckedChanegd();
        }

        [RelayCommand]
        private void AddImages()
        {
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Multiselect = true,
                Filter = $"Image Files ({_manager.ExtsDesc})|{_manager.ExtsFilter}"
            };

            bool? dialogResult = dialog.ShowDialog();

            if (dialogResult == false)
            {
                return;
            }

            // The Select is deferred, so each enumeration builds new FileInfo pairs, and
            // target.Exists below reflects the disk at copy time.
            var fileInfos = dialog.FileNames.Select(CreateFileInfoPair);

            // If any chosen file exceeds 20 MB, the whole batch is rejected, not just the large
            // files.
            var sizeLargeFileList = fileInfos.Select(x => x.source)
                .Where(f => f.Length > 20971520).ToList(); // 值大于 20 MB;
            if (sizeLargeFileList.Any())
            {

                DialogHelper.ShowInfo(string.Format(this["FileTooLargeTips"], sizeLargeFileList.Count), this["FileTooLargeTitle"], this["BtnBack"]);
                return;
            }

            var targetFiles = fileInfos.Select(x => x.target);

            //文件名判重
            var duplicateNames = NodeCollection.Select(x => x.FileInfo.FullName.ToLower())
                .Intersect(targetFiles.Select(x => x.FullName.ToLower()));

            // Stays true when nothing is duplicated. Yes overwrites, No skips existing targets,
            // and Cancel aborts.
            bool? overwrite = true;
            if (duplicateNames.Any())
            {
                overwrite = DialogHelper.ShowYesNoCancel(
                    string.Format(this["OverWriteTips"], duplicateNames.Count()), this["OverWriteTitle"]);

                if (overwrite == null)
                {
                    return;
                }
            }

            foreach (var (source, target) in fileInfos)
            {
                // This checks the disk, so a target that exists but is not listed also follows the
                // overwrite choice; with no listed duplicates it is deleted and replaced.
                if (target.Exists)
                {

                    //覆盖
                    if (overwrite == true)
                    {
                        target.Delete();
                    }
                    else if (overwrite == false)
                    {
                        continue;
                    }
                }
                // The copy does not overwrite, so a target that still exists must have been
                // deleted just above. The new node appears later through the manager's event.
                source.CopyTo(target.FullName);
            }
        }

        private (FileInfo source, FileInfo target) CreateFileInfoPair(string path)
        {
            var fileInfo = new FileInfo(path);
            // Keeps the source name inside the watched folder, for example C:\x\a.png becomes
            // folderPath\a.png.
            var target = new FileInfo(System.IO.Path.Combine(folderPath, fileInfo.Name));
            return (fileInfo, target);
        }

        private bool HasSelected => SelectedItems is not null && SelectedItems.Count > 0;

        [RelayCommand]
        internal void RemoveImages(AssetsNode node)
        {
            try
            {
                List<AssetsNode> removeNodes = new() { node };
                // A null node means the command came without a parameter, so every checked node is
                // removed.
                if (node is null)
                {
                    removeNodes = SelectedItems?.Cast<AssetsNode>()?.ToList();
                }
                if (DialogHelper.ShowConfrim(string.Format(this["RemoveImagesTitle"], removeNodes.Count),
                    this["BtnRemoveImages"], this["Confrim"], this["Cancel"]))
                {
                    // Clearing the selection sets PreviewUrl to null before the files go.
                    SelectedItems = null;
                    foreach (var item in removeNodes)
                    {
                        // Sends each file to the recycle bin; any exception is swallowed by the
                        // catch below.
                        FileHelper.TryDeleteToRecycleBin(item.FileInfo);
                    }
                }
            }
            catch { }
        }

        [RelayCommand]
        internal void OpenRenameDialog(AssetsNode node = null)
        {
            // Without a parameter, renames the first checked node.
            var source = node ?? selectedItems?.Cast<AssetsNode>()?.FirstOrDefault();

            if (source is null)
            {
                return;
            }
            var model = new FileRenameDialogViewModel(source.FileInfo)
            {
                BeforeRename = () =>
                {
                    // Clears the selection, and so the preview path, before the file is renamed.
                    SelectedItems = null;
                }
            };
            var view = new FileRenameDialogView
            {
                DataContext = model,
            };
            view.ShowDialog(this["BtnRename"]);
        }

        public event EventHandler CloseEvent;
        [RelayCommand]
        private void Close()
        {
            CloseEvent?.Invoke(this, EventArgs.Empty);
        }

        partial void OnSelectedItemsChanged(IList value)
        {
            // Only the first selected node is previewed.
            var source = value?.Cast<AssetsNode>()?.FirstOrDefault();
            if (source is null)
            {
                IsGif = false;
                PreviewUrl = null;
            }
            else
            {
                PreviewUrl = source.FileInfo?.FullName;
                // The extension is compared in lower case, so .GIF also counts as a GIF.
                IsGif = source.FileInfo?.Extension?.ToLower() == ".gif";
            }
        }

        partial void OnBatchModeChanged(bool value)
        {
            // Turning batch mode on or off unchecks every node, and UnSelectAll then empties
            // SelectedItems.
            NodeCollection.ForEach(x => x.IsChecked = false);

            UnSelectAll();

        }
    }
}

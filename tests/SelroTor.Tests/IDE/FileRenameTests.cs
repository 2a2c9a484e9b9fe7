/*
 * Renames tank.png in a fresh temporary folder through FileRenameDialogViewModel. valve.png
 * already exists there, so "valve" is a taken name. The rename command's CanExecute decides
 * whether a name is accepted. An accepted rename calls BeforeRename, moves the file to the new
 * name with .png kept, and raises CloseEvent. A refused name leaves tank.png in place.
 */
using ScadaAdminPresentation.ViewModels.Common;
using Xunit;

namespace SelroTor.Tests.IDE
{
    /// <summary>
    /// Renaming an image of the assets manager (job 20): the new name keeps the extension, and a
    /// blank, invalid or taken name is refused.
    /// </summary>
    public sealed class FileRenameTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each case, so each case gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly DirectoryInfo dir = Directory.CreateTempSubdirectory("SelroTorIde");

        /// <summary>
        /// Puts the shared container, with the language dictionaries, in place for the dialog.
        /// </summary>
        public FileRenameTests() => IdeHost.Start();

        public void Dispose() => dir.Delete(true);

        [Theory]
        [InlineData("pump", true)]
        [InlineData(" ", false)]
        [InlineData("a/b", false)]
        [InlineData("valve", false)]
        public void RenameKeepsTheExtensionAndRefusesBadNames(string name, bool renamed)
        {
            var file = new FileInfo(Path.Combine(dir.FullName, "tank.png"));
            File.WriteAllText(file.FullName, "");
            // Makes "valve" a name that is already taken.
            File.WriteAllText(Path.Combine(dir.FullName, "valve.png"), "");
            bool before = false, closed = false;
            var dialog = new FileRenameDialogViewModel(file) { BeforeRename = () => before = true };
            dialog.CloseEvent += (_, _) => closed = true;

            dialog.FileName = name;
            Assert.Equal(renamed, dialog.RenameCommand.CanExecute(null));
            if (renamed)
                dialog.RenameCommand.Execute(null);

            // A rename counts only if the file moved, BeforeRename ran and the dialog closed.
            Assert.Equal(renamed, File.Exists(Path.Combine(dir.FullName, name + ".png")) && before && closed);
            Assert.Equal(!renamed, File.Exists(Path.Combine(dir.FullName, "tank.png")));
        }
    }
}

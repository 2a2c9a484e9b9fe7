/*
 * Checks that watching a folder reports its image files straight away and reports the whole list
 * again once another image appears. A text file is expected to stay out of every list, and an
 * image with an upper-case extension is expected to be included.
 */
using XvisualCommon.Services;
using Xunit;

namespace SelroTor.Tests.Xvisual
{
    public class ImageAssetsManagerTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("SelroTorImages").FullName;

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void WatchingGivesTheFolderImagesAndThemAgainWhenOneIsAdded()
        {
            File.WriteAllText(Path.Combine(folder, "pump.png"), "");
            // This text file must not appear in any reported list.
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
            var manager = new ImageAssetsManager();
            var lists = new List<string[]>();
            using var added = new ManualResetEventSlim();
            manager.ImagesChanged += (_, e) =>
            {
                // The lock keeps the list consistent if the handler runs on a watcher thread while
                // the test reads the list.
                lock (lists) lists.Add(e.Images.Select(Path.GetFileName).ToArray());
                if (e.Images.Count() == 2) added.Set();
            };

            manager.StartWatch(folder);
            // Exactly one event is expected to have been raised by the time StartWatch returns,
            // and it lists only the png.
            Assert.Equal(["pump.png"], lists.Single());
            File.WriteAllText(Path.Combine(folder, "valve.GIF"), "");
            // This waits up to five seconds for a list that holds both images.
            Assert.True(added.Wait(5000));
            manager.StopWatch();
            Assert.Equal(["pump.png", "valve.GIF"], lists.Last());
        }
    }
}

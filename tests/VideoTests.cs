using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Ionic.Zip;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Videos (issue 8, job 4), run from the start (the Player) with the editor's buttons and keys.</summary>
    public class VideoTests
    {
        // 4. The multimedia panel's button inserts the .mp4 picked in the file dialog into the selected canvas: ffmpeg gives its
        // size, its file goes to Media/ by its MD5 and the saved project holds both; a file that ffmpeg cannot read adds nothing.
        [Fact]
        public void VideoIsInsertedAndSavedWithItsFile()
        {
            string path = ProjectTests.WriteProject("video.fsv"), folder = Path.GetDirectoryName(path);
            string mp4 = Path.Combine(folder, "clip.mp4"), bad = Path.Combine(folder, "notavideo.mp4");
            File.Delete(mp4);
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-loglevel error -f lavfi -i testsrc=size=64x48:rate=10 -f lavfi -i sine -t 1 -shortest \"{mp4}\"") { UseShellExecute = false }))
                ffmpeg.WaitForExit();
            File.WriteAllText(bad, "not a video");
            string md5;
            using (var stream = File.OpenRead(mp4))
                md5 = string.Concat(MD5.Create().ComputeHash(stream).Select(b => b.ToString("X2"))) + ".mp4";

            int restored = 0; // "0": InitializeScene's log once the project is restored
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? $"click toggle[10]\nclick GroupPlayControl/First\nfile {mp4}\nclick insertVideoButton" :
                line.Contains("[FileBrowser] -> " + mp4) ? HomePageTests.Later($"click toggle[10]\nfile {bad}\nclick insertVideoButton") :
                line.Contains("[FileBrowser] -> " + bad) ? HomePageTests.Later("keys LeftControl+S\nclose") : null);

            var video = ProjectTests.ReadProject(path).Data[0].Videos.Single();
            Assert.Equal(md5, video.mediaName);
            Assert.Equal(new[] { 64f, 48f, 10f }, new[] { video.Source.width, video.Source.height, video.Source.fps });
            Assert.True(File.Exists(Path.Combine("Media", md5)));
            using (var zip = ZipFile.Read(path))
                Assert.Equal(new FileInfo(mp4).Length, zip[md5].UncompressedSize);
            Assert.Contains("[FileBrowser] -> " + bad, log); // handed to the program, which added nothing for it
            Assert.DoesNotContain("Unable fetch video component.", log);
        }
    }
}

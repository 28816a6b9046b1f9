using System.Diagnostics;
using System.IO;
using Ionic.Zip;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Export (issue 10): video, .exe, screenshots; run from the start (the Player) with the output panel's buttons, or in the test process.</summary>
    public class ExportTests
    {
        /// <summary>What ffmpeg reads of a media file (its streams), or of a missing one its error.</summary>
        static string Probe(string file)
        {
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-hide_banner -i \"{file}\"") { UseShellExecute = false, RedirectStandardError = true }))
            {
                string info = ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
                return info;
            }
        }

        static readonly string Folder = Path.Combine(Path.GetTempPath(), "vision-export-tests");

        // 1. The output panel's video window: the path picked in the file dialog loses its illegal characters and gets ".mp4";
        // the output of the saved project plays it while capturing at 480p (the unpaid size), mixes its background music in
        // and leaves an .mp4 with video and audio; the progress bar ends at 100%.
        [Fact]
        public void VideoIsOutputWithTheMixedAudio()
        {
            string path = ProjectTests.WriteProject("export.fsv"), music = Path.Combine(Folder, "music.wav"), film = Path.Combine(Folder, "film.mp4");
            Directory.CreateDirectory(Folder);
            File.Delete(film);
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-y -loglevel error -f lavfi -i sine -t 1 \"{music}\"") { UseShellExecute = false }))
                ffmpeg.WaitForExit();
            using (var zip = ZipFile.Read(path))
            {
                zip.AddEntry("____bgm", $"{{\"fileName\":\"{music}\",\"LoopPlay\":true,\"Volume\":0.5}}");
                zip.Save();
            }

            int restored = 0; // "0": InitializeScene's log once the project is restored
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? HomePageTests.Later($"keys LeftControl+S\nclick Output\nfile {Folder}/fi<lm?\nclick VideoOutputConfig/Browser") :
                line.Contains("[FileBrowser] -> " + Folder) ? HomePageTests.Later("click OutputVideo") :
                line == "Video output finished." ? "text processTxt" : null,
                done: all => all.Contains("[Player] text processTxt:"), seconds: 180);

            string info = Probe(film);
            Assert.Matches(@"Stream #0:\d.*: Video: h264.* 854x480", info);
            Assert.Matches(@"Stream #0:\d.*: Audio:", info);
            Assert.Contains("[Player] text processTxt: 视频合成:100.00%", log);
        }
    }
}

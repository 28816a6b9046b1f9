using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Export: video, .exe, screenshots; run from the start (the Player) with the output panel's buttons, or in the test process.</summary>
    public class ExportTests
    {
        /// <summary>What ffmpeg reads of a media file (its streams), or of a missing one its error.</summary>
        static string Probe(string file)
        {
            // With no output file, ffmpeg exits with an error after printing the streams to
            // stderr, and stderr is all that is read. Reading it to the end before WaitForExit
            // keeps a full pipe from blocking the process.
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-hide_banner -i \"{file}\"") { UseShellExecute = false, RedirectStandardError = true }))
            {
                string info = ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
                return info;
            }
        }

        static readonly string Folder = Path.Combine(Path.GetTempPath(), "vision-export-tests");

        // A video inserted into the project's canvas (with its "play video" animation), the project saved; the output panel's
        // video window: 60 fps and 1080p, picked, are refused (paid; not signed in: the login page opens); the path
        // picked in the file dialog loses its illegal characters and gets ".mp4"; the output plays
        // the project while capturing at 480p (the unpaid size), mixes the video's audio, from where it played, with the
        // background music, and leaves an .mp4 with video and audio; the progress bar ends at 100%. A canvas added after the
        // save is filmed too: the output films the editor's content.
        [Fact]
        public void VideoIsOutputWithTheMixedAudio()
        {
            string path = ProjectTests.WriteProject("export.fsv"), music = Path.Combine(Folder, "music.wav"), clip = Path.Combine(Folder, "clip.mp4"), film = Path.Combine(Folder, "film.mp4");
            Directory.CreateDirectory(Folder);
            File.Delete(film);
            // This makes one second of sine music, and a one-second 64x48 test clip at 10 fps with
            // an 880 Hz tone, cut to the shorter stream.
            foreach (var (source, file) in new[] { ("-f lavfi -i sine", music), ("-f lavfi -i testsrc=size=64x48:rate=10 -f lavfi -i sine=f=880 -shortest", clip) })
                using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-y -loglevel error {source} -t 1 \"{file}\"") { UseShellExecute = false }))
                    ffmpeg.WaitForExit();
            using (var zip = ZipFile.Read(path))
            {
                // The music goes into the project as its background music entry, looped at half
                // volume.
                zip.AddEntry("____bgm", $"{{\"fileName\":\"{music}\",\"LoopPlay\":true,\"Volume\":0.5}}");
                zip.Save();
            }

            int restored = 0; // "0": InitializeScene's log once the project is restored
            // toggle[10] and the insert button put the clip on the first canvas. The save comes
            // before CreateNew, so the added canvas exists only in the editor. "fi<lm?" carries
            // the illegal characters that are removed to give film.mp4. The folder's answer is
            // told from the clip's by its "/fi" prefix.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? $"click toggle[10]\nclick GroupPlayControl/First\nfile {clip}\nclick insertVideoButton" :
                line.Contains("[FileBrowser] -> " + clip) ? HomePageTests.Later($"keys LeftControl+S\nclick CreateNew\nclick Output\nclick 60fps/toggle\nclick 1920x1080/toggle\nfile {Folder}/fi<lm?\nclick VideoOutputConfig/Browser") :
                line.Contains("[FileBrowser] -> " + Folder + "/fi") ? HomePageTests.Later("click OutputVideo") :
                line == "Video output finished." ? "text processTxt" : null,
                done: all => all.Contains("[Player] text processTxt:"), seconds: 180);

            // "at [1-9]" requires the clip's sound to start after 0 s, at the point where it
            // played in the film.
            Assert.Matches(@"\[MixingAudio\] Temp/\w+\.tmp from 0s, 1(\.\d+)?s, at [1-9]", log); // the video's sound, from where it played
            Assert.Matches(@"\[MixingAudio\] Temp/\w+\.tmp from 0s, \d+(\.\d+)?s, at 0\.0000s", log); // the music, looped over the whole film
            string info = Probe(film);
            // 854x480 is 480p at 16:9, the unpaid size.
            Assert.Matches(@"Stream #0:\d.*: Video: h264.* 854x480.* 24 fps", info); // 60 fps and 1080p, picked, were refused (unpaid)
            Assert.DoesNotContain("no button to click", log);
            Assert.Contains("GET https://www.vendor.example/account/?app=YOUR_APP_ID -> 200", log); // not signed in: the login page
            Assert.Matches(@"Stream #0:\d.*: Audio:", info);
            Assert.Contains("[Player] text processTxt: 视频合成:100.00%", log);
            Assert.Contains("JumpPage 2", log); // past the canvas added after the save, the second
        }

        // The video path typed in the field: a missing folder is offered; refused (the box's default, No), the path stays;
        // accepted, the folder is made and the path, without its illegal characters, ends in ".mp4".
        [Fact]
        public void TypedVideoPathOffersItsMissingFolder()
        {
            EngineHost.Reset();
            var config = new GameObject("VideoOutputConfig", typeof(RectTransform)).AddComponent<VideoOutputConfig>();
            var url = new GameObject("url", typeof(RectTransform)).AddComponent<InputField>();
            // The private fields are filled by reflection before EngineHost.Step, as the scene
            // would fill them.
            foreach (var (name, value) in new (string, object)[] { ("UrlInputField", url), ("Browser", new GameObject("b").AddComponent<Button>()), ("Open", new GameObject("o").AddComponent<Button>()) })
                typeof(VideoOutputConfig).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(config, value);
            EngineHost.Step();
            string missing = Path.Combine(Folder, "new folder"), before = config.OutputPath;
            if (Directory.Exists(missing)) Directory.Delete(missing, true);

            // With MESSAGEBOX_ANSWER unset, the box answers with its default, No.
            url.onEndEdit.Invoke(missing + "/fi<lm?");
            Assert.False(Directory.Exists(missing));
            Assert.Equal(before, config.OutputPath);
            // The variable stays set for the rest of the test process.
            Environment.SetEnvironmentVariable("MESSAGEBOX_ANSWER", "Yes");
            url.onEndEdit.Invoke(missing + "/fi<lm?");
            Assert.Equal(Path.Combine(missing, "film.mp4"), config.OutputPath);
            Assert.Equal(config.OutputPath, url.text);
            Assert.True(Directory.Exists(missing));
        }

        // The output panel's .exe window: the project is saved and packed into the chosen file (".exe" added), an archive
        // holding it under the player's password; output to a path that a folder holds fails, and the failure is reported:
        // the progress bar ends in "错误", not "输出完成".
        [Fact]
        public void ExeIsOutputWithTheProjectAndAFailureIsReported()
        {
            string path = ProjectTests.WriteProject("export-exe.fsv"), exe = Path.Combine(Folder, "game.exe"), taken = Path.Combine(Folder, "taken.exe");
            File.Delete(exe);
            // A folder named taken.exe makes writing the .exe at that path throw
            // UnauthorizedAccessException.
            Directory.CreateDirectory(taken);
            int restored = 0, done = 0;
            // Only the first "输出完毕" goes on to the second output. The later check that done is 1
            // shows the failed output never reported finishing.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? HomePageTests.Later($"click Output\nfile {Folder}/game\nclick ExeOutputConfig/Browser") :
                line.Contains("[FileBrowser] -> " + Folder) ? HomePageTests.Later("click OutputExe") :
                line == "输出完毕" && ++done == 1 ? $"file {taken}\nclick ExeOutputConfig/Browser" :
                line.StartsWith("Error: System.UnauthorizedAccessException") ? HomePageTests.Later("text VisionProgressBar/tipsText") : null,
                done: all => all.Contains("[Player] text VisionProgressBar/tipsText:"), seconds: 120);

            Assert.Contains($"Error: System.UnauthorizedAccessException: Access to the path '{taken}' is denied.", log);
            Assert.Contains("[Player] text VisionProgressBar/tipsText: 错误. (即将关闭...0 s)", log);
            Assert.Equal(1, done);
            using (var player = ZipFile.Read(exe))
            using (var saved = new MemoryStream())
            {
                // The project is stored as project.fsv inside the .exe archive.
                player["project.fsv"].ExtractWithPassword(saved, "CalraRio.EncrytoPass");
                saved.Position = 0;
                // This reads back the packed project's only canvas.
                using (var project = ZipFile.Read(saved))
                using (var reader = new StreamReader(project["____config"].OpenReader()))
                    Assert.Equal("第一幕", LitJson.JsonMapper.ToObject<Vision.Module.VisionProject>(reader.ReadToEnd()).Data.Single().Canvas.DisplayName);
            }
        }

        // F12 in the editor: the screenshot camera (CameraScreenShoter) captures the main camera's view at 1920x1080 and
        // gives the texture to EditorMainCameraScreenShot, which saves it as a PNG where the file dialog says.
        [Fact]
        public void F12SavesAScreenshot()
        {
            string path = ProjectTests.WriteProject("export-shot.fsv"), png = Path.Combine(Folder, "shot.png");
            Directory.CreateDirectory(Folder);
            // The file is deleted so the Bitmap below reads this run's screenshot.
            File.Delete(png);
            int restored = 0;
            StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? HomePageTests.Later($"file {png}\nkeys F12") : null,
                done: all => all.Contains("打开 " + png)); // written, then shown in the file manager

            using (var shot = new System.Drawing.Bitmap(png))
            {
                Assert.Equal(new System.Drawing.Size(1920, 1080), shot.Size);
                Assert.Equal(System.Drawing.Color.FromArgb(49, 77, 121), shot.GetPixel(5, 5)); // the camera's background
            }
        }
    }
}

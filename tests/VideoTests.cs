using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Ionic.Zip;
using NAudio.Wave;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Videos and music, run from the start (the Player) with the editor's buttons and keys.</summary>
    public class VideoTests
    {
        // The multimedia panel's button inserts the .mp4 picked in the file dialog into the selected canvas: ffmpeg gives its
        // size, its file goes to Media/ by its MD5 and the saved project holds both; a file that ffmpeg cannot read is refused with
        // ffmpeg's message, before it is copied: nothing is added. Ctrl+Z twice takes back the video and the text added before it.
        // Reopened, the project restores the video.
        [Fact]
        public void VideoIsInsertedAndSavedWithItsFile()
        {
            string path = ProjectTests.WriteProject("video.fsv"), folder = Path.GetDirectoryName(path);
            string mp4 = Path.Combine(folder, "clip.mp4"), bad = Path.Combine(folder, "notavideo.mp4"), undone = Path.Combine(folder, "video-undone.fsv");
            // Leftovers from an earlier run are removed, so the clip is new and the save-as below
            // is waited for afresh.
            File.Delete(mp4);
            File.Delete(undone);
            WriteClip(mp4, 1);
            File.WriteAllText(bad, "not a video");
            string md5 = Md5(mp4), badMd5 = Md5(bad);
            // The later assert that this file is absent only shows something if no earlier run
            // left it there.
            File.Delete(Path.Combine("Media", badMd5));

            // Counts "0" lines so the script runs on the first restore only.
            int restored = 0; // "0": InitializeScene's log once the project is restored
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? $"click toggle[1]\nclick GroupPlayControl/First\nclick CreateTextButton\nclick toggle[10]\nfile {mp4}\nclick insertVideoButton" :
                line.Contains("[FileBrowser] -> " + mp4) ? HomePageTests.Later($"click toggle[10]\nfile {bad}\nclick insertVideoButton") :
                line.Contains("[FileBrowser] -> " + bad) ? HomePageTests.Later("keys LeftControl+S") :
                line == "[Player] keys LeftControl+S" ? HomePageTests.Later($"keys LeftControl+Z\nfile {undone}\nkeys LeftControl+Z\nkeys LeftControl+LeftShift+S") :
                line.Contains("[FileBrowser] -> " + undone) ? HomePageTests.Later("close") : null);

            var video = ProjectTests.ReadProject(path).Data[0].Videos.Single();
            Assert.Equal(md5, video.mediaName);
            // These match WriteClip's testsrc: 64x48 at 10 frames per second.
            Assert.Equal(new[] { 64f, 48f, 10f }, new[] { video.Source.width, video.Source.height, video.Source.fps });
            Assert.True(File.Exists(Path.Combine("Media", md5)));
            using (var zip = ZipFile.Read(path))
                Assert.Equal(new FileInfo(mp4).Length, zip[md5].UncompressedSize);
            Assert.Contains("Invalid data found when processing input", log); // ffmpeg's message, after the file was handed to the program
            Assert.True(log.IndexOf("[FileBrowser] -> " + bad) < log.IndexOf("Invalid data found when processing input"), log);
            Assert.False(File.Exists(Path.Combine("Media", badMd5)));
            Assert.DoesNotContain("Unable fetch video component.", log);
            var group = ProjectTests.ReadProject(undone).Data[0];
            Assert.Empty(group.Videos);
            // The zero-width spaces the text may end with are not part of its content.
            Assert.Equal(new[] { "欢迎" }, group.Texts.Select(t => t.PlainText.TrimEnd('\u200b')));

            // a fresh start reopens the project with its video (its "play video" animation finds it): a save-as holds it
            string again = Path.Combine(folder, "video-again.fsv");
            File.Delete(again);
            var (_, log2) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" ? $"file {again}\nkeys LeftControl+LeftShift+S" : null, done: _ => File.Exists(again) && ZipFile.IsZipFile(again, true));
            Assert.Equal(md5, ProjectTests.ReadProject(again).Data[0].Videos.Single().mediaName);
            Assert.DoesNotContain("Error Get Video Component", log2);
        }

        // A video item selected on the canvas shows its play controls (VideoPlayControlFloatHub, hidden until then) above
        // the outline; pause stops its video (its time stays), play starts it again, the mute switch and the volume slider (a click half
        // way along it) act on its sound, and a click on the controls leaves the video selected (they stay shown).
        [Fact]
        public void SelectedVideoIsPlayedPausedAndMutedFromItsControls()
        {
            string path = ProjectTests.WriteProject("video-controls.fsv"), mp4 = Path.Combine(Path.GetDirectoryName(path), "controls.mp4");
            File.Delete(mp4);
            WriteClip(mp4, 20);
            const string video = "text MonoVisionVideo(Clone)";
            int restored = 0, plays = 0, texts = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
            {
                var slider = Regex.Match(line, @"VideoPlayControlFloatHub/volume at \(([\d.]+), ([\d.]+)"); // 70 wide, at the controls' right edge: its middle
                return line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                    line == "0" && ++restored == 1 ? $"find VideoPlayControlFloatHub\nclick toggle[1]\nclick GroupPlayControl/First\nclick toggle[10]\nfile {mp4}\nclick insertVideoButton" :
                    line == "MonoVisionVideo(Clone) paused." ? "find VideoPlayControlFloatHub\nclick play" : // once its thumbnail is taken
                    line == "[Player] click play" ? HomePageTests.Later(++plays == 1 ? $"{video}\nclick pause" : video) :
                    line.StartsWith($"[Player] {video}: ") ? (++texts == 1 ? HomePageTests.Later(video) : texts == 2 ? HomePageTests.Later($"{video}\nclick play") :
                        texts == 4 ? "click VideoPlayControlFloatHub/mute_audio\nwhere VideoPlayControlFloatHub/volume" : null) :
                    slider.Success ? $"mouse {Math.Round(float.Parse(slider.Groups[1].Value, CultureInfo.InvariantCulture) - 35)} {Math.Round(float.Parse(slider.Groups[2].Value, CultureInfo.InvariantCulture))}" :
                    line.StartsWith("[Player] mouse ") ? HomePageTests.Later($"{video}\nfind VideoPlayControlFloatHub\nanswer No\nclose") : null;
            });

            // Found three times: hidden before the video is selected, then shown after the
            // selection and after the clicks on the controls.
            Assert.Equal(new[] { " (hidden)", "", "" }, Regex.Matches(log, @"\[Player\] found Handles/VideoPlayControlFloatHub(.*)").Cast<Match>().Select(m => m.Groups[1].Value.TrimEnd()));
            var states = Regex.Matches(log, @"\[Player\] text MonoVisionVideo\(Clone\): ([\d.]+) s, (\w+), volume ([\d.]+)(, muted)?").Cast<Match>().ToArray();
            // Five states, one for each video text command in the script.
            Assert.True(states.Length == 5, log);
            Func<int, double> time = i => double.Parse(states[i].Groups[1].Value, CultureInfo.InvariantCulture);
            Assert.Equal(new[] { "playing", "paused", "paused", "playing", "playing" }, states.Select(m => m.Groups[2].Value));
            // Between states 1 and 2 the video is paused, so its time must not move. After play it
            // must advance by more than half a second.
            Assert.True(time(0) > 0.5 && time(1) >= time(0) && time(2) == time(1) && time(3) > time(2) + 0.5, log); // it stays put while paused
            Assert.Equal(new[] { "1.00", "1.00", "1.00", "1.00", "0.50" }, states.Select(m => m.Groups[3].Value));
            Assert.Equal(new[] { "", "", "", "", ", muted" }, states.Select(m => m.Groups[4].Value));
        }

        /// <summary>A small video with sound, this many seconds long, made by ffmpeg.</summary>
        static void WriteClip(string mp4, int seconds)
        {
            // The sine input is endless. -t cuts the output to the given seconds.
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-loglevel error -f lavfi -i testsrc=size=64x48:rate=10 -f lavfi -i sine -t {seconds} -shortest \"{mp4}\"") { UseShellExecute = false }))
                ffmpeg.WaitForExit();
        }

        static string Md5(string file)
        {
            using (var stream = File.OpenRead(file))
                return string.Concat(MD5.Create().ComputeHash(stream).Select(b => b.ToString("X2"))) + ".mp4";
        }

        // A project's background music (____bgm: its file, looped) plays in the preview through NAudio on the sound device,
        // round and round (LoopStream) at its volume until the preview is left: the device plays far more than the file holds.
        // An MP3 (made by ffmpeg from the WAV) plays the same, decoded by NLayer (32-bit float samples).
        [Theory]
        [InlineData("music.wav", 16)]
        [InlineData("music.mp3", 32)]
        public void BackgroundMusicLoopsInThePreview(string music, int bits)
        {
            string path = ProjectTests.WriteProject("music.fsv"), wav = Path.Combine(Path.GetDirectoryName(path), "music.wav"), file = Path.Combine(Path.GetDirectoryName(path), music);
            // 8000 Hz × 16 bits × 1 channel is 16000 bytes/s, so 4000 bytes is 0.25 s.
            using (var writer = new WaveFileWriter(wav, new WaveFormat(8000, 16, 1)))
                writer.Write(new byte[4000], 0, 4000); // a quarter of a second
            if (file != wav)
                using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-y -loglevel error -i \"{wav}\" \"{file}\"") { UseShellExecute = false }))
                    ffmpeg.WaitForExit();
            using (var zip = ZipFile.Read(path))
            {
                zip.AddEntry(music, File.ReadAllBytes(file));
                // The volume of 0.5 is what the device line asserted below must report.
                zip.AddEntry("____bgm", "{\"fileName\":\".fsv~/" + music + "\",\"LoopPlay\":true,\"Volume\":0.5}");
                zip.Save();
            }
            int restored = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? "click PreviewAll" :
                line == "Play" ? HomePageTests.Later(HomePageTests.Later("keys Escape")) : null, done: all => all.Contains("[winmm] device closed"));

            Assert.Contains($"[winmm] device opened: 8000 Hz, 1 channels, {bits} bits", log);
            var played = Regex.Match(log, @"\[winmm\] device closed: (\d+) bytes played at volume 0\.50");
            // One pass is 8000 × 0.25 = 2000 samples of bits/8 bytes, so the device must play more
            // than four passes. That is 16000 bytes for 16 bits and 32000 bytes for 32 bits.
            Assert.True(played.Success && long.Parse(played.Groups[1].Value) > 4 * 2000 * bits / 8, log);
            // The device must close only after the preview is left, not when the file ends.
            Assert.True(played.Index > log.IndexOf("[Player] keys Escape"), log);
        }

        // An .avi or .mkv's stream line has no [id](lang) after the stream number: it is read all the same.
        [Fact]
        public void StreamLineWithoutTagIsRead()
        {
            // There is no [id](lang) after "#0:0". The type and size must still be found.
            var desc = new ffmpeg.AudioMixTools.lineStreamDesc("Stream #0:0: Video: mpeg4 (Simple Profile) (FMP4 / 0x34504D46), yuv420p, 64x48 [SAR 1:1 DAR 4:3], 10 fps, 10 tbr, 10 tbn");
            Assert.Equal(ffmpeg.AudioMixTools.lineStreamType.Video, desc.Type);
            Assert.Equal(64, desc.GetVideoInfo().width);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Ionic.Zip;
using LitJson;
using Vision.Module;
using Vision.Tools.Security;
using Xunit;
using Color = UnityEngine.Color;
using Vector3 = UnityEngine.Vector3;

namespace Vision.Tests
{
    /// <summary>
    /// Projects, run from the start (the Player) as a user does: the home page's buttons, the editor's keys, and
    /// the file dialog's answer ("file PATH").
    /// </summary>
    public class ProjectTests
    {
        /// <summary>
        /// One temporary folder for all these tests. Each test deletes the files it waits for, so a
        /// file left by an earlier run cannot end its run early.
        /// </summary>
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "vision-project-tests");

        /// <summary>A project file as the program writes it: a canvas holding a text, an image (its PNG beside) and a shape.</summary>
        internal static string WriteProject(string name)
        {
            // The PNG is made first because its SHA-1 is both the image's ImageCRC and its zip
            // entry's name (crc + ".img"), which the saved-as test looks up.
            byte[] png;
            using (var bitmap = new Bitmap(8, 4))
            using (var stream = new MemoryStream())
            {
                bitmap.SetPixel(1, 1, System.Drawing.Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            string crc = sha_1.Get_SHA1(png);
            var canvas = new VisionCanvas { DisplayName = "第一幕" };
            canvas.location.Position = new Vector3(1, 2, 3);
            var text = new VisionText { PlainText = "欢迎" };
            text.location.Position = new Vector3(0.1f, 0.2f, 0);
            var image = new VisionImage { ImageCRC = crc, ImageColor = new Color(1, 0.5f, 0.25f, 1) };
            // 240 by 160 is what the saved-as test checks after the round trip.
            var shape = new VisionShape(new SVGModule { Width = 240, Height = 160, Style = new StrokeStyle { color = Color.black, fill = Color.white, Width = 1.5f }, Type = "SvgShape_Rectangle" });
            var project = new VisionProject();
            // One group only: readers take it with Data.Single(), which fails on a second group.
            project.Data = new[] { new VisionGroup { Canvas = canvas, Texts = new List<VisionText> { text }, Images = new List<VisionImage> { image }, Shapes = new List<VisionShape> { shape }, Videos = new List<VisionVideo>() } };
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, name);
            using (var zip = new ZipFile(System.Text.Encoding.UTF8))
            {
                // UTF8Encoding(false) writes no byte order mark, so the config's bytes begin with
                // the JSON itself.
                zip.AddEntry("____config", new System.Text.UTF8Encoding(false).GetBytes(JsonMapper.ToJson(project)));
                zip.AddEntry(crc + ".img", png);
                zip.Save(path);
            }
            return path;
        }

        /// <summary>Whether the program has written the project file (a whole zip).</summary>
        static bool IsWritten(string path) => File.Exists(path) && ZipFile.IsZipFile(path, true);

        /// <summary>
        /// True only when the backup parses and holds at least one group. A backup whose Data is
        /// empty still counts as not written.
        /// </summary>
        static bool HoldsACanvas(string backup)
        {
            try { return JsonMapper.ToObject<VisionProject>(File.ReadAllText(backup)).Data.Length > 0; }
            catch (Exception) { return false; } // not there yet, or being written
        }

        /// <summary>
        /// A file without a ____config entry fails here with an exception rather than giving null.
        /// </summary>
        internal static VisionProject ReadProject(string path)
        {
            using (var zip = ZipFile.Read(path))
            using (var reader = new StreamReader(zip["____config"].OpenReader()))
                return JsonMapper.ToObject<VisionProject>(reader.ReadToEnd());
        }

        // 1 and 2. New project: the home page's "new" and the options window's "empty" load the editor with an empty project;
        // Ctrl+S asks where to save it: a folder that does not exist is refused, then the chosen file holds the project.
        [Fact]
        public void NewProjectIsSavedWhereTheUserChooses()
        {
            // The test never creates the folder of nowhere, so the first save must be refused. The
            // saved file is deleted so that only this run's save can end the run.
            string saved = Path.Combine(Folder, "new.fsv"), nowhere = Path.Combine(Folder, "no such folder", "new.fsv");
            Directory.CreateDirectory(Folder);
            File.Delete(saved);
            // Each answer waits for its line. The refusal message (取消保存内容) is what sends the
            // second, valid path.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateEmpty" :
                line.Contains("[Player] scene 2 (Editor) loaded") ? $"file {nowhere}\nkeys LeftControl+S" :
                line.Contains("取消保存内容") ? $"file {saved}\nkeys LeftControl+S" : null,
                done: _ => IsWritten(saved));

            Assert.Contains("[MessageBox] : 取消保存内容", log);
            // The refused save must not have created the folder.
            Assert.False(Directory.Exists(Path.GetDirectoryName(nowhere)));
            var project = ReadProject(saved);
            Assert.Empty(project.Data);
            // Even an empty project carries the default project name.
            Assert.Equal("魅演3D项目", project.ProjectInfo.ProjectName);

            // the options window's "default" opens the blank project that ships in Managed/
            var (_, log2) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateDefault" : null,
                done: all => all.Contains("[Player] scene 2 (Editor) loaded"));
            // done also ends the run when time runs out, so the editor's line is asserted again.
            Assert.Contains("[Player] scene 2 (Editor) loaded", log2);
        }

        // 3 and 2. Open a project file from the home page: the editor restores its canvas, text, image and shape; saved as
        // another file (Ctrl+Shift+S), it holds the same items with the same values, and the image beside; the editor's
        // menu goes back to the home page.
        [Fact]
        public void OpenedProjectIsRestoredAndSavedAsTheSame()
        {
            string opened = WriteProject("opened.fsv"), saved = Path.Combine(Folder, "saved.fsv");
            File.Delete(saved);
            // Counts home page loads: the first opens the file, and the second (reached from the
            // editor's menu) ends the run.
            int homePages = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
            {
                // Only the first load opens the file, so returning to the home page does not
                // reopen it.
                if (line.Contains("[Player] scene 1 (HomePage) loaded") && ++homePages == 1) return $"file {opened}\nclick OpenExistProject";
                if (line == "0") return $"file {saved}\nkeys LeftControl+LeftShift+S"; // "0": InitializeScene's log once restored
                if (!line.Contains("[FileBrowser] -> " + saved)) return null;
                // The save may still be under way when the browser's line arrives. This waits up
                // to 100 × 100 ms = 10 s for a whole zip.
                for (int i = 0; i < 100 && !IsWritten(saved); i++) System.Threading.Thread.Sleep(100);
                return "click HomePage"; // the editor's menu: back to the home page
            }, done: _ => homePages == 2);

            // The Player's output is the failure message.
            Assert.True(File.Exists(saved), log);
            var before = ReadProject(opened).Data.Single();
            var after = ReadProject(saved).Data.Single();
            Assert.Equal(before.Canvas.DisplayName, after.Canvas.DisplayName);
            // Positions go through float serialisation, so a distance under 1e-3 allows for
            // rounding.
            Assert.True(Vector3.Distance(before.Canvas.location.Position, after.Canvas.location.Position) < 1e-3f);
            Assert.Equal("欢迎", after.Texts.Single().PlainText);
            Assert.True(Vector3.Distance(before.Texts[0].location.Position, after.Texts.Single().location.Position) < 1e-3f);
            Assert.Equal(before.Images[0].ImageCRC, after.Images.Single().ImageCRC);
            Assert.Equal(before.Images[0].ImageColor, after.Images.Single().ImageColor);
            Assert.Equal("SvgShape_Rectangle", after.Shapes.Single().svgModule.Type);
            Assert.Equal(240f, after.Shapes[0].svgModule.Width);
            // The image's bytes must be carried into the new file under the same CRC name.
            using (var zip = ZipFile.Read(saved))
                Assert.NotNull(zip[before.Images[0].ImageCRC + ".img"]);
        }

        // Autosave and continue: a minute into editing, the autosave writes the project beside the working folder's copy
        // (.fsv~/____config.bak); the next start offers "continue", which reopens it from there.
        [Fact]
        public void AutosavedProjectIsContinued()
        {
            string opened = WriteProject("autosaved.fsv"), saved = Path.Combine(Folder, "continued.fsv");
            // The autosave's copy lives in the Player's working folder (the tests' output folder),
            // not beside the project file.
            string backup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".fsv~", "____config.bak");
            // Deleted first, so a backup from an earlier run cannot satisfy HoldsACanvas.
            File.Delete(backup);
            File.Delete(saved);
            // More than the default 90 s, because the autosave that holds a canvas comes a minute
            // or more in.
            StartTests.RunPlayer("mode=high", line => line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {opened}\nclick OpenExistProject" : null,
                done: _ => HoldsACanvas(backup), seconds: 120); // the first autosave, before the restore, holds none
            // With the opened file gone, "continue" can only read the backup.
            File.Delete(opened);
            Assert.True(HoldsACanvas(backup));

            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click ContinueEditLastProject" :
                line == "0" ? $"file {saved}\nkeys LeftControl+LeftShift+S" : null,
                done: _ => IsWritten(saved));
            Assert.True(File.Exists(saved), log);
            var group = ReadProject(saved).Data.Single();
            Assert.Equal("第一幕", group.Canvas.DisplayName);
            Assert.Equal("欢迎", group.Texts.Single().PlainText);
            Assert.Single(group.Images);
            Assert.Single(group.Shapes);
        }

        // A file that is not a project shows its error and the program stays on the home page.
        [Fact]
        public void CorruptFileIsRefused()
        {
            Directory.CreateDirectory(Folder);
            string bad = Path.Combine(Folder, "bad.fsv");
            // Plain text, not a zip.
            File.WriteAllText(bad, "not a project");
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {bad}\nclick OpenExistProject" : null,
                done: all => all.Contains("Error-无法完成"));

            Assert.Contains("[MessageBox] Error-无法完成", log);
            // The editor scene must never load.
            Assert.DoesNotContain("scene 2 (Editor)", log);
        }

        // Recent files: a project opened is listed on the home page the next time; a listed file that is gone by the time
        // its row is clicked is refused with its message.
        [Fact]
        public void RecentFileThatIsGoneIsRefused()
        {
            string recent = WriteProject("recent.fsv");
            // This first run only puts the file on the recent list. It has no done, so it lasts
            // until the Player quits after "close", or for 90 s.
            StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {recent}\nclick OpenExistProject" : line == "0" ? "close" : null);
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
            {
                if (line.Contains("[Player] scene 1 (HomePage) loaded")) return "click RecentOpenedProject";
                if (!line.Contains("[Player] click RecentOpenedProject")) return null;
                System.Threading.Thread.Sleep(1000); // the list is shown; then the file goes
                File.Delete(recent);
                // The row is clicked after the delete, so opening must find the file gone.
                return "click 0/button";
            }, done: all => all.Contains("文件已经丢失"));

            Assert.Contains("[MessageBox] : 文件已经丢失，无法打开", log);
        }

        // Quit with unsaved changes: a canvas added (GroupPlayControl's "new") makes the project changed, so closing
        // asks; Cancel keeps the program running. Right after Ctrl+S closing asks only whether to quit (No
        // stays); another canvas added, Yes saves the project where it was opened from and quits.
        [Fact]
        public void QuitWithUnsavedChangesAsksAndSaves()
        {
            string path = WriteProject("quit.fsv");
            // restored limits the Cancel step to the first restore. asked goes up on every
            // unsaved-changes question but answers only the first, so it reaches 2 when the second
            // added canvas makes the project changed again.
            int asked = 0, restored = 0;
            var (exitCode, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? "click CreateNew\nanswer Cancel\nclose" :
                line.Contains("[MessageBox] 退出程序: 项目有更改且尚未保存") && ++asked == 1 ? "keys LeftControl+S\nanswer No\nclose" :
                line.Contains("[MessageBox] 退出程序: 是否退出程序") ? "click CreateNew\nclose" : null);

            // 0 only if the Player quits by itself; a killed run gives null.
            Assert.Equal(0, exitCode);
            Assert.Equal(2, asked);
            Assert.Contains("[MessageBox] 退出程序: 是否退出程序", log);
            // 3 groups: the file's one and the two canvases added. This shows the final Yes saved
            // into the opened file.
            Assert.Equal(3, ReadProject(path).Data.Length);
        }
    }
}

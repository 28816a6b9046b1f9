using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The 2D editor (issue 6), run from the start (the Player) with the editor's buttons and keys.</summary>
    public class EditorTests
    {
        // 1 and 2. Canvases and items: "new" adds a canvas and selects it, the image panel's "upload" adds an image file
        // to it; "first" and "last" select, the text panel's button adds a text to the selected canvas; Ctrl+Z takes back
        // the last.
        [Fact]
        public void ItemsAreAddedToTheSelectedCanvasAndUndone()
        {
            string path = ProjectTests.WriteProject("editor.fsv"), png = Path.Combine(Path.GetDirectoryName(path), "picture.png");
            using (var bitmap = new Bitmap(16, 8))
                bitmap.Save(png, ImageFormat.Png);
            int restored = 0; // "0": InitializeScene's log once the project is restored
            StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? $"click CreateNew\nclick toggle[0]\nfile {png}\nclick Upload" :
                line.Contains("[FileBrowser] -> " + png) ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick CreateTextButton\nclick GroupPlayControl/Last\nclick CreateTextButton\n" +
                    "keys LeftControl+Z\nkeys LeftControl+S\nclose") : null);

            var groups = ProjectTests.ReadProject(path).Data;
            Assert.Equal(2, groups.Length);
            Assert.Equal(new[] { "欢迎", "示例文本" }, groups[0].Texts.Select(t => t.PlainText.TrimEnd('\u200b')));
            Assert.Empty(groups[1].Texts);
            Assert.Single(groups[0].Images);
            Assert.Single(groups[1].Images);
        }
        // 3. Selection with the mouse in a new project's canvas (1.92 x 1.08 in front of the camera, a 1920x1024 window: it
        // leaves a strip of 54 pixels free on either side) holding three shapes, A, B and C (from the shape panel, where
        // the pointer clicked): a click selects (C), one in empty space clears it, so Backspace deletes nothing; on the
        // selected canvas a rubber band around A selects it (deleted); a click on B, Shift and a click on C, Ctrl and a
        // click on C leave B alone selected (deleted). C alone is saved.
        [Fact]
        public void ItemsAreSelectedByClickShiftCtrlAndRubberBand()
        {
            string saved = Path.Combine(Path.GetTempPath(), "vision-editor-tests", "select.fsv");
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.Delete(saved);
            string[] steps = { "click CreateNew\nmouse 500 512", "click group/toggle[8]\nclick SvgShape_DoubleArrowHorizontal", "mouse 1400 512", "click group/toggle[8]\nclick SvgShape_Circle",
                "mouse 960 300", "click group/toggle[8]\nclick SvgShape_Triangle", "mouse 960 300", "mouse 20 512", "keys Backspace", "mouse 960 900", "drag 300 700 700 350", "keys Backspace",
                "mouse 1400 512", "mouse 960 300 LeftShift", "mouse 960 300 LeftControl", "keys Backspace", $"file {saved}\nkeys LeftControl+S" };
            int step = 0; // each a second after the last (no double click), once the one before is done
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateEmpty" :
                line.Contains("[Player] scene 2 (Editor) loaded") ? steps[0] :
                step + 1 < steps.Length && line == "[Player] " + steps[step].Split('\n').Last() ? HomePageTests.Later(steps[++step]) : null,
                done: _ => File.Exists(saved) && Ionic.Zip.ZipFile.IsZipFile(saved, true));

            Assert.True(File.Exists(saved), log);
            var shapes = ProjectTests.ReadProject(saved).Data.Single().Shapes;
            Assert.Equal(new[] { "SvgShape_Triangle" }, shapes.Select(s => s.svgModule.Type));
        }
    }
}

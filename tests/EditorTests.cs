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
    }
}

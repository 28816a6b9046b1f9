using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The 2D editor, run from the start (the Player) with the editor's buttons and keys.</summary>
    public class EditorTests
    {
        // 1 and 2. Canvases and items: "new" adds a canvas and selects it, the image panel's "upload" adds an image file
        // to it; "first" and "last" select, the text panel's button adds a text to the selected canvas; Ctrl+Z takes back
        // the last.
        [Fact]
        public void ItemsAreAddedToTheSelectedCanvasAndUndone()
        {
            string path = ProjectTests.WriteProject("editor.fsv"), png = Path.Combine(Path.GetDirectoryName(path), "picture.png");
            int restored = 0; // "0": InitializeScene's log once the project is restored
            // Only the first "0" adds the picture, and later "0" lines are ignored. The rest waits
            // until the file browser hands back the picture, so the upload is done before canvases
            // are picked. The second text, added on the last canvas, is the one Ctrl+Z takes back.
            StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? NewPicture(png) :
                line.Contains("[FileBrowser] -> " + png) ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick CreateTextButton\nclick GroupPlayControl/Last\nclick CreateTextButton\n" +
                    "keys LeftControl+Z\nkeys LeftControl+S\nclose") : null);

            var groups = ProjectTests.ReadProject(path).Data;
            Assert.Equal(2, groups.Length);
            // Trailing zero-width spaces are dropped before comparing.
            Assert.Equal(new[] { "欢迎", "示例文本" }, groups[0].Texts.Select(t => t.PlainText.TrimEnd('\u200b')));
            Assert.Empty(groups[1].Texts);
            Assert.Single(groups[0].Images);
            Assert.Single(groups[1].Images);
        }
        /// <summary>A new project's first steps: a canvas (1.92 x 1.08 in front of the camera: in the 1920x1024 window, from x 54 to 1866) and two shapes where the pointer clicked, A (an arrow) at 500 512 and B (a circle) at 1400 512.</summary>
        internal static readonly string[] TwoShapes = { "click CreateNew\nmouse 500 512", "click group/toggle[8]\nclick SvgShape_DoubleArrowHorizontal", "mouse 1400 512", "click group/toggle[8]\nclick SvgShape_Circle" };

        /// <summary>A new project in the Player, each step a second after the one before is done (no double click); it ends once the file `saved` is written.</summary>
        internal static string RunSteps(string saved, params string[] steps)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            // The file is deleted first so done only fires once this run's save exists. IsZipFile
            // with its full test also waits until the archive is complete.
            File.Delete(saved);
            int step = 0;
            // Each step is sent a second after the Player echoes the last command of the step
            // before; its earlier commands are not waited on. The echo is compared whole, and the
            // first step goes out when the editor scene loads.
            return StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateEmpty" :
                line.Contains("[Player] scene 2 (Editor) loaded") ? steps[0] :
                step + 1 < steps.Length && line == "[Player] " + steps[step].Split('\n').Last() ? HomePageTests.Later(steps[++step]) : null,
                done: _ => File.Exists(saved) && Ionic.Zip.ZipFile.IsZipFile(saved, true)).output;
        }

        /// <summary>
        /// This makes the shared temp folder if needed and returns the file's path in it.
        /// </summary>
        internal static string Saved(string name) => Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vision-editor-tests")).FullName, name);

        // Selection with the mouse, among the shapes A, B and C (a triangle at 960 300): a click selects (C), one in
        // empty space (left of the canvas) clears it, so Backspace deletes nothing; on the selected canvas a rubber band
        // around A selects it (deleted); a click on B, Shift and a click on C, Ctrl and a click on C leave B alone
        // selected (deleted). C alone is saved.
        [Fact]
        public void ItemsAreSelectedByClickShiftCtrlAndRubberBand()
        {
            string saved = Saved("select.fsv");
            // C is placed at 960 300 and then clicked. 20 512 lies left of the canvas, which
            // starts at x 54, and clears the selection. 960 900 selects the canvas below the
            // shapes. The band from 300 700 to 700 350 encloses A at 500 512.
            string log = RunSteps(saved, TwoShapes.Concat(new[] { "mouse 960 300", "click group/toggle[8]\nclick SvgShape_Triangle", "mouse 960 300", "mouse 20 512", "keys Backspace",
                "mouse 960 900", "drag 300 700 700 350", "keys Backspace", "mouse 1400 512", "mouse 960 300 LeftShift", "mouse 960 300 LeftControl", "keys Backspace", $"file {saved}\nkeys LeftControl+S" }).ToArray());

            Assert.True(File.Exists(saved), log);
            Assert.Equal(new[] { "SvgShape_Triangle" }, ProjectTests.ReadProject(saved).Data.Single().Shapes.Select(s => s.svgModule.Type));
        }

        // Dragging the selected A moves it with the pointer (200 pixels right and down: 0.212 in the canvas' plane,
        // 1.085 high); B dragged up 200 pixels is moved back by Ctrl+Z.
        [Fact]
        public void SelectionIsMovedWithTheMouseAndUndone()
        {
            string saved = Saved("move.fsv");
            string log = RunSteps(saved, TwoShapes.Concat(new[] { "mouse 500 512", "drag 500 512 700 312", "mouse 1400 512", "drag 1400 512 1400 712", "keys LeftControl+Z", $"file {saved}\nkeys LeftControl+S" }).ToArray());

            Assert.True(File.Exists(saved), log);
            var shapes = ProjectTests.ReadProject(saved).Data.Single().Shapes;
            // This is one screen pixel's height in the canvas plane, 0.94 in front of a camera
            // that sees 60 degrees high over 1024 pixels: 2 × 0.94 × tan 30° ≈ 1.085, and / 1024 ≈
            // 0.00106. So 200 pixels ≈ 0.212.
            float pixel = 2 * 0.94f * UnityEngine.Mathf.Tan(30 * UnityEngine.Mathf.Deg2Rad) / 1024;
            // A was placed at x 500, 460 pixels left of the middle at 960. Moved 200 right it sits
            // at −260, and it is also 200 down.
            Assert.True(UnityEngine.Vector3.Distance(new UnityEngine.Vector3(-260 * pixel, -200 * pixel, 0.94f), shapes[0].location.Position) < 0.005f, log);
            // B stays at 1400, 440 pixels right of the middle, because its drag was undone.
            Assert.True(UnityEngine.Vector3.Distance(new UnityEngine.Vector3(440 * pixel, 0, 0.94f), shapes[1].location.Position) < 0.005f, log);
        }

        /// <summary>The step that adds a 16x8 picture (saved as PNG) to a new canvas.</summary>
        static string NewPicture(string png)
        {
            using (var bitmap = new Bitmap(16, 8))
                bitmap.Save(png, ImageFormat.Png);
            // toggle[0] opens the image panel, and the file line gives the path for the dialog
            // that Upload opens.
            return $"click CreateNew\nclick toggle[0]\nfile {png}\nclick Upload";
        }

        // A 16x8 picture is added in the middle of the canvas (350 long: 0.313 x 0.157); its outline's handle at the
        // bottom right corner (1108 438 on the screen), dragged 100 pixels right and down, makes it 0.106 wider and higher;
        // Ctrl+Z takes it back. The same drag with Shift keeps the picture's aspect (2:1, as long as that diagonal).
        [Fact]
        public void SelectionIsResizedByItsHandleAndUndoneAndShiftKeepsAnImagesAspect()
        {
            string resized = Saved("resize.fsv"), undone = Saved("resize-undo.fsv"), png = Saved("resize.png"), shift = Saved("resize-shift.fsv");
            // The file is deleted so that one from an earlier run can't pass as this run's.
            File.Delete(resized);
            // The handle's position: half of 0.313 is 148 pixels, so the right edge is at 960 +
            // 148 = 1108; half of 0.157 is 74, so the bottom is at 512 − 74 = 438. Ctrl+Shift+S
            // saves to the path given, so each stage gets its own file.
            string log = RunSteps(shift, NewPicture(png), "mouse 900 540", "drag 1108 438 1208 338",
                $"file {resized}\nkeys LeftControl+LeftShift+S", "keys LeftControl+Z", $"file {undone}\nkeys LeftControl+LeftShift+S", "mouse 900 540", "drag 1108 438 1208 338 Mouse0+LeftShift", $"file {shift}\nkeys LeftControl+LeftShift+S");

            Assert.True(File.Exists(shift), log);
            var size = ProjectTests.ReadProject(resized).Data.Single().Images.Single().SizeDelta;
            // 100 pixels are 0.106, which is 106 in SizeDelta's units (313 stands for 0.313).
            Assert.True(UnityEngine.Vector2.Distance(size, new UnityEngine.Vector2(313 + 106, 156.5f + 106)) < 3, size.ToString());
            size = ProjectTests.ReadProject(undone).Data.Single().Images.Single().SizeDelta;
            Assert.True(UnityEngine.Vector2.Distance(size, new UnityEngine.Vector2(313, 156.5f)) < 1, size.ToString());
            size = ProjectTests.ReadProject(shift).Data.Single().Images.Single().SizeDelta;
            // Shift keeps 2:1 at the free drag's diagonal. 419 × 262.5 has a diagonal of 494.4,
            // and 442.2 × 221.1 = 221.1 × √5 ≈ 494.4 as well.
            Assert.True(UnityEngine.Vector2.Distance(size, new UnityEngine.Vector2(442.2f, 221.1f)) < 3, size.ToString());
        }

        // B (240 x 240: 226 pixels) resized by its handle (1513 399) 100 pixels right and down; Ctrl+Z takes it back.
        [Fact]
        public void ShapeIsResizedByItsHandleAndUndone()
        {
            string saved = Saved("resize-shape.fsv");
            string log = RunSteps(saved, TwoShapes.Concat(new[] { "mouse 1400 512", "drag 1513 399 1613 299", "keys LeftControl+Z", $"file {saved}\nkeys LeftControl+S" }).ToArray());

            Assert.True(File.Exists(saved), log);
            // Both shapes are still at their first 240: B's resize was undone and A was never
            // touched.
            Assert.Equal(new[] { 240f, 240f }, ProjectTests.ReadProject(saved).Data.Single().Shapes.Select(s => s.svgModule.Width));
        }

        // The picture's rotate handle at the outline's bottom left corner (812 438), dragged a quarter turn
        // anticlockwise around its middle (960 512) to 1034 364, turns it 90 degrees; Ctrl+Z takes it back.
        [Fact]
        public void SelectionIsRotatedByItsHandleAndUndone()
        {
            string rotated = Saved("rotate.fsv"), undone = Saved("rotate-undo.fsv"), png = Saved("rotate.png");
            File.Delete(rotated);
            // Measured from the middle, the handle is at (−148, −74) and the drop at (74, −148).
            // That is the same vector turned 90 degrees anticlockwise.
            string log = RunSteps(undone, NewPicture(png), "mouse 900 540", "drag 812 438 1034 364",
                $"file {rotated}\nkeys LeftControl+LeftShift+S", "keys LeftControl+Z", $"file {undone}\nkeys LeftControl+LeftShift+S");

            Assert.True(File.Exists(undone), log);
            float angle = ProjectTests.ReadProject(rotated).Data.Single().Images.Single().location.EulerAngles.z;
            // This is zero only for 90 modulo 360. 90 gives 540 % 360 − 180 = 0, and −270 gives
            // the same. The +450 keeps the dividend positive for angles from −450 up.
            Assert.True(System.Math.Abs((angle + 450) % 360 - 180) < 3, angle.ToString());
            angle = ProjectTests.ReadProject(undone).Data.Single().Images.Single().location.EulerAngles.z;
            // This is zero only for 0 modulo 360. 0 and 360 both give 180 − 180, and a stored −0.5
            // gives 0.5.
            Assert.True(System.Math.Abs((angle + 540) % 360 - 180) < 1, angle.ToString());
        }

        // Ctrl+C and Ctrl+V copy A (two arrows, the copy 50 to the right and down in the canvas), Ctrl+X and Ctrl+V move B
        // (as far), Delete deletes it; Ctrl+Z brings it back (saved as undo.fsv), Ctrl+Y deletes it again. Then Ctrl+D duplicates the arrow
        // clicked (cloned.fsv) and Ctrl+Z takes the duplicate back (uncloned.fsv); Ctrl+C and Ctrl+V on it place the copy
        // where the duplicate was (pasted.fsv). The canvas (clicked above the shapes) copied and pasted: a second canvas with the same shapes, saved.
        [Fact]
        public void ClipboardAndDeleteAreUndoneAndRedone()
        {
            string undone = Saved("undo.fsv"), redone = Saved("redo.fsv"), cloned = Saved("cloned.fsv"), uncloned = Saved("uncloned.fsv"), pasted = Saved("pasted.fsv"), canvas = Saved("paste-canvas.fsv");
            foreach (var file in new[] { undone, redone, cloned, uncloned, pasted }) File.Delete(file);
            string log = RunSteps(canvas, TwoShapes.Concat(new[] { "mouse 500 512", "keys LeftControl+C", "keys LeftControl+V", "mouse 1400 512", "keys LeftControl+X", "keys LeftControl+V",
                "keys Delete", "keys LeftControl+Z", $"file {undone}\nkeys LeftControl+LeftShift+S", "keys LeftControl+Y", $"file {redone}\nkeys LeftControl+LeftShift+S",
                "mouse 500 512", "keys LeftControl+D", $"file {cloned}\nkeys LeftControl+LeftShift+S", "keys LeftControl+Z", $"file {uncloned}\nkeys LeftControl+LeftShift+S",
                "mouse 500 512", "keys LeftControl+C", "keys LeftControl+V", $"file {pasted}\nkeys LeftControl+LeftShift+S",
                "mouse 960 900", "keys LeftControl+C", "keys LeftControl+V", $"file {canvas}\nkeys LeftControl+LeftShift+S" }).ToArray());

            Assert.True(File.Exists(canvas), log);
            // The places are sorted so the shapes' stored order doesn't affect the comparisons.
            UnityEngine.Vector3[] Places(string file) => ProjectTests.ReadProject(file).Data.Single().Shapes.Select(s => s.location.Position).OrderBy(p => p.x).ThenBy(p => p.y).ToArray();
            Assert.Equal(3, Places(cloned).Length);
            // Undoing Ctrl+D gives back the state from before it, which is the one saved after
            // Ctrl+Y.
            Assert.Equal(Places(redone), Places(uncloned));
            // The paste lands where the duplicate was, so all three places match.
            Assert.Equal(Places(cloned), Places(pasted));
            Assert.Equal(2, ProjectTests.ReadProject(canvas).Data.Length);
            Assert.All(ProjectTests.ReadProject(canvas).Data, g => Assert.Equal(3, g.Shapes.Count));
            var shapes = ProjectTests.ReadProject(undone).Data.Single().Shapes;
            Assert.Equal(new[] { "SvgShape_Circle", "SvgShape_DoubleArrowHorizontal", "SvgShape_DoubleArrowHorizontal" }, shapes.Select(s => s.svgModule.Type).OrderBy(t => t));
            float pixel = 2 * 0.94f * UnityEngine.Mathf.Tan(30 * UnityEngine.Mathf.Deg2Rad) / 1024;
            // B, cut and pasted, sits 0.05 right of and 0.05 below its place at 440 pixels.
            Assert.True(UnityEngine.Vector3.Distance(new UnityEngine.Vector3(440 * pixel + 0.05f, -0.05f, 0.94f), shapes.Single(s => s.svgModule.Type == "SvgShape_Circle").location.Position) < 0.005f, log);
            // A's copy is likewise 0.05 right of and below A at −460 pixels.
            Assert.Contains(shapes, s => UnityEngine.Vector3.Distance(new UnityEngine.Vector3(-460 * pixel + 0.05f, -0.05f, 0.94f), s.location.Position) < 0.005f);
            Assert.Equal(new[] { "SvgShape_DoubleArrowHorizontal", "SvgShape_DoubleArrowHorizontal" }, ProjectTests.ReadProject(redone).Data.Single().Shapes.Select(s => s.svgModule.Type));
        }
        // The layer buttons reorder the selection among the canvas' items (A, B, C): A to the top (B C A), C one up
        // (B A C), A, the second, one down (A B C), C to the bottom leave C, A, B.
        [Fact]
        public void LayerButtonsReorderTheSelection()
        {
            string saved = Saved("layers.fsv");
            string log = RunSteps(saved, TwoShapes.Concat(new[] { "mouse 960 300", "click group/toggle[8]\nclick SvgShape_Triangle", "mouse 500 512", "click LayerTools/TopMost", "mouse 960 300",
                "click LayerTools/Top", "mouse 500 512", "click LayerTools/Bottom", "mouse 960 300", "click LayerTools/BottomMost", $"file {saved}\nkeys LeftControl+S" }).ToArray());

            Assert.True(File.Exists(saved), log);
            Assert.Equal(new[] { "SvgShape_Triangle", "SvgShape_DoubleArrowHorizontal", "SvgShape_Circle" }, ProjectTests.ReadProject(saved).Data.Single().Shapes.Select(s => s.svgModule.Type));
        }

        // A, B and a picture (in the canvas' middle) selected together (Shift): the mixed properties panel moves them
        // 100 to the right in the canvas (0.1 in the world), turns them by 30 degrees, makes them 300 wide and the
        // picture's alpha 0.4.
        [Fact]
        public void MixedPropertiesChangeEverySelectedItem()
        {
            string saved = Saved("mixed.fsv");
            // The picture's step has already made the canvas, so "mouse 500 512" stands in for
            // TwoShapes' first step, and the rest of TwoShapes follows.
            string log = RunSteps(saved, new[] { NewPicture(Saved("mixed.png")), "mouse 500 512" }.Concat(TwoShapes.Skip(1)).Concat(new[] { "mouse 500 512", "mouse 1400 512 LeftShift", "mouse 900 540 LeftShift",
                "click MixedPropertiesPanel/offsetX/InputField\ntype 100\\n", "click MixedPropertiesPanel/AngleZ/InputField\ntype 30\\n", "click MixedPropertiesPanel/width/InputField\ntype 0.3\\n",
                "click MixedPropertiesPanel/Alpha/InputField\ntype 0.4\\n", $"file {saved}\nkeys LeftControl+S" }).ToArray());

            Assert.True(File.Exists(saved), log);
            Assert.Equal(0.4f, ProjectTests.ReadProject(saved).Data.Single().Images.Single().ImageColor.a, 3);
            var shapes = ProjectTests.ReadProject(saved).Data.Single().Shapes;
            float pixel = 2 * 0.94f * UnityEngine.Mathf.Tan(30 * UnityEngine.Mathf.Deg2Rad) / 1024;
            // offsetX 100 moves each shape by 0.1 in the world: A from −460 pixels and B from 440.
            Assert.Equal(new[] { -460 * pixel + 0.1f, 440 * pixel + 0.1f }, shapes.Select(s => s.location.Position.x), new FloatComparer());
            Assert.All(shapes, s => Assert.Equal(30f, s.location.EulerAngles.z, 2));
            // The width typed as 0.3 is stored as 300.
            Assert.All(shapes, s => Assert.Equal(300f, s.svgModule.Width, 1));
        }

        /// <summary>
        /// This compares floats within 0.005. GetHashCode returns 0 for every value, because values
        /// that count as equal must hash alike.
        /// </summary>
        class FloatComparer : System.Collections.Generic.IEqualityComparer<float>
        {
            public bool Equals(float a, float b) => System.Math.Abs(a - b) < 0.005f;
            public int GetHashCode(float f) => 0;
        }
    }
}

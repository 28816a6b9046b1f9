using System.IO;
using System.Linq;
using Ionic.Zip;
using UnityEngine;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The editor's shape panel, run from the start (the Player) as a user does.</summary>
    public class ShapePanelTests
    {
        // A new project with a canvas (GroupPlayControl's "new"): the shape panel (the "ShapeOn" toggle, the panel group's
        // ninth) lists the shapes of Managed/shapes.json, a click on one adds it to the current canvas (VisionEditor.CreateSVG,
        // ten times the palette's size) and selects it, which shows SVGShapePropertiesPanel; the fill alpha's + button
        // makes the unfilled shape's fill show, its fill colour cell opens the colour picker and a click in the picker's
        // colour field gives the shape that fill at that alpha and redraws it; the stroke width's + button widens its stroke;
        // a three-axis arrow added then gets its controls typed (30, 25, 12) and the round join type; the project saved
        // (Ctrl+S) holds the shapes, the first's fill and stroke, the arrow's controls (its config) and join type.
        [Fact]
        public void ClickedShapeIsAddedRecolouredAndSaved()
        {
            // A folder of its own. The file is deleted so that only this run's Ctrl+S can end the
            // run.
            string saved = Path.Combine(Path.GetTempPath(), "vision-shape-tests", "shape.fsv");
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.Delete(saved);
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateEmpty" :
                line.Contains("[Player] scene 2 (Editor) loaded") ? $"click CreateNew\nclick group/toggle[8]\nclick SvgShape_DoubleArrowHorizontal\nfile {saved}\n" +
                    "click FillAlpha/Button_add\nclick FillColor\nmouse 25 0" :
                line.Contains("[Player] mouse 25 0") ? HomePageTests.Later("click ColorPicker/submit\nclick StrokeSize/Button_add\nclick group/toggle[8]\nclick SvgShape_TriAxisArrow") :
                line.Contains("[Player] click SvgShape_TriAxisArrow") ? HomePageTests.Later("click Control_1/InputField\ntype 30\\n\nclick Control_2/InputField\ntype 25\\n\n" +
                    "click Control_3/InputField\ntype 12\\n\nclick JoinLineType\nclick Item 1\nkeys LeftControl+S") : null,
                done: _ => File.Exists(saved) && ZipFile.IsZipFile(saved, true));

            Assert.True(File.Exists(saved), log);
            var shapes = ProjectTests.ReadProject(saved).Data.Single().Shapes.Select(s => s.svgModule).ToArray();
            var shape = shapes[0];
            Assert.Equal("SvgShape_DoubleArrowHorizontal", shape.Type);
            Assert.Equal(240f, shape.Width);
            Assert.Equal(160f, shape.Height);
            var fill = shape.Style.fill; // the field's point (0.75, 0.5) at the start colour's hue (red)
            // Rounded to 3 places to absorb float error from the colour picker.
            Assert.Equal(new[] { 0.5, 0.125, 0.125, 0.1 }, new double[] { fill.r, fill.g, fill.b, fill.a }.Select(v => System.Math.Round(v, 3)));
            Assert.Equal(1.6, shape.Style.Width, 3); // the palette's 1.5 and a step
            Assert.Equal("SvgShape_TriAxisArrow", shapes[1].Type);
            // The three typed controls, joined by spaces.
            Assert.Equal("30 25 12", shapes[1].Config);
            Assert.Equal(SvgStrokeLineJoin.round, shapes[1].Style.LineJoin);
        }
    }
}

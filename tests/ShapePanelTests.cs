using System.IO;
using System.Linq;
using Ionic.Zip;
using LitJson;
using Vision.Module;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The editor's shape panel (issue 6 job 2, issue 8 job 3), run from the start (the Player) as a user does.</summary>
    public class ShapePanelTests
    {
        // A new project with a canvas (GroupPlayControl's "new"): the shape panel (the "ShapeOn" toggle, the panel group's
        // ninth) lists the shapes of Managed/shapes.json, a click on one adds it to the current canvas (VisionEditor.CreateSVG,
        // ten times the palette's size), and the project saved (Ctrl+S) holds it.
        [Fact]
        public void ClickedShapeIsAddedToTheCanvasAndSaved()
        {
            string saved = Path.Combine(Path.GetTempPath(), "vision-shape-tests", "shape.fsv");
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.Delete(saved);
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateEmpty" :
                line.Contains("[Player] scene 2 (Editor) loaded") ? $"click CreateNew\nclick group/toggle[8]\nclick SvgShape_DoubleArrowHorizontal\nfile {saved}\nkeys LeftControl+S" : null,
                done: _ => File.Exists(saved) && ZipFile.IsZipFile(saved, true));

            Assert.True(File.Exists(saved), log);
            VisionProject project;
            using (var zip = ZipFile.Read(saved))
            using (var reader = new StreamReader(zip["____config"].OpenReader()))
                project = JsonMapper.ToObject<VisionProject>(reader.ReadToEnd());
            var shape = project.Data.Single().Shapes.Single().svgModule;
            Assert.Equal("SvgShape_DoubleArrowHorizontal", shape.Type);
            Assert.Equal(240f, shape.Width);
            Assert.Equal(160f, shape.Height);
        }

        // The shape just added is selected: its properties panel sets the stroke's width, the fill's colour (picker's hex box)
        // and alpha; the project saved holds the new style.
        [Fact]
        public void ShapePanelEditsTheStyle()
        {
            string saved = Path.Combine(Path.GetTempPath(), "vision-shape-tests", "styled.fsv"), panel = "SVGShapePropertiesPanel/";
            Directory.CreateDirectory(Path.GetDirectoryName(saved));
            File.Delete(saved);
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateEmpty" :
                line.Contains("[Player] scene 2 (Editor) loaded") ? "click CreateNew\nclick group/toggle[8]\nclick SvgShape_DoubleArrowHorizontal" :
                line == "[Player] click SvgShape_DoubleArrowHorizontal" ? HomePageTests.Later($"click {panel}StrokeSize/InputField\ntype 6\\n\nclick {panel}FillColor\nclick HexColorTxt\ntype 3366CC\\n\nclick ColorPicker/submit\nclick {panel}FillAlpha/InputField\ntype 0.5\\n\nfile {saved}\nkeys LeftControl+S") : null,
                done: _ => File.Exists(saved) && ZipFile.IsZipFile(saved, true));

            var style = ProjectTests.ReadProject(saved).Data.Single().Shapes.Single().svgModule.Style;
            Assert.Equal(6f, style.Width);
            Assert.True(style.fill == new UnityEngine.Color(0.2f, 0.4f, 0.8f, 0.5f), style.fill.ToString());
        }
    }
}

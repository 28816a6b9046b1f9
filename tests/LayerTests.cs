using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Layers, run from the start (the Player): the hierarchy panel's list of canvases and items.</summary>
    public class LayerTests
    {
        // The hierarchy tab lists the canvas and its shapes A and B (a shape's number: its layer as last saved),
        // the layer panel counts the canvas's two; A's row
        // clicked selects A, which Backspace deletes: B alone is saved.
        [Fact]
        public void HierarchyListsTheItemsAndSelectsTheClickedOne()
        {
            string saved = EditorTests.Saved("hierarchy.fsv");
            string log = EditorTests.RunSteps(saved, EditorTests.TwoShapes.Concat(new[] { "click HierarchyTab", "text txtComponent\ntext HierarchyItemNumber", "click 图形 - 0[0]", "keys Backspace", $"file {saved}\nkeys LeftControl+S" }).ToArray());

            Assert.True(File.Exists(saved), log);
            Assert.Contains("text HierarchyItemNumber: 对象数量：2", log); // the layer panel's count of the current canvas's items
            const string row = "[Player] text txtComponent: "; // the rows' labels (the hidden template's blank)
            // The hidden template's blank label is dropped. Both shapes read "图形 - 0", the layer
            // they were last saved at.
            Assert.Equal(new[] { "镜头 - 1", "图形 - 0", "图形 - 0" }, log.Split('\n').Where(l => l.StartsWith(row)).Select(l => l.Substring(row.Length).Trim()).Where(l => l != ""));
            // The first "图形 - 0" row is A's. Once it is deleted, only B's circle is saved.
            Assert.Equal(new[] { "SvgShape_Circle" }, ProjectTests.ReadProject(saved).Data.Single().Shapes.Select(s => s.svgModule.Type));
        }

        // A to the top by the toolbar's top-most: the layer panel's rows follow, B's first (number 1, above), A's second.
        // Then in the layer panel A's row clicked and "MoveUp" (one place back among the canvas's children) put A before B.
        [Fact]
        public void LayerPanelMovesTheClickedRowsItem()
        {
            string saved = EditorTests.Saved("layer-panel.fsv");
            string log = EditorTests.RunSteps(saved, EditorTests.TwoShapes.Concat(new[] { "mouse 500 512", "click LayerTools/TopMost",
                "text 图形:SvgShape_Circle/index\ntext 图形:SvgShape_DoubleArrowHorizontal/index\nwhere 图形:SvgShape_Circle\nwhere 图形:SvgShape_DoubleArrowHorizontal",
                "click 图形:SvgShape_DoubleArrowHorizontal", "click MoveUp", $"file {saved}\nkeys LeftControl+S" }).ToArray());

            Assert.True(File.Exists(saved), log);
            Assert.Contains("text 图形:SvgShape_Circle/index: 1", log);
            Assert.Contains("text 图形:SvgShape_DoubleArrowHorizontal/index: 2", log);
            // The row positions come from the "where" lines. They are parsed with the invariant
            // culture so a machine's decimal comma cannot break the parse.
            var y = Regex.Matches(log, @"CanvasLayerPanel/图形:SvgShape_\w+ at \([-\d.]+, ([-\d.]+)").Cast<Match>().Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // The Circle's "where" is printed first, so y[0] is B's row.
            Assert.True(y.Length == 2 && y[0] > y[1], log); // B's row above A's
            // The saved order follows MoveUp: A's double arrow now comes before B.
            Assert.Equal(new[] { "SvgShape_DoubleArrowHorizontal", "SvgShape_Circle" }, ProjectTests.ReadProject(saved).Data.Single().Shapes.Select(s => s.svgModule.Type));
        }
    }
}

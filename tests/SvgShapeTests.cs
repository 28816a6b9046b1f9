using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Vision.Module;
using Xunit;

namespace Vision.Tests
{
    public class SvgShapeTests
    {
        // 如 SvgUtil.ToSVG：按类名反射建出图形(宽, 高, 样式)，SetConfig(模块的Config)，ToString()得SVG文本
        [Fact]
        public void EveryShapeWritesSvgForItsSize()
        {
            // 二阶贝塞尔曲线已弃用([Obsolete]，不出图)，其余都出图
            var types = typeof(SVGShape).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(SVGShape)) && !t.IsDefined(typeof(ObsoleteAttribute), false)).ToList();
            // Pins the set of drawable shapes: adding, removing or obsoleting a subclass changes
            // this count.
            Assert.Equal(35, types.Count);
            foreach (var type in types)
            {
                var style = new StrokeStyle { color = Color.black, fill = Color.white, LineJoin = SvgStrokeLineJoin.round, Width = 1.5f };
                var small = XElement.Parse(Svg(type, 240, 160, style));
                var big = XElement.Parse(Svg(type, 480, 200, style));
                Assert.Equal("0 0 240 160", (string)small.Attribute("viewBox"));
                Assert.Equal("0 0 480 200", (string)big.Attribute("viewBox"));
                // The first element that is not a group is taken as the drawn shape, and its
                // inline style must carry the black stroke.
                var shape = small.Descendants().First(e => e.Name.LocalName != "g");
                Assert.Contains("stroke:#000000", (string)shape.Attribute("style"));
                // Comparing the child nodes shows the geometry itself follows the size, not just
                // the viewBox.
                Assert.NotEqual(string.Concat(small.Nodes()), string.Concat(big.Nodes()));
            }
        }

        // A shape's handle dragged to the right (ForceSizeScale, as the resize tool does) while the button is held: MonoVisionSVG
        // takes the new size into its module and draws its SVG again at that size.
        [Fact]
        public void ShapeResizedIsDrawnAgainAtItsSize()
        {
            EngineHost.Reset();
            var go = new GameObject("svg", typeof(RectTransform), typeof(UnityEngine.UI.RawImage));
            var svg = go.AddComponent<MonoVisionSVG>();
            svg.SetShape(new VisionShape(new SVGModule { Width = 240, Height = 160, Style = new StrokeStyle { color = Color.black, fill = Color.white, Width = 1.5f }, Type = "SvgShape_Rectangle" }), false);
            Assert.Equal(240, svg.RawImage.texture.width);

            // A 0.24 drag on the right axis takes the width from 240 to 480, while the height
            // stays 160.
            svg.ForceSizeScale(Vector3.zero, new Vector3(0.24f, 0, 0), Vision.Editor.OperateAxis.right);
            Input.SetKey(KeyCode.Mouse0, true);
            for (int i = 0; i < 3; i++) EngineHost.Step();
            Assert.Equal(480f, svg.module.Width);
            Assert.Equal(new[] { 480, 160 }, new[] { svg.RawImage.texture.width, svg.RawImage.texture.height });
        }

        static string Svg(Type type, float width, float height, StrokeStyle style)
        {
            // Every listed type needs a public (width, height, style) constructor, or this throws.
            var shape = (SVGShape)Activator.CreateInstance(type, width, height, style);
            shape.SetConfig(string.Empty);
            return shape.ToString();
        }
    }
}

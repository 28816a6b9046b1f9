using System;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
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
            Assert.Equal(35, types.Count);
            foreach (var type in types)
            {
                var style = new StrokeStyle { color = Color.black, fill = Color.white, LineJoin = SvgStrokeLineJoin.round, Width = 1.5f };
                var small = XElement.Parse(Svg(type, 240, 160, style));
                var big = XElement.Parse(Svg(type, 480, 200, style));
                Assert.Equal("0 0 240 160", (string)small.Attribute("viewBox"));
                Assert.Equal("0 0 480 200", (string)big.Attribute("viewBox"));
                var shape = small.Descendants().First(e => e.Name.LocalName != "g");
                Assert.Contains("stroke:#000000", (string)shape.Attribute("style"));
                Assert.NotEqual(string.Concat(small.Nodes()), string.Concat(big.Nodes()));
            }
        }

        static string Svg(Type type, float width, float height, StrokeStyle style)
        {
            var shape = (SVGShape)Activator.CreateInstance(type, width, height, style);
            shape.SetConfig(string.Empty);
            return shape.ToString();
        }
    }
}

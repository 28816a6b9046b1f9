/*
 * Checks two value helpers: VisionEditorVersion's printed form and its comparison operators, and
 * the implicit conversions between Unity's Color, RGB and HSV.
 */
using UnityEngine;
using Vision.Module;
using Xunit;

namespace Vision.Tests
{
    public class DataModelTests
    {
        // Versions: the editor version written into a project prints as "魅演3D 2020 v ..." and orders releases.
        [Fact]
        public void EditorVersionPrintsAndCompares()
        {
            var beta = new VisionEditorVersion(2, 1, 0, 0, VersionMark.Beta);
            var release = new VisionEditorVersion(2, 1, 3, 0, VersionMark.Release);
            Assert.Equal("魅演3D 2020 v 2.1 Beta", beta.ToString());
            // The two trailing spaces are part of the expected text for a Release with patch 0.
            Assert.Equal("魅演3D 2020 v 2.1.3 r0  ", release.ToString());
            Assert.Equal("魅演3D 2020 v 1.4.2 patch 5 pro", new VisionEditorVersion(1, 4, 2, 5, VersionMark.Pro).ToString());

            // This has the same 2.1 numbers as beta yet ranks lower, so the ordering looks past
            // major and minor.
            Assert.True(new VisionEditorVersion(2, 1) < beta);
            Assert.True(release > beta);
            Assert.True(new VisionEditorVersion(1, 4) < new VisionEditorVersion(2, 0));
            Assert.True(new VisionEditorVersion(2, 0, 4) < new VisionEditorVersion(2, 1));
            Assert.True(beta == new VisionEditorVersion(2, 1, 0, 0, VersionMark.Beta));
            Assert.False(beta == release);
        }

        // Colours: the colour picker's HSV/RGB conversions (ColorUtil) round-trip a colour.
        [Fact]
        public void ColourConvertsToHsvAndBack()
        {
            RGB rgb = new Color(0.2f, 0.6f, 0.4f);
            HSV hsv = rgb;
            // Worked: max 0.6 gives V, min 0.2 gives S = 0.4 / 0.6, and with green largest H = 60
            // × (2 + (0.4 − 0.2) / 0.4) = 150.
            Assert.Equal(150f, hsv.H, 3);
            Assert.Equal(2f / 3f, hsv.S, 3);
            Assert.Equal(0.6f, hsv.V, 3);

            Color back = (RGB)new HSV(hsv.H, hsv.S, hsv.V);
            Assert.Equal(0.2f, back.r, 3);
            Assert.Equal(0.6f, back.g, 3);
            Assert.Equal(0.4f, back.b, 3);
            // A hue of 360 must wrap round to pure red, the same as 0.
            Color red = (RGB)new HSV(360f, 1f, 1f);
            Assert.Equal(Color.red, red);
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Vision.Tests
{
    public class SweepTests
    {
        // A GIF imported as an animated image: CreateGifImage decodes its frames (CalraRio.Drawing) and shows them in turn on its RawImage.
        [Fact]
        public void GifPlaysItsFramesInTurnOnTheRawImage()
        {
            EngineHost.Reset();
            string gif = Path.Combine(Path.GetTempPath(), "vision-sweep.gif");
            File.WriteAllBytes(gif, new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 1, 0, 1, 0, 0x80, 0, 0, 0xFF, 0, 0, 0, 0, 0xFF, // 1x1, red and blue
                0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 1, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x4C, 1, 0, 0x3B }); // red frame, blue frame
            var go = new GameObject("Gif");
            // Kept inactive until m_Gif is set, so the component does not start before it has its
            // file.
            go.SetActive(false);
            var img = go.AddComponent<RawImage>();
            PropertyTests.SetSerialized(go.AddComponent<CreateGifImage>(), "m_Gif", gif);
            go.SetActive(true);
            // Waits up to 500 steps of 10 ms for the frames to be decoded.
            for (int i = 0; i < 500 && img.texture == null; i++) { EngineHost.Step(); Thread.Sleep(10); }
            var shown = new List<Color>();
            // Records the pixel only when it changes, so each entry is one frame shown.
            for (int i = 0; i < 8; i++, EngineHost.Step())
                if (img.texture is Texture2D t && (shown.Count == 0 || shown[shown.Count - 1] != t.GetPixel(0, 0))) shown.Add(t.GetPixel(0, 0));
            Assert.Equal(new[] { Color.blue, Color.red, Color.blue }, shown.GetRange(0, 3));
        }

        // A font preset: the SDF preset copies the face/outline settings and keywords of one TextMeshPro material onto another.
        [Fact]
        public void FontPresetCopiesSdfSettingsAndKeywords()
        {
            var sdf = Shader.Find(TMPro_ShaderSDF.TAG);
            var origin = new Material(sdf) { shaderKeywords = new[] { TMPro_ShaderPropertiesBase.OUTLINE_ON } };
            origin.SetFloat("_OutlineWidth", 0.3f); origin.SetColor("_FaceColor", Color.red);
            var target = new Material(sdf);
            // _GlowPower is set on the target only: it must survive the copy.
            target.SetFloat("_OutlineWidth", 0f); target.SetColor("_FaceColor", Color.white); target.SetFloat("_GlowPower", 0.5f);
            new TMPro_FontFactory().CopyPropertiesTMPro(target, origin);
            Assert.Equal(0.3f, target.GetFloat("_OutlineWidth"));
            Assert.Equal(Color.red, target.GetColor("_FaceColor"));
            Assert.Equal(0.5f, target.GetFloat("_GlowPower"));
            // The target's keywords are replaced by the origin's.
            Assert.Equal(new[] { "OUTLINE_ON" }, target.shaderKeywords);
        }
    }
}

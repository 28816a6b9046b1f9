/*
 * Round-trips project data, colours and zip archives through VisionHelper's extension methods and
 * checks that nothing is lost. Each test builds its own input, in memory or in a temp file, and
 * shares no state with the others.
 */
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using UnityEngine;
using Vision.Module;
using Xunit;

namespace Vision.Tests
{
    public class HelperTests
    {
        // A project's data survives JSON: a group holding a text and an image goes through VisionHelper.ToJson/ToObject.
        [Fact]
        public void ProjectSurvivesJson()
        {
            var project = new VisionProject();
            var group = new VisionGroup();
            var text = new VisionText { PlainText = "你好魅演" };
            text.location.Position = new Vector3(1, 2, 3);
            // Every field set here is checked after the round trip, so a field that the JSON drops
            // or misreads fails the test.
            var image = new VisionImage { ImageCRC = "abc123", ImageColor = new Color(1, 0.5f, 0.25f, 1), SizeDelta = new Vector2(320, 240), HorizonFlip = true };
            group.Add(text);
            group.Add(image);
            project.Data = new[] { group };

            var back = project.ToJson().ToObject<VisionProject>();

            var g = Assert.Single(back.Data);
            var t = Assert.Single(g.Texts);
            Assert.Equal("你好魅演", t.PlainText);
            // The uid must survive too, so the item keeps its identity and not only its contents.
            Assert.Equal(text.uid, t.uid);
            Assert.Equal(new Vector3(1, 2, 3), t.location.Position);
            var i = Assert.Single(g.Images);
            Assert.Equal("abc123", i.ImageCRC);
            Assert.Equal(new Color(1, 0.5f, 0.25f, 1), i.ImageColor);
            Assert.Equal(new Vector2(320, 240), i.SizeDelta);
            Assert.True(i.HorizonFlip);
        }

        // Colours: a colour goes to a hex string and back.
        [Fact]
        public void ColourGoesToHexAndBack()
        {
            // Alpha 0x80 is not opaque, so the hex string must carry alpha as well. Comparing as
            // Color32 hides float rounding such as 128/255.
            var c = new Color32(0x12, 0xAB, 0x7F, 0x80);
            string hex = ((Color)c).GetColorHex();
            Assert.Equal((Color32)(Color)c, (Color32)hex.GetColor());
        }

        // A zip is read through VisionHelper.ToZipContents: names, text and bytes, with progress reported.
        [Fact]
        public void ZipIsReadIntoContents()
        {
            string file = Path.Combine(Path.GetTempPath(), "vision_zip_test.zip");
            var bytes = new byte[] { 1, 2, 3, 250 };
            // Entry names are written as UTF-8, and the Chinese text is stored as UTF-8 bytes,
            // which GetText must decode back.
            using (var z = new ZipFile(Encoding.UTF8))
            {
                z.AddEntry("a.txt", Encoding.UTF8.GetBytes("你好"));
                z.AddEntry("b.bin", bytes);
                z.Save(file);
            }
            var progress = new System.Collections.Generic.List<float>();
            using (var zip = ZipFile.Read(file))
            {
                var contents = zip.ToZipContents((m, p) => progress.Add(p));
                Assert.Equal(new[] { "a.txt", "b.bin" }, contents.Select(x => x.Name).ToArray());
                Assert.Equal("你好", contents[0].GetText());
                Assert.Equal(bytes, contents[1].GetData());
            }
            // Two entries give the reports 0 and 0.5, an entry's index over the count, with no
            // closing report of 1.
            Assert.Equal(new[] { 0f, 0.5f }, progress.ToArray());
        }
    }
}

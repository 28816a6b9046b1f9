using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Ionic.Zip;
using LitJson;
using Vision.Module;
using Vision.Tools.Security;
using Xunit;
using Color = UnityEngine.Color;
using Vector3 = UnityEngine.Vector3;

namespace Vision.Tests
{
    /// <summary>
    /// Projects (issue 4), run from the start (the Player) as a user does: the home page's buttons, the editor's keys, and
    /// the file dialog's answer ("file PATH").
    /// </summary>
    public class ProjectTests
    {
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "vision-project-tests");

        /// <summary>A project file as the program writes it: a canvas holding a text, an image (its PNG beside) and a shape.</summary>
        static string WriteProject(string name)
        {
            byte[] png;
            using (var bitmap = new Bitmap(8, 4))
            using (var stream = new MemoryStream())
            {
                bitmap.SetPixel(1, 1, System.Drawing.Color.Red);
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            string crc = sha_1.Get_SHA1(png);
            var canvas = new VisionCanvas { DisplayName = "第一幕" };
            canvas.location.Position = new Vector3(1, 2, 3);
            var text = new VisionText { PlainText = "欢迎" };
            text.location.Position = new Vector3(0.1f, 0.2f, 0);
            var image = new VisionImage { ImageCRC = crc, ImageColor = new Color(1, 0.5f, 0.25f, 1) };
            var shape = new VisionShape(new SVGModule { Width = 240, Height = 160, Style = new StrokeStyle { color = Color.black, fill = Color.white, Width = 1.5f }, Type = "SvgShape_Rectangle" });
            var project = new VisionProject();
            project.Data = new[] { new VisionGroup { Canvas = canvas, Texts = new List<VisionText> { text }, Images = new List<VisionImage> { image }, Shapes = new List<VisionShape> { shape }, Videos = new List<VisionVideo>() } };
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, name);
            using (var zip = new ZipFile(System.Text.Encoding.UTF8))
            {
                zip.AddEntry("____config", new System.Text.UTF8Encoding(false).GetBytes(JsonMapper.ToJson(project)));
                zip.AddEntry(crc + ".img", png);
                zip.Save(path);
            }
            return path;
        }

        static VisionProject ReadProject(string path)
        {
            using (var zip = ZipFile.Read(path))
            using (var reader = new StreamReader(zip["____config"].OpenReader()))
                return JsonMapper.ToObject<VisionProject>(reader.ReadToEnd());
        }

        // 3 and 2. Open a project file from the home page: the editor restores its canvas, text, image and shape; saved as
        // another file (Ctrl+Shift+S), it holds the same items with the same values, and the image beside.
        [Fact]
        public void OpenedProjectIsRestoredAndSavedAsTheSame()
        {
            string opened = WriteProject("opened.fsv"), saved = Path.Combine(Folder, "saved.fsv");
            File.Delete(saved);
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {opened}\nclick OpenExistProject" :
                line == "0" ? $"file {saved}\nkeys LeftControl+LeftShift+S" : null, // "0": InitializeScene's log once restored
                done: _ => File.Exists(saved) && ZipFile.IsZipFile(saved, true));

            Assert.True(File.Exists(saved), log);
            var before = ReadProject(opened).Data.Single();
            var after = ReadProject(saved).Data.Single();
            Assert.Equal(before.Canvas.DisplayName, after.Canvas.DisplayName);
            Assert.True(Vector3.Distance(before.Canvas.location.Position, after.Canvas.location.Position) < 1e-3f);
            Assert.Equal("欢迎", after.Texts.Single().PlainText);
            Assert.True(Vector3.Distance(before.Texts[0].location.Position, after.Texts.Single().location.Position) < 1e-3f);
            Assert.Equal(before.Images[0].ImageCRC, after.Images.Single().ImageCRC);
            Assert.Equal(before.Images[0].ImageColor, after.Images.Single().ImageColor);
            Assert.Equal("SvgShape_Rectangle", after.Shapes.Single().svgModule.Type);
            Assert.Equal(240f, after.Shapes[0].svgModule.Width);
            using (var zip = ZipFile.Read(saved))
                Assert.NotNull(zip[before.Images[0].ImageCRC + ".img"]);
        }
    }
}

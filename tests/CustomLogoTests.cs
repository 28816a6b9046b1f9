using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// Custom logos (issue 10) and the project save's logo handler (issue 4), run from the start (the Player) as a user does:
    /// the editor's custom logo button, the logo panel's buttons, the file dialog's answer ("file PATH") and Ctrl+S.
    /// </summary>
    public class CustomLogoTests
    {
        // In a new project the user adds a .png as a logo in the logo panel and applies it; the saved project holds it as a
        // .vlf file; opened again from the home page, the logo panel finds it back in the project.
        [Fact]
        public void LogoIsSavedWithTheProjectAndBackWhenOpened()
        {
            string folder = Path.Combine(Path.GetTempPath(), "vision-logo-tests"), png = Path.Combine(folder, "logo.png"), saved = Path.Combine(folder, "logo.fsv");
            Directory.CreateDirectory(folder);
            File.Delete(saved);
            using (var bitmap = new Bitmap(6, 3))
            {
                bitmap.SetPixel(2, 1, System.Drawing.Color.Blue);
                bitmap.Save(png, ImageFormat.Png);
            }
            int homePages = 0, editors = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
            {
                if (line.Contains("[Player] scene 1 (HomePage) loaded"))
                    return ++homePages == 1 ? "click CreateNewVisionProject\nclick CreateEmpty" : $"file {saved}\nclick OpenExistProject";
                if (line.Contains("[Player] scene 2 (Editor) loaded"))
                    return ++editors == 1 ? $"file {png}\nclick CustomLogo\nclick Add" : "file\nclick CustomLogo"; // "file": a frame for the scene's Start
                if (line.Contains("[FileBrowser] -> " + png))
                {
                    Thread.Sleep(2000); // the dialog's answer reaches the panel
                    return $"click Apply\nfile {saved}\nkeys LeftControl+S";
                }
                if (line.Contains("[FileBrowser] -> " + saved) && homePages == 1)
                {
                    for (int i = 0; i < 100 && !(File.Exists(saved) && ZipFile.IsZipFile(saved, true)); i++) Thread.Sleep(100);
                    return "click HomePage";
                }
                return null;
            }, done: all => all.Contains("从本地读取了1个Logo文件"));

            Assert.Contains("从本地读取了0个Logo文件", log);
            Assert.Contains("从本地读取了1个Logo文件", log);
            using (var zip = ZipFile.Read(saved))
            {
                var entry = zip.Single(e => e.FileName.EndsWith(".vlf"));
                var vlf = Path.Combine(folder, "saved.vlf");
                using (var file = File.Create(vlf))
                    entry.Extract(file);
                Assert.Equal(File.ReadAllBytes(png), CustomLogo.FromFile(vlf).logoData);
            }
        }

        // 4. The project's logos over the preview and the video output (CustomLogoGuiPanel): each .vlf in the project shows
        // its picture at its anchor and offset; a click opens its link; cleared, none is left.
        [Fact]
        public void ProjectLogosAreShownAndOpenTheirLink()
        {
            UnityEngine.EngineHost.Reset();
            string png = Path.Combine(Path.GetTempPath(), "vision-logo-tests", "gui.png"), vlf = Path.Combine(".fsv~", "gui-test.vlf");
            Directory.CreateDirectory(Path.GetDirectoryName(png));
            Directory.CreateDirectory(".fsv~");
            using (var bitmap = new Bitmap(6, 3))
                bitmap.Save(png, ImageFormat.Png);
            var logo = new CustomLogo(png) { url = "www.vision.example", Anchor = UnityEngine.TextAnchor.LowerRight, x = -10, y = 12 };
            using (var stream = logo.ToStream())
                File.WriteAllBytes(vlf, ((MemoryStream)stream).ToArray());
            try
            {
                var panel = new UnityEngine.GameObject("LogoDrawer", typeof(UnityEngine.RectTransform)).AddComponent<CustomLogoGuiPanel>();
                var prefab = new UnityEngine.GameObject("logo", typeof(UnityEngine.RectTransform), typeof(UnityEngine.UI.RawImage)).AddComponent<CustomLogoGui>();
                prefab.transform.SetParent(panel.transform, false);
                typeof(CustomLogoGuiPanel).GetField("prefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(panel, prefab);
                UnityEngine.EngineHost.Step();

                panel.Regen();
                var shown = panel.GetComponentsInChildren<CustomLogoGui>().Single();
                var rect = (UnityEngine.RectTransform)shown.transform;
                Assert.Equal(new UnityEngine.Vector2(1, 0), rect.anchorMin);
                Assert.Equal(new UnityEngine.Vector2(-10, 12), rect.anchoredPosition);
                Assert.Equal(6, shown.GetComponent<UnityEngine.UI.RawImage>().texture.width);
                shown.OnPointerClick(null);
                Assert.Equal("http://www.vision.example", CalraRio.Windows.Opened.Last());
                panel.Clear();
                UnityEngine.EngineHost.Step();
                Assert.Empty(panel.GetComponentsInChildren<CustomLogoGui>());
            }
            finally { File.Delete(vlf); }
        }
    }
}

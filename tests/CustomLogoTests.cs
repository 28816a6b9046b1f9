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
        static T Part<T>(UnityEngine.Component parent, string name) where T : UnityEngine.Component
        {
            var go = new UnityEngine.GameObject(name, typeof(UnityEngine.RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        static void Set(object target, string field, object value) => target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>A logo file (.vlf) of the open project, alone there (others that a started program left are removed).</summary>
        static string ProjectLogo(CustomLogo logo)
        {
            Directory.CreateDirectory(".fsv~");
            foreach (var old in Directory.GetFiles(".fsv~", "*.vlf")) File.Delete(old);
            string vlf = Path.GetFullPath(Path.Combine(".fsv~", "test.vlf"));
            using (var stream = logo.ToStream())
                File.WriteAllBytes(vlf, ((MemoryStream)stream).ToArray());
            return vlf;
        }

        static string Png(int width, int height)
        {
            string png = Path.Combine(Path.GetTempPath(), "vision-logo-tests", $"logo{width}x{height}.png");
            Directory.CreateDirectory(Path.GetDirectoryName(png));
            using (var bitmap = new Bitmap(width, height))
                bitmap.Save(png, ImageFormat.Png);
            return png;
        }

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
            string vlf = ProjectLogo(new CustomLogo(Png(6, 3)) { url = "www.vision.example", Anchor = UnityEngine.TextAnchor.LowerRight, x = -10, y = 12 });
            try
            {
                var panel = new UnityEngine.GameObject("LogoDrawer", typeof(UnityEngine.RectTransform)).AddComponent<CustomLogoGuiPanel>();
                Set(panel, "prefab", Part<UnityEngine.UI.RawImage>(panel, "logo").gameObject.AddComponent<CustomLogoGui>());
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

        // 4. The logo panel: the project's logo, picked in the list, gets the typed link and, dragged to the lower right of
        // the preview area, that anchor cell and its offset; "apply" writes them into its .vlf file; picked again, "delete"
        // removes the file.
        [Fact]
        public void LogoPanelSetsLinkAnchorAndOffsetAndDeletes()
        {
            UnityEngine.EngineHost.Reset();
            string vlf = ProjectLogo(new CustomLogo(Png(8, 4)));
            // the panel as the editor scene holds it: its controls, the preview area with the logo's editable copy, the list
            var panel = new UnityEngine.GameObject("UserCustomLogoPanel", typeof(UnityEngine.RectTransform), typeof(UnityEngine.CanvasGroup)).AddComponent<UserCustomLogoPanel>();
            var buttons = new[] { "Close", "Cancel", "Apply", "Delete", "Add" }.ToDictionary(b => b, b => Part<UnityEngine.UI.Button>(panel, b));
            foreach (var button in buttons)
                Set(panel, button.Key, button.Value);
            Set(panel, "titleText", Part<UnityEngine.UI.Text>(panel, "title"));
            var url = Part<UnityEngine.UI.InputField>(panel, "url");
            Set(panel, "urlInputField", url);
            var anchors = Part<UnityEngine.UI.Dropdown>(panel, "anchor");
            for (int i = 0; i < 9; i++) anchors.options.Add(new UnityEngine.UI.Dropdown.OptionData(((UnityEngine.TextAnchor)i).ToString()));
            Set(panel, "AnchorDropDownSet", anchors);
            foreach (var axis in new[] { "X", "Y" })
            {
                var box = Part<NumberBox>(panel, axis);
                Set(box, "InputField", Part<UnityEngine.UI.InputField>(box, "input"));
                Set(panel, "offset" + axis, box);
            }
            var area = Part<UnityEngine.RectTransform>(panel, "area");
            area.sizeDelta = new UnityEngine.Vector2(600, 300);
            var edit = Part<UnityEngine.UI.RawImage>(area, "edit").gameObject.AddComponent<CustomLogoEdit>();
            Set(edit, "image", edit.GetComponent<UnityEngine.UI.RawImage>());
            Set(edit, "selectionRect", Part<UnityEngine.RectTransform>(edit, "selection"));
            Set(panel, "prefab", edit);
            var item = Part<CustomLogoHierarchy>(Part<AutoSizePanel>(panel, "list"), "item");
            Set(item, "CurrentSelected", Part<UnityEngine.UI.Image>(item, "selected"));
            Set(item, "image", Part<UnityEngine.UI.RawImage>(item, "thumb"));
            var ds = System.Activator.CreateInstance(typeof(UserCustomLogoPanel).GetNestedType("DsInfo", System.Reflection.BindingFlags.NonPublic), true);
            Set(ds, "prefab", item);
            Set(panel, "Ds", ds);
            UnityEngine.EngineHost.Step();

            panel.SetOn();
            UnityEngine.EngineHost.Step();
            var listed = panel.GetComponentsInChildren<CustomLogoHierarchy>().Single();
            listed.OnPointerClick(null);
            Assert.True(UnityEngine.EngineHost.RunUntil(() => UserCustomLogoPanel.Logo != null, 100));
            url.text = "www.vision.example";
            var dragged = area.GetComponentsInChildren<CustomLogoEdit>().Single();
            var press = new UnityEngine.EventSystems.PointerEventData(null) { pressPosition = new UnityEngine.Vector2(10, 10) };
            dragged.OnPointerDown(press);
            press.position = new UnityEngine.Vector2(560, -270); // from the upper left corner (its anchor) to the lower right
            dragged.OnDrag(press);
            UnityEngine.EngineHost.Step();
            dragged.OnPointerUp(press);
            Assert.Equal((int)UnityEngine.TextAnchor.LowerRight, anchors.value);
            var offset = ((UnityEngine.RectTransform)dragged.transform).anchoredPosition;
            buttons["Apply"].onClick.Invoke();
            CustomLogo saved = null;
            for (int i = 0; i < 100 && saved?.url != "www.vision.example"; i++, Thread.Sleep(50)) // written in the background
                try { saved = CustomLogo.FromFile(vlf); } catch (IOException) { }
            Assert.Equal(("www.vision.example", UnityEngine.TextAnchor.LowerRight, (int)offset.x, (int)offset.y), (saved.url, saved.Anchor, saved.x, saved.y));

            panel.SetOn();
            UnityEngine.EngineHost.Step();
            panel.GetComponentsInChildren<CustomLogoHierarchy>().Single().OnPointerClick(null);
            Assert.True(UnityEngine.EngineHost.RunUntil(() => UserCustomLogoPanel.Logo != null, 100));
            Assert.Equal("www.vision.example", url.text);
            buttons["Delete"].onClick.Invoke();
            Assert.False(File.Exists(vlf));
        }
    }
}

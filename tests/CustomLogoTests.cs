using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// Custom logos and the project save's logo handler, run from the start (the Player) as a user does:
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
            // The old save is deleted so that the wait below can only see the new one.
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
                    // The save dialog's answer is the project path.
                    return $"click Apply\nfile {saved}\nkeys LeftControl+S";
                }
                // Only the first save leads back home, and only once the file is a complete zip.
                if (line.Contains("[FileBrowser] -> " + saved) && homePages == 1)
                {
                    // This waits at most 100 × 100 ms = 10 s.
                    for (int i = 0; i < 100 && !(File.Exists(saved) && ZipFile.IsZipFile(saved, true)); i++) Thread.Sleep(100);
                    return "click HomePage";
                }
                return null;
            }, done: all => all.Contains("从本地读取了1个Logo文件"));

            // The new project's editor finds no logo, while the reopened one finds the saved logo.
            Assert.Contains("从本地读取了0个Logo文件", log);
            Assert.Contains("从本地读取了1个Logo文件", log);
            using (var zip = ZipFile.Read(saved))
            {
                var entry = zip.Single(e => e.FileName.EndsWith(".vlf"));
                var vlf = Path.Combine(folder, "saved.vlf");
                using (var file = File.Create(vlf))
                    entry.Extract(file);
                // The .vlf keeps the .png's bytes unchanged.
                Assert.Equal(File.ReadAllBytes(png), CustomLogo.FromFile(vlf).logoData);
            }
        }

        // A project with a canvas and a logo linked to a site: the editor's preview shows the logo, and a click on it opens the site.
        [Fact]
        public void PreviewShowsTheProjectsLogoAndItsClickOpensTheUrl()
        {
            string path = ProjectTests.WriteProject("logo-preview.fsv"), png = Path.GetFullPath("logo.png");
            using (var bitmap = new Bitmap(6, 3)) bitmap.Save(png, ImageFormat.Png);
            var logo = new CustomLogo(png) { url = "example.com/logo" };
            using (var zip = ZipFile.Read(path))
            {
                zip.AddEntry("logo.vlf", ((MemoryStream)logo.ToStream()).ToArray());
                zip.Save();
            }
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line.Contains("[Player] scene 2 (Editor) loaded") ? HomePageTests.Later("click PreviewAll\nfile\nclick logo.vlf") : null,
                done: all => all.Contains("打开 http://example.com/logo"));
            Assert.Contains("打开 http://example.com/logo", log);
        }

        /// <summary>
        /// throwOnError is true, so a missing Player assembly fails every test here at type
        /// initialisation.
        /// </summary>
        static readonly Type player = Type.GetType("Player.Program, Player", true);

        /// <summary>An object of the editor scene as the start makes and fills it (its placeholders, Beside, Children).</summary>
        static T Scene<T>(Vector2 size) where T : Component
        {
            // Placeholder and Fill are the Player's non-public statics, reached through
            // reflection.
            var go = (GameObject)player.GetMethod("Placeholder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { typeof(T), typeof(T).Name, null });
            ((RectTransform)go.transform).sizeDelta = size;
            var component = go.AddComponent<T>();
            player.GetMethod("Fill", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { component, go.transform, 0, new List<Component>() });
            go.SetActive(true);
            return component;
        }

        /// <summary>A project's logo (.fsv~/logo.vlf), selected in the logo panel's list, dragged from the panel's upper left corner towards its lower right.</summary>
        static CustomLogoEdit DragLogo(out UserCustomLogoPanel panel, out string vlf)
        {
            EngineHost.Reset();
            Directory.CreateDirectory(".fsv~");
            // Old .vlf files are removed so that the list holds only this logo.
            foreach (var old in Directory.GetFiles(".fsv~", "*.vlf")) File.Delete(old);
            string png = Path.GetFullPath("logo.png");
            vlf = Path.GetFullPath(".fsv~/logo.vlf");
            using (var bitmap = new Bitmap(40, 20)) bitmap.Save(png, ImageFormat.Png);
            using (var stream = new CustomLogo(png).ToStream()) File.WriteAllBytes(vlf, ((MemoryStream)stream).ToArray());

            panel = Scene<UserCustomLogoPanel>(new Vector2(600, 300));
            EngineHost.Step();
            panel.SetOn();
            EngineHost.Step();
            panel.GetComponentInChildren<CustomLogoHierarchy>().OnPointerClick(null);
            // Selection has up to 30 frames to arrive.
            Assert.True(EngineHost.RunUntil(() => CustomLogoEdit.selected, 30));
            var edit = CustomLogoEdit.selected;
            // The drag ends 50 short of the 600x300 panel's right and bottom edges. That becomes
            // the lower right cell with offset (−50, 50).
            var drag = new PointerEventData(null) { pressPosition = Vector2.zero, position = new Vector2(550, -250) };
            edit.OnPointerDown(drag);
            edit.OnDrag(drag);
            EngineHost.Step(2);
            edit.OnPointerUp(drag);
            return edit;
        }

        // A project's logo gets a url in the logo panel and is dragged to the lower right: the url, that anchor cell and the
        // offset from it are applied to its .vlf file; the preview's logo panel shows it there; selected again in the logo
        // panel, the Delete key deletes the file.
        [Fact]
        public void LogoDraggedToACornerIsShownThereAndDeleted()
        {
            var edit = DragLogo(out var panel, out var vlf);
            panel.transform.Find("urlInputField").GetComponent<InputField>().text = "example.com/logo";
            Assert.Equal(TextAnchor.LowerRight, UserCustomLogoPanel.Logo.Anchor);
            panel.Apply.onClick.Invoke();
            CustomLogo saved = null;
            for (int i = 0; i < 400 && saved?.url != "example.com/logo"; i++, Thread.Sleep(50)) // written on the thread pool (Task.Run), which a long test run can keep busy for seconds
                try { saved = CustomLogo.FromFile(vlf); } catch (IOException) { }
            Assert.Equal(("example.com/logo", TextAnchor.LowerRight, -50, 50), (saved.url, saved.Anchor, saved.x, saved.y));

            var preview = Scene<CustomLogoGuiPanel>(new Vector2(600, 300));
            EngineHost.Step();
            preview.Regen();
            var shown = preview.GetComponentsInChildren<CustomLogoGui>().Single();
            // The preview places the logo at the same world position as the edited one.
            Assert.Equal(edit.transform.position, shown.transform.position);

            panel.SetOn();
            EngineHost.Step();
            panel.GetComponentInChildren<CustomLogoHierarchy>().OnPointerClick(null);
            Assert.True(EngineHost.RunUntil(() => CustomLogoEdit.selected, 30));
            // The key is held for exactly one frame.
            Input.SetKey(KeyCode.Delete, true);
            EngineHost.Step();
            Input.SetKey(KeyCode.Delete, false);
            Assert.False(File.Exists(vlf));
        }

        // An offset typed in the logo panel after a drag moves the logo on that axis only (the drag's offsets reach the logo).
        [Fact]
        public void OffsetTypedAfterADragMovesOnlyThatAxis()
        {
            var edit = DragLogo(out var panel, out _);
            panel.transform.Find("offsetY").GetComponent<NumberBox>().SetValue(40);
            // y takes the typed 40, and x keeps the drag's −50.
            Assert.Equal(new Vector2(-50, 40), edit.Rect.anchoredPosition);
        }
    }
}

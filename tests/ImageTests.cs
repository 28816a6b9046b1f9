using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.UI;
using VisionManager.Assets.Image;
using Vision.Tools.Security;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Images, run from the start (the Player) with the editor's buttons and boxes.</summary>
    public class ImageTests
    {
        /// <summary>
        /// Writes a blank PNG of the given pixel size into the folder and returns its path. The
        /// bitmap is disposed once saved.
        /// </summary>
        static string Png(string folder, string name, int width, int height)
        {
            string png = Path.Combine(folder, name);
            using (var bitmap = new Bitmap(width, height))
                bitmap.Save(png, ImageFormat.Png);
            return png;
        }

        // An image uploaded into a new canvas is selected, replaced by another file (30x10) and edited in the image
        // panel: native size, a height, keep aspect, position, colour (picker's hex box), alpha, rotation, flip; all saved.
        // ("Image0 BY 2": the image's object, named by MonoVisionImage after its place and its canvas's group index.)
        [Fact]
        public void ImageIsInsertedReplacedAndEdited()
        {
            string path = ProjectTests.WriteProject("image.fsv"), folder = Path.GetDirectoryName(path);
            string first = Png(folder, "first.png", 16, 8), second = Png(folder, "second.png", 30, 10);
            // The saved image refers to its file by this SHA-1 of the bytes, and the project zip
            // stores the data under the hash plus ".img". Both are checked below.
            string crc = sha_1.Get_SHA1(File.ReadAllBytes(second)), panel = "ImagePropertiesPanel/";
            int restored = 0; // "0": InitializeScene's log once the project is restored
            // Each log line is answered with the next commands or null. "++restored == 1" acts on
            // the first "0" only, so a later one cannot create a second canvas.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? $"click CreateNew\nclick toggle[0]\nfile {first}\nclick Upload" :
                line.Contains("[FileBrowser] -> " + first) ? HomePageTests.Later($"click Image0 BY 2\nfile {second}\nclick ChoseFileInstead") :
                line.Contains("[FileBrowser] -> " + second) ? HomePageTests.Later($"click setNativeSize\nclick {panel}SizeY/InputField\ntype 40\\n\nclick setScaleSize\n" +
                    $"click {panel}PositionX/InputField\ntype 0.25\\n\nclick {panel}PositionY/InputField\ntype -0.125\\n\nclick {panel}Color\nclick HexColorTxt\ntype 3366CC\\n\nclick ColorPicker/submit\n" +
                    $"click {panel}Alpha/InputField\ntype 0.5\\n\nclick {panel}EulerAngleZ/InputField\ntype 30\\n\nclick HorizonFlip\nkeys LeftControl+S\nclose") : null);

            var canvas = ProjectTests.ReadProject(path).Data[1];
            var image = canvas.Images.Single();
            Assert.Equal(crc, image.ImageCRC);
            using (var zip = ZipFile.Read(path))
                Assert.True(zip.ContainsEntry(crc + ".img"), log);
            // Typing a height of 40 gives 30x40, whose diagonal is 50. Keeping the 3:1 aspect at
            // that diagonal gives 50·3/√10 ≈ 47.434 by 50/√10 ≈ 15.811. The check compares to 2
            // decimal places.
            Assert.Equal(47.434f, image.SizeDelta.x, 2); // 30x10 at the size of 30x40
            Assert.Equal(15.811f, image.SizeDelta.y, 2);
            var position = (image.location.Position - canvas.Canvas.location.Position) * 1000; // the canvas turned nowhere, a pixel 0.001 in the world (the 2D root's scale)
            // The angle is rounded to 4 places because the array comparison is exact and the Z
            // Euler angle read back may not be exactly 30.
            Assert.Equal(new[] { 0.25f, -0.125f, 30f }, new[] { position.x, position.y, (float)System.Math.Round(image.location.EulerAngles.z, 4) });
            // Hex 3366CC is 51, 102 and 204 out of 255, which is 0.2, 0.4 and 0.8. Alpha 0.5 comes
            // from the Alpha field, not the picker.
            Assert.True(image.ImageColor == new UnityEngine.Color(0.2f, 0.4f, 0.8f, 0.5f), image.ImageColor.ToString()); // Color's ==: to within 1e-5
            // Only the horizontal flip was clicked.
            Assert.True(image.HorizonFlip && !image.VerticalFlip);
        }

        // The picture list is fetched from the vendor (taxonomy, then a page), and the address of one of its pictures,
        // downloaded in the image panel, adds that picture to the selected canvas; it is saved with the project.
        [Fact]
        public void PictureDownloadedIsAddedToTheCanvas()
        {
            string path = ProjectTests.WriteProject("picture.fsv"), url = "http://files.example/vision3d/pictures/sky.png";
            string crc = sha_1.Get_SHA1(File.ReadAllBytes(Path.Combine("VendorApi", "data", "files.example", "vision3d", "pictures", "sky.png")));
            int restored = 0;
            bool listed = false, downloaded = false; // saved once both are in: the list's page comes when it comes
            // The non-short-circuit & always runs each assignment. The first arrival of either
            // event sets its flag and fires only if the other has already come, so exactly one
            // save follows, whatever the order.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? $"click CreateNew\nclick toggle[0]\nclick AddressInputField\ntype {url}\\n\nclick Download" :
                (line.Contains("GET http://images.example/client/resource/fsvs-picture?catid=") ? !listed & (listed = true) & downloaded :
                 line.Contains($"GET {url} -> 200") && !downloaded & (downloaded = true) & listed) ? HomePageTests.Later("keys LeftControl+S\nclose") : null);

            // The taxonomy has to be fetched before any page of the list.
            Assert.Contains("GET http://images.example/client/resource/fsvs-picture/taxonomy -> 200", log);
            Assert.Contains("GET http://images.example/client/resource/fsvs-picture?catid=", log);
            Assert.Equal(crc, ProjectTests.ReadProject(path).Data[1].Images.Single().ImageCRC);
            using (var zip = ZipFile.Read(path))
                Assert.True(zip.ContainsEntry(crc + ".img"));
        }

        // The picture library lists the vendor's pictures that match the keyword typed: a word no picture has lists
        // nothing, "草" only the grass.
        [Fact]
        public void PictureListFollowsTheKeyword()
        {
            string path = ProjectTests.WriteProject("pictures.fsv");
            const string listed = "Container/prefab(Clone)"; // an item shown ("(hidden)": put back)
            // The list comes in three answers. catid=0 is the editor's first list. catid=1 with an
            // empty search is the full list. Then each typed keyword's request is answered in
            // turn.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line.Contains("fsvs-picture?catid=0&") ? HomePageTests.Later("click toggle[0]") : // the editor's first list is in
                Regex.IsMatch(line, @"fsvs-picture\?catid=1&.*&search= -> 200") ? HomePageTests.Later($"find {listed}\nclick Keyword\ntype 没有\\n") :
                line.EndsWith("&search=%E6%B2%A1%E6%9C%89 -> 200") ? HomePageTests.Later($"find {listed}\nclick Keyword\ntype 草\\n") :
                line.EndsWith("&search=%E8%8D%89 -> 200") ? HomePageTests.Later($"find {listed}\ntext {listed}/title\nclose") : null);

            // Splitting at each "click Keyword" gives one part per list: the full one, then the
            // list after each keyword. With Multiline, $ ends at each line, so "found" lines
            // ending in "(hidden)" are not counted.
            var shown = Regex.Split(log, @"\[Player\] click Keyword").Select(part => Regex.Matches(part, "found .*/" + Regex.Escape(listed) + "$", RegexOptions.Multiline).Count).ToArray();
            Assert.True(new[] { 2, 0, 1 }.SequenceEqual(shown), log); // both pictures, none, the grass
            Assert.Contains($"[Player] text {listed}/title: 草地", log);
        }

        // An image uploaded into a new canvas is listed in the image library's local page (本地, the filter's last
        // category, after the vendor's one); a local item, pressed and released with the pointer on an empty spot of the
        // editor, adds a second image to the canvas; back on the vendor's page, its picture's item, dropped the same way,
        // downloads the picture and adds it as a third; all are saved, the vendor's picture with its data.
        [Fact]
        public void LocalImageIsDraggedIntoTheEditor()
        {
            string path = ProjectTests.WriteProject("local.fsv"), first = Png(Path.GetDirectoryName(path), "first.png", 16, 8), url = "http://files.example/vision3d/pictures/grass.png"; // the list's item clicked: its last, 草地
            string crc = sha_1.Get_SHA1(File.ReadAllBytes(Path.Combine("VendorApi", "data", "files.example", "vision3d", "pictures", "grass.png")));
            int restored = 0, dropped = 0;
            bool shown = false;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
            {
                // After the first drop, toggle[0] shows the panel again. The next list fetch means
                // the vendor's page is up.
                if (line == "[Player] click toggle[0]" && dropped == 1) shown = true; // the panel shown again: the vendor's page
                if (shown && line.Contains("GET http://images.example/client/resource/fsvs-picture?catid="))
                {
                    shown = false;
                    return HomePageTests.Later("click prefab(Clone)"); // its picture's item, dropped
                }
                return line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                    line == "0" && ++restored == 1 ? $"click CreateNew\nmouse 1800 100\nclick toggle[0]\nfile {first}\nclick Upload" :
                    line.Contains("[FileBrowser] -> " + first) ? HomePageTests.Later("click ImageFilter\nclick Item 1\nclick prefab(Clone)") :
                    line == "[Player] click prefab(Clone)" && ++dropped == 1 ? HomePageTests.Later("click toggle[0]") :
                    dropped == 2 && line.Contains($"GET {url} -> 200") ? HomePageTests.Later("keys LeftControl+S\nclose") : null;
            });

            var images = ProjectTests.ReadProject(path).Data[1].Images;
            // The vendor's picture is added last, as the third image.
            Assert.True(images.Count == 3 && images[2].ImageCRC == crc, log);
            using (var zip = ZipFile.Read(path))
                Assert.True(zip.ContainsEntry(crc + ".img"));
        }

        // The image library's panel as the editor's scene holds it (inactive until the caller shows it): its container of
        // thumbnails of this size, their prefab, the page control box, the category dropdown, the keyword field.
        static (ImageItemsContainer, LimitedPanel, GraphicPreviewItem) Library(Vector2 size)
        {
            var go = new GameObject("ImagesContainer", typeof(RectTransform));
            // Inactive while it is built, so no Awake or OnEnable runs before the serialized
            // fields are set. They run when the caller activates it.
            go.SetActive(false);
            var container = go.AddComponent<ImageItemsContainer>();
            var panel = PropertyTests.Child<LimitedPanel>(go, "Container");
            PropertyTests.SetSerialized(panel, "size", size);
            var prefab = PropertyTests.Child<GraphicPreviewItem>(panel.gameObject, "prefab");
            PropertyTests.SetSerialized(prefab, "preview", PropertyTests.Child<RawImage>(prefab.gameObject, "preview"));
            PropertyTests.SetSerialized(prefab, "title", PropertyTests.Child<Text>(prefab.gameObject, "title"));
            PropertyTests.SetSerialized(container, "Container", panel);
            PropertyTests.SetSerialized(container, "prefab", prefab);
            var box = PropertyTests.Child<LimitedPanelControlBox>(go, "ControlBox");
            foreach (var button in new[] { "First", "Previour", "Next", "Last", "Go" })
                PropertyTests.SetSerialized(box, button, PropertyTests.Child<Button>(box.gameObject, button));
            PropertyTests.SetSerialized(box, "pageInputField", PropertyTests.Child<InputField>(box.gameObject, "page"));
            PropertyTests.SetSerialized(box, "PagesTexts", PropertyTests.Child<Text>(box.gameObject, "pages"));
            PropertyTests.SetSerialized(container, "ControlBox", box);
            PropertyTests.SetSerialized(container, "ImageFilter", PropertyTests.Child<Dropdown>(go, "ImageFilter"));
            // Keyword and search are assigned directly. The other fields are set by their
            // serialized names.
            container.Keyword = PropertyTests.Child<InputField>(go, "Keyword");
            container.search = PropertyTests.Child<Button>(go, "search");
            return (container, panel, prefab);
        }

        // The image library's local page: each image of the program's assets (one loaded from a file) gets an item of
        // the container (a copy of its hidden prefab), showing its thumbnail and its file's name.
        [Fact]
        public void LocalImagesAreListed()
        {
            EngineHost.Reset();
            Assert.True(ImageAsset.CreateFromFile(Png(Path.GetTempPath(), "local.png", 12, 6), out var asset));
            VisionApp.assets.AddImage(asset);
            var (container, panel, prefab) = Library(new Vector2(120, 90));
            container.gameObject.SetActive(true);
            // One frame lets the container, now active, fill its list.
            EngineHost.Step();

            // The hidden prefab sits under the same panel, so it is excluded.
            var item = panel.GetComponentsInChildren<GraphicPreviewItem>().Single(i => i != prefab);
            // The title is the file name without its extension.
            Assert.Equal("local", item.GetComponentInChildren<Text>().text);
            // The thumbnail is the loaded image itself, 12 pixels wide.
            Assert.Equal(12, item.GetComponentInChildren<RawImage>().texture.width);
        }

        // The vendor's pictures page by page: with one thumbnail a page, the first page lists the first picture, and
        // the next page (the control box's "next") the second only.
        [Fact]
        public void PicturePagesDoNotRepeat()
        {
            EngineHost.Reset();
            using (new VendorApiHost())
            {
                DownloadHelper.CheckSUM(); // the downloader, as the launcher starts it
                var (container, panel, prefab) = Library(new Vector2(300, Screen.height)); // the panel's width and height: one a page
                // Items put back stay as hidden children, so only the active ones count as shown.
                Func<string> shown = () => string.Join(",", panel.GetComponentsInChildren<GraphicPreviewItem>().Where(i => i != prefab && i.gameObject.activeSelf).Select(i => i.GetComponentInChildren<Text>().text));
                container.gameObject.SetActive(true);
                // The vendor's list arrives asynchronously, so this polls instead of checking
                // once.
                Assert.True(AccountTests.Until(() => shown() == "蓝天"), shown());
                container.transform.Find("ControlBox/Next").GetComponent<Button>().onClick.Invoke();
                Assert.True(AccountTests.Until(() => shown() == "草地"), shown());
            }
        }
    }
}

using System.IO;
using UnityEngine;
using Xunit;

namespace Vision.Tests
{
    public class FontStartTests
    {
        /// <summary>Two DejaVu fonts in Managed/Fonts, then workStart's font steps.</summary>
        internal static void RunStartFontSteps()
        {
            Directory.CreateDirectory("Managed/Fonts");
            // The copies overwrite earlier ones, so every run starts from the same two DejaVu
            // files under these names.
            foreach (var name in new[] { "DejaVuSerif.ttf", "DejaVuSans-Bold.ttf" })
                File.Copy("/usr/share/fonts/truetype/dejavu/" + name, "Managed/Fonts/" + name, true);
            FontManager.Initialize();
            FontUtil_MovieDirector.UpdateFontDetailDatabase();
            FontUtil_MovieDirector.UpdateFontLangsDetail();
            FontUtil_MovieDirector.FetchDataFromDatabase();
            // These steps keep workStart's order: the database is updated and fetched before
            // ListFont is read, and only then is FontManager filled and sorted.
            FontManager.RegisterFonts(FontUtil_MovieDirector.ListFont());
            FontManager.RegisterDefaultFont();
            FontManager.SortFonts();
        }

        // The start's font steps (ApplicationLauncher.workStart): each font file found in Managed/Fonts gets its row in Managed/font.db
        // with a preview drawn by Managed/FontFilePreviewImageGenerator.exe and is listed by FontManager, and the default font
        // (Managed/SourceHanSansCN.ttf) is registered as the Chinese fallback of every unknown font name.
        [Fact]
        public void StartRegistersTheFontsFound()
        {
            EngineHost.Reset();
            // Without font.db, every font file gets its row and its preview drawn anew, so the
            // thumbnail check sees a fresh drawing.
            File.Delete("Managed/font.db");
            RunStartFontSteps();

            foreach (var (name, family) in new[] { ("DejaVuSerif.ttf", "DejaVu Serif"), ("DejaVuSans-Bold.ttf", "DejaVu Sans") })
            {
                string file = Path.GetFullPath("Managed/Fonts/" + name);
                var found = FontManager.GetENFonts().Find(f => VisionApp.FontCollection.GetFilePathByFontName(f.FontName) == file);
                Assert.NotNull(found);
                Assert.Equal(family, found.GetVisionFont().DisplayName);
                // At least one pixel with alpha above zero: the preview was drawn, not left blank.
                Assert.Contains(found.thunbnail.GetPixels32(), c => c.a > 0);
                Assert.NotNull(found.GetVisionFont().TMPFont);
            }

            VisionFont fallback = FontManager.GetVisionFont("no such font");
            Assert.Equal("思源黑体 简中", fallback.DisplayName);
            // The fallback is the same instance that is listed among the Chinese fonts.
            Assert.Contains(FontManager.GetCNFonts(), f => f.GetVisionFont() == fallback);
        }
    }
}

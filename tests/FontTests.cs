using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Vision.Tests.PropertyTests;

namespace Vision.Tests
{
    public class FontTests
    {
        const string Dejavu = "/usr/share/fonts/truetype/dejavu/";

        // The start's font steps (ApplicationLauncher.workStart) over Managed/Fonts, once per test process.
        internal static void StartFonts()
        {
            if (Vision.Reporter.VisionReporterUtility.Console == null) Vision.Reporter.VisionReporterUtility.INIT();
            // A non-empty English list is taken to mean the steps already ran in this process.
            if (FontManager.GetENFonts().Count > 0) return;
            FontStartTests.RunStartFontSteps();
        }

        /// <summary>
        /// Only for the files RunStartFontSteps copies; for any other file Find has nothing to
        /// return.
        /// </summary>
        internal static VisionFont Started(string file) => FontManager.GetENFonts()
            .Find(f => VisionApp.FontCollection.GetFilePathByFontName(f.FontName) == Path.GetFullPath("Managed/Fonts/" + file)).GetVisionFont();

        // The persistent canvas' font picker as the scene holds it (its list's item prefab under a toggle group), then Init as the start does.
        internal static VisionFontSelection Picker()
        {
            var go = new GameObject("UnityEngine.VisionFontSelection", typeof(RectTransform));
            var picker = go.AddComponent<VisionFontSelection>();
            picker.CNFonts = Child<Toggle>(go, "CNFonts");
            picker.AddFonts = Child<Button>(go, "AddFonts");
            picker.Filter = Child<InputField>(go, "Filter");
            picker.Slider = Child<Scrollbar>(go, "Slider");
            SetSerialized(picker, "host", go.GetComponent<RectTransform>());
            SetSerialized(picker, "body", Child<VisionFontSelectionBody>(go, "Body"));
            var list = Child<ToggleGroup>(go, "List");
            list.allowSwitchOff = true;
            var item = Child<Toggle>(list.gameObject, "PanelFontItem");
            Child<RawImage>(item.gameObject, "Thumb");
            Child<Text>(item.gameObject, "Label");
            SetSerialized(item.gameObject.AddComponent<PanelFontItem>(), "thumbLabel", item.GetComponentInChildren<RawImage>());
            // ds is a private nested type; the true argument lets Activator use its non-public
            // constructor.
            var ds = Activator.CreateInstance(typeof(VisionFontSelection).GetNestedType("ds", BindingFlags.NonPublic), true);
            SetSerialized(ds, "prefab", item.GetComponent<PanelFontItem>());
            SetSerialized(picker, "Ds", ds);
            // FontListVirtualPanel keeps the picker of the first scene in a static field; the tests' scenes are new each time
            typeof(FontListVirtualPanel).GetField("_ref", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, picker);
            EngineHost.Step();
            VisionFontSelection.Init();
            return picker;
        }

        // A text of the editor, in the default font.
        internal static MonoVisionText Text()
        {
            var go = new GameObject("text", typeof(RectTransform));
            go.AddComponent<TextMeshProUGUI>().font = VisionFont.GetDefaultFont();
            go.AddComponent<TMP_InputFieldCustom>().interactable = false;
            return go.AddComponent<MonoVisionText>();
        }

        /// <summary>
        /// dup and dup2 repoint descriptor 1 itself, so whatever writes to the process's standard
        /// output lands in the log, not only writes through Console.
        /// </summary>
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);

        // The add button: FileBrowser's answer (FILEBROWSER_ANSWER) comes back on a later frame; what the message boxes
        // print on standard output is kept.
        static string Add(VisionFontSelection picker, string file, Func<string, bool> done)
        {
            Environment.SetEnvironmentVariable("FILEBROWSER_ANSWER", file);
            string log = Path.GetTempFileName();
            // A copy of the real standard output, put back once the add is done.
            int stdout = dup(1);
            // ReadWrite sharing lets Said open the log while this stream still holds it.
            using (var f = new FileStream(log, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                dup2((int)f.SafeFileHandle.DangerousGetHandle(), 1);
                picker.AddFonts.onClick.Invoke();
                // The loop runs at most 200 rounds of 50 ms, about 10 seconds, stepping frames
                // until done holds; if it never does, the output so far is returned and the
                // caller's asserts fail with it.
                for (int i = 0; i < 200 && !done(Said(log)); i++) { Thread.Sleep(50); EngineHost.Step(); }
                dup2(stdout, 1);
            }
            // Cleared so that no later FileBrowser call gets this file as its answer.
            Environment.SetEnvironmentVariable("FILEBROWSER_ANSWER", null);
            string said = Said(log);
            File.Delete(log);
            return said;
        }

        static string Said(string log)
        {
            using (var r = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return r.ReadToEnd();
        }

        // A .ttf picked through the add button is copied into Managed/Fonts, registered, applied to the text and
        // offered by name, and so is a second one added after it, each listed in the picker; the first added again, or a
        // file that is not a font, is refused with its message.
        [Fact]
        public void AddButtonImportsAFontFileAndRefusesOthers()
        {
            EngineHost.Reset();
            // Files and history.db rows left by earlier runs are removed, or the first add would
            // be refused as already added.
            foreach (var name in new[] { "DejaVuSans", "DejaVuSerif-Bold" })
            {
                File.Delete("Managed/Fonts/" + name + ".ttf");
                objectDao.TryRemoveFontByFontName(name); // the fonts added before (history.db)
            }
            StartFonts();
            var picker = Picker();
            var text = Text();
            VisionFontSelection.SetOn(Vector3.zero, vfont => text.Font = vfont.FontName);

            // The add applies the font through SetOn's callback, so the wait ends once the text
            // carries the new font name.
            string added = Add(picker, Dejavu + "DejaVuSans.ttf", said => text.Font == "DejaVuSans");
            Assert.True(text.Font == "DejaVuSans", added);
            Assert.Equal("DejaVuSans", text.txtComponent.font.name);
            Assert.Equal("DejaVu Sans", FontManager.GetDisplayName("DejaVuSans"));
            Assert.Contains("DejaVuSans", FontManager.GetAllFontNames());
            // the copy is a font file that the next start's font scan lists
            Assert.Equal(File.ReadAllBytes(Dejavu + "DejaVuSans.ttf"), File.ReadAllBytes("Managed/Fonts/DejaVuSans.ttf"));
            FontUtil_MovieDirector.UpdateFontDetailDatabase();
            FontUtil_MovieDirector.FetchDataFromDatabase();
            Assert.Contains(FontUtil_MovieDirector.ListFont(), f => f.Source == Path.GetFullPath("Managed/Fonts/DejaVuSans.ttf"));

            added = Add(picker, Dejavu + "DejaVuSerif-Bold.ttf", said => text.Font == "DejaVuSerif-Bold");
            Assert.True(text.Font == "DejaVuSerif-Bold", added);
            Assert.Equal(File.ReadAllBytes(Dejavu + "DejaVuSerif-Bold.ttf"), File.ReadAllBytes("Managed/Fonts/DejaVuSerif-Bold.ttf"));
            foreach (var name in new[] { "DejaVuSans", "DejaVuSerif-Bold" })
            {
                picker.Filter.text = name;
                picker.Slider.value = 1; // the list's end, where an added font comes
                Assert.Contains(name, picker.GetComponentsInChildren<PanelFontItem>().Where(i => i.Reference != null).Select(i => i.name));
            }
            // The refusal is seen only as the message box's line on standard output, which is why
            // Add captures descriptor 1.
            string again = Add(picker, Dejavu + "DejaVuSans.ttf", s => s.Contains("[MessageBox]"));
            Assert.Contains("[MessageBox] : 该字体已经加入到字体库咯；", again);

            string notFont = Path.GetFullPath("notes.ttf");
            File.WriteAllText(notFont, "not a font");
            VisionFontSelection.SetOn(Vector3.zero, vfont => text.Font = vfont.FontName);
            string said = Add(picker, notFont, s => s.Contains("[MessageBox]"));
            Assert.Contains("[MessageBox] : 该文件不是正常的字体文件，请检查是否损坏", said);
            // A refused file is neither copied into Managed/Fonts nor registered.
            Assert.False(File.Exists("Managed/Fonts/notes.ttf"));
            Assert.False(FontManager.HasVisionFont("notes"));
        }

        // The picker lists the English fonts or, toggled, the Chinese ones, narrowed by the filter box; a font file the
        // test adds (English only) is found by the filter in the English list alone, and a click on it gives the text that font.
        [Fact]
        public void PickerFiltersEachLanguageAndAClickAppliesTheFont()
        {
            EngineHost.Reset();
            StartFonts();
            // A file name of its own makes the filter below match this font alone; the copy
            // overwrites one from an earlier run.
            File.Copy(Dejavu + "DejaVuSansMono-Oblique.ttf", "Managed/Fonts/PickerTestMono.ttf", true);
            FontUtil_MovieDirector.UpdateFontDetailDatabase();
            FontUtil_MovieDirector.FetchDataFromDatabase();
            var found = FontUtil_MovieDirector.ListFont().Single(f => f.Source == Path.GetFullPath("Managed/Fonts/PickerTestMono.ttf"));
            string name = found.GetFontName();
            // Registered only if no earlier test in this process did so.
            if (!FontManager.GetENFonts().Exists(f => f.FontName == name)) FontManager.RegisterFont(found); // as the start registers the fonts found
            var picker = Picker();
            var text = Text();
            VisionFontSelection.SetOn(Vector3.zero, vfont => text.Font = vfont.FontName); // as the text panel's font button does
            Func<string[]> listed = () => picker.GetComponentsInChildren<PanelFontItem>().Where(i => i.Reference != null).Select(i => i.name).ToArray();

            picker.CNFonts.isOn = false;
            // The filter ignores case: "pickertestmono" finds the file's PickerTestMono name.
            picker.Filter.text = "pickertestmono";
            Assert.Equal(new[] { name }, listed());
            picker.CNFonts.isOn = true;
            // The font is English only, so the Chinese list has nothing for this filter.
            Assert.Empty(listed());
            picker.Filter.text = VisionFont.GetDefaultFont().FontName;
            Assert.Contains(VisionFont.GetDefaultFont().FontName, listed());

            picker.CNFonts.isOn = false;
            // The filter is set again after the toggle so that the item is among those shown and
            // Single finds exactly one.
            picker.Filter.text = "PickerTestMono";
            picker.GetComponentsInChildren<PanelFontItem>().Single(i => i.name == name).OnPointerClick(null);
            Assert.Equal(name, text.Font);
            Assert.Equal("DejaVu Sans Mono", FontManager.GetDisplayName(text.Font));
            // The picker closes after a pick.
            Assert.False(picker.gameObject.activeSelf);
        }

        // A text's font name is looked up by name, by the fallback table (FontRequestFallBack.cfg), without the file
        // extension of a saved name, and by display name; anything else gets the default font.
        [Fact]
        public void GetVisionFontFindsByEachKindOfName()
        {
            EngineHost.Reset();
            StartFonts();
            string name = Started("DejaVuSerif.ttf").FontName;
            var serif = FontManager.GetVisionFont(name);
            Assert.Equal(name, serif.FontName);
            FontManager.NamesFallBack["楷体"] = serif.FontName;
            Assert.Same(serif, FontManager.GetVisionFont("楷体"));
            Assert.Equal("DejaVu Serif", FontManager.GetVisionFont("DejaVu Serif").DisplayName); // the system's DejaVu Serif faces share it

            FontManager.RegisterFont(VisionApp.FontCollection.BuildVisionFontFrom(new FontFile(Dejavu + "DejaVuSansMono.ttf", "DejaVu Sans Mono", "", "DejaVuSansMono"), true));
            // The saved name's extension is dropped: "DejaVuSansMono.ttf" is found as
            // "DejaVuSansMono".
            Assert.Equal("DejaVuSansMono", FontManager.GetVisionFont("DejaVuSansMono.ttf").FontName);

            // With ".ttf" dropped, the name is still unknown, so the default font comes back as
            // the same instance.
            Assert.Same(VisionFont.GetDefaultFont(), FontManager.GetVisionFont("no such font.ttf"));
        }
    }
}

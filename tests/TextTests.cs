using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;
using Xunit;
using static Vision.Tests.PropertyTests;

namespace Vision.Tests
{
    /// <summary>Texts: the text panels and presets.</summary>
    public class TextTests
    {
        // The project's texts once a save has written the text that `made` finds (the editor saves in the background).
        static VisionText[] Saved(string path, Func<VisionText, bool> made)
        {
            // Polls up to 100 times and sleeps 200 ms after each miss, about 20 s in all. A read
            // that meets the file mid-write throws IOException and counts as a miss.
            for (int i = 0; i < 100; i++, Thread.Sleep(200))
                try
                {
                    var texts = ProjectTests.ReadProject(path).Data.SelectMany(g => g.Texts).ToArray();
                    if (texts.Any(made)) return texts;
                }
                catch (IOException) { }
            // Null when no save held a matching text in time. The caller asserts on it and shows
            // the log.
            return null;
        }

        // A new text (in edit mode) edited from the text panel: its string typed, bold, bigger, centred, red picked
        // by hex, half alpha, line and character spacing typed, shadow off; the save holds each, and after the text is left,
        // Ctrl+Z takes the editing back.
        [Fact]
        public void PanelEditsReachTheTextAndUndoTakesThemBack()
        {
            string path = ProjectTests.WriteProject("text-panel.fsv");
            VisionText[] edited = null;
            int restored = 0, saves = 0;
            // Each player line maps to the next commands, or to null for none. `restored` and
            // `saves` let only the first "0" line and the first save act. Saved blocks this
            // callback until the save is read. Then the mouse moves off the text before Ctrl+Z,
            // and the player closes.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick CreateTextButton") :
                line == "[Player] click CreateTextButton" ? HomePageTests.Later("click textInputField\ntype Hello\\n\nclick bold\nclick fontSizeBigger\nclick alignCenter\n" +
                    "click FontColor\nclick HexColorTxt\ntype FF0000\\n\nclick ColorPicker/submit\nclick Alpha/InputField\ntype 0.5\\n\n" +
                    "click lineSpacing/InputField\ntype 0.1\\n\nclick charSpacing/InputField\ntype 0.05\\n\nclick HasShadowSw\nkeys LeftControl+S") :
                line == "[Player] keys LeftControl+S" && ++saves == 1 ? (edited = Saved(path, t => t.PlainText.StartsWith("Hello"))) == null ? "close" :
                    "mouse 5 5\nkeys LeftControl+Z\nclose" : null);

            Assert.True(edited != null, log);
            var text = edited.Single(t => t.PlainText.StartsWith("Hello"));
            // The default 0.065 made bigger once: 0.065 × 1.35 = 0.08775.
            float size = 0.065f * 1.35f;
            // The saved string can end in zero-width spaces (U+200B), so they are trimmed before
            // comparing.
            Assert.Equal("Hello", text.PlainText.TrimEnd('\u200b'));
            Assert.Equal(size, text.Font.FontSize, 4);
            Assert.Equal(new Color(1, 0, 0, 0.5f), text.Font.FontColor);
            Assert.Equal((int)FontStyles.Bold, text.Style.FontStyle);
            Assert.Equal((int)TextAlignmentOptions.CaplineCenter, text.Style.Alignment);
            // The typed spacing is saved times the size times 1000: 0.1 × 0.08775 × 1000 = 8.775.
            Assert.Equal(0.1f * size * 1000, text.Style.LineSpacing, 3);
            // 0.05 × 0.08775 × 1000 = 4.3875.
            Assert.Equal(0.05f * size * 1000, text.Style.CharSpacing, 3);
            Assert.False(text.Style.HasShadow);

            // Read after the player has closed. The same uid must now hold the new text's
            // defaults.
            var undone = ProjectTests.ReadProject(path).Data.SelectMany(g => g.Texts).Single(t => t.uid == text.uid);
            Assert.Equal("示例文本", undone.PlainText.TrimEnd('\u200b'));
            Assert.Equal(0.065f, undone.Font.FontSize, 4);
            Assert.Equal(Color.white, undone.Font.FontColor);
            Assert.Equal((int)FontStyles.Normal, undone.Style.FontStyle);
            Assert.Equal(0f, undone.Style.LineSpacing);
        }

        // A new text lands in the middle of the canvas, where it takes only the clicks on it: a click beside
        // it, on the shape A, selects A (Backspace deletes it).
        [Fact]
        public void NewTextLandsInTheMiddleAndAClickBesideSelectsAnother()
        {
            string saved = EditorTests.Saved("text-middle.fsv");
            string log = EditorTests.RunSteps(saved, EditorTests.TwoShapes[0], EditorTests.TwoShapes[1], "click toggle[1]\nclick CreateTextButton", "mouse 500 512", "keys Backspace",
                $"file {saved}\nkeys LeftControl+S");

            Assert.True(File.Exists(saved), log);
            var canvas = ProjectTests.ReadProject(saved).Data.Single();
            // With no shape left and the text still there, the click beside the text reached a
            // shape, not the text.
            Assert.Empty(canvas.Shapes);
            // The canvas middle is 0.94 m in front, within 0.05 m.
            Assert.True(Vector3.Distance(new Vector3(0, 0, 0.94f), canvas.Texts.Single().location.Position) < 0.05f, log);
        }

        // A preset of the text preset list (Data/Text's, its item at 1740 791) dragged onto the selected
        // canvas adds a text in its font where it is dropped (0.22 m below the middle).
        [Fact]
        public void PresetOfTheListIsDraggedOntoTheCanvas()
        {
            string saved = EditorTests.Saved("text-preset-list.fsv");
            // The drop point's y of 300 is 212 px below the middle row 512 of a 1024-row view.
            string log = EditorTests.RunSteps(saved, "click CreateNew\nclick toggle[1]", "drag 1740 791 960 300", $"file {saved}\nkeys LeftControl+S");

            Assert.True(File.Exists(saved), log);
            var text = ProjectTests.ReadProject(saved).Data.Single().Texts.Single();
            // One pixel's height at 0.94 m with a 60° view: 2 × 0.94 × tan 30° / 1024 ≈ 0.00106 m,
            // so 212 px ≈ 0.22 m.
            float pixel = 2 * 0.94f * Mathf.Tan(30 * Mathf.Deg2Rad) / 1024;
            Assert.True(Vector3.Distance(new Vector3(0, -212 * pixel, 0.94f), text.location.Position) < 0.06f, log); // within a line of the drop point (its new size moves it)
            Assert.EndsWith("SourceHanSansCN.ttf", text.Font.FontName); // the preset's font, the default font of the start's scan
        }

        // Two selected texts take, from the texts panel, the font picked in the font picker that its button opens, a
        // bigger size, the colour item's colour and italics.
        [Fact]
        public void SelectedTextsTakeFontSizeColourAndStyleTogether()
        {
            EngineHost.Reset();
            FontTests.StartFonts();
            FontTests.Picker();
            new GameObject("2D").tag = "2d"; // the editor scene's 2D root, then the editor, as ApplicationLauncher makes it
            Vision.Editor.VisionEditorUtility.Initialize();
            var texts = new[] { FontTests.Text(), FontTests.Text() };
            VisionApp.Editor.Data.SelectedItems.AddRange(texts);
            // The size before the bigger button, kept to compare with after.
            float size = texts[0].txtComponent.fontSize;

            // the panel as the scene holds it: its style and alignment toggles under their groups
            var go = new GameObject("MultipleTextPropertiesPanel", typeof(RectTransform), typeof(CanvasGroup));
            // Kept inactive while its fields are wired, so the panel's Awake and OnEnable run only
            // at SetActive(true), with every reference set.
            go.SetActive(false);
            var panel = go.AddComponent<MultipleTextPropertiesPanel>();
            panel.FontSelection = Child<Button>(go, "FontSelection");
            panel.fontSizeBigger = Child<Button>(go, "fontSizeBigger");
            panel.fontSizeSmaller = Child<Button>(go, "fontSizeSmaller");
            panel.FontColor = Child<ColorItem>(go, "FontColor");
            foreach (var (group, toggles) in new[] { ("m_AlignStyle", "alignLeft alignCenter alignRight"), ("m_FontStyle", "bold italics underline") })
            {
                var toggleGroup = Child<CustomToggleGroup>(go, group);
                foreach (var toggle in toggles.Split(' ')) Child<Toggle>(toggleGroup.gameObject, toggle);
                // Each toggle group goes into the panel's field of the same name.
                SetSerialized(panel, group, toggleGroup);
            }
            foreach (var box in new[] { "lineSpacing", "charSpacing", "Alpha" })
            {
                var number = Child<NumberBox>(go, box);
                // Each NumberBox gets its own InputField before the panel takes the box.
                SetSerialized(number, "InputField", Child<InputField>(number.gameObject, "InputField"));
                SetSerialized(panel, box, number);
            }
            go.SetActive(true);
            EngineHost.Step();

            var serif = FontTests.Started("DejaVuSerif.ttf");
            // The picker is opened from the panel's button before its item is picked, as a user
            // would do it.
            panel.FontSelection.onClick.Invoke();
            VisionFontSelection.SelectFont(serif); // the picker's item, clicked
            panel.fontSizeBigger.onClick.Invoke();
            panel.FontColor.OnValueChanged.Invoke(Color.red); // the colour item, as its picker is used
            // Setting isOn fires the toggle's change as a click would.
            go.GetComponentsInChildren<Toggle>().Single(t => t.name == "italics").isOn = true;
            EngineHost.Step();

            foreach (var text in texts)
            {
                // The text's Font holds the font's name.
                Assert.Equal(serif.FontName, text.Font);
                Assert.Equal(serif.FontName, text.txtComponent.font.name);
                // For several selected texts, the bigger button adds 0.001 to the size.
                Assert.Equal(size + 0.001f, text.txtComponent.fontSize, 4);
                Assert.Equal(Color.red, text.txtComponent.color);
                Assert.Equal(FontStyles.Italic, text.txtComponent.fontStyle);
            }
        }

        // The presets panel's create button adds a text (the default preset); a font picked for it in the picker (found
        // by its filter) is remembered: the preset dragged from the panel into the editor adds a text in that font.
        [Fact]
        public void PresetsAddTextsAndTheLastFontPickedIsRemembered()
        {
            Directory.CreateDirectory("Managed/Fonts");
            // Overwrites so a rerun finds the copy in place.
            File.Copy("/usr/share/fonts/truetype/dejavu/DejaVuSansMono-Oblique.ttf", "Managed/Fonts/PickerTestMono.ttf", true);
            // The name is the full path with each of & " < > | / : \ ? ! made '-'. For example,
            // /a/Managed/Fonts/PickerTestMono.ttf becomes -a-Managed-Fonts-PickerTestMono.ttf.
            string font = Regex.Replace(Path.GetFullPath("Managed/Fonts/PickerTestMono.ttf"), @"[&""<>|/:\\\?!]", "-"); // its name from the start's font scan
            string path = ProjectTests.WriteProject("text-presets.fsv");
            int restored = 0;
            StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick CreateTextButton") :
                line == "[Player] click CreateTextButton" ? HomePageTests.Later($"click FontSelection\nclick Filter\ntype PickerTestMono\nclick {font}\n" +
                    "mouse 1800 100\nclick toggle[1]\nclick CreateTextPresetButton") :
                line == "[Player] click CreateTextPresetButton" ? HomePageTests.Later("close") : null);

            // Keyed by trimmed string, so the three texts must differ, or ToDictionary throws.
            var texts = ProjectTests.ReadProject(path).Data.SelectMany(g => g.Texts).ToDictionary(t => t.PlainText.TrimEnd('\u200b'));
            Assert.Equal(3, texts.Count); // the project's text, the created one and the dropped preset
            // The created text keeps its default string and takes the picked font.
            Assert.Equal(font, texts["示例文本"].Font.FontName);
            Assert.Equal(font, texts["SAMPLE"].Font.FontName);
            // The preset's 32 made bigger once, in thousandths: 32 × 1.35 / 1000 = 0.0432.
            Assert.Equal(32 * 1.35f / 1000, texts["SAMPLE"].Font.FontSize, 4);
        }
    }
}

using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The 2D editor's canvas list and canvas settings, run from the start (the Player).</summary>
    public class CanvasTests
    {
        // The canvas list shows the canvases in order (one column of items 115 apart below the screen's middle, as the
        // scene places it); dragging the first item onto the second swaps them; an item's settings button opens the
        // canvas settings, whose "show on this canvas only" and "apply" change that canvas; an item's delete removes its
        // canvas, Ctrl+Z brings it back; after a second delete "last" selects the last canvas left, where a text is added.
        // Ctrl+S saves the order and the settings (the times and the background kept as they were).
        [Fact]
        public void CanvasListReordersSetsAndDeletesCanvases()
        {
            string path = ProjectTests.WriteProject("canvases.fsv");
            int restored = 0, w = 0, h = 0;
            StartTests.RunPlayer("mode=high", line =>
            {
                var size = Regex.Match(line, @"\[Player\] window (\d+)x(\d+)");
                if (size.Success) { w = int.Parse(size.Groups[1].Value); h = int.Parse(size.Groups[2].Value); }
                return line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                    line == "0" && ++restored == 1 ? HomePageTests.Later("click CreateNew\nclick CreateNew") :
                    line.Contains("[Player] click CreateNew") && restored++ == 2 ? HomePageTests.Later($"drag {w / 2 + 85} {h / 2 - 102} {w / 2 + 85} {h / 2 - 217}") :
                    line.StartsWith("[Player] drag") ? HomePageTests.Later("click Prefab.1/m_ShowSetting\nclick m_ShowOnCurrentOnly\nclick m_Apply\nclick Prefab.1/DeleteButton\nkeys LeftControl+Z") :
                    line == "[Player] keys LeftControl+Z" ? HomePageTests.Later("click Prefab.2/DeleteButton\nclick GroupPlayControl/Last\nclick toggle[1]\nclick CreateTextButton\nkeys LeftControl+S\nclose") : null;
            });

            var groups = ProjectTests.ReadProject(path).Data;
            Assert.Equal(2, groups.Length);
            Assert.Empty(groups[0].Texts);
            Assert.True(groups[0].Canvas.AlwaysDisplay);
            Assert.Equal("第一幕", groups[1].Canvas.DisplayName);
            Assert.False(groups[1].Canvas.AlwaysDisplay);
            Assert.Equal(new[] { 2f, 1f, 0.25f }, new[] { groups[1].Canvas.StayTime, groups[1].Canvas.EnterTime, groups[1].Canvas.BackgroundAlpha });
            Assert.False(groups[1].Canvas.FillBackGround);
            Assert.Equal(new[] { "欢迎", "示例文本" }, groups[1].Texts.Select(t => t.PlainText.TrimEnd('\u200b')));
        }

        // The play order panel, with no list in its field, takes the canvas list of the scene: opening the panel shows
        // the list, and "apply" numbers each canvas as its item stands in the list.
        [Fact]
        public void PlayQueuePanelTakesTheSceneCanvasListAndAppliesTheOrder()
        {
            EngineHost.Reset();
            new GameObject("2D").tag = "2d";
            Vision.Editor.VisionEditorUtility.Initialize();
            var list = new GameObject("ItemList", typeof(RectTransform)).AddComponent<MonoCanvasPreviewList>();
            PropertyTests.SetSerialized(list, "prefab", new GameObject("prefab", typeof(RectTransform)).AddComponent<MonoCanvasPreviewItem>());
            var panel = new GameObject("PlayQueueAdjust", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<PlayQueueAdjust>();
            panel.TimeInput = new GameObject("TimeInput", typeof(RectTransform)).AddComponent<InputField>();
            panel.ApplyTimeConfig = new GameObject("ApplyTimeConfig", typeof(RectTransform)).AddComponent<Button>();
            panel.Cancel = new GameObject("Cancel", typeof(RectTransform)).AddComponent<Button>();
            panel.ApplySetting = new GameObject("ApplySetting", typeof(RectTransform)).AddComponent<Button>();
            panel.Close = new GameObject("Close", typeof(RectTransform)).AddComponent<Button>();
            EngineHost.Step();
            panel.SetOn();
            Assert.True(list.Display);

            var canvas = new GameObject("canvas").AddComponent<MonoVisionCanvas>();
            canvas.SetVisionCanvas(new VisionCanvas { GroupIndex = 1 });
            var item = new GameObject("item", typeof(RectTransform)).AddComponent<MonoCanvasPreviewItem>();
            item.Data = canvas;
            item.indexTemp = 1; // moved to the second place
            item.IndexLabel = new GameObject("IndexLabel", typeof(RectTransform)).AddComponent<Text>();
            panel.ApplySetting.onClick.Invoke();
            Assert.Equal(2, canvas.DisplayIndex);
            Assert.Equal("2", item.IndexLabel.text);
        }
    }
}

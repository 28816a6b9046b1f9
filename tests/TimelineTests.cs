using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Battlehub.RTEditor;
using UnityEngine;
using UnityEngine.UI;
using v3dCharacter.Character;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The 3D side's timeline and subtitles (issue 11).</summary>
    public class TimelineTests
    {
        static void Set(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        static T Add<T>(Component owner, string field) where T : Component
        {
            var go = new GameObject(field, typeof(RectTransform));
            go.transform.SetParent(owner.transform, false);
            var c = go.AddComponent<T>();
            Set(owner, field, c);
            return c;
        }

        // An .srt file is read into a subtitle made by SubtitleManager; SeekTime shows the line for that time and none between.
        [Fact]
        public void SubtitleShowsTheSrtLineForTheTimeAndNoneBetween()
        {
            EngineHost.Reset();
            string srt = Path.Combine(Path.GetTempPath(), "vision-timeline-test.srt");
            File.WriteAllText(srt, "1\n00:00:01,000 --> 00:00:02,000\n第一句\n\n2\n00:00:03,000 --> 00:00:04,500\n第二句\n第二行\n");
            var root = new GameObject("SubtitleRoot", typeof(RectTransform));
            var prefab = new GameObject("Subtitle", typeof(RectTransform));
            prefab.SetActive(false);
            prefab.transform.SetParent(root.transform, false);
            var srtPrefab = prefab.AddComponent<SubtitleSRT>();
            new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(prefab.transform, false);
            var manager = root.AddComponent<SubtitleManager>();
            Set(manager, "root", root.transform);
            Set(manager, "prefab_srt", srtPrefab);
            EngineHost.Step();

            var subtitle = (SubtitleSRT)SubtitleManager.CreateSubTitle().subtitle;
            subtitle.ReferenceFileName = srt;
            EngineHost.Step();
            var text = subtitle.GetComponentInChildren<Text>();
            subtitle.SeekTime(1.5f);
            Assert.Equal("第一句", text.text);
            subtitle.SeekTime(2.5f);
            Assert.Equal("", text.text);
            subtitle.SeekTime(3.5f);
            Assert.Equal("第二句\n第二行", subtitle.Text);
            Assert.Equal("vision-timeline-test.srt", subtitle.name);
        }

        // The editor's timeline: its Play button plays at 30 frames a second, Pause holds, a click on the ruler seeks,
        // Stop goes back to 0; the frame events fire and the GUI's text shows the time.
        [Fact]
        public void TimelinePlaysPausesSeeksAndStopsAndTheGuiShowsTheTime()
        {
            EngineHost.Reset();
            EngineHost.RegisterAssetBundle("abc", new Dictionary<string, Object> { ["character"] = new GameObject("character"), ["data"] = ScriptableObject.CreateInstance<CharacterDataObject>() });
            new GameObject("3d").tag = "3d";
            new GameObject("2d").tag = "2d";
            var root = new GameObject("Editor", typeof(RectTransform));
            root.SetActive(false);
            root.AddComponent<RuntimeEditor>();
            var editor = root.AddComponent<VAEditor>();
            Set(Add<CharacterAnimationsWindow>(editor, "m_CharAnimationsWindow"), "prefab", new GameObject("item").AddComponent<Button>());
            var offset = Add<TimelineGUIOffset>(editor, "GUIOffset");
            Set(editor, "StaticTimelines", new TimelineHierarchy[0]);
            var gui = Add<TimelineManagerGUI>(editor, "GUI");
            Add<Scrollbar>(Add<TimelineHeadContainer>(gui, "TimelineDrawer"), "Scroll");
            foreach (var f in new[] { "ProviderRoot", "ProviderBody" }) Add<TimelineRulerProvider>(gui, f);
            foreach (var f in new[] { "Play", "Pause", "Stop" }) Add<Button>(gui, f);
            var text = Add<Text>(gui, "timeDetailText");
            Add<Scrollbar>(gui, "TimePosition");
            Add<TimelineFrameGUI>(gui, "FrameGUI");
            Add<TimelineTextDrawer>(gui, "timeTxt");
            Set(gui, "GUIOffset", offset);
            root.SetActive(true);
            EngineHost.Step();
            var frames = new List<float>();
            VAEditor.Time.FrameChanged.AddListener(frames.Add);
            Assert.Equal("时间 00:00:00:00 / 00:01:45:00", text.text);

            Click(gui, "Play");
            EngineHost.Step(60);
            Assert.Equal(30, VAEditor.Time.CurrentTime * VAEditor.Time.SAMPLE, 0);
            Assert.Equal(Enumerable.Range(1, 30).Select(i => (float)i), frames);
            Assert.Equal("时间 00:00:01:00 / 00:01:45:00", text.text);
            Click(gui, "Pause");
            EngineHost.Step(30);
            Assert.False(VAEditor.Time.IsPlaying);
            Assert.Equal(1f, VAEditor.Time.CurrentTime, 3);

            Input.SetMousePosition(new Vector3(500, 40)); // 250 px on the ruler: 2.5 s at 100 px a second
            gui.Renavigate(0);
            EngineHost.Step();
            Assert.Equal(75f, frames.Last());
            Assert.Equal("时间 00:00:02:30 / 00:01:45:00", text.text);
            Click(gui, "Stop");
            EngineHost.Step();
            Assert.Equal(0f, frames.Last());
            Assert.Equal("时间 00:00:00:00 / 00:01:45:00", text.text);
        }

        static void Click(Component owner, string field) => ((Button)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).onClick.Invoke();
    }
}

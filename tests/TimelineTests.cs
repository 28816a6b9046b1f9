using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Battlehub.RTEditor;
using UnityEngine;
using UnityEngine.UI;
using v3dCharacter.Character;
using Vision.Config;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The 3D side's timeline and subtitles.</summary>
    public class TimelineTests
    {
        /// <summary>
        /// Finds only fields declared on the runtime type, public or not. A wrong name gives a null
        /// FieldInfo and a NullReferenceException.
        /// </summary>
        internal static void Set(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        // An .srt file is read into a subtitle made by SubtitleManager; SeekTime shows the line for that time and none between.
        [Fact]
        public void SubtitleShowsTheSrtLineForTheTimeAndNoneBetween()
        {
            EngineHost.Reset();
            string srt = Path.Combine(Path.GetTempPath(), "vision-timeline-test.srt");
            // Two cues: 1–2 s, and 3–4.5 s with two lines.
            File.WriteAllText(srt, "1\n00:00:01,000 --> 00:00:02,000\n第一句\n\n2\n00:00:03,000 --> 00:00:04,500\n第二句\n第二行\n");
            var root = new GameObject("SubtitleRoot", typeof(RectTransform));
            var prefab = new GameObject("Subtitle", typeof(RectTransform));
            // The prefab stays inactive under the root, as its template.
            prefab.SetActive(false);
            prefab.transform.SetParent(root.transform, false);
            var srtPrefab = prefab.AddComponent<SubtitleSRT>();
            new GameObject("Text", typeof(RectTransform), typeof(Text)).transform.SetParent(prefab.transform, false);
            var manager = root.AddComponent<SubtitleManager>();
            Set(manager, "root", root.transform);
            Set(manager, "prefab_srt", srtPrefab);
            // The manager starts only now, with root and prefab_srt already set.
            EngineHost.Step();

            var subtitle = (SubtitleSRT)SubtitleManager.CreateSubTitle().subtitle;
            subtitle.ReferenceFileName = srt;
            // A frame passes between setting the file and the first seek.
            EngineHost.Step();
            var text = subtitle.GetComponentInChildren<Text>();
            subtitle.SeekTime(1.5f);
            Assert.Equal("第一句", text.text);
            subtitle.SeekTime(2.5f);
            // 2.5 s falls between the cues, so the text is empty.
            Assert.Equal("", text.text);
            subtitle.SeekTime(3.5f);
            Assert.Equal("第二句\n第二行", subtitle.Text);
            // The subtitle is named by the file name without its folder.
            Assert.Equal("vision-timeline-test.srt", subtitle.name);
        }

        // From the start: in the movie director (scene 5), once a character is imported, the mouse wheel zooms the camera towards
        // it (no window is open: the scene holds them closed until opened); a right click on its channel at 2 s
        // opens the channel's menu (the popup menu, showing that time), whose "再当前时间出现" sets the character's entry there;
        // the animation menu at 7 s inserts an animation picked in the animations window, whose key's menu opens the clip's
        // properties window, which sets its length; the path menu at 2.5 s inserts a move path whose points are clicked on the
        // ground and which a long right press ends; a click on the timeline's ruler at 3 s poses the character there (through
        // the EventSystem: the ruler's ClickGraphic calls TimelineManagerGUI.Renavigate); the camera row's menu keys the camera at the start and, once the user
        // has turned it, a move at 4 s;
        // the timeline's Play plays (its time text runs; the character is out before its entry), Pause holds the time and Stop goes
        // back to 0; played again past the path, the character has walked it and the camera has moved to its second key.
        [Fact]
        public void TimelinePlaysPausesAndStopsAndTheChannelMenusSetTheEntryAnimationPathAndCameraFromTheStart()
        {
            string Repeat(string action, int n) => string.Concat(Enumerable.Repeat(action + "\n", n));
            string where = null, seek = null;
            // The first character report is the ruler's seek, kept in `seek`. After it, each
            // report is compared with the last, and "where" is asked again until the character
            // stands still heading 90. Then the camera is asked for, and END is clicked. No button
            // has that name, and the run's `done` waits for that message.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? HomePageTests.Later("click MovieDirecter") :
                line.Contains("[Player] scene 5 (MovieDirector) loaded") ? HomePageTests.Later("click Characters\nclick 背包/btn\nclick Import\nwheel 960 700 1\n" + Repeat("text none", 30) + "where Main Camera\n" +
                    "rclick PathArea 452 100\ntext txtField\nclick 再当前时间出现\n" +
                    "rclick AnimationArea 952 100\nclick 插入动画\nclick wave\ntext txt\nrclick MotionArea 0 0\nclick 调整时间长度\nclick lengthField\ntype 3\nclick characterAnimationClipPropertiesEditWindow/ok\n" +
                    "rclick MotionArea 0 0\nclick 调整时间长度\ntext lengthField/Text\nclick characterAnimationClipPropertiesEditWindow/cancel\n" +
                    "rclick PathArea 502 100\nclick 插入移动线路\n" + Repeat("text none", 60) + "mouse 960 200\ntext none\ntext none\nmouse 1160 200\ntext none\ntext none\n" + Repeat("keys Mouse1", 200) +
                    "mouse 550 10\ntext none\ntext none\nwhere 3D/character(Clone)\nclick Stop\n" +
                    "rclick CameraArea 252 100\nclick 设置当前位置为初始位置\ndrag 960 600 1060 600 Mouse1+LeftAlt\n" + Repeat("text none", 8) + "where Main Camera\nrclick CameraArea 652 100\nclick 从上一节点运镜到此处\ntext txt\nclick Play\nwhere Main Camera\n" + Repeat("text timeDetailText", 20) + "find 3D/character(Clone)\nclick Pause\n" + Repeat("text timeDetailText", 3) + "click Stop\n" + Repeat("text timeDetailText", 2) +
                    "click Play\nwhere 3D/character(Clone)") :
                line.StartsWith("[Player] 3D/character(Clone) at") ? (seek == null && (seek = line) != null ? null : // first the pose at the ruler's seek, then played until it stops on its path
                    line.EndsWith("heading 90") && line == where ? "where Main Camera\nclick END" : (where = line) != null ? "where 3D/character(Clone)" : null) : null,
                done: all => all.Contains("no button to click: END"));

            // 25 readings: 20 while playing (0–19), 3 paused (20–22) and 2 stopped (23–24).
            var times = Regex.Matches(log, @"text timeDetailText: 时间 (\S+) / 00:01:45:00").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(25, times.Count);
            // The fixed-width HH:MM:SS:FF form lets an ordinal compare order the times.
            Assert.True(string.CompareOrdinal(times[19], times[10]) > 0, log); // playing: the time runs
            Assert.Equal(new[] { times[20], times[20] }, times.Skip(21).Take(2)); // paused: held
            Assert.NotEqual("00:00:00:00", times[20]);
            Assert.Equal(new[] { "00:00:00:00", "00:00:00:00" }, times.Skip(23));
            // Timeline x runs at 100 px a second from 252. So 452 → 2 s, 552 → 3 s, 652 → 4 s.
            Assert.Contains("[Player] text txtField: 位置: 0时:0分:2秒:00", log); // the menu at the pointer's time: 200 px past the channel's start
            Assert.Contains("[Player] found 3D/character(Clone) (hidden)", log); // not entered yet
            Assert.Contains("[Player] text txt: wave", log); // the animation inserted from the animation menu's window: its key on the channel
            Assert.Contains("[Player] text lengthField/Text: 3.00", log); // its length, as set in the clip's properties window
            Assert.Contains("[Player] text txt: 运镜", log); // the camera's move key at 4 s
            // 6.44 m on the first leg plus 0.58 m on the second makes 7.02 m.
            Assert.Contains("[Player] text txt: 移动路劲:7.02米", log); // the move path: from the character (at 0,0,0) to the ground's points clicked (0,0,-6.44), (0.58,0,-6.44)
            Assert.Equal("[Player] 3D/character(Clone) at (0.00, 0.00, -1.00), heading 180", seek); // the ruler's 3 s: entered at 2 s, 1 m along its path's first leg (from 2.5 s at 2 m/s)
            var camera = Regex.Matches(log, @"\[Player\] Main Camera at .*").Cast<Match>().Select(m => m.Value).ToList();
            Assert.Equal(4, camera.Count);
            Assert.Matches(@"at \(0\.00, 0\.9\d, -9\.0\d\), heading 0$", camera[0]); // a notch of the wheel: a tenth of the way from (0,1,-10) to the character
            Assert.DoesNotMatch("heading 0$", camera[1]); // turned by the user (Alt and the right button) after the first key, keyed at 4 s
            // The heading is the line's last number.
            Assert.InRange(int.Parse(camera[2].Substring(camera[2].LastIndexOf(' '))), 0, 9); // playing from 0: at the first key, turning towards the second
            Assert.Equal(camera[1], camera[3]); // played past 4 s: moved to the second key
            // The path ends at 2.5 + 7.02 / 2 ≈ 6.01 s.
            Assert.Matches(@"at \(0\.5\d, 0\.00, -6\.44\), heading 90$", where); // played past the path's end (6 s at 2 m/s), the character stands at its last point (less its last frame's step), heading along its last leg
        }

        // A click on the ruler seeks (from the start, the pose it gives: TimelinePlaysPausesAndStops...FromTheStart): the
        // frame event fires and the GUI's text shows the time.
        [Fact]
        public void RulerClickSeeksAndTheGuiShowsTheTime()
        {
            var gui = Get<TimelineManagerGUI>(StartEditor(), "GUI");
            var text = Get<Text>(gui, "timeDetailText");
            var frames = new List<float>();
            VAEditor.Time.FrameChanged.AddListener(frames.Add);
            Input.SetMousePosition(new Vector3(500, 40)); // 250 px on the ruler: 2.5 s at 100 px a second
            gui.Renavigate(0);
            EngineHost.Step();
            // 2.5 s gives frame 75: 30 frames a second.
            Assert.Equal(new[] { 75f }, frames);
            Assert.Equal("时间 00:00:02:30 / 00:01:45:00", text.text);
        }

        // A character's channel (its menus from the start: TimelinePlaysPausesAndStopsAndTheChannelMenusSetTheEntryAnimationPathAndCameraFromTheStart):
        // an animation's key dragged on the channel moves it; a seek poses the character on its path (its position and heading)
        // in its animation, playing takes it out after its exit time.
        [Fact]
        public void CharacterChannelTakesEntryExitAnimationAndPathAndTheTimelinePlaysThem()
        {
            // The ground's top is at y = 0 (1 m box centred 0.5 m below). The camera 20 m above
            // looks straight down, so screen points land on it.
            var editor = StartEditor();
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(100, 1, 100);
            ground.transform.position = new Vector3(0, -0.5f, 0);
            Camera.main.transform.position = new Vector3(0, 20, 0);
            Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0); // looking down on the ground
            var channel = PlaceCharacter();
            var character = channel.TimelineGUI.Ctrl;

            // The exit at 6 s comes first, then the entry at 1 s.
            Menu(852, () => channel.ChanelClickIndex(1), "当前时间退场"); // 6 s
            Menu(352, () => channel.ChanelClickIndex(1), "再当前时间出现"); // 1 s
            Menu(452, () => channel.ChanelClickIndex(2), "插入动画"); // 2 s
            // 挥手 is wave as the EditorConfig of StartEditor translates it.
            Press(VAEditor.CharAnimationsWindow, "挥手");
            var motion = channel.GetComponentInChildren<TimelineGUI_Character_ChannelKey_CharMotion>();
            // Wave lasts 1.5 s, so its key runs 2–3.5 s. The middle at 2.75 s is 252 + 275 = 527
            // px. Dragged 100 px, it moves 1 s on.
            var drag = new UnityEngine.EventSystems.PointerEventData(null) { pressPosition = new Vector2(527, 100), position = new Vector2(527, 100) };
            motion.OnPointerDown(drag); // the key's middle (2 s to 3.5 s), dragged 100 px on
            drag.position = new Vector2(627, 100);
            motion.OnDrag(drag);
            motion.OnPointerUp(drag);
            Assert.Equal(3f, motion.Reference.Start, 3);

            Menu(552, () => channel.ChanelClickIndex(1), "插入移动线路"); // 3 s
            EngineHost.Step(20);
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(4, 0, 0)));
            // Press and release each take their own frame.
            foreach (bool down in new[] { true, false }) { Input.SetMouseButton(0, down); EngineHost.Step(); }
            // A right button held for 70 frames is the long press that ends the path.
            Input.SetMouseButton(1, true);
            EngineHost.Step(70);
            Input.SetMouseButton(1, false);
            // The path runs from the character at the origin to (4, 0, 0): 4 m at 2 m/s.
            Assert.Equal(2f, channel.GetComponentInChildren<TimelineGUI_Character_ChannelKey_CharMotivation>().Reference.Length, 3); // 4 m at 2 m/s

            // 0.5 s is before the 1 s entry.
            VAEditor.Time.SeekTime(0.5f);
            Assert.False(character.gameObject.activeSelf);
            // 4 s is 1 s into the path begun at 3 s: 2 m along +x, heading 90. It is also inside
            // wave, now at 3–4.5 s.
            VAEditor.Time.SeekTime(4f);
            Assert.True(character.gameObject.activeSelf);
            Assert.Equal(2f, character.transform.position.x, 2); // half way along the path
            Assert.Equal(90f, character.transform.eulerAngles.y, 1);
            Assert.True(character.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("wave"));
            Click(Get<TimelineManagerGUI>(editor, "GUI"), "Play");
            EngineHost.Step(132);
            Assert.False(character.gameObject.activeSelf);
        }

        // An animation inserted between two goes where it is inserted and leaves the next one where it is; one that does not fit
        // before the next is refused (a message says so).
        [Fact]
        public void AnimationInsertedBetweenTwoGoesWhereInsertedAndOneThatDoesNotFitIsRefused()
        {
            StartEditor();
            var channel = PlaceCharacter();
            // Idle lasts 2 s and wave 1.5 s. Idle at 3 s ends at 5, before the wave at 6. Idle at
            // 0.5 s would end at 2.5, past the wave at 1 s, so it is refused.
            foreach (var (x, name) in new[] { (352, "挥手"), (852, "挥手"), (552, "idle"), (302, "idle") }) // at 1 s, 6 s, 3 s, 0.5 s
            {
                Menu(x, () => channel.ChanelClickIndex(2), "插入动画");
                Press(VAEditor.CharAnimationsWindow, name);
            }
            var starts = channel.GetComponentsInChildren<TimelineGUI_Character_ChannelKey_CharMotion>().Select(k => k.Reference.Start);
            // Keys in order of insertion, with the refused one absent.
            Assert.Equal(new[] { 1f, 6f, 3f }, starts);
        }

        /// <summary>The character of the list placed as the import window places it; its timeline channel.</summary>
        static TimelineGUI_Character_Chanel PlaceCharacter()
        {
            // The first character is the one in StartEditor's "abc" bundle.
            var source = VADatabase.EnumCharacters()[0];
            var character = Object.Instantiate(source.Character).AddComponent<CharacterBehaviour>();
            character.init();
            character.SetData(source.m_data_obj);
            VAEditor.CreateCharacter(character);
            // Two frames pass before the character's timeline is read.
            EngineHost.Step(2);
            // The character's timeline is the only one, so it is at index 0.
            return ((TimelineGUI_Character)VAEditor.ActiveTimelines[0]).ChanelMain;
        }

        // Camera keys (from the start: TimelinePlaysPausesAndStops...FromTheStart): a key of the camera where it is at the start and,
        // later, a move to where it is then; playing moves the camera between the two (half way at half the time).
        [Fact]
        public void CameraKeysMoveTheCameraBetweenThemWhilePlaying()
        {
            var editor = StartEditor();
            // The camera row is the only static timeline StartEditor sets.
            var channel = (TimelineGUI_Camera_Chanel)Get<TimelineHierarchy[]>(editor, "StaticTimelines")[0].Chanel;
            var camera = Camera.main.transform;
            camera.position = new Vector3(0, 1, -10);
            // 252 px is 0 s.
            Menu(252, channel.Ev__ShowMenu, "设置当前位置为初始位置");
            camera.position = new Vector3(4, 1, -6);
            Menu(652, channel.Ev__ShowMenu, "从上一节点运镜到此处"); // 4 s
            Click(Get<TimelineManagerGUI>(editor, "GUI"), "Play");
            EngineHost.Step(120);
            // (2, 1, −8) is midway between (0, 1, −10) and (4, 1, −6).
            Assert.True(Vector3.Distance(new Vector3(2, 1, -8), camera.position) < 0.01f, camera.position.ToString());
        }

        /// <summary>
        /// The 3D editor as its scene holds it (VAEditor with its timeline GUI, its character and camera rows, the animations
        /// and clip windows, the popup menu, the path editor, the properties panel, the main camera), started afresh: the
        /// character list's bundle "abc" holds a character with parts Hat and Bag (hidden) and animations idle and wave.
        /// </summary>
        internal static VAEditor StartEditor()
        {
            EngineHost.Reset();
            typeof(CharacterObjectDB).GetField("runinit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false); // a new start
            Global.EditorConf = ScriptableObject.CreateInstance<EditorConfig>();
            // Wave is shown as 挥手 in the animations window.
            Set(Global.EditorConf, "Chinese", new List<WordsTranslate> { new WordsTranslate { Key = "wave", Words = "挥手" } });
            var model = new GameObject("character");
            new GameObject("Hat").transform.SetParent(model.transform);
            var bag = new GameObject("Bag");
            bag.transform.SetParent(model.transform);
            bag.SetActive(false);
            var clips = new[] { "idle", "wave" }.Select(n => new AnimationClip { name = n }).ToArray();
            // A flat curve that only sets each clip's length: idle 2 − 0 = 2 s, wave 2 − 0.5 = 1.5
            // s.
            for (int i = 0; i < 2; i++) clips[i].SetCurve("", typeof(Transform), "localScale.x", AnimationCurve.Linear(0, 1, 2 - i / 2f, 1));
            model.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(clips,
                clips.Select(c => new AnimatorControllerParameter { name = c.name, type = AnimatorControllerParameterType.Trigger }).ToArray());
            var data = ScriptableObject.CreateInstance<CharacterDataObject>();
            data.baseMotions = "idle";
            // The option hides Hat and shows Bag, which starts inactive.
            data.CharacterSelections = new[] { new CharacterOptions { Hiden = new[] { "character/Hat" }, Shown = new[] { "character/Bag" } } };
            // The name the long test clicks as 背包/btn.
            data.CharacterDesciptions = new[] { "背包" };
            EngineHost.RegisterAssetBundle("abc", new Dictionary<string, Object> { ["character"] = model, ["data"] = data });
            new GameObject("3d").tag = "3d";
            new GameObject("2d").tag = "2d";
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";

            var root = new GameObject("Editor", typeof(RectTransform));
            // Inactive until every field is wired, so each component's Awake runs with them.
            root.SetActive(false);
            root.AddComponent<RuntimeEditor>();
            var editor = root.AddComponent<VAEditor>();
            var animations = Add<CharacterAnimationsWindow>(editor, "m_CharAnimationsWindow");
            Child<Text>(Add<Button>(animations, "prefab"), "Text");
            var edit = Add<CharacterAnimationClipPropertiesEditWindow>(editor, "characterAnimationClipPropertiesEditWindow");
            foreach (var f in new[] { "ok", "cancel" }) Add<Button>(edit, f);
            Add<InputField>(edit, "lengthField");
            var offset = Add<TimelineGUIOffset>(editor, "GUIOffset");
            var gui = Add<TimelineManagerGUI>(editor, "GUI");
            var drawer = Add<TimelineHeadContainer>(gui, "TimelineDrawer");
            Add<Scrollbar>(drawer, "Scroll");
            foreach (var f in new[] { "ProviderRoot", "ProviderBody" }) Add<TimelineRulerProvider>(gui, f);
            foreach (var f in new[] { "Play", "Pause", "Stop" }) Add<Button>(gui, f);
            Add<Text>(gui, "timeDetailText");
            Add<Scrollbar>(gui, "TimePosition");
            Add<TimelineFrameGUI>(gui, "FrameGUI");
            Add<TimelineTextDrawer>(gui, "timeTxt");
            // The same offset object the camera channel takes below.
            Set(gui, "GUIOffset", offset);

            // the character row and channel, as the timeline prefabs hold them
            var pair = new TimelineChanelPair { type = "timeline_chars" };
            using (EngineHost.CreatingAssets())
            {
                pair.Prefab = new GameObject("CharacterRow", typeof(RectTransform)).AddComponent<TimelineGUI_Character>();
                var row = new GameObject("CharacterChannel", typeof(RectTransform)).AddComponent<TimelineGUI_Character_Chanel>();
                foreach (var f in new[] { "startFlag", "endFlag", "keyRoot" }) Add<RectTransform>(row, f);
                Add<Text>(Item<TimelineGUI_Character_ChannelKey_CharMotion>(row, "ds"), "txt");
                var path = Item<TimelineGUI_Character_ChannelKey_CharMotivation>(row, "ds2");
                Add<Text>(path, "txt");
                foreach (var f in new[] { "bg", "left", "right" }) Add<Image>(path, f);
                pair.PrefabChanel = row;
            }
            var prefabs = ScriptableObject.CreateInstance<TimelinePrefabs>();
            Set(prefabs, "list", new List<TimelineChanelPair> { pair });
            Set(drawer, "prefabProvider", prefabs);
            Add<TimelineChanelContainer>(drawer, "ChanelContainer");
            var cameraRow = Child<TimelineGUI_Camera>(editor, "CameraRow");
            var cameraChannel = Add<TimelineGUI_Camera_Chanel>(cameraRow, "m_Chanel");
            Add<RectTransform>(cameraChannel, "keyRoot");
            Add<Text>(Item<TimelineGUI_Camera_ChanelKey_Flag>(cameraChannel, "ds"), "txt");
            Set(cameraChannel, "offsetProvider", offset);
            Set(editor, "StaticTimelines", new TimelineHierarchy[] { cameraRow });

            var menuItem = Item<VisionPopupMenuItem>(Child<VisionPopupMenu>(editor, "PopupMenu"), "ds");
            menuItem.gameObject.AddComponent<Button>();
            Add<Image>(menuItem, "logoImg");
            Add<Text>(menuItem, "txtField");
            var paths = Child<PathEditor>(editor, "PathEditor");
            Add<LineRenderer>(paths, "wayConnects");
            Set(paths, "wayPrefab", new GameObject("Flag"));
            var properties = Child<DynamicPropertiesDrawer>(editor, "Properties");
            Set(properties, "nonObjectTips", new GameObject("Tips"));
            root.SetActive(true);
            EngineHost.Step(2); // the character list's bundle loads in the second frame
            return editor;
        }

        /// <summary>The user opens a popup menu with the pointer at X (its time on the timeline) and presses its item.</summary>
        static void Menu(float x, System.Action open, string item)
        {
            // y = 100 is on the channel's row. x is the time: 252 px plus 100 px a second.
            Input.SetMousePosition(new Vector3(x, 100));
            open();
            EngineHost.Step();
            Press(Object.FindObjectOfType<VisionPopupMenu>(), item);
        }

        /// <summary>
        /// The first Text matching exactly, and the Button above it. First throws when none
        /// matches.
        /// </summary>
        internal static void Press(Component panel, string text) =>
            panel.GetComponentsInChildren<Text>().First(t => t.text == text).GetComponentInParent<Button>().onClick.Invoke();

        internal static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            // Returns the RectTransform the object was made with, not a second one.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        internal static T Add<T>(Component owner, string field) where T : Component
        {
            var c = Child<T>(owner, field);
            Set(owner, field, c);
            return c;
        }

        /// <summary>A list's item prefab (its data struct's prefab, inactive, beside the items it is copied into).</summary>
        internal static T Item<T>(Component owner, string field) where T : Component
        {
            var item = Child<T>(owner, typeof(T).Name);
            var ds = Get<object>(owner, field);
            ds.GetType().GetField("prefab").SetValue(ds, item);
            item.gameObject.SetActive(false);
            return item;
        }

        internal static T Get<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        /// <summary>
        /// Reads only non-public fields, unlike Get.
        /// </summary>
        internal static void Click(Component owner, string field) => ((Button)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).onClick.Invoke();
        // A path being created, cancelled from its right-click menu, adds nothing; the next path takes points and is added.
        [Fact]
        public void PathCreationCancelledAddsNothingAndTheNextPathIsCreated()
        {
            StartEditor();
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(100, 1, 100);
            ground.transform.position = new Vector3(0, -0.5f, 0);
            Camera.main.transform.position = new Vector3(0, 20, 0);
            Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
            var channel = PlaceCharacter();
            void Point()
            {
                Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(4, 0, 0)));
                foreach (bool down in new[] { true, false }) { Input.SetMouseButton(0, down); EngineHost.Step(); }
            }
            // 70 frames of right button make a long press. The last step lets the release be seen.
            void LongRightPress() { Input.SetMouseButton(1, true); EngineHost.Step(70); Input.SetMouseButton(1, false); EngineHost.Step(); }

            Menu(552, () => channel.ChanelClickIndex(1), "插入移动线路");
            EngineHost.Step(20);
            Point();
            // The menu shown while a path is being edited is private, so it is opened by
            // reflection.
            Menu(552, () => typeof(TimelineGUI_Character_Chanel).GetMethod("DrawPathEditExtraMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(channel, null), "取消路径编辑");
            EngineHost.Step(20);
            LongRightPress();
            // The cancelled path leaves no path key on the channel.
            Assert.Null(channel.GetComponentInChildren<TimelineGUI_Character_ChannelKey_CharMotivation>());

            Menu(552, () => channel.ChanelClickIndex(1), "插入移动线路");
            EngineHost.Step(20);
            Point();
            LongRightPress();
            Assert.NotNull(channel.GetComponentInChildren<TimelineGUI_Character_ChannelKey_CharMotivation>());
        }
    }
}

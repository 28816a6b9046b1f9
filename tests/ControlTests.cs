/*
 * Exercises UI controls and runtime services in-process: each engine test resets the host through
 * EngineHost, builds GameObjects with PropertyTests.Child (a component on a named child), fills
 * private serialized fields with PropertyTests.SetSerialized, then activates and advances frames
 * with EngineHost.Step or RunUntil before driving events directly and asserting. Most of the
 * controls are built inactive and switched on only after their fields are set, so their start-up
 * code sees a complete setup. The static state they touch (ColorPicker.IsOn, VisionCursor.Operate,
 * CameraView.TCamType, LoadingBlock.IsOn) is reset at the start of each test or at its end. The
 * last test needs no engine: it uses a named pipe and NetMQ sockets on fixed TCP ports.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NetMQ;
using NetMQ.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Vision.Reporter;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// Assertions are on the controls' visible state (text, slider value, alpha, cursor texture)
    /// and on the events they fire, not on their private fields.
    /// </summary>
    public class ControlTests
    {
        /// <summary>
        /// Compares colours by the sum of the absolute red, green and blue differences, ignoring
        /// alpha; for example, 0.375 against 0.376 in one channel adds 0.001 and passes, while a
        /// total of 0.01 or more fails with both colours in the message.
        /// </summary>
        static void Near(Color expected, Color actual) => Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.01f, $"{expected} != {actual}");

        // Number boxes: typing, ± and the slider stay in range, in the box's format, and fire the value event.
        [Fact]
        public void NumberBoxesKeepTypedClickedAndSlidValuesInRangeAndFormat()
        {
            // Clears state left by earlier tests so the frame stepping and time below start fresh.
            EngineHost.Reset();
            var go = new GameObject("ShadowAngle", typeof(RectTransform));
            go.SetActive(false);
            var box = go.AddComponent<NumberBox>();
            var input = PropertyTests.Child<InputField>(go, "InputField");
            var slider = PropertyTests.Child<Slider>(go, "Slider");
            var add = PropertyTests.Child<Button>(go, "+");
            var reduce = PropertyTests.Child<Button>(go, "-");
            PropertyTests.SetSerialized(box, "InputField", input); PropertyTests.SetSerialized(box, "Slider", slider); PropertyTests.SetSerialized(box, "Button_add", add); PropertyTests.SetSerialized(box, "Button_reduce", reduce);
            // Range 0–360 with a ± step of 15 and degree formatting; these three drive every
            // expected value below.
            PropertyTests.SetSerialized(box, "Range", new RangeF { Min = 0, Max = 360 }); PropertyTests.SetSerialized(box, "step", 15f); PropertyTests.SetSerialized(box, "Type", NumberBoxType.Degree);
            var values = new List<float>();
            box.OnValueChanged.AddListener(values.Add);
            go.SetActive(true);
            EngineHost.Step();
            // The first frame shows the minimum in two-decimal degree format.
            Assert.Equal("0.00°", input.text);

            input.text = "400°";
            // A typed 400 (the degree sign is accepted) is clamped to the maximum, and the slider
            // follows the box.
            input.onEndEdit.Invoke(input.text);
            Assert.Equal("360.00°", input.text);
            Assert.Equal(360f, slider.value);
            // At 360 the + is clamped and fires no event; the − then gives 360 − 15 = 345.
            add.onClick.Invoke();
            reduce.onClick.Invoke();
            Assert.Equal("345.00°", input.text);
            // Moving the slider rewrites the box text in the same format.
            slider.value = 90;
            Assert.Equal("90.00°", input.text);
            // Only real changes are reported: typed 360, reduced 345, slid 90; the clamped + adds
            // nothing.
            Assert.Equal(new[] { 360f, 345f, 90f }, values);

            // the other family: UIButton ±, an input field and a slider between min and max
            var alphaGo = new GameObject("Alpha", typeof(RectTransform));
            // Inactive for the same reason as the first box: fields first, then activation.
            alphaGo.SetActive(false);
            var alpha = alphaGo.AddComponent<UINumberBoxSliderF>();
            alpha.valueInputField = PropertyTests.Child<InputField>(alphaGo, "Input");
            alpha.valueSlider = PropertyTests.Child<Slider>(alphaGo, "Slider");
            // The − of this family is a UIButton on the "Reduce" image child, reached through the
            // private "__reduce" field.
            var minus = PropertyTests.Child<Image>(alphaGo, "Reduce").gameObject.AddComponent<UIButton>();
            PropertyTests.SetSerialized(alpha, "__reduce", minus); PropertyTests.SetSerialized(alpha, "m_DefaultValue", 0.5f);
            var alphas = new List<float>();
            alpha.OnValueChanged.AddListener(alphas.Add);
            alphaGo.SetActive(true);
            EngineHost.Step();
            Assert.Equal("0.50", alpha.valueInputField.text);
            // A typed 3 is clamped to this box's upper bound of 1, and the slider moves with it.
            alpha.valueInputField.onEndEdit.Invoke("3");
            Assert.Equal("1.00", alpha.valueInputField.text);
            Assert.Equal(1f, alpha.valueSlider.value);
            // A click with no event data lowers the value by 0.1: 1.00 becomes 0.90.
            minus.OnPointerClick(null);
            Assert.Equal("0.90", alpha.valueInputField.text);
            alpha.valueSlider.value = 0.25f;
            Assert.Equal("0.25", alpha.valueInputField.text);
            Assert.Equal(0.25f, alpha.Value);
            // Four value events are expected from this family for the typed, clicked and slid
            // changes above.
            Assert.Equal(4, alphas.Count);
        }

        // Colour picker: a colour cell opens it; hue slider, saturation/value field (mouse) and hex box edit; OK calls back,
        // cancel restores; the used colours are kept in Managed/ColorUsage.dat for the next run.
        [Fact]
        public void ColorPickerEditsCallsBackRestoresAndKeepsUsedColours()
        {
            EngineHost.Reset();
            File.Delete("Managed/ColorUsage.dat");
            var go = new GameObject("ColorPicker", typeof(RectTransform));
            go.SetActive(false);
            var picker = go.AddComponent<Evravel.ColorPicker>();
            var field = PropertyTests.Child<ColorField>(go, "ColorField");
            // The saturation/value field is 100 square around (200, 200); the mouse at (175, 200)
            // later lies a quarter across and halfway up, which matches the expected colour
            // (0.375, 0.5, 0.5): a cyan hue with saturation 0.25 and value 0.5 gives red 0.5 ×
            // 0.75.
            field.transform.position = new Vector3(200, 200);
            ((RectTransform)field.transform).sizeDelta = new Vector2(100, 100);
            PropertyTests.SetSerialized(field, "colorPointer", PropertyTests.Child<Image>(field.gameObject, "Pointer"));
            PropertyTests.SetSerialized(field, "baseColorImage", PropertyTests.Child<Image>(field.gameObject, "Base"));
            var hue = PropertyTests.Child<Slider>(go, "Hue");
            var hex = PropertyTests.Child<InputField>(go, "Hex");
            var history = PropertyTests.Child<ColorBlockHistory>(go, "History");
            var swatch = PropertyTests.Child<ColorBlockItem>(history.gameObject, "Swatch");
            swatch.btn = swatch.gameObject.AddComponent<Button>();
            swatch.btn.image = swatch.gameObject.AddComponent<Image>();
            // The history's private nested DS type is created by reflection so it can be given the
            // swatch as its prefab.
            var ds = Activator.CreateInstance(typeof(ColorBlockHistory).GetNestedType("DS", BindingFlags.NonPublic), true);
            PropertyTests.SetSerialized(ds, "prefab", swatch); PropertyTests.SetSerialized(history, "ds", ds);
            var buttons = new[] { "ColorStraw", "submit", "cancel", "close" }.ToDictionary(n => n, n => PropertyTests.Child<Button>(go, n));
            foreach (var b in buttons) PropertyTests.SetSerialized(picker, b.Key, b.Value);
            PropertyTests.SetSerialized(picker, "colorDisplayer", PropertyTests.Child<Image>(go, "Display")); PropertyTests.SetSerialized(picker, "PixelPicker", PropertyTests.Child<Image>(go, "Pixel"));
            PropertyTests.SetSerialized(picker, "HexColorTxt", hex); PropertyTests.SetSerialized(picker, "ColorField", field); PropertyTests.SetSerialized(picker, "baseColorSlider", hue); PropertyTests.SetSerialized(picker, "history", history);
            var item = new GameObject("FontColor", typeof(RectTransform)).AddComponent<ColorItem>();
            item.Color = new Color(1, 0.5f, 0);
            var picked = new List<Color>();
            var calls = new List<string>();
            item.OnValueChanged.AddListener(picked.Add);
            item.OnSetonColorPicker.AddListener(() => calls.Add("on"));
            item.OnSetOffColorPicker.AddListener(() => calls.Add("off"));
            go.SetActive(true);
            EngineHost.Step();
            Assert.False(Evravel.ColorPicker.IsOn);

            // Clicking the colour cell opens the picker on the cell's colour and fires the cell's
            // "on" callback.
            item.OnPointerClick(null);
            Assert.True(Evravel.ColorPicker.IsOn);
            Near(new Color(1, 0.5f, 0), Evravel.ColorPicker.Color);
            hue.value = 0.5f;
            Near(Color.cyan, Evravel.ColorPicker.Color);
            Input.SetMousePosition(new Vector3(175, 200));
            // Press and release are in separate frames so the field sees a full click at the
            // pointer position.
            Input.SetMouseButton(0, true);
            EngineHost.Step();
            Input.SetMouseButton(0, false);
            EngineHost.Step();
            Near(new Color(0.375f, 0.5f, 0.5f), Evravel.ColorPicker.Color);
            // The cell follows the picker while it is open, before OK is pressed.
            Near(new Color(0.375f, 0.5f, 0.5f), item.Color);
            hex.text = "#f00";
            // Setting the hex text already normalises it to upper case; the colour changes only on
            // end edit.
            Assert.Equal("#F00", hex.text);
            hex.onEndEdit.Invoke(hex.text);
            Near(Color.red, Evravel.ColorPicker.Color);
            // OK closes the picker, keeps red on the cell, and fires "on" and "off" exactly once
            // each.
            buttons["submit"].onClick.Invoke();
            Assert.False(Evravel.ColorPicker.IsOn);
            Near(Color.red, item.Color);
            Near(Color.red, picked.Last());
            Assert.Equal(new[] { "on", "off" }, calls);

            Color? back = null;
            // A direct Show with a callback; after green is typed, cancel hands back the starting
            // blue.
            Evravel.ColorPicker.Show(Color.blue, c => back = c);
            hex.onEndEdit.Invoke("00FF00");
            Near(Color.green, Evravel.ColorPicker.Color);
            buttons["cancel"].onClick.Invoke();
            Near(Color.blue, back.Value);

            // The reset stands for the end of the program, which makes the history write its file;
            // only the submitted red was kept, not the cancelled green or the blue it started
            // from.
            EngineHost.Reset(); // the program ends: the history saves the used colours
            Near(Color.red, Assert.Single(new ColorCollection().GetColors()));
        }

        // Cursor: CustomCursor shows the style of the driver on top of its stack; the editor's VisionCursor turns the
        // operate type (which EditorTools sets from the handle under the mouse) into a style; a control's driver takes
        // over while the pointer is on it and is dropped once it leaves; while the view zooms the pointer waits, busy.
        [Fact]
        public void CursorDriversAndOperateTypeChangeTheCursorShown()
        {
            EngineHost.Reset();
            // The 2D root tagged "2d" has to exist before the editor utility is initialised.
            new GameObject("2D").tag = "2d"; // the editor scene's 2D root, then the editor, as ApplicationLauncher makes it
            Vision.Editor.VisionEditorUtility.Initialize();
            var go = new GameObject("CustomCursor", typeof(RectTransform));
            go.SetActive(false);
            var custom = go.AddComponent<CustomCursor>();
            var animator = PropertyTests.Child<Animator>(go, "Pointer");
            // The animator needs a float parameter "SerializeIndex", which the cursor sets (2
            // while busy, 0 otherwise).
            animator.runtimeAnimatorController = new RuntimeAnimatorController(new AnimationClip[0], new AnimatorControllerParameter { name = "SerializeIndex", type = AnimatorControllerParameterType.Float });
            // One style per CursorType, each with its own texture, so the texture shown identifies
            // the style.
            var styles = Enum.GetValues(typeof(CursorType)).Cast<CursorType>().OrderBy(t => t).Select(t => new CursorItem { type = t, cursor = new Texture2D(1, 1) }).ToArray();
            PropertyTests.SetSerialized(custom, "Styles", styles); PropertyTests.SetSerialized(custom, "cursorAnimator", animator);
            go.AddComponent<VisionCursor>();
            var button = PropertyTests.Child<Button>(go, "Button");
            var buttonCursor = button.gameObject.AddComponent<SpecialCursorForUIControls>();
            // Advances two frames, then maps the shown texture back to its style; a hidden cursor
            // counts as None.
            CursorType Shown() { EngineHost.Step(2); return Cursor.visible ? styles.Single(s => s.cursor == EngineHost.CursorTexture).type : CursorType.None; }
            Input.SetMousePosition(new Vector3(400, 300));
            go.SetActive(true);
            Assert.Equal(CursorType.Normal, Shown());
            // The pointer animator follows the mouse offset by (951, 548): 400 − 951 and 300 −
            // 548.
            Assert.Equal(new Vector2(400 - 951, 300 - 548), ((RectTransform)animator.transform).anchoredPosition);

            // Resize on the top-left handle gives the diagonal zoom style.
            VisionCursor.Operate = Vision.Editor.OperateType.Resize; VisionCursor.Axis = Vision.Editor.OperateAxis.topLeft;
            Assert.Equal(CursorType.Zoom_TopLeft, Shown());
            // Entering the button pushes its driver on top of the operate-type style.
            buttonCursor.OnPointerEnter(null);
            Assert.Equal(CursorType.Hand_Point, Shown());
            // The same driver shows the stop hand once the button is not interactable.
            button.interactable = false;
            Assert.Equal(CursorType.Hand_Stop, Shown());
            // Leaving drops the button's driver, and the operate-type style shows again.
            buttonCursor.OnPointerExit(null);
            Assert.Equal(CursorType.Zoom_TopLeft, Shown());
            // While the view zooms, the cursor is hidden and the animator plays the busy index 2.
            CameraView.TCamType = CameraView.CameraTransformType.Zoom;
            Assert.Equal(CursorType.None, Shown());
            Assert.Equal(2f, animator.GetFloat("SerializeIndex"));
            // Clearing both the zoom and the operate type returns the normal style and index 0.
            CameraView.TCamType = CameraView.CameraTransformType.None; VisionCursor.Operate = Vision.Editor.OperateType.Null;
            Assert.Equal(CursorType.Normal, Shown());
            Assert.Equal(0f, animator.GetFloat("SerializeIndex"));
        }

        // Tips and loading: queued tips show one after another, each at its corner for its life time, then fade; the
        // loading block turns while on and blocks the 2D editor; the editor's loading mask shows its text and progress and
        // hides itself a second after it is shown.
        [Fact]
        public void TipsShowInTurnAndLoadingBlockAndMaskShowProgressAndHide()
        {
            EngineHost.Reset();
            var go = new GameObject("Tips", typeof(RectTransform), typeof(CanvasGroup));
            var tips = go.AddComponent<VisionTipsText>();
            var text = PropertyTests.Child<Text>(go, "Text");
            PropertyTests.SetSerialized(tips, "displayText", text); PropertyTests.SetSerialized(tips, "sizeFilterText", PropertyTests.Child<Text>(go, "Size"));
            var rect = (RectTransform)go.transform;
            rect.sizeDelta = new Vector2(200, 40);
            var alpha = go.GetComponent<CanvasGroup>();
            // First tip: life 1 s, fade 0.25 s, offset (10, 10) from the top-right corner; the
            // second uses the defaults.
            VisionTipsText.PushShowTipsTask("已保存", 1, 0.25f, new Vector2(10, 10), VisionTipsText.Pointer.topright);
            VisionTipsText.PushShowTipsTask("已复制");
            EngineHost.Step();
            float shown = Time.time;
            EngineHost.Step(2);
            Assert.Equal("已保存", text.text);
            Assert.Equal(1f, alpha.alpha);
            Assert.Equal(Vector2.one, rect.anchorMin);
            // With the 200 × 40 size and the (10, 10) offset: −(100 + 10) and −(20 + 10).
            Assert.Equal(new Vector2(-110, -30), rect.anchoredPosition);
            Assert.True(EngineHost.RunUntil(() => alpha.alpha < 1));
            // Fading starts once the 1 s life has passed.
            Assert.InRange(Time.time - shown, 1f, 1.05f);
            Assert.True(EngineHost.RunUntil(() => text.text == "已复制"));
            // The second tip appears after the 0.25 s fade, about 1.25 s after the first was
            // shown.
            Assert.InRange(Time.time - shown, 1.25f, 1.3f);
            EngineHost.Step(2);
            // The default tip is anchored at the centre and starts fully visible.
            Assert.Equal(new Vector2(0.5f, 0.5f), rect.anchorMin);
            Assert.Equal(1f, alpha.alpha);
            Assert.True(EngineHost.RunUntil(() => alpha.alpha == 0));
            Assert.InRange(Time.time - shown, 2.5f, 2.6f);

            var operateMask = new GameObject("EditorOperateMask", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<EditorOperateMask>();
            PropertyTests.SetSerialized(operateMask, "CanvasGroup", operateMask.GetComponent<CanvasGroup>());
            var block = new GameObject("LoadingBlock", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<LoadingBlock>();
            var spinner = PropertyTests.Child<Image>(block.gameObject, "Rotater");
            var label = PropertyTests.Child<TMPro.TextMeshProUGUI>(block.gameObject, "Text");
            PropertyTests.SetSerialized(block, "alpha", block.GetComponent<CanvasGroup>()); PropertyTests.SetSerialized(block, "Rotater", spinner); PropertyTests.SetSerialized(block, "text", label);
            var maskGo = new GameObject("EditorLoadingMask", typeof(RectTransform));
            var progress = PropertyTests.Child<Slider>(maskGo, "Progress");
            var status = PropertyTests.Child<Text>(maskGo, "Text");
            var mask = maskGo.AddComponent<EditorLoadingMask>();
            PropertyTests.SetSerialized(mask, "progressSlider", progress); PropertyTests.SetSerialized(mask, "textField", status);
            // EditorSystem's "mask" field is what the static EditorLoadingMask calls act on.
            PropertyTests.SetSerialized(new GameObject("EditorSystem").AddComponent<EditorSystem>(), "mask", mask);
            EngineHost.Step();
            Assert.False(LoadingBlock.IsOn);
            Assert.False(VisionApp.Block2DEditor);
            // The mask starts hidden and nothing blocks the 2D editor.
            Assert.False(maskGo.activeSelf);

            LoadingBlock.SetOn("保存中...");
            // Fifteen frames let the block fade in and turn its spinner to about 90°.
            EngineHost.Step(15);
            Assert.True(LoadingBlock.IsOn);
            Assert.True(VisionApp.Block2DEditor);
            Assert.Equal("保存中...", label.text);
            Assert.Equal(1f, block.GetComponent<CanvasGroup>().alpha);
            Assert.InRange(spinner.transform.localEulerAngles.z, 89f, 91f);
            // SetOff takes effect at once, without a frame: the flag, the editor block and the
            // alpha.
            LoadingBlock.SetOff();
            Assert.False(LoadingBlock.IsOn);
            Assert.False(VisionApp.Block2DEditor);
            Assert.Equal(0f, block.GetComponent<CanvasGroup>().alpha);

            EditorLoadingMask.Show(true);
            EditorLoadingMask.Set("正在准备预览,请稍后", 0.5f);
            Assert.True(maskGo.activeSelf);
            Assert.Equal("正在准备预览,请稍后", status.text);
            Assert.Equal(0.5f, progress.value);
            float start = Time.time;
            // The mask hides itself about a second after being shown, with no call to hide it.
            Assert.True(EngineHost.RunUntil(() => !maskGo.activeSelf));
            Assert.InRange(Time.time - start, 1f, 1.05f);
        }

        // Logs: the reporter (started by ApplicationLauncher.Awake) writes log lines and errors with their stack to its
        // files under "Runtime Log"; the in-app console shows the last line coloured by its kind.
        [Fact]
        public void ReporterWritesLogAndErrorFilesAndConsoleShowsThemColoured()
        {
            EngineHost.Reset();
            // The log root is removed so each search below finds a single file.
            if (Directory.Exists(VisionReporterUtility.LogRoot)) Directory.Delete(VisionReporterUtility.LogRoot, true);
            VisionReporterUtility.INIT();
            var console = new GameObject("Console", typeof(RectTransform)).AddComponent<VisionEditorConsole>();
            EngineHost.Step();
            var text = console.GetComponent<Text>();
            // Plain logs show as they are, warnings in orange, errors in red with a prefix.
            Debug.Log("项目已保存");
            Assert.Equal("项目已保存", text.text);
            Debug.LogWarning("字体缺失");
            Assert.Equal("<color=orange>字体缺失</color>", text.text);
            Debug.LogError("保存失败");
            Assert.Equal("<color=red>错误： 保存失败</color>", text.text);

            // The general log holds every kind; the error file holds only errors, with a stack
            // that names this test method.
            var log = File.ReadAllText(Directory.GetFiles(VisionReporterUtility.LogRoot, "lwlog_*.log").Single());
            var err = File.ReadAllText(Directory.GetFiles(VisionReporterUtility.LogRoot, "err_*.log").Single());
            Assert.Contains("Log\t", log); Assert.Contains("项目已保存", log); Assert.Contains("保存失败", log);
            Assert.DoesNotContain("项目已保存", err); Assert.DoesNotContain("字体缺失", err);
            Assert.Contains("Error\t", err); Assert.Contains("保存失败", err);
            Assert.Contains(nameof(ReporterWritesLogAndErrorFilesAndConsoleShowsThemColoured), err);
        }

        // Message pipes: the named-pipe server sends a command to its client, whose handlers take it; over NetMQ
        // SZMQ_C2S answers a client's request (tcp 5773) and SZMQ_S2C gets the reply to its request (tcp 5774).
        [Fact]
        public async Task PipeAndMessageQueueCarryCommandAndReply()
        {
            // A fresh pipe name per run keeps this test off any other pipe.
            var pipe = "vision_" + Guid.NewGuid().ToString("N");
            // The server is constructed on another task and awaited only after the client is
            // constructed, so both constructors run at the same time.
            var serving = Task.Run(() => new SNPS_Server(pipe));
            var client = new SNPS_Client(pipe);
            var server = await serving;
            var received = new BlockingCollection<string>();
            // The handler is set before the client starts so the first command is not missed.
            client.OnRevCmd = received.Add;
            client.StartClient();
            server.StartServer();
            server.SendString("host ready");
            Assert.True(received.TryTake(out var cmd, 5000));
            Assert.Equal("host ready", cmd);
            ApplicationStateReader.HostReady = false;
            // Handling "host ready" sets the flag, and the client's log file ends with that
            // command.
            server.HandleCmd(cmd);
            Assert.True(ApplicationStateReader.HostReady);
            Assert.Equal("host ready", File.ReadAllLines("log_client.txt").Last());

            // ">" connects and "@" binds in NetMQ addresses; this server answers on 5773 with its
            // prefix on the request.
            new SZMQ_C2S().StartServer();
            using (var request = new RequestSocket(">tcp://localhost:5773"))
            {
                request.SendFrame("ping");
                Assert.True(request.TryReceiveFrameString(TimeSpan.FromSeconds(5), out var reply));
                Assert.Equal("s2c-rev:ping", reply);
            }
            // The test binds 5774 first, so the S2C client can connect and its callback receives
            // the "edit" reply.
            using (var response = new ResponseSocket("@tcp://localhost:5774"))
            {
                var s2c = new SZMQ_S2C();
                s2c.StartClient();
                var replies = new BlockingCollection<string>();
                s2c.SendString("state?", replies.Add);
                Assert.True(response.TryReceiveFrameString(TimeSpan.FromSeconds(5), out var asked));
                Assert.Equal("state?", asked);
                response.SendFrame("edit");
                Assert.True(replies.TryTake(out var answer, 5000));
                Assert.Equal("edit", answer);
            }
        }
    }
}

using System.Collections.Generic;
using System.IO;
using LitJson;
using TMPro;
using UnityEngine;
using Vision.Module;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Preview playback: the editor's preview (EditorSystem, EditorPreview) and its player (VisionStagePlayer).</summary>
    public class PreviewTests
    {
        // The editor's "preview all" plays the project from its first canvas (the new text's fade-in waits for a step);
        // Space steps (the fade, then past the last canvas: the end), Esc goes back to the editor, which previews again.
        [Fact]
        public void PreviewStepsWithKeysAndEscReturnsToTheEditor()
        {
            string opened = ProjectTests.WriteProject("previewed.fsv");
            int plays = 0, ends = 0, quits = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {opened}\nclick OpenExistProject" :
                line == "0" && plays == 0 ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick AnimationPanel\nclick CreateTextButton") :
                line == "[Player] click CreateTextButton" ? HomePageTests.Later("click AddAnimate\nclick AnimateEnumPanel/prefab(Clone)[1]\nclick PreviewAll") :
                line == "Play" && ++plays == 1 ? HomePageTests.Later("keys Space") :
                line == "[Player] keys Space" && ends == 0 ? HomePageTests.Later("keys Space") : // until the end (a step during the fade finishes it)
                line == "move zn" && ++ends == 1 ? HomePageTests.Later("keys Escape") :
                line == "Quit" && ++quits == 1 ? HomePageTests.Later("click PreviewAll") : null,
                done: _ => plays == 2);

            Assert.True(plays == 2, log);
            int first = log.IndexOf("JumpPage 0"), end = log.IndexOf("move zn"), quit = log.IndexOf("[Player] keys Escape");
            // Every "JumpPage 0" search is for the same text. The last one must follow Escape, so
            // the second preview starts again from the first canvas.
            Assert.True(first > 0 && end > first && quit > end && log.LastIndexOf("JumpPage 0") > quit, log);
        }

        // In a new empty project (no canvas) "preview all" is refused with a tip (VisionTipsText); the tips, the cursor
        // and the console (which shows the last log line) live in the persistent canvas, in the editor too; the loading
        // block is the editor scene's.
        [Fact]
        public void PreviewWithoutACanvasShowsATip()
        {
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? "click CreateNewVisionProject\nclick CreateEmpty" :
                line.Contains("[Player] scene 2 (Editor) loaded") ? HomePageTests.Later("click PreviewAll\nfind LoadingBlock\nfind CustomCursor\ntext VisionEditorConsole\ntext displayText") : null,
                done: all => all.Contains("[Player] text displayText:"));
            Assert.Contains("[Player] text displayText: 为创建任何画布,暂不支持预览", log);
            // "\r" is removed so the "\n" after each name also matches on Windows line endings.
            Assert.Contains("[Player] found LoadingBlock\n", log.Replace("\r", ""));
            Assert.Contains("[Player] found GlobalCanvas/CustomCursor\n", log.Replace("\r", ""));
            // Any non-blank text shows that the console displays the last log line.
            Assert.Matches(@"\[Player\] text VisionEditorConsole: \S", log);
        }

        // The preview's player, as EditorPreview makes it: a canvas's clips wait for a step (a fade-in hides its text
        // at once, then shows it over its duration); the next step past them goes to the next canvas, the camera easing to
        // its observation point over its enter time (the first canvas's, 0, is reached at once).
        [Fact]
        public void StagePlayerRunsTheClipsThenMovesTheCamera()
        {
            EngineHost.Reset();
            // Each step advances 0.1 s, so step counts below are tenths of a second.
            EngineHost.FrameDeltaTime = 0.1f;
            var go = new GameObject("text", typeof(RectTransform));
            go.AddComponent<TextMeshProUGUI>();
            go.AddComponent<TMP_InputFieldCustom>().interactable = false;
            var text = go.AddComponent<MonoVisionText>();
            text.Text = new VisionText { PlainText = "欢迎" };
            var fade = new A_YA_MviFadeIn { ItemUid = text.Text.uid, Duration = 1 };
            var first = new VisionGroup { Canvas = new VisionCanvas { EnterTime = 0 }, Index = 1, ObservationPoint = new VirtualTransform { Position = new Vector3(1, 2, 3), Rotation = Quaternion.identity } };
            var second = new VisionGroup { Canvas = new VisionCanvas { EnterTime = 1 }, Index = 2, ObservationPoint = new VirtualTransform { Position = new Vector3(5, 0, 0), Rotation = Quaternion.identity } };
            var project = new VisionProject { Data = new[] { first, second }, EditorModule = new VisionModuleEditor { viewInfo = new ViewInfo() } };
            Directory.CreateDirectory(".fsv~");
            // The player reads a canvas's clips from .fsv~/animate.ainf, keyed by the canvas uid.
            // The file is removed in finally.
            File.WriteAllText(".fsv~/animate.ainf", JsonMapper.ToJson(new Dictionary<string, string[]> {
                [first.Canvas.uid] = new[] { new AnimateClipConstructInfo { TypeName = typeof(A_YA_MviFadeIn).FullName, config = fade.GetConfig() }.ToString() } }));
            var director = new GameObject("Cinema").AddComponent<VisionCameraDirector>();
            var player = new VisionStagePlayer(project, director) { muteAudio = true };
            try
            {
                bool ready = false;
                player.OnPrepared = () => ready = true;
                player.GetReady();
                // Up to 10 steps are allowed for OnPrepared to fire before playing.
                for (int i = 0; i < 10 && !ready; i++) EngineHost.Step();
                player.Play();
                EngineHost.Step();
                float Alpha() => text.GetGraphic().canvasRenderer.GetAlpha();
                // Right after Play the fade-in has hidden the text, though its own step hasn't
                // come.
                Assert.Equal(0, Alpha());
                // EnterTime 0 places the camera on the first point at once.
                Assert.Equal(new Vector3(1, 2, 3), director.transform.position);

                player.MoveNext();
                // 0.6 s into a 1 s fade, so the alpha is somewhere between 0.2 and 0.8 whatever
                // the easing.
                EngineHost.Step(6);
                Assert.InRange(Alpha(), 0.2f, 0.8f);
                EngineHost.Step(10);
                Assert.Equal(1, Alpha());
                // Running the clips does not leave the first canvas.
                Assert.Equal(0, player.Position);

                player.MoveNext();
                // The position changes at once; the camera follows over the enter time.
                Assert.Equal(1, player.Position);
                EngineHost.Step(5);
                // 0.5 s into an enter time of 1 s, x lies between 1 and 5, neither end reached.
                Assert.InRange(director.transform.position.x, 1.5f, 4.9f);
                EngineHost.Step(10);
                // 1.5 s in total, past the enter time, so the camera has reached (5, 0, 0).
                Assert.True(Vector3.Distance(new Vector3(5, 0, 0), director.transform.position) < 1e-3f, director.transform.position.ToString());
            }
            finally { File.Delete(".fsv~/animate.ainf"); }
        }

        // With no canvas the preview is refused (a tip), the editor stays; with one, while something loads (LoadingBlock) too.
        [Fact]
        public void PreviewIsRefusedWithoutACanvasOrWhileLoading()
        {
            EngineHost.Reset();
            new GameObject("2D").tag = "2d";
            Vision.Editor.VisionEditorUtility.Initialize();
            // No canvas yet, so the preview is refused.
            EditorSystem.PreviewCurrent(0);
            Assert.False(EditorSystem.InPreviewing);
            VisionApp.Editor.Data.CanvasDatas.Add(new GameObject("canvas").AddComponent<MonoVisionCanvas>());
            // With a canvas present, the LoadingBlock set on still refuses the preview.
            PropertyTests.SetSerialized(new GameObject("LoadingBlock").AddComponent<LoadingBlock>(), "isOn", true);
            EditorSystem.PreviewCurrent(0);
            Assert.False(EditorSystem.InPreviewing);
        }

        // Auto-play turned off while a canvas's stay runs out, then on again, still moves on to the next canvas.
        [Fact]
        public void AutoPlayOffDuringAStayThenOnAgainMovesOn()
        {
            EngineHost.Reset();
            EngineHost.FrameDeltaTime = 0.1f;
            var point = new VirtualTransform { Position = Vector3.zero, Rotation = Quaternion.identity };
            var project = new VisionProject { Data = new[] {
                new VisionGroup { Canvas = new VisionCanvas { StayTime = 1 }, Index = 1, ObservationPoint = point },
                new VisionGroup { Canvas = new VisionCanvas(), Index = 2, ObservationPoint = point } }, EditorModule = new VisionModuleEditor { viewInfo = new ViewInfo() } };
            // No clip file is left over, so neither canvas has clips to wait for.
            File.Delete(".fsv~/animate.ainf");
            var player = new VisionStagePlayer(project, new GameObject("Cinema").AddComponent<VisionCameraDirector>()) { muteAudio = true };
            player.GetReady();
            EngineHost.Step(3);
            player.Play();
            player.AutoPlay = true;
            // Turned off straight after being turned on, before the stay can end.
            player.AutoPlay = false;
            // 1.5 s passes the stay of 1 s while auto-play is off.
            EngineHost.Step(15);
            player.AutoPlay = true;
            EngineHost.Step(15);
            // Position 1 means auto-play, turned back on, moved on to the second canvas.
            Assert.Equal(1, player.Position);
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.unity.anim.expose;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Vision.Tests
{
    using Animation = UnityEngine.Animation;

    /// <summary>3D models and their animation events, run from the start (the Player): the
    /// model library lists the tree of the local bundle Data/models (Data/models.prel, category 环境 in global.ini).</summary>
    public class ModelTests
    {
        // With the properties panel open, the tree clicked in the model library's 环境 category is placed under the 3D
        // root and listed in the hierarchy panel; its row selects it (the view frames it); the properties panel, following
        // the selection, moves it (x typed) and changes its default animation to wave. The save holds the tree where it was moved,
        // and its bundle.
        [Fact]
        public void ModelIsPlacedListedSelectedAndEdited()
        {
            string saved = EditorTests.Saved("model.fsv");
            string log = EditorTests.RunSteps(saved, "click ObjectProperties", "click Grasses", "click VisionPrefabPreview", "click Hierarchy3D\ntext 1.tree/txtComponent",
                "click 1.tree", "click ObjectPropertiesPanel/transformComponent/position/x/input\ntype 3\\n",
                "click animationsOption/defaultAnimations\nclick Item 1\ntext tree(Clone)", $"file {saved}\nkeys LeftControl+S");

            Assert.True(File.Exists(saved), log);
            Assert.Contains("[Player] text 1.tree/txtComponent: #1:tree", log);
            Assert.Contains("[Player] text tree(Clone): wave", log);
            var project = ProjectTests.ReadProject(saved);
            var tree = project.Playbles.Single();
            Assert.Equal(("models", "tree"), (tree.ObjectInfo.BundleFileName, tree.ObjectInfo.ObjectName));
            Assert.Equal(3f, tree.location.Position.x, 3);
            using (var zip = Ionic.Zip.ZipFile.Read(saved))
                Assert.NotNull(zip["models"]); // the tree's bundle (Data/models), packed for a machine without it
            Assert.DoesNotContain("Error: models", log);
            // The bounds' half-extents 0.5, 1 and 0.5 give a radius of √1.5 ≈ 1.225. At 60° the
            // camera stands at radius / sin 30° = 2·√1.5 ≈ 2.449 back from the centre.
            var camera = project.EditorModule.viewInfo.CameraPosition.Position; // framing the tree (1 x 2 x 1 around y 1, at x 0 then) at 60°
            Assert.True(Vector3.Distance(new Vector3(0, 1, -Mathf.Sqrt(1.5f) * 2), camera) < 0.01f, camera.ToString());
        }

        // 9.5. With a canvas, the selected tree's "create animation" (its properties' animations part) opens the window, whose
        // wave option is added as a clip of the canvas (it falls back to the default, idle); the save holds it (animate.ainf),
        // and the preview plays wave on the tree (idle till then) at the clip's step.
        [Fact]
        public void ModelAnimationEventIsAddedSavedAndPlayed()
        {
            string saved = EditorTests.Saved("model-animation.fsv");
            string log = EditorTests.RunSteps(saved, "click CreateNew", "click Grasses", "click VisionPrefabPreview", "click ObjectProperties\nclick createAnimations",
                "click AddAnimationPlayEventWindow/prefab(Clone)/toggle[1]\nclick AddAnimationPlayEventWindow/submit", "click PreviewAll", "text tree(Clone)", "text tree(Clone)", "keys Space", "text tree(Clone)", "keys Escape",
                $"file {saved}\nkeys LeftControl+S");

            Assert.True(File.Exists(saved), log);
            var project = ProjectTests.ReadProject(saved);
            // The clip list is keyed by the canvas's uid and holds the single clip added.
            var clip = new AnimateClipConstructInfo(AnimationTests.ReadAnimates(saved)[project.Data.Single().Canvas.uid].Single());
            Assert.Equal(typeof(A_YA_Mvp_SendAnimationOption).FullName, clip.TypeName);
            var sent = new A_YA_Mvp_SendAnimationOption();
            sent.SetConfig(clip.config);
            Assert.Equal((project.Playbles.Single().uid, "wave", "idle"), (sent.ItemUid, sent.option.ParmName, sent.fallbackAnimate.ParmName));
            int idle = log.IndexOf("[Player] text tree(Clone): idle"), wave = log.IndexOf("[Player] text tree(Clone): wave");
            Assert.True(idle > 0 && wave > idle, log); // the preview waits for a step, then plays wave
        }

        // 9.5. The window refuses while there is no canvas to play the clip in; a new-state clip (A_YA_Mvp_SendNewAnimateState,
        // which no window makes yet) sets the tree's states and its reset goes back to the default one.
        [Fact]
        public void ModelAnimationNeedsACanvasAndNewStateClipSetsItsStates()
        {
            EngineHost.Reset();
            // Tagged MainCamera so Camera.main finds it.
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var tree = new GameObject("tree");
            tree.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.up, Vector3.one);
            var animation = tree.AddComponent<Animation>();
            // The legacy Animation component only plays clips marked legacy. The scale curve gives
            // each clip something to animate.
            foreach (var clip in new[] { "idle", "wave" }.Select(n => new AnimationClip { name = n, legacy = true }))
            {
                clip.SetCurve("", typeof(Transform), "localScale.y", AnimationCurve.Linear(0, 1, 1, 2));
                animation.AddClip(clip, clip.name);
            }
            var model = tree.AddComponent<MonoVisionPlayable>();
            model.SetData(new VisionPlayable()); // as the model library places it
            var go = new GameObject("window", typeof(RectTransform));
            go.SetActive(false);
            var window = go.AddComponent<AddAnimationPlayEventWindow>();
            // Player.Program's private Fill is called through reflection, to wire the window's
            // children as the Player does.
            System.Type.GetType("Player.Program, Player", true).GetMethod("Fill", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { window, go.transform, 0, new List<Component>() });
            go.SetActive(true);
            EngineHost.Step();
            AddAnimationPlayEventWindow.SetOn(model.Controller);
            // This scene has no canvas, so the window's submit stays disabled.
            Assert.False(go.transform.Find("submit").GetComponent<Button>().interactable);

            var state = new A_YA_Mvp_SendNewAnimateState { ItemUid = model.GetUID(), state = new AnimateOptionState { Opts = model.Controller.GetAnimationClips().Where(o => o.ParmName == "wave").ToArray() } };
            model.StartCoroutine(state.WaitAnimate());
            // The new-state clip starts wave only from its coroutine, so the engine is stepped
            // until it plays.
            Assert.True(EngineHost.RunUntil(() => animation.IsPlaying("wave"), 10));
            state.Reset();
            // Checked with no further step: Reset switches back to idle at once.
            Assert.True(animation.IsPlaying("idle"));
        }
    }
}

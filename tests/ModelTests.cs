using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Battlehub.RTEditor;
using com.unity.anim.expose;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Vision.Tests
{
    using Animation = UnityEngine.Animation;

    /// <summary>3D models (issue 11, job 4) and their animation events (issue 9, job 5), in-process: the model browser's
    /// list needs VisionApp.Offline, which the environment's work brings.</summary>
    public class ModelTests
    {
        static readonly MethodInfo fill = Type.GetType("Player.Program, Player", true).GetMethod("Fill", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>An object of the editor scene, its serialized fields pointing to placeholders as the start fills them.</summary>
        static T Scene<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            go.SetActive(false);
            var component = go.AddComponent<T>();
            fill.Invoke(null, new object[] { component, go.transform, 0, new List<Component>() });
            go.SetActive(true);
            return component;
        }

        /// <summary>The editor with a model bundle loaded (a tree with the clips idle and wave); the tree clicked in the model browser.</summary>
        static MonoVisionPlayable PlaceModel()
        {
            EngineHost.Reset();
            new GameObject("3D").tag = "3d"; // the editor scene's roots
            new GameObject("2D").tag = "2d";
            VisionApp.INIT(); // as the launcher starts, and enters the editor
            VisionApp.assets.Init();
            Vision.Editor.VisionEditorUtility.Initialize();
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("RuntimeEditor").AddComponent<RuntimeEditor>();
            new GameObject("SceneInput").AddComponent<Battlehub.RTHandles.RuntimeSceneInput>();
            Scene<VisionRuntimeEditor>();
            var tree = new GameObject("tree");
            tree.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.up, new Vector3(1, 2, 1));
            var animation = tree.AddComponent<Animation>();
            foreach (var name in new[] { "idle", "wave" })
            {
                var clip = new AnimationClip { name = name, legacy = true };
                clip.SetCurve("", typeof(Transform), "localScale.y", AnimationCurve.Linear(0, 1, 1, 2));
                animation.AddClip(clip, name);
            }
            EngineHost.RegisterAssetBundle("Data/models", new Dictionary<string, Object> { ["tree"] = tree });
            VisionApp.LocalBundleManager.LoadFromFile("Data/models");

            var preview = Scene<VisionPrefabPreview>();
            preview.Reborn();
            preview.SetPrefab(new AssetInfo { BundleFileName = "models", ObjectName = "tree" });
            preview.OnPointerClick(null);
            return Object.FindObjectOfType<MonoVisionPlayable>();
        }

        // 4. A model clicked in the model browser is placed in the 3D scene, listed in the hierarchy panel and selected from
        // there; the properties panel moves it and changes its default animation.
        [Fact]
        public void ModelIsPlacedListedSelectedAndEdited()
        {
            var model = PlaceModel();
            Assert.Same(VisionApp.Editor.Data.D3Root, model.transform.parent);

            var hierarchy = Scene<HierarchyPanel>();
            ((RectTransform)hierarchy.transform.Find("Container")).sizeDelta = new Vector2(200, 300);
            ((RectTransform)hierarchy.transform.Find("prefab")).sizeDelta = new Vector2(200, 20);
            EngineHost.Step();
            VisionApp.D3Selecter.Select(null);
            hierarchy.SetOn();
            var row = hierarchy.GetComponentsInChildren<HierarchyItem3D>().Single();
            Assert.Equal("#1:tree", row.GetComponentInChildren<Text>().text);
            EngineHost.Step();
            row.GetComponent<Button>().onClick.Invoke();
            EngineHost.Step(20);
            Assert.True(VisionApp.D3Selecter.IsObjectSelect(model));
            Assert.NotEqual(Color.white, row.GetComponent<Image>().color);
            Assert.True(Camera.main.transform.position.z < -1);  // the view frames the model

            var properties = Scene<ObjectPropertiesPanel>();
            EngineHost.Step();
            properties.SetOn();
            EngineHost.Step(2);
            var x = properties.transform.Find("transformComponent/position/x").GetComponentInChildren<InputField>();
            x.text = "3";
            x.onEndEdit.Invoke("3");
            Assert.Equal(3f, model.transform.position.x);
            var animations = properties.transform.Find("animationsOption/defaultAnimations").GetComponent<Dropdown>();
            Assert.Equal(new[] { "idle", "wave" }, animations.options.Select(o => o.text));
            Assert.Equal("idle", animations.captionText.text);
            animations.value = 1;
            Assert.True(model.GetComponent<Animation>().IsPlaying("wave"));
        }

        // 9.5. The model's "create animation" window (refused while there is no canvas) adds a clip that plays one of its
        // animations on a canvas and falls back to its idle one; a new-state clip sets its states.
        [Fact]
        public void ModelAnimationEventIsAddedAndDrivesItsStates()
        {
            var model = PlaceModel();
            var animation = model.GetComponent<Animation>();
            Scene<VisionAnimationSystem>();
            var window = Scene<AddAnimationPlayEventWindow>();
            var submit = window.transform.Find("submit").GetComponent<Button>();
            EngineHost.Step();
            AddAnimationPlayEventWindow.SetOn(model.Controller);
            Assert.False(submit.interactable); // no canvas (shot) to play it in yet
            var canvas = VisionApp.Builder.RestoreCanvas(new Vision.Module.VisionCanvas());
            AddAnimationPlayEventWindow.SetOn(model.Controller);
            EngineHost.Step();
            window.GetComponentsInChildren<AnimationPlayOptionItem>().Single(i => i.Option.ParmName == "wave").toggle.isOn = true;
            submit.onClick.Invoke();

            var sent = (A_YA_Mvp_SendAnimationOption)VisionAnimationSystem.GetAnimationClips(canvas).Single().animate;
            Assert.Equal(model.GetUID(), sent.ItemUid);
            Assert.Equal("idle", sent.fallbackAnimate.ParmName);
            animation.Stop();
            sent.Prepare();
            Assert.True(animation.IsPlaying("idle"));
            model.StartCoroutine(sent.WaitAnimate());
            Assert.True(EngineHost.RunUntil(() => animation.IsPlaying("wave"), 10));
            Assert.True(EngineHost.RunUntil(() => animation.IsPlaying("idle"), 100));

            var state = new A_YA_Mvp_SendNewAnimateState { ItemUid = model.GetUID(), state = new AnimateOptionState { Opts = new[] { sent.option } } };
            model.StartCoroutine(state.WaitAnimate());
            Assert.True(EngineHost.RunUntil(() => animation.IsPlaying("wave"), 10));
            state.Reset();
            Assert.True(animation.IsPlaying("idle"));
        }
    }
}

/*
 * Keeps the scene's animations as an ordered list of AnimateInfo per MonoVisionCanvas and offers
 * static helpers that editor panels use to add, delete, reorder and list them. Clips are built by
 * reflection from a type's full name through a parameterless constructor, and both types and
 * constructors are cached. Flush writes each canvas's list as JSON keyed by canvas uid, each entry
 * a serialized AnimateClipConstructInfo. RestoreAnimates reads that file back and rebuilds the
 * lists by matching the uids against canvases found in the scene. Most static members go through
 * the singleton instance.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UnityEngine;
using Vision.Module;
using Vision.Animation.Vision;
using Screen = UnityEngine.Screen;

public class VisionAnimationSystem : MonoUISingleton<VisionAnimationSystem>
{
    /// <summary>
    /// Holds one AnimationClipData per AnimateInfo, so list views get the same object on every
    /// call. Entries are never removed here.
    /// </summary>
    static Dictionary<AnimateInfo, AnimationClipData> animMap = new Dictionary<AnimateInfo, AnimationClipData>();
    private static VisionAnimateEnumerator vae;


    [SerializeField]
    private AnimationSettingPanel panel;

    /// <summary>
    /// Created on first access and then shared by all callers.
    /// </summary>
    public static VisionAnimateEnumerator Animations => vae ??= new VisionAnimateEnumerator();

    internal static VisionAnimationSystem animationEditor => singleton;

    /// <summary>
    /// False when no settings panel is assigned.
    /// </summary>
    internal bool AnimationEditing
    {
        get
        {
            if (!panel)
                return false;
            return panel.isOn;
        }
    }

    /// <summary>
    /// Returns the canvas list whose entries include the clip's reference, or null if no list
    /// contains it.
    /// </summary>
    private static List<AnimateInfo> FindList(AnimationClipData clip)
    {
        foreach (var vc in singleton.SceneAnims)
            foreach (var ai in vc.Value)
                if (ai.animate.Equals(clip.reference))
                    return vc.Value;

        return null;
    }

    /// <summary>
    /// Swaps the clip with its predecessor in its canvas list. Returns false when the preview has
    /// no data, the clip belongs to no list, or the clip is already first.
    /// </summary>
    internal static bool MoveUp(AnimateClipPreviewItem clipr)
    {
        var clip = clipr?.AnimationData;
        if (clip == null)
            return false;

        var in1 = FindList(clip);
        if (in1 == null)
            return false;
        var clipItem = clip.reference;
        var targetAnime = in1.Find(item => item.animate.Equals(clipItem));
        if (targetAnime == null)
            return false;
        int index = in1.IndexOf(targetAnime);
        // Index 0 is already at the front.
        if (index < 1)
            return false;

        in1.RemoveAt(index);
        index--;
        in1.Insert(index, targetAnime);
        return true;
    }


    /// <summary>
    /// Reorders only within a single canvas list. Removing the clip and inserting it at the
    /// target's old index places it after the target when moving down and before it when moving up:
    /// in A,B,C,D, moving B to D gives A,C,D,B, and moving D to B gives A,D,B,C.
    /// </summary>
    internal static bool Move(AnimateClipPreviewItem from, AnimateClipPreviewItem to)
    {
        var formClip = from?.AnimationData;
        var toClip = to?.AnimationData;
        var fromList = FindList(formClip);
        if (fromList == null)
            return false;
        var list = FindList(toClip);
        if (list == null)
            return false;
        if (fromList != list)
            return false;
        var formItem = formClip.reference;
        var toItem = toClip.reference;
        var fromAnime = fromList.Find(item => item.animate.Equals(formItem));
        var toAnime = fromList.Find(item => item.animate.Equals(toItem));
        if (fromAnime == null || toAnime == null)
            return false;
        var index = fromList.IndexOf(toAnime);
        fromList.Remove(fromAnime);
        fromList.Insert(index, fromAnime);
        return true;
    }
    /// <summary>
    /// Works like MoveUp, but moves the clip one place toward the end of the list.
    /// </summary>
    internal static bool MoveDown(AnimateClipPreviewItem clipr)
    {
        var clip = clipr?.AnimationData;
        if (clip == null)
            return false;

        var in1 = FindList(clip);
        if (in1 == null)
            return false;
        var clipItem = clip.reference;
        var targetAnime = in1.Find(item => item.animate.Equals(clipItem));
        if (targetAnime == null)
            return false;
        int index = in1.IndexOf(targetAnime);
        // The last element (Count - 1) cannot move down.
        if (index >= in1.Count - 1)
            return false;

        in1.RemoveAt(index);
        index++;
        in1.Insert(index, targetAnime);
        return true;
    }

    public static void AddAnimationClip(MonoVisionItem item, VisionAnimateInfo info)
    {
        singleton.addAnimationClip(item, info);
    }

    /// <summary>
    /// A 3D item is attached to the canvas currently selected in the editor, not to a parent
    /// canvas. With no canvas selected, nothing is added.
    /// </summary>
    public static void AddAnimationClip(MonoVisionItem3D item, VisionAnimateInfo anim)
    {
        var canvas = VisionApp.Editor.Data.CurrentSelectedCanvas;
        if (!canvas)
        {
            Debug.LogWarning("noooooooooooooooooo");
            return;
        }
        singleton.addAnimationClip(item, anim, canvas);

    }
    /// <summary>
    /// Does nothing when there is no singleton. Otherwise a null group throws.
    /// </summary>
    public static void AddAnimateInfo(AnimateInfo info, MonoVisionCanvas group = null)
    {
        singleton?.addAnimateInfo(info, group);
    }

    /// <summary>
    /// Appends to the canvas's list and creates the list on first use. A null canvas throws instead
    /// of becoming a null key.
    /// </summary>
    private void addAnimateInfo(AnimateInfo info, MonoVisionCanvas group = null)
    {
        if (group == null)
        {
            throw new Exception("Null canvas to add animate.");
        }
        MonoVisionCanvas canvas = group;
        if (!SceneAnims.ContainsKey(canvas))
        {
            SceneAnims.Add(canvas, new List<AnimateInfo>());
        }
        SceneAnims[canvas].Add(info);
    }

    private void addAnimationClip(MonoVisionItem3D item, VisionAnimateInfo info, MonoVisionCanvas group)
    {
        MonoVisionCanvas canvas = group;
        if (!SceneAnims.ContainsKey(canvas))
        {
            SceneAnims.Add(canvas, new List<AnimateInfo>());
        }
        // Construct returns null when the type cannot be resolved or built. The clip is then
        // logged and skipped.
        var yieldableObj = Construct(info);
        if (yieldableObj != null)
        {
            yieldableObj.ItemUid = item.GetUID();
            SceneAnims[canvas].Add(new AnimateInfo(info, yieldableObj));
        }
        else
        {
            Debug.LogError("Get NOT ANIMTE OBJ");
        }
        print("yes");

    }
    internal static List<AnimateInfo> GetAnimationClips(MonoVisionCanvas mvc)
    {
        if (singleton.SceneAnims.ContainsKey(mvc))
        {
            return singleton.SceneAnims[mvc];
        }
        else
        {
            return new List<AnimateInfo>();
        }
    }

    /// <summary>
    /// Matches by canvas uid, so a VisionCanvas data object finds the scene canvas that wraps it.
    /// Returns a new empty list when nothing matches.
    /// </summary>
    internal static List<AnimateInfo> GetAnimationClips(VisionCanvas vcan)
    {
        var mvc = singleton.SceneAnims.Keys.ToList().Find(c => c.canvas.uid.Equals(vcan.uid));
        if (mvc)
        {
            return GetAnimationClips(mvc);
        }
        else
        {
            return new List<AnimateInfo>();
        }
    }

    /// <summary>
    /// Files the clip under the nearest MonoVisionCanvas above the item, then marks the settings
    /// panel dirty so it redraws.
    /// </summary>
    public void addAnimationClip(MonoVisionItem item, VisionAnimateInfo info)
    {
        MonoVisionCanvas canvas = item.GetComponentInParent<MonoVisionCanvas>();
        if (!SceneAnims.ContainsKey(canvas))
        {
            SceneAnims.Add(canvas, new List<AnimateInfo>());
        }
        var yieldableObj = Construct(info);
        if (yieldableObj != null)
        {
            yieldableObj.ItemUid = item.GetUid();
            SceneAnims[canvas].Add(new AnimateInfo(info, yieldableObj));
        }
        else
        {
            Debug.LogError("Get NOT ANIMTE OBJ");
        }
        EditorPanel<AnimationSettingPanel>.instance.SetPanelDirty();
    }


    /// <summary>
    /// Maps the clip data back to its AnimateInfo through the clip reference, then deletes that
    /// entry.
    /// </summary>
    internal static bool DeleteAnimate(AnimationClipData animationData)
    {
        if (animationData == null)
            return false;
        return DeleteAnimate(GetAnimateInfo(animationData));
    }

    /// <summary>
    /// Removes the first occurrence from the first list that contains it and refreshes the panel.
    /// Returns false if no list holds it.
    /// </summary>
    internal static bool DeleteAnimate(AnimateInfo animate)
    {
        foreach (var kv in singleton.SceneAnims)
        {
            if (kv.Value.Contains(animate))
            {
                kv.Value.Remove(animate);
                EditorPanel<AnimationSettingPanel>.instance.RefreshVirtualData();
                return true;
            }
        }

        return false;
    }

    internal static VisionAnimateInfo GetAnimateInfo(string animationName) => Animations.GetAnimateInfo(animationName);

    /// <summary>
    /// Searches every canvas list for the entry whose clip equals data.reference, and returns null
    /// when none does.
    /// </summary>
    internal static AnimateInfo GetAnimateInfo(AnimationClipData data)
    {
        foreach (var kv in singleton.SceneAnims)
        {
            var result = kv.Value.Find(item => item.animate.Equals(data.reference));
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    public static IYieldableAnimateClip Construct(VisionAnimateInfo info)
    {
        return Construct(info.AnimateName);
    }
    public static IYieldableAnimateClip Construct(string info)
    {
        return ConstructAnimateClip(info) as IYieldableAnimateClip;
    }

    /// <summary>
    /// Empty when no canvas is selected or the selected canvas has no animations.
    /// </summary>
    internal static List<AnimationClipData> GetCurrentAnimateClips()
    {
        var result = new List<AnimationClipData>();
        var currentSceneMVC = VisionApp.Editor.Data?.CurrentSelectedCanvas;
        if (currentSceneMVC)
        {
            if (singleton.SceneAnims.ContainsKey(currentSceneMVC))
            {
                List<AnimateInfo> current = singleton.SceneAnims[currentSceneMVC];
                // count advances only for available clips, so displayed indices are 1-based and
                // skip unavailable entries: with availability true, false, true the clips get 1
                // and 2.
                var count = 0;
                for (int i = 0; i < current.Count; i++)
                {
                    var animInfoObj = current[i];
                    if (animInfoObj.animate.Available)
                    {
                        count++;
                        result.Add(GetAnimationClipData(animInfoObj, count));
                    }
                }
            }
        }
        return result;
    }

    private static AnimationClipData GetAnimationClipData(AnimateInfo animateInfo, int v)
    {
        if (!animMap.ContainsKey(animateInfo))
            animMap.Add(animateInfo, new AnimationClipData(animateInfo, v));

        AnimationClipData animationClipData = animMap[animateInfo];
        // The cached data object is reused, so its index is refreshed on each call to match the
        // current order.
        animationClipData.HierarchyIndex = v;
        return animationClipData;
    }

    /// <summary>
    /// Visits every entry of every canvas. The handler must not add or remove entries, because
    /// changing a collection during foreach throws.
    /// </summary>
    internal static void EnumAllAnimateInfo(Action<AnimateInfo> handler)
    {
        foreach (var kv in singleton.SceneAnims)
        {
            foreach (var animInfoObj in kv.Value)
            {
                handler.Invoke(animInfoObj);
            }
        }
    }

    /// <summary>
    /// The order within each list is the order in which GetCurrentAnimateClips numbers the clips
    /// and Flush writes them.
    /// </summary>
    private Dictionary<MonoVisionCanvas, List<AnimateInfo>> SceneAnims = new Dictionary<MonoVisionCanvas, List<AnimateInfo>>();

    internal void RestoreAnimates()
    {
        // Replaces all lists, which discards anything added before the restore.
        SceneAnims = new Dictionary<MonoVisionCanvas, List<AnimateInfo>>();
        // A relative path, so it resolves against the process's working directory.
        string animConfig = ".fsv~/animate.ainf";
        if (File.Exists(animConfig))
        {
            var animConfigString = File.ReadAllText(animConfig);
            var animConfigJson = JsonMapper.ToObject<Dictionary<string, List<string>>>(animConfigString);
            List<MonoVisionCanvas> mvcs = new List<MonoVisionCanvas>(FindObjectsOfType<MonoVisionCanvas>());
            foreach (var kv in animConfigJson)
            {
                var result = mvcs.Find(mvc => mvc.canvas.uid.Equals(kv.Key));
                if (result == null)
                {
                    Debug.LogError("animate set missing monovisioncanvas. unable restore, uid is #" + kv.Key);
                    continue;
                }
                if (SceneAnims.ContainsKey(result))
                {
                    Debug.LogError("Animate set restore already contains canvas, animates will be override.");
                }
                else
                {
                    // Placeholder value. The next line assigns the list in both branches.
                    SceneAnims.Add(result, null);
                }
                var animateListInCanvas = SceneAnims[result] = new List<AnimateInfo>();

                foreach (var va in kv.Value)
                {
                    var configObj = new AnimateClipConstructInfo(va);
                    var yieldObj = ToClip(configObj);
                    // An entry whose type cannot be rebuilt is dropped without stopping the rest
                    // of the canvas.
                    if (yieldObj == null)
                        continue;
                    var animInfo = new AnimateInfo(Animations.GetAnimateInfo(configObj.TypeName), yieldObj);
                    animateListInCanvas.Add(animInfo);
                }
            }
            Debug.Log("restore animate finished.");
        }
        else
        {
            Debug.LogWarning("there is not animate config file. no animate will generate prev");
        }
    }

    /// <summary>
    /// Overwrites the file each time. A canvas with no available clips is still written, with an
    /// empty list.
    /// </summary>
    internal void Flush()
    {
        var animFile = ".fsv~/animate.ainf";
        Dictionary<string, List<string>> animObjectList = new Dictionary<string, List<string>>();
        foreach (var con in SceneAnims)
        {
            var canvas = con.Key.canvas;
            var animList = con.Value;

            // Dictionary.Add throws if two canvases share a uid.
            animObjectList.Add(canvas.uid, new List<string>());
            for (int i = 0; i < animList.Count; i++)
            {
                var animInfo = animList[i];
                // Unavailable clips are left out of the file, so they are gone after the next
                // restore.
                if (animInfo.animate.Available)
                {
                    animObjectList[canvas.uid].Add(GetConfigStringFor(animInfo));
                }
                else
                {
                    Debug.LogWarning(animInfo.regin.AnimateName + " not export because animate item unable to use.");
                }
            }
        }

        File.WriteAllText(animFile, JsonMapper.ToJson(animObjectList));
    }

    private string GetConfigStringFor(AnimateInfo animateInfo)
    {
        try
        {
            var key = new AnimateClipConstructInfo();
            key.config = animateInfo.animate.GetConfig();
            // Falls back to the clip's runtime type name when the info has none, so
            // RestoreAnimates can still construct the clip.
            var name = animateInfo.regin?.AnimateName;
            if (string.IsNullOrEmpty(name))
            {
                name = animateInfo.animate.GetType().FullName;
            }

            key.TypeName = name;

            return key.ToString();
        }
        catch (Exception e)
        {
            Debug.LogError("无法序列化动画对象");
            Debug.LogError(e.ToString());
            return string.Empty;
        }

    }

    /// <summary>
    /// Wraps the config string in an AnimateClipConstructInfo and builds the clip from that.
    /// </summary>
    public static IYieldableAnimateClip ToClip(string config)
    {
        return ToClip(new AnimateClipConstructInfo(config));
    }

    public static IYieldableAnimateClip ToClip(AnimateClipConstructInfo cinfo)
    {
        var obj = ConstructAnimateClip(cinfo.TypeName);
        if (obj == null)
        {
            return null;
        }
        // A SetConfig failure is logged, but the clip is still returned with whatever
        // configuration it reached.
        if ((obj as IYieldableAnimateClip) is IYieldableAnimateClip animate)
        {
            try
            {
                animate.SetConfig(cinfo.config);
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("生成对象{0}，设置属性出错，反馈错误信息：\n{1}", cinfo?.TypeName, e.ToString());
            }
            return animate;
        }
        else
        {
            Debug.LogError(cinfo.TypeName + "可能不是动画或者已经不再使用了");
            return null;
        }
    }

    /// <summary>
    /// Caches keyed by the type-name string. Names that fail to resolve are not cached, so they are
    /// looked up again on every call.
    /// </summary>
    static Dictionary<string, ConstructorInfo> animationConstructorReflectionMap = new Dictionary<string, ConstructorInfo>();
    static Dictionary<string, Type> animationReflectionMap = new Dictionary<string, Type>();
    private static object ConstructAnimateClip(string type)
    {
        try
        {
            if (!animationConstructorReflectionMap.ContainsKey(type))
            {
                Type animReflection = GetTypeByName(type);
                if (animReflection == null)
                {
                    Debug.LogErrorFormat("无法正常解析{0}为动画对象", type);
                    return null;
                }
                var constructor = animReflection.GetConstructor(new Type[0]);
                if (constructor == null)
                {
                    Debug.LogErrorFormat("无法实例化{0},该对象不含无参数构造函数", type);
                    return null;
                }
                animationConstructorReflectionMap.Add(type, constructor);
            }
            // Invokes the cached parameterless constructor. Any exception it throws is caught
            // below and turned into null.
            return animationConstructorReflectionMap[type]?.Invoke(new object[0]);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    internal static Type GetTypeByName(string tname)
    {
        if (!animationReflectionMap.ContainsKey(tname))
        {
            // Type.GetType with a plain full name searches only the calling assembly and the core
            // library, so a type in another assembly needs an assembly-qualified name.
            var t = Type.GetType(tname);
            if (t != null)
            {
                animationReflectionMap.Add(tname, t);
            }
            return t;
        }
        else
        {
            return animationReflectionMap[tname];
        }
    }

    /// <summary>
    /// Returns null both when the clip cannot be built and when it is not of type T.
    /// </summary>
    public static T ToClip<T>(string config) where T : class, IYieldableAnimateClip
    {
        var clip = ToClip(config);
        if (clip != null)
            return clip as T;
        return default;
    }
}

/*
 * Central controller of the 3D timeline editor, published through static members so other scripts
 * can reach it without a reference. Awake runs Initial, which fills the statics Editor, Scene,
 * Time and RuntimeEditor; most static helpers below dereference these, so they need the component
 * to have woken first. Each frame, Update polls input, pushes the GUI scroll offset to the visible
 * timeline channels and, if allowed, drives the view controller. The class converts between
 * timeline pixels and time and forwards runtime-editor selection changes to scene objects and the
 * properties drawer. It also toggles with VAEditor2D so that only one of the two editors stays
 * enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using v3dCharacter.Character;
using Battlehub.RTCommon;
using CalraRio.Unity;
using Battlehub.RTEditor;
using Battlehub.RTHandles;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

[DefaultExecutionOrder(0)]
public class VAEditor : MonoBehaviour
{
    /// <summary>
    /// May be null; GetExistTimelines and GetActivateChanels check for that before reading it.
    /// </summary>
    public static TimelineHierarchy[] ActiveTimelines { get; internal set; }

    public static bool PointerInViewRect => SceneMainRectToCamera.PointerInScreenRect;

    /// <summary>
    /// True only when an instance exists and its component is enabled; Disable and TryEnable flip
    /// this.
    /// </summary>
    public static bool Actived => Editor != null && Editor.enabled == true;
    /// <summary>
    /// OnDestroy resets Editor, Scene and Time to null but leaves RuntimeEditor as resolved.
    /// </summary>
    internal static VAEditor Editor { get; private set; }
    internal static SceneView Scene { get; private set; }
    public static IRTE RuntimeEditor { get; private set; }
    public static TimelineManager Time { get; internal set; }
    [SerializeField]
    private TimelineGUIOffset GUIOffset;

    [SerializeField]
    private CharacterAnimationsWindow m_CharAnimationsWindow;
    public static CharacterAnimationsWindow CharAnimationsWindow
    {
        get => Editor?.m_CharAnimationsWindow;
    }

    [SerializeField]
    private TimelineHierarchy[] StaticTimelines;
    [SerializeField]
    private CharacterAnimationClipPropertiesEditWindow characterAnimationClipPropertiesEditWindow;

    [SerializeField]
    private TimelineChannelKeySizeFilter m_ChannelKeySizeFilter;
    public static TimelineChannelKeySizeFilter ChannelKeySizeFilter
    {
        get => Editor?.m_ChannelKeySizeFilter;
    }
    /// <summary>
    /// When false, Update skips ViewController.Run, but input and channel offsets still update.
    /// </summary>
    public static bool ViewCtrl { get; set; } = true;
    /// <summary>
    /// Returns -1 when no editor instance exists, otherwise the serialized GUI offset.
    /// </summary>
    public static float TotalGUIOffset
    {
        get
        {
            if (!Editor)
            {
                return -1;
            }
            return Editor.GUIOffset.Offset;
        }
    }
    /// <summary>
    /// Looks the drawer up lazily. While none exists in the scene, the search repeats on each
    /// access and the result is null.
    /// </summary>
    public DynamicPropertiesDrawer PropertiesDrawer
    {
        get
        {
            if (!m_PropertiesDrawer)
            {
                m_PropertiesDrawer = FindObjectOfType<DynamicPropertiesDrawer>();
            }
            return m_PropertiesDrawer;
        }
    }
    public VESelection Selection => m_Selection;
    public CalraRio.Unity.ITimeLineSystem Undo => m_Undo;

    private ITimeLineSystem m_Undo;
    private VESelection m_Selection;

    public CharacterImportWindow CharacterImportWindow;
    [SerializeField]
    private TimelineManagerGUI GUI;
    private DynamicPropertiesDrawer m_PropertiesDrawer;

    private UnityEngine.Object[] m_rt_selections;

    /// <summary>
    /// Popup windows in priority order for GetFrontPopups, filled in Initial.
    /// </summary>
    private List<Component> frontItemList = new List<Component>();

    /// <summary>
    /// Runs when Unity creates the component, so Selection and Undo exist before Awake.
    /// </summary>
    public VAEditor()
    {
        m_Selection = new VESelection();
        m_Undo = new UndoSystem();
    }

    /// <summary>
    /// Turning the 3D editor off switches the 2D editor on. VAEditor2D.Enable calls back into this
    /// method, but by then VAEditor2D.Activated is true, so the call does not bounce again.
    /// </summary>
    internal static void Disable()
    {
        if (Editor)
            Editor.enabled = false;
        if (VAEditor2D.Activated == false)
        {
            VAEditor2D.Enable();
        }
    }

    /// <summary>
    /// Mirror of Disable. VAEditor2D.Disable calls TryEnable only while this editor is inactive,
    /// and it has already been enabled here, so the pair stops after one round.
    /// </summary>
    internal static void TryEnable()
    {
        if (Editor)
            Editor.enabled = true;
        if (VAEditor2D.Activated)
        {
            VAEditor2D.Disable();
        }
    }

    void Awake()
    {
        Initial();
    }

    /// <summary>
    /// Input and channel offsets are refreshed before the view controller runs in the same frame.
    /// </summary>
    void Update()
    {
        Run();
        if (ViewCtrl)
        {
            ViewController.Run();
        }
    }
    /// <summary>
    /// Clears the static references so Actived reports false once this instance is gone.
    /// </summary>
    void OnDestroy()
    {
        Editor = null;
        Scene.Dispose();
        Time = null;
        Scene = null;
        Debug.Log("Editor delete on " + DateTime.Now.ToString());
        return;
    }

    /// <summary>
    /// Scrub path: each active and static timeline gets AnimateQuick at the given moment. Pass
    /// below is the same loop with AnimateDetail. Both are reached through the static UpdateManual
    /// and Update(float).
    /// </summary>
    private void PassMoment(float moment)
    {
        TimelineHierarchy[] hierarchys = GetExistTimelines();
        for (int i = 0; i < hierarchys.Length; i++)
        {
            hierarchys[i].Timeline.AnimateQuick(moment);
        }
    }

    private void Pass(float time)
    {
        TimelineHierarchy[] hierarchys = GetExistTimelines();
        for (int i = 0; i < hierarchys.Length; i++)
        {
            hierarchys[i].Timeline.AnimateDetail(time);
        }
    }

    internal void ModifyMotionProperties(TimelineGUI_Character_Chanel.ChanelClip_MotionClip reference,TimelineGUI_Character_ChannelKey_CharMotion tlgui)
    {
        characterAnimationClipPropertiesEditWindow.SetOn(reference,tlgui);
    }

    /// <summary>
    /// Active timelines come first, then the serialized static ones. StaticTimelines must be
    /// assigned, since List.AddRange throws on a null collection.
    /// </summary>
    private TimelineHierarchy[] GetExistTimelines()
    {
        List<TimelineHierarchy> result = new List<TimelineHierarchy>();
        if (ActiveTimelines != null) result.AddRange(ActiveTimelines);
        result.AddRange(StaticTimelines);
        return result.ToArray();
    }

    /// <summary>
    /// The timeline draws 100 pixels per TimeScale unit. Width 200 with TimeScale 0.5 gives 1, and
    /// GetWidthByTimespan(1) gives back 200. Both need Time, which Initial creates.
    /// </summary>
    internal static float GetTimespanByWidth(float width)
    {
        return width * Time.TimeScale / 100;
    }
    internal static float GetWidthByTimespan(float ts)
    {
        return ts * 100 / Time.TimeScale;
    }

    /// <summary>
    /// Clears the runtime-editor selection, then lets every registered character channel prepare.
    /// GetChannels returns null rather than an empty array when none are registered, hence the
    /// check.
    /// </summary>
    internal static void PreparePlay()
    {
        RuntimeEditor.Selection.objects = null;
        var objs = SceneObject.GetChannels<TimelineGUI_Character_Chanel>();
        if (objs != null)
        {
            for (int counter = 0; counter < objs.Length; counter++)
            {
                objs[counter].PreparePlay();
            }
        }
    }

    /// <summary>
    /// Pointer x measured from a 250-pixel left margin, plus the scroll offset: mouse x 400 with
    /// offset 30 gives 180.
    /// </summary>
    internal static float GetPointerWidth()
    {
        return UserInputUtility.MousePositionv2.x - 250 + Editor.GUIOffset.Offset;
    }

    /// <summary>
    /// Calls Pauselay on every registered character channel; null from GetChannels means there is
    /// nothing to pause.
    /// </summary>
    internal static void PausePlay()
    {
        var objs = SceneObject.GetChannels<TimelineGUI_Character_Chanel>();
        if (objs != null)
        {
            for (int counter = 0; counter < objs.Length; counter++)
            {
                objs[counter].Pauselay();
            }
        }
    }

    internal static void StopPlay()
    {
        var objs = SceneObject.GetChannels<TimelineGUI_Character_Chanel>();
        if (objs != null)
        {
            for (int counter = 0; counter < objs.Length; counter++)
            {
                objs[counter].Pauselay();
            }
        }
    }

    internal void NotifySelect(object reference)
    {

    }
    /// <summary>
    /// Stashes the current runtime selection, clears it and locks selection while a path is edited.
    /// OnPathEditEnd must follow to restore it, otherwise selection stays disabled.
    /// </summary>
    internal void OnPathEditStart()
    {
        m_rt_selections = RuntimeEditor.Selection.objects;
        RuntimeEditor.Selection.objects = new GameObject[0];
        RuntimeEditor.Selection.Enabled = false;
    }

    /// <summary>
    /// Re-enables selection before restoring the stashed objects. Called without a preceding start,
    /// it sets the selection to null.
    /// </summary>
    internal void OnPathEditEnd()
    {
        RuntimeEditor.Selection.Enabled = true;
        RuntimeEditor.Selection.objects = m_rt_selections;
        m_rt_selections = null;
    }

    void Traverse(Action<SceneObject> handle)
    {
        SceneObject root = Scene.Root;
    }

    /// <summary>
    /// Post-order walk: children are handled before their parent. A null handler returns at once
    /// without visiting anything.
    /// </summary>
    private void traverse(SceneObject obj, Action<SceneObject> handle)
    {
        if (handle == null) { return; }
        for (int i = 0; i < obj.Children.Count; i++)
        {
            traverse(obj.Children[i], handle);
        }
        handle(obj);
    }

    /// <summary>
    /// Returns the direct children of the 3D root, then those of the 2D root, as one array; nested
    /// children are not included.
    /// </summary>
    internal ISceneObject[] GetTimelineObjects()
    {
        var ActiveScene = Scene;
        var rootobjs = new List<ISceneObject>(ActiveScene.Root.Children);
        rootobjs.AddRange(ActiveScene.Root2D.Children);
        ApplyFilter(rootobjs);
        return rootobjs.ToArray();
    }

    private void ApplyFilter(List<ISceneObject> rootObjs)
    {
    }

    /// <summary>
    /// Returns the first window in frontItemList order (import, animations, clip properties) whose
    /// GameObject is active in the hierarchy, or null when none is.
    /// </summary>
    internal object GetFrontPopups()
    {
        foreach (var item in frontItemList)
        {
            if (item.gameObject.activeInHierarchy)
            {
                return item;
            }
        }
        return null;
    }
    private void Run()
    {
        UserInputUtility.Run();
        UpdateChanels();
    }

    private static void TestPathEditor()
    {
        if (UserInputUtility.GetDown(KeyCode.Space))
        {
            if (PathEditor.Singleton.EditorEnabled)
            {
                PathEditor.Singleton.DisablePathEditor();
            }
            else
            {
                PathEditor.Singleton.EnablePathEditor(null, null, PathEditor.Mode.CreateNew);
            }
        }
    }
    #region Frame Related

    private void UpdateChanels()
    {
        UpdateChanelOffset();
    }

    /// <summary>
    /// Pushes the current GUI offset into every active channel each frame; null channels are
    /// skipped.
    /// </summary>
    private void UpdateChanelOffset()
    {
        foreach (var item in GetActivateChanels())
        {
            item?.SetPositionOffset(GUIOffset.Offset);
        }
    }

    /// <summary>
    /// When ActiveTimelines is null the result is empty, static timelines included. Otherwise it
    /// takes every active timeline's channel, plus static ones only if their GameObject is active
    /// in the hierarchy.
    /// </summary>
    private TimelineHierarchy_Chanel[] GetActivateChanels()
    {
        if (ActiveTimelines == null) { return new TimelineHierarchy_Chanel[0]; }
        List<TimelineHierarchy_Chanel> result = new List<TimelineHierarchy_Chanel>();
        for (int counter = 0; counter < ActiveTimelines.Length; counter++)
        {
            result.Add(ActiveTimelines[counter].Chanel);
        }
        for (int counter = 0; counter < StaticTimelines.Length; counter++)
        {
            if (StaticTimelines[counter].gameObject.activeInHierarchy == true)
            {
                result.Add(StaticTimelines[counter].Chanel);
            }
        }

        return result.ToArray();
    }

    #endregion
    /// <summary>
    /// Editor is set first because the CharAnimationsWindow accessor used below reads through it.
    /// SceneView needs GameObjects tagged "3d" and "2d" in the scene. The order of frontItemList
    /// fixes the priority in GetFrontPopups. The selection handler is attached last, once
    /// RuntimeEditor is resolved.
    /// </summary>
    private void Initial()
    {
        Editor = this;
        Scene = new SceneView();
        Time = new TimelineManager();
        Time.SetLength(105);
        RuntimeEditor = IOC.Resolve<IRTE>();
        
        CharacterObjectDB.Initial();
        m_CharAnimationsWindow.Init();
        frontItemList.Add(CharacterImportWindow);
        frontItemList.Add(CharAnimationsWindow);
        frontItemList.Add(characterAnimationClipPropertiesEditWindow);
        RuntimeEditor.Selection.SelectionChanged += Selection_SelectionChanged;
    }

    /// <summary>
    /// Deselected objects are handled before the new selection. A properties-drawer reset from the
    /// first step is therefore overridden by the second.
    /// </summary>
    private void Selection_SelectionChanged(UnityEngine.Object[] unselectedObjects)
    {
        var objects = RuntimeEditor.Selection.objects;
        OnRuntimeEditorDeSelect(unselectedObjects);
        OnRuntimeEditorSelect(objects);
    }

    /// <summary>
    /// Only GameObjects carrying a SceneObjectMono get OnSelect(false). An empty or null list just
    /// calls the argument-less SetOn on the properties drawer.
    /// </summary>
    private void OnRuntimeEditorDeSelect(UnityEngine.Object[] objects)
    {
        if (objects == null || objects.Length == 0)
        {
            PropertiesDrawer.SetOn();
            return;
        }
        List<SceneObjectMono> monos = new List<SceneObjectMono>();
        for (int counter = 0; counter < objects.Length; counter++)
        {
            SceneObjectMono com = (objects[counter] as GameObject)?.GetComponent<SceneObjectMono>();
            if (com)
            {
                monos.Add(com);
            }
        }
        if (monos.Count > 0)
        {
            for (int counter = 0; counter < monos.Count; counter++)
            {
                if (monos[counter])
                {
                    monos[counter].OnSelect(false);
                }
            }
        }
    }

    /// <summary>
    /// Filters the same way as the deselect handler, then calls OnSelect(true). Afterwards, the
    /// argument types (one SceneObjectMono or an array of them) pick the overloads below, so this
    /// method does not recurse into itself.
    /// </summary>
    private void OnRuntimeEditorSelect(UnityEngine.Object[] objects)
    {
        if (objects == null || objects.Length == 0)
        {
            PropertiesDrawer.SetOn();
            return;
        }
        List<SceneObjectMono> monos = new List<SceneObjectMono>();
        for (int counter = 0; counter < objects.Length; counter++)
        {
            SceneObjectMono com = (objects[counter] as GameObject)?.GetComponent<SceneObjectMono>();
            if (com)
            {
                monos.Add(com);
            }
        }
        if (monos.Count > 0)
        {
            for (int counter = 0; counter < monos.Count; counter++)
            {
                if (monos[counter])
                {
                    monos[counter].OnSelect(true);
                }
            }
            if (monos.Count == 1)
            {
                OnRuntimeEditorSelect(monos[0]);
            }
            else
            {
                OnRuntimeEditorSelect(monos.ToArray());
            }
        }
    }

    /// <summary>
    /// 选中了多个物体
    /// </summary>
    /// <param name="objs"></param>
    private void OnRuntimeEditorSelect(SceneObjectMono[] objs)
    {
    }

    /// <summary>
    /// Only CharacterBehaviour selections reach the properties drawer; other scene objects are not
    /// handled here.
    /// </summary>
    private void OnRuntimeEditorSelect(SceneObjectMono obj)
    {
        if (obj is CharacterBehaviour)
        {
            OnSelectAnCharacter(obj as CharacterBehaviour);
        }
    }
    private void OnSelectAnCharacter(CharacterBehaviour act)
    {
        PropertiesDrawer?.SetOn(act);
    }
    private void createCharacter(CharacterBehaviour ctrl)
    {
        ctrl.init();
        Scene.AddObject(ctrl);
    }

    /// <summary>
    /// Selects the character's GameObject in the runtime editor, initializes the character and adds
    /// it under the 3D root, then marks the timeline GUI dirty.
    /// </summary>
    internal static void CreateCharacter(CharacterBehaviour ctrl)
    {
        IOC.Resolve<IRTE>().Selection.objects = new GameObject[] { ctrl.gameObject };
        Editor.createCharacter(ctrl);
        Editor.GUI.SetDirty();
    }

    /// <summary>
    /// Creates a subtitle, adds its screen object under the 2D root and marks the timeline GUI
    /// dirty.
    /// </summary>
    internal static void CreateSubtitle()
    {
        Subtitle ctrl = SubtitleManager.CreateSubTitle();
        Scene.AddObject(ctrl.subtitle);
        Editor.GUI.SetDirty();
    }

    /// <summary>
    /// Does nothing when no editor instance exists; UpdateManual below behaves the same way.
    /// </summary>
    internal static void Update(float time)
    {
        Editor?.Pass(time);
    }
    internal static void UpdateManual(float time)
    {
        Editor?.PassMoment(time);
    }

    /// <summary>
    /// Unions the bounds of every active Renderer found. With none, it returns false and leaves min
    /// at float.MaxValue and max at float.MinValue on each axis.
    /// </summary>
    public static bool TrySumSceneBounce(out Vector3 max, out Vector3 min)
    {
        min = Vector3.one * float.MaxValue;
        max = Vector3.one * float.MinValue;
        var renderers = GameObject.FindObjectsOfType<Renderer>();
        if (renderers == null || renderers.Length == 0) { return false; }
        var baseBounds = renderers[0].bounds;
        for (int counter = 0; counter < renderers.Length; counter++)
        {
            baseBounds.Encapsulate(renderers[counter].bounds);
        }
        max = baseBounds.max;
        min = baseBounds.min;
        return true;
    }

    /// <summary>
    /// Splits the pointer time into four fields. For managerTime 3725.5, the last field is
    /// (int)(3725.5*60)%60 = 30 sixtieths, seconds are 3725%60 = 5, the second field is 3725/60%60
    /// = 2 and the first is 3725/3600%60 = 1. That gives "1时:2分:5秒:30", with the last field
    /// zero-padded to two digits. It also writes the pointer's pixel position to clickPosition.
    /// </summary>
    public static string GetCurrentTimeTxt(ref float managerTime,ref float clickPosition)
    {
        managerTime = GetPointerTime(ref clickPosition);
        int mindex = (int)((float)managerTime * 60) % 60;
        int sindex = ((int)managerTime) % 60;
        int hindex = ((int)managerTime) / 60 % 60;
        int mhindex = ((int)managerTime) / 3600 % 60;
        return string.Format("位置: {0}时:{1}分:{2}秒:{3}", mhindex, hindex, sindex, mindex>9? mindex.ToString():"0"+mindex);
    }

    /// <summary>
    /// Mouse x minus a 252-pixel margin and the GUI offset, then converted to time. Mouse x 352
    /// with offset 0 and TimeScale 1 gives clickPosition 100 and a time of 1.
    /// </summary>
    private static float GetPointerTime(ref float clickPosition)
    {
        clickPosition = UserInputUtility.MousePositionv2.x - 252;
        clickPosition = clickPosition - Editor.GUIOffset.Offset;
        return GetTimespanByWidth(clickPosition);
    }
}

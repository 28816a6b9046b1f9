// Stands in for Unity's player, the host program of Vision (魅演3D): as Unity's player does with the build settings'
// scenes, it registers scenes 0-5, with the objects that the code looks up in them (SceneObjects below), whose serialized
// fields point to blank placeholders, set by reflection as the scene file would, and the prefabs that Resources gives; it
// passes its command line on to the program (Environment.GetCommandLineArgs, e.g. `mode=high`), loads scene 0 and runs
// the frame loop in real time, paced to Application.targetFrameRate, until the program quits; then it ends with the
// program's exit code (Application.Quit). The engine's screen follows the window that the program sizes through user32.
// Host-only parts: `frames=N` (or the environment variable VISION_PLAYER_FRAMES) ends the run after N frames; `vendordata=DIR`
// gives the vendor's servers' stand-in that data folder. Lines on
// standard input are the user's actions on the window, one at the start of each frame: "close" closes the window
// (Unity then asks the program, as Application.Quit does); "click NAME" clicks the active, interactable button (or toggle) whose
// object is named NAME (or whose path ends with /NAME; NAME[N]: the N-th of several, from 0; else whose text shows NAME), else presses the object of
// that name (or script) that takes a press (a palette item) with the left button, released the next frame, else clicks the one that
// takes a click (a switch), else drags out the one that is dragged (a preset, dropped where the pointer is), else
// moves the pointer onto the one that watches it (a list item; off the one it was on) and presses the left button there; "keys K1+K2..." holds
// these KeyCodes for one frame (e.g. "keys LeftControl+S"); "mouse X Y [K1+K2]" moves the pointer to that window
// position (from its bottom left) and the next frame clicks the left mouse button there (pressed for one frame,
// released the next), holding these keys with it;
// "drag X1 Y1 X2 Y2" moves the pointer to X1 Y1, presses it there, moves it to X2 Y2 (as the window was at the press) in
// two steps and releases it, a step a frame (user32 gets the cursor and the button, and a window drag that it runs
// follows them); "drag X1 Y1 X2 Y2 K1+K2" holds these KeyCodes through the drag in place of the left
// button (e.g. Mouse1+LeftAlt: the right button with Alt); "wheel X Y N" puts the pointer at X Y (as "mouse") and, the
// next frame, turns the mouse wheel N notches (negative: towards the user); "file PATH" is what the user picks in the
// file dialogs that follow (none: cancel;
// see stubs/FileBrowser); "answer BUTTON" is the button (Yes, No, Cancel, OK...) that the user presses in the next
// message box (else its default); "type TEXT" types TEXT into the field that has the focus ("\n" in it: Return);
// "text NAME" prints what the text named NAME shows (or showed last, if hidden since), or the animations that the model named
// NAME plays, or the material of the skybox of the camera named NAME, or the time, state and sound of the video item named NAME; "find NAME" prints the paths of the objects whose path ends with /NAME, "(hidden)" after an inactive one.
// "rclick NAME X Y" moves the pointer to X Y, where the object named NAME (a right-click area) takes a click of the right button;
// "where NAME" prints where the objects whose path ends with /NAME are and their heading. "login EMAIL PASSWORD" is what the
// user types and sends on the web login page shown (its browser sends the form, stubs/ZenFulcrum).
// It runs in the program's working folder (the one holding Managed/); when started elsewhere it moves to its own folder.
// As this machine's setting for the vendor's servers, it starts their stand-in (VendorApi/VendorApi.exe beside it) and
// points the proxy at it, so that the code's URLs reach it as written (https too: it trusts the stand-in's certificate).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    static class Program
    {
        /// <summary>The build settings' scenes by build index, named after what the program loads them for.</summary>
        static readonly string[] Scenes = { "Launcher", "HomePage", "Editor", "Previewer", "Loading", "MovieDirector" };

        /// <summary>The scenes' objects that the code looks up, each by its script.</summary>
        static readonly string[][] SceneObjects = { new[] { "ApplicationLauncher", "GlobalCanvas", "UnityEngine.VisionFontSelection>GlobalCanvas", "VisionControlBoxGlobal>GlobalCanvas", "VisionControlBox>GlobalCanvas", "ControlBoxUserConduct>VisionControlBox", "ButtonColor@LoginLabel>ControlBoxUserConduct",
                "VisionTipsText>GlobalCanvas", "CustomCursor>GlobalCanvas", "VisionEditorConsole>GlobalCanvas" }, new[] { "VisionUpgradeWindow", "EwbManager", "HomePageEventHandler", "MenuGroup", "HomePageCreateProjectOptions", "HomePageOpenTemplate", "LastOpenTemplateListManager", "HomePageDownloadTemplate", "HomePageTemplateDownloadHandler", "EventSystems.EventSystem", "Canvas", "HomePageTitleBar>Canvas", "JoinQQGroupChatItem" },
            new[] { "EventSystems.EventSystem", "CameraView@Main Camera#MainCamera", "Vision2DEditorRaycaster@2D#2d", "Transform@3D#3d", "TextPropertiesPanel", "VisionEditorPanel", "VisionAnimationSystem", "EditorMenuTools", "UnityEngine.GroupPlayControl", "Evravel.ColorPicker",
                "PrefabAndPropertiesPanelController", "LocalImageCollectionsPanel", "TextPrefabsPanel", "TextPrefabList>TextPrefabsPanel", "EnviournmentSetting", "SkyboxPreviewPanel", "ImagePropertiesPanel", "MultipleTextPropertiesPanel", "MixedPropertiesPanel", "EditorPanelManager", "MainSettingPanel", "EditorPreview", "CanvasSettingPanel", "UserCustomLogoPanel", "SVGShapePanel", "SVGShapePropertiesPanel", "MutiMediaInsertPannel", "VideoPropertiesPanel", "DragDropDisplay", "SelectionRectangle", "Canvas@AnimationCanvas", "AnimationSettingPanel>AnimationCanvas", "AnimateEnumPanel", "AnimatePropertiesPanel",
                "AnimationSettingExtent>AnimationSettingPanel", "CanvasSwitchAnimationSettingPanel>AnimationSettingPanel", "EditorSystem",
                "EditorOutputPanel", "VideoOutputConfig>EditorOutputPanel", "VideoOutputFramerateConfig>VideoOutputConfig", "VideoOutputResolutionConfig>VideoOutputConfig", "ExeOutputConfig>EditorOutputPanel", "VisionVideoOutputProgressBar", "VisionProgressBar", "UnityEngine.CameraScreenShoter",
                "VisionCursor", "LayerTools", "VisionHierarchy", "CanvasLayerPanel", "HierarchyIndeControlExtent", "Canvas@Handles", "Vision2DEditorDisplayer>Handles", "VisionOperateTagreporter@ResizeHandle>Handles", "VisionOperateTagreporter@RotateHandle>Handles", "VideoPlayControlFloatHub>Handles", // a video item's play controls over the outline
                "GroundSelectTable", "VisionFake3DEditor", "RoamingModePanel", "EditorOperateMask", "VisionRuntimeEditor", "Battlehub.RTEditor.RuntimeEditor, Battlehub",
                "Canvas@UI", "UnityEngine.GroupPreviewController>UI",
                "VisionPrefabsPreviewControllerLimitedPanel", "HomePageOptionsContainer", "HierarchyPanel", "ObjectPropertiesPanel", "AddAnimationPlayEventWindow", "Battlehub.RTHandles.RuntimeSceneInput, Battlehub",
                "EwbManager", // the editor's own web pages (login, purchase), as the home page's
                "HomePageOpenTemplate", "LoadingBlock", "EditorTitle>UI", "UI.Button@ShowMenu>EditorTitle", "EditorMenuSample>UI" }, // the editor's own project opener and loading block; its title and File menu, at its top left
            new string[0], new string[0], // the previewer and the loading scene: nothing that the code looks up
            new[] { "EventSystems.EventSystem", "Camera@Main Camera#MainCamera", "Transform@3D#3d", "Transform@2D#2d", "Battlehub.RTEditor.RuntimeEditor, Battlehub", "TimelineGUIOffset", "DynamicPropertiesDrawer",
                "VAEditor", "CharacterImportWindow", "CharacterListPresetContainer>CharacterImportWindow", "VisionPopupMenu", "PathEditor", "BoxCollider@Ground", "TimelineGUI_Camera>VAEditor", "ViewController", "VAEditorMenu" } }; // the 3D character editor (movie director; ViewController: its camera's mouse controls; VAEditorMenu: its menu, BackHome)

        /// <summary>The prefabs that the program loads from Resources (path: script), blank but for their script and what it points to (also those that a scene's field points to, Links).</summary>
        static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
        {
            ["Prefabs/Canvas"] = "MonoVisionCanvas", ["Prefabs/Text"] = "MonoVisionText", ["Prefabs/Image"] = "MonoVisionImage",
            ["Prefabs/Video"] = "MonoVisionVideo", ["Prefabs/SVG"] = "MonoVisionSVG",
            ["Timeline/Character"] = "TimelineGUI_Character", ["Timeline/CharacterChannel"] = "TimelineGUI_Character_Chanel", // a character's timeline row and channel (TimelinePrefabs)
            ["Prefabs/LoginPanel"] = "AccountLoginPanel", ["Prefabs/RegisterPanel"] = "AccountRegisterPanel", ["Prefabs/AccountStatus"] = "AccountStatePanel",
        };

        /// <summary>What a field of an abstract engine type points to in the scenes.</summary>
        static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
        {
            [typeof(UnityEngine.UI.Graphic)] = typeof(UnityEngine.UI.Image), [typeof(UnityEngine.UI.MaskableGraphic)] = typeof(UnityEngine.UI.Image),
            [typeof(TMPro.TMP_Text)] = typeof(TMPro.TextMeshProUGUI), [Type.GetType("IN_NumberBox, Assembly-CSharp", true)] = Type.GetType("NumberBox, Assembly-CSharp", true),
        };

        /// <summary>Fields (Script.field) that point to another object of the scene (by its script's name) or to a prefab (by its path), not to a placeholder.</summary>
        static readonly Dictionary<string, string> Links = new Dictionary<string, string>
        {
            ["HomePageEventHandler.HomePageCreateProjectOptionsWindow"] = "HomePageCreateProjectOptions",
            ["HomePageEventHandler.recentFils"] = "LastOpenTemplateListManager",
            ["VisionControlBoxGlobal.root"] = "VisionControlBox", ["Vision2DEditorRaycaster.rayCaster"] = "2D",
            ["GlobalCanvas._LoginPanel"] = "Prefabs/LoginPanel", ["GlobalCanvas._RegisterPanel"] = "Prefabs/RegisterPanel", ["GlobalCanvas._AccountStatus"] = "Prefabs/AccountStatus",
            ["ControlBoxUserConduct.LoginLabel"] = "LoginLabel",
            ["EditorPanelManager.OutputSetting"] = "EditorOutputPanel", ["VideoOutputConfig.FrameRate"] = "VideoOutputFramerateConfig", ["VideoOutputConfig.Resolution"] = "VideoOutputResolutionConfig",
            ["VisionFake3DEditor.mainCamera"] = "Main Camera",
            ["VAEditor.CharacterImportWindow"] = "CharacterImportWindow", ["CharacterImportWindow.CharListContainer"] = "CharacterListPresetContainer",
            ["VAEditor.GUIOffset"] = "TimelineGUIOffset", ["TimelineManagerGUI.GUIOffset"] = "TimelineGUIOffset", ["TimelineGUI_Camera_Chanel.offsetProvider"] = "TimelineGUIOffset",
            ["HomePageOptionsContainer.panel"] = "VisionPrefabsPreviewControllerLimitedPanel", // the model library's category buttons
            ["EditorTitle.ShowMenu"] = "ShowMenu", ["EditorMenuSample.SetOnButton"] = "ShowMenu", // the title's button opens the File menu
        };

        /// <summary>Serialized values (Script.field, or Script.field.property: of the object the field points to) that the scenes set.</summary>
        static readonly Dictionary<string, object> Values = new Dictionary<string, object>
        {
            ["VisionOperateTagreporter.return"] = Enum.Parse(Type.GetType("Vision.Editor.OperateType, Assembly-CSharp", true), "Resize"), // the outline's handle at its bottom right corner
            ["VisionOperateTagreporter.returnAxis"] = Enum.Parse(Type.GetType("Vision.Editor.OperateAxis, Assembly-CSharp", true), "downRight"),
            ["VisionOperateTagreporter@RotateHandle.return"] = Enum.Parse(Type.GetType("Vision.Editor.OperateType, Assembly-CSharp", true), "Ratate"), // a second handle (Script@Object.field: that object's), at the bottom left corner
            ["LimitedPanel.size"] = new Vector2(120, 90), // a page of thumbnails: their size
            ["InfinityScrollDragableListBase`1.childSize"] = new Vector2(170, 105), ["InfinityScrollDragableListBase`1.Spacing"] = new Vector2(0, 10), // the canvas list: one column of thumbnails
            ["InfinityScrollDragableListBase`1.LockRow"] = true, ["InfinityScrollDragableListBase`1.Row"] = 1,
            ["UserCustomLogoPanel.AnchorDropDownSet.options"] = Enumerable.Range(0, 9).Select(i => new UnityEngine.UI.Dropdown.OptionData(((TextAnchor)i).ToString())).ToList(), // the nine anchor cells
            ["SVGShapePropertiesPanel.JoinLineType.options"] = new[] { "miter", "round" }.Select(n => new UnityEngine.UI.Dropdown.OptionData(n)).ToList(), // the shape's join types
            ["IN_NumberBox.step"] = 0.1f, // a number box's ± buttons: their step
            ["UINumberBoxF@m_StayTime.m_MaxValue"] = 999f, ["UINumberBoxF@m_EnterTime.m_MaxValue"] = 20f, ["UINumberBoxF@m_Alpha.m_MaxValue"] = 100f, // the canvas settings' boxes: up to what "apply to all" keeps, the background's alpha in percent
            ["CustomCursor.cursorAnimator.runtimeAnimatorController"] = new RuntimeAnimatorController(new AnimationClip[0], new AnimatorControllerParameter { name = "SerializeIndex", type = AnimatorControllerParameterType.Float }), // the cursor's states
        };

        /// <summary>Serialized arrays (Script.field) and their elements' fields, "field=value ..." (see SetElements); the rest is filled as usual.</summary>
        static readonly Dictionary<string, string[]> Elements = new Dictionary<string, string[]>
        {
            ["PrefabAndPropertiesPanelController.Panels"] = new[] { "itemName=ImagePrefabPanel panel=LocalImageCollectionsPanel toggle>group", "itemName=TextPrefabsPanel panel=TextPrefabsPanel toggle>group",
                "itemName=LightPropertiesPanel panel=EnviournmentSetting toggle>group", "itemName=SkyboxPresetPanel panel=SkyboxPreviewPanel toggle>group", "itemName=ImagePropertiesPanel panel=ImagePropertiesPanel toggle>group",
                "itemName=TextPropertiesPanel panel=TextPropertiesPanel toggle>group", "itemName=TextsPropertiesPanel panel=MultipleTextPropertiesPanel toggle>group", "itemName=MixedPropertiesPanel panel=MixedPropertiesPanel toggle>group",
                "itemName=ShapeOn panel=SVGShapePanel toggle>group", "itemName=SVGShapePropertiesPanel panel=SVGShapePropertiesPanel toggle>group",
                "itemName=MutiMediaInsertPannel panel=MutiMediaInsertPannel toggle>group", "itemName=VideoPropertiesPanel panel=VideoPropertiesPanel toggle>group" },
            ["CustomCursor.Styles"] = Enumerable.Range(-1, 23).Select(i => "Name=" + Enum.GetName(Type.GetType("CursorType, Assembly-CSharp", true), i)).ToArray(), // a style per cursor type (None first)
            ["VAEditor.StaticTimelines"] = new[] { "TimelineGUI_Camera" }, // the camera's row (an object of the scene, by its name)
            ["VideoPlayControlFloatHub.FollowTargets"] = new[] { "Vision2DEditorDisplayer/stL", "Vision2DEditorDisplayer/stR", "Vision2DEditorDisplayer/sbL", "Vision2DEditorDisplayer/sbR" }, // the outline's screen corners
            ["TimelinePrefabs.list"] = new[] { "type=timeline_chars Prefab=Timeline/Character PrefabChanel=Timeline/CharacterChannel" }, // the 3D editor's timeline: rows by type
            ["VideoOutputFramerateConfig.connecters"] = new[] { "name=24fps Count=24 toggle>24fps toggle.m_IsOn=True", "name=30fps Count=30 toggle>30fps", "name=60fps Count=60 toggle>60fps" }, // the video output's frame rates and resolutions, each a toggle in its row (24fps/toggle...)
            ["VideoOutputResolutionConfig.connecters"] = new[] { "name=r_480p resolution=r_480p toggle>480P toggle.m_IsOn=True", "name=r_XGA_HD resolution=r_XGA_HD toggle>1024x768", "name=r_720P resolution=r_720P toggle>1280x720",
                "name=r_1080P resolution=r_1080P toggle>1920x1080", "name=r_custom resolution=r_custom toggle>custom" },
            ["ExeOutputConfig.Connecters"] = new string[0], // the .exe output's choices: its default
        };

        /// <summary>Buttons of a scene whose onClick the scene wires to a method of one of its objects (persistent listeners, which no code adds): name: "Script.Method" (or "Script.Method(Type.List)": with the first item of that static list).</summary>
        static readonly Dictionary<string, string> OnClick = new Dictionary<string, string>
        {
            ["CustomLogo"] = "UserCustomLogoPanel.SetOn", // the editor's custom logo button opens the logo panel
            ["AnimationPanel"] = "AnimationSettingPanel.SetOn", // the editor's animation tab opens the animation list
            ["OutputVideo"] = "VideoOutputConfig.Output", ["OutputExe"] = "ExeOutputConfig.Output", // the output panel's buttons
            ["HierarchyTab"] = "VisionHierarchy.SetOn", // the editor's hierarchy tab opens the list of canvases and items
            ["GroundSelect"] = "GroundSelectTable.SetOn", ["ClearSkybox"] = "SkyboxPreviewPanel.ClearSkybox", // the ground list's button, the skybox list's "clear"
            ["Characters"] = "CharacterImportWindow.Open(VADatabase.EnumCharacters)", // the 3D editor's character button: the import window on the list's character (nothing in the first commit opens it)
            ["Hierarchy3D"] = "HierarchyPanel.SetOn", ["ObjectProperties"] = "ObjectPropertiesPanel.SetOn", // the 3D side's tabs: its object list and the selected object's properties
        };

        /// <summary>Right-click areas (child objects with a RightClickGraphic) of an object or placeholder of a script, whose OnClicked its prefab wires to a method of that script (persistent listeners, see PersistentCall): "Area=Method" or "Area=Method(int)".</summary>
        static readonly Dictionary<string, string> OnRightClick = new Dictionary<string, string>
        {
            ["TimelineGUI_Character_Chanel"] = "PathArea=ChanelClickIndex(1) AnimationArea=ChanelClickIndex(2)", // a character's channel: its entry/exit/path menu, its animation menu
            ["TimelineGUI_Character_ChannelKey_CharMotion"] = "MotionArea=Ev_RightClick", // an animation's key on the channel: its menu
            ["TimelineGUI_Camera_Chanel"] = "CameraArea=Ev__ShowMenu", // the camera's channel: its key menu
        };

        /// <summary>Fields (Script.field) whose object's OnClicked (its ClickGraphic's, Beside) the scene wires to a method of the script that takes the button (a dynamic int).</summary>
        static readonly Dictionary<string, string> OnClicked = new Dictionary<string, string>
        {
            ["TimelineManagerGUI.ProviderRoot"] = "Renavigate", // a click on the timeline's ruler seeks there
        };

        /// <summary>The components that an object or placeholder of a script (or of a field, Script.field) carries beside it, as the scene's objects do.</summary>
        static readonly Dictionary<string, Type[]> Beside = new Dictionary<string, Type[]>
        {
            ["PanelFontItem"] = new[] { typeof(UnityEngine.UI.Toggle) },
            ["VisionUpgradeWindow"] = new[] { Type.GetType("VisionWindow, Assembly-CSharp", true) },
            ["HomePageCreateProjectOptions"] = new[] { Type.GetType("VisionWindow, Assembly-CSharp", true) },
            ["MenuChild"] = new[] { typeof(UnityEngine.UI.Button) },
            ["ClickableItem"] = new[] { typeof(UnityEngine.UI.Image) },
            ["UserSwitch"] = new[] { typeof(UnityEngine.UI.Image) },
            ["MonoVisionImage"] = new[] { typeof(UnityEngine.UI.RawImage) },
            ["MonoVisionSVG"] = new[] { typeof(UnityEngine.UI.RawImage) },
            ["MonoVisionVideo"] = new[] { typeof(UnityEngine.UI.RawImage) },
            ["MonoVisionText"] = new[] { typeof(TMPro.TMP_InputFieldCustom) },
            ["CameraView"] = new[] { typeof(Camera), typeof(Skybox), Type.GetType("EditorMainCameraScreenShot, Assembly-CSharp", true), Type.GetType("CameraRoamMode, Assembly-CSharp", true) }, ["VisionCameraDirector"] = new[] { typeof(Camera) }, ["CameraDisplayerBridge"] = new[] { typeof(UnityEngine.UI.RawImage) },
            ["EditorPreview.director"] = new[] { typeof(Camera) }, // the preview's camera
            ["SkyboxInfoItem"] = new[] { typeof(UnityEngine.UI.Image) }, ["GroundPreviewItem"] = new[] { typeof(UnityEngine.UI.Image) }, ["UIButton"] = new[] { typeof(UnityEngine.UI.Image) }, ["Vision2DEditorRaycaster"] = new[] { typeof(Canvas), typeof(UnityEngine.UI.GraphicRaycaster) },
            ["ButtonColor"] = new[] { typeof(UnityEngine.UI.Text) },
            ["EventSystem"] = new[] { typeof(UnityEngine.EventSystems.StandaloneInputModule) },
            ["Canvas"] = new[] { typeof(UnityEngine.UI.GraphicRaycaster) },
            ["HomePageTitleBar"] = new[] { typeof(UnityEngine.UI.Image) }, ["JoinQQGroupChatItem"] = new[] { typeof(UnityEngine.UI.Image) }, // the QQ group entry
            ["CustomLogoEdit"] = new[] { typeof(UnityEngine.UI.RawImage) },
            ["AnimateEnumPanel"] = new[] { typeof(UnityEngine.UI.ToggleGroup) }, ["AnimateEnumPanel.fan"] = new[] { typeof(UnityEngine.UI.Toggle) }, // the catalogue's tabs
            ["VisionAnimateInfoPreview"] = new[] { typeof(UnityEngine.UI.Image) },
            ["VisionHierarchyItem"] = new[] { typeof(UnityEngine.UI.Toggle) }, // a row of the canvas/item list: a toggle, selected on click
            ["VisionPopupMenuItem"] = new[] { typeof(UnityEngine.UI.Button) }, // an item of a popup menu (the timeline's)
            ["CharacterAnimationsWindow.prefab"] = new[] { typeof(UnityEngine.UI.Text) }, // an animation's button: its name
            ["HierarchyItem3D"] = new[] { typeof(UnityEngine.UI.Image) }, // a row of the 3D object list: its background marks the selection
            ["ColorBlockItem.btn"] = new[] { typeof(UnityEngine.UI.Image) }, // a used colour's swatch
            ["VideoPlayControlFloatHub"] = new[] { typeof(UnityEngine.UI.Image) }, ["VideoPlayControlFloatHub.volume"] = new[] { typeof(UnityEngine.UI.Image) }, // the video controls' background and the volume slider's, which take the pointer
            ["VideoPlayControlFloatHub.play"] = new[] { typeof(UnityEngine.UI.Image) }, ["VideoPlayControlFloatHub.pause"] = new[] { typeof(UnityEngine.UI.Image) }, ["VideoPlayControlFloatHub.mute_audio"] = new[] { typeof(UnityEngine.UI.Image) }, // its buttons' pictures
            ["Vision2DEditorDisplayer.stL"] = new[] { typeof(UnityEngine.UI.Image) }, ["Vision2DEditorDisplayer.stR"] = new[] { typeof(UnityEngine.UI.Image) }, ["Vision2DEditorDisplayer.sbL"] = new[] { typeof(UnityEngine.UI.Image) }, ["Vision2DEditorDisplayer.sbR"] = new[] { typeof(UnityEngine.UI.Image) }, // the outline's screen corners
            ["MonoVisionCanvas"] = new[] { typeof(UnityEngine.UI.Image) }, ["Vision2DEditorDisplayer"] = new[] { typeof(CanvasGroup) }, ["VisionOperateTagreporter"] = new[] { typeof(UnityEngine.UI.Image) },
            ["VAEditor.GUI"] = new[] { typeof(Canvas), typeof(UnityEngine.UI.GraphicRaycaster) }, ["TimelineManagerGUI.ProviderRoot"] = new[] { typeof(UnityEngine.UI.Image), Type.GetType("ClickGraphic, Assembly-CSharp", true) }, // the timeline's GUI and its ruler, which takes clicks
        };

        /// <summary>
        /// How the scenes lay out an object or placeholder of a script (or of a field, Script.field): "world" (its canvas is
        /// in world space, seen by the main camera), "size=W,H", "scale=S", "at=X,Y,Z" (its position), "in=FIELD" (placed under the object of that
        /// field of the same script), "corner=X,Y" (anchored at that corner of its parent), "offset=X,Y" (from there), "pivot=X,Y", "under=Object/field" (once the
        /// scene is filled: placed on the object of that field of that scene object), "closed" (inactive until the program opens it).
        /// </summary>
        static readonly Dictionary<string, string> Rects = new Dictionary<string, string>
        {
            ["Vision2DEditorRaycaster"] = "world scale=0.001", ["MonoVisionCanvas"] = "size=1920,1080", ["VisionHierarchy"] = "size=240,600", // the 2D editor's canvases: 1.92 x 1.08 in the world
            ["Vision2DEditorDisplayer.RT"] = "scale=0.01", // the selection's outline, sized 100 times an item's size (a tenth of a canvas's)
            ["Vision2DEditorDisplayer.tL"] = "in=RT corner=0,1", ["Vision2DEditorDisplayer.tR"] = "in=RT corner=1,1",
            ["Vision2DEditorDisplayer.bL"] = "in=RT corner=0,0", ["Vision2DEditorDisplayer.bR"] = "in=RT corner=1,0",
            ["Vision2DEditorDisplayer.stL"] = "size=0,0", ["Vision2DEditorDisplayer.stR"] = "size=0,0", ["Vision2DEditorDisplayer.sbL"] = "size=0,0", ["Vision2DEditorDisplayer.sbR"] = "size=0,0", // points: no area that takes the pointer
            ["VideoPlayControlFloatHub"] = "corner=0,1 size=196,46", // the video controls: at the screen's top left, moved by the code to just above the outline's top left corner
            ["VideoPlayControlFloatHub.play"] = "corner=0,0.5 pivot=0,0.5 size=40,40", ["VideoPlayControlFloatHub.pause"] = "corner=0,0.5 pivot=0,0.5 size=40,40", // one of the two shown, at the left
            ["VideoPlayControlFloatHub.mute_audio"] = "size=40,40", ["VideoPlayControlFloatHub.volume"] = "corner=1,0.5 pivot=1,0.5 size=70,20", // the mute switch in the middle, the volume at the right
            ["Vision2DEditorDisplayer.textRewidth"] = "size=0,0", /* a text's width mark: no area that takes the pointer */ ["VisionOperateTagreporter"] = "size=20,20 under=Vision2DEditorDisplayer/sbR", // on the outline's screen corner
            ["VisionOperateTagreporter@RotateHandle"] = "size=20,20 under=Vision2DEditorDisplayer/sbL",
            ["CharacterImportWindow.CharacterPreview"] = "size=256,256", // the character's thumbnail
            ["HierarchyItem3D"] = "size=200,20", // a row of the 3D object list
            ["BoxCollider@Ground"] = "scale=100 at=0,-50,0", // the movie director's ground: its top at y = 0, where characters are placed
            ["Camera@Main Camera"] = "at=0,1,-10", // the movie director's camera, where a new scene's is: above the ground, facing the origin
            ["CharacterImportWindow"] = "closed", ["VAEditor.characterAnimationClipPropertiesEditWindow"] = "closed", // the movie director's windows
            ["TimelineManagerGUI.ProviderRoot"] = "corner=0,0 pivot=0,0 size=0,20", // the timeline's ruler: along the bottom of its GUI
            ["MonoVisionText"] = "size=0.44,0.1", // the text prefab: a line of text (in metres, as the editor sizes a text)
            ["TextPrefabList"] = "at=1655,854,0", // the text presets: at the top left of their area on the right (TextPrefabList.MouseOn)
            ["EditorTitle"] = "corner=0,1 pivot=0,1 size=240,32", ["EditorMenuSample"] = "corner=0,1 pivot=0,1 offset=16,-32 size=224,268", // the title at the top left, the File menu below it (EditorMenuSample.mouseNostay)
        };

        /// <summary>The child objects (by their component) that an object or placeholder of a script holds, as the scene's objects do; a field of the script of that type points to it.</summary>
        static readonly Dictionary<string, Type[]> Children = new Dictionary<string, Type[]>
        {
            ["UserSwitch"] = new[] { typeof(UnityEngine.UI.Text) }, ["Dropdown"] = new[] { typeof(UnityEngine.UI.Text) }, ["InputField"] = new[] { typeof(UnityEngine.UI.Text) }, // the text it edits
            ["DragDropDisplay"] = new[] { typeof(TMPro.TextMeshProUGUI) }, // the dragged item's ghost: its picture (RawImage) or text
            ["UserCustomLogoPanel"] = new[] { Type.GetType("AutoSizePanel, Assembly-CSharp", true) }, // the logo list
        };

        /// <summary>Fields (Script.field) whose object lies under the object of another field of the script, with its name in the scene: "name>field".</summary>
        static readonly Dictionary<string, string> Under = new[] { "TextPropertiesPanel", "MultipleTextPropertiesPanel" }.SelectMany(panel => new[] { "bold", "italic", "underline", "alignLeft", "alignCenter", "alignRight" }
            .Select(toggle => ($"{panel}.{toggle}", (toggle == "italic" ? "italics" : toggle) + (toggle.StartsWith("align") ? ">m_AlignStyle" : ">m_FontStyle")))) // the style and alignment groups' toggles
            .Concat(new[] { ("VisionProjectListFilter.togglePrefabA", "togglePrefabA>filterA"), ("VisionProjectListFilter.togglePrefabB", "togglePrefabB>filterB") }) // the home page's version and category toggles, in their groups
            .ToDictionary(e => e.Item1, e => e.Item2);

        static readonly System.Collections.Concurrent.ConcurrentQueue<string> userActions = new System.Collections.Concurrent.ConcurrentQueue<string>();
        static KeyCode[] heldKeys = new KeyCode[0];
        static readonly Queue<Action> pointerSteps = new Queue<Action>();
        static UnityEngine.EventSystems.IPointerEnterHandler hoveredLast;

        static int Main(string[] args)
        {
            if (!Directory.Exists("Managed"))
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            int frameLimit = 0;
            var limitArg = args.FirstOrDefault(a => a.StartsWith("frames=")) ?? "frames=" + Environment.GetEnvironmentVariable("VISION_PLAYER_FRAMES");
            int.TryParse(limitArg.Substring(7), out frameLimit);

            StartVendorApi();
            RegisterCharacters();
            RegisterModels();
            Environment.SetEnvironmentVariable("FILEBROWSER_ANSWER", "cancel"); // the file dialogs' answer until a "file" line
            // The program ends the process in its own quitting handler; the host, first in line, ends it with the exit code.
            Application.quitting += () => Exit(EngineHost.ExitCode, "the program quit");
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[Player] scene {scene.buildIndex} ({scene.name}) loaded");

            using (EngineHost.CreatingAssets())
                foreach (var prefab in Prefabs)
                {
                    var script = Type.GetType(prefab.Value + ", Assembly-CSharp", true);
                    var go = Placeholder(script, script.Name, null);
                    var component = go.AddComponent(script);
                    if (go.GetComponent<TMPro.TMP_InputField>() is TMPro.TMP_InputField input)
                    {
                        // the text prefab's input field: a text area (its viewport) holding the text it edits
                        input.textViewport = new GameObject("Text Area", typeof(RectTransform)).GetComponent<RectTransform>();
                        input.textViewport.SetParent(go.transform, false);
                        input.textComponent = new GameObject("Text", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
                        input.textComponent.transform.SetParent(input.textViewport, false);
                        foreach (var area in new[] { input.textViewport, input.textComponent.rectTransform })
                            (area.anchorMin, area.anchorMax, area.sizeDelta) = (Vector2.zero, Vector2.one, Vector2.zero); // stretched over their parent
                        script.GetField("_txtComponent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, input.textComponent);
                    }
                    Fill(component, go.transform, 0, new List<Component>());
                    go.SetActive(true);
                    EngineHost.RegisterResource(prefab.Key, component);
                }
            EngineHost.RegisterResource("EditorConfig", ScriptableObject.CreateInstance(Type.GetType("Vision.Config.EditorConfig, Assembly-CSharp", true))); // the editor's configuration (blank: no translations)
            EngineHost.RegisterResource("defaultSkybox", new Material(Shader.Find("Skybox/6 Sided")) { name = "defaultSkybox" }); // the skybox that clearing one applies (blank)
            EngineHost.RegisterResource("Animations/AYAsysAnimate/SizeChangeAndRotate", new AnimationClip { name = "SizeChangeAndRotate", legacy = true }); // the "rotate and enlarge" animation's clip (blank)
            for (int i = 0; i < Scenes.Length; i++)
            {
                var objects = i < SceneObjects.Length ? SceneObjects[i] : new string[0];
                EngineHost.RegisterScene(i, Scenes[i], scene => CreateSceneObjects(objects));
            }

            new Thread(ReadWindowEvents) { IsBackground = true }.Start();
            SceneManager.LoadScene(0);

            var clock = Stopwatch.StartNew();
            double last = 0;
            for (int frame = 0; frameLimit <= 0 || frame < frameLimit; frame++)
            {
                foreach (var key in heldKeys)
                    Input.SetKey(key, false);
                heldKeys = new KeyCode[0];
                if (pointerSteps.Count > 0)
                    pointerSteps.Dequeue()();
                else if (userActions.TryDequeue(out var action))
                    try { DoUserAction(action); }
                    catch (Exception e) { UnityEngine.Debug.LogException(e); } // as Unity logs what a UI event throws
                double start = clock.Elapsed.TotalSeconds;
                EngineHost.FrameDeltaTime = (float)Math.Max(start - last, 0.0001);
                last = start;
                EngineHost.Step();
                FollowWindow();
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double rest = 1.0 / fps - (clock.Elapsed.TotalSeconds - start);
                if (rest > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            return Exit(0, $"frame limit ({frameLimit}) reached");
        }

        /// <summary>
        /// Creates a scene's objects from their entries, "Script[@Name][#tag][&gt;Parent]" (a program's or an engine's
        /// type; Parent: the name of an object listed before it), and fills them (Fill); as a scene file does, all is
        /// filled before Awake.
        /// </summary>
        static void CreateSceneObjects(string[] entries)
        {
            var objects = new List<Component>();
            foreach (var entry in entries)
            {
                var m = Regex.Match(entry, @"^([^@#>]+)(?:@([^#>]+))?(?:#([^>]+))?(?:>(.+))?$");
                var script = Type.GetType(m.Groups[1].Value + (m.Groups[1].Value.Contains(",") ? "" : ", Assembly-CSharp")) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + m.Groups[1].Value, true);
                var go = Placeholder(script, m.Groups[2].Success ? m.Groups[2].Value : script.Name, null);
                if (m.Groups[3].Success) go.tag = m.Groups[3].Value;
                if (m.Groups[4].Success) go.transform.SetParent(objects.First(o => o.name == m.Groups[4].Value).transform, false);
                objects.Add(go.GetComponent(script) ?? go.AddComponent(script));
            }
            int count = objects.Count;
            for (int i = 0; i < count; i++)
                Fill(objects[i], objects[i].transform, 0, objects);
            foreach (var target in objects.Take(count))
                foreach (var array in Elements.Where(e => e.Key.StartsWith(target.GetType().Name + ".")))
                    SetElements(target, target.transform, target.GetType().GetField(array.Key.Substring(array.Key.IndexOf('.') + 1), Everything), array.Value, objects);
            foreach (var target in objects.Take(count))
                Lay(target.GetType().Name + (Rects.ContainsKey(target.GetType().Name + "@" + target.name) ? "@" + target.name : ""), target.gameObject, objects);
            for (int i = 0; i < count; i++)
                objects[i].gameObject.SetActive(!(Rects.TryGetValue(objects[i].GetType().Name, out var spec) && spec.Contains("closed")));
            foreach (var call in OnClick)
                if (objects.Take(count).FirstOrDefault(o => o.GetType().Name == call.Value.Split('.')[0]) is Component target)
                {
                    var m = Regex.Match(call.Value, @"^\w+\.(\w+)(?:\((\w+)\.(\w+)\))?$");
                    Func<object[]> args = () => m.Groups[2].Success ? new[] { ((System.Collections.IList)Type.GetType(m.Groups[2].Value + ", Assembly-CSharp", true).GetMethod(m.Groups[3].Value).Invoke(null, null))[0] } : null;
                    new GameObject(call.Key, typeof(RectTransform)).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                        target.GetType().GetMethods().First(x => x.Name == m.Groups[1].Value && x.GetParameters().Length == (m.Groups[2].Success ? 1 : 0)).Invoke(target, args()));
                }
        }

        const BindingFlags Everything = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Fills a serialized array (or list) with the scene's objects of these names, or with elements filled as usual, then set as its specs say ("a.b=value": a field, or a
        /// field of a field, set to a string, a number, an enum value or to the object of that name in the scene, under the target or among the prefabs; "a>name": the
        /// field's object placed under that object, or under a new object of that name under the target).
        /// </summary>
        static void SetElements(object target, Transform parent, FieldInfo f, string[] specs, List<Component> scene)
        {
            var type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
            var array = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            for (int i = 0; i < specs.Length; i++)
            {
                if (typeof(Component).IsAssignableFrom(type)) // an object of the scene, by its name (Object/child: that object's child)
                {
                    var names = specs[i].Split('/');
                    var found = scene.First(c => c.name == names[0]).transform;
                    array.Add((names.Length > 1 ? found.Find(names[1]) : found).GetComponent(type));
                    continue;
                }
                var element = New(type);
                Fill(element, parent, 1, scene);
                foreach (var spec in specs[i].Split(' '))
                {
                    var pair = spec.Split('=', '>');
                    var path = pair[0].Split('.');
                    object owner = element;
                    foreach (var name in path.Take(path.Length - 1))
                        owner = owner.GetType().GetField(name, Everything).GetValue(owner);
                    var field = owner.GetType().GetField(path.Last(), Everything);
                    Func<Transform> named = () => scene.FirstOrDefault(c => c.name == pair[1])?.transform ?? parent.Find(pair[1]) ?? Resources.Load<Component>(pair[1])?.transform ?? Placeholder(typeof(RectTransform), pair[1], parent).transform; // else a new row of that name
                    if (spec.Contains('>'))
                        ((Component)field.GetValue(owner)).transform.SetParent(named(), false);
                    else
                        field.SetValue(owner, field.FieldType == typeof(string) ? pair[1] : field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair[1])
                            : field.FieldType.IsPrimitive ? Convert.ChangeType(pair[1], field.FieldType, System.Globalization.CultureInfo.InvariantCulture) : (object)named().GetComponent(field.FieldType));
                }
                array.Add(element);
            }
            f.SetValue(target, f.FieldType.IsArray ? array.GetType().GetMethod("ToArray").Invoke(array, null) : array);
        }

        /// <summary>An instance of a [Serializable] class, as a scene file's loading makes it (its constructor with no parameters, if it has one).</summary>
        static object New(Type type) => type.GetConstructor(Everything, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);

        /// <summary>A script that keeps a static reference to its one instance (a panel, a window): one object in a scene.</summary>
        static bool IsSingleton(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                if (t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(f => f.FieldType == type))
                    return true;
            return false;
        }

        static GameObject Placeholder(Type script, string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent) go.transform.SetParent(parent, false);
            else go.SetActive(false);
            if (Beside.TryGetValue(script.Name, out var beside))
                foreach (var type in beside) go.AddComponent(type);
            if (Children.TryGetValue(script.Name, out var children))
                foreach (var type in children) new GameObject(type.Name, typeof(RectTransform), type).transform.SetParent(go.transform, false);
            if (OnRightClick.TryGetValue(script.Name, out var areas))
                foreach (Match area in Regex.Matches(areas, @"(\w+)=(\w+)(?:\((\d+)\))?"))
                {
                    var call = new GameObject(area.Groups[1].Value, typeof(RectTransform), Type.GetType("RightClickGraphic, Assembly-CSharp", true), typeof(PersistentCall)).GetComponent<PersistentCall>();
                    call.transform.SetParent(go.transform, false);
                    (call.target, call.script, call.method, call.argument) = (go, script.Name, area.Groups[2].Value, area.Groups[3].Value);
                }
            Lay(script.Name, go, null);
            return go;
        }

        static void Lay(string key, GameObject go, object owner)
        {
            if (!Rects.TryGetValue(key, out var spec))
                return;
            var rt = (RectTransform)go.transform;
            foreach (var part in spec.Split(' '))
            {
                var pair = part.Split('=');
                Func<Vector2> xy = () => { var v = pair[1].Split(',').Select(float.Parse).ToArray(); return new Vector2(v[0], v.Length > 1 ? v[1] : v[0]); };
                switch (pair[0])
                {
                    case "world": go.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace; break;
                    case "size": rt.sizeDelta = xy(); break;
                    case "scale": rt.localScale = Vector3.one * xy().x; break;
                    case "at": var at = pair[1].Split(',').Select(float.Parse).ToArray(); rt.localPosition = new Vector3(at[0], at[1], at[2]); break;
                    case "in": rt.SetParent(((Component)owner.GetType().GetField(pair[1], Everything).GetValue(owner)).transform, false); break;
                    case "corner": rt.anchorMin = rt.anchorMax = xy(); rt.anchoredPosition = Vector2.zero; break;
                    case "offset": rt.anchoredPosition = xy(); break;
                    case "pivot": rt.pivot = xy(); break;
                    case "closed": go.SetActive(false); break;
                    case "under" when owner is List<Component> scene:
                        rt.SetParent(scene.First(c => c.name == pair[1].Split('/')[0]).transform.Find(pair[1].Split('/')[1]), false);
                        rt.anchoredPosition = Vector2.zero;
                        break;
                }
            }
        }

        /// <summary>
        /// Points the serialized fields of a script to blank objects of the field's type (UI objects with a RectTransform,
        /// placed under it; the program's own scripts filled the same way), to the scene's one object of a singleton
        /// script, to a linked object (Links), or, for a [Serializable] class, to an instance filled the same way.
        /// </summary>
        static void Fill(object target, Transform parent, int depth, List<Component> scene)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (target is Component named && Values.TryGetValue(t.Name + "@" + named.name + "." + f.Name, out var set) || Values.TryGetValue(t.Name + "." + f.Name, out set))
                    {
                        f.SetValue(target, set);
                        continue;
                    }
                    var type = Concrete.TryGetValue(f.FieldType, out var concrete) ? concrete : f.FieldType;
                    var value = f.GetValue(target);
                    string link = Links.TryGetValue(t.Name + "." + f.Name, out var l) ? l : null;
                    bool singleton = value == null && link == null && IsSingleton(type);
                    if (value == null && link != null)
                    {
                        var linked = scene.FirstOrDefault(c => c.name == link) ?? Resources.Load<Component>(link);
                        f.SetValue(target, type == typeof(GameObject) ? linked.gameObject : (object)linked.GetComponent(type));
                    }
                    else if (value == null && singleton && scene.FirstOrDefault(c => type.IsInstanceOfType(c)) is Component one)
                        f.SetValue(target, one);
                    else if (value == null && typeof(ScriptableObject).IsAssignableFrom(type) && Elements.Keys.Any(k => k.StartsWith(type.Name + "."))) // an asset whose lists Elements gives (the timeline's prefabs)
                    {
                        var asset = ScriptableObject.CreateInstance(type);
                        foreach (var list in Elements.Where(e => e.Key.StartsWith(type.Name + ".")))
                            SetElements(asset, parent, type.GetField(list.Key.Substring(list.Key.IndexOf('.') + 1), Everything), list.Value, scene);
                        f.SetValue(target, asset);
                    }
                    else if (value == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
                    {
                        var go = Placeholder(type, f.Name, parent);
                        if (Beside.TryGetValue(t.Name + "." + f.Name, out var beside))
                            foreach (var b in beside) go.AddComponent(b);
                        if (OnClicked.TryGetValue(t.Name + "." + f.Name, out var clicked))
                        {
                            var call = go.AddComponent<PersistentCall>();
                            (call.target, call.script, call.method, call.argument) = (((Component)target).gameObject, t.Name, clicked, "");
                        }
                        if (Under.TryGetValue(t.Name + "." + f.Name, out var under))
                        {
                            go.name = under.Split('>')[0];
                            go.transform.SetParent(((Component)t.GetField(under.Split('>')[1], Everything).GetValue(target)).transform, false);
                        }
                        Lay(t.Name + "." + f.Name, go, target);
                        if (type == typeof(GameObject))
                        {
                            f.SetValue(target, go);
                            continue;
                        }
                        var component = go.GetComponent(type) ?? go.AddComponent(type);
                        foreach (var member in Values.Where(v => v.Key.StartsWith(t.Name + "." + f.Name + ".")))
                            type.GetProperty(member.Key.Split('.')[2]).SetValue(component, member.Value);
                        foreach (var child in go.GetComponentsInChildren<UnityEngine.UI.Graphic>(true).Where(c => c.transform.parent == go.transform)) // Children
                            type.GetFields(Everything).FirstOrDefault(c => c.FieldType == child.GetType() && c.GetValue(component) == null)?.SetValue(component, child);
                        if (component is UnityEngine.UI.Dropdown dropdown) // its list's hidden template: an item (a toggle and its label), cloned per option when it opens
                        {
                            var item = new GameObject("Item", typeof(RectTransform), typeof(UnityEngine.UI.Toggle)).transform;
                            item.SetParent(dropdown.template = new GameObject("Template", typeof(RectTransform)).GetComponent<RectTransform>(), false);
                            dropdown.template.SetParent(go.transform, false);
                            dropdown.template.gameObject.SetActive(false);
                            (dropdown.itemText = new GameObject("Item Label", typeof(RectTransform), typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>()).transform.SetParent(item, false);
                        }
                        if (component is UnityEngine.UI.Slider slider && go.GetComponent<UnityEngine.UI.Image>()) // a slider that takes the pointer: its fill, over it
                        {
                            var fill = new GameObject("Fill", typeof(RectTransform)).GetComponent<RectTransform>();
                            fill.SetParent(go.transform, false);
                            slider.fillRect = fill;
                        }
                        if (singleton)
                            scene.Add(component);
                        if (depth < 3 && type.Assembly != typeof(GameObject).Assembly)
                            Fill(component, go.transform, depth + 1, scene);
                        f.SetValue(target, component);
                    }
                    else if (value == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(target, Activator.CreateInstance(type));
                    else if (depth < 3 && type.IsClass && type.IsSerializable && !type.IsAbstract && typeof(UnityEngine.Object).IsAssignableFrom(type) == false && type != typeof(string) && !type.IsArray && !type.IsGenericType)
                    {
                        value = value ?? New(type);
                        Fill(value, parent, depth + 1, scene);
                        f.SetValue(target, value);
                    }
                }
        }

        /// <summary>Starts VendorApi/VendorApi.exe on a free port (it ends with this process) and sets the proxy to it.</summary>
        static void StartVendorApi()
        {
            string exe = Path.GetFullPath(Path.Combine("VendorApi", "VendorApi.exe"));
            if (!File.Exists(exe))
                return;
            // the asset bundles that it serves (skyboxes, grounds): each holds one material, named after its file
            foreach (var file in Directory.GetFiles(Path.Combine("VendorApi", "data", "files.example", "vision3d", "materials")))
                EngineHost.RegisterAssetBundle(file, new Dictionary<string, UnityEngine.Object> { [Path.GetFileName(file) + ".mat"] = new Material(Shader.Find("Standard")) { name = Path.GetFileName(file) } });
            string data = Environment.GetCommandLineArgs().FirstOrDefault(a => a.StartsWith("vendordata=")); // vendordata=DIR: the servers' data from DIR
            var server = Process.Start(new ProcessStartInfo(exe, "--port 0 --attached" + (data == null ? "" : $" --data \"{data.Substring(11)}\"")) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            string line;
            while ((line = server.StandardOutput.ReadLine()) != null)
            {
                var m = Regex.Match(line, @"listening on (http://127\.0\.0\.1:\d+/)");
                if (m.Success)
                {
                    WebRequest.DefaultWebProxy = new WebProxy(m.Groups[1].Value);
                    ServicePointManager.ServerCertificateValidationCallback = (o, cert, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None || cert.Subject == "CN=VendorApi stand-in";
                    Console.WriteLine("[Player] vendor servers at " + m.Groups[1].Value);
                    new Thread(() => { while ((line = server.StandardOutput.ReadLine()) != null) Console.WriteLine("[VendorApi] " + line); }) { IsBackground = true }.Start();
                    return;
                }
            }
        }

        /// <summary>
        /// The character list's bundle "abc" (CharacterObjectDB), as the host's placeholder: a blank character with parts Hat and
        /// Bag (hidden) and animations idle and wave, and its data: base motion idle, one preset "背包" that hides the hat and shows the bag.
        /// </summary>
        static void RegisterCharacters()
        {
            using (EngineHost.CreatingAssets())
            {
                var model = new GameObject("character");
                foreach (var part in new[] { "Hat", "Bag" }) new GameObject(part).transform.SetParent(model.transform);
                model.transform.Find("Bag").gameObject.SetActive(false);
                var clips = new[] { "idle", "wave" }.Select(n => new AnimationClip { name = n }).ToArray();
                foreach (var clip in clips) clip.SetCurve("", typeof(Transform), "localScale.x", AnimationCurve.Linear(0, 1, 2, 1)); // 2 s long
                model.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(clips, clips.Select(c => new AnimatorControllerParameter { name = c.name, type = AnimatorControllerParameterType.Trigger }).ToArray());
                var data = ScriptableObject.CreateInstance(Type.GetType("v3dCharacter.Character.CharacterDataObject, Assembly-CSharp", true));
                JsonUtility.FromJsonOverwrite("{'baseMotions':'idle','CharacterSelections':[{'Hiden':['character/Hat'],'Shown':['character/Bag']}],'CharacterDesciptions':['背包']}", data);
                EngineHost.RegisterAssetBundle("abc", new Dictionary<string, UnityEngine.Object> { ["character"] = model, ["data"] = data });
            }
        }

        /// <summary>
        /// The model bundles that the local preload lists name (Data/*.prel): each object a blank model, a renderer with the
        /// legacy animations idle and wave (the engine's art is not here).
        /// </summary>
        static void RegisterModels()
        {
            using (EngineHost.CreatingAssets())
                foreach (var prel in Directory.GetFiles("Data", "*.prel"))
                    foreach (var info in LitJson.JsonMapper.ToObject<List<AssetInfo>>(File.ReadAllText(prel))) // as the program reads it (LocalResourceManager)
                    {
                        var model = new GameObject(info.ObjectName);
                        model.AddComponent<MeshRenderer>().localBounds = new Bounds(Vector3.up, new Vector3(1, 2, 1));
                        var animation = model.AddComponent<Animation>();
                        foreach (var clip in new[] { "idle", "wave" }.Select(n => new AnimationClip { name = n, legacy = true }))
                        {
                            clip.SetCurve("", typeof(Transform), "localScale.y", AnimationCurve.Linear(0, 1, 5, 2));
                            animation.AddClip(clip, clip.name);
                        }
                        EngineHost.RegisterAssetBundle(Path.Combine("Data", info.BundleFileName), new Dictionary<string, UnityEngine.Object> { [model.name] = model });
                    }
        }

        [DllImport("libuser32.so")] static extern IntPtr GetForegroundWindow();
        [DllImport("libuser32.so")] static extern bool GetWindowRect(IntPtr hwnd, int[] rect);
        [DllImport("libuser32.so")] static extern bool SetCursorPos(int x, int y);
        [DllImport("libuser32.so")] static extern void mouse_event(uint flags, uint dx, uint dy, uint data, UIntPtr extra);
        static readonly int[] windowRect = new int[4];
        static int windowWidth, windowHeight, windowX, windowY;

        /// <summary>The engine's screen follows the player's window, which the program moves and sizes through user32.</summary>
        static void FollowWindow()
        {
            if (!GetWindowRect(GetForegroundWindow(), windowRect))
                return;
            int width = windowRect[2] - windowRect[0], height = windowRect[3] - windowRect[1];
            if (width != windowWidth || height != windowHeight)
                Screen.SetResolution(windowWidth = width, windowHeight = height, Screen.fullScreenMode);
            else if (windowRect[0] == windowX && windowRect[1] == windowY)
                return;
            windowX = windowRect[0];
            windowY = windowRect[1];
            Console.WriteLine($"[Player] window {width}x{height} at {windowX},{windowY}");
        }

        /// <summary>
        /// The pointer to a screen position (x, y) and the left button down or up (null: as it is), for user32 and for the
        /// engine's Input (on the window, from its bottom left).
        /// </summary>
        static void Pointer(int x, int y, bool? down, KeyCode[] held = null)
        {
            SetCursorPos(x, y);
            if (down != null)
                foreach (var key in held ?? new[] { KeyCode.Mouse0 })
                {
                    if (key == KeyCode.Mouse0 || key == KeyCode.Mouse1) // MOUSEEVENTF_LEFTDOWN/LEFTUP, RIGHTDOWN/RIGHTUP
                        mouse_event((key == KeyCode.Mouse0 ? 0x2u : 0x8u) << (down.Value ? 0 : 1), 0, 0, 0, UIntPtr.Zero);
                    Input.SetKey(key, down.Value);
                }
            GetWindowRect(GetForegroundWindow(), windowRect);
            Input.SetMousePosition(new Vector3(x - windowRect[0], windowRect[3] - y, 0));
        }

        static void ReadWindowEvents()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                userActions.Enqueue(line.Trim());
        }

        static void DoUserAction(string action)
        {
            int space = action.IndexOf(' ');
            string verb = space < 0 ? action : action.Substring(0, space), arg = space < 0 ? "" : action.Substring(space + 1).Trim();
            Console.WriteLine("[Player] " + action);
            switch (verb)
            {
                case "close":
                    Application.Quit();
                    break;
                case "click":
                    var nth = Regex.Match(arg, @"^(.+?)(?:\[(\d+)\])?$"); // NAME[N]: the N-th (from 0) of several such buttons
                    string clicked = nth.Groups[1].Value;
                    int skip = nth.Groups[2].Success ? int.Parse(nth.Groups[2].Value) : 0;
                    Func<Component, bool> named = b => Named(b, clicked);
                    var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                    var scripts = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => !(b is UnityEngine.UI.Selectable) && (named(b) || b.GetType().Name == clicked));
                    var buttons = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Selectable>().Where(b => b is UnityEngine.EventSystems.IPointerClickHandler && b.IsInteractable());
                    var button = buttons.Where(named).Skip(skip).FirstOrDefault() ?? buttons.Where(b => b.GetComponentInChildren<UnityEngine.UI.Text>()?.text == clicked).Skip(skip).FirstOrDefault(); // else by its text (a popup menu's item)
                    if (button) ((UnityEngine.EventSystems.IPointerClickHandler)button).OnPointerClick(pointer);
                    else if (scripts.OfType<UnityEngine.EventSystems.IPointerDownHandler>().FirstOrDefault() is UnityEngine.EventSystems.IPointerDownHandler pressed)
                    {
                        // an object that takes a press (a palette item): pressed, with the left button, released the next frame where the pointer is
                        pressed.OnPointerDown(pointer);
                        PressLeftButton();
                    }
                    else if (scripts.OfType<UnityEngine.EventSystems.IPointerClickHandler>().FirstOrDefault() is UnityEngine.EventSystems.IPointerClickHandler taken)
                        taken.OnPointerClick(pointer); // an object that takes a click (a switch)
                    else if (scripts.OfType<UnityEngine.EventSystems.IBeginDragHandler>().FirstOrDefault() is UnityEngine.EventSystems.IBeginDragHandler dragged)
                    {
                        // an object that is dragged out (a preset): its drag begins with the left button, released the next frame where the pointer is
                        dragged.OnBeginDrag(pointer);
                        PressLeftButton();
                    }
                    else if (scripts.OfType<UnityEngine.EventSystems.IPointerEnterHandler>().Skip(skip).FirstOrDefault() is UnityEngine.EventSystems.IPointerEnterHandler hovered)
                    {
                        // an object that watches the pointer (an item of a list): the pointer leaves the one it was on, enters this one and the left button is pressed on it, released the next frame
                        if (hoveredLast is UnityEngine.EventSystems.IPointerExitHandler was && (Component)was && (object)was != hovered) was.OnPointerExit(pointer);
                        (hoveredLast = hovered).OnPointerEnter(pointer);
                        PressLeftButton();
                    }
                    else Console.WriteLine("[Player] no button to click: " + arg);
                    break;
                case "rclick": // the pointer to X Y, where the object named NAME takes a click of the right button
                    var r = arg.Split(' ');
                    Input.SetMousePosition(new Vector3(float.Parse(r[1]), float.Parse(r[2]), 0));
                    var area = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OfType<UnityEngine.EventSystems.IPointerClickHandler>().FirstOrDefault(b => Named((Component)b, r[0]));
                    if (area != null) area.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Right, position = Input.mousePosition });
                    else Console.WriteLine("[Player] nothing to right-click: " + r[0]);
                    break;
                case "keys":
                    heldKeys = arg.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray();
                    foreach (var key in heldKeys)
                        Input.SetKey(key, true);
                    break;
                case "mouse":
                    var xy = arg.Split(' ');
                    Input.SetMousePosition(new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0)); // the pointer comes, then clicks with these keys
                    pointerSteps.Enqueue(() => PressLeftButton(xy.Skip(2).SelectMany(k => k.Split('+')).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray()));
                    break;
                case "drag":
                    var d = arg.Split(' ').Take(4).Select(int.Parse).ToArray();
                    var held = arg.Split(' ').Skip(4).Select(k => k.Split('+').Select(n => (KeyCode)Enum.Parse(typeof(KeyCode), n)).ToArray()).FirstOrDefault();
                    GetWindowRect(GetForegroundWindow(), windowRect);
                    int left = windowRect[0], bottom = windowRect[3];
                    Pointer(left + d[0], bottom - d[1], null); // the pointer comes, then presses
                    pointerSteps.Enqueue(() => Pointer(left + d[0], bottom - d[1], true, held));
                    pointerSteps.Enqueue(() => Pointer(left + (d[0] + d[2]) / 2, bottom - (d[1] + d[3]) / 2, null));
                    pointerSteps.Enqueue(() => Pointer(left + d[2], bottom - d[3], null));
                    pointerSteps.Enqueue(() => Pointer(left + d[2], bottom - d[3], false, held));
                    break;
                case "wheel":
                    var w = arg.Split(' ').Select(float.Parse).ToArray();
                    Input.SetMousePosition(new Vector3(w[0], w[1], 0));
                    pointerSteps.Enqueue(() => Input.SetMouseScrollDelta(new Vector2(0, w[2])));
                    break;
                case "type":
                    UnityEngine.Input.SetInputString(arg.Replace("\\n", "\n")); // what the user types this frame into the focused field ("\n": Return)
                    break;
                case "answer":
                    Environment.SetEnvironmentVariable("MESSAGEBOX_ANSWER", arg);
                    break;
                case "file":
                    Environment.SetEnvironmentVariable("FILEBROWSER_ANSWER", arg.Length > 0 ? arg : "cancel");
                    break;
                case "login": // on the web login page shown: the user types email and password and sends them
                    var page = UnityEngine.Object.FindObjectsOfType<ZenFulcrum.EmbeddedBrowser.Browser>().FirstOrDefault(b => b.IsLoaded && b.Source.Contains("<form"));
                    if (page) page.SubmitForm(arg.Split(' '));
                    else Console.WriteLine("[Player] no login page shown");
                    break;
                case "find": // the objects (of the scenes, and assets) whose path ends with /NAME, hidden or not
                    foreach (var t in Resources.FindObjectsOfTypeAll<Transform>().Where(t => Named(t, arg)))
                        Console.WriteLine($"[Player] found {PathOf(t)}{(t.gameObject.activeInHierarchy ? "" : " (hidden)")}");
                    break;
                case "where": // where the objects whose path ends with /NAME are, and their heading
                    foreach (var t in Resources.FindObjectsOfTypeAll<Transform>().Where(t => Named(t, arg)))
                        Console.WriteLine($"[Player] {PathOf(t)} at {t.position}, heading {t.eulerAngles.y:F0}");
                    break;
                case "text": // what the text named NAME (path ending) shows, or showed last if hidden since
                    foreach (var text in Resources.FindObjectsOfTypeAll<UnityEngine.UI.Text>().Where(t => Named(t, arg)))
                        Console.WriteLine($"[Player] text {arg}: {text.text}");
                    foreach (var model in UnityEngine.Object.FindObjectsOfType<Animation>().Where(a => Named(a, arg))) // a model: the animations it plays
                        Console.WriteLine($"[Player] text {arg}: " + string.Join(",", model.Cast<AnimationState>().Where(a => a.enabled).Select(a => a.name)));
                    foreach (var sky in UnityEngine.Object.FindObjectsOfType<Skybox>().Where(s => Named(s, arg))) // a camera: its skybox's material
                        Console.WriteLine($"[Player] text {arg}: " + (sky.material ? sky.material.name : ""));
                    foreach (var video in UnityEngine.Object.FindObjectsOfType<UnityEngine.Video.VideoPlayer>().Where(v => Named(v, arg))) // a video item: its video's time, playing or not, and its sound
                        Console.WriteLine($"[Player] text {arg}: {video.time:F2} s, {(video.isPlaying ? "playing" : "paused")}, volume {video.GetDirectAudioVolume(0):F2}{(video.GetDirectAudioMute(0) ? ", muted" : "")}");
                    break;
            }
        }

        /// <summary>The left mouse button held for this frame, released at the start of the next (with these keys still held), which takes no other action.</summary>
        static void PressLeftButton(params KeyCode[] with)
        {
            heldKeys = new[] { KeyCode.Mouse0 };
            foreach (var key in heldKeys.Concat(with))
                Input.SetKey(key, true);
            pointerSteps.Enqueue(() => heldKeys = with);
        }

        static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;

        /// <summary>The object is named NAME, or its path ends with /NAME.</summary>
        static bool Named(Component c, string name) => ("/" + PathOf(c.transform)).EndsWith("/" + name);

        static int Exit(int code, string why)
        {
            Console.WriteLine($"[Player] {why}; exit code {code}");
            Console.Out.Flush();
            Environment.Exit(code);
            return code;
        }
    }

    /// <summary>
    /// A persistent listener as a prefab file holds it (OnRightClick): the OnClicked event of this object's RightClickGraphic
    /// calls the method of the target's script (with its int argument, if any); Instantiate copies it with the copy's target.
    /// A ClickGraphic's OnClicked (OnClicked, a scene's) passes on its button.
    /// </summary>
    class PersistentCall : MonoBehaviour
    {
        public GameObject target;
        public string script, method, argument;

        void Awake()
        {
            var graphic = GetComponents<MonoBehaviour>().First(c => c.GetType().GetField("OnClicked") != null); // a RightClickGraphic or a ClickGraphic
            var owner = target.GetComponent(Type.GetType(script + ", Assembly-CSharp", true));
            var call = owner.GetType().GetMethod(method);
            var clicked = graphic.GetType().GetField("OnClicked").GetValue(graphic);
            if (clicked is UnityEngine.Events.UnityEvent<int> withButton) // a ClickGraphic's: the button goes on to the method
                withButton.AddListener(button => call.Invoke(owner, new object[] { button }));
            else
                ((UnityEngine.Events.UnityEvent)clicked).AddListener(() => call.Invoke(owner, argument.Length > 0 ? new object[] { int.Parse(argument) } : null));
        }
    }
}

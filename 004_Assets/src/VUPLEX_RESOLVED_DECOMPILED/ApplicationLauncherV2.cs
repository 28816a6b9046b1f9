/*
 * Starts and runs the application from one launcher object kept across scenes. Awake sets global
 * state and quit hooks; Start finds the process window and runs workStart, which reads the command
 * line, resizes the window, starts the database thread and waits on each loading step before
 * OnInitFinishedLoadHomePage opens the home page. Scene changes go through build index 4: a LoadX
 * method swaps the one OnLoaderSceneLoaded listener, then loads that scene, whose load event fires
 * the listener to open the real target a second later. Scene callbacks set VisionApp.AppState and
 * free bundles, and wantsToQuit may prompt before exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using CalraRio.Unity;
using CalraRio.Win32;
using Ionic.Zip;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vision.Assets;
using Vision.Editor;
using Vision.Manager;
using Vision.Module;
using Vision.Reporter;

/// <summary>
/// Order 1 makes this component's event functions run after scripts left at the default order 0.
/// </summary>
[DefaultExecutionOrder(1)]
public class ApplicationLauncherV2 : MonoBehaviour
{
    /// <summary>
    /// Callback signature for EnumWindows; returning false stops the enumeration.
    /// </summary>
    public delegate bool WNDENUMPROC(IntPtr hwnd, uint lParam);

    /// <summary>
    /// Orders text presets by whether their font has CN_Support: with inR 1 those fonts come first,
    /// with -1 last. Ties compare as 0, and List.Sort is not stable, so tied presets may change
    /// places.
    /// </summary>
    private class sorttxtCN : IComparer<VisionTextPreset>
    {
        private int inR = 1;

        public sorttxtCN(int inr)
        {
            inR = inr;
        }

        public int Compare(VisionTextPreset x, VisionTextPreset y)
        {
            bool cN_Support = x.Font.GetFont().CN_Support;
            bool cN_Support2 = y.Font.GetFont().CN_Support;
            if (cN_Support && !cN_Support2)
            {
                return -1 * inR;
            }
            if (!cN_Support && cN_Support2)
            {
                return 1 * inR;
            }
            return 0;
        }
    }

    /// <summary>
    /// Keys and values accepted in key=value command-line arguments; HandleProgramArgument compares
    /// against the same literals.
    /// </summary>
    private const string mode = "mode";

    private const string mode_ultra = "ultra";

    private const string mode_veryhigh = "veryhigh";

    private const string mode_high = "high";

    private const string mode_LightWeight = "lightweight";

    private const string mode_LightWeight_tiny = "lightweight_tiny";

    private const string fps = "showfps";

    private const string @true = "true";

    private const string @false = "false";

    private const char splitChar = '=';

    [SerializeField]
    private Font gui_font;

    [SerializeField]
    private Image img;

    [SerializeField]
    private Text ConsoleText;

    [SerializeField]
    private BuildinAssets BuildInAsset;

    [SerializeField]
    internal GameObject remider;

    /// <summary>
    /// Background thread running tDB.Main, created in workStart and aborted in OnDestroy.
    /// </summary>
    private Thread SQLThread;

    private bool ShowFPSText;

    /// <summary>
    /// Set in Awake; the static Log reaches ConsoleText through it.
    /// </summary>
    internal static ApplicationLauncherV2 singleton;

    [SerializeField]
    private Color gui_color = Color.blue;

    private GUIStyle fpsLabelStyle;

    private System.Drawing.Point logPoint = new System.Drawing.Point(12, 450);

    /// <summary>
    /// Counts down in Update; OnGUI refreshes fpsString once it drops below zero, so roughly every
    /// 0.1 seconds.
    /// </summary>
    private float fpsTimer = 0.1f;

    private string fpsString = string.Empty;

    /// <summary>
    /// Update calls CLC once this exceeds 25, and CLC sets it back to 0.
    /// </summary>
    public static int FreeCount { get; set; } = 0;


    /// <summary>
    /// These events are created in INIT during workStart and are null until then.
    /// </summary>
    public UnityEvent OnApplicationStart { get; set; }

    public UnityEvent OnHomePageLoaded { get; set; }

    public UnityEvent OnEditorLoaded { get; set; }

    public UnityEvent OnPreviewerLoaded { get; set; }

    public UnityEvent OnLoaderSceneLoaded { get; set; }

    /// <summary>
    /// Set true at the end of Awake.
    /// </summary>
    public static bool HasRunLauncher { get; internal set; }

    /// <summary>
    /// Parsed from the first command-line argument after the program path; stays 0 if that fails.
    /// </summary>
    internal static int IPCPort { get; private set; }

    /// <summary>
    /// Frame rate applied when the home page is about to load; 240 unless the mode argument changes
    /// it.
    /// </summary>
    private static int TargetFrameRate = 240;

    /// <summary>
    /// Set by QuitWithoutRequest so Application_wantsToQuit allows the quit without asking.
    /// </summary>
    private static bool _quitWithoutRequest = false;

    private void Awake()
    {
        INIT_CLOBAL_STATIC_SETTING();
        singleton = this;
        // Keeps the launcher alive across the SceneManager.LoadScene calls below, each of which
        // replaces the whole scene.
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        InitializeBaseFunctions();
        DownloadHelper.CheckSUM();
        HasRunLauncher = true;
    }

    private void INIT_CLOBAL_STATIC_SETTING()
    {
        ZipFile.DefaultEncoding = global::System.Text.Encoding.UTF8;
    }

    private void Start()
    {
        remider.SetActive(false);
        // Assigns FlexibleUnityWindowHelper.UnityWindow before workStart starts resizing the
        // window through that helper.
        GetProcessHandle();
        fpsLabelStyle = new GUIStyle
        {
            font = gui_font,
            fontSize = 14,
            fontStyle = FontStyle.Normal,
            richText = true,
            padding = new RectOffset(10, 0, 5, 0),
            normal = new GUIStyleState
            {
                textColor = gui_color
            }
        };
        StartCoroutine(workStart());
    }

    private void OnGUI()
    {
        if (ShowFPSText)
        {
            if (fpsTimer < 0f)
            {
                fpsTimer = 0.1f;
                // Example: at 60 frames per second deltaTime is about 0.0167, so the label reads
                // about FPS:60.00.
                fpsString = "FPS:" + (1f / Time.deltaTime).ToString("F");
            }
            GUILayout.Label(fpsString, fpsLabelStyle);
        }
    }

    private void Update()
    {
        if (ShowFPSText)
        {
            fpsTimer -= Time.deltaTime;
        }
        // VisionEditorUtility.Run is driven every frame only while the app is in the Edit state.
        if (VisionApp.AppState == ApplicationState.Edit)
        {
            VisionEditorUtility.Run();
        }
        if (FreeCount > 25)
        {
            CLC();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // On regaining focus, the stored pointer position is reset to the current one.
        if (focus)
        {
            UserInputUtility.LastFramePositin = Input.mousePosition;
        }
    }

    /// <summary>
    /// Unloads unreferenced assets, forces a garbage collection and resets FreeCount so Update
    /// stops calling it.
    /// </summary>
    internal static void CLC()
    {
        FreeCount = 0;
        Resources.UnloadUnusedAssets();
        GC.Collect();
        Debug.Log(DateTime.Now + " 强制清理一次内存");
    }

    /// <summary>
    /// Marks the quit as pre-approved and quits with the given exit code; Application_wantsToQuit
    /// then returns true without a prompt.
    /// </summary>
    internal static void QuitWithoutRequest(int code = 0)
    {
        _quitWithoutRequest = true;
        Application.Quit(code);
    }

    /// <summary>
    /// Shows a status line on ConsoleText, doing nothing until Awake has set singleton or when no
    /// Text is assigned. Longer text is cut: a 50-character string shows its first 40 characters
    /// followed by "...".
    /// </summary>
    internal static void Log(string condition)
    {
        if ((bool)singleton && (bool)singleton.ConsoleText)
        {
            if (condition.Length <= 40)
            {
                singleton.ConsoleText.text = condition;
            }
            else
            {
                singleton.ConsoleText.text = condition.Remove(40) + "...";
            }
        }
    }

    private void OnDestroy()
    {
        // The null-conditional covers a destroy that happens before workStart created the thread.
        SQLThread?.Abort();
    }

    /// <summary>
    /// Each step waits for the previous one: yields give frames and seconds to the window changes,
    /// the polling loops wait for flags to turn true, and the resource calls are yielded one after
    /// another.
    /// </summary>
    private IEnumerator workStart()
    {
        // Reads the command line first, which sets IPCPort, TargetFrameRate and ShowFPSText.
        HandleProgramArgument();
        // Sets a 100×2 windowed resolution, waits a frame, minimises and repeats, then sizes the
        // frameless window to img's rect and centres it.
        Screen.SetResolution(100, 2, false);
        yield return new WaitForEndOfFrame();
        FlexibleUnityWindowHelper.Minisize();
        Screen.SetResolution(100, 2, false);
        yield return new WaitForEndOfFrame();
        // Window size comes from img's RectTransform: an 800×450 rect gives an 800×450 window.
        int x = (int)img.rectTransform.sizeDelta.x;
        int y = (int)img.rectTransform.sizeDelta.y;
        FlexibleUnityWindowHelper.Width = x;
        FlexibleUnityWindowHelper.Height = y;
        FlexibleUnityWindowHelper.Center();
        yield return new WaitForSeconds(0.5f);
        FlexibleUnityWindowHelper.NormalSizeWithoutFrame();
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForEndOfFrame();
        Log("Ready to startup..");
        RemoteResourceManager.Init();
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(1f);
        // INIT must come before RegisterProgramSceneLoadEvent and any scene load, since it creates
        // the events they use and subscribes the scene callbacks.
        INIT();
        VisionApp.INIT();
        // As a background thread it does not keep the process alive; the loop below checks
        // tDB.LocalVerify once per frame until it is true.
        SQLThread = new Thread(tDB.Main)
        {
            IsBackground = true
        };
        SQLThread.Start();
        while (!tDB.LocalVerify)
        {
            yield return new WaitForEndOfFrame();
        }
        // Same polling pattern for the shape data.
        ShapeEnum.GetShapes();
        while (!ShapeEnum.ShapeIsReady)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return LocalResourceManager.UpdateResourceInfoDatabaseAsync();
        yield return VisionApp.assets.FetchDataBaseInfo();
        yield return VisionApp.assets.RecordManagedBundles();
        VisionApp.HandleRemoteResource();
        yield return new WaitForEndOfFrame();
        VisionApp.assets.ReadLocalTextPresets();
        yield return new WaitForEndOfFrame();
        VisionManagerUtility.Init(delegate (bool error, string msh)
        {
            Debug.Log(msh);
        });
        ProjectManagerUtility.INIT(delegate (bool finished, bool error, string log)
        {
            CoroutineHelper.PushJob(delegate
            {
                if (error)
                {
                    Debug.LogError(log);
                }
                else
                {
                    Debug.Log(log);
                }
            });
        });
        FontManager.Initialize();
        // Built-in fonts are registered only when a BuildinAssets is assigned; otherwise the step
        // is skipped.
        if ((bool)BuildInAsset)
        {
            Action onFinished = delegate
            {
                Debug.Log("Register buildin assets finished.");
            };
            yield return BuildInAsset.RegisterFontToSystem(onFinished);
        }
        RegisterProgramSceneLoadEvent();
        // Hands off to OnInitFinishedLoadHomePage through CoroutineHelper instead of waiting for
        // it here.
        CoroutineHelper.PushCoroutine(OnInitFinishedLoadHomePage());
        Debug.Log("欢迎使用魅演3D");
    }

    private void INIT()
    {
        // Startup runs at a target of 1000 fps; OnInitFinishedLoadHomePage later sets
        // TargetFrameRate.
        Application.targetFrameRate = 1000;
        OnApplicationStart = new UnityEvent();
        OnHomePageLoaded = new UnityEvent();
        OnEditorLoaded = new UnityEvent();
        OnPreviewerLoaded = new UnityEvent();
        OnLoaderSceneLoaded = new UnityEvent();
        SceneManager.sceneLoaded += OnVisionLevelWasLoaded;
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;
    }

    /// <summary>
    /// Unloading build index 3 or 2 releases every loaded AssetBundle along with its loaded
    /// objects, then frees unused assets and collects garbage; index 2 also clears VisionApp.assets
    /// first. Any unload closes VisionTipsText.
    /// </summary>
    private void SceneManager_sceneUnloaded(UnityEngine.SceneManagement.Scene scene)
    {
        if (scene.buildIndex == 3)
        {
            AssetBundle[] allLoadedAssetBundles = AssetBundle.GetAllLoadedAssetBundles();
            foreach (AssetBundle assetBundle in allLoadedAssetBundles)
            {
                Debug.Log("unload Already loaded bundle " + assetBundle.name);
                assetBundle.Unload(true);
            }
            Resources.UnloadUnusedAssets();
            GC.Collect();
            Debug.Log("预览,清理一次资源");
        }
        if (scene.buildIndex == 2)
        {
            VisionApp.assets.Clear();
            AssetBundle[] allLoadedAssetBundles = AssetBundle.GetAllLoadedAssetBundles();
            foreach (AssetBundle assetBundle2 in allLoadedAssetBundles)
            {
                assetBundle2.Unload(true);
            }
            Resources.UnloadUnusedAssets();
            GC.Collect();
            Debug.Log("编辑器场景卸载,清理一次资源");
        }
        VisionTipsText.Close();
    }

    /// <summary>
    /// Listeners run in the order added, so on an editor load InitializeScene runs before
    /// VisionApp.assets.Init and before AppState becomes Edit.
    /// </summary>
    private void RegisterProgramSceneLoadEvent()
    {
        OnEditorLoaded.AddListener(InitializeScene);
        VisionApp.AppState = ApplicationState.Nil;
        // Each registered function returns a bool; an InOn check is true only while that panel's
        // singleton exists and is active in the hierarchy.
        VisionApp.Register2DLockers(CanvasSettingPanel.GetState);
        VisionApp.Register2DLockers(() => MonoUISingleton<AccountStatePanel>.InOn);
        VisionApp.Register2DLockers(() => MonoUISingleton<AccountLoginPanel>.InOn);
        VisionApp.Register2DLockers(() => MonoUISingleton<AccountRegisterPanel>.InOn);
        VisionApp.Register2DLockers(() => MonoUISingleton<SoftWareUpgradeWindow>.InOn);
        // On the home page the state becomes TmpManage and the bundle cache is cleared.
        OnHomePageLoaded.AddListener(delegate
        {
            VisionApp.AppState = ApplicationState.TmpManage;
        });
        OnHomePageLoaded.AddListener(delegate
        {
            VisionApp.ClearBundleCache();
        });
        OnEditorLoaded.AddListener(VisionApp.assets.Init);
        OnEditorLoaded.AddListener(delegate
        {
            VisionApp.AppState = ApplicationState.Edit;
        });
        OnPreviewerLoaded.AddListener(delegate
        {
            VisionApp.AppState = ApplicationState.Play;
        });
    }

    private void InitializeBaseFunctions()
    {
        VisionReporterUtility.INIT();
        // wantsToQuit can cancel a quit by returning false; quitting runs only once the quit goes
        // ahead.
        Application.quitting += Application_quitting;
        Application.wantsToQuit += Application_wantsToQuit;
    }

    /// <summary>
    /// Minimises the window, then ends the current process at once.
    /// </summary>
    private void Application_quitting()
    {
        Minimum();
        KillAppMySelf();
    }

    private void KillAppMySelf()
    {
        System.Diagnostics.Process.GetCurrentProcess()?.Kill();
    }

    /// <summary>
    /// Win32 EnumWindows; SetLastError lets GetProcessHandle read the error code through
    /// Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, uint lParam);

    /// <summary>
    /// Waits 1.5 seconds, polls AssetsUtility.INITFINISHED every frame, applies TargetFrameRate,
    /// then goes to the home page through the loader scene and maximises the window.
    /// </summary>
    private IEnumerator OnInitFinishedLoadHomePage()
    {
        yield return new WaitForSeconds(1.5f);
        while (!AssetsUtility.INITFINISHED)
        {
            yield return new WaitForEndOfFrame();
        }
        if (!Application.targetFrameRate.Equals(TargetFrameRate))
        {
            Application.targetFrameRate = TargetFrameRate;
        }
        CustomCursor.Hide();
        // Only one loader listener is kept; one second after the loader scene loads it opens build
        // index 1, initialises the window helper, shows the cursor, sorts text presets with
        // CN_Support fonts first and logs in.
        OnLoaderSceneLoaded.RemoveAllListeners();
        OnLoaderSceneLoaded.AddListener(delegate
        {
            CoroutineHelper.DoInLater(delegate
            {
                SceneManager.LoadScene(1);
                FlexibleUnityWindowHelper.INIT();
                CustomCursor.Show();
                VisionApp.assets.TextPresets.Sort(new sorttxtCN(1));
                Account.Login(delegate
                {
                });
            }, 1f);
            // The day marker is "*" plus DayOfYear, so February 1 gives "*32". When the stored
            // runlastday value is missing or differs, it is rewritten and Managed/Webview.exe
            // starts two seconds later with a web page argument, so later launches with the same
            // marker skip it.
            string text = "*" + DateTime.Now.DayOfYear;
            string key = "runlastday";
            if (!SQLDAO.TryReadconfig(key, out string value) || !value.Equals(text))
            {
                SQLDAO.WriteConfig(key, text, true);
                CoroutineHelper.DoInLater(delegate
                {
                    System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
                    FileInfo fileInfo = new FileInfo("Managed/Webview.exe");
                    processStartInfo.FileName = fileInfo.FullName;
                    processStartInfo.Arguments = "http://www.promo-site.example/client/webpage/promotion.html";
                    System.Diagnostics.Process.Start(processStartInfo);
                }, 2f);
            }
        });
        LoadLoading();
        // Runs right after requesting the loader scene, setting the window to full size without a
        // frame.
        Maximum();
    }

    public static void Minimum()
    {
        FlexibleUnityWindowHelper.Minisize();
    }

    public static void Maximum()
    {
        FlexibleUnityWindowHelper.FullSizeWidthoutFrame();
    }

    public static void Windowed()
    {
        FlexibleUnityWindowHelper.NormalSizeWithoutFrame();
    }

    public static void HandleMinimize()
    {
        Minimum();
    }

    /// <summary>
    /// Toggles: from full screen back to the normal frameless window, otherwise to full size.
    /// </summary>
    public static void HandleMaximize()
    {
        if (FlexibleUnityWindowHelper.FullScreen)
        {
            Windowed();
        }
        else
        {
            Maximum();
        }
    }

    public static void HandleClose()
    {
        Application.Quit();
    }

    public static void MoveWindow()
    {
        FlexibleUnityWindowHelper.DragWindow();
    }

    /// <summary>
    /// Runs on each editor-scene load. The project restores asynchronously behind a progress
    /// window; the finish callback restores animations, logs, calls CLC, focuses the camera on a
    /// saved view if any, records the save location in open history and closes the progress window.
    /// The skybox and sunlight lines run right after the restore starts, not after it ends.
    /// </summary>
    private void InitializeScene()
    {
        VisionEditorUtility.Initialize();
        ProcessDebuger.Open();
        VisionProject current = ProjectManagerUtility.Current;
        VisionApp.Builder.AsyncRestoreVisionProject(current, delegate (bool finished, string exitlog)
        {
            VisionApp.AnimationEditor.RestoreAnimates();
            if (!finished)
            {
                Debug.LogError(exitlog);
            }
            else
            {
                Debug.Log(exitlog);
            }
            CLC();
            ViewInfo viewInfo = current?.EditorModule?.viewInfo;
            if (viewInfo != null)
            {
                CameraView.Singleton.FocusTo_0(viewInfo.CameraPosition);
            }
            if (!string.IsNullOrEmpty(ProjectSaver.SaveLocation))
            {
                objectDao.Database.AddOpenTemplateHistory(ProjectSaver.SaveLocation, current.ProjectInfo.ProjectName, VisionApp.Version.ToString());
            }
            ProcessDebuger.Close();
        }, delegate (float process, string log)
        {
            ProcessDebuger.Log(process, log);
        });
        VisionApp.Editor.TryLoadSkyboxFromTemp();
        if (current.Sunlight != null)
        {
            VisionApp.Editor.SetSunlight(current.Sunlight);
        }
    }

    /// <summary>
    /// Returning false cancels the quit. Pre-approved quits pass; in the Edit state unsaved changes
    /// are checked first, otherwise a yes/no prompt decides.
    /// </summary>
    private bool Application_wantsToQuit()
    {
        if (_quitWithoutRequest)
        {
            return true;
        }
        if (VisionApp.AppState == ApplicationState.Edit)
        {
            return CheckVisionEditor();
        }
        return CheckIfEditor();
    }

    /// <summary>
    /// With unsaved changes, a three-way prompt: Cancel keeps running, No quits without saving, Yes
    /// quits only if QuitSaveProject returns true; any other result is logged and the quit goes
    /// ahead. Without changes it falls back to the yes/no prompt.
    /// </summary>
    private bool CheckVisionEditor()
    {
        if (VisionApp.GetIsProjectHasNew())
        {
            DialogResult result = MessageBox.ShowTopMost("项目有更改且尚未保存，是否保存内容并且退出", "退出程序", DefaultButtons.YesNoCancel);
            switch (result)
            {
                case DialogResult.Cancel:
                    return false;
                case DialogResult.No:
                    return true;
                case DialogResult.Yes:
                    return VisionApp.Editor.QuitSaveProject();
                default:
                    Debug.LogError("退出检测的时候返回了错误的结果：" + result);
                    return true;
            }
        }
        return CheckIfEditor();
    }

    private bool CheckIfEditor()
    {
        bool num = MessageBox.ShowTopMost("是否退出程序", "退出程序", DefaultButtons.YesNo, DefaultICON.Question) == DialogResult.Yes;
        if (num)
        {
            Debug.Log(DateTime.Now + " QUIT APP");
        }
        return num;
    }

    private void OnVisionLevelWasUnLoaded(UnityEngine.SceneManagement.Scene arg0)
    {
        VisionTipsText.Close();
    }

    /// <summary>
    /// Maps build indices to events: 0 start, 1 home page, 2 editor, 3 previewer, 4 loader; other
    /// indices raise nothing.
    /// </summary>
    private void OnVisionLevelWasLoaded(UnityEngine.SceneManagement.Scene level, LoadSceneMode arg1)
    {
        switch (level.buildIndex)
        {
            case 0:
                OnApplicationStart.Invoke();
                break;
            case 1:
                OnHomePageLoaded.Invoke();
                break;
            case 2:
                OnEditorLoaded.Invoke();
                break;
            case 3:
                OnPreviewerLoaded.Invoke();
                break;
            case 4:
                OnLoaderSceneLoaded.Invoke();
                break;
        }
    }

    /// <summary>
    /// The first argument after the program path is the IPC port. Every argument is then split on
    /// '=' and kept only when it gives exactly two parts, so "mode=high" yields key mode and value
    /// high while "a=b=c" is ignored; repeated keys collect values, but only the first is read.
    /// </summary>
    private void HandleProgramArgument()
    {
        string[] commandLineArgs = Environment.GetCommandLineArgs();
        int result;
        if (commandLineArgs.Length > 1 && int.TryParse(commandLineArgs[1], out result))
        {
            IPCPort = result;
        }
        else
        {
            Debug.LogWarning("unable parse ipc server port.");
        }
        Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
        string[] array = commandLineArgs;
        foreach (string text in array)
        {
            string[] array2 = text.Split('=');
            if (array2.Length != 2)
            {
                continue;
            }
            if (!dictionary.ContainsKey(array2[0]))
            {
                dictionary.Add(array2[0], new List<string>());
            }
            try
            {
                dictionary[array2[0]].Add(array2[1]);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"ArgumentHandleError: When {array2[0]} eqs {array2[1]}, throws {ex}");
            }
        }
        // Mode sets the frame rate: lightweight 60, lightweight_tiny 45, high 120, veryhigh 144,
        // ultra 255. An unknown value calls QuitWithoutRequest with -23, a missing mode with -22.
        if (dictionary.ContainsKey("mode"))
        {
            switch (dictionary["mode"][0])
            {
                case "lightweight":
                    TargetFrameRate = 60;
                    break;
                case "lightweight_tiny":
                    TargetFrameRate = 45;
                    break;
                case "high":
                    TargetFrameRate = 120;
                    break;
                case "veryhigh":
                    TargetFrameRate = 144;
                    break;
                case "ultra":
                    TargetFrameRate = 255;
                    break;
                default:
                    Debug.LogError("Proxy program quality has set but not an rule-compliant parameters");
                    QuitWithoutRequest(-23);
                    break;
            }
        }
        else
        {
            Debug.LogError("Proxy program quality not found rule-compliant parameters");
            QuitWithoutRequest(-22);
            return;
        }
        if (dictionary.ContainsKey("showfps"))
        {
            switch (dictionary["showfps"][0])
            {
                case "true":
                    ShowFPSText = true;
                    break;
                case "false":
                    ShowFPSText = false;
                    break;
                default:
                    ShowFPSText = false;
                    break;
            }
        }
        ShowFPSText = false;
    }

    /// <summary>
    /// Finds this process's top-level window. The callback skips windows that have a parent and
    /// compares each owner process id with lParam; on a match it stores the handle, clears the last
    /// error and returns false. EnumWindows then returns false with error 0, so UnityWindow gets
    /// the handle; if every window is visited it returns true and UnityWindow becomes IntPtr.Zero.
    /// </summary>
    private static void GetProcessHandle()
    {
        IntPtr ptrWnd = IntPtr.Zero;
        uint processId = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
        FlexibleUnityWindowHelper.UnityWindow = !EnumWindows(delegate (IntPtr hwnd, uint lParam)
        {
            uint lpdwProcessId = 0u;
            if (User32.GetParent(hwnd) == IntPtr.Zero)
            {
                User32.GetWindowThreadProcessId(hwnd, ref lpdwProcessId);
                if (lpdwProcessId == lParam)
                {
                    ptrWnd = hwnd;
                    Kernel.SetLastError(0);
                    return false;
                }
            }
            return true;
        }, processId) && Marshal.GetLastWin32Error() == 0 ? ptrWnd : IntPtr.Zero;
    }

    /// <summary>
    /// Each LoadX method clears the loader listeners, adds one that opens the target build index a
    /// second after the loader scene loads, then loads the loader scene, so the listener is in
    /// place before LoadLoading runs.
    /// </summary>
    public void LoadHomePage()
    {
        CustomCursor.Hide();
        OnLoaderSceneLoaded.RemoveAllListeners();
        OnLoaderSceneLoaded.AddListener(delegate
        {
            CoroutineHelper.DoInLater(delegate
            {
                SceneManager.LoadScene(1);
                CustomCursor.Show();
            }, 1f);
        });
        LoadLoading();
    }

    public void LoadEditor()
    {
        OnLoaderSceneLoaded.RemoveAllListeners();
        OnLoaderSceneLoaded.AddListener(delegate
        {
            CoroutineHelper.DoInLater(delegate
            {
                SceneManager.LoadScene(2);
            }, 1f);
        });
        LoadLoading();
    }

    /// <summary>
    /// Same target as LoadEditor, build index 2.
    /// </summary>
    public void LoadRTEditor()
    {
        OnLoaderSceneLoaded.RemoveAllListeners();
        OnLoaderSceneLoaded.AddListener(delegate
        {
            CoroutineHelper.DoInLater(delegate
            {
                SceneManager.LoadScene(2);
            }, 1f);
        });
        LoadLoading();
    }

    /// <summary>
    /// Obsolete with error set, so any call to it fails to compile.
    /// </summary>
    [Obsolete("使用编辑器状态预览代替方案", true)]
    public void LoadPreviewer()
    {
        OnLoaderSceneLoaded.RemoveAllListeners();
        OnLoaderSceneLoaded.AddListener(delegate
        {
            CoroutineHelper.DoInLater(delegate
            {
                SceneManager.LoadScene(3);
            }, 1f);
        });
        LoadLoading();
    }

    /// <summary>
    /// Build index 4 is the loader scene, whose load raises OnLoaderSceneLoaded.
    /// </summary>
    public void LoadLoading()
    {
        SceneManager.LoadScene(4);
    }
}

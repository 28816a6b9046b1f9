/*
 * Boots the application and then routes it between scenes, quality settings and window states.
 * Awake starts a helper process that receives Base64 progress lines on its standard input, and
 * registers quit hooks. Start runs the workStart coroutine, which reads the command line, starts
 * the database thread, waits on several readiness flags, registers fonts and scene events, and
 * finally moves to the home page through the loader scene. Every scene change goes through the
 * loader scene (build index 4): a Load method first replaces the listeners of OnLoaderSceneLoaded
 * with a delayed load of the target scene, then loads scene 4. The sceneLoaded callback maps build
 * indexes 0 to 4 onto the five UnityEvents, whose listeners set VisionApp.AppState, and that state
 * in turn decides how a quit request is confirmed.
 */
using CalraRio.Win32;
using CalraRio.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Drawing;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vision.Animation;
using Vision.Assets;
using Vision.Editor;
using Vision.Module;
using Vision.Player;
using Vision.Manager;
using Vision.Reporter;
using Vision.Tools;
using Debug = UnityEngine.Debug;

/// <summary>
/// A positive execution order makes Awake, Start and Update of this component run after scripts at
/// the default order 0.
/// </summary>
[DefaultExecutionOrder(1)]//优先加载
public class ApplicationLauncher : MonoBehaviour
{
    #region IPCProgramArguments

    //quality
    const string mode = "mode";

    const string mode_ultra = "ultra";
    const string mode_veryhigh = "veryhigh";
    const string mode_high = "high";
    const string mode_LightWeight = "lightweight";
    const string mode_LightWeight_tiny = "lightweight_tiny";

    //displayFPS
    const string fps = "showfps";
    const string _true = "true";
    const string _false = "false";
    /// <summary>
    /// Command-line options have the form key=value and are split on this character.
    /// </summary>
    const char splitChar = '=';

    #endregion IPCProgramArguments
    [SerializeField] private Text ConsoleText;
    [SerializeField] private BuildinAssets BuildInAsset;
    [SerializeField] internal GameObject remider;
    #region Internal Static Instance
    /// <summary>
    /// Background thread running tDB.Main; workStart waits on tDB.LocalVerify after starting it,
    /// and OnDestroy aborts it.
    /// </summary>
    Thread SQLThread;
    internal static ApplicationLauncher singleton;
    /// <summary>
    /// Helper process with redirected standard input; Log writes to it, and it is killed when
    /// startup finishes or when the application quits.
    /// </summary>
    static Process wzp;
    /// <summary>
    /// Once it exceeds 25, Update calls CLC, which resets it to 0.
    /// </summary>
    public static int FreeCount { get; set; } = 0;

    #endregion
    #region Win32APIforUnityWindow
    [DllImport("user32.dll", SetLastError = true)]
    public static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, uint lParam);

    /// <summary>
    /// The callback returns false to stop EnumWindows, and true to go on to the next window.
    /// </summary>
    public delegate bool WNDENUMPROC(IntPtr hwnd, uint lParam);
    #endregion

    #region BaseSystemFunctions
    /// <summary>
    /// The launcher survives scene loads through DontDestroyOnLoad, so its scene callbacks and
    /// events keep working after the first scene is replaced; the helper process is started here,
    /// before Start, so it exists when workStart first calls Log.
    /// </summary>
    private void Awake()
    {
        INIT_CLOBAL_STATIC_SETTING();
        singleton = this;
        DontDestroyOnLoad(this.gameObject);
        InitializeBaseFunctions();
        DownloadHelper.CheckSUM();
        HasRunLauncher = true;
        CreateWizzardExe();
        void INIT_CLOBAL_STATIC_SETTING()
        {
            Ionic.Zip.ZipFile.DefaultEncoding = System.Text.Encoding.UTF8;
        }
    }

    private void Start()
    {
        remider.SetActive(false);
        GetProcessHandle();
        StartCoroutine(workStart());
    }

    private void Update()
    {
        if (VisionApp.AppState == ApplicationState.Edit)
            Vision.Editor.VisionEditorUtility.Run();
        if (FreeCount > 25)
            CLC();
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
            UserInputUtility.LastFramePositin = Input.mousePosition;
    }

    private void OnDestroy()
    {
        // The null-conditional covers a destroy that happens before workStart has created the
        // thread.
        SQLThread?.Abort();
    }
    #endregion

    #region UnityPropertys
    //游戏INIT事件
    public UnityEvent OnApplicationStart { get; set; }
    //主页加载事件
    public UnityEvent OnHomePageLoaded { get; set; }
    //编辑页面加载完成
    public UnityEvent OnEditorLoaded { get; set; }
    //预览页面加载完毕
    public UnityEvent OnPreviewerLoaded { get; set; }
    //加载过渡页面
    public UnityEvent OnLoaderSceneLoaded { get; set; }

    static void CreateWizzardExe()
    {
        // The relative path is resolved against the current working directory; UseShellExecute
        // must be false for standard input to be redirected.
        wzp = Process.Start(new ProcessStartInfo(new FileInfo("Managed/WizZard.exe").FullName) { UseShellExecute = false, RedirectStandardInput = true });
    }

    static void KillWizzardProcess()
    {
        try
        {
            wzp?.Kill();
        }
        catch { }
    }

    internal static void CLC()
    {//Clear Memory
        FreeCount = 0;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        Debug.Log(System.DateTime.Now + " clear memory usage");
    }

    /// <summary>
    /// Once set, Application_wantsToQuit allows the quit without showing any dialog.
    /// </summary>
    static bool _quitWithoutRequest = false;
    internal static void QuitWithoutRequest(int code = 0)
    {
        _quitWithoutRequest = true;
        Application.Quit(code);
    }

    private Point logPoint = new Point(12, 450);
    internal static void Log(string condition)
    {
        if (singleton && singleton.ConsoleText)
        {
            // Messages longer than 40 characters are cut, e.g. a 50-character message becomes its
            // first 40 characters followed by "...".
            string str0 = condition.Length <= 40 ? condition : condition.Remove(40) + "...";
            // Base64 keeps each message on one stdin line even if the text itself contains line
            // breaks.
            var b64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(str0));
            wzp.StandardInput.WriteLine(b64);
        }
    }
    IEnumerator workStart()
    {
        HandleProgramArgument();
        // During startup the window is shrunk to 100 by 2 pixels; Maximum restores it once the
        // home page is about to load.
        Screen.SetResolution(100, 2, false);
        yield return new WaitForEndOfFrame();
        Log("Ready to startup..");
        RemoteResourceManager.Init();
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(1f);
        INIT();
        VisionApp.INIT();
        // IsBackground keeps this thread from holding the process open at exit.
        SQLThread = new Thread(new ThreadStart(tDB.Main));
        SQLThread.IsBackground = true;
        SQLThread.Start();
        // The steps that follow read local data, so the coroutine polls once per frame until the
        // database thread sets LocalVerify.
        while (!tDB.LocalVerify)
            yield return new WaitForEndOfFrame();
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
        VisionManagerUtility.Init((error, msh) =>
        {
            Debug.Log(msh);
        });
        ProjectManagerUtility.INIT((finished, error, log) =>
        {
            CalraRio.Unity.CoroutineHelper.PushJob(() =>
            {
                if (error)
                    Debug.LogError(log);
                else
                    Debug.Log(log);
            });
        });
        // The font database is updated and fetched before ListFont is registered; the default font
        // is added afterwards and sorting comes last, once the list is complete.
        FontManager.Initialize();
        FontUtil_MovieDirector.UpdateFontDetailDatabase();
        FontUtil_MovieDirector.UpdateFontLangsDetail();
        FontUtil_MovieDirector.FetchDataFromDatabase();
        FontManager.RegisterFonts(FontUtil_MovieDirector.ListFont());
        FontManager.RegisterDefaultFont();
        FontManager.SortFonts();
        VisionFontSelection.Init();
        yield return new WaitForEndOfFrame();
        RegisterProgramSceneLoadEvent();
        // Loading the home page runs as a separate coroutine, which waits for
        // AssetsUtility.INITFINISHED on its own.
        CoroutineHelper.PushCoroutine(OnInitFinishedLoadHomePage());
        OnApplicationStartFinished();
    }

    private static void OnApplicationStartFinished()
    {
        Debug.Log("欢迎使用魅演3D");
        KillWizzardProcess();
    }

    IEnumerator RegisterLocalFonts()
    {
        List<FontFile> fonts = objectDao.Get<FontFile>();
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < 0; i++)
        {
            VisionFontCreateInfo info = VisionApp.FontCollection.BuildVisionFontCreateFrom(fonts[i]);
            try
            {
                if (info != null)
                {
                    FontManager.RegisterFont(info);
                    Global.Log.Normal("注册字体:" + fonts[i].TrueTypeName);
                    FontManager.FontNamesOverride.Add(fonts[i].FontName, fonts[i].TrueTypeName);
                }
                else
                {
                    UnityEngine.Debug.LogError("Build not vision-font from " + info.FontName);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error with font : " + fonts[i]?.FilePath);
                Debug.LogException(ex);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    static bool isFontCreateInfoUsable(VisionFontCreateInfo info)
    {
        return false;
    }

    void INIT()
    {
        // While loading, the frame rate is capped at 1000; OnInitFinishedLoadHomePage replaces it
        // with the TargetFrameRate chosen from the command line.
        Application.targetFrameRate = 1000;
        OnApplicationStart = new UnityEvent();
        OnHomePageLoaded = new UnityEvent();
        OnEditorLoaded = new UnityEvent();
        OnPreviewerLoaded = new UnityEvent();
        OnLoaderSceneLoaded = new UnityEvent();
        SceneManager.sceneLoaded += OnVisionLevelWasLoaded;
        SceneManager.sceneUnloaded += SceneManager_SceneUnloaded;
    }

    private void SceneManager_SceneUnloaded(Scene scene)
    {
        // When the preview scene (3) or the editor scene (2) is unloaded, every loaded asset
        // bundle is unloaded with true, which also destroys objects loaded from it, and a garbage
        // collection is run afterwards.
        if (scene.buildIndex == 3)
        {
            var allLoadedBundles = AssetBundle.GetAllLoadedAssetBundles();
            foreach (AssetBundle bundle in allLoadedBundles)
            {
                Debug.Log("unload Already loaded bundle " + bundle.name);
                bundle.Unload(true);
            }
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            Debug.Log("预览,清理一次资源");
        }
        if (scene.buildIndex == 2)
        {
            VisionApp.assets.Clear();
            var loadedBundles = AssetBundle.GetAllLoadedAssetBundles();
            foreach (var ass in loadedBundles)
            {
                ass.Unload(true);
            }
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            Debug.Log("编辑器场景卸载,清理一次资源");
        }
        // Tips text is closed on every scene unload, whatever the index.
        VisionTipsText.Close();
    }

    void RegisterProgramSceneLoadEvent()
    {
        // Listeners run in the order they were added, so InitializeScene runs before assets.Init
        // and before AppState becomes Edit.
        OnEditorLoaded.AddListener(InitializeScene);
        // With Nil, Application_wantsToQuit allows quitting without a dialog until the home page
        // has loaded.
        VisionApp.AppState = ApplicationState.Nil;
        // Each registered predicate reports whether a 2D panel or window is currently open.
        VisionApp.Register2DLockers(CanvasSettingPanel.GetState);
        VisionApp.Register2DLockers(()=>MonoUISingleton<AccountStatePanel>.InOn);
        VisionApp.Register2DLockers(() => MonoUISingleton<AccountLoginPanel>.InOn);
        VisionApp.Register2DLockers(() => MonoUISingleton<AccountRegisterPanel>.InOn);
        VisionApp.Register2DLockers(() => EwbManager.UpgradeWindowInOn);

        OnHomePageLoaded.AddListener(() =>
        {
            VisionApp.AppState = ApplicationState.TmpManage;
        });
        OnHomePageLoaded.AddListener(() =>
        {
            VisionApp.ClearBundleCache();
        });
        OnEditorLoaded.AddListener(VisionApp.assets.Init);
        OnEditorLoaded.AddListener(() =>
        {
            VisionApp.AppState = ApplicationState.Edit;
        });
        OnPreviewerLoaded.AddListener(() =>
        {
            VisionApp.AppState = ApplicationState.Play;
        });
    }

    void InitializeBaseFunctions()
    {
        //网络反射器
        VisionReporterUtility.INIT();
        Application.quitting += Application_quitting;
        // wantsToQuit can veto a quit; the quitting handler runs only after a quit has been
        // accepted.
        Application.wantsToQuit += Application_wantsToQuit;
    }

    private void Application_quitting()
    {
        // Order on exit: minimize the window, kill the helper process, then kill this process
        // itself.
        Minimum();
        TryStopSth();
        KillAppMySelf();
    }

    void TryStopSth()
    {
        try
        {
            wzp.Kill();
        }
        catch { }
    }

    void KillAppMySelf()
    {
        Process.GetCurrentProcess()?.Kill();
    }
    #endregion

    #region LoadingPanel
    IEnumerator OnInitFinishedLoadHomePage()
    {
        // A fixed 1.5 s wait comes first; after that the coroutine polls every frame until asset
        // initialisation reports it is finished.
        yield return new WaitForSeconds(1.5f);
        while (!AssetsUtility.INITFINISHED)
        {
            yield return new WaitForEndOfFrame();
        }
        if (!Application.targetFrameRate.Equals(TargetFrameRate)) Application.targetFrameRate = TargetFrameRate;
        CustomCursor.Hide();
        OnLoaderSceneLoaded.RemoveAllListeners();
        // The loader scene's event is pointed at OnStartProgram, so loading scene 4 continues into
        // the home page.
        OnLoaderSceneLoaded.AddListener(OnStartProgram);
        LoadLoading();
        // Restores the full frameless window after the tiny startup window.
        Maximum();
    }
    #endregion

    //进入编辑器
    void InitializeScene()//只在编辑器启动的时候加载一次
    {
        Vision.Editor.VisionEditorUtility.Initialize();//开始执行主函数
        ProcessDebuger.Open();
        VisionProject p = ProjectManagerUtility.Current;
        // The first callback runs once the project has been restored, and the second one reports
        // progress to ProcessDebuger.
        VisionApp.Builder.AsyncRestoreVisionProject(p, (t, exitlog) =>
        {
            VisionApp.AnimationEditor.RestoreAnimates();
            if (!t)
            {//恢复项目信息出错
                Debug.LogError(exitlog);
            }
            else
            {//恢复项目信息正常
                Debug.Log(exitlog);
            }
            CLC();
            var _info = p?.EditorModule?.viewInfo;
            // Projects without saved view info keep the camera where it is.
            if (_info != null)
                CameraView.Singleton.FocusTo_0(_info.CameraPosition);
            // The project is added to the open history only when it has a save location.
            if (!string.IsNullOrEmpty(ProjectSaver.SaveLocation))
            {
                objectDao.Database.AddOpenTemplateHistory(ProjectSaver.SaveLocation, p.ProjectInfo.ProjectName, VisionApp.Version.ToString());
            }
            ProcessDebuger.Close();
        }, (process, log) =>
        {
            ProcessDebuger.Log(process, log);
        });
        // Skybox and sunlight are applied right after the restore is started, not inside its
        // completion callback.
        VisionApp.Editor.TryLoadSkyboxFromTemp();
        if (p.Sunlight != null)
        {
            VisionApp.Editor.SetSunlight(p.Sunlight);
        }
    }

    #region APPQuit
    /// <summary>
    /// Decision order: forced quit, then the Nil state (startup), then the Edit state with a save
    /// check, and a plain Yes/No confirmation in every other state.
    /// </summary>
    private bool Application_wantsToQuit()
    {
        if (_quitWithoutRequest)
        {
            return true;
        }
        if (VisionApp.AppState == ApplicationState.Nil)
        {
            //空场景，未加载（初始加载）的时候
            return true;
        }
        if (VisionApp.AppState == ApplicationState.Edit)
        {//如果在编辑状态，保存
            return CheckVisionEditor();
        }
        else
        {
            return CheckIfEditor();
        }
    }

    private bool CheckVisionEditor()
    {//检查是否保存
        var changed = VisionApp.GetIsProjectHasNew();
        if (changed)
        {
            DialogResult result = MessageBox.ShowTopMost("项目有更改且尚未保存，是否保存内容并且退出", "退出程序", DefaultButtons.YesNoCancel);
            switch (result)
            {
                // No falls through to the final return true, so the application quits without
                // saving.
                case DialogResult.No://不保存
                    break;
                case DialogResult.Cancel:
                    return false;
                case DialogResult.Yes://保存
                    // Quitting depends on whether the save succeeds.
                    return VisionApp.Editor.QuitSaveProject();
                default:
                    // Any unexpected dialog result is logged and the application quits anyway.
                    Debug.LogError("退出检测的时候返回了错误的结果：" + result);
                    break;
            }
        }
        else
        {
            return CheckIfEditor();
        }
        return true;
    }

    private bool CheckIfEditor()
    {
        // True only when the user presses Yes.
        bool exit = MessageBox.ShowTopMost("是否退出程序", "退出程序", DefaultButtons.YesNo, DefaultICON.Question) == DialogResult.Yes;
        if (exit)
            Debug.Log(System.DateTime.Now + " QUIT APP");
        return exit;
    }

    #endregion

    #region SceneLoad&UnloadCallback

    private void OnVisionLevelWasUnLoaded(Scene arg0)
    {
        VisionTipsText.Close();
    }

    /// <summary>
    /// 场景加载的回调函数
    /// </summary>
    /// <param name="level"></param>
    private void OnVisionLevelWasLoaded(Scene level, LoadSceneMode arg1)
    {
        // Build index to event: 0 start, 1 home page, 2 editor, 3 previewer, 4 loader; any other
        // index fires nothing.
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

            default:
                break;
        }
    }

    #endregion
    #region 参数处理
    /// <summary>
    /// Set to true in Awake.
    /// </summary>
    public static bool HasRunLauncher { get; internal set; } = false;

    internal static int IPCPort { get; private set; }

    private void HandleProgramArgument()
    {
        //IPC Port
        string[] args = Environment.GetCommandLineArgs();
        // args[0] is the executable path, so the IPC port is expected as the first real argument;
        // if it is not numeric, IPCPort stays 0 and only a warning is logged.
        if (args.Length > 1 && int.TryParse(args[1], out var port))
        {
            IPCPort = port;
        }
        else
        {
            UnityEngine.Debug.LogWarning("unable parse ipc server port.");
        }
        Dictionary<string, List<string>> kv = new Dictionary<string, List<string>>();
        foreach (var str in args)
        {
            // Tokens with exactly one '=' are kept: "mode=high" gives key mode, value high, while
            // "a=b=c" or "5000" are ignored.
            var kvpair = str.Split(splitChar);
            if (kvpair.Length == 2)
            {
                if (!kv.ContainsKey(kvpair[0]))
                {
                    kv.Add(kvpair[0], new List<string>());
                }
                try
                {
                    kv[kvpair[0]].Add(kvpair[1]);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogWarning($"ArgumentHandleError: When {kvpair[0]} eqs {kvpair[1]}, throws {e}");
                }
            }
        }

        if (kv.ContainsKey(mode))
        {
            // A repeated key adds more values to its list, but only the first value is used.
            string _quality = kv[mode][0];
            switch (_quality)
            {
                case mode_LightWeight:
                    // Mapping: lightweight 60, lightweight_tiny 45, high 120, veryhigh 144, ultra
                    // 255 fps; with no valid mode the field keeps its initial 240.
                    TargetFrameRate = 60;
                    break;

                case mode_LightWeight_tiny:
                    TargetFrameRate = 45;
                    break;

                case mode_high:
                    TargetFrameRate = 120;
                    break;

                case mode_veryhigh:
                    TargetFrameRate = 144;
                    break;

                case mode_ultra:
                    TargetFrameRate = 255;
                    break;

                default:
                    UnityEngine.Debug.LogError("Proxy program quality has set but not an rule-compliant parameters:" + _quality);
                    // An unknown mode value exits with code -23, and a missing mode exits with
                    // -22, both without a confirmation dialog.
                    QuitWithoutRequest(-23);
                    break;
            }
        }
        else
        {
            UnityEngine.Debug.LogError("Proxy program quality not found rule-compliant parameters");
            QuitWithoutRequest(-22);
        }
        if (kv.ContainsKey(fps))
        {
            string isShowfps = kv[fps][0];
        }
    }
    #endregion

    #region FlexibleWindow

    private static void GetProcessHandle()
    { //获得当前Unity窗口的句柄
        // Finds the top-level window owned by this process and stores it in
        // FlexibleUnityWindowHelper.UnityWindow, or IntPtr.Zero if none is found.
        IntPtr ptrWnd = IntPtr.Zero;
        //获得当前应用的进程
        Process Current = Process.GetCurrentProcess();
        ptrWnd = IntPtr.Zero;
        //获取进程的ID
        uint cuPid = (uint)Process.GetCurrentProcess().Id;

        // EnumWindows returns false when the callback stops it, so the handle is used only if it
        // was stopped and the last error is 0; an enumeration that ends without a match returns
        // true and yields IntPtr.Zero.
        FlexibleUnityWindowHelper.UnityWindow = !EnumWindows(new WNDENUMPROC(delegate (IntPtr hwnd, uint lParam)
        {//回调函数
            uint ID = 0;
            // Windows with a parent are skipped; only top-level windows whose owning process id
            // equals the current PID passed as lParam can match.
            if (User32.GetParent(hwnd) == IntPtr.Zero)
            {//父句柄为空的，即为顶层句柄，通过比较进程id来识别进程窗体
                User32.GetWindowThreadProcessId(hwnd, ref ID);
                if (ID == lParam) //找到进程
                {
                    ptrWnd = hwnd; //将当前窗体的句柄返回，据此我们可以做您想要做的事情
                    // Clearing the error lets the early stop be told apart from a real failure in
                    // the check after EnumWindows.
                    Kernel.SetLastError(0);//重置错误标识，继续执行EnumWindows(),如果不重置EnumWindows会返回FALSE ERROR_ACCESS_DENIED
                    return false;//找到后停止执行回调
                }
            }
            return true; //继续枚举
        }), cuPid) && Marshal.GetLastWin32Error() == 0 ? ptrWnd : IntPtr.Zero;
    }
    #endregion FlexibleWindow

    #region LoadingPanel

    /// <summary>
    /// Every scene switch follows the same pattern: clear the loader's listeners, queue a load of
    /// the target scene 1 s after the loader appears, then load the loader scene.
    /// </summary>
    public void LoadHomePage()
    {
        CustomCursor.Hide();
        OnLoaderSceneLoaded.RemoveAllListeners();
        OnLoaderSceneLoaded.AddListener(() => { CoroutineHelper.DoInLater(() => { SceneManager.LoadScene(1); CustomCursor.Show(); }, 1f); });
        LoadLoading();
    }

    internal void LoadMovieDirector()
    {
        OnLoaderSceneLoaded.RemoveAllListeners();
        Func<UnityEngine.UI.Text> ui_Text_getter = () =>
        {
            foreach (var ui in FindObjectsOfType<UnityEngine.UI.Text>())
            {
                if (ui.name.Equals("logger"))
                {
                    return ui;
                }
            }
            return null;
        };
        // Build index 5 is reached only through the loader scene.
        OnLoaderSceneLoaded.AddListener(() => { CoroutineHelper.DoInLater(() => SceneManager.LoadScene(5), 1f); });
        LoadLoading();
    }

    public void LoadEditor()
    {
        OnLoaderSceneLoaded.RemoveAllListeners();
        Func<UnityEngine.UI.Text> ui_Text_getter = () =>
        {
            foreach (var ui in FindObjectsOfType<UnityEngine.UI.Text>())
            {
                if (ui.name.Equals("logger"))
                {
                    return ui;
                }
            }
            return null;
        };
        OnLoaderSceneLoaded.AddListener(() =>
        {
        });
        OnLoaderSceneLoaded.AddListener(() =>
        {
            CoroutineHelper.DoInLater(() => SceneManager.LoadScene(2), 1f);
        });
        LoadLoading();
    }

    public void LoadRTEditor()
    {
        OnLoaderSceneLoaded.RemoveAllListeners();
        OnLoaderSceneLoaded.AddListener(() =>
        {
            CoroutineHelper.DoInLater(() => SceneManager.LoadScene(2), 1f);
        });
        LoadLoading();
    }

    /// <summary>
    /// With error set to true, any call to this method fails to compile.
    /// </summary>
    [Obsolete("使用编辑器状态预览代替方案", true)]
    public void LoadPreviewer()
    {
        OnLoaderSceneLoaded.RemoveAllListeners();
        OnLoaderSceneLoaded.AddListener(() => { CoroutineHelper.DoInLater(() => SceneManager.LoadScene(3), 1f); });
        LoadLoading();
    }

    public void LoadLoading()
    {
        SceneManager.LoadScene(4);
    }

    /// <summary>
    /// Runs when the loader scene appears after startup: the home page loads after 1 s, and the ads
    /// page may open after 2 s.
    /// </summary>
    private static void OnStartProgram()
    {
        LoadHomeIn1s();
        CheckShowAdsIn2s();
    }

    static void CheckProgrammaUpgradeIn3s()
    {
        VersionInfo.CheckUpgrade(OnloadLatestProgramInfo
        , OnNetErr);
    }

    private static void OnloadLatestProgramInfo(VersionInfo.VersionDetail obj)
    {
        VisionEditorVersion ver = obj.version;
        // The upgrade window opens only for a newer version that has no matching entry in the
        // local version store, and only if it is a Release build or a forced update.
        if (ver > VisionApp.Version)
        {//新版本可用
            var findedL = objectDao.Get<VisionEditorVersion>();
            var finded = findedL.Find(v => v.toInt() == ver.toInt());
            if (finded == null)
            {
                if (ver.Mark == VersionMark.Release || obj.forceUpdate)
                {//最新发布版本
                    VisionUpgradeWindow.SetOn(obj);
                }
            }
        }
    }

    private static void OnNetErr()
    {
    }

    private static void CheckShowAdsIn2s()
    {
        // The stored value is "*" plus the day of the year, for example "*45"; a later start on
        // the same day of the year finds the same value and does not open the ads page.
        string nowStr = "*" + System.DateTime.Now.DayOfYear.ToString();
        string idx = "runlastday";
        if (!SQLDAO.TryReadconfig(idx, out string outstr)
            || !outstr.Equals(nowStr))
        {
            SQLDAO.WriteConfig(idx, nowStr, true);
            CoroutineHelper.DoInLater(() => EwbManager.OpenAdsPage(), 2f);
        }
    }

    private static void LoadHomeIn1s()
    {
        CoroutineHelper.DoInLater(() =>
        {
            SceneManager.LoadScene(1);
            FlexibleUnityWindowHelper.INIT();
            CustomCursor.Show();
            // With 1, text presets whose font supports CN are sorted to the front.
            VisionApp.assets.TextPresets.Sort(new sorttxtCN(1));
            Account.Login((loginState, loginResult) =>
            {
            });
            CheckProgrammaUpgradeIn3s();
        }, 1f);
    }
    #endregion

    #region Window_Handle_Button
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
    /// Switches between the full frameless window and the normal frameless window.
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
        // This goes through Application_wantsToQuit, so the usual save or confirm dialogs still
        // apply.
        Application.Quit();
    }

    public static void MoveWindow()
    {
        FlexibleUnityWindowHelper.DragWindow();
    }
    #endregion Window_Handle_Button

    /// <summary>
    /// Frame rate applied after startup, chosen by the mode argument.
    /// </summary>
    static int TargetFrameRate = 240;


    private class sorttxtCN : IComparer<VisionTextPreset>
    {
        int inR = 1;

        public sorttxtCN(int inr)
        {
            this.inR = inr;
        }

        /// <summary>
        /// Returns -inR when only x supports CN and +inR when only y does, and 0 otherwise;
        /// List.Sort is unstable, so presets in the same group may change their relative order.
        /// </summary>
        public int Compare(VisionTextPreset x, VisionTextPreset y)
        {
            bool xIsCN = x.Font.GetFont().CN_Support;
            bool yIsCn = y.Font.GetFont().CN_Support;
            if (xIsCN && !yIsCn)
            {
                return -1 * inR;
            }
            if (!xIsCN && yIsCn)
            {
                return +1 * inR;
            }
            return 0;
        }
    }
}

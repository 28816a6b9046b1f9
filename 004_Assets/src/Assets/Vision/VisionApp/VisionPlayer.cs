/*
 * Drives presentation playback. In play mode, Start launches a coroutine that restores the current
 * project through PlayerBuilder, waits for the build callback, then fills a Band with one
 * camera-focus step per VisionGroup observation point. Update ignores everything until the build
 * finishes, then handles the hover play area, the arrow, space and escape keys, the progress
 * display and timed auto-advance. Display settings are read from the project in LoadScene and must
 * be loaded before the Setting-based properties are used. The four navigation actions also turn
 * auto-play off.
 */
using System;
using System.IO;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vision.Manager;
using CalraRio.Unity;
using Vision.Animation;
using Newtonsoft.Json.Linq;
using CalraRio.Win32;
using Vision.Module;
using Vision;
using System.Threading.Tasks;
using System.Threading;
using NAudio.Wave;

[Obsolete("2020-03-24 开始使用editor预览工具预览；不再使用独立的vision preview. vision player 仅仅存在 player.")]
public class VisionPlayer : MonoBehaviour
{
    #region 播放器设置===================================================================
    /// <summary>
    /// Seconds each step is held during auto-play; LoadSceneSettings clamps it to 0.1–6000.
    /// </summary>
    float FrezzeTimeStep
    {
        get { return Setting.StageTime; }
    }
    /// <summary>
    /// 自动播放？
    /// </summary>
    public bool IsAutoPlay
    {
        get { return Setting.AutoPlay; }
        // Each change is logged and written straight into the shared display settings.
        private set
        {
            Debug.Log(string.Format("Set Play State.{0}", value));
            Setting.AutoPlay = value;
        }
    }

    /// <summary>
    /// 播放器设置信息
    /// </summary>
    public VisionDisplaySetting Setting
    {
        get;
        private set;
    }
    #endregion 播放器设置===============================================================

    #region 可播放的按钮集合=============================================================
    /// <summary>
    /// When true, Escape and the quit button close the application instead of returning to the
    /// editor.
    /// </summary>
    public static readonly bool isPlayer;
    /// <summary>
    /// 播放起点的栈位置
    /// </summary>
    internal static int StartIndex;

    [Header("Zoom buttons")]
    public Button zoomin;
    public Button zoomout;
    public Button zoomreset;

    [Header("Player Function")]
    public Button PlayFirst;
    public Button PlayNext;
    public Text ProgressText;

    public Button PlayPrev;
    public Button PlayLast;
    public Button AutoPlay;
    public GameObject PlayLogo;
    public GameObject PauseLogo;

    public UserRect HoverPlay;

    [Header("Other")]
    public Button Drawsth;
    public Button ShowAbout;
    public Button QuitPlayButtom;

    [Header("非主按钮类")]
    public AuthorAboutPanel AboutPanel;
    public GameObject LastPage;
    public GameObject InitialMask;

    public Slider Progress;
    [SerializeField]
    Image SliderFerg;
    [SerializeField]
    Image SliderBarg;
    #endregion 可播放的按钮集合===========================================================

    #region 运行时内部变量
    /// <summary>
    /// 场景准备完毕？
    /// </summary>
    private bool buildSceneFinished = false;
    /// <summary>
    /// 进入播放状态？
    /// </summary>
    private bool readyToPlay = false;
    //splite for investin effect
    /// <summary>
    //大步跨域——步进类
    /// </summary>
    Band playBand;
    /// <summary>
    /// Taken from the AutoPlay button, which must carry a CanvasGroup.
    /// </summary>
    CanvasGroup PlayBtnAlpha;    //Progress CanvasGroup
    /// <summary>
    /// Countdown to the next automatic step, paused while the camera is easing.
    /// </summary>
    float FrezzeTime;  //invesin effect
    /// <summary>
    /// Progress fraction that the slider eases toward each frame.
    /// </summary>
    float destinate;

    #endregion 运行时内部变量============================================================


    void Start()
    {
        SubscribeEvents();

        PlayBtnAlpha = AutoPlay.GetComponent<CanvasGroup>();
        QuitPlayButtom?.onClick.AddListener(QuitPlay);

       // Only in play mode does this component start the load; until LoadScene's callback sets
       // buildSceneFinished, Update returns at once.
       if (VisionApp.AppState == ApplicationState.Play)
        {
            CoroutineHelper.PushCoroutine(WaitVisionInitFinished(() =>
            {
                PlayLogo.SetActive(!IsAutoPlay);
                PauseLogo.SetActive(IsAutoPlay);
            }));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!buildSceneFinished)
        {
            return;
        }

        //调节鼠标位置框的显示
        if (HoverPlay.MouseOn && UserInputUtility.GetDown(0))
        {
            // A click inside the hover rect toggles auto-play.
            AutoPlayClicked();
        }

        // The play button fades in while hovered, closing 12.5% of the gap per frame.
        PlayBtnAlpha.alpha = Mathf.Lerp(PlayBtnAlpha.alpha, HoverPlay.MouseOn ? 1 : 0, 0.125f);


        if (Progress)
        {
            ///Set progress bar
            Progress.maxValue = 1;
            Progress.minValue = 0;
            // The slider trails destinate, which is refreshed from the band just below, so the bar
            // catches up over several frames.
            Progress.value = Mathf.Lerp(Progress.value, destinate, 0.125f);
        }

        if (playBand != null)
        {
            ProgressText.text = playBand.ToString();
            destinate = playBand.Precentage;
        }

        // #####################################  播放器控制按钮 #####################################
        #region 播放器控制按钮

        if (UserInputUtility.GetDown(KeyCode.Escape))
        {
            QuitPlay();
        }
        if (UserInputUtility.GetDown(KeyCode.Space) || UserInputUtility.GetDown(KeyCode.RightArrow))
        {
            PlayNextFrame();
        }
        if (UserInputUtility.GetDown(KeyCode.LeftArrow))
        {
            PlayPreview();
        }
        /// <summary>
        /// 设置定时切换场景
        /// </summary>
        if (IsAutoPlay)
        {
            AutoPlayScenes();
        }

        #endregion 播放器控制按钮
        // #####################################  播放器控制按钮 #####################################
    }

    private void SubscribeEvents()
    {
        ///Zoom Botton Event
        zoomin.onClick.AddListener(Zoomin);
        zoomout.onClick.AddListener(Zoomout);
        zoomreset.onClick.AddListener(ZoomReset);



        PlayFirst.onClick.AddListener(PlayFirstFrame);
        PlayNext.onClick.AddListener(PlayNextFrame);
        PlayPrev.onClick.AddListener(PlayPreview);
        PlayLast.onClick.AddListener(PlayLastFrame);



        ShowAbout.onClick.AddListener(() =>
        {
            if (AboutPanel.IsOn)
            {
                AboutPanel.SetOff();
            }
            else
            {
                AboutPanel.SetOn();
            }
        });



        // These listeners are added after the play handlers, and UnityEvent calls listeners in the
        // order they were added, so each button resets the zoom after its play action.
        PlayNext.onClick.AddListener(ZoomReset);
        PlayLast.onClick.AddListener(ZoomReset);
        PlayPrev.onClick.AddListener(ZoomReset);
        PlayFirst.onClick.AddListener(ZoomReset);
        AutoPlay.onClick.AddListener(ZoomReset);
    }

    #region Play Action
    private void PlayFirstFrame()
    {
        if (readyToPlay)
        {
            playBand.FlashFirst();
        }
        IsAutoPlay = false;
    }
    private void PlayLastFrame()
    {
        if (readyToPlay)
        {
            playBand.FlashLast();
        }
        IsAutoPlay = false;
    }

    private void PlayNextFrame()
    {
        if (readyToPlay)
        {
            // At the last step, Next either loops to the first step or hands over to
            // OnEndNextPlay, depending on LoopPlay.
            if (playBand.IsEnd)
            {
                if (Setting.LoopPlay)
                {
                    playBand.FlashFirst();
                }
                else
                {
                    OnEndNextPlay();
                }
            }
            else
            {
                playBand.StepForward();
            }
        }
        IsAutoPlay = false;
    }
    private void PlayPreview()
    {
        if (readyToPlay)
        {
            // At the first step, Previous wraps to the last step.
            if (playBand.IsStart)
            {
                playBand.FlashLast();
            }
            else
            {
                playBand.StepBackward();
            }
        }
        IsAutoPlay = false;
    }
    #endregion Play Action

    private void ZoomReset()
    {
        CameraView.ResetCameraFov();
    }

    private void Zoomout()
    {
        // Dividing by 0.85 widens the field of view by about 17.6%; for example, 60 becomes about
        // 70.6, and Zoomin brings it back to 60.
        CameraView.CameraFov /= 0.85f;
    }
    private void Zoomin()
    {
        CameraView.CameraFov *= 0.85f;
    }

    private void AutoPlayClicked()
    {
        IsAutoPlay = !IsAutoPlay;
        // The countdown restarts, so newly enabled auto-play waits one full stage before
        // advancing.
        FrezzeTime = FrezzeTimeStep;
        PlayLogo.SetActive(!IsAutoPlay);
        PauseLogo.SetActive(IsAutoPlay);
    }

    private void QuitPlay()
    {
        if (isPlayer)
        {
            // On the last step the application quits without asking; otherwise a Yes/No box must
            // confirm first.
            if (playBand.IsEnd)
            {
                Application.Quit();
            }
            else
            {
                var result = MessageBox.ShowTopMost("是否结束播放并且退出?", "退出", DefaultButtons.YesNo, DefaultICON.QUESTION);
                if (result == DialogResult.Yes)
                {
                    Application.Quit();
                }
            }
        }
        else
        {
            VisionApp.LoadEditor();
        }
    }

    /// 测试佛冻一段时间自动播放
    private void AutoPlayScenes()
    {
        // Time counts down only while the camera singleton exists and is not easing, so a
        // transition does not eat into a step's hold time.
        if (FrezzeTime > 0)
        {
            //FrezzeTime: 在effect easing期间, 暂停计时器；
            if(CameraView.Singleton)
                if (!CameraView.Singleton.Easing)
                {
                    FrezzeTime -= Time.deltaTime;
                }
        }
        else
        {
            // The timer resets before acting, so at the end OnEndNextPlay repeats once per stage
            // while auto-play stays on.
            FrezzeTime = FrezzeTimeStep;

            if (!playBand.IsEnd)
            {
                playBand.StepForward();
            }
            else
            {
                OnEndNextPlay();
            }
        }
    }
    private void OnEndNextPlay()
    {
        // ShowEndOnPlayFinished takes priority; jumping back to the first step needs
        // GoFirstOnPlayFinished on and StayEndWhileOnPlayFinished off, and otherwise the band
        // stays on its last step.
        if (Setting.ShowEndOnPlayFinished)
        {
            LastPage.SetActive(true);
        }
        else if (!Setting.StayEndWhileOnPlayFinished && Setting.GoFirstOnPlayFinished)
        {
            playBand.FlashFirst();
        }
    }

    private IEnumerator WaitVisionInitFinished(Action onfinished)
    {
        // If the launcher has not run, a project with a single empty group is set as current
        // before loading.
        if(!ApplicationLauncher.HasRunLauncher)
        {
            ProjectManagerUtility.SetProject(
                new VisionProject()
                { Data = new VisionGroup[] { new VisionGroup() { ObservationPoint = new VirtualTransform(), Canvas = new VisionCanvas() } } });
        }

        LoadScene();
        
        // Polls once per frame until PlayerBuilder's callback, which fires on failure as well,
        // marks the build done.
        while (!buildSceneFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        playBand = new Band();
        for (int i = 0; i < ProjectManagerUtility.Current.Data.Length; i++)
        {
            // vts is declared inside the loop, so each step's lambda captures its own observation
            // point.
            VirtualTransform vts = ProjectManagerUtility.Current.Data[i].ObservationPoint;
            playBand.AddStep(() =>
            {
                CameraView.Singleton.FocusTo(vts, 1f);
            });
        }
        // The first point is focused at once, so the view starts there before any step runs.
        if(ProjectManagerUtility.Current.Data.Length > 0)
            CameraView.Singleton.FocusTo(ProjectManagerUtility.Current.Data[0].ObservationPoint, 1f);

        // Waits 0.85 s, a little less than the 1-second focus, before lifting the mask and
        // accepting input.
        yield return new WaitForSeconds(0.85f);

        InitialMask?.SetActive(false);

        readyToPlay = true;

        // Index 0 runs only the first step; any other index goes through ZoomIndex, which runs
        // every step passed on the way.
        if (StartIndex == 0)
        {
            playBand.FlashFirst();
        }
        else
        {
            playBand.ZoomIndex(StartIndex);
        }

        ///BGM
        VisionBGM bgm = null;

        HandleBGM(bgm);

        onfinished?.Invoke();
    }
    WaveOutEvent player;

    /// <summary>
    /// HandleBGM
    /// </summary>
    /// <param name="bGM"></param>
    private void HandleBGM(VisionBGM bGM)
    {
        // A missing object, source name or data skips background music entirely.
        if (bGM == null) { return; }

        if (string.IsNullOrEmpty(bGM.SourceName)) { return; }

        if (string.IsNullOrEmpty(bGM.B64Data)) { return; }

        player = new WaveOutEvent();

        // The audio bytes are decoded from the base64 text into a memory stream.
        var stream = NAudioUtility.GetWaveStream(new MemoryStream(Convert.FromBase64String(bGM.B64Data)));

        if (bGM.LoopPlay)
        {
            player.Init(new LoopStream(stream));
        }
        else
        {
            player.Init(stream);
        }

        // Volume is clamped to the 0..1 range.
        player.Volume = Mathf.Clamp01(bGM.Volume);

        // Playback runs on a thread-pool task that polls every 100 ms and calls Stop once the
        // state leaves Playing.
        Task.Run(() =>
        {
            player.Play();
            while (player.PlaybackState == PlaybackState.Playing)
            {
                Thread.Sleep(100);
            }
            player.Stop();

            Debug.Log("End play back ground audio");
        });
    }

    private void OnDestroy()
    {
        // Releases the audio output if background music was started.
        player?.Dispose();
    }
    public void LoadScene()
    {

        PlayerBuilder playerBuilder = new PlayerBuilder();

        // Settings load before the async restore begins, so Setting is in place for Update and the
        // end-of-play logic.
        LoadSceneSettings();

        // Completion sets buildSceneFinished whether or not the restore succeeded; only the log
        // level differs.
        playerBuilder.AsyncRestoreVisionProject(ProjectManagerUtility.Current,
            (bool finished, string exitlog) =>
            {

                if (!finished)
                {
                    Debug.LogError(exitlog);
                }
                else
                {
                    Debug.Log(exitlog);
                }
                ProcessDebuger.Close();
                buildSceneFinished = true;
            },
            (float process, string log) =>
            {
                ProcessDebuger.Log(process, log);
            });

        if (ProjectManagerUtility.Current.SkyBox != null)
        {
            //Setting skybox
            var skybox = GameObject.FindObjectOfType<Skybox>();
            if (skybox)
            {
                var info = ProjectManagerUtility.Current.SkyBox;
                if (!string.IsNullOrEmpty(info.AssetsBundleData))
                {
                    var bytes = Convert.FromBase64String(info.AssetsBundleData);
                    if (bytes != null)
                    {
                        // The first material in the bundle becomes the skybox; a bundle without
                        // materials leaves the skybox unchanged.
                        var bundle = AssetBundle.LoadFromMemory(bytes);
                        var mats = bundle?.LoadAllAssets<Material>();
                        if (mats != null && mats.Length > 0)
                        {
                            skybox.material = mats[0];
                        }
                    }
                    else
                    {

                        Debug.LogWarning("fsv file not contains data.01");
                    }
                }
                else
                {

                    Debug.LogWarning("fsv file not contains data.02");
                }
            }
            else
            {
                Debug.LogWarning("player not found skybox component.");
            }
        }
        {
            //Setting sunlight
            if (ProjectManagerUtility.Current.Sunlight is VisionLight info)
            {
                // Sunlight is applied only when it is a VisionLight, independently of the skybox
                // branch.
                VisionApp.Editor.SetSunlight(info);
            }
        }
    }

    private void LoadSceneSettings()
    {
        var p = ProjectManagerUtility.Current;

        // Without a project, a 3 s tip is shown and QuitPlay runs at 3.25 s, just after the tip
        // ends.
        if (p == null)
        {
            string err = string.Format("unable to initialize display setting cause 'project' is not ready.");
            Debug.LogError(err);
            VisionTipsText.ShowTip(err, 3f);
            CoroutineHelper.DoInLater(QuitPlay, 3.25f);
            return;
        }

        // StageTime is then clamped, so 0 becomes 0.1 and 10000 becomes 6000, and the auto-play
        // countdown starts from that value.
        Setting = p.DisplaySetting;

        //for shrink
        Setting.StageTime = Mathf.Clamp(Setting.StageTime, 0.1f, 6000);

        //for investin mode
        FrezzeTime = FrezzeTimeStep;

        // The bar colours are set only when the bar is shown; otherwise its object is deactivated.
        if (!Setting.ShowProgressBar)
        {
            Progress.gameObject.SetActive(false);
        }
        else
        {
            SliderBarg.color = Setting.ProgressBackColor;
            SliderFerg.color = Setting.ProgessColor;
        }
    }
}

/*
 * Runs the in-editor preview of the current project. When the panel becomes visible, it writes the
 * live canvases and their items into the project, copies the editor camera's look onto the
 * director camera, loads the display settings and builds a VisionStagePlayer. A one-second loading
 * animation then attaches the player's prepare and end callbacks and asks it to get ready; once
 * prepared, it starts playing and may jump to StartIndex. While the panel is on, Update drives the
 * progress bar, an eased camera zoom, and keyboard or mouse navigation. Closing or quitting shuts
 * the player down and hands control back to EditorSystem.
 */
using CalraRio.Unity;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using static Vision.Editor.VisionEditor;
using Vision.Manager;
using Vision.Module;

public class EditorPreview : EditorPanel<EditorPreview>
{
    #region Static

    /// <summary>
    /// Stage to jump to once the player is prepared. EditorSystem.PreviewCurrent sets it before the
    /// panel opens, and only values above zero cause a jump.
    /// </summary>
    static internal int StartIndex = 0;

    #endregion Static

    #region Attach

    [SerializeField]
    Camera MainCam;

    Camera cineme;

    [SerializeField]
    VisionCameraDirector director;

    [Header("Zoom buttons")]
    public Button zoomin;

    public Button zoomout, zoomreset;

    [Header("Player Function")]
    public Button PlayFirst;
    public Button PlayNext;
    public Text ProgressText;
    public Button PlayPrev, PlayLast, AutoPlay;
    public GameObject PlayLogo;
    public GameObject PauseLogo;

    [Header("Other")]
    public Button Drawsth;

    public Button ShowAbout, QuitPlayButtom;

    [Header("非主按钮类")]
    public AuthorAboutPanel AboutPanel;

    public GameObject LastPage;

    public GameObject InitialMask;

    public Slider Progress;

    [SerializeField]
    Image SliderFerg, SliderBarg;

    [SerializeField]
    CameraDisplayerBridge bridge;

    [Header("更新内容")]
    [SerializeField]
    private Button Exit;

    [SerializeField]
    private Button Replay;

    [SerializeField]
    private CustomLogoGuiPanel LogoDrawer;

    #endregion Attach

    #region React

    private VisionStagePlayer player;

    /// <summary>
    /// Reads and writes Setting.AutoPlay, so LoadSceneSettings must have loaded Setting first.
    /// </summary>
    public bool IsAutoPlay { get => Setting.AutoPlay; private set => Setting.AutoPlay = value; }

    /// <summary>
    /// One second more than the stage time. Because StageTime is clamped to at least 0.1, this is
    /// at least 1.1.
    /// </summary>
    private float FrezzeTimeStep { get => Setting.StageTime + 1; }

    #endregion React

    public VisionDisplaySetting Setting { get; private set; }

    private float FrezzeTime;

    /// <summary>
    /// Target for the progress slider, the fraction of stages reached. Update eases the slider
    /// toward it.
    /// </summary>
    private float destinate;

    private void Start()
    {
        SubscribeEvents();
        cineme = director.GetComponent<Camera>();
        QuitPlayButtom?.onClick.AddListener(QuitPlay);
        Exit.onClick.AddListener(QuitPlay);
        Replay.onClick.AddListener(Redisplay);

        OnVisibleChanged.AddListener(OnEditorPreviewVisibleChange);
    }

    /// <summary>
    /// Replays from the end page: after a 0.25 second delay the end page is hidden and the player
    /// starts again.
    /// </summary>
    private void Redisplay()
    {
        CoroutineHelper.DoInLater(() => {
            LastPage.SetActive(false);
            player.Play();
        }, 0.25f);
    }

    /// <summary>
    /// Baseline field of view, captured on show and clamped to 55..75. Zoom reset returns to it,
    /// and closing puts the camera back to it.
    /// </summary>
    private float cineFov;
    /// <summary>
    /// Field of view that the cine camera eases toward each frame. The zoom buttons change it, and
    /// ZoomReset sets it back to cineFov.
    /// </summary>
    private float DestCineFov;

    /// <summary>
    /// Per-frame driver that only runs while the panel is on. The progress slider and the field of
    /// view move 12.5% of the remaining gap each frame, so the easing speed follows the frame rate.
    /// </summary>
    private void Update()
    {
        if (!isOn) return;

        if (Progress)
        {
            Progress.maxValue = 1;
            Progress.minValue = 0;
            Progress.value = Mathf.Lerp(Progress.value, destinate, .125f);
        }

        //特例用户输入
        cineme.fieldOfView = Mathf.Lerp(cineme.fieldOfView, DestCineFov, .125f);
        if (player != null)
        {
            // Position is zero-based: with Position 2 and 10 stages, the text reads 3/10 and the
            // slider target is 0.3.
            ProgressText.text = string.Format("{0}/{1}", player.Position + 1, player.Reference.Data.Length);
            destinate = (player.Position + 1f) / (player.Reference.Data.Length);
        }
        if (player != null)
        {
            player.AutoPlay = IsAutoPlay;
        }
        if (CanQuitPlay())
        {
            QuitPlay();
        }

        // Next fires on Space, Right Arrow or a pending SetMoveNextDirty request. Zoom is reset
        // after moving forward but before moving back.
        if (CanGoNext()) 
        {
            PlayNextFrame();
            ZoomReset();
        }

        if (CanGoPreview())
        {
            ZoomReset();
            PlayPreview();
        }
    }

    static bool CanQuitPlay() => UserInputUtility.GetDown(KeyCode.Escape);

    private bool CanGoNext()
        => UserInputUtility.GetDown(KeyCode.Space) || UserInputUtility.GetDown(KeyCode.RightArrow) || CheckMoveNextDirty();

    /// <summary>
    /// Consumes the one-shot request from SetMoveNextDirty, so each request is seen by at most one
    /// Update.
    /// </summary>
    private bool CheckMoveNextDirty()
    {
        if (moveNextDirty) {
            moveNextDirty = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when mouse button v is released while the pointer's y is above 50. CanGoPreview uses it
    /// with button 1.
    /// </summary>
    bool DownOnScene(int v) => UserInputUtility.MousePositionv2.y > 50 && UserInputUtility.GetUp(v);

    /// <summary>
    /// Lets other code request a single advance, which the next Update picks up.
    /// </summary>
    public void SetMoveNextDirty() => moveNextDirty = true;

    bool moveNextDirty = false;

    private bool CanGoPreview()
        => UserInputUtility.GetDown(KeyCode.LeftArrow) || DownOnScene(1);

    private void OnEditorPreviewVisibleChange(bool arg0)
    {
        if (arg0)
        {
            OnShowEditorPreview();
            return;
        }
        OnCloseEditorPreview();
    }

    /// <summary>
    /// Undoes the preview: clears canvas colors, switches the display bridge off the cine camera
    /// and restores the baseline field of view before quitting the player.
    /// </summary>
    private void OnCloseEditorPreview()
    {
        ClearCanvasColors();
        bridge.SetCineCam(false);
        ZoomReset();
        cineme.fieldOfView = cineFov;
        player?.Quit();
        LastPage.SetActive(false);
    }

    static internal void ClearCanvasColors()
    {
        var _canvases = GameObject.FindObjectsOfType<MonoVisionCanvas>();
        foreach (var c in _canvases)
        {
            c.ClearColor();
        }
    }

    /// <summary>
    /// Order matters: the project is flushed from the editor before the player is built from it,
    /// and the camera is cloned before its field of view is read as the baseline.
    /// </summary>
    private void OnShowEditorPreview()
    {
        TinyFlushProject();
        DrawCanvasColors();
        CloneCameraProperties();
        cineFov = DestCineFov = cineme.fieldOfView;
        // Only the baseline is clamped; DestCineFov keeps the raw value. A camera at 40 therefore
        // starts at 40, and the first zoom reset eases it to 55.
        cineFov = Mathf.Clamp(cineFov, 55, 75);
        LoadSceneSettings(ProjectManagerUtility.Current);
        // With no project, LoadSceneSettings has already shown an error and scheduled QuitPlay, so
        // nothing more is set up.
        if (ProjectManagerUtility.Current == null) return;
        GenerateVisionStagePlayer();
        GenUserLogos();
        PlayLogo.SetActive(!IsAutoPlay);
        PauseLogo.SetActive(IsAutoPlay);
        bridge.SetCineCam(true);
        LastPage.SetActive(false);
        // The player is only told to get ready after this animation ends.
        StartCoroutine(OneSecondCheatingAnimation());
    }

    private void GenUserLogos()
    {
        LogoDrawer.Regen();
    }

    private void GenerateVisionStagePlayer()
    {
        player = new VisionStagePlayer(ProjectManagerUtility.Current, director);
    }

    static internal void DrawCanvasColors()
    {
        var _canvases = GameObject.FindObjectsOfType<MonoVisionCanvas>();
        foreach (var c in _canvases)
        {
            c.DrawColor();
        }
    }

    /// <summary>
    /// Writes the live editor state into the current project, then serializes the project to JSON
    /// on a background task and saves it as a backup file under .fsv~.
    /// </summary>
    internal static void TinyFlushCurrentProject()
    {
        try
        {
            instance?.TinyFlushProject();
            // This work runs off the main thread, so the surrounding try/catch covers the
            // synchronous flush and starting the task, not the serialization or the write.
            Task.Run(() => {
                var json = JsonMapper.ToJson(ProjectManagerUtility.Current);
                File.WriteAllText(".fsv~/____config.bak", json);
            });
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    internal static void TinyFlush()
    {
        instance?.TinyFlushProject();
    }

    /// <summary>
    /// Rebuilds project.Data from scratch, with one VisionGroup per active canvas holding that
    /// canvas's texts, images and shapes. Each item is flushed first so its data object is current.
    /// </summary>
    private void TinyFlushProject()
    {
        var project = ProjectManagerUtility.Current;

        if (project == null)
        {
            project = new VisionProject();
        }
        var canvases = VisionApp.Editor.Data.CanvasDataActives;
        // Sorts the editor's own active-canvas list in place, so the groups follow display order.
        // With three canvases, the groups get Index 1, 2 and 3.
        canvases.Sort(new SortMonoVisionCanvasByDisplayIndex());
        List<MonoVisionCanvas> _canvases = canvases;

        var v = new VisionGroup[_canvases.Count];
        for (int i = 0; i < v.Length; i++)
        {
            var item = _canvases[i];
            item.Flush();
            v[i] = new VisionGroup
            {
                Canvas = item.GetCanvasItem(),
                Images = new List<VisionImage>(),
                Texts = new List<VisionText>(),
                Shapes = new List<VisionShape>(),
                Index = i + 1,
                ObservationPoint = item.GetObservationPoint()
            };
            var txts = item.GetComponentsInChildren<MonoVisionText>();
            var imgs = item.GetComponentsInChildren<MonoVisionImage>();
            var shps = item.GetComponentsInChildren<MonoVisionSVG>();
            // Children are added type by type, texts first, then images, then shapes, not in
            // hierarchy order.
            for (int j = 0; j < txts.Length; j++)
            {
                txts[j].Flush();
                v[i].Add(txts[j].Text);
            }
            for (int j = 0; j < imgs.Length; j++)
            {
                imgs[j].Flush();
                v[i].Add(imgs[j].Image);
            }
            for (int j = 0; j < shps.Length; j++)
            {
                shps[j].Flush();
                v[i].Add(shps[j].Shape);
            }
        }
        project.Data = v;
        //update viewInfo
        if (project.EditorModule == null)
            project.EditorModule = new VisionModuleEditor();
        if (project.EditorModule.viewInfo == null)
            project.EditorModule.viewInfo = new ViewInfo();
        var info = project.EditorModule.viewInfo;
        info.CameraPosition = GetMainCameraTransform.Get();
        // Assigning info back keeps the camera position whether ViewInfo is a class or a struct.
        project.EditorModule.viewInfo = info;

        VisionApp.AnimationEditor.Flush();
    }

    /// <summary>
    /// Fake one-second loading progress, where x is the elapsed fraction. At 0.5 s the mask shows
    /// the first message and 50%, past 0.75 s the second message, and past 0.9 s the third.
    /// Afterwards it hides the mask and sets both callbacks before GetReady, so they are in place
    /// when the player reports back.
    /// </summary>
    IEnumerator OneSecondCheatingAnimation()
    {
        var time = Time.time + 1;
        while (time > Time.time)
        {
            var x = 1 - (time - Time.time);
            x = Mathf.Clamp01(x);
            if (x > 0.9f)
            {
                EditorLoadingMask.SetText("即将完成", true);
            }
            else if (x > 0.75f)
            {
                EditorLoadingMask.SetText("正在进行最后的操作", true);
            }
            else
            {
                EditorLoadingMask.SetText("正在准备预览,请稍后", true);
            }

            EditorLoadingMask.SetProgress(x);
            yield return new WaitForEndOfFrame();
        }
        EditorLoadingMask.Hide();

        player.OnPrepared = PlayerPrepared;
        player.OnEndPlay = EndPlayerPlay;
        player.GetReady();
    }

    /// <summary>
    /// Handles the end of playback in a fixed priority: returning to the first stage beats staying
    /// on the last, which beats showing the end page. With none of the three set, nothing happens.
    /// </summary>
    void EndPlayerPlay()
    {
        if (Setting.GoFirstOnPlayFinished)
        {
            player.Jump(0);
            return;
        }

        if (Setting.StayEndWhileOnPlayFinished)
        {
            return;
        }

        if (Setting.ShowEndOnPlayFinished)
        {
            LastPage.SetActive(true);
            return;
        }
    }

    /// <summary>
    /// Starts playback with the current auto-play choice, jumps to StartIndex if one was requested,
    /// and removes the initial mask.
    /// </summary>
    private void PlayerPrepared()
    {
        player.AutoPlay = IsAutoPlay;
        player.Play();
        if (StartIndex > 0) player.Jump(StartIndex);
        Debug.Log("Play");
        InitialMask.SetActive(false);
    }

    /// <summary>
    /// Makes the cine camera clear like the editor camera. The skybox material is copied only in
    /// skybox mode, and only when the editor camera has its own Skybox component.
    /// </summary>
    private void CloneCameraProperties()
    {
        cineme.clearFlags = MainCam.clearFlags;
        cineme.backgroundColor = MainCam.backgroundColor;
        if (cineme.clearFlags == CameraClearFlags.Skybox)
        {
            Skybox _skybox = MainCam.GetComponent<Skybox>();
            if (_skybox)
            {
                cineme.RawComponent<Skybox>().material = _skybox.material;
            }
        }
    }

    /// <summary>
    /// Shuts the player down, returns to the editor and resets the overlay. Setting player to null
    /// stops Update from reading it until the next show creates a new one.
    /// </summary>
    private void QuitPlay()
    {
        player?.Quit();
        EditorSystem.QuitPreview();
        this.InitialMask.SetActive(true);
        this.LogoDrawer.Clear();

        SelectionRectangle.singleton.SetOff();
        player = null;
    }

    /// <summary>
    /// Wires the toolbar buttons. The zoom-reset listeners are added after the navigation ones, so
    /// each navigation click resets zoom after it moves.
    /// </summary>
    private void SubscribeEvents()
    {
        zoomin.onClick.AddListener(Zoomin);
        zoomout.onClick.AddListener(Zoomout);
        zoomreset.onClick.AddListener(ZoomReset);
        PlayFirst.onClick.AddListener(PlayFirstFrame);
        PlayNext.onClick.AddListener(PlayNextFrame);
        PlayPrev.onClick.AddListener(PlayPreview);
        PlayLast.onClick.AddListener(PlayLastFrame);

        ShowAbout.onClick.AddListener(() => {
            if (AboutPanel.IsOn)
            {
                AboutPanel.SetOff();
            }
            else
            {
                AboutPanel.SetOn();
            }
        });
        AutoPlay.onClick.AddListener(AutoPlayClicked);

        PlayNext.onClick.AddListener(ZoomReset);
        PlayLast.onClick.AddListener(ZoomReset);
        PlayPrev.onClick.AddListener(ZoomReset);
        PlayFirst.onClick.AddListener(ZoomReset);
        AutoPlay.onClick.AddListener(ZoomReset);
    }

    /// <summary>
    /// Manual jumps and steps always turn auto-play off.
    /// </summary>
    private void PlayFirstFrame()
    {
        player.Jump(0);
        IsAutoPlay = false;
    }

    private void PlayLastFrame()
    {
        // The last stage is at Length - 1; for 10 stages that is index 9.
        player.Jump(player.Reference.Data.Length - 1);
        IsAutoPlay = false;
    }

    /// <summary>
    /// Debounce shared by next and previous: a move at time 5.00 blocks further moves until 5.10.
    /// </summary>
    float lockTime;

    private void PlayNextFrame()
    {
        if (lockTime > Time.time) return;
        lockTime = Time.time + 0.1f;
        player.MoveNext();
        IsAutoPlay = false;
    }

    private void PlayPreview()
    {
        if (lockTime > Time.time) return;
        lockTime = Time.time + 0.1f;
        player.MoveReverse();
        IsAutoPlay = false;
    }

    private void ZoomReset()
    {
        DestCineFov = cineFov;
    }

    /// <summary>
    /// Each zoom step scales the target by 0.85 and keeps it within 5..115. From 60, zooming out
    /// gives about 70.6 and zooming in gives 51.
    /// </summary>
    private void Zoomout()
    {
        DestCineFov /= 0.85f;
        DestCineFov = Mathf.Clamp(DestCineFov, 5, 115);
    }

    private void Zoomin()
    {
        DestCineFov *= 0.85f;
        DestCineFov = Mathf.Clamp(DestCineFov, 5, 115);
    }

    private void OnEndNextPlay()
    {
        if (Setting.ShowEndOnPlayFinished)
        {
            LastPage.SetActive(true);
        }
        else
        {
            if (!Setting.StayEndWhileOnPlayFinished)
            {
                if (Setting.GoFirstOnPlayFinished)
                {
                    player.Jump(0);
                }
            }
        }
    }

    /// <summary>
    /// Toggles auto-play, restarts FrezzeTime at StageTime + 1 and swaps the play and pause icons
    /// to match.
    /// </summary>
    private void AutoPlayClicked()
    {
        IsAutoPlay = !IsAutoPlay;
        FrezzeTime = FrezzeTimeStep;
        PlayLogo.SetActive(!IsAutoPlay);
        PauseLogo.SetActive(IsAutoPlay);
    }

    /// <summary>
    /// Loads the preview's display setting from the project and applies its progress bar options. A
    /// missing project shows an error tip for three seconds and quits the preview after 3.25 s.
    /// </summary>
    private void LoadSceneSettings(Vision.Module.VisionProject project)
    {
        if (project == null)
        {
            var s = $"unable to initialize display setting cause 'project' is not ready.";
            Debug.LogError(s);
            VisionTipsText.ShowTip(s, 3f, 0.25f);
            CoroutineHelper.DoInLater(() => {
                QuitPlay();
            }, 3.25f);
            return;
        }

        Setting = project.DisplaySetting.SerializeClone();

        // StageTime is held to 0.1..6000; a stored 0 becomes 0.1, giving a FrezzeTimeStep of 1.1.
        Setting.StageTime = Mathf.Clamp(Setting.StageTime, 0.1f, 6000);

        FrezzeTime = FrezzeTimeStep;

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

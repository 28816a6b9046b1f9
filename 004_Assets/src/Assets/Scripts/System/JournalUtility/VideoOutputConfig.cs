/*
 * Export window for video output. It keeps the target path, starts a render through
 * VideoOutputBase, shows combined progress and moves the finished file into place. Start stores
 * the instance in the static singleton that the static accessors read, so those accessors only
 * work between Start and OnDestroy. Output creates a fresh shared AudioMixer and passes
 * OnRenderFinished as the callback; while a render runs, Update blends the stage values into one
 * bar. Path edits from the input field and the save dialog all go through CheckOutputDirectory.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CalraRio;
using CalraRio.Unity;
using CalraRio.Unity.Common;
using CalraRio.Win32;
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class VideoOutputConfig : OutputConfigWindow
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy; only isInVideoCapture checks it for null.
    /// </summary>
    static VideoOutputConfig singleton;

    [SerializeField]
    VideoOutputFramerateConfig FrameRate;
    [SerializeField]
    VideoOutputResolutionConfig Resolution;
    [SerializeField]
    InputField UrlInputField;
    [SerializeField]
    UnityEngine.UI.Button Browser;
    [SerializeField]
    UnityEngine.UI.Button Open;
    [SerializeField]
    VideoOutputBase VideoRenderer;

    /// <summary>
    /// True from Output until OnRenderFinished; Update only shows progress while it is set.
    /// </summary>
    bool IsRenering;
    bool IsWaterMarkFinished;

    internal static bool isInVideoCapture
    {
        get
        {
            return singleton != null && singleton.IsRenering;
        }
    }

    internal static float RendererTimeScale
    {
        get
        {
            return singleton.VideoRenderer.RendererTimeScale;
        }
    }
    internal static bool isCameraRendering
    {
        get
        {
            return singleton.VideoRenderer.CaptureCapturing;
        }
    }
    

    /// <summary>
    /// Re-entry guard: a path check that arrives while another is running is ignored.
    /// </summary>
    bool lockInputFieldEvent;

    /// <summary>
    /// Replaced on every Output; VideoOutputBase.MixingAudioNew reads it during the audio stage.
    /// </summary>
    public static AudioMixer AudioMixer;


    /// <summary>
    /// Full path of the target mp4; because it is static, it outlives any single window instance.
    /// </summary>
    private static string videoOutputDirection { get; set; }
    public override string OutputPath
    {
        get
        {
            return videoOutputDirection;
        }
    }

    internal static float GetCurrentRecorderTime()
    {
        return singleton.VideoRenderer.EncodedSeconds;
    }

    private void Start()
    {
        singleton = this;
        InitProperties();
        RegisterEvent();
    }


    private void Update()
    {
        if (IsRenering)
        {
            // Weights are 45% rendering, 10% audio and 45% ffmpeg. Half-rendered gives 0.225;
            // rendered with audio done gives 0.55; ffmpeg at half gives 0.775.
            float process = Mathf.Clamp01(VideoRenderer.RenderedRate * .45f) + VideoOutputBase.FFAP * .1f + VideoOutputBase.FFVP * .45f;
            process = Mathf.Clamp01(process);
            string log = GetLog(process);
            VisionVideoOutputProgressBar.UpdateValue(process, GetValueType(process));
            VisionVideoOutputProgressBar.SetString(log);
        }
    }

    private void OnDestroy()
    {
        singleton = null;
    }

    /// <summary>
    /// Thresholds follow the weights in Update: above .55 is the ffmpeg stage, above .45 is the
    /// audio stage.
    /// </summary>
    string GetValueType(float v)
    {
        if (v > .55f)
            return "视频合成:";
        else if (v > .45d)
            return "音频合成中:";
        return "视频渲染中";
    }

    /// <summary>
    /// Checked from the highest threshold down, so the first match wins; anything at or below 0.9
    /// gets the generic message.
    /// </summary>
    string GetLog(float process)
    {
        if (process > 0.975f)
            return "视频压缩中，可能需要几分钟，请稍后";

        if (process > 0.97f)
            return "正在合成视频，即将完成";

        if (process > 0.9f)
            return "正在进行最后的处理，请稍后";
        return $"视频渲染中，请稍后...";
    }

    /// <summary>
    /// 99% comes from rendering and the last 1% from the finished flag.
    /// </summary>
    float GetProcess()
    {
        return Mathf.Clamp01(VideoRenderer.RenderedRate) * .99f
            + (IsWaterMarkFinished ? .01f : 0f);
    }


    /// <summary>
    /// The mixer must exist before StartRenderer because the audio stage reads it later. The
    /// resolution is passed as y, x to match the renderer's height-then-width parameters.
    /// </summary>
    public override void Output()
    {
        IsRenering = true;
        IsWaterMarkFinished = false;
        PreMaskScreen();
        Vector2Int resolution = Resolution.GetResolution();
        float fps = FrameRate.Fps;
        AudioMixer = new AudioMixer();
        EditorPreview.TinyFlush();
        VideoRenderer.StartRenderer(Vision.Manager.ProjectManagerUtility.Current, resolution.y, resolution.x, fps, OnRenderFinished);
    }

    /// <summary>
    /// On success, creates the folder if needed, deletes any existing target so the move can
    /// succeed, moves the file, and opens Explorer after one second. On failure it shows arg2. Any
    /// exception is logged and its first line is shown. The state reset below runs in every case.
    /// </summary>
    private void OnRenderFinished(bool arg1, string arg2)
    {
        try
        {
            VideoRenderer.gameObject.SetActive(false);
            if (arg1)
            {
                var outputPath = new FileInfo(videoOutputDirection);
                if (!outputPath.Directory.Exists)
                    outputPath.Directory.Create();
                if (File.Exists(videoOutputDirection))
                {
                    File.Delete(videoOutputDirection);
                }
                File.Move(arg2, videoOutputDirection);
                CoroutineHelper.DoInLater(() => Windows.OpenInExplorer(outputPath.FullName), 1f);
            }
            else
            {
                MessageBox.ShowTopMost($"出于一些原因，视频输出错误：{arg2}", "无法输出视频。");
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            MessageBox.ShowTopMost(ex.ToString().Split('\n')[0], "发生了错误");
        }
        IsWaterMarkFinished = true;
        IsRenering = false;
        MonoVisionCanvasVisible.RedisplayAllCanvas();//系统修改后遗症：必须让其他地方主动重新显示画布。
        VisionVideoOutputProgressBar.SetOff();

        CoroutineHelper.DoInLater(VisionProgressBar.Hide, 2);
        Debug.Log("Video output finished.");
    }

    private void InitProperties()
    {
        try
        {
            // The default target is a fixed file name on the Desktop; if building it throws, a
            // hard-coded path is used. Either way it is then checked like user input.
            videoOutputDirection = new FileInfo(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName + "\\演示文稿.mp4").FullName;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            videoOutputDirection = "C:\\User\\Admin\\Desktop\\demo.mp4";
        }
        CheckOutputDirectory(videoOutputDirection);
    }

    private void RegisterEvent()
    {
        UrlInputField.onEndEdit.AddListener(CheckOutputDirectory);
        Browser.onClick.AddListener(OnBrowserFileClick);
        Open.onClick.AddListener(OpenFileClick);
    }

    /// <summary>
    /// Opens the file in its default application if it exists; otherwise Explorer is pointed at the
    /// path.
    /// </summary>
    private void OpenFileClick()
    {
        if (File.Exists(videoOutputDirection))
            Application.OpenURL(videoOutputDirection);
        else
            Windows.OpenInExplorer(videoOutputDirection);
    }

    private void OnBrowserFileClick()
    {
        FileBrowser.SaveFileAsync("视频文件|*.mp4", CheckOutputDirectory);
    }

    private void CheckOutputDirectory(string arg0)
    {
        if (lockInputFieldEvent)
            return;
        lockInputFieldEvent = true;
        // Strips the characters < > | " * ? so that "a*b.mp4" becomes "ab.mp4"; a blank result
        // restores the current path.
        arg0 = Regex.Replace(arg0 ?? string.Empty, string.Format("[{0}]", @"<>|" + '"' + "*?"), string.Empty);
        if (string.IsNullOrWhiteSpace(arg0))
        {
            UrlInputField.text = OutputPath;
            lockInputFieldEvent = false;
            return;
        }
        FileInfo finfo = null;
        try
        {
            finfo = new FileInfo(arg0);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
        // Paths that FileInfo rejects or that have no directory leave the current target
        // unchanged.
        if (finfo == null || finfo.Directory == null)
        {
            UrlInputField.text = OutputPath;
            lockInputFieldEvent = false;
            return;
        }
        // A missing folder is only created if the user agrees; refusing, or a failed creation,
        // keeps the previous path.
        if (!finfo.Directory.Exists)
        {
            var a = MessageBox.ShowTopMost("输出文件夹不存在，是否创建文件夹？", "提示", DefaultButtons.NoButton2);
            if (a == DialogResult.Yes)
            {
                try
                {
                    finfo.Directory.Create();
                }
                catch (Exception ex)
                {
                    MessageBox.ShowTopMost(ex.ToString().Split('\n')[0], "发生了错误");
                    UrlInputField.text = OutputPath;
                    lockInputFieldEvent = false;
                    return;
                }
            }
            else
            {
                UrlInputField.text = OutputPath;
                lockInputFieldEvent = false;
                return;
            }

        }
        videoOutputDirection = finfo.FullName;
        // Only the exact endings ".mp4" and ".MP4" are accepted, so "clip.Mp4" becomes
        // "clip.Mp4.mp4".
        if (!videoOutputDirection.EndsWith(".mp4") && !videoOutputDirection.EndsWith(".MP4"))
            videoOutputDirection = videoOutputDirection + ".mp4";

        UrlInputField.text = OutputPath;
        lockInputFieldEvent = false;
    }

    private void PreMaskScreen()
    {
        VisionVideoOutputProgressBar.ResetProgress();
        VisionVideoOutputProgressBar.SetOn();
    }
}

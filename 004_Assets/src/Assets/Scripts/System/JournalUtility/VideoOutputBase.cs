/*
 * Runs an offline video export in a fixed sequence. First it records the project's playback
 * through an AVPro capture component, then it calls external tools to mix background music and
 * post-process the recording. StartRenderer sets the capture size and frame rate, then starts the
 * RunRenderer coroutine, which runs capture setup, fade, playback, stop, audio mix and video mix
 * one after another before passing the final file path to the completion callback. Progress is
 * published through the static FFAP and FFVP values and the capture-derived properties, which the
 * export window polls every frame. The game object is switched off on Start and switched back on
 * only for a render.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CalraRio.Unity;
using CalraRio.Unity.Common;
using LitJson;
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Task = System.Threading.Tasks.Task;

public class VideoOutputBase : MonoBehaviour
{

    [SerializeField]
    CaptureBase capturer;
    [SerializeField]
    Camera MainCam;
    [SerializeField]
    Camera cineme;
    [SerializeField]
    Image RendererMask;
    [SerializeField]
    VisionCameraDirector director;
    /// <summary>
    /// Set by StartRenderer; FadeIn and PathFaker read it, so they must run after StartRenderer.
    /// </summary>
    Vision.Module.VisionProject project;
    [Header("追加内容")]
    [SerializeField]
    CustomLogoGuiPanel LogoDrawer;

    struct VideoOutputProcessing
    {
        public float p_rendering;
        public float p_audioMixing;
        public float p_videoMixing;
        public float p_copying;
    }

    public float EncodedFrames
    {
        get { return (float)capturer.NumEncodedFrames; }
    }
    public float EncodedSeconds
    {
        get { return (float)capturer.TotalEncodedSeconds; }
    }
    /// <summary>
    /// Uses the numeric value of the configured frame-rate enum as frames per second.
    /// </summary>
    public float FrameRate
    {
        get { return (int)capturer._frameRate; }
    }
    /// <summary>
    /// In real-time capture the encoder's own seconds are used; otherwise frames are divided by the
    /// rate, e.g. 720 frames at 24 fps gives 30 s.
    /// </summary>
    public float RenderedSeconds
    {
        get
        {
            if (capturer._isRealTime)
                return EncodedSeconds;
            return EncodedFrames / FrameRate;
        }
    }
    /// <summary>
    /// Ratio of the measured capture FPS to the target rate; 12 measured against 24 gives 0.5.
    /// </summary>
    public float RendererTimeScale
    {
        get { return capturer.FPS / (int)capturer._frameRate; }
    }
    /// <summary>
    /// Fraction of expected frames captured, e.g. 150 of 10 s × 30 fps = 0.5. MaxSeconds is -1
    /// until playback is prepared, so the result is negative or zero until then, and the window
    /// clamps it to 0.
    /// </summary>
    public float RenderedRate
    {
        get { return capturer.FramesTotal / (MaxSeconds * (int)capturer._frameRate); }
    }
    /// <summary>
    /// Expected frame count with a floor of 10: 2 s at 24 fps gives 48, while 0.25 s (6) or the
    /// initial -1 s gives 10.
    /// </summary>
    public float FinalFrame
    {
        get { var a = MaxSeconds * (int)capturer._frameRate;
            return a > 10?a :10;
        }
    }
    public bool CaptureCapturing => capturer.IsCapturing();

    /// <summary>
    /// Path passed to the completion callback; VideoMixing sets it to either the processed file or
    /// the raw capture.
    /// </summary>
    string rendererFileName { get; set; } = string.Empty;
    /// <summary>
    /// Stays -1 until PathFaker's prepared callback stores the project length.
    /// </summary>
    public float MaxSeconds { get; private set; } = -1;

    /// <summary>
    /// Progress of the ffmpeg pass from 0 to 1; StartRenderer resets it and VideoMixing sets it to
    /// 1 when ffmpeg exits.
    /// </summary>
    public static float FFVP { get; private set; } = 0;
    /// <summary>
    /// Becomes 1 when VideoMixing starts, which tells the window that audio mixing is done.
    /// </summary>
    public static float FFAP { get; private set; } = 0;

    /// <summary>
    /// Relative tool paths are resolved against the process working directory through
    /// FileInfo.FullName.
    /// </summary>
    internal static string videotools = "Managed/ffmpeg.exe";
    internal static string audiotools = "Managed/MixingAudio.exe";
    internal static string audioCfg = "Temp\\audiocfg";
    internal static string audioTempName = "audio.tmx";
    internal static string videoMixtools = "Managed/MuxingVideo.exe";

    internal static string watermarkStmp = "Managed/CalraRio.pwm.dll";

    internal static string audioConfig = "Temp/audio.cfg";
    /// <summary>
    /// Hides the mask and disables the renderer until StartRenderer switches it on.
    /// </summary>
    private void Start()
    {
        RendererMask.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Capture settings must be assigned before PrepareCapture. Note that height comes before width
    /// in the parameter list. The object is activated before StartCoroutine because Unity cannot
    /// start a coroutine on an inactive object.
    /// </summary>
    internal void StartRenderer(Vision.Module.VisionProject p, int height, int width, float fps,Action<bool, string> onfinished)
    {
        FFVP = FFAP = 0;
        gameObject.SetActive(true);
        project = p;
        // Rates without a matching enum value fall back to 24 fps in GetFrameRateFromConfig.
        capturer._frameRate = GetFrameRateFromConfig(fps);
        capturer._renderResolution = CaptureBase.Resolution.Custom;
        capturer._renderSize = new Vector2(width, height);
        capturer.PrepareCapture();
        LogoDrawer.Regen();
        // Chains logo cleanup after the caller's handler, and the coroutine receives this combined
        // delegate.
        onfinished += (b, s) => { LogoDrawer.Clear(); };
        StartCoroutine(RunRenderer(onfinished));
    }
    /// <summary>
    /// Each step yields until the previous one is complete. The audio mix is given
    /// TotalEncodedSeconds so the music length matches the recording. The callback always receives
    /// true; if post-processing fails, the raw capture path is reported instead.
    /// </summary>
    IEnumerator RunRenderer(Action<bool, string> onfinished)
    {
        EditorPreview.DrawCanvasColors();
        yield return InitializeCapture();
        yield return FadeIn();
        yield return PathFaker();
        yield return EndCapture();
        yield return MixingAudioNew((float)capturer.TotalEncodedSeconds);
        yield return VideoMixing();
        onfinished(true, rendererFileName);
        EditorPreview.ClearCanvasColors();
    }

    /// <summary>
    /// Builds ffmpeg arguments, writes the output next to the capture with a ".rn" suffix, and
    /// reports progress from ffmpeg's stderr.
    /// </summary>
    IEnumerator VideoMixing()
    {
        FFAP = 1;
        if (File.Exists(videotools))
        {
            FileInfo finfo = new FileInfo(videotools);
            ProcessStartInfo process = new ProcessStartInfo();
            process.FileName = finfo.FullName;
            int threadsCount = 5;
            string videoinput = capturer.LastFilePath;
            string watermarkfile = new FileInfo(watermarkStmp).FullName;
            string videooutput = videoinput + ".rn";

            // Removes any earlier output so that the size check below only sees a file written by
            // this run.
            if (File.Exists(videooutput))
            {
                File.Delete(videooutput);
            }

            bool hasUserLogo = false;
            string combineFile = string.Empty;
            yield return TestWaterMark((s, b) =>
            {
                hasUserLogo = b;
                combineFile = string.Empty;
            });

            string ffmpegArgs = string.Empty;
            // With background music, the mixed Temp\mxaudio.wav is added as a second input and
            // padded with apad; -shortest then ends the output with the video.
            if (BackgroundMusicLoadable(out var bgm))
            {
                var tempAudio = new FileInfo(@"Temp\mxaudio.wav").FullName;

                // When AccessRightNowindow returns false, the watermark image is also overlaid at
                // 10,10.
                if (!VisionApp.AccessRightNowindow("1,2,3"))
                    ffmpegArgs = $"-i \"{videoinput}\" -i \"{tempAudio}\" -filter_complex \" [1:0] apad \" -i \"{watermarkfile}\"  -filter_complex \"overlay=10:10\" -shortest -f mp4 \"{videooutput}\"";
                else
                    ffmpegArgs = $"-i \"{videoinput}\" -i \"{tempAudio}\" -filter_complex \" [1:0] apad \" -shortest -f mp4 \"{videooutput}\"";
            }
            else
            {
                // The default overlays the watermark; it is replaced by a plain libx264 yuv420p
                // re-encode when the access check passes.
                ffmpegArgs = $"-threads {threadsCount} -i \"{videoinput}\" -i \"{watermarkfile}\" -filter_complex \"overlay=10:10\" -f mp4 -threads {threadsCount} \"{videooutput}\"";

                if (VisionApp.AccessRightNowindow("1,2,3"))
                {
                    ffmpegArgs = $"-threads {threadsCount} -i \"{videoinput}\" -pix_fmt yuv420p -c:v libx264 -f mp4 -threads {threadsCount} \"{videooutput}\"";
                }
            }
            process.Arguments = ffmpegArgs;
            process.UseShellExecute = false;
            process.CreateNoWindow = true;
            process.RedirectStandardError = true;
            string ffmpeglog = string.Empty;

            // A background task keeps only the latest stderr line in ffmpeglog, and the loop below
            // parses it once per frame.
            Process p = Process.Start(process);
            Task.Run(() =>
            {
                while (!p.HasExited)
                {
                    ffmpeglog = p.StandardError.ReadLine();
                }
            });
            // Progress is the number between "frame=" and "fps=" divided by the encoded frame
            // count, e.g. frame=1350 of 2700 gives 0.5.
            uint encoded = capturer.NumEncodedFrames;
            string complexkey = string.Empty;
            while (!p.HasExited)
            {
                //frame= 1350 fps=165 q=-1.0 Lsize=  129180kB time=00:00:56.37 bitrate=18765.0kbits/s speed=6.92x  
                if (!string.IsNullOrEmpty(ffmpeglog) && int.TryParse(ffmpeglog.Between("frame=", "fps=").Trim(), out int frame))
                {
                    FFVP = (float)frame / (float)encoded;
                }
                yield return new WaitForEndOfFrame();
            }
            FFVP = 1;
            Debug.Log("P finished");

            // Success needs an output longer than 10 bytes; the raw capture is then deleted and
            // the processed file is reported.
            if (File.Exists(videooutput) && new FileInfo(videooutput).Length > 10)
            {
                rendererFileName = videooutput;
                if (File.Exists(capturer.LastFilePath))
                {
                    File.Delete(capturer.LastFilePath);
                }
            }
            else
            {
                Debug.LogWarning("Video optmizing fail. -03");
                // On failure the raw capture is reported as is, and a copy with ".new.mp4"
                // appended is written in the background.
                rendererFileName = capturer.LastFilePath;
                Task.Run(() =>
                {
                    File.Copy(rendererFileName, rendererFileName + ".new.mp4", true);
                });
            }
        }
        else
        {
            Debug.LogWarning("Missing video optmize tools. -01");
            // Without ffmpeg the capture file is reported unchanged.
            rendererFileName = capturer.LastFilePath;
        }
        yield return null;
    }

    /// <summary>
    /// Scans .fsv~ for *.vlf logo files. With none, it reports (empty, false) at once. Otherwise it
    /// draws every logo onto a transparent bitmap the size of the render, yielding one frame per
    /// logo, saves a PNG with a random 16-character name in the Templates folder, and reports
    /// (path, true). A logo that fails to load is logged and skipped.
    /// </summary>
    IEnumerator TestWaterMark(Action<string, bool> res)
    {
        var WLPF = Directory.GetFiles(".fsv~/", "*.vlf");
        if (WLPF.Length == 0)
        {
            res?.Invoke(string.Empty, false);
            yield break;
        }
        LoadingBlock.SetOn("合成用户水印中");
        Vector2 renderSize = capturer._renderSize;
        System.Drawing.Bitmap img = new System.Drawing.Bitmap((int)renderSize.x, (int)renderSize.y);
        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(img))
        {
            foreach (var item in WLPF)
            {
                try
                {
                    var lf = CustomLogo.FromFile(item);
                    MemoryStream ms = new MemoryStream(lf.logoData);
                    ms.Position = 0;
                    var point = GetPosition(renderSize, lf);
                    var limg = System.Drawing.Image.FromStream(ms);
                    g.DrawImage(limg, point.x, point.y, limg.Width, limg.Height);
                    g.Flush();
                }
                catch
                {
                    Debug.LogError("Unable load image.");
                }
                yield return new WaitForEndOfFrame();
            }
        }
        string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Templates) + "\\" + UidGenerator.GetRamString(16) + ".png";
        img.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
        img.Dispose();

        res?.Invoke(fileName, true);
    }

    /// <summary>
    /// Returns 10,10 whatever the render size or logo.
    /// </summary>
    private Vector2Int GetPosition(Vector2 renderSize, CustomLogo lf)
    {
        return new Vector2Int(10, 10);
    }

    /// <summary>
    /// Returns true only when .fsv~/____bgm exists, parses as JSON into a non-null object, and
    /// names an audio file that exists; parse errors are swallowed and give false.
    /// </summary>
    private bool BackgroundMusicLoadable(out VisionBackgroundMusic bgm)
    {
        bgm = null;
        if (!File.Exists(".fsv~/____bgm"))
            return false;
        string f = File.ReadAllText(".fsv~/____bgm");

        try
        {
            bgm = JsonMapper.ToObject<VisionBackgroundMusic>(f);
        }
        catch { }

        if (bgm == null)
            return false;
        return File.Exists(bgm.fileName);
    }

    /// <summary>
    /// Fills the shared mixer created by VideoOutputConfig.Output. The music is copied into Temp
    /// under the random name used in its mix option. If the mixer stays empty, the external tool is
    /// not run.
    /// </summary>
    internal IEnumerator MixingAudioNew(float length)
    {
        yield return null;
        var mixer = VideoOutputConfig.AudioMixer;
        yield return mixer.Prepare();
        if (BackgroundMusicLoadable(out var bgm))
        {
            string randomName = $"{UidGenerator.GetRamString(16)}.tmp";
            mixer.Add(AudioMixer.GetPureMixOption(bgm,  randomName, length));

            string fileName = Path.Combine("Temp", randomName);

            File.Copy(bgm.fileName, fileName, true);
        }

        if (mixer.Count == 0)
            yield break;
        var command = new AudioMixCommand();
        print($"mixer.Count:{mixer.Count}");
        yield return StartMixingAudio(command.ToString(), mixer.ToString());
    }

    /// <summary>
    /// Mixes one track with a single config line, e.g. length 12.5, volume 1.4 clamped to 1, and
    /// loop -1 when looping or 0 otherwise; the tool writes Temp\mxaudio.wav.
    /// </summary>
    internal IEnumerator MixingAudio(float length)
    {
        yield return null;


        if (!BackgroundMusicLoadable(out var bgm))
            yield break;
        string randomName = UidGenerator.GetRamString(16) + ".tmp";

        string commonfig = "url=app-storage:/{0}|start_time=0.0000|end_time={1}|offset=0|duration=-1|fade_in=1|fade_out=1|volume={2}|speed=1|loop={3};";

        commonfig = string.Format(commonfig, randomName, length, Mathf.Clamp01(bgm.Volume), bgm.LoopPlay ? -1 : 0);

        string command = @"--ws=""Temp"" --txt=""Temp\audiocfg"" --fwid=""{0}"" --af=""Temp\mxaudio.wav""";


        string fileName = "Temp\\" + randomName;

        File.Copy(bgm.fileName, fileName, true);
        Thread.Sleep(20);
        command = string.Format(command, "~vision_temp_audiomx");

        yield return StartMixingAudio(command, commonfig);
    }

    /// <summary>
    /// Writes the configuration to audioCfg before launching the tool. Two tasks copy stderr and
    /// stdout into the Unity log, and the coroutine polls every frame until the process exits; the
    /// exit code is not checked.
    /// </summary>
    IEnumerator StartMixingAudio(string arguments, string configurations)
    {
        File.WriteAllText(audioCfg, configurations);
        Thread.Sleep(20);
        ProcessStartInfo info = new ProcessStartInfo();
        info.FileName = new FileInfo(audiotools).FullName;
        info.UseShellExecute = false;
        info.CreateNoWindow = true;
        info.RedirectStandardError = true;
        info.RedirectStandardOutput = true;
        info.Arguments = arguments;
        Process mixp = Process.Start(info);
        Task.Run(() =>
        {
            while (!mixp.HasExited)
            {
                Debug.LogError(mixp.StandardError.ReadLine());
            }
        });
        Task.Run(() =>
        {
            while (!mixp.HasExited)
            {
                Debug.Log(mixp.StandardOutput.ReadLine());
            }
        });
        while (!mixp.HasExited)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("finished mix audio");
    }

    /// <summary>
    /// Stops the capture, brings back the main camera and hides the mask.
    /// </summary>
    IEnumerator EndCapture()
    {
        capturer.StopCapture();
        MainCam.gameObject.SetActive(true);
        RendererMask.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Plays the project through a muted stage player while capture runs, since audio is added
    /// later by the mixer. OnPrepared stores the length that RenderedRate and FinalFrame depend on.
    /// The loop waits for OnEndPlay, then quits the player and waits 0.25 s of scaled time before
    /// EndCapture stops recording.
    /// </summary>
    IEnumerator PathFaker()
    {
        VisionStagePlayer pl = new VisionStagePlayer(project, director);
        pl.muteAudio = true;
        IVisionStagePlayer play = pl;

        bool AnimateFinished = false;

        play.AutoPlay = true;
        Debug.Log("start render video");
        play.OnPrepared = () =>
        {
            MaxSeconds = pl.GetLength();
            Debug.Log($"视频总长度:{MaxSeconds}");
            play.Play();

        };
        play.OnEndPlay = () =>
       {
           AnimateFinished = true;
       };
        play.GetReady();

        while (!AnimateFinished)
            yield return new WaitForEndOfFrame();
        pl.Quit();
        yield return new WaitForSeconds(.25f);
        Debug.Log("Animate display finished.");
    }

    /// <summary>
    /// Enter time plus stay time of the entry, e.g. 0.5 + 2 = 2.5 s; returns 3 s when the canvas is
    /// null or the lookup throws, such as for an index out of range.
    /// </summary>
    float GetIndexLength(int index)
    {
        try
        {
            var canvasData = project.Data[index].Canvas;
            if (canvasData != null)
                return canvasData.StayTime + canvasData.EnterTime;
            return 3f;
        }
        catch
        {
            return 3f;
        }
    }

    /// <summary>
    /// Starts a one-second fade of the mask to transparent and focuses on the first entry, so
    /// project.Data must not be empty.
    /// </summary>
    IEnumerator FadeIn()
    {
        RendererMask.CrossFadeAlpha(0f, 1f, false);
        director.FocusTo_0(project.Data[0].ObservationPoint);
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// 初始化，准备渲染
    /// </summary>
    /// <returns></returns>
    IEnumerator InitializeCapture()
    {
        // Copies the main camera's clear mode, colour and skybox material to the capture camera so
        // the recorded background matches. It then shows the mask and waits for end of frame
        // before capture starts.
        yield return null;
        cineme.clearFlags = MainCam.clearFlags;
        cineme.backgroundColor = MainCam.backgroundColor;

        if (cineme.clearFlags == CameraClearFlags.Skybox)
        {
            Skybox skybox = MainCam.GetComponent<Skybox>();
            if (skybox)
            {
                cineme.RawComponent<Skybox>().material = skybox.material;
            }
        }

        RendererMask.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        capturer.StartCapture();
    }


    /// <summary>
    /// Truncates to an integer and maps the supported rates; anything else, e.g. 29.97 (which
    /// becomes 29), gives 24 fps.
    /// </summary>
    private CaptureBase.FrameRate GetFrameRateFromConfig(float fps)
    {
        switch ((int)fps)
        {
            case 10:
                return CaptureBase.FrameRate.Ten;
            case 15:
                return CaptureBase.FrameRate.Fifteen;
            case 24:
                return CaptureBase.FrameRate.TwentyFour;
            case 25:
                return CaptureBase.FrameRate.TwentyFive;
            case 30:
                return CaptureBase.FrameRate.Thirty;
            case 50:
                return CaptureBase.FrameRate.Fifty;
            case 60:
                return CaptureBase.FrameRate.Sixty;
            case 75:
                return CaptureBase.FrameRate.SeventyFive;
            case 90:
                return CaptureBase.FrameRate.Ninety;
            case 120:
                return CaptureBase.FrameRate.OneTwenty;
            default:
                return CaptureBase.FrameRate.TwentyFour;
        }
    }
}

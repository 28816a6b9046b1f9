// Stands in for UnityEngine.Video (VideoPlayer, VideoClip and their enums). No decoding or picture:
// Prepare reads the video's size, frame rate and duration with `ffprobe` (when installed) and reports on a
// following frame; playback advances `time` by Time.deltaTime * playbackSpeed each frame and fires the events.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }
    public enum VideoAspectRatio { NoScaling = 0, FitVertically = 1, FitHorizontally = 2, FitInside = 3, FitOutside = 4, Stretch = 5 }
    public enum VideoTimeSource { AudioDSPTimeSource = 0, GameTimeSource = 1 }
    public enum VideoTimeReference { Freerun = 0, InternalTime = 1, ExternalTime = 2 }

    public sealed class VideoClip : Object
    {
        public string originalPath { get; internal set; }
        public ulong frameCount { get; internal set; }
        public double frameRate { get; internal set; }
        public double length { get; internal set; }
        public uint width { get; internal set; }
        public uint height { get; internal set; }
        public ushort audioTrackCount { get; internal set; }
        public VideoClip() { }
    }

    internal struct VideoProbe
    {
        public uint width, height;
        public double fps, length;
        public ulong frames;
        public ushort audioTracks;
        public string error;

        static string ffprobe;
        static string FindProbe()
        {
            if (ffprobe != null) return ffprobe;
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                foreach (string n in new[] { "ffprobe", "ffprobe.exe" })
                    if (dir.Length > 0 && File.Exists(Path.Combine(dir, n))) return ffprobe = Path.Combine(dir, n);
            return ffprobe = "";
        }

        public static VideoProbe Run(string url)
        {
            var r = new VideoProbe();
            if (string.IsNullOrEmpty(url)) { r.error = "No URL set"; return r; }
            string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)
                ? "/" + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/') : url;
            bool remote = path.IndexOf("://", StringComparison.Ordinal) > 0;
            if (!remote && !File.Exists(path)) { r.error = "Cannot read file " + url; return r; }
            string exe = FindProbe();
            // Without ffprobe on PATH, the probe reports no error and leaves every figure at zero.
            // The player still prepares, with length 0, and on its first playing tick it stops and
            // raises loopPointReached. Unity reads the real size, rate and duration from the
            // video.
            if (exe.Length == 0) return r; // no prober on this machine: the file opens, its figures stay unknown
            try
            {
                var psi = new ProcessStartInfo(exe, "-v error -print_format json -show_format -show_streams \"" + path.Replace("\"", "\\\"") + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true };
                using (var p = Process.Start(psi))
                {
                    var errTask = p.StandardError.ReadToEndAsync();
                    string output = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0) { r.error = "Cannot read file " + url + ": " + errTask.Result.Trim(); return r; }
                    var j = JObject.Parse(output);
                    foreach (JObject s in (JArray)j["streams"] ?? new JArray())
                    {
                        string type = (string)s["codec_type"];
                        if (type == "audio") r.audioTracks++;
                        if (type != "video" || r.width != 0) continue;
                        r.width = (uint?)s["width"] ?? 0;
                        r.height = (uint?)s["height"] ?? 0;
                        r.fps = Rate((string)s["avg_frame_rate"]);
                        if (r.fps <= 0) r.fps = Rate((string)s["r_frame_rate"]);
                        if (double.TryParse((string)s["duration"], NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) r.length = d;
                        if (ulong.TryParse((string)s["nb_frames"], out ulong f)) r.frames = f;
                    }
                    if (r.length <= 0 && double.TryParse((string)j["format"]?["duration"], NumberStyles.Float, CultureInfo.InvariantCulture, out double fd)) r.length = fd;
                    if (r.width == 0) { r.error = "No video track in " + url; return r; }
                    if (r.frames == 0) r.frames = (ulong)Math.Round(r.length * r.fps);
                    else if (r.length <= 0 && r.fps > 0) r.length = r.frames / r.fps;
                }
            }
            catch (Exception e) { r.error = "Cannot read file " + url + ": " + e.Message; }
            return r;
        }

        static double Rate(string s)
        {
            if (string.IsNullOrEmpty(s)) return 0;
            string[] p = s.Split('/');
            double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double a);
            double b = 1;
            if (p.Length > 1) double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
            return b == 0 ? 0 : a / b;
        }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);

        /// <summary>
        /// This stub never raises frameDropped or clockResyncOccurred. Unity raises them when
        /// frames are skipped or when the clock is resynchronized.
        /// </summary>
        public event EventHandler prepareCompleted, loopPointReached, started, seekCompleted, frameDropped, clockResyncOccurred;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        VideoSource _source;
        string _url;
        VideoClip _clip;
        // playback state: not copied by Instantiate, as in Unity
        [NonSerialized] Task<VideoProbe> probing;
        [NonSerialized] bool probingLocal;
        [NonSerialized] VideoProbe info;
        [NonSerialized] bool prepared, playing, paused, playWhenPrepared, seekPending, startedPending;
        [NonSerialized] double _time;
        [NonSerialized] long lastFrame = -1;
        float[] volumes = { 1f };
        bool[] mutes = { false };
        bool[] tracksEnabled = { true };
        AudioSource[] audioTargets = new AudioSource[1];

        public VideoSource source { get => _source; set { if (_source != value) { _source = value; Unload(); } } }
        public string url { get => _url; set { if (_url != value) { _url = value; _source = VideoSource.Url; Unload(); } } }
        public VideoClip clip { get => _clip; set { if (_clip != value) { _clip = value; _source = VideoSource.VideoClip; Unload(); } } }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        /// <summary>
        /// These capability flags are fixed at true here. Unity's values depend on the source and
        /// the platform.
        /// </summary>
        public bool canSetPlaybackSpeed => true;
        public bool canSetTime => true;
        public bool canSetSkipOnDrop => true;
        public bool canStep => true;
        public bool canSetDirectAudioVolume => true;
        public bool canSetTimeSource => true;
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
        /// <summary>
        /// timeSource, timeReference and externalReferenceTime are stored but ignored, because time
        /// always advances by Time.deltaTime times playbackSpeed. Unity follows the audio DSP clock
        /// or externalReferenceTime when these settings ask for it.
        /// </summary>
        public VideoTimeSource timeSource { get; set; } = VideoTimeSource.GameTimeSource;
        public VideoTimeReference timeReference { get; set; } = VideoTimeReference.Freerun;
        public double externalReferenceTime { get; set; }
        /// <summary>
        /// Once prepared, this returns targetTexture whatever the render mode, and no frame is ever
        /// drawn into it. Unity's texture holds the decoded picture.
        /// </summary>
        public Texture texture => prepared ? targetTexture : null;

        public bool isPrepared => prepared;
        public bool isPlaying => playing;
        public bool isPaused => paused;
        public double length => prepared ? info.length : 0;
        public float frameRate => prepared ? (float)info.fps : 0f;
        public ulong frameCount => prepared ? info.frames : 0;
        public uint width => prepared ? info.width : 0;
        public uint height => prepared ? info.height : 0;
        /// <summary>
        /// The ratio is fixed at 1:1 once prepared. Unity reports the video's own pixel aspect
        /// ratio.
        /// </summary>
        public uint pixelAspectRatioNumerator => prepared ? 1u : 0u;
        public uint pixelAspectRatioDenominator => prepared ? 1u : 0u;
        public ushort audioTrackCount => prepared ? info.audioTracks : (ushort)0;
        public ushort controlledAudioTrackCount { get; set; } = 1;
        public static ushort controlledAudioTrackMaxCount => 64;
        public double clockTime => _time;

        public double time
        {
            get => _time;
            set
            {
                _time = Math.Max(0, prepared && info.length > 0 ? Math.Min(value, info.length) : value);
                if (prepared) seekPending = true;
            }
        }
        public long frame
        {
            get => info.fps > 0 ? (long)Math.Floor(_time * info.fps + 1e-6) : 0;
            set => time = info.fps > 0 ? value / info.fps : 0;
        }

        void Awake() { if (playOnAwake && HasContent) Play(); }

        bool HasContent => _source == VideoSource.Url ? !string.IsNullOrEmpty(_url) : _clip != null;

        void Unload()
        {
            if (playing || paused) { playing = false; paused = false; }
            prepared = false; probing = null; seekPending = startedPending = false; lastFrame = -1; _time = 0;
        }

        public void Prepare()
        {
            if (prepared || probing != null) return;
            if (_source == VideoSource.VideoClip) StartProbe(_clip?.originalPath);
            else StartProbe(_url);
        }

        void StartProbe(string u)
        {
            probingLocal = u == null || u.IndexOf("://", StringComparison.Ordinal) < 0 || u.StartsWith("file:", StringComparison.OrdinalIgnoreCase);
            probing = Task.Factory.StartNew(() => VideoProbe.Run(u), TaskCreationOptions.LongRunning);
        }

        public void Play()
        {
            if (!HasContent) { Debug.LogWarning("VideoPlayer cannot play: no content set"); return; }
            paused = false;
            if (prepared) { if (!playing) { playing = true; startedPending = true; } }
            else { playWhenPrepared = true; Prepare(); }
        }

        public void Pause()
        {
            if (!HasContent) return;
            playing = false; playWhenPrepared = false;
            paused = true;
            if (!prepared) Prepare();
        }

        public void Stop()
        {
            playing = paused = playWhenPrepared = false;
            Unload();
        }

        public void StepForward()
        {
            if (!prepared) return;
            paused = true; playing = false;
            frame = frame + 1;
        }

        /// <summary>
        /// These audio setters only store their values, and no sound is played.
        /// GetAudioChannelCount below gives 2 for every track the probe found, while Unity reports
        /// each track's real channel count.
        /// </summary>
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { Grow(trackIndex); volumes[trackIndex] = Mathf.Clamp01(volume); }
        public float GetDirectAudioVolume(ushort trackIndex) => trackIndex < volumes.Length ? volumes[trackIndex] : 1f;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { Grow(trackIndex); mutes[trackIndex] = mute; }
        public bool GetDirectAudioMute(ushort trackIndex) => trackIndex < mutes.Length && mutes[trackIndex];
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { Grow(trackIndex); tracksEnabled[trackIndex] = enabled; }
        public bool IsAudioTrackEnabled(ushort trackIndex) => trackIndex >= tracksEnabled.Length || tracksEnabled[trackIndex];
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { Grow(trackIndex); audioTargets[trackIndex] = source; }
        public AudioSource GetTargetAudioSource(ushort trackIndex) => trackIndex < audioTargets.Length ? audioTargets[trackIndex] : null;
        public ushort GetAudioChannelCount(ushort trackIndex) => (ushort)(prepared && trackIndex < info.audioTracks ? 2 : 0);

        void Grow(int i)
        {
            if (i < volumes.Length) return;
            int n = i + 1, old = volumes.Length;
            Array.Resize(ref volumes, n); Array.Resize(ref mutes, n); Array.Resize(ref tracksEnabled, n); Array.Resize(ref audioTargets, n);
            for (int k = old; k < n; k++) { volumes[k] = 1f; tracksEnabled[k] = true; }
        }

        // Per-frame tick (called by the frame loop while the component is enabled).
        void Update()
        {
            // For a local file, the first tick after Prepare blocks the frame for up to 10 seconds
            // while it waits for ffprobe. Unity prepares without holding up the frame.
            if (probing != null && (probing.IsCompleted || probingLocal && probing.Wait(10000)))
            {
                var r = probing.Result;
                probing = null;
                if (r.error != null)
                {
                    playWhenPrepared = paused = false;
                    Debug.LogError("VideoPlayer cannot play url: " + r.error);
                    errorReceived?.Invoke(this, r.error);
                    return;
                }
                info = r;
                prepared = true;
                if (_time > info.length && info.length > 0) _time = info.length;
                prepareCompleted?.Invoke(this);
                if (playWhenPrepared && prepared) { playWhenPrepared = false; playing = true; startedPending = true; }
                return; // playback starts on the next frame
            }
            if (!prepared) return;
            if (seekPending) { seekPending = false; seekCompleted?.Invoke(this); }
            if (!playing) return;
            if (startedPending) { startedPending = false; started?.Invoke(this); }
            else
            {
                _time += Time.deltaTime * playbackSpeed;
                if (info.length <= 0 || _time >= info.length)
                {
                    if (isLooping && info.length > 0) { _time %= info.length; lastFrame = -1; }
                    else { _time = info.length; playing = false; }
                    loopPointReached?.Invoke(this);
                }
            }
            long f = frame;
            if (sendFrameReadyEvents && f != lastFrame) frameReady?.Invoke(this, f);
            lastFrame = f;
        }
    }
}

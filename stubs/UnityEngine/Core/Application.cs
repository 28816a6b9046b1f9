// Stands in for Unity's engine (no rendering): Application, Time, Screen, Cursor, SystemInfo, QualitySettings
// and PlayerPrefs. Game time is the frame loop's (EngineHost.FrameDeltaTime per frame, scaled by timeScale);
// realtimeSinceStartup is the unscaled game clock, so stepped runs are repeatable. Paths follow Unity's player on
// this system: dataPath is the folder holding Managed/ (else the program's folder); persistentDataPath is
// ~/.config/unity3d/<companyName>/<productName>, as Unity's Linux player uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Static classes keep engine-wide state in static fields, and internal ResetAll methods put
    /// that state back to its start values. Game code talks to the host through EngineHost: Quit
    /// hands it the exit code and quit request, then broadcasts OnApplicationQuit and writes
    /// PlayerPrefs, while cursor and URL calls leave records there for the host to read. Log
    /// messages reach listeners through RaiseLog.
    /// </summary>
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24,
        Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31,
        Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        public static event Action<bool> focusChanged;

        internal static bool s_Focused = true, s_Quitting;
        static string s_DataPath, s_Persistent;

        public static bool isPlaying => true;
        /// <summary>
        /// isEditor and isBatchMode are fixed at false, whereas Unity reports how the player was
        /// actually started.
        /// </summary>
        public static bool isEditor => false;
        public static bool isFocused => s_Focused;
        public static bool isBatchMode => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Product and company names are fixed strings rather than values from the project's
        /// settings, and persistentDataPath and temporaryCachePath are built from them.
        /// </summary>
        public static string productName => "Vision";
        public static string companyName => "CalraRio";
        public static string version => "1.0";
        public static string identifier => "com.calrario.vision";
        /// <summary>
        /// Only two platforms come out. Any system .NET reports as Unix, macOS included, gives
        /// LinuxPlayer, and everything else gives WindowsPlayer, whereas Unity on macOS gives
        /// OSXPlayer.
        /// </summary>
        public static RuntimePlatform platform
            => Environment.OSVersion.Platform == PlatformID.Unix ? RuntimePlatform.LinuxPlayer : RuntimePlatform.WindowsPlayer;

        public static string dataPath
        {
            get
            {
                if (s_DataPath != null) return s_DataPath;
                var dir = Path.GetDirectoryName(typeof(Application).Assembly.Location) ?? AppDomain.CurrentDomain.BaseDirectory;
                if (string.Equals(Path.GetFileName(dir), "Managed", StringComparison.OrdinalIgnoreCase)) dir = Path.GetDirectoryName(dir);
                return s_DataPath = dir.Replace('\\', '/');
            }
        }
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string persistentDataPath
        {
            get
            {
                if (s_Persistent != null) return s_Persistent;
                var p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", companyName, productName);
                try { Directory.CreateDirectory(p); } catch (Exception) { }
                return s_Persistent = p.Replace('\\', '/');
            }
        }
        public static string temporaryCachePath
        {
            get
            {
                var p = Path.Combine(Path.GetTempPath(), companyName, productName);
                try { Directory.CreateDirectory(p); } catch (Exception) { }
                return p.Replace('\\', '/');
            }
        }
        /// <summary>
        /// Always empty, whereas Unity's player returns the path of its log file.
        /// </summary>
        public static string consoleLogPath => "";

        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                if (c.Name.StartsWith("zh")) return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                return Enum.TryParse(c.Parent.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : c.Name == "" ? SystemLanguage.English : SystemLanguage.Unknown;
            }
        }

        public static NetworkReachability internetReachability
        {
            get { try { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; } catch (Exception) { return NetworkReachability.NotReachable; } }
        }

        /// <summary>Recorded for the host (EngineHost.OpenedUrls) and printed, as the other openers do ("打开 URL"); nothing is opened.</summary>
        public static void OpenURL(string url)
        {
            EngineHost.s_Urls.Add(url);
            Debug.Log("打开 " + url);
        }

        public static void Quit() => Quit(0);

        /// <summary>Asks every wantsToQuit handler; unless one refuses, sends OnApplicationQuit, fires quitting and records the exit code.</summary>
        public static void Quit(int exitCode)
        {
            if (s_Quitting) return;
            var handlers = wantsToQuit;
            if (handlers != null)
                foreach (Func<bool> h in handlers.GetInvocationList())
                {
                    try { if (!h()) return; }
                    catch (Exception e) { Debug.LogException(e); }
                }
            s_Quitting = true;
            EngineHost.ExitCode = exitCode;
            EngineHost.QuitRequested = true;
            Engine.Broadcast("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
            var q = quitting;
            if (q != null) Engine.Protect(q, null);
        }

        public static void Unload() => Quit();

        internal static void RaiseFocusChanged(bool focused) { var f = focusChanged; if (f != null) Engine.Protect(() => f(focused), null); }

        [ThreadStatic] static bool t_InLogHandler;

        /// <summary>Handlers are not re-entered by what they log themselves; exceptions from them are dropped.</summary>
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (t_InLogHandler) return;
            void Fire(LogCallback h)
            {
                if (h == null) return;
                t_InLogHandler = true;
                try { h(condition, stackTrace, type); } catch (Exception) { } finally { t_InLogHandler = false; }
            }
            Fire(logMessageReceivedThreaded);
            if (logMessageReceived == null) return;
            if (Engine.OnMainThread) Fire(logMessageReceived); else Engine.RunOnMainThread(() => Fire(logMessageReceived));
        }

        internal static bool HasLogListeners => logMessageReceived != null || logMessageReceivedThreaded != null;

        internal static void ResetAll()
        {
            logMessageReceived = null; logMessageReceivedThreaded = null; wantsToQuit = null; quitting = null; focusChanged = null;
            s_Focused = true; s_Quitting = false;
            runInBackground = false; targetFrameRate = -1;
        }
    }

    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_Fixed, s_LevelLoad;
        internal static float s_Delta, s_UnscaledDelta;
        internal static int s_Frame;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f, s_FixedDelta = 0.02f;

        public static float time => (float)(s_InFixed ? s_Fixed : s_Time);
        public static double timeAsDouble => s_InFixed ? s_Fixed : s_Time;
        public static float deltaTime => s_InFixed ? s_FixedDelta : s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static double realtimeSinceStartupAsDouble => s_Unscaled;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoad);
        public static float fixedTime => (float)s_Fixed;
        /// <summary>
        /// Equal to fixedTime here, so it is scaled by timeScale, unlike Unity's, which stays
        /// unscaled.
        /// </summary>
        public static float fixedUnscaledTime => (float)s_Fixed;
        /// <summary>
        /// Not smoothed: it is just this frame's scaled delta, whereas Unity averages it over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime => s_Delta;
        public static int frameCount => s_Frame;
        public static bool inFixedTimeStep => s_InFixed;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }
        public static float fixedDeltaTime { get => s_FixedDelta; set => s_FixedDelta = Math.Max(0.0001f, value); }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int captureFramerate { get; set; }

        internal static void BeginFrame(float dt)
        {
            s_Frame++;
            s_UnscaledDelta = dt;
            s_Unscaled += dt;
            s_Delta = Math.Min(dt, maximumDeltaTime) * s_TimeScale;
            s_Time += s_Delta;
        }

        internal static void ResetAll()
        {
            s_Time = s_Unscaled = s_Fixed = s_LevelLoad = 0; s_Delta = s_UnscaledDelta = 0; s_Frame = 0; s_InFixed = false;
            s_TimeScale = 1f; s_FixedDelta = 0.02f; maximumDeltaTime = 1f / 3f; captureFramerate = 0;
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    /// <summary>The game window: 1920x1080 on a 1920x1080 display until SetResolution (or the host) changes it.</summary>
    public static class Screen
    {
        static int s_Width = 1920, s_Height = 1080;
        static FullScreenMode s_Mode = FullScreenMode.Windowed;
        static Resolution s_Display = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static int width => s_Width;
        public static int height => s_Height;
        /// <summary>
        /// Fixed at 96 rather than read from the display.
        /// </summary>
        public static float dpi => 96f;
        public static Resolution currentResolution => s_Display;
        public static Resolution[] resolutions => new[] { s_Display };
        public static bool fullScreen
        {
            get => s_Mode != FullScreenMode.Windowed;
            set { if (value != fullScreen) { s_Mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; if (value) { s_Width = s_Display.width; s_Height = s_Display.height; } } }
        }
        /// <summary>
        /// Through this setter, any non-windowed mode is stored as FullScreenWindow, and setting
        /// one full-screen mode while another is active keeps the old one. Unity stores the asked
        /// mode; here only SetResolution can store ExclusiveFullScreen or MaximizedWindow.
        /// </summary>
        public static FullScreenMode fullScreenMode { get => s_Mode; set => fullScreen = value != FullScreenMode.Windowed; }
        public static Rect safeArea => new Rect(0, 0, s_Width, s_Height);
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
        /// <summary>
        /// preferredRefreshRate is ignored by every overload, and the display's resolution is left
        /// unchanged.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            s_Width = Math.Max(1, width); s_Height = Math.Max(1, height); s_Mode = fullscreenMode;
        }

        /// <summary>Host: the display's resolution (Screen.currentResolution).</summary>
        public static void SetDisplayResolution(int width, int height, int refreshRate = 60)
            => s_Display = new Resolution { width = width, height = height, refreshRate = refreshRate };

        internal static void ResetAll()
        {
            s_Width = 1920; s_Height = 1080; s_Mode = FullScreenMode.Windowed;
            s_Display = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        /// <summary>Recorded for the host: EngineHost.CursorTexture / CursorHotspot.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            // cursorMode is ignored.
            EngineHost.CursorTexture = texture;
            EngineHost.CursorHotspot = hotspot;
        }
        internal static void ResetAll() { visible = true; lockState = CursorLockMode.None; }
    }

    /// <summary>Facts of this machine. There is no graphics device: its name is Unity's for running without one.</summary>
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        static string s_Id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string seed = Environment.MachineName;
                try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim(); } catch (Exception) { }
                using (var sha = SHA1.Create())
                    return s_Id = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
            }
        }
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "PC";
        public static string operatingSystem => Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "Unity Technologies";
        /// <summary>
        /// Always 0, whereas Unity reports the graphics device's memory.
        /// </summary>
        public static int graphicsMemorySize => 0;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType
        {
            get
            {
                try
                {
                    var line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"));
                    if (line != null) return line.Substring(line.IndexOf(':') + 1).Trim();
                }
                catch (Exception) { }
                return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "";
            }
        }
        /// <summary>In megabytes.</summary>
        public static int systemMemorySize
        {
            get
            {
                try
                {
                    var line = File.ReadLines("/proc/meminfo").FirstOrDefault(l => l.StartsWith("MemTotal"));
                    // Read from MemTotal in /proc/meminfo, which is in kB: for example, 16384000
                    // kB gives 16000 MB. Where that file is missing the result is 0 rather than
                    // the real size Unity reports.
                    if (line != null) return (int)(long.Parse(new string(line.Where(char.IsDigit).ToArray())) / 1024);
                }
                catch (Exception) { }
                return 0;
            }
        }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Six fixed level names, with the level starting at the last one, rather than the
        /// project's own quality levels. SetQualityLevel ignores applyExpensiveChanges.
        /// </summary>
        static readonly string[] s_Names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int s_Level = 5;
        public static string[] names => (string[])s_Names.Clone();
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
    }

    /// <summary>Kept in memory and written to PlayerPrefs.json in persistentDataPath by Save (and on quit).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                            s_Values[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (object)(float)d : kv.Value?.ToString();
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be read: " + e.Message); }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            if (s_Values == null) return;
            try { File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Values)); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be saved: " + e.Message); }
        }
        internal static void ResetAll() => s_Values = null;
    }
}

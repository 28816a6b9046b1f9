// Stands in for Unity's player, the host program of Vision (魅演3D): as Unity's player does with the build settings'
// scenes, it registers scenes 0-5, with the objects that the code looks up in them (SceneObjects below), whose serialized
// fields point to blank placeholders, set by reflection as the scene file would, and the prefabs that Resources gives; it
// passes its command line on to the program (Environment.GetCommandLineArgs, e.g. `mode=high`), loads scene 0 and runs
// the frame loop in real time, paced to Application.targetFrameRate, until the program quits; then it ends with the
// program's exit code (Application.Quit). The engine's screen follows the window that the program sizes through user32.
// Host-only parts: `frames=N` (or the environment variable VISION_PLAYER_FRAMES) ends the run after N frames. Lines on
// standard input are the user's actions on the window, one at the start of each frame: "close" closes the window
// (Unity then asks the program, as Application.Quit does); "click NAME" clicks the active, interactable button whose
// object is named NAME (or whose path ends with /NAME); "keys K1+K2..." holds these KeyCodes for one frame (e.g.
// "keys LeftControl+S"); "mouse X Y" clicks the left mouse button at that screen position (pressed for one frame);
// "file PATH" is what the user picks in the file dialogs that follow (none: cancel; see stubs/FileBrowser).
// It runs in the program's working folder (the one holding Managed/); when started elsewhere it moves to its own folder.
// As this machine's setting for the vendor's servers, it starts their stand-in (VendorApi/VendorApi.exe beside it) and
// points the proxy at it, so that the code's URLs reach it as written.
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
        static readonly string[][] SceneObjects = { new[] { "ApplicationLauncher", "GlobalCanvas", "UnityEngine.VisionFontSelection>GlobalCanvas", "VisionControlBoxGlobal>GlobalCanvas", "VisionControlBox>GlobalCanvas" }, new[] { "VisionUpgradeWindow", "EwbManager", "HomePageEventHandler", "MenuGroup", "HomePageCreateProjectOptions", "HomePageOpenTemplate", "LastOpenTemplateListManager", "HomePageDownloadTemplate" },
            new[] { "Camera@Main Camera#MainCamera", "RectTransform@2D#2d", "Transform@3D#3d", "TextPropertiesPanel", "VisionEditorPanel", "VisionAnimationSystem", "EditorMenuTools" } };

        /// <summary>The prefabs that the program loads from Resources (path: script), blank but for their script and what it points to.</summary>
        static readonly Dictionary<string, string> Prefabs = new Dictionary<string, string>
        {
            ["Prefabs/Canvas"] = "MonoVisionCanvas", ["Prefabs/Text"] = "MonoVisionText", ["Prefabs/Image"] = "MonoVisionImage",
            ["Prefabs/Video"] = "MonoVisionVideo", ["Prefabs/SVG"] = "MonoVisionSVG",
        };

        /// <summary>What a field of an abstract engine type points to in the scenes.</summary>
        static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
        {
            [typeof(UnityEngine.UI.Graphic)] = typeof(UnityEngine.UI.Image), [typeof(UnityEngine.UI.MaskableGraphic)] = typeof(UnityEngine.UI.Image),
            [typeof(TMPro.TMP_Text)] = typeof(TMPro.TextMeshProUGUI),
        };

        /// <summary>Fields (Script.field) that point to another object of the scene (by its script's name), not to a placeholder.</summary>
        static readonly Dictionary<string, string> Links = new Dictionary<string, string>
        {
            ["HomePageEventHandler.HomePageCreateProjectOptionsWindow"] = "HomePageCreateProjectOptions",
            ["HomePageEventHandler.recentFils"] = "LastOpenTemplateListManager",
            ["VisionControlBoxGlobal.root"] = "VisionControlBox",
        };

        /// <summary>The components that an object or placeholder of a script carries beside it, as the scene's objects do.</summary>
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
            ["MonoVisionText"] = new[] { typeof(TMPro.TMP_InputFieldCustom) },
        };

        static readonly System.Collections.Concurrent.ConcurrentQueue<string> userActions = new System.Collections.Concurrent.ConcurrentQueue<string>();
        static KeyCode[] heldKeys = new KeyCode[0];

        static int Main(string[] args)
        {
            if (!Directory.Exists("Managed"))
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            int frameLimit = 0;
            var limitArg = args.FirstOrDefault(a => a.StartsWith("frames=")) ?? "frames=" + Environment.GetEnvironmentVariable("VISION_PLAYER_FRAMES");
            int.TryParse(limitArg.Substring(7), out frameLimit);

            StartVendorApi();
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
                        script.GetField("_txtComponent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, input.textComponent);
                    }
                    Fill(component, go.transform, 0, new List<Component>());
                    go.SetActive(true);
                    EngineHost.RegisterResource(prefab.Key, component);
                }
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
                if (userActions.TryDequeue(out var action))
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
                var script = Type.GetType(m.Groups[1].Value + ", Assembly-CSharp") ?? typeof(GameObject).Assembly.GetType("UnityEngine." + m.Groups[1].Value, true);
                var go = Placeholder(script, m.Groups[2].Success ? m.Groups[2].Value : script.Name, null);
                if (m.Groups[3].Success) go.tag = m.Groups[3].Value;
                if (m.Groups[4].Success) go.transform.SetParent(objects.First(o => o.name == m.Groups[4].Value).transform, false);
                objects.Add(go.GetComponent(script) ?? go.AddComponent(script));
            }
            int count = objects.Count;
            for (int i = 0; i < count; i++)
                Fill(objects[i], objects[i].transform, 0, objects);
            for (int i = 0; i < count; i++)
                objects[i].gameObject.SetActive(true);
        }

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
            return go;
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
                    var type = Concrete.TryGetValue(f.FieldType, out var concrete) ? concrete : f.FieldType;
                    var value = f.GetValue(target);
                    string link = Links.TryGetValue(t.Name + "." + f.Name, out var l) ? l : null;
                    bool singleton = value == null && link == null && IsSingleton(type);
                    if (value == null && link != null)
                    {
                        var linked = scene.First(c => c.name == link);
                        f.SetValue(target, type == typeof(GameObject) ? linked.gameObject : (object)linked.GetComponent(type));
                    }
                    else if (value == null && singleton && scene.FirstOrDefault(c => type.IsInstanceOfType(c)) is Component one)
                        f.SetValue(target, one);
                    else if (value == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
                    {
                        var go = Placeholder(type, f.Name, parent);
                        if (type == typeof(GameObject))
                        {
                            f.SetValue(target, go);
                            continue;
                        }
                        var component = go.GetComponent(type) ?? go.AddComponent(type);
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
                        value = value ?? (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(type, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type));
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
            var server = Process.Start(new ProcessStartInfo(exe, "--port 0 --attached") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            string line;
            while ((line = server.StandardOutput.ReadLine()) != null)
            {
                var m = Regex.Match(line, @"listening on (http://127\.0\.0\.1:\d+/)");
                if (m.Success)
                {
                    WebRequest.DefaultWebProxy = new WebProxy(m.Groups[1].Value);
                    Console.WriteLine("[Player] vendor servers at " + m.Groups[1].Value);
                    new Thread(() => { while ((line = server.StandardOutput.ReadLine()) != null) Console.WriteLine("[VendorApi] " + line); }) { IsBackground = true }.Start();
                    return;
                }
            }
        }

        [DllImport("libuser32.so")] static extern IntPtr GetForegroundWindow();
        [DllImport("libuser32.so")] static extern bool GetWindowRect(IntPtr hwnd, int[] rect);
        static readonly int[] windowRect = new int[4];
        static int windowWidth, windowHeight;

        /// <summary>The engine's screen follows the player's window, which the program moves and sizes through user32.</summary>
        static void FollowWindow()
        {
            if (!GetWindowRect(GetForegroundWindow(), windowRect))
                return;
            int width = windowRect[2] - windowRect[0], height = windowRect[3] - windowRect[1];
            if (width != windowWidth || height != windowHeight)
            {
                Screen.SetResolution(windowWidth = width, windowHeight = height, Screen.fullScreenMode);
                Console.WriteLine($"[Player] window {width}x{height}");
            }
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
                    var button = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().FirstOrDefault(b => b.IsInteractable() && (b.name == arg || PathOf(b.transform).EndsWith("/" + arg)));
                    if (button) button.onClick.Invoke();
                    else Console.WriteLine("[Player] no button to click: " + arg);
                    break;
                case "keys":
                    heldKeys = arg.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)).ToArray();
                    foreach (var key in heldKeys)
                        Input.SetKey(key, true);
                    break;
                case "mouse":
                    var xy = arg.Split(' ').Select(float.Parse).ToArray();
                    Input.SetMousePosition(new Vector3(xy[0], xy[1], 0));
                    heldKeys = new[] { KeyCode.Mouse0 };
                    Input.SetKey(KeyCode.Mouse0, true);
                    break;
                case "file":
                    Environment.SetEnvironmentVariable("FILEBROWSER_ANSWER", arg.Length > 0 ? arg : "cancel");
                    break;
            }
        }

        static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;

        static int Exit(int code, string why)
        {
            Console.WriteLine($"[Player] {why}; exit code {code}");
            Console.Out.Flush();
            Environment.Exit(code);
            return code;
        }
    }
}

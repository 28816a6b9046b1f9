// Stands in for Unity's player, the host program of Vision (魅演3D): as Unity's player does with the build settings'
// scenes, it registers scenes 0-5, with the objects that the code looks up in them (scene 0: the ApplicationLauncher
// object and the font picker that the start fills; scene 1, the home page: the upgrade window and the web pages), whose serialized fields
// point to blank placeholders, set by reflection as the scene file would; it passes its command line on to the program
// (Environment.GetCommandLineArgs, e.g. `mode=high`), loads scene 0 and runs the frame loop in real time, paced to
// Application.targetFrameRate, until the program quits; then it ends with the program's exit code (Application.Quit).
// Host-only parts: `frames=N` (or the environment variable VISION_PLAYER_FRAMES) ends the run after N frames; a line
// "close" on standard input is the user closing the window (Unity then asks the program, as Application.Quit does).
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
        static readonly string[][] SceneObjects = { new[] { "ApplicationLauncher", "UnityEngine.VisionFontSelection" }, new[] { "VisionUpgradeWindow", "EwbManager" } };

        /// <summary>The components that an object or placeholder of a script carries beside it, as the scene's objects do.</summary>
        static readonly Dictionary<string, Type[]> Beside = new Dictionary<string, Type[]>
        {
            ["PanelFontItem"] = new[] { typeof(UnityEngine.UI.Toggle) },
            ["VisionUpgradeWindow"] = new[] { Type.GetType("VisionWindow, Assembly-CSharp", true) },
        };

        static volatile bool closeRequested;

        static int Main(string[] args)
        {
            if (!Directory.Exists("Managed"))
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            int frameLimit = 0;
            var limitArg = args.FirstOrDefault(a => a.StartsWith("frames=")) ?? "frames=" + Environment.GetEnvironmentVariable("VISION_PLAYER_FRAMES");
            int.TryParse(limitArg.Substring(7), out frameLimit);

            StartVendorApi();
            // The program ends the process in its own quitting handler; the host, first in line, ends it with the exit code.
            Application.quitting += () => Exit(EngineHost.ExitCode, "the program quit");
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[Player] scene {scene.buildIndex} ({scene.name}) loaded");

            for (int i = 0; i < Scenes.Length; i++)
            {
                var objects = i < SceneObjects.Length ? SceneObjects[i] : new string[0];
                EngineHost.RegisterScene(i, Scenes[i], scene => { foreach (var script in objects) CreateSceneObject(Type.GetType(script + ", Assembly-CSharp", true)); });
            }

            new Thread(ReadWindowEvents) { IsBackground = true }.Start();
            SceneManager.LoadScene(0);

            var clock = Stopwatch.StartNew();
            double last = 0;
            for (int frame = 0; frameLimit <= 0 || frame < frameLimit; frame++)
            {
                if (closeRequested)
                {
                    closeRequested = false;
                    Console.WriteLine("[Player] window closed");
                    Application.Quit();
                }
                double start = clock.Elapsed.TotalSeconds;
                EngineHost.FrameDeltaTime = (float)Math.Max(start - last, 0.0001);
                last = start;
                EngineHost.Step();
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double rest = 1.0 / fps - (clock.Elapsed.TotalSeconds - start);
                if (rest > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(rest));
            }
            return Exit(0, $"frame limit ({frameLimit}) reached");
        }

        /// <summary>
        /// An object of scene 0 with its script, whose serialized fields point to blank objects of the field's type (UI
        /// objects with a RectTransform, placed under it) or, for a [Serializable] class, to an instance filled the same way.
        /// </summary>
        static void CreateSceneObject(Type script)
        {
            var go = Placeholder(script, script.Name);
            Fill(go.AddComponent(script), go.transform, 0);
        }

        static GameObject Placeholder(Type script, string name) =>
            new GameObject(name, Beside.TryGetValue(script.Name, out var beside) ? beside.Prepend(typeof(RectTransform)).ToArray() : new[] { typeof(RectTransform) });

        static void Fill(object target, Transform parent, int depth)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    var type = f.FieldType;
                    var value = f.GetValue(target);
                    if (value == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract))
                    {
                        var go = Placeholder(type, f.Name);
                        go.transform.SetParent(parent, false);
                        f.SetValue(target, type == typeof(GameObject) ? go : (object)(go.GetComponent(type) ?? go.AddComponent(type)));
                    }
                    else if (depth < 2 && type.IsClass && type.IsSerializable && !type.IsAbstract && typeof(UnityEngine.Object).IsAssignableFrom(type) == false && type != typeof(string) && !type.IsArray && !type.IsGenericType)
                    {
                        if (value == null && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                            continue;
                        value = value ?? Activator.CreateInstance(type, true);
                        Fill(value, parent, depth + 1);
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

        static void ReadWindowEvents()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                if (line.Trim() == "close")
                    closeRequested = true;
        }

        static int Exit(int code, string why)
        {
            Console.WriteLine($"[Player] {why}; exit code {code}");
            Console.Out.Flush();
            Environment.Exit(code);
            return code;
        }
    }
}

// Stands in for Unity's player, the host program of Vision (魅演3D): as Unity's player does with the build settings'
// scenes, it registers scenes 0-5 (only scene 0 has contents: the ApplicationLauncher object, whose serialized fields
// point to blank placeholders, set by reflection as the scene file would), passes its command line on to the program
// (Environment.GetCommandLineArgs, e.g. `mode=high`), loads scene 0 and runs the frame loop in real time, paced to
// Application.targetFrameRate, until the program quits; then it ends with the program's exit code (Application.Quit).
// Host-only parts: `frames=N` (or the environment variable VISION_PLAYER_FRAMES) ends the run after N frames; a line
// "close" on standard input is the user closing the window (Unity then asks the program, as Application.Quit does).
// It runs in the program's working folder (the one holding Managed/); when started elsewhere it moves to its own folder.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    static class Program
    {
        /// <summary>The build settings' scenes by build index, named after what the program loads them for.</summary>
        static readonly string[] Scenes = { "Launcher", "HomePage", "Editor", "Previewer", "Loading", "MovieDirector" };

        static volatile bool closeRequested;

        static int Main(string[] args)
        {
            if (!Directory.Exists("Managed"))
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            int frameLimit = 0;
            var limitArg = args.FirstOrDefault(a => a.StartsWith("frames=")) ?? "frames=" + Environment.GetEnvironmentVariable("VISION_PLAYER_FRAMES");
            int.TryParse(limitArg.Substring(7), out frameLimit);

            // The program ends the process in its own quitting handler; the host, first in line, ends it with the exit code.
            Application.quitting += () => Exit(EngineHost.ExitCode, "the program quit");
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[Player] scene {scene.buildIndex} ({scene.name}) loaded");

            var launcher = Type.GetType("ApplicationLauncher, Assembly-CSharp", true);
            EngineHost.RegisterScene(0, Scenes[0], scene => CreateSceneObject(launcher));
            for (int i = 1; i < Scenes.Length; i++)
                EngineHost.RegisterScene(i, Scenes[i]);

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

        /// <summary>Scene 0's one object: the launcher, its serialized fields pointing to blank objects of the field's type.</summary>
        static void CreateSceneObject(Type script)
        {
            var go = new GameObject(script.Name);
            var component = go.AddComponent(script);
            for (var t = script; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (f.FieldType == typeof(GameObject))
                        f.SetValue(component, new GameObject(f.Name));
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                        f.SetValue(component, new GameObject(f.Name).AddComponent(f.FieldType));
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

using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The editor camera, run from the start (the Player) with the mouse and keys.</summary>
    public class CameraTests
    {
        // CameraView: the wheel eases the camera in, and back out to where it was; Alt with the right button turns it; the
        // right button alone pans it to the side, and Space, W, Space (CameraRoamMode) moves it forward; the 2.5D switch
        // (VisionFake3DEditor) puts it at its height, which the wheel keeps. Each step is read from the project that Ctrl+S
        // writes (the camera's transform), a few seconds after the step (the easing).
        [Fact]
        public void CameraZoomsTurnsPansRoamsAndKeepsTheFake3DHeight()
        {
            string path = ProjectTests.WriteProject("camera.fsv");
            // With steps[0] null, the first save records the starting camera. Each later entry is
            // the actions taken before the next save.
            string[] steps = { null, "wheel 600 400 1", "wheel 600 400 -1", "drag 600 400 700 400 Mouse1+LeftAlt",
                "drag 600 400 700 400 Mouse1\nkeys Space\nkeys W\nkeys W\nkeys Space", "click SwitchBtn\nwheel 600 400 1" };
            var seen = new List<VirtualTransform>();
            var echoes = new Queue<string>(); // the step's actions that the Player has yet to take
            var written = File.GetLastWriteTimeUtc(path);
            int restored = 0;
            StartTests.RunPlayer("mode=high", line =>
            {
                if (line.Contains("[Player] scene 1 (HomePage) loaded")) return $"file {path}\nclick OpenExistProject";
                if (line == "0" && ++restored == 1) return HomePageTests.Later("keys LeftControl+S"); // "0": the project is restored (once)
                // When the Player echoes the step's last action, Ctrl+S is sent four delays later,
                // leaving time for the easing. Dequeue is called inside the condition and its
                // result is never null.
                if (echoes.Count > 0 && line == "[Player] " + echoes.Peek() && echoes.Dequeue() != null && echoes.Count == 0)
                    return HomePageTests.Later(HomePageTests.Later(HomePageTests.Later(HomePageTests.Later("keys LeftControl+S"))));
                if (line != "[Player] keys LeftControl+S") return null;
                // Waits up to 20 s (200 × 100 ms) for the file's write time to change, then
                // another 0.5 s so the write can finish.
                for (int i = 0; i < 200 && File.GetLastWriteTimeUtc(path) == written; i++) Thread.Sleep(100);
                Thread.Sleep(500);
                written = File.GetLastWriteTimeUtc(path);
                seen.Add(ProjectTests.ReadProject(path).EditorModule.viewInfo.CameraPosition);
                if (seen.Count == steps.Length) return "close";
                foreach (var action in steps[seen.Count].Split('\n')) echoes.Enqueue(action);
                return steps[seen.Count];
            }, seconds: 240);

            string all = string.Join(" | ", seen.ConvertAll(v => v.Position + " " + v.LocalEulerAngles));
            Assert.True(seen.Count == steps.Length, all);
            var start = seen[0];
            // Zooming in must move the camera more than one unit along its starting forward.
            Assert.True(Vector3.Dot(seen[1].Position - start.Position, start.Rotation * Vector3.forward) > 1, all); // in
            Assert.True(Vector3.Distance(seen[2].Position, start.Position) < 1e-2f, all); // and back
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(seen[3].LocalEulerAngles.y, start.LocalEulerAngles.y)) > 1, all); // turned
            Vector3 moved = seen[4].Position - seen[3].Position;
            Assert.True(Vector3.Dot(moved, seen[3].Rotation * Vector3.left) > 0.1f, all); // panned (as far as the canvas under the pointer is near)
            Assert.True(Vector3.Dot(moved, seen[3].Rotation * Vector3.forward) > 0.5f, all); // roamed
            // After the 2.5D switch and a wheel step, the height must stay within 0.1 of 10.
            Assert.InRange(seen[5].Position.y, 9.9f, 10.1f);
        }
    }
}

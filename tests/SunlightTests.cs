using UnityEngine;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The sunlight, run from the start (the Player) with the light panel (EnviournmentSetting).</summary>
    public class SunlightTests
    {
        // The light panel's switch turns the sun on, "reset" gives it its default intensity and angles; Ctrl+S keeps it in
        // the project's ____config. Opened again, the sun and the panel are restored: switched off and on, it keeps them;
        // switched off, the project holds none.
        [Fact]
        public void SunIsSwitchedOnSavedAndRestored()
        {
            const string Switch = "click EnviournmentSetting/Switch";
            string path = ProjectTests.WriteProject("sunlight.fsv");
            // Three runs on the same file, each opening what the last one saved: on and reset,
            // then off and on, then off.
            foreach (var actions in new[] { Switch + "\nclick ButtonReset", Switch + "\n" + Switch, Switch })
            {
                StartTests.RunPlayer("mode=high", line =>
                    line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {path}\nclick OpenExistProject" :
                    line == "0" ? HomePageTests.Later(HomePageTests.Later($"click toggle[2]\n{actions}\nkeys LeftControl+S\nclose")) : null); // the panel looks for the sun a second in
                var sun = ProjectTests.ReadProject(path).Sunlight;
                // The switched-off case is the last run.
                if (actions == Switch) { Assert.Null(sun); break; } // switched off
                Assert.Equal(0.7f, sun.light.intensity, 3);
                Assert.Equal(Color.white, sun.light.color);
                // Compared after GetMinisizeEqualsAngle, within 1e-3.
                Assert.True(Vector3.Distance(new Vector3(50, -30, 0), sun.location.EulerAngles.GetMinisizeEqualsAngle()) < 1e-3f, sun.location.EulerAngles.ToString());
            }
        }
    }
}

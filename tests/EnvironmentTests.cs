using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Ground and skybox, run from the start (the Player) with their lists.</summary>
    public class EnvironmentTests
    {
        /// <summary>
        /// These are the vendor files under the test binaries' folder; the saved entries are
        /// compared with them byte for byte.
        /// </summary>
        static readonly string Materials = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorApi", "data", "files.example", "vision3d", "materials");

        static byte[] Entry(string project, string name)
        {
            using (var zip = ZipFile.Read(project))
            using (var stream = new MemoryStream())
            {
                // A missing entry gives null, which Same reads as nothing saved.
                if (zip[name] == null) return null;
                zip[name].Extract(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A null `served` expects no entry; otherwise the entry must equal the served file byte
        /// for byte.
        /// </summary>
        static bool Same(string served, byte[] saved) => served == null ? saved == null : saved != null && File.ReadAllBytes(Path.Combine(Materials, served)).SequenceEqual(saved);

        // A skybox (the skybox tab's list, SkyboxPreviewPanel) and a ground (GroundSelectTable) chosen from the vendor's
        // lists are downloaded, loaded as asset bundles and kept in .fsv~, which Ctrl+S packs into the project. Opened
        // again, both are loaded from the project; the lists' "clear" removes them, and the project saved then holds none. The
        // skybox's material shows on the main camera's Skybox, chosen or restored, and none once cleared.
        // (The project is opened once the home page has its templates: a page arriving after it is left stops the
        // downloads of lists for good, see DownloadHelper.JsonDownloader.)
        [Fact]
        public void GroundAndSkyboxAreChosenSavedRestoredAndCleared()
        {
            string path = ProjectTests.WriteProject("environment.fsv");
            // There are two runs of the Player on the same file. The first chooses and saves. The
            // second reopens, reads the camera's skybox, clears both and saves. Steps are
            // separated by '|'.
            foreach (var actions in new[] { "click toggle[3]|click SkyboxInfoItem|click GroundSelect|click GroundPreviewItem", "text Main Camera\nclick GroundSelect|click ClearGround|click ClearSkybox" })
            {
                var steps = new System.Collections.Generic.Queue<string>((actions + "|text Main Camera\nkeys LeftControl+S").Split('|'));
                // This is the write time before the run, used to tell when Ctrl+S has written the
                // file.
                var written = File.GetLastWriteTimeUtc(path);
                bool started = false;
                var (_, log) = StartTests.RunPlayer("mode=high", line =>
                {
                    if (line.Contains("GET http://www.vendor.example/client/resource/fsvs-template2?")) // the home page shows its templates, then the project is opened
                        return HomePageTests.Later($"file {path}\nclick OpenExistProject");
                    // After the save's echo, this blocks for up to 100 × 100 ms = 10 s until the
                    // write time changes, so "close" isn't sent before the save is on disk.
                    if (line == "[Player] keys LeftControl+S")
                        for (int i = 0; i < 100 && File.GetLastWriteTimeUtc(path) == written; i++) System.Threading.Thread.Sleep(100);
                    started |= line == "0"; // the project is restored
                    // Nothing is sent before the restore. After it, only "0" and the echoes of
                    // clicks and keys release the next step.
                    if (!started || line != "0" && !line.StartsWith("[Player] click") && !line.StartsWith("[Player] keys")) return null;
                    // Once the queue is empty, the Player is closed.
                    return HomePageTests.Later(HomePageTests.Later(steps.Count > 0 ? steps.Dequeue() : "close")); // each a moment after the last (downloads, loads)
                });
                Assert.DoesNotContain("Unable to open archive file", log);
                bool cleared = actions.Contains("Clear");
                Assert.True(Same(cleared ? null : "grass_ground", Entry(path, "____ground")) && Same(cleared ? null : "sunny_sky", Entry(path, "____skybox")), log);
                var skybox = Regex.Matches(log, @"\[Player\] text Main Camera: (.*)").Cast<Match>().Select(m => m.Groups[1].Value.Trim()).ToList();
                Assert.Equal(cleared ? new[] { "sunny_sky", "defaultSkybox" } : new[] { "sunny_sky" }, skybox); // chosen, or restored, then cleared: the default skybox
            }
        }
    }
}

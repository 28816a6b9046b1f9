using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ionic.Zip;
using LitJson;
using Xunit;

namespace Vision.Tests
{
    /// <summary>The editor's title and File menu, from the start (the Player) as a user runs them.</summary>
    public class EditorMenuTests
    {
        /// <summary>The user's actions, pairs of a line to wait for and what to do a second after it, in turn.</summary>
        static Func<string, string> Steps(params string[] whenThen)
        {
            int next = 0;
            return line => next < whenThen.Length && line == whenThen[next] ? HomePageTests.Later(whenThen[(next += 2) - 1]) : null;
        }

        const string HomePage = "[Player] scene 1 (HomePage) loaded", Restored = "0"; // "0": InitializeScene's log once a project is restored

        // The title's button opens the menu, a click on it keeps it, a click outside closes it; the menu's Open opens
        // another project in the editor (its own opener), which then takes a click and Ctrl+S; the title shows the file's
        // name, with "*" after the edit and without it once saved. A file that is not a project is refused, and the
        // editor is not left blocked (its operate mask hidden).
        [Fact]
        public void MenuOpensAnotherProjectAndTheTitleShowsItsState()
        {
            string first = ProjectTests.WriteProject("menu-first.fsv"), other = ProjectTests.WriteProject("menu-other.fsv");
            string bad = Path.Combine(Path.GetDirectoryName(first), "menu-bad.fsv");
            File.WriteAllText(bad, "not a project");
            var steps = Steps(HomePage, $"file {first}\nclick OpenExistProject",
                Restored, "text ProjectTitle\nclick ShowMenu", "[Player] click ShowMenu", "mouse 100 900", "[Player] mouse 100 900", "find EditorMenuSample",
                "[Player] find EditorMenuSample", "mouse 960 300", "[Player] mouse 960 300", "find EditorMenuSample\nclick ShowMenu", "[Player] click ShowMenu", $"file {other}\nclick OpenProj",
                Restored, "text ProjectTitle\nclick CreateNew", "[Player] click CreateNew", "text ProjectTitle\nkeys LeftControl+S", "[Player] keys LeftControl+S", "find ProjectTitle",
                "[Player] find ProjectTitle", "text ProjectTitle", // (the find once the save's frame is over, which may take over a second)
                "[Player] text ProjectTitle: menu-other.fsv", "click ShowMenu", "[Player] click ShowMenu", $"file {bad}\nclick OpenProj");
            var (_, log) = StartTests.RunPlayer("mode=high", line => line.StartsWith("[MessageBox] Error: ") ? "find EditorOperateMask" : steps(line),
                done: all => all.Contains("[Player] found EditorOperateMask"));

            var titles = Regex.Matches(log, @"\[Player\] text ProjectTitle: (\S*)").Cast<Match>().Select(m => m.Groups[1].Value);
            Assert.True(titles.SequenceEqual(new[] { "menu-first.fsv", "menu-other.fsv", "menu-other.fsv*", "menu-other.fsv" }), log);
            var found = Regex.Matches(log, @"\[Player\] found (.*EditorMenuSample.*)").Cast<Match>().Select(m => m.Groups[1].Value.Trim());
            Assert.Equal(new[] { "UI/EditorMenuSample", "UI/EditorMenuSample (hidden)" }, found); // open after a click on it, closed after one outside
            Assert.Equal(2, ProjectTests.ReadProject(other).Data.Length);
            Assert.Contains("[Player] found EditorOperateMask (hidden)", log);
        }

        // New from the menu: the editor with an empty project, 新建项目, which Ctrl+S saves where the user chooses.
        [Fact]
        public void MenuNewGivesAnEmptyProject()
        {
            string first = ProjectTests.WriteProject("menu-new-first.fsv"), saved = Path.Combine(Path.GetDirectoryName(first), "menu-new.fsv");
            File.Delete(saved);
            var (_, log) = StartTests.RunPlayer("mode=high", Steps(HomePage, $"file {first}\nclick OpenExistProject", Restored, "click ShowMenu",
                "[Player] click ShowMenu", "click CNewProj", "[Player] scene 2 (Editor) loaded", $"text ProjectTitle\nfile {saved}\nkeys LeftControl+S"),
                done: _ => File.Exists(saved) && ZipFile.IsZipFile(saved, true));

            Assert.Contains("[Player] text ProjectTitle: 新建项目\n", log.Replace("\r", ""));
            Assert.Empty(ProjectTests.ReadProject(saved).Data);
        }

        // Set scene centre after turning the camera keeps that view in the project (viewInfo.SceneCenter); the preview
        // starts there (then eases to the first canvas, here over 1000 s).
        [Fact]
        public void PreviewStartsAtTheSceneCentreSet()
        {
            string path = ProjectTests.WriteProject("menu-centre.fsv");
            var project = ProjectTests.ReadProject(path);
            project.Data[0].Canvas.EnterTime = 1000;
            using (var zip = ZipFile.Read(path))
            {
                zip.UpdateEntry("____config", new UTF8Encoding(false).GetBytes(JsonMapper.ToJson(project)));
                zip.Save();
            }
            const string turn = "drag 600 400 700 400 Mouse1+LeftAlt";
            var (_, log) = StartTests.RunPlayer("mode=high", Steps(HomePage, $"file {path}\nclick OpenExistProject", Restored, turn,
                "[Player] " + turn, "where Main Camera", "[Player] where Main Camera", "click ShowMenu", "[Player] click ShowMenu", "click SetSceneCenter\nkeys LeftControl+S",
                "[Player] keys LeftControl+S", "click ShowMenu\nclick EditorMenuSample/Preview", "Play", "where director"),
                done: all => all.Contains("/director at"));

            var centre = ProjectTests.ReadProject(path).EditorModule.viewInfo.SceneCenter;
            Assert.True(Math.Abs(UnityEngine.Mathf.DeltaAngle(centre.LocalEulerAngles.y, 0)) > 1, log); // turned
            var at = Regex.Match(log, @"/director at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\), heading (\d+)");
            Assert.True(at.Success, log);
            var position = new UnityEngine.Vector3(float.Parse(at.Groups[1].Value), float.Parse(at.Groups[2].Value), float.Parse(at.Groups[3].Value));
            Assert.True(UnityEngine.Vector3.Distance(position, centre.Position) < 0.05f, $"{position} {centre.Position}");
            Assert.True(Math.Abs(UnityEngine.Mathf.DeltaAngle(int.Parse(at.Groups[4].Value), centre.LocalEulerAngles.y)) < 1, $"{at.Value} {centre.LocalEulerAngles}");
        }
    }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using LitJson;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Animations, run from the start (the Player) with the editor's buttons and keys.</summary>
    public class AnimationTests
    {
        /// <summary>The animations that a saved project holds (animate.ainf): canvas uid → its clips, in order; null if none.</summary>
        internal static Dictionary<string, List<string>> ReadAnimates(string path)
        {
            // Any failure gives null, including the entry being absent. Callers poll this while
            // the Player may still be writing the file.
            try
            {
                using (var zip = ZipFile.Read(path))
                using (var reader = new StreamReader(zip["animate.ainf"].OpenReader()))
                    return JsonMapper.ToObject<Dictionary<string, List<string>>>(reader.ReadToEnd());
            }
            catch (System.Exception) { return null; } // not (fully) written yet
        }

        // 1 and 3. The animation panel's "add" opens the catalogue for the selected item (a new text); its second entry
        // animation (fade in) is added to the item's canvas, then the emphasis tab's "rotate and enlarge" (its Resources
        // clip); the save writes them into the project (animate.ainf), and the project opened again restores them (saved
        // again, it holds the same).
        [Fact]
        public void AnimationIsAddedSavedAndRestored()
        {
            string opened = ProjectTests.WriteProject("animated.fsv"), dir = Path.GetDirectoryName(opened);
            string saved = Path.Combine(dir, "animated-saved.fsv"), again = Path.Combine(dir, "animated-again.fsv");
            // Output files are removed first, so a file left by an earlier run cannot satisfy the
            // done condition.
            File.Delete(saved);
            File.Delete(again);
            // restored counts "0" lines, so only the first restore starts the steps. made counts
            // new texts, so only the second one leads to the emphasis clip and the save.
            int restored = 0, made = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {opened}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick CreateTextButton\nclick AnimationPanel") :
                line == "[Player] click AnimationPanel" ? HomePageTests.Later( // the new text is selected a moment after it is made
                    "click AddAnimate\nclick AnimateEnumPanel/prefab(Clone)[1]") :
                line == "[Player] click AnimateEnumPanel/prefab(Clone)[1]" ? HomePageTests.Later("click CreateTextButton") : // a second new text
                line == "[Player] click CreateTextButton" && ++made == 2 ? HomePageTests.Later($"click AddAnimate\nclick 强调动画\nclick AnimateEnumPanel/prefab(Clone)\nfile {saved}\nkeys LeftControl+LeftShift+S") : null,
                done: _ => ReadAnimates(saved) != null);

            var animates = ReadAnimates(saved);
            Assert.True(animates != null, log);
            var group = ProjectTests.ReadProject(saved).Data.Single();
            // The clips keep the order they were added in.
            var clips = animates[group.Canvas.uid].Select(a => new AnimateClipConstructInfo(a)).ToArray();
            Assert.Equal(new[] { typeof(A_YA_MviFadeIn).FullName, typeof(A_YA_MviSizeChange).FullName }, clips.Select(c => c.TypeName));
            // These are the texts other than the one the project was written with, in the order
            // they were made.
            var texts = group.Texts.Where(t => t.PlainText != "欢迎").ToArray();
            Assert.Contains(texts[0].uid, clips[0].config);
            Assert.Contains(texts[1].uid, clips[1].config);

            // restored carries on from the first run, so == 2 means this run's first restore.
            var (_, log2) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {saved}\nclick OpenExistProject" :
                line == "0" && ++restored == 2 ? $"file {again}\nkeys LeftControl+LeftShift+S" : null,
                done: _ => ReadAnimates(again) != null);
            Assert.Contains("restore animate finished.", log2);
            // The re-saved list must equal the first save's, string for string.
            Assert.Equal(animates[group.Canvas.uid], ReadAnimates(again)?[group.Canvas.uid]);
        }

        // Two new texts get a fade-in and a rotate-in; the rotate-in's row is selected and moved up (AnimationSettingExtent),
        // the canvas enter time is stepped down in CanvasSwitchAnimationSettingPanel, and the save holds both in the new order;
        // then the rotate-in is deleted through its settings (AnimatePropertiesPanel), the fade-in's type is changed there to a
        // rotate-in (the catalogue), and the next save holds that one only.
        [Fact]
        public void AnimationsAreReorderedRetypedAndDeleted()
        {
            string opened = ProjectTests.WriteProject("reordered.fsv"), dir = Path.GetDirectoryName(opened);
            string moved = Path.Combine(dir, "reordered-moved.fsv"), deleted = Path.Combine(dir, "reordered-deleted.fsv");
            File.Delete(moved);
            File.Delete(deleted);
            // made picks catalogue entry [1] for the first text and [2] for the second. picked
            // stops the later ChangeAnimate click on entry [2] from repeating the move-up and
            // save.
            int made = 0, picked = 0;
            // The row's label as shown, with its rich-text colour tag, used as the click target.
            const string rotateIn = "文本-旋转进入<color=grey>(进入)</color>";
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {opened}\nclick OpenExistProject" :
                line == "0" && made == 0 ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick AnimationPanel\nclick CreateTextButton") :
                line == "[Player] click CreateTextButton" ? HomePageTests.Later($"click AddAnimate\nclick AnimateEnumPanel/prefab(Clone)[{++made}]" + (made == 1 ? "\nclick CreateTextButton" : "")) :
                line == "[Player] click AnimateEnumPanel/prefab(Clone)[2]" && ++picked == 1 ? HomePageTests.Later($"click {rotateIn}\nclick Duration/__reduce") :
                line == "[Player] click Duration/__reduce" ? HomePageTests.Later($"click MoveUp\nfile {moved}\nkeys LeftControl+LeftShift+S") :
                line.Contains("[FileBrowser] -> " + moved) ? HomePageTests.Later($"click settingButton[1]\nclick DeleteAnimate\nclick settingButton[0]\nclick ChangeAnimate\nclick AnimateEnumPanel/prefab(Clone)[2]\nfile {deleted}\nkeys LeftControl+LeftShift+S") : null,
                done: _ => ReadAnimates(deleted) != null);

            var animates = ReadAnimates(moved);
            Assert.True(animates != null && ReadAnimates(deleted) != null, log);
            var group = ProjectTests.ReadProject(moved).Data.Single();
            // The enter time after one __reduce step, compared to three decimals.
            Assert.Equal(0.9f, group.Canvas.EnterTime, 3);
            var clips = animates[group.Canvas.uid].Select(a => new AnimateClipConstructInfo(a)).ToArray();
            Assert.Equal(new[] { typeof(A_YA_MviRotateIn).FullName, typeof(A_YA_MviFadeIn).FullName }, clips.Select(c => c.TypeName));
            var left = new AnimateClipConstructInfo(ReadAnimates(deleted)[group.Canvas.uid].Single());
            Assert.Equal(typeof(A_YA_MviRotateIn).FullName, left.TypeName); // the fade-in's type changed
            Assert.Equal(clips[1].config.Split('|')[2], left.config.Split('|')[2]); // on the fade-in's text
        }

        // Two new texts get a fade-in and a rotate-in; the rotate-in's row (the panel's rows lie under its middle, 46
        // apart) is dragged up to the fade-in's height (AnimationSettingPanel.GetPointerPointItem: 302 below the top), and the
        // save holds the rotate-in first.
        [Fact]
        public void AnimationRowIsDraggedAboveAnother()
        {
            string opened = ProjectTests.WriteProject("dragged.fsv"), saved = Path.Combine(Path.GetDirectoryName(opened), "dragged-saved.fsv");
            File.Delete(saved);
            int made = 0, width = 0, height = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
            {
                // The Player logs its window size, and the drag coordinates are taken from it. For
                // 1280x720 the drag goes from (640, 260) to (640, 425).
                var window = System.Text.RegularExpressions.Regex.Match(line, @"\[Player\] window (\d+)x(\d+)");
                if (window.Success) (width, height) = (int.Parse(window.Groups[1].Value), int.Parse(window.Groups[2].Value));
                return line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {opened}\nclick OpenExistProject" :
                    line == "0" && made == 0 ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick AnimationPanel\nclick CreateTextButton") :
                    line == "[Player] click CreateTextButton" ? HomePageTests.Later($"click AddAnimate\nclick AnimateEnumPanel/prefab(Clone)[{++made}]" + (made == 1 ? "\nclick CreateTextButton" : "")) :
                    line == "[Player] click AnimateEnumPanel/prefab(Clone)[2]" ? HomePageTests.Later(
                        $"drag {width / 2} {height / 2 - 100} {width / 2} {height - 295}\nfile {saved}\nkeys LeftControl+LeftShift+S") : null;
            }, done: _ => ReadAnimates(saved) != null);

            var animates = ReadAnimates(saved);
            Assert.True(animates != null, log);
            var group = ProjectTests.ReadProject(saved).Data.Single();
            Assert.Equal(new[] { typeof(A_YA_MviRotateIn).FullName, typeof(A_YA_MviFadeIn).FullName },
                animates[group.Canvas.uid].Select(a => new AnimateClipConstructInfo(a).TypeName));
        }

        // A clip's settings (AnimatePropertiesPanel): the duration and delay typed are the clip's (a delay that is no
        // number is shown and taken as 0); "apply to all" gives every clip of every canvas the duration typed.
        [Fact]
        public void ClipDurationAndDelayAreEditedAndAppliedToAll()
        {
            UnityEngine.EngineHost.Reset();
            new UnityEngine.GameObject("VisionAnimationSystem").AddComponent<VisionAnimationSystem>();
            var go = new UnityEngine.GameObject("AnimatePropertiesPanel", typeof(UnityEngine.RectTransform));
            var panel = go.AddComponent<AnimatePropertiesPanel>();
            var fields = new[] { "duration", "delay" }.Select(f => PropertyTests.Child<UnityEngine.UI.InputField>(go, f)).ToArray();
            // SetSerialized is given each field's GameObject name, which matches the panel's field
            // name.
            foreach (var f in fields) PropertyTests.SetSerialized(panel, f.name, f);
            foreach (var b in new[] { "ApplyDutationToAll", "ApplyDelayToAll", "ChangeAnimate", "DeleteAnimate" })
                PropertyTests.SetSerialized(panel, b, PropertyTests.Child<UnityEngine.UI.Button>(go, b));
            UnityEngine.EngineHost.Step();
            var clips = new[] { new AnimateInfo(null, new A_YA_MviFadeIn()), new AnimateInfo(null, new A_YA_MviFadeOut()) };
            foreach (var clip in clips)
                VisionAnimationSystem.AddAnimateInfo(clip, new UnityEngine.GameObject("canvas").AddComponent<MonoVisionCanvas>());

            AnimatePropertiesPanel.SetOn(clips[0], (UnityEngine.RectTransform)go.transform);
            fields[0].text = "2.5";
            // The panel takes the value on end of edit, so the event is raised by hand after
            // setting the text.
            fields[0].onEndEdit.Invoke(fields[0].text);
            fields[1].text = "soon";
            fields[1].onEndEdit.Invoke(fields[1].text);
            Assert.Equal(2.5f, clips[0].animate.Duration);
            Assert.Equal(0f, clips[0].animate.Delay);
            Assert.Equal("0", fields[1].text);
            // Confirms the second clip did not already have 2.5, so the last assertion shows the
            // apply.
            Assert.NotEqual(2.5f, clips[1].animate.Duration);
            go.transform.Find("ApplyDutationToAll").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.Equal(2.5f, clips[1].animate.Duration);
        }

        // A project whose animations name a type that no longer exists opens and is saved again, without that clip.
        [Fact]
        public void AnimationOfAnUnknownTypeIsDroppedAndTheProjectSaves()
        {
            string opened = ProjectTests.WriteProject("unknown-animation.fsv"), again = Path.Combine(Path.GetDirectoryName(opened), "unknown-animation-again.fsv");
            File.Delete(again);
            string uid = ProjectTests.ReadProject(opened).Data.Single().Canvas.uid;
            using (var zip = ZipFile.Read(opened))
            {
                zip.AddEntry("animate.ainf", JsonMapper.ToJson(new Dictionary<string, string[]> { [uid] = new[] { new AnimateClipConstructInfo { TypeName = "A_YA_Gone", config = "" }.ToString() } }));
                zip.Save();
            }
            int restored = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {opened}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? $"file {again}\nkeys LeftControl+LeftShift+S" : null,
                done: _ => ReadAnimates(again) != null, seconds: 60);
            Assert.True(ReadAnimates(again) != null, log);
            // The canvas keeps its entry, but with an empty list.
            Assert.Empty(ReadAnimates(again)[uid]);
        }
    }
}

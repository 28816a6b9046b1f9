using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using LitJson;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Animations (issue 9), run from the start (the Player) with the editor's buttons and keys.</summary>
    public class AnimationTests
    {
        /// <summary>The animations that a saved project holds (animate.ainf): canvas uid → its clips, in order; null if none.</summary>
        static Dictionary<string, List<string>> ReadAnimates(string path)
        {
            try
            {
                using (var zip = ZipFile.Read(path))
                using (var reader = new StreamReader(zip["animate.ainf"].OpenReader()))
                    return JsonMapper.ToObject<Dictionary<string, List<string>>>(reader.ReadToEnd());
            }
            catch (System.Exception) { return null; } // not (fully) written yet
        }

        // 1 and 3. The animation panel's "add" opens the catalogue for the selected item (a new text); its second entry
        // animation (fade in) is added to the item's canvas; the save writes it into the project (animate.ainf), and the
        // project opened again restores it (saved again, it holds the same).
        [Fact]
        public void AnimationIsAddedSavedAndRestored()
        {
            string opened = ProjectTests.WriteProject("animated.fsv"), dir = Path.GetDirectoryName(opened);
            string saved = Path.Combine(dir, "animated-saved.fsv"), again = Path.Combine(dir, "animated-again.fsv");
            File.Delete(saved);
            File.Delete(again);
            int restored = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {opened}\nclick OpenExistProject" :
                line == "0" && ++restored == 1 ? HomePageTests.Later("click GroupPlayControl/First\nclick toggle[1]\nclick CreateTextButton\nclick AnimationPanel") :
                line == "[Player] click AnimationPanel" ? HomePageTests.Later( // the new text is selected a moment after it is made
                    $"click AddAnimate\nclick AnimateEnumPanel/prefab(Clone)[1]\nfile {saved}\nkeys LeftControl+LeftShift+S") : null,
                done: _ => ReadAnimates(saved) != null);

            var animates = ReadAnimates(saved);
            Assert.True(animates != null, log);
            var group = ProjectTests.ReadProject(saved).Data.Single();
            var clip = new AnimateClipConstructInfo(animates[group.Canvas.uid].Single());
            Assert.Equal(typeof(A_YA_MviFadeIn).FullName, clip.TypeName);
            Assert.Contains(group.Texts.Single(t => t.PlainText != "欢迎").uid, clip.config);

            var (_, log2) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? $"file {saved}\nclick OpenExistProject" :
                line == "0" && ++restored == 2 ? $"file {again}\nkeys LeftControl+LeftShift+S" : null,
                done: _ => ReadAnimates(again) != null);
            Assert.Contains("restore animate finished.", log2);
            Assert.Equal(animates[group.Canvas.uid], ReadAnimates(again)?[group.Canvas.uid]);
        }
    }
}

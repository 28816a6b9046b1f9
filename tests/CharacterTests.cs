using System.Text.RegularExpressions;
using Xunit;

namespace Vision.Tests
{
    /// <summary>Characters of the 3D editor, from the start (the Player).</summary>
    public class CharacterTests
    {
        // From the home page, the movie director (scene 5): its character button opens the import window on the character
        // list's character (CharacterObjectDB, from the bundle "abc"), which lists the character's presets; the preset "背包"
        // hides the hat and shows the bag; Import places the character under the 3D root, selects it (the properties panel
        // is asked for its animations), adds its row to the timeline (VAEditor.CreateCharacter) and closes the window; opened
        // again, it lists the preset once.
        [Fact]
        public void ImportWindowListsPresetsThatShowAndHidePartsAndImportPlacesTheCharacterWithItsTimeline()
        {
            // END names no button, so its "no button" line appears only after every earlier
            // command has run.
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") ? HomePageTests.Later("click MovieDirecter") :
                line.Contains("[Player] scene 5 (MovieDirector) loaded") ? HomePageTests.Later("click Characters\nclick 背包/btn\nclick Import\n" +
                    "find character(Clone)/Hat\nfind character(Clone)/Bag\nfind TimelineGUI_Character(Clone)\nclick Import\nclick Characters\nfind 背包\nclick END") : null,
                done: all => all.Contains("no button to click: END"));

            // The preset's button was found and clicked.
            Assert.DoesNotContain("no button to click: 背包/btn", log);
            Assert.Contains("[Player] found 3D/character(Clone)/Hat (hidden)", log);
            // The line is anchored at both ends, so a "(hidden)" suffix fails the match and the
            // bag must be shown.
            Assert.Matches(@"(?m)^\[Player\] found 3D/character\(Clone\)/Bag$", log);
            Assert.Contains("Unable draw property charanim", log); // selected: the properties panel has no drawer for a character's animations
            Assert.Matches(@"(?m)^\[Player\] found VAEditor/.*/TimelineGUI_Character\(Clone\)$", log);
            Assert.Contains("[Player] no button to click: Import", log); // the window is closed
            Assert.Single(Regex.Matches(log, @"(?m)^\[Player\] found CharacterImportWindow/.*/背包$")); // its preset, once, at the second opening
        }

        // The movie director's menu: BackHome loads the home page again (through the loading scene).
        [Fact]
        public void BackHomeLeavesTheMovieDirectorForTheHomePage()
        {
            // Only the first home page load opens the movie director. Without the counter,
            // BackHome's return would open it again and never reach two loads.
            int homes = 0;
            var (_, log) = StartTests.RunPlayer("mode=high", line =>
                line.Contains("[Player] scene 1 (HomePage) loaded") && ++homes == 1 ? HomePageTests.Later("click MovieDirecter") :
                line.Contains("[Player] scene 5 (MovieDirector) loaded") ? HomePageTests.Later("click BackHome") : null,
                done: all => Regex.Matches(all, @"scene 1 \(HomePage\) loaded").Count == 2);

            // [\s\S]* spans line breaks, so this checks the order of the three loads across the
            // whole log.
            Assert.Matches(@"scene 5 \(MovieDirector\) loaded[\s\S]*scene 4 \(Loading\) loaded[\s\S]*scene 1 \(HomePage\) loaded", log);
        }
    }
}

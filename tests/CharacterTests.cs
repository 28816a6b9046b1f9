using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Vision.Tests.TimelineTests;

namespace Vision.Tests
{
    /// <summary>Characters of the 3D editor (issue 11).</summary>
    public class CharacterTests
    {
        // The character list (CharacterObjectDB, from the bundle "abc") opens in the import window, which lists the character's
        // presets; a preset hides and shows parts; Import places the character under the 3D root, selects it and adds its timeline.
        [Fact]
        public void ImportWindowListsPresetsThatShowAndHidePartsAndImportPlacesTheCharacterWithItsTimeline()
        {
            var editor = StartEditor();
            var window = Child<CharacterImportWindow>(editor, "CharacterImport");
            window.CharacterPreview = Child<RawImage>(window, "Preview");
            foreach (var f in new[] { "CloseBtn", "Import" }) Add<Button>(window, f);
            var list = Add<CharacterListPresetContainer>(window, "CharListContainer");
            Add<Scrollbar>(list, "scrollbar");
            var item = Item<CharacterListPresetLi>(list, "ds");
            Add<Text>(item, "txt");
            Set(item, "btn", item.gameObject.AddComponent<Button>());
            editor.CharacterImportWindow = window;

            var character = Assert.Single(VADatabase.EnumCharacters());
            window.Open(character);
            EngineHost.Step();
            Press(list, "背包");
            Click(window, "Import");
            EngineHost.Step(2);

            var placed = GameObject.FindGameObjectWithTag("3d").GetComponentInChildren<CharacterBehaviour>();
            Assert.False(placed.transform.Find("Hat").gameObject.activeSelf);
            Assert.True(placed.transform.Find("Bag").gameObject.activeSelf);
            Assert.Equal("idle", placed.CurrentMotion);
            Assert.Same(placed.gameObject, VAEditor.RuntimeEditor.Selection.activeGameObject);
            Assert.Same(placed, Assert.IsType<TimelineGUI_Character>(Assert.Single(VAEditor.ActiveTimelines)).Ctrl);
            Assert.False(window.gameObject.activeSelf);
        }
    }
}

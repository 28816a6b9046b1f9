/*
 * Scrollable list of character presets. DrawData recycles earlier rows, takes one row per
 * selection from the pool, and fills it with the selection and its matching description. It then
 * compares an assumed 22 units per row with the container's own height to decide whether the
 * scrollbar shows and how far content can move. Scrolling changes the VerticalLayoutGroup's top
 * padding rather than using a ScrollRect. A static field records which container the pointer is
 * over, and only that one reacts to the mouse wheel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using v3dCharacter.Character;
using CalraRio.Unity.UI;

public class CharacterListPresetContainer : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
{
    static CharacterListPresetContainer single;
    [SerializeField] private Ds ds;
    [SerializeField] Scrollbar scrollbar;
    float scrollable;
    /// <summary>
    /// Pool for the rows: its visibility check accepts every row, and new rows are cloned from the
    /// prefab under the prefab's own parent.
    /// </summary>
    [Serializable]
    private class Ds : UIPanelDataStruct<CharacterListPresetLi>
    {
        protected override Func<CharacterListPresetLi, bool> checkInVisibleMethod
        {
            get
            {
                return (obj) => true;
            }
        }

        protected override CharacterListPresetLi instantiate()
        {
            return GameObject.Instantiate(prefab, prefab.transform.parent);
        }
    }

    public bool PointerOn => single && single==this;

    public void OnPointerExit(PointerEventData eventData)
    {
        // Clears only if this container is the current one, so leaving another container does not
        // cancel this one's hover.
        if (single && single == this) single = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        single = this;
    }

    
    void Start()
    {
        scrollbar.onValueChanged.AddListener(ScrollChanged);
    }

    private void Update()
    {
        if (PointerOn && scrollbar.gameObject.activeInHierarchy)
        {
            // Subtracting the wheel delta makes scrolling down move toward the list's end;
            // Scrollbar.value stays clamped to 0 through 1.
            scrollbar.value -= UserInputUtility.GetMouseWheel(); ;
        }

    }

    private void ScrollChanged(float arg0)
    {
        if (scrollbar.gameObject.activeInHierarchy)
        {
            float percentage = scrollbar.value;
            var layout = GetComponent<VerticalLayoutGroup>();
            RectOffset off = layout.padding;
            // The padding turns negative to shift rows up. For example, 10 rows give 220 units;
            // with a height of 150, scrollable is 70, so a value of 0.5 sets the top to -35.
            off.top = -(int)(percentage * scrollable);
            layout.padding = off;
            // Rebuilt at once so the new padding shows this frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
        }

    }

    internal void DrawData(CharacterDataObject charData)
    {
        var list = charData.CharacterSelections;
        ds.ClearAlreadyDisplay();

        for (int i = 0; i < list.Length; i++)
        {
            var selection = list[i];
            var li = ds.GetT();
            li.Prepare();
            // Descriptions are read at the same index, so CharacterDesciptions must be at least as
            // long as CharacterSelections.
            li.SetOptions(selection, charData.CharacterDesciptions[i]);
            ds.alreadyDisplay.Add(li);
        }

        var len = (transform as RectTransform).rect.size.y;
        var total = 22 * list.Length;
        if (total > len)
        {
            scrollable = total - len;
            // Handle size is the visible fraction; for example, 150 / 220 ≈ 0.68.
            scrollbar.size = len / total;

            scrollbar.gameObject.SetActive(true);
        }
        else
        {
            scrollbar.gameObject.SetActive(false);
            // Content that fits resets the scroll range; the padding offset from a previous list
            // is left as it was.
            scrollable = 0;
        }
    }
}

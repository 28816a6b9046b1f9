/*
 * A pooled hierarchy row bound to one MonoVisionItem3D. SetItem places the row at the item's y
 * position and shows a numbered, shortened name. Update polls VisionApp.D3Selecter every frame and
 * recolors only when the selection state flips. A click selects the item and, 0.125 s later, sends
 * focus to the scene input. Recycle resets the colors and flag so a reused row starts deselected.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CalraRio;
using CalraRio.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HierarchyItem3D : MonoBehaviour, IRecyclable
{
    #region unity instance
    [SerializeField]
    Text txtComponent;
    #endregion

    private RectTransform m_rect;
    public RectTransform rect
    {
        get
        {
            // Lazily cached; the cast is done again whenever the cached reference tests false.
            if (!m_rect)
            {
                m_rect = transform as RectTransform;
            }
            return m_rect;
        }
    }

    public MonoVisionItem3D ReferenceItem { get; private set; }

    Image img;
    Color gblue = VisionHelper.ToColor(6329065);
    Color gGrey = VisionHelper.ToColor(3289650);
    bool m_isSelected;

    /// <summary>
    /// Maximum number of name characters shown before the name is cut and suffixed with "...".
    /// </summary>
    int size = 16;

    void Start()
    {
        img = GetComponent<Image>();
        this.RawComponent<Button>().onClick.AddListener(btnClick);
    }

    void Update()
    {
        UpdateSelectedState();
    }

    void UpdateSelectedState()
    {
        // m_isSelected mirrors the colors last applied, so they change only on transitions, not
        // every frame.
        if(m_isSelected != VisionApp.D3Selecter.IsObjectSelect(ReferenceItem))
        {
            m_isSelected = !m_isSelected;
            if(m_isSelected)
            {
                MarkAsObjectSelect();
            }
            else
            {
                MarkAsObjectDeSelect();

            }
        }
    }

    bool MouseInAction()
    {
        return Input.GetMouseButton(0) || Input.GetMouseButton(1);
    }


    void MarkAsObjectSelect()
    {
        img.color = gblue;
        txtComponent.color = Color.white;
    }

    void MarkAsObjectDeSelect()
    {
        img.color = Color.white;
        txtComponent.color = gGrey;
    }


    void btnClick()
    {
        VisionApp.D3Selecter.Select(ReferenceItem);
        SendFocusLater();
    }

    void SendFocusLater()
    {
        CoroutineHelper.DoInLater(() =>
        {
            // RuntimeSceneInput is searched for when the delayed callback runs, not cached.
            FindObjectOfType<Battlehub.RTHandles.RuntimeSceneInput>().SendFocus();
        }, .125f);
    }

    #region 对象池部分
    public void Prepare()
    {
        gameObject.SetActive(true);
    }

    public void Recycle()
    {
        MarkAsObjectDeSelect();
        m_isSelected = false;
        gameObject.SetActive(false);
    }

    internal void SetItem(HierarchyPanel.VirtualPanelItem item)
    {
        this.ReferenceItem = item.item;

        // Only y is replaced; the row keeps its current x.
        var pos = rect.anchoredPosition;
        pos.y = item.position_y;

        txtComponent.text = GetDisplayName(item);
        txtComponent.alignment = TextAnchor.MiddleLeft;

        rect.anchoredPosition = pos;
    }

    string GetDisplayName(HierarchyPanel.VirtualPanelItem item)
    {
        // Example: index 3 and name "Tree(Clone)" show "#3:Tree" and rename this GameObject
        // "3.Tree"; a 20-character name shows its first 16 characters plus "...".
        string content = Regex.Replace(item.item.name, @"\(Clone\)", string.Empty).Trim();
        name = string.Format("{0}.{1}", item.index, content);
        return string.Format("#{0}:{1}", item.index, content.Length>size?content.Substring(0, size)+"...":content);
    }
    #endregion
}

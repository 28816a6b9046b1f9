/*
 * Every FixedUpdate lays out this object's children on a grid anchored at the top-left. Each line
 * holds as many children as fit in width, and there are as many lines as fit in the screen height
 * minus top and bottom. Children beyond that count are left as they were.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LimitedPanel : UIBehaviour
{
    [SerializeField] float width = 300;
    [SerializeField] Vector2 size = Vector2.zero;
    [Tooltip("有且仅有左上角偏移生效")][SerializeField] Vector2 padding_offset = Vector2.zero;
    [SerializeField] Vector2 spacing = Vector2.zero;
    private float height => Screen.height - top - bottom;
    private Vector2 size_offset => spacing + size;
    [SerializeField] int top;
    [SerializeField] int bottom;

    private void FixedUpdate()
    {
        RecalculateLayout();
    }
    void RecalculateLayout()
    {
        int all = base.transform.childCount;
        float max = GetMaxCount();
        for (int i = 0; i < all; i++)
        {
            var child = base.transform.GetChild(i) as RectTransform;
            if (max < i + 1) continue;
            if (child)
            {
                child.pivot = Vector2.up;
                child.sizeDelta = size;
                child.anchorMax =
                    child.anchorMin = Vector2.up;
                child.anchoredPosition = GetPositionByIndex(i);
            }
        }
    }

    float m_maxRowCount = 3;
    private float m_maxColCount = 99;

    /// <summary>
    /// Also stores the per-line and line counts that GetPositionByIndex reads, so it has to run
    /// first; e.g. width 300, size.x 90, spacing.x 10 fit 310 / 100 = 3 per line.
    /// </summary>
    public uint GetMaxCount()
    {
        m_maxRowCount = (int)((width + spacing.x) / (size.x + spacing.x));
        m_maxColCount = (int)((height + spacing.y) / (size.y + spacing.y));

        return (uint)(m_maxColCount * m_maxRowCount);
    }

    Vector2 GetPositionByIndex(int i)
    {

        m_maxRowCount = m_maxRowCount==0?1: m_maxRowCount;
        int y = i / (int)m_maxRowCount;
        int x = i % (int)m_maxRowCount;
        return size_offset * new Vector2(x, -y) + padding_offset;
    }
}

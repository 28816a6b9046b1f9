/*
 * Stacks a panel's items downward from position: height 132 from 0 gives Location -66 and moves
 * position to -132.
 */
using UnityEngine;

public class PropertiesPanelSample
{
    PropertiesPanel virtualPanel;

    public RectTransform Rect;
    public int position;

    void Draw()
    {
        foreach (var item in virtualPanel)
        {
            item.Location = position - item.Height / 2 - item.Height % 2;
            position -= item.Height;
            item.Create(Rect);
        }
    }
}

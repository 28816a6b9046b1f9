/*
 * Panel for editing several selected items at once. Each box change runs a lambda over every
 * selected MonoVisionItem, but only when two or more are selected. Offset boxes move items
 * relative to where they were, while size, alpha and angle write the same absolute value to every
 * item. SyncPanel resets the offset, alpha and angle boxes each time the panel is shown.
 */
using System;
using UnityEngine;
using Vision.Module;

public class MixedPropertiesPanel : EditorPanel<MixedPropertiesPanel>
{
    public NumberBox offsetX;
    public NumberBox offsetY;

    public NumberBox width;
    public NumberBox height;

    public NumberBox Alpha;
    public NumberBox AngleZ;

    /// <summary>
    /// Last values typed into the offset boxes, kept so each change can be turned into a delta.
    /// </summary>
    private float lastOffsetX;
    private float lastOffsetY;

    void Start()
    {
        offsetX.OnValueChanged.AddListener(value => SetOffsetX(value));
        offsetY.OnValueChanged.AddListener(value => SetOffsetY(value));

        width.OnValueChanged.AddListener(value => SetSizeX(value));
        height.OnValueChanged.AddListener(value => SetSizeY(value));

        Alpha.OnValueChanged.AddListener(value => SetAlphaMultiple(value));
        AngleZ.OnValueChanged.AddListener(value => SetAngleZOffAll(value));
        OnVisibleChanged.AddListener(SyncPanel);

        SyncPanel();
    }

    private void SyncPanel(bool visible=true)
    {
        if (!visible)
            return;
        // Zeroing the stored offsets together with the boxes makes the next edit start a fresh
        // delta from the items' current positions.
        lastOffsetX = 0; lastOffsetY = 0;
        offsetX.SetValue(0); offsetY.SetValue(0);
        Alpha.SetValue(1); AngleZ.SetValue(0);
    }

    /// <summary>
    /// A null editor, data or selection list, or fewer than two selected items, ends the call with
    /// no effect.
    /// </summary>
    private void EnummviMethod(Action<MonoVisionItem> method)
    {
        if (VisionApp.Editor?.Data?.SelectedItems == null)
            return;
        if (VisionApp.Editor.Data.SelectedItems.Count < 2)
            return;
        foreach (var mvi in VisionApp.Editor.Data.SelectedItems)
        {
            method?.Invoke(mvi);
        }
    }

    void SetAngleZOffAll(float value)
    {
        EnummviMethod(mvi =>
        {
            if (!mvi) return;
            var euler = mvi.transform.localEulerAngles;
            euler.z = value;
            mvi.transform.localEulerAngles = euler;
        });
    }
    void SetAlphaMultiple(float value)
    {
        EnummviMethod(mvi=>
        {
            if(!mvi)return;
            // Only text and image items get their alpha changed; other item kinds are skipped.
            if (mvi is MonoVisionText)
            {
                var mvt = mvi as MonoVisionText;
                var c = mvt.txtComponent.color;
                c.a = value;
                mvt.txtComponent.color = c;
            }
            if (mvi is MonoVisionImage)
            {
                var mvim = mvi as MonoVisionImage;
                var c = mvim.RawImage.color;
                c.a = value;
                mvim.RawImage.color = c;
            }
        });
    }
    void SetSizeY(float value)
    {
        EnummviMethod(mvi =>
        {
            // Writes the value straight into sizeDelta, without the scaling by 1000 used in the
            // single-image panel.
            Vector2 vector2 = mvi.Rect.sizeDelta;
            vector2.y = value;
            mvi.Rect.sizeDelta = vector2;
        });
    }

    void SetSizeX(float value)
    {
        EnummviMethod(mvi=>
        {
            Vector2 vector2 = mvi.Rect.sizeDelta;
            vector2.x = value;
            mvi.Rect.sizeDelta = vector2;
        });
    }

    void SetOffsetY(float value)
    {
        // Changing the box from 0 to 5 moves every item up 5; a following change to 3 moves them
        // down 2, since only the difference is applied.
        float delta = value - lastOffsetY;
        lastOffsetY = value;
        EnummviMethod(mvi=>
        {
            mvi.Rect.anchoredPosition += Vector2.up * delta;
        });
    }

    private void SetOffsetX(float value)
    {
        float delta = value - lastOffsetX;
        lastOffsetX = value;
        EnummviMethod(mvi=>
        {
            mvi.Rect.anchoredPosition += Vector2.right * delta;
        });
    }
}

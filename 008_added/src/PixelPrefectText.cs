/*
 * UI Text that exposes its text and a full redraw. Once EnableIgnoreDimensionChange is called, it
 * stops reacting to RectTransform size changes.
 */
using UnityEngine.UI;

/// <summary>
/// 按原尺寸（像素对齐）显示的 UI 文本：菜单项、面板标签
/// </summary>
public class PixelPrefectText : Text
{
    bool ignoreDimensionChange;

    public string Text
    {
        get { return text; }
        set { text = value; }
    }

    public void SetDirty()
    {
        SetAllDirty();
    }

    /// <summary>
    /// 父级尺寸变化时不再重排（面板切换时保持原尺寸）
    /// </summary>
    public void EnableIgnoreDimensionChange()
    {
        ignoreDimensionChange = true;
    }

    /// <summary>
    /// Skipping the base call leaves the text's layout and mesh as they were.
    /// </summary>
    protected override void OnRectTransformDimensionsChange()
    {
        if (!ignoreDimensionChange)
            base.OnRectTransformDimensionsChange();
    }
}

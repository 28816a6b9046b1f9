/*
 * Mirrors the selection of 3D items onto the runtime editor's selection, which is resolved from
 * IOC on every access. While that selection is null, the check returns false and Select does
 * nothing. Selecting null clears the selection.
 */
using Battlehub.RTCommon;

/// <summary>
/// 3D物体的选择：选中的即运行时编辑器（IRTE）选中的物体，属性面板与手柄都跟随它
/// </summary>
public class VisionD3Selecter
{
    static IRuntimeSelection Selection => IOC.Resolve<IRTE>()?.Selection;

    public bool IsObjectSelect(MonoVisionItem3D item)
    {
        var objects = Selection?.objects;
        return item && objects != null && System.Array.IndexOf(objects, item.gameObject) >= 0;
    }

    public void Select(MonoVisionItem3D item)
    {
        if (Selection != null)
            Selection.objects = item ? new UnityEngine.Object[] { item.gameObject } : null;
    }
}

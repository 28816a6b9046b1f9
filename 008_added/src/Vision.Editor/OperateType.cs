/*
 * Kinds of operation on the selection: none, move, rotate or resize.
 */
namespace Vision.Editor
{
    /// <summary>
    /// 2D编辑器对选中内容的操作：无、移动、旋转、缩放尺寸
    /// </summary>
    public enum OperateType
    {
        Null,
        Translate,
        Ratate,
        Resize,
    }
}

/*
 * Handles for an operation: the center, or an edge or corner of the outline.
 */
namespace Vision.Editor
{
    /// <summary>
    /// 操作所用的手柄：中心，或轮廓九宫格上的边与角
    /// </summary>
    public enum OperateAxis
    {
        Center,
        top,
        down,
        left,
        right,
        topLeft,
        topRight,
        downLeft,
        downRight,
    }
}

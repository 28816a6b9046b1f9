/*
 * Lists the kinds of bounds with explicit values; Sprite is 5, after None at 4.
 */
namespace Battlehub.RTCommon
{
    public enum BoundsType
    {
        Any = 0,
        Mesh = 1,
        SkinnedMesh = 2,
        Custom = 3,
        None = 4,
        Sprite = 5
    }
}

/*
 * Draws through the given camera, filtered by a culling mask.
 */
using UnityEngine;

namespace Battlehub.RTCommon
{
    public interface IGL
    {
        void Draw(int cullingMask, Camera camera);
    }
}

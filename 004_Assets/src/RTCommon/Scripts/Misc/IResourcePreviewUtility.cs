/*
 * Makes preview bytes for a UnityEngine.Object and texture snapshots of GameObjects.
 */
using UnityEngine;

namespace Battlehub.RTCommon
{
    public interface IResourcePreviewUtility
    {
        byte[] CreatePreviewData(Object obj);
        Texture2D TakeSnapshot(GameObject go);
    }
}

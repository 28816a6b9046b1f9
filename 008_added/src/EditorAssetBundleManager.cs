/*
 * Always reports failure with a null GameObject, so callers go on to their own handling.
 */
using UnityEngine;

/// <summary>
/// 编辑器下的资源包回退：本地找不到资源包时，在 Unity 编辑器的工程资源（AssetDatabase）中按包名与对象名查找预制体。
/// 发布的程序没有编辑器的资源数据库，所以这里总是查不到。
/// </summary>
public static class EditorAssetBundleManager
{
    public static bool TryLoadGameObject(string bundleName, string objectName, out GameObject go)
    {
        go = null;
        return false;
    }
}

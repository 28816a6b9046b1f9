/*
 * Turns AssetsInfo byte data into Unity AssetBundles, either synchronously or through a coroutine.
 * The coroutine reads the bytes on a worker thread, then loads the bundle asynchronously while a
 * loading overlay and the AssetsUtility.IsAssetsbundleLoading flag stay set. AssetInfo rows
 * resolve to prefabs through VisionApp.
 */
using CalraRio.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Vision.Assets;
public static partial class VisionHelper
{
    /// <summary>
    /// 得到一个AssetsBundle，从Vision资源包信息<see cref="AssetsInfo"/>中
    /// </summary>
    /// <param name="info">vision资源包信息</param>
    /// <returns>unity资源包</returns>
    public static AssetBundle GetAssetsBundle(this AssetsInfo info) => AssetBundle.LoadFromMemory(info.Data);
    /// <summary>
    /// 异步方式载入Vision资源包
    /// </summary>
    /// <param name="info">vision资源包信息</param>
    /// <param name="abHandler">加载成功后回调</param>
    public static void AsyncGetAssetsBundle(this AssetsInfo info, Action<AssetBundle> abHandler)
    {
        CoroutineHelper.PushCoroutine(AsyncLoadAssetBundle(info, abHandler));
    }

    static IEnumerator AsyncLoadAssetBundle(AssetsInfo info, Action<AssetBundle> abHandler)
    {
        LoadingBlock.SetOn("请稍后...");
        AssetsUtility.IsAssetsbundleLoading = true;
        // Reading Data may hit the disk on first access, so it runs on the thread pool and the
        // coroutine polls once per frame until the read ends.
        Task<byte[]> start = Task.Run(() => info.Data);
        while (!start.IsCompleted)
        {
            yield return new WaitForEndOfFrame();
        }
        // On a failed read, the flag and overlay are reset and the handler is never called.
        if (start.IsFaulted)
        {
            Debug.LogException(start.Exception);
            AssetsUtility.IsAssetsbundleLoading = false;
            LoadingBlock.SetOff(" Async load bundle asset utility");
            yield break;
        }
        var request = AssetBundle.LoadFromMemoryAsync(start.Result);
        yield return request;
        while (!request.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        var ab = request.assetBundle;
        // The handler runs before the flag is cleared, so any code that checks
        // IsAssetsbundleLoading inside it still sees true.
        abHandler.Invoke(ab);
        AssetsUtility.IsAssetsbundleLoading = false;
        LoadingBlock.SetOff(" Async load bundle asset utility");
    }

    public static GameObject GetObject(this AssetInfo asset) => VisionApp.LoadPrefab(asset.BundleFileName, asset.ObjectName);
}

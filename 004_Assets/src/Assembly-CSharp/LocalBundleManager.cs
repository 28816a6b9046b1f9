/*
 * Loads asset bundles from memory or from files. A bundle Unity already has loaded under the
 * file's name is reused; otherwise the bundle is cached by file name in Bundles, and a cached
 * entry is reloaded if it has since been unloaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public class LocalBundleManager
{
    Dictionary<string, AssetBundle> Bundles;

    public LocalBundleManager()
    {
        Bundles = new Dictionary<string, AssetBundle>();
    }


    /// <summary>
    /// Any exception from loading is swallowed and reported as null.
    /// </summary>
    public AssetBundle LoadFromMemory(byte[] data)
    {
        try
        {
            return AssetBundle.LoadFromMemory(data);
        }
        catch (Exception)
        {
            return null;
        }
    }
    public AssetBundle LoadFromFile(string fileName)
    {
        var abFile = new FileInfo(fileName);
        var loadedab = new List<AssetBundle>(AssetBundle.GetAllLoadedAssetBundles()).Find(bundle => bundle.name == abFile.Name);
        if (loadedab)
        {
            return loadedab;
        }
        if (!Bundles.ContainsKey(abFile.Name))
        {
            var ab = AssetBundle.LoadFromFile(fileName);
            Bundles.Add(abFile.Name, ab);
        }
        // Unity's null test catches a bundle that was unloaded or failed to load, and that bundle
        // is then loaded again synchronously.
        if (!Bundles[abFile.Name])
        {
            Bundles[abFile.Name] = AssetBundle.LoadFromFile(fileName);
        }
        return Bundles[abFile.Name];
    }
    public IEnumerator LoadFromFileAsync(string fileName, Action<AssetBundle> OnFinished)
    {
        Debug.Log("get ready to load bundle from " + fileName);
        var abFile = new FileInfo(fileName);
        var loadedab = new List<AssetBundle>(AssetBundle.GetAllLoadedAssetBundles()).Find(bundle => bundle.name == abFile.Name);
        if (loadedab)
        {
            OnFinished?.Invoke(loadedab);
            yield break;
        }
        if (!Bundles.ContainsKey(abFile.Name))
        {
            var abr = AssetBundle.LoadFromFileAsync(fileName);
            yield return abr;
            // The key is checked again because another load of the same file may have finished
            // while this one was waiting.
            if (!Bundles.ContainsKey(abFile.Name))
                Bundles.Add(abFile.Name, abr.assetBundle);
        }
        if (!Bundles[abFile.Name])
        {
            Bundles[abFile.Name] = AssetBundle.LoadFromFile(fileName);
        }
        OnFinished?.Invoke(Bundles[abFile.Name]);
    }


}

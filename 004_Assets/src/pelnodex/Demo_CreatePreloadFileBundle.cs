/*
 * On start, asks for .manifest files and loads the bundle each one describes, skipping dependency
 * files. It loads each listed dependency once into Depends and renders a 100x100 preview of each
 * listed prefab. Every preview is saved as a base64 PNG in an AssetInfo record. All records are
 * written as one JSON array to saveName, and then the dependency bundles are unloaded.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LitJson;
using System.Diagnostics;
using static VisionApp;
using Debug = UnityEngine.Debug;
using System;
using System.Text.RegularExpressions;
[System.Obsolete]
public class Demo_CreatePreloadFileBundle : MonoBehaviour
{
    /// <summary>
    /// Output path, relative to the working directory unless absolute.
    /// </summary>
    public string saveName = "output.pprl";
    /// <summary>
    /// Any selected path containing this text is skipped as a top-level bundle.
    /// </summary>
    const string dependence = "dependence";
    const string t_prefab = ".prefab";
    private void Start()
    {
        var files = getFiles();
        SaveAsset(new List<string>(files));
    }
    /// <summary>
    /// Holds a loaded dependency bundle, keyed in Depends by dependency name.
    /// </summary>
    class usage {
        public AssetBundle bundle;
        public List<GameObject> Users= new List<GameObject>();
    }
    Dictionary<string,usage> Depends =new Dictionary<string, usage>() ;
    private string[] getFiles()
    {
        return FileBrowser.OpenFiles("manifest文件|*.manifest");
    }

    private void SaveAsset(List<string> files)
    {
        int append = 0;
        Resources.UnloadUnusedAssets();
        var startTime = System.DateTime.Now;
        preloadDats = new List<AssetInfo>();
        // Configures the preview generator once, before any preview is rendered.
        RuntimePreviewGenerator.TransparentBackground = true;
        RuntimePreviewGenerator.OrthographicMode = true;
     
        foreach (string s in files)
        {
            append++;
            var progress = ((float) append / files.Count);
            HandleBundleFile(s);
        }
        string result = JsonMapper.ToJson(preloadDats);
        File.WriteAllText(saveName, result);
        // Dependency bundles stay loaded across all files so that later bundles can share them;
        // they are unloaded, along with their loaded objects, only after the JSON is written.
        foreach (var usage in this.Depends)
        {
            usage.Value.bundle.Unload(true);
        }
        Depends = new Dictionary<string, usage>();
            }

    private void HandleBundleFile(string fileName) //处理某个文件
    {
        Manifest mf = Manifest.CreateFromFile(fileName);
         // Strips the 9-character ".manifest" suffix to get the bundle path: "C:/x/rooms.manifest"
         // becomes "C:/x/rooms".
         fileName = fileName.Remove(fileName.Length - 9);
        if (!File.Exists(fileName))
        {
            Debug.LogError($"File Not Found:{fileName}");
            return;
        }
        if (fileName.Contains(dependence))
        {
            Debug.Log($"find depend file:{fileName}");
            return;
        }
        if (mf.Dependencies.Length != 0)
        {
            for (int i = 0; i < mf.Dependencies.Length; i++)
            {
                // Dependencies already loaded for an earlier file are not loaded again.
                if (Depends.ContainsKey(mf.Dependencies[i])) continue;
                var dependencyName = mf.Dependencies[i];
                if (dependencyName.Equals("[]")) continue;
                Debug.Log("Add dep:" + dependencyName);
                // Dependency files are looked up in the same folder as the bundle.
                string bundleParent = new FileInfo(fileName).Directory.FullName + "/" ;
                var path =bundleParent+  dependencyName;
                var dependency = new usage() {
                    bundle = VisionApp.LocalBundleManager.LoadFromFile(path),
                    Users = new List<GameObject>()};
                Depends.Add(dependencyName, dependency);
            }
        }

        AssetBundle visionAssetBundle = VisionApp.LocalBundleManager.LoadFromFile(fileName);
        List<GameObject> Assets = new List<GameObject>(visionAssetBundle.LoadAllAssets<GameObject>());
        float thumbStep = 0;
        for (int i = 0; i < mf.Assets.Length; i++)
        {
            // Matches the loaded prefab by name after removing ".prefab" from the manifest entry:
            // "Chair.prefab" looks for "Chair".
            GameObject g = Assets.Find(_go => _go.name == Regex.Replace(mf.Assets[i],t_prefab,string.Empty));
            if (!g)
            {
                Debug.LogError($"Unable find gameobject:{mf.Assets[i]}");
                // Returning here leaves this file's remaining assets unprocessed.
                return;
            }
            thumbStep++;
            int maxSize = 100;
            // Renders a 100x100 preview, encodes it as PNG, then as base64 so it fits in the JSON.
            var bts = RuntimePreviewGenerator.GenerateModelPreview(g.transform, maxSize, maxSize, true).EncodeToPNG();
            string base64String = Convert.ToBase64String(bts);
            var asdefsd = new AssetInfo()
            {
                BundleFileName = new FileInfo(fileName).Name,
                ObjectName = g .name,
                Thumbnail = base64String
            };
            preloadDats.Add(asdefsd);
        }
        // Unloads the bundle together with every object loaded from it.
        visionAssetBundle.Unload(true);
    }
    List<AssetInfo> preloadDats;
}

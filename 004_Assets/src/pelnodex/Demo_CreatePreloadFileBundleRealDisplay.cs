/*
 * Asks for .manifest files and, for each one whose path does not contain "dependence", loads its
 * dependencies and then its bundle. It instantiates every listed prefab at a random point on the
 * X/Z plane. The dependency names in loaded are shared across all files, so each dependency is
 * loaded at most once.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using LitJson;
using TMPro;
using UnityEngine;
using static VisionApp;
[System.Obsolete]
public class Demo_CreatePreloadFileBundleRealDisplay : MonoBehaviour
{
    public int range = 100;
    private void Start()
    {
        var files = FileBrowser.OpenFiles("manifest文件|*.manifest");
        List<string> loaded = new List<string>();
        for (int i = 0; i < files.Length; i++)
        {
            if (files[i].Contains("dependence")) continue;
            var mf = Manifest.CreateFromFile(files[i]);
            string parent = new FileInfo(files[i]).Directory.FullName + "/";
            foreach (var item in mf.Dependencies)
            {
                if (!loaded.Contains(item))
                {
                    string path = parent + item;
                    if (File.Exists(path)) 
                        VisionApp.LocalBundleManager.LoadFromFile(path);
                    else
                            Debug.LogError("missing dependence " + item);
                    // Marked even when the file is missing, so its error is logged only once.
                    loaded.Add(item);
                }
            }
            // Strips ".manifest" (9 characters) to get the bundle path.
            string fileName = files[i].Remove(files[i].Length - 9);
            AssetBundle assetBundle = VisionApp.LocalBundleManager.LoadFromFile(fileName);

            foreach (var item in mf.Assets)
            {
                string objectName =Regex.Replace(item,".prefab", string.Empty);
                GameObject g = assetBundle.LoadAsset<GameObject>(objectName);
                if (!g)
                {
                    Debug.LogWarning(":" + objectName);
                    continue;
                }
                var go = Instantiate(g);
                go.name = objectName;

                // range is an int, so the integer Random.Range is used with an exclusive maximum:
                // with range 100, each coordinate is a whole number from -100 to 99.
                go.transform.position = new Vector3(Random.Range((-range), range), 0, Random.Range((-range), range));
            }
        }
    }
}

/*
 * Lets the user pick .pprl files, the JSON list of AssetInfo that Demo_CreatePreloadFileBundle
 * writes. For each record it clones the template RawImage under the same parent, names the clone
 * bundle_+_object, and shows its thumbnail through AssetInfo's Texture2D cast.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
[System.Obsolete]
public class Demo_LoadPprlFile : MonoBehaviour
{
    public RawImage prefab;
    void Start()
    {
        // The template is hidden so that only its clones are visible.
        prefab.gameObject.SetActive(false);
        string[] files = FileBrowser.OpenFiles("PPRL|*.pprl");
        foreach (var file in files)
        {
            var content = File.ReadAllText(file);
            List<AssetInfo> textures = JsonMapper.ToObject<List<AssetInfo>>(content);
            foreach (var texture in textures)
            {
                var go = Instantiate(prefab, prefab.transform.parent);
                go.name = texture.BundleFileName+"_+_"+ texture.ObjectName;
                go.gameObject.SetActive(true);
                go.texture = (Texture2D)texture;
            }
        }


    }
}

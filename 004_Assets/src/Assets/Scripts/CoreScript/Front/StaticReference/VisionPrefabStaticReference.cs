/*
 * Keeps two static lookups of already-loaded prefab instances, one keyed by a URL string and one
 * keyed by AssetInfo, so other code can fetch a stored instance without loading it again. Start
 * creates both dictionaries and OnDestroy clears them, so Register needs Start to have run; the
 * Get methods return null before that or for an unknown key. Registering disables the colliders
 * under the instance and renames it, and the AssetInfo variant also deactivates it. A key that is
 * already present returns true without replacing the stored instance.
 */
using CalraRio.Unity;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

//平台内素材的静态实例引用
public class VisionPrefabStaticReference : MonoBehaviour
{
    static Dictionary<string, GameObject> netItemMap;//万维网素材
    static Dictionary<AssetInfo, GameObject> buildInObjectMap;//内置素材
    static VisionPrefabStaticReference single;

    public static GameObject GetGameObject(string url)
    {
        if (netItemMap != null && netItemMap.ContainsKey(url))
        {
            return netItemMap[url];
        }
        return null;
    }
    public static GameObject GetGameObject(AssetInfo info)
    {
        if (buildInObjectMap != null && buildInObjectMap.ContainsKey(info))
        {
            return buildInObjectMap[info];
        }
        return null;
    }
    public static bool Register(string url, GameObject prefab)
    {
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }
        if (!prefab)
        {
            return false;
        }
        // A repeated URL keeps the first instance; the new prefab is neither renamed nor changed.
        if (netItemMap.ContainsKey(url))
        {
            return true;
        }

        // Without includeInactive, GetComponentsInChildren skips inactive children, so their
        // colliders keep their state.
        Collider[] cs = prefab.GetComponentsInChildren<Collider>();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].enabled = false;
        }
        prefab.name = "static_ins_" + url;
        netItemMap.Add(url, prefab);
        return true;
    }

    public static bool Register(AssetInfo info, GameObject prefab)
    {
        if (info == null)
        {
            return false;
        }
        if (!prefab)
        {
            return false;
        }
        // Matching follows AssetInfo's Equals and GetHashCode.
        if (buildInObjectMap.ContainsKey(info))
        {
            return true;
        }

        Collider[] cs = prefab.GetComponentsInChildren<Collider>();
        for (int i = 0; i < cs.Length; i++)
        {
            cs[i].enabled = false;
        }
        prefab.name = "static_ins_inf-" + info.ObjectName;
        prefab.SetActive(false);
        buildInObjectMap.Add(info, prefab);
        return true;
    }
    /// <summary>
    /// Replaces both maps with new empty ones, dropping anything registered before.
    /// </summary>
    static void StaticInit()
    {
        netItemMap = new Dictionary<string, GameObject>();
        buildInObjectMap = new Dictionary<AssetInfo, GameObject>();
    }
    static void StaticDispose()
    {
        if (netItemMap!=null)
        {
            netItemMap.Clear();
        }
        if (buildInObjectMap!=null)
        {
            buildInObjectMap.Clear();
        }
    }
    private void Start()
    {
        single = this;
        StaticInit();
    }

    private void OnDestroy()
    {
        single = null;
        // Clears but keeps both dictionaries, so the maps stay usable until the next Start
        // replaces them.
        StaticDispose();
    }


}

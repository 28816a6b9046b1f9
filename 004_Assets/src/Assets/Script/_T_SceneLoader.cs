/*
 * At Start, loads the bundle at bundleName asynchronously, then instantiates its first GameObject
 * asset as a child scaled by 15 and unloads the bundle with false, which keeps the already loaded
 * assets alive.
 */
using UnityEngine;

public class _T_SceneLoader : MonoBehaviour
{
    public string bundleName = $@"Data_RT\3D\Objects\5eb0_41_298e3_citycomplete";

    private void Start()
    {
        var req = AssetBundle.LoadFromFileAsync(bundleName);

        req.completed += (ao) =>
        {
            var bundle = req.assetBundle;

            var assets = bundle.LoadAllAssets<GameObject>();
            var obj = assets[0];
            var gameObject = Instantiate(obj);
            gameObject.transform.SetParent(transform);
            gameObject.transform.localScale = Vector3.one * 15f;
            obj.transform.position = Vector3.zero;

            Debug.Log("Scene init finished.");
            bundle.Unload(false);
        };
    }
}

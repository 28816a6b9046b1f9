/*
 * Applies a project's ground module by loading an asset bundle and putting its first material on a
 * ground plane. Handle checks the module and starts AsyncLoadGround as a coroutine. That coroutine
 * reuses a bundle already loaded under the same name, or decodes the Base64 data off the main
 * thread and loads it from memory. It then hands the bundle to SetGroundWithBundle, which creates
 * the plane when needed, unloads the bundle and lowers the loading block.
 */
using CalraRio.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;

public class VisionGroundHandler : IProjModuleHandle<VisionGround> {
    public void Handle(VisionGround module)
    {
        if (module == null || string.IsNullOrEmpty(module.GroundMaterialData))
        {
            Debug.LogWarning("Ground Data is null. do not instantiate Ground Setting.");
            return;
        }

        CoroutineHelper.PushCoroutine(AsyncLoadGround(module));
    }

    System.Collections.IEnumerator AsyncLoadGround(VisionGround module)
    {
        {
            List<AssetBundle>  lst = new List<AssetBundle>(AssetBundle.GetAllLoadedAssetBundles()); ;
            AssetBundle b = lst.Find(new Predicate<AssetBundle>((AssetBundle bundle) => { return bundle.name.Equals(module.GroundMaterialBundleName); }));
            if (!b)
            {
                // Base64 decoding runs on the thread pool, and the coroutine polls once per frame
                // so that large data does not stall the main thread.
                var GetData = Task.Run(() => { return Convert.FromBase64String(module.GroundMaterialData); });
                while (!GetData.IsCompleted) 
                {
                    yield return new WaitForEndOfFrame();
                }

                var dats = GetData.Result;
                File.WriteAllBytes(".fsv~/____ground", dats);
                AssetBundleCreateRequest bdao = AssetBundle.LoadFromMemoryAsync(dats);
                yield return bdao;
                b = bdao.assetBundle;
            }
            else 
            {
                // A bundle found here was loaded by other code, yet SetGroundWithBundle still
                // unloads it, hence the warning.
                Debug.LogWarning("unload ground material (AB) may cause some error");
            }

            SetGroundWithBundle(b);
        }  
    }

    public static void SetGroundWithBundle(AssetBundle bundle) 
    {
        if (!bundle)
        {
            Debug.LogWarning("Ground bundle could not be loaded. do not instantiate Ground Setting.");
            LoadingBlock.SetOff("vision ground handler. AsyncLoadGround");
            return;
        }
        Material[] mts = bundle.LoadAllAssets<Material>();

        // Only the first material in the bundle is used; a bundle with none leaves the ground
        // unchanged but is still unloaded.
        if (mts.Length > 0)
        {
            Material material = mts[0];

            Renderer ren = VisionApp.Editor.Data.GroundMeshRenderer;
            if (!ren)
            {
                GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Plane);
                cube.transform.SetParent(VisionApp.Editor.Data.D3Root);
                cube.name = "[_ground]";
                // Unity's plane mesh spans 10 by 10 units, so this scale gives a ground of 1000 by
                // 1000 units.
                cube.transform.localScale = new Vector3(100, 1, 100);

                ren = cube.GetComponent<MeshRenderer>();
                ren.reflectionProbeUsage = ReflectionProbeUsage.Off;
                ren.lightProbeUsage = LightProbeUsage.Off;
                VisionApp.Editor.Data.GroundMeshRenderer = ren;
            }

            ren.material = material;
            ApplicationLauncher.FreeCount += 6;
        }

        // Unload(false) frees the bundle but keeps the assets already loaded from it, so the
        // material assigned above stays valid.
        bundle.Unload(false);
        LoadingBlock.SetOff("vision ground handler. AsyncLoadGround");
    }
}

/*
 * Packs the model bundles referenced by the project's playables into the archive, together with
 * each bundle's manifest and, recursively, its dependencies. Handle gathers the distinct bundle
 * names and then calls HandleBundleDataWithZip for each. That method adds the manifests and passes
 * the bundle data to AssetManager.SaveSingleBundleZip, which collects the names of missing
 * bundles.
 */
using Ionic.Zip;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Vision.Manager;
using Vision.Module;



public class SaveProjectHandlerBundleDependence : ISaveProjectHandler
{
    ZipFile zip;

    public string ActionName => "打包模型依赖数据";

    public SaveProjectHandlerBundleDependence(ZipFile zip) 
    { 
        this.zip = zip;
    }

    public IEnumerator Handle(VisionProject project) {
        List<string> allBundle = new List<string>();
        VisionPlayable[] gos = project.Playbles.ToArray();
        for (int j = 0; j < gos.Length; j++) {
            // Playables without ObjectInfo are skipped, and a frame is yielded only for each newly
            // found name.
            if (gos[j].ObjectInfo != null && !allBundle.Contains(gos[j].ObjectInfo.BundleFileName))
            {
                allBundle.Add(gos[j].ObjectInfo.BundleFileName);
                yield return new WaitForEndOfFrame();
            }
        }

        List<string> missing = new List<string>();
        foreach (string item in allBundle) {
            HandleBundleDataWithZip(zip, item, missing);
            yield return new WaitForEndOfFrame();
        }

        // Missing bundle names are logged together in a single error, one per line.
        if (missing.Count > 0)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < missing.Count; i++)
            {
                sb.AppendLine(missing[i]);
            }
            Debug.LogError(sb);
        }
    }

    internal static void HandleBundleDataWithZip(ZipFile zip, string bundleName, List<string> missingbundles) {
        Manifest mf = AssetManager.GetManifest(bundleName);
        if (mf != null)
        {
            // Dependencies are packed before the bundle's own manifest; entries equal to "[]" are
            // skipped.
            foreach (string item in mf.Dependencies)
                if (!item.Equals("[]"))
                    HandleBundleDataWithZip(zip, item, missingbundles);

            string jsondata = VisionHelper.ToJson(mf);
            byte[] mfData = System.Text.Encoding.UTF8.GetBytes(jsondata);

            var bName = ProjectManagerUtility.stringParse.Encode(bundleName) + ".mf";
            // A dependency shared by several bundles is visited again each time, but its manifest
            // entry is added only once.
            if (!zip.ContainsEntry(bName)) 
            { 
                zip.AddEntry(bName, mfData);
            }
        }

        AssetManager.SaveSingleBundleZip(zip, bundleName, missingbundles);
    }
}

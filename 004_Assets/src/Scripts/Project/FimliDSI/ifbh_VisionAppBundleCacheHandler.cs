/*
 * Writes a cached bundle's bytes from VisionApp into a zip archive as a new entry named by the
 * encoded bundle name. If that entry already exists Handle still returns true; it returns false
 * only when an exception occurs.
 */
using Ionic.Zip;
using UnityEngine;
using Vision.Manager;
using Vision.Module;

public class ifbh_VisionAppBundleCacheHandler : IFsvBundleHandler
{
    public bool CouldHandle(string bundleName)
    {
       return VisionApp.ContaintsBundleCache(bundleName);
    }

    public bool Handle(ZipFile zip, string bundleName)
    {
        try
        {
            var bundleName_ = ProjectManagerUtility.stringParse.Encode(bundleName);
            if (!zip.ContainsEntry(bundleName_))
            {
                zip.AddEntry(bundleName_, VisionApp.RequestBundleCache(bundleName));
                return true;
            }
            else
            {
                return true;
            }
        }
        catch
        {
            return false;
        }
    }
}

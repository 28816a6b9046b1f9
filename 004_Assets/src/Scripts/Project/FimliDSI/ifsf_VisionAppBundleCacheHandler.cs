/*
 * Stores a cached bundle's bytes from VisionApp in a StringFile as Base64 text under the raw
 * bundle name. An existing key is kept unchanged and counts as success; any exception during
 * lookup or encoding returns false.
 */
using System;
using System.Linq;
using UnityEngine;
using Vision.Module;

public class ifsf_VisionAppBundleCacheHandler : IFsvStringFileHandler
{
    public bool CouldHandle(string bundleName)
    {
        return VisionApp.ContaintsBundleCache(bundleName);
    }

    public bool Handle(StringFile sf, string bundleName)
    {
        try
        {
            if (!sf.Contains(bundleName))
            {
                sf.AddPlain(bundleName, Convert.ToBase64String(VisionApp.RequestBundleCache(bundleName)));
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

/*
 * Base64-encodes the bytes of a temporary bundle and adds them to a StringFile under the raw
 * bundle name. Like the zip handlers, it treats an existing key as handled and turns every
 * exception into false.
 */
using System;
using System.Linq;
using UnityEngine;
using Vision.Module;

public class ifsf_VisionAppBundleTmpHandler : IFsvStringFileHandler
{
    public bool CouldHandle(string bundleName)
    {
        return VisionApp.ContainsBundleTemp(bundleName);
    }

    public bool Handle(StringFile sf, string bundleName)
    {
        try
        {
            if (!sf.Contains(bundleName))
            {
                sf.AddPlain(bundleName, Convert.ToBase64String(VisionApp.RequestBundleTmps(bundleName).GetBytes()));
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

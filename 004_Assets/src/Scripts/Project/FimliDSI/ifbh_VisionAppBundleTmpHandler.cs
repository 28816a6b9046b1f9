/*
 * Copies the file behind a temporary bundle, found through its ReferenceFileName, into a zip
 * archive under the encoded bundle name. A name already in the archive is left alone and still
 * reported as handled; any exception yields false.
 */
using Ionic.Zip;
using UnityEngine;
using Vision.Manager;


public class ifbh_VisionAppBundleTmpHandler : IFsvBundleHandler
{
    public bool CouldHandle(string bundleName)
    {
        return VisionApp.ContainsBundleTemp(bundleName);
    }

    public bool Handle(ZipFile zip, string bundleName)
    {
        try
        {
            var bundleName_ = ProjectManagerUtility.stringParse.Encode(bundleName);
            if (!zip.ContainsEntry(bundleName_))
            {
                zip.AddFile(VisionApp.RequestBundleTmps(bundleName).ReferenceFileName).FileName = bundleName_;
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

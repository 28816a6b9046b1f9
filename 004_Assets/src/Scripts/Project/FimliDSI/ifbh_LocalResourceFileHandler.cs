/*
 * Adds a locally resolved file to a zip archive under the encoded bundle name, once per name; an
 * existing entry still counts as success. CouldHandle stores the path in requestName, so it must
 * run before Handle on the same instance.
 */
using Ionic.Zip;
using UnityEngine;
using Vision.Manager;


public class ifbh_LocalResourceFileHandler : IFsvBundleHandler
{
    private string requestName;


    public bool CouldHandle(string bundleName)
    {
        return LocalResourceManager.TryRequestFileByName(bundleName, out requestName);
    }
    public bool Handle(ZipFile zip, string bundleName)
    {
        try
        {
            var bundleName_ = ProjectManagerUtility.stringParse.Encode(bundleName);
            if (!zip.ContainsEntry(bundleName_))
            {
                zip.AddFile(requestName).FileName = bundleName_;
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

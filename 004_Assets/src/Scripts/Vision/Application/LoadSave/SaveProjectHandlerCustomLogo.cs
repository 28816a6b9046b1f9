/*
 * Adds the user's current custom logo files to the project archive, each at the root under its
 * bare file name. It waits one frame before the first file and after each one; a null file list
 * adds nothing.
 */
using Ionic.Zip;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vision.Module;

public class SaveProjectHandlerCustomLogo : ISaveProjectHandler
{
    ZipFile zip;
    public string ActionName => "SaveVisionUserCustomLogoFile";

    public SaveProjectHandlerCustomLogo(ZipFile zip)
    {
        this.zip = zip;
    }

    public IEnumerator Handle(VisionProject project)
    {
        var files = EditorPanel<UserCustomLogoPanel>.instance.GetCurrentLogoFiles();
        if (files == null)
            yield break;

        yield return new WaitForEndOfFrame();
        for (int i = 0; i < files.Length; i++)
        {
            zip.AddFile(files[i].FullName).FileName = files[i].Name;
            yield return new WaitForEndOfFrame();
        }
    }
}

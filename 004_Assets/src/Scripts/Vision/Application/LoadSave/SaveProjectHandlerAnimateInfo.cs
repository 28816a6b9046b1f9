/*
 * Adds the animation info file from the .fsv~ working folder to the root of the project archive
 * when it exists; otherwise the step only waits. It always yields the end of one frame and then
 * one more frame before the next save step.
 */
using Ionic.Zip;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vision.Manager;
using Vision.Module;

public class SaveProjectHandlerAnimateInfo : ISaveProjectHandler {
    ZipFile zip;
    public string ActionName => "打包动画数据";

    public SaveProjectHandlerAnimateInfo(ZipFile zip)
    {
        this.zip = zip;
    }

    public IEnumerator Handle(VisionProject project) {
        if (File.Exists(".fsv~/animate.ainf"))
            zip.AddFile(".fsv~/animate.ainf").FileName = "animate.ainf";

        yield return new WaitForEndOfFrame();
        yield return null;
    }

}

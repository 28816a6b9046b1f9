/*
 * Packs the background music into the project archive, using the ____bgm descriptor in .fsv~,
 * which holds JSON matching VisionBackgroundMusic.
 */
using Ionic.Zip;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vision.Module;

public class SaveProjectHandlerAudio : ISaveProjectHandler
{
    ZipFile zip;
    public string ActionName => "打包背景音乐中";

    public SaveProjectHandlerAudio(ZipFile zip)
    {
        this.zip = zip;
    }

    public IEnumerator Handle(VisionProject project)
    {
        if (File.Exists(".fsv~/____bgm"))
        {
            var dat = File.ReadAllText(".fsv~/____bgm");
            VisionBackgroundMusic music = null;
            try 
            {
                music = LitJson.JsonMapper.ToObject<VisionBackgroundMusic>(dat);
            }
            catch (System.Exception) 
            { 
                // An unreadable descriptor ends the step silently and adds nothing.
                yield break;
            }

            var name = music?.fileName;

            // A null descriptor gives a null name, and File.Exists returns false for it, so it
            // ends in the error branch.
            if (File.Exists(name))
            {
                // The audio is stored at the archive root under its bare file name, beside the
                // descriptor.
                zip.AddFile(name).FileName = Path.GetFileName(name);
                zip.AddFile(".fsv~/____bgm").FileName = $"____bgm";
            }
            else 
            {
                Debug.LogError("没有找到音频文件");
            }
        }

        yield return new WaitForEndOfFrame();
    }
}

/*
 * Writes the project model as JSON into the archive entry ____config and also into
 * .fsv~/____config. The fields that come from the editor are refreshed first; serialization then
 * runs on a worker task that the coroutine polls once per frame.
 */
using Ionic.Zip;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Vision.Editor;
using Vision.Manager;
using Vision.Module;


public class SaveProjectHandlerConfig : ISaveProjectHandler { 

    ZipFile zip;
    public string ActionName => "写入工程数据";

    public SaveProjectHandlerConfig(ZipFile zip) 
    { 
        this.zip = zip;
    }

    public IEnumerator Handle(VisionProject project)
    {
        project.Models = string.Empty;
        // Sunlight is taken from the editor's current light so that the saved config matches the
        // scene.
        project.Sunlight = VisionApp.Editor.Data.Light;
        yield return new WaitForEndOfFrame();

        project.Version.Editor = VisionApp.Version;
        project.ProjectInfo.FinalEditTime = System.DateTime.Now;
        // A new short id is assigned on every save.
        project.ProjectInfo.uid = UidGenerator.GetShortId();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();


        string error = string.Empty;
        System.Threading.Tasks.Task task = Task.Run(() => { 
            try {
                project.ClearB64Data();
                string jsondata = LitJson.JsonMapper.ToJson(project);
                byte[] bytes = Encoding.UTF8.GetBytes(jsondata);
                zip.AddEntry("____config", bytes);
                System.IO.File.WriteAllText(".fsv~/____config", jsondata);
            } catch (System.Exception e) 
            { 
                // Exceptions are captured into error rather than thrown, so the coroutine never
                // sees them and only logs the text after the task ends.
                error = $"{e}";
            }
        });

        while (!task.IsCanceled && !task.IsCompleted && !task.IsFaulted)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!string.IsNullOrEmpty($"{error}")) 
        {
            Debug.LogError("error while save task:" + error);
        }
    }
}

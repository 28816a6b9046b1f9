/*
 * Saves the editor's current project, either as a full archive through
 * ProjectManagerUtility.Master or as a slim JSON file of the project model. Run is polled to
 * handle the save shortcuts and the timed auto-save. Both slim paths first run Flush, which
 * rebuilds the project data from the live canvases and camera. Save and SaveAsNew coordinate
 * through the static SaveLocation and the LoadingBlock.
 */
using CalraRio.Unity;
using CalraRio.Win32;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Vision.Editor;
using Vision.Manager;
using Vision.Module;

public class ProjectSaver
{
    /// <summary>
    /// SaveLocation is static, so every ProjectSaver instance and the static helpers share one
    /// target path; empty means no path has been chosen yet.
    /// </summary>
    internal static bool HasSaveLocation { get { return !string.IsNullOrEmpty(SaveLocation); } }
    VisionProject Project { get { return ProjectManagerUtility.Current; } }
    public bool hasSaveLocation { get { return HasSaveLocation; } }

    internal static string SaveLocation = string.Empty;
    /// <summary>
    /// Static and overwritten by each new instance, so auto-saves go to the file of the most
    /// recently constructed saver.
    /// </summary>
    static string tempSaveName = string.Empty;
    float autoSaveTimer;

    VisionAsyncLogHandler SaveLogger = VisionAsyncLogHandler.Default;

    public ProjectSaver()
    {
        // A short unique id gives each saver its own auto-save file under the relative Temp
        // folder.
        var temp = new FileInfo($"Temp/_project.fsv_" + UidGenerator.GetShortId());
        if (!temp.Directory.Exists) 
        {
            temp.Directory.Create();
        }
        tempSaveName = temp.FullName;

        // The first auto-save fires 60 seconds after construction; later ones use
        // VisionEditor.AutoSaveTime.
        autoSaveTimer = Time.time + 60f;
        // The full save in asyncSaveProject drives these callbacks, which update progress and log
        // and lower the loading block when it finishes.
        SaveLogger = new VisionAsyncLogHandler()
        {
            Error = OnSaveProjectError,
            Finished = OnSaveProjectFinished,
            Log = OnSaveLoged,
            OnAbort = OnSaveProjectAbort,
            Progress = OnSaveProjectProgress,
            Warning = OnSaveProjectWarning,
        };
    }

    public Action<bool, string> OnSaveProjectFinish { get; set; }
    public float progress { get; private set; }
    public string log { get; set; }

    void OnSaveProjectFinished(bool noError, string msg)
    {
        OnSaveProjectFinish?.Invoke(noError, msg);
        LoadingBlock.SetOff("Save project finished.");
    }

    void OnSaveProjectAbort()
    {
        Debug.Log("Save project abort");
    }

    void OnSaveProjectProgress(float saveProgress)
    {
        progress = saveProgress;
    }

    void OnSaveProjectWarning(string warning)
    {
        log = "警告：" + warning;        
    }

    void OnSaveLoged(string log) 
    {
        this.log = log;
        // Each log message also raises the loading block with that text, keeping the block up with
        // the latest save step.
        LoadingBlock.SetOn(log);
    }

    void OnSaveProjectError(string error)
    {
        log = "错误：" + error;
    }

    /// <summary>
    /// Checks the auto-save timer and the key-down shortcuts, so it needs to be called every frame.
    /// </summary>
    public void Run()
    {
        AutoSave();
        if (UserInputUtility.Ctrl && UserInputUtility.GetDown(VisionEditorPanel.singleton.SaveProjectKey))
        {
            // Ctrl+Shift with the save key asks for a new path; Ctrl with the key alone saves to
            // the current location.
            if (UserInputUtility.Shift)
            {
                SaveAsNew();
            }
            else
            {
                Save();
            }
        }

        // Alt+Shift+S writes a slim JSON save to a path the user picks and leaves SaveLocation
        // unchanged.
        if (UserInputUtility.Alt && UserInputUtility.Shift && UserInputUtility.GetDown(KeyCode.S))
        {
            Debug.Log($"{DateTime.Now} slim save project.");
            
            FileBrowser.SaveFileAsync("FSV工程文件|*.fsv", new Action<bool, string>((bool fileOk, string path) => {
                if (!fileOk)
                {
                    MessageBox.ShowTopMost($"取消保存内容");
                    return;
                }

                try
                {
                    var fileInfo = new FileInfo(path);
                    if (!fileInfo.Directory.Exists)
                    {
                        fileInfo.Directory.Create();
                    }
                    slimSave(fileInfo.FullName);
                }
                catch (Exception e) 
                {
                   Debug.LogError(e);
                }
            }));
        }
    }

    void AutoSave()
    {
        if (Time.time > autoSaveTimer)
        {
            autoSaveTimer = Time.time + VisionEditor.AutoSaveTime;
            slimSave(tempSaveName);
            EditorPreview.TinyFlushCurrentProject();
        }
    }

    void slimSave(string SaveName) 
    {
        CoroutineHelper.PushCoroutine(slimAsyncSave(SaveName));
    }

    /// <summary>
    /// Flush has to finish first so that the JSON reflects the live canvases; serialization then
    /// runs on the thread pool and is not awaited.
    /// </summary>
    IEnumerator slimAsyncSave(string SaveName) 
    {
        yield return Flush();

        Task.Run(() =>
        {
            try
            {
                var json = JsonMapper.ToJson(Project);
                System.IO.File.WriteAllText(SaveName, json);
            }
            catch (Exception e) 
            {
                CoroutineHelper.PushJob(() =>
                {
                    Debug.LogWarning("slim save project failure");
                Debug.LogException(e);});
            }
        });

        // Any slim save, including the Alt+Shift+S one, postpones the next auto-save by a full
        // interval.
        autoSaveTimer = Time.time + VisionEditor.AutoSaveTime;
    }

    void asyncSaveProject()
    {
        ProjectManagerUtility.Master.SaveProjectAsync(SaveLocation, SaveLogger);
    }

    internal static string GetSaveLocation()
    {
        return SaveLocation;
    }

    internal static void SetSaveLocation(string v)
    {
        SaveLocation = v;
    }

    /// <summary>
    /// Rebuilds Project.Data from the active canvases, in edit state only; in other states the
    /// project is left untouched.
    /// </summary>
    IEnumerator Flush()
    {
        if (VisionApp.AppState != ApplicationState.Edit)
        {
            Debug.LogWarning("Flush Editor run in editor mode only.");
            yield break;
        }

        List<MonoVisionCanvas> canvas = (VisionApp.Editor.Data.CanvasDataActives);
        // Sorting by display index before numbering makes each group's Index follow display order,
        // starting at 1.
        canvas.Sort(new VisionEditor.SortMonoVisionCanvasByDisplayIndex());

        List<MonoVisionCanvas> lst = canvas;

        VisionGroup[] dats = new VisionGroup[lst.Count];
        for (int i = 0; i < dats.Length; i++) 
        {
            // Errors are caught per canvas: if one throws before its group is built, its slot in
            // dats stays null; otherwise the group keeps whatever was added before the failure.
            try
            {
                lst[i].Flush();
                dats[i] = new VisionGroup()
                {
                    Canvas = lst[i].GetCanvasItem(),
                    Images = new List<VisionImage>(),
                    Texts = new List<VisionText>(),
                    Shapes = new List<VisionShape>(),
                    Videos = new List<VisionVideo>(),
                    Index = i + 1,
                    ObservationPoint = lst[i].GetObservationPoint()
                };

                VisionGroup group = dats[i];
                var textComponents = lst[i].GetComponentsInChildren<MonoVisionText>();
                var imageComponents = lst[i].GetComponentsInChildren<MonoVisionImage>();
                var shapeComponents = lst[i].GetComponentsInChildren<MonoVisionSVG>();
                var videoComponents = lst[i].GetComponentsInChildren<MonoVisionVideo>();

                for (int j = 0; j < textComponents.Length; j++)
                {
                    textComponents[j].Flush();
                    VisionModuleHelper.Add(group, textComponents[j].Text);
                }

                for (int k = 0; k < imageComponents.Length; k++)
                {
                    imageComponents[k].Flush();
                    VisionModuleHelper.Add(group, imageComponents[k].Image);
                }

                for (int l = 0; l < shapeComponents.Length; l++)
                {
                    shapeComponents[l].Flush();
                    VisionModuleHelper.Add(group, shapeComponents[l].Shape);
                }

                for (int m = 0; m < videoComponents.Length; m++)
                {
                    videoComponents[m].Flush();
                    VisionModuleHelper.Add(group, videoComponents[m].Video);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Flush project error.." + '\n' + e);
            }

            // Handling one canvas per frame spreads the work out, so Flush takes at least as many
            // frames as there are canvases.
            yield return new WaitForEndOfFrame();
        }

        // The whole array is replaced, so canvases that are no longer active drop out of the saved
        // data.
        Project.Data = dats;

        if (Project.EditorModule == null) 
        {
            Project.EditorModule = new VisionModuleEditor();
        }

        if (Project.EditorModule.viewInfo == null)
        { 
            Project.EditorModule.viewInfo = new ViewInfo();
        }

        var vi = Project.EditorModule.viewInfo;
        vi.CameraPosition = GetMainCameraTransform();
        // Writing vi back keeps the change even if ViewInfo is a value type.
        Project.EditorModule.viewInfo = vi;
    }



    /// <summary>
    /// Stores the current camera pose as the view's scene center, creating the editor module and
    /// the view info when they are missing.
    /// </summary>
    internal void SetAsCenterSceneTransformData()
    {
        if (Project.EditorModule == null)
        {
            Project.EditorModule = new VisionModuleEditor();
        }

        if (Project.EditorModule.viewInfo == null)
        {
            Project.EditorModule.viewInfo = new ViewInfo();
        }

        var vi = Project.EditorModule.viewInfo;
        vi.SceneCenter = GetMainCameraTransform();
        Project.EditorModule.viewInfo = vi;
    }

    /// <summary>
    /// Finds the first camera named Main Camera by object name, not by tag. If there is none, it
    /// logs an error and returns a fallback pose at (0, 10, -15) tilted 15 degrees, with rotation
    /// and scale left at their defaults.
    /// </summary>
    VirtualTransform GetMainCameraTransform() 
    {
        Camera[] cams = UnityEngine.Object.FindObjectsOfType<Camera>();
        foreach (var item in cams)
        {
            if (item.name.Equals("Main Camera"))
            {
                return VirtualTransform.FromTransform(item.transform);
            }
        }

        Debug.LogError("Can not found Main Camera on this scene.");
        return new VirtualTransform
        {
            Position = new Vector3(0, 10f, -15f),
            LocalEulerAngles = new Vector3(15, 0, 0)
        };
    }

    internal void Save()
    {
        // A raised loading block means another operation, a save included, is in progress, so the
        // request is dropped with a warning.
        if (LoadingBlock.IsOn)
        {
            Debug.LogWarning("一些东西未完成，无法保存项目");
            return;
        }

        LoadingBlock.SetOn("保存中...");

        // With no location yet, SaveAsNew lowers the block, asks for a path and calls Save again
        // once one is set.
        if (!HasSaveLocation)
        {
            SaveAsNew();
            return;
        }

        if (string.IsNullOrEmpty(SaveLocation))
        {
            LoadingBlock.SetOff("empty save location");
            slimSave(tempSaveName);
            return;
        }

        // The loading block stays raised until OnSaveProjectFinished lowers it.
        asyncSaveProject();
    }

    internal void SaveAsNew()
    {
        Debug.Log("Save As New");

        // Lowering the block first lets the Save call at the end pass its LoadingBlock check.
        LoadingBlock.SetOff("project saver");
        FileBrowser.SaveFileAsync("FSV工程文件|*.fsv", new Action<bool, string>((bool fileok, string saveName) => 
        {
            if (!fileok)
            {
                MessageBox.ShowTopMost($"取消保存内容");
                return;
            }

            try
            {
                var target = new FileInfo(saveName);
                if (!target.Directory.Exists)
                {
                    target.Directory.Create();
                }

                SaveLocation = target.FullName;
            }
            catch (Exception e)
            {
                // Keeps only the first line of the exception text, so 'IOException: denied\n  at
                // ...' becomes 'IOException: denied'. When the text starts with a newline, only
                // its last character is dropped instead.
                var ch = '\n';
                var add = $"{e}";
                var index = add.IndexOf(ch);

                if (index == 0) 
                {
                    index = add.Length - 1;
                }
                add = $"发生未知错误，0x00000021\n{add.Remove(index)}";

                Debug.LogError(add);
                DialogResult result = MessageBox.ShowTopMost(add, "", DefaultButtons.RetryCancle, DefaultICON.Error);
                // Retry reopens the dialog by calling SaveAsNew again; any other answer ends the
                // save with an error message.
                if (result == DialogResult.Retry)
                {
                    SaveAsNew();
                    return;                
                }
                else
                { 
                    Debug.LogError(e);
                    LoadingBlock.SetOff("save project error");
                    MessageBox.ShowTopMost("保存项目失败；");
                    return;
                }
            }
  
            // SaveLocation is now set, so Save goes on to the full archive save.
            Save();
        }));
    }

    internal void SetSavePath(string fullName)
    {
        SaveLocation = fullName;
    }
}

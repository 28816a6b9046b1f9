/*
 * Opens a project template file and loads it into the editor. The static OpenProject forwards to
 * the live instance, which shows the progress window in template-management state or a loading
 * block otherwise, and builds a VisionProjectTemp. When that finishes, a queued coroutine reads
 * the config item as JSON, makes it the current project, then registers every other item. All
 * progress, log, warning, error and finish events pass through one shared log handler. Finished
 * either loads the editor or closes everything and shows the error.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Vision.Module;
using Vision.Manager;
using CalraRio.Unity;
using CalraRio.Win32;
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;

public class HomePageOpenTemplate : MonoBehaviour
{
    /// <summary>
    /// Set in Start; until then OpenProject does nothing.
    /// </summary>
    internal static HomePageOpenTemplate instance = null;
    /// <summary>
    /// Holds the opened path only when setLocation is true, otherwise empty, and is handed to
    /// SetProject in the coroutine.
    /// </summary>
    private static string lastopenfile = "";
    private VisionAsyncLogHandler logHandler;
    [SerializeField] private VisionWindow window;

    [SerializeField] private Button handleButton;
    [SerializeField] private Text buttonText;
    [SerializeField] private Text logText;
    [SerializeField] private Slider slider;

    private object log;

    void Start()
    {
        InitializeProperties();
        instance = this;
        // The same handler goes to VisionProjectTemp and to each Register call, so all their
        // events land in the methods below.
        logHandler = new VisionAsyncLogHandler
        {
            Error = OnError,
            Finished = OnFinishedOpenTemplate,
            Log = OnLogRev,
            OnAbort = OnAbort,
            Progress = OnProgress,
            Warning = OnWarning,
        };
        // Hidden at start; only openProject in template-management state shows it.
        window.Close();
    }

    private void InitializeProperties()
    {
        slider.value = 0;
    }

    private void openProject(string templateFileName, bool setLocation)
    {
        if (VisionApp.AppState == ApplicationState.TmpManage)
        {
            window.Open();

        }
        else
        {
            LoadingBlock.SetOn("正在加载项目");
        }
        VisionApp.ProjectTemp = new VisionProjectTemp(templateFileName, OnCreateTempFinished, logHandler);
        if (setLocation)
        {
            lastopenfile = templateFileName;
        }
        else
        {
            lastopenfile = string.Empty;
        }
    }

    private void OnCreateTempFinished()
    {
        CoroutineHelper.PushCoroutine(AsyncLoadOrRegisterTempDataAndLoadEditor());
    }

    private IEnumerator AsyncLoadOrRegisterTempDataAndLoadEditor()
    {

        yield return new WaitForEndOfFrame();

        VisionProjectTemp temp = VisionApp.ProjectTemp;

        List<string> RawTempfile2 = new List<string>(temp.Items.Keys);

        // Without the config item no project can be built, so the window and loading block are
        // closed and loading stops.
        if (!temp.Items.ContainsKey("____config") || !RawTempfile2.Contains("____config"))
        {
            CalraRio.Win32.MessageBox.ShowTopMost("无法加载到项目配置文件，请检查项目是否已经损坏");
            window.Close();
            LoadingBlock.SetOff("open project error");
            yield break;
        }


        string ____configJson = File.ReadAllText( temp.Items["____config"].ReferenceFileName);
        try
        {
            VisionProject p = JsonMapper.ToObject<VisionProject>(____configJson);
            p.ClearB64Data();

            // A parse or setup failure reports through Finished(false, …), which closes the window
            // and loading block before the message box.
            ProjectManagerUtility.SetProject(p, lastopenfile);
        }
        catch (Exception e)
        {
            CalraRio.Win32.MessageBox.ShowTopMost("文件可能已经损坏，无法打开：02");
            logHandler.Finished.Invoke(false, "file cause crash, error read  config file . .");
            Debug.LogException(e);
            yield break;
        }

        // Removed so the loop below registers only data items.
        RawTempfile2.Remove("____config");

        string[] RawTempfile = RawTempfile2.ToArray();

        for (int i = 0; i < RawTempfile.Length; i++)
        {
            // Reported before each item, so with 4 items the slider gets 0, 0.25, 0.5, 0.75 and
            // never 1 here.
            logHandler.Progress?.Invoke((float)i / RawTempfile.Length);
            var item = temp.Items[RawTempfile[i]];
            // Each registration runs as a nested coroutine and completes before the next item
            // starts.
            yield return ProjectManager.Register(RawTempfile[i], item, logHandler);
            yield return new WaitForEndOfFrame();
        }

        logHandler.Finished.Invoke(true, "Finished loading object.");




    }

    private void OnAbort()
    {
        window.Close();
    }

    private void OnProgress(float obj)
    {
        slider.value = obj;
    }

    private void OnWarning(string obj)
    {
        Debug.LogWarning(obj);
    }

    private void OnLogRev(string obj)
    {
        logText.text = obj;
    }

    private void OnFinishedOpenTemplate(bool noError, string log)
    {
        window.Close();
        if (noError)
        {
            // The loading block is not switched off on success; the editor load takes over.
            VisionApp.LoadEditor();
            return;
        }
        LoadingBlock.SetOff("open project error");
        CalraRio.Win32.MessageBox.ShowTopMost(log, "Error", DefaultButtons.OK, DefaultICON.Error);
    }

    private void OnError(string obj)
    {
        MessageBox.ShowTopMost(obj, "Error-无法完成", DefaultButtons.OK, DefaultICON.Error);
        Debug.LogError(obj);
    }

    public static void OpenProject(string templateFileName, bool setLocation = true)
    {
        // A request made before Start has run is dropped.
        if (instance == null) { return; }
        instance.openProject(templateFileName, setLocation);
    }
}

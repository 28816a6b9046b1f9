/*
 * Exports the current project as a Windows executable. The panel keeps one static target path,
 * which typed input and the save dialog both pass through CheckUrlInputString to be cleaned, given
 * a folder and given an .exe ending. Output starts a coroutine that runs its stages in order: it
 * saves the project to a temporary package, moves that package into pattern/project.fsv, builds
 * data from the pattern folder, compiles the executable, and then reports the result and opens
 * Explorer. Any stage can clear the shared continueoutput flag to skip the stages after it.
 * Progress goes through a compilerInfo instance that forwards each update to the progress bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CalraRio;
using CalraRio.Compiler;
using CalraRio.Win32;
using Ionic.Zip;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Vision;
using Vision.Assets;
using Vision.Manager;
using Vision.Module;
using Button = UnityEngine.UI.Button;
using Debug = UnityEngine.Debug;
using InputField = UnityEngine.UI.InputField;

/// <summary>
/// Base for export configuration panels. Each one exposes its target path and starts its own export
/// through Output.
/// </summary>
public abstract class OutputConfigWindow : MonoBehaviour
{
    public abstract string OutputPath { get;  }
    public abstract void Output();
}
/// <summary>
/// Start must run before Output, because Start sets the default target path.
/// </summary>
public class ExeOutputConfig : OutputConfigWindow
{
    /// <summary>
    /// Serializable so entries can be filled in from the Inspector. Each entry pairs a window size,
    /// 480 by 835 by default, and a full-screen flag with a toggle.
    /// </summary>
    [Serializable]
    class ExeInfoConnecter
    {
        public string Name = string.Empty;
        public Vector2Int Size = new Vector2Int(480, 835);
        public bool FullScreen;
        public Toggle toggle;
    }

    [SerializeField]
    InputField UrlInputField;
    [SerializeField]
    Button Browser;
    [SerializeField]
    ExeInfoConnecter[] Connecters;
    [SerializeField]
    Button OpenSystemSetting;

    /// <summary>
    /// The backing property is static, so every instance shares it and the last valid path outlives
    /// any single panel.
    /// </summary>
    public override string OutputPath => exeOutputDirection;
    static string exeOutputDirection { get; set; }

    private void Start()
    {
        InitProperties();
        RegisterEvent();
    }

    /// <summary>
    /// Every Connecters entry needs its toggle assigned, or the loop throws when the listener is
    /// added.
    /// </summary>
    void RegisterEvent()
    {
        UrlInputField.onEndEdit.AddListener(CheckUrlInputString);
        Browser.onClick.AddListener(BrowserFileClick);
        OpenSystemSetting.onClick.AddListener(OpenSystemSettings);

        for (int n = 0; n < Connecters.Length; n++)
        {
            Connecters[n].toggle.onValueChanged.AddListener(OutputResolutionChanged);
        }
    }

    private void OutputResolutionChanged(bool arg0)
    {
    }
    void OpenSystemSettings()
    {
        FindObjectOfType<EditorOutputPanel>()?.OpenSystemSettingPanel();
    }

    /// <summary>
    /// The chosen path comes back through the same validator as typed input, so both sources are
    /// cleaned the same way.
    /// </summary>
    void BrowserFileClick()
    {
        FileBrowser.SaveFileAsync("可执行文件|*.exe", CheckUrlInputString);
    }
    /// <summary>
    /// Set for the whole validation and cleared on each exit after it is set, so a call that
    /// arrives during validation returns at once.
    /// </summary>
    bool isVerifyingString;
    void CheckUrlInputString(string arg0)
    {
        if (isVerifyingString)
        {
            return;
        }
        // Blank input puts the current path back rather than clearing it.
        if (string.IsNullOrWhiteSpace(arg0))
        {
            UrlInputField.text = OutputPath;
            return;
        }
        isVerifyingString = true;
        // Removes each of < > | " * ? wherever it occurs, so "D:\out\a?b.exe" becomes
        // "D:\out\ab.exe". Colons and backslashes are kept, so drive letters and folders survive.
        arg0 = Regex.Replace(arg0, string.Format("[{0}]", Regex.Escape("<>|\"" + "*?")), string.Empty);
        FileInfo pDir;
        try
        {
            // FileInfo throws on malformed paths. Only the first line of the exception text goes
            // into the message box.
            pDir = new FileInfo(arg0);
        }
        catch (Exception e)
        {
            MessageBox.ShowTopMost(e.ToString().Split('\n')[0], "发生了错误");
            pDir = null;
        }
        // A path without a parent folder cannot hold the file, so the previous path is shown
        // again.
        if (pDir == null || pDir.Directory == null)
        {
            UrlInputField.text = OutputPath;
            isVerifyingString = false;
            return;
        }
        if (!pDir.Directory.Exists)
        {
            // If the user declines or creation fails, the previous path is restored and the new
            // one is dropped.
            var result = MessageBox.ShowTopMost("输出文件夹不存在，是否创建文件夹？", "提示", DefaultButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                try
                {
                    pDir.Directory.Create();
                }
                catch (Exception e)
                {
                    MessageBox.ShowTopMost(e.ToString().Split('\n')[0], "发生了错误");
                    UrlInputField.text = OutputPath;
                    isVerifyingString = false;
                    return;
                }
            }
            else
            {
                UrlInputField.text = OutputPath;
                isVerifyingString = false;
                return;
            }
        }

        exeOutputDirection = pDir.FullName;
        // The check is case-sensitive only for these two spellings. "game" becomes "game.exe", and
        // "game.Exe" becomes "game.Exe.exe".
        if (!exeOutputDirection.EndsWith(".exe") && !exeOutputDirection.EndsWith(".EXE"))
        {
            exeOutputDirection += ".exe";
        }

        UrlInputField.text = OutputPath;
        isVerifyingString = false;
    }

    /// <summary>
    /// The default target is a file on the current user's desktop. If that lookup throws, a fixed
    /// path is used instead. Either way the path then goes through the validator, which checks the
    /// folder and fills in the input field.
    /// </summary>
    void InitProperties()
    {
        try
        {
            exeOutputDirection = new FileInfo(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)).FullName + "\\演示文稿.exe").FullName;
        }
        catch(Exception e)
        {
            Debug.LogError(e);
            exeOutputDirection = @"C:\User\Admin\Desktop\演示文稿.exe";
        }
        CheckUrlInputString(exeOutputDirection);
    }

    /// <summary>
    /// Returns at once. Because the coroutine runs on this MonoBehaviour, disabling or destroying
    /// the object stops the export midway.
    /// </summary>
    public override void Output()
    {
        StartCoroutine(m_StartOutputMethod());
    }

    /// <summary>
    /// Holds a snapshot of the latest progress. Each log call overwrites every property, so a later
    /// call made without error arguments clears HasError again.
    /// </summary>
    internal class compilerInfo
    {
        public bool Finished { get; private set; }
        public bool HasError { get; private set; }
        public string Error { get; private set; }
        public string Log { get; private set; }
        public float Progress { get; private set; }

        Action<float, string> logger;
        public compilerInfo(Action<float, string> showAsync)
        {
            Finished = false;
            HasError = false;
            Error = string.Empty;
            Log = string.Empty;
            Progress = 0f;
            logger = showAsync;
        }
        public void log(float p, string log, bool finished = false, bool haserror = false, string error = "")
        {
            Progress = p;
            Log = log;
            Finished = finished;
            HasError = haserror;
            Error = error;
            logger?.Invoke(p, log);
        }
    }
    compilerInfo CompileLoger;

    bool continueoutput;
    IEnumerator m_StartOutputMethod()
    {
        // Reset on every run, so a stop from an earlier export does not block this one.
        continueoutput = true;

        CompileLoger = new compilerInfo((p, l) =>
        {
            VisionProgressBar.ShowAsync(p, l, "处理中");
        });
        // The path is relative to the process working folder. The short id keeps each run's
        // package name distinct, and any file left at that name is deleted before saving.
        string packname = "Temp\\" + UidGenerator.GetShortId() + ".savetmp";
        packname = new FileInfo(packname).FullName;
        if (File.Exists(packname))
        {
            File.Delete(packname);
        }

        // The flag is checked before each stage, because a stage that fails clears it and the
        // remaining stages are skipped.
        if (continueoutput) yield return FlushFsvToTemp(packname);
        if (continueoutput) yield return DecodeStringAndBindToTemplateUpgrade(packname);
        if (continueoutput) yield return PackIntoExe();
        if (continueoutput) yield return CompileOutputFile();
        if (continueoutput) yield return AfterCompileFinished();

        // Hides the bar after the stages, whether they finished or stopped early.
        VisionProgressBar.Hide();
    }

    void fft_warning(string obj)
    {
    }

    void fft_progress(float obj)
    {
    }

    void fft_abort()
    {
    }

    void fft_err(string obj)
    {
    }

    void fft_log(string obj)
    {
    }

    /// <summary>
    /// Starts the asynchronous save and then polls once per frame until the Finished callback sets
    /// the local flag. A failed save clears continueoutput, so the package is never moved or
    /// compiled.
    /// </summary>
    IEnumerator FlushFsvToTemp(string packname)
    {
        bool finished = false;
        Action<bool, string> onFinished = (b, s) =>
        {
            if (!b)
            {
                continueoutput = false;
                Debug.LogError(s);
                MessageBox.ShowTopMost("无法保存项目文件，停止输出中，请注意保存项目");
            }
            finished = true;
        };

        VisionAsyncLogHandler hd = new VisionAsyncLogHandler()
        {
            Log = fft_log,
            Error = fft_err,
            Finished = onFinished,
            OnAbort = fft_abort,
            Progress = fft_progress,
            Warning = fft_warning,
        };

        ProjectManagerUtility.Master.SaveProjectAsync(packname, hd);
        while (!finished)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Moves the saved package into pattern/project.fsv on a worker thread, deleting any earlier
    /// copy first. IsCompleted is also true for a faulted task, so the loop ends on failure as well
    /// as on success.
    /// </summary>
    IEnumerator DecodeStringAndBindToTemplateUpgrade(string packname)
    {
        yield return new WaitForEndOfFrame();
        var tsk = System.Threading.Tasks.Task.Run(() =>
        {
            FileInfo info = new FileInfo("pattern/project.fsv");
            if (info.Exists)
            {
                info.Delete();
            }
            System.Threading.Thread.Sleep(50);
            File.Move(packname, info.FullName);
        });

        while (!tsk.IsCompleted && !tsk.IsFaulted)
        {
            yield return new WaitForEndOfFrame();
        }
        if (tsk.IsFaulted)
        {
            continueoutput = false;
            Debug.LogError(tsk.Exception);
            MessageBox.ShowTopMost("无法准备项目文件，停止输出中，请注意保存项目");
            yield break;
        }
        yield return new WaitForEndOfFrame();
    }

    [Obsolete("不再使用b64存储文档数据", true)]
    IEnumerator DecodeStringAndBindToTemplate(string packname)
    {
        yield return new WaitForEndOfFrame();
        var fsvZip = new ZipFile(packname);
        fsvZip.Password = "<zip-password>";
        //decode files
        var p = 0f;
        var log = string.Empty;

        // The worker reports progress through the captured p and log variables, and the loop below
        // passes them to CompileLoger once per frame.
        var tsk = System.Threading.Tasks.Task.Run<ZipContent[]>(()=> VisionHelper.ToZipContents(fsvZip, (_log, _p) =>
        {
            p = _p;
            log = _log;
        }));

        while (!tsk.IsCompleted && !tsk.IsFaulted && !tsk.IsCanceled)
        {
            CompileLoger.log(p, log);
            yield return new WaitForEndOfFrame();
        }

        if (tsk.IsFaulted)
        {
            continueoutput = false;
            MessageBox.ShowTopMost("解压打包的输数据出现错误，无法继续输出，请注意保存项目");
            yield break;
        }
        if (tsk.IsCanceled)
        {
            continueoutput = false;
            yield break;
        }

        List<ZipContent> zips = new List<ZipContent>(tsk.Result);
        // The "____config" entry carries the project JSON. If it is missing or does not parse, the
        // export stops.
        ZipContent configContentCached = zips.Find(c => c.Name.Equals("____config"));
        if (configContentCached == null)
        {
            continueoutput = false;
            MessageBox.ShowTopMost("解压打包的输数据出现错误，无法继续输出，请注意保存项目");
            yield break;
        }
        VisionProject project = null;
        try
        {
            var cached = configContentCached.GetText();
            project = JsonMapper.ToObject<VisionProject>(cached);
        }
        catch
        {
            project = null;
        }
        if (project == null)
        {
            continueoutput = false;
            MessageBox.ShowTopMost("无法提取配置文件，停止输出中，请注意保存项目");
            yield break;
        }

        zips.Remove(configContentCached);

        zips.RemoveAll(z => z.Name.EndsWith(".mf"));
        Stack<ZipContent> zipContents = new Stack<ZipContent>(zips);

        StringFile imgs = new StringFile();
        StringFile bundles = new StringFile();

        float maxCount = zipContents.Count;
        while (zipContents.Count>0)
        {
            var con = zipContents.Pop();
            // Progress for this stage runs from 0 to 0.18. With 10 entries, the first pop leaves
            // 9, which gives 1 - 0.9 = 0.1, and 0.1 × 0.18 = 0.018. The last pop gives 0.18.
            var _p = 1 - (zipContents.Count / maxCount);
            _p = Mathf.Clamp01(_p);
            _p *= 0.18f;
            CompileLoger.log(_p, $"编码中");

            Debug.Log(con.Name);
            var getDataTask = System.Threading.Tasks.Task.Run(con.GetData);
            while (!getDataTask.IsCompleted)
            {
                yield return new WaitForEndOfFrame();
            }
            var bytes = getDataTask.Result;
            BytesToB64stringTask convTask = new BytesToB64stringTask(bytes);
            while (!convTask.finished)
            {
                yield return new WaitForEndOfFrame();
            }
            Debug.Log(con.Name + " end");

            // Reserved names are skipped. A name ending in "img" loses its extension and goes to
            // imgs, so "tex01.img" is stored under "tex01". Other extensions are only logged.
            // Names without a dot go to bundles under their full name.
            switch (con.Name)
            {
                case ("____config"):
                case ("____skybox"):
                case ("____bgm"):
                case ("____skyboxthumb"):
                case ("____ground"):
                {
                    break;
                }
                default:
                {
                    if (con.Name.Contains("."))
                    {
                            var s = con.Name.Remove(0, con.Name.LastIndexOf('.') + 1);
                            if (s == "img")
                            {
                                string a = con.Name;
                                if (a.Contains("."))
                                {
                                    a = a.Remove(a.LastIndexOf('.'));
                                }
                                imgs.AddPlain(a, (string)convTask);
                            }
                            else
                            {
                                Debug.LogError(s + " error handle " + con.Name);
                            }
                    }
                    else
                    {
                            bundles.AddPlain(con.Name, (string)convTask);
                    }
                    break;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // The project JSON is serialized and written on a worker thread, and the coroutine waits
        // for it frame by frame.
        var endwork = System.Threading.Tasks.Task.Run(() =>
        {
            project.Models = bundles.ToString();
            project.Dependence = imgs.ToString();
            var path = "pattern/project.fsv";
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
                //Ignore
            }
            File.WriteAllText(path, VisionHelper.ToJson(project));
        });

        while (!endwork.IsCompleted)
        {
            yield return new WaitForEndOfFrame();
        }
        CompileLoger.log(0.2f, "项目编码完成");
    }

    /// <summary>
    /// On error, the coroutine logs and hides the bar right away. On success, it shows a countdown
    /// for n = 1 and then 0, one second each, hides the bar, and opens Explorer at OutputPath.
    /// </summary>
    private IEnumerator AfterCompileFinished()
    {
        if (CompileLoger.HasError)
        {
            CompileLoger.log(0, "错误");
            for (int n = 5; n >= 0; n--)
            {
                CompileLoger.log(0, "错误. (即将关闭..." + n + " s)");
            }
            VisionProgressBar.Hide();
            yield break;
        }
        CompileLoger.log(1f, "输出完成");
        print("输出完毕");
        yield return new WaitForEndOfFrame();
        for (int n = 1; n >= 0; n--)
        {
            CompileLoger.log(1f, "输出完成. (即将关闭..." + n + " s)");
            yield return new WaitForSeconds(1f);
        }
        VisionProgressBar.Hide();
        Windows.OpenInExplorer(OutputPath);
        yield return null;
    }

    private IEnumerator CompileOutputFile()
    {
        yield return null;
    }

    /// <summary>
    /// Lists only the top level, files first and then folders. Contents of subfolders are not
    /// expanded.
    /// </summary>
    static string[] GetFilesAndDirs(DirectoryInfo dir)
    {
        List<string> patterns = new List<string>();

        patterns.AddRange(Directory.GetFiles(dir.FullName));
        patterns.AddRange(Directory.GetDirectories(dir.FullName));
        return patterns.ToArray();
    }
    /// <summary>
    /// Builds data from the pattern entries, with progress from 0.2 to 0.6. It then replaces any
    /// existing target file and compiles, with progress from 0.6 to 1.0. HandleError stops both
    /// loops and records the error in CompileLoger, where AfterCompileFinished finds it.
    /// continueoutput is not cleared here, so the later stages still run.
    /// </summary>
    private IEnumerator PackIntoExe()
    {
        yield return null;
        var pms = GetFilesAndDirs(new DirectoryInfo("pattern"));
        var hasError = false;
        Action<Exception> HandleError = (exc) =>
        {
            hasError = true;
            Debug.LogError(exc);
            CompileLoger.log(0, "错误", false, true, exc.ToString());
        };
        CompileLoger.log(0.6f, "编译");
        var ao = CompilerHelper.ASyncBuild_MHX_DATA(pms, HandleError);
        while (!ao.isDone && !hasError)
        {
            // For example, a build progress of 0.5 shows as 0.2 + 0.5 × 0.4 = 0.4 on the bar.
            CompileLoger.log(0.2f + ao.progress * 0.4f, "资源整理中，请稍后");
            yield return new WaitForEndOfFrame();
        }

        FileInfo outputFile = new FileInfo(exeOutputDirection);
        if (!hasError)
        {
            if (outputFile.Exists) outputFile.Delete();
            // Compilation is skipped if the data build reported an error, so the old file is kept
            // in that case.
            var ao2 = CalraRio.Compiler.Compiler.AsyncTryComplire(outputFile.FullName, HandleError, "CalraRio.EncrytoPass", "code.depub", "icon.ico");
            while (!ao2.isDone && !hasError)
            {
                CompileLoger.log(0.6f + (ao2.progress) * 0.4f, "正在执行最后操作");
                yield return new WaitForEndOfFrame();
            }
        }
    }

    [Obsolete]
    IEnumerator PackFSVFile()
    {
        yield return null;
        CompileLoger.log(0.6f, "准备开始编译");
    }

    /// <summary>
    /// Converts bytes to Base64 on a worker thread while the caller polls finished. Both ToString
    /// and the implicit string conversion return an empty string until the conversion is done.
    /// </summary>
    class BytesToB64stringTask
    {
        public bool finished = false;
        string b64String;
        public BytesToB64stringTask(byte[] data)
        {
            System.Threading.Tasks.Task.Run(()=> 
            {
                b64String = Convert.ToBase64String(data);
                finished = true;
            });
        }

        public override string ToString()
        {
            if (finished)
            {
                return b64String;
            }
            return string.Empty;
        }
        public static implicit operator string(BytesToB64stringTask tsk)
        {
            return tsk.ToString();
        }
    }
}

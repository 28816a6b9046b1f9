/*
 * Runs the modal window for downloading one template and opening it once the file is ready.
 * StartDownload first asks SQLDAO whether the url already has a saved file. If that file exists
 * and is not empty, it opens it at once. Otherwise it starts a DownloadFileTask that saves under
 * Download/_template and registers it in the shared downloads dictionary. Update copies the task's
 * progress to the slider. The slider's listener rewrites the caption, so setting the slider also
 * refreshes the text. The three buttons choose to open, send to background or cancel, depending on
 * whether task is null or complete.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Vision.Module;
using Vision;
using Vision.Manager;
using System;
using CalraRio.Win32;

public class HomePageDownloadTemplate : MonoBehaviour
{
    [SerializeField] private VisionWindow window;

    [SerializeField] private Button l1;
    [SerializeField] private Button r1;

    [SerializeField] private Text t1;
    [SerializeField] private Text t2;

    [SerializeField] private Button handleButton;
    [SerializeField] private Text buttonText;
    [SerializeField] private Text downloadText;
    [SerializeField] private Slider slider;

    private DownloadFileTask task;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no live window exists in the
    /// scene.
    /// </summary>
    internal static HomePageDownloadTemplate instance = null;

    [Obsolete("Do not use any more.", true)]
    private VisionProject currentDownloaded;
    /// <summary>
    /// The file that OpenTemplate loads. It stays null until a cached file is found or the
    /// download's completion handler sets it.
    /// </summary>
    private FileInfo downloadFile;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        l1.onClick.AddListener(IfOpenOrDownloadBackground);
        r1.onClick.AddListener(IfCancelOrOpenLater);


        slider.onValueChanged.AddListener(ProgressValueChanged);

        handleButton.onClick.AddListener(IfCancelOrOpen);

        // Listeners are added before Close, so the window starts hidden with no tracked task.
        Close();
    }

    private void ProgressValueChanged(float arg0)
    {
        // arg0 runs from 0 to 1, and "F" gives two decimals, so 0.4567 shows as 45.67%. The
        // finished label is chosen only when the value is exactly 1.
        downloadText.text = $"{(arg0 == 1 ? "下载完成" : "下载中...")}({ (arg0 * 100).ToString("F") }%)";
    }

    void Update()
    {
        if (task != null)
        {
            // Polled every frame while a task is tracked. Close and BackgroundDownload differ
            // here: Close clears task, while BackgroundDownload only hides the window.
            slider.value = task.progress;
        }
    }

    public void StartDownload(string url, string downloadName, Action<UnityEngine.AsyncOperation> _onComplete)
    {
        // Resets the state left by the previous download before the window is reused. Setting the
        // slider to 0 also resets the caption.
        slider.value = 0;
        downloadFile = null;

        window.Open();
        t1.text = "后台下载";
        t2.text = "取消下载";
        buttonText.text = "取消下载";
        window.Title = $"下载中（{downloadName}）";

        // Cache path: the config maps the url to a local file. A file that exists and has length
        // above zero is opened without any task, and _onComplete gets null because there is no
        // async operation. Any exception while checking the file falls through to a fresh
        // download.
        if (SQLDAO.TryReadconfig(url, out string file))
        {
            if (File.Exists(file))
            {
                try
                {
                    FileInfo file1 = new FileInfo(file);
                    if (file1.Exists && file1.Length > 0)
                    {
                        this.downloadFile = new FileInfo(file);
                        t1.text = "立即打开";
                        t2.text = "稍后再看";
                        buttonText.text = "立即加载";
                        _onComplete?.Invoke(null);
                        slider.value = 1;
                        this.OpenTemplate();
                        return;
                    }
                }
                catch
                {
                    downloadFile = null;
                }
            }
        }
        // The save path is the url's last path segment placed under Download/_template, resolved
        // against the working directory. The folder is created if it is missing.
        string saveName = GetSaveName(url);

        // The appended handler runs after the caller's callback. It records url to saveName in the
        // config, so the next StartDownload for this url takes the cache path.
        _onComplete += (ao) =>
        {
            downloadFile = new FileInfo(saveName);
            SQLDAO.WriteConfig(url, saveName, false);
            t1.text = "立即打开";
            t2.text = "稍后再看";
            buttonText.text = "立即加载";
            slider.value = 1;
            this.OpenTemplate();
        };
        // Keyed by downloadName, so a repeated name replaces the earlier entry.
        // HomePageTemplateDownloadHandler.Update creates the list row from this dictionary.
        HomePageTemplateDownloadHandler.downloads[downloadName] = task = new DownloadFileTask(url, _onComplete, saveName);
        task.Start();
    }

    private string GetSaveName(string url)
    {
        string name = new FileInfo(url).Name;
        FileInfo record = new FileInfo(@"Download/_template/" + name);
        if (!record.Directory.Exists)
        {
            record.Directory.Create();
        }
        return record.FullName;
    }

    public void Close()
    {
        window.Close();
        task = null;
    }


    private void IfCancelOrOpen()
    {
        // A cache hit leaves task null but downloadFile set, so the handle button opens the file
        // directly.
        if (task == null && downloadFile != null)
        {
            OpenTemplate();
            return;
        }
        if (task.complete)
        {
            OpenTemplate();
        }
        else
        {
            CancelDownad();
        }
    }
    void OnDestroy()
    {
        instance = null;
    }

    private void IfCancelOrOpenLater()
    {
        // When there is no task or it has finished, the right button only closes the window.
        // During a download it cancels first and then closes.
        if (task == null || task.complete)
        {
            CheckoutLater();
        }
        else
        {
            CancelDownad();
            window.Close();
        }
    }



    private void BackgroundDownload()
    {
        window.Close();
    }

    /// <summary>
    /// Two separate errors are shown: error-03 when no file was ever set, and error-04 when the
    /// recorded file is no longer on disk.
    /// </summary>
    private void OpenTemplate()
    {

        if (downloadFile != null)
        {
            if (downloadFile.Exists)
            {
                HomePageOpenTemplate.OpenProject(downloadFile.FullName, false);
                // History is written only after OpenProject has been called for a file that
                // exists.
                SaveOpentemlateHistory();
            }
            else
            {
                MessageBox.ShowTopMost($"项目无法被实例化，请将错误反馈给开发者；\n error-04: currrent download project is empty.please check");
            }
        }
        else
        {
            MessageBox.ShowTopMost($"项目无法被实例化，请将错误反馈给开发者；\n error-03: currrent download project is empty.please check");
        }
    }

    private void SaveOpentemlateHistory()
    {
        // Uses the template currently shown in the preview. Without one, no history is written.
        ProjectTemplatePreview tlp = ProjectTemplatePreview.current;
        if (tlp == null)
        {
            return;
        }
        // The preview image is stored as PNG bytes. If there is no texture, null is passed to
        // AddOpenHistory.
        UnityEngine.Texture img = tlp.tempLateImage?.texture;
        byte[] bytes = null;
        if (img != null)
        {
            bytes = (img as Texture2D).EncodeToPNG();
        }

        objectDao.Database.AddOpenHistory(tlp.request, bytes);
    }

    private void IfOpenOrDownloadBackground()
    {
        // The left button opens when nothing is downloading or the task is complete. Otherwise it
        // only hides the window and the download keeps running.
        if (task == null || task.complete)
        {
            OpenTemplate();
        }
        else
        {
            BackgroundDownload();
        }
    }

    private void CheckoutLater()
    {
        window.Close();
    }

    private void CancelDownad()
    {
    }
}

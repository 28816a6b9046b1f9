/*
 * One row in the download list. SetDownloadTask stores the task and puts the name into both the
 * GameObject name and the label. Update then polls the task's progress every frame into the slider
 * and a caption. The cancel button passes the GameObject name to
 * HomePageTemplateDownloadHandler.TryDeleteDownload.
 */
using UnityEngine;
using UnityEngine.UI;
using CalraRio.Win32;
using Vision;

public class HomePageTemplateDownloadTask : MonoBehaviour
{
    [SerializeField] private Slider progress;
    [SerializeField] private Text downloadName;
    [SerializeField] private Button cancelDownload;
    private DownloadFileTask download;

    void Start()
    {
        cancelDownload.onClick.AddListener(TryCancelDownload);

    }

    private void TryCancelDownload()
    {
        // name is the GameObject name, which SetDownloadTask set to the download name.
        HomePageTemplateDownloadHandler.TryDeleteDownload(name);
    }

    public void SetDownloadTask(string downloadName, DownloadFileTask download)
    {
        this.download = download;
        this.name = this.downloadName.text = downloadName;  
    }

    void Update()
    {
        if (download != null)
        {
            progress.value = download.progress;
            downloadName.text = GetDownloadString(download.progress);
        }
    }

    private string GetDownloadString(float progress)
    {
        string ret = string.Empty;
        // Names longer than five characters are cut to four plus "...", so "ABCDEF" becomes
        // "ABCD...". Shorter names get a trailing space instead.
        if (this.name.Length > 5)
        {
            ret = this.name.Substring(0, 4) + "...";
        }
        else
        {
            ret = this.name + " ";
        }
        return $"{ret}{(progress == 1 ? "完成" : "下载中")}...{(progress * 100).ToString("F")}% ";
    }

}

/*
 * Downloads a url to a file on disk and tracks the task's state. DownloadFile keeps one
 * DownloadFileDetails per url in a static map. StartDownload writes the response to a .tmp file
 * beside the target. When the request completes, the .tmp file is copied onto the target on a
 * worker thread before OnFinished or OnFailure is scheduled through CoroutineHelper. State moves
 * from None through GetReady and Downloading, then to Finished or Failure.
 */
using System.IO;
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

enum DownloadTaskState
{
    None,
    GetReady,
    Downloading,
    Failure,
    Finished
}

internal interface IDownloadTaskDetail
{
    string url { get; }
    float progress { get; }
    bool isDone { get; }
    bool isDownloading { get; }
    Action OnFinished { get; set; }
    Action OnFailure { get; set; }
    DownloadTaskState State { get; }
    void StartDownload();
    void RedownLoad();
}

internal class DownloadFileDetails : IDownloadTaskDetail
{
    public string url { get; private set; }
    public FileInfo downloadedFile;
    public float progress
    {
        get
        {
            // Zero until RedownLoad has sent a request.
            return uwRequest?.progress ?? 0;
        }
    }

    public DownloadTaskState State { get; private set; } = DownloadTaskState.None;
    public bool isDone
    {
        get
        {
            return State == DownloadTaskState.Finished;
        }
    }
    public bool isDownloading
    {
        get
        {
            return State == DownloadTaskState.Downloading;
        }
    }
    public Action OnFinished
    {
        get; set;
    }
    public Action OnFailure { get; set; }

    private UnityWebRequestAsyncOperation uwRequest;
    private UnityWebRequest downloadRequest;

    private DownloadFileDetails() { }

    public void StartDownload()
    {
        // A running download is left alone. A finished one whose file still exists reports success
        // without touching the network. Every other state, including Finished with a deleted file,
        // downloads again.
        if (State == DownloadTaskState.Downloading)
        {
            return;
        }
        if (State == DownloadTaskState.Finished)
        {
            downloadedFile.Refresh();
            if (downloadedFile.Exists)
            {
                OnFinished?.Invoke();
                return;
            }
        }
        RedownLoad();
    }
    public void RedownLoad()
    {
        State = DownloadTaskState.GetReady;
        downloadRequest = new UnityWebRequest(url);
        // The response goes to the target path plus .tmp, e.g. C:/t/abc becomes C:/t/abc.tmp; a
        // stale .tmp from an earlier try is deleted first.
        var saveDir = downloadedFile.FullName + ".tmp";
        if (File.Exists(saveDir))
        {
            File.Delete(saveDir);
        }
        downloadRequest.downloadHandler = new DownloadHandlerFile(downloadedFile.FullName + ".tmp");

        State = DownloadTaskState.Downloading;
        uwRequest = downloadRequest.SendWebRequest();
        uwRequest.completed += UwRequest_completed;
    }

    private void UwRequest_completed(AsyncOperation obj)
    {
        // HTTP or network errors set Failure and call OnFailure at once.
        if (uwRequest.webRequest.isHttpError || uwRequest.webRequest.isNetworkError)
        {
            Debug.LogError("请求出错:" + uwRequest.webRequest.error);
            State = DownloadTaskState.Failure;
            OnFailure?.Invoke();
            return;
        }
        string saveDir = downloadedFile.FullName+".tmp";
        if (!File.Exists(saveDir))
        {
            Debug.LogError("下载的文件丢失了，请检查\n"+saveDir);
            State = DownloadTaskState.Failure;
            OnFailure?.Invoke();
            return;
        }
        // Copying runs on a worker thread and overwrites any existing target; the callbacks are
        // scheduled through CoroutineHelper.DoInLater rather than called from that thread.
        Task.Run(() =>
        {
            try
            {
                downloadedFile.Refresh();
                File.Copy(saveDir, downloadedFile.FullName, true);
                State = DownloadTaskState.Finished;
                System.Threading.Thread.Sleep(10);
                CalraRio.Unity.CoroutineHelper.DoInLater(OnFinished, 0f);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                State = DownloadTaskState.Failure;
                CalraRio.Unity.CoroutineHelper.DoInLater(OnFailure, 0f);
            }
        });
    }

    /// <summary>
    /// Static registry keyed by url. Entries are never removed, so a url always maps to the object
    /// made first, with its original save path.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, DownloadFileDetails> downloaded
        = new System.Collections.Generic.Dictionary<string, DownloadFileDetails>();

    /// <summary>
    /// A later call with the same url but a different saveName returns the existing object and
    /// ignores the new name.
    /// </summary>
    public static DownloadFileDetails DownloadFile(string url, string saveName)
    {
        if (!downloaded.ContainsKey(url))
        {
            var newDown = new DownloadFileDetails();
            newDown.downloadedFile = new FileInfo(saveName);
            newDown.url = url;
            downloaded.Add(url, newDown);
        }
        return downloaded[url];
    }
}

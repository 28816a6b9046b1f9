/*
 * A skybox entry in the preview list. It shows the thumbnail, name and watermark of a
 * GraphicAssetsRequest, highlights its outline on hover, and starts a download of the request's
 * file when clicked. SetRequest must run first, because it creates the downloader that Update and
 * the click use. On success the file is copied on a worker task to a fixed temp path and the
 * editor's temp-skybox load is scheduled; on failure a dialog offers a retry.
 */
using System.IO;

using CalraRio.Unity;
using CalraRio.Win32;

using LitJson;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.UI;


public class SkyboxInfoItem : UserHoveredObject
{
    private readonly Color Normal = 15000804.ToColor();
    private readonly Color Hoverd = 6329063.ToColor();

    /// <summary>
    /// 本地预览图片
    /// </summary>
    [SerializeField] RawImage prevImage;

    [SerializeField] Image Outline;
    [SerializeField] Text Nametext;
    [SerializeField] Slider Progress;
    [SerializeField] GraphicAssetsRequest Request;
    [SerializeField] GameObject itemLoadingBlock;
    [SerializeField] RawImage m_WaterMark;

    private bool lastFrameState = false;
    private DownloadFileDetails downloader;

    /// <summary>
    /// All work stops while the skybox preview panel is off, including hover and click handling.
    /// </summary>
    protected void Update()
    {
        //激活本控制脚本
        if (!EditorPanel<SkyboxPreviewPanel>.instance.isOn)
        {
            return;
        }
        if (downloader != null)
        {
            //控制进度条
            if (!Progress.gameObject.activeInHierarchy.Equals(downloader.isDownloading))
            {
                // The active state is changed only when it differs from the download state, so
                // nothing is reset every frame.
                Progress.gameObject.SetActive(downloader.isDownloading);
            }
            if (downloader.isDownloading)
            {
                Progress.value = (float)downloader.progress;
            }
        }
        else
        {
            Progress.gameObject.SetActive(false);
        }


        // Comparing with the previous frame starts a colour fade only when the hover state
        // changes.
        if (MouseOn != lastFrameState)
        {
            OnChangeHoverState(MouseOn);
            lastFrameState = MouseOn;
        }

        // A click downloads only if the current user has the request's access right.
        if (MouseOn && UserInputUtility.GetDown(0) && VisionApp.AccessRight(Request.access))
        {
            DownloadAndSetSkybox();
        }
    }

    private void DownloadAndSetSkybox()
    {
        LoadingBlock.SetOn($"下载中：{this.Request.title}");
        downloader.StartDownload();
    }

    private void TryDeleteSkyboxFile()
    {
        if (File.Exists(".fsv~/____skybox"))
        {
            try
            {
                File.Delete(".fsv~/____skybox");
            }
            catch
            {

            }
        }
    }

    private void OnChangeHoverState(bool mouseOn)
    {
        Outline.CrossFadeColor(mouseOn ? Hoverd : Normal, 0.25f, true, false);
    }

    internal void SetRequest(GraphicAssetsRequest graphicAssetsRequest)
    {
        Reborn();

        Request = graphicAssetsRequest;
        Nametext.text = this.Request.title;

        graphicAssetsRequest?.handleWaterMark(m_WaterMark);
        // Clears the old texture so a recycled item shows nothing until its own thumbnail arrives,
        // which also hides the loading block.
        prevImage.texture = null;
        Request?.handleThumbnail((Texture2D t) =>
        {
            itemLoadingBlock.SetActive(false);
            prevImage.texture = t;
        }, (string s) => {
            return true;
        }, (string value) =>
        {
            this.name = value;
        });
        // Each request gets a new downloader with these callbacks; Update and DownloadAndSetSkybox
        // use it from then on.
        downloader = DownloadHelper.CreateDownloadToFileAsyncRequest(Request.url);
        downloader.OnFailure = DownLoadFailure;
        downloader.OnFinished = DownloadFinished;


    }

    private void DownloadFinished()
    {
        // The copy runs on a worker task and overwrites any earlier temp file. The load is then
        // scheduled through CoroutineHelper instead of being called from the task.
        _ = System.Threading.Tasks.Task.Run(() =>
         {
             File.Copy(downloader.downloadedFile.FullName, ".fsv~/____skybox", true);
             CoroutineHelper.DoInLater(VisionApp.Editor.TryLoadSkyboxFromTemp);
         });
    }

    private void DownLoadFailure()
    {
        // Yes retries the same download; otherwise the loading block opened in
        // DownloadAndSetSkybox is closed.
        if (MessageBox.ShowTopMost("内容下载失败，是否重新下载？", "下载失败", DefaultButtons.YESNO) == DialogResult.YES)
        {
            downloader.RedownLoad();
        }
        else
        {
            LoadingBlock.SetOff("");
        }
    }

    private void Reborn()
    {
        itemLoadingBlock.SetActive(true);
    }

}

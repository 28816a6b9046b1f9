/*
 * Editor panel for adding images, either through the editor's import dialog or by downloading one
 * from the address in the input field. Two buttons switch an Animator integer between views, and
 * the image container is redrawn when the panel becomes visible or Refresh is called. A successful
 * download becomes a stored image asset plus a new image object on the currently selected canvas.
 */
using Vision.Module;
using UnityEngine.UI;
using VisionManager.Assets.Image;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalraRio.Unity;

[RequireComponent(typeof(Animator))]
public class LocalImageCollectionsPanel : EditorPanel<LocalImageCollectionsPanel>
{
    public Button LocalData;
    public Button RemoteData;
    public Button Upload;
    public Button Download;
    public InputField AddressInputField;
    public ImageCollectionList LocalList;
    [SerializeField] ImageItemsContainer ImagesContainer;
    Animator animator;

    const string ParmName = "panelIndex";

    void Start()
    {
        animator = this.GetComponent<Animator>();
        // panelIndex 1 is the value RemoteData selects and 0 the one LocalData selects, so the
        // panel opens on the former.
        animator.SetInteger(ParmName, 1);

        LocalData.onClick.AddListener(ShowLocalDatasThumbnail);
        RemoteData.onClick.AddListener(ShowRemoteDatasThumbnail);
        Upload.onClick.AddListener(InsertImage);
        Download.onClick.AddListener(DownloadAndInsertImage);

        OnVisibleChanged.AddListener(OnVisibleChange);
    }

    private void OnVisibleChange(bool arg0)
    {
        // Redraws only when shown; hiding leaves the container untouched.
        if (arg0) 
            ImagesContainer.ReDraw();
    }

    internal void Refresh()
    {
        ImagesContainer.ReDraw();
    }

    private void DownloadAndInsertImage()
    {
        var src = AddressInputField.text;
        // The download runs as a coroutine so waiting for the request does not block the frame.
        CoroutineHelper.PushCoroutine(DownloadImageAndCreateImageObject(src));
    }

    IEnumerator DownloadImageAndCreateImageObject(string url)
    {
        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(url);
        yield return www.SendWebRequest();

        // Network and HTTP failures are only logged together with the address; no object is
        // created.
        if (www.isNetworkError)//错误处
        {
            UnityEngine.Debug.LogError(string.Format("Network ERROR:{0}\n{1}", www.error, url));
        }
        else if (www.isHttpError)
        {
            UnityEngine.Debug.LogError(string.Format("HTTP ERROR:{0}\n{1}", www.error, url));
        }
        else
        {
            //insert img into asset
            if (ImageAsset.TryFromData(www.downloadHandler.data,out var imgAsset))
            {
                VisionApp.assets.AddImage(imgAsset);
                var vimg = new VisionImage();
                vimg.ImageCRC = imgAsset.CRC;
                // The new image refers to its asset by CRC and takes the group index of the
                // selected canvas.
                vimg.GroupIndex = VisionApp.Editor.Data.CurrentSelectedCanvas.GetCanvasItem().GroupIndex;
                vimg.SizeDelta = imgAsset.GetDefaultSize();

                var monoimg = VisionApp.Builder.imgBuilder.Build();
                monoimg.transform.SetParent(VisionApp.Editor.Data.CurrentSelectedCanvas.transform);
                monoimg.SetVisionImage(vimg, false);
                monoimg.transform.localPosition = Vector3.zero;
                monoimg.transform.localEulerAngles = Vector3.zero;
                // Registered with the undo system only after it is parented and positioned, so an
                // undo removes the created object.
                VisionApp.Editor.UndoSystem.RegisterCreatedObjects(monoimg);
                // Flush is deferred through DoInLater with a delay of 1 instead of being called at
                // once.
                CoroutineHelper.DoInLater(()=>monoimg.Flush(), 1);
            }
        }
        yield return null;
    }

    void InsertImage()
    {
        VisionApp.Editor.ImportAndBuildNewImage(true);
    }

    private void ShowRemoteDatasThumbnail()
    {
        animator.SetInteger(ParmName, 1);
    }

    private void ShowLocalDatasThumbnail()
    {
        animator.SetInteger(ParmName, 0);
    }
}

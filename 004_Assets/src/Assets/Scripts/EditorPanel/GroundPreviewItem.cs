/*
 * A clickable preview tile for a ground asset. SetData stores the request, names the object after
 * its title and loads the thumbnail and watermark, showing the loading indicator until the
 * thumbnail arrives. Hover cross-fades the outline between grey and blue. A click with access
 * granted shows a loading block and downloads or reloads the bundle. The bytes are wrapped as
 * Base64 in a VisionGround and written raw to a file on a worker task, then SetGround and
 * RestoreGroud are called.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics.Contracts;
using System.IO;

public class GroundPreviewItem : UserDetectable
{
    private readonly Color outLineBaseColor = new Color(191f / 255, 191f / 255, 191f / 255);
    private readonly Color onhoverColor = new Color(96f / 255, 146f / 255, 231f / 255);
    public RawImage m_WaterMark;
    public RawImage thumbnail;
    public Image Outline;
    public Slider downloadProgress;
    [SerializeField]
    private GameObject LoadingPrefab;
    private void Start()
    {
        PreHandle();
        SubscribeEvent();
    }
    internal void PreHandle()
    {
        LoadingPrefab.SetActive(true);
        m_WaterMark.gameObject.SetActive(false);
        Outline.color = Color.white;
        Outline.CrossFadeColor(outLineBaseColor, 0.125f, true, true);
        downloadProgress.gameObject.SetActive(false);
    }

    void Update()
    {
        if (MouseOn && UserInputUtility.GetDown(0))
        {
            // Update reads request, so SetData must have run before the tile is clicked.
            if (VisionApp.AccessRight(request.access))
            {

                LoadingBlock.SetOn("请稍后...");

                DownloadHelper.DownloadOrReload(request.url, (bundleData) =>
                {
                    //缓存工作放到这里
                    string data = Convert.ToBase64String(bundleData);
                    // Here name is the title set in SetData, so the ground's bundle name is the
                    // asset title.
                    VisionGround _data = new VisionGround
                    {
                        GroundMaterialBundleName = name,
                        GroundMaterialData = data
                    };


                    // The write is not awaited, so the ground is applied before the file is
                    // finished; the relative path resolves against the working directory.
                    Task.Run(() =>
                            {
                                File.WriteAllBytes(".fsv~/____ground", bundleData);
                            });

                    VisionApp.Editor.SetGround(_data);//网络更新 
                    VisionApp.Builder.RestoreGroud();//场景更新
                });
                return;
            }
            Debug.Log("User try request an file with no cright");
        }
    }
    void OnDestroy()
    {
        UnSubscribeEvent();
    }
    #region unity event
    void UnSubscribeEvent()
    {
        OnMouseEnter.RemoveListener(OnMouseEnterHandle);
        OnMouseExit.RemoveListener(OnMouseExitHandle);
    }
    void SubscribeEvent()
    {
        OnMouseEnter.AddListener(OnMouseEnterHandle);
        OnMouseExit.AddListener(OnMouseExitHandle);
    }
    void OnMouseExitHandle()
    {
        Outline.CrossFadeColor(outLineBaseColor, 0.125f, true, true);
    }
    void OnMouseEnterHandle()
    {
        Outline.CrossFadeColor(onhoverColor, 0.125f, true, true);
    }
    #endregion

    public void SetData(GraphicAssetsRequest request)
    {
        this.request = request;
        this.name = request.title;

        LoadingPrefab.SetActive(true);
        m_WaterMark.gameObject.SetActive(false);

        request.handleThumbnail((t) =>
        {
            LoadingPrefab.SetActive(false);
            thumbnail.texture = t;       
        }, s=> true, out sid);

        request.handleWaterMark(m_WaterMark);
    }
    private GraphicAssetsRequest request;
    private string sid;

}

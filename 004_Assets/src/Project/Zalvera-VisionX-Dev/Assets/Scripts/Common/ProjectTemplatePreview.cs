/*
 * UI card for one template in the grid. It is filled from one of three sources: a network request
 * (SetTemplate), a cached RequestItem (SetRequestDate) or a local project (SetData). A click on
 * DownAndUse first checks access and records the card in the static current. It then opens the
 * local project in the editor when there is no download URL, and otherwise starts a download.
 * Update fades the heart, gray mask and use button according to hover and favorite state. Reborn
 * resets the card before the pool reuses it.
 */
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using Vision.Manager;

public class ProjectTemplatePreview : UserRect
{
    /// <summary>
    /// The last card whose button was clicked; OnDisable clears it only while it still points at
    /// that card.
    /// </summary>
    public static ProjectTemplatePreview current;
    public AlphaGraphicGroup GrayMask;
    public AlphaGraphicGroup UseButton;
    public AlphaGraphicGroup ToggleHeart;
    public Button DownAndUse;
    public Toggle Collected;
    public RawImage tempLateImage;
    [SerializeField]
    private RawImage m_Watermark;
    public Text ProjectNameTxt;
    private Vision.Module.VisionProject project;
    /// <summary>
    /// Only a card with a local project can be liked; network cards have no project, so this
    /// returns false for them.
    /// </summary>
    private bool like
    {
        get
        {
            if (project == null)
            {
                return false;
            }

            return VisionApp.MyFavoriteTemplateList.Contains(project.ProjectInfo.uid);
        }
    }

    protected override void Start()
    {
        DownAndUse.onClick.AddListener(delegate
         {
             // request?.access yields null when no request has ever been assigned, and AccessRight
             // decides what that means.
             if (!VisionApp.AccessRight(request?.access))
             {
                 return;
             }
             current = this;

             // SetData empties downloadUrl, so an empty URL marks a local project that opens in
             // the editor without downloading.
             if (string.IsNullOrEmpty(downloadUrl))
             {
                 VisionApp.ClearTmpFolder();
                 ProjectManagerUtility.SetProject(project, "");
                 VisionApp.LoadEditor();
                 return;
             }

             // The title is passed with the URL, and the completion callback only logs.
             HomePageDownloadTemplate.instance.StartDownload(downloadUrl, ProjectNameTxt.text, delegate (AsyncOperation ao)
               {
                   Debug.Log($"{ProjectNameTxt.text} has already downloaded.");
               });
         });
        // The watermark stays hidden until handleWaterMark runs for a request.
        m_Watermark.gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        // The first operand uses Unity's object truth test, so a destroyed current counts as null.
        if (current && current == this)
        {
            current = null;
        }
    }

    /// <summary>
    /// Clears the watermark and thumbnail so a pooled card never shows the previous template while
    /// new data loads, then reactivates it, because pooled cards are inactive.
    /// </summary>
    internal void Reborn()
    {
        m_Watermark.gameObject.SetActive(false);
        tempLateImage.texture = null;
        gameObject.SetActive(true);
    }

    public GraphicAssetsRequest request { get; private set; }
    string downloadUrl = string.Empty;


    public void SetTemplate(GraphicAssetsRequest gar)
    {
        request = gar;
        ProjectNameTxt.text = gar.title;
        DownloadHelper.DownloadThumbnailAsync(gar.thumbnail, delegate (Texture2D t)
        {
            if (tempLateImage)
            {
                tempLateImage.texture = t;
            }
            else
            {
                Debug.LogWarning("Missing Image while a TumbnailDownloadComplete");
            }
        });
        downloadUrl = gar.url;
        gar.handleWaterMark(m_Watermark);
    }

    /// <summary>
    /// Copies the cached fields into a fresh GraphicAssetsRequest, so the click handler and the
    /// watermark code work as they do after SetTemplate.
    /// </summary>
    internal void SetRequestDate(RequestItem data)
    {
        request = new GraphicAssetsRequest()
        { 
            access = data.access,
            thumbnail = data.thumbnail,
            title = data.title,
            url = data.url,
            watermark = data.watermark
        };
        ProjectNameTxt.text = data.title;
        downloadUrl = data.url;
        if (tempLateImage)
        {
            var tex = new Texture2D(1, 1);
            // Stored bytes longer than 256 are decoded locally, and the texture is marked
            // non-readable. Null or shorter data, for example 100 bytes, falls back to downloading
            // the thumbnail URL. LoadImage resizes the 1x1 placeholder to the image size.
            if (data.thumb != null && data.thumb.Length > 256)
            {
                tex.LoadImage(data.thumb, true);
                tempLateImage.texture = tex;
            }
            else
            {
                DownloadHelper.DownloadThumbnailAsync(request.thumbnail, delegate (Texture2D t)
                {
                    if (tempLateImage)
                    {
                        tempLateImage.texture = t;
                    }
                    else
                    {
                        Debug.LogWarning("Missing Image while a TumbnailDownloadComplete");
                    }
                });
            }
        }

        request.handleWaterMark(m_Watermark);
    }

    /// <summary>
    /// Clears downloadUrl first so a later click opens this project locally; a passed texture is
    /// used directly, otherwise the thumbnail is loaded from the template's ThumbnailData.
    /// </summary>
    public void SetData(Vision.Module.VisionProject project, Texture texture = null)
    {
        downloadUrl = string.Empty;
        this.project = project;
        if (texture)
        {
            tempLateImage.texture = texture;
        }
        else
        {
            VisionApp.assets.GetTextureAsync(project.Template.ThumbnailData, delegate (Texture2D t)
             {
                 tempLateImage.texture = t;
             });
        }
        ProjectNameTxt.text = project.ProjectInfo.ProjectName;
    }

    /// <summary>
    /// Each frame every alpha moves 3.25*deltaTime of the way to its target; at 60 fps that is
    /// about 0.054, so roughly 5% of the remaining gap closes per frame.
    /// </summary>
    private void Update()
    {
        ToggleHeart.Alpha = Mathf.Lerp(ToggleHeart.Alpha, (like || MouseOn) ? 1 : 0, 3.25f * Time.deltaTime);
        GrayMask.Alpha = Mathf.Lerp(GrayMask.Alpha, MouseOn ? 0.5f : 0, 3.25f * Time.deltaTime);
        UseButton.Alpha = Mathf.Lerp(UseButton.Alpha, MouseOn ? 1 : 0, 3.25f * Time.deltaTime);
    }
}

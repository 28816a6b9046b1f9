/*
 * Shows a video on a canvas item: a lazily created VideoPlayer renders into a RenderTexture that
 * the RawImage displays, and the item data is kept in a VisionVideo. SetVideoInfo loads the data,
 * points the player at the media URL, builds a texture from the source dimensions and prepares the
 * player. When preparation completes, a thumbnail is made by playing, seeking to a tenth of the
 * clip and pausing. Size and transform edits go to VisionApp.History through BeginRecord and
 * EndRecord, and releasing a size drag also calls EndRecord.
 */
using System.Collections;
using System.Collections.Generic;
using CalraRio.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vision.Module;
using static Battlehub.Utils.Strong;
using static MultiMediaInsertOption;

/// <summary>
/// 影片播放器，支持录制过程中的视频载入；
/// </summary>
public class MonoVisionVideo : MonoVisionCanvasItem
{
    /// <summary>
    /// Flush multiplies sizeDelta by this factor and SetVideoInfo divides by it, so a sizeDelta of
    /// 1.92 x 1.08 is stored as 1920 x 1080.
    /// </summary>
    const float sizescale = 1000;
    VideoPlayer m_player;
    /// <summary>
    /// First access adds the VideoPlayer component with speed 1, no autoplay and no looping, and
    /// hooks the handler that writes the clip length into the data.
    /// </summary>
    public VideoPlayer Player
    {
        get
        {
            if (m_player == null)
            {
                m_player = gameObject.AddComponent<VideoPlayer>();
                m_player.playbackSpeed = 1;
                m_player.playOnAwake = false;
                m_player.isLooping = false;
                m_player.prepareCompleted += M_player_prepareCompleted;
            }
            return m_player;
        }
    }

    /// <summary>
    /// Storing the length lets GetVideoLength return a value even while the player is not prepared.
    /// </summary>
    private void M_player_prepareCompleted(VideoPlayer source)
    {
        if (video != null)
        {
            video.Source.duration = (float)source.length;
        }
    }





    RawImage rawImage;
    VisionVideo video;
    RenderTexture rt;

    public override VisionItemType ItemType => VisionItemType.Video;

    public VisionVideo Video => this.video;
    public bool Prepared => Player.isPrepared;

    // Start is called before the first frame update
    GUIStyle red;
    protected override void Start()
    {
        red = new GUIStyle()
        {
            normal = new GUIStyleState()
            {
                textColor = Color.red
            }
        };
    }
    void Update()
    {
        if (UserInputUtility.GetUp() && lockSize)
        {
            UnlockSize();
        }


        // During a video capture the player runs at the renderer time scale so the clip keeps pace
        // with the captured timeline; otherwise it plays at normal speed.
        if (VideoOutputConfig.isInVideoCapture)
        {
            var scale = VideoOutputConfig.RendererTimeScale;
            Player.playbackSpeed = scale;
        }
        else
        {
            Player.playbackSpeed = 1;
        }
    }




    /// <summary>
    /// Uses the prepared player's length, otherwise the duration saved in the data.
    /// </summary>
    internal float GetVideoLength()
    {
        if (Prepared)
        {
            return (float)Player.length;
        }
        return video.Source.duration;
    }

    /// <summary>
    /// Yields frame by frame until the player reports playing, so a caller can wait for playback to
    /// actually start.
    /// </summary>
    internal IEnumerator PlayVideo()
    {
        Player.Play();

        while (!Player.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Rewinds to the start and prepares only when the player is not already prepared.
    /// </summary>
    internal void ResetPlayer()
    {
        Player.time = 0;
        Player.frame = 0;
        Player.playbackSpeed = 1;
        if (!Player.isPrepared)
            Player.Prepare();
    }

    internal IEnumerator WaitPlayerPrepared()
    {
        while (!Player.isPrepared)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator waitVideoPlayFinished()
    {
        while (Player.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("video play finished..");
    }

    internal void StopPlayer()
    {
        Player.Stop();
        Player.time = 0;
        Player.frame = 0;
        Player.playbackSpeed = 1;
    }

    public RawImage RawImage { get => rawImage ? rawImage : rawImage = gameObject.GetComponent<RawImage>(); }

    protected override string[] getSpecialAnimations()
    {
        return new string[] { "A_YA_Mvv_PlayVideoClip" };
    }

    /// <summary>
    /// Copies the data with a new uid prefixed "video_" and gives the clone its own copy of the
    /// current texture.
    /// </summary>
    public override MonoVisionItem Clone()
    {
        MonoVisionVideo mvv = Instantiate(this, transform.parent);
        mvv.video = SerializeHelper.SerializeClone<VisionVideo>(video);
        mvv.RawImage.texture = Instantiate(RawImage.texture);
        mvv.video.GenerateUid("video_");
        return mvv;
    }


    /// <summary>
    /// Creates the data if it is missing; the volume is read from audio track 0.
    /// </summary>
    public override void Flush()
    {
        if (video == null)
        {
            video = new VisionVideo();
        }
        video.HierarchyIndex = transform.GetSiblingIndex();
        video.location.ReadFromTransform(transform);
        video.Size = Rect.sizeDelta * sizescale;
        video.volume = Player.GetDirectAudioVolume(0);
    }

    private void UnlockSize()
    {
        lockSize = false;
        EndRecord();
    }

    public override MaskableGraphic GetGraphic()
    {
        return RawImage;
    }

    public override VirtualTransform GetObservationPoint()
    {
        return GetComponentInParent<MonoVisionCanvas>().GetObservationPoint();
    }

    public override string GetUid()
    {
        return this.video.uid;
    }

    #region VideoPlayer
    bool OnPrepareUpdateThumbnail;
    bool playerPrepared = false;

    internal void UpdateVideoFile(string newfile)
    {
        MultiMediaInsertOption.UpdateVideoFile(newfile, this);
    }

    /// <summary>
    /// Destroys the previous RenderTexture before making one from the source width and height with
    /// a 16-bit depth buffer. OnPrepareUpdateThumbnail makes the next prepare completion produce a
    /// thumbnail.
    /// </summary>
    public void SetVideoInfo(VisionVideo video, bool syncLocation = true)
    {
        this.video = video;
        Rect.sizeDelta = video.SizeDelta / sizescale;

        Player.source = VideoSource.Url;
        Player.url = MediaManager.GetMediaURL(video);

        if (rt != null) DestroyImmediate(rt);
        rt = CreateNewRT(video);
        Player.targetTexture = rt;

        //paused and update texture to rt 
        Player.time = Player.length * 0.3f;
        Player.Prepare();//再次实例化准备
        RawImage.texture = rt;

        if (!playerPrepared)
        {
            Player.prepareCompleted += Player_prepareCompleted;
            Player.seekCompleted += Player_seekCompleted;
        }

        OnPrepareUpdateThumbnail = true;
        if (syncLocation)
        {
            com.unity.localize.ClassesHelperForLocalize.FromData(transform, video.location);
        }
    }

    private void Player_prepareCompleted(VideoPlayer source)
    {        
        if (OnPrepareUpdateThumbnail)
        {
            TryUpdateVideoThumbnail();
        }
    }

    private void Player_seekCompleted(VideoPlayer source)
    {
    }

    /// <summary>
    /// The flag is cleared first so there is one thumbnail per load, and the seek handler removes
    /// itself after one call. Example: 300 frames at 30 fps is 10 seconds, so the seek goes to 1
    /// second. Once the seek lands, PlayOnlyoneFrame pauses at the frame end and sets time back to
    /// 0.
    /// </summary>
    private void TryUpdateVideoThumbnail()
    {
        OnPrepareUpdateThumbnail = false;
        VideoPlayer.EventHandler handler = null;

        var totalSecond = Player.frameCount / Player.frameRate;

        handler = s =>
        {
            CoroutineHelper.PushCoroutine(PlayOnlyoneFrame());
            Player.seekCompleted -= handler;
        };
        Player.seekCompleted += handler;
        Player.Play();
        Player.time = totalSecond/10;
    }

    IEnumerator PlayOnlyoneFrame()
    {
        yield return new WaitForEndOfFrame();
        Player.Pause();
        Player.time = 0;
        print(Player.name + " paused.");
    }

    private RenderTexture CreateNewRT(VisionVideo video)
    {
        int w = video.Source.width;
        int h = video.Source.height;

        rt = new RenderTexture(w, h, 16);
        rt.name = $"video_tex_for_{name}";
        rt.Create();
        return rt;
    }
    #endregion

    /// <summary>
    /// Records sizeDelta under the key "monoimg_item_rect" plus the transform; EndRecord must close
    /// both with the same key.
    /// </summary>
    internal override void BeginRecord()
    {
        VisionApp.History.BeginRecord();
        VisionApp.History.BeginRecordValue(Rect, PropertyInfo((RectTransform item) => item.sizeDelta, "monoimg_item_rect"));
        VisionApp.History.BeginRecordTransform(transform);
    }

    internal override void EndRecord()
    {
        VisionApp.History.EndRecordValue(Rect, PropertyInfo((RectTransform item) => item.sizeDelta, "monoimg_item_rect"));
        VisionApp.History.EndRecordTransform(transform);
        VisionApp.History.EndRecord();
    }

    internal string GetMediaName()
    {
        return video.mediaName;
    }
}

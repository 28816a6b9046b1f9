/*
 * Drives a small video preview that plays in a RawImage. Start builds a render texture sized to
 * the output rect and points the VideoPlayer at it. It then wires the UI controls and loads the
 * path already typed in the URL field. The play and pause buttons swap visibility so only one of
 * them shows, and mute and volume act on audio track 0. While the video plays, Update pushes the
 * normalized time to the progress control, and dragging that control seeks the player back through
 * SetVideoProgress.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class PropertiesPanelPreviewPlayer : MonoBehaviour{
    #region Inspector
    [SerializeField]
    private RawImage output;
    [SerializeField]
    private VideoPlayer player;
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private Button pauseButton;

    [SerializeField]
    private Toggle muteAudio;

    [SerializeField]
    private Slider videoVolume;
    [SerializeField]
    private Text volumeDetails;

    [SerializeField]
    private Button browserVideoFile;
    [SerializeField]
    private InputField videoFileURL;

    [SerializeField]
    private PropertiesPreviewVideoProgressControl Progress;
    #endregion

    #region Unity Method
    void Start() {
        player.playOnAwake = false;
        player.isLooping = true;
        muteAudio.graphic.gameObject.SetActive(true);
        //Create RenderTexture with specified dimentions
        var sizeDelta = output.rectTransform.sizeDelta;
        // Size comes from sizeDelta cut to int, with a 16-bit depth buffer, so a 320.7 x 180 rect
        // gives a 320x180 texture. Layout changes after Start don't resize it.
        var renderTexture = new RenderTexture((int)sizeDelta.x, (int)sizeDelta.y, 16);
        renderTexture.Create();
        output.texture  = renderTexture;
        // A white tint lets the video pixels show without colour change.
        output.color = Color.white;
        //Video player will target given render texture
        player.renderMode = VideoRenderMode.RenderTexture;
        player.targetTexture = renderTexture;
        RegisterEvent();
        //播放初始化的演示用的视频，以便让用户知道怎么回事
        SetVideoPath(videoFileURL.text);

    }
    private void Update() {
        if (player.isPlaying) {
            // Elapsed seconds over total seconds, so 30 of 120 gives 0.25. SetProgress locks the
            // slider while it writes, so this update is not sent back as a seek.
            Progress.SetProgress((float)(player.time / player.length));
        }
    }

    private void OnDestroy() {
    }
    #endregion
    #region Good Method
    private void RegisterEvent() {
        playButton.onClick.AddListener(PlayVideo);
        pauseButton.onClick.AddListener(PauseVideo);

        //mute audio switch
        muteAudio.onValueChanged.AddListener(SetMuteAudio);
        videoVolume.onValueChanged.AddListener(SetVideoVolume);

        videoFileURL.onEndEdit.AddListener(SetVideoPath);
        browserVideoFile.onClick.AddListener(OpenVideoFile);

        Progress.OnProgressChanged.AddListener(SetVideoProgress);

    }
    internal string GetVideoPath() {
        return videoFileURL.text;
    }
    private void SetVideoProgress(float progress) {
        print("set:");
        // The clamp keeps seeks inside the clip: a progress of 1.3 seeks to the end and -0.2 seeks
        // to the start.
        player.time = UnityEngine.Mathf.Clamp01(progress) * player.length;
    }
    public void OpenVideoFile() {
        FileBrowser.OpenFileAsync("mp4文件|*.mp4",(url) => {
            videoFileURL.text = url;
            // Setting the field's text from code does not raise onEndEdit, so the path is applied
            // here directly.
            SetVideoPath(url);
        });
    }

    private void OnSetVideoFile() {
        print("SetVideoFIle:" + videoFileURL.text);
    }

    private void SetVideoPath(string path) {
        // A missing file keeps the previous URL and only logs an error.
        if (File.Exists(path)) {
            player.url = path;
        }
        else {
            Debug.LogError("Cannot find video file." + path);
        }
        OnSetVideoFile();
    }
    public void PlayVideo() {
        player.Play();
        playButton.gameObject.SetActive(false);
        pauseButton.gameObject.SetActive(true); ;
    }
    public void PauseVideo() {
        player.Pause();
        playButton.gameObject.SetActive(true);
        pauseButton.gameObject.SetActive(false); ;
    }

    public void SetMuteAudio(bool value) {
        // Only audio track 0 is muted or unmuted.
        player.SetDirectAudioMute(0, value);
    }

    public void SetVideoVolume(float value) {
        value = UnityEngine.Mathf.Clamp01(value);
        // Shown as a whole percent with the fraction cut off, so 0.456 shows 45.
        volumeDetails.text = ((int)(value * 100)) + "";
        player.SetDirectAudioVolume(0, value);
    }
    #endregion
}

/*
 * Edits the video object selected in the editor. When the panel becomes visible, it takes the
 * current selection as a MonoVisionVideo and fills the info texts from its VisionVideo. The
 * position and size number boxes write to that object's RectTransform on every change, and do
 * nothing while no video is held. The change button lets the user pick an MP4 that replaces the
 * video source.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class VideoPropertiesPanel : EditorPanel<VideoPropertiesPanel> {
    #region Inspector
    [SerializeField]
    private NumberBox positionx;
    [SerializeField]
    private NumberBox positiony;
    [SerializeField]
    private NumberBox sizex;
    [SerializeField]
    private NumberBox sizey;
    [ObsoleteAttribute]
    [SerializeField]
    private ToggleGroup acceptRatio;



    [SerializeField]
    private Text videoFileNameField;
    [SerializeField]
    private Button videoChangeButton;

    #region 音频
    [SerializeField]
    private Slider volume_slider;
    [SerializeField]
    private NumberBox volume_value;
    [SerializeField]
    private Button mute_audio;
    [SerializeField]
    private Text mute_btn_txt;
    #endregion
    #region 视频自定义排版
    [SerializeField]
    private Text duration_field;
    [SerializeField]
    private Text fps_field;
    [SerializeField]
    private Text resolution_field;

    [SerializeField]
    private Text play_mode_field;
    [SerializeField]
    private Button loopPlaySw;
    [SerializeField]
    private Text loopPlaySwTxt;
    #endregion

    #endregion
    /// <summary>
    /// Set only when the panel is shown, so it keeps the last video after the panel closes.
    /// </summary>
    MonoVisionVideo m_Component;
    void Start() {
        RegisterEvent();
    }
    private void RegisterEvent() {
        positiony.OnValueChanged.AddListener(positionFieldValueChanged);
        // Both axes share one handler that reads both boxes, so a change to either rewrites the
        // whole position.
        positionx.OnValueChanged.AddListener(positionFieldValueChanged);

        sizex.OnValueChanged.AddListener(sizeFieldValueChanged);
        sizey.OnValueChanged.AddListener(sizeFieldValueChanged);

        videoChangeButton.onClick.AddListener(tryReplaceVideoFile);

        // OnVisibleChanged comes from EditorPanel; each opening reads the selection again.
        OnVisibleChanged.AddListener(PanelVisibleChanged);
    }

    private void PanelVisibleChanged(bool visible) {
        if (visible) {
            OnDisplayPanel();
        }
        else {
            OnClosePanel();
        }
    }
    private void OnClosePanel() {
    }

    private void OnDisplayPanel() {
        m_Component = VisionApp.Editor.Data.CurrentSelect as MonoVisionVideo;
        // Unity's null check makes this false for a selection that isn't a video or has been
        // destroyed.
        if (m_Component) {
            UpdateFullTextDetails();
        }
        else {
            Debug.LogError("Unable fetch video component.");
        }
    }

    //替换视频源文件
    private void tryReplaceVideoFile() {

        // The callback's second argument is the chosen path. Afterwards only the file name text is
        // refreshed, not the duration or resolution.
        FileBrowser.OpenFileAsync("MP4视频文件|*.mp4",(b,s)=> {
            m_Component.UpdateVideoFile(s);
            UpdateVideoReferenceFile();
        });
    }

    private void UpdateFullTextDetails() {

        VisionVideo visionVideo = m_Component.Video;
        //音量
        mute_btn_txt.text = visionVideo.MuteAudio ? "开" : "关";


        //显示真实存在的字段
        duration_field.text = visionVideo.Source.duration.ToString("F");
        // A 1920 by 1080 source shows 1920x1080.
        resolution_field.text = string.Format("{0}x{1}", visionVideo.Source.width, visionVideo.Source.height);

        //显示没用的字段
        play_mode_field.text = visionVideo.AutoPlay ? "自动播放" : "无";
        loopPlaySwTxt.text = "否";
    }

    private void UpdateVideoReferenceFile() {
        // Only the base name is shown: a media name of clips/intro.mp4 shows intro.
        videoFileNameField.text = Path.GetFileNameWithoutExtension(m_Component.GetMediaName());
    }

    private void sizeFieldValueChanged(float arg0) {
        UpdateObjectSizeDetail();
    }

    private void positionFieldValueChanged(float arg0) {
        UpdateObjectPosition();
    }
    private void UpdateObjectSizeDetail() {
        if (m_Component) {
            Vector2 size = new Vector2(sizex.Value, sizey.Value);
            // sizeDelta is the size relative to the anchors and matches the real size only when
            // the anchors meet at one point.
            m_Component.Rect.sizeDelta = size;
        }
    }

    private void UpdateObjectPosition() {
        if (m_Component) {
            Vector2 pos = new Vector2(positionx.Value, positiony.Value);
            // anchoredPosition is the pivot's offset from the anchors, not a world position.
            m_Component.Rect.anchoredPosition = pos;
        }
    }
}

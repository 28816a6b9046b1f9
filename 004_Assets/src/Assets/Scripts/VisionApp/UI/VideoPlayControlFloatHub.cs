/*
 * Floating play, pause, volume and mute bar for a selected video item. Selecting a MonoVisionVideo
 * shows the bar and binds com to it; deselecting that same item, or a "PopupPanel" notification,
 * hides it. While com is set, the bar follows the FollowTargets images each frame. Each control
 * calls VisionApp.Selecter.UpdateSelect(null) before acting on the player's audio track 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Vision;
using Vision.Module;
using UnityEngine.EventSystems;
using CalraRio.Notifications;

public class VideoPlayControlFloatHub : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler,INotificationReceiver
{
    public static bool IsHovered => instance && instance.gameObject.activeInHierarchy && instance.isHovered;
    public Button play;
    public Button pause;
    public Toggle mute_audio;
    public Slider volume;
    GameObject go_pl;
    GameObject go_pa;
    internal static VideoPlayControlFloatHub instance { get; private set; }
    public string Name => name;

    /// <summary>
    /// Differs per instance, unlike the text panel's constant 0.
    /// </summary>
    public int UID => this.GetHashCode();
    private bool isHovered;
    [SerializeField]
    Image[] FollowTargets;
    private MonoVisionVideo com;

    private void Start()
    {
        // The button objects are cached before the first hide, because the play and pause handlers
        // switch them through these references.
        go_pl = play.gameObject;
        go_pa = pause.gameObject;

        gameObject.SetActive(false);
        instance = this;
        // Subscribed once in Start and removed in OnDestroy, so selection events keep arriving
        // while the bar is inactive.
        VisionApp.Selecter.OnItemSelected += OnSelecterSelectItem;
        VisionApp.Selecter.OnItemCancelSelect += OnCancelSelectItem;
        RegisterEvent();
    }

    private void OnDestroy()
    {
        instance = null;
        VisionApp.Selecter.OnItemSelected -= OnSelecterSelectItem;
        VisionApp.Selecter.OnItemCancelSelect -= OnCancelSelectItem;
    }

    private void OnCancelSelectItem(MonoVisionItem obj)
    {
        // Compares by identity, so deselecting any other item leaves the bar as it is.
        if (ReferenceEquals(com, obj)) SetOff();
    }

    private void RegisterEvent()
    {
        play.onClick.AddListener(PlayVideo);
        pause.onClick.AddListener(PauseVideo);
        volume.onValueChanged.AddListener(VideoVolumeChanged);
        mute_audio.onValueChanged.AddListener(SetMuteAudio);
    }

    private void OnSelecterSelectItem(MonoVisionItem obj)
    {
        // Selections that are not videos are ignored and do not hide the bar.
        if (obj && obj is MonoVisionVideo)
        {
            SetOn(obj as MonoVisionVideo);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isHovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isHovered = false;
    }
    void Update()
    {
        if (com)
        {
            UpdateLocations();
        }
    }
    void UpdateLocations()
    {
        var positions = new Vector2[FollowTargets.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = FollowTargets[i].transform.position;
        }

        //left most
        float yy = 0;
        // Same placement rule as the text panel, shifted 98 to the right and with a 23 offset from
        // the screen top, e.g. a top y of 900 on a 1080-high screen gives y of -157.
        float xx = Screen.width;
        for (int i = 0; i < positions.Length; i++)
        {
            Vector2 v = positions[i];

            if (v.y > yy)
            {
                yy = v.y ;
            }
            //left most
            if (v.x < xx)
            {
                xx = v.x;
            }
        }
        //top most
        yy = yy - Screen.height + 23;

        (transform as RectTransform).anchoredPosition = new Vector2(xx + 98, yy);
    }

    public void SetOff()
    {
        gameObject.SetActive(false);
        play = null;
    }

    public void SetOn(MonoVisionVideo player)
    {
        if (!player) { Debug.LogError("Select No Canvas return"); return; }
        gameObject.SetActive(true);
        com = player;
        UpdateDetails();

        // Exactly one of play and pause is shown, chosen from the player's current state.
        go_pl.SetActive(!com.Player.isPlaying);
        go_pa.SetActive(com.Player.isPlaying);
    }

    private void UpdateDetails()
    {
        // Assigning a different slider value raises onValueChanged, which runs VideoVolumeChanged.
        volume.value = com.Player.GetDirectAudioVolume((ushort)0);
    }

    private void PlayVideo()
    {
        VisionApp.Selecter.UpdateSelect(null);
        com.Player.Play();
        go_pl.SetActive(false);
        go_pa.SetActive(true);
    }

    void VideoVolumeChanged(float v)
    {
        VisionApp.Selecter.UpdateSelect(null);
        com.Player.SetDirectAudioVolume((ushort)0, v);
    }
    void PauseVideo()
    {
        VisionApp.Selecter.UpdateSelect(null);
        com.Player.Pause();
        go_pl.SetActive(true);
        go_pa.SetActive(false);
    }
    void SetMuteAudio(bool mute)
    {
        VisionApp.Selecter.UpdateSelect(null);
        com.Player.SetDirectAudioMute((ushort)0, mute);
    }

    public string[] GetInterestedMessages()
    {
        return new[] { "PopupPanel" };
    }

    private void OnEnable()
    {
        // Registers on each activation; MarkAsDestroy reports true once the bar is inactive.
        Notification.Register(this);
    }

    public bool MarkAsDestroy()
    {
        return !gameObject.activeInHierarchy;
    }

    public void Handle(NotificationMessage message)
    {
        SetOff();
    }
}

/*
 * A drop-down editor menu. Start wires each button to a handler and then hides the menu, SetOn
 * shows it and records the time, and a left click outside a fixed screen region schedules SetOff
 * 0.15 s later. SetOff ignores calls made within 0.25 s of opening. Each action handler closes the
 * menu first and then runs its project action through VisionApp, EditorSystem or
 * ProjectManagerUtility.
 */
using CalraRio.Unity;
using UnityEngine;
using UnityEngine.UI;
using Vision;
using Vision.Manager;

public class EditorMenuSample : MonoBehaviour
{

    public Button SaveProj;
    public Button OpenProj;
    public Button CNewProj;
    public Button SaveProjAs;
    public Button Setting;
    public Button Preview;
    /// <summary>
    /// 重新打开用户提示
    /// </summary>
    public Button ReOpenconfigs;
    public Button Quit;


    /// <summary>
    /// The time of the last SetOn, read by the guard in SetOff.
    /// </summary>
    float lifeTime;
    [Header("toom 2")]
    [SerializeField]
    private Button SetSceneCenter;
    public Button SetOnButton;
    void Awake()
    {
    }

    void Start()
    {
        SubscribeEvent();
        // Hidden only after subscribing, so the buttons already have listeners when SetOn first
        // shows the menu.
        this.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        UnSubscribeEvent();
    }


    /// <summary>
    /// 鼠标位置是否在合理区域内
    /// </summary>
    /// <returns></returns>
    public bool mouseNostay
    {
        get
        {
            // True outside x 16..240 or outside y between Screen.height-300 and Screen.height-32.
            // At a height of 1080, for example, the allowed y range is 780..1048.
            return UserInputUtility.MousePositionv2.x < 16 || UserInputUtility.MousePositionv2.x > 240 || UserInputUtility.MousePositionv2.y > Screen.height - 32 || UserInputUtility.MousePositionv2.y < (Screen.height - 300);
        }
    }

    void SubscribeEvent()
    {
        SaveProj.onClick.AddListener(SaveProject);
        CNewProj.onClick.AddListener(CreateNewProject);
        SaveProjAs.onClick.AddListener(SaveProjectAsNew);
        OpenProj.onClick.AddListener(OpenProject);
        Setting.onClick.AddListener(ShowSettings);
        Preview.onClick.AddListener(ShowPreview);
        ReOpenconfigs.onClick.AddListener(ResetTutorialConfigSetting);
        Quit.onClick.AddListener(VisionApp.ExitProgram);
        SetOnButton.onClick.AddListener(SetOn);
        SetSceneCenter.onClick.AddListener(SetCurrentSceneCenter);
    }

    void UnSubscribeEvent()
    {
        SaveProj.onClick.RemoveListener(SaveProject);
        CNewProj.onClick.RemoveListener(CreateNewProject);
        SaveProjAs.onClick.RemoveListener(SaveProjectAsNew);
        OpenProj.onClick.RemoveListener(OpenProject);
        Setting.onClick.RemoveListener(ShowSettings);
        Preview.onClick.RemoveListener(ShowPreview);
        ReOpenconfigs.onClick.RemoveListener(ResetTutorialConfigSetting);
        Quit.onClick.RemoveListener(VisionApp.ExitProgram);
        SetOnButton.onClick.RemoveListener(SetOn);
        SetSceneCenter.onClick.RemoveListener(SetCurrentSceneCenter);
    }



    void Update()
    {
        if (Input.GetMouseButtonDown(0) && mouseNostay)
        {
            // Each qualifying click schedules its own deferred close.
            CoroutineHelper.DoInLater(() => { SetOff(); }, 0.15f);
        }
    }

    public void SetOn()
    {
        gameObject.SetActive(true);
        lifeTime = Time.time;
    }

    public void SetOff()
    {
        if (!gameObject) return;
        // If the click that opens the menu also lands outside the region, its SetOff at +0.15 s
        // falls inside this 0.25 s window and is ignored.
        if (Time.time - lifeTime < 0.25f) return;
        gameObject?.SetActive(false);
    }

    private void ResetTutorialConfigSetting()
    {
        // Only closes the menu.
        SetOff();


    }

    void SetCurrentSceneCenter()
    {
        VisionApp.Editor.SetAsCenterSceneTransformData();
        SetOff();
    }

    void ShowPreview()
    {
        SetOff();
        EditorSystem.PreviewCurrent(0);


    }
    void ShowSettings()
    {
        SetOff();
        MainSettingPanel.singleton.SetOn();
    }

    void OpenProject()
    {
        SetOff();
        ProjectManagerUtility.OpenExistProject();
    }
    void SaveProjectAsNew()
    {
        SetOff();
        VisionApp.Editor.SaveProjectAsNew();
    }


    void CreateNewProject()
    {
        SetOff();
        // Creates an empty project and then reloads the editor to show it.
        ProjectManagerUtility.Master.CreateNewEmptyProject();
        VisionApp.LoadEditor();
    }

    void SaveProject()
    {
        SetOff();
        VisionApp.Editor.Saver.Save();
    }

}

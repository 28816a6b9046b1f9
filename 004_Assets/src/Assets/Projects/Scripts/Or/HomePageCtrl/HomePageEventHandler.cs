/*
 * Sets up the home page. Start shows the template container by default, restores the project
 * config from a backup, enables "continue editing" only when a config exists, registers button
 * handlers and builds the help menu. The side buttons switch between the recent-files panel and
 * the template container, and load TemplatesDisplayer with online, collected or recently used
 * lists. Opening goes through HomePageOpenTemplate.OpenProject, and creating opens an options
 * window. Each help menu entry closes the MenuGroup and then runs its action.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CalraRio;
using CalraRio.Unity;
using CalraRio.Win32;
using Vision;
using Vision.Manager;

public class HomePageEventHandler : MonoBehaviour
{

    public Button CreateNewVisionProject;
    public Button OpenExistProject;
    public Button ContinueEditLastProject;
    public Button OnlinePattern;
    public Button RecentOpenedProject;
    public Button RecentUsedTemplate;
    public Button CollectedTemplate;

    [SerializeField] private VisionWindow HomePageCreateProjectOptionsWindow;
    [SerializeField] private TemplatesDisplayer templatesDisplayer;

    public Button helpButton;




    /// <summary>
    /// recentFils and tempLateContainer are used as alternatives. Every Show method activates one
    /// of them and deactivates the other.
    /// </summary>
    [Header("近期更新")] [SerializeField] private GameObject recentFils;

    [SerializeField] private GameObject tempLateContainer;
    [SerializeField] private Button Open2;
    [SerializeField] private Button Create2;
    [SerializeField] private Button MovieDirecter;
    void Start()
    {

        //设置默认进入在线资源
        recentFils.SetActive(false);
        tempLateContainer.SetActive(true);

        this.RegisterEvent();
        this.TryRebuildVisionTemplate();

        FindAndCreateMenu();

    }
    /// <summary>
    /// 查找面板上是否有关于配置文件的残留.
    /// </summary>
    private void TryRebuildVisionTemplate()
    {
        // If a .bak exists, the current config is first copied to .old and then overwritten with
        // the .bak. The order keeps the replaced config. The .bak is left in place, so this runs
        // again on every Start.
        if (File.Exists(@".fsv~/____config.bak"))
        {
            if (File.Exists(@".fsv~/____config"))
            {
                File.Copy(@".fsv~/____config", @".fsv~/____config.old", true);
            }
            File.Copy(@".fsv~/____config.bak", @".fsv~/____config", true);
        }


        // Checked after the restore step, so a config that came only from the backup still enables
        // the button.
        if (File.Exists(@".fsv~/____config"))
        {
            ContinueEditLastProject.interactable = true;
        }
        else
        {
            ContinueEditLastProject.interactable = false;
        }
    }

    private void RegisterEvent()
    {
        OnlinePattern.onClick.AddListener(ShowOnlinePatterns);
        RecentOpenedProject.onClick.AddListener(ShowRecentOpenedProjects);
        RecentUsedTemplate.onClick.AddListener(ShowRecentUsedProjects);
        CollectedTemplate.onClick.AddListener(ShowCollectedProjects);

        // Create2 and Open2 share their handlers with the primary create and open buttons.
        Create2.onClick.AddListener(CreateNewVisionProjectAndGoEdit);
        Open2.onClick.AddListener(TryOpenExistProject);
        MovieDirecter.onClick.AddListener(ShowMovieEditor);

        CreateNewVisionProject.onClick.AddListener(CreateNewVisionProjectAndGoEdit);
        OpenExistProject.onClick.AddListener(TryOpenExistProject);


        ContinueEditLastProject.onClick.AddListener(TryOpenLastEditProject);

        helpButton.onClick.AddListener(OnHelpButtonClicked);
    }

    private void ShowMovieEditor()
    {
        VisionApp.LoadMovieDirector();
    }

    MenuGroup menu;
    private void FindAndCreateMenu()
    {
        // Takes the first active MenuGroup in the scene. The four entries appear in list order,
        // and then the menu is hidden until helpButton shows it again.
        this.menu = FindObjectOfType<MenuGroup>();
        List<MenuCreateInfo> tempCreate = new List<MenuCreateInfo>();

        tempCreate.Add(new MenuCreateInfo() { buttonName = "在线帮助", OnClick = OnLineHelp });
        tempCreate.Add(new MenuCreateInfo() { buttonName = "关于", OnClick = ShowSoftwareAbout });
        tempCreate.Add(new MenuCreateInfo() { buttonName = "检查更新", OnClick = CheckUpgrade });
        tempCreate.Add(new MenuCreateInfo() { buttonName = "软件教程", OnClick = SoftTutorial });
        this.menu.Create(tempCreate.ToArray());

        menu.Close();
    }

    private void SoftTutorial()
    {
        menu.Close();
    }

    private void CheckUpgrade()
    {
        menu.Close();
        // Menu closes before the network check. A result opens VisionUpgradeWindow with the
        // details, and a failure shows a message box.
        VersionInfo.CheckUpgrade(OnloadLatestProgramInfo, OnNetErr);
    }

    private static void OnNetErr()
    {
        MessageBox.ShowTopMost($"检查更新失败，请稍后再试", "检查更新");
    }

    private static void OnloadLatestProgramInfo(VersionInfo.VersionDetail obj)
    {
        string version = obj.version.ToString();
        VisionUpgradeWindow.SetOn(obj);
    }

    private void ShowSoftwareAbout()
    {
        menu.Close();
    }

    private void OnLineHelp()
    {
        CalraRio.Windows.OpenInBrowser("http://www.help-center.example/help-517.html");
        menu.Close();
    }

    private void OnHelpButtonClicked()
    {
        // Only activates the menu. MenuGroup.Update then closes it shortly after the next press.
        menu.gameObject.SetActive(true);
    }

    private void TryOpenLastEditProject()
    {
        // An empty file name with setLocation false clears HomePageOpenTemplate's remembered
        // location instead of recording one.
        HomePageOpenTemplate.OpenProject("", false);
    }

    private void ShowOnlinePatterns()
    {
        recentFils.SetActive(false);
        tempLateContainer.SetActive(true);
        templatesDisplayer.DisplayOnlineProjects();
    }

    private void ShowCollectedProjects()
    {
        recentFils.SetActive(false);
        tempLateContainer.SetActive(true);

        // Passes an empty list, so the collected view shows no items.
        templatesDisplayer.DisplayVisionProjects(new List<RequestItem>());
    }

    private void ShowRecentOpenedProjects()
    {
        recentFils.SetActive(true);
        tempLateContainer.SetActive(false);
    }

    private void ShowRecentUsedProjects()
    {
        recentFils.SetActive(false);
        tempLateContainer.SetActive(true);

        templatesDisplayer.DisplayVisionProjects(objectDao.Database.GetOpenTemlate());

    }

    internal static void TryOpenExistProject()
    {
        // Ignored unless the app is in TmpManage. The chosen .fsv path is opened with the default
        // setLocation true, so it is remembered.
        if (VisionApp.AppState != ApplicationState.TmpManage) { return; }
        FileBrowser.OpenFileAsync("FSV工程|*.fsv", (filename) =>
                {
                    HomePageOpenTemplate.OpenProject(filename);
                }
            );
    }

    internal void CreateNewVisionProjectAndGoEdit()
    {
        HomePageCreateProjectOptionsWindow.Open();
    }
}

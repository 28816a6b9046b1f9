/*
 * Hooks two home-page buttons that start a new project and load the editor. Start hides the window
 * and attaches the handlers. The default button opens Managed/blank.fsv when that file exists.
 * Otherwise it builds a project from embedded Base64 JSON, clears the temp folder and the save
 * location, and then loads the editor. The empty button asks the project manager for an empty
 * project.
 */
using System;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Vision.Manager;
using Vision.Module;

public class HomePageCreateProjectOptions : MonoBehaviour
{
    private VisionWindow window; //this window object

    [SerializeField]
    private Button CreateEmpty;

    [SerializeField]
    private Button CreateDefault;

    // Default Project, cached;
    private VisionProject defaultProject;

    private readonly string defaultData;

    void Start()
    {
        this.window = GetComponent<VisionWindow>();
        this.window.Close();

        CreateEmpty.onClick.AddListener(CreateEmptyProject);
        CreateDefault.onClick.AddListener(CreateDefaultProject);
    }

    private void CreateDefaultProject()
    {
        //open default project
        string location = "Managed/blank.fsv";
        // The relative path is resolved against the process's current working directory.
        location = new FileInfo(location).FullName;
        if (File.Exists(location))
        {
            // Returning here skips window.Close, so the opener alone handles this path.
            OpenBlankProject(location);
            return;
        }

        Debug.Log("Create default Project");
        //Load default project
        if (defaultProject == null)
        {
            byte[] tmpData = Convert.FromBase64String(defaultData);
            string jstring = System.Text.Encoding.UTF8.GetString(tmpData);
            defaultProject = JsonMapper.ToObject<VisionProject>(jstring);
        }

        VisionApp.ClearTmpFolder();

        ProjectManagerUtility.SetProject(defaultProject, "");
        //clear save location
        ProjectSaver.SetSaveLocation(string.Empty);

        VisionApp.LoadEditor();
        window.Close();
    }
    
    private void OpenBlankProject(string blankProjectPath)
    {
        HomePageOpenTemplate.OpenProject(blankProjectPath, false);
    }

    private void CreateEmptyProject()
    {
        createemptyproject();
        window.Close();
    }

    private void createemptyproject()
    {
        Vision.Manager.ProjectManagerUtility.Master.CreateNewEmptyProject();
        VisionApp.LoadEditor();
    }
}

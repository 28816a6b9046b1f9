/*
 * Each fixed update rewrites the title with the file name of the save location, or a new-project
 * placeholder when there is none, and appends "*" when there are unsaved changes. For example, a
 * location ending in demo.proj gives "demo.proj*".
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Vision;

public class EditorTitle : MonoBehaviour
{
    public Button ShowMenu;
    public Text ProjectTitle;
    private void FixedUpdate()
    {
        string location = ProjectSaver.SaveLocation;

        if (string.IsNullOrEmpty(location))
        {
            location = "新建项目";
        }
        else
        {
            location = new FileInfo(location).Name;
        }
        location += GetIfProjectNew() ? "*" : "";
        ProjectTitle.text = location;
    }


    /// <summary>
    /// 获取当前项目是否有缓存在
    /// </summary>
    /// <returns></returns>
    bool GetIfProjectNew()
    {
        return VisionApp.GetIsProjectHasNew();
    }


}

/*
 * Shows one row for each entry in the static downloads dictionary, which HomePageDownloadTemplate
 * fills by download name. Update scans the dictionary every frame and creates at most one missing
 * row per frame by cloning the hidden prefab under the prefab's parent. taskDisplay records which
 * names already have a row.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomePageTemplateDownloadHandler : MonoBehaviour
{    
    internal Dictionary<string, HomePageTemplateDownloadTask> taskDisplay;
    [SerializeField] private HomePageTemplateDownloadTask prefab;

    static internal Dictionary<string, DownloadFileTask> downloads { get; set; } = new Dictionary<string, DownloadFileTask>();

    void Start()
    {
        // The prefab stays hidden as a template, and only its clones are shown.
        prefab.gameObject.SetActive(false);
        taskDisplay = new Dictionary<string, HomePageTemplateDownloadTask>();
    }

    
    void Update()
    {
        foreach (var item in downloads)
        {
            if (!this.taskDisplay.ContainsKey(item.Key))
            {
                InstanceNew(item);
                // Stops after one new row. Further new names get their rows on later frames.
                break;
            }
        }
    }
    
    private void InstanceNew(KeyValuePair<string, DownloadFileTask> kvp)
    {
        HomePageTemplateDownloadTask task = taskDisplay[kvp.Key] = GetPrefab();
        task.SetDownloadTask( kvp.Key, kvp.Value);
    }

    private HomePageTemplateDownloadTask GetPrefab()
    {
        HomePageTemplateDownloadTask ret =  GameObject.Instantiate(prefab, prefab.transform.parent);
        ret.gameObject.SetActive(true);
        return ret;
    }

    internal static void TryDeleteDownload(string downloadName)
    {
        
    }
}

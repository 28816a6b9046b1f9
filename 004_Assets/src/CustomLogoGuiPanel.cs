/*
 * Rebuilds the runtime logo overlay from disk. Regen destroys the logo objects built before, reads
 * every .vlf file under .fsv~/ including subfolders, and instantiates one CustomLogoGui per file
 * from the prefab, named after the file. Clear removes the built objects without rebuilding.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json;
using CalraRio.Security;
using System.IO;


public class CustomLogoGuiPanel : MonoBehaviour
{
    private List<CustomLogoGui> alreadyDisplay = new List<CustomLogoGui>();
    [SerializeField]
    private CustomLogoGui prefab;

    [System.Obsolete("using reference instead.", true)]
    internal static CustomLogoGuiPanel singleton { get; private set; }

    void Awake()
    {
    }

    void Start()
    {
        prefab.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
    }

    


    public void Regen()
    {
        ClearAlreadyGen();
        @DirectoryInfo @dir = new @DirectoryInfo(@".fsv~/");
        @FileInfo[] fileInfos = @dir.GetFiles("*.vlf", @SearchOption.AllDirectories);
        Regen(fileInfos);
    }

    public void Clear() => ClearAlreadyGen();


    private void Regen(FileInfo[] files)
    {
        for (int i = 0; i < files.Length; i++)
        {
            var cl = CustomLogo.FromFile(files[i].FullName);
            var clo = Instantiate(prefab, transform);
            clo.name = files[i].Name;
            clo.Set(cl);
            // The prefab is hidden in Start, so each copy starts inactive and is switched on after
            // Set.
            clo.gameObject.SetActive(true);
            alreadyDisplay.Add(clo);
        }
    }


    /// <summary>
    /// Destroys each built object before emptying the list, so the next Regen starts from none.
    /// </summary>
    private void ClearAlreadyGen()
    {
        for (int i = 0; i < alreadyDisplay.Count; i++)
        {
            Destroy(alreadyDisplay[i].gameObject);
        }
        alreadyDisplay.Clear();
    }
}

/*
 * Side panel for recently used videos. Start hides the item template, and UpdateRecords queries
 * the file open history for mp4 entries. Two helpers hide or show the label and the item container
 * together. RecentUseVideoPanelItem switches its own game object on or off through the IRecyclable
 * Prepare and Recycle calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RecentUseVideoPanel : MonoBehaviour
{

    [SerializeField]
    Graphic txtComponent;

    [SerializeField]
    RectTransform container;

    [SerializeField]
    DataStruct ds = new DataStruct();

    // Use this for initialization
    void Start()
    {
        // The template is kept inactive so it never appears as an entry itself.
        ds.prefab?.gameObject.SetActive(false);
    }

    void UpdateRecords()
    {
        objectDao.Database.GetFileOpenHistory("where extension=\"mp4\" ");
    }

    private void OnPanelDrawNothing()
    {
        txtComponent.gameObject.SetActive(false);
        // Label and container are always toggled as a pair, so the panel is either fully shown or
        // fully empty.
        container.gameObject.SetActive(false);
    }
    void makeVisible()
    {
        txtComponent.gameObject.SetActive(true);
        container.gameObject.SetActive(true);
    }
    [Serializable]
    class DataStruct : UIPanelDataStruct<RecentUseVideoPanelItem>
    {
        protected override Func<RecentUseVideoPanelItem, bool> checkInVisibleMethod => 
            (RecentUseVideoPanelItem obj) =>
            {
                return true;
            };
    }
}

public class RecentUseVideoPanelItem : MonoBehaviour,IRecyclable
{
    [SerializeField]
    RawImage img;

    public void Prepare()
    {
        (transform).gameObject.SetActive(true);
    }
    public void Recycle()
    {
        (transform).gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }
}

/*
 * Builds a pop-up menu by cloning a hidden MenuChild prefab once for each MenuCreateInfo, in array
 * order, and names each clone after its label. While active, any press schedules Close 0.125
 * seconds later. Close deactivates the object, which stops Update until the menu is shown again.
 */
using UnityEngine;

public class MenuGroup : MonoBehaviour
{
    [SerializeField] private MenuChild prefab;

    private void Reset()
    {
        prefab = GetComponentInChildren<MenuChild>();
        prefab?.gameObject.SetActive(false);
    }

    public void Create(params MenuCreateInfo[] infos)
    {
        for (int i = 0; i < infos.Length; i++)
        {
            // Create only adds clones, so calling it twice gives duplicate entries.
            MenuChild menuChild = Instantiate(prefab, prefab.transform.parent);
            menuChild.gameObject.SetActive(true);
            menuChild.name = infos[i].buttonName;
            menuChild.Create(infos[i].OnClick, infos[i].buttonName);
        }
    }

    void Update()
    {
        if (UserInputUtility.GetDown(0))
        {
            CalraRio.Unity.CoroutineHelper.DoInLater(Close, .125f);
        }
    }

    internal void Close()
    {
        gameObject.SetActive(false);
    }
}

/*
 * Fades a home page and a list page in and out over half a second, and turns each page's input on
 * or off at the same moment. Each page has its own busy flag. The flag is set when a fade starts
 * and cleared by that fade's completion callback, so any show or hide sent to a page mid-fade is
 * logged and dropped. Start hides the list and shows the home page.
 */
using UnityEngine;

public class AssetBundleFilterManager : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup HomePage;
    [SerializeField]
    private CanvasGroup ListPage;

    /// <summary>
    /// acting_0 guards HomePage and acting_1 guards ListPage, so both pages can fade at the same
    /// time.
    /// </summary>
    private bool acting_0;
    private bool acting_1;
    private void Start()
    {
        e_HideList();
        e_ShowHome();
    }

    public void e_HideHome()
    {
        if (acting_0)
        {
            Debug.Log("Animating 0");
            return;
        }
        acting_0 = true;
        HomePage.CrossFadeAlpha(0f, .5f, EasingModel.linner, () => acting_0 = false);
        // Input is switched at once rather than after the fade, so a page that is fading out stops
        // taking clicks while it is still visible.
        HomePage.interactable = HomePage.blocksRaycasts = false;
    }

    public void e_ShowHome()
    {
        if (acting_0)
        {
            Debug.Log("Animating 0");
            return;
        }
        acting_0 = true;
        HomePage.CrossFadeAlpha(1f, .5f, EasingModel.linner, () => acting_0 = false);
        HomePage.interactable = HomePage.blocksRaycasts = true;
    }


    public void e_HideList()
    {
        if (acting_1)
        {
            Debug.Log("Animating 1");
            return;
        }
        acting_1 = true;
        ListPage.CrossFadeAlpha(0f, .5f, EasingModel.linner, () => acting_1 = false);
        ListPage.interactable = ListPage.blocksRaycasts = false;
    }

    public void e_ShowList()
    {
        if (acting_1)
        {
            Debug.Log("Animating 1");
            return;
        }
        acting_1 = true;
        ListPage.CrossFadeAlpha(1f, .5f, EasingModel.linner, () => acting_1 = false);
        ListPage.interactable = ListPage.blocksRaycasts = true;
    }
}

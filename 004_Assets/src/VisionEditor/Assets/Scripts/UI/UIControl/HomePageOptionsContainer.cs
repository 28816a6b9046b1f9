/*
 * Wires the home page's four category buttons. Decoration, Terrain and Grasses each hide the home
 * page, show the list, resort the panel's dropdown filter with indices 1, 2 and 0, and show the
 * header tips. Network shows the search field. Only if VisionApp.AccessRight passes does it also
 * show the list, hide the home page and apply filter 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePageOptionsContainer : MonoBehaviour
{
    public Button Decoration;
    public Button Terrain;
    public Button Grasses;
    public Button Network;
    [SerializeField]
    private AssetBundleFilterManager Filter;
    [SerializeField]
    private VisionPrefabsPreviewControllerLimitedPanel panel;
    [SerializeField]
    private VisionRuntimeSearchOptions header;
    void Start()
    {
        ResgisterEvent();
    }

    void ResgisterEvent()
    {
        Decoration.onClick.AddListener(Filter.e_HideHome);
        Decoration.onClick.AddListener(Filter.e_ShowList);
        Terrain.onClick.AddListener(Filter.e_HideHome);
        Terrain.onClick.AddListener(Filter.e_ShowList);
        Grasses.onClick.AddListener(Filter.e_HideHome);
        Grasses.onClick.AddListener(Filter.e_ShowList);

        Decoration.onClick.AddListener(() => panel.e_ResortDropDownFilter(1));
        Terrain.onClick.AddListener(() => panel.e_ResortDropDownFilter(2));
        Grasses.onClick.AddListener(() => panel.e_ResortDropDownFilter(0));
        Network.onClick.AddListener(OnUseNetworkAssetClick);

        // This listener is separate from the access check, so the search field appears even when
        // access is refused.
        Network.onClick.AddListener(EnableSearchField);
        Decoration.onClick.AddListener(EnableTips);
        Terrain.onClick.AddListener(EnableTips);
        Grasses.onClick.AddListener(EnableTips);
    }

    private void EnableTips()
    {
        header.ShowTips();
    }
    private void EnableSearchField()
    {
        header.ShowSearch();
    }

    private void OnUseNetworkAssetClick()
    {
        if (VisionApp.AccessRight("1,2,3"))
        {
            // Show and hide use separate busy flags, so their order here does not affect the
            // guards.
            Filter.e_ShowList();
            Filter.e_HideHome();
            panel.e_ResortDropDownFilter(3);
        }
    }

}

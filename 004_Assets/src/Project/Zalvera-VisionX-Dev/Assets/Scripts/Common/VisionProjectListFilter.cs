/*
 * Drives template browsing by version and category. Start downloads a taxonomy JSON, builds one
 * toggle per version and per category, and selects the first entry of each. A toggle change or a
 * footer page change builds a request URL from the category id, version id, page number and grid
 * capacity. That URL is raised through OnFreshTrigger, which TemplatesDisplayer handles. Page
 * totals come from the category's per-version counts. CategoryState switches between the error
 * page, the waiting page and the visible grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CalraRio.Unity;
using Vision.Module;
using LitJson;
/// <summary>
/// 分类筛选器
/// </summary>
public class VisionProjectListFilter : MonoBehaviour
{
    [SerializeField]
    private CustomToggleGroup filterA;
    [SerializeField]
    private Toggle togglePrefabA;
    [SerializeField]
    private CustomToggleGroup filterB;
    [SerializeField]
    private Toggle togglePrefabB;

    [SerializeField]
    GameObject NotContainDisplay;

    [SerializeField]
    GameObject ErrorNetworkPage;

    [SerializeField]
    CanvasGroup ContainerAlpha;

    [SerializeField]
    Button ReloadNetworkItems;

    [SerializeField]
    HomePageTemplateFooter pageControl;

    /// <summary>
    /// Error shows the reload page, waiting shows the placeholder, and both hide the grid by
    /// setting its alpha to 0. Normal shows only the grid.
    /// </summary>
    internal enum categoryState
    {
        networkerror,
        normal,
        waiting,
    }

    categoryState CategoryState
    {
        set
        {
            switch (value)
            {
                case categoryState.networkerror:
                    ErrorNetworkPage.SetActive(true);
                    NotContainDisplay.SetActive(false);
                    ContainerAlpha.alpha = 0;
                    break;
                case categoryState.normal:
                    ErrorNetworkPage.SetActive(false);
                    NotContainDisplay.SetActive(false);
                    ContainerAlpha.alpha = 1;
                    break;
                case categoryState.waiting:
                    ErrorNetworkPage.SetActive(false);
                    NotContainDisplay.SetActive(true);
                    ContainerAlpha.alpha = 0;
                    break;
            }
        }
    }

    [Obsolete("", true)]
    Category category;
    [Obsolete("", true)]
    CategoryItem current;

    /// <summary>
    /// Created in Awake rather than Start, so other components can subscribe in their own Start.
    /// </summary>
    internal UnityStringEvent OnFreshTrigger;

    /// <summary>
    /// RequestPageNumber returns 1 until Start registers GetPageNumber. ResetPageNumber stays null
    /// until then, which is why callers use ?.Invoke.
    /// </summary>
    Func<int> RequestPageNumber;
    Action ResetPageNumber;

    /// <summary>
    /// The parsed taxonomy and the current version and category; all three are null after a failed
    /// load.
    /// </summary>
    VisionTemplateTaxonomy m_CategoryInfo;
    VTTVersion m_CatVersion;
    VttCategory m_Category;
    private void Awake()
    {
        OnFreshTrigger = new UnityStringEvent();
        RequestPageNumber = () => { return 1; };
    }

    void Start()
    {
        togglePrefabA.gameObject.SetActive(false);
        togglePrefabB.gameObject.SetActive(false);

        // Registered before the download so the first response already resets and reads the footer
        // page.
        RegisterPageManager(GetPageNumber, OnResetPageNumber);
        SetCategoryState(categoryState.waiting);

        filterA.OnToggleChanged.AddListener(ChangeVersionFilter);
        filterB.OnToggleChanged.AddListener(ChangeCategoryFilter);
        ReloadNetworkItems.onClick.AddListener(ReloadNetworkItemsClick);

        // The download is asynchronous, so the waiting state shows until OnGetCloudResponse runs.
        ReloadCloudCategoryInfo();
        SetCategoryState(categoryState.waiting);

        pageControl.OnPageChanged.AddListener(OnChangePage);
    }

    /// <summary>
    /// Passes the template count and page total to the footer. A count of -1 means the selected
    /// version has no entry.
    /// </summary>
    private void OnResetPageNumber()
    {
        //计算新的页数
        int num = GetTemplateCountOfCurrentFilter();
        var maxCount = GetMaxPage();
        //显示当前选中模板的总页数
        pageControl.ResetPage(num, maxCount);
    }

    /// <summary>
    /// Ceiling division: 57 templates with 28 per page give 2 + 1 = 3 pages. A count of 0 gives
    /// 9999, while -1 gives 0 + 1 = 1. A capacity of 0 makes the division throw.
    /// </summary>
    private int GetMaxPage()
    {
        int cnt = GetTemplateCountOfCurrentFilter();
        var size = TemplatesDisplayer.GetMaxCount();
        int idx = -1;
        idx = cnt / size + (cnt % size == 0 ? 0 : 1);
        if (idx < 1)
        {
            return 9999;
        }
        else
        {
            return idx;
        }
    }

    /// <summary>
    /// The category's count dictionary is keyed by the version's key string, not its id.
    /// </summary>
    private int GetTemplateCountOfCurrentFilter()
    {
        var ver = m_CatVersion.key;
        if (m_Category.count.ContainsKey(ver))
        {
            return m_Category.count[ver];
        }
        else
        {
            return -1;
        }
    }

    private int GetPageNumber()
    {
        return pageControl.Page;
    }

    void ReloadCloudCategoryInfo()
    {
        // The JSON result goes to OnGetCloudResponse.
        DownloadHelper.DownloadJsonAsync("http://www.templates.example/client/resource/fsvs-template2/taxonomy", OnGetCloudResponse);
    }

    /// <summary>
    /// Any exception while parsing or while running UpdateCategoryInfo, including empty version or
    /// category arrays, clears the selection and shows the error page. The reload button then
    /// retries.
    /// </summary>
    private void OnGetCloudResponse(string netstring)
    {
        try
        {
            m_CategoryInfo = JsonMapper.ToObject<VisionTemplateTaxonomy>(netstring);
            UpdateCategoryInfo();
        }
        catch (Exception ex)
        {
            m_CategoryInfo = null;
            m_Category = null;
            m_CatVersion = null;
            OnNetworkError("一些未知错误导致无法加载网络模板信息列表");
            Debug.LogError(ex.ToString());
        }
    }

    /// <summary>
    /// The first version and category are chosen before OnResetPageNumber, which reads them.
    /// Toggles are built next, then the grid refresh is requested.
    /// </summary>
    void UpdateCategoryInfo()
    {
        m_Category = m_CategoryInfo.category[0];
        m_CatVersion = m_CategoryInfo.version[0];
        OnResetPageNumber();
        preinit();
        OnHomePageLoaded();
    }

    /// <summary>
    /// The page argument is ignored; Refresh reads the page back from the footer through
    /// GetPageNumber.
    /// </summary>
    private void OnChangePage(int arg0)
    {
        Refresh();
    }

    internal void SetCategoryState(categoryState state)
    {
        CategoryState = state;
    }

    void ReloadNetworkItemsClick()
    {
        ReloadCloudCategoryInfo();
    }

    void OnNetworkError(string error_msg)
    {
        Debug.LogError(error_msg);
        SetCategoryState(categoryState.networkerror);
    }

    [Obsolete("", true)]
    private void OnGetCategory(Category category)
    {
        this.category = category;
        this.current = category.GetCategoryByID(0);
        preinit();
        OnHomePageLoaded();
    }

    void OnHomePageLoaded()
    {
        // Refresh is handed to CoroutineHelper.DoInLater with 0.5 rather than being called at
        // once.
        CoroutineHelper.DoInLater(Refresh, 0.5f);
    }

    /// <summary>
    /// Each toggle's GameObject is named after its entry, and the filter handlers look entries up
    /// by that name. Every call adds another set of clones under each prefab's parent.
    /// </summary>
    private void preinit()
    {
        for (int i = 0; i < m_CategoryInfo.version.Length; i++)
        {
            VTTVersion tmp = m_CategoryInfo.version[i];
            Toggle tmpt = Instantiate(togglePrefabA, togglePrefabA.transform.parent);
            tmpt.isOn = false;
            tmpt.onValueChanged.RemoveAllListeners();
            tmpt.gameObject.SetActive(true);
            Text tmptext = tmpt.GetComponentInChildren<Text>();
            if (tmptext)
            {
                tmptext.text = tmp.name;
            }
            tmpt.name = (tmp.name);
        }


        for (int i = 0; i < m_CategoryInfo.category.Length; i++)
        {
            VttCategory tmp = m_CategoryInfo.category[i];
            Toggle tmpt = Instantiate(togglePrefabB, togglePrefabB.transform.parent);
            tmpt.isOn = false;
            tmpt.onValueChanged.RemoveAllListeners();
            tmpt.gameObject.SetActive(true);
            Text tmptext = tmpt.GetComponentInChildren<Text>();
            if (tmptext)
            {
                tmptext.text = tmp.name;
            }
            tmpt.name = (tmp.name);
        }

        filterB.ClearToggles();
        filterB.Init();
        filterA.ClearToggles();
        filterA.Init();
    }

    internal void RegisterPageManager(Func<int> method, Action resetPage)
    {
        RequestPageNumber = method;
        ResetPageNumber = resetPage;
    }

    /// <summary>
    /// A lookup by toggle name returns null only when the category list is empty. Acting only on a
    /// changed id avoids resetting the page when the same toggle is chosen again.
    /// </summary>
    private void ChangeCategoryFilter(Toggle arg0)
    {
        VttCategory newCat = m_CategoryInfo.GetCategoryByName(arg0.name);
        if (newCat == null)
        {
            Debug.LogError("无法查找到对应的分级目录");
            return;
        }
        if (m_Category == null || newCat.id != m_Category.id)
        {
            m_Category = newCat;
            //resetPageAndFresh
            ResetPageNumber?.Invoke();
            Refresh();
        }
    }

    /// <summary>
    /// Mirrors ChangeCategoryFilter for versions, again comparing by id.
    /// </summary>
    private void ChangeVersionFilter(Toggle arg0)
    {
        VTTVersion version = m_CategoryInfo.GetVersionByName(arg0.name);
        if (version == null)
        {
            Debug.LogError("无法查找到对应的权限筛选");
            return;
        }
        if (m_CatVersion == null || version.id != m_CatVersion.id)
        {
            m_CatVersion = version;
            //resetPageAndFresh
            ResetPageNumber?.Invoke();
            Refresh();
        }
    }

    private void Refresh()
    {
        // The page size equals the grid capacity, so one response fills exactly one screen of
        // cards.
        var requestUrl = GetRequestDestinate(RequestPageNumber.Invoke(), TemplatesDisplayer.GetMaxCount());
        OnFreshTrigger?.Invoke(requestUrl);
    }

    /// <summary>
    /// The footer is redrawn before the URL is built. Any exception, such as a null selection
    /// before the taxonomy loads, falls back to ids 0 and 0. The default page size of 20 applies
    /// only to callers that omit it.
    /// </summary>
    public string GetRequestDestinate(int page, int pageSize = 20)
    {
        try
        {
            RefreshFooterInfo();
            return Global.GetTemplateDetail(m_Category.id, m_CatVersion.id, page, pageSize, "");
        }
        catch
        {
            Debug.LogError("Error Get Category or version");
            return Global.GetTemplateDetail(0, 0, page, pageSize, "");
        }
    }


    private void RefreshFooterInfo()
    {
        pageControl.ReDrawPageInfo();
    }

    /// <summary>
    /// 嵌套类
    /// </summary>
    [Serializable]
    private class VisionTemplateTaxonomy
    {
        public VTTVersion[] version;
        public VttCategory[] category;

        /// <summary>
        /// An unknown name falls back to the first version; null is returned only for a missing or
        /// empty array.
        /// </summary>
        public VTTVersion GetVersionByName(string versionName)
        {
            if (version == null || version.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < version.Length; i++)
            {
                if (version[i].name.Equals(versionName))
                {
                    return version[i];
                }
            }
            return version[0];
        }

        /// <summary>
        /// Same rule as GetVersionByName: an unmatched name yields the first category.
        /// </summary>
        public VttCategory GetCategoryByName(string categoryname)
        {
            if (category == null || category.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < category.Length; i++)
            {
                if (category[i].name.Equals(categoryname))
                {
                    return category[i];
                }
            }
            return category[0];
        }
    }

    [Serializable]
    class VTTVersion
    {
        public int id;
        public string name;
        /// <summary>
        /// Matched against the keys of each category's count dictionary.
        /// </summary>
        public string key;
    }

    [Serializable]
    class VttCategory
    {
        public int id;
        public string name;
        /// <summary>
        /// Maps a version key to the number of templates in this category.
        /// </summary>
        public Dictionary<string, int> count;
    }
}

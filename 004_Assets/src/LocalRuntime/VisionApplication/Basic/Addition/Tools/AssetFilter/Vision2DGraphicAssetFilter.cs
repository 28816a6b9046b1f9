/*
 * Builds a filter dropdown from a category list fetched by DownloadHelper, and turns the chosen
 * category, the page and a search keyword into a URL that it passes to OnDestinateChanged
 * listeners. SetCloudUrl must run before Start, because Init uses CategoryDesc to request the
 * category and GetPageUrl uses PageDesc as a format string. Once the category arrives,
 * ResetFilters fills the dropdown and selects option 0. After that, dropdown, search field, search
 * button and page-box events all end in onDestinateChange. Options registered as special handles
 * go to their handler instead of producing a URL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通过Dwonload.Helper的单例访问数据，根据类别过滤元素的类
/// </summary>
public class Vision2DGraphicAssetFilter : MonoBehaviour
{
    string CategoryDesc;
    string PageDesc;
    public UnityStringEvent OnDestinateChanged = new UnityStringEvent();
    public Dropdown AssetFilter;
    public InputField SearchItemKeywordField;
    public Button SearchButton;
    public LimitedPanel panel;
    public LimitedPanelControlBox CtrlBox;
    /// <summary>
    /// Created in Init, so RegisterSpecialHandle works only after Start has run, and a new handle
    /// appears in the dropdown only at the next ResetFilters.
    /// </summary>
    List<SpecialHandle> Sphandles;
    Category Category;
    /// <summary>
    /// Category entry picked in OnFilterChanged; GetPageUrl reads its id, so no URL can be built
    /// before a real category has been chosen.
    /// </summary>
    CategoryItem Current;

    void Start()
    {
        Init();
        RegisterEvent();
    }

    internal void SetCloudUrl(string categoryDesc, string pageDesc)
    {
        this.CategoryDesc = categoryDesc;
        this.PageDesc = pageDesc;
    }

    /// <summary>
    /// Special-handle options come first and category names follow, so the lowest dropdown indices
    /// belong to special commands. If the category has not arrived yet, only special options are
    /// listed.
    /// </summary>
    public void ResetFilters()
    {
        List<string> options = new List<string>();
        for (int i = 0; i < Sphandles.Count; i++)
        {
            options.Add(Sphandles[i].option);
        }
        if (Category != null)
        {
            options.AddRange(Category.GetNames());
        }
        AssetFilter.ClearOptions();
        AssetFilter.AddOptions(options);
        OnFilterChanged(0);
    }

    public void RegisterSpecialHandle(string cmd, ISpecialCmdHandler handler)
    {
        this.Sphandles.Add(new SpecialHandle()
        {
            option = cmd,
            Handler = handler
        });
    }

    private void Init()
    {
        Sphandles = new List<SpecialHandle>();
        // The success callback stores the category and rebuilds the dropdown; on failure the error
        // is only logged and the dropdown keeps whatever options it has.
        DownloadHelper.GetCategoryAsync(this.CategoryDesc, (cat) =>
        {
            Category = cat;
            ResetFilters();
        }, (error) => OnGetCategoryDesError(error));
    }

    private void OnGetCategoryDesError(string error)
    {
        Debug.LogError("GetCategoryError:" + error);
    }

    private void RegisterEvent()
    {
        AssetFilter.onValueChanged.AddListener(OnFilterChanged);
        SearchItemKeywordField.onEndEdit.AddListener(OnEndEditKeyword);
        SearchButton.onClick.AddListener(OnSearchBtnClick);
        CtrlBox.OnPageChanged.AddListener(OnControlBoxPageChange);
    }

    private void OnEndEditKeyword(string arg0)
    {
        // Empty text and the two placeholder words are ignored, so leaving the field unedited does
        // not start a search.
        if ("关键字".Equals(arg0) || string.IsNullOrEmpty(arg0) || "keyword".Equals(arg0))
        {
            return;
        }
        OnSearchBtnClick();
    }

    private void OnControlBoxPageChange(int arg0)
    {
        if (WorkIfSpecial())
        {
            return;
        }
        string url = GetPageUrl();
        string itemKeyWord = GetKeyword();
        if (!string.IsNullOrEmpty(itemKeyWord))
        {
            // The keyword is appended to the page URL unchanged, so a page change keeps the active
            // search.
            url = string.Format("{0}&search={1}", url, itemKeyWord);
        }
        onDestinateChange(url);
    }

    /// <summary>
    /// Matches on the dropdown's caption text rather than on an index. Returns true after handing
    /// the option to its handler, which tells the caller to build no URL.
    /// </summary>
    private bool WorkIfSpecial()
    {
        string opt = GetOptionsTxt();
        SpecialHandle sphd = Sphandles.Find(item => item.option.Equals(opt));
        if (sphd != null)
        {
            sphd.Handler.HandleStringCmd(opt);

            return true;
        }
        return false;
    }

    private void OnSearchBtnClick()
    {
        string itemKeyWord = GetKeyword();
        if (!string.IsNullOrEmpty(itemKeyWord))
        {
            // Going back to the first page keeps a new search from starting on a page that the
            // smaller result set may not have.
            ResetPage();
            string url = string.Format("{0}&search={1}", GetPageUrl(), itemKeyWord);
            onDestinateChange(url);
        }
    }

    private string GetKeyword()
    {
        return SearchItemKeywordField.text;
    }

    void OnFilterChanged(int arg0)
    {
        if (WorkIfSpecial())
        {
            return;
        }
        // Guards against an empty dropdown, for example when ResetFilters ran with no category and
        // no special handles.
        if (AssetFilter.options.Count == 0)
            return;
        var data = AssetFilter.options[arg0];
        Current = this.Category.GetCategoryByName(data.text);
        uint max = panel.GetMaxCount();
        // Ceiling division of the item count by the panel capacity. With count 25 and capacity 10
        // this gives 2 + 1 = 3 pages, and with count 20 it gives exactly 2.
        int maxpage = (int)(Current.count / max + ((Current.count % max == 0) ? 0 : 1));
        CtrlBox.SetMaxPage(maxpage);
        ResetPage();
        onDestinateChange(GetPageUrl());
    }

    private string GetOptionsTxt()
    {
        return AssetFilter.captionText.text;
    }

    private void ResetPage()
    {
        this.CtrlBox.ResetPage(false);
    }

    string GetPageUrl()
    {
        int perpage = (int)panel.GetMaxCount();
        int page = CtrlBox.Page;
        int sortID = Current.id;
        // PageDesc is a format string: {0} is the category id, {1} the current page and {2} the
        // items per page.
        return string.Format(PageDesc, sortID, page, perpage);
    }

    void onDestinateChange(string url)
    {
        OnDestinateChanged?.Invoke(url);
    }

    public class SpecialHandle
    {
        public string option;
        public ISpecialCmdHandler Handler;
    }
}

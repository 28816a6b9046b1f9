/*
 * Shows a paged, searchable grid of ground materials fetched from a remote catalogue. Each time
 * the panel becomes visible, OnShowPanel downloads the category list, fills the Filter dropdown
 * with its names and calls ReDraw. Filter changes, keyword submits and the paging buttons all
 * change the shared page field and then go through ReDraw. ReDraw finds the category from the
 * dropdown caption, clamps the page through RenewPageInfo, builds the page request and recycles
 * the previous preview items before the JSON response arrives and fills them again. Listeners are
 * wired only when the app is online; offline, the dropdown holds a single placeholder option and
 * nothing downloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CalraRio.Unity;

using LitJson;

using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GroundSelectTable : EditorPanel<GroundSelectTable>
{
    public Dropdown Filter;
    public InputField SearchKeyword;
    public Button SearchButton;
    public Button First;
    public Button Previour;
    public Button Next;
    public Button Last;
    public Button GOBtn;
    public InputField PageInputField;
    public Text PageCountTxt;
    public Text TitleText;
    [SerializeField] private LimitedPanel Container;
    [SerializeField] private Button ClearGround;

    /// <summary>
    /// 素材池
    /// </summary>
    public GroundPreviewItem prefab;

    /// <summary>
    /// Null until the category download succeeds; ReDraw dereferences it, so ReDraw relies on
    /// OnShowPanel's callback having set it.
    /// </summary>
    private Category category;

    /// <summary>
    /// One-based page number. The buttons may set it out of range (0 or 99999), and RenewPageInfo
    /// clamps it to 1..pageCount before any request is built.
    /// </summary>
    private int page = 1;
    private string categoryDes = $"http://www.materials.example/client/resource/fsvs-material/taxonomy";
    /// <summary>
    /// The doubled braces in the interpolated literal produce plain {0}..{3} placeholders. ReDraw
    /// fills them with string.Format in this order: category id, page, page size and search text.
    /// </summary>
    private string pageDes = $"http://www.materials.example/client/resource/fsvs-material?catid={{0}}&page={{1}}&pagesize={{2}}&search={{3}}";
    private Dictionary<string, List<GraphicAssetsRequest>> collections = new Dictionary<string, List<GraphicAssetsRequest>>();
    /// <summary>
    /// Items shown for the current page; ReDraw moves every one of them to freeToUse before it
    /// requests the next page.
    /// </summary>
    private List<GroundPreviewItem> alreadyDisplay = new List<GroundPreviewItem>();
    /// <summary>
    /// Hidden items kept for reuse; GetItem pops from here before it instantiates a new clone.
    /// </summary>
    private Stack<GroundPreviewItem> freeToUse = new Stack<GroundPreviewItem>();
    private CategoryItem currentCategory;

    private void Start()
    {
        // The prefab is only a template: clones are made under its parent, and ReDraw moves it to
        // the last sibling so it stays behind them.
        prefab.gameObject.SetActive(false);

        // When offline no listeners are added, so neither visibility changes nor buttons ever
        // trigger a download.
        if (VisionApp.Offline)
        {
            Filter.ClearOptions();
            Filter.AddOptions(new List<string>(){ "无法连接" });
        }
        else
        {
            SubscribeEvent();
        }
    }

    private void OnDestroy()
    {
        UnSubscribeEvent();
    }

    private void UnSubscribeEvent()
    {
       
    }

    private void SubscribeEvent()
    {
        OnVisibleChanged.AddListener(OnVisibleChange);
        Filter.onValueChanged.AddListener(OnFilterChanged);
        SearchKeyword.onEndEdit.AddListener(OnsubmitKeyword);
        SearchButton.onClick.AddListener(OnSearchItems);
        First.onClick.AddListener(DisplayFirstPage);
        Last.onClick.AddListener(DisplayLasetPage);
        Next.onClick.AddListener(DisplayNextPage);
        Previour.onClick.AddListener(DisplayPreviourPage);
        GOBtn.onClick.AddListener(JumpToReferPage);
        ClearGround.onClick.AddListener(ClearVisionGround);
    }

    private void OnSearchItems()
    {
        // The argument is ignored; the search text is read from SearchKeyword.text inside ReDraw.
        OnsubmitKeyword(string.Empty);
    }

    private void OnsubmitKeyword(string arg0)
    {
       OnFilterChanged(Filter.value);
    }

    private void ClearVisionGround()
    {
        VisionApp.Editor.ClearGround();
    }

    private void JumpToReferPage()
    {
        // The parsed number is not range-checked here; RenewPageInfo clamps it, so entering 50
        // with 3 pages shows page 3. Text that is not a number is replaced with the current page.
        if (int.TryParse(PageInputField.text, out int jumpPage))
        {
            page = jumpPage;
            ReDraw();
        }
        else
        {
            PageInputField.text = page.ToString();
        }
    }

    private void DisplayPreviourPage()
    {
        if (page > 1)
        {
            page--;
        }
        ReDraw();
    }

    private void DisplayNextPage()
    {
        page++;
        ReDraw();
    }

    private void DisplayLasetPage()
    {
        // Means "past the end": RenewPageInfo clamps it to pageCount, e.g. 45 items at 20 per page
        // gives page 3.
        page = 99999;
        ReDraw();
    }

    private void DisplayFirstPage()
    {
        // Clamped up to 1 by RenewPageInfo.
        page = 0;
        ReDraw();
    }

    private void OnFilterChanged(int arg0)
    {
        // Returns early when the selected option entry is null.
        if (Filter.options[arg0] is Dropdown.OptionData option == false)
        {
            return;
        }
        currentCategory = category.GetCategoryByName(option.text);
        page = 1;
        ReDraw();
    }

    private void OnVisibleChange(bool arg0)
    {
        if (arg0)
        {
            OnShowPanel();
        }
        else
        {
            OnHidePanel();
        }
    }

    private void OnHidePanel()
    {

    }

    private void OnShowPanel()
    {
        // Runs on every show. If the result is null it logs and returns with the dropdown
        // unchanged; a download error is only logged.
        DownloadHelper.GetCategoryAsync(categoryDes,
            (Category cat) =>
            {
                category = cat;
                if(category == null)
                {
                    Debug.LogError("无法连接网络，无法获取地表资源列表");
                    return;
                }
                Filter.ClearOptions();
                Filter.AddOptions(new List<string>(category.GetNames()));
                ReDraw();
            },
            (string err_str) =>
            {
                Debug.LogError("Unable to get ground material list.");
            });
    }

    private void ReDraw()
    {
        Text title = Filter.captionText;

        // The category is resolved again from the caption text, so it matches the dropdown even
        // when called from the paging buttons.
        currentCategory = category.GetCategoryByName(title.text);

        // The all-items option gets a title without a category name; both titles show the item
        // count.
        if (title.text.Equals("全部"))
        {
            TitleText.text = $"地表样式 ({currentCategory.count}项)";
        }
        else
        {
            TitleText.text = $"地表样式_{currentCategory.name} ({currentCategory.count}项)";
        }

        int pageCapacity = RenewPageInfo();
        string downloadPageURL = string.Format(pageDes, currentCategory.id, page, pageCapacity, SearchKeyword.text);

        // Each shown item is hidden, reset with PreHandle and pushed for reuse; the list is
        // cleared so the callback rebuilds it. The grid stays empty until the response arrives.
        foreach (GroundPreviewItem item in alreadyDisplay)
        {
            item.gameObject.SetActive(false);
            item.PreHandle();
            freeToUse.Push(item);
        }

        alreadyDisplay.Clear();

        DownloadHelper.DownloadJsonAsync(downloadPageURL, (string json) =>
        {
            EvravelRespone mobj = JsonMapper.ToObject<EvravelRespone>(json);
            GraphicAssetsRequest[] requests = mobj.data;
            for (int i = 0; i < requests.Length; i++)
            {
                GroundPreviewItem gmi = GetItem();
                alreadyDisplay.Add(gmi);
                gmi.SetData(requests[i]);
                // The sibling index keeps the grid in the same order as the response array.
                gmi.transform.SetSiblingIndex(i);
            }
            prefab.transform.SetAsLastSibling();
        });
    }

    /// <summary>
    /// Reads the page size from the container, computes the page count as a ceiling division,
    /// clamps page and updates the page text fields.
    /// </summary>
    private int RenewPageInfo()
    {
        int pageCapacity = (int)Container.GetMaxCount();

        /// 计算有多少页,并且修改
        int pageCount = currentCategory.count / pageCapacity + (currentCategory.count % pageCapacity == 0 ? 0 : 1);
        page = Mathf.Clamp(page, 1, pageCount);
        PageCountTxt.text = $"/{pageCount}";
        PageInputField.text = page.ToString();

        return pageCapacity;
    }
    /// <summary>
    /// Reuses a pooled item when one exists, otherwise clones the prefab under the same parent;
    /// either way the item is returned active.
    /// </summary>
    private GroundPreviewItem GetItem()
    {
        if (freeToUse.Count > 0)
        {
            GroundPreviewItem gmi = freeToUse.Pop();
            gmi.gameObject.SetActive(true);
            return gmi;
        }
        else
        {
            GroundPreviewItem gmi = Instantiate(prefab, prefab.transform.parent);
            gmi.gameObject.SetActive(true);
            return gmi;
        }
    }
}

/*
 * Fills a paged grid with image previews from either the local asset collection or a remote image
 * service. OnEnable fetches the category list, appends a local entry, fills the dropdown and sets
 * the page count. A failed fetch schedules OnEnable again. Changing category, page or keyword
 * redraws the grid against alreadyDisplayRequests: items whose key is no longer wanted go back to
 * a pooled stack, and new keys get a pooled or newly instantiated item. NetworkInUse lets only one
 * page request run at a time.
 */
using CalraRio.Unity;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VisionManager.Assets.Image;

public class ImageItemsContainer : MonoBehaviour {
    private const string categoryDes = "http://images.example/client/resource/fsvs-picture/taxonomy";
    /// <summary>
    /// {0} is the category id, {1} the page and {2} the page size; the escaped keyword is appended
    /// after search=.
    /// </summary>
    private const string server = "http://images.example/client/resource/fsvs-picture?catid={0}&page={1}&pagesize={2}&search=";
    [SerializeField]
    private LimitedPanel Container;
    [SerializeField]
    private GraphicPreviewItem prefab;
    [SerializeField]
    private LimitedPanelControlBox ControlBox;
    public InputField Keyword;
    public Button search;
    [SerializeField]
    private Dropdown ImageFilter;
    private Category Category;
    private CategoryItem currentCategory;

    struct ImageBehaviour {
        public Texture2D texture { get; set; }
        public Action OnHandleTrigger { get; set; }
    }
    /// <summary>
    /// Keyed by the local and network labels; Start creates both lists empty.
    /// </summary>
    Dictionary<string, List<ImageBehaviour>> imglib = new Dictionary<string, List<ImageBehaviour>>();
    List<string> addedUril = new List<string>();
    /// <summary>
    /// Maps each shown key (the asset key for local images, the image url for network images) to
    /// its on-screen item. Both redraws compare against it to reuse items already shown.
    /// </summary>
    Dictionary<string, GraphicPreviewItem> alreadyDisplayRequests = new Dictionary<string, GraphicPreviewItem>();
    // Start is called before the first frame update

    void Start() {
        if (ImageFilter) {
            ImageFilter.onValueChanged.AddListener(OnFilterChanged);
        }
        search.onClick.AddListener(OnSearchClick);

        imglib.Add("本地", new List<ImageBehaviour>());
        imglib.Add("网络", new List<ImageBehaviour>());
        // The pool must exist before RedrawLocalData, which calls GetInstance.
        objpool = new Stack<GraphicPreviewItem>();

        // The hidden template is cloned by GetInstance, which activates each clone on its own.
        prefab.gameObject.SetActive(false);
        RedrawLocalData();
        ControlBox.OnPageChanged.AddListener(RedrawContainPage);
        Keyword.onEndEdit.AddListener(EndEditKeyword);

    }

    private void EndEditKeyword(string arg0) {
        EnterSearch();

    }
    private void OnSearchClick() {
        EnterSearch();
    }
    private void EnterSearch() {
        ControlBox.ResetPage(false);
        RedrawNetWorkData();
    }

    internal void ReDraw() {
        // Index 0 selects the first dropdown option, not the one currently chosen.
        OnFilterChanged(0);
    }

    private void OnEnable() {
        // Each enable fetches the categories again, then redraws the page and applies the first
        // filter option.
        GetNetworkCategoryAsync(new Action(() => {
            RedrawContainPage(0);
            ReDraw();
        }));
    }

    private void GetNetworkCategoryAsync(Action OnFinished) {
        //Get the category list
        DownloadHelper.GetCategoryAsync(categoryDes, (cat) => {
            Category = cat;
            if (Category == null) {
                Debug.LogError("网络错误，无法获取列表");
                Category = new Category();
            }
            List<CategoryItem> itemss = new List<CategoryItem>();
            if (Category.items != null) {
                itemss.AddRange(Category.items);
            }
            // The local entry goes last in the item array, with id -1 and a count equal to the
            // number of local images.
            itemss.Add(new CategoryItem {
                count = VisionApp.assets.ImageCollections.Count,
                id = -1,
                name = "本地"
            });
            // The rebuilt Category replaces the downloaded one, so lookups by name also find the
            // local entry.
            Category = new Category { items = itemss.ToArray() };
            List<string> lst = new List<string>(Category.GetNames());
            ImageFilter.ClearOptions();
            ImageFilter.AddOptions(lst);
            // The page count here comes from currentCategory as it was before this fetch;
            // OnFilterChanged sets it afterwards.
            ControlBox.MaxPage = GetPageCount();
            OnFinished();
        }, (err) => {
            // On failure the whole enable sequence is scheduled again through
            // CoroutineHelper.DoInLater with argument 1.
            CoroutineHelper.DoInLater(OnEnable, 1);
        });
    }
    /// <summary>
    /// Blocking counterpart of the async fetch, with the same merge of the local entry but no retry
    /// and no completion callback.
    /// </summary>
    private void GetNetworkCategory() {
        Category = DownloadHelper.GetCategory(categoryDes);
        if (Category == null) {
            Debug.LogError("网络错误，无法获取列表");
            Category = new Category();
        }
        List<CategoryItem> itemss = new List<CategoryItem>();
        if (Category.items != null) {
            itemss.AddRange(Category.items);
        }
        itemss.Add(new CategoryItem {
            count = VisionApp.assets.ImageCollections.Count,
            id = -1,
            name = "本地"
        });
        Category = new Category { items = itemss.ToArray() };
        List<string> lst = new List<string>(Category.GetNames());
        ImageFilter.ClearOptions();
        ImageFilter.AddOptions(lst);
        ControlBox.MaxPage = GetPageCount();
    }

    private int GetPageCount() {
        CategoryItem data = currentCategory;
        int num = (int)Container.GetMaxCount();
        // Ceiling division: 25 items at 10 per page gives 2 + 1 = 3 pages, and 20 items gives 2.
        int cnt = (data.count / num) + ((data.count % num) == 0 ? 0 : 1);
        // An empty category still reports one page.
        if (cnt < 1) {
            cnt = 1;
        }
        return cnt;
    }

    private void RedrawContainPage(int arg0) {
        // Only the exact local label takes the local path here; every other name, 用户本地 included,
        // requests network data, unlike DrawData.
        if (currentCategory.name == "本地") {
            RedrawLocalData();
        }
        else {
            RedrawNetWorkData();
        }
    }

    /// <summary>
    /// 当图片分类修改的时候
    /// </summary>
    /// <param name="arg0"></param>
    private void OnFilterChanged(int arg0) {
        if (Category == null) {
            UnityEngine.Debug.LogError("Error get category " + name);
            return;
        }
        // arg0 indexes the dropdown options, which were filled from Category.GetNames, so the
        // option text finds the category by name.
        Dropdown.OptionData op = ImageFilter.options[arg0];
        currentCategory = Category.GetCategoryByName(op.text);
        ControlBox.MaxPage = GetPageCount();
        ControlBox.ResetPage(false);
        DrawData();
    }

    public void DrawData() {
        // Any name other than the three below clears the grid without making a request.
        switch (currentCategory.name) {
            case "网络":
                RedrawNetWorkData();
                break;
            case "本地":
                RedrawLocalData();
                break;
            case "用户本地":
                RedrawLocalData();
                break;
            default:
                ClearNetworkDiaplay();
                break;
        }
    }

    private void ClearNetworkDiaplay() {
        // Every shown item goes back to the pool, and the map is emptied after the loop because a
        // Dictionary can't change while it is enumerated.
        foreach (var i in alreadyDisplayRequests) {
            ReturnInstance(i.Value);
        }
        alreadyDisplayRequests.Clear();
    }

    private void RedrawLocalData() {
        Dictionary<string, ImageAsset> targetMachine = VisionApp.assets.ImageCollections;

        uint maxAmount = Container.GetMaxCount();
        Dictionary<string, ImageAsset> drawAbleList = new Dictionary<string, ImageAsset>();
        // Takes the first GetMaxCount entries in dictionary order and does not use the page
        // number, so with room for 12 and 30 local images, the same 12 are shown on every page.
        foreach (var i in targetMachine) {
            if (maxAmount > 0) {
                maxAmount--;
                drawAbleList.Add(i.Key, i.Value);
            }
        }

        List<string> keys = new List<string>(drawAbleList.Keys);
        List<string> willRemove = new List<string>();
        // Keys to remove are collected first and removed in a second loop, since the dictionary
        // can't be modified while it is enumerated.
        foreach (var keyApir in alreadyDisplayRequests) {
            if (!keys.Contains(keyApir.Key)) {
                willRemove.Add(keyApir.Key);
            }
        }

        foreach (string key in willRemove) {
            ReturnInstance(alreadyDisplayRequests[key]);
            alreadyDisplayRequests.Remove(key);
        }

        foreach (var i in drawAbleList) {
            if (!alreadyDisplayRequests.ContainsKey(i.Key)) {
                GraphicPreviewItem g = GetInstance();
                // Only items that accept the asset are tracked under its key.
                if (g.SetImageAssets(i.Value)) {
                    alreadyDisplayRequests.Add(i.Key, g);
                }
                else {
                    Debug.LogWarning("Unable to draw serveritem:" + i.Key);
                }
                // Keeps the hidden template as the last child, since GetInstance moved the new
                // item to the front.
                prefab.transform.SetAsLastSibling();
            }
        }
    }
    private void RedrawNetWorkData() {
        // When a request is already running, this call returns at once; the redraw is dropped, not
        // queued.
        if (NetworkInUse) {
            Debug.LogWarning("等待上一次网络任务请求结束再进行此次任务");
            return;
        }


        uint maxAmount = Container.GetMaxCount();

        //id是分类, 分类下的数据是分页的, maxAmount是单页返回数据条目
        string url = string.Format(server, currentCategory.id, ControlBox.Page, maxAmount) + Uri.EscapeDataString(Keyword.text ?? string.Empty);
        NetworkInUse = true;
        // The busy flag is cleared on every exit from the callback, and also when
        // DownloadJsonAsync returns false, so a later redraw is not blocked.
        if (!DownloadHelper.DownloadJsonAsync(url, (json) => {
            try {
                if (string.IsNullOrEmpty(json)) {
                    Debug.LogError("网络错误，无法下载资料");
                    NetworkInUse = false;
                    return;
                }

                EvravelRespone mr = JsonMapper.ToObject<EvravelRespone>(json);

                List<string> keys = new List<string>();
                // Items are keyed by url, so an image that appears again on a new page keeps its
                // existing preview.
                foreach (var i in mr.data) {
                    keys.Add(i.url);
                }

                List<string> willRemove = new List<string>();
                foreach (var keyApir in alreadyDisplayRequests) {
                    if (!keys.Contains(keyApir.Key)) {
                        willRemove.Add(keyApir.Key);
                    }
                }

                foreach (var key in willRemove) {
                    ReturnInstance(alreadyDisplayRequests[key]);
                    alreadyDisplayRequests.Remove(key);
                }


                foreach (var i in mr.data) {
                    if (!alreadyDisplayRequests.ContainsKey(i.url)) {
                        GraphicPreviewItem g = GetInstance();
                        if (g.SetGAR(i)) {
                            alreadyDisplayRequests.Add(i.url, g);
                        }
                        else {
                            Debug.LogWarning("Unable to draw serveritem:" + i.title);
                        }
                        prefab.transform.SetAsLastSibling();
                    }
                }
            }
            catch (Exception e) {
                UnityEngine.Debug.LogWarning(e);
                NetworkInUse = false;
            }
            NetworkInUse = false;
        })) {
            NetworkInUse = false;
        }
    }

    /// <summary>
    /// Inactive preview items kept for reuse; Start creates the stack.
    /// </summary>
    Stack<GraphicPreviewItem> objpool;
    bool NetworkInUse = false;
    private void ReturnInstance(GraphicPreviewItem item) {
        item.Reborn();
        item.gameObject.SetActive(false);
        objpool.Push(item);
    }
    private GraphicPreviewItem GetInstance() {
        GraphicPreviewItem ret = null;
        if (objpool.Count > 0) {
            ret = objpool.Pop();
        }
        else {
            ret = Instantiate(prefab, Container.transform);
        }
        ret.gameObject.SetActive(true);
        // New or reused items go to the front of the container's children.
        ret.transform.SetAsFirstSibling();
        return ret;
    }
}

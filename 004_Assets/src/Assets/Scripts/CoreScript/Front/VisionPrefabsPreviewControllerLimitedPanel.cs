/*
 * Drives a paged asset browser: a dropdown picks a category, a page control picks a page, and the
 * panel fills a container with preview items for that page. Local categories are built on a worker
 * thread at Start by grouping loaded asset info by display bundle name; network mode fetches the
 * category list and each page's contents through DownloadHelper. Choosing a filter type rebuilds
 * the dropdown, which resets the page and recomputes the page count, and page changes redraw the
 * count label and the preview list. Preview items are reused through a stack of hidden instances
 * instead of being destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text.RegularExpressions;
using LitJson;
using System.Collections.Generic;
using System;
using CalraRio.Unity;
using Battlehub.RTHandles;
using System.Threading.Tasks;

public class VisionPrefabsPreviewControllerLimitedPanel : MonoBehaviour
{
    /// <summary>
    /// Chooses which category set GetCategory and the redraw use; set false only when the Network
    /// filter type is chosen.
    /// </summary>
    private bool islocal = true;
    public enum FilterType { 环境, 装饰, 地形, Network }
    [SerializeField]
    LimitedPanel Container;
    [SerializeField]
    LimitedPanelControlBox controlbox;
    [SerializeField]
    Dropdown filter;
    [SerializeField]
    VisionPrefabPreview prefab;
    [SerializeField]
    Text AsCountText;
    [SerializeField]
    VisionRuntimeSearchOptions SearchOptions;
    private Category localCategory;
    private Category remoteCategory;
    private CategoryItem current;
    /// <summary>
    /// Asset info lists keyed by display bundle name, filled on a worker thread by
    /// PreinstantiateAssetsInfo and read by index in TryGetAssetInfo.
    /// </summary>
    Dictionary<string, List<AssetInfo>> map = new Dictionary<string, List<AssetInfo>>();
    IniFile Global = new IniFile("global.ini");
    /// <summary>
    /// Section of the ini file whose values, keyed by category name, hold the filter-type prefix
    /// before the first underscore and the asterisk marker checked in offline mode.
    /// </summary>
    string section = "Resource";
    private void Start()
    {
        PreinstantiateAssetsInfo();
        // The template stays hidden; GetPrefabClone clones it under the same parent.
        prefab.gameObject.SetActive(false);
        filter.onValueChanged.AddListener(OnFilterChanged);
        controlbox.OnPageChanged.AddListener(PageChanged);
        SearchOptions.SetGotoSearchEvent(() =>
        {
            RedrawAsCurrentFilter();
        });
    }
    void OnSearchClicked()
    {
        RedrawAsCurrentFilter();
    }
    private Category GetCategory()
    {
        if (islocal)
        {
            return localCategory;
        }
        else
        {
            return remoteCategory;
        }
    }
    private void OnFilterChanged(int arg0)
    {

        ClearSearString();
        RedrawAsCurrentFilter();
    }
    void RedrawAsCurrentFilter()
    {
        // Looks the category up by the dropdown's visible caption, so each option text must equal
        // a category name.
        current = GetCategory().GetCategoryByName(filter.captionText.text);
        controlbox.ResetPage();
        int maxCount = (int)Container.GetMaxCount();
        // Rounds up: 25 assets at 10 per page gives 2 + 1 = 3 pages, while 20 gives exactly 2.
        controlbox.MaxPage = (current.count / maxCount) + ((current.count % maxCount) == 0 ? 0 : 1);
    }
    void ClearSearString()
    {
        SearchOptions.ClearKeyWords();
    }
    public void e_ResortDropDownFilter(int filter_int)
    {
        FilterType filter_value = (FilterType)filter_int;
        if (filter_value == FilterType.Network)
        {
            islocal = false;
            // Fetched again on every switch to Network, and the dropdown is refilled from its
            // names.
            remoteCategory = GetCategoryRemote();
            filter.ClearOptions();
            string[] names = remoteCategory.GetNames();
            if (names != null)
            {
                filter.AddOptions(new List<string>(names));
            }
            // Setting value to 0 does not raise onValueChanged when it already was 0, so the
            // refresh is called directly.
            filter.value = 0;
            OnFilterChanged(0);
        }
        else
        {
            islocal = true;
            string filterstr = filter_value.ToString();
            var all = new List<string>();
            // Starts from every local category name and keeps those whose ini value before the
            // first underscore equals the enum name; a value with no underscore is compared whole.
            all.AddRange(GetCategory().GetNames());
            all.RemoveAll(str => !Global.Read(str, section).Split('_')[0].Equals("" + filterstr));//移除所有不属于该分类的条目
            filter.ClearOptions();
            filter.AddOptions(all);
            filter.value = 0;
            OnFilterChanged(0);
        }
    }

    Category GetCategoryRemote()
    {
        return DownloadHelper.GetCategory("http://resources.example/client/resource/fsvs-model/taxonomy");
    }
    private void PageChanged(int arg0)
    {
        Redraw();
    }
    private void Redraw()
    {
        RedrawPanelInfo();
        RedrawPreviewList();
    }
    List<VisionPrefabPreview> alreadyDisplay = new List<VisionPrefabPreview>();
    Stack<VisionPrefabPreview> freeToUser = new Stack<VisionPrefabPreview>();
    private void RedrawPreviewList()
    {
        int maxCount = (int)Container.GetMaxCount();
        int page = controlbox.Page;
        // Every shown item is hidden and pushed back onto the free stack before the new page is
        // built.
        for (int i = 0; i < alreadyDisplay.Count; i++)
        {
            var go = alreadyDisplay[i];
            go.gameObject.SetActive(false);
            freeToUser.Push(go);
        }
        alreadyDisplay.Clear();


        // Pages count from 1: page 3 at 10 per page starts at index 20.
        int start = (page - 1) * maxCount;
        if (!islocal)
        {
            // Items are added only when the download callback runs, so the container stays empty
            // until then; a null result leaves the page blank.
            GetNetworkPageInfoAsync(page, maxCount, content =>
            {
                if (content == null)
                {
                    return;
                }
                for (int j = 0; j < content.Length; j++)
                {
                    var go = GetPrefabClone();
                    go.Reborn();
                    go.SetPrefabRequest(content[j]);
                    alreadyDisplay.Add(go);
                    // Sibling order follows the response order, so reused items appear in page
                    // order.
                    go.transform.SetSiblingIndex(j);
                }
            });
        }
        else
        {
            for (int j = 0; j < maxCount; j++)
            {
                int realIndex = j + start;
                AssetInfo info;
                if (!TryGetAssetInfo(realIndex, out info))
                {
                    // Stops at the end of the category, so the last page can hold fewer items.
                    break;
                }
                var go = GetPrefabClone();
                go.Reborn();
                go.SetPrefab(info);
                alreadyDisplay.Add(go);
                go.transform.SetSiblingIndex(j);

            }
        }

    }

    private void GetNetworkPageInfoAsync(int page, int maxCount, Action<GraphicAssetsRequest[]> onfinished)
    {
        var url = string.Format("http://resources.example/client/resource/fsvs-model/?catid={0}&page={1}&pagesize={2}", current.id, page, maxCount) + "&search=" + SearchOptions.GetKeyWords();
        DownloadHelper.DownloadJsonAsync(url, json =>
        {
            var respone = JsonMapper.ToObject<EvravelRespone>(json);
            // A response object of null passes null on, which RedrawPreviewList treats as no
            // content.
            onfinished?.Invoke(respone?.data);
        });
    }

    [Obsolete("Using async insteal")]
    private GraphicAssetsRequest[] GetNetworkPageInfo(int page, int maxCount)
    {
        var url = string.Format("http://resources.example/client/resource/fsvs-model/?catid={0}&page={1}&pagesize={2}", current.id, page, maxCount);
        var respone = new EvravelRespone();
        return respone.data;
    }
    /// <summary>
    /// Takes a hidden instance when one is free, otherwise clones the template; callers call Reborn
    /// on it either way.
    /// </summary>
    private VisionPrefabPreview GetPrefabClone()
    {
        if (freeToUser.Count > 0)
        {
            return freeToUser.Pop();
        }
        return Instantiate(prefab, prefab.transform.parent);
    }
    private bool TryGetAssetInfo(int j, out AssetInfo info)
    {
        info = null;
        // The index is bounded by the count stored when the categories were built from map.
        if (j < current.count)
        {
            info = map[current.name][j];
            return true;
        }
        else
        {
            return false;
        }
    }
    private void RedrawPanelInfo()
    {
        AsCountText.text = $"共计{current.count}个素材";
    }


    //预处理素材资源信息，将bundle名称信息转换为分类格式
    private void PreinstantiateAssetsInfo()
    {
        // Runs on a worker thread; localCategory is assigned only at the end, and the finish log
        // is handed to CoroutineHelper as a job.
        Task.Run(() =>
        {
            var infos = VisionApp.assets.LoadedAssetsInfo.ToArray();


            for (int i = 0; i < infos.Length; i++)
            {
                var bundleName = infos[i].BundleFileName;
                var display_name = VisionApp.assets.GetRealBundleName(bundleName);
                if (!map.ContainsKey(display_name))
                {
                    map.Add(display_name, new List<AssetInfo>());
                }
                var list = map[display_name];
                list.Add(infos[i]);
            }
            List<CategoryItem> cate = new List<CategoryItem>();
            int id = 0;
            foreach (var kv in map)//添加category
            {
                CategoryItem item = new CategoryItem();
                item.count = kv.Value.Count;
                // Ids run from 0 in the dictionary's enumeration order.
                item.id = id++;
                item.name = kv.Key;
                cate.Add(item);
            }
            if (VisionApp.Offline)//离线模式
            {
                Debug.Log($"Offline remove remove assets.");
                //将所有不离线的素材去除
                cate.RemoveAll(item =>
                {
                    // Categories whose ini value contains an asterisk are removed here, while
                    // their asset lists stay in map.
                    return Global.Read(item.name, section).Contains("*");
                });
            }
            localCategory = new Category() { items = cate.ToArray() };
            CoroutineHelper.PushJob(() =>
            {
                Debug.Log($"vision prefab panel preinstantiate finished,");
            });
        });
    }
}

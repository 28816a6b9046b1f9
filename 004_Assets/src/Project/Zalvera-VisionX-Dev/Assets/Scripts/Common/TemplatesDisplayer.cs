/*
 * Shows template cards in a grid and reuses them through a pool. ClearAlreadyDisplay hides every
 * shown card and pushes it onto Unused. GetInstance pops a card from the pool or clones Prefab,
 * and each Instantiate overload then resets, fills and records the card. Cards come from three
 * sources: URLs raised by the filter's OnFreshTrigger, which are downloaded as JSON; local project
 * arrays; and cached request lists cut to what fits. How many cards fit is computed statically
 * from the screen size.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using Vision.Module;
using CalraRio.Unity;
using System.Linq;
using LitJson;
using UnityEngine.Events;
using System;

/// <summary>
/// 用以呈现所选分类下的模板
/// </summary>
public class TemplatesDisplayer : MonoUISingleton<TemplatesDisplayer>
{
    Stack<ProjectTemplatePreview> Unsed = new Stack<ProjectTemplatePreview>();

    [SerializeField]
    protected ProjectTemplatePreview Prefab;

    [SerializeField]
    private VisionProjectListFilter filter;

    [SerializeField]
    private Graphic ContainerGraphic;

    string lastRequestUrl = string.Empty;

    /// <summary>
    /// Hidden cards ready for reuse; the last card hidden is the first reused.
    /// </summary>
    private Stack<ProjectTemplatePreview> Unused;

    /// <summary>
    /// Cards currently shown; every display path clears them before adding new ones.
    /// </summary>
    private List<ProjectTemplatePreview> AlreadyUsed;
    protected void Start()
    {
        Unused = new Stack<ProjectTemplatePreview>();
        AlreadyUsed = new List<ProjectTemplatePreview>();

        // The prefab is only a template and stays hidden. Clones are created inactive and
        // activated by Reborn.
        Prefab.gameObject.SetActive(false);
        // The filter creates OnFreshTrigger in its Awake, so it exists by the time this Start
        // subscribes.
        filter.OnFreshTrigger.AddListener(RefreshPageInfo);
    }

    /// <summary>
    /// Stores the URL so DisplayOnlineProjects can repeat the request. It shows the footer, which
    /// the cached-list view hides. A null parse result switches the filter to its network-error
    /// page.
    /// </summary>
    private void RefreshPageInfo(string arg0)
    {
        lastRequestUrl = arg0;
        HomePageTemplateFooter.singleton.gameObject.SetActive(true);
        DownloadHelper.DownloadJsonAsync(arg0, delegate (string json)
        {
            EvravelRespone respone = JsonMapper.ToObject<EvravelRespone>(json);
            if (respone != null)
            {
                var requestItems = respone.data;
                ShowNetworkItems(requestItems);
            }
            else
            {
                Debug.LogWarning("Error get net work config.");
                filter.SetCategoryState(VisionProjectListFilter.categoryState.networkerror);
            }
        });
    }

    private void ShowNetworkItems(RequestItem[] items)
    {
        ClearAlreadyDisplay();
        // The filter switches to the normal state only once items are about to be shown, which
        // hides its waiting or error page.
        filter.SetCategoryState(VisionProjectListFilter.categoryState.normal);
        for (int i = 0; i < items.Length; i++)
        {
            InstantiateTemplatePreview(items[i]);
        }
    }

    private void ShowNetworkItems(GraphicAssetsRequest[] items)
    {
        ClearAlreadyDisplay();
        filter.SetCategoryState(VisionProjectListFilter.categoryState.normal);
        for (int i = 0; i < items.Length; i++)
        {
            InstantiateTemplatePreview(items[i]);
        }
    }


    /// <summary>
    /// Repeats the last online request; before any request, the stored URL is an empty string.
    /// </summary>
    internal void DisplayOnlineProjects()
    {
        RefreshPageInfo(lastRequestUrl);
    }

    internal void DisplayVisionProjects(Vision.Module.VisionProject[] projects)
    {
        ClearAlreadyDisplay();
        if (projects != null)
        {
            GenerateProjects(projects);
        }
    }

    /// <summary>
    /// Shows cached entries without paging, so the footer is hidden. For example, 40 entries with a
    /// capacity of 28 show the first 28. A null or empty list leaves the grid empty.
    /// </summary>
    internal void DisplayVisionProjects(List<RequestItem> list)
    {
        ClearAlreadyDisplay();

        HomePageTemplateFooter.singleton.gameObject.SetActive(false);
        if (list != null && list.Count > 0)
        {
            //缓存不满格子的数量的条目。
            int count = GetMaxCount();
            if (list.Count < count)
            {
                count = list.Count;
            }

            var arr = new RequestItem[count];
            for(int i = 0; i < arr.Length; i++)
            {
                arr[i] = list[i];
            }
            ShowNetworkItems(arr);

        }
    }

    private void GenerateProjects(VisionProject[] projects)
    {
        for (int i = 0; i < projects.Length; i++)
        {
            InstantiateTemplatePreview(projects[i]);
        }
    }

    private void InstantiateTemplatePreview(VisionProject visionProject)
    {
        var instance = GetInstance();
        // Reborn runs before filling so the card is active and shows no stale thumbnail.
        instance.Reborn();
        instance.SetData(visionProject);
        AlreadyUsed.Add(instance);
    }

    private void ClearAlreadyDisplay()
    {
        for(int i = 0; i < AlreadyUsed.Count; i ++)
        {
            AlreadyUsed[i].gameObject.SetActive(false);
            Unused.Push(AlreadyUsed[i]);
        }
        AlreadyUsed.Clear();
    }

    private void InstantiateTemplatePreview(RequestItem data)
    {
        var instance = GetInstance();
        instance.Reborn();
        instance.SetRequestDate(data);
        AlreadyUsed.Add(instance);
    }


    private void InstantiateTemplatePreview(GraphicAssetsRequest data)
    {
        var instance = GetInstance();
        instance.Reborn();
        instance.SetTemplate(data);
        AlreadyUsed.Add(instance);
    }

    /// <summary>
    /// Clones go under the prefab's parent so they join the same layout.
    /// </summary>
    private ProjectTemplatePreview GetInstance()
    {
        if (Unused.Count > 0)
        {
            return Unused.Pop();
        }
        else
        {
            return Instantiate(Prefab, Prefab.transform.parent);
        }
    }

    /// <summary>
    /// Pixel gap and cell size of the grid: horizontal values first, vertical values second.
    /// </summary>
    static Vector2Int spacing = new Vector2Int(15, 28);
    static Vector2Int childSize = new Vector2Int(220, 185);
    /// <summary>
    /// n cells need n*child + (n-1)*spacing, which is at most size; that is n*(child+spacing) at
    /// most size+spacing, so spacing is added once. At 1920x1080 the size becomes (1655, 913). shu
    /// = 913/213 = 4.29, which gives 4, and heng = 1655/235 = 7.04, which gives 7. The result is
    /// 28.
    /// </summary>
    internal static int GetMaxCount(Vector2Int size)
    {
        size = size + spacing;
        var shu = getNeriNum(size.y * 1f / (childSize.y + spacing.y));
        var heng = size.x * 1f / (childSize.x + spacing.x);
        heng = getNeriNum(heng);
        return (int)(shu * heng);
    }

    /// <summary>
    /// Truncates, but rounds up when the fraction is above 0.9: 3.95 gives 4 and 3.5 gives 3.
    /// </summary>
    private static int getNeriNum(float value)
    {
        return (int)value + (value % 1 > 0.9f ? 1 : 0);
    }

    internal static int GetMaxCount()
    {
        return GetMaxCount(GetContainerSize());
    }

    /// <summary>
    /// The container rect is only logged. The result is the screen size minus fixed margins of 280
    /// and 195, so 1920x1080 gives 1640x885.
    /// </summary>
    internal static Vector2Int GetContainerSize()
    {
        if (singleton.ContainerGraphic)
        {
            Debug.Log(singleton.ContainerGraphic.GetPixelAdjustedRect());
        }
        return new Vector2Int(Screen.width - 25 - 255, Screen.height - 30 - 165);
    }
}

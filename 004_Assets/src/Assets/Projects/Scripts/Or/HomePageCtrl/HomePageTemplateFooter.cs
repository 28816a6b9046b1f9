/*
 * Footer for moving between pages. Home, previous and next call SetPage, which clamps to 1..Max,
 * raises OnPageChanged only when the clamped page differs, and always redraws the caption.
 * ResetPage sets Max and the template count and returns to page 1.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HomePageTemplateFooter : MonoUISingleton<HomePageTemplateFooter>
{
    [SerializeField] private ClickableItem Home;
    [SerializeField] private ClickableItem preview;
    [SerializeField] private ClickableItem next;
    int page = 1;
    [SerializeField] Text pageText;
    public UnityIntEvent OnPageChanged = new UnityIntEvent();

    public int Page
    {
        get
        {
            // Clamped on read, so after Max shrinks, Page reports the new limit even before page
            // is assigned.
            return Mathf.Clamp(page, 1, Max);
        }
    }

    private int Max = 10000;

    /// <summary>
    /// Stays -1 in the caption until ResetPage provides a count.
    /// </summary>
    int tempLateCount = -1;
    protected void Start()
    {
        RegisterEvents();
    }

    private void RegisterEvents()
    {
        Home.OnClick.AddListener(OnShowHomePageClick);
        preview.OnClick.AddListener(OnShowPrePageClick);
        next.OnClick.AddListener(OnShowNextPageClick);
    }

    private void OnShowNextPageClick()
    {
        SetPage(Page + 1);
    }

    private void OnShowPrePageClick()
    {
        SetPage(Page - 1);
    }

    private void OnShowHomePageClick()
    {
        this.SetPage(0);
    }

    internal void SetPageZero()
    {
        this.SetPage(0);
    }

    private void SetPage(int v)
    {
        int t = Mathf.Clamp(v, 1, Max);
        // With page 3 and Max reset to 2, Page reads 2, and SetPage(0) clamps to 1, which differs,
        // so the event fires with 1. If Page is already 1, no event fires.
        if (this.Page != t)
        {
            page = t;
            OnPageChanged?.Invoke(page);
        }
        pageText.text = $"第 {Page}/{Max} 页，共计 {tempLateCount} 个";
    }

    internal void ResetPage(int maxCount, int maxPage)
    {
        this.Max = maxPage;
        this.tempLateCount = maxCount;
        this.SetPageZero();

    }

    internal void ReDrawPageInfo()
    {
        pageText.text = $"第 {Page}/{Max} 页，共计 {tempLateCount} 个";
    }
}

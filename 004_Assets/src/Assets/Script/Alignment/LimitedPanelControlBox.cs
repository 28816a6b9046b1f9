/*
 * Pager control that keeps a 1-based current page within 1 to MaxPage. The first, previous, next,
 * last and go buttons change it. Every actual change refreshes the page field and the "/max" label
 * and raises OnPageChanged with the new page.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LimitedPanelControlBox : UIBehaviour
{

    [SerializeField] Button First;
    [SerializeField] Button Previour;
    [SerializeField] Button Next;
    [SerializeField] Button Last;
    [SerializeField] InputField pageInputField;
    [SerializeField] Button Go;
    [SerializeField] Text PagesTexts;

    private int _page = 1;

    public int Page => _page;

    private int _maxPage = 9999;
    public int MaxPage
    {
        get => _maxPage; set
        {
            _maxPage = value;
            OnPageChange();
        }
    }

    public UnityIntEvent OnPageChanged = new UnityIntEvent();

    protected override void Start()
    {
        First.onClick.AddListener(SetPage1);
        Last.onClick.AddListener(SetPage_f1);
        Previour.onClick.AddListener(SetPrePage);
        Next.onClick.AddListener(SetNextPage);
        Go.onClick.AddListener(SubmitPageFieldTxt);
        OnPageChange();
    }

    /// <summary>
    /// Unlike the MaxPage setter, updates only the texts and raises no event; Init likewise resets
    /// to page 1 silently.
    /// </summary>
    public void SetMaxPage(int max)
    {
        this._maxPage = max;
        pageInputField.text = this.Page.ToString();
        PagesTexts.text = string.Format("/{0}", this.MaxPage);

    }
    internal void Init()
    {
        _page = 1;
    }

    /// <summary>
    /// Does nothing on page 1; otherwise the event fires only when triggerEvent is true.
    /// </summary>
    internal void ResetPage(bool triggerEvent = false)
    {
        if (_page != 1)
        {
            _page = 1;
            if (triggerEvent) OnPageChange();
        }
    }

    /// <summary>
    /// Non-numeric text is ignored. Out-of-range numbers are clamped, so "12" with MaxPage 10 goes
    /// to page 10 and "0" to page 1, and an unchanged page raises nothing.
    /// </summary>
    void SubmitPageFieldTxt()
    {
        if (int.TryParse(pageInputField.text, out int page))
        {
            if (page > MaxPage)
                page = MaxPage;
            if (page < 1)
                page = 1;
            if (_page != page)
            {
                this._page = page;
                OnPageChange();
            }

        }

    }


    private void SetNextPage()
    {
        if (Page < MaxPage)
        {
            _page++;
            OnPageChange();
        }
    }

    void OnPageChange()
    {
        pageInputField.text = this.Page.ToString();
        PagesTexts.text = string.Format("/{0}", this.MaxPage);

        OnPageChanged?.Invoke(Page);
    }

    private void SetPrePage()
    {
        if (_page > 1)
        {
            _page--;
            OnPageChange();
        }
    }

    private void SetPage1()
    {
        if (Page != 1)
        {
            _page = 1;
            OnPageChange();
        }
    }
    void SetPage_f1()
    {
        if (Page != MaxPage)
        {
            _page = MaxPage;
            OnPageChange();
        }
    }
}

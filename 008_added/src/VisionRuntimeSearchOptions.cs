/*
 * Switches the model library header between a tips label and a search box. It runs the
 * caller-supplied search action when the button is clicked or editing ends. Keywords are returned
 * trimmed and URL-escaped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 模型库的标题栏：本地分类时显示提示，网络素材时显示搜索框；点搜索（或在框中回车）按关键字重新列出
/// </summary>
public class VisionRuntimeSearchOptions : MonoBehaviour
{
    [SerializeField] GameObject tips;
    [SerializeField] InputField keyWords;
    [SerializeField] Button search;

    Action gotoSearch;

    void Start()
    {
        search.onClick.AddListener(() => gotoSearch?.Invoke());
        // onEndEdit also fires when focus leaves the field, not only on Enter; nothing runs until
        // SetGotoSearchEvent is called.
        keyWords.onEndEdit.AddListener(_ => gotoSearch?.Invoke());
    }

    public void SetGotoSearchEvent(Action action) => gotoSearch = action;

    public void ClearKeyWords() => keyWords.text = string.Empty;

    /// <summary>
    /// Example: " red car " becomes red%20car.
    /// </summary>
    public string GetKeyWords() => Uri.EscapeDataString(keyWords.text.Trim());

    public void ShowTips()
    {
        tips.SetActive(true);
        keyWords.gameObject.SetActive(false);
        search.gameObject.SetActive(false);
    }

    public void ShowSearch()
    {
        tips.SetActive(false);
        keyWords.gameObject.SetActive(true);
        search.gameObject.SetActive(true);
    }
}

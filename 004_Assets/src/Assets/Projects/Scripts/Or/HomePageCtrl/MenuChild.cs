/*
 * One menu button. Create stores the action and sets the label, sizes it to its content and
 * centres it on its anchor. A click runs the stored action if there is one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MenuChild : MonoBehaviour
{
    [SerializeField] private Button btn;
    [SerializeField] private PixelPrefectText btnText;
    private Action onclick;

    /// <summary>
    /// Reset runs in the editor and fills btn from this GameObject's Button.
    /// </summary>
    private void Reset()
    {
        btn = GetComponent<Button>();
    }

    void Start()
    {
        btn.onClick.AddListener(ActionMenuItem);
    }

    private void ActionMenuItem()
    {
        onclick?.Invoke();
    }

    public void Create(Action action, string btntext)
    {
        onclick = action;
        this.btnText.Text = btntext;
        this.btnText.SetNativeSize();
        this.btnText.rectTransform.anchoredPosition = Vector2.zero;
        this.btnText.SetDirty();
    }
}

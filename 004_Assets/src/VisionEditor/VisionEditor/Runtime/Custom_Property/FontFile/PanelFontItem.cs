/*
 * Pooled list row that displays a PanelFontItemVirtual. Set stores the item and marks the row
 * dirty, and Update then applies the name or thumbnail and the virtual position. The row's toggle
 * joins the parent ToggleGroup, and it reports a font selection only when turned on. Recycle
 * clears the row and deactivates it until Prepare activates it again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelFontItem : MonoBehaviour,IRecyclable, IPointerClickHandler
{
    [SerializeField]
    Text label;
    [SerializeField]
    RawImage thumbLabel;

    public PanelFontItemVirtual Reference;

    Toggle toggle;
    bool isDirty;

    private void Awake()
    {
        if(!label)
        label = GetComponentInChildren<Text>();
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(ToggleValueChanged);
        ToggleGroup group = GetComponentInParent<ToggleGroup>();
        // Joining the parent group keeps only one row selected at a time.
        toggle.group = group;
    }

    private void ToggleValueChanged(bool arg0)
    {
        // Only the switch to on selects a font; the matching off event from the row that was
        // selected before is ignored.
        if (arg0)
            VisionFontSelection.SelectFont(Reference);
    }

    private void Update()
    {
        if(isDirty)
        {
            UpdateInfo();
        }
    }
    private void UpdateInfo()
    {
        label.text = Reference.Font.FontName;        
        if(Reference.Font.thunbnail)
        {
            label.gameObject.SetActive(false);

            thumbLabel.texture = Reference.Font.thunbnail;
            thumbLabel.SetNativeSize();
            // The thumbnail is shown at 80% of its native size; a 200x40 texture becomes 160x32.
            thumbLabel.rectTransform.sizeDelta *= 0.8f;
            thumbLabel.gameObject.SetActive(true);
        }
        else
        {
            thumbLabel.gameObject.SetActive(false);
            label.gameObject.SetActive(true); 
        }
        (transform as RectTransform).anchoredPosition = Reference.virtualPosition;
        isDirty = false;
    }

    public void Prepare()
    {
        this.gameObject.SetActive(true);
    }

    public void Recycle()
    {
        Reference = null;
        label.text = string.Empty;
        name = "--free";
        gameObject.SetActive(false);
    }

    public void SetDataDirty()
    {
        isDirty = true;
    }

    internal void Set(PanelFontItemVirtual panelFontItemVirtual)
    {
        this.Reference = panelFontItemVirtual;
        name = label.text = Reference.Font.FontName;
        SetDataDirty();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicking anywhere on the row turns its toggle on, which runs ToggleValueChanged.
        toggle.isOn = true;
    }
}

/*
 * Drawer for a Vector3 property using three number fields. Edits only set a dirty flag, and the
 * next Update rebuilds the vector from all three fields. It then writes that vector to the
 * property and raises OnValueChanged, so several edits in one frame make one write. Refresh copies
 * the property back into the fields with events locked out.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiePropertyDrawer_Vector3new : CalraRio.PropertyDrawer<HieProperty_Vector3>
{
    [SerializeField] HiePropertyDrawer_NumberField x, y, z;
    [SerializeField] Button ResetButton;
    private bool m_IsDirty;
    private bool m_lockEvent;

    private void Update()
    {
        DirtyCheck();
    }

    void DirtyCheck()
    {
        if (m_IsDirty)
            ClearDirty();
    }

    private void ClearDirty()
    {
        m_IsDirty = false;
        reference.Value = new Vector3(x.Value, y.Value, z.Value);
        reference.OnValueChanged?.Invoke();
    }

    void UpdateFields()
    {
        // Blocks ValueChanged so copying the property into the fields does not mark the drawer
        // dirty and write the value back.
        m_lockEvent = true;
        var val = reference.Value;
        x.Value = val.x;
        y.Value = val.y;
        z.Value = val.z;
        m_lockEvent = false;
    }

    public override void Refresh()
    {
        UpdateFields();
    }

    public override void SetProperty(HieProperty_Vector3 property)
    {
        reference = property;
        FieldText.text = reference.FieldName;
        ResetButton?.onClick.AddListener(OnResetClick);

        x.DragSensetive = y.DragSensetive = z.DragSensetive = reference.DragSensortive;

        x.OnValueChanged.AddListener(ValueChanged);
        y.OnValueChanged.AddListener(ValueChanged);
        z.OnValueChanged.AddListener(ValueChanged);

        x.SetTipsText("x", Color.grey);
        y.SetTipsText("y", Color.grey);
        z.SetTipsText("z", Color.grey);
        UpdateFields();
    }


    void ValueChanged(float arg0)
    {
        if (!m_lockEvent)
            SetDirty();
    }

    void SetDirty()
    {
        m_IsDirty = true;
    }


    /// <summary>
    /// Leaves the values alone; what a reset does is left to the property's OnResetClick.
    /// </summary>
    void OnResetClick()
    {
        reference?.OnResetClick?.Invoke();
    }
}

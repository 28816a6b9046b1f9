/*
 * Three number fields edited as one Vector3: each input change updates the matching component of
 * Value and calls OnValueChanged.
 */
using System;
using UnityEngine;

public class HiePropertyVector3Field : MonoBehaviour
{
    [SerializeField] HiePropertyDrawer_NumberField x, y, z;
    public Func<string, string> StringFilter;
    /// <summary>
    /// Set by SetDirty; the next Update clears it and copies Value into the three inputs.
    /// </summary>
    private bool isDirty;
    /// <summary>
    /// A field, not a property, so the ModifyString methods can assign single components of the
    /// struct in place.
    /// </summary>
    public Vector3 Value;
    public Action OnValueChanged;

    void Start()
    {
        x.OnValueChanged.AddListener(ModifyStringX);
        y.OnValueChanged.AddListener(ModifyStringY);
        z.OnValueChanged.AddListener(ModifyStringZ);
    }

    void Update()
    {
        if (isDirty)
        {
            isDirty = false;
            x.Value = Value.x;
            y.Value = Value.y;
            z.Value = Value.z;
        }
    }


    void SubmitValue()
    {
        OnValueChanged?.Invoke();
    }

    private void ModifyStringX(float arg0)
    {
        Value.x = arg0;
        SubmitValue();
    }

    private void ModifyStringY(float arg0)
    {
        Value.y = arg0;
        SubmitValue();
    }

    private void ModifyStringZ(float arg0)
    {
        Value.z = arg0;
        SubmitValue();
    }

    internal void SetDirty()
    {
        isDirty = true;
    }
}

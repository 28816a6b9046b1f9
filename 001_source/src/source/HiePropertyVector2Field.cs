/*
 * Two number fields edited as one Vector2: each input change updates Value and calls the single
 * OnValueChanged action, while SetDirty pushes Value back into the inputs on the next Update.
 */
using System;
using UnityEngine;

public class HiePropertyVector2Field : MonoBehaviour
{
    [SerializeField] HiePropertyDrawer_NumberField x, y;
    private bool isDirty = false;

    public Vector2 Value;
    /// <summary>
    /// A plain delegate field, so assigning it replaces any earlier handler instead of adding one.
    /// </summary>
    public Action OnValueChanged;

    void Start()
    {
        x.OnValueChanged.AddListener(ModifyStringX);
        y.OnValueChanged.AddListener(ModifyStringY);
    }

    void Update()
    {
        if (isDirty)
        {
            isDirty = false;
            x.Value = Value.x;
            y.Value = Value.y;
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

    internal void SetDirty()
    {
        isDirty = true;
    }
}

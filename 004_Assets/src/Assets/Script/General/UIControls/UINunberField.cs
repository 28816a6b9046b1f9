/*
 * Wires optional add, reduce and reset buttons to the base step and default methods in Awake.
 * Button clicks therefore pass through the same range clamping and change event.
 */
using UnityEngine;

public abstract class UINunberField<T> : AbstractNumberBox<T>
{


    [SerializeField]
    private UIButton __add;
    [SerializeField]
    private UIButton __reduce;
    [SerializeField]
    private UIButton __setDefault;

    protected override void Awake()
    {
        base.Awake();
        __add?.OnClick.AddListener(___stepUp);
        __reduce?.OnClick.AddListener(___stepDown);
        __setDefault?.OnClick.AddListener(SetAsDefaultValue);
    }
}

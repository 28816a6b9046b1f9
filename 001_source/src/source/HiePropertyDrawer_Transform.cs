/*
 * Drawer for a Transform property that edits world position, world Euler rotation and local scale
 * through three vector fields. Each field's callback writes its vector straight into the
 * Transform. Reset buttons change only the field's stored value and mark it dirty; they do not
 * write the Transform themselves.
 */
using UnityEngine;
using UnityEngine.UI;

public class HiePropertyDrawer_Transform : CalraRio.PropertyDrawer<HieProperty_Transform>
{
    [SerializeField] HiePropertyVector3Field position;
    [SerializeField] HiePropertyVector3Field rotation;
    [SerializeField] HiePropertyVector3Field scale;
    [SerializeField] Button reset_position;
    [SerializeField] Button reset_rotation;
    [SerializeField] Button reset_scale;
    public HieProperty_Transform Reference => reference;

    void Start()
    {
        position.OnValueChanged = (PositionChanged);
        rotation.OnValueChanged = (EulerAngleChanged);
        scale.OnValueChanged = (ScaleChanged);
        reset_position?.onClick.AddListener(ResetPosition);
        reset_rotation?.onClick.AddListener(ResetRotation);
        reset_scale?.onClick.AddListener(ResetScale);
    }

    private void ResetScale()
    {
        scale.Value = Vector3.one;
        scale.SetDirty();
    }

    private void ResetRotation()
    {
        rotation.Value = Vector3.zero;
        rotation.SetDirty();
    }

    private void ResetPosition()
    {
        position.Value = Vector3.zero;
        position.SetDirty();
    }

    private void ScaleChanged()
    {
        Reference.Value.localScale = scale.Value;
    }

    private void EulerAngleChanged()
    {
        Reference.Value.eulerAngles = rotation.Value;
    }

    private void PositionChanged()
    {
        Reference.Value.position = position.Value;
    }

    public override void SetProperty(HieProperty_Transform property)
    {
        reference = property;
        // This local hides Component.transform: it is the referenced object's Transform, not the
        // drawer's.
        var transform = Reference.Value;
        position.Value = transform.position;
        rotation.Value = transform.eulerAngles;
        scale.Value = transform.localScale;

        // The inputs show the copied values on each field's next Update.
        position.SetDirty();
        rotation.SetDirty();
        scale.SetDirty();
    }
}

/*
 * Drawer for "vector3old" properties that only sets its label to the field name.
 */
using UnityEngine;

public class HiePropertyDrawer_Vector3 : CalraRio.PropertyDrawer<HieProperty_Vector3old>
{
    public override void SetProperty(HieProperty_Vector3old property)
    {
        reference = property;
        FieldText.text = reference.FieldName;
    }
}

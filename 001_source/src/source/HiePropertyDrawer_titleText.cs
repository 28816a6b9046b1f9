/*
 * Drawer for "title" properties that only sets its label text to the field name.
 */
using UnityEngine;

public class HiePropertyDrawer_titleText : CalraRio.PropertyDrawer<HieProperty_Title>
{
    public override void SetProperty(HieProperty_Title property)
    {
        reference = property;
        FieldText.text = reference.FieldName;
    }
}

/*
 * Colour item that tints a Text required on the same object.
 */
using UnityEngine.UI;

[UnityEngine.RequireComponent(typeof(Text))]
public class UIButtonColorText : UIButtonColorItemUGUI<Text>
{
}

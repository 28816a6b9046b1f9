/*
 * Colour item that tints an Image required on the same object.
 */
using UnityEngine.UI;

[UnityEngine.RequireComponent(typeof(Image))]
public class UIButtonColorImage : UIButtonColorItemUGUI<Image>
{
}

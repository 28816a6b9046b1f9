/*
 * Supplies the colour item's Graphic by component type T. It is fetched from the same object,
 * added if missing, and cached after the first access.
 */
using UnityEngine.UI;

public abstract class UIButtonColorItemUGUI<T> : UIButtonColorItem where T:Graphic
{
    private T graphic;

    protected override Graphic m_Graphic { get {
            if (!graphic)
            {
                graphic = GetComponent<T>();
            }
            if (!graphic)
            {
                graphic = gameObject.AddComponent<T>();
            }
            return graphic;
            } }
}

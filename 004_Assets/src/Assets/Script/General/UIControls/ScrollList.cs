/*
 * Debug readout: every frame it writes the container's size, panel length, first and last edge
 * points and panel size into a Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class demoSizeDebuger : MonoBehaviour
{
    public VerticalItemsContainer container;
    public Text text;
    void Update()
    {
        text.text = $"COM Size:{container.Size}\n Length :{container.GetPanelLength()}\t{container.GetFirstPoint()}\t{container.GetLastPoint()}\nPANELSIZE:{container.PanelSize}";

    }
}

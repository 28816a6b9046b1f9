/// <summary>
/// Stacks the PropertiesPanel items downward from position, centring each item on its slot and
/// creating it under Rect. For example, at position 0 with height 5, Location is 0-2-1=-3 and
/// position becomes -5.
/// </summary>
public class PropertiesPanelSample
{
    PropertiesPanel virtualPanel;
    public UnityEngine.RectTransform Rect;
    public int position;
    void Draw()
    {
        foreach (var item in (PropertiesPanelContainer)this.virtualPanel)
        {
            item.Location = position - item.Height / 2 - (item.Height % 2);
            position -= item.Height;
            item.Create(this.Rect);
        }
    }
}

/// <summary>
/// PropertiesPanelContainer with no added members; PropertiesPanelSample iterates it.
/// </summary>
public class PropertiesPanel : PropertiesPanelContainer
{
}

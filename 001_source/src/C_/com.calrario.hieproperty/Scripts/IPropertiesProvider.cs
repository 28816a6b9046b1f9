/// <summary>
/// Supplies a panel's properties and receives its activation and deactivation notices.
/// </summary>
public interface IPropertiesProvider
{
    string PannelIdentity { get; }
    IProperty[] GetProperties();
    void OnPropertiesPanelActive();
    void OnPropertiesPanelDeactive();
}

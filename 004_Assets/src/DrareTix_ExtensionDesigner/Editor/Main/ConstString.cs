/// <summary>
/// Groups three named string constants so other code can use them instead of repeating the
/// literals.
/// </summary>
public class ConstString
{
    public const string ACTION = "Action";
    public const string POPUP = "Popup";
    public const string N_PANEL = "Panel";
}

/// <summary>
/// Class with no members and no base type; it draws nothing.
/// </summary>
public class HiePropertyDrawer_Time
{
}

/// <summary>
/// Supplies a read-only display name for an animation entry.
/// </summary>
public interface IAnimateDisplayNameProvider
{
	string DisplayName { get; }
}

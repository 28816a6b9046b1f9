/// <summary>
/// A callback with no arguments (beside action_s, which takes a message).
/// </summary>
public delegate void action();

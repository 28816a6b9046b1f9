/// <summary>
/// A <a href="https://docs.unity3d.com/ScriptReference/Events.UnityEvent_1.html">UnityEvent</a>
/// that takes in an object as an argument (generally meant to control a panel that will go directly after the UnityEvent
/// in an object's inspector).
/// </summary>
public class UnityObjectEvent : UnityEngine.Events.UnityEvent<object>
{
}

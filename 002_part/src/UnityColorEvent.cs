/// <summary>
/// A <a href="https://docs.unity3d.com/ScriptReference/Events.UnityEvent_1.html">UnityEvent</a>
/// that takes in a color as an argument (generally meant to control a panel that will go directly after the UnityEvent
/// in an object's inspector).
/// </summary>
[System.Serializable]
public class UnityColorEvent : UnityEngine.Events.UnityEvent<UnityEngine.Color>
{
}

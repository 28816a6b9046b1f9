/// <summary>
/// A <a href="https://docs.unity3d.com/ScriptReference/Events.UnityEvent_1.html">UnityEvent</a>
/// that takes in a <a href="https://docs.unity3d.com/2020.3/Documentation/ScriptReference/UI.Toggle.html">Toggle</a> as an argument (generally meant to control a panel that will go directly after the UnityEvent
/// in an object's inspector).
/// </summary>
[System.Serializable]
public class UnityToggleEvent :  UnityEngine.Events.UnityEvent<UnityEngine.UI.Toggle>
{
}

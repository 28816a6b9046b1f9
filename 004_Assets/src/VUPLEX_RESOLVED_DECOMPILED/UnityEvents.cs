/*
 * Declares concrete subclasses of the generic UnityEvent for string, bool, Color, float, int,
 * object and Toggle; only the Serializable ones can be stored and edited in the Inspector.
 */
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class UnityStringEvent : UnityEvent<string>
{
}

[System.Serializable]
public class UnityBoolEvent : UnityEvent<bool>
{
}

public class UnityColorEvent : UnityEvent<UnityEngine.Color>
{
}

[System.Serializable]
public class UnityFloatEvent : UnityEvent<float>
{
}

public class UnityIntEvent : UnityEvent<int>
{
}

public class UnityObjectEvent : UnityEvent<object>
{
}

[System.Serializable]
public class UnityToggleEvent : UnityEvent<Toggle>
{
}

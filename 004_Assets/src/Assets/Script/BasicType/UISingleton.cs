/*
 * Keeps one static instance per UI type T, set in Start and cleared in OnDestroy; InOn is true
 * only while it exists and is active.
 */
using UnityEngine;

public class MonoUISingleton<T> : MonoBehaviour where T : MonoUISingleton<T>
{
	protected static T singleton;

	public static bool InOn
	{
		get
		{
			if ((bool)singleton && singleton.gameObject.activeInHierarchy)
			{
				return true;
			}
			return false;
		}
	}

	protected virtual void Start()
	{
		singleton = this as T;
	}

	protected virtual void OnDestroy()
	{
		singleton = null;
	}
}

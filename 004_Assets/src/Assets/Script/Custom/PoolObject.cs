/*
 * Base for pooled behaviours, with empty fetch and return hooks that ObjectPool calls.
 */
using UnityEngine;

internal abstract class PoolObject : MonoBehaviour, IPoolObject
{ 
	public virtual void OnFetch() {
	}

	public virtual void OnReturn() {
	}
}

/*
 * Reuses PoolObjects last-in-first-out. Use pops and reactivates one or builds one with Craetor,
 * calling OnFetch either way. Return deactivates it, calls OnReturn and stores it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ObjectPool<T> where T : PoolObject
{
	private Stack<T> pool = new Stack<T>();

	public Func<T> Craetor;
	public T Use() {
		if (pool.Count > 0) {
			T val = pool.Pop();
			val.gameObject.SetActive(true);
			val.OnFetch();
			return val;
		}
		T go = Craetor();
		go.OnFetch();
		return go;
	}

	public void Return(T go) {
		go.gameObject.SetActive(false);
		go.OnReturn();
		pool.Push(go);
	}
}

/*
 * Gathers small shared contracts: a busy flag, positional collection helpers, pooling and
 * recycling hooks, and a min and max range. It also covers 2D size and panel placement, pointer
 * hit lookup and log appending.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IBusy
{
	bool isBusy { get; }
}

public interface ICollectionExtra<T>
{
	void AddRange(IEnumerable<T> items);
	void InsertAt(int position, T item);
	/// <summary>
	/// Unlike List&lt;T&gt;.RemoveAt, this returns a bool so callers can check the outcome.
	/// </summary>
	bool RemoveAt(int position);
	T PeekAt(int position);
}

public interface IPoolObject
{
	void OnFetch();
	void OnReturn();
}

public interface IRecyclable
{
	void Prepare();
	void Recycle();
}

public interface IRangeProvider
{
	int max { get; }
	int min { get; }
}

public interface ISizeExistObject2D
{
	Vector2 Size { get; }
}

public interface IPanelItem : ISizeExistObject2D
{
	int HierarchyIndex { get; }
	int VirtualPanelPosition { get; }
	void SetPosition(int x, int y);
}

internal interface IPointerable
{
	/// <summary>
	/// The bool result comes with a position and a rotation as out values.
	/// </summary>
	bool GetPointerResult(Vector3 pointerLocation, Camera spawner, float distence, out Vector3 position, out Quaternion quaternion);
}

internal interface ILogger
{
	void AppendLog(LogType type, string message, string stackTrace);
}

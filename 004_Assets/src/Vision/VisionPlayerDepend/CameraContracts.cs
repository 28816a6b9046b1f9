/*
 * Camera director that focuses on a VirtualTransform, with or without an easing time, and
 * raycaster exposing hit point and normal.
 */
using UnityEngine;

public interface ICameraDirector
{
	bool Easing { get; }
	void FocusTo(VirtualTransform vts, float easingtime);
	void FocusTo_0(VirtualTransform vts);
}

public interface IVisionRaycasyter
{
	Vector3 HitPoint { get; }
	Vector3 HitNormal { get; }
	void Run(Transform transform);
}

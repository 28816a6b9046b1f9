/*
 * Holds an ordered list of waypoints, each chained to the one before it. For a progress value it
 * answers where along the path, and facing which way, an object should be. GetTransform,
 * GetPositionAt and GetRotationAt share one search: progress times the total path length is
 * matched against each point's cumulative distance to find the segment that contains it. Show and
 * Hide switch the flag objects of all points on or off.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoleNaviPath
{
	private List<RoleNaviPathPoint> m_Points;
	/// <summary>
	/// Most recently added point; its LengthTotal is the full path length, and it becomes the Prior
	/// of the next point added.
	/// </summary>
	private RoleNaviPathPoint lastOne;

	public int Count
	{
		get { return m_Points.Count; }
	}

	public RoleNaviPathPoint this[int index]
	{
		get { return m_Points[index]; }
	}

	public RoleNaviPath()
	{
		m_Points = new List<RoleNaviPathPoint>();
	}

	public void AddPath(Transform flag)
	{
		lastOne = new RoleNaviPathPoint()
		{
			ReferenceFlag = flag,Prior = lastOne
		};
		m_Points.Add(lastOne);
	}


	internal void Show()
	{
		for (int i = 0; i < m_Points.Count; i++)
		{
			m_Points[i].ReferenceFlag?.gameObject.SetActive(true);
		}
	}

	internal void Hide()
	{
		for (int i = 0; i < m_Points.Count; i++)
		{
			m_Points[i].ReferenceFlag?.gameObject.SetActive(false);
		}
	}

	internal Vector3 GetTransform(float process,out Quaternion rotation)
	{
		rotation = Quaternion.identity;
		// process is expected in 0..1, and the path needs at least one point, since lastOne is
		// read directly.
		float length = process*lastOne.LengthTotal;
		RoleNaviPathPoint start = null;
		RoleNaviPathPoint end = null;
		// The loop leaves start as the last non-final point at or before the target distance, and
		// end as the first point at or past it. With cumulative lengths 0, 4 and 10 and a process
		// of 0.5, the target is 5, start is the 4 point, end is the 10 point, and the fraction is
		// (5-4)/6.
		for (int i = 0; i < m_Points.Count; i++)
		{
			
			RoleNaviPathPoint item = m_Points[i];
			if (item.LengthTotal <= length && item != lastOne)
			{
				start = item;
			}

			if (end == null && item.LengthTotal >= length && item != start)
			{
				end = item;
			}
		}
		// Without a segment, e.g. on a one-point path, the position falls back to the zero vector
		// and the rotation stays identity.
		if (start != null && end != null)
		{
			float pro = (length - start.LengthTotal) / end.Length;
			pro = Mathf.Clamp01(pro);
			// Turns the start flag toward the end flag, then keeps only its yaw so the returned
			// rotation stays upright; the flag object is left rotated.
			start.ReferenceFlag.LookAt(end.ReferenceFlag);
			Vector3 _rotation = start.ReferenceFlag.eulerAngles;
			_rotation.x = 0;
			_rotation.z = 0;
			start.ReferenceFlag.eulerAngles = _rotation;
			rotation = start.ReferenceFlag. transform.rotation;
			return (end.Point - start.Point) * pro + start.Point;
		}
		return default;
	}

	/// <summary>
	/// Same segment search and interpolation as GetTransform, without touching rotation.
	/// </summary>
	internal Vector3 GetPositionAt(float process)
	{
		float length = process * lastOne.LengthTotal;
		RoleNaviPathPoint start = null;
		RoleNaviPathPoint end = null;
		for (int i = 0; i < m_Points.Count; i++)
		{

			RoleNaviPathPoint item = m_Points[i];
			if (item.LengthTotal <= length && item != lastOne)
			{
				start = item;
			}

			if (end == null && item.LengthTotal >= length && item != start)
			{
				end = item;
			}
		}
		if (start != null && end != null)
		{
			float pro = (length - start.LengthTotal) / end.Length;
			pro = Mathf.Clamp01(pro);
			return (end.Point - start.Point) * pro + start.Point;
		}
		return default;
	}

	/// <summary>
	/// Same segment search as GetTransform, returning only the yaw-only heading of the start flag.
	/// </summary>
	internal Quaternion GetRotationAt(float process)
	{
		float length = process * lastOne.LengthTotal;
		RoleNaviPathPoint start = null;
		RoleNaviPathPoint end = null;
		for (int i = 0; i < m_Points.Count; i++)
		{

			RoleNaviPathPoint item = m_Points[i];
			if (item.LengthTotal <= length && item != lastOne)
			{
				start = item;
			}

			if (end == null && item.LengthTotal >= length && item != start)
			{
				end = item;
			}
		}
		if (start != null && end != null)
		{
			start.ReferenceFlag.LookAt(end.ReferenceFlag);
			Vector3 _rotation = start.ReferenceFlag.eulerAngles;
			_rotation.x = 0;
			_rotation.z = 0;
			start.ReferenceFlag.eulerAngles = _rotation;
			return start.ReferenceFlag.rotation;
		}

		return Quaternion.identity;
	}
}

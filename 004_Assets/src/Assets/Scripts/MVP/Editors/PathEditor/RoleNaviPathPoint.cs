/*
 * One waypoint that mirrors the position of its flag transform and links to the previous waypoint,
 * so segment and cumulative lengths are measured from the current flag positions each time they
 * are read; LengthTotal walks the whole Prior chain.
 */
using UnityEngine;

public class RoleNaviPathPoint
{
	private static readonly Vector3 offset = new Vector3(0,0.125f,0);
	private Vector3 m_Position;

	public Vector3 Point
	{
		get
		{
			if (ReferenceFlag)
			{
				m_Position = ReferenceFlag.transform.position;
			}
			return m_Position;
		}
		set
		{
			m_Position = value;
			if (ReferenceFlag)
			{
				ReferenceFlag.transform.position = value;
			}
		}
	}
	public Vector3 WayConnectPoint
	{
		get { return Point + offset; }
	}
	public Transform ReferenceFlag;
	public RoleNaviPathPoint Prior;

	public float Length
	{
		get
		{
			if (Prior != null)
			{
				return Vector3.Distance(Point, Prior.Point);
			}
			return 0;
		}
	}
	public float LengthTotal
	{
		get
		{
			if (Prior != null)
			{
				return Length + Prior.LengthTotal;
			}
			return 0;
		}
	}
}

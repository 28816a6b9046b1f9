/*
 * Asset that maps a timeline type name to the prefabs used to show that type; lookup is an exact
 * string match over a serialized list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 代替Resource.Load([timeline hierarchy prefab to show by type])
/// </summary>
[CreateAssetMenu]
public class TimelinePrefabs:ScriptableObject
{
	[SerializeField]
	private List<TimelineChanelPair> list;

	internal TimelineChanelPair GetPrefab(string timelineType)
	{
		if (list != null)
		{
			// Returns the first pair whose type matches exactly, and null if none matches or the
			// list was never serialized.
			return list.Find (item => //使用Lambda表达式
			{
				return string.Equals(item.type, timelineType);
			});
		}
		return null;
	}
}

[Serializable]
class TimelineChanelPair
{
	public string type;
	public TimelineHierarchy Prefab;
	public TimelineHierarchy_Chanel PrefabChanel;
}

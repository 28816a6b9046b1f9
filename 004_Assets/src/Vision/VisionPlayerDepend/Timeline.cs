/*
 * Scene objects hand out a timeline, whose fields answer whether a time applies and seek frame
 * data. A timeline rebuilds from an int sample and animates quickly or in detail at a time. Also
 * defines clip override options and parameter kinds.
 */
using UnityEngine;

public interface ISceneObject
{
	ITimeline GetTimelineObject();
}

public interface ITimeline
{
	string Name { get; set; }
	int Index { get; set; }
	float Length { get; }
	ITimelineField[] Fields { get; }
	int GUIHeight { get; }
	string Type { get; }
	void Rebuild(int sample);
	void AnimateQuick(float time);
	void AnimateDetail(float time);
	Sprite GetLogoSprite();
}

public interface ITimelineField
{
	bool RoleIn(object time);
	IFrameData seek(float time);
}

public enum TimeChannelClipOverrideOptions
{
	None = 0,
	Free = 1,
	CurrentFirst = 2,
	NextFirst = 3,
	PriorFirst = 4,
	BothNextPriorKeepSafe = 5,
	ForceAndKeepSize = 6
}

public enum ParameterType
{
	/// <summary>
	/// Keyword names are escaped with @ so they can serve as member names.
	/// </summary>
	@int = 0,
	@float = 1,
	@string = 2,
	@double = 3,
	@object = 4,
	@bool = 5,
	curve = 6,
	other = 7,
	Texture = 8,
	Sprite = 9,
	@null = 10
}

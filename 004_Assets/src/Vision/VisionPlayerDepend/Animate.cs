/*
 * Defines animation trigger kinds and a clip contract with timing, target and a config string. A
 * player can prepare the clip, wait on it, end it and reset it.
 */
using System;
using System.Collections;

public enum AnimateTriggerType
{
	MouseClick = 0,
	AutoAfter = 1,
	SameAsBefore = 2,
	/// <summary>
	/// Other is -1, outside the 0 to 2 run of named triggers.
	/// </summary>
	Other = -1
}

public enum VisionAnimateTriggerType
{
	上一帧结束自动播放 = 1,
	鼠标左键点击 = 2
}

public interface IYieldableAnimateClip
{
	float Duration { get; set; }
	float Delay { get; set; }
	string ItemUid { get; set; }
	AnimateTriggerType triggerType { get; set; }
	bool isAnimating { get; set; }
	bool Available { get; }
	Action OnAnimateQuit { set; }
	string TargetType { get; }
	void Prepare();
	/// <summary>
	/// Returns an IEnumerator, so it can be yielded from a Unity coroutine.
	/// </summary>
	IEnumerator WaitAnimate();
	void End();
	void Reset();
	void SetConfig(string cfg);
	string GetConfig();
}

public interface IPlayerTrigger
{
	void Trigger();
}

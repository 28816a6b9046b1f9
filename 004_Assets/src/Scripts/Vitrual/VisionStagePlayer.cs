/*
 * Plays a vision project page by page. GetReady loads per-canvas animation players and optional
 * background music from files under .fsv~, then raises OnPrepared. Play resets the camera and
 * jumps to the first page. Each Jump focuses the camera on the page's observation point, swaps in
 * that page's animation player and steps it after a delay. MoveNext and MoveReverse step animation
 * clips before changing page, and in auto play, clip callbacks and page stay times chain further
 * MoveNext calls.
 */
using Newtonsoft.Json;
using NAudio.Wave;
using System.Threading;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Vision.Module;
using LitJson;
using System.Linq;
using CalraRio.Unity;

internal class VisionObjectInfoFile
{
	public string objectName { get; set; }
	public string bundleName { get; set; }
	public string[] dependBundleNames { get; set; }
}

public class VisionStagePlayer : IVisionStagePlayer
{
	#region aux
	public bool muteAudio { get; set; }
	private bool m_AutoPlay = false;
	public bool AutoPlay
	{
		get => m_AutoPlay;
		set
		{
			// Only a real change calls OnAutoPlayStateChange, so setting the same value again does
			// not advance playback.
			if (m_AutoPlay != value)
			{
				m_AutoPlay = value;
				this.OnAutoPlayStateChange();
			}
		}
	}
	/// <summary>
	/// 窗口之间的过渡时间[最好确保这个时间大于弹出动画的时间，防止卡顿]
	/// </summary>
	public const float AnimateSpacing = .25f;
	#endregion
	#region Private Members

	/// <summary>
	/// Animate_group_index=>list animate
	/// </summary>
	Dictionary<int, YieldableAnimatePlayer> animates;
	YieldableAnimatePlayer AnimatePlayer;
	/// <summary>
	/// bgm
	/// </summary>
	WaveOutEvent WavPlayer;
	/// <summary>
	/// cameraController
	/// </summary>
	ICameraDirector CamView;
	float JumpWaitTime = 0;
	bool runJumpwaitTest = false;
	/// <summary>
	/// This is the token of the newest stay-time wait; a wait whose token was replaced does not
	/// jump.
	/// </summary>
	string runJumpwaitTest_excuteid = string.Empty;
	#endregion

	public bool isPlaying { get; private set; }
	public System.Action OnPrepared { get; set; }
	public System.Action OnEndPlay { get; set; }
	public Vision.Module.VisionProject Reference { get; private set; }
	/// <summary>
	/// 窗口位置
	/// </summary>
	public int Position { get; private set; }

	public VisionStagePlayer(VisionProject proj, ICameraDirector cv)
	{
		this.Reference = proj;
		this.CamView = cv;
	}

	public void GetReady()
	{
		CoroutineHelper.PushCoroutine(AsyncPreparePlayer());
	}
	IEnumerator AsyncPreparePlayer()
	{
		yield return PrepareVisionObjects();
		yield return PrepareVisionAnimation();
		yield return PrepareVisionAudios();
		yield return null;
		this.OnPrepared?.Invoke();
	}
	IEnumerator PrepareVisionAudios()
	{
		if (muteAudio)
			yield break;
		VisionBackgroundMusic vb = null;
		if (File.Exists(".fsv~/____bgm"))
		{
			vb = JsonMapper.ToObject<VisionBackgroundMusic>(File.ReadAllText(".fsv~/____bgm"));
		}
		if (vb == null || !File.Exists(vb.fileName))
			yield break;
		WavPlayer = new WaveOutEvent();
		var _audioreader = NAudioUtility.GetWaveStream(File.Open(vb.fileName, FileMode.Open));

		// LoopPlay wraps the reader so playback repeats, and the volume is clamped to 0–1.
		if (vb.LoopPlay)
			this.WavPlayer.Init(new LoopStream(_audioreader));
		else
			this.WavPlayer.Init(_audioreader);
		this.WavPlayer.Volume = Mathf.Clamp01(vb.Volume);
		yield return null;
	}
	IEnumerator PrepareVisionObjects()
	{
		yield return null;
	}
	IEnumerator PrepareVisionAnimation()
	{
		string uri = ".fsv~/animate.ainf";
		this.animates = new Dictionary<int, YieldableAnimatePlayer>();
		if (!File.Exists(uri))
			yield break;
		// Keys are canvas uids, each mapped to serialized clips. Unknown canvases are skipped, and
		// a repeated group index overwrites the earlier player. Clips that fail to parse are
		// logged and left out.
		var _map = JsonMapper.ToObject<Dictionary<string, string[]>>(File.ReadAllText(uri));
		foreach (KeyValuePair<string, string[]> kvp in _map)
		{
			string canvid = kvp.Key;
			var canv = FindGroupByCanvasID(this.Reference, canvid);
			if (canv == null)
			{
				Debug.LogError($"{canvid} missing , unable to generate animations");
				continue;
			}
			if (animates.ContainsKey(canv.Index))
				Debug.LogError($"生成动画的时候，已经实例化过动画组件了，使用读取数据覆盖");
			else
				animates.Add(canv.Index, null);
			var _values = kvp.Value;
			var to_clips = new List<IYieldableAnimateClip>();
			for (int clipcount = 0; clipcount < _values.Length; clipcount++)
			{
				try
				{
					var clip = VisionAnimationSystem.ToClip(_values[clipcount]);
					clip.OnAnimateQuit = () =>
					{
						clip.isAnimating = false;
					};
					to_clips.Add(clip);
				}
				catch (Exception ex)
				{
					Debug.LogError("Unable add clip or Create Clip:" + _values[clipcount]);
					Debug.LogException(ex);
				}
			}
			animates[canv.Index] = new YieldableAnimatePlayer(to_clips.ToArray());
		}
		yield return null;
	}
	private VisionGroup FindGroupByCanvasID(VisionProject current, string cuid)
	{
		for (int i = 0; i < current.Data.Length; i++)
		{
			if (current.Data[i].Canvas.uid.Equals(cuid))
				return current.Data[i];
		}
		return null;
	}

	/// <summary>
	/// Standalone jump with time.
	/// </summary>
	/// <param name="page">The new target page to jump.</param>
	/// <param name="time">Wait time that window stay.</param>
	/// <returns></returns>
	IEnumerator waitAndJumpPageAgain(int page, float time)
	{
		runJumpwaitTest = true;
		var refernceid = UidGenerator.GetRamString(16);
		runJumpwaitTest_excuteid = refernceid;
		yield return new WaitForSeconds(time);
		// The jump happens only if no newer wait replaced the token and auto play is still on.
		// JumpWaitTime is cleared first so this Jump is not deferred again.
		if (refernceid.Equals(runJumpwaitTest_excuteid) && runJumpwaitTest && this.AutoPlay)
		{
			Debug.Log("成功等待场景时间:" + time);
			JumpWaitTime = 0f;
			this.Jump(page);
			runJumpwaitTest = false;
		}
		runJumpwaitTest = false;
		runJumpwaitTest_excuteid = string.Empty;
	}

	public void Jump(int page)
	{
		// In auto play, leaving a page first waits out its stay time. While a wait runs, further
		// calls are dropped along with the page they asked for.
		if (this.AutoPlay && JumpWaitTime > 0)
		{
			if (!runJumpwaitTest)
				CoroutineHelper.PushCoroutine(waitAndJumpPageAgain(page, JumpWaitTime));
			return;
		}
		if (page == this.Position)
		{
			Debug.Log("Jump to same page ,return " + page);
			return;
		}
		Debug.Log("JumpPage " + page);
		// A negative page becomes Jump(0), which from page 0 returns as the same page, so stepping
		// back stops at the first page.
		if (page < 0)
		{
			OnPageRichZero();
			return;
		}
		if (page >= this.Reference.Data.Length)
		{
			OnPageRichLast();
			return;
		}
		this.Position = page;
		var group = this.Reference.Data[page];
		MonoVisionCanvasVisible.NotifyEnterCanvas(group);
		this.PrepareAnimate(group.Index);
		var time = group.Canvas.EnterTime;
		// Enter times under 0.02 s cut the camera instantly instead of animating it.
		if (time < 0.02f)
			CamView.FocusTo_0(group.ObservationPoint);
		else
			CamView.FocusTo(group.ObservationPoint, time);
		JumpWaitTime = group.Canvas.StayTime;
		if (JumpWaitTime < 0) JumpWaitTime = 0;
		// The page's animation is checked after the camera move plus AnimateSpacing; an EnterTime
		// of 1.5 s schedules it at 1.75 s.
		CoroutineHelper.DoInLater(new Action(CheckAnimatePlayerMoveNext), time + AnimateSpacing);
	}

	private void OnPageRichLast()
	{
		OnEndPlay?.Invoke();
		Debug.Log("move zn");
	}
	private void OnPageRichZero()
	{
		Debug.Log("move z");
		Jump(0);
	}

	private void PrepareAnimate(int index)
	{
		// The previous page's player is killed. The new player's OnMoveNextCheck calls
		// CheckMoveNext, which advances only in auto play.
		this.AnimatePlayer?.Kill();
		this.AnimatePlayer = null;
		if (this.animates != null && this.animates.ContainsKey(index))
		{
			this.AnimatePlayer = this.animates[index];
			this.AnimatePlayer.OnMoveNextCheck = new Action(this.CheckMoveNext);
			this.AnimatePlayer.Prepare();
		}
	}
	private void CheckAnimatePlayerMoveNext()
	{
		if (this.AutoPlay)
		{
			CheckMoveNext();
			return;
		}
		// Without auto play, only Step0 is called on the page's player; further steps wait for
		// MoveNext.
		if (this.AnimatePlayer != null)
		{
			this.AnimatePlayer.Step0();
			return;
		}
	}
	/// <summary>
	/// 检查是否符合继续下一步播放要求，如果满足则播放
	/// </summary>
	void CheckMoveNext()
	{
		if (this.AutoPlay)
		{
			CoroutineHelper.DoInLater(() =>
			{
				this.MoveNext();
			}, AnimateSpacing);
		}
	}
	void OnAutoPlayStateChange()
	{

		// This is ignored before Play. Turning auto play off does nothing here, and pending
		// stay-time waits recheck it before jumping.
		if (!this.isPlaying)
		{
			return;
		}
		if (this.AutoPlay)
		{
			if (this.AnimatePlayer != null)
			{
				// A moving animation is not interrupted; further progress comes through the
				// player's OnMoveNextCheck callback.
				if (!this.AnimatePlayer.Moving)
				{
					MoveNext();
					Debug.Log("Play on auto play mark on");
				}
				else
					Debug.Log("Autoplay was mark on,wait continue");
			}
			else
			{
				Debug.Log("auto jump next window.");
				this.MoveNext();
			}
		}
	}

	public void MoveNext()
	{
		// Remaining clips on the page take priority; the page changes only when none can advance.
		if (this.AnimatePlayer != null && this.AnimatePlayer.MoveNextable)
		{
			this.AnimatePlayer.MoveNext();
			return;
		}
		this.Jump(this.Position + 1);
		Debug.Log("Next");
	}

	public void MoveReverse()
	{
		// While possible, a clip is stepped backward through a coroutine; otherwise playback moves
		// to the previous page.
		if (this.AnimatePlayer != null && this.AnimatePlayer.MoveForwardable)
		{
			CoroutineHelper.PushCoroutine(this.AnimatePlayer.MoveForward());
			return;
		}
		this.Jump(this.Position - 1);
		Debug.Log("Reverse");

	}

	public float GetLength()
	{
		// Only enter times and animation lengths are summed; stay times and AnimateSpacing are not
		// counted.
		float total = 0;
		for (int i = 0; i < this.Reference.Data.Length; i++)
		{
			var group = this.Reference.Data[i];
			total += group.Canvas.EnterTime;
			if (this.animates.ContainsKey(group.Index))
			{
				total += this.animates[group.Index].GetLength();
			}
		}
		return total;
	}


	public void Play()
	{
		this.isPlaying = true;
		// Starting from -1 keeps Jump(0) from being rejected as the current page.
		Position = -1;
		var vt = Reference.EditorModule.viewInfo.SceneCenter;
		CamView.FocusTo_0(vt);

		this.Jump(0);
		if (!this.muteAudio)
		{
			PlayBgm();
		}
	}
	void PlayBgm()
	{

		if (this.WavPlayer != null)
		{
			// Playback runs on a thread-pool task that polls every 100 ms until the device stops
			// playing, then calls Stop.
			System.Threading.Tasks.Task.Run(() =>
			{
				this.WavPlayer.Play();
				while (this.WavPlayer.PlaybackState == PlaybackState.Playing)
				{
					Thread.Sleep(100);
				}
				WavPlayer.Stop();
				Debug.Log("End play back ground audio");
			});
		}
	}

	public void Quit()
	{
		// Disposes the audio output, then kills and resets every page's animation player.
		this.WavPlayer?.Dispose();
		foreach (var _story in this.animates)
		{
			_story.Value.Kill();
			_story.Value.ResetAllClik();
		}
		Debug.Log("Quit");
	}
}

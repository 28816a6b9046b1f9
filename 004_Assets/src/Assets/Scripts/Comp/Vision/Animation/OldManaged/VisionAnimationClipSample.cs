/*
 * Base class for the older animation clips, driving them through Prepare, Play and Finish. Each
 * public step sets isPlaying, Prepared and Finished so that only the current stage is marked, and
 * calls a subclass hook. Prepare runs PrepareAnimate before setting its flags, and Play sets its
 * flags before StartAnimate. Finish runs FinishAnimate, sets its flags, then raises OnAnimateQuit.
 */
using System;
using UnityEngine;
[Obsolete("using yield able animate tool instead.",true)]
public abstract class VisionAnimationClipSample: IAnimateClip
{
    /// <summary>
    /// 动画模板名称
    /// </summary>
    public virtual string targetType { get; } = "对象";

    public abstract void SetConfig(string config);

    public abstract string GetConfig();

    public VisionAnimateTriggerType triggerType = VisionAnimateTriggerType.上一帧结束自动播放;

    public bool Prepared { get; protected set; }
    public bool Finished { get; protected set; }
    public bool isPlaying { get; protected set; }
    /// <summary>
    /// 是否正在动画，如果是，摄像机就不会移动
    /// </summary>
    public virtual bool isAnimating { get; set; }

    public Action OnAnimateQuit { get; set; }
    public float Delay { get; internal set; }
    public float Duration { get; internal set; }
    public string referenceId { get; set; }

    public bool CanPlay()
    {
        // Only a finished clip can play again. The default triggerType returns true, and the other
        // handled value defers to MouseClickCheck, which is false unless overridden. Any other
        // value returns false.
        if (Finished)
        {
            switch (triggerType)
            {
                case VisionAnimateTriggerType.上一帧结束自动播放:
                    {
                        return true;
                    }
                case VisionAnimateTriggerType.鼠标左键点击:
                    {
                        return MouseClickCheck();
                    }
                default:
                    break;
            }
        }

        return false;
    }

    protected virtual bool MouseClickCheck()
    {
        return false;
    }

    public void Finish()
    {
        FinishAnimate();
        isPlaying = false;
        Prepared = false;
        Finished = true;
        if (OnAnimateQuit != null)
        {
            OnAnimateQuit();
        }
    }
    protected abstract void FinishAnimate();

    public void Play()
    {
        isPlaying = true;
        Prepared = false;
        Finished = false;
        StartAnimate();
    }
    protected abstract void StartAnimate();

    public void Prepare()
    {
        PrepareAnimate();
        isPlaying = false;
        Prepared = true;
        Finished = false;
    }
    protected abstract void PrepareAnimate();
}

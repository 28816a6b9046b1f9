/*
 * Keeps the editor's playback clock. Play loads the current frame's time into a running total, and
 * each Elapse call while playing adds Time.deltaTime, passes the total to VAEditor.Update and
 * snaps it to a frame at SAMPLE frames per second. TimeChanged and FrameChanged fire only when the
 * frame number changes. Reaching Length clamps to the end and calls Stop, which rewinds to frame
 * 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// for timeline management, the method in here would called by Editor
/// he is also a element of VAEditor
/// </summary>
public class TimelineManager
{
    private float m_Scale = 1;
    public float TimeScale
    {
        get
        {
            return m_Scale;
        }
    }

    private float m_Start = 0;
    public float StartTime
    {
        get
        {
            return m_Start;
        }
    }

    private float m_End = 21600f;
    public float EndTime
    {
        get
        {
            return m_End;
        }
    }

    public UnityFloatEvent TimeChanged = new UnityFloatEvent();
    public UnityFloatEvent FrameChanged = new UnityFloatEvent();

    public int SAMPLE
    {
        get
        {
            return m_Sample;
        }
    }

    private int m_Sample = 30;


    public float Length
    {
        get
        {
            return m_Length;
        }
    }

    public float CurrentTime
    {
        get
        {
            // Time is derived from the frame, so it is quantized: frame 45 at 30 samples gives 1.5
            // s.
            return this.m_CurrentFrame * 1f / this.SAMPLE;
        }
    }

    public bool IsPlaying
    {
        get
        {
            return this.isPlaying;
        }
    }

    private float m_Current;

    private bool isPlaying = false;

    private int m_CurrentFrame;

    private int m_MaxFrames;

    private List<ITimeline> m_Timelines;

    public System.Action OnPlay;
    public System.Action OnPause;
    public System.Action OnStop;

    public RangeProvider TotalTimeRange => new RangeProvider()
    {
        min = 0,
        max = Length
    };

    float m_Length = 10;
    internal void SetLength(float v)
    {
        m_Length = v;
    }
    internal float GetGUIWidth()
    {
        // Uses 100 pixels per second, so the default 10 s at scale 1 is 1000 wide.
        return Length * 100 / TimeScale;
    }

    private void SetCurrentFrame(int value)
    {
        if (m_CurrentFrame != value)
        {
            this.m_CurrentFrame = value;
            // Events fire only on an actual change, so setting the same frame twice notifies once.
            this.TimeChanged?.Invoke(this.CurrentTime);
            this.FrameChanged?.Invoke(this.m_CurrentFrame);
        }
    }

    //同步设置当前时间和帧时间
    private void SetCurrentTime(float value)
    {
        // Rounds to the nearest frame, with exact halves going down: 1.0 s gives ceil(29.5) = 30,
        // and 0.05 s gives ceil(1.0) = 1.
        int frame = Mathf.CeilToInt(value * this.SAMPLE - 0.5f);
        if (frame != m_CurrentFrame)
        {
            this.m_CurrentFrame = frame;
            this.TimeChanged?.Invoke(this.CurrentTime);
            this.FrameChanged?.Invoke(this.m_CurrentFrame);
        }
    }


    /// <summary>
    /// 角色播放时每帧主动获取的方法，输出当前时间轴
    /// </summary>
    public void Elapse()
    {
        if (isPlaying)
        {
            m_Current += Time.deltaTime;
            // VAEditor receives the raw accumulated time before it is clamped to Length.
            VAEditor.Update(m_Current);
            if (m_Current >= Length)
            {
                m_Current = Length;
                SetCurrentTime(m_Current);
                Stop();
                return;
            }
            SetCurrentTime(m_Current);
        }
    }

    public void Play()
    {
        VAEditor.PreparePlay();

        // Resumes from the snapped frame time, so after Stop playback starts from 0.
        m_Current = CurrentTime;

        isPlaying = true;
    }

    public void Pause()
    {
        VAEditor.PausePlay();
        isPlaying = false;
    }

    internal void SeekTime(float arg0)
    {
        SetCurrentTime(arg0);
        // The editor gets the snapped time, not arg0 itself.
        VAEditor.UpdateManual(CurrentTime);
    }

    public void Stop()
    {
        Pause();
        VAEditor.StopPlay();
        // Only the frame is reset; m_Current is reloaded from CurrentTime by the next Play.
        SetCurrentFrame(0);
    }

    /// <summary>
    /// （编辑器）仅内部成员使用的方法
    /// </summary>
    internal void Resume()
    {
        // Goes through Stop, so it pauses, stops the editor and rewinds to frame 0.
        Stop();
    }
}

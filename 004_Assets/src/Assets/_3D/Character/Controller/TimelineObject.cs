/*
 * Two ITimeline rows. The character row takes its time range at construction and passes its
 * animate calls to a character channel GUI. The light row reports zero length and no fields, and
 * does nothing when animated.
 */
using System;
using UnityEngine;

public class Timeline_character : ITimeline
{
    public int Index { get; set; }

    /// <summary>
    /// The constructor's length becomes EndTime with StartTime 0, so Length starts equal to it.
    /// </summary>
    public float Length => EndTime - StartTime;

    public float StartTime { get; set; }

    public float EndTime { get; set; }

    public ITimelineField[] Fields { get; set; }

    /// <summary>
    /// Set through SetChanel; AnimateDetail and AnimateQuick dereference it, so it must be set
    /// before either is called.
    /// </summary>
    private TimelineGUI_Character_Chanel TCC;

    public int GUIHeight => 62;

    public string Type => "timeline_chars";

    public Timeline_character(float length)
    {
        StartTime = 0;
        EndTime = length;
    }

    internal void SetChanel(TimelineGUI_Character_Chanel timelineGUI_Character_Chanel)
    {
        TCC = timelineGUI_Character_Chanel;
    }

    public string Name { get; set; } = "人物角色";

    public void AnimateDetail(float time)
    {
        TCC.SeekTime(time);
    }
    public void AnimateQuick(float time)
    {
        TCC.FlashMoment(time);
    }
    public Sprite GetLogoSprite()
    {
        return Global.EditorConf.GetSpriteByName("timeline-character");
    }
    public void Rebuild(int sample)
    {
    }
}
public class Timeline_Light : ITimeline
{
    public Light light;
    public string Name { get; set; }

    public int Index { get; set; }

    public float Length => 0;

    public ITimelineField[] Fields => null;

    public int GUIHeight => 0;

    public string Type => "lighting";

    public void AnimateDetail(float time)
    {
    }

    public void AnimateQuick(float time)
    {
    }

    public Sprite GetLogoSprite()
    {
        return null;
    }

    public void Rebuild(int sample)
    {
    }
}

/*
 * Camera row of the timeline. The hierarchy creates its TimelineCamera at construction, and that
 * timeline passes detailed seeks to the camera channel GUI; quick animation does nothing.
 */
using CalraRio.Win32;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimelineGUI_Camera : TimelineHierarchy
{
    [SerializeField]
    TimelineGUI_Camera_Chanel m_Chanel;

    public TimelineGUI_Camera()
    {
        SetTimeline(new TimelineCamera(this));
    }

    /// <summary>
    /// The as cast turns a channel of any other type into null, which AnimateDetail then skips.
    /// </summary>
    public override TimelineHierarchy_Chanel Chanel { get => m_Chanel; set => m_Chanel = value as TimelineGUI_Camera_Chanel; }

    internal override void SetReference(ISceneObject obj)
    {
    }

    public class TimelineCamera : ITimeline
    {
        TimelineGUI_Camera TLC;
        TimelineGUI_Camera_Chanel Channel => TLC.Chanel as TimelineGUI_Camera_Chanel;
        /// <summary>
        /// The setter discards the value, so the row name stays fixed.
        /// </summary>
        public string Name { get => "镜头";  set { } }
        public int Index { get; set; }
        /// <summary>
        /// Reports infinite length, unlike character rows whose length comes from their range.
        /// </summary>
        public float Length => float.PositiveInfinity;

        public ITimelineField[] Fields => null;


        public int GUIHeight => 26;

        public string Type => "timeline-camera";

        public TimelineCamera(TimelineGUI_Camera gui)
        {
            TLC = gui;
        }

        public void AnimateDetail(float time)
        {
            Channel?.SeekTime(time);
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
}

/*
 * Small scene and data helpers: a lookup of the main camera pose, an obsolete background-music
 * record, and player display settings with their defaults.
 */
using System;
using UnityEngine;


public sealed class GetMainCameraTransform
{
    /// <summary>
    /// Matches a camera by the GameObject name "Main Camera" and returns the first match. With no
    /// match it logs an error and returns a default pose at (0, 10, -15), pitched 15 degrees on x.
    /// </summary>
    internal static VirtualTransform Get()
    {
        foreach (var item in GameObject.FindObjectsOfType<Camera>())
        {
            if (item.name.Equals("Main Camera"))
            {
                return VirtualTransform.FromTransform(item.transform);
            }
        }

        Global.Log.Error("Can not found Main Camera on this scene.");
        return new VirtualTransform
        {
            Position = new Vector3(0, 10, -15),
            LocalEulerAngles = new Vector3(15, 0, 0)
        };
    }
}

/// <summary>
/// Pass
/// </summary>
[Obsolete("使用文件和Json替代", true)]
public class VisionBGM
{

    /// <summary>
    /// Obsolete with the error flag set, so any reference fails to compile; the constructor
    /// defaults to empty data, looping and volume 1.
    /// </summary>
    public string B64Data { get; set; }
    public bool LoopPlay { get; set; }
    public float Volume { get; set; }
    public string SourceName { get; set; }

    public VisionBGM()
    {
        B64Data = string.Empty;
        LoopPlay = true;
        Volume = 1;
        SourceName = string.Empty;
    }
}



/// <summary>
/// digital_slide功能  2024-5-11
/// </summary>
public class VisionDisplaySetting
{
    public bool DisplayStartButton { get; set; }
    public bool DisplayPlayerButton { get; set; }
    public bool AutoPlay { get; set; }
    public bool LoopPlay { get; set; }

    public bool SingleClickPlayNextFrame { get; set; }

    public float StageTime { get; set; }

    public bool ShowProgressBar { get; set; }

    public Color ProgessColor { get; set; }
    public Color ProgressBackColor { get; set; }

    public bool ShowEndOnPlayFinished { get; set; }
    public bool StayEndWhileOnPlayFinished { get; set; }
    public bool GoFirstOnPlayFinished { get; set; }

    /// <summary>
    /// Defaults: both buttons shown, no autoplay, looping on, progress bar shown, StageTime 3, and
    /// the end shown on finish without staying there or going back to the first. The progress color
    /// is (0, 148, 250) over a background of (164, 169, 175) in 0–255 terms.
    /// </summary>
    public VisionDisplaySetting()
    {
        DisplayPlayerButton = true;
        DisplayStartButton = true;
        AutoPlay = false;
        LoopPlay = true;
        SingleClickPlayNextFrame = false;
        ProgessColor = new Color(0f, 148f / 255f, 250f / 255f);
        ProgressBackColor = new Color( 164f/255, 169 / 255f, 175 / 255f);
        ShowProgressBar = true;
        StageTime = 3f;
        GoFirstOnPlayFinished = false;
        ShowEndOnPlayFinished = true;
        StayEndWhileOnPlayFinished = false;
    }
}

/*
 * Extends TextMeshPro text, canvas groups, colors, transforms and cameras. Text presets round-trip
 * through CreateFontInfo/CreateStylePreset and LoadFontInfo/LoadStyle, with shadow settings mapped
 * onto the font material's underlay properties. CrossFadeAlpha starts a coroutine under a short id
 * kept in a static list. StopCrossingAlpha queues that id in a second list, and the coroutine
 * checks this queue every frame and ends itself.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vision.Animation;
using Vision.Module;
using Debug = UnityEngine.Debug;
using CalraRio.Unity;
using System;
using System.Diagnostics;
using static VisionHelper;
using CalraRio.IO;

public static partial class VisionHelper
{
    /// <summary>
    /// 根据主相机的视野计算能容纳指定高度的距离
    /// </summary>
    /// <param name="height">目标高度</param>
    /// <returns>距离，无可用透视相机时为-1</returns>
    public static float ComputeDistanceByCameraHFov(float height)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            cam = GetFallbackCamera();
        }
        if (!cam || cam.orthographic)
        {
            return -1;
        }
        // Distance at which the height fills the camera's fieldOfView angle:
        // (height/2)/tan(fov/2). For example, fov 60 and height 10 give 5/0.577 ≈ 8.66. An
        // orthographic or missing camera yields -1.
        float tan = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.PI / 180f);
        return height / 2 / tan;
    }

    static Camera GetFallbackCamera() => UnityEngine.Object.FindObjectOfType<Camera>();

    /// <summary>
    /// 从文字当前状态创建预设
    /// </summary>
    /// <param name="txt">目标文字</param>
    /// <returns>预设</returns>
    public static VisionTextPreset CeateTextPreset(this TMP_Text txt)
    {
        return new VisionTextPreset
        {
            Font = CreateFontInfo(txt),
            Style = CreateStylePreset(txt)
        };
    }
    /// <summary>
    /// 用于设置文字状态为从预设中选择的预设
    /// </summary>
    /// <param name="txt">目标文字</param>
    /// <param name="preset">预设</param>
    public static void LoadPresetData(this TMP_Text txt, VisionTextPreset preset)
    {
        LoadFontInfo(txt,preset.Font);
        LoadStyle(txt, preset.Style);
    }
    /// <summary>
    /// 文本字体样式
    /// </summary>
    /// <param name="text"></param>
    /// <param name="fontInfo"></param>
    public static void LoadFontInfo(this TMP_Text text, VisionFontInfo fontInfo)
    {
        // A font registered under the stored name takes priority. Otherwise the preset's own
        // GetFont result is used.
        VisionFont vf = VisionFontSelection.GetFontByCreation(fontInfo.FontName);
        if (vf != null)
        {
            text.font = vf;
        }
        else
        {
            text.font = fontInfo.GetFont();
        }
        text.color = fontInfo.FontColor;
        text.fontSize = fontInfo.FontSize;
    }

    public static VisionFontInfo CreateFontInfo(this TMP_Text txt)
    {
        return new VisionFontInfo
        {
            FontName = txt.font.name,
            FontSize = txt.fontSize,
            FontColor = txt.color,
        };
    }

    public static void LoadStyle(this TMP_Text txt, VisionTextStyle style)
    {
        // Alignment and style are stored as ints and cast back to the TMP enums.
        txt.alignment = (TextAlignmentOptions)style.Alignment;
        txt.fontStyle = (FontStyles)style.FontStyle;
        txt.characterSpacing = style.CharSpacing;
        txt.lineSpacing = style.LineSpacing;

        var f = txt.fontMaterial;
        if (style.HasGlow)
        {
            f.SetFloat("_GlowPower", 0);
            f.SetFloat("_GlowInner", 0);
            f.SetFloat("_GlowOuter", 0);
            f.SetColor("_GlowColor", new Color(0, 0, 0, 0));
        }
        else
        {
            f.SetFloat("_GlowPower", 0);
        }
        if (style.HasShadow)
        {
            f.EnableKeyword("UNDERLAY_ON");
            f.SetFloat("_UnderlayOffsetX", style.ColorOffset.x);
            f.SetFloat("_UnderlayOffsetY", style.ColorOffset.y);
            f.SetColor("_UnderlayColor", style.ShadowColor);
            // The stored ColorSize is one more than the material's dilate, matching
            // CreateStylePreset, e.g. ColorSize 1 gives dilate 0.
            f.SetFloat("_UnderlayDilate", style.ColorSize - 1);             //输入框所代表的值为Dilate
            f.SetFloat("_UnderlaySoftness", style.Softness);
        }
        else
        {
            // With the shadow off, color, dilate and softness are also cleared, so reading the
            // preset back gives ColorSize 0.
            f.SetColor("_UnderlayColor", new Color());
            f.SetFloat("_UnderlayDilate", -1);
            f.SetFloat("_UnderlaySoftness", 0);
            f.DisableKeyword("UNDERLAY_ON");
        }
    }

    public static VisionTextStyle CreateStylePreset(this TMP_Text txt)
    {
        var f = txt.fontMaterial;
        return new VisionTextStyle
        {
            Alignment = (int)txt.alignment,
            FontStyle = (int)txt.fontStyle,
            CharSpacing = txt.characterSpacing,
            LineSpacing = txt.lineSpacing,

            ColorOffset = new Vector2(f.GetFloat("_UnderlayOffsetX"), f.GetFloat("_UnderlayOffsetY")),
            ColorSize = f.GetFloat("_UnderlayDilate") + 1,
            ShadowColor = f.GetColor("_UnderlayColor"),
            Softness = f.GetFloat("_UnderlaySoftness"),
            HasShadow = f.IsKeywordEnabled("UNDERLAY_ON")
        };
    }

    public static string CrossFadeAlpha(this CanvasGroup canvasGroup, float value, float t, Func<float, float> easingfunc, Action onfinished = null)
    {
        // The returned id is the only handle for stopping this fade.
        string aid = UidGenerator.GetShortId();
        CoroutineHelper.PushCoroutine(private_HandleAlpha(canvasGroup, aid, value, t, easingfunc, onfinished));
        return aid;
    }

    static List<string> animation_id_collection = new List<string>();
    static List<string> animation_toremove_id_collection = new List<string>();

    public static bool StopCrossingAlpha(string aid) => StopCrossingAlpha(null, aid);
    public static bool StopCrossingAlpha(this CanvasGroup group, string aid)
    {
        if (string.IsNullOrEmpty(aid))
            return false;
        // True only for a running fade not already queued for stopping. An empty id returns false.
        if (animation_id_collection.Contains(aid) && !animation_toremove_id_collection.Contains(aid))
        {
            animation_toremove_id_collection.Add(aid);
            return true;
        }
        return false;
    }

    static IEnumerator private_HandleAlpha(CanvasGroup alpha, string aid, float value, float t, Func<float, float> easingfunc, Action onfinished = null)
    {
        animation_id_collection.Add(aid);
        float orialpha = alpha.alpha;
        float startt = Time.time;
        float d = 1;

        do
        {
            // A stop request ends the fade with alpha left at its current value, and onfinished is
            // still invoked.
            if (animation_toremove_id_collection.Contains(aid))
            {
                animation_toremove_id_collection.Remove(aid);
                animation_id_collection.Remove(aid);
                onfinished?.Invoke();
                yield break;
            }
            var passtime = Time.time - startt;
            // The easing receives elapsed time divided by t, and alpha blends linearly from its
            // start value. For example, fading 0 to 1 over 2 s with linear easing gives 0.5 at 1
            // s.
            float ratio = easingfunc(passtime / t);
            alpha.alpha = orialpha * (1 - ratio) + ratio * value;
            d = Mathf.Abs(alpha.alpha - value);
            yield return new WaitForEndOfFrame();
        } while (d > 0.01 && Time.time - startt < t);

        // The loop ends once alpha is within 0.01 of the target or t seconds pass, and alpha then
        // snaps exactly to value.
        animation_id_collection.Remove(aid);
        alpha.alpha = value;
        onfinished?.Invoke();
    }

    public static Vector3 GetMinisizeEqualsAngle(this Vector3 origin)
    {
        // Shifts each component by whole turns into [-180, 180], e.g. 370 becomes 10 and -190
        // becomes 170.
        var reV = origin;
        while (reV.x > 180) reV.x -= 360;
        while (reV.x < -180) reV.x += 360;
        while (reV.y > 180) reV.y -= 360;
        while (reV.y < -180) reV.y += 360;
        while (reV.z > 180) reV.z -= 360;
        while (reV.z < -180) reV.z += 360;
        return reV;
    }

    public static string GetColorHex(this Color color, bool displayAlpha = true) => GetColorHex((Color32)color, displayAlpha);

    /// <summary>
    /// Channels are 0–255 bytes, e.g. (255,128,0,255) gives "#FF8000FF", or "#FF8000" without
    /// alpha.
    /// </summary>
    public static string GetColorHex(this Color32 color, bool displayAlpha = true)
    {
        if (!displayAlpha)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", color.r, color.g, color.b);
        }
        return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a);
    }

    public static Color GetColor(this string newHex)
    {
        // A missing '#' is added so bare hex strings parse. An unparsable string logs a message
        // and yields red.
        if (!newHex.StartsWith("#"))
        {
            newHex = "#" + newHex;
        }
        Color color;
        if (ColorUtility.TryParseHtmlString(newHex, out color))
        {
            return color;
        }
        Debug.Log("hex value is in the wrong format, valid formats are: #RGB, #RGBA, #RRGGBB and #RRGGBBAA (# is optional)");
        return Color.red;
    }

    public static string GetFullName(this Transform transform)
    {
        // Recurses up to the root and joins names with '/', e.g. "Canvas/Panel/Button".
        if (transform.parent)
        {
            return transform.parent.GetFullName() + "/" + transform.name;
        }
        return transform.name;
    }
}

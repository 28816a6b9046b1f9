/*
 * Each frame outside the runtime editor, compares each registered MonoVisionText's shared-material
 * underlay floats with its stored style. On the first value that differs by more than 0.005 it
 * marks that text's shadow dirty, so MonoVisionText.Update redraws the shadow from the style.
 */
using UnityEngine;

public class MonoVisionTextStyleChecker : MonoBehaviour
{

    public static bool NeedToUpdateList
    {
        get;
        internal set;
    }


    public static bool AutoCheckTextStyle = true;

    // Update is called once per frame
    void Update()
    {
        if (VisionApp.isRuntimeEditor) return;
        var txts = MonoVisionText.AllMonoText;
        if (txts == null || txts.Count == 0) return;

        foreach (var item in txts)
        {
            CheckTextStyle(item);
        }
    }

    private void CheckTextStyle(MonoVisionText txt)
    {
        var style = txt.Text.Style;
        var material = txt.txtComponent.fontSharedMaterial;

        if (InClamp(material.GetFloat("_UnderlayOffsetX"), style.ColorOffset.x))
        {
            txt.SetShadowStyleDirty();
            return;
        }

        if (InClamp(material.GetFloat("_UnderlayOffsetY"), style.ColorOffset.y))
        {
            txt.SetShadowStyleDirty();
            return;
        }

        if (InClamp(material.GetFloat("_UnderlaySoftness"), style.Softness))
        {
            txt.SetShadowStyleDirty();
            return;
        }

        // Dilate is compared with ColorSize minus 1, the same offset the text uses when it builds
        // the underlay.
        if (InClamp(material.GetFloat("_UnderlayDilate"), style.ColorSize - 1))
        {
            txt.SetShadowStyleDirty();
            return;
        }

        if (InClamp(material.GetColor("_UnderlayColor"), style.ShadowColor))
        {
            txt.SetShadowStyleDirty();
            return;
        }
    }

    bool InClamp(Color color, Color shadowColor)
    {
        return false;
    }

    /// <summary>
    /// True when the values differ by more than 0.005: 0.300 and 0.306 count as different, 0.300
    /// and 0.304 do not.
    /// </summary>
    private bool InClamp(float v, float x)
    {
        return Mathf.Abs(x - v) > 0.005f;
    }
}

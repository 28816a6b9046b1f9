/*
 * Controls the alpha of a canvas's CanvasGroup, either showing the canvas at once or fading it
 * toward a target. Instances join a static list on Start and leave it on destroy, so the static
 * calls can reach every live canvas. MonoVisionCanvas adds this component and calls Init, which
 * must happen before SetDirty or any fade can work. During preview or video capture, entering a
 * group fades every canvas out except the matching one and any marked AlwaysDisplay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vision.Module;
using System.Collections;

public class MonoVisionCanvasVisible : MonoBehaviour
{
    private static List<MonoVisionCanvasVisible> mvvs = new List<MonoVisionCanvasVisible>();
    private CanvasGroup canvas;
    private MonoVisionCanvas m_Component;
    internal void Init(MonoVisionCanvas mvc)
    {
        canvas = this.RawComponent<CanvasGroup>();
        m_Component = mvc;
        canvas.alpha = 1;
    }
    internal void SetDirty()
    {
        if (m_Component.canvas.AlwaysDisplay)
        {
            canvas.alpha = 1;
        }
        else
        {
            UpdateCanvasAlpha();
        }
    }
    /// <summary>
    /// Alpha is 1 unless the canvas is AlwaysDisplay while neither previewing nor capturing, in
    /// which case it is 0.
    /// </summary>
    void UpdateCanvasAlpha()
    {
        bool alsodisplay = !this.m_Component.canvas.AlwaysDisplay;
        alsodisplay |= EditorSystem.InPreviewing || VideoOutputConfig.isInVideoCapture;
        canvas.alpha = alsodisplay ? 1 : 0;
    }

    private void UpdateAlphaWithTarget(VisionCanvas canvas)
    {
        if (this.m_Component.canvas.AlwaysDisplay)
        {
            this.canvas.alpha = 1;
        }
        else
        {
            // Only the canvas that is the same object as the entered one fades to 1; every other
            // canvas fades to 0.
            float alpha = object.ReferenceEquals(m_Component.canvas, canvas) ? 1 : 0;
            setTargetAlpha(alpha);
        }
    }

    private void SetVisible()
    {
        if (alphaCoroutine != null)
        {
            StopCoroutine(alphaCoroutine);
        }
        this.alphaCoroutine = null;
        this.canvas.alpha = 1;
    }

    private void setTargetAlpha(float target)
    {
        this.targetAlpha = target;
        if (alphaCoroutine != null)
        {
            StopCoroutine(alphaCoroutine);
        }
        alphaCoroutine = createAlphaAnimateCoroutine();
        StartCoroutine(alphaCoroutine);
    }
    private float targetAlpha = 1;
    private IEnumerator alphaCoroutine;
    /// <summary>
    /// Waits one frame, then at each end of frame moves alpha an eighth of the remaining way to the
    /// target, for example 0 to 0.125 to about 0.234, until it is within 0.01, and then snaps to
    /// the target.
    /// </summary>
    private IEnumerator createAlphaAnimateCoroutine()
    {
        yield return null;
        do
        {
            yield return new WaitForEndOfFrame();
            if (this.canvas)
            {
                canvas.alpha = Mathf.Lerp(canvas.alpha, targetAlpha, 0.125f);
            }
        } while (Mathf.Abs(this.canvas.alpha - targetAlpha) >= 0.01f);
        this.canvas.alpha = targetAlpha;
        alphaCoroutine = null;
    }
    private void Start()
    {
        mvvs.Add(this);
    }
    private void OnDestroy()
    {
        mvvs.Remove(this);
        if(alphaCoroutine != null)
        {
            StopCoroutine(alphaCoroutine);
        } 
        alphaCoroutine = null;
    }

    internal static void SetAllDirty(VisionCanvas canvas)
    {
        bool alsodisplay = EditorSystem.InPreviewing || VideoOutputConfig.isInVideoCapture; 
        // Outside preview and capture the call does nothing, so every canvas keeps its current
        // alpha.
        if(!alsodisplay)
        {
            return;
        }

        for (int i = 0; i < mvvs.Count; i++)
        {
            mvvs[i].UpdateAlphaWithTarget(canvas);
        }
    }

    internal static void RedisplayAllCanvas()
    {
        try
        {
            for (int i = 0; i < mvvs.Count; i++)
            {
                mvvs[i].SetVisible();
            }
        }catch { }
    }

    internal static void NotifyEnterCanvas(VisionGroup canvas)
    {
        try {
            SetAllDirty(canvas.Canvas);
        }catch { }
    }
}

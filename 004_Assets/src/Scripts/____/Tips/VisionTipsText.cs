/*
 * Shows one floating tip at a time through a static singleton. Callers can queue a tip with
 * PushShowTipsTask; Update tries one queued tip per frame and re-queues it at the back if the
 * display is busy. They can also call ShowTip directly, which refuses while the cooldown cd has
 * not passed. Showing a tip sets the text, waits two frames, then anchors and positions the panel
 * by a Pointer. A coroutine then waits until the shared lifeEnd time and fades the CanvasGroup to
 * 0. ShowTipDirect skips the cooldown and returns a callback that starts the fade.
 */
using CalraRio.Unity;
using CalraRio.Unity.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class VisionTipsText : MonoBehaviour
{
    [SerializeField] Text sizeFilterText;
    [SerializeField] Text displayText;
    private CanvasGroup m_AlphaGroup;
    /// <summary>
    /// Fetched on first use and cached.
    /// </summary>
    CanvasGroup AlphaGroup
    {
        get
        {
            if (!m_AlphaGroup)
            {
                return m_AlphaGroup = GetComponent<CanvasGroup>();
            }
            return m_AlphaGroup;
        }
    }

    /// <summary>
    /// Set in Awake; the static methods depend on it, and ShowTip returns false while it is
    /// missing.
    /// </summary>
    private static VisionTipsText singleton;

    private void Awake()
    {
        singleton = this;
    }
    /// <summary>
    /// Values run 1 to 9 row by row, from top-left to bottom-right like a 3 by 3 grid; each names
    /// the anchor point the tip attaches to.
    /// </summary>
    public enum Pointer
    {
        topleft = 1,
        top = 2,
        topright = 3,

        left = 4,
        center = 5,
        right = 6,

        bottomleft = 7,
        bottom = 8,
        bottomright = 9
    }
    /// <summary>
    /// Arguments of one queued ShowTip call.
    /// </summary>
    struct TipsWorkData
    {
        public string Info { get; set; }
        public float LifeTime { get; set; }
        public float FadeOutTime { get; set; }
        public Vector2 AnchorPosition { get; set; }
        public Pointer pointer { get; set; }
    }

    /// <summary>
    /// Static and shared, so tips pushed before an instance exists stay here until one can show
    /// them.
    /// </summary>
    static Queue<TipsWorkData> tips = new Queue<TipsWorkData>();

    void Update()
    {
        if (tips.Count > 0)
        {
            var data = tips.Dequeue();
            // A refused tip goes to the back, so the queue keeps cycling until the cooldown allows
            // it; at most one tip is tried per frame.
            if (!ShowTip(data.Info, data.LifeTime, data.FadeOutTime, data.AnchorPosition, data.pointer))
                tips.Enqueue(data);
        }
    }

    public static void PushShowTipsTask(string info, float existTime = 1, float fadeOutTime = 0.25f, Vector2 locationOffset = default(Vector2), Pointer pointer = Pointer.center)
    {
        var data = new TipsWorkData()
        {
            Info = info,
            LifeTime = existTime,
            FadeOutTime = fadeOutTime,
            AnchorPosition = locationOffset,
            pointer = pointer
        };
        tips.Enqueue(data);
    }

    /// <summary>
    /// Time at which the current tip starts fading. Every running FadeoutInTime reads this shared
    /// value, so a newer tip extends the wait of an older fade.
    /// </summary>
    static float lifeEnd = 0;

    /// <summary>
    /// Sets lifeEnd to now and leaves cd untouched, so the text shows even during another tip's
    /// cooldown. The returned action starts the fade when invoked. Because lifeEnd is already past,
    /// the fade starts at once unless a later ShowTip has moved lifeEnd.
    /// </summary>
    public static Action<float> ShowTipDirect(string info, Vector2 locationOffset = default(Vector2), Pointer pointer = Pointer.center)
    {
        lifeEnd = Time.time;
        singleton.sizeFilterText.text = singleton.displayText.text = info;
        FixAnchorPositionNextFrame(locationOffset, pointer);
        return (float fadeOutTime) =>
        {
            CoroutineHelper.Run(FadeoutInTime(fadeOutTime));
        };
    }

    /// <summary>
    /// Time before which ShowTip refuses new tips.
    /// </summary>
    static float cd = 0;
    /// <summary>
    /// Handle of the running fade, used to stop it before starting another.
    /// </summary>
    static string animationid;
    public static bool ShowTip(string info, float existTime = 1, float fadeOutTime = 0.25f, Vector2 locationOffset = default(Vector2), Pointer pointer = Pointer.center)
    {
        if (!singleton)
        {
            return false;
        }
        if (cd > Time.time)
        {
            return false;
        }
        // With existTime 1 and fadeOutTime 0.25 at time 10, the cooldown ends at 11.25 and fading
        // starts at 11.
        cd = Time.time + existTime + fadeOutTime;
        lifeEnd = Time.time + existTime;
        singleton.sizeFilterText.text = singleton.displayText.text = info;
        FixAnchorPositionNextFrame(locationOffset, pointer);
        CoroutineHelper.Run(FadeoutInTime(fadeOutTime));
        return true;
    }

    static void FixAnchorPositionNextFrame(Vector2 locationOffset, Pointer pointer)
    {
        CoroutineHelper.Run(singleton.waitAndFixPositionOffset(locationOffset, pointer));
    }

    /// <summary>
    /// Waits two end-of-frame points before reading the panel size, so positioning uses the size
    /// from after the new text was set. The panel becomes visible here, not in ShowTip.
    /// </summary>
    IEnumerator waitAndFixPositionOffset(Vector2 locationOffset, Pointer pointer)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        singleton.AlphaGroup.alpha = 1;
        singleton.SetAxis(pointer);
        singleton.SetCorrectAnchorPosition(pointer, locationOffset);
        yield break;
    }
    void SetCorrectAnchorPosition(Pointer pointer, Vector2 locationOffset)
    {
        RectTransform self = transform as RectTransform;
        // Size of the tip panel; half of it is added below so the tip's edge, not its centre, sits
        // at the offset from the anchor.
        var wodth = self.sizeDelta;

        switch (pointer)
        {
            // Absolute values make the offset point inward from the anchor whatever sign the
            // caller passed. For topleft with offset (10,-5) and size (200,40): abs gives (10,5),
            // adding half the size gives (110,25), and flipping y gives (110,-25), right of and
            // below the top-left corner.
            case Pointer.topleft:
                locationOffset.x = Mathf.Abs(locationOffset.x);
                locationOffset.y = Mathf.Abs(locationOffset.y);
                do
                {
                    locationOffset += wodth / 2;
                    locationOffset.y *= -1;
                } while (false);
                break;
            case Pointer.top:
                locationOffset.y = Mathf.Abs(locationOffset.y);
                do
                {
                    locationOffset.y += wodth.y / 2;
                    locationOffset.y *= -1;
                } while (false);
                break;
            // Both axes are negated, moving left and down from the top-right anchor.
            case Pointer.topright:
                do
                {
                    locationOffset.x = Mathf.Abs(locationOffset.x);
                    locationOffset.y = Mathf.Abs(locationOffset.y);

                    locationOffset += wodth / 2;
                    locationOffset *= -1;
                } while (false);
                break;
            // Only x is adjusted; the caller's y passes through unchanged.
            case Pointer.left:
                do
                {
                    locationOffset.x = Mathf.Abs(locationOffset.x);
                    locationOffset.x += wodth.x / 2;
                } while (false);
                break;
            case Pointer.right:
                do
                {
                    locationOffset.x = Mathf.Abs(locationOffset.x);
                    locationOffset.x += wodth.x / 2;
                    locationOffset.x *= -1;
                } while (false);
                break;
            case Pointer.bottomleft:
                do
                {
                    locationOffset.x = Mathf.Abs(locationOffset.x);
                    locationOffset.y = Mathf.Abs(locationOffset.y);
                    locationOffset += wodth / 2;
                } while (false);
                break;
            case Pointer.bottom:
                do
                {
                    locationOffset.y = Mathf.Abs(locationOffset.y);
                    locationOffset.y += wodth.y / 2;
                } while (false);
                break;
            // Only x is negated, moving left and up from the bottom-right anchor.
            case Pointer.bottomright:
                do
                {
                    locationOffset.x = Mathf.Abs(locationOffset.x);
                    locationOffset.y = Mathf.Abs(locationOffset.y);
                    locationOffset += wodth / 2;
                    locationOffset.x *= -1;
                } while (false);
                break;
        }
        // Pointer.center has no case, so its offset is applied exactly as passed.
        self.anchoredPosition = locationOffset;
    }
    /// <summary>
    /// Places the tip at the raw offset, without the per-pointer adjustment.
    /// </summary>
    void SetAnchorPosition(Vector2 locationOffset)
    {
        (transform as RectTransform).anchoredPosition = locationOffset;
    }

    /// <summary>
    /// Sets anchorMin and anchorMax to the same point, so the tip is positioned relative to that
    /// single point; any unlisted value falls back to the centre.
    /// </summary>
    void SetAxis(Pointer pointer)
    {
        RectTransform self = transform as RectTransform;
        switch (pointer)
        {
            case Pointer.topleft:
                self.anchorMin = self.anchorMax = Vector2.up;
                return;
            case Pointer.top:
                self.anchorMin = self.anchorMax = new Vector2(0.5f, 1);
                return;
            case Pointer.topright:
                self.anchorMin = self.anchorMax = new Vector2(1, 1);
                return;
            case Pointer.left:
                self.anchorMin = self.anchorMax = new Vector2(0, 0.5f);
                return;
            case Pointer.center:
                self.anchorMin = self.anchorMax = new Vector2(0.5f, 0.5f);
                return;
            case Pointer.right:
                self.anchorMin = self.anchorMax = new Vector2(1, 0.5f);
                return;
            case Pointer.bottomleft:
                self.anchorMin = self.anchorMax = new Vector2(0, 0);
                return;
            case Pointer.bottom:
                self.anchorMin = self.anchorMax = new Vector2(0.5f, 0);
                return;
            case Pointer.bottomright:
                self.anchorMin = self.anchorMax = new Vector2(1, 0);
                return;
            default:
                self.anchorMin = self.anchorMax = new Vector2(0.5f, 0.5f);
                return;
        }
    }

    static IEnumerator FadeoutInTime(float fadeOutTime)
    {
        // Fade durations above 1 second are cut to 1, e.g. 2.5 becomes 1.
        fadeOutTime = Mathf.Clamp01(fadeOutTime);

        // Re-reads lifeEnd every frame, so a later tip that moves it forward delays this fade.
        while (Time.time < lifeEnd)//预留时间
        {
            yield return new WaitForEndOfFrame();
        }

        // If an earlier fade had to be stopped, three frames pass before the new fade starts.
        if (VisionHelper.StopCrossingAlpha(singleton.AlphaGroup, animationid))
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        animationid = VisionHelper.CrossFadeAlpha(singleton.AlphaGroup, 0, fadeOutTime, EasingModel.linner);
    }

    /// <summary>
    /// Hides the tip at once; queued tips, cd and any running fade are left as they are.
    /// </summary>
    public static void Close()
    {
        if (singleton)
        {
            singleton.AlphaGroup.alpha = 0;
        }
    }



}

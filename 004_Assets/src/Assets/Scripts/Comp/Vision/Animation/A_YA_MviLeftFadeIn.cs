/*
 * Slides a vision item in from the left while fading it in. Prepare records the item's anchored
 * position, moves it flipLength units left and hides it; WaitAnimate does this itself when Prepare
 * was skipped. WaitAnimate then moves the item back to the recorded position over Duration while
 * the alpha fades up. OnFinishAnimate restores the recorded position and full alpha.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class A_YA_MviLeftFadeIn : YieldableMVIAnimateClip
{
    public A_YA_MviLeftFadeIn()
    {
        Duration = 0.35f;
    }

    public override void Prepare()
    {
        if (Mvi && !Mvi.isAnimatePrepared)
        {
            InitPre();
            Mvi.Prepare(this);
        }
    }

    private void InitPre()
    {
        RecordRectPosition();
        Mvi.Rect.anchoredPosition -= new Vector2(flipLength, 0);
        Mvi.GetGraphic()?.CrossFadeAlpha(0, 0, true);
        hasInit = true;
    }

    public override void Reset()
    {
        if (hasRecordPosition)
        {
            Mvi.Rect.anchoredPosition = recordedPosition;
            Mvi.GetGraphic()?.CrossFadeAlpha(1, 0, true);
        }
        hasInit = false;
    }

    /// <summary>
    /// When hasInit is set, Prepare has already shifted the item, so it is not shifted and recorded
    /// a second time.
    /// </summary>
    public override IEnumerator WaitAnimate()
    {
        if (!hasInit)
        {
            InitPre();
        }
        if (!hasRecordPosition)
        {
            RecordRectPosition();
        }
        yield return new WaitForSeconds(Delay);
        float duration = Time.time + Duration;
        if (Mvi)
        {
            Mvi.GetGraphic()?.CrossFadeAlpha(1, Duration, false);
        }

        while (duration > Time.time)
        {
            // The offset shrinks with the time left. With Duration 0.35 and 0.175 s remaining, the
            // item sits 1000 × 0.175 / 0.35 = 500 units left of recordedPosition, reaching 0 as
            // time runs out.
            Mvi.Rect.anchoredPosition = recordedPosition -
                                        new Vector2(flipLength, 0) *
                                        Mathf.Clamp(duration - Time.time, 0, 9999) / Duration;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        hasInit = false;
        End();
    }
    bool hasRecordPosition = false;
    bool hasInit = false;
    Vector2 recordedPosition = Vector2.zero;
    int flipLength = 1000;

    private void RecordRectPosition()
    {
        hasRecordPosition = true;
        recordedPosition = Mvi.Rect.anchoredPosition;
    }

    protected override void OnFinishAnimate()
    {
        if (hasRecordPosition)
        {
            Mvi.Rect.anchoredPosition = recordedPosition;
        }
        Mvi.GetGraphic()?.CrossFadeAlpha(1, 0, true);
        // Clearing the flag makes the next run record the position afresh.
        hasRecordPosition = false;
    }
}

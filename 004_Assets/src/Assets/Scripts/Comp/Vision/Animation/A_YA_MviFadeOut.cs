/*
 * Fades one vision item from fully opaque to invisible, mirroring the fade-in clip. Prepare claims
 * the item and shows its graphic at alpha 1. WaitAnimate waits Delay and fades to 0 over Duration.
 * End then releases the claim, snaps alpha to 0 and raises OnAnimateQuit.
 */
using System.Collections;
using UnityEngine;
using Vision.Module;

public class A_YA_MviFadeOut : YieldableAnimateClip
{
    Vision.Module.MonoVisionItem mvi;
    Vision.Module.MonoVisionItem Mvi
    {
        get
        {
            // The lookup is retried on every access while it returns nothing; no TargetType is set
            // here.
            if (!mvi)
            {
                mvi = VisionObjectEnumerator.GetMVI(ItemUid);
            }
            return mvi;
        }
    }

    public override bool isAnimating
    {
        get
        {
           return Mvi && Mvi.isAnimating;
        }
        set
        {
            if (Mvi) Mvi.isAnimating = value;
        }
    }

    public override void End()
    {
        
        if (Mvi)
        {
            if (Mvi?.currentManaged == this)
            {
                mvi.Prepare(null);
            }
            Mvi.GetGraphic()?.CrossFadeAlpha(0, 0, true);
        }
        isAnimating = false;
        if (OnAnimateQuit != null)
        {
            OnAnimateQuit();
        }
    }

    public override void Prepare()
    {
        if (Mvi && !Mvi.isAnimatePrepared)
        {
            Mvi.Prepare(this);
            Mvi.GetGraphic()?.CrossFadeAlpha(1, 0, true);
        }
    }

    public override void Reset()
    {
        // Reset puts the graphic back to full alpha and releases the slot without checking which
        // clip holds it.
        if (Mvi)
        {
            Mvi.GetGraphic()?.CrossFadeAlpha(1, 0, true);
            mvi.Prepare(null);
        }
    }

    public override IEnumerator WaitAnimate()
    {
        yield return new WaitForSeconds(Delay);
        if (Mvi)
        {
            Mvi.GetGraphic()?.CrossFadeAlpha(0, Duration, false);
        }

        yield return new WaitForSeconds(Duration);
        yield return new WaitForEndOfFrame();
        End();
    }

    public override bool CheckIfAnimateAvailable()
    {
        return Mvi && !Mvi.MarkAsDestroyed;
    }
}

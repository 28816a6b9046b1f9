/*
 * Plays a video item as an animation step. The first successful lookup sets Duration to the
 * video's length. WaitAnimate waits Delay, runs PlayVideo, waits Duration, then stops the player
 * through End. It brackets the run with audio-mixer marks while video capture is active.
 * MutipleYield runs several enumerators as separate coroutines and waits until all of them have
 * finished.
 */
using System;
using System.Collections;
using UnityEngine;

public class A_YA_Mvv_PlayVideoClip:YieldableAnimateClip
{
    MonoVisionVideo video;
    MonoVisionVideo Mvi
    {
        get
        {
            // While the item cannot be found, every access retries the lookup, sets Duration to 3
            // and logs an error.
            if (!video)
            {
                video = VisionObjectEnumerator.GetMVI(ItemUid) as MonoVisionVideo;
                if (video)
                {
                    Duration = video.GetVideoLength();
                }
                else
                {
                    Duration = 3;
                    Debug.LogError("Error Get Video Component. for " + ItemUid);
                }
            }
            return video;
        }
    }

    public override bool CheckIfAnimateAvailable()
    {
        return Mvi && !Mvi.MarkAsDestroyed;
    }

    public override void End()
    {
        Mvi?.StopPlayer();
        if (OnAnimateQuit != null)
        {
            OnAnimateQuit();
        }
    }

    public override void Prepare()
    {
        Mvi.StopPlayer();
        Mvi.ResetPlayer();
    }

    public override void Reset()
    {
        Prepare();
    }

    public override IEnumerator WaitAnimate()
    {

        if (VideoOutputConfig.isInVideoCapture)
        {
            VideoOutputConfig.AudioMixer.MarkBegain(Mvi);
        }

        isAnimating = true;
        yield return new WaitForSeconds(Delay);
        yield return Mvi.PlayVideo();
        yield return new WaitForSeconds(Duration);
        isAnimating = false;
        End();

        if (VideoOutputConfig.isInVideoCapture)
        {
            VideoOutputConfig.AudioMixer.MarkEnd(Mvi);
        }
    }
}

public class MutipleYield:IDisposable
{
    System.Collections.IEnumerator[] enums;
    System.Collections.IEnumerator[] yields;
    /// <summary>
    /// Counts the wrappers still running. Each SingleEnum decrements it once its enumerator ends,
    /// and WaitFinished loops until it reaches 0, so an empty array finishes at once.
    /// </summary>
    int quitCout;
    public MutipleYield(System.Collections.IEnumerator[] enumerators)
    {
        enums = enumerators;
        quitCout =  enums.Length;
    }

    public System.Collections.IEnumerator WaitFinished()
    {
        yields = new System.Collections.IEnumerator[enums.Length];
        for (int i = 0; i < enums.Length; i++)
        {
            yields[i] = CalraRio.Unity.CoroutineHelper.PushCoroutine(SingleEnum(enums[i]));
        }
        while (quitCout>0)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    System.Collections.IEnumerator SingleEnum(System.Collections.IEnumerator ie)
    {
        yield return ie;
        quitCout--;
    }

    /// <summary>
    /// WaitFinished creates yields, so Kill needs WaitFinished to have run first.
    /// </summary>
    internal void Kill()
    {
        for (int i = 0; i < enums.Length; i++)
        {
            CalraRio.Unity.CoroutineHelper.Kill(enums[i]);
        }

        for (int i = 0; i < yields.Length; i++)
        {
            CalraRio.Unity.CoroutineHelper.Kill(yields[i]);
        }
    }

    public void Dispose()
    {
        Kill();
    }
}

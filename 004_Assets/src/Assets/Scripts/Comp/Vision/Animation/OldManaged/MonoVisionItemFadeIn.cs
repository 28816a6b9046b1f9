/*
 * Fades a whole vision item in by giving it a temporary CanvasGroup, whose alpha scales every
 * graphic beneath it. PrepareAnimate waits for the item to resolve, then queues a job that adds
 * the CanvasGroup at alpha 0. StartAnimate starts AsyncFadeInItems and blocks until that coroutine
 * quits, then calls Finish. FinishAnimate stops the coroutine's loop, sets alpha 1 and destroys
 * the CanvasGroup. Each countdown wait polls every 20 ms within a 1000 ms budget.
 */
using CalraRio.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 整个对象淡入动画
/// 配置文本为[时效(s)|ReferenceID]
/// </summary>
[Obsolete("不再使用这个动画系统",true)]
public class MonoVisionItemFadeIn : VisionAnimationClipSample
{
    private enum objectType
    {
        Image,
        Text,
        Shape,
        Other,
        Null,
    }

    objectType type = objectType.Null;

    /// <summary>
    /// Returns a label picked by the type Item last recorded, or a lost-object label when the item
    /// cannot be found.
    /// </summary>
    public override string targetType
    {
        get
        {
            if (Item)
            {
                switch (type)
                {
                    case objectType.Image:
                        {
                            return "图像";
                        }
                    case objectType.Text:
                        {
                            return "文本";
                        }
                    case objectType.Shape:
                        {
                            return "图形";
                        }
                    case objectType.Other:
                        {
                            return base.targetType;
                        }
                    case objectType.Null:
                        {
                            return "空";
                        }
                    default:
                        {
                            return base.targetType;
                        }
                }
            }

            return "丢失对象";

        }
    }

    private Vision.Module.MonoVisionItem mvi;

    private Vision.Module.MonoVisionItem Item
    {
        get
        {
            if (!mvi)
            {
                mvi = VisionObjectEnumerator.GetMVI(referenceId);
            }
            if (!mvi)
            {
                return null;
            }

            // These checks are separate ifs, so when more than one matches, the last one sets
            // type.
            if (mvi is MonoVisionImage)
            {
                type = objectType.Image;
            }
            if (mvi is MonoVisionText)
            {
                type = objectType.Text;
            }
            if (mvi is MonoVisionSVG)
            {
                type = objectType.Shape;
            }
            return mvi;
        }
    }

    private CanvasGroup m_alpha;

    public override bool isAnimating
    {
        get
        {
            return Item.isAnimating;
        }
        set
        {
            Item.isAnimating = value;
        }
    }

    public float duration
    {
        get
        {
            return Duration;
        }
    }
    public MonoVisionItemFadeIn()
    {
       
        CoroutineHelper.PushJob(() =>
        {
            Debug.Log("Match Item :" + Item?.name + "#" + referenceId);
        });
        
    }

    private MonoVisionText Text
    {
        get { return Item as MonoVisionText; }
    }
    private MonoVisionImage Image
    {
        get { return Item as MonoVisionImage; }
    }
    private MonoVisionSVG Shape
    {
        get { return Item as MonoVisionSVG; }
    }
    public override string GetConfig()
    {
        return string.Format("{0}|{1}", duration, referenceId);
    }

    public override void SetConfig(string config)
    {
        string[] configs = config.Split('|');
        float result;
        // For example, "2.5|abc" gives Duration 2.5 and referenceId abc, and "x|abc" gives
        // Duration 1. A string without "|" makes configs[1] throw.
        if (!float.TryParse(configs?[0], out result))
        {
            result = 1;
        }
        Duration = result;
        referenceId = configs[1];
    }

    protected override void FinishAnimate()
    {
        bool jobFinish = false;
        // Clearing animating ends the loop in AsyncFadeInItems at its next frame.
        animating = false;
        CoroutineHelper.PushJobImmediately(() => 
        {
            try
            {
                m_alpha.alpha = 1;
                UnityEngine.Object.DestroyImmediate(m_alpha);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            jobFinish = true;
        });

        // Polls the job every 20 ms, up to 50 times, then logs the state flags if the job has
        // still not run.
        int countDown = 1000;
        while (!jobFinish&&countDown>0)
        {
            System.Threading.Thread.Sleep(20);
            countDown-= 20;
        }

        if (countDown <= 0)
        {
            Debug.LogErrorFormat("结束淡出动画的时候，超时,{0},{1},{2}",Prepared,isPlaying,Finished);
        }
    }

    protected override void PrepareAnimate()
    {
        int countDown = 1000;
        while (Item == null&&countDown>0)
        {
            System.Threading.Thread.Sleep(20);
            countDown -= 20;
        }

        // When the item never resolves, the clip is finished before the timeout is thrown, so
        // OnAnimateQuit still fires.
        if (countDown <= 0)
        {
            Finish();
            throw new StagePlayerTimeOutException("准备动画的时候timeout了");
        }


        bool jobFinished = false;
        CoroutineHelper.PushJob(() =>
        {
            // The CanvasGroup added here belongs to this clip and is removed again in
            // FinishAnimate.
            m_alpha = Item.gameObject.AddComponent<CanvasGroup>();
            m_alpha.alpha = 0;
            jobFinished = true;
        });


        countDown = 1000;
        while (!jobFinished&&countDown>0)
        {
            System.Threading.Thread.Sleep(20);
            countDown -= 20;
        }

        if (countDown <= 0)
        {
            Finish();
            throw new StagePlayerTimeOutException("等待初始化时候timeout了");
        }

    }

    bool  AsyncQuit = false;
    bool animating = false;
    protected override void StartAnimate()
    {
        AsyncQuit = false;
        animating = true;
        CoroutineHelper.PushCoroutine(AsyncFadeInItems());
        // Blocks the calling thread, polling every 20 ms, until AsyncFadeInItems sets AsyncQuit.
        while (!AsyncQuit)
        {
            System.Threading.Thread.Sleep(20);
        }
        Finish();
    }
    System.Collections.IEnumerator AsyncFadeInItems()
    {
        // A non-positive duration is replaced with 1, so the division below never divides by zero.
        if (duration <= 0)
        {
            Duration = 1f;
        }
        yield return new WaitForEndOfFrame();
        float startTime = Time.time;
        while (animating)
        {
            yield return new WaitForEndOfFrame();
            // Alpha follows elapsed time over duration. With duration 2, alpha is 0.25 after 0.5 s
            // and 1 from 2 s on, where the loop ends.
            float timeOffset = (Time.time - startTime) / duration;

            if (timeOffset < 1)
            {
                m_alpha.alpha = timeOffset;
            }
            else
            {
                m_alpha.alpha = 1;
                break;
            }
        }
        // animating is false here only when FinishAnimate cleared it mid-fade, and in that case
        // Finish is called from here too.
        if (animating == false)
        {
            Finish();
        }
        AsyncQuit = true;
    }
}

/*
 * Fades a set of UI graphics out under the older clip lifecycle. PrepareAnimate sets them opaque,
 * StartAnimate queues a fade to alpha 0 over duration and schedules Finish, and FinishAnimate sets
 * them transparent. Alpha changes go through CoroutineHelper.PushJob. Both config methods throw,
 * so the clip has no text config.
 */
using CalraRio.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图像对象淡出动画
/// 服务器配置无对照
/// </summary>
[Obsolete("不再使用这个动画系统",true)]
public class GraphicItemFadeOut : VisionAnimationClipSample
{
    public static GraphicItemFadeOut current;

    private Graphic[] m_Graphics;//父物件自身可能没有, 需要取子物件
    //动画播放时间
    public float duration = 1;

    private string animateName = "";

    public GraphicItemFadeOut(params Graphic[] graphics)
    {
        // Only the first graphic's name goes into the log label, and a null array gives an empty
        // name.
        animateName = string.Format("fade_Out *{0}", graphics?[0].name);
        m_Graphics = graphics;
    }

    protected override void FinishAnimate()
    {
        SetAlpha(0);
        Debug.Log("FOutished@" + animateName);
    }

    protected override void PrepareAnimate()
    {
        SetAlpha(1);
        Debug.Log("Prepared@" + animateName);
    }

    private void SetAlpha(float value)
    {
        CoroutineHelper.PushJob(() =>
        {
            for (int i = 0; i < m_Graphics.Length; i++)
            {
                m_Graphics[i].CrossFadeAlpha(value, 0.01f, true);
            }
        });
    }

    protected override void StartAnimate()
    {
        Debug.Log("Start@" + animateName);
        CoroutineHelper.PushJob(() =>
        {
            for (int i = 0; i < m_Graphics.Length; i++)
            {
                m_Graphics[i].CrossFadeAlpha(0, duration, false);
            }
        });
        // Finish is scheduled at duration + 0.5, for example 1.5 for the default duration of 1,
        // leaving a margin past the fade's length.
        CoroutineHelper.DoInLater(() =>
        {
            Finish();
        }, (duration + 0.5f));
    }

    public override void SetConfig(string config)
    {
        throw new NotSupportedException();
    }

    public override string GetConfig()
    {
        throw new NotSupportedException();
    }
}

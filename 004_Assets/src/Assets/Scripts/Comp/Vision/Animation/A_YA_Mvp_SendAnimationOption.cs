/*
 * Drives a 3D playable model through one AnimateOption. The config is a JSON array: the first
 * element is the option to play and an optional second element is a fallback state. Prepare, Reset
 * and End put the model into the fallback state, or into its default when the fallback has no
 * ParmName. WaitAnimate waits a frame, then waits on the controller's YieldWaitAnimate before
 * calling End.
 */
using System.Collections;
using com.unity.anim.expose;
using UnityEngine;

public class
    A_YA_Mvp_SendAnimationOption : YieldableAnimateClip,IAnimateDisplayNameProvider
{

    public A_YA_Mvp_SendAnimationOption()
    {
        TargetType = "3D模型";
    }

    public string DisplayName { get{ return TargetType + "-" +VisionHelper.Ellipsis(option.ParmName,10) + "<color=#09F>(SE)</color>";} }

    public AnimateOption option;

    public AnimateOption fallbackAnimate;
    protected override void setConfig(string cfg)
    {
        var v = LitJson.JsonMapper.ToObject<AnimateOption[]>(cfg);
        // An empty array throws here, so the config must hold at least one option.
        option = v[0];
        if (v.Length > 1)
        {
            fallbackAnimate = v[1];
        }
    }

    protected override string getConfig()
    {
        return VisionHelper.ToJson(new[] {option, fallbackAnimate});
    }

    MonoVisionPlayable m_target;
    MonoVisionPlayable target
    {
        get
        {
            if (!m_target)
            {
                m_target = VisionObjectEnumerator.GetMVI3D<MonoVisionPlayable>(ItemUid);
            }

            return m_target;
        }
    }

    public override bool CheckIfAnimateAvailable()
    {
        return true;
    }

    public override void End()
    {
        Reset();
        if (OnAnimateQuit != null)
        {
            OnAnimateQuit();
        }
    }

    public override void Prepare()
    {
        Reset();
    }

    public override void Reset()
    {
        if (!string.IsNullOrEmpty(fallbackAnimate.ParmName))
        {
            target?.Controller?.UpdateState(fallbackAnimate);
        }
        else
        {
            target?.Controller?.AnimateDefault();
        }
    }

    public override IEnumerator WaitAnimate()
    {
        yield return new WaitForEndOfFrame();
        // With no target or controller this yields null, which waits one frame before End runs.
        yield return target?.Controller?.YieldWaitAnimate(option,Duration);
        End();
    }
}

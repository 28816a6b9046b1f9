/*
 * Sends a list of animation states to a 3D playable model. The config is a single JSON
 * AnimateOptionState. Prepare and Reset return the model to its default animation. WaitAnimate
 * waits a frame, then passes each entry of state.Opts to the controller in array order.
 */
using System.Collections;
using com.unity.anim.expose;
using UnityEngine;

public class A_YA_Mvp_SendNewAnimateState : YieldableAnimateClip
{
    MonoVisionPlayable m_target;
    public AnimateOptionState state;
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




    protected override void setConfig(string cfg)
    {
        state = LitJson.JsonMapper.ToObject<AnimateOptionState>(cfg);
    }

    protected override string getConfig()
    {
        return VisionHelper.ToJson(state);
    }

    public override bool CheckIfAnimateAvailable()
    {
       return true;
    }

    public override void End()
    {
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
        target?.Controller?.AnimateDefault();
    }

    public override IEnumerator WaitAnimate()
    {
        yield return new WaitForEndOfFrame();
        // A null Opts list sends nothing, and a missing target or controller skips each call.
        if (state.Opts != null)
        {
            for (int j = 0; j < state.Opts.Length; j++)
            {
                target?.Controller?.UpdateState(state.Opts[j]);
            }
        }
    }
}

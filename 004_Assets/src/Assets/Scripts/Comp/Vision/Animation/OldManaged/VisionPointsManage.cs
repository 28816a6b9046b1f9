/*
 * VisionPointsManage keeps its step provider in a field that the base overrides set and read.
 * VisionPointsStepProvider answers false to every query, so it reports no steps and never allows
 * stepping or quitting.
 */
using System;
using UnityEngine;
[Obsolete("不再使用这个动画系统",true)]
public class VisionPointsManage : StagePlayerSample
{
    private IStepProvider m_StepController;

    protected override IStepProvider GetStepProvider()
    {
        return m_StepController;
    }

    protected override void SetStepProvider(IStepProvider value)
    {
        m_StepController = value;
    }
}

public class VisionPointsStepProvider : IStepProvider
{
    public bool AnyStep()
    {
        return false;
    }

    public bool CanQuit()
    {
        return false;
    }

    public bool StepBackward()
    {
        return false;
    }

    public bool StepForward()
    {
        return false;
    }
}

/*
 * Records, in unscaled time, until when a popup panel counts as still closing.
 */
using UnityEngine;

public static partial class VisionApp
{
    #region 弹出面板的关闭
    static float closeTime;

    /// <summary>
    /// 弹出面板（动画列表、取色器）关闭前调用：记下从现在起 seconds 秒内面板仍在关闭中，
    /// 以免关闭面板的这次点击落到面板下面的物体上。
    /// </summary>
    public static void ResetCloseTime(float seconds)
    {
        closeTime = Time.unscaledTime + seconds;
    }
    #endregion
}

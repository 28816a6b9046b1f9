// VisionApp 中 3D 场景环境一组的成员（地表、天空盒子的面板经由 VisionApp 取用的）。
using UnityEngine;

public static partial class VisionApp
{
    /// <summary>
    /// 离线：本机没有可用的网络连接，在线素材（地表、模型库的在线分类）无法获取
    /// </summary>
    public static bool Offline => Application.internetReachability == NetworkReachability.NotReachable;
}

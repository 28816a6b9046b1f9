using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 旧的时间轴通道（已由 TimelineHierarchy_Chanel 与 CESystem 的 TimelineGUI_* 取代，只有作废的 TimelineGUI 继承它）：
/// 通道的矩形、图标与名称
/// </summary>
public abstract class TimelineChannelSample : TimelineHierarchy_Chanel
{
    protected RectTransform rect;
    [SerializeField]
    protected Image Logo;
    [SerializeField]
    protected Text NameField;
}

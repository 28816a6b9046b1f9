using UnityEngine;

public class StrokeStyle
{
    /// <summary>
    /// 线条颜色
    /// </summary>
    public Color color { get; set; } = new Color(0.376f, 0.573f, 0.906f);

    /// <summary>
    /// 线条宽度
    /// </summary>
    public float Width { get; set; } = 10;

    /// <summary>
    /// 透明度
    /// </summary>
    public float Opacity { get; set; } = 1;

    /// <summary>
    /// 连接点样式
    /// </summary>
    public SvgStrokeLineJoin LineJoin { get; set; } = SvgStrokeLineJoin.miter;

    /// <summary>
    /// 填充颜色
    /// </summary>
    public Color fill { get; set; }
    /// <summary>
    /// 获取样式
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        // The fill hex is built by GetRGB, so the fill's alpha reaches SVG only through
        // fill-opacity.
        string _fill = string.Format("{0};;fill-opacity:{1};fill-rule:nonzero;", fill.GetRGB(), fill.a);

        // Opacity is clamped to 0..1. LineJoin is written by its enum name, so each member name
        // must be a valid SVG stroke-linejoin value.
        return string.Format("style = \"stroke:{0};;stroke-width:{1};stroke-opacity:{2};stroke-linejoin:{3};fill:{4};\"", color.GetRGB(), Width, Mathf.Clamp01(Opacity), LineJoin.ToString(), _fill);

    }

}

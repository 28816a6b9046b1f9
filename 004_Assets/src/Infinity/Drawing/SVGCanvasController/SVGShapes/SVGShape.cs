using UnityEngine;
/// <summary>
///    SVG 着重用作路径的绘图语言，包括椭圆、弧线、 矩形、多角星、有圆角的矩形.
/// </summary>
public abstract class SVGShape
{
    protected const int max = 8096;//图形大小

    /// <summary>
    /// 获取内容
    /// </summary>
    /// <returns></returns>
    protected abstract string GetBody();

    /// <summary>
    /// 图形版本
    /// </summary>
    public float version { get; set; } = 1.1f;

    /// <summary>
    /// 图形左上坐标X
    /// </summary>
    public float x { get; set; }

    /// <summary>
    /// 图形左上坐标Y
    /// </summary>
    public float y { get; set; }


    /// <summary>
    /// 图形的宽度
    /// </summary>
    public float width { get; set; } = 100;

    /// <summary>
    /// 图形的高度
    /// </summary>
    public float height { get; set; } = 100;

    /// <summary>
    /// 图形展示区域
    /// </summary>
    public Rect viewBox { get; set; } = new Rect(0, 0, 100, 100);

    /// <summary>
    /// 图形的命名空间
    /// </summary>
    public string xmlns { get; set; } = "http://www.w3.org/2000/svg";
    public string xmlns_link { get; set; } = "http://www.w3.org/1999/xlink";

    /// <summary>
    /// 图形样式
    /// </summary>
    public StrokeStyle Style { get; set; }

    /// <summary>
    /// 图形
    /// </summary>
    /// <param name="width">viewBox区域的宽度</param>
    /// <param name="height">viewBox区域的高度</param>
    public SVGShape(float width, float height, StrokeStyle strokeStyle)
    {
        // These assignments change only the parameters, so the width and height properties keep
        // their default of 100 percent. The clamp keeps the viewBox at least 1x1 even for zero or
        // negative sizes.
        width = Mathf.Clamp(width, 1f, float.PositiveInfinity);
        height = Mathf.Clamp(height, 1f, float.PositiveInfinity);
        viewBox = new Rect(0, 0, width, height);
        Style = strokeStyle;
    }
    /// <summary>
    /// 添加额外配置
    /// </summary>
    /// <param name="config"></param>
    public virtual void SetConfig(string config) { }
    /// <summary>
    /// 获取额外配置
    /// </summary>
    /// <returns></returns>
    public virtual string GetConfig() { return "_svgconfig"; }

    /// <summary>
    /// 获取宽度
    /// </summary>
    protected virtual float GetWidth()
    {
        // Shrinks the drawable area by the stroke width plus 2. Subclasses then translate by half
        // the stroke, so the centred stroke stays inside the viewBox. Example: viewBox 100 with
        // stroke 10 gives 88.
        return viewBox.width - Style.Width - 2;
    }


    /// <summary>
    /// 获取高度
    /// </summary>
    protected virtual float GetHeight()
    {
        return viewBox.height - Style.Width - 2;
    }


    /// <summary>
    /// 获取生成的样式
    /// </summary>
    public override string ToString()
    {
        // Float interpolation follows the thread culture. Switching to invariant culture keeps '.'
        // as the decimal separator (1.1, not 1,1). GetBody runs inside the try, so the subclasses'
        // string.Format calls get the same culture. The finally block restores the culture even if
        // GetBody throws.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        try
        {
        return
        $"<svg version=\"{version}\"" +
            $" x=\"{x}\"" +
            $" y=\"{y}\"" +
            $" width=\"{width}%\"" +//用百分比方式防止丢失不清晰
            $" height=\"{height}%\"" +//用百分比方式防止丢失不清晰
            $" viewBox=\"{viewBox.x} {viewBox.y} {viewBox.width} {viewBox.height}\"" +
            $" xmlns=\"{xmlns}\"" +
            $" xmlns:xlink=\"{xmlns_link}\"" +
            ">" +
            GetBody() +
            "</svg>";
        }
        finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
    }

    /// <summary>
    /// A null shape converts to false, which allows "if (shape)".
    /// </summary>
    public static implicit operator bool(SVGShape shape)
    {
        return (shape != null);
    }

}

/*
 * Property editor for the selected SVG shape. When shown, it takes the current selection, copies
 * its colors, alphas, stroke width and join type into the controls, and sets the stroke range;
 * when hidden, it drops the reference. Handlers write each edit back to the shape, and
 * LockeventChange stops the filling step from echoing back. The three control boxes set numbered
 * fields on the shape, and each mouse-button release redraws it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class SVGShapePropertiesPanel : EditorPanel<SVGShapePropertiesPanel>
{
    public ColorItem LineColor;
    public IN_NumberBox OutlineAlpha;
    public ColorItem FillColor;
    public IN_NumberBox FillAlpha;
    public IN_NumberBox StrokeSize;
    public IN_NumberBox Control_1;
    public IN_NumberBox Control_2;
    public IN_NumberBox Control_3;
    public Dropdown JoinLineType;

    public GameObject[] Controls;

    MonoVisionSVG SVG;
    /// <summary>
    /// True only while OnShowPanel fills the controls, so the guarded handlers ignore events raised
    /// by that filling.
    /// </summary>
    bool LockeventChange;
    protected override void Awake()
    {
        base.Awake();
        SubscribeEvent();
    }

    private void Update()
    {
        // Redraws on every left-button release anywhere while a shape is held.
        if (UserInputUtility.GetUp(0))
            SVG?.ReDraw();
    }

    private void OnDestroy()
    {
        UnSubscribeEvent();
    }

    private void UnSubscribeEvent()
    {
        LineColor.OnValueChanged.RemoveListener(LineColorChanged);
        OutlineAlpha.OnValueChanged.RemoveListener(LineColorAlphaChanged);
        FillColor.OnValueChanged.RemoveListener(FillColorChanged);
        FillAlpha.OnValueChanged.RemoveListener(FillColorAlphaChanged);
        // These listeners were added as lambdas, which cannot be removed by reference, so all
        // listeners on the three boxes are removed.
        Control_1.OnValueChanged.RemoveAllListeners();
        Control_2.OnValueChanged.RemoveAllListeners();
        Control_3.OnValueChanged.RemoveAllListeners();
        JoinLineType.onValueChanged.RemoveListener(OnJoinTypeChanged);
        OnVisibleChanged.RemoveListener(OnPanelVisibleChanged);
        StrokeSize.OnValueChanged.RemoveListener(LineSizeChanged);
    }

    private void SubscribeEvent()
    {
        StrokeSize.OnValueChanged.AddListener(LineSizeChanged);
        LineColor.OnValueChanged.AddListener(LineColorChanged);
        OutlineAlpha.OnValueChanged.AddListener(LineColorAlphaChanged);
        FillColor.OnValueChanged.AddListener(FillColorChanged);
        FillAlpha.OnValueChanged.AddListener(FillColorAlphaChanged);
        Control_1.OnValueChanged.AddListener((float value) => { SetSVGControl(1, value); });
        Control_2.OnValueChanged.AddListener((float value) => { SetSVGControl(2, value); });
        Control_3.OnValueChanged.AddListener((float value) => { SetSVGControl(3, value); });
        JoinLineType.onValueChanged.AddListener(OnJoinTypeChanged);
       
        OnVisibleChanged.AddListener(OnPanelVisibleChanged);
    }
    private void LineSizeChanged(float arg0)
    {
        SVG?.SetLineWidth(arg0);
    }

    private void OnPanelVisibleChanged(bool arg0)
    {
        if (arg0) OnShowPanel();
        else OnHidePanel();
    }

    private void OnHidePanel()
    {
        SVG = null;
    }

    private void OnShowPanel()
    {
        // The cast uses as, so a selection that is not an SVG leaves SVG null and the handlers do
        // nothing.
        SVG = VisionApp.Editor.Data.CurrentSelect as MonoVisionSVG;
        if (!SVG)
        {
            Debug.LogError("在没有选择到SVG的状态下打开了SVG属性面板");
            return;
        }
        LockeventChange = true;
        LineColor.Color = SVG.GetLineColor();
        OutlineAlpha.SetValue(SVG.GetLineAlpha(),false);
        FillColor.Color = SVG.GetFillColor();
        FillAlpha.SetValue(SVG.GetFillAlpha(), false);
        StrokeSize.SetValue(SVG.GetLineWidth(),false);
        var size = SVG.GetSize();
        // The upper stroke bound is a quarter of the larger side, kept within 20 to 150. For
        // example, 400 by 100 gives 100, 40 by 40 gives 10 raised to 20, and 1000 wide gives 250
        // cut to 150.
        float rangeMax = size.x > size.y ? size.x : size.y;
        rangeMax /= 4;
        rangeMax = Mathf.Clamp(rangeMax,20,150);
        StrokeSize.SetRange(0.1f, rangeMax);
        // Dropdown index 1 stands for round; every other join type, bevel and inherit included,
        // shows as index 0.
        switch (SVG.GetLineJoinType())
        {
            case SvgStrokeLineJoin.miter:
                JoinLineType.value = 0;
                break;
            case SvgStrokeLineJoin.round:
                JoinLineType.value = 1;
                break;
            case SvgStrokeLineJoin.bevel:
                JoinLineType.value = 0;
                break;
            case SvgStrokeLineJoin.inherit:
                JoinLineType.value = 0;
                break;
            default:
                JoinLineType.value = 0;
                break;
        }
        LockeventChange = false;
    }

    private void OnJoinTypeChanged(int arg0)
    {
        if (LockeventChange) return;
        // Index 1 sets round, and any other index sets miter.
        SVG?.SetJoinType(arg0 == 1 ?  SvgStrokeLineJoin.round : SvgStrokeLineJoin.miter);
    }

    private void SetSVGControl(int v, float value)
    {
        if (LockeventChange || !SVG) return;
        var shape = SVG.module.ToSVG(); // the shape's controls (control1..3) are kept in its config
        // The field named control plus the index is found by reflection. If the shape type has no
        // such field, GetField returns null and nothing is set, but the config is still rewritten
        // and the shape redrawn.
        shape.GetType().GetField("control" + v)?.SetValue(shape, value);
        SVG.module.Config = shape.GetConfig();
        SVG.ReDraw();
    }

    private void FillColorAlphaChanged(float arg0)
    {
        if (LockeventChange) return;
        SVG?.SetFillAlpha(arg0);
    }

    private void FillColorChanged(Color arg0)
    {
        if (LockeventChange) return;
        // The picker's own alpha is replaced by the alpha box value clamped to 0..1, so the fill
        // alpha always comes from that box.
        arg0.a = Mathf.Clamp01(FillAlpha.Value);
        SVG?.SetFillColor(arg0);
    }

    private void LineColorAlphaChanged(float arg0)
    {
        if (LockeventChange) return;
        Color c = LineColor.Color;
        c.a = arg0;
        // The new alpha is also written into the line color picker, not only into the shape.
        LineColor.Color = c;
        SVG?.SetLineAlpha(arg0);
    }

    private void LineColorChanged(Color arg0)
    {
        if (LockeventChange) return;
        arg0.a = Mathf.Clamp01(OutlineAlpha.Value);
        SVG?.SetLineColor(arg0);
    }
}

/*
 * Renders a VisionShape's SVG module into a RawImage on a canvas. SetShape, Clone, resizing and
 * ReDraw all reach Redraw, which serializes the module to SVG XML, rasterizes it at Shape.Size and
 * destroys the texture it drew before. Record sizes are 1000 times the RectTransform sizeDelta.
 * While lockSize is set and input 0 is held, FixedUpdate redraws at most every 0.2 seconds; on
 * release, UnlockSize redraws once more and closes the history entry. The style accessors edit
 * module.Style directly and do not redraw themselves.
 */
using com.unity.localize;
using System;
using Battlehub.Utils;
using UnityEngine;
using UnityEngine.UI;
using CalraRio.SVG;
using System.Linq.Expressions;
using Vision.Module;

public class MonoVisionSVG : MonoVisionCanvasItem
{
    public VisionShape Shape { get; set; }

    public SVGModule module
    {
        get
        {
            if (Shape == null)
            {
                return null;
            }
            return Shape.svgModule;
        }
    }

    private RawImage display;
    private float lockRedrawTime;
    private Texture drawnTexture;

    public RawImage RawImage
    {
        get
        {
            if (!(bool)(UnityEngine.Object)display)
            {
                display = base.GetComponent<RawImage>();
            }
            return display;
        }
    }

    private void Update()
    {
        if (UserInputUtility.GetUp(0) && lockSize)
        {
            UnlockSize();
        }
    }

    private void FixedUpdate()
    {
        if (lockSize && UserInputUtility.Get(0) && lockRedrawTime < Time.time)
        {
            // This throttles the redraws: one at Time.time 10.05 blocks the next until after
            // 10.25.
            lockRedrawTime = Time.time + 0.2f;
            // Shape.Size is updated first because Redraw rasterizes at Shape.Size.
            Shape.Size = GetSize();
            Redraw();
        }
    }

    private void UnlockSize()
    {
        lockSize = false;
        Shape.Size = GetSize();
        Redraw();
        EndRecord();
    }

    internal void ReDraw()
    {
        Redraw();
    }

    public void SetShape(VisionShape shape, bool syncLocation = true)
    {
        // The suffix is the current second mod 255 in hex; seconds run 0 to 59, so second 42 gives
        // "2A". Names are therefore not unique.
        base.name = shape.svgModule.Type + "_" + (DateTime.Now.Second % 255).ToString("X");
        Shape = shape;
        SetSize(shape.Size);
        Redraw();
        if (syncLocation)
        {
            ClassesHelperForLocalize.FromData(base.transform, shape.location);
        }
    }

    private void Redraw()
    {
        if (Shape == null)
        {
            Debug.LogWarningFormat("{0}的shape对象为空，无法渲染", base.name);
            return;
        }
        // The old texture is destroyed only when it differs from the new one, so a returned
        // texture that is reused is never destroyed while shown.
        Texture previousTexture = drawnTexture;
        drawnTexture = SvgUtil.DrawSVG(SvgUtil.ToSVGXML(Shape.svgModule), Shape.Size);
        RawImage.texture = drawnTexture;
        if (previousTexture != null && previousTexture != drawnTexture)
        {
            UnityEngine.Object.Destroy(previousTexture);
        }
    }

    public void SetSize(Vector2 value)
    {
        Rect.sizeDelta = value / 1000f;
    }

    public Vector2 GetSize()
    {
        return Rect.sizeDelta * 1000f;
    }

    public override MaskableGraphic GetGraphic()
    {
        return RawImage;
    }

    public override MonoVisionItem Clone()
    {
        MonoVisionSVG monoVisionSVG = global::UnityEngine.Object.Instantiate<MonoVisionSVG>(this, base.transform.parent);
        VisionShape visionShape = SerializeHelper.SerializeClone<VisionShape>(this.Shape);
        monoVisionSVG.Shape = visionShape;
        monoVisionSVG.Shape.GenerateUid("svg_shape_");
        // The clone gets a texture drawn from its own copied shape, which has a new uid from
        // GenerateUid.
        monoVisionSVG.Redraw();
        return monoVisionSVG;
    }

    public override void Flush()
    {
        Shape.HierarchyIndex = base.transform.GetSiblingIndex();
        Shape.Flush();
        // Position comes from the transform and size from GetSize, which reverses SetSize: a
        // sizeDelta of (0.5, 0.3) becomes (500, 300).
        Shape.location.ReadFromTransform(base.transform);
        Shape.Size = GetSize();
    }

    internal Color GetLineColor()
    {
        return module.Style.color;
    }

    internal Color GetFillColor()
    {
        return module.Style.fill;
    }

    internal float GetFillAlpha()
    {
        return module.Style.fill.a;
    }

    internal void SetLineWidth(float arg0)
    {
        module.Style.Width = arg0;
    }

    internal SvgStrokeLineJoin GetLineJoinType()
    {
        return module.Style.LineJoin;
    }

    internal float GetLineAlpha()
    {
        return module.Style.Opacity;
    }

    internal void SetJoinType(SvgStrokeLineJoin svgStrokeLineJoin)
    {
        module.Style.LineJoin = svgStrokeLineJoin;
    }

    internal void SetFillAlpha(float arg0)
    {
        // Color is a struct, so it is copied, its alpha changed, and then assigned back; changing
        // module.Style.fill.a in place would not compile.
        Color fill = module.Style.fill;
        fill.a = arg0;
        module.Style.fill = fill;
    }

    internal void SetFillColor(Color arg0)
    {
        module.Style.fill = arg0;
    }

    internal void SetLineAlpha(float c)
    {
        module.Style.Opacity = c;
    }

    internal void SetLineColor(Color arg0)
    {
        // Alpha is forced to 1 because line transparency is held separately in Opacity, which
        // GetLineAlpha and SetLineAlpha use.
        arg0.a = 1f;
        module.Style.color = arg0;
    }

    internal float GetLineWidth()
    {
        return module.Style.Width;
    }

    public override VirtualTransform GetObservationPoint()
    {
        return base.transform.GetComponentInParent<MonoVisionCanvas>().GetObservationPoint();
    }

    internal override void BeginRecord()
    {
        VisionApp.History.BeginRecord();
        VisionApp.History.BeginRecordValue(Rect, Strong.PropertyInfo((System.Linq.Expressions.Expression<Func<RectTransform, UnityEngine.Vector2>>)((RectTransform item) => item.sizeDelta), "monosvg_item_rect"));
        VisionApp.History.BeginRecordTransform(base.transform);
    }

    internal override void EndRecord()
    {
        // Mirrors BeginRecord with the same property and key, closing the value, the transform and
        // the record in reverse order of opening.
        VisionApp.History.EndRecordValue(Rect, Strong.PropertyInfo((System.Linq.Expressions.Expression<Func<RectTransform, UnityEngine.Vector2>>)((RectTransform item) => item.sizeDelta), "monosvg_item_rect"));
        VisionApp.History.EndRecordTransform(base.transform);
        VisionApp.History.EndRecord();
    }

    public override string GetUid()
    {
        return Shape.uid;
    }
}

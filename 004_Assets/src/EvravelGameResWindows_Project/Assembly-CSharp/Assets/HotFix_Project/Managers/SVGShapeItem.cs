/*
 * One draggable shape icon. SetSVG builds a shape module with a black outline and transparent fill
 * and renders it into the icon. Pressing the icon starts a drag preview and stores the item in a
 * static field shared by all items. On the next mouse-button release, an item's Update ends the
 * preview and creates a tenfold-scaled copy of that shape in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class SVGShapeItem : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Item whose drag is in progress. It is cleared after the drop so one release creates one
    /// shape.
    /// </summary>
    static SVGShapeItem singlec;
    [SerializeField]
    RawImage image;
    SVGModule Shape;
    private void Update()
    {
        if (singlec && UserInputUtility.GetUp(0))
        {
            DragDropDisplay.SetOff();
            singlec.OnDropSVG();
            singlec = null;
        }
    }
    private void OnDropSVG()
    {
        // The module is cloned before scaling so the icon's own shape stays icon-sized for later
        // drags; for example, 24 by 24 becomes 240 by 240.
        SVGModule _shape =  SerializeHelper.SerializeClone(Shape);
        _shape.Width *= 10;
        _shape.Height *= 10;
        VisionApp.Editor.CreateSVG(_shape);
    }
    internal void SetSVG(string shapeType)
    {
        name = shapeType;
        var p = GetSize(shapeType);
        SVGModule module = new SVGModule();
        module.Width = p.x;
        module.Height = p.y;
        module.Config = string.Empty;
        module.Style = new StrokeStyle()
        {
            color = Color.black,
            fill = new Color(0, 0, 0, 0),
            LineJoin = SvgStrokeLineJoin.round,
            Opacity = 1,
            Width = 1.5f
        };
        module.Type = shapeType;
        Shape = module;
        Texture2D texture = SvgUtil.DrawSVG(SvgUtil.ToSVGXML(Shape), (uint)p.x, (uint)p.y, default(Color), true);
        image.texture = texture;
        image.SetNativeSize();
    }

    private Vector2 GetSize(string shapeType)
    {
        if (shapeType.Equals("SvgShape_DoubleArrowHorizontal")) return new Vector2(24, 16);
        if (shapeType.Equals("SvgShape_DoubleArrowVertical"))  return new Vector2(16, 24);
        return new Vector2(24, 24);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        DragDropDisplay.SetOn(image.texture, 1);
        singlec = this;
    }
}

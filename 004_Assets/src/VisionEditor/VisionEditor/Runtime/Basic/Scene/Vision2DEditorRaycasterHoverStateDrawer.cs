/*
 * Draws a half-transparent rectangle over the editor item under the pointer, taken from
 * Vision2DEditorRaycaster.CastedItem. Each frame, Update hides it during preview, during video
 * capture or while the left mouse button is held, and otherwise shows it only for items that are
 * not already selected. The rectangle is reparented under the hovered item and fitted to it. It is
 * hidden by setting its alpha to zero, not by deactivating it.
 */
using UnityEngine;
using UnityEngine.UI;
using Vision.Editor;
using Vision.Module;

public class Vision2DEditorRaycasterHoverStateDrawer:MonoBehaviour
{
    /// <summary>
    /// Item the rectangle is currently attached to; cleared on hide, so hovering the same item
    /// again reattaches and re-shows it.
    /// </summary>
    private MonoVisionItem lastOperate;
    private bool m_IsShown;
    [SerializeField]
    private Image RectangleImage;

    MonoVisionItem CastedItem => Vision2DEditorRaycaster.CastedItem;

    void Start()
    {
        // Keeps the rectangle from catching raycasts, so it cannot become the hovered object
        // itself.
        RectangleImage.raycastTarget = false;
    }
    void Update()
    {
        if (!CanDrawoutline())
            {
            if (m_IsShown)
                HideRectangle();
            return;
            }
        if (UserInputUtility.Get(UserInputUtility.MouseButton.Left))
        {
            if (m_IsShown)
                HideRectangle();
            return;
        }
        if (CastedItem && !VisionApp.Editor.SelectedObjectsContainsObject(CastedItem))
        {
            UpdateRectangleImage();
        }
        else
        {
            HideRectangle();
        }

    }

    private bool CanDrawoutline()
    {
        if(EditorSystem.InPreviewing)
        {
            return false;
        }
        if(VideoOutputConfig.isInVideoCapture)
        {
            return false;
        }
        return true;
    }

    void HideRectangle()
    {
        m_IsShown = false;
        var col = RectangleImage.color;
        col.a = 0;
        RectangleImage.color = col;
        lastOperate = null;
    }
    void ShowRectangle()
    {
        m_IsShown = true;
        var col = RectangleImage.color;
        col.a = 0.5f;
        RectangleImage.color = col;
    }

    void UpdateRectangleImage()
    {
        // Canvases never get the hover outline.
        if (CastedItem is MonoVisionCanvas)
        {
            HideRectangle();
            return;
        }

        if(EditorSystem.InPreviewing)
        {
            return;
        }        
        // Reparents only when the hovered item changes, not on every frame.
        if (CastedItem == lastOperate)
        {
            return;
        }

        lastOperate = CastedItem;

        ShowRectangle();

        RectTransform rect = (RectangleImage.transform as RectTransform);
        RectangleImage.transform.SetParent(CastedItem.transform);

        rect.localPosition = Vector3.zero;
        rect.localEulerAngles = Vector3.zero;
        RectangleImage.transform.localScale = Vector3.one;
        // With position, rotation, scale and both offsets reset, the rectangle fills its anchor
        // area inside the hovered item.
        rect.offsetMax = rect.offsetMin = Vector2.zero;

    }
}

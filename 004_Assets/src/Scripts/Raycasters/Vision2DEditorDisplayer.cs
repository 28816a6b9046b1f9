/*
 * Draws a selection frame by placing RT on the selected item in world space and projecting its
 * four corner children onto four screen-space anchors. Each frame, Update reads the editor
 * selection. With multiple selection it uses the fake rectangle, and with a single selection it
 * uses the item's RectSize. Otherwise, or while the CameraView is easing, it hides the frame.
 * SYNCLOCATION does the projection and sets Drawable only when all four corners are in front of
 * the camera, and the frame's alpha follows Drawable. MouseStay and MouseIn test whether the mouse
 * lies inside the projected quad.
 */
using CalraRio.Unity.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vision;
using Vision.Editor;
using Vision.Module;

public class Vision2DEditorDisplayer : MonoBehaviour
{
    static Vision2DEditorDisplayer single;


    CanvasGroup Alpha;

    [SerializeField, Header("A1:世界空间点")]
    RectTransform RT;
    [SerializeField] RectTransform tL;
    [SerializeField] RectTransform tR;
    [SerializeField] RectTransform bL;
    [SerializeField] RectTransform bR;

    [SerializeField, Header("A2:屏幕空间锚点")]
    RectTransform stL;
    [SerializeField] RectTransform stR;
    [SerializeField] RectTransform sbL;
    [SerializeField] RectTransform sbR;


    [SerializeField, Header("A3")]
    Image textRewidth;

    /// <summary>
    /// False when no instance exists.
    /// </summary>
    public static bool MouseStay
    {
        get
        {
            if (!single) return false;
            return single.MouseIn;
        }
    }

    /// <summary>
    /// Last result of SYNCLOCATION; it keeps its old value while nothing is selected.
    /// </summary>
    public static bool Drawable { get; private set; }


    VisionEditorData Data => VisionEditorUtility.Editor.Data;


    void Awake()
    {
        single = this;
    }

    void Start()
    {
        Alpha = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        if (CameraView.Singleton && !CameraView.Singleton.Easing)
        {
            // Multiple selection is checked first, so it takes priority over CurrentSelect.
            if (Data.MultipleSelect)
            {
                Alpha.alpha = 1;
                // The text resize handle is shown only for a single MonoVisionText selection.
                textRewidth.CrossFadeAlpha(0, 0.15f, true);
                var rect = Data.MultipleSelectFakeRectangle;
                // The fake rectangle's size is scaled by 100, the same factor as non-canvas items
                // below.
                RT.sizeDelta = rect.sizeDelta * 100;
                RT.rotation = rect.rotation;
                RT.position = rect.position;
                //Sync To Screen point
                SYNCLOCATION();
                if (Drawable)
                {
                    Alpha.alpha = 1;
                }
                else
                {
                    Alpha.alpha = 0;
                }
            }
            else if (Data.CurrentSelect)
            {
                textRewidth.CrossFadeAlpha(Data.CurrentSelect is MonoVisionText ? 1 : 0, 0.15f, true);
                // Canvas items are scaled by 0.1 and others by 100; e.g. a RectSize of (2,1) gives
                // (200,100), or (0.2,0.1) for a MonoVisionCanvas.
                RT.sizeDelta = Data.CurrentSelect.RectSize * (Data.CurrentSelect is MonoVisionCanvas ? 0.1f : 100);
                RT.rotation = Data.CurrentSelect.transform.rotation;
                RT.position = Data.CurrentSelect.transform.position;

                //Sync To Screen point
                SYNCLOCATION();

                if (Drawable)
                {
                    Alpha.alpha = 1;
                }
                else
                {
                    Alpha.alpha = 0;
                }
            }
            else
            {
                Alpha.alpha = 0;
            }
        }
        else
        {
            Alpha.alpha = 0;
        }
    }
    /// <summary>
    /// True when all four projected corners are in front of the camera and strictly inside the
    /// screen.
    /// </summary>
    bool QuadIn => onScreenBoundes(stL.transform.position)
                && onScreenBoundes(stR.transform.position)
                && onScreenBoundes(sbL.transform.position)
                && onScreenBoundes(sbR.transform.position);
    /// <summary>
    /// Tests the mouse against each edge of the quad, walking tL to bL to bR to tR and back. For
    /// each edge, MonoHelper.isLeftBy gets the mouse offset from the edge start and the edge
    /// vector. All four edges must pass and Drawable must be true.
    /// </summary>
    public bool MouseIn => MonoHelper.isLeftBy(UserInputUtility.MousePositionv2 - (Vector2)stL.transform.position, sbL.transform.position - stL.transform.position)
                        && MonoHelper.isLeftBy(UserInputUtility.MousePositionv2 - (Vector2)stR.transform.position, stL.transform.position - stR.transform.position)
                        && MonoHelper.isLeftBy(UserInputUtility.MousePositionv2 - (Vector2)sbL.transform.position, sbR.transform.position - sbL.transform.position)
                        && MonoHelper.isLeftBy(UserInputUtility.MousePositionv2 - (Vector2)sbR.transform.position, stR.transform.position - sbR.transform.position)
                        && Drawable;

    bool onScreenBoundes(Vector3 point)
    {
        // WorldToScreenPoint gives a negative z for points behind the camera.
        if (point.z < 0) return false;
        return point.x > 0 && point.x < Screen.width &&
            point.y > 0 && point.y < Screen.height;
    }

    void SYNCLOCATION()
    {
        // Uses Camera.main, so the frame tracks whichever camera is tagged main.
        stL.transform.position = Camera.main.WorldToScreenPoint(tL.transform.position);
        stR.transform.position = Camera.main.WorldToScreenPoint(tR.transform.position);
        sbL.transform.position = Camera.main.WorldToScreenPoint(bL.transform.position);
        sbR.transform.position = Camera.main.WorldToScreenPoint(bR.transform.position);
        // A corner at z exactly 0 counts as not drawable.
        Drawable
            = stL.transform.position.z > 0
            && stR.transform.position.z > 0
            && sbL.transform.position.z > 0
            && sbR.transform.position.z > 0;
    }
}

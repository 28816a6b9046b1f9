/*
 * Keeps the main camera's viewport inset from the screen edges by a serialized pixel padding.
 * Start registers the instance and draws the rect. Update compares the screen size with the last
 * size recorded and raises OnResolutionChanged; its listener records the new size and redraws, so
 * the check stays quiet until the next change. A static property tells whether the mouse lies
 * inside the padded area.
 */
using UnityEngine;
using UnityEngine.Events;

public class SceneMainRectToCamera : MonoBehaviour
{
    private static SceneMainRectToCamera singleton;
    public UnityResolutionEvent OnResolutionChanged = new UnityResolutionEvent();
    /// <summary>
    /// 此处瞄定鼠标是否在范围内，只允许鼠标处于Camera Rect 时使用。否则鼠标位置不对应2d 的正确位置。这个用于3d 物体在鼠标点击时。
    /// </summary>
    public static bool PointerInScreenRect
    {
        get
        {
            // Found on demand; with no instance in the scene, the property returns true.
            if (!singleton)
            {
                singleton = FindObjectOfType<SceneMainRectToCamera>();
            }

            if (singleton)
            {
                RectOffset offest = singleton.Padding;
                Vector2 _pos = UserInputUtility.MousePositionv2;
                // Mouse coordinates are pixels with y counted from the bottom, so bottom padding
                // is compared against y and top padding against the height minus y.
                if (_pos.x < offest.left)
                {
                    return false;
                }
                if (_pos.x > Screen.width - offest.right)
                {
                    return false;
                }
                if (_pos.y < offest.bottom)
                {
                    return false;
                }
                if (_pos.y > Screen.height - offest.top)
                {
                    return false;
                }
            }
            return true;
        }
    }
    [SerializeField]
    internal RectOffset Padding;

    void Start()
    {
        singleton = this;
        OnResolutionChanged.AddListener(ResolutionChange);
        RedrawRect();
    }

    private void OnDestroy()
    {
        singleton = null;
    }

    /// <summary>
    /// Both start at 0, so the first Update raises the event once and records the real size.
    /// </summary>
    int lastWith, lastHeight;
    void Update()
    {
        if(lastWith!=Screen.width || lastHeight != Screen.height)
        {
            OnResolutionChanged?.Invoke(Screen.width, Screen.height);
        }
    }

    private void ResolutionChange(int wid,int hei)
    {
        lastWith = Screen.width;
        lastHeight = Screen.height;
        Debug.Log("Resolution changed");
        RedrawRect();
    }

    /// <summary>
    /// Pixel rect with y taken from the top padding, unlike the bottom-based viewport built below.
    /// </summary>
    public Rect GetRect()
    {
        return new Rect
        {
            x = Padding.left, y = Padding.top,
            width= Screen.width-Padding.left- Padding.right, height= Screen.height-Padding.top- Padding.bottom,
        };
    }
    private void RedrawRect()
    {
        Vector2 size = new Vector2(Screen.width, Screen.height);
        // Viewport values are fractions of the screen. For example, on 1920×1080 with left 300,
        // top 60 and no other padding, position is (0.156, 0) and size is (0.844, 0.944).
        Rect rect = new Rect
        {
            position = new Vector2
            {
                x = Padding.left / size.x,
                y = Padding.bottom / size.y
            },
            size = new Vector2
            {
                x = (size.x - Padding.left - Padding.right) / size.x,
                y = (size.y - Padding.top - Padding.bottom) / size.y
            }
        };

        // Padding larger than the screen would give negative or out-of-range values; each
        // component is clamped to 0 through 1 separately.
        rect.size = new Vector2(Mathf.Clamp01(rect.size.x), Mathf.Clamp01(rect.size.y));
        rect.position = new Vector2(Mathf.Clamp01(rect.position.x), Mathf.Clamp01(rect.position.y));


        // Camera.main is the first enabled camera tagged MainCamera, and it is the only one
        // resized.
        Camera.main.rect = rect;
    }
}


/// <summary>
/// Concrete subclass of the generic two-int event so it can be serialized and edited in the
/// Inspector.
/// </summary>
public class UnityResolutionEvent : UnityEvent<int, int> { }

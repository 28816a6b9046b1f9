/*
 * Wraps Unity input and derives per-frame mouse state: movement since the last update, left and
 * right clicks, double clicks, and single clicks confirmed once the double-click window has
 * passed. Run recomputes this state at most once per frame. The derived getters call Run, and its
 * first call creates a persistent object whose Update calls Run early each frame. The static
 * fields are shared, so Click, DoubleClick and SingleClick read in one frame agree.
 */
using UnityEngine;

/// <summary>
/// 编辑器使用的输入：修饰键、鼠标按键、单击/双击（按下后几乎没有移动就松开）、鼠标每帧的移动量。
/// 每帧的状态在该帧第一次读取时（或 Run 时）更新；第一次使用后由一个常驻对象每帧更新，以免漏掉按下的那一帧。
/// </summary>
public static class UserInputUtility
{
    public enum MouseButton
    {
        Left = 0,
        Right = 1,
        Middle = 2,
    }

    /// <summary>
    /// 按下到松开之间移动不超过此像素数才算单击
    /// </summary>
    const float ClickDistance = 5f;
    /// <summary>
    /// 两次单击相隔不超过此秒数算双击
    /// </summary>
    const float DoubleClickTime = 0.3f;

    /// <summary>
    /// Frame count of the last Run. It starts at -1 so the first call always updates.
    /// </summary>
    static int frame = -1;
    /// <summary>
    /// Mouse position at the last press of each of the three buttons, used to measure how far the
    /// mouse moved before release.
    /// </summary>
    static readonly Vector3[] downPositions = new Vector3[3];
    static Vector2 mouseSpeed;
    static bool click, rightClick, doubleClick, singleClick;
    /// <summary>
    /// Starts at negative infinity so the first click can never count as a double click.
    /// </summary>
    static float lastClickTime = float.NegativeInfinity;
    static bool waitingSingleClick;
    static Runner runner;

    /// <summary>
    /// 上一帧的鼠标位置（窗口重新获得焦点时由程序重置，以免算出一次大跳动）
    /// </summary>
    public static Vector3 LastFramePositin { get; set; }

    public static bool Ctrl => Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    public static bool Shift => Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    public static bool Alt => Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
    /// <summary>
    /// 按着任一修饰键（Ctrl、Shift、Alt）
    /// </summary>
    public static bool AnyCmd => Ctrl || Shift || Alt;
    public static bool Anykey => Input.anyKey;

    public static Vector3 MousePosition => Input.mousePosition;
    public static Vector2 MousePositionv2 => Input.mousePosition;

    /// <summary>
    /// 本帧鼠标移动的像素
    /// </summary>
    public static Vector2 MouseSpeed { get { Run(); return mouseSpeed; } }
    public static float MouseSpeedf => MouseSpeed.magnitude;

    /// <summary>
    /// 本帧左键单击（松开，且按下后几乎没有移动）
    /// </summary>
    public static bool Click { get { Run(); return click; } }
    /// <summary>
    /// 本帧右键单击
    /// </summary>
    public static bool RightClick { get { Run(); return rightClick; } }
    /// <summary>
    /// 本帧的单击与上一次单击构成双击
    /// </summary>
    public static bool DoubleClick { get { Run(); return doubleClick; } }
    /// <summary>
    /// 一次单击在双击时限内没有等到第二次单击（在时限到的那一帧）
    /// </summary>
    public static bool SingleClick { get { Run(); return singleClick; } }

    public static bool Get(int mouseButton) => Input.GetMouseButton(mouseButton);
    public static bool Get(MouseButton mouseButton) => Get((int)mouseButton);
    public static bool GetDown(int mouseButton) => Input.GetMouseButtonDown(mouseButton);
    public static bool GetDown(MouseButton mouseButton) => GetDown((int)mouseButton);
    public static bool GetDown(KeyCode key) => Input.GetKeyDown(key);
    public static bool GetUp(int mouseButton = 0) => Input.GetMouseButtonUp(mouseButton);
    public static bool GetUp(MouseButton mouseButton) => GetUp((int)mouseButton);

    public static float GetMouseWheel() => Input.GetAxis("Mouse ScrollWheel");
    public static float GetMouseX() => Input.GetAxis("Mouse X");
    public static float GetMouseY() => Input.GetAxis("Mouse Y");
    public static float GetHorizontal() => Input.GetAxis("Horizontal");
    public static float GetVertical() => Input.GetAxis("Vertical");

    /// <summary>
    /// 更新本帧的状态（每帧只做一次）
    /// </summary>
    public static void Run()
    {
        // Without this guard, a second read in the same frame would reset the mouse speed to zero
        // and recompute the clicks.
        if (frame == Time.frameCount)
            return;
        frame = Time.frameCount;
        // Unity's bool conversion is false after the Runner's object is destroyed, so the Runner
        // is recreated then.
        if (!runner)
        {
            var go = new GameObject("[UserInputUtility]");
            Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }

        Vector3 mouse = Input.mousePosition;
        // Movement is measured from the last Run. If Run was skipped for some frames, the value
        // covers all of them.
        mouseSpeed = mouse - LastFramePositin;
        LastFramePositin = mouse;

        for (int i = 0; i < downPositions.Length; i++)
            if (Input.GetMouseButtonDown(i))
                downPositions[i] = mouse;
        click = IsClick(0, mouse);
        rightClick = IsClick(1, mouse);

        float now = Time.unscaledTime;
        // Example: clicks at 1.0 s and 1.25 s are 0.25 s apart, which is within 0.3 s, so the
        // second one is a double click.
        doubleClick = click && now - lastClickTime <= DoubleClickTime;
        singleClick = false;
        if (click)
        {
            waitingSingleClick = !doubleClick;
            // After a double click the time resets, so a third quick click starts a new pair
            // instead of making another double click.
            lastClickTime = doubleClick ? float.NegativeInfinity : now;
        }
        else if (waitingSingleClick && now - lastClickTime > DoubleClickTime)
        {
            // Example: a click at 1.0 s with no second click reports SingleClick in the first
            // update after 1.3 s.
            waitingSingleClick = false;
            singleClick = true;
        }
    }

    static bool IsClick(int button, Vector3 mouse)
    {
        // A press and release more than 5 pixels apart counts as a drag, not a click.
        return Input.GetMouseButtonUp(button) && (mouse - downPositions[button]).magnitude <= ClickDistance;
    }

    /// <summary>
    /// With order -1000, this Update runs before scripts with the default order, so they read this
    /// frame's values.
    /// </summary>
    [DefaultExecutionOrder(-1000)]
    class Runner : MonoBehaviour
    {
        void Update()
        {
            Run();
        }
    }
}

/*
 * Moves, resizes, minimizes and drags the application window through User32 calls, keeping a
 * normal window rectangle in the static NorScreen. The static constructor records the screen
 * resolution and working-area height, takes the foreground window as UnityWindow, and defaults
 * NorScreen to a rectangle offset by one sixth of the screen and sized two thirds of the work
 * area. The full-size and normal-size methods apply the same window style and then place the
 * window over the work area or at NorScreen, and FullScreen tracks which was applied last.
 * RecordWindowState reads the live window back into NorScreen so a later NormalSizeWithoutFrame
 * restores it.
 */
using CalraRio.Win32;
using System.Drawing;
using System.Windows.Forms;
using UnityEngine;
using User32 = CalraRio.Win32.User32;

public class FlexibleUnityWindowHelper
{
    static System.Drawing.Rectangle NorScreen;


    public static readonly int ScreenWidth;
    public static readonly int ScreenHeight;
    public static readonly int WorkingAreaHeight;

    public static readonly Vector2Int WorkScreen;

    public static int X
    {
        get => NorScreen.X;
        set => NorScreen.X = value;
    }

    public static int Y
    {
        get => NorScreen.Y;
        set => NorScreen.Y = value;
    }

    public static int Width
    {
        get => NorScreen.Width;
        set => NorScreen.Width = value;
    }

    public static int Height
    {
        get => NorScreen.Height;
        set => NorScreen.Height = value;
    }

    public static bool FullScreen { get; private set; }

    static FlexibleUnityWindowHelper()
    {
        UnityWindow = new System.IntPtr(0);
        var cr = UnityEngine.Screen.currentResolution;
        ScreenWidth = cr.width;
        ScreenHeight = cr.height;
        WorkingAreaHeight = SystemInformation.WorkingArea.Height;
        WorkScreen = new Vector2Int(ScreenWidth, WorkingAreaHeight);
        // Captured once, when the class is first used, so UnityWindow is whichever window is in
        // the foreground at that moment.
        UnityWindow = User32.GetForegroundWindow();

        // E.g. a 1920x1080 screen with a 1040-high work area gives (320,180) and a 1280x693 size,
        // the division truncating 693.33.
        NorScreen = new System.Drawing.Rectangle(
            ScreenWidth / 6,
            ScreenHeight / 6,
            2 * WorkScreen.x / 3,
            2 * WorkScreen.y / 3
            );
    }

    /// <summary>
    /// Restores the default rectangle without moving the window; a later normal-size call applies
    /// it.
    /// </summary>
    public static void INIT()
    {
        NorScreen = new System.Drawing.Rectangle(
        ScreenWidth / 6,
        ScreenHeight / 6,
        2 * WorkScreen.x / 3,
        2 * WorkScreen.y / 3
        );
    }

    const int MOUSE_MOVE = 0xF012;

    public static System.IntPtr UnityWindow = System.IntPtr.Zero;

    public static void RealFullScreen()
    {
        UnityEngine.Screen.fullScreen = true;
    }

    public static void FullSizeWidthoutFrame()
    {
        FullSizeWidthoutFrame(UnityWindow);
    }

    public static void FullSizeWidthoutFrame(System.IntPtr Unity)
    {
        User32.ShowWindow(Unity, 1);
        FullScreen = true;
        User32.SetWindowLong(Unity, -16, 0x800000);
        // Covers the full screen width but only the working-area height, e.g. 1920x1040 at the
        // origin.
        User32.SetWindowPos(Unity, System.IntPtr.Zero, 0, 0, WorkScreen.x, WorkScreen.y, 0x40);
    }

    /// <summary>
    /// Replaces the stored rectangle and applies it at once.
    /// </summary>
    internal static void DrawScreen(Point location, Size size)
    {
        NorScreen = new System.Drawing.Rectangle(
            location,
            size
            );
        NormalSizeWithoutFrame();
    }

    public static void NormalSizeWithoutFrame()
    {
        NormalSizeWithoutFrame(UnityWindow);
    }

    public static void NormalSizeWithoutFrame(System.IntPtr Unity)
    {
        User32.ShowWindow(Unity, 1);
        FullScreen = false;

        User32.SetWindowLong(Unity, -16, 0x800000);
        User32.SetWindowPos(Unity, System.IntPtr.Zero, X, Y, Width, Height, 0x40);
    }

    public static void NormalSizeWithoutFrameIgnorePosition()
    {
        NormalSizeWithoutFrameIgnorePosition(UnityWindow);
    }

    /// <summary>
    /// Acts only when leaving full size; it reuses the stored Width and Height and passes 0,0 plus
    /// an extra flag instead of X and Y.
    /// </summary>
    public static void NormalSizeWithoutFrameIgnorePosition(System.IntPtr Unity)
    {
        if (!FullScreen)
            return;
        FullScreen = false;
        User32.SetWindowLong(Unity, -16, 0x800000);
        User32.SetWindowPos(Unity, System.IntPtr.Zero, 0, 0, Width, Height, 0x02 | 0x40);
    }

    /// <summary>
    /// Centres against the full screen height, e.g. 1280x693 on 1920x1080 lands at (320,193).
    /// </summary>
    internal static void Center()
    {
        NorScreen = new System.Drawing.Rectangle(
            (ScreenWidth - Width) / 2,
            (ScreenHeight - Height) / 2,
            Width,
            Height
            );
        NormalSizeWithoutFrame();
    }

    public static void RecordWindowState()
    {
        RecordWindowState(UnityWindow);
    }

    public static void RecordWindowState(System.IntPtr Unity)
    {
        // The call fills the four fields with edge coordinates, so Width and Height hold the right
        // and bottom edges until X and Y are subtracted; edges 100,50,900,650 give an 800x600
        // rectangle.
        User32.GetWindowRect(Unity, ref NorScreen);
        Width -= X;
        Height -= Y;
    }

    public static void Minisize()
    {
        Minisize(UnityWindow);
    }

    public static void Minisize(System.IntPtr Unity)
    {
        User32.ShowWindow(Unity, 2);
    }

    public static void DragWindow()
    {
        DragWindow(UnityWindow);
    }

    /// <summary>
    /// Releases mouse capture and sends MOUSE_MOVE so the system moves the window with the mouse;
    /// SendMessage waits for each message to be handled before the next is sent.
    /// </summary>
    public static void DragWindow(System.IntPtr Unity)
    {
        User32.ReleaseCapture();
        FullScreen = false;
        User32.SendMessage(Unity, 0x0112, MOUSE_MOVE, System.IntPtr.Zero);
        User32.SendMessage(Unity, 0x0202, 0, System.IntPtr.Zero);
    }

}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


/// <summary>
/// CursorState: Controll cursor state. It can be switched to busy, band, normal  state.
/// Because multiple objects can change the cursor at the same time, drivers are kept on stacks
/// and the driver on top decides the cursor style and state.
/// 
/// Other objects can register themselves with RegisterController(ICursorDriver driver) and
/// must call UnRegisterController when they stop driving the cursor.
/// </summary>
public class CustomCursor : MonoBehaviour, ICursorDriver
{
    private readonly string parameterName = "SerializeIndex";
    #region Data
    [SerializeField] CursorItem[] Styles;
    [SerializeField] Animator cursorAnimator;

    #endregion

    #region Property

    /// <summary>
    /// Styles is indexed by type + 1, so the lowest CursorType value, -1, sits in slot 0.
    /// </summary>
    CursorItem this[CursorType type] { get { return Styles[(int)type + 1]; } }

    public string DriverName { get { return "DefaultDriver"; } }

    public bool InControl { get { return Driver == null; } }
    CursorItem m_Cursor { get { return this[Current]; } }


    RectTransform rect
    {
        get
        {
            return cursorAnimator.transform as RectTransform;
        }
    }
    #endregion

    #region CursorType
    /// <summary>
    /// Seeded with a driver that is always in control, so the filter loops stop there and Peek does
    /// not hit an empty stack.
    /// </summary>
    static Stack<ICursorStateDriver> cursorStateDrivers = new Stack<ICursorStateDriver>(new defaultStateDriver[] { new defaultStateDriver() });
    class defaultStateDriver : ICursorStateDriver
    {
        public string StateDriverName { get { return "Default State driver"; } }
        public bool StateInControl { get { return true; } }
        public CursorState GetState() { return CursorState.Normal; }
    }


    static Stack<ICursorDriver> CursorDriverStack = new Stack<ICursorDriver>(new defaultCursorDriver[] { new defaultCursorDriver() });
    class defaultCursorDriver : ICursorDriver
    {
        public string DriverName { get { return "Default Style"; } }
        public bool InControl { get { return true; } }
        public CursorType GetCursor() { return CursorType.Normal; }
    }

    internal static CursorType Current
    {
        get
        {
            return Driver != null ? Driver.GetCursor() : CursorType.Normal;
        }
    }

    internal static CursorState CursorState
    {
        get
        {
            return Stateriver != null ? Stateriver.GetState() : CursorState.Normal;
        }
    }

    /// <summary>
    /// Cursor Driver used to switch image in style collection.
    /// <para>default: Normal</para>
    /// </summary>
    internal static ICursorDriver Driver
    {
        get
        {
            return CursorDriverStack.Peek();
        }
    }

    /// <summary>
    /// Cursor State driver.
    /// <para>default: Normal</para>
    /// </summary>
    internal static ICursorStateDriver Stateriver
    {
        get
        {
            return cursorStateDrivers?.Peek();
        }
    }
    #endregion

    #region UnityEvents

    private void Reset()
    {
        string[] names = Enum.GetNames(typeof(CursorType));
        Styles = new CursorItem[names.Length];
        // Assumes CursorType values run contiguously from -1. For example, four names give values
        // -1 to 2 in slots 0 to 3.
        for (int i = -1; i < Styles.Length - 1; i++)
        {
            CursorType type = (CursorType)i;
            Styles[i + 1] = new CursorItem()
            {
                type = type,
                Name = type.ToString()
            };
        }
    }

    void Update()
    {
        // Stale drivers are dropped before Current and CursorState are read this frame.
        FilterStyleDriver();
        // In Wait the system cursor is hidden and SetCursor is skipped.
        if (Current == CursorType.Wait)
        {
            Cursor.visible = false;
        }
        else
        {
            Cursor.visible = true;
            Cursor.SetCursor(m_Cursor.cursor, m_Cursor.hotspot, m_Cursor.cursorMode);
        }
        //Animator
        switch (CursorState)
        {
            case CursorState.Normal:
                cursorAnimator.SetFloat(parameterName, 0);
                break;
            case CursorState.Band:
                cursorAnimator.SetFloat(parameterName, 1);
                break;
            case CursorState.Busy:
                cursorAnimator.SetFloat(parameterName, 2);
                break;
            default:
                cursorAnimator.SetFloat(parameterName, 0);
                break;
        }

        if (rect != null)
            rect.anchoredPosition = Input.mousePosition - new Vector3((Screen.width / 2 - 9), Screen.height / 2 + 8);

    }


    void FilterStyleDriver()
    {
        // Pops every top driver that no longer claims control. The default driver always claims
        // it.
        while (!Driver.InControl)
        {
            CursorDriverStack.Pop();
        }

        while (!Stateriver.StateInControl)
        {
            cursorStateDrivers.Pop();
        }

        if (InControl)
        {
            UnityEngine.Debug.LogError(string.Format("{0}: cursor driver is null, this may cause some error.", DateTime.Now));
        }
    }

    public CursorType GetCursor()
    {
        return CursorType.Normal;
    }
    #endregion

    #region STATIC IMPLEMENTATION
    public static void Hide()
    {
        Cursor.visible = false;
    }

    public static void Show()
    {
        Cursor.visible = true;
    }

    public static void SetVisible()
    {
        CustomCursor.Show();
    }

    public static void SetInvisible()
    {
        CustomCursor.Hide();
    }

    /// <summary>
    /// Components implemented ICursorStateDriver interface
    /// </summary>
    /// <param name="driver"></param>
    public static void RegisterController(ICursorStateDriver driver)
    {
        // The most recent registration wins until it leaves control or is removed.
        cursorStateDrivers.Push(driver);
    }
    /// <summary>
    /// Components implemented ICursorDriver interface
    /// </summary>
    /// <param name="driver"></param>
    public static void RegisterController(ICursorDriver driver)
    {
        CursorDriverStack.Push(driver);
    }
    /// <summary>
    /// Removes the given cursor driver.
    /// 
    /// <para>Need UnReg if your object pushed a cursor driver.</para>
    /// </summary>
    /// <param name="driver"></param>
    /// <returns>whether the given driver was removed</returns>
    public static bool UnRegisterController(ICursorDriver driver)
    {
        // A list built from a stack runs from top to bottom.
        var items = new List<ICursorDriver>(CursorDriverStack);
        int index = items.IndexOf(driver);
        // The last element, the bottom default driver, is never removed.
        bool ret = index >= 0 && index < items.Count - 1;
        if (ret)
        {
            items.RemoveAt(index);
            // The Stack constructor pushes in list order, so reversing first restores the original
            // top. For example, [A,B,default] minus A becomes [default,B], and B ends up on top.
            items.Reverse();
            CursorDriverStack = new Stack<ICursorDriver>(items);
        }
        return ret;
    }
    #endregion
}

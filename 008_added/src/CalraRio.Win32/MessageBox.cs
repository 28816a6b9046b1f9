/*
 * Wraps the Win32 MessageBoxW dialog. The enum values for buttons, icons and results carry the
 * Win32 flag and ID numbers, with several aliases per value. ShowTopMost combines the chosen
 * buttons and icon with the topmost and set-foreground flags, shows a modal box with no owner
 * window, and casts the returned ID to DialogResult.
 */
using System;
using System.Runtime.InteropServices;

namespace CalraRio.Win32
{
    /// <summary>
    /// 按钮组合(MB_* 按钮类型与默认按钮)，同一组合有多种写法
    /// </summary>
    public enum DefaultButtons : uint
    {
        OK = 0x0,
        MB_OK = OK,
        /// <summary>一个按钮：确定</summary>
        Button1 = OK,
        YesNoCancel = 0x3,
        /// <summary>三个按钮：是、否、取消</summary>
        Buttons3 = YesNoCancel,
        YesNo = 0x4,
        YESNO = YesNo,
        /// <summary>两个按钮：是、否</summary>
        Button2 = YesNo,
        /// <summary>是、否，默认第二个按钮(否)</summary>
        NoButton2 = YesNo | 0x100,
        RetryCancle = 0x5,
    }

    /// <summary>
    /// 对话框图标(MB_ICON*)
    /// </summary>
    public enum DefaultICON : uint
    {
        Error = 0x10,
        MB_ICONERROR = Error,
        Question = 0x20,
        QUESTION = Question,
        MB_ICONWARNING = 0x30,
    }

    /// <summary>
    /// 对话框的结果(ID*)
    /// </summary>
    public enum DialogResult
    {
        OK = 1,
        Cancel = 2,
        Retry = 4,
        Yes = 6,
        YES = Yes,
        No = 7,
    }

    /// <summary>
    /// Win32 对话框
    /// </summary>
    public static class MessageBox
    {
        const uint MB_SETFOREGROUND = 0x10000;
        const uint MB_TOPMOST = 0x40000;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "MessageBoxW")]
        static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);

        /// <summary>
        /// 显示置顶的对话框，等待用户选择
        /// </summary>
        public static DialogResult ShowTopMost(string text, string caption = "", DefaultButtons buttons = default, DefaultICON icon = default)
        {
            // With the defaults (OK buttons and icon 0) a plain OK box appears. If the call fails
            // it returns 0, which matches no named DialogResult.
            return (DialogResult)MessageBoxW(IntPtr.Zero, text, caption, (uint)buttons | (uint)icon | MB_TOPMOST | MB_SETFOREGROUND);
        }
    }
}

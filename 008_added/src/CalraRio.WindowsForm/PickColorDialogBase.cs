/*
 * Copies the primary screen into a bitmap in the constructor, then shows it in a borderless,
 * topmost form with the same bounds, so the screen appears frozen. ShowAndBlock runs the form
 * modally. A mouse click reads the clicked pixel from the snapshot and closes the form; Escape
 * closes without picking. Dispose frees both the form and the bitmap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalraRio.WindowsForm
{
    /// <summary>
    /// 屏幕取色：铺满主屏的无边框窗口显示当前屏幕截图，点击处的像素即取得的颜色，Esc 取消（得 Color.Empty）
    /// </summary>
    public class PickColorDialogBase : IDisposable
    {
        readonly Form form;
        readonly Bitmap screen;
        Color picked = Color.Empty;

        public PickColorDialogBase()
        {
            var bounds = Screen.PrimaryScreen.Bounds;
            screen = new Bitmap(bounds.Width, bounds.Height);
            using (var g = Graphics.FromImage(screen))
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            form = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                Bounds = bounds,
                TopMost = true,
                ShowInTaskbar = false,
                BackgroundImage = screen,
                Cursor = Cursors.Cross,
                KeyPreview = true
            };
            form.MouseClick += (s, e) =>
            {
                // Click coordinates are client coordinates. They match bitmap pixels because the
                // form has no border and covers exactly the captured bounds.
                picked = screen.GetPixel(e.X, e.Y);
                form.Close();
            };
            form.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Escape)
                    form.Close();
            };
        }

        /// <summary>
        /// 显示取色窗口，直到点击或取消
        /// </summary>
        public Color ShowAndBlock()
        {
            form.ShowDialog();
            return picked;
        }

        public void Dispose()
        {
            form.Dispose();
            screen.Dispose();
        }
    }
}

/*
 * Reads the cursor position from the operating system in screen pixels and converts it into the
 * coordinate space of a given WPF visual. Callers get a point they can compare with that element's
 * layout, even during a drag, when WPF's own mouse position may not update.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Media;

namespace WPF.ObneTia.Controls.Utilities
{
    /// <summary>
    /// Mouse operations
    /// </summary>
    public class MouseUtilities
    {
        /// <summary>
        /// Get 2D mouse position
        /// </summary>
        /// <returns></returns>
        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point mouse;
            mouse = new Win32Point();
            // Fills the struct with screen coordinates. The call's success flag is ignored, so on
            // failure the point stays at (0,0).
            GetCursorPos(ref mouse);
            // PointFromScreen also applies the visual's transforms and DPI scaling. It needs
            // relativeTo to be connected to a presentation source, otherwise WPF throws
            // InvalidOperationException.
            return relativeTo.PointFromScreen(new Point(mouse.X, mouse.Y));
        }

        /// <summary>
        /// Recover Win32 mous position
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll")]
        static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        /// <summary>
        /// 2D Point with Win32 format
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point { public Int32 X; public Int32 Y; }
    }
}

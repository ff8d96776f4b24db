/*
 * Switches a WinForms form into borderless full-screen mode and back again. Maximize first copies
 * the form's window state, border style, TopMost flag and bounds into fields. It then removes the
 * border, maximizes the form and calls SetWindowPos to size it to the primary screen reported by
 * GetSystemMetrics. Restore writes the saved values back and clears the flag. While the form is
 * flagged as maximized, further Maximize calls do nothing, so the saved state is not overwritten
 * with full-screen values.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;



namespace GARMEREL.Lib
{

    public class SOLRITRAFormState
    {
        // Private variables to hold the state
        private FormWindowState _winState;
        private FormBorderStyle _brdStyle;
        private bool _topMost;
        private System.Drawing.Rectangle _bounds;
        /// <summary>
        /// Set by Maximize and cleared by Restore, this flag decides whether Maximize saves and
        /// applies the full-screen state.
        /// </summary>
        private bool _isMaximized = false;

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int which);
        [DllImport("user32.dll")]
        public static extern void
            SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter,
            int X, int Y, int width, int height, uint flags);
        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;
        private static IntPtr HWND_TOP = IntPtr.Zero;
        private const int SWP_SHOWWINDOW = 64; // 0x0040 

        private int ScreenX
        {
            get { return GetSystemMetrics(SM_CXSCREEN); }
        }

        private int ScreenY
        {
            get { return GetSystemMetrics(SM_CYSCREEN); }
        }

        private void SetWinFullScreen(IntPtr hwnd)
        {
            // The window is placed at (0,0) with the primary screen's width and height, and
            // HWND_TOP (zero) puts it at the top of the Z order.
            SetWindowPos(hwnd, HWND_TOP, 0, 0, ScreenX, ScreenY, SWP_SHOWWINDOW);
        }
        
        public void Maximize(Form targetForm)
        {
            if (!_isMaximized)
            {
                _isMaximized = true;
                // Save must run before the border and window state change, or Restore would bring
                // back the full-screen values.
                Save(targetForm);
                targetForm.FormBorderStyle = FormBorderStyle.None;
                targetForm.WindowState = FormWindowState.Maximized;
                SetWinFullScreen(targetForm.Handle);
            }
        }

        private void Save(Form targetForm)
        {
            _winState = targetForm.WindowState;
            _brdStyle = targetForm.FormBorderStyle;
            _topMost = targetForm.TopMost;
            _bounds = targetForm.Bounds;
        }

        // Restore the state
        public void Restore(Form targetForm)
        {
            // If Maximize has not run yet, the fields still hold their defaults, and those
            // defaults are what gets applied here.
            targetForm.WindowState = _winState;
            targetForm.FormBorderStyle = _brdStyle;
            targetForm.TopMost = _topMost;
            targetForm.Bounds = _bounds;
            _isMaximized = false;
        }
    }
}

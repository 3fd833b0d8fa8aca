/*
 * Wraps a raw window handle as an IWin32Window so MessageBox.Show can use it as the dialog's
 * owner.
 */
using System;
using System.Windows.Forms;
namespace CheckCotRunning
{
    public class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }
        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}

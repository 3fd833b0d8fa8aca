using System;
using System.Windows.Forms;

namespace CefSharp.MinimalExample.WinForms.Controls
{
    /// <summary>
    /// Control Extensions
    /// </summary>
    /// <remarks>
    /// Thanks to:
    /// http://stackoverflow.com/questions/2367718/automating-the-invokerequired-code-pattern
    /// </remarks>
    public static class ControlExtensions
    {
        /// <summary>
        /// Invokes the action on UI thread if required or directly executes it if in
        /// UI thread already.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="action">The action.</param>
        public static void InvokeOnUiThreadIfRequired(this Control control, Action action)
        {
            //We use BeginInvoke here to prevent the CEF CefSharpCallTask which is scheduled to run on the UI thread
            //from blocking whilst waiting for this to finish
            //In theory a timeout would be better on a task so we can guarantee execution

            if (control.Disposing || control.IsDisposed || !control.IsHandleCreated)
            {
                // The action is silently dropped here; BeginInvoke needs a live handle, and the
                // caller gets no signal that nothing ran.
                return;
            }
            else if (control.InvokeRequired)
            {
                // Returns at once, so the action may still be pending, and its exceptions surface
                // on the UI thread.
                control.BeginInvoke(action);
            }
            else
            {
                // Runs synchronously, unlike the queued path.
                action();
            }
        }
    }
}

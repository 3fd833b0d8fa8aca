/*
 * Warns that CaptureOnTouch is running when a process named TouchDR exists, showing the message
 * box over the first msiexec process that has a titled main window. If no such msiexec window
 * exists, no warning appears. Any exception is written to the console instead of ending the
 * program with an error.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace CheckCotRunning
{
    class Program
    {
        [STAThread]
        static void Main()
        {
            try
            {
                Process[] touchDrProcesses = Process.GetProcessesByName("TouchDR");
                if (touchDrProcesses.Length > 0)
                {
                    Process[] msiexecProcesses = Process.GetProcessesByName("msiexec");
                    foreach (Process msi in msiexecProcesses)
                    {
                        // msiexec processes without a window handle or title are skipped, since
                        // they cannot own the dialog.
                        if ((msi.MainWindowHandle != IntPtr.Zero) && (!String.IsNullOrEmpty(msi.MainWindowTitle)))
                        {
                            MessageBox.Show(new WindowWrapper(msi.MainWindowHandle),
                                "CaptureOnTouch is currently running. Exit CaptureOnTouch by right-clicking the CaptureOnTouch icon in " +
                                "the Windows taskbar notification area. If CaptureOnTouch remains running during installation, you " +
                                "must Sign Out of Windows after the installation completes for plug-in settings to take full effect.",
                                "WARNING", MessageBoxButtons.OK);
                            // Stop after the first match so the warning is shown only once.
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception = " + e.Message + " : " + e.StackTrace);
            }
        }
    }
}

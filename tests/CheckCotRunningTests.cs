/*
 * Runs the built CheckCotRunning.exe under Mono in a fresh data home. It must exit with code 0 and
 * print nothing, both when no process named TouchDR exists and when one is running.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class CheckCotRunningTests
    {
        [Fact]
        public void A1_without_TouchDR_ends_silently()
        {
            Assert.Equal("", Env.Run(Env.NewHome(), "CheckCotRunning.exe"));
        }

        [Fact]
        public void A2_with_TouchDR_running_and_no_installer_window_ends_silently()
        {
            string touchDR = Path.Combine(Env.NewHome(), "TouchDR");
            // A copy of sleep, named TouchDR, gives a real process under that name that lives 60
            // seconds, long enough for the check; the finally block kills it.
            File.Copy("/bin/sleep", touchDR);
            Process.Start("chmod", "+x " + touchDR).WaitForExit();
            using (Process running = Process.Start(touchDR, "60"))
            {
                try
                {
                    Assert.NotEmpty(Process.GetProcessesByName("TouchDR"));
                    Assert.Equal("", Env.Run(Env.NewHome(), "CheckCotRunning.exe"));
                }
                finally
                {
                    running.Kill();
                }
            }
        }
    }
}

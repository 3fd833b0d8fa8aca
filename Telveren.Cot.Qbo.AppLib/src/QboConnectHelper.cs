using System.Windows.Forms;

namespace Telveren.Cot.Qbo.AppLib
{
    /// <summary>
    /// Opens the upload window with the scanned files and returns when it is closed.
    /// </summary>
    public class QboConnectHelper
    {
        public void Execute(string[] scannedImages)
        {
            AppLogger.LogDebug("QboConnectHelper Execute() opening QboConnectCb", GetType());
            using (QboConnectCb qboConnectCb = new QboConnectCb())
            {
                qboConnectCb.SaveFiles(scannedImages);
                Application.Run(qboConnectCb);
            }
            AppLogger.LogDebug("QboConnectHelper Execute() QboConnectCb closed", GetType());
        }
    }
}

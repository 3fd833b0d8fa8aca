// Stand-in for the CefSharp WPF browser control: it keeps the address it is given, loads no page
// and runs no script.
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using CefSharp.Handler;

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : Control
    {
        public string Address { get; set; }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public RequestHandler RequestHandler { get; set; }

        public IDownloadHandler DownloadHandler { get; set; }

        public bool CanExecuteJavascriptInMainFrame { get { return false; } }

        public void Load(string url)
        {
            Address = url;
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "No browser engine is present (CefSharp stand-in)." });
        }

        public void ShowDevTools()
        {
        }

        public void CloseDevTools()
        {
        }
    }
}

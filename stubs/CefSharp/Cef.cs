// Stand-in for the CefSharp browser component, which no registry here serves and which needs
// Chromium. It holds only the members that this project calls, with plain behaviour: no page,
// no script engine and no network.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using CefSharp.WinForms;

namespace CefSharp
{
    public static class Cef
    {
        private static CefSettings m_settings;

        /// <summary>
        /// CefSharp gives the version of the bundled Chromium here; this stub returns fixed text.
        /// </summary>
        public static string ChromiumVersion { get { return "none (CefSharp stand-in, no browser engine)"; } }

        /// Keeps the settings; there is no engine to start.
        public static bool Initialize(CefSettings settings)
        {
            m_settings = settings;
            return true;
        }

        /// <summary>
        /// Here only the kept settings are dropped, whereas CefSharp's Cef.Shutdown shuts the
        /// browser engine down.
        /// </summary>
        public static void Shutdown()
        {
            m_settings = null;
        }
    }

    /// Numbered as CEF numbers its log severities.
    public enum LogSeverity
    {
        Default = 0,
        Verbose = 1,
        Info = 2,
        Warning = 3,
        Error = 4,
        Fatal = 5,
        Disable = 99
    }

    /// <summary>
    /// This holds only None, where CefSharp lists CEF's network and certificate error codes.
    /// </summary>
    public enum CefErrorCode
    {
        None = 0
    }

    public interface IWebBrowser
    {
    }

    public interface IBrowser
    {
    }

    public interface IFrame
    {
        string Name { get; }
        bool IsMain { get; }
    }

    public interface ISslInfo
    {
        int CertStatus { get; }
        X509Certificate2 X509Certificate { get; }
    }

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(bool allow);
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public class DownloadItem
    {
        public string SuggestedFileName { get; set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public object Result { get; set; }
        public string Message { get; set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public bool IsLoading { get; set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public IFrame Frame { get; set; }
    }
}

namespace CefSharp.Handler
{
    public class RequestHandler
    {
        /// Without an override a certificate error refuses the request.
        protected virtual bool OnCertificateError(IWebBrowser chromiumWebBrowser, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            callback.Dispose();
            return false;
        }
    }
}

namespace CefSharp.WinForms
{
    public class CefSettings
    {
        public bool IgnoreCertificateErrors { get; set; }
        public IDictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
        public bool PersistSessionCookies { get; set; }
        public bool PersistUserPreferences { get; set; }
        public string CachePath { get; set; }
        public bool WindowlessRenderingEnabled { get; set; }
        public string LogFile { get; set; }
        public LogSeverity LogSeverity { get; set; }
    }
}

/*
 * Hosts an embedded Chromium browser in a WPF user control that loads a server page and, once
 * loading ends, exchanges values with that page by evaluating script in it. The constructor takes
 * the browser from the grid, points it at plugin.jsp under the configured server URL, and wires a
 * loading-state handler, a certificate-error handler and a download handler. When a load finishes,
 * CheckDocument waits for the DOM, pushes the zoom and plugin version into the page, and reads the
 * launch type, user id and connection state. For a connected returning user it uploads each
 * pending file through UploadFile and writes the per-file results back into the page as JSON text.
 * The shared FilePaths.FilesUploaded flag then keeps later loads from uploading the same files
 * again.
 */
using CefSharp;
using CefSharp.Handler;
using CefSharp.Wpf;
using System;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Telveren.Cot.Qbo.AppLib
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Static, so it is shared by every instance of the control; each constructor that finds a
        /// child in the grid overwrites it.
        /// </summary>
        static ChromiumWebBrowser browser;

        /// <summary>
        /// Acts only when redirect is true. The error page name is appended directly to the
        /// configured server URL with no separator added, the same way plugin.jsp and cotqbo/ are
        /// built elsewhere in this class.
        /// </summary>
        void HandleError(ChromiumWebBrowser cwb, bool redirect)
        {
            // prefix from settings file
            string prefix = QboPluginSettings.GetServerUrl();

            if (redirect)
            {
                cwb.Load(prefix + "plugin-error.html");
            }
        }

        /// <summary>
        /// Raised when a load starts and again when it ends; only the end of a load (IsLoading
        /// false) does any work. Dev tools are shown or closed on every finished load, so the
        /// configured setting applies again after each navigation.
        /// </summary>
        private void Browser_OnLoadingStateChanged(Object sender, LoadingStateChangedEventArgs args)
        {
            AppLogger.LogInformation("UserControl1 OnLoadingStateChanged : args.IsLoading=" + args.IsLoading);
            
            // Window is fully loaded
            if (args.IsLoading == false)
            {
                ChromiumWebBrowser cwb = (ChromiumWebBrowser)sender;

                // enable embedded developer tools if configured
                if (QboPluginSettings.GetCefDebugConsole())
                {
                    AppLogger.LogDebug("UserControl1 OnLoadingStateChanged, enabling debug console", this.GetType());
                    cwb.ShowDevTools();
                }
                else
                {
                    AppLogger.LogDebug("UserControl1 OnLoadingStateChanged, closing any debug console", this.GetType());
                    cwb.CloseDevTools();
                }

                // If the main frame cannot run script, none of the page values can be read, so the
                // browser is sent to the error page instead of running CheckDocument.
                if (cwb.CanExecuteJavascriptInMainFrame)
                {
                    AppLogger.LogDebug("UserControl1 OnLoadingStateChanged calling CheckDocument", this.GetType());
                    CheckDocument(sender, args);
                }
                else
                {
                    AppLogger.LogError("UserControl1 OnLoadingStateChanged CanExecuteJavaScriptInMainFrame false (THIS SHOULD NOT HAVE HAPPENED!)", this.GetType());
                    // The redirect itself finishes a new load, which raises this handler again for
                    // the error page.
                    HandleError((ChromiumWebBrowser)sender, true);
                }
            }
        }

        /// <summary>
        /// Repeats the steps of the loading-state handler, but per frame: child frames are filtered
        /// out by IsMain, and a frame that cannot run script is only logged, with no redirect to
        /// the error page.
        /// </summary>
        void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs args)
        {
            AppLogger.LogDebug("UserControl1 Browser_FrameLoadEnd, args.Frame.Name=" + args.Frame.Name + ", args.Frame.IsMain=" + args.Frame.IsMain, this.GetType());
            
            //Wait for the MainFrame to finish loading
            if (args.Frame.IsMain)
            {
                ChromiumWebBrowser cwb = (ChromiumWebBrowser)sender;

                // enable embedded developer tools if configured
                if (QboPluginSettings.GetCefDebugConsole())
                {
                    AppLogger.LogDebug("UserControl1 Browser_FrameLoadEnd, enabling debug console", this.GetType());
                    cwb.ShowDevTools();
                }
                else
                {
                    AppLogger.LogDebug("UserControl1 Browser_FrameLoadEnd, closing any debug console", this.GetType());
                    cwb.CloseDevTools();
                }

                if (cwb.CanExecuteJavascriptInMainFrame)
                {
                    AppLogger.LogDebug("UserControl1 Browser_FrameLoadEnd calling CheckDocument", this.GetType());
                    CheckDocument(sender, args);
                }
                else
                {
                    AppLogger.LogError("UserControl1 Browser_FrameLoadEnd CanExecuteJavaScriptInMainFrame false (THIS SHOULD NOT HAVE HAPPENED!)", this.GetType());
                }
            }
        }

        /// <summary>
        /// Builds the control and configures the browser before it starts loading; the handlers are
        /// attached in the same constructor, right after the address is set.
        /// </summary>
        public UserControl1()
        {
            AppLogger.LogDebug("UserControl1() before InitializeComponent", this.GetType());
            InitializeComponent();
            AppLogger.LogDebug("UserControl1() after InitializeComponent", this.GetType());

            AppLogger.LogInformation("UserControl1() server Address= " + QboPluginSettings.GetServerUrl());

            // CefBrowserGrid is the named grid from the XAML; its first child is expected to be
            // the ChromiumWebBrowser.
            System.Windows.Controls.UIElementCollection elements = this.CefBrowserGrid.Children;

            AppLogger.LogDebug("UserControl1() browser grid children=" + elements, this.GetType());

            // BUG FIX, due to CefSharp 57 -> 62 upgrade!
            if (elements.Count > 0)
            {
                // The cast throws InvalidCastException if the first child of the grid is any other
                // element type.
                browser = (ChromiumWebBrowser)elements[0];
                AppLogger.LogDebug("UserControl1() using server URL " + QboPluginSettings.GetServerUrl() + " from config file");
                // Setting Address starts navigation to plugin.jsp, which is the page whose hidden
                // fields CheckDocument later reads and fills.
                browser.Address = QboPluginSettings.GetServerUrl() + "plugin.jsp";
            }


            // reading launchType and connected values set in plugin.jsp via JS variables on app side.
            browser.LoadingStateChanged += Browser_OnLoadingStateChanged;
            AppLogger.LogDebug("UserControl1() after setup of LoadingStateChanged", this.GetType());

            // handling for special cases of updating a QBO company file or
            // overwriting a QBO opening balance
            browser.RequestHandler = new MyRequestHandler();
            AppLogger.LogDebug("UserControl1() after setup of RequestHandler", this.GetType());

            // Lets file downloads started by the page go through DownloadHandler below.
            browser.DownloadHandler = new DownloadHandler();
            AppLogger.LogDebug("UserControl1() after setup of DownnloadHandler", this.GetType());

        }

        /// <summary>
        /// Sends one file to the server synchronously and always returns a filled CotJsonFile.
        /// Failures inside the try become an entry with result "error" rather than an exception, so
        /// one bad file does not stop the caller's loop over the remaining files.
        /// </summary>
        private CotJsonFile UploadFile(string userID, FilePath filePath)
        {
            AppLogger.LogInformation("UploadFile : fileName= " + filePath.FileName + ", strFilePath= " + filePath.StrFilePath, this.GetType());

            WebClient client = null;
            // These defaults remain in place unless the server answers "error" or an exception is
            // caught. A reply whose result is empty, or is neither "complete" nor "error",
            // therefore still yields a "complete" entry with an empty filename and status 200.
            CotJsonFile cotJsonResult = new CotJsonFile();
            cotJsonResult.result = "complete";
            cotJsonResult.filename = "";
            cotJsonResult.message = "";
            cotJsonResult.code = "";
            cotJsonResult.uploadresponsetext = "";
            cotJsonResult.uploadstatuscode = 200;

            try
            {
                client = new WebClient();

                // The endpoint is the configured server URL with "cotqbo/" appended.
                string serverAddress = QboPluginSettings.GetServerUrl() + "cotqbo/";
                
                client.Headers.Add("Content-Type", "application/pdf");
                // The file name and the user id travel as request headers, separately from the
                // file body.
                client.Headers.Add("Filename", filePath.FileName);

                client.Headers.Add("userid", userID);
                client.Headers.Add("mime_type", "application/pdf");
                
                AppLogger.LogDebug("UploadFile : Server URL: " + serverAddress, this.GetType());

                // Blocks until the server replies, then returns the raw response body as bytes.
                // The file is read from StrFilePath.
                byte[] response = client.UploadFile(serverAddress, "Post", filePath.StrFilePath);

                // The JSON response is UTF-8, so non-ASCII characters in the filename or message
                // are preserved.
                string json_decoded = Encoding.UTF8.GetString(response);

                AppLogger.LogDebug("UploadFile : json Response=" + json_decoded, this.GetType());

                dynamic data = new JavaScriptSerializer().DeserializeObject(json_decoded);
                // The deserialized object is a dictionary. A body that is not JSON or lacks the
                // "result" key throws, and the catch below makes that file an error entry.
                string result = (string)(data)["result"];

                AppLogger.LogDebug("UploadFile : result=" + result, this.GetType());

                if (!string.IsNullOrEmpty(result))
                {
                    // The comparison goes through ToLower, so "Complete" or "ERROR" also match;
                    // the launch-type and connected checks in CheckDocument are exact by contrast.
                    if (result.ToLower().Equals("complete"))
                    {
                        cotJsonResult.filename = (string)(data)["filename"];
                        AppLogger.LogInformation("UploadFile : success case, filename=" + cotJsonResult.filename);
                    }
                    else if (result.ToLower().Equals("error"))
                    {
                        cotJsonResult.result = "error";
                        cotJsonResult.code = (string)(data)["error_code"];
                        cotJsonResult.message = (string)(data)["message"];
                        AppLogger.LogInformation("UploadFile : error case, code=" + cotJsonResult.code + ", message=" + cotJsonResult.message);
                        
                    }
                }

            }
            catch (WebException ex)
            {
                // log error but move on
                
                AppLogger.LogInformation("UploadFile : Failed to upload COT scanned image for " + filePath.FileName + ", cause: " + ex.ToString(), this.GetType());
                cotJsonResult.result = "error";

                // ProtocolError means the server answered with a non-success HTTP status, so
                // ex.Response carries the code and the description. For example, a 500 reply sets
                // uploadstatuscode to 500 and the text to its status description, or to the
                // exception message when that description is blank.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var httpStatusCode = ((HttpWebResponse)ex.Response).StatusCode;
                    var statusDesc = ((HttpWebResponse)ex.Response).StatusDescription;

                    AppLogger.LogInformation("UploadFile : httpStatusCode=" + httpStatusCode.ToString() + ", statusDesc=" + statusDesc);
                    cotJsonResult.uploadstatuscode = (int)httpStatusCode;
                    if (!String.IsNullOrEmpty(statusDesc))
                    {
                        cotJsonResult.uploadresponsetext = statusDesc;
                    }
                    else
                    {
                        cotJsonResult.uploadresponsetext = ex.Message;
                    }
                }
                else
                {
                    // Failures of this kind return no HTTP response, so the numeric
                    // WebExceptionStatus value is stored in place of an HTTP code.
                    cotJsonResult.uploadstatuscode = (int)ex.Status;
                    cotJsonResult.uploadresponsetext = ex.Message;
                }
            }
            catch (Exception ex)
            {
                // Reached for failures after the transfer, such as a body that is not JSON or a
                // missing key. The status code stays at its default of 200 while the result
                // becomes "error".
                AppLogger.LogInformation("UploadFile : Failed to read the server's response for " + filePath.FileName + ", cause: " + ex.ToString(), this.GetType());
                cotJsonResult.result = "error";
                cotJsonResult.uploadresponsetext = ex.Message;
            }
            finally
            {

                // The client is null only if the WebClient constructor itself threw.
                if (client != null)
                {
                    client.Dispose();
                }
            }

            return cotJsonResult;
        }

        /// <summary>
        /// An async void method called from the browser event handlers. Its steps are awaited one
        /// after another, and any exception is caught at the end and only logged. A failure part
        /// way therefore leaves the page without results and leaves FilesUploaded false.
        /// </summary>
        private async void CheckDocument(object sender, EventArgs e)
        {
            AppLogger.LogInformation("UserControl1 CheckDocument BEGIN");

            AppLogger.LogDebug("Entering...", this.GetType());
            string userID = "";
            string launchType = "";
            string connected = "";
            string strJs = "";
            JavascriptResponse response = null;

            ChromiumWebBrowser cwb = (ChromiumWebBrowser)sender;

            bool domLoaded = false;

            try
            {

                // DON'T ASSUME that window/document are loaded. Sometimes it takes more time
                // and our query fails the first time !
                for (int i = 0; i < 5; i++)
                {
                    strJs = "document.getElementById('_launchType');";
                    response = await cwb.EvaluateScriptAsync(strJs);
                    AppLogger.LogDebug(string.Format("CheckDocument() launchType query via JS : response.Success={0} response.Result={1} response.Message={2}",
                        response.Success, response.Result, response.Message), this.GetType());

                    if (response.Success)
                    {
                        AppLogger.LogInformation("CheckDocument() success launchType query", this.GetType());
                        domLoaded = true;
                        break;  // document already loaded
                    }
                    else
                    {
                        AppLogger.LogDebug("CheckDocument() error launchType query, cause=" + response.Message, this.GetType());
                    }
                    System.Threading.Thread.Sleep(500);  // go to sleep wait 1/2 second
                }

                // some kind of error, just exit
                if (!domLoaded)
                {
                    // response here holds the result of the last failed try.
                    AppLogger.LogError("CheckDocument() failed to retrieve info from page, cause=" + response.Message, this.GetType());
                    HandleError(cwb, true);
                    return;
                }

                // zoom default value from configuration
                int zoom = QboPluginSettings.GetZoom();
                AppLogger.LogDebug(string.Format("CheckDocument() configured zoom value : {0}", zoom));
                // The configured percentage is written into the body style, so for example a zoom
                // of 125 produces document.body.style.zoom='125%'.
                strJs = "document.body.style.zoom='" + zoom + "%';";
                response = await cwb.EvaluateScriptAsync(strJs);
                if (response.Success)
                {
                    AppLogger.LogInformation(string.Format("CheckDocument() success setting zoom to {0}", zoom), this.GetType());
                }
                else
                {
                    AppLogger.LogDebug(string.Format("CheckDocument() error setting zoom to {0} via JS, cause=", zoom) + response.Message, this.GetType());
                }

                // submit plugin version to JSP as well
                System.Version pluginVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                string stringVersion = string.Format("{0}.{1}.{2}.{3}", pluginVersion.Major, pluginVersion.Minor, pluginVersion.Build, pluginVersion.Revision.ToString("000"));
                strJs = "document.getElementById('pluginVersion').value='" + stringVersion + "';";
                response = await cwb.EvaluateScriptAsync(strJs);
                if (response.Success)
                {
                    AppLogger.LogInformation("CheckDocument() success setting pluginVersion to " + stringVersion, this.GetType());
                }
                else
                {
                    AppLogger.LogDebug("CheckDocument() error setting pluginVersion to " + stringVersion + " via JS, cause=" + response.Message, this.GetType());
                }

                strJs = "document.getElementById('_launchType').value;";
                response = await cwb.EvaluateScriptAsync(strJs);
                AppLogger.LogDebug(string.Format("CheckDocument() launchType value via JS : response.Success={0} response.Result={1} response.Message={2}",
                        response.Success, response.Result, response.Message), this.GetType());
                // launchType stays empty when the read fails or the value is null, and an empty
                // value fails the upload condition further down.
                if (response.Success && response.Result != null)
                {
                    launchType = response.Result.ToString();
                    AppLogger.LogInformation("CheckDocument() success launchType value=" + launchType, this.GetType());
                }
                else
                {
                    AppLogger.LogDebug("CheckDocument() error reading launchType via JS, cause=" + response.Message, this.GetType());
                }

                strJs = "document.getElementById('userID').value;";
                response = await cwb.EvaluateScriptAsync(strJs);
                if (response.Success && response.Result != null)
                {
                    userID = response.Result.ToString();
                    AppLogger.LogInformation("CheckDocument() success reading userID via JS", this.GetType());
                }
                else
                {
                    AppLogger.LogInformation("CheckDocument() error reading userID via JS, cause=" + response.Message, this.GetType());
                }


                strJs = "document.getElementById('connected').value;";
                response = await cwb.EvaluateScriptAsync(strJs);
                if (response.Success && response.Result != null)
                {
                    connected = response.Result.ToString();
                    AppLogger.LogInformation("CheckDocument() success reading connected via JS, value=" + connected, this.GetType());
                }
                else
                {
                    AppLogger.LogInformation("CheckDocument() error reading connected via JS, cause=" + response.Message, this.GetType());
                }
                
                AppLogger.LogInformation("CheckDocument() launchType: " + launchType + " connected: " + connected, this.GetType());

                // sanity check - only proceed under certain conditions
                if ( "return_user".Equals(launchType) && "true".Equals(connected) && ! FilePaths.FilesUploaded )
                {
                    FilePath[] filePaths = FilePaths.Files;

                    // Logs an empty length when filePaths is null.
                    AppLogger.LogDebug("CheckDocument() filePaths length=" + filePaths?.Length, this.GetType());

                    // When there are no files to upload, the page is left as it is and the
                    // uploaded flag is not set.
                    if (filePaths != null)
                    {

                        strJs = "$('#pluginUploadInProgress').show();";
                        response = await cwb.EvaluateScriptAsync(strJs);
                        if (response.Success)
                        {
                            AppLogger.LogInformation("CheckDocument() success show alert popup", this.GetType());
                        }
                        else
                        {
                            AppLogger.LogInformation("CheckDocument() error show alert popup, cause=" + response.Message, this.GetType());
                        }

                        // Uploads run one at a time, and each returns a non-null entry, so index i
                        // of this array matches index i of filePaths.
                        CotJsonFile[] jsonFilesArray = new CotJsonFile[filePaths.Length];

                        // upload each one and convert into a JSON response
                        for (int i = 0; i < filePaths.Length; i++)
                        {
                            // Each UploadFile call blocks until its server reply arrives, so the
                            // progress popup stays visible for the whole batch.
                            CotJsonFile cotUploadFile = this.UploadFile(userID, filePaths[i]);
                            jsonFilesArray[i] = cotUploadFile;
                        }
                        AppLogger.LogDebug("CheckDocument() after for-loop", this.GetType());

                        // convert json_files into JSON array
                        string cotFilesJson = new JavaScriptSerializer().Serialize(jsonFilesArray);
                        AppLogger.LogInformation("CheckDocument() cotFilesJson=" + cotFilesJson, this.GetType());

                        // and convert it into a script string literal we can use in our result
                        strJs = "document.getElementById('cotFiles').value = " + new JavaScriptSerializer().Serialize(cotFilesJson) + ";";
                        response = await cwb.EvaluateScriptAsync(strJs);
                        if (response.Success)
                        {
                            AppLogger.LogInformation("CheckDocument() success setting cotFiles via JS", this.GetType());
                        }
                        else
                        {
                            AppLogger.LogInformation("CheckDocument() error setting cotFiles via JS, cause=" + response.Message, this.GetType());
                        }

                        AppLogger.LogDebug("CheckDocument() hide upload in progress alert");
                        strJs = "$('#pluginUploadInProgress').hide();";
                        response = await cwb.EvaluateScriptAsync(strJs);
                        if (response.Success)
                        {
                            AppLogger.LogInformation("CheckDocument() success hide alert popup", this.GetType());
                        }
                        else
                        {
                            AppLogger.LogInformation("CheckDocument() error hide alert popup, cause=" + response.Message, this.GetType());
                        }
                        // mark as uploaded so if we come back here again and again we know
                        // we're done.
                        FilePaths.FilesUploaded = true;
                        // The flag is set before cotFilesComplete is written. An exception raised
                        // before that point leaves the flag false, so a later load would upload
                        // every file again.
                        strJs = "document.getElementById('cotFilesComplete').value = 'true';";
                        response = await cwb.EvaluateScriptAsync(strJs);
                        if (response.Success)
                        {
                            AppLogger.LogInformation("CheckDocument() success setting cotFilesComplete via JS", this.GetType());
                        }
                        else
                        {
                            AppLogger.LogInformation("CheckDocument() error setting cotFilesComplete via JS, cause=" + response.Message, this.GetType());
                        }


                    }
                }

            }
            catch (Exception ex)
            {
                AppLogger.LogInformation("CheckDocument() Exception = " + ex.Message + " : " + ex.StackTrace);
            }

        }
    }

    /// <summary>
    /// One entry per uploaded file, serialized into the page's cotFiles field. The lowercase
    /// property names are emitted unchanged as the JSON keys.
    /// </summary>
    public class CotJsonFile
    {
        public string result { get; set; }
        public string code { get; set; }
        public string message { get; set; }
        public string filename { get; set; }
        public int uploadstatuscode { get; set; }
        public string uploadresponsetext { get; set; }
    }

    /// <summary>
    /// Derives from CefSharp's default RequestHandler and changes only how certificate errors are
    /// handled.
    /// </summary>
    public class MyRequestHandler : RequestHandler
    {

        /// <summary>
        /// Shows a modal Yes/No box with the error code and the certificate details. Yes continues
        /// loading with that certificate, and any other answer cancels the request. The using block
        /// disposes the callback once the answer has been passed on.
        /// </summary>
        protected override bool OnCertificateError(IWebBrowser chromiumWebBrowser, CefSharp.IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            // custom certificate handling, through user input
            AppLogger.LogInformation("Inside CefSharp MyRequestHandler OnCertificateError", this.GetType());
            AppLogger.LogInformation("requestUrl=" + requestUrl, this.GetType());
            AppLogger.LogInformation("errorCode=" + errorCode, this.GetType());
            AppLogger.LogInformation("sslInfo=" + sslInfo.CertStatus + " " + sslInfo.X509Certificate.Subject + " " + sslInfo.X509Certificate.Issuer, this.GetType());

            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    if (System.Windows.Forms.MessageBox.Show("[Certificate Error: " + errorCode + "]\r\n\r\n" +
                        "Certificate Status: " + sslInfo.CertStatus + "\r\n" +
                        "Subject: " + sslInfo.X509Certificate.Subject + "\r\n" +
                        "Issuer: " + sslInfo.X509Certificate.Issuer + "\r\n\r\n" +
                        "Do you wish to continue?", "Warning", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly) == System.Windows.Forms.DialogResult.Yes)
                    {
                        callback.Continue(true);
                        //return true causes OnBeforeBrowse to be fired
                        return true;
                    }

                    callback.Continue(false);
                    return false;
                }
            }
            else
            {
                callback.Continue(false);
                return false;
            }
        }
    }

    /// <summary>
    /// Attached in the UserControl1 constructor to handle downloads started from the page.
    /// </summary>
    public class DownloadHandler : IDownloadHandler
    {
        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, CefSharp.IBrowser browser, CefSharp.DownloadItem downloadItem, CefSharp.IBeforeDownloadCallback callback)
        {
            
            AppLogger.LogDebug("Inside CefSharp DownaloadHandler onBeforeDownload", this.GetType());
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    // The second argument asks CEF to show a save dialog, so the user picks where
                    // the file goes, starting from the suggested file name.
                    callback.Continue(downloadItem.SuggestedFileName, true);
                }
            }
        }

        /// <summary>
        /// Progress updates are only logged, never tracked.
        /// </summary>
        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, CefSharp.IBrowser browser, CefSharp.DownloadItem downloadItem, CefSharp.IDownloadItemCallback callback)
        {
            AppLogger.LogDebug("Inside CefSharp DownaloadHandler OnDownloadUpdated", this.GetType());
        }
    }
}

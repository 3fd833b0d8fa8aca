/*
 * Shows a Windows Forms window whose single ElementHost hosts a WPF UserControl1, sized from the
 * primary screen rather than from designer values. The constructor builds the controls first and
 * then resizes them. SaveFiles turns full file paths into FilePath entries and publishes them
 * through the static FilePaths.Files, logging each step through AppLogger and rethrowing any
 * failure.
 */
using Telveren.Cot.Qbo.AppLib;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Windows.Forms;

namespace Telveren.Cot.Qbo.AppLib
{
    public class QboConnectCb : Form
    {
        public QboConnectCb()
        {
            AppLogger.LogDebug("QboConnectCb() before InitializeComponent", this.GetType(), null);
            // This must run before the resizing below, because it is what creates elementHost1,
            // and setting its size earlier would throw NullReferenceException.
            InitializeComponent();

            int zoom = QboPluginSettings.GetZoom();
            if (zoom < QboPluginSettings.GetMinimumZoom)
            {
                zoom = QboPluginSettings.GetMinimumZoom;
            }
            if(zoom > QboPluginSettings.GetMaximumZoom)
            {
                zoom = QboPluginSettings.GetMaximumZoom;            
            }
            int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            int width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            
            AppLogger.LogDebug($"screenWidth = {width}, screenHeight = {height}", null, null);
            // These override the designer sizes and always use the primary screen. For 1920x1080:
            // client 1574x972, host 1536x950, leaving a margin around the host at (12,12).
            this.ClientSize = new Size((int)(width * 0.82), (int)(height * 0.90));
            this.elementHost1.Size = new Size((int)(width * 0.80), (int)(height * 0.88));
            AppLogger.LogDebug("QboConnectCb() after InitializeComponent", this.GetType(), null);
        }
        /// <summary>
        /// Saves the filepaths and filenames to FilePaths
        /// </summary>
        /// <param name="filelist"></param>
        public void SaveFiles(string[] filelist)
        {
            try
            {
                // FilePaths.Files is only replaced after every entry is built. If a path throws
                // part way through, the previous list is kept and the exception is logged and
                // rethrown. An empty input sets an empty array.
                FilePath[] files = new FilePath[filelist.Length];
                for (int i = 0; i < filelist.Length; i++)
                {
                    AppLogger.LogDebug("SaveFiles() getting path and name for " + filelist[i], GetType());
                    // For C:\data\a.csv this gives path C:\data and name a.csv. A root such as C:\
                    // gives a null path and an empty name.
                    string path = Path.GetDirectoryName(filelist[i]);
                    string name = Path.GetFileName(filelist[i]);
                    FilePath file = new FilePath();
                    file.SetStrFilePath(filelist[i], path, name);
                    files[i] = file;
                }
                FilePaths.Files = files;
                AppLogger.LogDebug("QboConnectCb SaveFiles() after FilePaths.SetFiles call", GetType());
            }
            catch (Exception e)
            {
                AppLogger.LogError("SaveFiles Exception = " + e.Message + " : " + e.StackTrace, GetType());
                // A bare throw keeps the original stack trace for the caller after it has been
                // logged.
                throw;
            }
        }
        #region ChromiumBrowserSetup
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Base Form disposal also disposes the controls in Controls, which includes
            // elementHost1.
            base.Dispose(disposing);
        }

        /// <summary>
        /// FormStartPosition.Manual is what lets Location (1,1) take effect. The designer sizes
        /// here are replaced in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Location = new System.Drawing.Point(12, 12);
            this.elementHost1.Name = "elementHost1";
            this.userControl1 = new UserControl1();
            this.elementHost1.Size = new System.Drawing.Size(1900, 1060);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.userControl1;
            // 
            // QboConnectCb
            // 
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new System.Drawing.Point(1, 1);
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1910, 1070);
            this.Controls.Add(this.elementHost1);
            this.Name = "QboConnectCb";
            this.Text = "";
            this.ShowIcon = false;
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private UserControl1 userControl1;
        #endregion
    }
}

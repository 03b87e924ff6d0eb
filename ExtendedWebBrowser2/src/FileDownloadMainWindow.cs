/*
 * Shows a borderless, slightly transparent strip window that hosts a WPF download manager control
 * and spans the full width of the primary screen. Its height is 135 pixels for every 1080 pixels
 * of screen height in landscape, or for every 1920 in portrait. To hide, the window moves to Left
 * -100000 and stays open. Show and hide post WM_DL_WINDOW_VIS with 1 or 0 to a window found by
 * title. Changes to the display settings restart a one-second timer that redoes the layout.
 * WndProc holds the window at Left 0, and at ToTop if that is set, while it is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using PrireTro;
using System.Windows.Forms.Integration;
using DownloadManager;
using System.Windows;

namespace ExtendedWebBrowser2 {
    public class FileDownloadMainWindow : System.Windows.Forms.Form {
        private const int WM_WINDOWPOSCHANGING = 0x0046;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private DownloadManager.Manager manager2;

        /// <summary>
        /// Set from outside; nothing in this class reads it.
        /// </summary>
        public bool bClose;
        /// <summary>
        /// Guards the event subscriptions in MyShow so they happen once; subscribing again would
        /// run each handler twice per event.
        /// </summary>
        private bool bHadInit = false;
        /// <summary>
        /// False while the strip is parked off-screen; the tick handler, ReLayout and WndProc read
        /// it to choose Left.
        /// </summary>
        public bool m_Visible = true;
        private System.Windows.Forms.Timer m_ResizeDelayTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// A nonzero value is the Top that WndProc enforces; 0 leaves vertical moves alone.
        /// </summary>
        public int ToTop;

        public FileDownloadMainWindow() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            InitializeWindow();
            
         
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


       #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.manager2 = new DownloadManager.Manager();
            this.SuspendLayout();

            this.elementHost1.Location = new System.Drawing.Point(555, 166);
            this.elementHost1.Margin = new System.Windows.Forms.Padding(4);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(267, 123);
            this.elementHost1.TabIndex = 2;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.manager2;

            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1217, 569);
            this.Controls.Add(this.elementHost1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileDownloadMainWindow";
            this.Opacity = 0.9;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Test";
            this.ResumeLayout(false);
        }
        #endregion

        public void InitializeWindow() {
            // The multiplication comes before the division so integer math does not round to zero.
            // On a 1920x1080 landscape screen, 1080*135/1080 gives 135; on a screen 2160 pixels
            // high it gives 270.
            this.Width = elementHost1.Width = Screen.PrimaryScreen.Bounds.Width;
            if (m_IsPortrait)
                this.Height = elementHost1.Height = Screen.PrimaryScreen.Bounds.Height * 135 / 1920;
            else
                this.Height = elementHost1.Height = Screen.PrimaryScreen.Bounds.Height * 135 / 1080;
            // Puts the bottom edge at the working-area height, which is just above a bottom
            // taskbar.
            this.Top = Screen.GetWorkingArea(this).Height - this.Height;
            this.Left = 0;
            elementHost1.Top = 0;
            elementHost1.Left = 0;

            elementHost1.BackColor = System.Drawing.Color.Black;
            this.BackColor = System.Drawing.Color.Black;
            // Acts as a delayed one-shot: the tick stops the timer first, so it fires once about a
            // second after Start.
            m_ResizeDelayTimer.Interval = 1000;
            m_ResizeDelayTimer.Tick += m_ResizeDelayTimer_Tick;
            this.Load += new System.EventHandler(this.FileDownloadMainWindow_Load);


            // The manager raises this when it asks for the strip to hide.
            manager2.dlHideWindowHandler += new Manager.dlHideWindoDelegate(manager2_dlHideWindowHandler);
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
            
        }

        private void m_ResizeDelayTimer_Tick(object sender, EventArgs e) {
            m_ResizeDelayTimer.Stop();
            if (this != null && elementHost1 != null && manager2 != null) {
                this.Width = elementHost1.Width = Screen.PrimaryScreen.Bounds.Width;
                if (m_IsPortrait)
                    this.Height = elementHost1.Height = Screen.PrimaryScreen.Bounds.Height * 135 / 1920;
                else
                    this.Height = elementHost1.Height = Screen.PrimaryScreen.Bounds.Height * 135 / 1080;
                // Keeps a hidden strip off-screen so the resize does not bring it back into view.
                if (m_Visible)
                    this.Left = 0;
                else
                    this.Left = -100000;

                // The hosted control is told the new size because it lays itself out from these
                // values.
                manager2.Resize(this.Width, this.Height);
            }
        }

        private void FileDownloadMainWindow_Load(object sender, System.EventArgs e) {
            manager2.Resize(this.Width, this.Height);
        }

        void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e) {
            m_ResizeDelayTimer.Start();
        }

        public void MyShow() {
            // Reading Handle creates the native window if it does not exist yet, so the manager
            // gets a valid handle.
            manager2.m_Handle = this.Handle;

            // The close dialog is created once and kept on WM_Win32, which makes it shared by all
            // instances.
            if (WM_Win32.m_CloseDialog == null) {
                WM_Win32.CallHostInit();
                WM_Win32.m_CloseDialog = new CloseDialog();
            }
            if (!bHadInit) {
                bHadInit = true;
                WM_Win32.m_CloseDialog.dlClosePanelHandler += new CloseDialog.dlClosePanel(manager2.m_CloseDialog_dlClosePanelHandler);
                manager2.dlShowPanelHandler += new Manager.dlShowPanel(ShowClosePanelHandler);
            }
            // These are WPF sizes in device-independent units, so the dialog covers the whole
            // primary screen.
            WM_Win32.m_CloseDialog.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
            WM_Win32.m_CloseDialog.Height = System.Windows.SystemParameters.PrimaryScreenHeight;
            WM_Win32.m_CloseDialog.Left = 0;
            WM_Win32.m_CloseDialog.Top = 0;



            this.Left = 0;
            m_Visible = true;
            this.Opacity = 0.9;
            // To notify above window this window is shown.
            IntPtr dlWindowHandle = WM_Win32.FindWindow(null, WM_WINDOWNAME.WindowTitleName);
            if (dlWindowHandle != IntPtr.Zero) {
                WM_Win32.PostMessage(dlWindowHandle, WM_WINDOW_MESSAGE.WM_DL_WINDOW_VIS, 1, 0);
            }

        }
        
        public void HiddenClosePanel() {
            this.manager2.m_CloseDialog_dlClosePanelHandler();
        }
        /// <summary>
        /// Runs when the manager raises dlShowPanelHandler.
        /// </summary>
        public void ShowClosePanelHandler() {
            WM_Win32.m_CloseDialog.Visibility = Visibility.Visible;
            WM_Win32.m_CloseDialog.Opacity = 1;
            WM_Win32.m_CloseDialog.Show();
            WM_Win32.m_CloseDialog.Focus();
            // The dialog lies behind the strip: a tap on the strip reaches the strip.
            this.BringToFront();
        }

        void manager2_dlHideWindowHandler() {
            HideFunction();
        }

        /// <summary>
        /// Moving the window instead of calling Hide keeps its handle and state. WndProc skips its
        /// left pin while m_Visible is false, so this position holds.
        /// </summary>
        private void HideFunction() {
            m_Visible = false;
            this.Left = -100000;
            // To notify above window this window is hidden.
            IntPtr dlWindowHandle = WM_Win32.FindWindow(null, WM_WINDOWNAME.WindowTitleName);
            if (dlWindowHandle != IntPtr.Zero) {
                WM_Win32.PostMessage(dlWindowHandle, WM_WINDOW_MESSAGE.WM_DL_WINDOW_VIS, 0, 0);
            }
        }


        /// <summary>
        /// The strip is always hidden first. It comes back only when bShow is true and the manager
        /// has at least one item, so MyVisible(true) with an empty list leaves it hidden.
        /// </summary>
        public void MyVisible(bool bShow) {
            if (manager2 != null) {
                HideFunction();
                if (bShow && manager2.bHasDownloadItem) {
                    this.MyShow();
                }
            }
        }
        /// <summary>
        /// New Method for new file downloader interface. Can use any SIMILAR components withoud
        /// suffering any function. 
        /// </summary>
        /// <returns>
        /// return a interface pointer, all operations to the new dwonloader are based on it. 
        /// </returns>
        public FileDownloader.IWebBrowserDownloadManager AddItem() {
            return manager2.AddOneDownloader();
        }

        public FileDownloader.IWebBrowserDownloadManager AddItem(string url) {
            return manager2.AddOneDownloader(url);
        }

        /// For Test downloader
        public void TestAdd() {
            // Adds six sample entries through the manager.
            for (int i = 0; i < 6; i++) {
                manager2.TestAdd();
            }
        }

        /// <summary>
        /// Compares WPF units; the ratio still matches the pixel bounds used for the heights.
        /// </summary>
        bool m_IsPortrait {
            get {
                return (System.Windows.SystemParameters.PrimaryScreenWidth < System.Windows.SystemParameters.PrimaryScreenHeight) ? true : false;
            }
        }

        /// <summary>
        /// Applies the layout right away and again about a second later through the timer. It does
        /// not change Top.
        /// </summary>
        public void ReLayout(IntPtr inBrowserHandle) {
            this.Width = elementHost1.Width = Screen.PrimaryScreen.Bounds.Width;

            if (m_IsPortrait)
                this.Height = elementHost1.Height = Screen.PrimaryScreen.Bounds.Height * 135 / 1920;
            else
                this.Height = elementHost1.Height = Screen.PrimaryScreen.Bounds.Height*135/1080;
            if (m_Visible)
                this.Left = 0;
            else
                this.Left = -100000;

            manager2.Resize(this.Width, this.Height);
            m_ResizeDelayTimer.Start();
        }

        protected override void WndProc(ref Message m) {
            if (m.Msg == WM_WINDOWPOSCHANGING) {
                // Copies the pending WINDOWPOS from LParam; edits take effect only when written
                // back below.
                WindowPosition position = (WindowPosition)Marshal.PtrToStructure(
                    m.LParam, typeof(WindowPosition));

                // Runs only when the move is not suppressed by the NoMove flag.
                if ((position.Flags & WindowPositionFlags.NoMove) == 0) {
                    bool bChanged = false;

                    // For example, with ToTop 900 a request for Top 850 is rewritten to 900.
                    // -32000 is left alone because Windows uses that coordinate for minimized
                    // windows.
                    if (ToTop != 0 && position.Top != ToTop && position.Top != -32000) {
                        position.Top = ToTop;
                        bChanged = true;
                    }
                    // Forces Left to 0 only while the strip is meant to be seen, so the -100000
                    // hiding position is kept.
                    if ((m_Visible) && (this.Visible) && (this.Opacity > 0) && (position.Left != 0) && (position.Left != -32000)) {
						position.Left = 0;
						bChanged = true;
					}

                    if (bChanged)
                        Marshal.StructureToPtr(position, m.LParam, true);
                }
            }
            // Pass messages on to the base implementation.
            base.WndProc(ref m);
        }
    }
}

using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using MyWindowMessage;
using SharedUtilities;

namespace MyJournalsNS
{
    /// <summary>
    /// The journal's main window: it holds the board (MyJournalControl) and takes the messages the
    /// suite's other programs send to the journal. Its title is the one they look for with
    /// FindWindow.
    /// </summary>
    public class MyJournalWindow : Window
    {
        /// <summary>
        /// Where WebClipRegistry.GetCollectionsThemeHWND reads this window's handle.
        /// </summary>
        private const string KEY_MY_JOURNAL = @"SOFTWARE\OEM\SRTouchEngineAndApplicationSuite\MyJournal";
        private const string VALUE_HWND = "CollectionsThemeHWND";

        private MyJournalControl journalControl;

        public MyJournalWindow()
        {
            this.Title = MyJournalRegistryTheme.WindowTitle;
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;

            // The board fills the upper screen. The bounds come in device pixels, so they are
            // divided by the dpi ratios into WPF units, as the journal's dialogs do. The window
            // stays in the Normal state: the board shows its clips again when it returns to Normal.
            double dpiRatioX, dpiRatioY;
            ScreenResolutionHelper.GetDpiRatioWin32(out dpiRatioX, out dpiRatioY);
            System.Windows.Forms.Screen screen = ScreenResolutionHelper.GetUpperScreen();
            this.Left = screen.Bounds.Left / dpiRatioX;
            this.Top = screen.Bounds.Top / dpiRatioY;
            this.Width = screen.Bounds.Width / dpiRatioX;
            this.Height = screen.Bounds.Height / dpiRatioY;

            // The board reads Application.Current.MainWindow while it is built.
            Application.Current.MainWindow = this;
            journalControl = new MyJournalControl();
            this.Content = journalControl;

            this.Closed += new EventHandler(OnClosed);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(this.WndProc);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KEY_MY_JOURNAL))
                {
                    key.SetValue(VALUE_HWND, source.Handle.ToInt64().ToString());
                }
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY_MY_JOURNAL, true))
            {
                if (key != null)
                {
                    key.DeleteValue(VALUE_HWND, false);
                }
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Action action = null;
            if (msg == WindowsMessageClass.WM_COPYDATA)
            {
                WindowsMessageClass.myWindoswMessage message = WindowsMessageClass.ConvertMsgToString(lParam);
                if (message.dwEvent == (int)MyJournalMessage.saveWebClip)
                {
                    string data = message.sMessage;
                    action = () => journalControl.SaveShowNewClip(data);
                }
            }
            else if (msg == (int)MyJournalMessage.showMyJournal || msg == (int)MyJournalMessage.showCollections)
            {
                action = ShowJournal;
            }
            else if (msg == (int)AlririoTheme.show)
            {
                action = () =>
                {
                    ShowJournal();
                    AlririoTheme.ReadyToShow();
                };
            }
            else if (msg == (int)AlririoTheme.hide)
            {
                // The board hides its clips when the window is minimized.
                action = () => this.WindowState = WindowState.Minimized;
            }
            else if (msg == (int)AlririoTheme.close || msg == (int)AlririoRing.close)
            {
                // The board's close: snapshot, save the journals, close.
                action = () => journalControl.OnBtnCloseClick(null, null);
            }
            else if (msg == (int)AlririoTheme.snapshot)
            {
                action = () =>
                {
                    journalControl.SnapshotMJ();
                    AlririoTheme.SnapshotComplete();
                };
            }
            else if (msg == (int)AlririoRing.show)
            {
                // The clips are windows of their own and would stay over the ring.
                action = journalControl.HideActiveJournalClips;
            }
            else if (msg == (int)AlririoRing.hide)
            {
                action = () =>
                {
                    if (this.WindowState != WindowState.Minimized)
                    {
                        journalControl.ShowActiveJournalClips();
                    }
                };
            }
            else if (msg == (int)Keyboard.activated)
            {
                action = () => journalControl.isKbdVisible = true;
            }
            else if (msg == (int)Keyboard.hidden)
            {
                action = () => journalControl.isKbdVisible = false;
            }

            if (action != null)
            {
                // The senders wait in SendMessage until this returns, and the clipboard and the
                // clip browsers can't be reached from inside such a call, so the work is queued.
                this.Dispatcher.BeginInvoke(action);
                handled = true;
                // A WM_COPYDATA receiver answers nonzero when it took the data.
                if (msg == WindowsMessageClass.WM_COPYDATA)
                {
                    return new IntPtr(1);
                }
            }
            return IntPtr.Zero;
        }

        private void ShowJournal()
        {
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
            this.Activate();
        }
    }
}

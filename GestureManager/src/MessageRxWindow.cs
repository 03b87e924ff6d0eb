using System;
using System.Windows;
using System.Windows.Interop;

namespace GestureManager
{
	/// <summary>
	/// Hidden window that receives the messages other copies and programs send to the ring.
	/// FindWindow finds it by its title, App.strGestureRingName_helper.
	/// </summary>
	public class MessageRxWindow : Window
	{
		public MessageRxWindow()
		{
			Title = App.strGestureRingName_helper;
			WindowStyle = WindowStyle.None;
			ShowInTaskbar = false;
			Width = 0;
			Height = 0;

			// The handle is made while the window stays hidden, so the messages reach it without
			// it ever being shown.
			IntPtr hWnd = new WindowInteropHelper(this).EnsureHandle();
			HwndSource.FromHwnd(hWnd).AddHook(WndProc);
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg != 0 && ((uint)msg == App.GestureRingAlreadyThereWindowMessageID || (uint)msg == App.ToShowRingWindowMessageID))
			{
				// (0,0) shows the ring at the centre of the screen.
				TrayController.Instance.ShowGestureRingWindow(new Point(0, 0));
				handled = true;
			}
			return IntPtr.Zero;
		}
	}
}

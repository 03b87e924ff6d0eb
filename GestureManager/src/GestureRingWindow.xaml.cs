using System;
using System.Windows;
using GestureEventManager;

namespace GestureManager
{
	/// <summary>
	/// The full-screen window that holds the ring and its app list. One instance lives for the
	/// whole program; TrayController shows and hides it.
	/// </summary>
	public partial class GestureRingWindow : Window
	{
		private static GestureRingWindow instance;

		public DateTime GrabStartTime;
		public Visibility _visRecord = Visibility.Hidden;
		public bool loadingwindow_display;

		private GestureRingWindow()
		{
			InitializeComponent();
		}

		public static GestureRingWindow Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GestureRingWindow();
				}
				return instance;
			}
		}

		/// <summary>
		/// Lays the window over the touch screen, hidden until the first grab.
		/// </summary>
		public void GestureRingWindowInitial()
		{
			Title = App.strGestureRingName;
			Left = TouchEngineManager.Instance.myLeft;
			Top = TouchEngineManager.Instance.myTop;
			Width = TouchEngineManager.Instance.myWidth;
			Height = TouchEngineManager.Instance.myHeight;
			Visibility = Visibility.Hidden;
			_visRecord = Visibility.Hidden;
		}

		/// <summary>
		/// Keeps the ring above a window that has taken the top of the z-order for itself.
		/// </summary>
		public void CheckExclusiveApp()
		{
			Topmost = false;
			Topmost = true;
		}
	}
}

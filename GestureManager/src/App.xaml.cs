/*
 * Starts the gesture ring application and lets only one copy run per user, through a named mutex;
 * a second copy forwards a SHOWRING request to the running copy and shuts down. The first copy
 * creates the settings shared with GestureEventManager and registers window messages, then starts
 * a five-second heartbeat and builds the hidden message window, the touch engine manager and the
 * tray. It checks for the C surface, scales layout sizes by DPI, starts the engine and picks the
 * UI culture. Static helpers post registered messages to the virtual keyboard and map confidence
 * levels to setting strings. Exit disposes the tray and the engine.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32;
using GestureEventManager;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using System.Globalization;

namespace GestureManager
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// The single command-line argument with which a second copy asks the running copy to show
		/// its ring.
		/// </summary>
		const string SHOWRING = "SHOWRING";
		/// <summary>
		/// Ticks every five seconds to post the heartbeat message to the monitor window.
		/// </summary>
		private DispatcherTimer weAreAliveTimer;

		//Well known windows message ids
		private static uint tickWindowMessageID;

		//activate touchkeyboard application message
		private static uint activateKeyboardWindowMessageID;

        //hide W7 touchkeyboard application message
        private static uint hideKeyboardWindowMessageID;

        //hidden W7 touchkeyboard application message
        private static uint hiddenKeyboardWindowMessageID;

        //hidden our touchkeyboard application message
        private static uint hiddenKeyboardOurWindowMessageID;

		private static uint popUpKeyboardVideoWindowMessageID;

		private static uint showKBButtonMessageID;
		private static uint showKBButtonOurMessageID;

		private static uint statusGestureEditorUpDoNotShowKB;

		/// <summary>
		/// A second copy posts this message to the running copy's helper window.
		/// </summary>
		private static uint gestureRingAlreadyThereWindowMessageID;

		private static uint SRRequestToShowRingWindowMessageID;

		//The hidden window we use to receive messages
		private MessageRxWindow messageWindow;

		private static uint iSRRequestToHideKeyboard;

		/// <summary>
		/// Once startup runs, this is the same object as TouchEngineManager.my_SettingClass;
		/// HandleDPI fills it.
		/// </summary>
		public static MySettingClass my_SettingClass;

		/// <summary>
		/// Kept in a field so the named mutex stays open, and its name taken, for as long as the
		/// process runs.
		/// </summary>
		private System.Threading.Mutex mutex;

		public static string strGestureRingName = "San Rafael Gesture Ring";
		/// <summary>
		/// The window title a second copy looks up with FindWindow to reach the running copy.
		/// </summary>
		public static string strGestureRingName_helper = "GestureRingMessageRxWindow";

		/// <summary>
		/// PostMessage queues the message and returns at once, without waiting for the target
		/// window to handle it.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "PostMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern bool PostMessage(IntPtr hWnd, uint Msg, UInt32 wParam, UInt32 lParam);


		/// <summary>
		/// The same string yields the same id in every process, which is how these processes agree
		/// on message ids.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "RegisterWindowMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern uint RegisterWindowMessage(string lpString);


		/// <summary>
		/// With a null class name, FindWindow matches on the window title alone.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);


		/// <summary>
		/// LoadLibrary and LoadString serve GetLaunchRingAppName.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		private static extern IntPtr LoadLibrary(string csPath);


		[System.Runtime.InteropServices.DllImport("user32.dll")]
		private extern static Int32 LoadString(IntPtr hInstance, UInt32 uID, StringBuilder lpBuffer, Int32 nBufferMax);

		/// <summary>
		/// Walks up the visual tree from child's parent and returns the first ancestor of type T,
		/// or null at the root. The child itself is never returned.
		/// </summary>
		public static T FindAncestor<T>(DependencyObject child)
					where T : DependencyObject
		{
			DependencyObject parentDepObj = VisualTreeHelper.GetParent(child);
			T parent = parentDepObj as T;

			while (parentDepObj != null)
			{
				if (parent != null)
				{
					break;
				}
				parentDepObj = VisualTreeHelper.GetParent(parentDepObj);
				parent = parentDepObj as T;
			}
			return parent;
		}


		/// <summary>
		/// Depth-first, pre-order search. Child i is tested before its own subtree is searched, so
		/// the first match in document order wins; null if none is found.
		/// </summary>
		public static T FindChild<T>(DependencyObject parent)
					where T : DependencyObject
		{
			DependencyObject childObj;

			T child = default(T);

			for(int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				childObj = VisualTreeHelper.GetChild(parent, i);

				child = childObj as T;

				if (child != null)
				{
					break;
				}
				child = FindChild<T>(childObj);
				if (child != null)
				{
					break;
				}
			}
			return child;
		}


		private bool IsAlreadyRunning()
		{
			string strLocation = Assembly.GetExecutingAssembly().Location;
			FileSystemInfo fileSystemInfo = new FileInfo(strLocation);
			bool bCreatedNew = false;

			string sExeName = fileSystemInfo.Name;
			mutex = new Mutex(true, "Global\\" + Environment.UserName + " " + sExeName, out bCreatedNew);

			return !bCreatedNew;
		}

		//General startup
		private void Application_Startup(object sender, StartupEventArgs e)
		{
			//Register the messages that we use to communicate with other apps.
			gestureRingAlreadyThereWindowMessageID = RegisterWindowMessage("SRGestureRingAlreadyThere");

			SRRequestToShowRingWindowMessageID = RegisterWindowMessage("SRRequestToShowRing");
			// Second copy: it posts only if the helper window exists and the only argument is
			// SHOWRING (element 0 is the program). Either way it shuts down.
			if (IsAlreadyRunning())
			{
				IntPtr hWnd = FindWindow(null, strGestureRingName_helper);
				if (hWnd != IntPtr.Zero)
				{
					string[] theCmds = Environment.GetCommandLineArgs();

					if (theCmds.Length == 2)
					{
						if (theCmds[1] == SHOWRING)
						{
							PostMessage(hWnd, gestureRingAlreadyThereWindowMessageID, 0, 0);
						}
					}
				}

				Current.Shutdown();
				// Shutdown does not end this handler, so return stops the rest of startup.
				return;
			}


			Logger.Instance.Info("Application started.");
			
			// The manager and the event panels of GestureEventManager read the same settings that HandleDPI fills.
			my_SettingClass = TouchEngineManager.my_SettingClass = new MySettingClass();

			//Register the messages that we use to communicate with other apps.
			tickWindowMessageID = RegisterWindowMessage("SR_Alririo Ring.exe_Message");
			activateKeyboardWindowMessageID = RegisterWindowMessage("SRActivateKeyboard");
			hideKeyboardWindowMessageID = RegisterWindowMessage("SRHideKeyboard");

			// The heartbeat starts before the C surface check, so it runs even if startup then
			// shuts down.
			weAreAliveTimer = new DispatcherTimer();
			weAreAliveTimer.Interval = TimeSpan.FromSeconds(5);
			weAreAliveTimer.Tick += weAreAliveTick;
			weAreAliveTimer.Start();

			//Create a window to listen to messages from other SR processes
			messageWindow = new MessageRxWindow();

			//startup as hidden, only gets visible when there is a message
			messageWindow.Visibility = Visibility.Hidden;

			// for draw the tray control
			TouchEngineManager tm = new TouchEngineManager(false, true);

            // The TouchEngineManager constructor has already set Instance, with the service off
            // and OS touch on.
            TrayController.Instance.IsVisible = true;

			// GetCSurface also fills myDPIRatio and the screen geometry, which HandleDPI reads, so
			// this call must come first.
			if (!TouchEngineManager.Instance.GetCSurface())
			{
				// The message box is modal, so shutdown waits until it is dismissed.
				MessageBox.Show("No C Surface");

				Application.Current.Shutdown();
				return;
			}
			
			HandleDPI(); 

			TouchEngineManager.Instance.StartTouchEngine();

			CultureInfo ci;

			// LanguageOverride under HKCU picks the culture. Any failure, such as an unknown
			// culture name, falls back to the thread's current UI culture.
			try
			{
			RegistryKey keyOEMSettings = Microsoft.Win32.Registry.CurrentUser;
			RegistryKey keyOEM = keyOEMSettings.OpenSubKey("SOFTWARE\\OEM\\SRTouchEngineAndApplicationSuite");
			if (keyOEM != null)
			{
				object oLanguageOverride = keyOEM.GetValue("LanguageOverride");
				if (oLanguageOverride != null)
				{
					ci = CultureInfo.GetCultureInfo(oLanguageOverride.ToString());
				}
				else
				{
					ci = Thread.CurrentThread.CurrentUICulture;
				}
			}
			else
			{
				ci = Thread.CurrentThread.CurrentUICulture;
			}
			}catch
			{
				ci = Thread.CurrentThread.CurrentUICulture;
			}
			// The Traditional Chinese regional names, for example zh-HK, are mapped to the neutral
			// zh-Hant culture.
			if (ci.Name == "zh-TW" || ci.Name == "zh-HK" || ci.Name == "zh-MO" || ci.Name == "zh-CHT")
			{
				ci = CultureInfo.GetCultureInfo("zh-Hant");
			}
			Current.Properties["DefaultCultureCode"] = ci.Name;
			// The alternate code is the name of the current keyboard input language, not a UI
			// culture.
			Current.Properties["AlternateCultureCode"] = InputLanguageManager.Current.CurrentInputLanguage.Name;
			// Only this thread's UI culture is changed.
			Thread.CurrentThread.CurrentUICulture = ci;

			// The first call has already opened the named mutex in this process, so this call
			// finds it not new and the branch is taken. With SHOWRING as the only argument, the
			// message goes to whatever window has the helper title.
			if (IsAlreadyRunning())
			{
				IntPtr hWnd = FindWindow(null, strGestureRingName_helper);
				if (hWnd != IntPtr.Zero)
				{
					string[] theCmds = Environment.GetCommandLineArgs();

					if (theCmds.Length == 2)
					{
						if (theCmds[1] == SHOWRING)
						{
							PostMessage(hWnd, gestureRingAlreadyThereWindowMessageID, 0, 0);
						}
					}
				}
			}
		}

		//Event handler for the weAreAlive Timer
		private void weAreAliveTick(object sender, EventArgs e)
		{
			//Broadcast our Hello message as a well known windows message
			IntPtr hWnd = FindWindow(null, "SanRafaelMonitor");

			// If no monitor window is found, the tick posts nothing.
			if (hWnd != IntPtr.Zero)
			{
				PostMessage(hWnd, tickWindowMessageID, 0, 0);
			}

		}

		public static TouchEngineManager.ConfidenceLevel GetConfidenceLevelFromSettings()
		{
			string level = GestureManager.Properties.Settings.Default.ConfidenceLevel;
			
			// Case-insensitive. "Medium" and "Low" map to their levels; any other text, "High"
			// included, gives High.
			if (level.Equals("Medium", StringComparison.InvariantCultureIgnoreCase))
			{
				return TouchEngineManager.ConfidenceLevel.eMediumConfidenceLevel;
			}
			else if (level.Equals("Low", StringComparison.InvariantCultureIgnoreCase))
			{
				return TouchEngineManager.ConfidenceLevel.eLowConfidenceLevel;
			}

			return TouchEngineManager.ConfidenceLevel.eHighConfidenceLevel;
		}

		public static void WriteConfidenceLevelToSettings(TouchEngineManager.ConfidenceLevel level)
		{
			string s;

			if (level == TouchEngineManager.ConfidenceLevel.eMediumConfidenceLevel)
			{
				s = "Medium";
			}
			else if (level == TouchEngineManager.ConfidenceLevel.eLowConfidenceLevel)
			{
				s = "Low";
			}
			else
				s = "High";

            // Only the in-memory setting changes here; this method does not save it.
            GestureManager.Properties.Settings.Default.ConfidenceLevel = s;
		}

		#region Static Properties
		public static uint ShowKBButtonMessageID
		{
			get
			{
				return showKBButtonMessageID;
			}
		}

		public static uint ShowKBButtonOurMessageID
		{
			get
			{
				return showKBButtonOurMessageID;
			}
		}

		public static uint HideKeyboardWindowMessageID
		{
			get
			{
				return hideKeyboardWindowMessageID;
			}
		}

		public static uint HiddenKeyboardWindowMessageID
		{
			get
			{
				return hiddenKeyboardWindowMessageID;
			}
		}

        public static uint HiddenKeyboardOurWindowMessageID
		{
			get
			{
                return hiddenKeyboardOurWindowMessageID;
			}
		}

		public static uint GestureRingAlreadyThereWindowMessageID
		{
			get
			{
				return gestureRingAlreadyThereWindowMessageID;
			}
		}

		public static uint ToShowRingWindowMessageID
		{
			get
			{
				// Exposes the SRRequestToShowRing id under a shorter name.
				return SRRequestToShowRingWindowMessageID;
			}
		}

		#endregion Static Properties

		//Log unhandled exceptions and keep running
		private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// The invariant culture keeps the log text independent of the UI culture; the logger
			// gets the full exception as well.
			string sError = string.Format(CultureInfo.InvariantCulture, "An unhandled exception occurred: {0}", e.Exception.Message);
			Logger.Instance.Error(sError, e.Exception);

			// Marking it handled keeps the dispatcher and the application running.
			e.Handled = true;
		}

		private void Application_Exit(object sender, ExitEventArgs e)
		{
			// A second copy shut down before it made the message window, the tray or the engine.
			if (messageWindow == null)
			{
				return;
			}
			// The tray goes first, then the engine's gestures are unloaded without reloading
			// (true), then the engine and the screen helper are disposed.
			TrayController.Instance.Dispose();
			TouchEngineManager.Instance.UnloadAllandReload(true);
			TouchEngineManager.Instance.Dispose();
		}

		public static void LaunchKeyboard()
		{
			// The keyboard window is found by its title, and the user sees a localized message
			// when it is absent.
			IntPtr hWnd = FindWindow(null, "Virtual Keyboard");
			if (hWnd == IntPtr.Zero)
			{
				MessageBox.Show(GestureManager.Resources.GestureRingWindow.NoTouchKeyboardMsg);
				return;
			}

			PostMessage(hWnd, activateKeyboardWindowMessageID, 0, 0);
		}

		public static void HideKeyboard()
		{
			IntPtr hWnd = FindWindow(null, "Virtual Keyboard");
			if (hWnd == IntPtr.Zero)
			{
				MessageBox.Show(GestureManager.Resources.GestureRingWindow.NoTouchKeyboardMsg);
				return;
			}

			PostMessage(hWnd, hideKeyboardWindowMessageID, 0, 0);
		}

		/// <summary>
		/// lParam carries 0 to allow the keyboard and 1 to suppress it; bEdit overrides both with
		/// 2. wParam is always 0.
		/// </summary>
		public static void GestureEditorOnDoNotShowKB(bool bDoNotShow, bool bEdit)
		{
			IntPtr hWnd = FindWindow(null, "Virtual Keyboard");
			if (hWnd == IntPtr.Zero)
			{
				return;
			}
			UInt32 bDoNotShowInt;
			if (bDoNotShow)
				bDoNotShowInt = 1;
			else
				bDoNotShowInt = 0;

			if (bEdit)
			{
				bDoNotShowInt = 2; //edit the message support
			}
			PostMessage(hWnd, statusGestureEditorUpDoNotShowKB, 0, bDoNotShowInt);
		}

		internal static string GetLaunchRingAppName(string registryValueData)
		{
			// Expects "module,id". For example, "res.dll,101" loads res.dll and reads string
			// resource 101.
			string[] _args = registryValueData.Split(',');
			UInt32 _id;

			// With no comma, or a negative or non-numeric id, the result is empty; parts after the
			// second are ignored.
			if (_args.Length < 2)
			{
				return "";
			}

			bool _success = UInt32.TryParse(_args[1], out _id);

			if (_success == false)
			{
				return "";
			}
			IntPtr hLoadLibrary = LoadLibrary(_args[0]);

			// The buffer holds up to 1024 characters. If LoadString finds nothing, the buffer
			// stays empty and "" is returned.
			StringBuilder szBuffer = new StringBuilder(1024);

			Int32 nSize = LoadString(hLoadLibrary, _id, szBuffer, 1024);

			return szBuffer.ToString();
		}

		// For DPI issue
		private void HandleDPI()
		{
			// Each size is a 96-DPI base value times the ratio. At 144 DPI the ratio is 1.5, so
			// StrokeThickness becomes 30 and GestureRingHeightWidth 555.
			double DPI_Ratio = TouchEngineManager.Instance.myDPIRatio;
			my_SettingClass.StrokeThickness = 20 * DPI_Ratio;
			my_SettingClass.Button_MinWidth = 75 * DPI_Ratio;
			// For GestureRing.xaml
			my_SettingClass.GestureRingRotateTransformCenterXY = 185 * DPI_Ratio;
			my_SettingClass.GestureRingEllipseHeightWidth = 200 * DPI_Ratio;
			my_SettingClass.GestureRingHeightWidth = 370 * DPI_Ratio;
			// 653 is half of the 1306 expand grid, its centre.
			my_SettingClass.GestureRingExpandScaleTransformCenterXY = 653 * DPI_Ratio;
			my_SettingClass.GestureRingExpandGridHeightWidth = 1306 * DPI_Ratio;
			// let System receive the Width & Height from my TouchEngineManager
			my_SettingClass.WholeWidth = TouchEngineManager.Instance.myWidth;
			my_SettingClass.WholeHeight = TouchEngineManager.Instance.myHeight;
			my_SettingClass.Text_FontSize_GestureFeedback = 12 * DPI_Ratio;

			// Will use in CustomizationActionWizard.xaml
			my_SettingClass.Text_FontSize = 18 * DPI_Ratio;
			my_SettingClass.Text_FontSize_SubTitle = 20 * DPI_Ratio;
			my_SettingClass.Text_FontSize_Title = 26 * DPI_Ratio;

			Double newMargin;

			newMargin = 5 * DPI_Ratio;
			my_SettingClass.Margin1 = new Thickness(newMargin);

			newMargin = 10 * DPI_Ratio;
			my_SettingClass.Margin2 = new Thickness(newMargin);
			// For Slider Forms (4 layers window)
			my_SettingClass.Margin_SlideCanvas = new Thickness(0, 0, TouchEngineManager.Instance.myWidth, 0);
		}

	}
}

/*
 * Connects a touch engine COM shim to a container callback. Through ITouchCOMEventHandler,
 * gestures, touch point lists and baseline-ready events from the engine are passed on to the
 * container set by SetContainer. SetContainer creates the engine, so it must run before
 * StartTouchscreen or SetEventMode, which use the engine without a null check. RegistrySync loads
 * the screen index and configuration from the registry for this device name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Timers;
using System.Windows.Forms;
using System.Linq;

namespace Intel.TouchLib_Shim
{
	public class MTTInterfaceSink : ITouchCOMEventHandler
	{
		public const int DEFAULT_PANEL_WIDTH = 38;
		public const int DEFAULT_PANEL_HEIGHT = 24;
		public const bool DEFAULT_MIRROR_STATE = false;
		public const int DEFAULT_SENSITIVITY_THRESHOLD = 14;
		public const float DEFAULT_PANEL_STABILITY = 1.0f;
		public const string CSURFACE_DEVICE_NAME = "CSurface";
		public const string BSURFACE_DEVICE_NAME = "BSurface";
		public const string TESTSURFACE_DEVICE_NAME = "TestSurface";

		protected int WRITE_PAUSE_MSEC = 140;

		public enum HID_TOUCH_STATUS { DOWN = 7, UP = 0, HOVER = 2 };

		private TouchEngineCOMShim m_TouchCOMEngine;
		public bool m_bFlipLR;
		public int m_DebounceDepth;
		protected string MTTID;
		protected int m_iScreenNum;
		protected TouchConfigStruct m_ScreenConfig;
		protected TouchEngineCOMShim.TouchScreenMode m_tsmMode;
		private bool m_bHoverMode;
		protected IContainerCallback m_pContainer;
		protected bool m_bGesturesLoaded;

		#region Public Methods
		/// <summary>
		/// Only the CSurface name selects CSURFACE mode; any other name, TestSurface included, gets
		/// BSURFACE. The screen number argument is not stored, so m_iScreenNum stays 0 until
		/// RegistrySync runs.
		/// </summary>
		public MTTInterfaceSink(string tempMTTID, int iScreenNum)
		{
			//iScreenNum is broken!!
			MTTID = tempMTTID;
			if (MTTID == CSURFACE_DEVICE_NAME)
				m_tsmMode = TouchEngineCOMShim.TouchScreenMode.TMODE_CSURFACE;
			else
				m_tsmMode = TouchEngineCOMShim.TouchScreenMode.TMODE_BSURFACE;
		}

		public virtual void SetScreenIndex(int iScreenNum)
		{
		}

		// Left-right flipping
		public void SetFlipLR(bool bFlip)
		{
			m_bFlipLR = bFlip;
		}
		public void SetContainer(IContainerCallback pContainer)
		{
			m_pContainer = pContainer;
			// The engine is created only once, with this sink as its handler. Later calls replace
			// the container but keep the same engine.
			if (m_TouchCOMEngine == null)
				m_TouchCOMEngine = new TouchEngineCOMShim(this);
		}
		public void SetContainer(IContainerCallback pContainer, ref IGestureLearn pGestureLearn, ref IGestureManage pGestureManage)
		{
			m_pContainer = pContainer;
			if (m_TouchCOMEngine == null)
				m_TouchCOMEngine = new TouchEngineCOMShim(this);
			// The as casts give null if the engine does not implement these interfaces.
			pGestureLearn = m_TouchCOMEngine as IGestureLearn;
			pGestureManage = m_TouchCOMEngine as IGestureManage;
		}

		protected void RegistrySync()
		{
			RegistryReadwrite reg = new RegistryReadwrite();
			string currentConfigName = reg.GetCurrentConfigName();
			// The screen index must be read before the configuration, because ReadScreenConfig
			// uses it.
			m_iScreenNum = reg.GetDisplayScreenIndex(MTTID);
			reg.ReadScreenConfig(currentConfigName, m_iScreenNum, ref m_ScreenConfig);
		}
		public bool IsServiceRunning()
		{
			bool isServiceRunning = false;
			// "." means the local machine; the process name must match exactly.
			Process[] processes = Process.GetProcesses(".");
			foreach (Process p in processes)
			{
				if (p.ProcessName == "TouchEngineService")
				{
					isServiceRunning = true;
					break;
				}
			}
			return isServiceRunning;
		}
		public virtual void StartTouchscreen()
		{

			if (MTTID == TESTSURFACE_DEVICE_NAME)
				return;

			// The mask starts as TOUCHPOINT | STATUS, and ABS is added after Init, so the final
			// mask has all three flags.
			uint eventMode = (uint)TouchEngineCOMShim.TouchEventMode.EMODE_TOUCHPOINT;
			eventMode |= (uint)TouchEngineCOMShim.TouchEventMode.EMODE_STATUS;

			// The service flag has to be set before Init for it to take effect there.
			if (IsServiceRunning())
			{
				m_TouchCOMEngine.UseService = true;
			}

			//open main touch engine singleton
			m_TouchCOMEngine.Init(TouchEngineCOMShim.TouchScreenMode.TMODE_ALLSURFACE, 0);
			//trigger ABS, Z, and W event 
			eventMode |= (uint)TouchEngineCOMShim.TouchEventMode.EMODE_ABS;
			//set how raw data gets sent out
			m_TouchCOMEngine.SetEventMode((int)eventMode);
			//finally, activate touchscreen
			m_TouchCOMEngine.Start(true);
		}
		public bool IsRunning()
		{
			return (m_TouchCOMEngine != null);
		}
		public void SetTouchMode(TouchLibConstants.TouchPointMode stackmode)
		{
			if (m_TouchCOMEngine == null)
				return;
			// Sets the mode for screen 1 and then for m_iScreenNum. When m_iScreenNum is 1, the
			// same call simply runs twice.
			m_TouchCOMEngine.SetTouchMode(1, stackmode);
			m_TouchCOMEngine.SetTouchMode(m_iScreenNum, stackmode);
		}
		public void SetEventMode(Boolean bTouchPoints, Boolean bGestures)
		{
			// The mask passed at the end replaces the whole event mode, so passing false for both
			// leaves only EMODE_NONE.
			uint eventMode = (uint)TouchEngineCOMShim.TouchEventMode.EMODE_NONE;
			if (bTouchPoints)
				eventMode |= (uint)TouchEngineCOMShim.TouchEventMode.EMODE_TOUCHPOINT |
							 (uint)TouchEngineCOMShim.TouchEventMode.EMODE_RAW;

			if (bGestures)
			{
				eventMode |=
					(uint)TouchEngineCOMShim.TouchEventMode.EMODE_GESTURE |
					(uint)TouchEngineCOMShim.TouchEventMode.EMODE_STATUS;
				// Gesture files are loaded once per sink, from a GestureFiles folder beside the
				// current working directory.
				if (!m_bGesturesLoaded)
				{
					m_TouchCOMEngine.SetGestureDirectory(Directory.GetCurrentDirectory() + @"\..\GestureFiles\");
					m_TouchCOMEngine.LoadAll();
					m_bGesturesLoaded = true;
				}
			}
			m_TouchCOMEngine.SetEventMode((int)eventMode);
		}
		public virtual void ShutdownTouchscreen()
		{
			if (m_TouchCOMEngine != null)
			{
				m_TouchCOMEngine.Stop();
			}
		}

		// Send as hover  hide hover message in FM-MTT
		public void SetHoverMode(bool bHoverMode)
		{
			m_bHoverMode = bHoverMode;
		}
		public void ToggleHoverMode()
		{
			m_bHoverMode = false;
			Console.WriteLine("m_bHoverMode set to: " + m_bHoverMode);
		}

		// Modify existing bottom of stack MTT

		public void FakeTouchPoint(Intel.TouchLib_Shim.TouchPoint tpFake, bool bTouchDown)
		{
		}
		#endregion

		#region Interface Methods
		public void ReceiveNewFrame(bool bRaw, FrameData frame)
		{
		}
		public bool ReceiveGesture(GestureReport gesture)
		{
			bool bResult = false;
			if (m_pContainer != null)	// null if debugging
				bResult = m_pContainer.GestureReceived(gesture);
			return bResult;
		}
		public ProcessTPReturnValue ProcessTouchPoints(TouchPointList tplInput, ref TouchPointList tplRejected)
		{
			ProcessTPReturnValue result = ProcessTPReturnValue.NONE;
			// With no container, the result stays NONE.
			if (m_pContainer != null)
			{
				m_pContainer.TouchPointsReceived(tplInput, ref tplRejected);

				// Example: 5 points with 2 rejected gives SOME, 5 rejected gives NONE, and 0
				// rejected gives ALL, even when the input list is empty.
				if (tplRejected.Count == 0)
					result = ProcessTPReturnValue.ALL;
				else if (tplRejected.Count != tplInput.Count)
					result = ProcessTPReturnValue.SOME;
			}
			return result;
		}
		// New ready-event for Baseline creation
		public void BaselineComputed(bool bReady)
		{
			if (m_pContainer != null)	// null if debugging
				m_pContainer.TouchPanelReady(bReady);
		}
		#endregion
	}
}

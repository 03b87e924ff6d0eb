/*
 * Broadcasts a registered message id, with zero parameters, to all top-level windows through
 * SendMessageTimeout.
 */
using System;

namespace CropWindowControlLib
{
    public static class AppMsg
    {
	 public static void SendMsg(uint msg)
	 {
	     int result = 0;
	     IntPtr HWND_BROADCAST = new IntPtr(0xffff);
	     MyWindowMessage.Win32.SendMessageTimeout(HWND_BROADCAST, (int)msg, 0, 0, 0, 10, out result);
	 }
    }
}

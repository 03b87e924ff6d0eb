/*
 * Registers named message ids for show, hide and close requests that other code can match against,
 * and broadcasts a privately held close-ring id through AppMsg whenever CloseRing is called.
 */
using System.Windows;
using CropWindowControlLib;

namespace MyJournalsNS
{
    public static class AlririoRing
    {
	 public static readonly uint show = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToShow");
	 public static readonly uint hide = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToHide");
	 public static readonly uint close = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToClose");

	 private static readonly uint closeRing = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToCloseRing");

	 public static void CloseRing()
	 {
	     AppMsg.SendMsg(closeRing);
	 }
    }
}

/*
 * Registers named message ids for theme show, hide and close and for snapshot requests, which stay
 * public so receivers can compare incoming messages with them. The snapshot-complete and
 * ready-to-show ids are private, so they go out only as broadcasts from SnapshotComplete and
 * ReadyToShow through AppMsg.
 */
using System.Windows;
using CropWindowControlLib;

namespace MyJournalsNS
{
    public static class AlririoTheme
    {
        public static readonly uint show = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToShowTheme");
        public static readonly uint hide = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToHideTheme");
        public static readonly uint close = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToCloseTheme");

        public static readonly uint snapshot = MyWindowMessage.Win32.RegisterWindowMessage("SRRequestToSnapshot");
        private static readonly uint snapshotComplete = MyWindowMessage.Win32.RegisterWindowMessage("SRSnapshotComplete");

        private static readonly uint readyToShow = MyWindowMessage.Win32.RegisterWindowMessage("SRReadyToShow");

        public static void SnapshotComplete()
        {
            AppMsg.SendMsg(snapshotComplete);
        }

	 public static void ReadyToShow()
        {
            AppMsg.SendMsg(readyToShow);
        }
    }
}

using System;
using System.Windows;
using System.Windows.Interop;

namespace PrireTro
{
    public static class WPFStaticFunction
    {
        /// <summary>
        /// The layouts' design widths: landscape, and the portrait (WT1) screen.
        /// </summary>
        public static double dOrgWidth = 1920;
        public static double dOrgWT1Width = 1080;

        /// <summary>
        /// The same setting as WM_Win32.bIsWT1.
        /// </summary>
        public static bool bIsWT1
        {
            get { return WM_Win32.bIsWT1; }
        }

        /// <summary>
        /// A window the browser closes together with its main window.
        /// </summary>
        public static Window tmpWindow = null;

        /// <summary>
        /// The programs, named as their window titles start ('_' stands for a space).
        /// </summary>
        public enum ProjectEnum
        {
            Alririo_RevoBrowser_
        }

        /// <summary>
        /// True when the window's title starts with the project's title.
        /// </summary>
        public static bool bCheckWindowTitleIs(Window inWindow, ProjectEnum inProject)
        {
            if (inWindow == null || inWindow.Title == null)
                return false;
            return inWindow.Title.StartsWith(inProject.ToString().Replace('_', ' '));
        }

        /// <summary>
        /// The window handle of the element's window; IntPtr.Zero while the element is not yet
        /// in a presentation source.
        /// </summary>
        public static IntPtr GetHandleFromWPFElement(this FrameworkElement inElement)
        {
            try
            {
                HwndSource source = PresentationSource.FromVisual(inElement) as HwndSource;
                if (source != null)
                    return source.Handle;
                else
                    return IntPtr.Zero;
            }
            catch
            {
                return IntPtr.Zero;
            }
        }
    }
}

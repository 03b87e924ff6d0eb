using System;

namespace SharedUtilities
{
    using System.Runtime.InteropServices;
    using mshtml;

    /// <summary>
    /// The OLE command target of the browser's document; GetZoomLevel asks it for the optical
    /// zoom.
    /// </summary>
    [ComImport, Guid("B722BCCB-4E68-101B-A2BC-00AA00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleCommandTarget2
    {
        [PreserveSig]
        int QueryStatus(IntPtr pguidCmdGroup, uint cCmds, IntPtr prgCmds, IntPtr pCmdText);

        [PreserveSig]
        int Exec(IntPtr pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut);
    }

    public partial class WebBrowserHelper
    {
        HTMLWindowEvents2_Event win2evt;

        /// <summary>
        /// Reads the document's parts the helper works on: the root element, the body or the frame
        /// set that stands for it, the window and its screen; and hooks the window's onscroll.
        /// </summary>
        private void InitMemberVariableHelper()
        {
            this.doc2 = this.doc.documentElement as IHTMLElement2;
            this.doc5 = this.doc as IHTMLDocument5;
            this.body = this.doc.body as HTMLBody;
            this.frameBody = this.doc.body as HTMLFrameSetSiteClass;
            this.frameSetMode = this.frameBody != null;
            this.win2 = this.doc.parentWindow;
            this.win3 = this.win2 as IHTMLWindow3;
            if (this.win2 != null)
            {
                this.screen = this.win2.screen;
                this.screen2 = this.screen as IHTMLScreen2;
            }
            this.win2evt = this.win2 as HTMLWindowEvents2_Event;
            if (this.win2evt != null)
            {
                this.win2evt.onscroll += new HTMLWindowEvents2_onscrollEventHandler(this.win2evt_onscroll);
            }
        }

        public void Dispose()
        {
            if (this.win2evt != null)
            {
                this.win2evt.onscroll -= new HTMLWindowEvents2_onscrollEventHandler(this.win2evt_onscroll);
                this.win2evt = null;
            }
            this.OnScroll = null;
            this.scrollWindow = null;
            this.frameBody = null;
            this.screen2 = null;
            this.screen = null;
            this.win3 = null;
            this.win2 = null;
            this.body = null;
            this.doc5 = null;
            this.doc2 = null;
            this.doc = null;
        }
    }
}

// Stand-in for Internet Explorer's SHDocVw interop library (Interop.SHDocVw, the WebBrowser
// ActiveX control's type library), which no package registry serves. It declares only the
// members that SharedUtilities' WebBrowserHelper and the MyJournalsNS clip window use:
// the control's document, zoom command, address, status bar, Stop, and the two navigation
// events. The real control is a renderer; nothing here rebuilds it.
namespace SHDocVw
{
    public enum OLECMDID
    {
        OLECMDID_OPTICAL_ZOOM = 63,
    }

    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT = 0,
        OLECMDEXECOPT_DONTPROMPTUSER = 2,
    }

    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl);

    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);

    public interface WebBrowser
    {
        object Document { get; }
        string LocationURL { get; }
        bool StatusBar { get; set; }
        void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut);
        void Stop();
        event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
        event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
    }
}

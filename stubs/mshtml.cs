// Stand-in for Internet Explorer's mshtml interop library (Microsoft.mshtml, the HTML document
// object model of the WebBrowser control), which no package registry serves. It declares only
// the types and members that SharedUtilities' WebBrowserHelper reads: the document, its
// body or frame set, elements and their style, the window, its screen and the onscroll event.
// The real library is a renderer; nothing here rebuilds it.
namespace mshtml
{
    public interface IHTMLDOMNode
    {
    }

    public interface IHTMLEventObj
    {
    }

    public interface IHTMLStyle
    {
        string overflow { get; set; }
        object width { get; set; }
        object height { get; set; }
        object top { get; set; }
        object left { get; set; }
        string visibility { get; set; }
    }

    public interface IHTMLElement
    {
        IHTMLStyle style { get; }
        int offsetWidth { get; }
        int offsetHeight { get; }
    }

    public interface IHTMLElement2
    {
        int clientWidth { get; }
        int clientHeight { get; }
        int scrollLeft { get; set; }
        int scrollTop { get; set; }
    }

    public interface HTMLBody : IHTMLElement, IHTMLElement2
    {
        int scrollWidth { get; }
        int scrollHeight { get; }
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
        IHTMLDOMNode removeChild(IHTMLDOMNode oldChild);
    }

    public interface HTMLFrameSetSiteClass : IHTMLElement, IHTMLElement2
    {
    }

    public interface HTMLDivElement : IHTMLElement, IHTMLElement2
    {
        IHTMLDOMNode appendChild(IHTMLDOMNode newChild);
    }

    public interface FramesCollection
    {
        int length { get; }
        object item(ref object pvarIndex);
    }

    public interface IHTMLScreen
    {
        int colorDepth { get; }
        int width { get; }
        int height { get; }
        int availWidth { get; }
        int availHeight { get; }
    }

    public interface IHTMLScreen2
    {
        int deviceXDPI { get; }
        int deviceYDPI { get; }
    }

    public interface IHTMLDocument2
    {
        IHTMLElement body { get; }
        string title { get; set; }
        FramesCollection frames { get; }
        IHTMLWindow2 parentWindow { get; }
        IHTMLElement createElement(string eTag);
    }

    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
    }

    public interface IHTMLDocument5
    {
        string compatMode { get; }
    }

    public interface HTMLDocument : IHTMLDocument2, IHTMLDocument3, IHTMLDocument5
    {
    }

    public interface HTMLDocumentClass : HTMLDocument
    {
    }

    public interface IHTMLWindow2
    {
        IHTMLDocument2 document { get; }
        IHTMLScreen screen { get; }
        void scrollTo(int x, int y);
        void scrollBy(int x, int y);
    }

    public interface IHTMLWindow3
    {
        int screenLeft { get; }
        int screenTop { get; }
    }

    public delegate void HTMLWindowEvents2_onscrollEventHandler(IHTMLEventObj pEvtObj);

    public interface HTMLWindowEvents2_Event
    {
        event HTMLWindowEvents2_onscrollEventHandler onscroll;
    }
}

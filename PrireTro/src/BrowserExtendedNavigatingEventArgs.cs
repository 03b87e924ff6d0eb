using System;
using System.ComponentModel;

namespace PrireTro
{
    /// <summary>
    /// A navigation the page asks for (a link click or a new window): its address and target
    /// frame. Setting Cancel keeps the browser from going there.
    /// </summary>
    public class BrowserExtendedNavigatingEventArgs : CancelEventArgs
    {
        public Uri Url { get; private set; }
        public string Frame { get; private set; }

        public BrowserExtendedNavigatingEventArgs(Uri url, string frame)
        {
            Url = url;
            Frame = frame;
        }
    }
}

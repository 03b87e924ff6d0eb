using System;
using System.IO;
using System.Net;
using System.Threading;

namespace FileDownloader
{
    /// <summary>
    /// Fetches a URL on a background thread and hands it to an IWebBrowserDownloadManager the way
    /// a browser does: start, data and progress for each block read, then completion. A callback
    /// that answers false (the download was aborted) ends the fetch.
    /// </summary>
    public static class UrlDownloader
    {
        public static void Start(string url, IWebBrowserDownloadManager target)
        {
            Thread thread = new Thread(delegate() { Fetch(url, target); });
            thread.IsBackground = true;
            thread.Start();
        }

        private static void Fetch(string url, IWebBrowserDownloadManager target)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                target.OnAborted(false);
                return;
            }
            if (!target.OnStartDownload(uri))
                return;
            try
            {
                WebRequest request = WebRequest.Create(uri);
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    Int64 total = response.ContentLength;
                    Int64 current = 0;
                    byte[] buffer = new byte[64 * 1024];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (!target.OnDataAvailable(buffer, read))
                            return;
                        current += read;
                        if (!target.OnProgress(current, total, url, false))
                            return;
                    }
                }
                target.OnDownloadCompleted(true, url);
            }
            catch (Exception e)
            {
                target.OnDownloadCompleted(false, e.Message);
            }
        }
    }
}

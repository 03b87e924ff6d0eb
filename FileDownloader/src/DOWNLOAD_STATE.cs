using System;

namespace FileDownloader
{
    /// <summary>
    /// Where a download stands, following the callbacks of IWebBrowserDownloadManager.
    /// </summary>
    public enum DOWNLOAD_STATE
    {
        NONE,
        STARTED,
        DOWNLOADING,
        COMPLETED,
        ABORTED
    }
}

/*
 * Declares a contract for an object that reports a download's state, file name and save location,
 * and receives callbacks as the download starts, progresses, delivers data, completes or aborts.
 */
using System;

namespace FileDownloader
{
    public interface IWebBrowserDownloadManager
    {
        DOWNLOAD_STATE GetState();

        String GetSaveFileLocation();

        String GetFileName();

        Boolean OnStartDownload(Uri uri);

        Boolean OnProgress(Int64 currentValue, Int64 totalSize, String statusText, Boolean isFilePath);

        Boolean OnDataAvailable(Byte[] buffer, Int32 bytesAvailable);

        void OnDownloadCompleted(Boolean success, String statusText);

        void OnDownloadCompletedConnectTo();

        void OnAborted(Boolean abortAll);
    }
}

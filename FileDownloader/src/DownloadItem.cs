using System;
using System.Diagnostics;
using System.IO;

namespace FileDownloader
{
    /// <summary>
    /// One download: it saves what the browser hands it through IWebBrowserDownloadManager into a
    /// file of the save folder and tells where it stands. The callbacks may come from another
    /// thread; StateChanged is raised on that thread.
    /// </summary>
    public class DownloadItem : IWebBrowserDownloadManager
    {
        /// <summary>
        /// Guards state and stream. StateChanged is raised after the lock is released, so a handler
        /// that calls back does not run while it is held.
        /// </summary>
        private readonly object m_Lock = new object();
        private DOWNLOAD_STATE m_State = DOWNLOAD_STATE.NONE;
        private string m_sUrl = "";
        private string m_sSaveFolder = "";
        private string m_sFilePath = "";
        private FileStream m_Stream;

        public Int64 CurrentSize;
        public Int64 TotalSize;

        public event EventHandler StateChanged;

        public DownloadItem(string url, string saveFolder)
        {
            // A null URL becomes empty, so GetFileName has a string to fall back on.
            m_sUrl = url ?? "";
            // A null or unusable folder makes OnStartDownload abort rather than throw.
            m_sSaveFolder = saveFolder;
        }

        public DOWNLOAD_STATE GetState()
        {
            return m_State;
        }

        public String GetSaveFileLocation()
        {
            return m_sFilePath;
        }

        public String GetFileName()
        {
            if (m_sFilePath != "")
                return Path.GetFileName(m_sFilePath);
            Uri uri;
            if (Uri.TryCreate(m_sUrl, UriKind.Absolute, out uri))
                return FileNameOf(uri);
            return m_sUrl;
        }

        /// <summary>
        /// Picks the file: the last segment of the URL (the host when it has none) in the save
        /// folder, with " (2)", " (3)"... before the extension when that name is taken.
        /// </summary>
        public Boolean OnStartDownload(Uri uri)
        {
            lock (m_Lock)
            {
                // A download starts only once; a second call returns false and raises no event.
                if (m_State != DOWNLOAD_STATE.NONE)
                    return false;
                m_sUrl = uri.AbsoluteUri;
                try
                {
                    Directory.CreateDirectory(m_sSaveFolder);
                    string sName = FileNameOf(uri);
                    string sPath = Path.Combine(m_sSaveFolder, sName);
                    // For example, "a.zip" taken gives "a (2).zip", then "a (3).zip".
                    for (int i = 2; File.Exists(sPath); i++)
                    {
                        sPath = Path.Combine(m_sSaveFolder, Path.GetFileNameWithoutExtension(sName) + " (" + i + ")" + Path.GetExtension(sName));
                    }
                    // CreateNew throws if the name was taken since the check, which ends in
                    // ABORTED instead of overwriting.
                    m_Stream = new FileStream(sPath, FileMode.CreateNew, FileAccess.Write);
                    m_sFilePath = sPath;
                    m_State = DOWNLOAD_STATE.STARTED;
                }
                catch (Exception)
                {
                    m_State = DOWNLOAD_STATE.ABORTED;
                }
            }
            RaiseStateChanged();
            return m_State == DOWNLOAD_STATE.STARTED;
        }

        public Boolean OnProgress(Int64 currentValue, Int64 totalSize, String statusText, Boolean isFilePath)
        {
            lock (m_Lock)
            {
                // No stream before start or after the end; false tells the caller to stop.
                if (m_Stream == null)
                    return false;
                CurrentSize = currentValue;
                TotalSize = totalSize;
                m_State = DOWNLOAD_STATE.DOWNLOADING;
            }
            RaiseStateChanged();
            return true;
        }

        public Boolean OnDataAvailable(Byte[] buffer, Int32 bytesAvailable)
        {
            lock (m_Lock)
            {
                if (m_Stream == null)
                    return false;
                try
                {
                    m_Stream.Write(buffer, 0, bytesAvailable);
                    m_State = DOWNLOAD_STATE.DOWNLOADING;
                }
                catch (IOException)
                {
                    // A write failure aborts and deletes the partial file, and the false return
                    // stops the caller.
                    EndDownload(false);
                }
            }
            RaiseStateChanged();
            return m_State == DOWNLOAD_STATE.DOWNLOADING;
        }

        public void OnDownloadCompleted(Boolean success, String statusText)
        {
            lock (m_Lock)
            {
                if (m_Stream == null)
                    return;
                EndDownload(success);
            }
            RaiseStateChanged();
        }

        /// <summary>
        /// Opens the finished file with the program Windows has for it.
        /// </summary>
        public void OnDownloadCompletedConnectTo()
        {
            // Only a completed file is opened; an error while opening it is ignored.
            if (m_State != DOWNLOAD_STATE.COMPLETED)
                return;
            try
            {
                Process.Start(m_sFilePath);
            }
            catch (Exception)
            {
            }
        }

        public void OnAborted(Boolean abortAll)
        {
            lock (m_Lock)
            {
                // Ending a download that has already ended does nothing and raises no event.
                if (m_State == DOWNLOAD_STATE.COMPLETED || m_State == DOWNLOAD_STATE.ABORTED)
                    return;
                EndDownload(false);
            }
            RaiseStateChanged();
        }

        /// <summary>
        /// Closes the file; a download that did not succeed leaves no part file behind.
        /// </summary>
        private void EndDownload(bool success)
        {
            if (m_Stream != null)
            {
                m_Stream.Close();
                m_Stream = null;
                if (!success)
                {
                    try
                    {
                        File.Delete(m_sFilePath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // The state is set even without a stream, so an abort before start still ends in
            // ABORTED.
            m_State = success ? DOWNLOAD_STATE.COMPLETED : DOWNLOAD_STATE.ABORTED;
        }

        private void RaiseStateChanged()
        {
            EventHandler handler = StateChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private static string FileNameOf(Uri uri)
        {
            string sName = Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
            if (string.IsNullOrEmpty(sName))
                sName = uri.Host;
            if (string.IsNullOrEmpty(sName))
                sName = "download";
            // Replacing invalid characters, separators among them, keeps the name inside the save
            // folder.
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                sName = sName.Replace(c, '_');
            }
            return sName;
        }
    }
}

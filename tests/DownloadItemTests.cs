/*
 * Drives DownloadItem through the IWebBrowserDownloadManager callbacks: start, data, progress,
 * then completion or abort. It checks the state, the save path and the bytes on disk. The last
 * test has UrlDownloader fetch a file URL into an item and waits for its state to settle.
 */
using System;
using System.IO;
using FileDownloader;
using Xunit;

namespace FrontEnd.Tests
{
    public class DownloadItemTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test and calls Dispose after it, so every test writes
        /// into a fresh folder that is then deleted with its files.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "dl_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_Folder))
                Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void DownloadWritesBothPiecesAndCompletes()
        {
            // The folder does not exist yet, so the item has to create it before writing.
            IWebBrowserDownloadManager item = new DownloadItem("", m_Folder);

            Assert.True(item.OnStartDownload(new Uri("http://example.com/files/report.txt")));
            Assert.Equal(DOWNLOAD_STATE.STARTED, item.GetState());
            // Only the first 3 bytes count, so the trailing 99 must not reach the file: 1,2,3 then
            // 4,5 give the five bytes checked below.
            Assert.True(item.OnDataAvailable(new byte[] { 1, 2, 3, 99 }, 3));
            Assert.True(item.OnProgress(3, 5, "", false));
            Assert.True(item.OnDataAvailable(new byte[] { 4, 5 }, 2));
            item.OnDownloadCompleted(true, "");

            Assert.Equal(DOWNLOAD_STATE.COMPLETED, item.GetState());
            Assert.Equal(Path.Combine(m_Folder, "report.txt"), item.GetSaveFileLocation());
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(item.GetSaveFileLocation()));
        }

        [Fact]
        public void AbortedDownloadEndsAbortedAndTakesNoMoreData()
        {
            Directory.CreateDirectory(m_Folder);
            File.WriteAllText(Path.Combine(m_Folder, "report.txt"), "older");
            IWebBrowserDownloadManager item = new DownloadItem("", m_Folder);

            Assert.True(item.OnStartDownload(new Uri("http://example.com/files/report.txt")));
            // report.txt already exists, so the item is expected to choose report (2).txt rather
            // than overwrite it.
            Assert.Equal(Path.Combine(m_Folder, "report (2).txt"), item.GetSaveFileLocation());
            Assert.True(item.OnDataAvailable(new byte[] { 1, 2 }, 2));
            item.OnAborted(false);

            Assert.Equal(DOWNLOAD_STATE.ABORTED, item.GetState());
            Assert.False(item.OnDataAvailable(new byte[] { 3 }, 1));
            // A completion after an abort must leave the state ABORTED, and the partial file must
            // be gone.
            item.OnDownloadCompleted(true, "");
            Assert.Equal(DOWNLOAD_STATE.ABORTED, item.GetState());
            Assert.False(File.Exists(item.GetSaveFileLocation()));
        }

        [Fact]
        public void UrlDownloaderFetchesTheUrlIntoTheItem()
        {
            string source = Path.Combine(Path.GetTempPath(), "src_" + Guid.NewGuid().ToString("N") + ".bin");
            byte[] data = new byte[200000];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(source, data);
            DownloadItem item = new DownloadItem("", m_Folder);
            var done = new System.Threading.ManualResetEventSlim();
            item.StateChanged += delegate
            {
                // Setting the event on ABORTED too ends the wait at once on failure, and the state
                // assert below then reports it.
                if (item.GetState() == DOWNLOAD_STATE.COMPLETED || item.GetState() == DOWNLOAD_STATE.ABORTED)
                    done.Set();
            };

            UrlDownloader.Start(new Uri(source).AbsoluteUri, item);

            Assert.True(done.Wait(10000));
            File.Delete(source);
            Assert.Equal(DOWNLOAD_STATE.COMPLETED, item.GetState());
            Assert.Equal(data, File.ReadAllBytes(item.GetSaveFileLocation()));
        }
    }
}

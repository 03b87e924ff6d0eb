using System;
using System.Diagnostics;
using System.IO;

namespace GestureEventManager
{
    /// <summary>
    /// Runs the outside thumbnail program that renders the favourites' pages. It is told the title
    /// of the window it answers (by WM_COPYDATA) and the title to give its own window, by which the
    /// owner finds it. One copy runs at a time.
    /// </summary>
    static class ThumbnailExtractorProcess
    {
        private const string EXTRACTOR_FILE_NAME = "ThumbnailExtractor.exe";

        private static Process process;

        public static void Start(string ownerTitle, string extractorTitle)
        {
            Close();
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, EXTRACTOR_FILE_NAME);
            // Without the program the favourites are listed with no thumbnails.
            if (!File.Exists(fileName))
            {
                return;
            }
            process = Process.Start(fileName, "\"" + ownerTitle + "\" \"" + extractorTitle + "\"");
        }

        /// <summary>
        /// Asks the program to close its window and ends it if it has not gone within a second.
        /// </summary>
        public static void Close()
        {
            if (process == null)
            {
                return;
            }

            try
            {
                if (!process.HasExited)
                {
                    process.CloseMainWindow();
                    if (!process.WaitForExit(1000))
                    {
                        process.Kill();
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // The process has already gone.
            }
            process.Dispose();
            process = null;
        }
    }
}

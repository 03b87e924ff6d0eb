using System;
using System.IO;

namespace SharedUtilities
{
    public static class WCConstant
    {
        /// <summary>
        /// The journal program's data folder under the user's application data.
        /// </summary>
        public static readonly string AppDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MyJournal");

        /// <summary>
        /// Where the journal file and the clip snapshots go, with its trailing separator.
        /// </summary>
        public static readonly string AppDirWebClip = Path.Combine(AppDir, "WebClip") + Path.DirectorySeparatorChar;
    }
}

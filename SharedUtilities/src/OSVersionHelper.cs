/*
 * Classifies the running Windows version from Environment.OSVersion as XP, Vista, Win7 or Other,
 * using its major and minor numbers. The value is worked out again on each read of CurrentVersion.
 */
using System;
using System.Windows;

namespace SharedUtilities
{
    public class OSVersionHelper
    {
        public enum OSVersion
        {
            XP,    // 5.1  
            Vista, // 6.0  
            Win7,  // 6.1  
            /// <summary>
            /// Covers every version not matched exactly by the entries above.
            /// </summary>
            Other,
        }


        /// OS Major  Major Revision  Minor  Minor Revision
        /// ------------------------------------------------
        /// XP        5              1      0        
        /// Vista     6              0      0
        /// Win7      6              1      0
        public static OSVersion CurrentVersion
        {
            get
            {
                int major = Environment.OSVersion.Version.Major;
                int majorRevision = Environment.OSVersion.Version.MajorRevision;
                int minor = Environment.OSVersion.Version.Minor;
                int minorRevision = Environment.OSVersion.Version.MinorRevision;

                // Only major and minor are compared: 5.1 gives XP, 6.0 gives Vista and 6.1 gives
                // Win7. Anything else, such as 5.2 or 6.2, gives Other.
                if (major == 5 && minor == 1)
                {
                    return OSVersion.XP;
                }
                else if (major == 6 && minor == 0)
                {
                    return OSVersion.Vista;
                }
                else if (major == 6 && minor == 1)
                {
                    return OSVersion.Win7;
                }
                else
                {
                    return OSVersion.Other;
                }
            }
        }
    }
}

using System.Reflection;
using System.Threading;

namespace SharedUtilities
{
    /// <summary>
    /// One named mutex per program tells whether a copy of it already runs.
    /// </summary>
    public static class SingleInstance
    {
        private static Mutex lockMutex;

        private static string MutexName
        {
            get { return "SingleInstance." + Assembly.GetEntryAssembly().GetName().Name; }
        }

        /// <summary>
        /// True when no other copy runs. The mutex is let go at once.
        /// </summary>
        public static bool CheckSingleton()
        {
            bool createdNew;
            using (new Mutex(false, MutexName, out createdNew))
            {
            }
            return createdNew;
        }

        /// <summary>
        /// True for the first copy, which then holds the mutex for as long as it runs.
        /// </summary>
        public static bool CheckSingletonLock()
        {
            bool createdNew;
            Mutex mutex = new Mutex(true, MutexName, out createdNew);
            if (createdNew)
            {
                lockMutex = mutex;
            }
            else
            {
                mutex.Dispose();
            }
            return createdNew;
        }
    }
}

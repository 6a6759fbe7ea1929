/*
 * Takes a named mutex: the first caller gets it owned, and any later process that finds the name
 * already exists exits with code -1.
 */
using System;
using System.Threading;

namespace IOGuide2.AutoUpdater.Common.Utilities
{
    public static class MutexUtility
    {
        public static Mutex CreateMutexInstance(string mutexName)
        {
            var mutex = new Mutex(true, mutexName, out bool createdNew);

            if (createdNew)
            {
                return mutex;
            }
            
            Environment.Exit(-1);

            return null;
        }
    }
}

/*
 * Holds the log folder name, the shared Console created by INIT, and the timestamp format used in
 * log names and entries.
 */
using System;


namespace Vision.Reporter
{
    public static class VisionReporterUtility
    {
        public const string LogRoot = "Runtime Log";

        public static Console Console;

        public static void INIT()
        {
            Console = new Console();
        }

        internal static string Now() 
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:ffff");
        }
    }
}

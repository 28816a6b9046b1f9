/*
 * Appends errors, asserts and exceptions with their stack traces to one file per session. Warnings
 * and plain logs are skipped.
 */
using System;
using System.IO;
using UnityEngine;

namespace Vision.Reporter
{
    internal class FileLogerFull : ILogger
    {
        private string fileName;
        public FileLogerFull()
        {
            // This relative folder matches VisionReporterUtility.LogRoot, and both resolve against
            // the working directory.
            if (!Directory.Exists("Runtime Log"))
            {
                Directory.CreateDirectory("Runtime Log");
                System.Threading.Thread.Sleep(100);
            }

            // The timestamp format uses colons, which are invalid in Windows file names, so they
            // become dashes.
            fileName = Path.Combine(VisionReporterUtility.LogRoot, "err_" + VisionReporterUtility.Now().Replace(':','-') + ".log");
        }

        public void AppendLog(LogType type, string message, string stackTrace)
        {
            if (type == LogType.Warning)
                return;
            if (type == LogType.Log)
                return;
            // Opens, appends and closes the file on each message, creating it on the first write.
            File.AppendAllText(fileName, GetFormatLog(type, message, stackTrace));
        }

        internal string GetFormatLog(LogType type, string message, string stackTrace)
        {
            return string.Format("\n{0}\t{1}:\t{2}\n{3}", type, VisionReporterUtility.Now(), message,stackTrace);
        }
    }
}

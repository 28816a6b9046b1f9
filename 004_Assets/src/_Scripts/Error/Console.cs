/*
 * Subscribes to Unity's logMessageReceived and sends each message to a short file log and a full
 * error log, skipping known noisy messages. During the startup state it also forwards the message
 * to the launcher. Every instance adds its own subscription.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Vision.Reporter
{
    public class Console
    {
        private ILogger SampleLog = new FileLogerSample();
        private ILogger FullLog = new FileLogerFull();
        public Console()
        {
            UnityEngine.Application.logMessageReceived += Application_logMessageReceived;
        }

        internal void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            // Messages containing this text are dropped entirely, including the launcher
            // forwarding below.
            if (condition.Contains("Screen position out of view frustum")) return;

            // These two filters skip only the file logs; matching messages still reach the
            // launcher.
            if(condition.Contains("注册字体")==false&&condition.Contains("donsent support glow effect")==false)
            {
                SampleLog.AppendLog(type, condition, stackTrace);
                FullLog.AppendLog(type, condition, stackTrace);
            }

            if (VisionApp.AppState == ApplicationState.启动)
            {
                ApplicationLauncher.Log(condition);
            }
        }
    }
}

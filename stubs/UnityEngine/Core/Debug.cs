// Stands in for Unity's engine (no rendering): Debug and its logger. Messages go to the console (stdout for logs,
// stderr for warnings, errors and exceptions; EngineHost.LogToConsole turns this off) and to
// Application.logMessageReceivedThreaded at once and logMessageReceived on the main thread, with a stack trace.
using System;
using System.Diagnostics;
using System.Text;

namespace UnityEngine
{
    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(LogType logType, object message, Object context);
        void Log(object message);
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
        void LogFormat(LogType logType, string format, params object[] args);
        void LogException(Exception exception);
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; logEnabled = true; filterLogType = LogType.Log; }
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }

        public bool IsLogTypeAllowed(LogType logType)
            => logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);

        static string Text(object message) => message == null ? "Null" : message.ToString();
        public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", Text(message)); }
        public void Log(LogType logType, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, "{0}", Text(message)); }
        public void Log(object message) => Log(LogType.Log, message);
        public void Log(string tag, object message) => Log(LogType.Log, tag + ": " + Text(message));
        public void LogWarning(string tag, object message) => Log(LogType.Warning, tag + ": " + Text(message));
        public void LogError(string tag, object message) => Log(LogType.Error, tag + ": " + Text(message));
        public void LogFormat(LogType logType, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, format, args); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args); }
        public void LogException(Exception exception) => LogException(exception, null);
        public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
    }

    sealed class DebugLogHandler : ILogHandler
    {
        static readonly object s_Lock = new object();

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            Emit(text, Application.HasLogListeners ? StackTraceText() : "", logType);
        }

        public void LogException(Exception exception, Object context)
        {
            if (exception == null) { LogFormat(LogType.Error, context, "{0}", "Null exception"); return; }
            Emit(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception, exception);
        }

        static void Emit(string text, string stack, LogType type, Exception exception = null)
        {
            if (EngineHost.LogToConsole)
                lock (s_Lock)
                {
                    // as Unity's, a log never throws: at shutdown (finalizers) the console may be closed already
                    try
                    {
                        if (type == LogType.Log) Console.Out.WriteLine(text);
                        else Console.Error.WriteLine((type == LogType.Exception ? exception.ToString() : type + ": " + text));
                    }
                    catch (Exception) { }
                }
            Application.RaiseLog(text, stack, type);
        }

        /// <summary>The calling code's frames, in Unity's "Type:Method (args)" form.</summary>
        static string StackTraceText()
        {
            var sb = new StringBuilder();
            foreach (var f in new StackTrace(2, false).GetFrames() ?? new StackFrame[0])
            {
                var m = f.GetMethod();
                if (m?.DeclaringType == null || m.DeclaringType.Assembly == typeof(Debug).Assembly) continue;
                sb.Append(m.DeclaringType.FullName).Append(':').Append(m.Name).Append(" (");
                var ps = m.GetParameters();
                for (int i = 0; i < ps.Length; i++) sb.Append(i > 0 ? "," : "").Append(ps[i].ParameterType.Name);
                sb.Append(")\n");
            }
            return sb.ToString();
        }
    }

    public static class Debug
    {
        static readonly ILogger s_Logger = new Logger(new DebugLogHandler());
        public static ILogger unityLogger => s_Logger;
        /// <summary>
        /// Always false in this stub, whereas Unity gives true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => s_Logger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => s_Logger.Log(LogType.Log, message, context);
        public static void LogFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Log, format, args);
        public static void LogFormat(Object context, string format, params object[] args) => ((Logger)s_Logger).LogFormat(LogType.Log, context, format, args);
        public static void LogWarning(object message) => s_Logger.Log(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => s_Logger.Log(LogType.Warning, message, context);
        public static void LogWarningFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Warning, format, args);
        public static void LogWarningFormat(Object context, string format, params object[] args) => ((Logger)s_Logger).LogFormat(LogType.Warning, context, format, args);
        public static void LogError(object message) => s_Logger.Log(LogType.Error, message);
        public static void LogError(object message, Object context) => s_Logger.Log(LogType.Error, message, context);
        public static void LogErrorFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Error, format, args);
        public static void LogErrorFormat(Object context, string format, params object[] args) => ((Logger)s_Logger).LogFormat(LogType.Error, context, format, args);
        public static void LogException(Exception exception) => s_Logger.LogException(exception);
        public static void LogException(Exception exception, Object context) => s_Logger.LogException(exception, context);
        public static void LogAssertion(object message) => s_Logger.Log(LogType.Assert, message);
        public static void LogAssertion(object message, Object context) => s_Logger.Log(LogType.Assert, message, context);
        public static void LogAssertionFormat(string format, params object[] args) => s_Logger.LogFormat(LogType.Assert, format, args);

        /// <summary>
        /// These checks run in every build here, while Unity compiles Debug.Assert calls only where
        /// UNITY_ASSERTIONS is defined.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) s_Logger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) s_Logger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, Object context) { if (!condition) s_Logger.Log(LogType.Assert, "Assertion failed", context); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) s_Logger.Log(LogType.Assert, message, context); }
        public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) s_Logger.LogFormat(LogType.Assert, format, args); }

        // Lines are drawn in the Scene view only; with no rendering there is nothing to draw.
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Does nothing in this stub, while in the Unity Editor it pauses play mode.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }
}

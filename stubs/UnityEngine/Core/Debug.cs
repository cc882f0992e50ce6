// Stand-in for the engine's Debug (UnityEngine): each log prints one line to standard output with its level
// ("[Log] text", "[Warning] text", "[Error] text", "[Exception] ...", "[Assert] ...") and raises
// Application.logMessageReceived; the Draw* calls draw nothing.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            WriteLine(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        /// <summary>
        /// Both Assert overloads always run here, while Unity marks Debug.Assert as conditional on
        /// UNITY_ASSERTIONS, so builds without that symbol drop the calls.
        /// </summary>
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        private static void Write(LogType type, object message)
        {
            // Every type but Exception passes an empty stack trace to logMessageReceived here,
            // where Unity fills one in according to its stack trace log settings.
            WriteLine(type, message == null ? "Null" : message.ToString(), "");
        }

        private static void WriteLine(LogType type, string text, string stackTrace)
        {
            string line = text;
            if (type == LogType.Exception && stackTrace.Length > 0)
            {
                line += " | " + stackTrace.Trim();
            }
            line = line.Replace("\r\n", " | ").Replace('\n', ' ').Replace('\r', ' ');
            Console.Out.WriteLine("[" + Label(type) + "] " + line);
            Console.Out.Flush();
            Application.RaiseLogMessage(text, stackTrace, type);
        }

        private static string Label(LogType type)
        {
            switch (type)
            {
                case LogType.Warning:
                    return "Warning";
                case LogType.Error:
                    return "Error";
                case LogType.Exception:
                    return "Exception";
                case LogType.Assert:
                    return "Assert";
                default:
                    return "Log";
            }
        }
    }
}

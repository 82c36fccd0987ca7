// Stand-in for UnityEngine.Debug: log lines go to Engine.Log; warnings, errors and exceptions are
// marked "[warning] ", "[error] " and "[exception] ".
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Engine.Log?.Invoke(Text(message));
        public static void LogWarning(object message) => Engine.Log?.Invoke("[warning] " + Text(message));
        public static void LogError(object message) => Engine.Log?.Invoke("[error] " + Text(message));
        public static void LogException(Exception exception) => Engine.Log?.Invoke("[exception] " + exception);
    }
}

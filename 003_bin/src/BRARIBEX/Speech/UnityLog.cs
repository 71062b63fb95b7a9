using UnityEngine;

namespace BRARIBEX.Speech
{
    /// <summary>
    /// The speech library's log: hands each line to Unity's console (callers may log from worker threads).
    /// </summary>
    public static class UnityLog
    {
        private const string TAG = "[BRARIBEX.Speech]";

        public static void Log(string message)
        {
            Debug.Log(TAG + " " + message);
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(TAG + " " + message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(TAG + " " + message);
        }
    }
}

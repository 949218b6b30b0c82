// Stand-in for UnityEngine.Debug: log lines go to a sink that tests can read (echoed to stderr when UNITY_LOG=1).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        internal static readonly List<KeyValuePair<LogType, string>> Logs = new List<KeyValuePair<LogType, string>>();
        private static readonly bool echo = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Logs.Add(new KeyValuePair<LogType, string>(type, text));
            if (echo)
            {
                Console.Error.WriteLine(type + ": " + text);
            }
        }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        /// <summary>
        /// Writes nothing, so values live only in this dictionary for the process; Unity writes
        /// them to persistent storage.
        /// </summary>
        public static void Save()
        {
        }
    }
}

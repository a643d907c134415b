/*
 * Messages are routed to Unity's console at three levels, each written as "[LEVEL] - message".
 * Every public logging method and both switches carry Conditional("FY_LOGGING"), so calls to them
 * are dropped at call sites compiled without that symbol, while IsEnabled stays callable in every
 * build. Two static switches gate output: a global switch and one switch per level. The
 * level-specific wrappers format their arguments and pass through Write, and the Log overloads
 * check the switches themselves. Both paths pick the Unity method for the level and add the same
 * prefix.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace Teldelix.Combustion.Logging
{

    public static class Logger
    {

        /// <summary>
        /// Indexed by the LogLevel value, so each level's integer must match this order: 0 is INFO,
        /// 1 is WARNING and 2 is ERROR.
        /// </summary>
        private static readonly string[] LogLevelStrings = new string[] { "INFO", "WARNING", "ERROR" };

        private static bool _systemEnabled = true;
        /// <summary>
        /// One switch per level, indexed like LogLevelStrings; all levels start enabled.
        /// </summary>
        private static bool[] _levelsEnabled = new bool[] { true, true, true };

        /// <summary>
        /// Without FY_LOGGING the caller's call is removed, so the switch keeps its default and
        /// logging stays enabled for IsEnabled.
        /// </summary>
        [Conditional(@"FY_LOGGING")]
        public static void ToggleSystemEnabled(bool enabled)
        {
            _systemEnabled = enabled;
        }

        [Conditional(@"FY_LOGGING")]
        public static void SetLevelEnabled(LogLevel level, bool enabled)
        {
            _levelsEnabled[(int)level] = enabled;
        }

        /// <summary>
        /// Not conditional, so callers can test this in any build; it returns false while the
        /// global switch is off, whatever the level switch says.
        /// </summary>
        public static bool IsEnabled(LogLevel level)
        {
            if (!_systemEnabled)
            {
                return (false);
            }

            return (_levelsEnabled[(int)level]);
        }

        /// <summary>
        /// INFO
        /// </summary>
        /// <param name="message"></param>
        [Conditional(@"FY_LOGGING")]
        public static void LogInfo(object message) { Write(LogLevel.Info, message); }

        [Conditional(@"FY_LOGGING")]
        public static void LogInfo(string format, object arg0) { Write(LogLevel.Info, string.Format(format, arg0)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogInfo(string format, object arg0, object arg1) { Write(LogLevel.Info, string.Format(format, arg0, arg1)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogInfo(string format, object arg0, object arg1, object arg2) { Write(LogLevel.Info, string.Format(format, arg0, arg1, arg2)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogInfo(string format, object[] args) { Write(LogLevel.Info, string.Format(format, args)); }

        /// <summary>
        /// WARNING
        /// </summary>
        /// <param name="message"></param>
        [Conditional(@"FY_LOGGING")]
        public static void LogWarn(object message) { Write(LogLevel.Warning, message); }

        [Conditional(@"FY_LOGGING")]
        public static void LogWarn(string format, object arg0) { Write(LogLevel.Warning, string.Format(format, arg0)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogWarn(string format, object arg0, object arg1) { Write(LogLevel.Warning, string.Format(format, arg0, arg1)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogWarn(string format, object arg0, object arg1, object arg2) { Write(LogLevel.Warning, string.Format(format, arg0, arg1, arg2)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogWarn(string format, object[] args) { Write(LogLevel.Warning, string.Format(format, args)); }

        /// <summary>
        /// ERROR
        /// </summary>
        /// <param name="message"></param>
        [Conditional(@"FY_LOGGING")]
        public static void LogError(object message) { Write(LogLevel.Error, message); }

        [Conditional(@"FY_LOGGING")]
        public static void LogError(string format, object arg0) { Write(LogLevel.Error, string.Format(format, arg0)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogError(string format, object arg0, object arg1) { Write(LogLevel.Error, string.Format(format, arg0, arg1)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogError(string format, object arg0, object arg1, object arg2) { Write(LogLevel.Error, string.Format(format, arg0, arg1, arg2)); }

        [Conditional(@"FY_LOGGING")]
        public static void LogError(string format, object[] args) { Write(LogLevel.Error, string.Format(format, args)); }

        /// <summary>
        /// Base logging method...
        /// </summary>
        /// <param name="level"></param>
        /// <param name="message"></param>
        [Conditional(@"FY_LOGGING")]
        public static void Log(LogLevel level, object message)
        {
            // Both switches are checked before any formatting work is done.
            if (!_systemEnabled || !_levelsEnabled[(int)level])
            {
                return;
            }

            Action<object> loggingMethod = GetLoggingMethod(ref level);
            // For example, LogLevel.Warning with message "low disk" writes "[WARNING] - low disk"
            // through Debug.LogWarning.
            loggingMethod(@"[" + LogLevelStrings[(int)level] + @"] - " + message);
        }

        [Conditional(@"FY_LOGGING")]
        public static void Log(LogLevel level, string format, object arg0)
        {
            if (!_systemEnabled || !_levelsEnabled[(int)level])
            {
                return;
            }

            Action<object> loggingMethod = GetLoggingMethod(ref level);
            string formatted = string.Format(format, arg0);
            loggingMethod(@"[" + LogLevelStrings[(int)level] + @"] - " + formatted);
        }

        [Conditional(@"FY_LOGGING")]
        public static void Log(LogLevel level, string format, object arg0, object arg1)
        {
            if (!_systemEnabled || !_levelsEnabled[(int)level])
            {
                return;
            }

            Action<object> loggingMethod = GetLoggingMethod(ref level);
            string formatted = string.Format(format, arg0, arg1);
            loggingMethod(@"[" + LogLevelStrings[(int)level] + @"] - " + formatted);
        }

        [Conditional(@"FY_LOGGING")]
        public static void Log(LogLevel level, string format, object arg0, object arg1, object arg2)
        {
            if (!_systemEnabled || !_levelsEnabled[(int)level])
            {
                return;
            }

            Action<object> loggingMethod = GetLoggingMethod(ref level);
            string formatted = string.Format(format, arg0, arg1, arg2);
            loggingMethod(@"[" + LogLevelStrings[(int)level] + @"] - " + formatted);
        }

        [Conditional(@"FY_LOGGING")]
        public static void Log(LogLevel level, string format, object[] args)
        {
            if (!_systemEnabled || !_levelsEnabled[(int)level])
            {
                return;
            }

            Action<object> loggingMethod = GetLoggingMethod(ref level);
            string formatted = string.Format(format, args);
            loggingMethod(@"[" + LogLevelStrings[(int)level] + @"] - " + formatted);
        }

        // The wrappers write through this: a call to the conditional Log from inside this file
        // would be compiled out here, where FY_LOGGING is not defined.
        private static void Write(LogLevel level, object message)
        {
            if (IsEnabled(level))
                GetLoggingMethod(ref level)(@"[" + LogLevelStrings[(int)level] + @"] - " + message);
        }

        /// <summary>
        /// Warning maps to Debug.LogWarning and Error to Debug.LogError; every other value falls
        /// through to Debug.Log.
        /// </summary>
        private static Action<object> GetLoggingMethod(ref LogLevel level)
        {
            switch (level)
            {

                case LogLevel.Warning:
                    return (UnityEngine.Debug.LogWarning);

                case LogLevel.Error:
                    return (UnityEngine.Debug.LogError);

            }

            return (UnityEngine.Debug.Log);
        }

    }

} // end namespace

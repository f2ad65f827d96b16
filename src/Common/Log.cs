using System;
using System.IO;

namespace NorriTia.Common
{
    /// <summary>
    /// Appends timestamped lines to Constants.LOG_PATH + LOG_NAME; a failed write is dropped.
    /// </summary>
    class Log
    {
        private static readonly object _lock = new object();

        public static void Info(string msg)
        {
            Write(LogType.Info, msg);
        }

        public static void Warning(string msg)
        {
            Write(LogType.Warning, msg);
        }

        public static void Error(string msg)
        {
            Write(LogType.Error, msg);
        }

        public static void Error(Exception e)
        {
            Write(LogType.Error, e.ToString());
        }

        public static void Error(string msg, Exception e)
        {
            Write(LogType.Error, msg + " " + e);
        }

        private static void Write(LogType type, string msg)
        {
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(Constants.LOG_PATH);
                    File.AppendAllText(Constants.LOG_PATH + Constants.LOG_NAME,
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + msg + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

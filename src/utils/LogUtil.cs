using System;
using System.IO;

namespace QGWinClass.utils
{
    public class LogUtil
    {
        private static readonly object logLock = new object();
        /// <summary>
        /// Logs live in "log" under the program folder. EMailSendUtilClass attaches every file
        /// found there.
        /// </summary>
        private static String logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");

        public static String LogPath
        {
            get { return logPath; }
        }

        public static void Log(LogType type, String message)
        {
            // One lock for all log types, so appends from different threads never interleave.
            lock (logLock)
            {
                try
                {
                    Directory.CreateDirectory(logPath);
                    // One file per type and day, e.g. type HTTP_LOG writes HTTP_LOG_yyyyMMdd.log.
                    String file = Path.Combine(logPath, type + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
                    File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
                catch (Exception e)
                {
                    // Logging failures never propagate to the caller.
                    Console.WriteLine("LogUtil failure==" + e.Message);
                }
            }
        }
    }
}

/*
 * Every write ends in LogErrorLine, which appends one timestamped entry per call. Both LogToFile
 * overloads read the folder from errLogPath, and LogException writes an exception as its ToString
 * text.
 */
using System;
using System.Configuration;
using System.IO;

namespace Common.Business.Components
{
    /// <summary>
    /// Appends dated entries to log files; LogToFile writes to the folder of the "errLogPath"
    /// setting.
    /// </summary>
    public static class CommonLogger
    {
        public static void LogToFile(string file, Exception ex)
        {
            LogException(file, ConfigurationManager.AppSettings["errLogPath"], ex);
        }

        public static void LogToFile(string file, Exception ex, string sql)
        {
            // The exception entry is appended before the SQL entry, so the two get separate
            // timestamps.
            LogToFile(file, ex);
            LogErrorLine(file, ConfigurationManager.AppSettings["errLogPath"], sql);
        }

        public static void LogErrorLine(string file, string path, string line)
        {
            // Creates the folder on first use and leaves an existing folder as it is.
            Directory.CreateDirectory(path);
            File.AppendAllText(Path.Combine(path, file), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line + Environment.NewLine);
        }

        public static void LogException(string file, string path, Exception ex)
        {
            LogErrorLine(file, path, ex.ToString());
        }
    }
}

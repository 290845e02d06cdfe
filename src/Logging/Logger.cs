using System;
using System.IO;

namespace RSSTray.Logging
{
    /// <summary>
    /// Appends one time-stamped line a call to RSSTray.log beside the program, from any thread.
    /// </summary>
    class Logger
    {
        static readonly object _lock = new object();

        public static void writeLog(string message)
        {
            lock (_lock)
            {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "RSSTray.log", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }

        public static void writeLog(Exception ex)
        {
            writeLog(ex.GetType().Name + ": " + ex.Message);
        }
    }
}

using System;
using System.IO;

namespace CommonLib
{
    /// <summary>
    /// Журнал программы: строки с отметкой времени в файле рядом с программой.
    /// </summary>
    public static class ApplicationLogger
    {
        private static readonly object sync = new object();

        public static string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MethodicCreation.log"); }
        }

        public static void Log(string message)
        {
            lock (sync)
            {
                File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}{2}", DateTime.Now, message, Environment.NewLine));
            }
        }
    }
}

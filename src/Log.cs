/*
 * Appends each exception, with the local time and its full text, to Log/Error.log under the
 * application base directory, creating the folder when it is missing.
 */
using System;
using System.IO;

namespace ZenviNo
{
    public static class Log
    {
        /// <summary>
        /// 错误写入程序目录下的 Log/Error.log
        /// </summary>
        public static void SaveError(Exception ex)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, "Error.log"), DateTime.Now + " " + ex + Environment.NewLine);
        }
    }
}

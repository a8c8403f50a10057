/*
 * Appends a line of timestamp, page, method and message to a per-type daily file named
 * logType_yyyyMMdd.log, in the folder that the LogFolder app setting maps to.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace FT
{
    public class LogWriter
    {
        private static readonly object objLock = new object();

        public static void WriteLog(string pageName, string methodName, string message, string logType)
        {
            string strLogFolder = HostingEnvironment.MapPath(ConfigurationManager.AppSettings["LogFolder"]);
            // One timestamp serves both the line and the file name, so an entry written around
            // midnight lands in the file of the day it is stamped with.
            DateTime dtNow = DateTime.Now;
            string strLine = dtNow.ToString("yyyy-MM-dd HH:mm:ss") + " | " + pageName + " | " + methodName + " | " + message;

            lock (objLock)
            {
                Directory.CreateDirectory(strLogFolder);
                File.AppendAllText(Path.Combine(strLogFolder, logType + "_" + dtNow.ToString("yyyyMMdd") + ".log"), strLine + Environment.NewLine);
            }
        }
    }
}

/*
 * Keeps a root folder of daily log folders. The constructor tries to create the root and ignores
 * any failure. InvokeLog opens an .html TextLog inside the folder for the current day and tracks
 * it so that Close can shut every tracked log. ClearDirectories deletes day folders once they
 * reach a given age.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.IO;
using System.IO.Compression;
using System.Web;

namespace Launcher.Service.Log
{
    public class ErrorHelperCore
    {
        /// <summary>
        /// 오늘 날짜에 해당하는 폴더 명
        /// </summary>
        public static string GetTodayDirectoryName()
        {
            // The dots are literal whatever the locale, so the name is a single folder such as
            // "13.12.2026" and never holds a separator such as "/".
            return DateTime.Now.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Every log handed out by InvokeLog, in creation order, until Close or RemoveILoger drops
        /// it.
        /// </summary>
        List<ILog> amILogerList = new List<ILog>();

        string amWorkingDirectory = string.Empty;
        public string WorkingDirectory
        {
            get
            {
                return amWorkingDirectory;
            }
        }

        public ErrorHelperCore(string workdir)
        {
            amWorkingDirectory = workdir;
            try
            {
                if (!Directory.Exists(amWorkingDirectory))
                {
                    Directory.CreateDirectory(amWorkingDirectory);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// With workdir "logs" and filename "main", the file is logs\&lt;dd.MM.yyyy&gt;\main.html.
        /// Directory errors are not caught here. Calling it twice with the same name creates and
        /// tracks two separate loggers.
        /// </summary>
        public ILog InvokeLog(string filename)
        {
            string td = Path.Combine(amWorkingDirectory, GetTodayDirectoryName());

            if (!Directory.Exists(td))
            {
                Directory.CreateDirectory(td);
            }

            string ext = ".html";
            string fullname = Path.Combine(td, filename + ext);
            ILog oRet = new TextLog();
            oRet.Initialize(fullname);
            amILogerList.Add(oRet);
            return oRet;
        }

        bool RemoveILoger(ILog iLoger)
        {
            // The log is closed even when it is not in the list, in which case the method returns
            // false.
            iLoger.Close();
            return this.amILogerList.Remove(iLoger);
        }

        /// <summary>
        /// 모든 로그 인스턴스를 닫는다.
        /// </summary>
        public void Close()
        {
            for (int i = 0; i < amILogerList.Count; i++)
            {
                amILogerList[i].Close();
            }
            // Clearing the list means a second Close does not touch loggers that were already
            // closed.
            amILogerList.Clear();
        }

        public void ClearDirectories(int older_than_days)
        {
            try
            {
                string[] olddir = Directory.GetDirectories(amWorkingDirectory);
                foreach (string dir in olddir)
                {
                    try
                    {
                        // Age comes from the folder's creation time, not its name, and the
                        // comparison is strict. With 7, a folder 7.5 days old is deleted and one
                        // exactly 7 days old is kept. With 0, every folder is tried, today's
                        // included.
                        if (DateTime.Now.Subtract(Directory.GetCreationTime(dir)).TotalDays > older_than_days)
                        {
                            Directory.Delete(dir, true);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}

/*
 * Creates the reading database file on demand and counts its log rows through a fresh TA for each
 * call. Exceptions are written through ExceptionHandler instead of thrown, so on failure callers
 * get false or zero.
 */
using System;
using System.IO.Ports;
using System.Linq;
using SelveLix.Common;
using System.IO;

namespace SelveLix.Sensors.Temperature
{
    public static class DatabaseChecker
    {
        /// <summary>
        /// Returns whether a database was created or not.
        /// </summary>
        public static bool CreateDatabaseIfNecessary(string path)
        {
            // Stays false when the file already exists, even though a database is then present,
            // and also when CreateDatabase throws.
            bool result = false;
            
            if (!File.Exists(path))
            {
                try
                {
                    TA context = new TA(path);
                    context.CreateDatabase();
                    result = true;
                }
                catch (Exception e)
                {
                    ExceptionHandler.Write(e.ToString());
                }
            }

            return result;
        }

        public static long GetLogCount(string folder)
        {
            long count = 0;
            // Only the folder varies, because the file name is fixed; a missing file gives 0 and
            // is not created here.
            string path = Path.Combine(folder, "ta.sdf");
            
            if (File.Exists(path))
            {
                try
                {
                    TA context = new TA(path);
                    count = context.Logs.Count();
                }
                catch (Exception e)
                {
                    ExceptionHandler.Write(e.ToString());
                }
            }

            return count;
        }
    }
}

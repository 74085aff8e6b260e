using System;
using System.IO;

namespace IXVEVO.Libraries.TextLog
{
    /// <summary>
    /// A text log. Each call appends one entry to the log file: the time, the kind of entry and
    /// the text.
    /// </summary>
    public class LogClass
    {
        private string m_strLogFilename = "";

        public LogClass(string strLogFilename)
        {
            this.m_strLogFilename = strLogFilename;
        }

        public void LogRoutineIn(string strRoutine)
        {
            WriteLine("IN", strRoutine);
        }

        public void LogRoutineOut(string strRoutine)
        {
            WriteLine("OUT", strRoutine);
        }

        public void LogStatus(string strStatus)
        {
            WriteLine("STATUS", strStatus);
        }

        public void LogException(string strException)
        {
            WriteLine("EXCEPTION", strException);
        }

        /// <summary>
        /// Appends one entry to the log file. A log that cannot be written must not stop the
        /// caller, so a failure is dropped.
        /// </summary>
        private void WriteLine(string strKind, string strText)
        {
            try
            {
                File.AppendAllText(this.m_strLogFilename, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1:s} {2:s}{3:s}",
                    DateTime.Now, strKind, strText, Environment.NewLine));
            }
            catch (Exception)
            {
            }
        }
    }
}

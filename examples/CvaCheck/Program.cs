/*
 * Parses the command line, hands the CVA file and the machine's identity to CvaFile, and prints
 * the package's title, version, reboot flag, install code with its text, and the trace CvaFile
 * built. The argument and file checks run before the log exists, so those failures print a message
 * and return 1 without writing a log. Any exception after that point is logged, printed and also
 * gives 1.
 */
using System;
using System.IO;
using IXVEVO.Libraries.Cva;
using IXVEVO.Libraries.TextLog;

namespace IXVEVO.Examples.CvaCheck
{
    /// <summary>
    /// Checks one CVA file against the system id, OS, BIOS version, BIOS date and devices given on
    /// the command line and prints the package's status. The log goes to CvaCheck.log in the
    /// current folder.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            const string strLogRoutine = "Main()";

            // Five arguments are required. With exactly five, the device array below is empty.
            if (args.Length < 5)
            {
                Console.WriteLine("Usage: CvaCheck.exe FILE.cva SYSTEMID OS BIOSVERSION BIOSDATE [DEVICEID ...]");
                return (1);
            }
            if (!File.Exists(args[0]))
            {
                Console.WriteLine("CVA file not found: {0}", args[0]);
                return (1);
            }

            LogClass logClass = new LogClass(Path.Combine(Directory.GetCurrentDirectory(), "CvaCheck.log"));
            int iResult = 0;

            try
            {
                // Every argument after BIOSDATE is a device id. For example, seven arguments give
                // two devices, args[5] and args[6].
                string[] arrayDevices = new string[args.Length - 5];
                Array.Copy(args, 5, arrayDevices, 0, arrayDevices.Length);

                CvaFile cvaFile = new CvaFile(logClass, args[0]);
                CvaFile.EnumInstallCode iecInstallCode = cvaFile.DetermineInstalledStatus(arrayDevices,
                    args[1], args[2], args[3], args[4]);

                Console.WriteLine("Title: {0}", cvaFile.Key_SoftwareTitle_US);
                Console.WriteLine("Version: {0}", cvaFile.Key_General_Version);
                Console.WriteLine("Reboot: {0}", cvaFile.SystemMustBeRebooted);
                Console.WriteLine("Install code: {0} ({1})", iecInstallCode, cvaFile.GetInstallCodeString(iecInstallCode));
                Console.WriteLine("Trace:");
                // The trace is printed after DetermineInstalledStatus, which the tests show writes
                // the install code into it.
                Console.Write(cvaFile.TraceMessage);
            }
            catch (Exception e)
            {
                // The entry names the routine in brackets, e.g. "[Main()] - message".
                logClass.LogException(string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
                Console.WriteLine("Error: {0}", e.Message);
                iResult = 1;
            }

            return (iResult);
        }
    }
}

using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXVEVO.Libraries.Win32Api
{
    /// <summary>
    /// The binding to Windows' shell32.dll folder lookup and the folder ids that CvaFile asks for.
    /// </summary>
    public class Shell32Dll
    {
        public const int CSIDL_WINDOWS = 0x0024;
        public const int CSIDL_SYSTEM = 0x0025;
        public const int CSIDL_PROGRAM_FILES = 0x0026;
        public const int CSIDL_FONTS = 0x0014;
        public const int CSIDL_SYSTEMX86 = 0x0029;
        public const int CSIDL_PROGRAM_FILESX86 = 0x002a;

        [DllImport("shell32.dll")]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);
    }
}

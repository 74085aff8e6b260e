/*
 * Stand-in for Windows' shell32.dll, for machines that are not Windows.
 * It exports SHGetFolderPath for the folder ids that CvaFile asks for and writes the standard
 * Windows folder below the folder named by the environment variable SystemDrive, which stands
 * for the system drive. Built by Directory.Build.targets into libshell32.so beside each
 * assembly, where Mono's DllImport("shell32.dll") finds it.
 */
#include <stdio.h>
#include <stdlib.h>

#define S_OK 0
#define E_FAIL ((int)0x80004005)
#define E_INVALIDARG ((int)0x80070057)
#define MAX_PATH 260

int SHGetFolderPath(void *hwndOwner, int nFolder, void *hToken, int dwFlags, char *pszPath)
{
    const char *strFolder;
    const char *strSystemDrive = getenv("SystemDrive");

    switch (nFolder)
    {
    case 0x0024: strFolder = "Windows"; break;
    case 0x0025: strFolder = "Windows/System32"; break;
    case 0x0014: strFolder = "Windows/Fonts"; break;
    case 0x0029: strFolder = "Windows/SysWOW64"; break;
    case 0x0026: strFolder = "Program Files"; break;
    case 0x002a: strFolder = "Program Files (x86)"; break;
    case 0x002b: strFolder = "Program Files/Common Files"; break;
    case 0x002c: strFolder = "Program Files (x86)/Common Files"; break;
    default: return (E_INVALIDARG);
    }
    if (strSystemDrive == NULL)
    {
        return (E_FAIL);
    }

    snprintf(pszPath, MAX_PATH, "%s/%s", strSystemDrive, strFolder);
    return (S_OK);
}

/*
 * Reads a CVA package description, an INI-style text file, and decides whether the package applies
 * to this machine and how its files compare with what is installed. The constructor pulls several
 * bracketed sections into arrays of trimmed lines through CvaReadSection, which reopens the file
 * on every call, and opens an IniFile for the simple key lookups. DetermineInstalledStatus then
 * rereads the reboot flag and package version and runs the silent-install, BIOS, system Id and
 * device checks. It scores each detail line through the regular-file or BIOS comparison helpers
 * and keeps the highest code. Helpers append to a shared trace string that each status call
 * resets, and most methods log exceptions and fall back to a default value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Text;
using IXVEVO.Libraries.TextLog;
using IXVEVO.Libraries.Ini;
using IXVEVO.Libraries.Win32Api;

namespace IXVEVO.Libraries.Cva
{
    public class CvaFile
    {
        #region Constants found in the C:\UserProfile\AppData\Roaming\Softpaq Builder\Software Builder CVA Template.ini

        // The start of the [Software Title] section and first parameter
        private const string constSection_SoftwareTitle = "Software Title";
        /// <summary>
        /// Section and key names here are passed to IniFile without brackets; the bracketed header
        /// forms used by the custom line reader are defined separately further down.
        /// </summary>
        private const string constKey_US = "US";

        // The start of the [CVA File Information] section and the parameters listed there
        private const string constSection_CvaFileInformation = "CVA File Information";
        private const string constKey_CvaVersion = "CVA Version";

        // The start of the [General] section and the parameters listed there
        private const string constKey_SystemMustBeRebooted = "SystemMustBeRebooted";
        /// <summary>
        /// Version is read two ways: Key_General_Version asks IniFile for it, while
        /// GetSoftPaqVersionValue scans the [General] lines itself and stores the text for the BIOS
        /// comparison.
        /// </summary>
        private const string constKey_Version = "Version";

        // The start of the [General] section and the parameters listed there
        private const string constSection_General = "General";
        /// <summary>
        /// The [General] keys below are read only through the Key_General_* properties, each of
        /// which does a fresh IniFile lookup on every access, with no caching.
        /// </summary>
        private const string constKey_PartNumber = "PN";
        private const string constKey_Revision = "Revision";
        private const string constKey_Pass = "Pass";
        private const string constKey_Type = "Type";
        private const string constKey_Category = "Category";
        private const string constKey_VendorVersion = "VendorVersion";
        private const string constKey_General_VendorName = "VendorName";
        private const string constSection_Private = "Private";
        private const string constKey_Private_DPBCompliant = "DPB_Compliant";

        // The start of the [Devices_INFPath] section and the parameters listed there
        private const string constSection_Devices_INFPath = "Devices_INFPath";
        /// <summary>
        /// One key per OS build. Each Key_*_Paths property passes its key to GetDpbPaths, which
        /// keeps lines whose key is a prefix of the requested one, so a line keyed only "WT64"
        /// would feed Key_WT64_Paths and every Key_WT64_* build property as well.
        /// </summary>
        private const string constKey_W732Path = "W732_INFPath";
        private const string constKey_W764Path = "W764_INFPath";
        private const string constKey_W832Path = "W832_INFPath";
        private const string constKey_W864Path = "W864_INFPath";
        private const string constKey_W8132Path = "W8.132_INFPath";
        private const string constKey_W8164Path = "W8.164_INFPath";
        private const string constKey_WT32Path = "WT32_INFPath";
        private const string constKey_WT64Path = "WT64_INFPath";
        private const string constKey_WT321507Path = "WT32_1507_INFPath";
        private const string constKey_WT641507Path = "WT64_1507_INFPath";
        private const string constKey_WT321511Path = "WT32_1511_INFPath";
        private const string constKey_WT641511Path = "WT64_1511_INFPath";
        private const string constKey_WT321607Path = "WT32_1607_INFPath";
        private const string constKey_WT641607Path = "WT64_1607_INFPath";
        private const string constKey_WT321703Path = "WT32_1703_INFPath";
        private const string constKey_WT641703Path = "WT64_1703_INFPath";

        // The start of the [Install Execution] section and the parameters listed there
        private const string constSection_InstallExecution = "Install Execution";
        /// <summary>
        /// GetSilentInstallCommandLine matches this as a substring of the key, so a key such as
        /// "SilentInstall2" also counts there, whereas Key_InstallExecution_SilentInstall asks
        /// IniFile for this key name.
        /// </summary>
        private const string constKey_SilentInstall = "SilentInstall";
        private const string constKey_Install = "Install";

        // The starts of the second-level sections found in a custom CVA file
        private const string constCvaSection_General = "[General]";
        /// <summary>
        /// These keep their brackets because CvaReadSection looks for them as a case-insensitive
        /// substring of a line; the first line containing the text opens the section and the next
        /// full "[...]" line closes it.
        /// </summary>
        private const string constCvaSection_DetailFileInformation = "[DetailFileInformation]";
        private const string constCvaSection_USSoftwareDescription = "[US.Software Description]";
        private const string constCvaSection_Devices = "[Devices]";
        private const string constCvaSection_OS = "[Operating Systems]";
        private const string constCvaSection_SystemInformation = "[System Information]";
        private const string constCvaSection_InstallExecution = "[Install Execution]";
        #endregion

        /// <summary>
        /// The numeric order carries meaning: negative values are errors, zero and above are
        /// results, and DetermineInstalledStatus keeps the largest code it meets, so
        /// SameVersionInstalled (4) from one detail line outranks NotInstalled (2) from another.
        /// GetInstallCodeString also relies on the values running without gaps from -6 to 6.
        /// </summary>
        public enum EnumInstallCode
        {
            ErrorGeneral = -6,
            ErrorNoExtCvaFile = -5,
            ErrorSilentInstall = -4,
            ErrorSysIdNotSupported = -3,
            ErrorNoDetailInfo = -2,
            ErrorFileVersion = -1,
            NotApplicable = 0,
            NotOSMatch = 1,
            NotInstalled = 2,
            OlderVersionInstalled = 3,
            SameVersionInstalled = 4,
            NewerVersionInstalled = 5,
            DownloadOnly = 6
        }

        // String array for binary order version of error code printout messages
        private string[] strInstallCodeStrings = {
            "General error",
            "No external CVA file found",
            "Silent install command missing",
            "System Id section not found in CVA file",
            "File information section not found in CVA file",
            "Error getting file version",
            "Not Applicable - device not found",
            "Not Applicable - OS not supported",
            "Not installed",
            "Newer version available",
            "Up to date", "Up to date", "Download only"
        };

        // Constants defining the directory environment variables plus one registry variable definition
        private const string CVA_WINDIR = "<windir>";
        /// <summary>
        /// Directory tokens that may appear in the directory field of a detail line.
        /// ExpandDirectoryVariable compares the whole token, angle brackets included and case
        /// ignored, and turns it into a real folder path.
        /// </summary>
        private const string CVA_WINSYSDIR = "<winsysdir>";
        private const string CVA_WINDISK = "<windisk>";
        private const string CVA_WINSYSDISK = "<winsysdisk>";
        private const string CVA_WINSYSDRIVERS = "<winsysdir\\drivers>";
        private const string CVA_PROGFILES = "<programfiles>";
        private const string CVA_PROGFILESDIR = "<programfilesdir>";
        private const string CVA_COMMONFILES = "<commonfilesdir>";
        private const string CVA_FONTDIR = "<fontdir>";
        /// <summary>
        /// Listed for display, but ExpandDirectoryVariable leaves it unexpanded, so it comes back
        /// as "&lt;UNHANDLED&gt;&lt;registry:".
        /// </summary>
        private const string CVA_REGKEY = "<registry:";
        private const string CVA_DRIVERS = "<drivers>";
        private const string CVA_WINSYSDIRX86 = "<winsysdirx86>";
        private const string CVA_WINSYSDISKX86 = "<winsysdiskx86>";
        private const string CVA_WINSYSDRIVERSX86 = "<winsysdirx86\\drivers>";
        private const string CVA_PROGFILESX86 = "<programfilesx86>";
        private const string CVA_PROGFILESDIRX86 = "<programfilesdirx86>";
        private const string CVA_COMMONFILESX86 = "<commonfilesdirx86>";
        private const string CVA_DRIVERSX86 = "<driversx86>";

        // Folder ids for the common program files directories
        private const int CSIDL_PROGRAM_FILES_COMMON = 0x002b;
        /// <summary>
        /// Passed to SHGetFolderPath for &lt;commonfilesdir&gt; and &lt;commonfilesdirx86&gt;; the
        /// other folders use ids taken from Shell32Dll.
        /// </summary>
        private const int CSIDL_PROGRAM_FILES_COMMONX86 = 0x002c;

        // All supported directory variables, in display order
        private string[] m_strVariables = {
            CVA_WINDIR,
            CVA_WINSYSDIR,
            CVA_WINDISK,
            CVA_WINSYSDISK,
            CVA_WINSYSDRIVERS,
            CVA_PROGFILES,
            CVA_PROGFILESDIR,
            CVA_COMMONFILES,
            CVA_FONTDIR,
            CVA_REGKEY,
            CVA_DRIVERS,
            CVA_WINSYSDIRX86,
            CVA_WINSYSDISKX86,
            CVA_WINSYSDRIVERSX86,
            CVA_PROGFILESX86,
            CVA_PROGFILESDIRX86,
            CVA_COMMONFILESX86,
            CVA_DRIVERSX86
        };

        // Class variables
        private LogClass m_logClass;
        /// <summary>
        /// Created only when the constructor finds the file. While it is null, the properties that
        /// call IniReadValue directly throw a NullReferenceException, while the *_Paths properties
        /// get an empty array because GetDpbPaths catches the failure.
        /// </summary>
        private IniFile m_ifIniFile;
        /// <summary>
        /// Stays empty when the constructor got a missing or empty path, which makes
        /// DetermineInstalledStatus answer ErrorNoExtCvaFile.
        /// </summary>
        private string m_strFilename = "";
        /// <summary>
        /// Human-readable record of the last DetermineInstalledStatus run. That call clears it
        /// first and the checks and comparison helpers append to it, so it is only meaningful after
        /// the call returns.
        /// </summary>
        private string m_strTraceMessage = "";
        /// <summary>
        /// Each section array holds the trimmed, non-empty lines of one section, or null when the
        /// section is missing, empty or could not be read.
        /// </summary>
        private string[] m_arrayDescriptionSection;
        private string[] m_arrayDetailFileInfoSection;
        private string[] m_arrayDevicesSection;
        private string[] m_arrayOSSection;
        private string[] m_arraySystemIdSection;
        /// <summary>
        /// Filled by GetSoftPaqVersionValue, which only the status check calls, so it stays empty
        /// until DetermineInstalledStatus has run.
        /// </summary>
        private string m_strSoftPaqVersion = "";
        /// <summary>
        /// Only ever set to true; once a read finds an accepted value, later reads cannot clear it.
        /// </summary>
        private bool m_bSystemMustBeRebooted = false;
        /// <summary>
        /// Result of the last DetermineInstalledStatus call; ErrorGeneral until that method has
        /// run.
        /// </summary>
        private CvaFile.EnumInstallCode m_enumInstallCode = CvaFile.EnumInstallCode.ErrorGeneral;

        /// <summary>
        /// Loads everything the later checks read from the file. With a missing path the instance
        /// is still built, but every section array stays null, the INI reader is never created and
        /// Filename stays empty.
        /// </summary>
        public CvaFile(LogClass logClass, string strFilename)
        {
            // Instantiate the passed log file parameter
            if (logClass != null)
            {
                // A null log leaves m_logClass null; the other methods call it without a null
                // check, so callers are expected to pass a log.
                this.m_logClass = logClass;
            }

            if (!string.IsNullOrEmpty(strFilename) && File.Exists(strFilename))
            {
                this.m_strFilename = strFilename;

                // Each CvaReadSection call reopens and rescans the file from the top. These reads
                // do not depend on one another, but GetSystemMustBeRebootedValue logs through
                // m_logClass, which is set above.
                m_arrayDetailFileInfoSection = CvaReadSection(constCvaSection_DetailFileInformation);
                m_arrayDevicesSection = CvaReadSection(constCvaSection_Devices);
                m_arrayOSSection = CvaReadSection(constCvaSection_OS);
                // Sets the reboot flag now so SystemMustBeRebooted can be read before any status
                // check; DetermineInstalledStatus reads it again.
                GetSystemMustBeRebootedValue();
                m_arraySystemIdSection = CvaReadSection(constCvaSection_SystemInformation);
                m_arrayDescriptionSection = CvaReadSection(constCvaSection_USSoftwareDescription);

                // This reader serves the Key_* properties and GetDpbPaths; the section arrays
                // above come from the custom line reader instead.
                m_ifIniFile = new IniFile(m_strFilename);
            }
        }

        //
        // Public properties
        //
        public string Filename
        {
            get
            {
                return (this.m_strFilename);
            }
        }
        public string TraceMessage
        {
            get
            {
                return (this.m_strTraceMessage);
            }
        }
        public string[] DescriptionSection
        {
            get
            {
                // The section getters hand back the stored array itself, not a copy, and may
                // return null.
                return (this.m_arrayDescriptionSection);
            }
        }
        public string[] DetailFileInfoSection
        {
            get
            {
                return (this.m_arrayDetailFileInfoSection);
            }
        }
        public string[] DevicesSection
        {
            get
            {
                return (this.m_arrayDevicesSection);
            }
        }
        public string[] OSSection
        {
            get
            {
                return (this.m_arrayOSSection);
            }
        }
        public string[] SystemIdSection
        {
            get
            {
                return (this.m_arraySystemIdSection);
            }
        }
        public bool SystemMustBeRebooted
        {
            get
            {
                return (this.m_bSystemMustBeRebooted);
            }
        }
        public string SoftPaqVersion
        {
            get
            {
                return (this.m_strSoftPaqVersion);
            }
        }
        public CvaFile.EnumInstallCode InstallCode
        {
            get
            {
                return (this.m_enumInstallCode);
            }
        }

        // Code to extract key value pairs from the CVA file 
        public string Key_SoftwareTitle_US
        {
            get
            {
                // Each Key_* getter does a new IniFile lookup on every access.
                return (m_ifIniFile.IniReadValue(constSection_SoftwareTitle, constKey_US));
            }
        }
        public string Key_General_PartNumber
        {
            get
            {
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_PartNumber));
            }
        }
        public string Key_General_Version
        {
            get
            {
                // Returns the raw INI value; SoftPaqVersion holds the copy this class parses
                // itself and uses for the BIOS comparison.
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_Version));
            }
        }
        public string Key_General_Revision
        {
            get
            {
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_Revision));
            }
        }
        public string Key_General_Pass
        {
            get
            {
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_Pass));
            }
        }
        public string Key_General_Type
        {
            get
            {
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_Type));
            }
        }
        public string Key_General_Category
        {
            get
            {
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_Category));
            }
        }
        public string Key_General_SystemMustBeRebooted
        {
            get
            {
                // Raw text of the key, whereas SystemMustBeRebooted holds the parsed flag that
                // only 1, true or yes turn on.
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_SystemMustBeRebooted));
            }
        }
        public string Key_General_VendorVersion
        {
            get
            {
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_VendorVersion));
            }
        }
        public string Key_InstallExecution_SilentInstall
        {
            get
            {
                // IniFile lookup of this key name; the status check instead accepts any key that
                // contains SilentInstall.
                return (m_ifIniFile.IniReadValue(constSection_InstallExecution, constKey_SilentInstall));
            }
        }
        public string Key_InstallExecution_Install
        {
            get
            {
                return (m_ifIniFile.IniReadValue(constSection_InstallExecution, constKey_Install));
            }
        }
        public bool Key_Private_DPBCompliant
        {
            get
            {
                bool b = false;
                string str = m_ifIniFile.IniReadValue(constSection_Private, constKey_Private_DPBCompliant);
                // Empty text gives false. A value Convert.ToInt32 cannot parse throws out of this
                // getter, since there is no catch here.
                if (!string.IsNullOrEmpty(str))
                {
                    // Any nonzero integer, negative ones included, reads as true.
                    b = Convert.ToInt32(str) == 0 ? false : true;
                }

                return (b);
            }
        }
        public string Key_General_VendorName
        {
            get
            {
                return (m_ifIniFile.IniReadValue(constSection_General, constKey_General_VendorName));
            }
        }
        public string[] Key_W732_Paths
        {
            get
            {
                // Each of these path properties rescans the [Devices_INFPath] section through
                // GetDpbPaths on every access.
                return (GetDpbPaths(constKey_W732Path));
            }
        }
        public string[] Key_W764_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_W764Path));
            }
        }
        public string[] Key_W832_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_W832Path));
            }
        }
        public string[] Key_W864_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_W864Path));
            }
        }
        public string[] Key_W8132_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_W8132Path));
            }
        }
        public string[] Key_W8164_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_W8164Path));
            }
        }
        public string[] Key_WT32_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT32Path));
            }
        }
        public string[] Key_WT64_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT64Path));
            }
        }
        public string[] Key_WT32_1507_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT321507Path));
            }
        }
        public string[] Key_WT32_1511_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT321511Path));
            }
        }
        public string[] Key_WT32_1607_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT321607Path));
            }
        }
        public string[] Key_WT32_1703_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT321703Path));
            }
        }
        public string[] Key_WT64_1507_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT641507Path));
            }
        }
        public string[] Key_WT64_1511_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT641511Path));
            }
        }
        public string[] Key_WT64_1607_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT641607Path));
            }
        }
        public string[] Key_WT64_1703_Paths
        {
            get
            {
                return (GetDpbPaths(constKey_WT641703Path));
            }
        }

        /// <returns>
        /// #define SWSCAN_NOEXTCVA						-5
        /// #define SWSCAN_NOSILENTINSTALL				-4
        /// #define SWSCAN_SYSIDNOTSUPPORTED			-3
        /// #define SWSCAN_NOFILEINFO					-2
        /// #define SWSCAN_VNUMCORRUPTED				-1
        /// #define SWSCAN_NOTAPPLICABLE				0
        /// #define SWSCAN_NOTINSTALLED					2
        /// #define SWSCAN_OLDERVERSIONINSTALLED		3
        /// #define SWSCAN_VERSIONINSTALLED(Up to date) 4
        /// #define SWSCAN_NEWERVERSIONINSTALLED(Up to date) 5
        /// #define DOWNLOADONLY					6
        /// </returns>
        public CvaFile.EnumInstallCode DetermineInstalledStatus(
            string[] arrayDetectedDevices,
            string strDetectedSystemId,
            string strDetectedSSMOS,
            string strBIOSVersionShort,
            string strBIOSReleaseDate)
        {
            // Runs the checks as a chain of gates: a silent install command or a BIOS package,
            // then a matching system Id, then a matching device. Only when all three pass are the
            // detail lines compared with the machine. The result is also stored for InstallCode,
            // and the whole trace is logged in one block.
            const string strLogRoutine = "DetermineInstalledStatus()";
            // Starting at ErrorGeneral, the lowest value, lets each "keep the larger" step below
            // take its own code the first time; if an exception escapes a step, the code reached
            // so far is what is returned.
            CvaFile.EnumInstallCode iecInstallCode = CvaFile.EnumInstallCode.ErrorGeneral;
            CvaFile.EnumInstallCode iecTempInstallCode = CvaFile.EnumInstallCode.ErrorGeneral;
            m_logClass.LogRoutineIn(strLogRoutine);

            // Initialize class member variables
            m_strTraceMessage = "";

            try
            {
                // Only continue if we have a valid filename; determine if the CVA file is there
                if (!string.IsNullOrEmpty(this.m_strFilename))
                {
                    // Get values not found in a standard IniFile reading class
                    GetSystemMustBeRebootedValue();
                    // Both values are reread on every call so each check sees the current file;
                    // the BIOS comparison needs m_strSoftPaqVersion, which nothing else sets.
                    GetSoftPaqVersionValue();

                    // Get check flags
                    bool hasSilentCommand = HasProperSilentInstallCommandLine();
                    // All four checks run before the decision tree, so their trace lines appear
                    // even when an earlier gate already settles the result.
                    bool isBiosSoftpaq = IsBiosSoftPaq();
                    bool supportsThisSysId = SupportsThisSystemId(strDetectedSystemId);
                    bool supportsThisDevice = SupportsTheseDevices(arrayDetectedDevices);

                    // Apply logic tree to determine correct remark
                    if (hasSilentCommand || isBiosSoftpaq)
                    {
                        // Reached with either a silent command or a BIOS package, so a BIOS
                        // package gets this far without a silent command.
                        if (supportsThisSysId)
                        {
                            if (supportsThisDevice)
                            {
                                // Get each detail information section line and determine if the CVA file
                                // and installed binary version dovetail.  The one with the higher value
                                // is considered the code to return
                                if (m_arrayDetailFileInfoSection != null)
                                {
                                    // Example: lines scoring NotInstalled (2), ErrorGeneral (-6)
                                    // and SameVersionInstalled (4) leave 4, so one readable line
                                    // outweighs a malformed one.
                                    foreach (string strLine in m_arrayDetailFileInfoSection)
                                    {
                                        // Parse a detail file line; one of the algorithms in
                                        // the private methods below will help determine the correct
                                        // return code
                                        iecTempInstallCode = CheckDetailFileInfoLine(strDetectedSSMOS, strBIOSVersionShort, strBIOSReleaseDate, strLine);

                                        // Capture the highest installation code once all
                                        // lines in the detail file information section have been
                                        // investigated
                                        iecInstallCode = iecInstallCode > iecTempInstallCode ? iecInstallCode : iecTempInstallCode;

                                        // A blank line separates the trace block of each detail
                                        // line.
                                        m_strTraceMessage += string.Format("\n");
                                    }
                                }
                                else
                                {
                                    // CVA error: no detail info section
                                    m_strTraceMessage += string.Format("No detail info section\n");

                                    // Unless some other code has a higher numeric value,
                                    // return the no detail info code
                                    iecInstallCode = iecInstallCode > CvaFile.EnumInstallCode.ErrorNoDetailInfo ? iecInstallCode : CvaFile.EnumInstallCode.ErrorNoDetailInfo;
                                }
                            }
                            else
                            {
                                // Reached when both the CVA and the caller list devices but no id
                                // matched, or when the device check failed with an exception; an
                                // empty list on either side passes this gate.
                                m_strTraceMessage += string.Format("Does not support any detected hardware devices\n");

                                // Unless some other code has a higher numeric value,
                                // return the not applicable code
                                iecInstallCode = iecInstallCode > CvaFile.EnumInstallCode.NotApplicable ? iecInstallCode : CvaFile.EnumInstallCode.NotApplicable;
                            }
                        }
                        else
                        {
                            // SoftPaq Cva is not supported on current system id; do not offer it
                            m_strTraceMessage += string.Format("Does not support the detected system Id\n");

                            // Ensure that we get the proper error code (i.e. check to see if some
                            // other overriding error code is present)...
                            iecInstallCode = iecInstallCode > CvaFile.EnumInstallCode.ErrorSysIdNotSupported ? iecInstallCode : CvaFile.EnumInstallCode.ErrorSysIdNotSupported;
                        }
                    }
                    else if (!hasSilentCommand)
                    {
                        // No silent switch found, so this is a non-silent SoftPaq; do NOT offer
                        // it even if this is a BIOS SoftPaq
                        m_strTraceMessage += string.Format("Does not have a silent install command\n");

                        // Ensure that we get the proper error code (i.e. check to see if some
                        // other overriding error code is present)...
                        iecInstallCode = iecInstallCode > CvaFile.EnumInstallCode.ErrorSilentInstall ? iecInstallCode : CvaFile.EnumInstallCode.ErrorSilentInstall;
                    }
                    else
                    {
                        // No silent switch found, so this is a non-silent SoftPaq that also
                        // turned out to be a BIOS SoftPaq; do NOT offer
                        // it even if this is a BIOS SoftPaq
                        m_strTraceMessage += string.Format("Does not have a silent install command and is not a BIOS SoftPaq\n");

                        // Ensure that we get the proper error code (i.e. check to see if some
                        // other overriding error code is present)...
                        iecInstallCode = iecInstallCode > CvaFile.EnumInstallCode.ErrorSilentInstall ? iecInstallCode : CvaFile.EnumInstallCode.ErrorSilentInstall;
                    }
                }
                else
                {
                    // Error - No CVA file found
                    m_strTraceMessage += string.Format("No external Cva file\n");

                    // Ensure that we get the proper error code (i.e. check to see if some
                    // other overriding error code is present)...
                    iecInstallCode = iecInstallCode > CvaFile.EnumInstallCode.ErrorNoExtCvaFile ? iecInstallCode : CvaFile.EnumInstallCode.ErrorNoExtCvaFile;
                }

                // The final code closes the trace, and the whole trace is then written to the log
                // between start and end lines that name the file.
                m_strTraceMessage += string.Format("Install code: [{0:s}]\n", iecInstallCode.ToString());
                m_logClass.LogStatus(string.Format("Start of trace for file: [{0:s}]\n{1:s}",
                    m_strFilename, m_strTraceMessage));
                m_logClass.LogStatus(string.Format("End of trace for file: [{0:s}]",
                    m_strFilename));
            }
            catch (Exception e)
            {
                // Exceptions from the checks land here; the code computed so far is still stored
                // and returned below.
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            m_logClass.LogRoutineOut(strLogRoutine);
            // Stored after logging, so InstallCode reflects this run even when an exception was
            // caught.
            this.m_enumInstallCode = iecInstallCode;
            return (iecInstallCode);
        }

        /// <summary>
        /// Returns a string from a string array based on the passed enum
        /// </summary>
        /// <param name="eCode"></param>
        /// <returns></returns>
        public string GetInstallCodeString(CvaFile.EnumInstallCode eCode)
        {
            const string strLogRoutine = "GetInstallCodeString()";

            string sResultString = "";

            try
            {
                int iCode = (int)eCode;
                int iBase = (int)CvaFile.EnumInstallCode.ErrorGeneral;
                // Shifts the enum so ErrorGeneral (-6) maps to index 0. For example NotInstalled
                // (2) gives 2 - (-6) = 8, "Not installed", while SameVersionInstalled (4) and
                // NewerVersionInstalled (5) land on indexes 10 and 11, both "Up to date".
                int iIndex = iCode - iBase;
                // A value outside -6 to 6, which a cast can produce, returns an empty string.
                if (iIndex >= 0 && iIndex < this.strInstallCodeStrings.Length)
                {
                    sResultString = this.strInstallCodeStrings[iIndex];
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (sResultString);
        }

        /// <summary>
        /// Returns an array of directory variables in string format.
        /// Corresponds to an equal indexed array of GetDirectoryVariableValues()
        /// Used mainly for displaying the variables in a UI
        /// </summary>
        /// <returns></returns>
        public string[] GetDirectoryVariables()
        {
            const string strLogRoutine = "GetDirectoryVariables()";

            // Walks m_strVariables in order and skips empty entries, so index i here names the
            // value at index i from GetDirectoryVariableValues, which applies the same filter.
            List<string> listVariables = new List<string>();
            try
            {
                foreach (string strVariableName in m_strVariables)
                {
                    if (!string.IsNullOrEmpty(strVariableName))
                    {
                        listVariables.Add(strVariableName);
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (listVariables.ToArray());
        }

        /// <summary>
        /// Returns an array of directory variable expanded values.
        /// Corresponds to an equal indexed array of GetDirectoryVariables()
        /// Used mainly for displaying the variable values in a UI
        /// </summary>
        /// <returns></returns>
        public string[] GetDirectoryVariableValues()
        {
            const string strLogRoutine = "GetDirectoryVariableValues()";

            List<string> listExpandedVariables = new List<string>();
            try
            {
                foreach (string strVariableName in m_strVariables)
                {
                    // Expansion happens before the emptiness test, but the test is on the token,
                    // as in GetDirectoryVariables, so the two arrays keep the same length. Tokens
                    // that cannot be resolved come back as "<UNHANDLED>" plus the token, for
                    // example "<UNHANDLED><registry:".
                    string sExpandedVariable = ExpandDirectoryVariable(strVariableName);
                    if (!string.IsNullOrEmpty(strVariableName))
                    {
                        listExpandedVariables.Add(sExpandedVariable);
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (listExpandedVariables.ToArray());
        }

        //
        // Private methods that seem appropriate going into the future for
        // developers implementing their own CvaFile solutions
        //
        #region Private methods

        private string[] CvaReadSection(string strSection)
        {
            // Returns the trimmed, non-empty lines that follow the first line containing
            // strSection, stopping at the next line that both starts with '[' and ends with ']'.
            // Returns null when nothing is collected, whether the header is missing, the section
            // is empty or the read fails.
            const string strLogRoutine = "CvaReadSection()";

            StreamReader sr = null;
            List<string> sectionlist = new List<string>();
            string[] array = null;

            try
            {
                // A new reader per call means each section costs a full pass over the file, and
                // the lines reflect the file as it is at call time.
                sr = new StreamReader(this.m_strFilename);
                string strLine;
                bool bDone = false;
                // The header match is a case-insensitive substring test on the raw line, so any
                // line containing the header text opens the section.
                while (!sr.EndOfStream && ((strLine = sr.ReadLine()) != null) && !bDone)
                {
                    if (strLine.IndexOf(strSection, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // We have located the section passed into the method;
                        // start dumping its contents into the string
                        while (!sr.EndOfStream && ((strLine = sr.ReadLine().Trim()) != null) && !bDone)
                        {
                            // Ignore blanks lines that have already been trimmed.  If we discover 
                            // another section, stop reading the file
                            if (!string.IsNullOrEmpty(strLine))
                            {
                                // A line such as "[Operating Systems]" ends the section, while key
                                // lines and comment lines such as ";note" are kept as they are.
                                // Once bDone is set both loops stop, so only the first matching
                                // section is read.
                                if (strLine.Substring(0, 1) == "[" && strLine.Substring(strLine.Length - 1, 1) == "]")
                                {
                                    bDone = true;
                                }
                                else if (!string.IsNullOrEmpty(strLine))
                                {
                                    sectionlist.Add(strLine);
                                }
                            }
                        }
                    }
                }

                if (sectionlist.Count > 0)
                {
                    array = sectionlist.ToArray();
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            if (sr != null)
            {
                // Because the catch does not rethrow, this close also runs after a read error.
                sr.Close();
            }

            return (array);
        }

        /// <summary>
        /// Gets the SystemMustBeRebooted parameter from the file.  The parameter is not
        /// supported by the standard key value pair retrieval method  
        /// </summary>
        private void GetSystemMustBeRebootedValue()
        {
            const string strLogRoutine = "GetSystemMustBeRebooted()";

            string strRebootValue = "";

            try
            {
                // If the file has no [General] section this is null, the loop below throws, and
                // the exception is logged with the flag left unchanged.
                string[] arrayGeneral = CvaReadSection(constCvaSection_General);

                // Found the [General] section and dumped its contents as lines in an array of strings;
                // find the string for the SystemMustBeRebooted parameter
                foreach (string strLine in arrayGeneral)
                {
                    // Splitting on every '=' and rejoining parts 1 onward rebuilds the value, so
                    // "Key=a=b" yields "a=b". The key is compared untrimmed, so
                    // "SystemMustBeRebooted = 1" has the key "SystemMustBeRebooted " and does not
                    // match.
                    string[] a = strLine.Split(new char[] { '=' });
                    if (a != null && a.Length > 1)
                    {
                        string strKey = a[0];
                        if (string.Compare(strKey, constKey_SystemMustBeRebooted,
                            StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // An empty first part after '=' skips the line. Every matching line
                            // appends to the same string, so two lines "SystemMustBeRebooted=1"
                            // produce "11", which is not an accepted value.
                            if (!string.IsNullOrEmpty(a[1]))
                            {
                                for (int i = 1; i < a.Length; i++)
                                {
                                    strRebootValue += a[i];
                                    if (i < a.Length - 1)
                                    {
                                        strRebootValue += "=";
                                    }
                                }
                            }
                        }
                    }
                }

                // Now process key
                if (!string.IsNullOrEmpty(strRebootValue))
                {
                    this.m_logClass.LogStatus(string.Format("SystemMustBeRebooted value found: [{0:s}]",
                        strRebootValue));
                    // Only the exact texts 1, true or yes, in any case, turn the flag on; values
                    // such as 0, 2 or " 1" change nothing.
                    if (string.Compare(strRebootValue, "1", StringComparison.OrdinalIgnoreCase) == 0
                        || string.Compare(strRebootValue, "true", StringComparison.OrdinalIgnoreCase) == 0
                        || string.Compare(strRebootValue, "yes", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        this.m_bSystemMustBeRebooted = true;
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }
        }

        private void GetSoftPaqVersionValue()
        {
            // Same scan as GetSystemMustBeRebootedValue, but for the Version key; the raw text,
            // for example "1.20", is kept as is for SmartCompare.
            const string strLogRoutine = "GetSoftPaqVersion()";

            string strSoftPaqVersion = "";

            try
            {
                string[] arrayGeneral = CvaReadSection(constCvaSection_General);

                // Found the [General] section and dumped its contents as lines in an array of strings;
                // find the string for the Version parameter
                foreach (string strLine in arrayGeneral)
                {
                    string[] a = strLine.Split(new char[] { '=' });
                    if (a != null && a.Length > 1)
                    {
                        string strKey = a[0];
                        if (string.Compare(strKey, constKey_Version,
                            StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (!string.IsNullOrEmpty(a[1]))
                            {
                                for (int i = 1; i < a.Length; i++)
                                {
                                    strSoftPaqVersion += a[i];
                                    if (i < a.Length - 1)
                                    {
                                        strSoftPaqVersion += "=";
                                    }
                                }
                            }
                        }
                    }
                }

                // Now process key
                if (!string.IsNullOrEmpty(strSoftPaqVersion))
                {
                    // Only overwritten when a value was found, so a later read that finds nothing
                    // keeps the earlier version.
                    this.m_strSoftPaqVersion = strSoftPaqVersion;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }
        }

        private bool HasProperSilentInstallCommandLine()
        {
            const string strLogRoutine = "HasProperSilentInstallCommand()";

            bool bResult = false;

            try
            {
                // Get the silent install command and ensure it is not empty
                string strSilentInstallCommand = GetSilentInstallCommandLine();
                // Any non-empty text counts as a silent command; it is not otherwise checked, only
                // echoed into the trace.
                if (!string.IsNullOrEmpty(strSilentInstallCommand))
                {
                    m_strTraceMessage += string.Format("Silent install command: [{0:s}]\n",
                        strSilentInstallCommand);
                    bResult = true;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (bResult);
        }

        private bool IsBiosSoftPaq()
        {
            const string strLogRoutine = "IsBiosSoftPaq()";

            bool bIsBiosSoftPaq = false;

            try
            {
                if (m_arrayDetailFileInfoSection != null)
                {
                    foreach (string strLine in m_arrayDetailFileInfoSection)
                    {
                        // Detail lines are split on '=', ',' and ';' alike, so the directory field
                        // is always at index 1 and a line needs six parts to be considered.
                        string[] strParts = strLine.Split(new char[] { '=', ',', ';' });
                        if (strParts.Length >= 6)
                        {
                            // A substring test, looser than the exact "rom" test
                            // CheckDetailFileInfoLine uses to choose the BIOS path: a directory
                            // such as "<programfiles>\Chromium" counts here yet is checked as a
                            // regular file there.
                            if (strParts[1].IndexOf("rom", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                bIsBiosSoftPaq = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (bIsBiosSoftPaq);
        }

        private string GetSilentInstallCommandLine()
        {
            const string strLogRoutine = "GetSilentInstallCommandLine()";

            string strInstallCommand = "";

            try
            {
                // A missing [Install Execution] section gives null, the loop throws, and after the
                // exception is logged the command stays empty, which reads as no silent command.
                string[] arrayInstallExecution = CvaReadSection(constCvaSection_InstallExecution);

                // Found the [Install Execution] section and dumped it contents as lines in an array of strings;
                // find the string for the SilentInstall parameter
                foreach (string strLine in arrayInstallExecution)
                {
                    string[] a = strLine.Split(new char[] { '=' });
                    if (a != null && a.Length > 1)
                    {
                        string strKey = a[0];
                        // Any key containing SilentInstall, case ignored, matches, and the value
                        // is rebuilt across '=' signs, so "SilentInstall=setup.exe /s /x=1" gives
                        // "setup.exe /s /x=1". Several matching lines are joined with nothing
                        // between them.
                        if (strKey.IndexOf(constKey_SilentInstall, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            if (!string.IsNullOrEmpty(a[1]))
                            {
                                for (int i = 1; i < a.Length; i++)
                                {
                                    strInstallCommand += a[i];
                                    if (i < a.Length - 1)
                                    {
                                        strInstallCommand += "=";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (strInstallCommand);
        }

        /// <summary>
        /// Checks whether the detected system Id is listed in the system information section.
        /// A CVA file without such a section supports every system Id.
        /// </summary>
        /// <param name="strDetectedSystemId"></param>
        /// <returns></returns>
        private bool SupportsThisSystemId(string strDetectedSystemId)
        {
            const string strLogRoutine = "SupportsThisSystemId()";

            bool bResult = false;

            try
            {
                if (this.m_arraySystemIdSection != null && this.m_arraySystemIdSection.Length > 0)
                {
                    foreach (string strLine in this.m_arraySystemIdSection)
                    {
                        // Only the text between the first and second '=' is searched.
                        string[] a = strLine.Split(new char[] { '=' });
                        if (a != null && a.Length > 1)
                        {
                            string strValue = a[1];
                            // A substring test: a line "SysId=0x1234,0x5678" matches a detected id
                            // of "5678" and also "123". An empty detected id matches the first
                            // line containing '=', since IndexOf of an empty string returns 0; a
                            // null id throws ArgumentNullException, which is logged, giving false.
                            if (strValue.IndexOf(strDetectedSystemId, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                bResult = true;
                                m_strTraceMessage += string.Format("System Id supported for: [{0:s}]\n", strDetectedSystemId);

                                // We found a system id value match, so no need to continue
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // No system id section found, so ignore the lack of a System
                    // Id section.
                    bResult = true;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (bResult);
        }

        private bool SupportsTheseDevices(string[] arrayDetectedDevices)
        {
            const string strLogRoutine = "SupportsTheseDevices()";

            bool bResult = false;
            // Collects every CVA device id, but this list is added to the shared trace only when
            // nothing matched, to show what was searched.
            string strHelperTraceMessage = "";

            try
            {
                strHelperTraceMessage += "Supported devices in CVA\n";

                if (m_arrayDevicesSection != null && m_arrayDevicesSection.Length > 0)
                {
                    if (arrayDetectedDevices != null && arrayDetectedDevices.Length > 0)
                    {
                        foreach (string strDeviceSectionLine in m_arrayDevicesSection)
                        {
                            // Remove the device description, keeping just the device Id
                            string[] a = strDeviceSectionLine.Split(new char[] { '=' });
                            // Split always returns at least one part, so every line is tried, and
                            // a line without '=' is used whole as the id.
                            if (a != null && a.Length >= 1)
                            {
                                string strCvaDeviceId = a[0];
                                strHelperTraceMessage += string.Format(
                                    "  CVA device Id: [{0:s}]\n", strCvaDeviceId);

                                // A match means the detected device string contains the CVA id,
                                // case ignored; for example an id "PCI\VEN_1234" matches a
                                // detected "PCI\VEN_1234&DEV_0001". A line starting with '=' gives
                                // an empty id, which matches any device.
                                foreach (string strDetectedDevice in arrayDetectedDevices)
                                {
                                    // Check to see if CVA device Id found in string for detected device Id
                                    if (strDetectedDevice.IndexOf(strCvaDeviceId, StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        bResult = true;
                                        m_strTraceMessage += string.Format("Hardware device Id supported\n");
                                        m_strTraceMessage += string.Format("  Detected device Id: [{0:s}]\n",
                                            strDetectedDevice);
                                        m_strTraceMessage += string.Format("  CVA device Id: [{0:s}]\n",
                                            strCvaDeviceId);
                                        break;
                                    }
                                }
                            }

                            // Found match, so no need to continue
                            if (bResult)
                            {
                                // The first match ends both loops, so only one pair of device ids
                                // is traced.
                                break;
                            }
                        }

                        // We did not find a device to match, so add supporting trace
                        // statement
                        if (!bResult)
                        {
                            m_strTraceMessage += strHelperTraceMessage;
                        }
                    }
                    else
                    {
                        m_strTraceMessage += string.Format("No detected devices found in unit\n");

                        // Since we are not looking for specific device type support, we 
                        // do not care whether a device name can be found, so return true
                        // to ensure we get to the CVA file details
                        bResult = true;
                    }
                }
                else
                {
                    m_strTraceMessage += string.Format("No devices section found in CVA\n");

                    // Since we are not looking for specific device type support, we 
                    // do not care whether a device name can be found, so return true
                    // to ensure we get to the CVA file details
                    bResult = true;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (bResult);
        }

        private CvaFile.EnumInstallCode CheckDetailFileInfoLine(string strDetectedSSMOS,
            string strBIOSVersionShort,
            string strBIOSReleaseDate,
            string strLine)
        {
            // Scores one detail line. A line whose directory field trims to exactly "rom" goes to
            // the BIOS comparison and any other line to the installed-file comparison. A line with
            // fewer than six parts, or any exception, gives ErrorGeneral.
            const string strLogRoutine = "CheckDetailFileInfoLine()";
            CvaFile.EnumInstallCode iecInstallCode = CvaFile.EnumInstallCode.ErrorGeneral;

            m_logClass.LogRoutineIn(strLogRoutine);

            try
            {
                m_strTraceMessage += string.Format("Raw detail line: [{0:s}]\n", strLine);

                // Look for the most frequently made mistake by CVA creators
                if (strLine.IndexOf(';') >= 0)
                {
                    // The split below treats ';' exactly like ',' so such a line still parses; the
                    // warning is only a hint in the trace.
                    m_strTraceMessage += string.Format("*** POSSIBLE ERROR: Semicolon (;) used as a delimiter ***\n");
                }

                // Regular layout: file=directory,major,minor,build,revision with an optional
                // seventh OS part, so "a.sys=<drivers>,0x1,0x2,0x3,0x4" gives six parts. The BIOS
                // path reads indexes 3 to 6, so a ROM line needs at least seven parts.
                string[] strParts = strLine.Split(new char[] { '=', ',', ';' });

                // Enough parts of the detail file information line exist
                if (strParts.Length >= 6)
                {
                    // Point to appropriate logic routine depending on file type
                    if (strParts[1].Trim().ToLower() == "rom")
                    {
                        // The BIOS path does not look for a file on disk; it compares release
                        // dates and version text instead.
                        iecInstallCode = CheckDetailFileInfoLineAgainstBIOSSoftPaq(strDetectedSSMOS,
                            strBIOSVersionShort,
                            strBIOSReleaseDate,
                            strParts);
                    }
                    else
                    {
                        // Every other directory value, unexpanded tokens included, goes through
                        // the on-disk file comparison.
                        iecInstallCode = CheckDetailFileInfoLineAgainstRegularSoftPaq(strDetectedSSMOS,
                            strParts);
                    }
                }
                else
                {
                    // Error - Not enough detail file information lines supplied
                    m_strTraceMessage += string.Format("Error: Incorrect detail file info line\n");
                    m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecInstallCode.ToString());
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            m_logClass.LogRoutineOut(strLogRoutine);
            return (iecInstallCode);
        }

        /// <summary>
        /// Checks to see if the passed cva version that is in BIOS format, is greater than, equal, or lessthan 
        /// the version string already created from the system
        /// </summary>
        /// <param name="cvaver">new Bios SoftPaq - could contain the patch suffix</param>
        /// <param name="systemver">the version previously exported and split at a space</param>
        /// <returns></returns>
        private int SmartCompare(string cvaver, string systemver)
        {
            // The cva will always be larger than the system because it could contain a patch suffix.
            if(cvaver.Length > systemver.Length)
            {
                // Example: package "1.20A" against system "1.20" compares "1.20" with "1.20" and
                // gives 0, so a suffix alone never counts as newer. When the package text is
                // shorter it is compared with the same-length tail of the system text, so an empty
                // package version compares equal to anything. String.CompareTo is
                // culture-sensitive, not ordinal.
                return cvaver.Substring(0, systemver.Length).CompareTo(systemver);
            }
            else if(cvaver.Length == systemver.Length)
            {
                // No support for patches, Compare Normally
                return cvaver.CompareTo(systemver);
            }
            else
            {
                // This situation is not applicable but is here for logical completeness
                return cvaver.CompareTo(systemver.Substring(systemver.Length - cvaver.Length));
            }
        }

        private CvaFile.EnumInstallCode CheckDetailFileInfoLineAgainstBIOSSoftPaq(string strDetectedSSMOS,
            string strBIOSVersionShort,
            string strBIOSReleaseDate,
            string[] strDetailFileInfoParts)
        {
            // Needs two answers that agree: one from the release dates through
            // CompareCvaAndFileVersions and one from SmartCompare of the package version against
            // the short BIOS version. Only when both give the same code is that code returned;
            // otherwise, or on any parse failure, the result stays ErrorGeneral.
            const string strLogRoutine = "CheckDetailFileInfoLineAgainstBIOSSoftPaq()";
            CvaFile.EnumInstallCode iecResult = CvaFile.EnumInstallCode.ErrorGeneral;

            m_logClass.LogRoutineIn(strLogRoutine);

            try
            {
                m_strTraceMessage += string.Format("  BIOS Version Short: [{0:s}]\n", strBIOSVersionShort);
                m_strTraceMessage += string.Format("   BIOS Release Date: [{0:s}]\n", strBIOSReleaseDate);
                m_strTraceMessage += string.Format("   Cva Version Short: [{0:s}]\n", m_strSoftPaqVersion);
                // Indexing part 6 here means a ROM line with only six parts throws before any
                // comparison, and the result stays ErrorGeneral.
                m_strTraceMessage += string.Format("    Cva Release Date: [{0:s}/{1:s}/{2:s}{3:s}]\n",
                    strDetailFileInfoParts[3].Trim(), strDetailFileInfoParts[4].Trim(),
                    strDetailFileInfoParts[5].Trim(), strDetailFileInfoParts[6].Trim());

                // Parts 3 to 6 are read as decimal numbers; a non-numeric field throws and is
                // logged.
                int iCvaMajorVersion = Convert.ToInt32(strDetailFileInfoParts[3].Trim());
                int iCvaMinorVersion = Convert.ToInt32(strDetailFileInfoParts[4].Trim());
                int iCvaYear = Convert.ToInt32(strDetailFileInfoParts[5].Trim());
                // With year 2017 and month 3 the derived build below is 2017 * 100 + 3 = 201703.
                int iCvaMonth = Convert.ToInt32(strDetailFileInfoParts[6].Trim());

                // Assume interim version number -> yearmonth
                int iCvaBuild = (iCvaYear * 100) + iCvaMonth;

                // Parse the BIOS release date field for the format: mm/dd/yyyy
                string[] a = strBIOSReleaseDate.Split(new char[] { '/' });
                // A release date such as "03/15/2017" splits into month 3, day 15 and year 2017;
                // any other number of parts skips both comparisons and leaves ErrorGeneral.
                if (a.Length == 3)
                {
                    int iFileMonth = Convert.ToInt32(a[0]);
                    int iFileDay = Convert.ToInt32(a[1]);
                    int iFileYear = Convert.ToInt32(a[2]);

                    CvaFile.EnumInstallCode iecDate =
                        CompareCvaAndFileVersions(iCvaBuild, iCvaMajorVersion, iCvaMinorVersion, 0, iFileYear, iFileMonth, iFileDay, 0);

                    CvaFile.EnumInstallCode iecVersion = CvaFile.EnumInstallCode.ErrorGeneral;
                    // A positive result means the package version sorts after the installed BIOS
                    // version, so the machine has the older one.
                    int i = SmartCompare(m_strSoftPaqVersion, strBIOSVersionShort);
                    if (i == 0)
                    {
                        iecVersion = CvaFile.EnumInstallCode.SameVersionInstalled;
                    }
                    else if (i > 0)
                    {
                        iecVersion = CvaFile.EnumInstallCode.OlderVersionInstalled;
                    }
                    else
                    {
                        iecVersion = CvaFile.EnumInstallCode.NewerVersionInstalled;
                    }

                    // When the two comparisons disagree, ErrorGeneral is kept, which
                    // DetermineInstalledStatus treats as the lowest code.
                    if (iecDate == iecVersion)
                    {
                        iecResult = iecDate;
                    }
                    else
                    {
                        // Error - BIOS version and date discrepancy, return error
                        m_strTraceMessage += string.Format("ERROR - BIOS Version and Release date discrepancy found\n");
                    }
                }
                else
                {
                    // Error - BIOS Release Date is not formatted correctly
                    m_strTraceMessage += string.Format("ERROR - BIOS Release Date has incorrect format\n");
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            m_logClass.LogRoutineOut(strLogRoutine);
            return (iecResult);
        }

        private CvaFile.EnumInstallCode CheckDetailFileInfoLineAgainstRegularSoftPaq(string strDetectedSSMOS,
            string[] strDetailFileInfoParts)
        {
            // Locates the listed file on disk and compares its four-part file version with the
            // version in the detail line, but only for the detected OS when both sides name one. A
            // missing file or unreadable version gives NotInstalled, an empty path gives
            // ErrorNoDetailInfo and an OS mismatch gives NotOSMatch.
            const string strLogRoutine = "CheckDetailFileInfoLineAgainstRegularSoftPaq()";
            CvaFile.EnumInstallCode iecResult = CvaFile.EnumInstallCode.ErrorGeneral;

            m_logClass.LogRoutineIn(strLogRoutine);

            try
            {
                // Parse out and display important variables
                string strDetailFilename = strDetailFileInfoParts[0].Trim();
                string strTargetDirectory = strDetailFileInfoParts[1].Trim();
                // An empty result here, from an empty name or directory or a failed build, ends as
                // ErrorNoDetailInfo below.
                string strFullFilename = GetFullDetailFilename(strDetailFilename, strTargetDirectory);
                m_strTraceMessage += string.Format("Detail file: [{0:s}]\n", strFullFilename);

                // Version parts are hex, with or without a 0x prefix, so "0x10" and "10" both read
                // as 16; a part that fails to parse becomes -1 and is logged.
                int iCvaMajorVersion = ConvertHexStringToInt(strDetailFileInfoParts[2].Trim());
                int iCvaMinorVersion = ConvertHexStringToInt(strDetailFileInfoParts[3].Trim());
                int iCvaBuild = ConvertHexStringToInt(strDetailFileInfoParts[4].Trim());
                int iCvaRevision = ConvertHexStringToInt(strDetailFileInfoParts[5].Trim());

                string strCvaOS = "";
                // The OS part is used only when the line has exactly seven parts; "none" in any
                // case clears it, and a line with an eighth part drops it altogether.
                if (strDetailFileInfoParts.Length == 7)
                {
                    strCvaOS = strDetailFileInfoParts[6].Trim();
                    if (string.Compare(strCvaOS, "none", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        strCvaOS = "";
                    }
                }
                m_strTraceMessage += string.Format("CVA version: [{0:d}.{1:d}.{2:d}.{3:d}]\n",
                    iCvaMajorVersion, iCvaMinorVersion, iCvaBuild, iCvaRevision);

                // Determine whether the file exists or not
                if (!string.IsNullOrEmpty(strFullFilename))
                {
                    // File.Exists returns false for a path that cannot exist, such as one built
                    // from "<UNHANDLED>" text, so a directory token that did not expand ends as
                    // NotInstalled.
                    if (ThisFileExists(strFullFilename))
                    {
                        // Be sure the file has a file version before continuing; if not,
                        // there is nothing to match.  If there is, parse out the major, minor, build and
                        // revision
                        string strFileVersion = GetDetailFileVersion(strFullFilename);
                        if (!string.IsNullOrEmpty(strFileVersion))
                        {
                            // GetDetailFileVersion builds its text from four integers, so
                            // non-empty text always splits into four parts, and those are decimal,
                            // unlike the hex parts of the CVA line.
                            string[] s = strFileVersion.Split(new char[] { '.' });
                            if (s.Length == 4)
                            {
                                int iCurrentInstalledMajorVersion = ConvertStringToInt(s[0].Trim());
                                int iCurrentInstalledMinorVersion = ConvertStringToInt(s[1].Trim());
                                int iCurrentInstalledBuild = ConvertStringToInt(s[2].Trim());
                                int iCurrentInstalledRevision = ConvertStringToInt(s[3].Trim());
                                m_strTraceMessage += string.Format("File version: [{0:d}.{1:d}.{2:d}.{3:d}]\n",
                                    iCurrentInstalledMajorVersion, iCurrentInstalledMinorVersion, iCurrentInstalledBuild, iCurrentInstalledRevision);

                                // OS gating applies only when both the line and the caller supply
                                // an OS; otherwise the versions are compared whatever the OS.
                                if (!string.IsNullOrEmpty(strCvaOS) && !string.IsNullOrEmpty(strDetectedSSMOS))
                                {
                                    m_strTraceMessage += string.Format("CVA OS: [{0:s}]\n", strCvaOS);
                                    m_strTraceMessage += string.Format("File OS: [{0:s}]\n", strDetectedSSMOS);

                                    // An exact match, or a detected OS that contains the CVA OS,
                                    // such as "ABC" inside "ABC_1", both lead to the version
                                    // comparison; anything else is NotOSMatch.
                                    if (string.Compare(strCvaOS, strDetectedSSMOS, StringComparison.OrdinalIgnoreCase) == 0)
                                    {
                                        iecResult = CompareCvaAndFileVersions(
                                            iCvaMajorVersion,
                                            iCvaMinorVersion,
                                            iCvaBuild,
                                            iCvaRevision,
                                            iCurrentInstalledMajorVersion,
                                            iCurrentInstalledMinorVersion,
                                            iCurrentInstalledBuild,
                                            iCurrentInstalledRevision);
                                        m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecResult.ToString());
                                    }
                                    else if (strDetectedSSMOS.IndexOf(strCvaOS, StringComparison.OrdinalIgnoreCase) >= 0)
                                    {
                                        iecResult = CompareCvaAndFileVersions(
                                            iCvaMajorVersion,
                                            iCvaMinorVersion,
                                            iCvaBuild,
                                            iCvaRevision,
                                            iCurrentInstalledMajorVersion,
                                            iCurrentInstalledMinorVersion,
                                            iCurrentInstalledBuild,
                                            iCurrentInstalledRevision);
                                        m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecResult.ToString());
                                    }
                                    else
                                    {
                                        iecResult = CvaFile.EnumInstallCode.NotOSMatch;
                                        m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecResult.ToString());
                                    }
                                }
                                else
                                {
                                    // No OS version defined in the CVA file, so assume it works for all 
                                    // supported OSs
                                    iecResult = CompareCvaAndFileVersions(
                                        iCvaMajorVersion,
                                        iCvaMinorVersion,
                                        iCvaBuild,
                                        iCvaRevision,
                                        iCurrentInstalledMajorVersion,
                                        iCurrentInstalledMinorVersion,
                                        iCurrentInstalledBuild,
                                        iCurrentInstalledRevision);
                                    m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecResult.ToString());
                                }
                            }
                            else
                            {
                                // Not structured properly
                                iecResult = CvaFile.EnumInstallCode.NotInstalled;
                                m_strTraceMessage += string.Format("Error: File version is structured incorrectly: [{0:s}]\n", strFileVersion);
                                m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecResult.ToString());
                            }
                        }
                        else
                        {
                            // No file version (is most common)
                            iecResult = CvaFile.EnumInstallCode.NotInstalled;
                            m_strTraceMessage += string.Format("Error: Empty file version\n");
                            m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecResult.ToString());
                        }
                    }
                    else
                    {
                        // File does not exist
                        iecResult = CvaFile.EnumInstallCode.NotInstalled;
                        m_strTraceMessage += string.Format("File [{0:s}] does not exist\n", strFullFilename);
                        m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecResult.ToString());
                    }
                }
                else
                {
                    // Empty filename so return the code for:
                    // No Detail Info (error)
                    iecResult = CvaFile.EnumInstallCode.ErrorNoDetailInfo;
                    m_strTraceMessage += string.Format("Error: Empty filename\n");
                    m_strTraceMessage += string.Format("Detail code: [{0:s}]\n", iecResult.ToString());
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            m_logClass.LogRoutineOut(strLogRoutine);
            return (iecResult);
        }

        /// <summary>
        /// Builds the path from the file name and a directory field that holds a variable,
        /// optionally followed by a sub-path, or a fully qualified path. Returns an empty string if
        /// either input is empty.
        /// </summary>
        private string GetFullDetailFilename(string strFilename,
            string strDirectory)
        {
            const string strLogRoutine = "GetFullDetailFilename()";
            string strResult = "";

            m_logClass.LogRoutineIn(strLogRoutine);
            try
            {
                // Ensure valid parameters passed
                if (!string.IsNullOrEmpty(strFilename) && !string.IsNullOrEmpty(strDirectory))
                {
                    // Swscan directory variable may contain a '>' character signifying the start of a special
                    // string of related directories or it may contain the alone variable; parse the
                    // string to dump the '>' path if it exists in the CVA file please note that we use
                    // the '<' char in the structure to establish the directory variable; however, on the 
                    // VBScript side only, we switch the '<' and '>' characters for the ease of use with
                    // VB.

                    string[] a = strDirectory.Split(new char[] { '>' });
                    // Example: "<winsysdir>\Sub" splits at '>' into "<winsysdir" and "\Sub"; the
                    // token becomes "<winsysdir>", and the result is the expanded folder, then
                    // "\Sub", a backslash and the file name.
                    if (a.Length > 1)
                    {
                        // Splitting "<winsysdir" on '<' gives an empty first part and the name
                        // second, so b[1] holds the token name. A token with a backslash, such as
                        // "<winsysdir\drivers>", stays whole because its only '>' is the closing
                        // one.
                        string[] b = a[0].Split(new char[] { '<', '>' });
                        if (b.Length > 0)
                        {
                            // b[1] exists only when a[0] contains '<'. A field with '>' but no '<'
                            // throws, the exception is logged, and an empty string is returned.
                            string strDirectoryVariable = '<' + b[1] + '>';
                            // A token that cannot be resolved comes back as "<UNHANDLED>" plus the
                            // token, so a path is still built but it names no real file.
                            string strExpandedVariable = ExpandDirectoryVariable(strDirectoryVariable);

                            // Deal with the special case of a possiple appended '>' character
                            if (a.Length > 1)
                            {
                                if (a[1].Length >= 1)
                                {
                                    // A trailing backslash on the sub-path avoids doubling it:
                                    // "\Sub\" and "x.dll" give "\Sub\x.dll".
                                    string strDirDelimiter = a[1].Substring(a[1].Length - 1) != "\\" ? "\\" : "";
                                    strResult = string.Format("{0:s}{1:s}{2:s}{3:s}", strExpandedVariable,
                                        a[1], strDirDelimiter, strFilename);
                                }
                                else
                                {
                                    // A bare token such as "<windir>" leaves an empty second part,
                                    // so the file sits directly in the expanded folder.
                                    string strDirDelimiter =
                                        strExpandedVariable.Substring(strExpandedVariable.Length - 1) != "\\" ? "\\" : "";
                                    strResult = string.Format("{0:s}{1:s}{2:s}", strExpandedVariable,
                                        strDirDelimiter, strFilename);
                                }
                            }
                            else
                            {
                                // No special characters, so concatenate the expanded directory variable
                                // and file pulled right from the file directly
                                string strDirDelimiter = strExpandedVariable.Substring(strExpandedVariable.Length - 1) != "\\" ? "\\" : "";
                                strResult = string.Format("{0:s}{1:s}{2:s}", strExpandedVariable,
                                    strDirDelimiter, strFilename);
                            }
                        }
                    }
                    else
                    {
                        // Check for a special case where the file lists a fully qualified path and
                        // filename...
                        string strDirDelimiter = strDirectory.Substring(strDirectory.Length - 1) != "\\" ? "\\" : "";
                        // With no '>' the field is taken as a literal folder, so "C:\Tools" and
                        // "x.exe" give "C:\Tools\x.exe".
                        strResult = string.Format("{0:s}{1:s}{2:s}", strDirectory,
                            strDirDelimiter, strFilename);
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            m_logClass.LogRoutineOut(strLogRoutine);
            return (strResult);
        }

        private string ExpandDirectoryVariable(string strVariable)
        {
            // Maps one whole token to a folder, either through SHGetFolderPath or by calling
            // itself for another token. For example "<winsysdir\drivers>" resolves through
            // "<drivers>" to the system folder plus "\Drivers". Unknown tokens, tokens with extra
            // text and any failure return "<UNHANDLED>" followed by the input.
            const string strLogRoutine = "ExpandDirectoryVariable()";
            // SHGetFolderPath writes the folder into this buffer, and its return value is not
            // read, so an empty buffer is how a failed lookup shows, ending as "<UNHANDLED>" text.
            StringBuilder p = new StringBuilder(1024);

            string strDirectory = "";

            try
            {
                if (!string.IsNullOrEmpty(strVariable))
                {
                    // Each comparison uses the whole token with case ignored, so "<WinDir>" works
                    // but "<windir>\x" does not.
                    if (string.Compare(strVariable, CVA_WINDIR, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <windir>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_WINDOWS, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString();
                    }
                    else if (string.Compare(strVariable, CVA_WINSYSDIR, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <winsysdir>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_SYSTEM, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString();
                    }
                    else if (string.Compare(strVariable, CVA_WINDISK, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <windisk>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_WINDOWS, IntPtr.Zero, 0, p);
                        // The disk tokens keep the first two characters of the folder path, the
                        // drive letter and colon such as "C:"; an empty path throws, and the
                        // logged error ends as "<UNHANDLED>".
                        strDirectory = p.ToString().Substring(0, 2);
                    }
                    else if (string.Compare(strVariable, CVA_WINSYSDISK, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <winsysdisk>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_SYSTEM, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString().Substring(0, 2);
                    }
                    else if (string.Compare(strVariable, CVA_WINSYSDRIVERS, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <winsysdir\drivers>
                        strDirectory = ExpandDirectoryVariable(CVA_DRIVERS);
                    }
                    else if (string.Compare(strVariable, CVA_PROGFILES, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <programfiles>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_PROGRAM_FILES, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString();
                    }
                    else if (string.Compare(strVariable, CVA_PROGFILESDIR, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <programfilesdir>
                        strDirectory = ExpandDirectoryVariable(CVA_PROGFILES);
                    }
                    else if (string.Compare(strVariable, CVA_COMMONFILES, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <commonfilesdir>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, CSIDL_PROGRAM_FILES_COMMON, IntPtr.Zero, 0, p);
                        // Common Files comes from the folder ids defined in this class rather than
                        // from Shell32Dll.
                        strDirectory = p.ToString();
                    }
                    else if (string.Compare(strVariable, CVA_FONTDIR, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <fontdir>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_FONTS, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString();
                    }
                    else if (string.Compare(strVariable, CVA_REGKEY, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <registry: is not expanded
                    }
                    else if (string.Compare(strVariable, CVA_DRIVERS, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <drivers>
                        strDirectory = ExpandDirectoryVariable(CVA_WINSYSDIR) + @"\Drivers";
                    }
                    else if (string.Compare(strVariable, CVA_WINSYSDIRX86, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <winsysdirx86>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_SYSTEMX86, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString();
                    }
                    else if (string.Compare(strVariable, CVA_WINSYSDISKX86, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <winsysdiskx86>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_SYSTEMX86, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString().Substring(0, 2);
                    }
                    else if (string.Compare(strVariable, CVA_WINSYSDRIVERSX86, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <winsysdirx86\drivers>
                        strDirectory = ExpandDirectoryVariable(CVA_DRIVERSX86);
                    }
                    else if (string.Compare(strVariable, CVA_PROGFILESX86, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <programfilesx86>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, Shell32Dll.CSIDL_PROGRAM_FILESX86, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString();
                    }
                    else if (string.Compare(strVariable, CVA_PROGFILESDIRX86, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <programfilesdirx86>
                        strDirectory = ExpandDirectoryVariable(CVA_PROGFILESX86);
                    }
                    else if (string.Compare(strVariable, CVA_COMMONFILESX86, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <commonfilesdirx86>
                        Shell32Dll.SHGetFolderPath(IntPtr.Zero, CSIDL_PROGRAM_FILES_COMMONX86, IntPtr.Zero, 0, p);
                        strDirectory = p.ToString();
                    }
                    else if (string.Compare(strVariable, CVA_DRIVERSX86, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // <driversx86>
                        strDirectory = ExpandDirectoryVariable(CVA_WINSYSDIRX86) + @"\Drivers";
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            if (string.IsNullOrEmpty(strDirectory))
            {
                // Because this fallback is not empty, tokens that build on another one pass it
                // along: "<drivers>" with an unreadable system folder returns
                // "<UNHANDLED><winsysdir>\Drivers".
                strDirectory = "<UNHANDLED>" + strVariable;
            }
            return (strDirectory);
        }

        private string GetDetailFileVersion(string strFilename)
        {
            const string strLogRoutine = "GetDetailFileVersion()";

            string strFileVersion = "";

            try
            {
                if (!string.IsNullOrEmpty(strFilename) && File.Exists(strFilename))
                {
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(strFilename);
                    strFileVersion = string.Format("{0:d}.{1:d}.{2:d}.{3:d}", fileVersionInfo.FileMajorPart,
                        fileVersionInfo.FileMinorPart, fileVersionInfo.FileBuildPart, fileVersionInfo.FilePrivatePart);
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (strFileVersion);
        }

        private CvaFile.EnumInstallCode CompareCvaAndFileVersions(int iCvaMajorVersion, int iCvaMinorVersion,
            int iCvaBuild, int iCvaRevision,
            int iFileMajorVersion, int iFileMinorVersion, int iFileBuild, int iFileRevision)
        {
            const string strLogRoutine = "CompareCvaAndFileVersions()";
            CvaFile.EnumInstallCode enumResult = CvaFile.EnumInstallCode.ErrorGeneral;

            try
            {
                if (iFileMajorVersion == iCvaMajorVersion &&
                    iFileMinorVersion == iCvaMinorVersion &&
                    iFileBuild == iCvaBuild &&
                    iFileRevision == iCvaRevision)
                {
                    enumResult = CvaFile.EnumInstallCode.SameVersionInstalled;
                }
                else if (
                    iFileMajorVersion < iCvaMajorVersion ||
                    iFileMajorVersion == iCvaMajorVersion && iFileMinorVersion < iCvaMinorVersion ||
                    iFileMajorVersion == iCvaMajorVersion && iFileMinorVersion == iCvaMinorVersion && iFileBuild < iCvaBuild ||
                    iFileMajorVersion == iCvaMajorVersion && iFileMinorVersion == iCvaMinorVersion && iFileBuild == iCvaBuild && iFileRevision < iCvaRevision)
                {
                    // The file on disk is older than the CVA version, so the package would be an
                    // upgrade.
                    enumResult = CvaFile.EnumInstallCode.OlderVersionInstalled;
                }
                else
                {
                    enumResult = CvaFile.EnumInstallCode.NewerVersionInstalled;
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (enumResult);
        }

        private bool ThisFileExists(string strFullFilename)
        {
            bool bResult = false;

            try
            {
                bResult = File.Exists(strFullFilename);
            }
            catch (Exception e)
            {
                // Unlike the other helpers, a failure here goes into the trace rather than the
                // log, and the file counts as missing.
                m_strTraceMessage += e.Message;
            }

            return (bResult);
        }

        #endregion

        #region Conversion helper routines

        private int ConvertHexStringToInt(string strNumber)
        {
            const string strLogRoutine = "ConvertHexStringToInt()";
            int iResult = -1;

            try
            {
                // The straight part of the string starts with letters (0x), which we need to remove
                string s = strNumber.ToUpper();
                // Uppercasing first lets one split on 'X' drop either "0x" or "0X": "0x1a" becomes
                // "0X1A", part 1 is "1A" and the value is 26. With more than one X only the text
                // between the first two is used.
                string[] a = s.Split(new char[] { 'X' });
                if (a != null && a.Length > 1)
                {
                    iResult = Convert.ToInt32(a[1], 16);
                }
                else
                {
                    // Without an X the whole text is read as hex, so "10" gives 16, not 10.
                    iResult = Convert.ToInt32(strNumber, 16);
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
                m_logClass.LogException(string.Format("Offending number: [{0:s}]", strNumber));
            }

            return (iResult);
        }

        private int ConvertStringToInt(string strNumber)
        {
            const string strLogRoutine = "ConvertStringToInt()";
            int iResult = -1;

            try
            {
                // Decimal only; empty or non-numeric text throws, is logged together with the
                // offending value, and -1 is returned.
                iResult = Convert.ToInt32(strNumber, 10);
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
                m_logClass.LogException(string.Format("Offending number: [{0:s}]", strNumber));
            }

            return (iResult);
        }

        #endregion

        /// <summary>
        /// Parses the CVA file looking for the associated section, returning all the paths found (i.e., 
        /// each line under the section)
        /// </summary>
        /// <param name="strKeyOsArchitecture"></param>
        /// <returns></returns>
        public string[] GetDpbPaths(string strKeyOsArchitecture)
        {
            const string strLogRoutine = "GetDpbPath()";

            List<string> listPaths = new List<string>();

            try
            {
                // Reads the raw [Devices_INFPath] lines through IniFile; if m_ifIniFile is null or
                // the read throws, the catch logs it and an empty array is returned.
                string[] strPaths = m_ifIniFile.IniReadSection(constSection_Devices_INFPath);
                foreach (string strLine in strPaths)
                {
                    string[] a = strLine.Split(new char[] { '=' });
                    // Lines with more than one '=' are skipped, since the split must give exactly
                    // two parts.
                    if (a.Length == 2)
                    {
                        string strKey = a[0].Trim();
                        // Keys starting with ';' are treated as comments. The prefix test runs
                        // from the requested key: the line's key must begin it, so a line keyed
                        // "WT64" serves a request for "WT64_1607_INFPath", and an empty key serves
                        // every request.
                        if (strKey.IndexOf(";") != 0 && strKeyOsArchitecture.StartsWith(strKey, StringComparison.OrdinalIgnoreCase))
                        {
                            // The path is kept untrimmed, so "a" and " a" count as different
                            // paths.
                            string strPath = a[1];
                            // Add path to list only if meaningful and not a duplicate
                            if (!string.IsNullOrEmpty(strPath))
                            {
                                bool discoveredPath = false;

                                // Linear duplicate check; the first occurrence keeps its place, so
                                // the array follows the order of the lines in the section.
                                for (int iterator = 0; iterator < listPaths.Count; iterator++)
                                {
                                    if (strPath == listPaths[iterator])
                                    {
                                        discoveredPath = true;
                                    }
                                }

                                if (!discoveredPath)
                                {
                                    listPaths.Add(strPath);
                                }
                                // End Path Discovery
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_logClass.LogException(
                    string.Format("[{0:s}] - {1:s}", strLogRoutine, e.Message));
            }

            return (listPaths.ToArray());
        }
    }
}

/*
 * Tests CvaFile on CVA texts, most of them the base package with one substring replaced, written
 * to test.cva in a fresh temporary folder. They check the parsed sections and keys, the install
 * code from DetermineInstalledStatus and its text, the directory variable values and the log. The
 * constructor points SystemDrive at the folder and creates Windows\System32\Drivers below it, so
 * <drivers> in a detail line resolves there. Installed files are copies of the library assembly,
 * so their version is fixed and each CVA version is chosen above, equal to or below it.
 */
using System;
using System.IO;
using IXVEVO.Libraries.Cva;
using IXVEVO.Libraries.TextLog;
using Xunit;

namespace IXVEVO.Libraries.Cva.Tests
{
    /// <summary>
    /// Runs CvaFile on small CVA files in a temporary folder that also stands for the system drive.
    /// The tests of one class run one after another, so each may point SystemDrive at its own folder.
    /// </summary>
    public class CvaFileTests : IDisposable
    {
        /// <summary>
        /// The base package has one detail file x.dll in &lt;drivers&gt; at 0x1,0x0,0x0,0x0, one
        /// device, OS WT64, system id 0x8470, a silent install command and INF paths for two OS
        /// keys. Tests derive variants with string.Replace, so each replaced substring must stay
        /// exactly as written here.
        /// </summary>
        private const string strBaseCva = @"[CVA File Information]
CVA Version=1.0

[Software Title]
US=Test Driver

[General]
PN=SP12345
Version=01.02.03
SystemMustBeRebooted=1

[DetailFileInformation]
x.dll=<drivers>,0x1,0x0,0x0,0x0

[Devices]
PCI\VEN_8086&DEV_1234=Test device

[Operating Systems]
WT64=Windows 10 64

[System Information]
SysId1=0x8470

[Install Execution]
SilentInstall=""setup.exe"" -s

[US.Software Description]
A test package.

[Private]
DPB_Compliant=1

[Devices_INFPath]
WT64_INFPath=src\drivers\x64
W764_INFPath=src\drivers\w7
";
        /// <summary>
        /// The BIOS variant swaps the detail line for bios.bin. Paired with version 01.02.03 and
        /// date 03/15/2017, it counts as the same version.
        /// </summary>
        private static readonly string strBiosCva = strBaseCva.Replace("x.dll=<drivers>,0x1,0x0,0x0,0x0", "bios.bin=rom,0x0,03,15,20,17");
        /// <summary>
        /// The device passed carries an extra SUBSYS part, yet the base package's shorter id still
        /// matches it. Changing DEV_1234 to DEV_9999 in the package gives NotApplicable.
        /// </summary>
        private static readonly string[] arrayDevices = { @"PCI\VEN_8086&DEV_1234&SUBSYS_0000" };

        private string m_strFolder;
        private string m_strDriversFolder;
        private LogClass m_logClass;

        public CvaFileTests()
        {
            // A random name gives each test instance its own folder.
            m_strFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            m_strDriversFolder = Path.Combine(m_strFolder, "Windows", "System32", "Drivers");
            Directory.CreateDirectory(m_strDriversFolder);
            // CvaFile expands directory variables below this value, as
            // DirectoryVariablesExpandBelowSystemDrive checks.
            Environment.SetEnvironmentVariable("SystemDrive", m_strFolder);
            m_logClass = new LogClass(Path.Combine(m_strFolder, "test.log"));
        }

        public void Dispose()
        {
            // The recursive delete removes the CVA, the log and every copied file.
            Directory.Delete(m_strFolder, true);
        }

        /// <summary>
        /// Writes the CVA text, the base one unless another is given, to a file and opens it.
        /// </summary>
        private CvaFile OpenCva(string strCva = strBaseCva)
        {
            // Every call writes the same test.cva, so a second call in one test overwrites the
            // first text.
            string strFilename = Path.Combine(m_strFolder, "test.cva");
            File.WriteAllText(strFilename, strCva);
            return (new CvaFile(m_logClass, strFilename));
        }

        /// <summary>
        /// Places a copy of the library, whose file version is 1.0.0.0, in the folder as strName.
        /// </summary>
        private void InstallFile(string strFolder, string strName)
        {
            File.Copy(typeof(CvaFile).Assembly.Location, Path.Combine(strFolder, strName));
        }

        [Fact]
        public void OpenReadsSectionsAndRebootFlag()
        {
            CvaFile cva = OpenCva();

            // Each section property holds that section's non-blank lines as written.
            Assert.Equal(new[] { "x.dll=<drivers>,0x1,0x0,0x0,0x0" }, cva.DetailFileInfoSection);
            Assert.Equal(new[] { @"PCI\VEN_8086&DEV_1234=Test device" }, cva.DevicesSection);
            Assert.Equal(new[] { "WT64=Windows 10 64" }, cva.OSSection);
            Assert.Equal(new[] { "SysId1=0x8470" }, cva.SystemIdSection);
            Assert.Equal(new[] { "A test package." }, cva.DescriptionSection);
            Assert.True(cva.SystemMustBeRebooted);
        }

        [Fact]
        public void KeyValuesAreRead()
        {
            CvaFile cva = OpenCva();

            Assert.Equal("Test Driver", cva.Key_SoftwareTitle_US);
            Assert.Equal("SP12345", cva.Key_General_PartNumber);
            // The quotes around the command are kept in the value.
            Assert.Equal(@"""setup.exe"" -s", cva.Key_InstallExecution_SilentInstall);
            Assert.True(cva.Key_Private_DPBCompliant);
        }

        [Fact]
        public void InfPathsAreReadPerOs()
        {
            CvaFile cva = OpenCva();

            // Each OS key has its own INF path list.
            Assert.Equal(new[] { @"src\drivers\x64" }, cva.Key_WT64_Paths);
            Assert.Equal(new[] { @"src\drivers\w7" }, cva.Key_W764_Paths);
        }

        [Theory]
        [InlineData("x.dll", "0x1,0x0,0x0,0x1", CvaFile.EnumInstallCode.OlderVersionInstalled)]
        [InlineData("x.dll", "0x1,0x0,0x0,0x0", CvaFile.EnumInstallCode.SameVersionInstalled)]
        [InlineData("x.dll", "0x0,0x9,0x0,0x0", CvaFile.EnumInstallCode.NewerVersionInstalled)]
        [InlineData("missing.dll", "0x1,0x0,0x0,0x0", CvaFile.EnumInstallCode.NotInstalled)]
        public void RegularPackageComparesInstalledFile(string strName, string strCvaVersion, CvaFile.EnumInstallCode iecExpected)
        {
            InstallFile(m_strDriversFolder, "x.dll");
            CvaFile cva = OpenCva(strBaseCva.Replace("x.dll=<drivers>,0x1,0x0,0x0,0x0", strName + "=<drivers>," + strCvaVersion));

            // The BIOS version and date are empty because this package has no BIOS line.
            Assert.Equal(iecExpected, cva.DetermineInstalledStatus(arrayDevices, "8470", "WT64", "", ""));
            Assert.Equal(iecExpected, cva.InstallCode);
            // The trace records the code inside brackets.
            Assert.Contains("Install code: [" + iecExpected + "]", cva.TraceMessage);
        }

        [Fact]
        public void BiosPackageComparesVersionAndDate()
        {
            CvaFile cva = OpenCva(strBiosCva);

            // A BIOS of 01.02.02 is below the package's 01.02.03, so the installed BIOS is
            // reported as older.
            Assert.Equal(CvaFile.EnumInstallCode.OlderVersionInstalled,
                cva.DetermineInstalledStatus(arrayDevices, "8470", "WT64", "01.02.02", "03/14/2017"));
            Assert.Equal(CvaFile.EnumInstallCode.SameVersionInstalled,
                cva.DetermineInstalledStatus(arrayDevices, "8470", "WT64", "01.02.03", "03/15/2017"));

            // A patch suffix on the package version is left out of the comparison
            cva = OpenCva(strBiosCva
                .Replace("Version=01.02.03", "Version=01.02.03A"));
            Assert.Equal(CvaFile.EnumInstallCode.SameVersionInstalled,
                cva.DetermineInstalledStatus(arrayDevices, "8470", "WT64", "01.02.03", "03/15/2017"));
        }

        [Fact]
        public void BiosPackageWithoutSilentInstallIsStillEvaluated()
        {
            // Dropping SilentInstall does not stop the BIOS package from being evaluated. The same
            // change in a regular package yields ErrorSilentInstall.
            CvaFile cva = OpenCva(strBiosCva
                .Replace(@"SilentInstall=""setup.exe"" -s", ""));

            Assert.Equal(CvaFile.EnumInstallCode.SameVersionInstalled,
                cva.DetermineInstalledStatus(arrayDevices, "8470", "WT64", "01.02.03", "03/15/2017"));
        }

        [Fact]
        public void DetailLineWithFullyQualifiedDirectoryComparesItsFile()
        {
            InstallFile(m_strFolder, "tool.dll");
            CvaFile cva = OpenCva(strBaseCva.Replace("x.dll=<drivers>,0x1,0x0,0x0,0x0", "tool.dll=" + m_strFolder + ",0x1,0x0,0x0,0x1"));

            Assert.Equal(CvaFile.EnumInstallCode.OlderVersionInstalled,
                cva.DetermineInstalledStatus(arrayDevices, "8470", "WT64", "", ""));
        }

        [Fact]
        public void InstallCodeStringNamesTheCode()
        {
            CvaFile cva = OpenCva();

            Assert.Equal("Up to date", cva.GetInstallCodeString(CvaFile.EnumInstallCode.SameVersionInstalled));
            Assert.Equal("Not installed", cva.GetInstallCodeString(CvaFile.EnumInstallCode.NotInstalled));
            Assert.Equal("General error", cva.GetInstallCodeString(CvaFile.EnumInstallCode.ErrorGeneral));
        }

        [Fact]
        public void DirectoryVariablesExpandBelowSystemDrive()
        {
            CvaFile cva = OpenCva();
            string[] arrayVariables = cva.GetDirectoryVariables();
            string[] arrayValues = cva.GetDirectoryVariableValues();

            Assert.Equal(arrayVariables.Length, arrayValues.Length);
            // Expected values join m_strFolder with the literal separators shown, e.g. m_strFolder
            // + "/Windows" for <windir>.
            Assert.Equal(m_strFolder + "/Windows", arrayValues[Array.IndexOf(arrayVariables, "<windir>")]);
            Assert.Equal(m_strFolder + @"/Windows/System32\Drivers", arrayValues[Array.IndexOf(arrayVariables, "<drivers>")]);
            Assert.Equal(m_strFolder + "/Program Files (x86)/Common Files", arrayValues[Array.IndexOf(arrayVariables, "<commonfilesdirx86>")]);
            // The registry variable has no folder value, and its expected value is its name
            // prefixed with <UNHANDLED>.
            Assert.Equal("<UNHANDLED><registry:", arrayValues[Array.IndexOf(arrayVariables, "<registry:")]);
        }

        [Fact]
        public void LogHoldsTheRoutinesCalled()
        {
            CvaFile cva = OpenCva();
            cva.DetermineInstalledStatus(arrayDevices, "8470", "WT64", "", "");

            // This is the log path given to LogClass in the constructor.
            string strLog = File.ReadAllText(Path.Combine(m_strFolder, "test.log"));
            Assert.Contains("IN DetermineInstalledStatus()", strLog);
            Assert.Contains("OUT DetermineInstalledStatus()", strLog);
            Assert.Contains("STATUS Start of trace for file: [", strLog);
        }

        /// <summary>
        /// Each row replaces one substring of the base package and expects its own code. Appending
        /// WIN7 to the detail line gives NotOSMatch. System id 0x1234 against "8470" gives
        /// ErrorSysIdNotSupported.
        /// </summary>
        [Theory]
        [InlineData("0x1,0x0,0x0,0x0", "0x1,0x0,0x0,0x0,WIN7", CvaFile.EnumInstallCode.NotOSMatch)]
        [InlineData("SysId1=0x8470", "SysId1=0x1234", CvaFile.EnumInstallCode.ErrorSysIdNotSupported)]
        [InlineData(@"SilentInstall=""setup.exe"" -s", "Install=setup.exe", CvaFile.EnumInstallCode.ErrorSilentInstall)]
        [InlineData("DEV_1234=", "DEV_9999=", CvaFile.EnumInstallCode.NotApplicable)]
        public void PackageThatDoesNotApplyGetsItsCode(string strOld, string strNew, CvaFile.EnumInstallCode iecExpected)
        {
            InstallFile(m_strDriversFolder, "x.dll");
            CvaFile cva = OpenCva(strBaseCva.Replace(strOld, strNew));

            // Every row passes the same arguments, with OS WIN10.
            Assert.Equal(iecExpected, cva.DetermineInstalledStatus(arrayDevices, "8470", "WIN10", "", ""));
        }

        [Fact]
        public void MissingCvaFileIsReported()
        {
            // The file is never written, so the status call reports ErrorNoExtCvaFile.
            CvaFile cva = new CvaFile(m_logClass, Path.Combine(m_strFolder, "none.cva"));

            Assert.Equal(CvaFile.EnumInstallCode.ErrorNoExtCvaFile,
                cva.DetermineInstalledStatus(arrayDevices, "8470", "WT64", "", ""));
        }
    }
}

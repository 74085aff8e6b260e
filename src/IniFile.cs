using System;
using System.Collections.Generic;
using System.IO;

namespace IXVEVO.Libraries.Ini
{
    /// <summary>
    /// Reads an INI file. Section and key names match ignoring case. The file is read again on
    /// every call.
    /// </summary>
    public class IniFile
    {
        private string m_strFilename = "";

        public IniFile(string strFilename)
        {
            this.m_strFilename = strFilename;
        }

        /// <summary>
        /// Returns the trimmed value after the first '=' of the key in the section, or an empty
        /// string when the section or the key is missing.
        /// </summary>
        public string IniReadValue(string strSection, string strKey)
        {
            string strValue = "";

            string[] arraySection = IniReadSection(strSection);
            if (arraySection != null)
            {
                foreach (string strLine in arraySection)
                {
                    int iIndex = strLine.IndexOf('=');
                    if (iIndex > 0 && string.Compare(strLine.Substring(0, iIndex).Trim(), strKey,
                        StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        strValue = strLine.Substring(iIndex + 1).Trim();
                        break;
                    }
                }
            }

            return (strValue);
        }

        /// <summary>
        /// Returns the non-empty lines of the section, comment lines included, or null when the
        /// section is missing.
        /// </summary>
        public string[] IniReadSection(string strSection)
        {
            List<string> listLines = null;

            foreach (string strRawLine in File.ReadAllLines(this.m_strFilename))
            {
                string strLine = strRawLine.Trim();
                if (strLine.StartsWith("[") && strLine.EndsWith("]"))
                {
                    // The first section of that name is the one read
                    if (listLines != null)
                    {
                        break;
                    }
                    if (string.Compare(strLine.Substring(1, strLine.Length - 2).Trim(), strSection,
                        StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        listLines = new List<string>();
                    }
                }
                else if (listLines != null && strLine.Length > 0)
                {
                    listLines.Add(strLine);
                }
            }

            return (listLines == null ? null : listLines.ToArray());
        }
    }
}

/*
 * Reads typed settings from one section of a Windows INI file through the Win32 profile functions,
 * with the file and section fixed when the object is built. GetBoolValue, GetStringValue and
 * GetIntValue all read the raw text through iGetStringValue, then convert it and return the
 * caller's default when the key is missing or the conversion fails. HasSectionName is static and
 * checks any file for a section without an instance. Each SetValue overload throws, so this class
 * only reads.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    public class SettingsIniFile : SettingsBase
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
          string section,
          string key,
          string def,
          StringBuilder retVal,
          int size,
          string filePath);

        [DllImport("kernel32.dll")]
        private static extern bool WritePrivateProfileString(
          string lpAppName,
          string lpKeyName,
          string lpString,
          string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern uint GetPrivateProfileSectionNames(
          IntPtr lpszReturnBuffer,
          uint nSize,
          string lpFileName);

        private string iFileName;
        private string iSectionName;

        /// <summary>
        /// Constructor ... pass both the name and the section name
        /// </summary>
        /// <param name="sFileName">File name.</param>
        /// <param name="sSectionName">Section name</param>
        public SettingsIniFile(string sFileName, string sSectionName)
        {
            this.iFileName = sFileName;
            this.iSectionName = sSectionName;
        }

        /// <summary>
        /// Determine if a Window's INI file contains the specified section name (case insensitive)
        /// </summary>
        /// <param name="sFileName">INI file name, with path</param>
        /// <param name="sSectionName">Section of interest</param>
        /// <returns>True if the section name is found, False otherwise</returns>
        public static bool HasSectionName(string sFileName, string sSectionName)
        {
            // GetPrivateProfileSectionNames fills the buffer with names that each end in a null,
            // plus one more null after the last name. The count it returns leaves out that final
            // null.
            uint MAX_BUFFER = 32767;
            IntPtr pReturnedString = Marshal.AllocCoTaskMem((int)MAX_BUFFER);
            uint bytesReturned = GetPrivateProfileSectionNames(pReturnedString, MAX_BUFFER, sFileName);
            // Zero means no names were copied, for example when the file has no sections. The
            // buffer is still freed before returning.
            if (bytesReturned == 0)
            {
                Marshal.FreeCoTaskMem(pReturnedString);
                return false;
            }
            string sTemp = Marshal.PtrToStringAnsi(pReturnedString, (int)bytesReturned).ToString();
            Marshal.FreeCoTaskMem(pReturnedString);

            // For sections "a" and "b" the count is 4, so sTemp is "a\0b\0". Dropping the last
            // char gives "a\0b", and splitting on the default char, a null, gives "a" and "b".
            string sTemp2 = sTemp.Substring(0, sTemp.Length - 1);
            char[] cArray = new char[1];
            string[] sNames = sTemp2.Split(cArray);
            if (sNames == null)
                return false;

            foreach (string s in sNames)
            {
                // The true argument makes the comparison ignore case, so "General" matches
                // "GENERAL".
                if (string.Compare(s, sSectionName, true) == 0)
                    return true;
            }

            return false;
        }

        public override bool GetBoolValue(string sKeyName, bool bDefaultValue)
        {
            string sValue = string.Empty;
            if (iGetStringValue(sKeyName, out sValue))
            {
                try
                {
                    // Convert.ToBoolean accepts only "True" or "False" in any case. A value such
                    // as "1" throws and falls through to the default.
                    bool bValue = Convert.ToBoolean(sValue);
                    return bValue;
                }
                catch (Exception) { }
            }
            return bDefaultValue;
        }
        public override string GetStringValue(string sKeyName, string sDefaultValue)
        {
            string sValue = string.Empty;
            if (iGetStringValue(sKeyName, out sValue))
            {
                return sValue;
            }
            return sDefaultValue;
        }

        public override int GetIntValue(string sKeyName, int nDefaultValue)
        {
            string sValue = string.Empty;
            if (iGetStringValue(sKeyName, out sValue))
            {
                try
                {
                    // Text such as "1.5", "abc" or a number beyond the int range throws here, and
                    // the caller's default is returned.
                    int nValue = Convert.ToInt32(sValue);
                    return nValue;
                }
                catch (Exception) { }
            }
            return nDefaultValue;
        }

        public override void SetValue(string sKeyName, string sValue)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SetValue(string sKeyName, bool bValue)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SetValue(string sKeyName, int nValue)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SetValue(string sKeyName, double nValue)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Reads the string
        /// </summary>
        /// <param name="sKeyName">Keyname.</param>
        /// <param name="sKeyValue">Key value (returned)</param>
        /// <returns>True if the key exists</returns>
        private bool iGetStringValue(string sKeyName, out string sKeyValue)
        {
            try
            {
                // The buffer holds 500 chars including the terminating null, so a longer value
                // comes back cut short.
                StringBuilder temp = new StringBuilder(500);
                // The default is empty, so a key that is present but empty returns 0 and counts as
                // missing, the same as an absent key.
                int i = GetPrivateProfileString(iSectionName, sKeyName, "", temp, temp.Capacity, iFileName);
                if (i > 0)
                {
                    sKeyValue = temp.ToString();
                    return true;
                }
            }
            catch (Exception) { }
            // The out value must be set on every path; callers see null here and use their own
            // default.
            sKeyValue = null;
            return false;
        }
    }
}

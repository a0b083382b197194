using System;
using System.IO;
using Microsoft.Win32;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    public class SettingsRegistry : SettingsBase
    {
        public SettingsRegistry(string sSubKey)
        {
            // The root name is cached in a static field, so reg.ini is read only once per process,
            // and every instance shares the result.
            _appname = this.getRootRegistryName();
            _version = "solidworks " + AppUtils.GetSolidworksVersion();
            _subkey = sSubKey;
        }

        /// <summary>
        /// Reads the value from "software\app name\version\sub key", first in the current user hive,
        /// then in the local machine hive, then in the current user hive for older versions.
        /// </summary>
        /// <param name="sKeyName">Key name</param>
        /// <param name="bDefaultValue">Value if key does not exist.</param>
        /// <returns>Value from registry</returns>
        public override bool GetBoolValue(string sKeyName, bool bDefaultValue)
        {
            object result = GetVersionKey(sKeyName, true);

            if (result != null)
            {
                // Any stored value other than "0" counts as true, including "false" or an empty
                // string.
                return (result.ToString() != "0");
            }

            return bDefaultValue;
        }

        /// <summary>
        /// Reads the value from "software\app name\version\sub key", first in the current user hive,
        /// then in the local machine hive, then in the current user hive for older versions.
        /// </summary>
        /// <param name="sKeyName">Key name</param>
        /// <param name="sDefaultValue">Value if key does not exist.</param>
        /// <returns>Value from registry</returns>
        public override string GetStringValue(string sKeyName, string sDefaultValue)
        {
            object result = GetVersionKey(sKeyName, true);
            if (result != null)
                return result.ToString();

            return sDefaultValue;
        }


        /// <summary>
        /// Reads the value from "software\app name\version\sub key", first in the current user hive,
        /// then in the local machine hive, then in the current user hive for older versions.
        /// </summary>
        /// <param name="sKeyName">Key name</param>
        /// <param name="nDefaultValue">Value if key does not exist.</param>
        /// <returns>Value from registry</returns>
        public override int GetIntValue(string sKeyName, int nDefaultValue)
        {
            object result = GetVersionKey(sKeyName, true);

            if (result != null)
            {
                try
                {
                    int nValue = Convert.ToInt32(result);
                    return nValue;
                }
                catch { }
            }

            return nDefaultValue;
        }

        #region private methods
        private string getRootRegistryName()
        {
            if (string.IsNullOrEmpty(sRootRegistryName))
            {
                // the reg.ini file may supply this value, otherwise solidworks is used
                sRootRegistryName = "solidworks";

                // reg.ini is looked for next to the host executable, not next to this assembly.
                string sRegIniFile = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\reg.ini";
                if (File.Exists(sRegIniFile))
                {
                    StringBuilder sb = new StringBuilder(255);
                    GetPrivateProfileString("OEMNAME", "OEMREGISTRYNAME", "", sb, 255, sRegIniFile);
                    string nameToUse = sb.ToString();
                    if (nameToUse.Length > 3)
                    {
                        sRootRegistryName = nameToUse;
                    }
                }
            }
            return sRootRegistryName;
        }
        /// <summary>
        /// The search order is: current version in the current user hive, then in the local machine
        /// hive, then the 2009 down to 2005 versions in the current user hive only. The first
        /// non-null value wins. Any exception ends the search and returns null, the same as "not
        /// found". bReadOnly false opens each key for writing. Each opened key is closed once read.
        /// </summary>
        private object GetVersionKey(string sKeyName, bool bReadOnly)
        {
            RegistryKey regKey = null;
            object value = null;
            string sProductRegistryPath = "software\\" + _appname + "\\" + _version + "\\" + _subkey;

            try
            {
                {
                    regKey = Registry.CurrentUser.OpenSubKey(sProductRegistryPath, !bReadOnly);
                    if (null != regKey)
                    {
                        value = regKey.GetValue(sKeyName);
                        regKey.Close();
                        if (null != value)
                            return value;
                    }
                    regKey = Registry.LocalMachine.OpenSubKey(sProductRegistryPath, !bReadOnly);
                    if (null != regKey)
                    {
                        value = regKey.GetValue(sKeyName);
                        regKey.Close();
                        if (null != value)
                            return value;
                    }
                }

                sProductRegistryPath = "software\\" + _appname + "\\solidworks 2009\\" + _subkey;
                regKey = Registry.CurrentUser.OpenSubKey(sProductRegistryPath, !bReadOnly);
                if (null != regKey)
                {
                    value = regKey.GetValue(sKeyName);
                    regKey.Close();
                    if (null != value)
                        return value;
                }

                sProductRegistryPath = "software\\" + _appname + "\\solidworks 2008\\" + _subkey;
                regKey = Registry.CurrentUser.OpenSubKey(sProductRegistryPath, !bReadOnly);
                if (null != regKey)
                {
                    value = regKey.GetValue(sKeyName);
                    regKey.Close();
                    if (null != value)
                        return value;
                }

                sProductRegistryPath = "software\\" + _appname + "\\solidworks 2007\\" + _subkey;
                regKey = Registry.CurrentUser.OpenSubKey(sProductRegistryPath, !bReadOnly);
                if (null != regKey)
                {
                    value = regKey.GetValue(sKeyName);
                    regKey.Close();
                    if (null != value)
                        return value;
                }

                sProductRegistryPath = "software\\" + _appname + "\\solidworks 2006\\" + _subkey;
                regKey = Registry.CurrentUser.OpenSubKey(sProductRegistryPath, !bReadOnly);
                if (null != regKey)
                {
                    value = regKey.GetValue(sKeyName);
                    regKey.Close();
                    if (null != value)
                        return value;
                }

                sProductRegistryPath = "software\\" + _appname + "\\solidworks 2005\\" + _subkey;
                regKey = Registry.CurrentUser.OpenSubKey(sProductRegistryPath, !bReadOnly);
                if (null != regKey)
                {
                    value = regKey.GetValue(sKeyName);
                    regKey.Close();
                    if (null != value)
                        return value;
                }
            }
            catch (Exception) { }

            return null;
        }
        #endregion
        #region additional convenience methods
        public bool GetStringValue(string sKeyName, ref string sValue)
        {
            object result = GetVersionKey(sKeyName, true);

            if (result != null)
            {
                sValue = result.ToString();
                return true;
            }

            return false;
        }

        public bool GetBoolValue(string sKeyName, ref bool bValue)
        {
            object result = GetVersionKey(sKeyName, true);

            if (result != null)
            {
                bValue = (result.ToString() != "0");
                return true;
            }

            return false;
        }

        public bool GetIntValue(string sKeyName, ref int nValue)
        {
            object result = GetVersionKey(sKeyName, true);

            if (result != null)
            {
                try
                {
                    // Parsing follows the thread culture. A value that does not parse returns
                    // false, and TryParse still sets nValue to 0.
                    bool bSuccess = int.TryParse(result.ToString(), out nValue);
                    return bSuccess;
                }
                catch { }
            }

            return false;
        }
        public bool GetDoubleValue(string sKeyName, ref double nValue)
        {
            object result = GetVersionKey(sKeyName, true);

            if (result != null)
            {
                try
                {
                    // Parsing follows the thread culture, so a value written under one decimal
                    // separator may not parse under another. Compare NumberUtil.ConverToDouble.
                    bool bSuccess = double.TryParse(result.ToString(), out nValue);
                    return bSuccess;
                }
                catch { }
            }

            return false;
        }
        /// <summary>
        /// Writes go only to the current version in the current user hive; the subkey is created
        /// when it is missing. Reads can still find older or machine-wide values when the user
        /// value is absent.
        /// </summary>
        public override void SetValue(string sKeyName, string sValue)
        {
            string sProductRegistryPath = "software\\" + _appname + "\\" + _version + "\\" + _subkey;
            
            // Okay it seems like we should be writing to the user registry hive instead
            RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sProductRegistryPath, true);
            if (null == regKey)
            {
                regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sProductRegistryPath);
            }
            regKey.SetValue(sKeyName, sValue);
            regKey.Close();
        }
        

        public override void SetValue(string sKeyName, int nValue)
        {
            SetValue(sKeyName, nValue.ToString());
        }

        public override void SetValue(string sKeyName, double nValue)
        {
            // ToString uses the thread culture; see the note on GetDoubleValue about reading the
            // value back.
            SetValue(sKeyName, nValue.ToString());
        }

        public override void SetValue(string sKeyName, bool bValue)
        {
            // Stored as "1" or "0"; GetBoolValue treats anything except "0" as true.
            SetValue(sKeyName, (bValue ? "1" : "0"));
        }

        /// <summary>
        /// Returns null when the key does not exist; this method does not create it. The caller
        /// owns the returned key.
        /// </summary>
        public RegistryKey GetKey()
        {
            string sProductRegistryPath = "software\\" + _appname + "\\" + _version + "\\" + _subkey;
            // I think I'm gonna start writing to the current user hive ...
            return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sProductRegistryPath, true);
            
        }
        public string SubKey
        {
            set{ _subkey = value;}
        }
        #endregion

        #region private members

        private static string sRootRegistryName = "";
        private string _appname;
        private string _version;
        private string _subkey;

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
                                                         string key,
                                                         string def,
                                                         StringBuilder retVal,
                                                         int size,
                                                         string filePath);
        #endregion
    }

    /// <summary>
    /// A COM-visible value with a flag marking it as the selected entry.
    /// </summary>
    [Guid("D9A5FB54-339E-46b0-B1DA-D59BA39CE7AC")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SolveValue : ISolveValue
    {
        public SolveValue(string sValue, bool bIsCurrent)
        {
            iValue = sValue;
            iIsCurrent = bIsCurrent;
        }

        #region ISolveValue Members
        string iValue;
        public string Value
        {
            get { return iValue; }
        }

        bool iIsCurrent;
        public bool IsCurrent
        {
            get { return iIsCurrent; }
            set { iIsCurrent = value; }
        }

        #endregion
    }
    [Guid("5B7A3F35-BBF5-4cde-9F48-0CFD86C33B0D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SolveValues : ISolveValues
    {
        public SolveValues()
        {
            iValues = new System.Collections.Generic.List<SolveValue>();
        }
        #region ISolveValues Members

        public int Count
        {
            get { return iValues.Count; }
        }

        public void AddValue(string sValue, bool bIsCurrent)
        {
            var val = new SolveValue(sValue, bIsCurrent);
            iValues.Add(val);
        }
        /// <summary>
        /// Returns the first entry flagged current; the flag is not kept unique across entries.
        /// </summary>
        public ISolveValue GetCurrentItem()
        {
            if (iValues == null || iValues.Count == 0)
                return null;

            foreach (SolveValue val in iValues)
            {
                if (val.IsCurrent)
                    return val;
            }

            return null;
        }

        System.Collections.Generic.List<SolveValue> iValues;

        /// <summary>
        /// An out-of-range index returns null instead of throwing, so COM callers get null back.
        /// </summary>
        public ISolveValue GetItem(int nItem)
        {
            if (nItem < 0 || nItem >= iValues.Count)
                return null;

            SolveValue v = (SolveValue)iValues[nItem];
            return v;
        }

        #endregion
    }

    public class NumberUtil
    {
        /// <summary>
        /// Convert the string to double, using the en-US culture
        /// </summary>
        /// <param name="sInput">string to convert</param>
        /// <returns>the value, or 0 if the string cannot be parsed</returns>
        public static double ConverToDouble(string sInput)
        {
            // don't rely on thread culture, force it
            //and / or if user settings are screwed up
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            double dValue = 0.0;
            try
            {                
                // A fixed en-US culture means '.' is always the decimal separator, whatever the
                // user's locale. Null or bad input gives 0.0, the same as a real zero.
                dValue = double.Parse(sInput, ci.NumberFormat);
            }
            catch (Exception){}
            return dValue;
        }
    }
}

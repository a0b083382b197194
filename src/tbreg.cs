using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace sldtoolboxdata
{
    /// <summary>
    /// Reads and writes named values under software\&lt;root&gt;\&lt;version&gt;\&lt;subkey&gt;.
    /// Reads go to the current user's hive first, then local machine, then older version keys.
    /// Writes always go to the current user's hive for the current version.
    /// </summary>
    public class TbReg
    {
        #region Class Members

        private string _appname;
        private string _version;
        private string _subkey;

        #endregion

        #region Public Methods

        /// <summary>
        /// Class constructor:  primes the key Path for Reading and Writing
        /// </summary>
        /// <param name="sSubKey">Portion of key path following "software\SolidWorks\SolidWorks xxxx\" where 'xxxx' is the solidworks version</param>
        public TbReg(string sSubKey)
        {
            _appname = getRootRegistryName();
            // The lower-case "solidworks " prefix matches the form of the older version names
            // searched in GetVersionKey, such as "solidworks 2011".
            _version = "solidworks " + AppUtils.GetSolidworksVersion();
            _subkey = sSubKey;
        }
		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
		/// <summary>
		/// Static cache shared by every instance, so reg.ini is read at most once per process.
		/// Empty means not yet resolved.
		/// </summary>
		private static string sRootRegistryName = "";
		private string getRootRegistryName()
		{
			if (String.IsNullOrEmpty(sRootRegistryName))
			{
				// The default is set before reg.ini is checked, so a missing file or a short
				// override still leaves a non-empty cached name.
				sRootRegistryName = "solidworks";
				// reg.ini is looked for next to the host process executable, not next to this
				// assembly.
				string sPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
				sPath += @"\reg.ini";
				if (File.Exists(sPath))
				{
					StringBuilder temp = new StringBuilder(255);

					// Reads OEMREGISTRYNAME from the [OEMNAME] section. The buffer holds 255
					// characters, so longer values come back cut short.
					GetPrivateProfileString("OEMNAME", "OEMREGISTRYNAME", "", temp, 255, sPath);
					string sValue = temp.ToString();
					// Only a value longer than three characters replaces the default root name.
					if (sValue.Length > 3)
					{
						sRootRegistryName = sValue;
					}
				}
			}
			return sRootRegistryName;
		}

		/// <summary>
		/// Runs a test on the class
		/// </summary>
		/// <returns>Flag to indicate whether or not the test passed</returns>
		internal bool Test(StreamWriter sw)
        {
            // Works on live registry values. It expects "Description", 1 and false to be present
            // already, and after each write it writes those values back.
            bool bRetVal = true;
            try
            {
                // ---------------------------------------------
                // Test string values
                // ---------------------------------------------
                string sDescriptionKey = "Custom property used as description";
                string sValue = "";
                if (! GetStringValue(sDescriptionKey, ref sValue) || string.Compare(sValue, "Description") != 0)
                {
                    bRetVal = false;
                    sw.WriteLine("ERROR:  Didn't get expected string value from registry");
                }

                // ---------------------------------------------
                // Test int values
                // ---------------------------------------------
                string sModalKey = "Modal Commands";
                int    nValue = 0;
                if (! GetIntValue(sModalKey, ref nValue) || nValue != 1)
                {
                    bRetVal = false;
                    sw.WriteLine("ERROR:  Didn't get expected int value from registry");
                }

                // ---------------------------------------------
                // Test bool values
                // ---------------------------------------------
                string sAskRegenKey = "Ask Regen";
                bool   bValue = false;
                if (! GetBoolValue(sAskRegenKey, ref bValue) || bValue != false)
                {
                    bRetVal = false;
                    sw.WriteLine("ERROR:  Didn't get expected bool value from registry");
                }

                // ---------------------------------------------
                // Test writes
                // ---------------------------------------------
                SetValue(sDescriptionKey, "Description2");
                if (!GetStringValue(sDescriptionKey, ref sValue) || string.Compare(sValue, "Description2") != 0)
                {
                    bRetVal = false;
                    sw.WriteLine("ERROR:  Didn't get expected set string value from registry");
                }
                SetValue(sDescriptionKey, "Description");

                SetValue(sModalKey, 2);
                if (!GetIntValue(sModalKey, ref nValue) || nValue != 2)
                {
                    bRetVal = false;
                    sw.WriteLine("ERROR:  Didn't get expected set int value from registry");
                }
                SetValue(sModalKey, 1);

                SetValue(sAskRegenKey, true);
                if (!GetBoolValue(sAskRegenKey, ref bValue) || bValue != true)
                {
                    bRetVal = false;
                    sw.WriteLine("ERROR:  Didn't get expected set bool value from registry");
                }
                SetValue(sAskRegenKey, false);
            }
            catch(Exception ex)
            {
                sw.WriteLine("ERROR:  Caught exception in TbReg, " + ex.Message);
                bRetVal = false;
            }

            return bRetVal;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Sets the SubKey for the next Read/Write
        /// </summary>
        public string SubKey
        {
            // Set-only. It changes the path used by every later read and write on this instance.
            set 
            { 
                _subkey = value;
            }
        }

		/// <summary>
		/// Searches the current user's hive only, under an older version name in place of the
		/// current one.
		/// </summary>
		private bool GetPreviousVersionKey(string sPreviousVersion, string sKeyName, bool bReadOnly, ref object oKeyValue)
		{
			string sPath = "software\\" + _appname + "\\" + sPreviousVersion + "\\" + _subkey;
			Microsoft.Win32.RegistryKey key;
			key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sPath, !bReadOnly);
			if (key != null)
			{
				oKeyValue = key.GetValue(sKeyName);
				key.Close();
				if (oKeyValue != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the base key related to the current version of SolidWorks
		/// </summary>
		/// <param name="sKeyName">Value of the key for which you are retrieving the value</param>
		/// <param name="bReadOnly">Whether or not you're going to read or write values</param>
		/// <returns>Returns an object that corresponds to the registry key</returns>
		private object GetVersionKey(string sKeyName, bool bReadOnly)
        {
            Microsoft.Win32.RegistryKey key = null;
            object oKeyValue = null;

            // Lookup order is current user then local machine for the current version, then
            // current user for 2011 down to 2006. The first non-null value wins, so newer settings
            // shadow older ones.
            string sPath = "software\\" + _appname + "\\" + _version + "\\" + _subkey;
            // Any registry exception, such as denied access, ends the search and returns null, the
            // same result as a value that is not there.
            try
            {
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sPath, !bReadOnly);
                if (key != null)
                {
                    oKeyValue = key.GetValue(sKeyName);
                    key.Close();
                    if (oKeyValue != null)
                        return oKeyValue;
                }

                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sPath, !bReadOnly);
                if (key != null)
                {
                    oKeyValue = key.GetValue(sKeyName);
                    key.Close();
                    if (oKeyValue != null)
                        return oKeyValue;
                }

                if (GetPreviousVersionKey("solidworks 2011", sKeyName, bReadOnly, ref oKeyValue))
                {
                    return oKeyValue;
                }

                if (GetPreviousVersionKey("solidworks 2010", sKeyName, bReadOnly, ref oKeyValue))
                {
                    return oKeyValue;
                }

                if (GetPreviousVersionKey("solidworks 2009", sKeyName, bReadOnly, ref oKeyValue))
                {
                    return oKeyValue;
                }

                if (GetPreviousVersionKey("solidworks 2008", sKeyName, bReadOnly, ref oKeyValue))
                {
                    return oKeyValue;
                }

                if (GetPreviousVersionKey("solidworks 2007", sKeyName, bReadOnly, ref oKeyValue))
                {
                    return oKeyValue;
                }

                if (GetPreviousVersionKey("solidworks 2006", sKeyName, bReadOnly, ref oKeyValue))
                {
                    return oKeyValue;
                }
            }
            catch (Exception)
            {
                // Crispy, eat it.
            }

            return null;
        }

		#endregion

		#region Gets/Sets

		// -------------------------------------------
		// Gets/Sets from registry
		// -------------------------------------------
		/// <summary>
		/// Gets the string value from the registry.  For more information about registry usage,
		/// See TbReg::Test for descriptions
		/// </summary>
		/// <param name="sKeyName">Name of the key to extract the entry from</param>
		/// <param name="sValue">Value read</param>
		/// <returns>Flag to indicate whether or not the read succeeded</returns>
		public bool GetStringValue(string sKeyName, ref string sValue)
        {
            object oKeyValue;
            // Any registry value type is accepted and turned into text, so a DWORD 1 reads as "1".
            oKeyValue = GetVersionKey(sKeyName, true);
            if (oKeyValue != null)
            {
                sValue = oKeyValue.ToString();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the bool value from the registry.  For more information about registry usage,
        /// See TbReg::Test for descriptions
        /// </summary>
        /// <param name="sKeyName">Name of the key to extract the entry from</param>
        /// <param name="bValue">Value read</param>
        /// <returns>Flag to indicate whether or not the read succeeded</returns>
        public bool GetBoolValue(string sKeyName, ref bool bValue)
        {
            // UseSQLITEDB always reads as true and found, whatever the registry holds. SetValue
            // drops writes to it.
            if (sKeyName == "UseSQLITEDB")
            {
                bValue = true;
                return bValue;
            }
            object oKeyValue;
            oKeyValue = GetVersionKey(sKeyName, true);
            if (oKeyValue != null)
            {
                // Only the exact text "0" reads as false. "false", "00" or an empty string all
                // read as true. A DWORD 0 becomes "0" and reads as false.
                bValue = (oKeyValue.ToString() != "0");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the int value from the registry.  For more information about registry usage,
        /// See TbReg::Test for descriptions
        /// </summary>
        /// <param name="sKeyName">Name of the key to extract the entry from</param>
        /// <param name="nValue">Value read</param>
        /// <returns>Flag to indicate whether or not the read succeeded</returns>
        public bool GetIntValue(string sKeyName, ref Int32 nValue)
        {
            object oKeyValue;
            oKeyValue = GetVersionKey(sKeyName, true);
            if (oKeyValue != null)
            {
                try
                {
                    // TryParse does not throw. On bad text it returns false and sets nValue to 0,
                    // overwriting the caller's value.
                    return Int32.TryParse(oKeyValue.ToString(), out nValue);
                }
                catch (Exception)
                {
                    // Bury Exceptions
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the double value from the registry.  For more information about registry usage,
        /// See TbReg::Test for descriptions
        /// </summary>
        /// <param name="sKeyName">Name of the key to extract the entry from</param>
        /// <param name="nValue">Value read</param>
        /// <returns>Flag to indicate whether or not the read succeeded</returns>
        public bool GetDoubleValue(string sKeyName, ref double nValue)
        {
            object oKeyValue;
            oKeyValue = GetVersionKey(sKeyName, true);
            if (oKeyValue != null)
            {
                try
                {
                    // Parsed with the current culture, like the text SetValue(double) writes. A
                    // value written under one decimal separator may not parse under another.
                    return Double.TryParse(oKeyValue.ToString(), out nValue);
                }
                catch (Exception)
                {
                    // Bury Exceptions
                }
            }

            return false;
        }

        /// <summary>
        /// Set the string value into the registry.  For more information about registry usage,
        /// See TbReg::Test for descriptions
        /// </summary>
        /// <param name="sKeyName">Name of the key to set the entry into</param>
        /// <param name="sValue">New value</param>
        public void SetValue(string sKeyName, string sValue)
        {
            // Matches GetBoolValue, which never reads this name from the registry.
            if (sKeyName == "UseSQLITEDB")
                return;
            string sPath = "software\\" + _appname + "\\" + _version + "\\" + _subkey;
            Microsoft.Win32.RegistryKey key;
            // A write here shadows any local machine or older version value from then on, because
            // reads check this key first.
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sPath, true);
            if (key == null)
            {
                // CreateSubKey also creates any missing parent keys along the path.
                key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sPath);
            }

            // Every typed overload ends here, so all values are stored as string (REG_SZ) values.
            key.SetValue(sKeyName, sValue);
            key.Close();
        }
        /// <summary>
        /// Set the int value into the registry.  For more information about registry usage,
        /// See TbReg::Test for descriptions
        /// </summary>
        /// <param name="sKeyName">Name of the key to set the entry into</param>
        /// <param name="nValue">New value</param>
        public void SetValue(string sKeyName, int nValue)
        {
            SetValue(sKeyName, nValue.ToString());
        }

        /// <summary>
        /// Set the double value into the registry.  For more information about registry usage,
        /// See TbReg::Test for descriptions
        /// </summary>
        /// <param name="sKeyName">Name of the key to set the entry into</param>
        /// <param name="nValue">New value</param>
        public void SetValue(string sKeyName, double nValue)
        {
            SetValue(sKeyName, nValue.ToString());
        }
        /// <summary>
        /// Set the bool value into the registry.  For more information about registry usage,
        /// See TbReg::Test for descriptions
        /// </summary>
        /// <param name="sKeyName">Name of the key to set the entry into</param>
        /// <param name="bValue">New value</param>
        public void SetValue(string sKeyName, bool bValue)
        {
            // Stored as "1" or "0", which GetBoolValue reads back correctly.
            SetValue(sKeyName, bValue ? "1" : "0");
        }

        /// <summary>
        /// Gets the key that this class is writing to
        /// </summary>
        /// <returns>Registry key with permission for read/write</returns>
        public Microsoft.Win32.RegistryKey GetKey()
        {
            string sPath = "software\\" + _appname + "\\" + _version + "\\" + _subkey;
            // Returns null when the key does not exist yet; nothing here creates it. The caller
            // owns the returned key.
            return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sPath, true);
        }

		#endregion

	}
}

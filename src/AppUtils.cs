/*
 * Locates the toolbox data folders and browser database file from the running executable's folder,
 * an ini file or the registry, and holds lazily created process-wide instances of the database,
 * library and settings. The folder getters and database-file getters build on
 * GetBaseToolboxFolder, which always returns a path ending in a backslash. The two database-file
 * getters walk the same fallback chain for the .mdb and .sldedb files, and the Database property
 * picks between them from a registry flag. A failed open or initialization leaves the cached field
 * null, so the next access tries again.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    public class AppUtils
    {
        private static ToolboxSettings _toolboxSettings;
        private static DbDatabase _the_database;
        private static ToolboxLibrary _toolbox_library;
        
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, String filePath);

        public static string GetSolidworksVersion()
        {
            // Matches the attribute type exactly, so a subclass of SwVersionAttribute is not
            // found. Returns an empty string when the assembly carries none.
            foreach (Attribute a in System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(true))
            {
                if (a.GetType() == typeof(SwVersionAttribute))
                {
                    return ((SwVersionAttribute)a).Version;
                }
            }
            return "";
        }

        public static string GetBaseToolboxFolder()
        {
            string sBaseFolder = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string sIniPath = sBaseFolder + @"\toolbox\tbox.ini";
            string sTestString = sBaseFolder;
            if (!sTestString.EndsWith(@"\")) { sTestString += @"\"; }
            // When the executable sits in a folder named toolboxconfigure, the base moves two
            // levels up, e.g. C:\A\B\toolboxconfigure\ becomes C:\A\B\toolboxconfigure\..\..,
            // which resolves to C:\A.
            if (sTestString.EndsWith("toolboxconfigure" + @"\", StringComparison.CurrentCultureIgnoreCase))
            {
                sBaseFolder = sTestString + @"..\..";
                sIniPath = sBaseFolder + @"\toolbox\tbox.ini";
            }
            // Starts as the data folder under the base. The ini branch replaces it, and the
            // registry branch passes it by ref for GetStringValue to update.
            string sReturnPath = sBaseFolder + @"\toolbox\data\";
            if (System.IO.File.Exists(sIniPath))
            {
                System.Text.StringBuilder retVal = new System.Text.StringBuilder(255);
                // A missing ToolboxPartFolder entry yields the default "NONE", so the method
                // returns "NONE\". Values longer than the 255-character buffer are cut short.
                GetPrivateProfileString("Configuration", "ToolboxPartFolder", "NONE", retVal, 255, sIniPath);
                sReturnPath = retVal.ToString();
            }
            else
            {
                // Look in registry
                TbReg reg = new TbReg("General");
                reg.GetStringValue("Toolbox Data Location", ref sReturnPath);
            }
            // Guarantees the trailing backslash that the other getters rely on when appending
            // subfolder and file names.
            if (!sReturnPath.EndsWith(@"\")) { sReturnPath += @"\"; }
            return sReturnPath;
        }
        public static string GetToolboxUpdatesFolder()
        {
            return GetBaseToolboxFolder() + @"updates\";
        }
        public static string GetToolboxFolder()
        {      
            return GetBaseToolboxFolder() + @"browser\";
        }
        public static string GetToolboxDatabaseFilename()
        {
            // Fallback order is the english language folder under the toolbox data, then an
            // am\sldworks path on the install drive, then data\databases under the install folder.
            // The last step uses the folder two levels up instead when Sldworks.exe is found
            // there. The last candidate is returned even if it does not exist.
            string sFilename = GetBaseToolboxFolder() + @"lang\english\swbrowser.mdb";
            if (!File.Exists(sFilename))
            {
                string sProgramInstallFolder = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                // Takes only the drive letter, e.g. an install folder of D:\Prog gives
                // D:\am\sldworks\data\databases\swbrowser.mdb.
                sFilename = sProgramInstallFolder[0].ToString() + @":\am\sldworks\data\databases\swbrowser.mdb";

                if (!File.Exists(sFilename))
                {
                    sFilename = sProgramInstallFolder + @"\data\databases\swbrowser.mdb";
                    if (!File.Exists(sFilename))
                    {
                        // Oops, program folder is inside toolbox folder.
                        if (File.Exists(sProgramInstallFolder + @"\..\..\Sldworks.exe"))
                        {
                            sProgramInstallFolder += @"\..\..";
                        }
                        sFilename = sProgramInstallFolder + @"\data\databases\swbrowser.mdb";
                    }
                }
            }
            return sFilename;
        }

        public static string GetToolboxSQLiteDatabaseFilename()
        {
            // Same search as GetToolboxDatabaseFilename, with the .sldedb file name.
            string sFilename = GetBaseToolboxFolder() + @"lang\english\swbrowser.sldedb";
            if (!File.Exists(sFilename))
            {
                string sProgramInstallFolder = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                sFilename = sProgramInstallFolder[0].ToString() + @":\am\sldworks\data\databases\swbrowser.sldedb";

                if (!File.Exists(sFilename))
                {
                    sFilename = sProgramInstallFolder + @"\data\databases\swbrowser.sldedb";
                    if (!File.Exists(sFilename))
                    {
                        // Oops, program folder is inside toolbox folder.
                        if (File.Exists(sProgramInstallFolder + @"\..\..\Sldworks.exe"))
                        {
                            sProgramInstallFolder += @"\..\..";
                        }
                        sFilename = sProgramInstallFolder + @"\data\databases\swbrowser.sldedb";
                    }
                }

            }
            return sFilename;
        }
        public static DbDatabase Database
        {
            get
            {
                try
                {
                    if (_the_database == null)
                    {
                        // The registry flag both chooses the SQLite file and is passed to
                        // DbDatabase; false selects the .mdb file.
                        bool bUseSQLite = false;
                        TbReg reg = new TbReg("Solidworks Toolbox Browser");
                        reg.GetBoolValue("UseSQLITEDB", ref bUseSQLite);
                        string sFilename = string.Empty;
                        if (bUseSQLite) { sFilename = GetToolboxSQLiteDatabaseFilename(); }
                        else { sFilename = GetToolboxDatabaseFilename(); }
                        _the_database = new DbDatabase(sFilename, bUseSQLite);
                        string errMessage = "";
                        // Try to open it.
                        if (!_the_database.Open(false, ref errMessage))
                        {
                            // Dropping the unopened instance makes the next access repeat the
                            // whole lookup.
                            _the_database = null;
                        }
                    }
                }
                catch (Exception)
                {
                    // Exceptions are swallowed and whatever the field currently holds is returned,
                    // possibly null.
                    return _the_database;
                }
                return _the_database;
            }
        }
        public static ToolboxLibrary ToolboxLibrary
        {
            get { 
                if (_toolbox_library == null)
                {
                    _toolbox_library = new ToolboxLibrary();
                    _toolbox_library.EpdmGetLatestOnInitialize = true;
                    if (_toolbox_library.Initialize(GetToolboxFolder()) != ErrorEnums.eOk) 
                    {
                        // A failed Initialize leaves the cache empty, so this call returns null
                        // and the next one retries.
                        _toolbox_library = null;
                    }
                }
                return _toolbox_library; 
            }
            // Replaces the cached library; assigning null makes the next get create and initialize
            // a new one.
            set { _toolbox_library = value; }
        }

        public static ToolboxSettings ToolboxSettings
        {
            get{
                if (_toolboxSettings == null)
                {
                    _toolboxSettings = new ToolboxSettings();
                }
                return _toolboxSettings; 
            }
        }

        public AppUtils()
        {
        }
    }
}

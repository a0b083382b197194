/*
 * The constructor works in a fixed order. It creates the folder, runs the schema script, and
 * records the registry state before writing the data location. It then saves the AppUtils static
 * caches through reflection and clears them, so the test starts from empty fields. Dispose undoes
 * these steps: it closes any database cached during the test, puts back the saved fields, restores
 * or deletes the registry keys, clears SQLite pools and deletes the folder. Execute and Scalar let
 * a test seed or inspect rows between these two points.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using sldtoolboxdata;

namespace sldtoolboxdata.Tests
{
    /// <summary>
    /// A toolbox database made from data/swbrowser.sql in a temp data folder
    /// (&lt;folder&gt;/lang/english/swbrowser.sldedb), with the registry value
    /// General\Toolbox Data Location pointing at the folder. Dispose removes the folder, puts back
    /// the registry keys the library writes to, and AppUtils' cached database, library and settings.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        /// <summary>
        /// Private static fields of AppUtils, found by name through reflection; if one is renamed,
        /// GetField returns null and the constructor throws a NullReferenceException.
        /// </summary>
        static readonly string[] AppUtilsFields = { "_the_database", "_toolbox_library", "_toolboxSettings" };
        /// <summary>
        /// The per-version key under HKEY_CURRENT_USER, built from the version AppUtils reports.
        /// </summary>
        static readonly string VersionKey = @"software\solidworks\solidworks " + AppUtils.GetSolidworksVersion();
        static readonly string[] SubKeys = { "General", "Solidworks Toolbox Browser" };

        /// <summary>
        /// Field values held before the test, put back in Dispose.
        /// </summary>
        readonly Dictionary<string, object> _appUtils = new Dictionary<string, object>();
        /// <summary>
        /// Values of each subkey that existed before the test; a subkey with no entry here is
        /// deleted in Dispose.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, object>> _registry = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// The highest key in the path that the test creates, or null when the version key already
        /// existed.
        /// </summary>
        readonly string _createdKey;

        public string DataFolder { get; }
        public string DatabaseFile { get; }

        /// <summary>
        /// CallerFilePath supplies this source file's path when the project is built, so going up
        /// two directories from tests/sldtoolboxdata.Tests reaches the folder holding
        /// data/swbrowser.sql.
        /// </summary>
        public TestDatabase([CallerFilePath] string thisFile = "")
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "tbx-db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(DataFolder, "lang", "english"));
            DatabaseFile = Path.Combine(DataFolder, "lang", "english", "swbrowser.sldedb");
            string schema = Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "data", "swbrowser.sql");
            // The first connection that runs the schema script creates the database file.
            Execute(File.ReadAllText(schema));

            // The topmost key that does not exist yet is removed whole; existing keys get their values back.
            foreach (string key in new[] { "software", @"software\solidworks", VersionKey })
            {
                // For example, if "software\solidworks" exists but the version key does not,
                // _createdKey becomes the version key; once it is set, later keys are not checked.
                if (_createdKey == null && !KeyExists(key))
                    _createdKey = key;
            }
            // The snapshot is taken before the value below is written, so Dispose can put back
            // what was there before.
            foreach (string sub in SubKeys)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(VersionKey + "\\" + sub))
                {
                    if (key == null)
                        continue;
                    var values = new Dictionary<string, object>();
                    foreach (string name in key.GetValueNames())
                        values[name] = key.GetValue(name);
                    _registry[sub] = values;
                }
            }
            new TbReg("General").SetValue("Toolbox Data Location", DataFolder);

            foreach (string name in AppUtilsFields)
            {
                FieldInfo field = typeof(AppUtils).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
                _appUtils[name] = field.GetValue(null);
                // Each field is saved first and then set to null, so during the test it starts
                // empty.
                field.SetValue(null, null);
            }
        }

        /// <summary>Runs SQL on the database file through a connection of its own.</summary>
        public void Execute(string sql)
        {
            // Every call opens and disposes its own connection, so no connection stays open
            // between calls.
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + DatabaseFile))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The first column of the first row, or null.</summary>
        public object Scalar(string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + DatabaseFile))
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                    return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// OpenSubKey returns null for a key that does not exist.
        /// </summary>
        static bool KeyExists(string path)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                return key != null;
        }

        public void Dispose()
        {
            DbDatabase db = (DbDatabase)typeof(AppUtils).GetField("_the_database", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Only a database cached during the test is closed; the one saved before the test is
            // put back open.
            if (db != null && db != _appUtils["_the_database"])
                db.Close();
            foreach (var saved in _appUtils)
                typeof(AppUtils).GetField(saved.Key, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, saved.Value);

            if (_createdKey != null)
            {
                // Deleting the topmost key created removes everything below it; passing false
                // means no exception is thrown if it is already gone.
                Registry.CurrentUser.DeleteSubKeyTree(_createdKey, false);
            }
            else
            {
                foreach (string sub in SubKeys)
                {
                    string path = VersionKey + "\\" + sub;
                    if (!_registry.TryGetValue(sub, out var values))
                    {
                        Registry.CurrentUser.DeleteSubKeyTree(path, false);
                        continue;
                    }
                    // CreateSubKey opens the key writable or recreates it. Values added during the
                    // test are deleted first, and then the saved values are written back.
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                    {
                        foreach (string name in key.GetValueNames())
                            if (!values.ContainsKey(name))
                                key.DeleteValue(name);
                        foreach (var value in values)
                            key.SetValue(value.Key, value.Value);
                    }
                }
            }
            // Pooled connections are released so that none still holds the database file when the
            // folder is deleted.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(DataFolder, true);
        }
    }
}

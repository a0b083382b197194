using System;
using System.Collections.Generic;

using System.IO;
using System.Data.OleDb;
using System.Data.SQLite;

using System.Data;

namespace sldtoolboxdata
{
    /// <summary>
    /// Encapsulated access to the database
    /// </summary>
    public class DbDatabase
    {
        private OleDbConnection _db_conn;   // connection access with database
        private string _db_filename;     // database filename.
        private string _connection_string;  // connectionstring == path to the database + provider

        private SQLiteConnection _db_sqliteconn;   // connection access with database
        private SQLiteCommand _db_sqlitecmd;
        private SQLiteTransaction _db_sqlitetransaction;
        private string _connection_sqlitestring;
        private string _db_sqlitefilename;     // database filename.
        private bool _is_sqlite = false;
        private bool _is_On_Save = false;

        /// <summary>
        /// open database file and establish connection
        /// </summary>
        /// <param name="sDbFilename"></param>
        public DbDatabase(string sDbFilename, bool issqlite = false)
        {
            // Only the fields of the chosen format are filled. The other connection stays null, so
            // DbConn or DbSQLiteConn returns null for the format not in use.
            _is_sqlite = issqlite;
            if (issqlite)
            {
                _db_sqlitefilename = sDbFilename;
                string connection_sql = "Data Source=";
                connection_sql += _db_sqlitefilename;
                // New=False keeps SQLite from creating a missing file; Open also checks for the
                // file first to give a readable message.
                connection_sql += ";Version=3;New=False;Compress=True;";

                _connection_sqlitestring = connection_sql;
            }
            else
            {
                _db_filename = sDbFilename;
                // The Jet 4.0 OLE DB provider is only available to 32-bit processes, so the Access
                // format requires the add-in to run as 32-bit.
                _connection_string = string.Format("Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}", _db_filename);
            }
        }

        ~DbDatabase()
        {
        }

        /// <summary>
        /// Execute that deletes entries in the database,
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        public bool ExecuteSQL(string sql, ref string sErrorMessage)
        {
            // Open must have succeeded first. Only provider exceptions are turned into false with
            // sErrorMessage set; other exceptions, such as running on a connection that is not
            // open, propagate. sErrorMessage is left unchanged on success.
            bool b;
            if (_is_sqlite)
                b = ExecuteSQLSQLite(sql, ref sErrorMessage);
            else
                b = ExecuteSQLAccess(sql, ref sErrorMessage);
            return b;
        }

        /// <summary>
        /// Execute that deletes entries in the database,
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        private bool ExecuteSQLAccess(string sql, ref string sErrorMessage)
        {
            try
            {
                // execute command
                using (OleDbCommand cmd = new OleDbCommand(sql, _db_conn))
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (OleDbException e)
            {
                sErrorMessage = e.Message;
            }
            return false;
        }

        /// <summary>
        /// Execute that deletes entries in the database,
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        private bool ExecuteSQLSQLite(string sql, ref string sErrorMessage)
        {
            try
            {
                // execute command
                using (SQLiteCommand cmd = new SQLiteCommand(sql, _db_sqliteconn))
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (SQLiteException e)
            {
                sErrorMessage = e.Message;
            }
            return false;
        }

        /// <summary>
        /// Execute that deletes entries in the database,
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        public bool ExecuteSQL(string sql, Dictionary<string,object> parameters, ref string sErrorMessage)
        {
            bool b;
            if (_is_sqlite)
                b = ExecuteSQLSQLite(sql, parameters, ref sErrorMessage);
            else
                b = ExecuteSQLAccess(sql, parameters, ref sErrorMessage);
            return b;
        }

        /// <summary>
        /// Execute that deletes entries in the database,
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        public bool ExecuteSQLAccess(string sql, Dictionary<string, object> parameters, ref string sErrorMessage)
        {
            try
            {
                // execute command
                using (OleDbCommand cmd = new OleDbCommand(sql, _db_conn))
                {
                    cmd.CommandText = sql;
                    // OLE DB binds parameters by position, not by name, so the dictionary must
                    // enumerate in the order of the ? placeholders in sql. A null dictionary runs
                    // the statement without parameters.
                    if (parameters != null)
                    {
                        foreach (KeyValuePair<string, object> val in parameters)
                        {
                            cmd.Parameters.AddWithValue(val.Key, val.Value);
                        }
                    }
                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (OleDbException e)
            {
                sErrorMessage = e.Message;
            }
            return false;
        }

        /// <summary>
        /// Execute that deletes entries in the database,
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        public bool ExecuteSQLSQLite(string sql, Dictionary<string, object> parameters, ref string sErrorMessage)
        {
            try
            {
                // execute command
                using (SQLiteCommand cmd = new SQLiteCommand(sql, _db_sqliteconn))
                {
                    cmd.CommandText = sql;
                    // SQLite binds by name, so each key must match a named parameter in sql. A
                    // null dictionary runs the statement without parameters.
                    if (parameters != null)
                    {
                        foreach (KeyValuePair<string, object> val in parameters)
                        {
                            cmd.Parameters.AddWithValue(val.Key, val.Value);
                        }
                    }
                    cmd.ExecuteNonQuery();

                    return true;
                }
            }
            catch (SQLiteException e)
            {
                sErrorMessage = e.Message;
            }
            return false;
        }

        /// <summary>
        /// Open/Init database and then retrieve  the data for the table cattable
        /// </summary>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        public bool Open(bool bReadOnly, ref string sErrorMessage)
        {
            bool b;
            if (_is_sqlite)
                b = OpenSQLite(bReadOnly, ref sErrorMessage);
            else
                b = OpenAccess(bReadOnly, ref sErrorMessage);
            return b;
        }
        /// <summary>
        /// Open/Init database and then retrieve  the data for the table cattable
        /// </summary>
        /// <param name="sErrorMessage"></param>
        /// <returns></returns>
        public bool OpenAccess(bool bReadOnly, ref string sErrorMessage)
        {
            // check if file does exist..
            if (!File.Exists(_db_filename))
            {
                sErrorMessage = "File '" + _db_filename + "' does not exist";
                return false;
            }

            // The connection opened here stays open, and every ExecuteSQL call uses it, until
            // Close.
            try
            {
                // open a new database
                _db_conn = new OleDbConnection(_connection_string + (bReadOnly ? "; Mode=Read" : ""));
                _db_conn.Open();
                return true;
            }
            catch (OleDbException e)
            {
                sErrorMessage = e.Message;
            }
            return false;
        }


        public bool OpenSQLite(bool bReadOnly, ref string sErrorMessage)
        {
            // check if file does exist..
            if (!File.Exists(_db_sqlitefilename))
            {
                sErrorMessage = "File '" + _db_sqlitefilename + "' does not exist";
                return false;
            }

            try
            {
                // open a new database
                _db_sqliteconn = new SQLiteConnection(_connection_sqlitestring + (bReadOnly ? "Read Only=True;" : ""));
                _db_sqliteconn.Open();
                return true;
            }
            catch (SQLiteException e)
            {
                sErrorMessage = e.Message;
            }
            return false;
        }
        /// <summary>
        /// close database connection and write the file back to disc
        /// </summary>
        public void Close()
        {
            // Does nothing when no connection was opened. The field keeps the disposed connection,
            // so DbConn or DbSQLiteConn still returns it after Close.
            if (_is_sqlite)
                CloseSQLite();
            else
                CloseAccess();
        }

        /// <summary>
        /// close database connection and write the file back to disc
        /// </summary>
        public void CloseAccess()
        {
            // close the connection
            if (_db_conn != null)
            {
                _db_conn.Close();
                _db_conn.Dispose();
            }
        }

        /// <summary>
        /// close database connection and write the file back to disc
        /// </summary>
        public void CloseSQLite()
        {
            // close the connection
            if (_db_sqliteconn != null)
            {
                _db_sqliteconn.Close();
                _db_sqliteconn.Dispose();
            }
        }

        /// <summary>
        /// For rare cases you want to execute SQL commands on the COM component directly...
        /// </summary>
        public OleDbConnection DbConn
        {
            get { return _db_conn; }
        }

        /// <summary>
        /// For rare cases you want to execute SQL commands on the COM component directly...
        /// </summary>
        public SQLiteConnection DbSQLiteConn
        {
            get { return _db_sqliteconn; }
        }

        /// <summary>
        /// Check that the table does exist in the database
        /// </summary>
        /// <param name="sTableName"></param>
        /// <returns></returns>
        public bool TableExists(string sTableName)
        {
            DataTable tbl = new DataTable();
            try
            {
                // Both branches list the table's columns, and the table counts as existing when at
                // least one column row comes back. The OLE DB restrictions are catalog, schema,
                // table name and column, so only the table name filters.
                if (_is_sqlite)
                {
                    string sSafeName = sTableName != null ? sTableName.Replace("'", "''") : sTableName;
                    SQLiteDataAdapter selectCMD = new SQLiteDataAdapter("PRAGMA table_info('" + sSafeName + "')", this.DbSQLiteConn);
                    SQLiteCommandBuilder cmdBuilder = new SQLiteCommandBuilder(selectCMD);
                    cmdBuilder.QuotePrefix = "[";
                    cmdBuilder.QuoteSuffix = "]";

                    selectCMD.Fill(tbl);
                    // return true if not empty
                    if (tbl.Rows.Count > 0)
                        return true;
                }
                else
                {
                    // check the columns of the table
                    tbl = this.DbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, sTableName, null });
                    // return true if not empty
                    if (tbl.Rows.Count > 0)
                        return true;
                }
            }
            catch (Exception)
            {
            }
            // Any exception, including one from a connection that was never opened, is reported as
            // a missing table.
            return false;
        }

        public bool IsSQLite
        {
            get { return _is_sqlite; }
        }

        /// <summary>
        /// Adding the sync and pass boolean on copy/overwrite of the database from the sync menu button, so on the on save function , we don't create a task to restart the REVIT application,
        /// Only when REVIT tries to read the database file, self contained by the add-in, we need to know. This is not required from the SOLIDWORKS add-in, as the task is performed once
        /// the database is saved, but to have cohnerence between both add-ins, will be saved as well with the same workflow
        /// </summary>
        public bool IsOnSave
        {
            get { return _is_On_Save; }
            set { _is_On_Save = value; }
        }
    }
}

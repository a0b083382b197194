/*
 * Wraps a query result over either an OLE DB or a SQLite connection, choosing the back end on each
 * call from the database's IsSQLite flag, behind one cursor-style API. A read-only open runs a
 * forward-only data reader that MoveNext advances. An editable open fills a DataTable, addresses
 * it through _currentrow, and writes it back in Update through a command builder. Getters read
 * from whichever source the mode picked and turn failures into default values plus an
 * ErrorMessage, while setters, AddNew, Edit and Delete work on the table. The expected order is
 * Open, then move or edit, then Update, then Close or Dispose.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;

namespace sldtoolboxdata
{
    public class DbRecordset : IDisposable
    {
        /// <summary>
        /// Supplies the connections and the IsSQLite flag that every method uses to pick its OLE DB
        /// or SQLite branch; it is read without a null check, so the constructor's argument must be
        /// non-null.
        /// </summary>
        DbDatabase _db;

        //OleDb
        OleDbCommand _command;
        /// <summary>
        /// Set only by an editable open; Update writes _rs back through it.
        /// </summary>
        OleDbDataAdapter _adapter;
        /// <summary>
        /// Set only by a read-only open and positioned on the current row, which the getters read
        /// directly.
        /// </summary>
        OleDbDataReader _reader;
        /// <summary>
        /// Derives the insert, update and delete statements from the adapter's select query, with
        /// names quoted in brackets.
        /// </summary>
        OleDbCommandBuilder _cmd_builder;

        //Sqlite
        SQLiteCommand _sqlitecommand;
        /// <summary>
        /// SQLite counterparts of the adapter, reader and builder above, used when the database
        /// reports IsSQLite.
        /// </summary>
        SQLiteDataAdapter _sqliteadapter;
        SQLiteDataReader _sqlitereader;
        SQLiteCommandBuilder _sqlitecmd_builder;

        //General
        DataTable _rs;
        /// <summary>
        /// Holds the last exception message; failures set it and nothing clears it, so an old
        /// message can remain after later successful calls.
        /// </summary>
        string _error;
        /// <summary>
        /// Records the last of AddNew, Edit or Delete and decides which single statement
        /// _buildUpdateCommand fetches; it starts as eRead, for which Update returns false.
        /// </summary>
        RsEditMode _edit_mode;
        /// <summary>
        /// _currentrow indexes _rs.Rows in editable mode; _rowcount is the bound that MoveNext
        /// compares it against.
        /// </summary>
        int _rowcount, _currentrow;
        /// <summary>
        /// _readonly selects reader or table for every getter; _iseof is what IsEOF reports.
        /// </summary>
        bool _readonly, _iseof;
        /// <summary>
        /// Column that receives the database-generated key after an insert, through the RowUpdated
        /// handlers.
        /// </summary>
        string _identity_field_name;

        /// <summary>
        /// Each editable recordset holds its own identity command, made by its Open and disposed
        /// by its Close.
        /// </summary>
        OleDbCommand _cmdGetIdentity;
        SQLiteCommand _sqlitecmdGetIdentity;

        #region Constructor

        /// <summary>
        /// Only stores the database and the defaults; nothing is opened until Open is called, which
        /// the Rs* subclasses do in their own constructors.
        /// </summary>
        public DbRecordset(DbDatabase db)
        {
            _db = db;
            _rowcount = _currentrow = 0;
            _readonly = false;

            _edit_mode = RsEditMode.eRead;
            //default indentity
            _identity_field_name = "key";
        }

        /// <summary>
        /// Runs Close for whichever back end the database reports, releasing the held objects and
        /// resetting the counters.
        /// </summary>
        ~DbRecordset()
        {
            Close();
        }

        #endregion

        #region Open & Close

        //Opens a read only recordset
        public bool Open(string sqlQuery)
        {
            // Read-only is the default, so the result can only be walked forward with MoveNext.
            return Open(sqlQuery, true);
        }

        //Opens a recordset
        public bool Open(string sqlQuery, bool bReadonly)
        {
            // OpenSQLite and OpenAccess each catch SystemException themselves, recording _error
            // and setting EOF, so their failures surface through ErrorMessage and IsEOF.
            bool bRet = true;
            try
            {
                if (_db.IsSQLite)
                {
                    OpenSQLite(sqlQuery, bReadonly);
                } else
                {
                    OpenAccess(sqlQuery,bReadonly);
                }
            }
            catch (SystemException ex)
            {
                _error = ex.Message;
                _iseof = true;
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// In read-only mode the first row is read at once, so the getters work straight after Open
        /// and IsEOF is already true for an empty result. In editable mode the whole result is
        /// filled into _rs and _rowcount is set at that moment; AddNew counts its row.
        /// </summary>
        private bool OpenAccess(string sqlQuery, bool bReadonly)
        {
            bool bRet = true;
            try
            {
                // Stored before anything can fail, so the getters and setters pick their path from
                // the requested mode even after a failed open.
                _readonly = bReadonly;

                if (bReadonly)
                {

                    _command = new OleDbCommand(sqlQuery, _db.DbConn);
                    // The reader starts before the first row; the Read below moves it onto that
                    // row.
                    _reader = _command.ExecuteReader();
                    if (_reader == null)
                    {
                        bRet = false;
                        _iseof = false;
                    }
                    else
                        _iseof = !_reader.Read();
                }
                else
                {

                    // The identity query runs on the same connection as the adapter's inserts, so
                    // the RowUpdated handler can read back the key that the last insert generated.
                    _cmdGetIdentity = new OleDbCommand();
                    _cmdGetIdentity.CommandText = "SELECT @@IDENTITY";
                    _cmdGetIdentity.Connection = _db.DbConn;

                    _adapter = new OleDbDataAdapter(sqlQuery, _db.DbConn);
                    // RowUpdated fires after each row the adapter writes; the handler copies a
                    // newly generated key into inserted rows.
                    _adapter.RowUpdated += new OleDbRowUpdatedEventHandler(_adapter_RowUpdated);
                    _cmd_builder = new OleDbCommandBuilder(_adapter);
                    // Bracket quoting lets the generated statements accept table and column names
                    // that contain spaces or are reserved words.
                    _cmd_builder.QuotePrefix = "[";
                    _cmd_builder.QuoteSuffix = "]";
                    _rs = new DataTable();
                    // Fill loads the whole result into memory; from here on the cursor moves by
                    // index over this table.
                    _adapter.Fill(_rs);
                    _rowcount = _rs.Rows.Count;
                    _iseof = (_rowcount == 0);
                }
            }
            catch (SystemException ex)
            {
                _error = ex.Message;
                _iseof = true;
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Handles the same two modes as OpenAccess, but on the SQLite connection; it is public and
        /// can also be called directly instead of through Open.
        /// </summary>
        public bool OpenSQLite(string sqlQuery, bool bReadonly)
        {
            bool bRet = true;
            try
            {
                _readonly = bReadonly;

                if (bReadonly)
                {
                    //quick hack to handle boolean values
                    sqlQuery = sqlQuery.Replace("true", "1");
                    // The replacement above is case-sensitive and hits every occurrence of the
                    // lowercase word, so WHERE Enabled = true becomes WHERE Enabled = 1 while TRUE
                    // is left as is; the editable branch does not rewrite the query.
                    _sqlitecommand = new SQLiteCommand(sqlQuery, _db.DbSQLiteConn);
                    _sqlitereader = _sqlitecommand.ExecuteReader();
                    if (_sqlitereader == null)
                    {
                        bRet = false;
                        _iseof = false;
                    }
                    else
                        _iseof = !_sqlitereader.Read();
                }
                else
                {

                    _sqlitecmdGetIdentity = new SQLiteCommand();
                    // last_insert_rowid reports the rowid of the latest insert on this connection,
                    // which the RowUpdated handler reads back.
                    _sqlitecmdGetIdentity.CommandText = "SELECT last_insert_rowid()";
                    _sqlitecmdGetIdentity.Connection = _db.DbSQLiteConn;

                    _sqliteadapter = new SQLiteDataAdapter(sqlQuery, _db.DbSQLiteConn);
                    _sqliteadapter.RowUpdated += _sqliteadapter_RowUpdated;
                    _sqlitecmd_builder = new SQLiteCommandBuilder(_sqliteadapter);
                    _sqlitecmd_builder.QuotePrefix = "[";
                    _sqlitecmd_builder.QuoteSuffix = "]";
                    _rs = new DataTable();
                    _sqliteadapter.Fill(_rs);
                    _rowcount = _rs.Rows.Count;
                    _iseof = (_rowcount == 0);
                }
            }
            catch (SystemException ex)
            {
                _error = ex.Message;
                _iseof = true;
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Picks the close routine from the database type at the time of the call, so only that
        /// back end's fields are released.
        /// </summary>
        public void Close()
        {
            if (_db.IsSQLite)
            {
                CloseSQLite();
            } 
            else
            {
                CloseAccess();
            }
        }
        /// <summary>
        /// Releases the reader, command, adapter, builder, table and identity command, setting each
        /// to null so repeated calls skip them and the recordset can be reopened.
        /// </summary>
        public void CloseAccess()
        {
            if (_reader != null)
            {
                _reader.Close();
                _reader.Dispose();
                _reader = null;
            }
            if (_command != null)
            {
                _command.Dispose();
                _command = null;
            }
            if (_adapter != null)
            {
                _adapter.Dispose();
                _adapter = null;
            }
            if (_cmd_builder != null)
            {
                _cmd_builder.Dispose();
                _cmd_builder = null;
            }
            if (_rs != null)
            {
                _rs.Dispose();
                _rs = null;
            }

            if (_cmdGetIdentity != null)
            {
                _cmdGetIdentity.Dispose();
                _cmdGetIdentity = null;
            }

            // After this reset IsEOF reports true, and _isOpen reports false because _rs is null.
            _rowcount = _currentrow = 0;
            _iseof = true;
        }
        /// <summary>
        /// Releases the SQLite reader, command, builder, adapter and identity command and sets each
        /// to null.
        /// </summary>
        public void CloseSQLite()
        {
            if (_sqlitereader != null)
            {
                _sqlitereader.Close();
                _sqlitereader.Dispose();
                _sqlitereader = null;
            }
            if (_sqlitecommand != null)
            {
                _sqlitecommand.Dispose();
                _sqlitecommand = null;
            }
            if (_sqlitecmd_builder != null)
            {
                _sqlitecmd_builder.Dispose();
                _sqlitecmd_builder = null;
            }
            if (_sqliteadapter != null)
            {
                _sqliteadapter.Dispose();
                _sqliteadapter = null;
            }

            if (_sqlitecmdGetIdentity != null)
            {
                _sqlitecmdGetIdentity.Dispose();
                _sqlitecmdGetIdentity = null;
            }

            _rowcount = _currentrow = 0;
            _iseof = true;
        }

        #endregion

        #region Types functions

        //Returns true if the specified field is of type int
        public bool IsIntFieldType(string sFieldName)
        {
            // The type comes from the value in the current row, so a null value yields
            // System.DBNull and the field is reported as not int; both 32-bit and 64-bit integers
            // count.
            Type type = this.GetFieldType(sFieldName);
            bool bRet = false;
            if (type == Type.GetType("System.Int32", true, true)
                ||
                type == Type.GetType("System.Int64", true, true)
                )
            {
                bRet = true;
            }
            return bRet;
        }

        //Returns true if the specified field is of type bool
        public bool IsBooleanFieldType(string sFieldName)
        {
            Type type = this.GetFieldType(sFieldName);
            bool bRet = false;
            // On SQLite, SetFieldValue stores booleans as 1 or 0, so any integer field counts as
            // boolean there; other back ends need a real Boolean value.
            if (_db.IsSQLite && IsIntFieldType(sFieldName))
            {
                bRet = true;
            } else if (!_db.IsSQLite && type == Type.GetType("System.Boolean", true, true))
            {
                bRet = true;
            }
            return bRet;
        }

        //Returns true if the specified field is of type string
        public bool IsStringFieldType(string sFieldName)
        {
            Type type = this.GetFieldType(sFieldName);
            bool bRet = false;
            if (type == Type.GetType("System.String", true, true))
            {
                bRet = true;
            }
            return bRet;
        }


        //Gets the type of the specified field
        public Type GetFieldType(string sFieldName)
        {
            // The open check applies only in editable mode; in read-only mode a missing reader
            // shows up as an exception that the catch below handles.
            if (!_readonly && !_isOpen())
            {
                throw new SystemException("Recordset not open");
            }

            try
            {
                if (_readonly)
                {
                    if (_db.IsSQLite)
                    {
                        return _sqlitereader[sFieldName].GetType();
                    }
                    else
                    {
                        return _reader[sFieldName].GetType();
                    }
                }

                // Editable mode reads the row at _currentrow; an index past the end, as after
                // MoveNext reaches EOF, throws and is caught.
                return _rs.Rows[_currentrow][sFieldName].GetType();

            }
            catch (SystemException ex)
            {
                _error = ex.Message;
            }
            // Null signals failure, with the reason stored in _error.
            return null;
        }

        /// <summary>
        /// Changes a column's declared type, on SQLite by rebuilding the table and elsewhere with
        /// one ALTER COLUMN statement; it returns true only if every statement succeeded.
        /// </summary>
        public bool ConvertFieldType(string sTableName, string sFieldName, string sFielsdType)
        {
            // This instance is reused to read the table's columns, so any open result is closed
            // first.
            if (this._isOpen()) this.Close();
            string sql = "";
            string errMessage = "";
            bool bSuccess = false;
            if (this._db.IsSQLite)
            {
                // yesno is mapped to int because booleans are kept as integers on SQLite.
                if (sFielsdType.CompareTo("yesno") == 0)
                {
                    sFielsdType = "int";
                }


                //sqlite cant alter the data type of column so copy table and create a new
                string querySelect = "Select * from " + sTableName;
                // The editable open fills _rs, whose Columns supply each column's name and .NET
                // type for the new definition.
                if (this.Open(querySelect, false))
                {
                    string sTableNameConvert = sTableName + "_temp";

                    //Create the temp table and assign data types
                    string sqlCreate = "CREATE TABLE " + ((char)91) + sTableNameConvert + ((char)93) + " (";
                    string cols = "";
                    // For table T with columns key (Int64), Name (String) and Enabled (Boolean),
                    // converting Name to text, the loop builds CREATE TABLE [T_temp] ( [key]
                    // INTEGER PRIMARY KEY AUTOINCREMENT,  [Name] text,  [Enabled] int, and the
                    // trim below then ends it with a parenthesis.
                    for (int i = 0; i < this._rs.Columns.Count; i++)
                    {
                        string colName = this._rs.Columns[i].ColumnName.ToString();
                        string dataType = this._rs.Columns[i].DataType.ToString();
                        //Change the field type to the newly assigned data type
                        if (string.Compare(sFieldName,colName,true) == 0)
                        {
                            dataType = sFielsdType;
                        }

                        sqlCreate += " " + ((char)91) + colName + ((char)93) + " ";
                        cols += " " + ((char)91) + colName + ((char)93) + " ,";

                        //Convert .NET data type names
                        dataType = dataType.Replace("System.", "");
                        if (dataType.CompareTo("Boolean") == 0)
                        {
                            dataType = "int";
                        }

                        // A column named key, in any letter case, always becomes the autoincrement
                        // primary key, even when it is the field whose type was requested.
                        if (string.Compare("key", colName, true) == 0)
                        {
                            dataType = "INTEGER PRIMARY KEY AUTOINCREMENT";
                        }

                        sqlCreate += dataType + ", ";


                    }
                    // Removes the trailing comma and space from the definition, and then the
                    // trailing comma from the column list.
                    int i3 = sqlCreate.Length;
                    sqlCreate = sqlCreate.Remove(i3 - 2, 2);
                    sqlCreate += ")";

                    i3 = cols.Length;
                    cols = cols.Remove(i3 - 1, 1);

                    //Remove the table tempTableName if it exists as this should not be present
                    if (Database.TableExists(sTableNameConvert))
                    {
                        if (_isOpen()) Close();
                        // A temp table left over from an earlier run is dropped so that the CREATE
                        // below does not collide with it.
                        string sqlDrop = "drop table " + ((char)91) + sTableNameConvert + ((char)93) + "";
                        Database.ExecuteSQL(sqlDrop, ref errMessage);
                    }


                    
                    // Each step runs only if the previous one succeeded; a failure leaves
                    // errMessage filled and returns false, and the original table stays in place
                    // until its copy holds the data.
                    if (Database.ExecuteSQL(sqlCreate, ref errMessage))
                    {
                        //Add data to the new table
                        string sqlAppend = "INSERT INTO " + ((char)91) + sTableNameConvert + ((char)93) + " (" + cols + ") SELECT " + cols + " FROM " + ((char)91) + sTableName + ((char)93) + "";
                        // Both sides use the same explicit column list, so each value lands in the
                        // same-named column of the new table.
                        if (Database.ExecuteSQL(sqlAppend, ref errMessage))
                        {
                            // Releases this recordset's reader, adapter and commands before the
                            // table they were built on is dropped.
                            if (this._isOpen()) this.Close();
                            string sqlDrop = "drop table " + ((char)91) + sTableName + ((char)93) + "";
                            if (Database.ExecuteSQL(sqlDrop, ref errMessage))
                            {
                                // Renaming the copy to the original name completes the swap.
                                string sqlRename = "ALTER TABLE " + ((char)91) + sTableNameConvert + ((char)93) + " RENAME TO " + ((char)91) + sTableName + ((char)93) + "";
                                if (Database.ExecuteSQL(sqlRename, ref errMessage))
                                {

                                    //Clean up just to make sure the old table is removed
                                    if (Database.TableExists(sTableNameConvert))
                                    {
                                        sqlDrop = "drop table " + ((char)91) + sTableNameConvert + ((char)93) + "";
                                        Database.ExecuteSQL(sqlDrop, ref errMessage);
                                    }
                                    bSuccess = true;
                                }
                            }
                        }

                    }
                }
            } else
            {
                // Other back ends change the type in place with a single statement.
                sql = "ALTER TABLE " + ((char)91) + sTableName + ((char)93) + " ALTER COLUMN " + ((char)91) + sFieldName + ((char)93) + " " + sFielsdType;
                string errorMessage = "";
                if (!Database.ExecuteSQL(sql, ref errorMessage))
                {
                    bSuccess = false;
                }
                else
                {
                    bSuccess = true;
                }
            }

            return bSuccess;
        }

        #endregion

        #region Return values

        //Gets a field value
        public string GetFieldValue(string sFieldName)
        {
            if (!_readonly && !_isOpen())
            {
                throw new SystemException("Recordset not open");
            }

            try
            {
                // Read-only mode reads the reader's current row; editable mode reads row
                // _currentrow of _rs.
                if (_readonly)
                {
                    if (_db.IsSQLite)
                    {
                        return _sqlitereader[sFieldName].ToString();
                    }
                    else
                    {
                        return _reader[sFieldName].ToString();
                    }
                }

                // A null value gives an empty string, because DBNull converts to empty text.
                return _rs.Rows[_currentrow][sFieldName].ToString();

            }
            catch (SystemException ex)
            {
                _error = ex.Message;
            }
            // Failures, such as an unknown field name, return an empty string and record the
            // message in _error.
            return "";
        }

        public bool GetFieldValueBool(string sFieldName)
        {
            if (!_readonly && !_isOpen())
            {
                throw new SystemException("Recordset not open");
            }

            try
            {
                if (_readonly)
                {
                    if (_db.IsSQLite)
                    {
                        // Convert.ToBoolean turns any nonzero integer into true, which is how
                        // SQLite 0/1 fields are read back.
                        return Convert.ToBoolean(_sqlitereader[sFieldName]);
                    }
                    else
                    {
                        return Convert.ToBoolean(_reader[sFieldName]);
                    }
                }

                return Convert.ToBoolean(_rs.Rows[_currentrow][sFieldName]);

            }
            catch (SystemException ex)
            {
                _error = ex.Message;
            }
            // A null field cannot be converted to bool, so it ends here as false, as do an unknown
            // field and an index past the end.
            return false;
        }

        public int GetFieldValueInt(string sFieldName)
        {
            if (!_readonly && !_isOpen())
            {
                throw new SystemException("Recordset not open");
            }

            try
            {
                if (_readonly)
                {
                    if (_db.IsSQLite)
                    {
                        // A value outside the int range, such as 3000000000, throws an overflow
                        // that is caught, and the method returns 0.
                        return Convert.ToInt32(_sqlitereader[sFieldName]);
                    }
                    else
                    {
                        return Convert.ToInt32(_reader[sFieldName]);
                    }
                }
                return Convert.ToInt32(_rs.Rows[_currentrow][sFieldName]);
            }
            catch (SystemException ex)
            {
                _error = ex.Message;
            }
            return 0;
        }

        public long GetFieldValueLong(string sFieldName)
        {
            if (!_readonly && !_isOpen())
            {
                throw new SystemException("Recordset not open");
            }

            try
            {
                if (_readonly)
                {
                    if (_db.IsSQLite)
                    {
                        return Convert.ToInt64(_sqlitereader[sFieldName]);
                    }
                    else
                    {
                        return Convert.ToInt64(_reader[sFieldName]);
                    }
                }

                return Convert.ToInt64(_rs.Rows[_currentrow][sFieldName]);

            }
            catch (SystemException ex)
            {
                _error = ex.Message;
            }
            return 0;
        }

        #endregion

        #region Set values

        /// <summary>
        /// Setters throw instead of recording errors: read-only mode throws here, and the DataRow
        /// throws on an unknown field, on a value the column type rejects, or on a row index past
        /// the end.
        /// </summary>
        public void SetFieldValue(string sFieldName, string sFieldValue)
        {
            if (_readonly)
            {
                throw new SystemException("Recordset not open for write access");
            }

            // The change stays in _rs until Update writes it to the database.
            _rs.Rows[_currentrow][sFieldName] = sFieldValue;

        }

        public void SetFieldValue(string sFieldName, bool bFieldValue)
        {
            if (_readonly)
            {
                throw new SystemException("Recordset not open for write access");
            }

            // True and false are stored as 1 and 0 on SQLite, matching what IsBooleanFieldType and
            // GetFieldValueBool expect.
            if (_db.IsSQLite)
            {
                if (bFieldValue)
                {
                    _rs.Rows[_currentrow][sFieldName] = 1;
                } else
                {
                    _rs.Rows[_currentrow][sFieldName] = 0;
                }
            }
            else
            {
                _rs.Rows[_currentrow][sFieldName] = bFieldValue;
            }
            
        }

        public void SetFieldValue(string sFieldName, int nFieldValue)
        {
            if (_readonly)
            {
                throw new SystemException("Recordset not open for write access");
            }

            _rs.Rows[_currentrow][sFieldName] = nFieldValue;

        }

        public void SetFieldValue(string sFieldName, long nFieldValue)
        {
            if (_readonly)
            {
                throw new SystemException("Recordset not open for write access");
            }

            _rs.Rows[_currentrow][sFieldName] = nFieldValue;

        }
        #endregion

        #region Moving

        //Indicates if EOF is reached
        public bool IsEOF()
        {
            return _iseof;
        }

        //Move to the first record
        public void MoveFirst()
        {
            // Only the in-memory table can go back to the start; a forward-only reader cannot, so
            // read-only mode throws.
            if (_readonly)
            {
                throw new SystemException("Can't move recordset in read only mode");
            }

            _currentrow = 0;
            _iseof = (_rowcount == 0);
        }

        //Move to the next record
        public void MoveNext()
        {
            // With three rows the index moves from 0 to 1, then 2, then 3, where it equals
            // _rowcount and EOF is set; MoveNext does not check EOF, so further calls move the
            // index past the end.
            if (_readonly)
            {
                if (_db.IsSQLite)
                {
                    _iseof = !_sqlitereader.Read();
                }
                else
                {
                    _iseof = !_reader.Read();
                }
            }
            else
            {
                // EOF is reached when the index equals _rowcount, the count taken at Open or AddNew.
                _iseof = (++_currentrow == _rowcount);
            }
        }

        //Finds a string field in the recordset
        public bool Find(string sFieldName, string sFieldValue)
        {
            // Scans the table filled by an editable open from the first row and stops at the first
            // row whose value, as text, equals the search string.
            try
            {
                for (int i = 0; i < _rs.Rows.Count; i++)
                {
                    if (_rs.Rows[i][sFieldName].ToString() == sFieldValue)
                    {
                        // Only the position changes; _iseof keeps its previous value.
                        _currentrow = i;
                        return true;
                    }

                }

            }
            catch (Exception)
            {

            }
            // Any exception, such as an unknown field name, is treated as not found.
            return false;
        }

        #endregion

        #region Database management

        //Deletes the current record
        public void Delete()
        {
            // A loaded row is only marked deleted and stays in Rows until Update, so row indexes
            // do not shift; a row added since the last save is removed at once.
            _edit_mode = RsEditMode.eDelete;
            _rs.Rows[_currentrow].Delete();
        }

        //Add a record to the recordset
        public void AddNew()
        {
            if (_readonly)
            {
                throw new SystemException("Can't add new record when in read only mode");
            }

            // The new row is appended at the end; with 5 loaded rows it gets index 5 and _rowcount
            // becomes 6, so MoveNext from it reaches EOF.
            _rs.Rows.Add(_rs.NewRow());
            _currentrow = _rs.Rows.Count - 1;
            _rowcount = _rs.Rows.Count;
            // Makes the next Update fetch an insert command.
            _edit_mode = RsEditMode.eAddNew;
        }

        /// <summary>
        /// After the adapter inserts a row, reads the generated key back on the same connection and
        /// stores it in the identity column; a new rowid of 42, for example, sets the row's key
        /// field to 42.
        /// </summary>
        private void _sqliteadapter_RowUpdated(object sender, System.Data.Common.RowUpdatedEventArgs e)
        {
            if (e.Status == System.Data.UpdateStatus.Continue)
            {
                if (e.StatementType == StatementType.Insert)
                {
                    //fix for adding new row
                    try
                    {
                        // int.Parse limits the key to the int range; any failure, including a
                        // missing identity column, is swallowed and the field keeps its previous
                        // value.
                        e.Row[_identity_field_name] = int.Parse(_sqlitecmdGetIdentity.ExecuteScalar().ToString());
                        // AcceptChanges marks the row as unchanged, so the key written here is not
                        // treated as a pending edit.
                        e.Row.AcceptChanges();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        private void _adapter_RowUpdated(object sender, OleDbRowUpdatedEventArgs e)
        {
            if (e.Status == System.Data.UpdateStatus.Continue)
            {
                if (e.StatementType == StatementType.Insert)
                {
                    //fix for adding new row
                    try
                    {
                        
                        e.Row[_identity_field_name] = int.Parse(_cmdGetIdentity.ExecuteScalar().ToString());
                        e.Row.AcceptChanges();
                    } catch(Exception)
                    {
                    }
                }
            }
        }

        //Updates the current record
        public void Edit()
        {

            // Only switches the mode so that the next Update fetches an update command; field
            // values can be set before or after this call, because the setters ignore the mode.
            if (_readonly)
            {
                throw new SystemException("Can't add new record when in read only mode");
            }

            _edit_mode = RsEditMode.eEdit;
        }

        //Update the database
        //If an exception occur _error is being set and false is being returned
        public bool Update()
        {
            // A read-only recordset has nothing to write, so this returns false without setting
            // _error.
            if (_readonly)
            {
                return false;
            }

            try
            {
                // Returns false while the mode is still eRead, so Update does nothing until
                // AddNew, Edit or Delete has been called.
                if (_buildUpdateCommand())
                {
                    if (_db.IsSQLite)
                    {
                        // The adapter sends every pending change in _rs, not only the current row.
                        _sqliteadapter.Update(_rs);
                    }
                    else
                    {
                        _adapter.Update(_rs);
                    }
                    return true;
                }

            }
            catch (SystemException ex)
            {
                _error = ex.Message;
            }

            return false;
        }

        /// <summary>
        /// Exposes the database object, which ConvertFieldType uses for its table checks and raw
        /// statements.
        /// </summary>
        public DbDatabase Database
        {
            get { return _db; }
        }

        /// <summary>
        /// Fetches from the builder only the one statement matching _edit_mode and sets it on the
        /// adapter; AddNew followed by Edit leaves the mode at eEdit, so only the update statement
        /// is refreshed.
        /// </summary>
        private bool _buildUpdateCommand()
        {
            //after adding a new col to the recordset, need to refresh the updatecommands
            //otherwise needs to be reopened.
            if (_db.IsSQLite)
            {
                if (_edit_mode == RsEditMode.eAddNew)
                {
                    if (_sqliteadapter == null)
                    {
                        _sqliteadapter = new SQLiteDataAdapter();
                    }

                    _sqliteadapter.InsertCommand = _sqlitecmd_builder.GetInsertCommand();
                    return true;
                }

                if (_edit_mode == RsEditMode.eEdit)
                {
                    _sqliteadapter.UpdateCommand = _sqlitecmd_builder.GetUpdateCommand();
                    return true;
                }

                if (_edit_mode == RsEditMode.eDelete)
                {
                    _sqliteadapter.DeleteCommand = _sqlitecmd_builder.GetDeleteCommand();
                    return true;
                }
            } else
            {
                if (_edit_mode == RsEditMode.eAddNew)
                {
                    if (_adapter == null)
                    {
                        _adapter = new OleDbDataAdapter();
                    }

                    _adapter.InsertCommand = _cmd_builder.GetInsertCommand();
                    return true;
                }

                if (_edit_mode == RsEditMode.eEdit)
                {
                    _adapter.UpdateCommand = _cmd_builder.GetUpdateCommand();
                    return true;
                }

                if (_edit_mode == RsEditMode.eDelete)
                {
                    _adapter.DeleteCommand = _cmd_builder.GetDeleteCommand();
                    return true;
                }
            }
            

            return false;

        }

        #endregion

        #region properties

        /// <summary>
        /// The table behind editable mode; a read-only open does not fill it, and CloseAccess sets
        /// it to null.
        /// </summary>
        public System.Data.DataTable RsDataTable
        {
            get { return _rs; }
        }

        /// <summary>
        /// Reports only whether a table exists, so a read-only recordset counts as not open here;
        /// this is why the getters skip the check in that mode.
        /// </summary>
        private bool _isOpen()
        {

            if (_rs == null)
            {
                return false;
            }

            if (!_rs.IsInitialized)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Must name the key column before Update inserts rows; ConvertFieldType matches the
        /// literal name key instead of this value.
        /// </summary>
        public string IdentityFieldName
        {
            get
            {
                return _identity_field_name;
            }
            set
            {
                _identity_field_name = value;
            }
        }

        #endregion

        #region Clean up
        /// <summary>
        /// Disposes every held object of both back ends without resetting the counters or EOF;
        /// unlike Close, it does not choose a back end from IsSQLite.
        /// </summary>
        public void Dispose()
        {
            if (_rs != null)
            {
                _rs.Dispose();
            }

            if (_adapter != null)
            {
                _adapter.Dispose();
            }

            if (_reader != null)
            {
                _reader.Dispose();
            }

            if (_command != null)
            {
                _command.Dispose();
            }

            if (_cmdGetIdentity != null)
            {
                _cmdGetIdentity.Dispose();
            }
            if (_cmd_builder != null)
            {
                _cmd_builder.Dispose();
            }

            if (_sqlitecmd_builder != null)
            {
                _sqlitecmd_builder.Dispose();
                _sqlitecmd_builder = null;
            }
            if (_sqliteadapter != null)
            {
                _sqliteadapter.Dispose();
                _sqliteadapter = null;
            }

            if (_sqlitereader != null)
            {
                _sqlitereader.Dispose();
            }

            if (_sqlitecommand != null)
            {
                _sqlitecommand.Dispose();
            }

            if (_sqlitecmdGetIdentity != null)
            {
                _sqlitecmdGetIdentity.Dispose();
            }

        }
        #endregion

        /// <summary>
        /// Holds the most recent failure message; it is null until the first failure and is never
        /// cleared.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _error;
            }
        }

    }
}

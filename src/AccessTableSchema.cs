/*
 * Reads the column metadata of one table and turns each column into a FieldDefinition with a
 * simplified type, an optional text size and, for OLE DB sources, index and primary-key flags. The
 * constructor does all the work in one pass. It picks the SQLite or OLE DB schema calls from
 * db.IsSQLite, maps each column row and stores the result for the Fields property. The SQLite path
 * derives types from the declared type text and gives text columns a fixed size. The OLE DB path
 * uses the provider's type codes and column flags and checks every index row against each column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace sldtoolboxdata
{
    /// <summary>
    /// Builds the column list for one table from SQLite or OLE DB schema metadata. A failure to
    /// read the schema reaches the caller as its exception.
    /// </summary>
    class AccessTableSchema
    {
        /// <summary>
        /// Filled once by the constructor, in the order the schema returns the columns, and never
        /// replaced afterwards.
        /// </summary>
        private List<FieldDefinition> _fields;

        public AccessTableSchema(DbDatabase db, string sTableName)
        {
            _fields = new List<FieldDefinition>();

            try
            {
                DataTable tblCols = null;
                DataTable tblIx = new DataTable();
                DataTable tblIxCols = null;

                if (db.IsSQLite)
                {
                    System.Data.SQLite.SQLiteDataAdapter da_info = new System.Data.SQLite.SQLiteDataAdapter("PRAGMA index_list('" + (sTableName ?? string.Empty).Replace("'", "''") + "')", db.DbSQLiteConn);
                    System.Data.SQLite.SQLiteCommandBuilder builder = new System.Data.SQLite.SQLiteCommandBuilder(da_info);
                    builder.QuotePrefix = "[";
                    builder.QuoteSuffix = "]";
                    da_info.Fill(tblIx);
                    // The restriction arrays are positional, and the table name in the third slot
                    // limits each collection to that one table.
                    tblCols = db.DbSQLiteConn.GetSchema(System.Data.SQLite.SQLiteMetaDataCollectionNames.Columns, new string[] { null, null, sTableName, null });
                    tblIxCols = db.DbSQLiteConn.GetSchema(System.Data.SQLite.SQLiteMetaDataCollectionNames.Indexes, new string[] { null, null, sTableName, null });
                }
                else
                {
                    tblCols = db.DbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, sTableName, null });
                    // For the OLE DB Indexes collection the table name sits in the fifth
                    // restriction slot, not the third as for Columns.
                    tblIxCols = db.DbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Indexes, new object[] { null, null, null, null, sTableName });
                }

                if (db.IsSQLite)
                {
                    foreach (DataRow cRow in tblCols.Rows)
                    {
                        string sColName = (string)cRow["COLUMN_NAME"];
                        FieldType eType = FieldType.Text;

                        // The declared type text must match exactly and with case: text stays
                        // Text, integer becomes Boolean, and any other text keeps the default
                        // Text.
                        switch ((string)cRow["DATA_TYPE"])
                        {
                            case "text":
                                eType = FieldType.Text;
                                break;
                            case "integer":
                                eType = FieldType.Boolean;
                                break;
                        }

                        // A column named exactly OrderID, with case, becomes Integer whatever its
                        // declared type, which overrides the Boolean mapping above.
                        if (sColName == "OrderID")
                        {
                            eType = FieldType.Integer;
                        }

                        FieldDefinition cFieldDef = new FieldDefinition(sColName, eType);

                        // Every SQLite column that ends up Text gets size 255, including those
                        // whose type text was not recognised; Boolean and Integer columns keep
                        // size 0.
                        if (eType == FieldType.Text)
                        {
                            cFieldDef.FieldSize = 255;
                        }

                        _fields.Add(cFieldDef);
                    }
                }
                else
                {
                    foreach (DataRow cRow in tblCols.Rows)
                    {
                        FieldType eType = FieldType.Text;
                        // DATA_TYPE is unboxed as int and COLUMN_FLAGS as long. If either holds
                        // another boxed type, the cast throws and the whole read fails.
                        // Both values of each pair must match; otherwise the row falls through to
                        // the type switch.
                        if ((int)cRow["DATA_TYPE"] == 3 && (long)cRow["COLUMN_FLAGS"] == 90) //auto
                        {
                            eType = FieldType.Autonumber;
                        }
                        else if ((int)cRow["DATA_TYPE"] == 130 && (long)cRow["COLUMN_FLAGS"] == 234) //memo
                        {
                            eType = FieldType.Text;
                        }
                        else
                        {
                            // Integer and SmallInt both map to Integer, Double to Double and
                            // Boolean to Boolean; any other provider type keeps the default Text.
                            switch ((OleDbType)cRow["DATA_TYPE"])
                            {
                                case OleDbType.Integer:
                                case OleDbType.SmallInt:
                                    eType = FieldType.Integer;
                                    break;
                                case OleDbType.Double:
                                    eType = FieldType.Double;
                                    break;
                                case OleDbType.Boolean:
                                    eType = FieldType.Boolean;
                                    break;
                            }
                        }

                        // This name is the key compared with every index row below.
                        string firstPassColumnName = cRow["COLUMN_NAME"].ToString();
                        FieldDefinition fieldDef = new FieldDefinition(firstPassColumnName, eType);

                        // Date, currency and other types left as Text have no maximum length.
                        if (eType == FieldType.Text && cRow["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value)
                        {
                            fieldDef.FieldSize = Convert.ToInt32(cRow["CHARACTER_MAXIMUM_LENGTH"]);
                        }

                        string iColume = string.Empty;

                        // Every index row is checked against this column, so the work grows with
                        // the number of columns times the number of index rows.
                        foreach (DataRow dRow in tblIxCols.Rows)
                        {
                            // The name to compare comes from COLUMN_NAME, else from INDEX_NAME,
                            // else it is empty, and an empty name matches no non-empty column
                            // name.
                            if (dRow["COLUMN_NAME"] != DBNull.Value)
                            {
                                iColume = dRow["COLUMN_NAME"].ToString();
                            }
                            else if (dRow["INDEX_NAME"] != DBNull.Value)
                            {
                                iColume = dRow["INDEX_NAME"].ToString();
                            }
                            else
                            {
                                iColume = string.Empty;
                            }

                            // The comparison ignores case under the current culture. The flags are
                            // only ever set to true, so a column that appears in several indexes
                            // is a primary key if any of its matching rows says so. Example: a
                            // unique-index row with PRIMARY_KEY false and a primary-index row with
                            // true leave both flags true.
                            if (iColume.Equals(firstPassColumnName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                fieldDef.Indexed = true;
                                // PRIMARY_KEY is unboxed as bool, so a DBNull in that column makes
                                // the cast throw and the whole read fails.
                                if ((bool)dRow["PRIMARY_KEY"])
                                {
                                    fieldDef.PrimaryKey = true;
                                }
                            }
                        }

                        _fields.Add(fieldDef);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the constructor's own list, so changes made through it are seen by every holder
        /// of this schema.
        /// </summary>
        public List<FieldDefinition> Fields
        {
            get
            {
                return _fields;
            }
        }
    }

    /// <summary>
    /// ColumnName and DataType are fixed at construction. Indexed, PrimaryKey and FieldSize start
    /// as false, false and 0, and AccessTableSchema sets them afterwards.
    /// </summary>
    class FieldDefinition
    {
        string _column_name;
        FieldType _data_type;
        bool _indexed;
        bool _primary_key;
        int _field_size;

        public FieldDefinition(string sColumnName, FieldType dataType)
        {
            _column_name = sColumnName;
            _data_type = dataType;
            _indexed = _primary_key = false;
            _field_size = 0;
        }

        public string ColumnName
        {
            get
            {
                return _column_name;
            }
        }

        public FieldType DataType
        {
            get
            {
                return _data_type;
            }
        }

        public bool Indexed
        {
            get { return _indexed; }
            set { _indexed = value; }
        }

        public bool PrimaryKey
        {
            get
            {
                return _primary_key;
            }
            set
            {
                _primary_key = value;
            }
        }

        /// <summary>
        /// Stays 0 when no size was set: on non-text columns and on OLE DB text columns whose
        /// maximum length is null.
        /// </summary>
        public int FieldSize
        {
            get
            {
                return _field_size;
            }
            set
            {
                _field_size = value;
            }
        }
    }
}

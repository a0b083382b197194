/*
 * Loads one database table into a DataTable through either an OLE DB or a SQLite adapter, chosen
 * by the database's IsSQLite flag. It writes edited rows back through a command builder on that
 * same adapter. The DataTable property loads lazily by calling Initialize, which builds the select
 * with an optional order by. Save uses the adapter and builder that Initialize stored in the
 * instance, so Initialize must have run before Save.
 */
#region Using Directives

using System;
using System.Globalization;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Text.RegularExpressions;

#endregion
namespace sldtoolboxdata
{
#region HwDataTable
	internal class HwDataTable
	{
		DbDatabase iDatabase;
		string iTableName;
		/// <summary>
		/// Sort clause text; Initialize may rewrite it in place.
		/// </summary>
		string iOrderBy = "";
		DataTable iDataTable;
		OleDbDataAdapter iAdapter;
		OleDbCommandBuilder iCmdBuilder;
        SQLiteDataAdapter iSQLiteAdapter;
        SQLiteCommandBuilder iSQLiteCmdBuilder;

		public HwDataTable(string sTableName, string sOrderBy, DbDatabase db)
		{
			iDatabase = db;
			iOrderBy = sOrderBy;
			iTableName = sTableName;
		}

		public string TableName { get { return iTableName; } }
		/// <summary>
		/// Loads on first read. A failed load leaves the field null, so every later read tries
		/// Initialize again.
		/// </summary>
		public DataTable DataTable { get { if (iDataTable == null) { if (!Initialize()) { return null; } } return iDataTable; } set { iDataTable = value; } }

		public bool Initialize()
		{
			iDataTable = new DataTable(iTableName);

			try
			{
				// Every column once, so a table without Enabled loads and the update command writes
				// each column once.
				string qry = "Select * from [" + iTableName + "]";
				if (!string.IsNullOrEmpty(iOrderBy))
				{
					// A single key without a comma is examined; a list of keys goes into the query
					// as given.
					if (!iOrderBy.Contains(","))
					{
						if (Regex.IsMatch(iOrderBy, @"^val\s*[(\[]", RegexOptions.IgnoreCase))
							qry += " order by " + iOrderBy;
						else if (iOrderBy.StartsWith("CDBL", true, CultureInfo.CurrentCulture))
						{
							// The whole clause is lowercased before cdbl becomes val, so
							// CDbl([Size]) turns into val([size]). The rewrite is stored in
							// iOrderBy, so a later Initialize takes the val branch instead.
							iOrderBy = iOrderBy.ToLower();
							iOrderBy = iOrderBy.Replace("cdbl", "val");
							qry += " order by " + iOrderBy;
						}
						else
							qry += " order by " + StringUtil.FormatFieldName(iOrderBy);
					}
					else
						qry += " order by " + iOrderBy;
				}
                if (iDatabase.IsSQLite)
                {
                    // SQLite has no val, cdbl or cint, so their names are blanked where they are
                    // called and the order by sorts on the bare field; table and field names keep
                    // these letters.
                    qry = Regex.Replace(qry, @"\b(cdbl|val|cint)(?=\s*[(\[])", " ", RegexOptions.IgnoreCase);

					// With an order by of val([size]), the query now ends in order by  ([size])
					// and sorts on the field's stored values.
					iSQLiteAdapter = new SQLiteDataAdapter(qry, iDatabase.DbSQLiteConn);
                    iSQLiteCmdBuilder = new SQLiteCommandBuilder(iSQLiteAdapter);
                    // Brackets let the generated update command quote table and column names that
                    // hold spaces or reserved words.
                    iSQLiteCmdBuilder.QuotePrefix = "[";
                    iSQLiteCmdBuilder.QuoteSuffix = "]";
                    int iRecCount = iSQLiteAdapter.Fill(iDataTable);
                    if (iRecCount > 0)
                        iRecCount = iDataTable.Rows.Count;
                }
                else
                {
                    iAdapter = new OleDbDataAdapter(qry, iDatabase.DbConn);
                    iCmdBuilder = new OleDbCommandBuilder(iAdapter); 
                    iCmdBuilder.QuotePrefix = "[";
                    iCmdBuilder.QuoteSuffix = "]";
                    iAdapter.Fill(iDataTable);
                }


			}
			catch (Exception)
			{
				// A failed load leaves no table, which the DataTable property then reports as
				// null.
				iDataTable = null;
				return false;
			}

			return true;
		}

		public bool Save()
		{
			if (iDataTable != null)
			{
				// With no pending edits nothing is sent, and Save still returns true.
				if (iDataTable.GetChanges() != null)
				{
					try
					{
                        if (iDatabase.IsSQLite)
                        {
                            iSQLiteAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                            iSQLiteAdapter.UpdateCommand = iSQLiteCmdBuilder.GetUpdateCommand();
                            // Update is given the copy from GetChanges, so the adapter marks rows
                            // in that copy, not in iDataTable.
                            iSQLiteAdapter.Update(iDataTable.GetChanges());
                        }
                        else
                        {
                            iAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                            iAdapter.UpdateCommand = iCmdBuilder.GetUpdateCommand();
                            iAdapter.Update(iDataTable.GetChanges());
                        }
						// Accepting on iDataTable itself clears its pending state. If Update
						// throws, this is skipped, so the edits stay pending and a later Save
						// sends them again.
						iDataTable.AcceptChanges();
					}
					catch (Exception)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
#endregion
}

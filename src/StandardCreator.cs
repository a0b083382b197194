/*
 * Copies and deletes whole hole-wizard standards in the database and on disk. A copy adds a
 * standards row under a new prefix and duplicates every table whose name starts with the source
 * prefix. It then walks the copied category, type and item tables to prefix their IDs, copy part
 * files and record smart fastener part numbers. A delete removes the standards row, drops the
 * prefixed tables and, if asked, the standard's part folder. Both end by setting the smart
 * fastener settings to null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.IO;
using System.Data.SQLite;

using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
	public class StandardCreator
	{
		/// <summary>
		/// The standards list supplies the database connection and the search for a new prefix.
		/// </summary>
		HwStandards _all_stds;
		public StandardCreator(HwStandards allStds)
		{
			_all_stds = allStds;
		}

		public bool DeleteStandard(HwStandard stdToDelete, bool bDeleteParts, ref string sErrMsg)
		{
			// Apostrophes are doubled for the SQL literal; a null name stays null.
			string sStdName = stdToDelete.Name == null ? stdToDelete.Name : stdToDelete.Name.Replace("'", "''");
			using (RsStandards rsStandard = new RsStandards(_all_stds.Database, "Select * from standards where [name]='" + sStdName + "'", false))
			{
				if (rsStandard.IsEOF() == true)
				{
					sErrMsg = "Did not locate standard in database";
					return false;
				}
				// Protected standards are never deleted.
				if (rsStandard.Protected == true)
				{
					sErrMsg = "Can not delete standard";
					return false;
				}
				string sPrefix = rsStandard.TableNamePrefix;
				// An empty prefix would match every table name in the drop loop below, so it is
				// refused.
				if (sPrefix.Length == 0)
				{
					sErrMsg = "Error, invalid standard prefix found";
					return false;
				}

				// The row is deleted and committed before any table is dropped, so a failure
				// further on still leaves the standard gone from the standards table.
				rsStandard.Delete();
				rsStandard.Update();

				//Check for any tables that start with the prefix, if found then delete them

				DataTable schema = null;
				if (_all_stds.Database.IsSQLite)
				{
					// Both branches give a table list with a TABLE_NAME column, which is read
					// below.
					schema = _all_stds.Database.DbSQLiteConn.GetSchema("Tables", new string[] { null, "TABLES", null, null });
				}
				else
				{
					schema = _all_stds.Database.DbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
				}

				string sTableName;
				string sSql;
				string sResults = "";
				foreach (DataRow row in schema.Rows)
				{
					sTableName = row["TABLE_NAME"].ToString();
					// Matching ignores case and needs at least one character past the prefix, so
					// prefix AI drops AI_Types and ai_data but not a table named AI itself. The
					// loop carries on whatever ExecuteSQL returns.
					if ((sTableName.Length > sPrefix.Length) && (string.Compare(sTableName.Substring(0, sPrefix.Length), sPrefix, true) == 0))
					{
						sSql = string.Format("Drop table [{0}]", sTableName);
						_all_stds.Database.ExecuteSQL(sSql, ref sResults);
					}
				}

				//Now delete the parts installed with the standard
				if (bDeleteParts)
				{
					try
					{
						//Need to get the parts location of the standard
						//We will simply delete the parts folder
						string sStandardFolder = "";
						// The folder path joins the toolbox folder and the standard's name with
						// exactly one backslash either way.
						if (!AppUtils.GetToolboxFolder().EndsWith("\\"))
							sStandardFolder = AppUtils.GetToolboxFolder() + "\\" + stdToDelete.Name;
						else
							sStandardFolder = AppUtils.GetToolboxFolder() + stdToDelete.Name;

                        if (AppUtils.ToolboxLibrary != null)
                        {
                            // The directory is first taken out of the loaded toolbox tree, and
                            // recorded as deleted when its root is a RootToolboxDirectory, before
                            // the files go.
                            ToolboxDirectory stdFolderToDel = (ToolboxDirectory)AppUtils.ToolboxLibrary.GetDirectory(sStandardFolder);
                            if (stdFolderToDel != null)
                            {
                                RootToolboxDirectory rtDir = stdFolderToDel.Root as RootToolboxDirectory;
                                if (rtDir != null)
                                {
                                    rtDir.AddDeletedToolboxItem(stdFolderToDel);
                                }
                                stdFolderToDel.Parent.RemoveChild(stdFolderToDel);
                            }
                        }

						if (Directory.Exists(sStandardFolder))
						{
							// Clearing attributes first keeps read-only files from making the
							// recursive delete throw.
							ClearAttributes(sStandardFolder);
							Directory.Delete(sStandardFolder, true);
						}
					}
					catch (Exception ex)
					{
						// Only the parts step reports an exception message; by then the database
						// row and tables are already gone.
						sErrMsg = ex.Message;
						AppUtils.ToolboxSettings.SmartFasteners = null;
						return false;
					}
				}
				// Set to null whether or not parts were deleted.
				AppUtils.ToolboxSettings.SmartFasteners = null;
			}
			return true;
		}

		/// <summary>
		/// Walks subdirectories depth first and resets every file to normal attributes. A file that
		/// refuses is skipped so the rest are still cleared, and folders' own attributes are left
		/// as they are.
		/// </summary>
		public void ClearAttributes(string currentDir)
		{
			if (Directory.Exists(currentDir))
			{
				string[] subDirs = Directory.GetDirectories(currentDir);

				if (subDirs != null)
				{
					foreach (string dir in subDirs)
					{
						ClearAttributes(dir);
					}
				}
				string[] files = Directory.GetFiles(currentDir);
				if (files != null)
				{
					foreach (string file in files)
					{
						try
						{
							File.SetAttributes(file, FileAttributes.Normal);
						}
						catch (Exception)
						{

						}
					}
				}
			}
		}

		public bool CopyStandard(HwStandard baseStd, string sNewStandardName, ref string sErrorMessage)
		{
			#region vars and defines
			string sBaseStdName = baseStd.Name;
			StringBuilder sc = new StringBuilder(5);
            // The symbol is stripped from the base name to give the base file name passed to
            // CopyFileTo.
            sc.Append(new char[] {'®'});
			string sRegisteredSymbol = sc.ToString();
			ToolboxSettings oSettings = new ToolboxSettings();
			// Part number of the base standard's smart fastener, looked up with a fresh settings
			// object. A copied item whose old part number equals it supplies the new smart
			// fastener value; otherwise the default on the next line is used.
			string sSmartFastenerPartNumID = oSettings.GetSmartFastenerPartNumberID(sBaseStdName, string.Empty, -999);
			string sSmartFastenerValue = "SHCSCREW_AI_BS_PN";//default

			List<int> SmartFastenersFound = new List<int>();
			string sBaseStdBaseFileName = sBaseStdName.Replace(sRegisteredSymbol, "");
			#endregion


			//Open standard and create copies of the tables
			using (RsStandards rsStandard = new RsStandards(_all_stds.Database, "Select * from standards where [name]='" + sBaseStdName.Replace("'", "''") + "'", true))
			{
				// Taken from the loaded Children before the copy joins them, so no existing prefix
				// starts with it.
				string sNewPrefix = _all_stds.GetNewStandardPrefix();
				//since the standard was opened we can get the seperate parts of the standard, make copies and associate them to the new standard and rename them
				string sSourcePrefix = baseStd.StandardPrefix;

				#region add the standard definition record to the standards database
				using (RsStandards rsAllStds = new RsStandards(_all_stds.Database, "Select * from standards order by [name]", false))
				{
					rsAllStds.AddNew();
					rsAllStds.Name = sNewStandardName;
					rsAllStds.Enabled = true;
					rsAllStds.Protected = false;
					// Each ID gets the new prefix in front, matching the copied tables, which are
					// named new prefix plus old name. With new prefix USER0_ and TypeID AI_Types,
					// the row points at USER0_AI_Types.
					rsAllStds.CategoryID = sNewPrefix + baseStd.CategoryID;
					rsAllStds.TypeID = sNewPrefix + baseStd.TypeID;
					rsAllStds.DefaultUnits = rsStandard.DefaultUnits;
					rsAllStds.TableNamePrefix = sNewPrefix + sSourcePrefix;
					rsAllStds.TypeConvertTable = rsStandard.TypeConvertTable;
					rsAllStds.HasStackComponents = rsStandard.HasStackComponents;
					// Empty table references stay empty instead of becoming just the prefix.
					if (rsStandard.SmartFastenerComponentTables != string.Empty)
						rsAllStds.SmartFastenerComponentTables = sNewPrefix + rsStandard.SmartFastenerComponentTables;
					rsAllStds.HasHoles = rsStandard.HasHoles;
					rsAllStds.IsToolbox = rsStandard.IsToolbox;
					rsAllStds.SwConstEnumValue = -1;
					rsAllStds.ScrewClearancesExcludedTable = rsStandard.ScrewClearancesExcludedTable;
					if (rsStandard.ScrewClearancesTable != "")
						rsAllStds.ScrewClearancesTable = sNewPrefix + rsStandard.ScrewClearancesTable;
					rsAllStds.Installed = rsStandard.Installed;
					rsAllStds.Update();
				#endregion

					#region make copies of all the tables used by the released hole table
					DataTable schema = null;
					if (_all_stds.Database.IsSQLite)
					{
						schema = _all_stds.Database.DbSQLiteConn.GetSchema("Tables", new string[] { null, "TABLES", null, null });
					}
					else
					{
						schema = _all_stds.Database.DbConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
					}

					string sTableName;

					string sIndexQry = "";
					string sNewTableName;
					string sSql;

					foreach (DataRow row in schema.Rows)
					{
						sTableName = row["TABLE_NAME"].ToString();
						sIndexQry = "";
						// Only tables beginning with the source prefix, compared without case, are
						// copied; the new name puts the new prefix in front of the whole old name.
						if ((sTableName.Length > sSourcePrefix.Length) && (string.Compare(sTableName.Substring(0, sSourcePrefix.Length), sSourcePrefix, true) == 0))
						{ //ok need to do a schema check on each table to make a copy and lets build the new index string.
							AccessTableSchema tSchema = new AccessTableSchema(_all_stds.Database, sTableName);
							sNewTableName = sNewPrefix + sTableName;
							// Only one index is rebuilt per table. Each indexed or primary key
							// field overwrites sIndexQry, so the last such field in Fields order
							// wins, and Indexed is checked before PrimaryKey.
							foreach (FieldDefinition field in tSchema.Fields)
							{
								if (field.Indexed == true)
								{
									sIndexQry = "Create unique index tblIndex on [" + sNewTableName + "]([" + field.ColumnName + "])";
								}
								else if (field.PrimaryKey == true)
								{
									sIndexQry = "Create index tblIndex on [" + sNewTableName + "]([" + field.ColumnName + "]) with primary";
									//can't dupe it must be created as Primary Key
								}
							}

							if (_all_stds.Database.IsSQLite)
							{
								//create the actual tables in Sqlite with the source's own column definitions, so the
								//copy keeps its primary key for the edits below, and copy the data
								using (SQLiteCommand cmd = new SQLiteCommand("SELECT [sql] FROM [sqlite_master] WHERE [type]='table' AND [name]=@name", _all_stds.Database.DbSQLiteConn))
								{
									cmd.Parameters.AddWithValue("@name", sTableName);
									// The stored CREATE statement is cut at its first parenthesis,
									// keeping the column and constraint list under the new name.
									string sCreate = cmd.ExecuteScalar().ToString();
									_all_stds.Database.ExecuteSQL("CREATE TABLE [" + sNewTableName + "] " + sCreate.Substring(sCreate.IndexOf('(')), ref sErrorMessage);
								}
								_all_stds.Database.ExecuteSQL("INSERT INTO [" + sNewTableName + "] SELECT * FROM [" + sTableName + "]", ref sErrorMessage);
							}
							else
							{
								// SELECT INTO copies data without indexes or a primary
								// key.
								_all_stds.Database.ExecuteSQL("select [" + sTableName + "].* into [" + sNewTableName + "] from [" + sTableName + "]", ref sErrorMessage);
							}
							

							if (sIndexQry != "")
							{
								//'ok need to recreate an index now
								_all_stds.Database.ExecuteSQL(sIndexQry, ref sErrorMessage);
							}
						} //NEXT row
					}
					#endregion

					#region Make new categories, types and partnamnumbers
					using (RsCategories rsCategory = new RsCategories(_all_stds.Database, "Select * from " + sNewPrefix + baseStd.CategoryID + " order by [name] ", false))
					{
						// Each category row gets its TypeID prefixed. The old value is kept in
						// sSql to find its type rows, whose CategoryID still holds it.
						while (rsCategory.IsEOF() == false)
						{
							//For the Categories
							rsCategory.Edit();
							sSql = rsCategory.TypeID;
							rsCategory.TypeID = sNewPrefix + rsCategory.TypeID;
							rsCategory.Protected = false;
							rsCategory.Update();

							using (RsTypes oType = new RsTypes(_all_stds.Database, "Select * from " + sNewPrefix + baseStd.TypeID + " where [CategoryID]='" + sSql + "' order by [name]", false))
							{
								while (oType.IsEOF() == false)
								{
									// Reads from the copied item table, named by the category's
									// now prefixed TypeID, and matches on the type's old ID. That
									// is why the type row is renamed only after this loop.
									using (RsType oRs = new RsType(_all_stds.Database, "Select * from " + rsCategory.TypeID + " where [ID]='" + oType.ID + "' order by [name] ", false))
									{
										while (oRs.IsEOF() == false)
										{
											string sPartNumberID = oRs.PartNumberID;

											oRs.Edit();
											oRs.ID = sNewPrefix + oRs.ID;
											oRs.Protected = false;
											// Holed items with no configuration table are
											// collected to receive the smart fastener part number
											// at the end.
											if (oRs.HasHoles == true && oRs.ConfigurationTable.Length == 0)
												SmartFastenersFound.Add(oRs.SWConst_Enum_Value);

											// User library rows and rows with no file name keep
											// their part number.
											if (oRs.ConfigurationTable.CompareTo("UserLib_Cfg") != 0 && oRs.DataTable.CompareTo("UserLib_Data") != 0 && oRs.Filename.Length > 0)
											{
												// The part file name is the new standard name
												// wrapped around the middle of the old file name.
												// The old base name is cut from the front, and the
												// prefix length plus 7 from the end; a shorter old
												// name leaves it empty.
												string sProcessedFilename = string.Empty;
												if (oRs.Filename.Length >= sBaseStdBaseFileName.Length + sSourcePrefix.Length + 7)
													sProcessedFilename = string.Format("{0}{1}_{2}.sldprt", sNewStandardName, oRs.Filename.Substring(sBaseStdBaseFileName.Length, oRs.Filename.Length - sBaseStdBaseFileName.Length - sSourcePrefix.Length - 7), sNewStandardName);
												string sNewPartNumberID = string.Empty;
												// CopyFileTo returns the new part number through the
												// ref argument, and the item row takes it.
												AppUtils.ToolboxLibrary.CopyFileTo(sPartNumberID, sBaseStdBaseFileName, sNewStandardName, ref sNewPartNumberID);
												oRs.PartNumberID = sNewPartNumberID;
												if (oRs.StackComponent == false)
												{
													// Non-stack items with a non-negative enum value get
													// their own smart fastener entry under the new
													// standard.
													if (oRs.SWConst_Enum_Value >= 0)
													{
														AppUtils.ToolboxSettings.SetSmartFastenerPartNumberID(sNewStandardName, oRs.SWConst_Enum_Value, sNewPartNumberID);
													}
												}
												if (string.Compare(sPartNumberID, sSmartFastenerPartNumID) == 0)
													sSmartFastenerValue = sNewPartNumberID;
											}
											oRs.Update();
											oRs.MoveNext();
										}
									}
									//Do Types
									oType.Edit();
									oType.Protected = false;
									// The type's ID and CategoryID gain the prefix, matching the
									// item and category rows just renamed.
									oType.ID = sNewPrefix + oType.ID;
									oType.CategoryID = sNewPrefix + oType.CategoryID;
									oType.Update();
									oType.MoveNext();
								}
							}
							//next Category
							rsCategory.MoveNext();
						}
					}
					#endregion
					#region Make sure to set the smartfastener key
					if (SmartFastenersFound.Count > 0)
					{
						// These calls come after the per-item ones above, each giving a collected
						// enum value sSmartFastenerValue.
						foreach (int item in SmartFastenersFound)
						{
							AppUtils.ToolboxSettings.SetSmartFastenerPartNumberID(sNewStandardName, item, sSmartFastenerValue);
						}
					}
					AppUtils.ToolboxSettings.SmartFasteners = null;
					AppUtils.ToolboxSettings.updateSmartFasteners();
					#endregion
					// Failed SQL statements along the way do not stop the copy; true is returned
					// once the walk finishes.
					return true;
				}
			}
		}
	}
}

/*
 * Keeps the mapping from configuration names to user-chosen custom names in a "CustomConfigNames"
 * table inside the linked file's ItemDataSet, with a lazily loaded list of CustomConfigName
 * wrappers as the in-memory copy. A caller fills DefaultConfigNameList with the default names in
 * solve-table row order. SaveFromSolveTable then pairs each row with its default name and hands
 * the pair to AddOrUpdateCustomConfigNameRecord. That method creates the table on demand and
 * inserts or updates a row, or deletes it when the custom name equals the default, keeping the
 * list in step with the table. Successful changes mark this object and the file dirty, and caught
 * exceptions end up in ErrorMessage instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace sldtoolboxdata
{
    public class CustomConfigNames
    {
        /// <summary>
        /// Default configuration names indexed like the solve table rows; SaveFromSolveTable pairs
        /// row i with entry i.
        /// </summary>
        List<string> iDefaultConfigNameList;
        ToolboxFile iToolboxFile;
        string iErrorMessage;
        /// <summary>
        /// Cached wrappers of the table rows; null means either not loaded yet or no rows at all.
        /// </summary>
        List<CustomConfigName> iCustomConfigNames = null;
        /// <summary>
        /// Set once a save changed the table; the setter forwards changes to the file's dirty
        /// flags.
        /// </summary>
        bool iDirty = false;

        // The constructor links a file to provide 
        // a link back to the dataset 
        // which stores the information.
        public CustomConfigNames(ToolboxFile tf)
        {
            iToolboxFile = tf;
        }

        //
        // Returns the custom config name
        // according to the config name assigned.
        //
        public string GetCustomConfigNameByConfigName(string sConfigName)
        {
            // An empty string comes back when there is no list, no entry or no match.
            string sReturn = "";
            if ((this.CustomConfigNameItems != null)
                && (this.CustomConfigNameItems.Count > 0))
            {
                // Matching ignores case under the current culture, e.g. "m" finds the entry saved
                // for "M"; the first match in the list wins.
                CustomConfigName CustCfgName = this.CustomConfigNameItems.Find((CustomConfigName custCfgName) =>
                        (custCfgName.ConfigNameValue.Equals(sConfigName, StringComparison.CurrentCultureIgnoreCase)));
                if (CustCfgName != null)
                {
                    sReturn = CustCfgName.CustomConfigNameValue;
                }
            }
            return sReturn;
        }

        //
        // Returns the config name according to the
        // custom config name passed as parameter.
        //
        public string GetConfigNameByCustomConfigName(string sCustomConfigName)
        {
            // The reverse lookup, also case-insensitive, returns the config name of the first
            // entry whose custom name matches, or an empty string.
            string sReturn = "";
            if ((this.CustomConfigNameItems != null)
                && (this.CustomConfigNameItems.Count > 0))
            {
                CustomConfigName CustCfgName = this.CustomConfigNameItems.Find((CustomConfigName custCfgName) =>
                        (custCfgName.CustomConfigNameValue.Equals(sCustomConfigName, StringComparison.CurrentCultureIgnoreCase)));
                if (CustCfgName != null)
                {
                    sReturn = CustCfgName.ConfigNameValue;
                }
            }
            return sReturn;
        }

        //
        // Returns the list of custom config names
        // as read from the file in question.
        //
        public List<CustomConfigName> CustomConfigNameItems
        {
            get
            {
                // Loaded only once; later changes reach both the table and this list through the
                // add, update and delete methods.
                if (this.iCustomConfigNames == null)
                {
                    try
                    {
                        if (this.iToolboxFile.ItemDataSet.Tables.Contains("CustomConfigNames"))
                        {
                            // An empty filter selects all current rows, sorted by cfg_name, so the
                            // list comes out in name order.
                            DataRow[] iCustomDesignations = this.iToolboxFile.ItemDataSet.Tables["CustomConfigNames"].Select(string.Empty, "cfg_name");
                            if (iCustomDesignations != null)
                            {
                                foreach (DataRow drCustConfigname in iCustomDesignations)
                                {
                                    // The list is created with the first row, so a table without
                                    // rows leaves the property null.
                                    if (this.iCustomConfigNames == null)
                                    {
                                        this.iCustomConfigNames = new List<CustomConfigName>();
                                    }
                                    this.iCustomConfigNames.Add(new CustomConfigName(drCustConfigname));
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The cache stays null after a failure, so the next read tries the load
                        // again.
                        this.ErrorMessage = ex.Message;
                        return null;
                    }
                }
                return this.iCustomConfigNames;
            }
        }

        //
        // The function saves a custom configuration name
        // entry to the internal list and inserts the corresponding
        // data row into the dataset for writing.
        //
        public ErrorEnums SaveFromSolveTable(ToolboxSolver theSolver)
        {
            // The result is eOk in every path; problems with single rows only show in
            // ErrorMessage.
            ErrorEnums eReturn = ErrorEnums.eOk;
            if (theSolver.SolveTable != null)
            {
                string sConfigName, sCustomConfigName;
                int nRowIndex = 0;
                // We checked early to avoid null dereference
                foreach (DataRow dr in theSolver.SolveTable.Rows)
                {
                    // The row's position in the table selects its default name, e.g. the third row
                    // uses DefaultConfigNameList[2].
                    nRowIndex = theSolver.SolveTable.Rows.IndexOf(dr);

                    // Rows past the end of the default list are skipped, e.g. two default names
                    // and three rows leave the third row unsaved.
                    if (this.DefaultConfigNameList.Count > nRowIndex)
                    {
                        sConfigName = this.DefaultConfigNameList[nRowIndex];
                        // The config-name column of the solve table holds the name the user typed,
                        // which becomes the custom name.
                        sCustomConfigName = dr[theSolver.GetColumn(ColumnType.colConfigName)].ToString();
                        // Dirty is only set on success, and a successful delete also counts as a
                        // change.
                        if (this.AddOrUpdateCustomConfigNameRecord(sConfigName, sCustomConfigName) == true)
                        {
                            this.Dirty = true;
                        }
                    }
                }
            }
            return eReturn;
        }

        //
        // Saves or updates a custom config name in
        // the corresponding tooblox file table
        //     
        public bool AddOrUpdateCustomConfigNameRecord(string sConfigName, string sCustomConfigName)
        {
            bool bReturn = true;
            try
            {
                // The names are compared case-sensitively, so "M" and "m" still store a record;
                // equal names, or a table that cannot be created, go to the delete branch, which
                // returns false when no table exists.
                if (sConfigName != sCustomConfigName && this.iCreateDataTable())
                {
                    DataTable dt = this.iToolboxFile.ItemDataSet.Tables["CustomConfigNames"];
                    if (dt != null)
                    {
                        // Single quotes are doubled for the filter syntax, e.g. O'Ring becomes
                        // cfg_name='O''Ring'.
                        DataRow[] drCurrentRecords = dt.Select("cfg_name='" + EscapeFilterValue(sConfigName) + "'");
                        // Any returned row counts as a match; only the first one is updated below.
                        bool bRecordMatch = false;
                        foreach (DataRow drCurrentRecord in drCurrentRecords)
                        {
                            if (drCurrentRecord != null)
                            {
                                bRecordMatch = true;
                            }
                        }
                        if (!bRecordMatch)
                        {
                            // A new row goes into both the table and the cached list, so lookups
                            // see it without a reload.
                            DataRow dr = dt.NewRow();
                            dr["cfg_name"] = sConfigName;
                            dr["custom_cfg_name"] = sCustomConfigName;
                            dt.Rows.Add(dr);
                            if (this.iCustomConfigNames == null)
                            {
                                this.iCustomConfigNames = new List<CustomConfigName>();
                            }
                            this.iCustomConfigNames.Add(new CustomConfigName(dr));
                        }
                        else
                        {
                            DataRow drRecord = drCurrentRecords[0];
                            drRecord.BeginEdit();
                            drRecord["cfg_name"] = sConfigName;
                            drRecord["custom_cfg_name"] = sCustomConfigName;
                            drRecord.EndEdit();
                            // AcceptChanges commits the edit at once, so the row ends in the
                            // Unchanged state rather than Modified.
                            drRecord.AcceptChanges();
                            // Reading the property loads the list if needed; the wrapper then gets
                            // the new custom name so lookups agree with the table.
                            CustomConfigName ccn = this.CustomConfigNameItems.Find((CustomConfigName custConfigName) =>
                                    (custConfigName.ConfigNameValue.Equals(sConfigName, StringComparison.CurrentCultureIgnoreCase)));
                            if (ccn != null)
                            {
                                ccn.CustomConfigNameValue = sCustomConfigName;
                            }
                        }
                    }
                    else
                    {
                        bReturn = false;
                    }
                }
                else
                {
                    // If custom config name is the same as the original
                    // delete the row from the table.
                    bReturn = this.iDeleteCustomConfigNameRecord(sConfigName);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from the data table, such as a constraint violation on the unique
                // cfg_name column, become a false result with the message kept.
                this.ErrorMessage = ex.Message;
                bReturn = false;
            }
            return bReturn;
        }

        //
        // If a row is deleted, it is removed from the corresponding
        // table as well as the in memory representation
        //     
        bool iDeleteCustomConfigNameRecord(string sConfigName)
        {
            // Returns false when there is no table or no row for the name, and true after a
            // deletion.
            bool bReturn = true;
            try
            {
                DataTable dt = this.iToolboxFile.ItemDataSet.Tables["CustomConfigNames"];
                if (dt != null)
                {
                    DataRow[] drCurrentRecords = dt.Select("cfg_name='" + EscapeFilterValue(sConfigName) + "'");
                    bool bRecordMatch = false;
                    DataRow dr = null;
                    foreach (DataRow drCurrentRecord in drCurrentRecords)
                    {
                        if (drCurrentRecord != null)
                        {
                            // Delete the record row...
                            dr = null;
                            dr = drCurrentRecords[0];
                            if (dr != null)
                            {
                                // Delete removes a newly added row outright and marks a loaded row
                                // as Deleted until changes are accepted.
                                dr.Delete();
                                // A list loaded for the first time here skips the deleted row,
                                // because Select returns only current rows, so Find returns null
                                // and nothing has to be removed; with no row left there is no list.
                                CustomConfigName ccn = this.CustomConfigNameItems?.Find((CustomConfigName custConfigName) =>
                                       (custConfigName.ConfigNameValue.Equals(sConfigName, StringComparison.CurrentCultureIgnoreCase)));
                                if (ccn != null)
                                {
                                    // Removing the wrapper keeps the cached list in step with the
                                    // table.
                                    this.iCustomConfigNames.Remove(ccn);
                                }
                            }
                            bRecordMatch = true;
                        }
                    }
                    if (!bRecordMatch)
                    {
                        bReturn = false;
                    }
                }
                else
                {
                    bReturn = false;
                }
            }
            catch (System.Exception ex)
            {
                this.ErrorMessage = ex.Message;
                bReturn = false;
            }
            return bReturn;
        }

        /// <summary>
        /// Doubles each single quote so the name can sit inside a quoted DataTable filter; null
        /// stays null.
        /// </summary>
        static string EscapeFilterValue(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        //
        // The function creates the custom config name table to support
        // the custom config names more elegantly
        //
        bool iCreateDataTable()
        {
            try
            {
                // The table is built only when missing; a file that already has it keeps its
                // schema and rows.
                if (this.iToolboxFile.ItemDataSet.Tables.Contains("CustomConfigNames") == false)
                {
                    DataTable designations = new DataTable("CustomConfigNames");

                    DataColumn colDesignation = new DataColumn();
                    colDesignation.DataType = System.Type.GetType("System.String");
                    colDesignation.ColumnName = "cfg_name";
                    colDesignation.ReadOnly = false;
                    // Unique makes the table reject a second row with the same configuration name.
                    colDesignation.Unique = true;
                    // Add the Column to the DataColumnCollection.
                    designations.Columns.Add(colDesignation);

                    DataColumn colCustomDesignation = new DataColumn();
                    colCustomDesignation.DataType = System.Type.GetType("System.String");
                    colCustomDesignation.ColumnName = "custom_cfg_name";
                    colCustomDesignation.ReadOnly = false;
                    colCustomDesignation.Unique = false;
                    designations.Columns.Add(colCustomDesignation);

                    // Once added to ItemDataSet, the table is found by Tables.Contains and reused
                    // by later calls and lookups.
                    this.iToolboxFile.ItemDataSet.Tables.Add(designations);
                }
            }
            catch (System.Exception ex)
            {
                this.ErrorMessage = ex.Message;
                return false;
            }
            // True means the table exists now, whether it was created here or before.
            return true;
        }

        /// <summary>
        /// Holds the message of the last caught exception; nothing in this class clears it.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this.iErrorMessage;
            }
            set
            {
                this.iErrorMessage = value;
            }
        }

        /// <summary>
        /// Created empty on first use, so callers can add to it without a null check.
        /// </summary>
        public List<string> DefaultConfigNameList
        {
            get
            {
                if (this.iDefaultConfigNameList == null)
                {
                    this.iDefaultConfigNameList = new List<string>();
                }
                return this.iDefaultConfigNameList;
            }
        }
        /// <summary>
        /// Empties the list in place; a list never created stays null.
        /// </summary>
        public void ClearDefaultConfigNameList()
        {
            if (this.iDefaultConfigNameList != null)
            {
                this.iDefaultConfigNameList.Clear();
            }
        }

        public bool Dirty
        {
            get
            {
                return this.iDirty;
            }
            set
            {
                // Only a real change is forwarded, and any change, including a reset to false,
                // sets the file's flag to DataSet.
                if (value != this.iDirty)
                {
                    this.iDirty = value;
                    this.iToolboxFile.Dirty = ToolboxDirtyFlags.DataSet;
                }
            }
        }
    }
}

/*
 * Stores an original designation and the user's custom designation per configuration name in a
 * "CustomDesignations" table of the linked file's ItemDataSet. The rows are mirrored in a lazily
 * loaded list of CustomDesignation wrappers. A caller fills DefaultDesignationList in solve-table
 * row order. SaveFromSolveTable then reads each row's configuration name and typed designation,
 * pairs them with the default designation at the same index and passes all three to
 * AddOrUpdateCustomDesignationRecord. That method creates the table on demand, inserts or updates
 * the row keyed by configuration name, or deletes it when the typed value equals the default. When
 * custom configuration names are enabled on the file, the key comes from that feature's default
 * name list instead of the solve table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace sldtoolboxdata
{
    //
    // The investigation of custom designations results in the fact
    // that a custom designation is an entity which has a strong
    // correspondence with a designation specified in the Excel 
    // table. As a result the designation alias is stored in the
    // DataSet of the Excel file. The primary key of the designation
    // is determined by the configuration name, which is also used in
    // the "Calculation Model" Excel table.
    //
    public class CustomDesignations
    {
        /// <summary>
        /// Default designations in solve table row order; entry i is the original value for row i.
        /// </summary>
        List<string> iDefaultDesignationList;
        ToolboxFile iToolboxFile;
        string iErrorMessage;
        /// <summary>
        /// Cached wrappers; null until the first load and also when the table has no rows.
        /// </summary>
        List<CustomDesignation> iCustomDesignations = null;
        /// <summary>
        /// Tracks whether a save changed the table; changes propagate to the file.
        /// </summary>
        bool iDirty = false;

        // The constructor links a file to provide 
        // a link back to the dataset 
        // which stores the information.
        public CustomDesignations(ToolboxFile tf)
        {
            this.iToolboxFile = tf;
        }

        //
        // Returns the designation for a configuration using
        // the configuration name (e.g. Rigid, Pipe, Flex, ...).
        //
        public string GetCustomDesignationByConfigName(string sConfigName)
        {
            // Returns the custom designation of the first entry whose configuration name matches,
            // ignoring case in the current culture, or an empty string.
            string sReturn = "";
            if ((this.CustomDesignationItems != null)
                && (this.CustomDesignationItems.Count > 0))
            {
                CustomDesignation CustDesignation = this.CustomDesignationItems.Find((CustomDesignation custDes) =>
                        (custDes.ConfigNameValue.Equals(sConfigName, StringComparison.CurrentCultureIgnoreCase)));
                if (CustDesignation != null)
                {
                    sReturn = CustDesignation.CustomDesignationValue;
                }
            }
            return sReturn;
        }

        //
        // Returns the designation for a configuration using
        // the configuration name (e.g. Rigid, Pipe, Flex, ...).
        //
        public string GetDesignationByConfigName(string sConfigName)
        {
            // Same lookup as above but returns the original designation stored with the entry,
            // e.g. for an entry Rigid with designation D1, "rigid" gives D1.
            string sReturn = "";
            if ((this.CustomDesignationItems != null)
                && (this.CustomDesignationItems.Count > 0))
            {
                CustomDesignation CustDesignation = this.CustomDesignationItems.Find((CustomDesignation custDes) =>
                        (custDes.ConfigNameValue.Equals(sConfigName, StringComparison.CurrentCultureIgnoreCase)));
                if (CustDesignation != null)
                {
                    sReturn = CustDesignation.DesignationValue;
                }
            }
            return sReturn;
        }

        //
        // Returns the list of custom designations
        // as read from the file in question.
        //
        public List<CustomDesignation> CustomDesignationItems
        {
            get
            {
                // Built once from the table; afterwards the add, update and delete methods keep it
                // in step.
                if (this.iCustomDesignations == null)
                {
                    try
                    {
                        if (this.iToolboxFile.ItemDataSet.Tables.Contains("CustomDesignations"))
                        {
                            // All current rows, ordered by cfg_name.
                            DataRow[] iCustomDesignations = this.iToolboxFile.ItemDataSet.Tables["CustomDesignations"].Select(string.Empty, "cfg_name");
                            if (iCustomDesignations != null)
                            {
                                foreach (DataRow drCustDesignation in iCustomDesignations)
                                {
                                    // The list only exists once a row is read, so an empty table
                                    // yields null.
                                    if (this.iCustomDesignations == null)
                                    {
                                        this.iCustomDesignations = new List<CustomDesignation>();
                                    }
                                    this.iCustomDesignations.Add(new CustomDesignation(drCustDesignation));
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // After an exception the cache stays unset and the next access loads
                        // again.
                        this.ErrorMessage = ex.Message;
                        return null;
                    }
                }
                return this.iCustomDesignations;
            }
        }

        //
        // The function saves a custom designation
        // entry to the internal list and inserts the corresponding
        // data row into the dataset for writing.
        //
        public ErrorEnums SaveFromSolveTable(ToolboxSolver theSolver)
        {
            // Always eOk; per-row problems only appear in ErrorMessage.
            ErrorEnums eReturn = ErrorEnums.eOk;
            if (theSolver.SolveTable != null)
            {
                string sConfigName, sDesignation, sCustomDesignation;
                int nRowIndex = 0;
                // We checked early to avoid null deref
                foreach (DataRow dr in theSolver.SolveTable.Rows)
                {
                    // The row position picks the matching default, e.g. row index 1 pairs with
                    // DefaultDesignationList[1].
                    nRowIndex = theSolver.SolveTable.Rows.IndexOf(dr);

                    // Rows beyond the end of the default list are left out of the save.
                    if (this.DefaultDesignationList.Count > nRowIndex)
                    {
                        // avoid overwriting
                        // if CustomConfigNames is activated
                        sConfigName = dr[theSolver.GetColumn(ColumnType.colConfigName)].ToString();
                        // With custom configuration names on, the config-name column shows the
                        // custom name, so the record is keyed by the default name at the same row
                        // index instead; the key then stays the same when the custom name changes.
                        if ((this.iToolboxFile.AllowCustomConfigName.GetValueOrDefault() == true)
                            && (this.iToolboxFile.CustomConfigNames != null))
                        {
                            // If that list is shorter, the value from the solve table stays the
                            // key.
                            if (this.iToolboxFile.CustomConfigNames.DefaultConfigNameList.Count > nRowIndex)
                            {
                                sConfigName = this.iToolboxFile.CustomConfigNames.DefaultConfigNameList[nRowIndex];
                            }
                        }

                        sDesignation = this.DefaultDesignationList[nRowIndex];
                        // The designation column holds what the user typed; it is stored as the
                        // custom designation.
                        sCustomDesignation = dr[theSolver.GetColumn(ColumnType.colDesignation)].ToString();
                        // Success, including a successful delete, marks the set dirty.
                        if (this.AddOrUpdateCustomDesignationRecord(sConfigName, sDesignation, sCustomDesignation) == true)
                        {
                            this.Dirty = true;
                        }
                    }
                }
            }
            return eReturn;
        }

        //
        // Saves or updates a designation in
        // the corresponding tooblox file table
        //     
        public bool AddOrUpdateCustomDesignationRecord(string sConfigName, string sDesignation, string sCustomDesignation)
        {
            bool bReturn = true;
            try
            {
                // The check is case-sensitive and compares with the original designation, not the
                // key; an unchanged value, or a failed table creation, leads to deletion by
                // configuration name.
                if (sDesignation != sCustomDesignation && this.iCreateDataTable())
                {
                    DataTable dt = this.iToolboxFile.ItemDataSet.Tables["CustomDesignations"];
                    if (dt != null)
                    {
                        // Quotes in the name are doubled so the filter stays well formed, e.g.
                        // it's becomes cfg_name='it''s'.
                        DataRow[] drCurrentRecords = dt.Select("cfg_name='" + EscapeFilterValue(sConfigName) + "'");
                        bool bRecordMatch = false;
                        foreach (DataRow drCurrentRecord in drCurrentRecords)
                        {
                            if (drCurrentRecord != null)
                            {
                                bRecordMatch = true;
                            }
                        }
                        // No matching row: one is added to the table and to the cached list.
                        if (!bRecordMatch)
                        {
                            DataRow dr = dt.NewRow();
                            dr["cfg_name"] = sConfigName;
                            dr["designation"] = sDesignation;
                            dr["custom_designation"] = sCustomDesignation;
                            dt.Rows.Add(dr);
                            if (this.iCustomDesignations == null)
                            {
                                this.iCustomDesignations = new List<CustomDesignation>();
                            }
                            this.iCustomDesignations.Add(new CustomDesignation(dr));
                        }
                        else
                        {
                            // Only the first match is rewritten, and its original designation is
                            // overwritten as well with the value from the default list.
                            DataRow drRecord = drCurrentRecords[0];
                            drRecord.BeginEdit();
                            drRecord["cfg_name"] = sConfigName;
                            drRecord["designation"] = sDesignation;
                            drRecord["custom_designation"] = sCustomDesignation;
                            drRecord.EndEdit();
                            // Committing right away leaves the row Unchanged instead of Modified.
                            drRecord.AcceptChanges();
                            // The getter loads the list when needed; the wrapper's custom value is
                            // then set to match the row.
                            CustomDesignation cd = this.CustomDesignationItems.Find((CustomDesignation custDesignation) =>
                                    (custDesignation.ConfigNameValue.Equals(sConfigName, StringComparison.CurrentCultureIgnoreCase)));
                            if (cd != null)
                            {
                                cd.CustomDesignationValue = sCustomDesignation;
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
                    // If custom designation is the same as the original
                    // delete the row from the table.
                    bReturn = this.iDeleteCustomDesignationRecord(sConfigName);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, e.g. a constraint violation on the unique cfg_name, becomes false
                // with its message kept.
                this.ErrorMessage = ex.Message;
                bReturn = false;
            }
            return bReturn;
        }

        //
        // If a row is deleted, it is removed from the corresponding
        // table as well as the in memory representation
        //     
        bool iDeleteCustomDesignationRecord(string sConfigName)
        {
            // False when the table is missing or holds no row for the name.
            bool bReturn = true;
            try
            {
                DataTable dt = this.iToolboxFile.ItemDataSet.Tables["CustomDesignations"];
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
                                // Delete removes an added row at once and marks an existing row as
                                // Deleted.
                                dr.Delete();
                                // A list loaded for the first time here skips the deleted row,
                                // because Select returns only current rows, so Find returns null;
                                // with no row left there is no list.
                                CustomDesignation cd = this.CustomDesignationItems?.Find((CustomDesignation custDesignation) =>
                                       (custDesignation.ConfigNameValue.Equals(sConfigName, StringComparison.CurrentCultureIgnoreCase)));
                                if (cd != null)
                                {
                                    // Drops the wrapper so the cache matches the table.
                                    this.iCustomDesignations.Remove(cd);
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
        /// Returns the value with each single quote doubled for use in a DataTable filter; null
        /// passes through.
        /// </summary>
        static string EscapeFilterValue(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        //
        // The function creates the custom designation table to support
        // the custom designations more elegantly
        //
        bool iCreateDataTable()
        {
            try
            {
                // Only a missing table is created, so an existing table keeps its columns and
                // rows.
                if (this.iToolboxFile.ItemDataSet.Tables.Contains("CustomDesignations") == false)
                {
                    DataTable designations = new DataTable("CustomDesignations");

                    DataColumn colDesignation = new DataColumn();
                    colDesignation.DataType = System.Type.GetType("System.String");
                    colDesignation.ColumnName = "cfg_name";
                    colDesignation.ReadOnly = false;
                    // The configuration name is the unique key of the table.
                    colDesignation.Unique = true;
                    // Add the Column to the DataColumnCollection.
                    designations.Columns.Add(colDesignation);

                    DataColumn colCustomDesignation = new DataColumn();
                    colCustomDesignation.DataType = System.Type.GetType("System.String");
                    colCustomDesignation.ColumnName = "designation";
                    colCustomDesignation.ReadOnly = false;
                    colCustomDesignation.Unique = false;
                    designations.Columns.Add(colCustomDesignation);

                    DataColumn colValveDesignation = new DataColumn();
                    colValveDesignation.DataType = System.Type.GetType("System.String");
                    colValveDesignation.ColumnName = "custom_designation";
                    colValveDesignation.ReadOnly = false;
                    colValveDesignation.Unique = false;
                    designations.Columns.Add(colValveDesignation);

                    // Once added, Tables.Contains finds the table and later calls reuse it.
                    this.iToolboxFile.ItemDataSet.Tables.Add(designations);
                }
            }
            catch (System.Exception ex)
            {
                this.ErrorMessage = ex.Message;
                return false;
            }
            // True whenever the table exists after the call.
            return true;
        }

        /// <summary>
        /// Message of the last caught exception, kept until overwritten.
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
        /// Never null: an empty list is made on first read so callers can fill it directly.
        /// </summary>
        public List<string> DefaultDesignationList
        {
            get
            {
                if (this.iDefaultDesignationList == null)
                {
                    this.iDefaultDesignationList = new List<string>();
                }
                return this.iDefaultDesignationList;
            }
        }
        /// <summary>
        /// A list never created stays null; otherwise it is emptied in place.
        /// </summary>
        public void ClearDefaultDesignationList()
        {
            if (this.iDefaultDesignationList != null)
            {
                this.iDefaultDesignationList.Clear();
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
                // Only changes are forwarded, and every change, to true or to false, sets the
                // file's flag to DataSet.
                if (value != this.iDirty)
                {
                    this.iDirty = value;
                    this.iToolboxFile.Dirty = ToolboxDirtyFlags.DataSet;
                }
            }
        }
    }
}

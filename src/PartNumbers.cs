using System;
using System.Collections.Generic;
using System.Data;

namespace sldtoolboxdata
{
    /// <summary>
    /// The part numbers of a file's configurations. They are stored in the "partnumbers" table
    /// of the file's ItemDataSet, one row per configuration name, with a cached list of
    /// PartNumber items that is kept in step with the table.
    /// </summary>
    public class PartNumbers : IPartNumbers
    {
        ToolboxFile iToolboxFile;
        string iErrorMessage;
        List<PartNumber> iPartNumbers = null;
        bool iDirty = false;

        public PartNumbers(ToolboxFile tbFile)
        {
            iToolboxFile = tbFile;
        }

        /// <summary>
        /// Read from the table on first use.
        /// </summary>
        private List<PartNumber> PartNumberItems
        {
            get
            {
                if (iPartNumbers == null)
                {
                    iPartNumbers = new List<PartNumber>();
                    DataTable dt = iToolboxFile.ItemDataSet.Tables["partnumbers"];
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            iPartNumbers.Add(new PartNumber(this, dr));
                        }
                    }
                }
                return iPartNumbers;
            }
        }

        /// <summary>
        /// Setting it marks the file's part numbers for saving.
        /// </summary>
        public bool Dirty
        {
            get { return iDirty; }
            set
            {
                if (value != iDirty)
                {
                    iDirty = value;
                    if (value)
                    {
                        iToolboxFile.Dirty = ToolboxDirtyFlags.PartNumbers;
                    }
                }
            }
        }

        private DataRow iFindRow(string sConfigName)
        {
            DataTable dt = iToolboxFile.ItemDataSet.Tables["partnumbers"];
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (string.Compare(dr["cfg_name"].ToString(), sConfigName, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        return dr;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the record of the configuration into the table, creating the table or the row
        /// when missing, and refreshes its item.
        /// </summary>
        public void AddOrUpdatePartNumberRecord(string sPartNumber, string sDescription, string sConfigName, string sGridValues)
        {
            List<PartNumber> items = PartNumberItems;
            DataRow dr = iFindRow(sConfigName);
            if (dr == null)
            {
                DataTable dt = iToolboxFile.ItemDataSet.Tables["partnumbers"];
                if (dt == null)
                {
                    dt = iToolboxFile.ItemDataSet.Tables.Add("partnumbers");
                    foreach (string sColumn in new string[] { "part_number", "part_description", "cfg_name", "grid_values" })
                    {
                        dt.Columns.Add(sColumn);
                    }
                }
                dr = dt.NewRow();
                dr["cfg_name"] = sConfigName;
                dt.Rows.Add(dr);
            }
            dr["part_number"] = sPartNumber;
            dr["part_description"] = sDescription;
            dr["grid_values"] = sGridValues;

            int nIndex = items.FindIndex(delegate(PartNumber pn) { return string.Compare(pn.ConfigName, sConfigName, StringComparison.CurrentCultureIgnoreCase) == 0; });
            if (nIndex < 0)
            {
                items.Add(new PartNumber(this, dr));
            }
            else
            {
                items[nIndex] = new PartNumber(this, dr);
            }
        }

        /// <summary>
        /// Writes the items, with what was edited through them, into the table, then the rows of
        /// the solve table that were edited since it was built: their part number, description,
        /// comment (grid value 998) and custom property columns (grid value under the property's
        /// name), under the default configuration name. A row whose part number and description
        /// were cleared loses its record.
        /// </summary>
        public ErrorEnums SaveFromSolveTable(ToolboxSolver theSolver)
        {
            foreach (PartNumber pn in PartNumberItems.ToArray())
            {
                GridValues gv = new GridValues(pn.GridValues);
                if (gv.ItemValue("998") != pn.Comment)
                {
                    gv.SetItemValue("998", pn.Comment);
                }
                AddOrUpdatePartNumberRecord(pn.PartNumberValue, pn.Description, pn.ConfigName, gv.GridValuesString);
            }
            if (theSolver.SolveTable != null)
            {
                foreach (DataRow dr in theSolver.SolveTable.Rows)
                {
                    if (dr.RowState == DataRowState.Modified)
                    {
                        string sConfigName = dr[theSolver.GetColumn(ColumnType.colKey)].ToString();
                        string sPartNumber = dr[theSolver.GetColumn(ColumnType.colPartNumber)].ToString();
                        string sDescription = dr[theSolver.GetColumn(ColumnType.colPartNumberDescription)].ToString();
                        GridValues gv = new GridValues(dr[theSolver.GetColumn(ColumnType.colGridValues)].ToString());
                        if (theSolver.GetColumn(ColumnType.colComment) >= 0)
                        {
                            gv.SetItemValue("998", dr[theSolver.GetColumn(ColumnType.colComment)].ToString());
                        }
                        foreach (RuleDefBase rd in theSolver.RulesList)
                        {
                            if (rd is RuleDefCustomProperty && rd.ColumnNumber >= 0)
                            {
                                gv.SetItemValue(rd.Name, dr[rd.ColumnNumber].ToString());
                            }
                        }
                        if (sPartNumber == "" && sDescription == "")
                        {
                            RemoveByConfigName(sConfigName);
                        }
                        else
                        {
                            AddOrUpdatePartNumberRecord(sPartNumber, sDescription, sConfigName, gv.GridValuesString);
                        }
                    }
                }
                theSolver.SolveTable.AcceptChanges();
            }
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Drops the items of the configuration from the list only; the caller has already
        /// removed its rows from the table.
        /// </summary>
        public void RemoveFromFromListByConfigName(string sConfigName)
        {
            PartNumberItems.RemoveAll(delegate(PartNumber pn) { return string.Compare(pn.ConfigName, sConfigName, StringComparison.CurrentCultureIgnoreCase) == 0; });
        }

        public int Count
        {
            get { return PartNumberItems.Count; }
        }

        /// <summary>
        /// Null when nItem is out of range.
        /// </summary>
        public IPartNumber GetItem(int nItem)
        {
            if (nItem < 0 || nItem >= PartNumberItems.Count)
            {
                return null;
            }
            return PartNumberItems[nItem];
        }

        public IPartNumber GetPartNumber(string sPartNumber)
        {
            return PartNumberItems.Find(delegate(PartNumber pn) { return pn.PartNumberValue == sPartNumber; });
        }

        public IPartNumber GetPartNumberByConfigName(string sConfigName)
        {
            return PartNumberItems.Find(delegate(PartNumber pn) { return string.Compare(pn.ConfigName, sConfigName, StringComparison.CurrentCultureIgnoreCase) == 0; });
        }

        /// <summary>
        /// A configuration has one part number: use UpdateOnEdit to change it.
        /// </summary>
        public ErrorEnums Add(string sPartNumber, string sDescription, string sConfigName, string sGridValues)
        {
            if (string.IsNullOrEmpty(sPartNumber))
            {
                iErrorMessage = "The part number is empty";
                return ErrorEnums.eInvalidPartNumber;
            }
            if (GetPartNumberByConfigName(sConfigName) != null)
            {
                iErrorMessage = "Configuration '" + sConfigName + "' already has a part number";
                return ErrorEnums.eDuplicatePartNumber;
            }
            AddOrUpdatePartNumberRecord(sPartNumber, sDescription, sConfigName, sGridValues);
            Dirty = true;
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Finds the entry by its old part number and writes the new values into it; a new
        /// configuration name moves the entry to that configuration.
        /// </summary>
        public ErrorEnums UpdateOnEdit(string sOldPartNumber, string sPartNumber, string sDescription, string sConfigName, string sGridValues)
        {
            IPartNumber pn = GetPartNumber(sOldPartNumber);
            if (pn == null)
            {
                iErrorMessage = "Part number '" + sOldPartNumber + "' not found";
                return ErrorEnums.eFailedToFindPartNumber;
            }
            if (string.IsNullOrEmpty(sPartNumber))
            {
                iErrorMessage = "The part number is empty";
                return ErrorEnums.eInvalidPartNumber;
            }
            if (string.Compare(pn.ConfigName, sConfigName, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                RemoveByConfigName(pn.ConfigName);
            }
            AddOrUpdatePartNumberRecord(sPartNumber, sDescription, sConfigName, sGridValues);
            Dirty = true;
            return ErrorEnums.eOk;
        }

        public ErrorEnums UpdateGridValues(string sConfigName, string sGridValues)
        {
            IPartNumber pn = GetPartNumberByConfigName(sConfigName);
            if (pn == null)
            {
                iErrorMessage = "No part number for configuration '" + sConfigName + "'";
                return ErrorEnums.eFailedToFindPartNumber;
            }
            pn.GridValues = sGridValues;
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// The first entry whose grid values all equal those given, leaving out the length rule
        /// (lengthId), the comment (998) and the configuration name (999), which a length of
        /// its own changes.
        /// </summary>
        public IPartNumber GetPartNumberByGridValue(string gridValue, string lengthId)
        {
            GridValues gvSolve = new GridValues(gridValue);
            return PartNumberItems.Find(delegate(PartNumber pn)
            {
                if (string.IsNullOrEmpty(pn.GridValues))
                {
                    return false;
                }
                foreach (KeyValuePair<string, string> kvp in new GridValues(pn.GridValues))
                {
                    if (kvp.Key != lengthId && kvp.Key != "998" && kvp.Key != "999" && gvSolve.ItemValue(kvp.Key) != kvp.Value)
                    {
                        return false;
                    }
                }
                return true;
            });
        }

        public ErrorEnums Remove(string sPartNumber)
        {
            IPartNumber pn = GetPartNumber(sPartNumber);
            if (pn == null)
            {
                iErrorMessage = "Part number '" + sPartNumber + "' not found";
                return ErrorEnums.eFailedToFindPartNumber;
            }
            return RemoveByConfigName(pn.ConfigName);
        }

        public ErrorEnums RemoveByConfigName(string sConfigName)
        {
            DataRow dr = iFindRow(sConfigName);
            if (dr == null)
            {
                iErrorMessage = "No part number for configuration '" + sConfigName + "'";
                return ErrorEnums.eFailedToFindPartNumber;
            }
            dr.Table.Rows.Remove(dr);
            RemoveFromFromListByConfigName(sConfigName);
            Dirty = true;
            return ErrorEnums.eOk;
        }

        public string ErrorMessage
        {
            get { return iErrorMessage; }
        }
    }
}

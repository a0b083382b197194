/*
 * Holds one Hole Wizard hole design, tied to its type table, size table, optional thread data
 * table and screw clearance table, all taken from its HwStandard grandparent. Table names are
 * fixed at construction. The data tables load lazily into a list whose order sets the indexes used
 * by GetDataTableByIndex. Size rows are switched on or off and read back with SQL built for each
 * provider: SQLite gets 1 or 0 and OLE DB gets True or False. Save writes the enabled flag to the
 * type table and saves the loaded tables, and a smart fastener chosen in a selection tree is kept
 * with notifications for bound views.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace sldtoolboxdata
{
    public class HwHoleItem : HwBase
    {
        int iSwconstEnumValue;
        string iPartNumberID;
        string iOrderBy;
        HoleType iHoleType;
        bool iPopupOpen;

		string iScrewClearanceTableName;
        private List<HwDataTable> iDataTables;
        string iTypeTableName;
        string iSizeTableName;
        string iThreadDataTableName;
        string iStandardName;

        bool iHasHole;
        string iSmartFastenerPartNumberID;
        ToolboxFile iSmartFastenerFile;

        ToolboxDirectorySelection iToolboxDirectorySelection;

        /// <summary>
        /// The parent's own parent must be an HwStandard; otherwise hws is null and reading its
        /// name throws. Enabled is written to the field directly, so a new item does not start
        /// dirty and does not mark its ancestors as needing a save.
        /// </summary>
        public HwHoleItem(DbDatabase db, string sTypeTableName, HoleType eHoleType, string sSizeTableName,
            string sName, int nSwconstEnumValue, string sPartNumberID, string sOrderBy, bool bEnabled, HwType parent, bool hasHole)
            : base(db, parent)
        {
            this.Name = sName;
            this.iHoleType = eHoleType;
            this.iTypeTableName = sTypeTableName;
			this.iSizeTableName = sSizeTableName;
            iSwconstEnumValue = nSwconstEnumValue;
            iPartNumberID = sPartNumberID;

            HwStandard hws = parent.Parent as HwStandard;
            iStandardName = hws.Name;
            iOrderBy = sOrderBy;

            // Only counterbore, countersink, tapped and taper tapped holes get a thread table,
            // named by the standard's prefix followed by data_thrd. For other hole types the name
            // stays null, which leaves that table out of loading and out of the configurable
            // items.
            switch (eHoleType)
            {
                case HoleType.eCounterbore:
                case HoleType.eCountersink:
                case HoleType.eTappedHole:
                case HoleType.eTaperTappedHole:
                    {
                        this.iThreadDataTableName = hws.StandardPrefix + "data_thrd";
                        break;
                    }
            }

            this.iHasHole = hasHole;

            this.iEnabled = bEnabled;

            // Taken from the standard for every hole type; populateConfigurableItems adds it as an
            // item only for counterbore, countersink and straight holes that have a hole.
            this.iScrewClearanceTableName = hws.ScrewClearanceTable();

        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside the quoted SQL literal it is pasted into;
        /// for example 1/4' becomes 1/4''. A null value comes back unchanged.
        /// </summary>
        private static string iEscapeSqlText(string sValue)
        {
            return sValue == null ? sValue : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Sets the enabled flag on every size-table row whose size matches, and whose pitch also
        /// matches when pitchIn is not empty. pitchIn must not be null, so pass an empty string to
        /// match on size alone. For a thread table or the screw clearance table it returns false
        /// without touching the database; otherwise it returns the result of ExecuteSQL.
        /// </summary>
        public bool EnableSizeFromSizeTable(string sizeIn, string pitchIn, bool bFlagIn)
        {
			if (iSizeTableName.EndsWith("data_thrd", StringComparison.CurrentCultureIgnoreCase))
				return false;

			if ( iSizeTableName.EndsWith("DATA_HW_SCREWCLEARANCES", StringComparison.CurrentCultureIgnoreCase))
				return false;

            sizeIn = iEscapeSqlText(sizeIn);
            pitchIn = iEscapeSqlText(pitchIn);

            string sqlQuery;

            // SQLite stores the flag as 1 or 0, while the OLE DB statement embeds bool.ToString(),
            // that is True or False. Example: enabling size M6 with no pitch on SQLite runs update
            // [table] set [enabled]=1 where [size]='M6'.
            if (Database.IsSQLite)
            {
                if (bFlagIn)
                {
                    sqlQuery = "update [" + iSizeTableName + "] set [enabled]=1 where [size]='" + sizeIn + "'";
                    if (pitchIn.CompareTo(string.Empty) != 0)
                    {
                        sqlQuery = sqlQuery + "and [pitch]='" + pitchIn + "'";
                    }
                }
                else
                {
                    sqlQuery = "update [" + iSizeTableName + "] set [enabled]=0 where [size]='" + sizeIn + "'";
                    if (pitchIn.CompareTo(string.Empty) != 0)
                    {
                        sqlQuery = sqlQuery + "and [pitch]='" + pitchIn + "'";
                    }
                }
            }
            else
            {
                sqlQuery = "update [" + iSizeTableName + "] set [enabled]=" + bFlagIn.ToString() + " where [size]='" + sizeIn + "'";
                if (pitchIn.CompareTo(string.Empty) != 0)
                {
                    sqlQuery = sqlQuery + "and [pitch]='" + pitchIn + "'";
                }
            }

            string dbErrors=string.Empty;

			// The error text filled in by ExecuteSQL is dropped; the caller sees only the boolean.
			return this.Database.ExecuteSQL(sqlQuery, ref dbErrors);
        }

        /// <summary>
        /// Returns false for the excluded tables, when the query cannot be opened or when no such
        /// size is stored. In each case bIsEnabled is left unchanged.
        /// </summary>
        public bool GetEnableSizeFromSizeTable(string sizeIn, string pitchIn, ref bool bIsEnabled)
        {
            bool retVal=true;
			
			if ( iSizeTableName.EndsWith("data_thrd", StringComparison.CurrentCultureIgnoreCase))
				return false;

			if (iSizeTableName.EndsWith("DATA_HW_SCREWCLEARANCES", StringComparison.CurrentCultureIgnoreCase))
				return false;

            sizeIn = iEscapeSqlText(sizeIn);
            pitchIn = iEscapeSqlText(pitchIn);

            // Only the first row returned is read, so when several rows match, the flags of the
            // other rows are not looked at.
            string sqlQuery = "Select [enabled] from [" + iSizeTableName + "] where [size]='" + sizeIn + "'";
            if (pitchIn.CompareTo(string.Empty) != 0)
            {
                sqlQuery = sqlQuery + "and [pitch]='" + pitchIn + "'";
            }

            string dbErrors = string.Empty;

            using (DbRecordset recordset = new DbRecordset(this.Database))
            {
                if (recordset != null && recordset.Open(sqlQuery) && !recordset.IsEOF())
                {
                    bIsEnabled = recordset.GetFieldValueBool("Enabled");
                }
                else
                {
                    retVal=false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Items are added in this order: sizes, then thread data if present, then clearances.
        /// Clearances are added only for counterbore, countersink or straight holes that have a
        /// hole and a clearance table that loads. Only the first call adds them.
        /// </summary>
        public void populateConfigurableItems(toolboxResouceManager toolboxResource)
        {
            // The getter runs InitConfigurableItems while the list is null. That only loads the
            // data tables and adds nothing, so the first call goes on, and once any item has been
            // added, later calls return here.
            if (ConfigurableItems != null)
                return;
            iLoadDataTables();

            // Both labels are translated before use; the clearance label is fetched even when no
            // clearance item is added.
            string translatedString = toolboxResource.ApiStringTranslator.TranslateString("Sizes");
			this.AddConfigurableItem(new CfgItemHoleWizDataTable(this, iSizeTableName, translatedString));

            translatedString = toolboxResource.ApiStringTranslator.TranslateString("Thread Data");
            string translatedString2 = toolboxResource.ApiStringTranslator.TranslateString("Screw Clearances");

			//Counterbore, countersink and tapped hole types have a thread data table.
			if (!string.IsNullOrEmpty(iThreadDataTableName)) {
				AddConfigurableItem(new CfgItemHoleWizDataTable(this, iThreadDataTableName, translatedString));
			}

            if (iHasHole)
            {
                if(this.iHoleType == HoleType.eCounterbore || this.iHoleType == HoleType.eCountersink || this.iHoleType == HoleType.eStraightHole)
                {
                    // The clearance item is kept only when its DataTable is not null.
                    CfgItemHoleWizDataTable ccItem = new CfgItemHoleWizDataTable(this, iScrewClearanceTableName, translatedString2);
                    if (ccItem.DataTable != null)
                    {
                        AddConfigurableItem(ccItem);
                    }
                }
            }
        }

        /// <summary>
        /// Only loads the data tables; the items themselves are added by populateConfigurableItems.
        /// </summary>
        public override void InitConfigurableItems()
        {
            iLoadDataTables();
        }

        public override bool Save()
        {
            // Nothing is written unless the item is dirty; a clean item goes straight to the base
            // save, which clears NeedsSave.
            if (IsDirty)
            {
                string dbErrors = string.Empty;

                if (Database.IsSQLite)
                {
                    string enabledStr = string.Empty;
                    if ((bool)Enabled == true)
                        enabledStr = "1";
                    else
                        enabledStr = "0";

                    // A failed update returns false at once and leaves the item dirty, with its
                    // data tables and children not saved, so the next Save tries again.
                    if (!this.Database.ExecuteSQL("update [" + iTypeTableName + "] set [enabled]=" + enabledStr + " where [title]='" + Name.Replace("'", "''") + "'", ref dbErrors))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!this.Database.ExecuteSQL("update [" + iTypeTableName + "] set [enabled]=" + Enabled.ToString() + " where [title]='" + Name.Replace("'", "''") + "'", ref dbErrors))
                    {
                        return false;
                    }
                }

                // Data tables are saved only after the type row is updated, and their own results
                // are not checked.
                if (iDataTables != null)
                {
                    foreach (HwDataTable dataTable in iDataTables)
                    {
                        dataTable.Save();
                    }
                }

                // This also clears NeedsSave on this node; ancestors keep theirs until their own
                // Save runs.
                IsDirty = false;
            }

            return base.Save();
        }

        /// <summary>
        /// Builds the list once and in a fixed order: the size table with the item's OrderBy value,
        /// then the thread table with thd_dia, then the clearance table with SIZE. That order fixes
        /// the indexes: a counterbore with all three has size 0, thread 1 and clearance 2, and a
        /// straight hole without a thread table has size 0 and clearance 1.
        /// </summary>
        private void iLoadDataTables()
        {
            if (iDataTables == null)
            {
                iDataTables = new List<HwDataTable>();
                iDataTables.Add(new HwDataTable(iSizeTableName, iOrderBy, Database));
                if (!String.IsNullOrEmpty(iThreadDataTableName))
                {
                    iDataTables.Add(new HwDataTable(iThreadDataTableName, "thd_dia", Database));
                }
                if (!String.IsNullOrEmpty(iScrewClearanceTableName))
                {
                    iDataTables.Add(new HwDataTable(iScrewClearanceTableName, "SIZE", Database));
                }
            }
        }

        /// <summary>
        /// Returns the first loaded table whose name matches, ignoring case. It returns null before
        /// loading or when no name matches.
        /// </summary>
        public DataTable GetDataTable(string sDataTableName)
        {
            if (iDataTables != null)
            {
                HwDataTable dt = iDataTables.Find(delegate(HwDataTable dataTable)
                {
                    return dataTable.TableName.Equals(sDataTableName, StringComparison.CurrentCultureIgnoreCase);
                });
                if (dt != null)
                {
                    return dt.DataTable;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the DataTable of the matching entry; an unknown name, or a list not yet loaded,
        /// is ignored without notice.
        /// </summary>
        public void SetDataTable(string sDataTableName, DataTable dtIn)
        {
            if (iDataTables != null)
            {
                HwDataTable dt = iDataTables.Find(delegate(HwDataTable dataTable)
                {
                    return dataTable.TableName.Equals(sDataTableName, StringComparison.CurrentCultureIgnoreCase);
                });

                if (dt != null)
                {
                    dt.DataTable = dtIn;
                }
            }
        }

        /// <summary>
        /// Returns null before loading. After loading, index must lie between 0 and the count minus
        /// one, or the List indexer throws.
        /// </summary>
        public DataTable GetDataTableByIndex(int index)
        {
            if (iDataTables != null)
            {
                HwDataTable dataTable = iDataTables[index];
                if (dataTable != null)
                {
                    return dataTable.DataTable;
                }
            }
            return null;
        }

        public int GetDataTableCount()
        {
            if (iDataTables != null)
            {
                return iDataTables.Count;
            }
            return 0;
        }

		public string SizeTableName {
			get {
				return iSizeTableName;
			}
		}
        public string OrderBy
        {
            get
            {
                return iOrderBy;
            }
        }
        public string ThreadDataTableName
        {
            get
            {
                return iThreadDataTableName;
            }
        }
        public HoleType HoleType
        {
            get
            {
                return iHoleType;
            }
        }
        public bool PopupOpen
        {
            get
            {
                return iPopupOpen;
            }
            // Raises the event on every assignment, even when the value does not change.
            set
            {
                iPopupOpen = value;
                OnPropertyChanged("PopupOpen");
            }
        }

        public string SmartFastenerFilename
        {
            get
            {
                // Reads Not found until a fastener is chosen. Otherwise it puts the title of each
                // enclosing ToolboxDirectory in front of the file name and stops at the first
                // parent that is not one. Example: short name bolt in Bolts inside Metric gives
                // Metric\Bolts\bolt.
                string sFilename = "Not found";

                if (SmartFastenerFile != null)
                {
                    sFilename = SmartFastenerFile.ShortFilename;
                    ToolboxDirectory tbDir;
                    tbDir = SmartFastenerFile.Parent as ToolboxDirectory;
                    while (tbDir != null)
                    {
                        sFilename = tbDir.Title + "\\" + sFilename;
                        tbDir = tbDir.Parent as ToolboxDirectory;
                    }
                }

                return sFilename;
            }
        }

        public string SmartFastenerTitle
        {
            get
            {
                string sFilename = "Not found";

                if (SmartFastenerFile != null)
                {
                    sFilename = SmartFastenerFile.Title;
                }

                return sFilename;
            }
        }

        private ToolboxFile SmartFastenerFile
        {
            get
            {
                return iSmartFastenerFile;
            }
        }

        void iToolboxDirectorySelection_OnSmartFastenerChanged(ToolboxFile SmartFastenerSelected)
        {
			// The popup closes on any selection. The stored fastener changes only when the part
			// number differs, so choosing the same one again does not make the item dirty. Setting
			// IsDirty also flags NeedsSave on every ancestor.
			PopupOpen = false;
            if (iSmartFastenerPartNumberID != SmartFastenerSelected.PartNumberID)
            {
                iSmartFastenerPartNumberID = SmartFastenerSelected.PartNumberID;
                iSmartFastenerFile = SmartFastenerSelected as ToolboxFile;
                OnPropertyChanged("SmartFastenerFilename");
                OnPropertyChanged("SmartFastenerTitle");
                IsDirty = true;
            }
        }

    }
}

/*
 * Represents one hole-wizard standard built from a standards record, holding its table prefix and
 * table IDs. It has a child HwType for each hole type that has rows in its category tables. The
 * constructor reads the standard's type table for category table names, then hands those names to
 * each HwType to load its hole items. Save writes back only the Enabled flag before passing on to
 * the base class.
 */
#region
using System;
using System.Collections.Generic;
using Microsoft.Win32;
#endregion

namespace sldtoolboxdata
{
	public class HwStandard : HwBase
	{
		string iStandardPrefix;
		string iTypeID;
		string iCategoryID;
		string iSmartFastenerComponentTable;
		string iScrewClearanceTable;

	#region contructors
		public HwStandard(DbDatabase db, RsStandards rs, HwStandards parent) : base(db, parent)
		{
			Name = rs.Name;
			iEnabled = rs.Enabled;
			Protected = rs.Protected;
			iStandardPrefix = rs.TableNamePrefix;
			iTypeID = rs.TypeID;
			iCategoryID = rs.CategoryID;
			iSmartFastenerComponentTable = rs.SmartFastenerComponentTables;
			iScrewClearanceTable = StringUtil.MakeUpper(rs.ScrewClearancesTable);

			string qry;
            // Each distinct CategoryID of a holed type row is used as the name of a table that
            // lists hole entries.
            qry = "Select * from [" + rs.TypeID + "] where [HasHoles]=true order by [CategoryID]";
            List<string> tableNames = new List<string>();
			using (RsTypes rsTypes = new RsTypes(Database, qry, true))
			{
				while (rsTypes.IsEOF() == false)
				{
					if (!tableNames.Contains(rsTypes.CategoryID))
						tableNames.Add(rsTypes.CategoryID);
					rsTypes.MoveNext();
				}
			}
			if (tableNames.Count > 0)
			{
				// A HwType child is added only for hole types with at least one matching row, so a
				// standard can have fewer children than the enum has values.
				foreach (HoleType eType in Enum.GetValues(typeof(HoleType)))
				{
					iLoadType(eType, tableNames);
				}
			}

		}
		#endregion

		public override void InitConfigurableItems()
		{
		}

		public override bool IsStandard
		{
			get
			{
				return true;
			}
		}
		public string StandardPrefix { get { return iStandardPrefix; } }
		public string TypeID { get { return iTypeID; } }
		public string CategoryID { get { return iCategoryID; } }
		public string SmartFastenerComponentTable { get { return iSmartFastenerComponentTable; } }
		internal int FastenerCount
		{
			get
			{
				// Sums the items under each type child; for example, types holding 3 and 5 items
				// give 8.
				int iCount = 0;
				foreach (HwType hwType in Children)
				{
					iCount += hwType.Children.Count;
				}
				return iCount;
			}
		}

		public override bool Save()
		{
			if (IsDirty == true)
			{
				string sErrMsg = "";
				// Doubling apostrophes keeps a name that contains one inside the quoted SQL
				// literal; a null name stays null.
				string sName = Name == null ? Name : Name.Replace("'", "''");
				if (Database.IsSQLite)
				{
                    // SQLite gets the flag as 1 or 0, while the OLE DB branch puts the bool's own
                    // text, True or False, into the statement.
                    string sEnabled = string.Empty;
					if (Enabled)
						sEnabled = "1";
					else
						sEnabled = "0";
					if (!Database.ExecuteSQL("update [standards] set [enabled]=" + sEnabled + " where [Name]='" + sName + "'", ref sErrMsg))
						return false;
				}
				else if (!Database.ExecuteSQL("update [standards] set [enabled]=" + Enabled + " where [Name]='" + sName + "'", ref sErrMsg))
				{
					return false;
				}

				// The flag is cleared only after the update succeeded. A failed write returns
				// false and leaves the standard dirty.
				IsDirty = false;
			}
			return base.Save();
		}
		public string ScrewClearanceTable()
		{
			return iScrewClearanceTable;
		}

		private bool iHasType(HoleType eType, List<string> sTableNames)
		{
			string qry;
			foreach (string sTableName in sTableNames)
			{
				// Returns true on the first table that has a row whose ValidHoleTypes equals the
				// enum's integer value.
				qry = "Select * from [" + sTableName + "] where [ValidHoleTypes]=" + (int)eType;
				using (RsType rs = new RsType(Database, qry, true))
				{
					if (rs.IsEOF() == false)
						return true;
				}
			}
			return false;
		}
		private void iLoadType(HoleType eType, List<string> sTableNames)
		{
			if (iHasType(eType, sTableNames))
			{
				Children.Add(new HwType(Database, eType, sTableNames, this));
			}
		}
	}
}

/*
 * Groups a standard's hole items of one hole type, with a display name taken from the type. The
 * constructor reads each category table for rows of that type and adds one HwHoleItem per row. The
 * type is enabled when at least one of its items is.
 */
using sldtoolboxdata;
using System.Collections.Generic;
using System.Data;

namespace sldtoolboxdata
{
	public class HwType : HwBase
	{
		HoleType iHoleType;

		public HwType(DbDatabase db, HoleType eType, List<string> sTableNames, HwStandard parent)
			: base(db, parent)
		{
			iHoleType = eType;
			// Enum values without a case leave Name unset here.
			switch (eType)
			{
				case HoleType.eCounterbore:
					Name = "Counterbore Holes";
					break;
				case HoleType.eCountersink:
					Name = "Countersink Holes";
					break;
				case HoleType.eStraightHole:
					Name = "Straight Holes";
					break;
				case HoleType.eTappedHole:
					Name = "Tapped Holes";
					break;
				case HoleType.eTaperTappedHole:
					Name = "Taper Thread Holes";
					break;
				default:
					break;
			}
			string qry;
			string sPrefix = ((HwStandard)this.Parent).StandardPrefix;
			string sModifiedTableName;
			bool bOneEnabled = false;
			foreach (string sTableName in sTableNames)
			{
				qry = "Select * from [" + sTableName + "] where [ValidHoleTypes]=" + (int)eType;
				using (RsType rs = new RsType(Database, qry, true))
				{
					while (rs.IsEOF() == false)
					{
						//ripping off the first letter of the table
						sModifiedTableName = sPrefix + rs.DataTable.Substring(1, rs.DataTable.Length - 1);
						Children.Add(new HwHoleItem(db, sTableName, eType, sModifiedTableName, rs.Title, rs.SWConst_Enum_Value, rs.PartNumberID, rs.DataTableSortField, rs.Enabled, this, rs.HasHoles));
						if (rs.Enabled)
							bOneEnabled = true;
						rs.MoveNext();
					}
				}
			}
			// A type with no rows, or with none enabled, ends up disabled.
			iEnabled = bOneEnabled;
		}

		public string SmartFastener
		{
			get { return "testing 1 2 3"; }
		}

		public override string ToString()
		{
			return Name;
		}

		public override void InitConfigurableItems()
		{
		}

		public HoleType HoleType
		{
			get { return iHoleType; }
		}
	}
}

/*
 * Holds the list of hole-wizard standards under the top node and adds or removes them. The
 * constructor loads every standards row with holes, in OrderId then name order. CopyStandard and
 * DeleteStandard pass the database and file work to StandardCreator, then bring the in-memory
 * Children list in line with the result.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace sldtoolboxdata
{
	public class HwStandards : HwBase
	{
		public HwStandards(DbDatabase db, HwTopNode parent) : base(db, parent)
		{
			Name = "Hole Wizard Standards";
			string qry = "Select * from standards where [hasholes]=true order by [OrderId], [name]";
			using (RsStandards rs = new RsStandards(Database, qry, true))
			{
				while (rs.IsEOF() == false)
				{
					Children.Add(new HwStandard(Database, rs, this));
					rs.MoveNext();
				}
			}
		}

		public override void InitConfigurableItems()
		{
		}

		public string GetNewStandardPrefix()
		{
			// Tries USER0_, USER1_ and so on, returning the first that no existing prefix begins
			// with. With prefixes USER0_AI and USER1_USER0_AI present, USER0_ and USER1_ are taken
			// and USER2_ is returned. Every child is cast to HwStandard, so the list must hold
			// only standards.
			int iVersion = 0;
			string sPrefix = "USER" + iVersion.ToString() + "_";
			bool bfound = true;
			while (bfound)
			{
				bfound = false;
				sPrefix = "USER" + iVersion.ToString() + "_";
				foreach (HwBase hwStandard in Children)
				{
					if (((HwStandard)hwStandard).StandardPrefix.StartsWith(sPrefix))
					{
						bfound = true;
						iVersion++;
						break;
					}
				}
			}
			return sPrefix;
		}

		internal void RefreshProperty(string p)
		{
			OnPropertyChanged(p);
		}

		public bool CopyStandard(HwStandard stdToCopy, string sNewStandardName)
		{
			try
			{
				foreach (HwStandard item in Children)
				{
					// Names that differ only in case count as duplicates.
					if (sNewStandardName.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase))
						return false;
				}
				// The name becomes a folder under the toolbox folder when parts are deleted, so
				// characters that are invalid in file names, and a trailing dot, are refused.
				if (sNewStandardName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || sNewStandardName.EndsWith("."))
				{
					return false;
				}
				StandardCreator oCopyMaker = new StandardCreator(this);
				string err = string.Empty;
                if (!oCopyMaker.CopyStandard(stdToCopy, sNewStandardName, ref err))
					return false;
				// The copy joins the loaded tree, so it is found by its name without a reload.
				using (RsStandards rs = new RsStandards(Database, "Select * from standards where [hasholes]=true order by [OrderId], [name]", true))
				{
					while (rs.IsEOF() == false)
					{
						// A copy whose row has HasHoles false is written, but this query filters
						// it out, so it is not added.
						if (rs.Name == sNewStandardName)
							Children.Add(new HwStandard(Database, rs, this));
						rs.MoveNext();
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
        }

        public bool DeleteStandard(HwStandard stdToDelete, bool bDeleteParts)
        {
            bool bDeleted = false;
            try
            {
                StandardCreator oCopyMaker = new StandardCreator(this);
                string err = string.Empty;
                if (oCopyMaker.DeleteStandard(stdToDelete, bDeleteParts, ref err))
                    bDeleted = true;

                // Only a standard deleted from the database leaves the tree.
                if (bDeleted)
                    this.Children.Remove(stdToDelete);
            }
            catch (Exception)
            {
                // An exception raised after StandardCreator succeeded still reports the database
                // deletion as done.
                return bDeleted;
            }
            return bDeleted;
        }

	}
}

/*
 * Root of the hole-wizard tree, holding one HwStandards child and raising OnDataChanged whenever
 * NeedsSave is set.
 */
using System.Windows;
using System.Data.OleDb;

namespace sldtoolboxdata
{
	public class HwTopNode : HwBase
	{
		public delegate void HoleWizardDataChanged();
		public event HoleWizardDataChanged OnDataChanged;

		public HwTopNode(DbDatabase db)
			: base(db, null)
		{

			Children.Add(new HwStandards(db, this));
		}

		public override void InitConfigurableItems()
		{
		}

		public override bool NeedsSave
		{
			get
			{
				return base.NeedsSave;
			}
			set
			{
				// The event fires on every set, even when the value does not change.
				base.NeedsSave = value;
				if (OnDataChanged != null)
					OnDataChanged();
			}
		}
	}
}

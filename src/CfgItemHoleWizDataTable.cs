using System;
using System.Data;

namespace sldtoolboxdata
{
    /// <summary>
    /// One data table of a hole-wizard item (sizes, thread data or screw clearances) as the
    /// configuration shows it, under its caption. The table is the item's own, read through the
    /// item on each access, so a table the item replaces or saves is the one shown.
    /// </summary>
    [Serializable]
    public class CfgItemHoleWizDataTable : ConfigurableItemBase
    {
        [NonSerialized]
        private HwHoleItem iHwItem;
        private string iTableName;

        public CfgItemHoleWizDataTable(HwHoleItem hwItem, string sTable, string sCaption)
            : base(sCaption, false)
        {
            iHwItem = hwItem;
            iTableName = sTable;
        }

        /// <summary>
        /// Null when the item has no loaded table of that name.
        /// </summary>
        public DataTable DataTable
        {
            get { return iHwItem.GetDataTable(iTableName); }
        }

        public override bool Test()
        {
            return DataTable != null;
        }
    }
}

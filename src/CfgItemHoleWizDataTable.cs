using System;

namespace sldtoolboxdata
{
    public class CfgItemHoleWizDataTable : ConfigurableItemBase
    {
        public CfgItemHoleWizDataTable(HwHoleItem hwItem, string sTable, string sCaption) { throw new NotImplementedException(); }
        public System.Data.DataTable DataTable { get { throw new NotImplementedException(); } }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

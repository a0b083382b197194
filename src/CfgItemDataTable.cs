using System;

namespace sldtoolboxdata
{
    public class CfgItemDataTable : ConfigurableItemBase
    {
        public delegate void DataTableItemChangeHandler();
        public event DataTableItemChangeHandler OnDataTableChanged;
        public CfgItemDataTable(string sName, ToolboxFile tbFile, string sTableName, DataTableType_e eType, string sOrderBy) { throw new NotImplementedException(); }
        public System.Data.DataTable DataTable { get { throw new NotImplementedException(); } }
        public DataTableType_e DataTableType { get { throw new NotImplementedException(); } }
        public ConfigureDataSetRelation DataViewRelation { set { throw new NotImplementedException(); } }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

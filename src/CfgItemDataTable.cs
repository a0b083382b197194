using System;
using System.Data;

namespace sldtoolboxdata
{
    /// <summary>
    /// One data table of a file's dataset as the configuration shows it (sizes, lengths, thread
    /// data...). The table is the file's own, so a change to a row (for example its enabled
    /// column) raises OnDataTableChanged, which marks the file's dataset dirty for Save.
    /// </summary>
    public class CfgItemDataTable : ConfigurableItemBase
    {
        public delegate void DataTableItemChangeHandler();
        public event DataTableItemChangeHandler OnDataTableChanged;

        private DataTable iDataTable;
        private DataTableType_e iDataTableType;
        private ConfigureDataSetRelation iDataViewRelation;

        public CfgItemDataTable(string sName, ToolboxFile tbFile, string sTableName, DataTableType_e eType, string sOrderBy)
            : base(sName, false)
        {
            iDataTableType = eType;
            iDataTable = tbFile.ItemDataSet.Tables[sTableName];
            if (iDataTable != null)
            {
                iDataTable.ColumnChanged += new DataColumnChangeEventHandler(iDataTableColumnChanged);
            }
        }

        private void iDataTableColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (OnDataTableChanged != null)
            {
                OnDataTableChanged();
            }
            OnPropertyChanged("DataTable");
        }

        public DataTable DataTable
        {
            get { return iDataTable; }
        }

        public DataTableType_e DataTableType
        {
            get { return iDataTableType; }
        }

        /// <summary>
        /// A length table is seen through its master table's size column.
        /// </summary>
        public ConfigureDataSetRelation DataViewRelation
        {
            set { iDataViewRelation = value; }
        }

        public override bool Test()
        {
            return iDataTable != null;
        }
    }
}

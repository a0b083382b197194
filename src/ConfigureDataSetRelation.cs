using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// Relates a child data table to its parent table through a key column, for example a length
    /// table to its master table through "size".
    /// </summary>
    public class ConfigureDataSetRelation
    {
        private string iParentTable;
        private string iKeyColumn;

        public ConfigureDataSetRelation(string sParentTable, string sKeyColumn)
        {
            iParentTable = sParentTable;
            iKeyColumn = sKeyColumn;
        }
    }
}

using System;

namespace sldtoolboxdata
{
    public class ConfigureDataSetRelation
    {
        public ConfigureDataSetRelation(string sParentTable, string sKeyColumn) { throw new NotImplementedException(); }
    }
}

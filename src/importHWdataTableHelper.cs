using System;
using sldtoolboxdata;

namespace sldtoolboxconfigureaddin
{
    public class importHWdataTableHelper
    {
        public importHWdataTableHelper(HwHoleItem hwItem, string sPath, toolboxResouceManager resources, PDMWEToolBoxUtils pdmUtils, bool bXlsxErrorFile, bool bReplace) { throw new NotImplementedException(); }
        public ErrorEnums importDataTables() { throw new NotImplementedException(); }
    }
}

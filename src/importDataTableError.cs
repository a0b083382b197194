using System;

namespace sldtoolboxconfigureaddin
{
    public class importDataTableError
    {
        public void AddError(string sText, string sExpected, string sActual, string sSheetPos) { throw new NotImplementedException(); }
    }
}

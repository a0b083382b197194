using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// Where a column of a given type stands in the solver's solve table.
    /// </summary>
    [ComVisible(false)]
    public class ColumnData
    {
        public ColumnType iColumnType;
        public int iColumnNumber;
    }
}

using System;
using System.Data;

namespace sldtoolboxdata
{
    /// <summary>
    /// One row of an icon list's data table: the text the rule shows for it and the row's enabled
    /// column.
    /// </summary>
    public class GraphicDatasetItem
    {
        private string iDisplayText;
        private DataRow iDataRow;

        public GraphicDatasetItem(string sDisplayText, DataRow dataRow)
        {
            iDisplayText = sDisplayText;
            iDataRow = dataRow;
        }

        public string DisplayText
        {
            get { return iDisplayText; }
        }

        public bool Enabled
        {
            get { return (bool)iDataRow["enabled"]; }
            set { iDataRow["enabled"] = value; }
        }
    }
}

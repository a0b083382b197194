using System;
using System.Collections.Generic;
using System.Data;

namespace sldtoolboxdata
{
    /// <summary>
    /// An icon list rule (thread display, head type...) as the configuration shows it: one item a
    /// row of the rule's data table, named as the rule's value list shows the row. The rows are
    /// those of the table item, so enabling an item raises its OnDataTableChanged.
    /// </summary>
    public class CfgItemGraphicDataset : ConfigurableItemBase
    {
        private List<GraphicDatasetItem> iItems = new List<GraphicDatasetItem>();

        public CfgItemGraphicDataset(ToolboxFile tbFile, RuleDef rd, bool bReadOnly, CfgItemDataTable dataTable)
            : base(rd.Name, bReadOnly)
        {
            DataTable dt = dataTable.DataTable;
            // A table without an enabled column has nothing to configure.
            if (dt == null || !dt.Columns.Contains("enabled"))
            {
                return;
            }
            foreach (DataRow row in dt.Rows)
            {
                iItems.Add(new GraphicDatasetItem(iDisplayText(rd.DisplayValueDefinitions, row), row));
            }
        }

        // the row's text by the rule's value list: its field segments read from the row, its text
        // segments as they are
        private static string iDisplayText(DisplayValueDefinition dvd, DataRow row)
        {
            string sText = "";
            if (dvd == null)
            {
                return sText;
            }
            foreach (DisplayValueSegment segment in dvd)
            {
                switch (segment.ItemType)
                {
                    case ValueSegmentType.FieldValue:
                        // a leading "~" only asks for a new line
                        string sField = segment.ItemValue.TrimStart('~');
                        if (row.Table.Columns.Contains(sField))
                        {
                            sText += row[sField].ToString();
                        }
                        break;
                    case ValueSegmentType.StringSegment:
                    case ValueSegmentType.MultiLineStringSegment:
                        sText += segment.ItemValue;
                        break;
                }
            }
            return sText;
        }

        public List<GraphicDatasetItem> Items
        {
            get { return iItems; }
        }

        public override bool Test()
        {
            return true;
        }
    }
}

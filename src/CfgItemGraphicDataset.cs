using System;

namespace sldtoolboxdata
{
    public class CfgItemGraphicDataset : ConfigurableItemBase
    {
        public CfgItemGraphicDataset(ToolboxFile tbFile, RuleDef rd, bool b, CfgItemDataTable dataTable) { throw new NotImplementedException(); }
        public System.Collections.Generic.List<GraphicDatasetItem> Items { get { throw new NotImplementedException(); } }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

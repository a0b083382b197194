using System;

namespace sldtoolboxdata
{
    public class CfgItemDirectoryProperties : ConfigurableItemBase
    {
        public CfgItemDirectoryProperties(ToolboxDirectory tib) { throw new NotImplementedException(); }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

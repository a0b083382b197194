using System;

namespace sldtoolboxdata
{
    public class CfgItemFastenerProperties : ConfigurableItemBase
    {
        public CfgItemFastenerProperties(ToolboxFile tib) { throw new NotImplementedException(); }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

using System;

namespace sldtoolboxdata
{
    public class CfgItemDescription : ConfigurableItemBase
    {
        public CfgItemDescription(ToolboxItemBase tib) { throw new NotImplementedException(); }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

using System;

namespace sldtoolboxdata
{
    public class CfgItemPartNumber : ConfigurableItemBase
    {
        public CfgItemPartNumber(ToolboxItemBase tib) { throw new NotImplementedException(); }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

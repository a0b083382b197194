using System;

namespace sldtoolboxdata
{
    public class CfgItemComment : ConfigurableItemBase
    {
        public CfgItemComment(ToolboxItemBase tib) { throw new NotImplementedException(); }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// The properties page of a file (title, part number id, enabled), as the configuration lists it.
    /// </summary>
    public class CfgItemFastenerProperties : ConfigurableItemBase
    {
        public CfgItemFastenerProperties(ToolboxFile tib)
            : base("Properties")
        {
        }

        public override bool Test()
        {
            return true;
        }
    }
}

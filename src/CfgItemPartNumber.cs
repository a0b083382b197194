using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// The part number expression of a file or a folder, as the configuration lists it.
    /// </summary>
    public class CfgItemPartNumber : ConfigurableItemBase
    {
        public CfgItemPartNumber(ToolboxItemBase tib)
            : base("Part Number")
        {
        }

        public override bool Test()
        {
            return true;
        }
    }
}

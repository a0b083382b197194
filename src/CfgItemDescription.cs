using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// The description expression of a file or a folder, as the configuration lists it.
    /// </summary>
    public class CfgItemDescription : ConfigurableItemBase
    {
        public CfgItemDescription(ToolboxItemBase tib)
            : base("Description")
        {
        }

        public override bool Test()
        {
            return true;
        }
    }
}

using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// The comment expression of a file or a folder, as the configuration lists it.
    /// </summary>
    public class CfgItemComment : ConfigurableItemBase
    {
        public CfgItemComment(ToolboxItemBase tib)
            : base("Comment")
        {
        }

        public override bool Test()
        {
            return true;
        }
    }
}

using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// The properties page of a folder, as the configuration lists it.
    /// </summary>
    public class CfgItemDirectoryProperties : ConfigurableItemBase
    {
        public CfgItemDirectoryProperties(ToolboxDirectory tib)
            : base("Properties")
        {
        }

        public override bool Test()
        {
            return true;
        }
    }
}

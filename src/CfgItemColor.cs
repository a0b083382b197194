using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// The colour of a file or a folder as the configuration shows it. Its owner listens to
    /// ColorChanged to mark itself dirty.
    /// </summary>
    public class CfgItemColor : ConfigurableItemBase
    {
        public delegate void ColorChangedHandler();
        public event ColorChangedHandler ColorChanged;

        public CfgItemColor(ToolboxItemBase tib)
            : base("Color", false)
        {
        }

        public override bool Test()
        {
            return true;
        }
    }
}

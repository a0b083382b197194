using System;

namespace sldtoolboxdata
{
    public class CfgItemColor : ConfigurableItemBase
    {
        public delegate void ColorChangedHandler();
        public event ColorChangedHandler ColorChanged;
        public CfgItemColor(ToolboxItemBase tib) { throw new NotImplementedException(); }

        public override bool Test() { throw new NotImplementedException(); }
    }
}

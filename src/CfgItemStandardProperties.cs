using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// One standard property (description, part number or comment) of a folder or a file, as the
    /// configuration shows it: its user expression, whether it is enabled, and whether a file
    /// retains its own value. CfgStandardPropforTBDir and CfgStandardPropforTBfile say how.
    /// </summary>
    [Serializable]
    public abstract class CfgItemStandardProperties : ConfigurableItemBase
    {
        public CfgItemStandardProperties(ToolboxItemBase tib)
        {
        }

        public override bool Test()
        {
            return true;
        }

        public abstract void SetCfgItemStandardProperties(ToolboxItemBase tib, StandardPropertyType stdprt);
        public abstract bool HasACfgTriStateDisabledChild();
        public abstract bool HasCfgTriStateEnabled { get; }
        public abstract bool HasSameUserDescExpression { get; }
        public abstract string CfgUserValueList { get; set; }
        public abstract void RefreshCfgTriStateEnabled();
        public abstract void RefreshCfgUserExpression();
        public abstract void UpdateDirExpr();
        public abstract void DisableUpdateDirExpr();
    }
}

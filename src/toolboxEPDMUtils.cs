using System.Runtime.InteropServices;
using sldtoolboxdata;

namespace sldtoolboxconfigureaddin
{
    /// <summary>
    /// PDM checks shared by the configuration code.
    /// </summary>
    [ComVisible(false)]
    public static class toolboxEPDMUtils
    {
        /// <summary>
        /// True when there is a PDM helper and it is signed into its vault.
        /// </summary>
        public static bool IsValid(PDMWEToolBoxUtils pdmUtils)
        {
            return pdmUtils != null && pdmUtils.IsValid();
        }
    }
}

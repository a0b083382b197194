using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// Creates the PDM helper for a toolbox folder.
    /// </summary>
    [ComVisible(false)]
    public static class PDMWEInit
    {
        /// <summary>
        /// Returns the helper when the folder lies in a vault that can be signed into; else null,
        /// with err set to why (eOk when the folder is simply in no vault).
        /// </summary>
        public static PDMWEToolBoxUtils InitToPDMWE(string sFolder, ref ErrorEnums err)
        {
            PDMWEToolBoxUtils utils = new PDMWEToolBoxUtils(string.IsNullOrEmpty(sFolder) ? sFolder : StringUtil.RemoveSequentialSlashes(sFolder + "\\"));
            if (utils.IsValid())
            {
                return utils;
            }
            err = utils.EnumInValidError;
            return null;
        }
    }
}

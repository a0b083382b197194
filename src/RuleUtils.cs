using System;
using System.Windows;


namespace sldtoolboxdata
{
    /// <summary>
    /// This class provides a set of static items that are used by the
    /// Toolbox Data module and its classes to convert strings from 
    /// the toolbox into various types of values that are more convenient
    /// to work with, e.g. RuleDisplayTypeEnum.
    /// </summary>
    static class RuleUtils
    {
        /// <summary>
        /// method to translate a string into a rule display type enum.
        /// </summary>
        /// <param name="sItem">The string to convert.
        /// Supported string values (not case-sensitive) are:
        /// STRING_EDIT_COMBO (aka STRING_COMBO),
        /// NUMERIC_EDIT_COMBO (aka NUMERIC_COMBO),
        /// HIDDEN,
        /// EDIT,
        /// DISABLED (aka DISABLED_GREYED),
        /// $IF$</param>
        /// <returns>
        /// A value of RuleDisplayTypeEnum that matches the sitem string,
        /// else RuleDisplayTypeEnum.ERROR</returns>
        public static RuleDisplayTypeEnum GetRuleDisplayType(string sItem)
        {
            // Matching ignores case. Any text not listed that contains "$if$" is Conditional, and
            // a null sItem throws.
            string sTemp = sItem.ToLowerInvariant();

            switch (sTemp)
            {
                case "string_edit_combo":
                case "string_combo":
                    return RuleDisplayTypeEnum.StringCombo;
                case "numeric_edit_combo":
                case "numeric_combo":
                    return RuleDisplayTypeEnum.NumericCombo;
                case "hidden":
                    return RuleDisplayTypeEnum.Hidden;
                case "edit":
                    return RuleDisplayTypeEnum.Edit;
                case "disabled":
                case "disabled_greyed":
                    return RuleDisplayTypeEnum.Disabled;
                default:
                    if (sTemp.Contains("$if$"))
                        return RuleDisplayTypeEnum.Conditional;

                    return RuleDisplayTypeEnum.Error;
            }
        }
        /// <summary>
        /// determines the configure type of a toolbox rule, returns
        /// that value in the form of a RuleConfigureType value. Note:
        /// as of 2014-11-06, it will be best to not use this method,
        /// since we are only using DependencyID and NewCfgPervalue
        /// for this type of thing and they are both read from separate
        /// columns in the toolbox (where this method reads from the
        /// toolbox "Configure" column).
        /// </summary>
        /// <param name="sRuleName">rule to check configure type</param>
        /// <param name="eRuleDisplayType">the type of rule we're dealing
        /// with - necessary since this method originally was written to
        /// differentiate lists from numeric combos.</param>
        /// <param name="theFastener">the ToolboxItem as returned by the
        /// toolbox solver.</param>
        /// <returns>A RuleConfigureType value indicating how the rule
        /// should be represented in the GUI</returns>
        public static RuleConfigureType GetConfigureType(string sRuleName,
            RuleDisplayTypeEnum eRuleDisplayType, ToolboxFile theFastener)
        {
            if (eRuleDisplayType == RuleDisplayTypeEnum.NumericCombo ||
                eRuleDisplayType == RuleDisplayTypeEnum.StringCombo)
            {
                // Only combo rules get a configure type; everything else is None. Listed names
                // become icon lists, and any unlisted combo name becomes a data grid.
                switch (StringUtil.MakeUpper(sRuleName))
                {
                    case "BODY FINISH":
                    case "SLOT NUMBER":
                    case "CAGE":
                    case "FORM":
                    case "CROSS RECESS TYPE":
                    case "DISPLAY":
                    case "DRIVE TYPE":
                    case "END":
                    case "END TYPE":
                    case "TIP TYPE":
                    case "FINISH":
                    case "KEYWAY":
                    case "HEAD OPTIONS":
                    case "KEY END TYPE":
                    case "MODEL NUMBER":
                    case "PULLEY STYLE":
                    case "HEAD TYPE":
                    case "HOLE TYPE":
                    case "HUB STYLE":
                    case "KNURL DISPLAY":
                    case "LONG TAB BEND":
                    case "SPROCKET TYPE":
                    case "SCREW END TYPE":
                    case "THREAD DISPLAY":
                    case "TOOTH TIP FORM":
                    case "STYLE":
                        return RuleConfigureType.IconList;

                    // "TYPE" is a data grid only for the standard and component pairs checked
                    // below, and an icon list otherwise.
                    case "TYPE":

                        if (theFastener.ComponentType == ToolboxComponentType.Pin && IsDINStandard(theFastener) == true)
                            return RuleConfigureType.DataGrid;

                        if (theFastener.ComponentType == ToolboxComponentType.Bearing && IsKSStandard(theFastener) == true)
                            return RuleConfigureType.DataGrid;

                        if ((theFastener.ComponentType == ToolboxComponentType.Other ||
                             theFastener.ComponentType == ToolboxComponentType.PemStud ||
                             theFastener.ComponentType == ToolboxComponentType.PemStandoff ||
                             theFastener.ComponentType == ToolboxComponentType.PemNut)
                             && IsPEMStandard(theFastener) == true)
                            return RuleConfigureType.DataGrid;

                        if (theFastener.ComponentType == ToolboxComponentType.Washer && IsISStandard(theFastener) == true)
                            return RuleConfigureType.DataGrid;

                        if (theFastener.ComponentType == ToolboxComponentType.Washer && IsKSStandard(theFastener) == true)
                            return RuleConfigureType.DataGrid;


                        return RuleConfigureType.IconList;

                    case "TYPE DISPLAY":
                        return RuleConfigureType.IconList;

                    case "CONFIGURATION NAME":
                        return RuleConfigureType.None;

                    default:
                        return RuleConfigureType.DataGrid;
                }
            }
            return RuleConfigureType.None;
        }

        /// <summary>
        /// Convenience method to determine if a fastener is
        /// a DIN standard over the JIS standard.
        /// </summary>
        /// <param name="tf">the toolbox fastener to query</param>
        /// <returns>true if DIN Standard, false otherwise.</returns>
        public static bool IsDINStandard(ToolboxFile tf)
        {
            // A user part number counts as DIN when it has "_DIN_" after a first underscore that
            // is not at index 0.
            if (string.Compare(tf.StandardName, "din", StringComparison.OrdinalIgnoreCase) == 0) return true;

            if (tf.PartNumberID.StartsWith("user", StringComparison.CurrentCultureIgnoreCase))
            {
                string val = tf.PartNumberID;
                if (val.IndexOf('_') > 0)
                {
                    if (val.Contains("_DIN_"))
                        return true;
                }
            }
            return false;
        }
        
        public static bool IsISStandard(ToolboxFile tf)
        {
            // The title must match exactly, whichever way the standard test passes.
            if (tf.StandardName.ToLowerInvariant() == "is" || tf.PartNumberID.Contains("IS_WASHERS_SLW3063_PN"))
            {
                if (tf.Title == "Spring Lock Washer IS 3063")
                {
                    return true;
                }

            }
            return false;
        }

        public static bool IsKSStandard(ToolboxFile tf)
        {
            if (tf.StandardName.ToLower() == "ks")
            {
                if (tf.Title == "Angular Contact Ball Bearing 70 KS B 2024" ||
                    tf.Title == "Angular Contact Ball Bearing 72 KS B 2024" ||
                    tf.Title == "Angular Contact Ball Bearing 73 KS B 2024" ||
                    tf.Title == "Angular Contact Ball Bearing 74 KS B 2024" ||

                    tf.Title == "Cylindrical Roller Bearing - NU2 Series KS B 2026" ||
                    tf.Title == "Cylindrical Roller Bearing - NU23 Series KS B 2026" ||
                    tf.Title == "Cylindrical Roller Bearing - NU3 Series KS B 2026" ||
                    tf.Title == "Cylindrical Roller Bearing - NU4 Series KS B 2026")
                {
                    return true;
                }
            }


            // The washer title is checked for the KS standard or for the part number marker.
            if (tf.StandardName.ToLower()  == "ks" || tf.PartNumberID.Contains("KS_WASHERS_STW_PN"))
            {
                if (tf.Title == "Square Tapered Washer KS B 1326")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Convenience method to determine if a fastener is
        /// a PEM standard.
        /// </summary>
        /// <param name="tf">the toolbox fastener to query</param>
        /// <returns>true if PEM Standard, false otherwise.</returns>
        public static bool IsPEMStandard(ToolboxFile tf)
        {
            if (string.Compare(tf.StandardName, "pem inch", StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(tf.StandardName, "pem metric", StringComparison.OrdinalIgnoreCase) == 0) return true;

            if (tf.PartNumberID.StartsWith("user", StringComparison.CurrentCultureIgnoreCase))
            {
                string val = tf.PartNumberID;
                if (val.IndexOf('_') > 0)
                {
                    if (val.Contains("_PEM_"))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Supporting method to convert a user interface item name into
        /// a number.  This is necessary for setting an answer value
        /// for a corresponding rule, and for addressing rules relative to
        /// each other.
        /// </summary>
        /// <param name="sItem">the item we're converting</param>
        /// <returns>the ID number of the rule that the item name represents.</returns>
        public static int GetRuleID(string sItem)
        {
            // Any name containing "controller" is rule 1. Otherwise all digits are joined in
            // order, so "rule1a2" gives 12. Returns -1 when there are no digits; a long run of
            // digits overflows in Convert.ToInt32.
            string sLI = sItem.ToLower();

            if (sLI.LastIndexOf("controller") != -1) return 1;

            string sTemp = "";

            foreach (char c in sLI)
            {
                if (Char.IsDigit(c))
                {
                    sTemp += c.ToString();
                }
            }

            if (sTemp != "")
            {
                return Convert.ToInt32(sTemp);
            }

            return -1;
        }
        /// <summary>
        /// helper function to make sure that a given input is a valid
        /// column name - since we don't allow any non-alphanumeric
        /// characters in column names.
        /// </summary>
        /// <param name="sInput">The input value</param>
        /// <param name="theList">the RulesList we want to check against
        /// to make sure the name doesn't already exist (names can't be
        /// duplicated; the comparison is not case-sensitive)</param>
        /// <returns>a fixed value.</returns>
        public static string CreateValidColumnName(string sInput,
            RulesList theList)
        {
            if (String.IsNullOrEmpty(sInput)) return sInput;
           
            // Each of these characters becomes "X", so "Dia(mm)" turns into "DiaXmmX". Other
            // characters, spaces included, are kept.
            sInput = sInput.Replace("(", "X");
            sInput = sInput.Replace(")", "X");
            sInput = sInput.Replace("*", "X");
            sInput = sInput.Replace("'", "X");
            sInput = sInput.Replace(".", "X");
            sInput = sInput.Replace("/", "X");

            if (theList.Count == 0) return sInput;

            string sOriginalVal = sInput;
            string sCurrentVal = sOriginalVal;
            int nCount = 0;

            bool bOK = true;

            // Adds a rising number until no rule has the name, ignoring case; for example, if
            // "Size" and "Size1" both exist, "Size2" is returned.
            do
            {
                bOK = true;
                foreach (RuleDefBase rd in theList)
                {
                    if (null == rd.ColumnName) continue;

                    if (rd.ColumnName.Equals(sCurrentVal, StringComparison.CurrentCultureIgnoreCase))
                    {
                        bOK = false;
                        nCount++;
                        sCurrentVal = sOriginalVal + nCount.ToString();
                        break;
                    }
                }
            } while (!bOK);

            // The reserved names get one more number, and this new name is not checked again
            // against the list.
            if (sCurrentVal.Equals("Description", StringComparison.CurrentCultureIgnoreCase))
            {
                sCurrentVal = sCurrentVal + (++nCount).ToString();
            }

            if (sCurrentVal.Equals("Part Number", StringComparison.CurrentCultureIgnoreCase))
            {
                sCurrentVal = sCurrentVal + (++nCount).ToString();
            }


            return sCurrentVal;
        }
        
        /// <summary>
        /// method to determine if a given parameter id string exists within a set of
        /// delimited id strings.
        /// </summary>
        /// <param name="sParameterIDString">the full string that was received from
        /// the ParameterID section of the ToolboxFile DTD.</param>
        /// <param name="sCheckForId">The ID for which we would like to check.</param>
        /// <returns>True if sCheckForId exists as a member within the passed in
        /// Parameter ID string, false otherwise.</returns>
        public static bool doesParameterIDExist(string sParameterIDString, string sCheckForId)
        {
            // Compared exactly and with case, and each item is not trimmed, so " 5" does not match
            // "5".
            if (sParameterIDString.Trim() == "") return false;

            foreach (string s in sParameterIDString.Split(','))
            {
                if (s.Trim() != "" &&
                    s.CompareTo(sCheckForId) == 0)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// method that determines if a toolbox field reference is contained
        /// in a full string delimited with "," characters.
        /// </summary>
        /// <param name="sFullString">The full string that we will search
        /// in.</param>
        /// <param name="sCheckForField">The field value to search for, as if
        /// it is [sCheckForField] - e.g. it doesn't need brackets.</param>
        /// <returns>true if field is found, false otherwise.</returns>
        public static bool doesFieldReferenceExist(string sFullString, string sCheckForField)
        {
            if (sFullString.Trim() == "") return false;

            string sLower = sFullString.ToLower();

            // Searches without regard to case for the bracketed name, so "dia" matches "[DIA]"
            // anywhere in the text.
            string sChk = "[" + sCheckForField.Trim() +"]";

            string sCheck = sChk.ToLower();

            return sLower.Contains(sCheck);
        }
    }
}

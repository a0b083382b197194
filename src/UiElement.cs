/*
 * Turns one rule definition into a UI element whose value list is filled in the constructor,
 * marking as selected each value that matches the rule's current value. Rules 999 and 1001 go
 * through helpers that can swap each value for a custom config name or custom designation taken
 * from the rule solver's toolbox file. A helper that fills the list returns false, so the generic
 * fill is skipped and no value appears twice. Custom property rules shown as edit boxes also carry
 * the property definition's default value.
 */
using System;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [ComVisible(true), Guid("5C547E75-8B63-4db9-B3AE-9C3BF2257DD3"),
     ClassInterface(ClassInterfaceType.None)]

    public class UiElement : RuleElement, IUiElement
    {
        // Metadata

        private bool iUsesDefaultValue;
        private string iDefaultValue;
        private string iDescription;
        private Int32 iID;
        private RuleDisplayTypeEnum iElementType;
        private SolveValues iValues;

        public UiElement(RuleDefBase rd) : base(rd)
        {
          
            iDescription = rd.Name;
            iElementType = rd.DisplayType;
            // iID has to be set before the helpers run, since UpdateCustomDesignation tests iID
            // rather than rd.RuleId.
            iID = rd.RuleId;

            iValues = new SolveValues();
            bool lProceed = true;
            if (rd.RuleId == 999) // Config names
            {
                lProceed = UpdateCustomConfigName(rd);
            }
            if (rd.RuleId == 1001) // Designation
            {
                lProceed = UpdateCustomDesignation(rd);
            }
            if(lProceed == true)
            {
                foreach (String val in rd.Values)
                {
                    // string.Compare is case-sensitive here, so a value that differs from
                    // CurrentValue only in case is added unselected.
                    iValues.AddValue(val, string.Compare(val, rd.CurrentValue) == 0);
                }
            }
            // For any other rule, HasDefaultValue stays false and DefaultValue stays null.
            if (rd is RuleDefCustomProperty)
            {
                RuleDefCustomProperty rdcp = rd as RuleDefCustomProperty;
                if (rdcp.DisplayType == RuleDisplayTypeEnum.Edit)
                {
                    iUsesDefaultValue = true;
                    iDefaultValue = rdcp.CustomPropertyDefinition.DefaultValue;
                }
            }
        }
        private bool UpdateCustomDesignation(RuleDefBase rd)
        {
            bool lProceed = true;
            if ((iID == 1001) && (rd is RuleDef))
            {
                RuleDef rule = (RuleDef)rd;
                if (rule != null)
                {
                    if (rule.Solver != null)
                    {
                        ToolboxFile tbFile = rule.Solver.ToolBoxItem();
                        if (tbFile != null)
                        {
                            if (tbFile.AllowCustomDesignation == true)
                            {
                                String lcfgName = "";
                                String newDesignation = "";

                                // Use the last configuration name of the config name rule
                                RuleDef rdCfgN = tbFile.Solver.RulesList.FindById(999) as RuleDef;
                                if (rdCfgN != null)
                                {
                                    foreach (String cfgVal in rdCfgN.Values)
                                    {
                                        lcfgName = cfgVal;
                                    }
                                }

                                foreach (String val in rd.Values)
                                {
                                    newDesignation = string.Empty;
                                    newDesignation = tbFile.CustomDesignations.GetCustomDesignationByConfigName(lcfgName);

                                    if (newDesignation == "") // Not found
                                    {
                                        newDesignation = val;
                                    }

                                    // The selected flag compares the original value. With
                                    // designation values D1 and D2, current value D2 and a custom
                                    // designation X for the config name, the list becomes X, X
                                    // with the second one selected. With no values, lProceed stays
                                    // true.
                                    iValues.AddValue(newDesignation, string.Compare(val, rd.CurrentValue) == 0);
                                    lProceed = false;
                                }
                            }
                        }
                    }
                }
            }
            return lProceed;
        }
        private bool UpdateCustomConfigName(RuleDefBase rd)
        {
            bool lProceed = true;
            if (rd.RuleId == 999)
            {
                String lcfgName = "";
                RuleDef rule = (RuleDef)rd;
                if (rule != null)
                {
                    if (rule.Solver != null)
                    {
                        ToolboxFile tbFile = rule.Solver.ToolBoxItem();

                        foreach (String val in rd.Values)
                        {
                            lcfgName = string.Empty;
                            if (tbFile != null)
                            {
                                if (tbFile.AllowCustomConfigName == true)
                                {
                                    lcfgName = tbFile.CustomConfigNames.GetCustomConfigNameByConfigName(val);
                                }
                            }
                           
                            if (lcfgName == "") // Not found
                            {
                                lcfgName = val;
                            }

                            // Selection is matched on the original name: if M8 maps to custom name
                            // Bolt-A and CurrentValue is M8, Bolt-A is added as selected.
                            iValues.AddValue(lcfgName, string.Compare(val, rd.CurrentValue) == 0);
                        }
                        // lProceed becomes false whenever a solver exists, even if the toolbox
                        // file is missing or custom config names are off; in that case each value
                        // has already been added unchanged by the loop above.
                        lProceed = false;
                    }
                }
           
            }
            return lProceed;
        }
        public String Description
        {
            get { return iDescription; }
        }

        public RuleDisplayTypeEnum DisplayType
        {
            get { return iElementType; }
        }

        public ISolveValues Values
        {
            get { return iValues; }
        }

        public bool HasDefaultValue
        {
            get { return iUsesDefaultValue; }
        }

        public string DefaultValue
        {
            get { return iDefaultValue; }
        }

        public Int32 ID
        {
            get { return iID; }
        }
    }
}

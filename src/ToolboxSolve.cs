/*
 * Turns a rules list into what is needed to build one configuration: UI elements, configuration
 * elements and a few text values. The constructor makes one pass over the rules. Each rule can add
 * a UI element, add configuration elements according to its kind and feature type, and fill the
 * comment, configuration name, base designation or designation when its rule id is one of the
 * special ids. After the pass, the toolbox file's custom name and designation tables can replace
 * the configuration name and the designation. The id lookups and PartNumber scan the stored rules
 * list again on every call.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    #region ToolboxSolve class
    /// <summary>
    /// The fixed GUID and ClassInterfaceType.None mean COM clients reach this class only through
    /// IToolboxSolve, not through a generated class interface.
    /// </summary>
    [GuidAttribute("AE18BBA7-502C-4afb-B3AA-F2050B504B64"), ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class ToolboxSolve : IToolboxSolve
    {
        #region Member Variables
        /// <summary>
        /// Filled once by the constructor and exposed read-only through the UiElements and
        /// ConfigElements properties.
        /// </summary>
        private ConfigElements iConfigElements = null;
        private UiElements iUiElements = null;
        private RulesList iRulesList = null;
        private ToolboxFile iToolboxFile = null;

        /// <summary>
        /// These stay null unless a matching rule sets them; the grid values come straight from the
        /// rules list.
        /// </summary>
        private string iGridValues    = null;
        private string iComment       = null;
        private string iBaseDesignation = null;
        private string iDesignation   = null;
        private string iSize = null;
        #endregion

        #region Constructors
        /// <summary>
        /// The rules list's ToolboxFile must be non-null whenever a configuration name rule yields
        /// a value, because its custom name settings are read after the loop.
        /// </summary>
        internal ToolboxSolve(RulesList rulesList)
        {
            iConfigElements = new ConfigElements();
            iUiElements = new UiElements();
            iGridValues = rulesList.GridValues;
            iToolboxFile = rulesList.ToolboxFile;
            iRulesList = rulesList;
            
            // Rule 999 can appear anywhere in the list, so its value is held here and applied to
            // the configuration elements only after every rule is seen.
            string configName = string.Empty;
            //Build Element List

            foreach (RuleDefBase item in rulesList)
            {
                #region Build UI Elements
                // This check is independent of the configuration checks below, so a single rule
                // can produce both a UI element and configuration elements.
                if (item.ShowInPropertyManager)
                    iUiElements.Add(new UiElement(item));
                #endregion

                #region Build Config Elements

                #region RuleDef
                if (item is RuleDef)
                {
                    RuleDef rule = item as RuleDef;
                    if (rule.ParameterID != null)
                    {
                        // Each matching rule overwrites iSize, so if several rules carry a size or
                        // base size parameter, the last one in the list wins.
                        if (rule.ParameterID.IsParameter(ParameterType.eSize) || rule.ParameterID.IsParameter(ParameterType.eBaseSize))
                        {
                            iSize = rule.CurrentValue;
                        }
                    }

                    // A RuleDef without a feature name adds no configuration element, though it
                    // can still be a UI element or a special rule.
                    if (!string.IsNullOrEmpty(rule.FeatureName))
                    {
                        // For suppression rules, each name in OnFeatures becomes a "resolved"
                        // element and each name in OffFeatures a "suppressed" one; empty names in
                        // the on list are skipped.
                        if (rule.FeatureType == ModelFeatureType.eSuppression)
                        {
                            if (rule.OnFeatures != null)
                            {
                                foreach (string or in rule.OnFeatures)
                                {
                                    if (!string.IsNullOrEmpty(or))
                                        iConfigElements.Add(new ConfigElement(rule, or, "resolved", false));
                                }

                            }
                            if (rule.OffFeatures != null)
                            {
                                foreach (string off in rule.OffFeatures)
                                {
                                    iConfigElements.Add(new ConfigElement(rule, off, "suppressed", false));
                                }

                            }
                        }
                        else if (rule.FeatureName.Equals("$CfgProperty$"))
                        {
                            //this is a custom property from the 2nd tab
                            iConfigElements.Add(new ConfigElement(rule, rule.Name, rule.CurrentValue, rule.ConvertUnit));
                        }
                        else
                        {
                            // Any other feature type maps the feature name to the rule's current
                            // value and passes the rule's unit conversion flag through.
                            iConfigElements.Add(new ConfigElement(rule, rule.FeatureName, rule.CurrentValue, rule.ConvertUnit));
                        }
                    }
                }
                #endregion

                #region RuleDefCustomProperty
                if (item is RuleDefCustomProperty)
                {
                    RuleDefCustomProperty rule = item as RuleDefCustomProperty;
                    // Custom properties flagged AddAsCfgProperty become configuration elements;
                    // the else branch makes the others document-level properties; a rule with no
                    // definition adds nothing.
                    if (rule.CustomPropertyDefinition != null && rule.CustomPropertyDefinition.AddAsCfgProperty)
                    {
                        if (rule.HasValue && rule.CustomPropertyDefinition != null)
                        {
                            iConfigElements.Add(new ConfigElement(rule, rule.Name, rule.CurrentValue, false)); //Text custom prop already have proper unit
                        }
                        // A material property adds a second element in which the feature name slot
                        // holds the material database and the value slot holds the material name,
                        // typed eMaterial.
                        if (rule.IsMaterial)
                        {
                            //we have to find the material corresponding to the value
                            //material are show as config element
                            string mDB = rule.MaterialDB;
                            string mName = rule.MaterialName;
                            // The first definition value that matches CurrentValue supplies the
                            // database and name; for example, if the current value matches the
                            // second listed value, that value's material is used. With no match,
                            // the rule's own MaterialDB and MaterialName stay.
                            if (rule.HasMultipleValues || rule.CustomPropertyDefinition.Values.Count > 1)
                            {
                                //SWBUG/Workaround:  RuleDefCustomProperty_MVFloat does not expose two properly, need to look the material in the property definitions
                                for (int i = 0; i < rule.CustomPropertyDefinition.Values.Count; i++)
                                {
                                    CustomPropertyValue val = rule.CustomPropertyDefinition.Values[i];
                                    if (val.Value == rule.CurrentValue)
                                    {
                                        mDB = val.MaterialDB;
                                        mName = val.MaterialName;
                                        break;
                                    }
                                }
                            }

                            ConfigElement ce = new ConfigElement(rule, mDB, mName, false);
                            ce.FeatureType = ModelFeatureType.eMaterial;
                            iConfigElements.Add(ce);
                        }
                    }
                    else if(rule.CustomPropertyDefinition != null)
                    {
                        //Custom property that should show up as a DocCustomProperty
                        ConfigElement ce = new ConfigElement(rule, rule.Name, rule.CurrentValue, false);
                        ce.FeatureType = ModelFeatureType.eDocCustomProperty;
                        iConfigElements.Add(ce);
                    }
                }
                #endregion

                #region other special rules
                //now find special rules
                if (item.RuleId == 998)
                {
                    //Comment rule
                    iComment = item.CurrentValue;
                }
                else if (item.RuleId == 999)
                {
                    //Config Name rule
                    configName = item.CurrentValue;
                }
                else if (item.RuleId == 1000)
                {
                    //Base Designation rule
                    iBaseDesignation = item.CurrentValue;
                }
                else if (item.RuleId == 1001)
                {
                    //Design rule (Name in SW geometry)
                    iDesignation = item.CurrentValue;
                }
                #endregion other special rules               
                #endregion
            }

            // Only runs when rule 999 supplied a non-empty name; otherwise ConfigName is left as
            // ConfigElements created it.
            if (!string.IsNullOrEmpty(configName))
            {
                iConfigElements.ConfigName = configName;
                //check if we have a custom configuration name from the configuration name rule
                if (iToolboxFile.AllowCustomConfigName == true)
                {
                    // An empty string from the lookup means no custom name exists, and the rule's
                    // own name is kept.
                    string userConfigName = iToolboxFile.CustomConfigNames.GetCustomConfigNameByConfigName(configName);
                    if (userConfigName != "")
                        iConfigElements.ConfigName = userConfigName;
                }
                if (iToolboxFile.AllowCustomDesignation == true)
                {
                    // A non-empty custom designation overrides whatever rule 1001 set during the
                    // loop.
                    string customDesignation = iToolboxFile.CustomDesignations.GetCustomDesignationByConfigName(configName);
                    if (customDesignation != "")
                        iDesignation = customDesignation;
                }
            }
        }

        /// <summary>
        /// Scans the rules in order and returns true at the first rule with this id that is a
        /// custom property; a rule with the id but another type does not stop the scan.
        /// </summary>
        public bool IsCustomProperty(int RuleId)
        {
            foreach (RuleDefBase rule in iRulesList)
            {
                if (rule.RuleId == RuleId)
                {
                    if (rule is RuleDefCustomProperty)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only when a rule with this id is a custom property whose definition exists and is
        /// of input type.
        /// </summary>
        public bool IsInputTextCustomProperty(int RuleId)
        {
            foreach (RuleDefBase rule in iRulesList)
            {
                if (rule.RuleId == RuleId)
                {
                    if (rule is RuleDefCustomProperty)
                    {
                        RuleDefCustomProperty rl = rule as RuleDefCustomProperty;
                        if (rl.CustomPropertyDefinition != null && rl.CustomPropertyDefinition.Type == CustomPropertyType.eInput)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True only when a rule with this id is a custom property whose definition asks for a new
        /// configuration per value.
        /// </summary>
        public bool newConfigPerValue(int RuleId)
        {
            foreach (RuleDefBase rule in iRulesList)
            {
                if (rule.RuleId == RuleId)
                {
                    if (rule is RuleDefCustomProperty)
                    {
                        RuleDefCustomProperty rl = rule as RuleDefCustomProperty;
                        if (rl.CustomPropertyDefinition != null && rl.CustomPropertyDefinition.NewCfgPerValue == true)
                            return true;
                    }
                }
            }
            return false;
        }
       #endregion

        #region Public Properties

        /// <summary>
        /// The raw grid values string taken from the rules list at construction; PartNumber uses it
        /// as its lookup key.
        /// </summary>
        public string GridValues
        {
            get
            {
                return iGridValues;
            }
        }

         public string Comment
        {
            get
            {
                return iComment;
            }
        }

        public string BaseDesignation
        {
            get
            {
                return iBaseDesignation;
            }
        }

        public string Designation
        {
            get
            {
                return iDesignation;
            }
        }

        public string Size
        {
            get
            {
                return iSize;
            }
        }

        public IUiElements UiElements
        {
            get
            {
                return iUiElements;
            }
        }

        public IConfigElements ConfigElements
        {
            get
            {
                return iConfigElements;
            }
        }

        /// <summary>
        /// Computed on every read, so it follows the toolbox file's current part numbers.
        /// </summary>
        public IPartNumber PartNumber
        {
            get
            {
                // Returns null unless the configuration elements, the toolbox file and its part
                // numbers all exist.
                if (iConfigElements != null && iToolboxFile != null && iToolboxFile.PartNumbers != null)
                {
                    if (iToolboxFile.ApplySpecialLengthUI)
                    {
                        // we have to look if we have a length rule (only one rule can carry teh length parameter)
                        string lengthRuleId = string.Empty;
                        // Only the first RuleDef flagged as the length parameter is used; for
                        // example, rule id 12 gives "12". With no such rule an empty string is
                        // passed.
                        foreach (RuleDefBase rule in iRulesList)
                        {
                            if (rule is RuleDef)
                            {
                                RuleDef drl = rule as RuleDef;
                                if (drl.LengthParameter)
                                {
                                    lengthRuleId = drl.RuleId.ToString();
                                    break;
                                }
                            }
                        }
                        return iToolboxFile.PartNumbers.GetPartNumberByGridValue(this.GridValues, lengthRuleId);
                    }
                    else
                    {
                        // Otherwise the lookup uses the default configuration name of rule 999,
                        // the name part numbers are stored under, not the custom one shown.
                        return iToolboxFile.PartNumbers.GetPartNumberByConfigName(new GridValues(iGridValues).ItemValue("999"));
                    }
                }
                // Reached only when one of the objects checked above is missing.
                return null;
            }
        }

        #endregion

    }
    #endregion

}

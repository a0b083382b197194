using System;
using System.Collections.Generic;
using System.Data;

namespace sldtoolboxdata
{
    /// <summary>
    /// RuleDef handles the logic by which a Fastener gets generated.  Each Rule gets one row from the toolbox data.
    /// </summary>
    public class RuleDef : RuleDefBase
    {

        /// <summary>
        /// Constructor with DataRow
        /// </summary>
        /// <param name="dr"></param>
        public RuleDef(DataRow dr, RulesList theList, ToolboxSolver theSolver)
        {

            // Each column read here must exist in the row; a missing column throws from the
            // DataRow indexer. ParameterID is the only read guarded by a try.
            RuleId = Convert.ToInt32(dr["Grid_Item_Number"]);

            _rule_name = dr["Grid_Item_Name"].ToString();
            ColumnName = RuleUtils.CreateValidColumnName(_rule_name, theList);

            string sInput;

            string sType = dr["Grid_Item_Type"].ToString();
            // Rule 1001 is always forced to the disabled display type, whatever the table says.
            if (RuleId == 1001) // special controller has a default value for this
            {
                sType = "disabled";
            }
            _rule_display_type = new RuleDisplayType(sType);

            _is_controller = Convert.ToBoolean(dr["controller"]);

            _model_dimension = dr["dimension"].ToString();

            _on_features = dr["onfeatures"].ToString();
            _off_features = dr["offfeatures"].ToString();

            // handle c** functions in input string e.g. "CINT(Take_Thick_Head_Washer_Thick_Facing)"
            _order_by = dr["orderby"].ToString().ToLowerInvariant();
            // Strips the cdbl( and cint( wrappers so that only the field name is left. For example
            // "cint(thick)" becomes "thick". Every ')' in the string is removed.
            if ((_order_by.Contains("cdbl(")) ||
                (_order_by.Contains("cint(")))
            {
                _order_by = _order_by.Replace("cdbl(", "");
                _order_by = _order_by.Replace("cint(", "");
                _order_by = _order_by.Replace(")", "");
            }

            try
            {
                string sParameterID = dr["ParameterID"].ToString();
                // A controller row with no ParameterID gets 501 as its ID.
                if (string.IsNullOrEmpty(sParameterID) && _is_controller)
                {
                    // set the controller option ID which is not included in the controllers rows.
                    sParameterID = "501";
                }
                _parameterid = new ParameterID(sParameterID);
            }
            catch (Exception)
            {
                // alt source does not have parameter id, this is ok
            }

            _no_unit_convert = Convert.ToBoolean(dr["NoUnitConversion"]);
            _isLengthParameter = false;

            sInput = dr["valuelist"].ToString();
            if (sInput != "")
            {
                _display_value_definition = new DisplayValueDefinition(sInput);
            }

            // Dependencies (if not controlling table) and master record (if controlling table)
            sInput = dr["relationfield"].ToString();
            if (sInput != "")
            {
                _dependencies = new RuleDependencies(sInput);
            }

            _data_table = dr["altdatasource"].ToString();
            // Controllers use the master table and are never flagged as length rules. Otherwise a
            // rule counts as length when its parameter is bolt or pin length, or when it is named
            // "length" in any case.
            if (this.Controller)
            {
                _data_table_type = DataTableType_e.eMasterTable;
            }
            else
            {
                if (_parameterid != null)
                {
                    if ((_parameterid.IsParameter(ParameterType.eBoltLength)) ||
                        (_parameterid.IsParameter(ParameterType.ePinLength)))
                    {
                        _isLengthParameter = true;
                    }
                }
                if (string.Compare(_rule_name, "length", true) == 0)
                {
                    _isLengthParameter = true;
                }
            }
            // for special rules, e.g. 1, 13, 999
            _rule_configure_type = RuleConfigureType.None;
            // A configure type is looked up only for rules with an alternate data source; all
            // others stay None.
            if (_data_table != string.Empty)    // this is not a controller
            {
                _rule_configure_type = RuleUtils.GetConfigureType(_rule_name, _rule_display_type.DisplayType, theSolver.ToolBoxItem());
            }

            _display_values = new List<DisplayValueItem>();
            _disabled = false;
            _is_custom_property_rule = false;
            _is_custom_property_suffix = false;
            _is_custom_property_new_cfg_per_value = false;

            this._solver = theSolver;
        }


        // just for debugging to see the rule
        public override string ToString()
        {
            string sBuf = "RuleID " + RuleId.ToString();
            if (!string.IsNullOrEmpty(Name))
            {
                sBuf += " " + Name;
            }
            return sBuf;
        }
        /// <summary>
        /// Returns false for the length rules, which always need a value; all other rules may be empty.
        /// </summary>
        public override bool CanHaveEmptyValue()
        {
            // Rule 999 and rules flagged as length must always carry a value.
            if (RuleId == 999) // length
            {
                return false;
            }
            if (_isLengthParameter)
            {
                return false;
            }

            return true;
        }

        public override bool IsValid(ref string errorMessage)
        {
            if ((_rule_display_type.DisplayType == RuleDisplayTypeEnum.Error))
            {
                errorMessage = "Invalid display type for rule id " + RuleId.ToString();
                return false;
            }

            if ((_display_value_definition != null) &&
                (!_display_value_definition.IsValid))
            {
                errorMessage = "Invalid value list for rule id " + RuleId.ToString();
                return false;
            }
            if ((_dependencies != null) &&
                (!_dependencies.IsValid()))
            {
                errorMessage = "Invalid dependencies for rule id " + RuleId.ToString();
                return false;
            }
            return true;
        }

        private void iAddDisplayValue(string sValue, int dataRow)
        {
            _display_values.Add(new DisplayValueItem(sValue, dataRow));
        }

        public override ErrorEnums Solve(ref string sErrorMessage, SolveValueMethod eSolveMethod, string sSolveMethodValue, bool bErrorOnEmptyValues)
        {
            try
            {
                bool bValueIsVirtual = true;
                string sOldValue = _current_value;

                // Resets the value list and current value before solving, keeping the previous
                // value so it can be restored by iSetCurrentValue.
                _display_values.Clear();
                _current_value = "";
                _datarow_index = 0;
                bool bNeedValue = false;

                if (_rule_display_type.Solve(_solver) == false)
                {
                    sErrorMessage = "Failed to solve display type for rule id " + RuleId;
                    return ErrorEnums.eFailedToSolveRule;
                }

                if (DataTableName != "")
                {
                    string sDisplayValue;
                    DataTable theTable = _solver.GetDataTable(DataTableName);
                    if (theTable == null)
                    {
                        sErrorMessage = "Failed to find data table '" + DataTableName + "'";
                        return ErrorEnums.eImproperRulesDataFormat;
                    }
                    if (BuildRecordFilter() == false)
                    {
                        return ErrorEnums.eFailedToSolveRule;
                    }
                    // The filter is built from the current values of the rules this one depends
                    // on, so those rules need to be solved first.
                    _datarows = theTable.Select(_filter); // returns empty array if no items found

                    if (string.IsNullOrEmpty(_order_by) == false)
                    {
                        // Sorting under an English culture keeps number and string comparison
                        // independent of the user's locale.
                        using (new ForceEnglishCulture())
                        {
                            Array.Sort(_datarows, new DataRowSorter(_order_by));
                        }
                    }

                    // GetUpperBound returns the last index, not a count. For example, 3 rows give
                    // 2, and no rows give -1.
                    _datarow_count = _datarows.GetUpperBound(0);
                    if (_datarow_count == -1) // -1 means no items returned, no configured values found, default is to use stub (no trailing value)
                    {
                        // Hidden rules never report an empty result as an error.
                        if (DisplayType == RuleDisplayTypeEnum.Hidden)
                        {
                            bErrorOnEmptyValues = false;
                        }
                        if (bErrorOnEmptyValues)
                        {
                            sErrorMessage = "No values found for rule " + RuleId;
                            return ErrorEnums.eNoValuesForRule;
                        }
                        _current_value = string.Empty;
                        return ErrorEnums.eOk;
                    }

                    _datarow_index = 0;
                    while (_datarow_index <= _datarow_count)
                    {
                        sDisplayValue = "";
                        // This loop assumes _display_value_definition is set; a table rule without
                        // a value list throws here. The exception is caught below and reported as
                        // eExceptionCaught.
                        foreach (DisplayValueSegment dvd in _display_value_definition)
                        {
                            string sSegmentValue = dvd.GetItemValue(_solver, RuleId, ref bNeedValue);
                            if (bNeedValue)
                            {
                                iAddDisplayValue(sDisplayValue, _datarow_index);
                                sDisplayValue = "";
                            }

                            bValueIsVirtual = false;
                            sDisplayValue += sSegmentValue;
                        }
                        // We need to see if it already exists, because the sorting can put
                        // them out of order (70s house style numbering versus 90s house style
                        // numbering comes to mind here.  This is a simple linear search since
                        // it is simpler to just do a linear search (not worth building keyed 
                        // collections over).  We do not expect thousands of rows to be generated.
                        if (!_display_values.Exists(delegate(DisplayValueItem dvi)
                            {
                                return dvi.DisplayValue == sDisplayValue;
                            }))
                        {
                            iAddDisplayValue(sDisplayValue, _datarow_index);
                        }
                        // Edit and Hidden rules stop after the first row and carry a single value.
                        if ((_rule_display_type.SolvedDisplayType == RuleDisplayTypeEnum.Edit) ||
                            (_rule_display_type.SolvedDisplayType == RuleDisplayTypeEnum.Hidden))
                        {
                            break; // EDIT and Hidden has only one value
                        }
                        _datarow_index++;
                    }
                }
                else
                {
                    // In the case of virtual controllers they have multivalue ( value list ) plus one more
                    // value for what is equivelent to the virtual controll

                    // Controllers just have a value list, but retain index of 1
                    string sDisplayValue = "";

                    if (_display_value_definition != null)
                    {
                        foreach (DisplayValueSegment dvd in _display_value_definition)
                        {
                            // Controllers have no data row, so segments are resolved with 1 in
                            // place of the rule ID.
                            string sSegmentValue = dvd.GetItemValue(_solver, 1, ref bNeedValue);
                            if (bNeedValue)
                            {
                                // Unlike the table branch, an empty pending value is not added
                                // here.
                                if (!string.IsNullOrEmpty(sDisplayValue))
                                {
                                    iAddDisplayValue(sDisplayValue, -1);  // no datarows for controller
                                    sDisplayValue = "";
                                }
                            }
                            if (dvd.IsCalculatedValue)
                            {
                                bValueIsVirtual = false;
                            }
                            sDisplayValue += sSegmentValue;
                        }
                    }

                    // A final entry is always added, even an empty one, so a controller has at
                    // least one display value.
                    iAddDisplayValue(sDisplayValue, -1); // no datarows for controlle
                        // [IMPORTANT] Note here is the DISPLAY value, what we SET 
                        // the property manager control to is DISPLAY
                }

                // Only the table branch with no matching rows returns earlier. Otherwise at least
                // one display value exists before this call, which the indexing in
                // iSetCurrentValue relies on.
                iSetCurrentValue(eSolveMethod, sOldValue, bValueIsVirtual, sSolveMethodValue);
            }
            catch (Exception ex)
            {
                sErrorMessage = "Exception caught in Solve(), rule id " + RuleId + ": " + ex.Message;
                return ErrorEnums.eExceptionCaught;
            }
            return ErrorEnums.eOk; // success
        }

        private void iSetCurrentValue(SolveValueMethod eSolveMethod, string sOldValue, bool bUseOldValue, string sDefaultValue)
        {

            // bUseOldValue means to keep a virtual control's value instead of the default value as determined by a single data row

            bool bValueSet = false; // for resetting back to a previous consistent old value

            // Starts at the first value. If the requested value is not found, the first value is
            // used.
            _datarow_index = 0;
            string sValue = string.Empty;
            if (eSolveMethod == SolveValueMethod.eUseDefaultValue)
            {
                sValue = sDefaultValue;
            }
            else if (eSolveMethod == SolveValueMethod.eUseOldValue)
            {
                sValue = sOldValue;
            }
            else if (eSolveMethod == SolveValueMethod.eUseNone)
            {
                // eUseNone always takes the first display value and ignores both the old and the
                // default value.
                _current_value = _display_values[_datarow_index].DisplayValue;
                return;
            }

            if (!string.IsNullOrEmpty(sValue))
            {
                for (int nIndex = 0; nIndex < _display_values.Count; nIndex++)
                {
                    if (_display_values[nIndex].DisplayValue == sValue)
                    {
                        _datarow_index = nIndex;
                        bValueSet = true;
                        break;
                    }
                }
            }

            // An Edit rule whose wanted value is not in the list has its first entry replaced with
            // that value. This keeps free-typed text that no table row produced.
            if ((!bValueSet) && (DisplayType == RuleDisplayTypeEnum.Edit))
            {
                if (eSolveMethod == SolveValueMethod.eUseOldValue)
                {
                    if (bUseOldValue)
                    {
                        // Writes to both the current value and the list entry, so the list stays
                        // consistent with what the panel shows.
                        _current_value = _display_values[_datarow_index].DisplayValue = sOldValue;
                    }
                    else
                    {
                        _current_value = _display_values[_datarow_index].DisplayValue;
                    }
                }
                else
                {
                    if ((sDefaultValue != null) && (eSolveMethod != SolveValueMethod.eUseNone))
                    {
                        _current_value = _display_values[_datarow_index].DisplayValue = sDefaultValue;
                    }
                    else
                    {
                        _current_value = _display_values[_datarow_index].DisplayValue;
                    }
                }
                return;

            }
            _current_value = _display_values[_datarow_index].DisplayValue;
        }

        private bool BuildRecordFilter()
        {
            _filter = "";

            if (_dependencies == null)
            {
                return true;
            }
            _filter = _dependencies.GetFilter(_solver);

            return true;
        }

        // This is the name=value pair saved on the Grid Item List in the Toolbox Solver
        public override string SaveValue
        {
            get
            {
                // The format is "ruleId=value", which matches the key=value items that GridValues
                // parses.
                return RuleId + "=" + CurrentValue;
            }
        }

        public override string CurrentValue
        {
            get
            {
                return _current_value;
            }
            set
            {
                _current_value = value;

                bool bValueSet = false; // for resetting back to a previous consistent old value

                // A value is looked up only when there are several choices. If no display value
                // matches, _datarow_index keeps its previous value.
                if (HasMultipleValues)
                {
                    for (int nIndex = 0; nIndex < _display_values.Count; nIndex++)
                    {
                        // Note _display_values hold DISPLAY values
                        if (value == _display_values[nIndex].DisplayValue)
                        {
                            // A position in _display_values, as Move*Value and AtFirst/AtLastValue
                            // read it; FieldValue finds the entry's source row from there.
                            _datarow_index = nIndex;
                            bValueSet = true;
                            break;
                        }
                    }
                }
                // A single-valued Edit rule takes any typed value as its one entry.
                if ((!bValueSet) && (_display_values.Count == 1) && (DisplayType == RuleDisplayTypeEnum.Edit))
                {
                    _display_values[0].DisplayValue = _current_value;
                }
            }
        }

        public override bool HasMultipleValues
        {
            get
            {
                return (_display_values.Count > 1);
            }
        }

        public int GetDiplayValueCount
        {
            get
            {
                return _display_values.Count;
            }
        }

        /// <summary>
        /// Goes back to the previous value, not the previous row.
        /// </summary>
        /// <returns>Returns true if value went to the previous value,false if it is already at the first value</returns>
        public override bool MoveToPreviousValue()
        {
            // At the first value there is nothing earlier, so this returns false.
            if (_datarow_index <= 0)
            {
                return false;
            }
            bool bValueSet = false; // currently show value



            while (!bValueSet)
            {
                // Walks backwards to the first entry whose text differs from the current value, so
                // a duplicate display text is skipped.
                if (_display_values[_datarow_index].DisplayValue != _current_value)
                {
                    _current_value = _display_values[_datarow_index].DisplayValue;
                    bValueSet = true;
                    break;
                }
                if (_datarow_index <= 0)
                {
                    break;
                }
                _datarow_index--;
            }
            if (bValueSet == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Goes to the nextValue, not the next Row, Note: DataTable reader for Rule is a 1-based index,
        /// Controllers are 0-based for always having a single index of 0.
        /// </summary>
        /// <returns></returns>
        public override bool MoveToNextValue()
        {
            int nZeroBasedUpperBound = _display_values.Count - 1;
            // Already at the last value, so there is nothing later and this returns false.
            if (_datarow_index >= nZeroBasedUpperBound)
            {
                return false;
            }
            bool bValueSet = false; // currently show value



            while (!bValueSet)
            {
                if (_display_values[_datarow_index].DisplayValue != _current_value)
                {
                    _current_value = _display_values[_datarow_index].DisplayValue;
                    bValueSet = true;
                    break;
                }
                if (_datarow_index >= nZeroBasedUpperBound)
                {
                    break;
                }
                _datarow_index++;
            }
            if (bValueSet == true)
            {
                return true;
            }
            return false;
        }

        public bool AtFirstValue
        {
            get
            {
                return (_datarow_index == 0);
            }
        }

        public bool AtLastValue
        {
            get
            {
                return (_datarow_index == _display_values.Count - 1);
            }
        }

        public string FieldValue(string sFieldName)
        {
            // A rule whose filter matched no rows has no field values.
            if (_datarow_count == -1)
            {
                return string.Empty;
            }

            DataTable dataTable = _solver.GetDataTable(DataTableName);
            bool bConvertToMetric = false;
            if (dataTable != null)
            {
                // Throws if sFieldName is not a column of the table. Double columns are flagged so
                // that a decimal comma can be normalised.
                if (dataTable.Columns[sFieldName].DataType.ToString() == "System.Double")
                {
                    bConvertToMetric = true;
                }
            }

            int nDataRow = _datarow_index; // default
            if (_display_values.Count > 0 &&
                _display_values.Count > _datarow_index)
            {
                DisplayValueItem dvi = _display_values[_datarow_index];
                // Prefers the entry's own source row when it differs from the list position and
                // still shows the current value. A source row of 0 is never chosen this way.
                if (HasMultipleValues && 
                    dvi.DataRowIndex > 0 &&
                    dvi.DataRowIndex != _datarow_index &&
                    (_current_value.Equals(dvi.DisplayValue)))
                {
                    nDataRow = dvi.DataRowIndex;
                }
            }

            string sValue = "";
            // _datarows is set only by Solve on rules with a data table. For other rules this line
            // throws unless _datarow_count is -1, which returns earlier.
            if (_datarows.Length > 0)
            {
                sValue = _datarows[nDataRow][sFieldName].ToString();
                if (bConvertToMetric)
                {
                    // Forces '.' as the decimal separator whatever culture formatted the value.
                    // For example "6,5" becomes "6.5".
                    sValue = sValue.Replace(",", ".");
                }
            }
            return sValue;
        }

        internal bool HasDependency(int ruleId)
        {
            if (_dependencies != null)
            {
                foreach (RuleDependency rd in _dependencies)
                {
                    // A rule depends on another if the other appears in its filter dependencies or
                    // in its value list.
                    if (rd.HasDependency(ruleId))
                    {
                        return true;
                    }
                }
            }
            if (_display_value_definition != null)
            {
                foreach (DisplayValueSegment dvd in _display_value_definition)
                {
                    if (dvd.ItemType == ValueSegmentType.RuleValue &&
                        dvd.RuleID == ruleId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// YES/NO item is a controller.
        /// </summary>
        public override bool Controller
        {
            get
            {
                return _is_controller;
            }
        }

        /// <summary>
        /// Rule handles the length property.
        /// </summary>
        public bool LengthParameter
        {
            get
            {
                return _isLengthParameter;
            }
        }

        public override bool ShowInPropertyManager
        {
            get
            {
                // A conditional rule appears in the property manager only as a numeric combo, edit
                // box or list. Disabled rules still go to the configuration table.
                if (_rule_display_type.IsConditional)
                {
                    if (_rule_display_type.DisplayType == RuleDisplayTypeEnum.NumericCombo ||
                        _rule_display_type.DisplayType == RuleDisplayTypeEnum.Edit ||
                        _rule_display_type.DisplayType == RuleDisplayTypeEnum.StringCombo)
                    {
                        return true;
                    }
                    return false;
                }

                return ShowInConfigTable;

            }
        }

        public override bool ShowInConfigTable
        {
            get
            {
                if (_rule_display_type.IsConditional)
                {
                    return true;
                }
                if (_rule_display_type.DisplayType == RuleDisplayTypeEnum.Disabled ||
                    _rule_display_type.DisplayType == RuleDisplayTypeEnum.NumericCombo ||
                    _rule_display_type.DisplayType == RuleDisplayTypeEnum.Edit ||
                    _rule_display_type.DisplayType == RuleDisplayTypeEnum.StringCombo)
                {
                    return true;
                }
                return false;
            }
        }

        public override RuleDisplayTypeEnum DisplayType
        {
            get
            {
                return _rule_display_type.DisplayType;
            }
            set
            {
                // Replacing the display type discards any state solved for the old one.
                _rule_display_type = null;
                _rule_display_type = new RuleDisplayType(value);
            }
        }

        public RuleConfigureType ConfigureType
        {
            get
            {
                return _rule_configure_type;
            }
        }
        public DataTableType_e DataTableType { get { return _data_table_type; } }

        /// <summary>
        /// YES/NO Disabled.
        /// </summary>
        public bool Disabled { get { return _disabled; } set { _disabled = value; } }

        /// <summary>
        /// Gets the Data Table name
        /// </summary>
        public string DataTableName { get { return _data_table; } }

        /// <summary>
        /// Gets the Order By SQL Clasue to use 
        /// </summary>
        public string OrderBy { get { return _order_by; } }

        /// <summary>
        /// Converts from inches to mm if set to YES
        /// </summary>
        public bool ConvertUnit { get { return (!_no_unit_convert); } }

        /// <summary>
        /// YES/NO have a custom property
        /// </summary>
        public bool IsCustomPropertyRule { get { return _is_custom_property_rule; } }

        /// <summary>
        /// YES/NO custom property is a suffix.
        /// </summary>
        public bool IsCustomPropertySuffix { get { return _is_custom_property_suffix; } }

        /// <summary>
        /// YES/NO creates new custom properties
        /// </summary>
        public bool IsCustomPropertyNewCfgPerValue { get { return _is_custom_property_new_cfg_per_value; } }

        // only used for editing the toolbox solver rule file.
        public DisplayValueDefinition DisplayValueDefinitions { get { return _display_value_definition; } }
        // only used for editing the toolbox solver rule file.
        public RuleDependencies Dependencies { get { return _dependencies; } }

        /// <summary>
        /// Gets the feature name
        /// </summary>
        public string FeatureName { get { return _model_dimension; } }

        /// <summary>
        /// Gets the turn on feature name string
        /// </summary>
        public string[] OnFeatures { get { return ParseFeatures(_on_features); } }

        /// <summary>
        /// Gets the turn off feature name string.
        /// </summary>
        public string[] OffFeatures { get { return ParseFeatures(_off_features); } }

        /// <summary>
        /// Parses delimited strings for turning features on and off when switching Fasteners.
        /// </summary>
        /// <param name="sValue"></param>
        /// <returns></returns>
        private string[] ParseFeatures(string sValue)
        {
            // given a delimited list of features separated by comma

            if (sValue.Length == 0) return null;

            // Be smart, cascade into a display type that is our parser without controls
            DisplayValueDefinition dvd = new DisplayValueDefinition(sValue);
            // The feature string is rebuilt from its segments. Literal segments that are neither
            // field nor rule values are dropped.
            sValue = string.Empty; // Clear it out, build up actual feature string results here

            foreach (DisplayValueSegment segment in dvd)
            {
                if (segment.ItemType == ValueSegmentType.FieldValue)
                {
                    // Rules without their own data table read the field from rule 1. If rule 1 is
                    // missing, the field adds nothing.
                    if (string.IsNullOrEmpty(DataTableName))
                    {
                        RuleDef pmRule = Solver.GetRuleDef(1) as RuleDef;
                        if (pmRule != null)
                        {
                            sValue += pmRule.FieldValue(segment.ItemValue);
                        }
                    }
                    else
                    {
                        sValue += FieldValue(segment.ItemValue);
                    }
                }
                else if (segment.ItemType == ValueSegmentType.RuleValue)
                {
                    sValue += _solver.GetRuleDefValue(segment.RuleID);
                }
            }

            if (sValue.Length == 0) return null;
            // Empty results give null, not an empty array. Entries are not trimmed, so spaces
            // after commas remain part of the names.
            return sValue.Split(',');
        }

        public override ModelFeatureType FeatureType
        {
            get
            {
                if (string.IsNullOrEmpty(_model_dimension))
                {
                    return ModelFeatureType.eNone;
                }
                // "SUPPRESSION" and "$CfgProperty$" are reserved values matched regardless of
                // case. Any other non-empty value is treated as a dimension name.
                if (_model_dimension.Equals("SUPPRESSION", StringComparison.OrdinalIgnoreCase))
                {
                    return ModelFeatureType.eSuppression;
                }
                if (_model_dimension.Equals("$CfgProperty$", StringComparison.CurrentCultureIgnoreCase))
                {
                    return ModelFeatureType.eCustomProperty;
                }
                return ModelFeatureType.eDimension;
            }
        }

        /// <summary>
        /// Gets the ParameterId instance to use.
        /// ParameterId instance is used to tell if a prm of type short, medium, long, hole, or offset is being used.
        /// it is also used to describe the property as a default value for the controller.
        /// </summary>
        public ParameterID ParameterID
        {
            get
            {
                return _parameterid;
            }
        }

        public ToolboxSolver Solver { get { return _solver; } }

        /// <summary>
        /// Name of the rule
        /// </summary>
        public override string Name { get { return _rule_name; } set { _rule_name = value; } }
        /// <summary>
        /// List of display values.
        /// </summary>
        public List<DisplayValueItem> DisplayValues { get { return _display_values; } }


        /// <summary>
        /// Gets a list of values not including controller values
        /// </summary>
        public override List<string> Values
        {
            get
            {
                List<string> values = new List<string>();
                if (_display_values.Count > 0)
                {
                    foreach (DisplayValueItem dvi in _display_values)
                    {
                        values.Add(dvi.DisplayValue);
                    }
                }
                return values;
            }
        }

        private string _rule_name;
        private bool _is_controller;
        private bool _is_custom_property_rule;
        private bool _is_custom_property_suffix;
        private bool _is_custom_property_new_cfg_per_value;
        private string _model_dimension;
        private string _data_table;
        private string _on_features = null;
        private string _off_features = null;
        private string _order_by = null;
        private ParameterID _parameterid = null;
        private bool _isLengthParameter; // special workaround to handlel length property
        private bool _no_unit_convert; // Toolbox sets this for non distance properties

        private DisplayValueDefinition _display_value_definition;
        private RuleDependencies _dependencies;

        private RuleDisplayType _rule_display_type;
        private RuleConfigureType _rule_configure_type;
        private DataTableType_e _data_table_type;

        private DataRow[] _datarows;
        private int _datarow_index;
        private int _datarow_count;
        private List<DisplayValueItem> _display_values;
        private string _current_value;
        private string _filter;

        private bool _disabled; // prop manage disabled
        private ToolboxSolver _solver; // my link to the solver, more convenient to have it here than pass it in

    }


    /// <summary>
    /// Contains the display value, items can be multivalue or single valued
    /// Order counts, this lines up with source data table
    /// </summary>
    public class DisplayValueItem
    {
        /// <summary>
        /// Constructor for double display value, a7, a11, M6, M8
        /// </summary>
        /// <param name="sValue"></param>
        /// <param name="nIndex"></param>
        public DisplayValueItem(string sValue, int nIndex)
        {
            // This constructor leaves NumericValue at 0.
            _display_value = sValue;
            _datarow_index = nIndex;
        }

        /// <summary>
        /// Constructor for numeric display value, 6, 10, 12
        /// </summary>
        /// <param name="sValue"></param>
        /// <param name="nIndex"></param>
        /// <param name="nNumericValue"></param>
        public DisplayValueItem(string sValue, int nIndex, double nNumericValue)
        {
            _display_value = sValue;
            _datarow_index = nIndex;
            _numeric_display_value = nNumericValue;
        }

        /// <summary>
        /// For debugging.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return _display_value;
        }

        /// <summary>
        /// Gets the numeric display value, i.e. 6, 10, or 12.
        /// </summary>
        public double NumericValue { get { return _numeric_display_value; } }

        /// <summary>
        /// Gets/Sets the display value.
        /// </summary>
        public string DisplayValue { get { return _display_value; } set { _display_value = value; } }

        /// <summary>
        /// Gets the data row index.  Used for complete row lookup.
        /// </summary>
        public int DataRowIndex { get { return _datarow_index; } }

        private string _display_value;
        private int _datarow_index;
        private double _numeric_display_value;
    }
}

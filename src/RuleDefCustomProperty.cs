/*
 * Wraps one custom property definition as a rule row that holds either free edit text or an
 * ordered list of choices with a current index. A primary row is built from the definition and
 * fills its choice list once, with the default first. A secondary row has no definition; it
 * mirrors its parent's current suffix and reports itself as hidden. Solve re-derives the value:
 * for input properties it evaluates the default's display-value segments through the shared
 * solver, then applies a requested value if the row accepts it. CurrentValue, the Move methods,
 * Suffix and the material accessors all read through _value_index.
 */
using System;
using System.Collections.Generic;

namespace sldtoolboxdata
{
    public class RuleDefCustomProperty : RuleDefBase 
    {
        #region Member Variables

        /// <summary>
        /// Null on secondary rows, so members that read it without a check assume a primary row.
        /// </summary>
        private CustomPropertyDefinition  _custom_property_definition;

        // -------------------------------------------
        // Used if the Custom Property is an actual part feature (not a property)
        // -------------------------------------------
        private List<CustomPropertyValue> _prop_values;
        /// <summary>
        /// Holds the text for input-type properties; every other type keeps its choices in
        /// _prop_values instead.
        /// </summary>
        private string     _edit_value;

        // -------------------------------------------
        // Used si the Custom Property is a suffix
        // -------------------------------------------
        private RuleDefCustomProperty _parent;
        /// <summary>
        /// Index into _prop_values of the current choice. It starts at 0, which selects the default
        /// because iInitializeValues places the default first.
        /// </summary>
        private int _value_index;

        // -------------------------------------------
        // For calculated values
        // -------------------------------------------
        private DisplayValueDefinition _display_value_definition;
        /// <summary>
        /// Handed to display-value evaluation in Solve; the constructor stores it only after
        /// iInitializeValues, which does not use it.
        /// </summary>
        private ToolboxSolver _solver;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor for primary value row
        /// </summary>
        /// <param name="cpDef"></param>
        /// <param name="nIdx"></param>
        /// <param name="theList"></param>
        public RuleDefCustomProperty(
            CustomPropertyDefinition cpDef,
            int nIdx,
            RulesList theList,
            ToolboxSolver theSolver)
        {
            _custom_property_definition = cpDef;
            // Custom property rule ids start at 700 plus the index. When the solver's item part
            // number contains this marker, one more is added, so index 2 gives 703 instead of 702.
            if (theSolver!= null && theSolver.ToolBoxItem().PartNumberID.Contains("HSCHTS14586_ISO_BS_PN"))
            {
                RuleId = nIdx + 701;
            }
            else
            {
                RuleId = nIdx + 700;
            }
            ColumnName = RuleUtils.CreateValidColumnName(cpDef.Name, theList);
            // Must follow the assignment of _custom_property_definition, because initialization
            // reads the definition's type, default and values.
            iInitializeValues();
            _solver = theSolver;
        }

        /// <summary>
        /// Constructor for secondary value rows
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="nIdx"></param>
        public RuleDefCustomProperty(RuleDefCustomProperty parent, int nIdx, ToolboxSolver theSolver)
        {
            // Secondary rows always use the plain 700 offset and never build their own choice
            // list; their text comes from the parent.
            RuleId = nIdx + 700;
            _parent = parent;
            _solver = theSolver;
        }

        /// <summary>
        /// For input types, copies the default text and, when it is non-empty, parses it into a
        /// display-value definition for Solve. Any other type gets a choice list: the first entry
        /// flagged default goes first, then every enabled non-default entry in definition order. A
        /// disabled default is still added, and later defaults are dropped. Example: A, B
        /// (default), C (disabled), D gives B, A, D.
        /// </summary>
        private void iInitializeValues()
        {
            if (_custom_property_definition.Type == CustomPropertyType.eInput)
            {
                _edit_value = _custom_property_definition.DefaultValue;
                if (_custom_property_definition.DefaultValue != "")
                {
                    _display_value_definition = new DisplayValueDefinition(_custom_property_definition.DefaultValue);
                }
            }
            else
            {
                _prop_values = new List<CustomPropertyValue>();
                foreach (CustomPropertyValue val in _custom_property_definition.Values)
                {
                    if (val.Default)
                    {
                        _prop_values.Add(val);
                        break;
                    }
                }
                foreach (CustomPropertyValue val in _custom_property_definition.Values)
                {
                    if ((val.Default == false) && (val.Enabled))
                    {
                        _prop_values.Add(val);
                    }
                }
            }
        }
        #endregion

        #region Public Methods
        public override string CurrentValue
        {
            get 
            {
                // A secondary row shows the configuration suffix of whatever its parent currently
                // has selected.
                if (_parent != null)
                    return _parent.Suffix;

                if (_custom_property_definition.Type == CustomPropertyType.eChoiceList)
                {
                    // Nothing is selected while the list has no values.
                    return _value_index < _prop_values.Count ? _prop_values[_value_index].Value : "";
                }
                // Input types, and any type that is neither a choice list nor a secondary row,
                // return the edit text.
                return _edit_value;
            }
            set
            {
                // On a secondary row there is no definition, so assignments are ignored.
                if (_custom_property_definition != null)
                {
                    if (_custom_property_definition.Type == CustomPropertyType.eInput)
                    {
                        _edit_value = value;
                    }
                    else if (_custom_property_definition.Type == CustomPropertyType.eChoiceList)
                    {
                        // The first entry whose text equals the value becomes the selection; a
                        // value that is not in the list keeps the previous selection.
                        int nPreviousIndex = _value_index;
                        _value_index = 0;
                        foreach (CustomPropertyValue val in _prop_values)
                        {
                            if (val.Value == value)
                            {
                                break;
                            }
                            _value_index++;
                        }
                        // Example: for the list X, Y, Z, assigning "Y" stops the loop at index 1.
                        // Assigning "Q" runs the loop to 3, which equals Count, so the previous
                        // index is restored.
                        if (_value_index == _prop_values.Count)
                        {
                            _value_index = nPreviousIndex;
                        }
                    }
                }
            }
        }

        internal string Suffix
        {
            get 
            {
                // Reads the configuration suffix of the current choice; secondary rows read it
                // through CurrentValue and Values.
                return _prop_values[_value_index].CfgSuffix;
            }
        }

        /// <summary>
        /// True only when the whole default is wrapped in angle brackets and the text between the
        /// first '&lt;' and the first '&gt;' equals this row's Name case-sensitively, e.g.
        /// "&lt;Length&gt;" on a property named Length.
        /// </summary>
        public bool HasSpecialSyntax()
        {
            bool bFoundOne = false;
            if (_custom_property_definition.DefaultValue.StartsWith("<") &&
                _custom_property_definition.DefaultValue.EndsWith(">"))
            {
                int nStart = _custom_property_definition.DefaultValue.IndexOf("<");
                int nEnd = _custom_property_definition.DefaultValue.IndexOf(">");
                if (String.Compare(_custom_property_definition.DefaultValue.Substring(nStart + 1, nEnd - (nStart + 1)), Name) == 0)
                    return true;
            }
            return bFoundOne;
        }

        /// <summary>
        /// Parses the default afresh on each call rather than reusing _display_value_definition,
        /// and returns true at the first calculated segment. Non-input types and empty defaults
        /// give false.
        /// </summary>
        public bool IsCalulatedValue()
        {
            bool isCalulatedvalue = false;
            if (_custom_property_definition.Type == CustomPropertyType.eInput && _custom_property_definition.DefaultValue != null && _custom_property_definition.DefaultValue !="")
            {
                DisplayValueDefinition display_value_definition = new DisplayValueDefinition(_custom_property_definition.DefaultValue);
                if (display_value_definition != null)
                {
                    foreach (DisplayValueSegment segment in display_value_definition)
                    {
                        if (segment.IsCalculatedValue)
                            return true;
                    }
                }
            }
            return isCalulatedvalue;
        }

        /// <summary>
        /// A list with a single entry counts as one value. Input types leave _prop_values null and
        /// give false.
        /// </summary>
        public override bool HasMultipleValues
        {
            get 
            {
                if (_parent != null)
                    return false;
                if (_prop_values == null)
                    return false;
                return (_prop_values.Count > 1);
            }
        }

        /// <summary>
        /// Builds a new list on each call: the edit text for input types, the parent's suffix for
        /// secondary rows, otherwise every choice text in list order. The list is empty when there
        /// are no choices.
        /// </summary>
        public override List<string> Values 
        {
            get 
            {
                List<string> list = new List<string>();
                if (_custom_property_definition != null && _custom_property_definition.Type == CustomPropertyType.eInput)
                {
                    list.Add(_edit_value);
                }
                else
                {
                    if (_parent != null)
                    {
                        list.Add(_parent.Suffix);
                    }
                    else if (_prop_values != null && _prop_values.Count > 0)
                    {
                        foreach (CustomPropertyValue val in _prop_values)
                        {
                            list.Add(val.Value);
                        }
                    }
                }
                return list;
             }
        }

        public override ErrorEnums Solve(
            ref String sErrorMessage,
            SolveValueMethod eSolveMethod,
            string sSolveMethodValue,
            bool bErrorOnEmptyValues)
        {
			// Every method except eUseOldValue resets the selection to the first entry, which is
			// the default when one exists.
			if (eSolveMethod != SolveValueMethod.eUseOldValue)
            {
				_value_index = 0;
            }

            // -------------------------------------------
            // Edit values are much easier...
            // -------------------------------------------
            if (_custom_property_definition != null && _custom_property_definition.Type == CustomPropertyType.eInput)
            {
                // Captured before _edit_value is overwritten with the default, so that
                // eUseOldValue can put it back.
                string oldvalue = CurrentValue;

                string sdefaultvalue = _custom_property_definition.DefaultValue;
                _edit_value = _custom_property_definition.DefaultValue;
                string currentvalue = "";
                bool DisplayLevelChanged = false;

                
                // When the default had text, the value is rebuilt by evaluating the segments
                // against the solver and concatenating each segment's item value. Otherwise the
                // plain default or the old value is used.
                if (_display_value_definition != null )
                {
                    _display_value_definition.Evaluate(_solver);
                    foreach (DisplayValueSegment segment in _display_value_definition)
                    {
                        string svalue =  segment.GetItemValue(_solver, 1, ref DisplayLevelChanged);
                        currentvalue += svalue;
                    }
                }
                else if (eSolveMethod == SolveValueMethod.eUseDefaultValue)
                {
                    currentvalue = sdefaultvalue; 
                
                }
                else {
                    currentvalue = oldvalue;
                }
                CurrentValue = currentvalue;
            }
            
            // A requested value replaces the result only if it is accepted. For secondary rows it
            // must be among the parent's values. For primary rows it must be among this row's
            // Values, or any text is taken for an input property flagged NewCfgPerValue under
            // eUseOldValue.
            if (! String.IsNullOrEmpty(sSolveMethodValue))
            {
                if (_parent != null)
                {
                    if (_parent.Values != null && _parent.Values.Contains(sSolveMethodValue))
                    {
                        CurrentValue = sSolveMethodValue;
                    }
                }
                else
                {
                    if (Values != null && Values.Contains(sSolveMethodValue))
                    {
                        CurrentValue = sSolveMethodValue;
                    }
                    else
                    {
                        if (Values != null &&
                             _custom_property_definition.Type == CustomPropertyType.eInput &&
                            _custom_property_definition.NewCfgPerValue &&
                            eSolveMethod == SolveValueMethod.eUseOldValue)
                        {
                            CurrentValue = sSolveMethodValue;
                        }
                    }
                }
            }
            // There is no failure path: the result is always eOk and sErrorMessage is left
            // untouched.
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// At the last entry it returns false without moving, so callers can step until false to
        /// visit every choice.
        /// </summary>
        public override bool MoveToNextValue()
        {
            if (_value_index == _prop_values.Count - 1)
                return false;

            _value_index++;
            return true;
        }

        /// <summary>
        /// At the first entry it returns false without moving, mirroring MoveToNextValue.
        /// </summary>
        public override bool MoveToPreviousValue()
        {
            if (_value_index == 0)
                return false;

            _value_index--;
            return true;
        }

        /// <summary>
        /// Only primary rows appear in the table, and a choice list only when it makes a new
        /// configuration per value. Input types always appear.
        /// </summary>
        public override bool ShowInConfigTable 
        {
            get 
            {
                if (_parent != null)
                    return false;
                if (_custom_property_definition == null)
                    return false;
                if (_custom_property_definition.NewCfgPerValue == false &&
                    _custom_property_definition.Type == CustomPropertyType.eChoiceList)
                    return false;
                return true;
            }
        }

        public override bool ShowInPropertyManager 
        {
            get 
            {
                if (_parent != null)
                    return false;
                if (_custom_property_definition != null &&
                    _custom_property_definition.ShowInPropMgr == false)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Secondary rows and input types always have a value. A choice list has one only when the
        /// definition says to add it as a configuration property.
        /// </summary>
        public bool HasValue 
        {
            get 
            { 
                if (_parent != null)
                    return true;
                if (_custom_property_definition.Type == CustomPropertyType.eInput)
                    return true;
                if (_custom_property_definition.AddAsCfgProperty && _parent == null)
                    return true;
                return false;
            }
        }
        public override ModelFeatureType FeatureType 
        {
            get { return ModelFeatureType.eCustomProperty; }
        }

        public bool IsMaterial
        {
            get { return _custom_property_definition == null ? false : _custom_property_definition.IsMaterial; }
        }

        /// <summary>
        /// Like Suffix, these read the current entry of _prop_values, so they need a primary row
        /// whose type builds a choice list.
        /// </summary>
        public string MaterialDB 
        {
            get { return _prop_values[_value_index].MaterialDB; }
        }

        public string MaterialName
        {
            get { return _prop_values[_value_index].MaterialName; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The display type is derived from the row and cannot be assigned; the setter throws.
        /// </summary>
        public override RuleDisplayTypeEnum DisplayType 
        {
            get
            {
                if (_parent != null)
                    return RuleDisplayTypeEnum.Hidden;

                if (_custom_property_definition.Type == CustomPropertyType.eChoiceList)
                {
                    return RuleDisplayTypeEnum.StringCombo;
                }
                else
                {
                    return RuleDisplayTypeEnum.Edit;
                }
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Secondary rows report the parent's name; renaming is not supported and throws.
        /// </summary>
        public override String Name 
        {
            get
            {
                if (_parent != null)
                    return _parent.Name;
                return _custom_property_definition.Name;
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Example: a property Finish whose current value is "Red" saves "Finish=Red". A secondary
        /// row under it saves "Finish_suffix=" followed by the parent's current suffix.
        /// </summary>
        public override string SaveValue
        {
            get
            {
                if (_parent != null)
                    return string.Format("{0}_suffix={1}", Name, CurrentValue);
                else
                    return string.Format("{0}={1}", Name, CurrentValue);
            }
        }

        /// <summary>
        /// No checks are made; every row reports itself valid.
        /// </summary>
        public override bool IsValid(ref String errorMessage)
        {
            return true;
        }

        public CustomPropertyDefinition CustomPropertyDefinition
        {
            get
            {
                return _custom_property_definition;
            }
        }

        #endregion

    }
}

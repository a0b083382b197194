/*
 * Holds one custom property definition: its name, type, configuration flags and an observable list
 * of CustomPropertyValue rows, and keeps that state consistent as it is edited. Equality and
 * hashing rest only on a Guid, while CompareTo compares the content. CopyValues and
 * CopyValuesOnEdit merge an edited copy back into this instance and OR change flags into a
 * CustomPropertyChangeType, which RegenRequired then reads to decide whether configurations must
 * be rebuilt. Most property setters go through OnPropertyChanged, which raises PropertyChanged,
 * fires the custom change event and marks the object Dirty. For choice lists with blank rows
 * switched on, a group of helpers keeps an editable empty row at the end of the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data.SQLite;
using System.ComponentModel;

namespace sldtoolboxdata
{
    /// <summary>
    /// Serialization skips the fields marked NonSerialized, so a deserialized instance starts with
    /// Dirty, Deleted, New, Saved and AddEmptyValue all false and with no event subscribers.
    /// </summary>
    [Serializable]
    public class CustomPropertyDefinition : INotifyPropertyChanged, ICloneable, IComparable<CustomPropertyDefinition>
    {
        private string _name;
        private CustomPropertyType _type;
        private bool _add_as_cfg_property;
        private bool _new_cfg_per_value;
        private bool _show_in_prop_mgr;
        private bool _is_material;
        [NonSerialized]
        private bool _add_empty_value;
        /// <summary>
        /// Sole identity of the definition: Equals, GetHashCode and Clone all use it, so a clone
        /// equals its source.
        /// </summary>
        private Guid _guid;
        /// <summary>
        /// May be null. The Values getter creates it on demand, but several members read the field
        /// directly and treat null as "no values". The DefaultValue setter can reset it to null.
        /// </summary>
        private ObservableCollection<CustomPropertyValue> _values;
        private ObservableCollection<bool> _enableValues;
        //don't serialize these off..
        [NonSerialized]
        private bool _dirty;
        [NonSerialized]
        private bool _deleted;
        [NonSerialized]
        private bool _new;   //don't serialize
        [NonSerialized]
        private bool _saved;

        //used to create new an empty object
        public CustomPropertyDefinition()
        {
            // A fresh definition is dirty, new and unsaved, and gets a new Guid, so it never
            // equals any existing definition.
            _name = "";
            _add_as_cfg_property = true;
            _new_cfg_per_value = false;
            _type = CustomPropertyType.eInput;
            _is_material = false;
            _show_in_prop_mgr = true;
            _dirty = true;
            _new = true;
            _saved = false;
            this._guid = System.Guid.NewGuid();
            _add_empty_value = false;
        }

        //used to create existing objects based on database
        public CustomPropertyDefinition(string sName, CustomPropertyType eType, bool bAddCfg, bool bNewCfgPerValue, bool bShwInPropMgr, bool bIsMaterial, Guid uniqueID)
        {
            // Rebuilds a stored definition: clean, not new and saved, keeping the passed Guid so
            // it equals other instances of the same record. No list is created here; _values stays
            // null until rows are added or Values is read.
            this._name = sName;
            this._type = eType;
            this._add_as_cfg_property = bAddCfg;
            this._new_cfg_per_value = bNewCfgPerValue;
            this._is_material = bIsMaterial;
            this._show_in_prop_mgr = bShwInPropMgr;
            this._dirty = false;
            this._new = false;
            this._saved = true;
            this._add_empty_value = false;
            this._guid = uniqueID;
        }

        public override bool Equals(Object obj)
        {
            // Only UniqueID counts, so two definitions with different names but the same Guid are
            // equal. Non-definitions and null give false.
            CustomPropertyDefinition other = obj as CustomPropertyDefinition;
            if (other != null && this.UniqueID == other.UniqueID)
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            // Hashes the same Guid that Equals compares, so equal objects hash alike.
            return _guid.GetHashCode();
        }

        /// <summary>
        /// Merges the copy into this instance. Flags are ORed into nChanges, so bits the caller
        /// passed in are kept. Name raises PropertyChanged. Type, AddAsCfgProperty and
        /// NewCfgPerValue are written to their fields directly, so their setters' side effects (row
        /// removal, suffix clearing) do not run. IsMaterial and ShowInPropMgr raise events but add
        /// no flag.
        /// </summary>
        public void CopyValues(CustomPropertyDefinition copy, ref CustomPropertyChangeType nChanges)
        {
            //Name Change
            if (_name != copy.Name)
            {
                _name = copy.Name;
                this.OnPropertyChanged("Name");
                nChanges = nChanges | CustomPropertyChangeType.ChangePropertyTitle;
            }

            //Type Change
            if (_type != copy.Type)
            {
                _type = copy.Type;
                nChanges = nChanges | CustomPropertyChangeType.ChangePropertyType;
            }
            if (_add_as_cfg_property != copy.AddAsCfgProperty)
            {
                _add_as_cfg_property = copy.AddAsCfgProperty;
                nChanges = nChanges | CustomPropertyChangeType.ChangeAddCfgProperty;

            }
            if (_new_cfg_per_value != copy.NewCfgPerValue)
            {
                _new_cfg_per_value = copy.NewCfgPerValue;
                nChanges = nChanges | CustomPropertyChangeType.ChangeNewCfgPerValue;
            }
            if (_is_material != copy.IsMaterial)
            {
                _is_material = copy.IsMaterial;
                //property doesn't affect rebuild.
                this.OnPropertyChanged("IsMaterial");
            }
            if (_show_in_prop_mgr != copy.ShowInPropMgr)
            {
                _show_in_prop_mgr = copy.ShowInPropMgr;
                //property doesn't affect rebuild.
                this.OnPropertyChanged("ShowInPropMgr");
            }
            // Counts come from ValuesCount, which skips deleted rows. Example: 3 live rows here
            // and 2 in the copy give RemovePropertyValue. With equal counts, each live row here
            // must match some live row in the copy by ==; the first miss sets ChangePropertyValue
            // and ends the scan.
            if (_values != null)
            {
                //property values changed
                if (copy.Values == null)
                    nChanges = nChanges | CustomPropertyChangeType.RemovePropertyValue;
                else if ((this.ValuesCount) > copy.ValuesCount)
                    nChanges = nChanges | CustomPropertyChangeType.RemovePropertyValue;
                else if ((this.ValuesCount) < copy.ValuesCount)
                    nChanges = nChanges | CustomPropertyChangeType.AddPropertyValue;
                else
                {
                    // Reset for each source row, so one unmatched row is enough to flag a change.
                    bool bFound = false;
                    foreach (CustomPropertyValue srcValue in _values)
                    {
                        if (srcValue.Deleted == false)
                        {
                            bFound = false;
                            foreach (CustomPropertyValue destValue in copy.Values)
                            {
                                if (destValue.Deleted == false)
                                {
                                    if (srcValue == destValue)
                                    {
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (!bFound)
                            {
                                nChanges = nChanges | CustomPropertyChangeType.ChangePropertyValue;
                                break;
                            }
                        }
                    }
                }
            }
            else if (copy.Values != null)
                nChanges = nChanges | CustomPropertyChangeType.AddPropertyValue;

            // The old list is dropped and rebuilt from the copy. Rows with a blank Value or marked
            // Deleted are left out, so if none qualify _values ends up null.
            _values = null;

            // copy custom values to existing definition if not empty
            foreach (CustomPropertyValue copyValue in copy.Values)
            {
                if (!string.IsNullOrEmpty(copyValue.Value) && !copyValue.Deleted)
                {
                    if (_values == null)
                        _values = new ObservableCollection<CustomPropertyValue>();
                    // The copy's own row objects are added, not clones, so both definitions share
                    // them, and this Dirty flag is set on the shared object.
                    copyValue.Dirty = true;
                    _values.Add(copyValue);
                }
            }

            // Value-level notifications fire when any of these bits is set in nChanges, including
            // bits that were already set on entry.
            if ((nChanges & CustomPropertyChangeType.AddPropertyValue) == CustomPropertyChangeType.AddPropertyValue ||
                (nChanges & CustomPropertyChangeType.RemovePropertyValue) == CustomPropertyChangeType.RemovePropertyValue || (nChanges & CustomPropertyChangeType.ChangePropertyValue) == CustomPropertyChangeType.ChangePropertyValue)
            {
                this.OnPropertyChanged("Values");
                this.OnPropertyChanged("DefaultValue");
            }
            // Set even when nothing differed, so every merge leaves the object dirty.
            this.Dirty = true;
        }

        /// <summary>
        /// Same field and flag logic as CopyValues, but the rows added here are clones, so the
        /// copy's collection stays independent. Afterwards each new row takes Enabled, Definition
        /// and Default from the matching previous row.
        /// </summary>
        public void CopyValuesOnEdit(CustomPropertyDefinition copy, ref CustomPropertyChangeType nChanges)
        {
            //Name Change
            if (_name != copy.Name)
            {
                _name = copy.Name;
                this.OnPropertyChanged("Name");
                nChanges = nChanges | CustomPropertyChangeType.ChangePropertyTitle;
            }

            //Type Change
            if (_type != copy.Type)
            {
                _type = copy.Type;
                nChanges = nChanges | CustomPropertyChangeType.ChangePropertyType;
            }
            if (_add_as_cfg_property != copy.AddAsCfgProperty)
            {
                _add_as_cfg_property = copy.AddAsCfgProperty;
                nChanges = nChanges | CustomPropertyChangeType.ChangeAddCfgProperty;

            }
            if (_new_cfg_per_value != copy.NewCfgPerValue)
            {
                _new_cfg_per_value = copy.NewCfgPerValue;
                nChanges = nChanges | CustomPropertyChangeType.ChangeNewCfgPerValue;
            }
            if (_is_material != copy.IsMaterial)
            {
                _is_material = copy.IsMaterial;
                //property doesn't affect rebuild.
                this.OnPropertyChanged("IsMaterial");
            }
            if (_show_in_prop_mgr != copy.ShowInPropMgr)
            {
                _show_in_prop_mgr = copy.ShowInPropMgr;
                //property doesn't affect rebuild.
                this.OnPropertyChanged("ShowInPropMgr");
            }
            if (_values != null)
            {
                //property values changed
                if (copy.Values == null)
                    nChanges = nChanges | CustomPropertyChangeType.RemovePropertyValue;
                else if ((this.ValuesCount) > copy.ValuesCount)
                    nChanges = nChanges | CustomPropertyChangeType.RemovePropertyValue;
                else if ((this.ValuesCount) < copy.ValuesCount)
                    nChanges = nChanges | CustomPropertyChangeType.AddPropertyValue;
                else
                {
                    bool bFound = false;
                    foreach (CustomPropertyValue srcValue in _values)
                    {
                        if (srcValue.Deleted == false)
                        {
                            bFound = false;
                            foreach (CustomPropertyValue destValue in copy.Values)
                            {
                                if (destValue.Deleted == false)
                                {
                                    if (srcValue == destValue)
                                    {
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (!bFound)
                            {
                                nChanges = nChanges | CustomPropertyChangeType.ChangePropertyValue;
                                break;
                            }
                        }
                    }
                }
            }
            else if (copy.Values != null)
                nChanges = nChanges | CustomPropertyChangeType.AddPropertyValue;

            // Snapshot of the current rows, taken before _values is replaced, so their state can
            // be carried over to the new rows.
            ObservableCollection<CustomPropertyValue> hold = new ObservableCollection<CustomPropertyValue>();
            // keep the current values to restore their state afterwards
            if (_values != null)
                foreach (CustomPropertyValue value in _values)
                    hold.Add(value);
            _values = null;

            // copy custom values to existing definition if not empty
            foreach (CustomPropertyValue copyValue in copy.Values)
            {
                if (!string.IsNullOrEmpty(copyValue.Value) && !copyValue.Deleted)
                {
                    if (_values == null)
                        _values = new ObservableCollection<CustomPropertyValue>();
                    copyValue.Dirty = true;
                    // Dirty is set on the copy's row before cloning. The clone is what gets
                    // stored, so later edits to the copy's rows do not reach this definition.
                    _values.Add(copyValue.Clone() as CustomPropertyValue);
                }
            }

            // A new row matches an old one by hasSameValue or by equal ValueID. Example: an old
            // default row with ValueID 3 is renamed in the copy and still has ValueID 3, so it
            // keeps its Default flag. The break only ends the inner loop, so if several old rows
            // match one new row, the last one's state wins.
            foreach (CustomPropertyValue oldValue in hold)
                if (_values != null)
                    foreach (CustomPropertyValue newValue in _values)
                        if (newValue.hasSameValue(oldValue) || newValue.ValueID == oldValue.ValueID)
                        {
                            newValue.Enabled = oldValue.Enabled;
                            // The clone is pointed back at the owner recorded on the old row
                            // instead of whatever the copy's row referenced.
                            newValue.Definition = oldValue.Definition;
                            newValue.resetDefault(oldValue.Default);
                            break;
                        }

            if ((nChanges & CustomPropertyChangeType.AddPropertyValue) == CustomPropertyChangeType.AddPropertyValue ||
                (nChanges & CustomPropertyChangeType.RemovePropertyValue) == CustomPropertyChangeType.RemovePropertyValue || (nChanges & CustomPropertyChangeType.ChangePropertyValue) == CustomPropertyChangeType.ChangePropertyValue)
            {
                this.OnPropertyChanged("Values");
                this.OnPropertyChanged("DefaultValue");
            }
            this.Dirty = true;
        }

        // Returns true if the type of change requires
        // a rebuild of all configurations
        public bool RegenRequired(
                    CustomPropertyChangeType eType)
        {
            ///////////////////
            // Add To Cfg
            ///////////////////
            if ((eType & CustomPropertyChangeType.ChangeAddCfgProperty) ==
                CustomPropertyChangeType.ChangeAddCfgProperty)
                return true;

            ///////////////////
            // New Config Per Value
            ///////////////////
            if ((eType & CustomPropertyChangeType.ChangeNewCfgPerValue) ==
                CustomPropertyChangeType.ChangeNewCfgPerValue)
                return true;

            ///////////////////
            // Change To New Property
            ///////////////////
            if ((eType & CustomPropertyChangeType.AddProperty) ==
                CustomPropertyChangeType.AddProperty)
                return true;

            ///////////////////
            // Property's Type Was Changed
            ///////////////////
            if ((eType & CustomPropertyChangeType.ChangePropertyType) ==
                CustomPropertyChangeType.ChangePropertyType)
                return true;

            // A Type whose underlying value is 0 always needs a rebuild, whatever flags are set.
            // The Type setter handles the same value specially.
            if (((int)this.Type == 0))
                return true;

            // Example: with only ChangePropertyTitle set and a non-zero Type, the result is false
            // when NewCfgPerValue is off and true when it is on.
            if (NewCfgPerValue)
            {
                //Because you are creating new configurations per value,
                //ANY change to a value in the table requires regens
                //or assigning an existing value to a configuration

                if ((eType & CustomPropertyChangeType.AddPropertyValue) ==
                    CustomPropertyChangeType.AddPropertyValue ||
                    (eType & CustomPropertyChangeType.ChangePropertyValue) ==
                     CustomPropertyChangeType.ChangePropertyValue ||
                     (eType & CustomPropertyChangeType.RemovePropertyValue) ==
                      CustomPropertyChangeType.RemovePropertyValue ||
                      (eType & CustomPropertyChangeType.EnablePropertyValue) ==
                       CustomPropertyChangeType.EnablePropertyValue ||
                       (eType & CustomPropertyChangeType.ChangePropertyTitle) ==
                        CustomPropertyChangeType.ChangePropertyTitle ||
                        (eType & CustomPropertyChangeType.ChangeDefaultValue) ==
                        CustomPropertyChangeType.ChangeDefaultValue ||
                        (eType & CustomPropertyChangeType.AssignProperty) ==
                        CustomPropertyChangeType.AssignProperty)
                {
                    return true;
                }
            }
            // Anything else, such as IsMaterial or ShowInPropMgr edits (which add no flag in the
            // copy methods), needs no rebuild.
            return false;
        }

        /// <summary>
        /// Returns the first problem found, checked in this order: empty name, numeric name, then
        /// the choice-list value rules.
        /// </summary>
        public ErrorEnums IsValid()
        {
            if (string.IsNullOrEmpty(this._name))
                return ErrorEnums.eErrorEmptyCustomPropertyName;

            int n = 0;
            // Names that parse as an integer from 0 to 10000 are rejected. Example: "42" fails,
            // while "-5", "10001" and "42a" pass.
            if (int.TryParse(this._name, out n) && n >= 0 && n <= 10000)
                return ErrorEnums.eErrorInvalidCustomPropertyName;

            // Only choice lists have their values checked; every other type with a valid name
            // returns eOk.
            if (this._type == CustomPropertyType.eChoiceList)
            {
                // check for at least one value
                int ValuesFound = 0;
                // check for duplicates
                foreach (CustomPropertyValue value in Values)
                {
                    // Deleted rows are skipped. A blank or whitespace Value is allowed only on the
                    // last entry of Values and only when the list holds more than one entry,
                    // deleted ones included. A blank anywhere else, or as the only entry, returns
                    // eErrorBlankCustomPropertyValue.
                    if (!value.Deleted)
                    {
                        // for the last element in the list, allow it to be blank
                        if (string.IsNullOrEmpty(value.Value) || string.IsNullOrWhiteSpace(value.Value))
                            if (Values.Count > 1 && value == Values[Values.Count - 1])
                                continue;
                            else
                                return ErrorEnums.eErrorBlankCustomPropertyValue;
                        // With IsMaterial on, every live non-blank row needs a material name.
                        if (_is_material && string.IsNullOrEmpty(value.MaterialName))
                            return ErrorEnums.eErrorNoMaterialCustomPropertyValue;
                        // Pairwise, case-insensitive check against every other live row, the
                        // trailing blank row included. Example: "Steel" and "steel" give the
                        // duplicate-value error. With NewCfgPerValue on, two rows that both have
                        // empty suffixes compare equal, so they give the duplicate-suffix error.
                        foreach (CustomPropertyValue custValue in Values)
                        {
                            if (!custValue.Deleted && !(value == custValue))
                            {
                                if (string.Compare(value.Value, custValue.Value, true) == 0)
                                    return ErrorEnums.eErrorDuplicateCustomPropertyValue;

                                if (_new_cfg_per_value)
                                {
                                    if (string.Compare(value.CfgSuffix, custValue.CfgSuffix, true) == 0)
                                        return ErrorEnums.eErrorDuplicateCustomPropertySuffix;
                                }
                            }
                        }
                        // Counts only live, non-blank rows. A list holding just a trailing blank
                        // row plus deleted rows still gets eErrorNoCustomPropertyValues.
                        ValuesFound++;
                    }
                }
                if (ValuesFound == 0)
                    return ErrorEnums.eErrorNoCustomPropertyValues;
            }
            return ErrorEnums.eOk;
        }

        public void RemoveCustomPropertyValue(CustomPropertyValue whichOne)
        {
            // The row is flagged Deleted first, so the default-reassignment loop below skips it.
            whichOne.Deleted = true;
            // If the removed row was the default, the first remaining live row becomes the default
            // and all other live rows are cleared.
            if (whichOne.Default) // this was a default entry
            { // pick the first non-deleted and make it the default
                bool found = false;
                foreach (CustomPropertyValue value in Values)
                {
                    if (!value.Deleted)
                    {
                        if (!found)
                        {
                            value.Default = true;
                            found = true;
                        }
                        else
                            value.Default = false;
                    }
                }
            }
            // The loop stops right after Remove, because continuing to enumerate an
            // ObservableCollection after changing it would throw.
            foreach (CustomPropertyValue value in Values)
                if (value == whichOne)
                {
                    Values.Remove(whichOne);
                    break;
                }
            OnPropertyChanged("Values");
            // A blank row is appended only where blank rows are on and none is left.
            if (this._add_empty_value && _type == CustomPropertyType.eChoiceList && !hasEmptyValue())
                this.AddCustomPropertyValue(new CustomPropertyValue(this));
        }

        /// <summary>
        /// True only when blank rows are on, the type is a choice list, and some row (deleted ones
        /// included) has a null or empty Value. Otherwise false.
        /// </summary>
        public bool hasEmptyValue()
        {
            bool empty_value = false;
            if (this._add_empty_value && _type == CustomPropertyType.eChoiceList)
                foreach (CustomPropertyValue value in Values)
                {
                    if (!string.IsNullOrEmpty(value.Value))
                        continue;
                    else
                    {
                        return true;
                    }
                }
            return empty_value;
        }

        /// <summary>
        /// Builds a row owned by this definition and appends it. Unlike the internal overload it
        /// raises no notification and leaves Dirty unchanged.
        /// </summary>
        public CustomPropertyValue AddCustomPropertyValue
            (string sValue, string sCfgSuffix,
            string sMaterialName, string sMaterialDB,
            int nValueID, int nIndex)
        {
            CustomPropertyValue value
                = new CustomPropertyValue(sValue,
                            sCfgSuffix,
                            sMaterialName,
                            sMaterialDB,
                            nValueID, nIndex, this);
            Values.Add(value);
            return value;
        }

        /// <summary>
        /// Raising "Values" here also fires the custom change event and sets Dirty, through
        /// OnPropertyChanged.
        /// </summary>
        internal void AddCustomPropertyValue(CustomPropertyValue newValue)
        {
            Values.Add(newValue);
            OnPropertyChanged("Values");
        }

        /// <summary>
        /// The change event fires first, then blank-row upkeep runs. If CheckAddBlankRow appends a
        /// row, the events fire again.
        /// </summary>
        public void OnPropertyValueChanged()
        {
            if (OnCustomPropertyDefinitionChanged != null)
                OnCustomPropertyDefinitionChanged();
            EnableBlankRow(NewCfgPerValue, IsMaterial);
            CheckAddBlankRow();
        }

        /// <summary>
        /// The parameters hide the NewCfgPerValue and IsMaterial properties of the same names, so
        /// the caller's arguments decide the mode. At most one row is switched to UIEnabled before
        /// the loop stops.
        /// </summary>
        internal void EnableBlankRow(bool NewCfgPerValue, bool IsMaterial)
        {
            if (this._add_empty_value && _type == CustomPropertyType.eChoiceList)
                foreach (CustomPropertyValue value in Values)
                {
                    // An empty-Value row that already has its required suffix or material is
                    // skipped. Otherwise it is enabled and the walk ends. With neither mode on,
                    // the first empty row ends the walk whether or not it was already enabled.
                    if (string.IsNullOrEmpty(value.Value)) // empty value property
                    {
                        if (NewCfgPerValue && IsMaterial)
                        {
                            if (!string.IsNullOrEmpty(value.CfgSuffix) || !string.IsNullOrEmpty(value.MaterialName))
                                continue;
                            value.UIEnabled = true;
                            break;
                        }
                        if (NewCfgPerValue)
                        {
                            if (!string.IsNullOrEmpty(value.CfgSuffix))
                                continue;
                            value.UIEnabled = true;
                            break;
                        }
                        if (IsMaterial)
                        {
                            if (!string.IsNullOrEmpty(value.MaterialName))
                                continue;
                            value.UIEnabled = true;
                            break;
                        }
                        if (value.UIEnabled)
                            break;
                        value.UIEnabled = true;
                        break;
                    }
                    // Reached only for rows with a non-empty Value. The first one that is
                    // whitespace, or that lacks a required suffix or material, and is not yet
                    // enabled gets enabled. Example: with NewCfgPerValue on, a row "A" with no
                    // suffix is enabled.
                    if (string.IsNullOrWhiteSpace(value.Value) || ((NewCfgPerValue && string.IsNullOrWhiteSpace(value.CfgSuffix)) || (IsMaterial && string.IsNullOrEmpty(value.MaterialName))))
                        if (!value.UIEnabled)
                        {
                            value.UIEnabled = true;
                            break;
                        }
                }
        }

        /// <summary>
        /// Appends one enabled blank row only if every row, deleted ones included, has a Value plus
        /// any suffix or material name the flags require. A single incomplete row means nothing is
        /// added.
        /// </summary>
        internal void CheckAddBlankRow()
        {
            if (this._add_empty_value && _type == CustomPropertyType.eChoiceList)
            {
                foreach (CustomPropertyValue value in Values)
                {
                    if (string.IsNullOrEmpty(value.Value))
                        return;
                    if (_new_cfg_per_value && string.IsNullOrEmpty(value.CfgSuffix))
                        return;
                    if (_is_material && string.IsNullOrEmpty(value.MaterialName))
                        return;
                }
                CustomPropertyValue newValue = new CustomPropertyValue(this);
                newValue.UIEnabled = true;
                AddCustomPropertyValue(newValue);
            }
        }

        /// <summary>
        /// Any incomplete row stops the method at once, but rows visited before it have already
        /// been set UIEnabled.
        /// </summary>
        internal void CheckAddNewBlankRow()
        {
            if (this._add_empty_value && _type == CustomPropertyType.eChoiceList)
            {
                int showntValues = 0;
                foreach (CustomPropertyValue value in Values)
                {
                    if ((string.IsNullOrEmpty(value.Value)) ||
                        (_new_cfg_per_value && string.IsNullOrEmpty(value.CfgSuffix)) ||
                        (_is_material && string.IsNullOrEmpty(value.MaterialName)))
                        return;
                    showntValues++;
                    value.UIEnabled = true;
                }
                // Pads to five rows, with only the first added blank row enabled. Example: 2
                // complete rows get 3 blanks added, the first of them enabled; 5 or more complete
                // rows get a single enabled blank.
                if (showntValues < 5)
                { // pad it out at least 5 blank values
                    for (int i = showntValues; i < 5; i++)
                    {
                        CustomPropertyValue newValue = new CustomPropertyValue(this);
                        if (i == showntValues)
                            newValue.UIEnabled = true;
                        this.AddCustomPropertyValue(newValue);
                    }
                }
                else
                {
                    CustomPropertyValue newValue = new CustomPropertyValue(this);
                    newValue.UIEnabled = true;
                    AddCustomPropertyValue(newValue);
                }
            }
        }

        /// <summary>
        /// Turning this off removes every row with an empty Value outright, saved ones included,
        /// without marking them Deleted and without raising any notification. Turning it on pads
        /// the list through CheckAddNewBlankRow.
        /// </summary>
        public bool AddEmptyValue
        {
            get
            {
                return _add_empty_value;
            }
            set
            {
                _add_empty_value = value;

                if (!_add_empty_value)
                {
                    // Walks backwards so each removal does not shift rows that have not been
                    // visited yet.
                    for (int i = Values.Count - 1; i >= 0; i--)
                    {
                        var item = Values[i];
                        if (string.IsNullOrEmpty(item.Value))
                            Values.Remove(item);
                    }
                }
                else
                    CheckAddNewBlankRow();
            }
        }

        public string Name
        {
            get { return this._name; }
            // No equality check, so assigning the same name still notifies and marks the object
            // dirty.
            set
            {
                this._name = value;
                OnPropertyChanged("Name");
            }
        }

        public CustomPropertyType Type
        {
            get { return this._type; }
            set
            {
                // Assigning the current type returns early, which keeps the existing rows.
                if (this._type == value)
                    return;
                this._type = value;
                if (_values != null)
                {
                    // A real type change discards the value list. Unsaved rows are removed, while
                    // saved rows stay in the collection marked Deleted.
                    for (int i = _values.Count - 1; i >= 0; i--)
                    {
                        var val = _values[i];
                        if (!val.Saved)
                            _values.Remove(val);
                        else
                            val.Deleted = true;
                    }
                }
                // Writes the field directly, bypassing the IsMaterial setter, so the rows keep
                // their material fields.
                if ((int)_type == 0)
                {
                    this._is_material = false;
                    OnPropertyChanged("IsMaterial");
                }
                if (_type == CustomPropertyType.eChoiceList)
                    CheckAddNewBlankRow();
                OnPropertyChanged("Type");
                OnPropertyChanged("DefaultValue");
            }
        }

        public string DefaultValue
        {
            get
            {
                // Returns the Value of the first row that is live, enabled and default, or "" if
                // there is none.
                if (_values == null || _values.Count == 0)
                    return "";
                foreach (CustomPropertyValue val in _values)
                    if (!val.Deleted && val.Enabled && val.Default)
                        return val.Value;
                return "";
            }
            set
            {
                if (this._values == null)
                    this._values = new ObservableCollection<CustomPropertyValue>();

                // An empty list gets one row holding the given value, flagged Default,
                // with ValueID 1 and index -1. Setting "" on a non-empty list discards every row.
                if (this._values.Count == 0)
                {
                    for (int i = 0; i < 1; i++)
                    {
                        // The new row is marked unsaved, so a later type change removes it instead
                        // of marking it Deleted.
                        CustomPropertyValue val = new CustomPropertyValue(value, String.Empty, String.Empty, String.Empty, 1, -1, this);
                        val.Dirty = true;
                        val.Saved = false;
                        val.Enabled = true;
                        val.Default = true;
                        this._values.Add(val);
                    }
                }
                else if (value == "")
                    _values = null;
                else
                {
                    // Overwrites the first entry even if it is Deleted. Other rows keep their
                    // Default flags, so the getter still returns the first qualifying row in list
                    // order.
                    _values[0].Value = value;
                    _values[0].Default = true;
                }

                OnPropertyChanged("DefaultValue");
            }
        }

        public bool AddAsCfgProperty
        {
            get { return this._add_as_cfg_property; }
            set
            {
                this._add_as_cfg_property = value;
                OnPropertyChanged("AddAsCfgProperty");
            }
        }

        public bool NewCfgPerValue
        {
            get { return this._new_cfg_per_value; }
            set
            {
                this._new_cfg_per_value = value;
                // Turning this off blanks every row's CfgSuffix. The blank-row check runs
                // afterwards because the completeness rule changes: with this on, rows lacking a
                // suffix count as incomplete and block a new blank row.
                if (!_new_cfg_per_value && _values != null)
                {
                    foreach (CustomPropertyValue val in _values)
                        val.CfgSuffix = "";
                }
                OnPropertyChanged("NewCfgPerValue");
                CheckAddBlankRow();
            }
        }

        public bool ShowInPropMgr
        {
            get { return this._show_in_prop_mgr; }
            set
            {
                this._show_in_prop_mgr = value;
                OnPropertyChanged("ShowInPropMgr");
            }
        }

        public bool IsMaterial
        {
            get { return this._is_material; }
            set
            {
                this._is_material = value;
                // Turning this off clears MaterialDB and MaterialName on every row. Unlike
                // NewCfgPerValue, no blank-row check follows.
                if (!_is_material && _values != null)
                {
                    foreach (CustomPropertyValue val in _values)
                    {
                        val.MaterialDB = "";
                        val.MaterialName = "";
                    }
                }
                OnPropertyChanged("IsMaterial");
            }
        }

        /// <summary>
        /// Counts only non-deleted rows, unlike Values.Count, which includes them. CopyValues
        /// compares with this count, while IsValid's last-entry rule uses Values.Count.
        /// </summary>
        public int ValuesCount
        {
            get
            {
                if (_values == null)
                    return 0;
                int nCount = 0;
                foreach (CustomPropertyValue val in _values)
                {
                    if (!val.Deleted)
                        nCount++;
                }
                return nCount;
            }
        }

        /// <summary>
        /// Plain flags: setting Saved, Deleted or Dirty raises no event.
        /// </summary>
        public bool Saved
        {
            get
            {
                return this._saved;
            }
            set
            {
                this._saved = value;
            }
        }

        public bool Deleted
        {
            get { return this._deleted; }
            set { this._deleted = value; }
        }

        public bool Dirty
        {
            get { return this._dirty; }
            set { this._dirty = value; }
        }

        public override string ToString()
        {
            return Name;
        }

        public delegate void CustomPropertyDefinitionChangeHandler();
        /// <summary>
        /// The handlers are not serialized, so a deserialized instance starts with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event CustomPropertyDefinitionChangeHandler OnCustomPropertyDefinitionChanged;

        /// <summary>
        /// Reports whether any handler is attached to the custom change event.
        /// </summary>
        public bool HasChangeEvent()
        {
            return this.OnCustomPropertyDefinitionChanged != null;
        }

        /// <summary>
        /// Never returns null. The first read creates an empty list, which changes later null
        /// checks on _values in CopyValues, Clone, GetValue and GetNextPropertyValueID.
        /// </summary>
        public ObservableCollection<CustomPropertyValue> Values
        {
            get
            {
                if (_values == null)
                    _values = new ObservableCollection<CustomPropertyValue>();
                return _values;
            }
        }

        public CustomPropertyValue GetValue(int nIdx)
        {
            // Reads the field directly. The index counts deleted rows, and a null list throws
            // NullReferenceException.
            return _values[nIdx];
        }

        public int GetNextPropertyValueID()
        {
            // One past the highest ValueID of any row, deleted ones included, or 1 when there are
            // none. Example: IDs 1, 4 and 2 give 5.
            int nValID = 1;
            if (_values != null)
                foreach (CustomPropertyValue val in _values)
                {
                    if (nValID <= val.ValueID)
                        nValID = val.ValueID + 1;
                }
            return nValID;
        }

        public bool New
        {
            get
            {
                return this._new;
            }
        }

        public System.Guid UniqueID
        {
            get
            {
                return this._guid;
            }
        }

        /// <summary>
        /// Runs three steps in order: PropertyChanged, the custom event, then Dirty = true. Dirty
        /// is set even when nobody is listening.
        /// </summary>
        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            if (OnCustomPropertyDefinitionChanged != null)
                this.OnCustomPropertyDefinitionChanged();
            this.Dirty = true;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public object Clone()
        {
            // Uses the stored-record constructor, so the clone is not new, is saved, has blank
            // rows off and shares the Guid, which makes it Equal to the source.
            CustomPropertyDefinition copy = new CustomPropertyDefinition(this.Name, this.Type, this.AddAsCfgProperty,
                                    this.NewCfgPerValue, this.ShowInPropMgr, this.IsMaterial, this.UniqueID);
            // Every row is cloned, deleted ones included, and re-pointed at the new owner. Each
            // add goes through the internal overload, so a clone with any rows ends up Dirty,
            // while one without rows stays clean.
            if (_values != null)
                foreach (CustomPropertyValue val in Values)
                {
                    // create new object in memory (copy by value)
                    CustomPropertyValue valCopy
                        = val.Clone() as CustomPropertyValue;
                    valCopy.Definition = copy;
                    copy.AddCustomPropertyValue(valCopy);
                }
            return copy;
        }


        public int CompareTo(CustomPropertyDefinition other)
        {
            int nRes = 0;
            // Names order case-insensitively. Past that, any difference returns -1 whichever side
            // is larger, so a.CompareTo(b) and b.CompareTo(a) can both be -1. Zero means every
            // checked field matches. A null other throws.
            nRes = string.Compare(this.Name, other.Name, true);
            if (nRes != 0)
                return nRes;
            if (Type != other.Type)
                return -1;
            if (AddAsCfgProperty != other.AddAsCfgProperty)
                return -1;
            if (NewCfgPerValue != other.NewCfgPerValue)
                return -1;
            if (ShowInPropMgr != other.ShowInPropMgr)
                return -1;
            if (IsMaterial != other.IsMaterial)
                return -1;
            if (ValuesCount != other.ValuesCount)
                return -1;
            if (DefaultValue != other.DefaultValue)
                return -1;
            // Values never yields null, so this test always passes and reading it creates the
            // list. Each row here must be found in other.Values by Contains, which uses the row
            // type's Equals.
            if (Values != null)
            {
                foreach (CustomPropertyValue nested_value in Values)
                {
                    if (!other.Values.Contains(nested_value))
                        return -1;
                }
            }

            return 0;
        }

    }
}

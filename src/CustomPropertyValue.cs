using System;
using System.ComponentModel;

namespace sldtoolboxdata
{
    /// <summary>
    /// This class defines a property and value pair
    /// </summary>
    [Serializable()]
    public class CustomPropertyValue : INotifyPropertyChanged, ICloneable
    {
        // storage for direct properties
        string _value;
        string _cfg_suffix;
        string _material_name;
        string _material_db;
        bool _enabled;
        bool _default;
        int _value_id;
        /// <summary>
        /// Not serialized, so after deserialization this field is null rather than empty. The Value
        /// setter and hasSameValue tolerate that through IsNullOrEmpty and plain string comparison.
        /// </summary>
        [NonSerialized] string _oldValue = string.Empty;

        /// <summary>
        /// Clones share the same Definition instance. Materials, PopupOpen, UIEnabled and the
        /// previous value are not copied, so a clone starts with no materials list and an empty old
        /// value.
        /// </summary>
        public CustomPropertyValue(CustomPropertyValue copy)
        {
            this._value = copy.Value;
            this._cfg_suffix = copy.CfgSuffix;
            this._material_name = copy.MaterialName;
            this._material_db = copy.MaterialDB;
            this._value_id = copy.ValueID;
            this._definition = copy.Definition;
            this._enabled = copy.Enabled;
            this._default = copy.Default;
            this._index = copy.Index;
            this._dirty = copy.Dirty;
            this._deleted = copy.Deleted;
            this._saved = copy.Saved;
        }

        /// <summary>
        /// Used for rows read from the database. Default is left false here; the reader sets it
        /// through resetDefault so that loading does not clear the flag on sibling values.
        /// </summary>
        public CustomPropertyValue(string sValue, string sCfgSuffix, string sMaterialName, string sMaterialDB, int nValueID, int nIndex, CustomPropertyDefinition def)
        {
            this._value = sValue;
            this._cfg_suffix = sCfgSuffix;
            this._material_name = sMaterialName;
            this._material_db = sMaterialDB;
            this._value_id = nValueID;
            this._definition = def;
            this._index = nIndex;

            // save values are from saved DB, they are not dirty and can't be deleted by factory
            this._dirty = this._deleted = false;
            // by default all values are enabled
            this._enabled = true;
            // already saved values
            this._saved = true;
        }

        /// <summary>
        /// Used for a new row. The definition hands out the ID, and the value that receives ID 1
        /// becomes the default, so the first value of a fresh property is its default. Index -1
        /// marks a row with no stored position yet.
        /// </summary>
        public CustomPropertyValue(CustomPropertyDefinition def)
        {
            this._value = "";
            this._cfg_suffix = "";
            this._definition = def;
            this._value_id = def.GetNextPropertyValueID();
            this._default = (this._value_id == 1);
            this._index = -1;
            // by default all values are enabled
            this._enabled = true;
            this._dirty = true;
            this._saved = this._deleted = false;
        }
        [NonSerialized] bool _dirty;
        [NonSerialized] bool _saved;
        [NonSerialized] bool _deleted;
        [NonSerialized] bool _UIEnabled;
        int _index;

        CustomPropertyDefinition _definition = null; // the property definition to which this value belongs. Inmutable

        /// <summary>
        /// A property does not have id, but his children value have
        /// id of the value. This Id is primary key, and must be unique. A value in the database is a complex type to store
        /// because it mixes values and data bases name, to keep track of which values are really unique and thus choose the one that are saved. For example
        /// a speciifc value for M3 string in zinc2n M8 42.02.29.1017 should only appear once in the database.
        /// </summary>
        public int ValueID
        {
            get { return _value_id; }
        }
        public int Index
        {
            get { return _index; }
        }
        public string getOldValue
        {
            get { return _oldValue; }
        }
        public string Value
        {
            get { return _value; }
            set
            {
                // The net effect is that _oldValue always holds the value before this assignment:
                // setting "M3" and then "M4" leaves "M3" in _oldValue. hasSameValue relies on it
                // to match an edited row to its stored one.
                if (string.IsNullOrEmpty(_oldValue) || _oldValue != _value)
                {
                    _oldValue = _value;
                }
                _value = value;
                OnPropertyChanged("Value");
                // CanBeDeleted depends on Value, CfgSuffix and MaterialName, so each of their
                // setters raises it too.
                OnPropertyChanged("CanBeDeleted");
                iNotifyParentOfChanges();
            }
        }
        /// <summary>
        /// Used to store the pair property->value in the configuration of the file
        /// </summary>
        public string CfgSuffix
        {
            get { return _cfg_suffix; }
            set
            {
                _cfg_suffix = value;
                OnPropertyChanged("CfgSuffix");
                OnPropertyChanged("CanBeDeleted");
                iNotifyParentOfChanges();
            }
        }
        public string DisplayMaterialName
        {
            get
            {
                if (this._material_name == null || this._material_name == string.Empty)
                    return "Select";
                return this._material_name;
            }
        }
        public string MaterialName
        {
            get { return _material_name; }
            set
            {
                _material_name = value;
                OnPropertyChanged("MaterialName");
                OnPropertyChanged("DisplayMaterialName");
                OnPropertyChanged("CanBeDeleted");
                iNotifyParentOfChanges();
            }
        }
        public string MaterialDB
        {
            get { return _material_db; }
            set
            {
                _material_db = value;
                // An empty database name drops the loaded materials list. The value must not be
                // null, since Length is read directly. This setter does not notify the definition.
                if (_material_db.Length == 0)
                    this._materials = null;
                OnPropertyChanged("MaterialDB");
                OnPropertyChanged("Materials");
            }
        }
        /// <summary>
        /// Changes only the flag. It does not move the default to another value and does not notify
        /// the definition.
        /// </summary>
        internal void iSetEnabled(bool bValue)
        {
            _enabled = bValue;
            OnPropertyChanged("Enabled");
        }
        /// <summary>
        /// Values can be enabled or unenabled, by default when saving we only output the enabled values 
        /// a complementary mechanisms to remove or add values, so the user can pick to include the unenabled one.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled)
                    return;
                _enabled = value;
                // Disabling the default hands the flag to the first value still enabled, in list
                // order, and this value gives it up. This value is already disabled at this point,
                // so the search never picks it. When no value is enabled, this value keeps the flag.
                if (!_enabled && _default)
                {
                    if (_definition != null)
                        foreach (CustomPropertyValue val in _definition.Values)
                        {
                            if (val.Enabled)
                            {
                                val.iSetDefault(true); // if the new disabled has been the default, try to find the other one.
                                this.iSetDefault(false);
                                break;
                            }
                        }
                }
                OnPropertyChanged("Enabled");
                iNotifyParentOfChanges();
            }
        }

        // only for reading the file / reset change the default value without notifying it
        public void resetDefault(bool bValue)
        {
            // Raises PropertyChanged and so marks the value dirty, but does not clear other
            // defaults and does not notify the definition.
            if (_default == bValue)
                return;
            _default = bValue;
            OnPropertyChanged("Default");
        }
        // set a value default but not check if it is default for other values, the programmer is responsible to ensure there is 
        // only one default
        private void iSetDefault(bool bValue)
        {
            _default = bValue;
            OnPropertyChanged("Default");
        }

        /// <summary>
        /// One of the values can be the default one, so can be used later if it is uncertain which one to use.
        /// </summary>
        public bool Default
        {
            get { return _default; }
            set
            {
                if (_default == value)
                    return;
                // Setting true clears the flag on every other value of the definition, keeping at
                // most one default. Setting false only clears this value and leaves the property
                // without a default. The != in the loop is the overloaded content comparison, not
                // reference identity.
                if (_definition != null && value != false)
                {
                    if (_definition.Values.Count > 0)
                    {
                        foreach (CustomPropertyValue val in _definition.Values)
                        {
                            if (val != this)
                                val.iSetDefault(false);
                            else
                                this._default = true;
                        }
                    }
                    else
                        this._default = true;
                }
                else
                    this._default = false;
                OnPropertyChanged("Default");
                iNotifyParentOfChanges();
            }
        }

        // deleted from the BD, to be deleted in proper file (not in this tool)
        public bool Deleted
        {
            get { return _deleted; }
            set { _deleted = value; }
        }
        public bool Saved
        {
            get { return _saved; }
            set { _saved = value; }
        }

        public bool Dirty
        {
            get { return _dirty; }
            set { _dirty = value; }
        }

        [NonSerialized] bool _popup_open = false;

        public bool PopupOpen
        {
            get { return _popup_open; }
            set { _popup_open = value; OnPropertyChanged("PopupOpen"); }
        }

        public bool IsValid()
        {
            return true;
        }

        [NonSerialized] SwMaterialsCollection _materials;

        public SwMaterialsCollection Materials
        {
            get { return _materials; }
            set 
            {
                if (this._materials != value)
                {
                    this._materials = value;
                    OnPropertyChanged("Materials");
                }
            }
        }
        public CustomPropertyDefinition Definition
        {
            get { return _definition; }
            set { _definition = value; }
        }

        public bool UIEnabled
        {
            get
            {
                return this._UIEnabled;
            }
            set
            {
                if (value != this._UIEnabled)
                {
                    this._UIEnabled = value;
                    OnPropertyChanged("CanUIRowEnabled");
                }
            }
        }

        public bool CanDisable
        {
            get
            {
                // True only when some other value is still enabled, so the grid can keep at least
                // one value enabled. Returns false when there is no definition.
                bool any = false;
                if (_definition != null)
                    foreach (CustomPropertyValue val in _definition.Values)
                    {
                        if (!object.ReferenceEquals(val, this) && val.Enabled)
                        {
                            any = true;
                            break;
                        }
                    }
                return any;
            }
        }

        public bool CanUIRowEnabled
        {
            get
            {
                // The first row is always open and, as a side effect of reading, has UIEnabled set
                // to true. Other rows report their stored UIEnabled, and a value not found in the
                // list reports false. Requires a definition with at least one value.
                if (_definition.Values[0] == this && string.IsNullOrEmpty(this.Value))  // always only when value is empty
                {
                    this._definition.Values[0].UIEnabled = true; return true;
                }
                else if (_definition.Values[0] == this && !string.IsNullOrEmpty(this.Value))
                {
                    this._definition.Values[0].UIEnabled = true; return true;
                }
                for (int i = 1; i < _definition.Values.Count; i++)
                {
                    if (_definition.Values[i] == this && _definition.Values[i].ValueID == this.ValueID)
                        return _definition.Values[i].UIEnabled;
                }
                return false;
            }
        }
        /// <summary>
        /// Rules for enabling a row are:
        /// 1) It is always the first one
        /// 2) if the previous one has value
        ///     the previous to the previous needs value as well... until...
        /// </summary>
        public bool CanRowbeEnabled
        {
            get
            {
                // A row is closed only when the row before it is empty. With values "A", "", ""
                // the second row stays open and the third is closed, so only the row after the
                // last filled one can be typed into. A filled first row, or a value not in the
                // list, also yields true.
                if (_definition.Values[0] == this && string.IsNullOrEmpty(this.Value))  // always only when value is empty
                    return true;

                for (int i = 1; i < _definition.Values.Count; i++)
                {
                    if (object.ReferenceEquals(_definition.Values[i], this))
                    {
                        if (!string.IsNullOrEmpty(_definition.Values[(i - 1)].Value))
                        {
                            if (!string.IsNullOrEmpty(this.Value))
                                return true;
                        }
                        else
                            return false;
                    }
                }
                return true;
            }
            // Writing goes through Enabled, including its default hand-over.
            set { this.Enabled = value; }
        }

        /// <summary>
        /// Similar as IsEnabled for the Values the first can always be deleted, the next one are only enables if the previous one has content
        /// </summary>
        public bool CanBeDeleted
        {
            get
            {
                // The last row cannot be deleted while Value and CfgSuffix are empty and no real
                // material is chosen; "Select" is the placeholder shown by DisplayMaterialName.
                // With a real material it falls through to true. Any other row can be deleted
                // unless Value, CfgSuffix and MaterialName are all empty.
                if (this._definition.Values[_definition.Values.Count - 1] == this && this.ValueID == this._definition.Values[_definition.Values.Count - 1].ValueID)
                {
                    if (string.IsNullOrEmpty(this._definition.Values[_definition.Values.Count - 1].Value) && string.IsNullOrEmpty(this._definition.Values[_definition.Values.Count - 1].CfgSuffix))
                    {
                        if (string.IsNullOrEmpty(this._definition.Values[_definition.Values.Count - 1].MaterialName))
                            return false;
                        if (this._definition.Values[_definition.Values.Count - 1].MaterialName.Equals("Select"))
                            return false;
                    }
                    else
                        return true;
                }
                else if (string.IsNullOrEmpty(this.Value) && string.IsNullOrEmpty(this.CfgSuffix) && string.IsNullOrEmpty(this.MaterialName))
                    return false;

                return true;
            }
        }

        public override bool Equals(object obj)
        {
            CustomPropertyValue val = obj as CustomPropertyValue;
            if (val == (CustomPropertyValue)null)
                return false;
            // base.Equals is reference equality, so Equals is true only for the same instance; the
            // content comparison after it never changes the result.
            return base.Equals(obj) && this == val;
        }

        public override int GetHashCode()
        {
            // Value and CfgSuffix must not be null here. The hash changes when either is edited,
            // so a value must not be edited while it is held in a hashed collection.
            return this.Value.GetHashCode() ^ this.CfgSuffix.GetHashCode();
        }

        public bool hasSameValue(CustomPropertyValue val2)
        {
            if ((object)val2 == null)
                return false;

            // Matches against either the current or the previous value of val2, so a row edited
            // from "M3" to "M4" still matches a value "M3". Enabled and Default are ignored here,
            // unlike ==.
            if (this.CfgSuffix == val2.CfgSuffix && (this.Value == val2.Value || this.Value == val2.getOldValue) && this.MaterialName == val2.MaterialName)
            {
                return true;
            }
            return false;
        }

        public static bool operator ==(CustomPropertyValue val1, CustomPropertyValue val2)
        {
            // Compares content: CfgSuffix, Value, MaterialName, Enabled and Default, but not
            // ValueID, MaterialDB or Index. A null operand always gives false, even null == null,
            // so test for null through a cast to object.
            if ((object)val1 == null || (object)val2 == null)
                return false;
            if (val1.CfgSuffix == val2.CfgSuffix && val1.Value == val2.Value && val1.MaterialName == val2.MaterialName && val1.Enabled == val2.Enabled && val1.Default == val2.Default)
            {
                return true;
            }
            return false;
        }
        public static bool operator !=(CustomPropertyValue val1, CustomPropertyValue val2)
        {
            return !(val1 == val2);
        }

        public override string ToString()
        {
            return this._value;
        }

        void iNotifyParentOfChanges()
        {
            if (_definition != null)
                _definition.OnPropertyValueChanged();
        }

        public object Clone()
        {
            return new CustomPropertyValue(this);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
            // Every notification marks the value dirty, including PopupOpen, Materials and
            // resetDefault, so Dirty is true after any change raised here.
            _dirty = true;
        }
    }
}

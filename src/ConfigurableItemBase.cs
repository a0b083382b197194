/*
 * Serves as the base for serializable named settings items that notify bound listeners of property
 * changes and track whether they have been edited. Derived classes call OnPropertyChanged, which
 * notifies subscribers and marks the item dirty. The virtual capability properties default to off
 * and are overridden where an item supports them. The dirty flag, the error message and the event
 * subscribers are excluded from serialization, so a deserialized item starts clean, with no
 * message and no listeners.
 */
using System;
using System.ComponentModel;

namespace sldtoolboxdata
{
    [Serializable]
    public abstract class ConfigurableItemBase : INotifyPropertyChanged
    {
        private string _item_name;
        /// <summary>
        /// Fixed at construction. Constructors without a flag make the item read-only, and ReadOnly
        /// exposes no setter.
        /// </summary>
        private bool _readonly;

        [NonSerialized]
        private bool _dirty;

        /// <summary>
        /// Each derived item supplies its own self-check.
        /// </summary>
        public abstract bool Test();

        [NonSerialized]
        private string _error_message;

        public ConfigurableItemBase()
        {
            _readonly = true;
        }
        public ConfigurableItemBase(string sItemName)
        {
            _item_name = sItemName;
            _readonly = true;
        }
        public ConfigurableItemBase(string sItemName, bool bReadOnly)
        {
            _item_name = sItemName;
            _readonly = bReadOnly;
        }

        public override string ToString()
        {
            return _item_name;
        }

        public virtual System.Nullable<Boolean> CfgTriStateEnabled { get; set;}

        public virtual bool CfgRetainValueEnabled { get; set; }

        public virtual string CfgUserExpression { get; set; }
        public virtual string CfgUserExprSample { get; set; }

        public virtual void setToolBoxFile(ToolboxItemBase tib)
        {
            // overriden in derived classes
        }

        public virtual bool IsCustomProperty
        {
            get
            {
                return false;
            }
        }
        public virtual bool ShowEnabledCheckbox
        {
            get
            {
                return false;
            }
        }
        public virtual bool IsMaterial
        {
            get
            {
                return false;
            }
            // Assignments are ignored unless a derived class overrides the setter.
            set
            {
            }
        }

        public virtual bool IsGlobal
        {
            get
            {
                return false;
            }
        }
        public virtual System.Nullable<bool> IsApplied
        {
            get
            {
                // Reports false rather than null unless overridden.
                return new System.Nullable<bool>(false);
            }
            set
            {
            }
        }
        public string Name 
        {
            get { return _item_name; }
            set { _item_name = value; } 
        }
        public string ErrorMessage
        {
            get { return _error_message; }
            set { _error_message = value; }
        }
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
            // The item is marked dirty even when no one is subscribed. Callers clear it through
            // IsDirty.
            _dirty = true;
        }

        public bool IsDirty
        {
            get { return _dirty;  }
            set{ _dirty = value; }
        }
        public bool ReadOnly
        {
            get { return _readonly;  }
        }

    }
}

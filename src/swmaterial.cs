/*
 * A selectable material, a name plus its database, shown as a tree-view leaf. Selecting it writes
 * the database and name into the shared CustomPropertyValue, clears that value's PopupOpen and
 * raises IsSelected. Deselecting only updates the flag and raises the event.
 */
using System;
using System.ComponentModel;

namespace sldtoolboxdata
{
    /// <summary>
    /// Represents a SolidWorks Material <db,mtrlname>
    /// </summary>
    public class SwMaterial : INotifyPropertyChanged
    {
        private CustomPropertyValue _cust_prop_value;
        private string _name;
        private string _database;
        private bool _selected;

        public SwMaterial(string name, string db, CustomPropertyValue valIn)
        {
            _name = name;
            _database = db;
            _cust_prop_value = valIn;
        }

        public string Name
        { 
            get {return _name;} 
        }

        public string Database
        { 
            get {return _database;} 
        }

        public bool IsExpanded
        {
            // Materials are leaves and never report being expanded.
            get { return false; }
        }

        public bool IsSelected
        {
            get { return _selected; }
            set 
            { 
                _selected = value;
                // Only selection writes back; clearing the flag leaves the custom property's
                // material as it was.
                if (_selected)
                {
                    _cust_prop_value.MaterialDB = _database;
                    _cust_prop_value.MaterialName = _name;
                    _cust_prop_value.PopupOpen = false;
                }
                OnPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// Sets the flag without writing back and without raising PropertyChanged.
        /// SwMaterialDatabase.IsExpanded uses it to mark the material that already matches the
        /// current value.
        /// </summary>
        internal void SetSelected()
        {
            _selected = true;
        }
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}

/*
 * A folder of favorite materials, each an SwMaterial bound to the same CustomPropertyValue so that
 * picking one writes it back. The folder reports itself expanded when no material is set yet or
 * when the current material's name is among the favorites.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace sldtoolboxdata
{
    public class SwMaterialFolderFavorites : SwMaterialFolderBase, INotifyPropertyChanged
    {
        private ObservableCollection<SwMaterial> _favorites;
        private CustomPropertyValue _cust_prop_value;
        public SwMaterialFolderFavorites(string name, CustomPropertyValue valIn) : base(name)            
        {
            _favorites = new ObservableCollection<SwMaterial>();
            _cust_prop_value = valIn;
        }
        /// <summary>
        /// The parameters take the database first, while SwMaterial's constructor takes the name
        /// first.
        /// </summary>
        public void AddFavorite(string sMaterialDB, string sMaterialName)
        {
            _favorites.Add(new SwMaterial(sMaterialName, sMaterialDB, _cust_prop_value));
        }
        public ObservableCollection<SwMaterial> Favorites
        {
            get { return _favorites; }
        }
        public override bool IsExpanded
        {
            get 
            {
                // Example: an empty MaterialName opens Favorites. A current material "Balsa" opens
                // it only if some favorite is named Balsa; the database is not compared.
                if (_cust_prop_value.MaterialName == null || _cust_prop_value.MaterialName.Length == 0)
                    return true;
                foreach (SwMaterial material in _favorites)
                {
                    if (material.Name == _cust_prop_value.MaterialName)
                    {
                        return true;
                    }
                }
                return false;
            }
            // The value is discarded; notifying only prompts the binding to read the getter again.
            set
            {
                OnPropertyChanged("IsExpanded");
            }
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

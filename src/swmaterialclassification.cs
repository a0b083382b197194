/*
 * Builds a named group of materials from one classification XML node. Each child "material"
 * element becomes an SwMaterial, and all of them share the same database name and
 * CustomPropertyValue. IsExpanded raises change notification so the database can open the group
 * holding the current material. The group's own selection always reads false.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml;

namespace sldtoolboxdata
{
    /// <summary>
    /// Represents the SolidWorks material classification, which holds
    /// other classifications or materials
    /// </summary>
    public class SwMaterialClassification : INotifyPropertyChanged
    {
        private ObservableCollection<SwMaterial> _materials;
        private string _name;
        private bool _is_expanded;

        public SwMaterialClassification(XmlNode nodeClass, string database, CustomPropertyValue valIn)
        {
            // The node must carry a name attribute, as must each material child; otherwise reading
            // Value on the missing attribute throws.
            XmlAttribute classAttrib = nodeClass.Attributes["name"];
            _name = classAttrib.Value;
            foreach (XmlNode nodeMaterial in nodeClass.SelectNodes("material"))
            {
                XmlAttribute materialAttrib = nodeMaterial.Attributes["name"];
                // The collection is created lazily, so a classification with no material children
                // leaves Materials null, and callers test for that.
                if (_materials == null)
                {
                    _materials = new ObservableCollection<SwMaterial>();
                }
                _materials.Add(new SwMaterial(materialAttrib.Value, database, valIn));
            }
        }

        public bool IsSelected
        {
            get { return false; }
            // Assignments are discarded; only the materials inside can be selected.
            set { }
        }

        public bool IsExpanded
        {
            get { return _is_expanded; }
            set 
            { 
                _is_expanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        public string Name
        {
            get { return _name; }
        }

        public ObservableCollection<SwMaterial> Materials
        {
            get { return _materials; }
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

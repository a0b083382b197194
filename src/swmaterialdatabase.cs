/*
 * Loads one material database file as XML and turns every classification element anywhere in it
 * into an SwMaterialClassification. Each one is labelled with the file name without its extension.
 * Reading IsExpanded looks for the material currently stored in the shared CustomPropertyValue. On
 * a match it expands that material's classification and marks it selected as a side effect.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.ComponentModel;
using System.IO;

namespace sldtoolboxdata
{
    /// <summary>
    /// Represents an entire SolidWorks material database
    /// </summary>
    public class SwMaterialDatabase : SwMaterialFolderBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The base class receives the full path, but Name is overridden below to return only the
        /// file name.
        /// </summary>
        public SwMaterialDatabase(string sFullname, CustomPropertyValue valIn):base(sFullname) 
        { 
            _fullname = sFullname;
            _cust_prop_value = valIn;
            XmlDocument doc = new XmlDocument();
            try
            {
                // Only XmlException is caught, so a file that is not well-formed leaves
                // Classifications null. I/O errors such as a missing file propagate to the caller.
                doc.Load(sFullname);
                XmlNodeList classificationNodes = doc.SelectNodes("//classification");
                _classifications = new ObservableCollection<SwMaterialClassification>();
                foreach (XmlNode nodeClassification in classificationNodes)
                {
                    // The short Name becomes each material's Database, which IsExpanded later
                    // compares with the custom property's MaterialDB.
                    _classifications.Add(new SwMaterialClassification(nodeClassification, this.Name, valIn));
                }
            }
            catch (XmlException)
            {
            }
        }
        private string _fullname;
        public string FullName
        {
            get { return _fullname; }
            set 
            { 
                _fullname = value;
            }
        }
        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Name of the folder
        /// </summary>
        public override string Name
        {
            get
            {
                // Example: a full name ending in "custom.sldmat" gives "custom". Replace removes
                // every occurrence of the extension text, not only the trailing one.
                FileInfo info = new FileInfo(_fullname);
                return info.Name.Replace(info.Extension, "");
            }
        }
        private CustomPropertyValue _cust_prop_value;
        /// <summary>
        /// Is the folder expanded in the tree view
        /// </summary>
        public override bool IsExpanded
        {
            // The first material whose database and name both match the current custom-property
            // material has its classification expanded, which raises that event, and is selected
            // silently. True is returned only in that case.
            get
            {
                if (_classifications != null)
                {
                    foreach (SwMaterialClassification val in _classifications)
                    {
                        if (val.Materials != null)
                        {
                            foreach (SwMaterial mtrl in val.Materials)
                            {
                                if (mtrl.Database == _cust_prop_value.MaterialDB &&
                                    mtrl.Name == _cust_prop_value.MaterialName)
                                {
                                    val.IsExpanded = true;
                                    mtrl.SetSelected();
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            // The assigned value is ignored; raising the event only makes a binding read the
            // getter again.
            set
            {
                OnPropertyChanged("IsExpanded");
            }
        }
        private ObservableCollection<SwMaterialClassification> _classifications;
        public ObservableCollection<SwMaterialClassification> Classifications
        {
            get { return _classifications; }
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

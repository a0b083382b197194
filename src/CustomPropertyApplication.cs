using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace sldtoolboxdata
{
    /// <summary>
    /// This object is required for setting tristate's values when we get the applied state from the Configuration
    /// </summary>
    [Serializable()]
    public class CustomPropertyApplications : System.Collections.IEnumerable
    {
        ObservableCollection<CustomPropertyApplication> iCustomProperties = null;

        public CustomPropertyApplications() { }

        /// <summary>
        /// Definitions already present, by Equals, are skipped, so the first call keeps its applied
        /// state. The stored definition is a clone, so edits made through this collection do not
        /// reach cpDef. Always returns eOk.
        /// </summary>
        internal ErrorEnums AddCustomProperty(CustomPropertyDefinition cpDef, ToolboxItemBase tib, bool bApplied)
        {
            if (iCustomProperties == null)
                iCustomProperties = new ObservableCollection<CustomPropertyApplication>();

            bool exist = false;
            foreach (CustomPropertyApplication item in this.iCustomProperties)
            {
                if (cpDef.Equals(item.Definition))
                {
                    exist = true;
                    break;
                }
            }

            if (exist == false)
            {
                // we need to add a clone, and not the reference itself, or bugs happen in delivery.
                this.iCustomProperties.Add(new CustomPropertyApplication((cpDef.Clone() as CustomPropertyDefinition), tib, bApplied));
            }
            return ErrorEnums.eOk;
        }

        public void Release()
        {
            // Unsubscribes every application from its definition and drops the collection. Items
            // is then null until the next AddCustomProperty.
            if (iCustomProperties == null)
                return;

            foreach (CustomPropertyApplication item in this.iCustomProperties)
            {
                item.ReleaseEvent();
            }
            iCustomProperties = null;
        }

        public bool Contains(CustomPropertyDefinition def)
        {
            if (iCustomProperties == null)
                return false;

            foreach (CustomPropertyApplication item in this.iCustomProperties)
            {
                if (item.Definition.Equals(def))
                {
                    return true;
                }
            }
            return false;
        }


        internal void ProcessStateFlags()
        {
        }
        /// <summary>
        /// Null before the first AddCustomProperty and after Release.
        /// </summary>
        public ObservableCollection<CustomPropertyApplication> Items
        {
            get { return iCustomProperties; }
        }
    
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Throws while the collection is null, so enumerate only after at least one
            // AddCustomProperty.
            return iCustomProperties.GetEnumerator();
        }
    }
    /// <summary>
    /// NOT Serializeable.
    /// One object that contains all the properties of one directory, to determine the way that is to be sent to the SOlidworks field, and the applied state 
    /// of all of them.
    /// </summary>
    public class CustomPropertyApplication : INotifyPropertyChanged
    {
        CustomPropertyDefinition iDefinition = null; // one of the definitions specific for this values
        ToolboxItemBase iCurrentNode = null;
        bool? iTriStateApplied = true;

        /// <summary>
        /// Binds the property definition to the node and listens to its changes
        /// </summary>
        /// <param name="def"></param>
        /// <param name="tib"></param>
        /// <param name="bApplied"></param>
        public CustomPropertyApplication(CustomPropertyDefinition def, ToolboxItemBase tib, bool bApplied)
        {
            iDefinition = def;
            // The subscription keeps this object reachable from the definition until ReleaseEvent
            // removes it.
            def.OnCustomPropertyDefinitionChanged += new CustomPropertyDefinition.CustomPropertyDefinitionChangeHandler(def_OnCustomPropertyDefinitionChanged);
            iCurrentNode = tib;
            iTriStateApplied = bApplied;
        }

        /// <summary>
        /// The custom property definition changed of the node we are referring to, we have to update the node, deleting/unapplying the previous one and applying 
        /// the new one.
        /// </summary>
        void def_OnCustomPropertyDefinitionChanged()
        {
            iCurrentNode.UpdateCustomProperty(this.iDefinition, false);
            // A property not applied yet keeps its values on the root until it is.
            RootToolboxDirectory rtd = iCurrentNode.Root as RootToolboxDirectory;
            if (rtd != null)
                rtd.UpdateUnappliedCustomProperty(this.iDefinition);

            // customproperty has to always be set in the root directory or will desynch for file.
            if(iCurrentNode is ToolboxFile)
                iCurrentNode.RefreshCustomPropertiesDataSet();
        }

        /// <summary>
        /// When changed for the associated change event
        /// in the maintenance data grid
        /// </summary>
        public void DefinitionChanged()
        {
            // Values, DefaultValue, Name and IsMaterial all read through the definition, so all
            // four are raised together to refresh the grid.
            OnPropertyChanged("Values");
            OnPropertyChanged("DefaultValue");
            OnPropertyChanged("Name");
            OnPropertyChanged("IsMaterial");
        }
        /// <summary>
        /// Should we always be able to set values
        /// without the option not to ?
        /// </summary>
        public ObservableCollection<CustomPropertyValue> Values
        {
            get {
                return this.iDefinition.Values;
            }
        }

        /// <summary>
        /// Default value of the property
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return iDefinition.DefaultValue;
            }
            set
            {
                iDefinition.DefaultValue = value;
            }
        }


        /// <summary>
        /// Property name
        /// </summary>
        public string Name
        {
            get {
                return iDefinition.Name;
            }
        }

        /// <summary>
        /// Is this property specific to materials ?
        /// </summary>
        public bool IsMaterial
        {
            get {
                return iDefinition.IsMaterial;
            }
        }

        /// <summary>
        /// Property definition for the particular object
        /// </summary>
        public CustomPropertyDefinition Definition
        {
            get {
                return iDefinition;
            }
        }

        public void SetTriState()
        {
            // The only way to reach the indeterminate state. It does not raise PropertyChanged, so
            // a bound grid does not show it until another change.
            iTriStateApplied = null;
        }

        public bool? TriStateApplied
        {
            get
            {
                return iTriStateApplied;
            }
            set
            {
                // True applies the definition to the node. False records it as unapplied on the
                // root, when the root is a RootToolboxDirectory, before removing it from the node.
                if (value == true)
                {
                    iCurrentNode.ApplyCustomProperty(iDefinition);
                }
                else if (value == false)
                {
                    RootToolboxDirectory rtd = iCurrentNode.Root as RootToolboxDirectory;
                    if (rtd != null)
                        rtd.AddUnappliedCustomProperty(iCurrentNode, this.iDefinition);
                    iCurrentNode.RemoveCustomProperty(iDefinition, false);
                }
                else if (value == null)
                {
                    // A null from the UI is handled like false and stored as false, so a user
                    // cannot set the indeterminate state.
                    RootToolboxDirectory rtd = iCurrentNode.Root as RootToolboxDirectory;
                    if (rtd != null)
                        rtd.AddUnappliedCustomProperty(iCurrentNode, this.iDefinition);
                    iCurrentNode.RemoveCustomProperty(iDefinition, false);
                    iTriStateApplied = false;
                    OnPropertyChanged("TriStateApplied");
                    return;
                }
                iTriStateApplied = value;
                OnPropertyChanged("TriStateApplied");

            }
        }



        //it's part of the INotifyProperty...
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        internal void ReleaseEvent()
        {
            // A new delegate over the same target and method compares equal, so this removes the
            // handler added in the constructor.
            if (iDefinition != null && iDefinition.HasChangeEvent() == true )
                iDefinition.OnCustomPropertyDefinitionChanged -= new CustomPropertyDefinition.CustomPropertyDefinitionChangeHandler(def_OnCustomPropertyDefinitionChanged);
        }
    }
}

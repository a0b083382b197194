/*
 * Forms the tree of Hole Wizard nodes, each holding a name, a parent link, lazily created children
 * and enabled, selected and save-tracking state. Enabling and disabling flow both ways. The
 * TriStateEnabled setter pushes a value down through every descendant and adjusts ancestors, while
 * its getter sums up the descendants as true, false or null for three-state check boxes. Change
 * tracking flows upward: marking a node dirty sets NeedsSave on it and on every ancestor, and Save
 * walks down through the children and clears the flag on its way back. PropertyChanged lets bound
 * views follow Enabled, IsSelected and TriStateEnabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace sldtoolboxdata
{
	/// <summary cref="HwBase">
	/// HwBase is a base class used for:
	/// - Hole Wizard types organize hole designs by hole type
	/// - Hole Wizard standards organizes hole designs by hole type and size
	/// - Hole Wizard hole designs
	/// </summary>
	public abstract class HwBase : INotifyPropertyChanged
	{
        private ObservableCollection<HwBase> iChildren;
        /// <summary>
        /// Stays null until InitConfigurableItems or AddConfigurableItem puts something into it.
        /// </summary>
        private List<ConfigurableItemBase> iConfigurableItems;
        private DbDatabase iDatabase;
        private string iName;
        private bool iNeedsSave;
        private bool iDirty;
        private bool iSelected;
        private HwBase iParent;
        private ToolboxLibrary iToolboxLibrary;

        /// <summary>
        /// The ConfigurableItems getter calls this whenever the list is still null; a subclass adds
        /// entries by calling AddConfigurableItem.
        /// </summary>
        public abstract void InitConfigurableItems();

        /// <summary>
        /// The field starts true. Writing it directly, as a subclass may do during construction,
        /// skips the dirty marking and the notification that the Enabled setter performs.
        /// </summary>
        public bool iEnabled = true;
        private bool iProtected = true;

        public HwBase(DbDatabase db, HwBase parent)
        {
            iDatabase = db;
            iParent = parent;
        }

        public string Name
        {
            get
            {
                return iName;
            }
            set
            {
                iName = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return iEnabled;
            }
            set
            {
                // Only a real change marks the node dirty (which also sets NeedsSave up the tree)
                // and raises the event; assigning the current value does nothing.
                if (value != iEnabled)
                {
                    iEnabled = value;
                    IsDirty = true;
                    OnPropertyChanged("Enabled");
                }
            }
        }

        public ObservableCollection<HwBase> Children
        {
            get
            {
                // Created on first read, so the getter returns a collection every time and callers
                // can add children through it.
                if (iChildren == null)
                {
                    iChildren = new ObservableCollection<HwBase>();
                }
                return iChildren;
            }
        }

        /// <summary>
        /// Searches depth-first below this node for a descendant whose DirectoryPath equals sPath,
        /// ignoring case, and returns the first match or null. sPath must not be null.
        /// </summary>
        public HwBase GetHoleWizardItemByPath(string sPath)
        {
            if (Children == null)
            {
                return null;
            }
            foreach (HwBase c in Children)
            {
                if (String.Compare(sPath, c.DirectoryPath, true) == 0)
                {
                    return c;
                }
                // A child is searched when sPath contains its path anywhere, ignoring case, not
                // only at the start. HwStandards children are always searched, because their names
                // are left out of the paths below them. Example: for sPath Counterbore\M6, a child
                // whose path is Counterbore is entered.
                if (sPath.IndexOf(c.DirectoryPath, StringComparison.OrdinalIgnoreCase) >= 0 || c is HwStandards)
                {
                    HwBase hwb = c.GetHoleWizardItemByPath(sPath);
                    if (hwb != null)
                    {
                        return hwb;
                    }
                }
            }
            return null;
        }

        public string DirectoryPath
        {
            get
            {
                // Joins names with backslashes from this node upward and stops before the first
                // HwTopNode or HwStandards ancestor, so neither name appears. Example: M6 under
                // Counterbore under an HwStandards node gives Counterbore\M6. A parent name that
                // already ends in a backslash gets no second one, and a null parent name adds
                // nothing.
                string sPath = Name;
                HwBase parent = Parent;
                while (parent != null)
                {
                    if (parent is HwTopNode || parent is HwStandards)
                        break;

                    string sStr = parent.Name;
                    if (sStr != null && !sStr.EndsWith("\\"))
                    {
                        sStr = sStr + "\\";
                    }
                    sPath = sStr + sPath;
                    parent = parent.Parent;
                }
                return sPath;
            }
        }

        /// <summary>
        /// True when any descendant at any depth is enabled; the walk stops at the first one found.
        /// </summary>
        internal bool HasEnabledChild
        {
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (HwBase c in Children)
                {
                    if (c.Enabled)
                    {
                        return true;
                    }
                    if (c.HasEnabledChild)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Mirror of HasEnabledChild: true when any descendant at any depth is disabled.
        /// </summary>
        internal bool HasADisabledChild
        {
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (HwBase c in Children)
                {
                    if (!c.Enabled)
                    {
                        return true;
                    }
                    if (c.HasADisabledChild)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Sets dob and its whole subtree, children before their parent. Each node goes through the
        /// Enabled setter, so only the nodes that change become dirty and notify.
        /// </summary>
        internal void EnableChildren(HwBase dob, bool enabled)
        {
            if (dob.Children == null)
            {
                return;
            }
            foreach (HwBase c in dob.Children)
            {
                EnableChildren(c, enabled);
            }
            dob.Enabled = enabled;
        }

        public bool IsSelected
        {
            get
            {
                return iSelected;
            }
            set
            {
                // Raises the event on every assignment, even when the value does not change.
                iSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool? TriStateEnabled
        {
            get
            {
                // Reads false for a disabled node with no enabled descendant and true for an
                // enabled node with no disabled descendant; mixed cases read null. Example: an
                // enabled node with one disabled grandchild reads null.
                bool? enabled = Enabled;
                if (Enabled == false)
                {
                    if (HasEnabledChild)
                        enabled = null;
                    else
                        return enabled;
                }
                else if (HasADisabledChild)
                {
                    enabled = null;
                }
                return enabled;
            }
            set
            {
                if (value != null)
                {
                    if (value == true)
                    {
                        // Auto-enable any parents recursively
                        HwBase parent = Parent;
                        // Setting true enables every ancestor up to the root, so that this node
                        // does not end up under a disabled ancestor.
                        while (parent != null)
                        {
                            parent.Enabled = true;
                            parent = parent.Parent;
                        }
                    }
                    else
                    {
                        // Auto-disable any parents recursively if this is the only child with value true
                        HwBase parent = Parent;
                        // Walks upward and disables an ancestor only while every other child of it
                        // is already disabled; the walk stops at the first ancestor that still has
                        // another enabled child. At the first level this node is skipped, because
                        // its own Enabled is set only further down.
                        while (parent != null)
                        {
                            bool onlyChild = true;
                            foreach (HwBase sibling in parent.Children)
                            {
                                if (sibling != this)
                                {
                                    if (sibling.Enabled != value)
                                    {
                                        onlyChild = false;
                                        break;
                                    }
                                }
                            }
                            if (!onlyChild)
                            {
                                break;
                            }
                            parent.Enabled = (bool)value;
                            parent = parent.Parent;
                        }
                    }

                    if (Parent != null)
                    {
                        // When several siblings are selected together, each other selected sibling
                        // and its whole subtree take the same value, so the group toggles as one;
                        // the ancestors of those siblings are not adjusted here.
                        if (this.IsSelected)
                        {
                            foreach (HwBase i in Parent.Children)
                            {
                                if (i != this)
                                {
                                    if (i.IsSelected)
                                    {
                                        EnableChildren(i, (bool)value ? true : false);
                                    }
                                }
                            }
                        }
                    }
                    // This node is set after its ancestors and siblings, and then every descendant
                    // follows. Only this node raises TriStateEnabled; the others raise Enabled
                    // through their setters.
                    Enabled = (bool)value;
                    foreach (HwBase c in Children)
                    {
                        EnableChildren(c, Enabled);
                    }
                    OnPropertyChanged("TriStateEnabled");
                }
                else
                {
                    // Assigning null disables this node and its subtree without touching ancestors
                    // or selected siblings.
                    Enabled = false;
                    foreach (HwBase c in Children)
                    {
                        EnableChildren(c, Enabled);
                    }
                    OnPropertyChanged("TriStateEnabled");
                }
            }
        }

        /// <summary cref="IsDirty">
        /// A HwBase object is dirty if it needs to be saved to the database.
        /// 
        /// Setting IsDirty also sets NeedsSave to the same value.
        /// </summary>
        public bool IsDirty
        {
            get { return iDirty; }
            set
            {
                // Clearing IsDirty clears NeedsSave on this node only, because NeedsSave spreads
                // upward only for true.
                iDirty = value;
                this.NeedsSave = value;
            }
        }

        public bool Protected
        {
            get { return iProtected; }
            set { iProtected = value; }
        }


        /// <summary cref="NeedsSave">
        /// NeedsSave is used to track updates so that unnecessary database writes
        /// can be avoided.  NeedsSave is automatically set to false during the
        /// normal HwBase.Save().  Setting it to true also marks every parent
        /// up the tree as needing a save.
        /// </summary>
        public virtual bool NeedsSave { 
            get { return iNeedsSave; } 
            set {
                iNeedsSave = value;
                // True is carried to the root, so a change anywhere below makes every ancestor
                // report NeedsSave. False is not carried up, which lets each node's Save clear
                // only its own flag.
                if (value && this.Parent != null) {
                    // Update reflects up the tree that something down the tree has unsaved changes
                    this.Parent.NeedsSave = value; 
                }
            } 
         }

        /// <summary cref="Save">
        /// Save is used to trickle save instructions down the tree to the database
        /// </summary>
        public virtual bool Save()
        {
            // err holds success: it starts true and turns false when any child fails. Every child
            // is still saved after an earlier failure, and NeedsSave on this node is cleared
            // whatever the result.
            bool err = true;
            // Reads the field rather than Children so that saving a leaf does not create an empty
            // collection.
            if ( iChildren != null ) {
                foreach (HwBase hwb in iChildren) {
                    if (!hwb.Save())
                        err = false;
                }
            }
            this.NeedsSave = false;
            return err;
        }

        public DbDatabase Database
        {
            get
            {
                return iDatabase;
            }
        }

        public HwBase Parent
        {
            get
            {
                return iParent;
            }
            set
            {
                iParent = value;
            }
        }

		public List<ConfigurableItemBase> ConfigurableItems { 
			get {
				// InitConfigurableItems runs on every read while the list is null, and if it adds
				// nothing the getter returns null.
				if (iConfigurableItems == null) {
					InitConfigurableItems(); 
				}
				return iConfigurableItems; 
			}
		}
		internal void AddConfigurableItem(ConfigurableItemBase item) {
			if (iConfigurableItems == null) {
				iConfigurableItems = new List<ConfigurableItemBase>();
			}
			iConfigurableItems.Add(item); 
		}

		public virtual bool IsStandard { 
			get {
				return false; 
			}
		}
        public event PropertyChangedEventHandler PropertyChanged;
        //Create the OnPropertyChanged method to raise the event
        protected virtual void OnPropertyChanged(string info)
        {
            // The event is null while no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
	}
}

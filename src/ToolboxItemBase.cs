/*
 * Abstract base for the nodes of a toolbox tree of directories and files. Each node keeps a parent
 * link and a child collection created on first use. Path, root and standard lookups walk up the
 * parents, while searches, name checks, move detection and error collection walk down the
 * children. The Dirty setter merges change flags and marks every ancestor ChildDirty, raising
 * OnToolboxItemDataChanged at each level. PasteItem either moves an item or pastes a clone,
 * relying on overridable hooks such as ValidateNewChild and Clone whose defaults here refuse or
 * return null.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System;

namespace sldtoolboxdata
{
    [Serializable()]
    public abstract class ToolboxItemBase : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized fields return to their defaults after deserialization.
        /// </summary>
        [NonSerialized()]
        private CustomPropertyApplications iCustPropApplications;

        public string m_strInputExpressionString;
        private string m_userExpressionString;
       
        public bool m_PRJ17317 = false;

        // Notification of change for those who need it
        public delegate void ToolboxItemChangedHandler();
        /// <summary>
        /// The field target leaves the event's delegate, and so its subscribers, out of
        /// serialization.
        /// </summary>
        [field:NonSerialized()]
        public event ToolboxItemChangedHandler OnToolboxItemDataChanged;

        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
   
        [NonSerialized()]
        protected ToolboxDirtyFlags iDirtyFlag;
        public abstract string Title { get; set; }
        public abstract bool Enabled { get; set; }
        public abstract bool? AllowCustomConfigName { get; set; }
        public abstract bool? AllowCustomDesignation { get; set; }
        public abstract bool ShowAllowCustomDesignation 
        { 
            get; 
        }
        public abstract bool ShowAllowCustomConfigName 
        { 
            get;
        }

        public abstract CfgItemStandardProperties getStandardPropertyInstance(StandardPropertyType stdprt);
        public abstract string Evaluate(string inputExpression);


        /// <summary>
        /// Parent and children are both serialized, so serializing one node brings along the tree
        /// it is linked into.
        /// </summary>
        private ToolboxItemBase iParent;
        private ObservableCollection<ToolboxItemBase> iChildren;
        [NonSerialized()]
        private List<ConfigurableItemBase> iConfigurableItems;


      
        public ToolboxItemBase()
        {
        }

        /// <summary>
        /// Parent is set before the add. This must be a ToolboxDirectory, since the cast result is
        /// used directly for RefreshEnabled.
        /// </summary>
        public void AddChild(ToolboxItemBase itemToAdd)
        {
            itemToAdd.Parent = this;
            Children.Add(itemToAdd);
            (this as ToolboxDirectory).RefreshEnabled();
            OnPropertyChanged("Children");
        }

        /// <summary>
        /// Parent is left unchanged, which PasteItem relies on to reach the old parent afterwards.
        /// </summary>
        public void RemoveChild(ToolboxItemBase itemToRemove)
        {
            Children.Remove(itemToRemove);
            OnPropertyChanged("Children");
        }

        /// <summary>
        /// Depth-first search by reference, recursing only into directories.
        /// </summary>
        public bool HasChild(ToolboxItemBase childToFind)
        {

            if (Children != null)
            {
                foreach (ToolboxItemBase childTocheck in this.Children)
                {
                    if (childTocheck == childToFind)
                    {
                        return true;
                    }
                    if (childTocheck is ToolboxDirectory)
                    {
                        if ((childTocheck as ToolboxDirectory).HasChild(childToFind) == true)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Never returns null, because the collection is created on first read.
        /// </summary>
        public ObservableCollection<ToolboxItemBase> Children
        {
            get
            {
                if (iChildren == null)
                {
                    iChildren = new ObservableCollection<ToolboxItemBase>();
                }
                return iChildren;

            }
        }

        public ToolboxItemBase Parent
        {
            get { return iParent; }
            set { iParent = value; }
        }

        /// <summary>
        /// Setting None clears every flag and returns without telling the parent or raising the
        /// event. Otherwise flags are ORed in, except that FileCopied or FileMoved first removes
        /// both. For example, holding FileMoved and ChildDirty, then setting FileCopied, leaves
        /// ChildDirty and FileCopied.
        /// </summary>
        public ToolboxDirtyFlags Dirty
        {
            get { return iDirtyFlag; }
            set
            {
                // CWE-950984, after some testing, it was found that the move, copy files, and files marked as toolbox
                // files are the only flgs that are allowed to overwrite other flags. Since a move calls a copy internally, 
                // we need to make sure that if it's "FileCopied" that it doesn't overwrite "FileMoved".
                if (value == ToolboxDirtyFlags.None)
                {
                    iDirtyFlag = value;
                    return;
                }
                else if (iDirtyFlag == ToolboxDirtyFlags.None)
                {
                    iDirtyFlag = value;
                }
                else if (value == ToolboxDirtyFlags.FileCopied || value == ToolboxDirtyFlags.FileMoved)
                {
                    // remove the current file-move or file-copy flag and set the new value.
                    // this handles removing the MovedFile flag for when the duplicate is "Ok'd"
                    // after a file move. Since the Ok'd file needs the copy-file flag since it's sent
                    // upon OK to the directory manager as a new file. 
                    iDirtyFlag = iDirtyFlag & (~(ToolboxDirtyFlags.FileCopied | ToolboxDirtyFlags.FileMoved));
                    iDirtyFlag |= value;
                }
                else
                {
                    iDirtyFlag |= value;
                }

 

                // Each ancestor ORs in ChildDirty and raises its own event, so one change notifies
                // the whole chain up to the root.
                if (Parent != null)
                {
                    Parent.Dirty = ToolboxDirtyFlags.ChildDirty;
                }

                if (OnToolboxItemDataChanged != null)
                {
                    OnToolboxItemDataChanged();
                }
            }
        }

        /// <summary>
        /// Case-insensitive. An exact match returns at once; otherwise the search descends into any
        /// child whose relative path occurs anywhere within the target. For example, target
        /// "bolts\hex\m6" descends into "bolts", then "bolts\hex".
        /// </summary>
        public ToolboxItemBase FindToolboxItemByRelativePath(string sRelativePath)
        {
            if (Children == null)
            {
                return null;
            }
            ToolboxItemBase tib = null;
            foreach (ToolboxItemBase searchItem in Children)
            {
                if (String.Compare(sRelativePath, searchItem.RelativePath, true) == 0)
                {
                    return searchItem;
                }
                if (sRelativePath.IndexOf(searchItem.RelativePath, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    tib = searchItem.FindToolboxItemByRelativePath(sRelativePath);
                    if (tib != null)
                    {
                        return tib;
                    }
                }
            }
            return null;
        
        }



        /// <summary>
        /// Joins Titles with backslashes from this item upward, stopping below the
        /// RootToolboxDirectory, so file "m6" in "hex" in "bolts" under the root gives
        /// "bolts\hex\m6". A Title already ending in a backslash gets no second one. With no root
        /// ancestor, the topmost Title is included.
        /// </summary>
        public string RelativePath
        {
            get
            {
                string sPath = Title;
                ToolboxItemBase tibWalk = this.Parent;
                while (tibWalk != null)
                {
                    if (tibWalk is RootToolboxDirectory)
                    {
                        break;
                    }
                    string sTitle = tibWalk.Title;
                    if((sTitle != null) && (!sTitle.EndsWith("\\")))
                    {
                                sTitle += "\\";
                    }
                    sPath = string.Concat(sTitle,sPath);
                    tibWalk = tibWalk.Parent;

                }
                return sPath;
            }
        }


        /// <summary>
        /// FullPath for directories, Filename for files, and empty for any other kind.
        /// </summary>
        public string ItemFullPath
        {
            get
            {

                if (this is ToolboxDirectory)
                {
                    ToolboxDirectory tibwalk = this as ToolboxDirectory;
                    if (tibwalk != null)
                    {
                        return tibwalk.FullPath;
                    }
                    return "";

                }
                else if (this is ToolboxFile)
                {

                    ToolboxFile tibwalk = this as ToolboxFile;
                    if (tibwalk != null)
                    {
                        return tibwalk.Filename;
                    }
                    return "";
                }
                return "";

            }
        }

        /// <summary>
        /// Returns true when name is already taken, not when it is free. Only children of the same
        /// kind as this item are compared, by Title or full path, case-insensitively, after
        /// trailing backslashes are trimmed.
        /// </summary>
        public bool checkValidName(string name)
        {
            bool result = false;
          


            if ((Children != null) && (Children.Count > 0))
            {
                string FullPathItem = "";
                foreach (ToolboxItemBase sameLevel_tib in Children)
                {

                    FullPathItem = "";
                    FullPathItem = sameLevel_tib.ItemFullPath;
                    if (FullPathItem.EndsWith("\\"))
                    { FullPathItem = FullPathItem.TrimEnd(new char[] { '\\' }); }
                    if (name.EndsWith("\\"))
                    { name = name.TrimEnd(new char[] { '\\' }); }
                   bool sameType = false;
                    if ((this is ToolboxDirectory)&&( sameLevel_tib is ToolboxDirectory))  {sameType = true;}
                    if ((this is ToolboxFile)&&( sameLevel_tib is ToolboxFile)) {sameType = true;}
                    if (sameType)
                    {

                        if ((String.Compare(sameLevel_tib.Title.ToLower(), name.ToLower()) == 0) ||( String.Compare(FullPathItem.ToLower(), name.ToLower()) == 0))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// If the name is taken, tries 1 to 9999 appended to it. With "New" and "New1" taken it
        /// returns "New2"; if all are taken it returns "New9999".
        /// </summary>
        public string GetValidChildName(string sNewFolderName)
        {

            if (checkValidName(sNewFolderName))
            {
                String sFolderName = sNewFolderName;
                for (int i = 1; i < 10000; i++)
                {
                    sNewFolderName = sFolderName + i.ToString();
                    if (!checkValidName(sNewFolderName)) {break;}
                }       
            }
            return sNewFolderName;
        }

        /// <summary>
        /// Built on first read only when HasConfigurableItems is true, and null otherwise;
        /// resetConfiurableItems makes the next read rebuild it.
        /// </summary>
        public List<ConfigurableItemBase> ConfigurableItems
        {
            get
            {
                if ((iConfigurableItems == null) && HasConfigurableItems())
                {
                    iConfigurableItems = new List<ConfigurableItemBase>();
                    InitConfigurableItems();
                }
                return iConfigurableItems;
            }
        }

        public void resetConfiurableItems()
        {
            iConfigurableItems = null;
        }

        public ToolboxItemBase Root
        {
            get
            {
                // The topmost ancestor, or this item itself when it has no parent.
                ToolboxItemBase tiBase = this;
                while (tiBase.Parent != null)
                {
                    tiBase = tiBase.Parent;
                }
                return tiBase;
            }
        }

        /// <summary>
        /// The ancestor directly below the root. A child of the root returns itself, and the root
        /// returns itself.
        /// </summary>
        public ToolboxItemBase Standard
        {
            get
            {
                ToolboxItemBase root = Root;
                ToolboxItemBase standards = this;
                while ((standards.Parent != null) && (standards.Parent != root))
                {
                    standards = standards.Parent;
                }
                return standards;
            }
        }





        /// <summary>
        /// Cut moves the item; otherwise a clone is pasted. SavePath runs before the item leaves
        /// its old parent so the old location can be recorded. If ValidateNewChild rejects the
        /// item, it goes back to its old parent.
        /// </summary>
        public ToolboxItemBase PasteItem(ToolboxItemBase itemToPaste, string sFileSuffix, bool bCut)
        {
            if (bCut)
            {
                itemToPaste.SavePath();
                itemToPaste.Parent.RemoveChild(itemToPaste);
                // Marks the old parent so HasAnyMoveItems reports the move.
                itemToPaste.Parent.HasMoveChildren = true;
                (itemToPaste.Parent as ToolboxDirectory).RefreshEnabled();
                // Parent still points to the old parent here, since RemoveChild does not clear it;
                // AddChild then moves it to this node.
                if (this.ValidateNewChild(itemToPaste))
                {
                    this.AddChild(itemToPaste);

                    if (itemToPaste is ToolboxFile)
                    {
                        itemToPaste.Dirty = ToolboxDirtyFlags.FileMoved;
                    }
                    else if (itemToPaste is ToolboxDirectory)
                    {
                        itemToPaste.Dirty = ToolboxDirtyFlags.FolderMoved;
                    }
                }
                else
                {
                    // A rejected item goes back to its old parent, appended at the end of its
                    // Children rather than at its former position.
                    itemToPaste.Parent.AddChild(itemToPaste);
                }
                return itemToPaste;
            }

         

            // The default Clone returns null, so pasting a copy depends on an override.
            ToolboxItemBase tibNew = itemToPaste.Clone(this as ToolboxDirectory, sFileSuffix);


            if (ValidateNewChild(tibNew))
            {
                this.AddChild(tibNew);
                // The second assignment ORs IsToolboxPart onto FileCopied, so the accepted clone
                // carries both flags.
                tibNew.Dirty = ToolboxDirtyFlags.FileCopied;
                tibNew.Dirty = ToolboxDirtyFlags.IsToolboxPart;
               
            }

            // Returned even when rejected; in that case it is not attached to this node.
            return tibNew;
        }
     

        /// <summary>
        /// True when this directory or any descendant directory has HasMoveChildren set; files
        /// always return false.
        /// </summary>
        public bool HasAnyMoveItems()
        {

            if (this is ToolboxDirectory)
            {
                if (HasMoveChildren)
                {
                    return true;
                } 
     
                foreach (ToolboxItemBase tibtemp in Children)
                {
                    if (tibtemp.HasAnyMoveItems())
                    {
                        return true;
                    }
                }
              
            }
            return false;
        }

        public virtual void Dump(System.IO.TextWriter tw)
        {
        }

        public virtual void SavePath()
        {
        }

        private int iPdmID = -1;

        public int PdmID
        {
            get { return iPdmID; }
            set { iPdmID = value; }
        }

        public abstract bool? TriStateEnabled { get; set; }

        public virtual bool IsLocked(ref string lockedFiles, bool bDirtyOnly)
        {
            return false;
        }

        public abstract ObservableCollection<CustomPropertyApplication> CustomProperties { get; }


        protected bool isCut = false;

        public bool IsCut
        {
            get { return isCut; }
            set { isCut = value; }
        }

        [NonSerialized()]
        private string iErrorMsg;

        public string ErrorMessage
        {
            get { return iErrorMsg; }
            set { iErrorMsg = value; }
        }

        /// <summary>
        /// Messages are joined with no separator, in pre-order starting from this item.
        /// </summary>
        public string ErrorMessages
        {
            get 
            { 
                string sErrorMessage = String.Empty;
                iGetErrorMessages(this, ref sErrorMessage);
                return sErrorMessage;
            }
        }

        private void iGetErrorMessages(ToolboxItemBase tib, ref string sErrorMessage)
        {
            if (!String.IsNullOrEmpty(tib.ErrorMessage))
            {
                sErrorMessage += tib.ErrorMessage; 
            }
            if (Children != null)
            {
                foreach (ToolboxItemBase tibChild in tib.Children)
                {
                    iGetErrorMessages(tibChild, ref sErrorMessage); 
                }
            }
        }
    
     public abstract ErrorEnums Save(System.ComponentModel.BackgroundWorker workerThread);

        public virtual ToolboxItemBase Clone(ToolboxDirectory destinationFolder, string sFileSuffix)
        {
            return null;
        }

        public virtual void InitConfigurableItems()
        {

        }


 

        /// <summary>
        /// The default rejects every child, so PasteItem attaches nothing unless a subclass
        /// overrides this.
        /// </summary>
        public virtual bool ValidateNewChild(ToolboxItemBase tbItem)
        {
            return false;
        }





        public virtual bool HasConfigurableItems()
        {
            return false;
        }

    
       public CustomPropertyApplications CustomPropertyApplications
        {
            get { return iCustPropApplications; }
            set { iCustPropApplications = value; }
        }
     
        /// <summary>
        /// These defaults all return eFailedToApplyCustomProperty until a subclass overrides them.
        /// </summary>
        public virtual ErrorEnums ApplyCustomProperty(sldtoolboxdata.CustomPropertyDefinition cpDef)
        {
            return ErrorEnums.eFailedToApplyCustomProperty;
        }
        public virtual ErrorEnums RemoveCustomProperty(sldtoolboxdata.CustomPropertyDefinition cpDef, bool bDelete)
        {
            return ErrorEnums.eFailedToApplyCustomProperty;
        }
        public virtual ErrorEnums UpdateCustomProperty(sldtoolboxdata.CustomPropertyDefinition cpDef, bool isInEdit)
        {
            return ErrorEnums.eFailedToApplyCustomProperty;
        }
    
    
    
        public virtual void RefreshCustomProperties()
        {
        }

        public virtual void RefreshCustomPropertiesDataSet()
        {
        }

        [NonSerialized()]
         private bool iGettingRemoved = false;
        public bool IsGettingRemoved
        {
            get { return iGettingRemoved; }
            set { iGettingRemoved = value; }
        }

        public virtual void ApplyGlobalDataTable(String sTableName, ToolboxFile source)
        {
        }

       

        [NonSerialized()]
        private bool iHasMoveChildren = false;
        public bool HasMoveChildren
        {
            get { return iHasMoveChildren; }
            set { iHasMoveChildren = value; }
        }

        public abstract int Color { get; set; }

        public void resetExpression()
        {
            m_userExpressionString = null;
        
        }



        /// <summary>
        /// Builds a string from successive inputs separated by a double quote. Inputs "a" then "b"
        /// give a, then a"b. A null input just returns the current value, and resetExpression
        /// starts over.
        /// </summary>
        public string GetExpressionStringValue(String strInput)
        {

            if (strInput != null ) 
            {
                if (m_userExpressionString == null)
                {
                    // Appending to null yields strInput alone, so the first input has no leading
                    // quote.
                    m_userExpressionString += strInput;
                    return m_userExpressionString;
                }
                else
                {
                    m_userExpressionString += "\"";
                    m_userExpressionString += strInput;
                }
            }
            
            return m_userExpressionString;
        }

        protected virtual void OnPropertyChanged(string info)
        {
            // Raised only when someone has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

      

    }
}

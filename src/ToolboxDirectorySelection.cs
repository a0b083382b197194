/*
 * Builds a selection tree over a ToolboxDirectory. It keeps only the directories that report smart
 * fastener files and the files that are smart fasteners and not user parts. Selecting a file
 * passes it up to the nearest directory node that has an OnSmartFastenerChanged subscriber.
 * SetSelectedItem selects a file by part number and expands the directories above it.
 */
using System.Collections.Generic;

namespace sldtoolboxdata
{
    /// <summary>
    /// Pairs a toolbox item with its parent in the selection tree; Title reads through to the item
    /// on each call.
    /// </summary>
    public class ToolboxItemSelectionBase
    {   private ToolboxDirectorySelection iParent;   private ToolboxItemBase iToolboxItem;   public ToolboxItemSelectionBase(ToolboxItemBase tib, ToolboxDirectorySelection parent)
        {
            iToolboxItem = tib;
            iParent = parent;
        }

        public string Title
        {
            get
            {
                return iToolboxItem.Title;
            }
        }

        public ToolboxItemBase ToolboxItem
        {
            get
            {
                return iToolboxItem;
            }
        }

        public ToolboxDirectorySelection Parent
        {
            get
            {
                return iParent;
            }
        }
    }

    public class ToolboxFileSelection : ToolboxItemSelectionBase
    {   private bool iSelected;   public ToolboxFileSelection(ToolboxFile tf, ToolboxDirectorySelection parent)
            : base(tf, parent)
        {
        }

        public bool IsSelected
        {
            get
            {
                return iSelected;
            }
            set
            {
                // Only a change to true reports the selection; setting false, or setting true when
                // already selected, notifies no one.
                if (iSelected != value)
                {
                    iSelected = value;
                    if (iSelected)
                    {
                        this.Parent.ProcessSelection(this.ToolboxItem as ToolboxFile);
                    }
                }
            }
        }

        public string PartNumberID
        {
            get
            {
                // The cast holds because the constructor takes only a ToolboxFile.
                return (this.ToolboxItem as ToolboxFile).PartNumberID;
            }
        }
    }

    public class ToolboxDirectorySelection : ToolboxItemSelectionBase
    {
        List<ToolboxItemSelectionBase> iChildren;
        private bool iExpanded;
        public ToolboxDirectorySelection(ToolboxDirectory td, ToolboxDirectorySelection parent)
            : base(td, parent)
        {
            // Children stays null when the directory has no children list, so callers must check
            // for null. The whole subtree is built at once by recursion.
            if (td.Children != null)
            {
                if (iChildren == null)
                {
                    iChildren = new List<ToolboxItemSelectionBase>();
                }

                foreach (ToolboxItemBase tb in td.Children)
                {
                    if (tb is ToolboxDirectory)
                    {
                        ToolboxDirectory dir = tb as ToolboxDirectory;
                        if (dir.HasSmartFastenersFiles)
                        {
                            iChildren.Add(new ToolboxDirectorySelection(dir, this));
                        }
                    }
                    else if (tb is ToolboxFile)
                    {
                        ToolboxFile tempFile = tb as ToolboxFile;
                        if (!tempFile.IsUserPart && tempFile.IsSmartFastener)
                        {
                            iChildren.Add(new ToolboxFileSelection(tb as ToolboxFile, this));
                        }
                    }
                }
            }
            // Only the root node starts expanded.
            if (parent == null)
            {
                IsExpanded = true;
            }
        }

        /// <summary>
        /// Searches depth-first for a file whose PartNumberID matches, selects it and expands every
        /// directory from its own up to the root. The break ends only this directory's loop;
        /// subdirectories visited before it have already been searched and may have selected a
        /// match too.
        /// </summary>
        public void SetSelectedItem(string sPartNumberID)
        {
            if (Children != null)
            {
                foreach (ToolboxItemSelectionBase c in Children)
                {
                    if (c is ToolboxDirectorySelection)
                    {
                        (c as ToolboxDirectorySelection).SetSelectedItem(sPartNumberID);
                    }
                    else if (c is ToolboxFileSelection)
                    {
                        ToolboxFileSelection fs = c as ToolboxFileSelection;
                        if (fs.PartNumberID == sPartNumberID)
                        {
                            fs.IsSelected = true;
                            ToolboxDirectorySelection dir = fs.Parent;
                            while (dir != null)
                            {
                                dir.IsExpanded = true;
                                dir = dir.Parent;
                            }
                            break;
                        }
                    }
                }
            }
        }

        public List<ToolboxItemSelectionBase> Children
        {
            get
            {
                return iChildren;
            }
        }

        public delegate void SmartFastenerChangedHandler(ToolboxFile SmartFastenerSelected);
        public event SmartFastenerChangedHandler OnSmartFastenerChanged;

        /// <summary>
        /// The file goes to the nearest directory that has a subscriber, starting with this one. If
        /// no directory up to the root has one, the selection is dropped.
        /// </summary>
        public void ProcessSelection(ToolboxFile selectedItem)
        {
            if (OnSmartFastenerChanged != null)
            {
                OnSmartFastenerChanged(selectedItem);
            }
            else if (Parent != null)
            {
                Parent.ProcessSelection(selectedItem);
            }
        }

        public bool IsExpanded
        {
            get
            {
                return iExpanded;
            }
            set
            {
                // No change notification is raised here.
                iExpanded = value;
            }
        }
    }
}

using System;
using System.Linq;

namespace sldtoolboxdata
{
    /// <summary>
    /// Folder-level view of one standard property (description, part number or comment); every
    /// value is derived from or pushed to the children of _Dir, so it holds little state of its
    /// own.
    /// </summary>
    [Serializable]
    public class CfgStandardPropforTBDir : CfgItemStandardProperties
    {
        private string temp_CfgUserExpression;
        private string Prevtemp_CfgUserExpression;
        private string m_CfgUserExpression;

        private string m_DescriptionExpressionValue;

        private StandardPropertyType _StdPropType;
        //// The associated base architecture object
        private ToolboxDirectory _Dir;

        protected bool m_updateDescExpr = false;
        protected bool m_updateDescExprSamp = false;

        public CfgStandardPropforTBDir(ToolboxItemBase tib)
            : base(tib)
        {
            // tib may not be a ToolboxDirectory, leaving _Dir null; every member below
            // dereferences _Dir, so the cast result must be non-null before use.
            _Dir = tib as ToolboxDirectory;
        }

        public override void SetCfgItemStandardProperties(ToolboxItemBase tib, StandardPropertyType stdprt)
        {
            _Dir = tib as ToolboxDirectory;
            // _StdPropType selects which of the three properties every child lookup and dirty flag
            // refers to, so it must be set before any getter runs.
            _StdPropType = stdprt;
        }

        // these properties become accessible only through
        // derived classes of type CONFIGURABLE
        public override String CfgUserExpression
        {
            get
            {
                //get when CfgTriStateEnabled is not null and ==true and !m_updateDescExpr
                if (CfgTriStateEnabled != null)
                {
                    if ((CfgTriStateEnabled == true) && (!m_updateDescExpr))
                    {
                        // The sibling scan in HasSameUserDescExpression compares against
                        // Prevtemp_CfgUserExpression, so both are cleared here to start each
                        // comparison fresh.
                        temp_CfgUserExpression = null;
                        Prevtemp_CfgUserExpression = null;
                        //user description expression is different among files
                        if (!this.HasSameUserDescExpression)
                        {
                            // This text is a display marker, not an expression; the else branch
                            // below maps it back to an empty string once the tri-state changes.
                            m_CfgUserExpression = "Multiple expressions defined";
                        }
                        //get m_CfgUserExpression from first child when user description expression is same among files
                        else if (this.HasSameUserDescExpression == true)
                        {
                            // Only the first child with an expression is read because
                            // HasSameUserDescExpression has just confirmed every child agrees; an
                            // empty folder has none and keeps its own value.
                            m_CfgUserExpression = _Dir.Children.Select(child => child.getStandardPropertyInstance(_StdPropType).CfgUserExpression).FirstOrDefault(expression => expression != null) ?? m_CfgUserExpression;
                        }
                    }
                    else if (m_CfgUserExpression == null || m_CfgUserExpression.Equals("Multiple expressions defined"))
                    {
                        // Clears the "Multiple expressions defined" marker so the user starts
                        // editing from an empty expression rather than from the marker text.
                        m_CfgUserExpression = "";
                    }
                }
                else
                {
                    // A null tri-state means the children disagree, so the marker is shown unless
                    // an update is in progress (m_updateDescExpr set by UpdateDirExpr).
                    if (!m_updateDescExpr)
                    { m_CfgUserExpression = "Multiple expressions defined"; }
                }
                return m_CfgUserExpression;
            }
            set
            {
                m_CfgUserExpression = value;
                // Only the folder is flagged dirty; the value is not pushed to the children here.
                if (_StdPropType == StandardPropertyType.DESC)
                { _Dir.Dirty = ToolboxDirtyFlags.DescExpression; }
                else if (_StdPropType == StandardPropertyType.PARTNUM)
                { _Dir.Dirty = ToolboxDirtyFlags.PartNumExpression; }
                else
                { _Dir.Dirty = ToolboxDirtyFlags.CommentExpression; }
                OnPropertyChanged("CfgUserExpression");
                // The sample is derived from the expression, so bindings on both are refreshed.
                OnPropertyChanged("CfgUserExprSample");
            }
        }

        public override String CfgUserExprSample
        {
            get
            {
                //get when CfgTriStateEnabled is not null and ==true and !m_updateDescExprSamp
                if (CfgTriStateEnabled != null)
                {
                    // Unlike the expression getter, this path never clears the marker, so a stale
                    // "Multiple expressions defined" stays until something sets the sample.
                    if ((CfgTriStateEnabled == true) && (!m_updateDescExprSamp))
                    {
                        //user description expression is different among files
                        if (!this.HasSameUserDescExpression)
                        {
                            m_DescriptionExpressionValue = "Multiple expressions defined";
                        }
                        //get the sample from first child when user description expression is same among files
                        else if (this.HasSameUserDescExpression == true)
                        {
                            // Same first-child shortcut as the expression getter, justified by the
                            // same agreement check.
                            m_DescriptionExpressionValue = _Dir.Children.Select(child => child.getStandardPropertyInstance(_StdPropType).CfgUserExprSample).FirstOrDefault(sample => sample != null) ?? m_DescriptionExpressionValue;
                        }
                    }
                }
                else
                {
                    // Overwritten unconditionally, ignoring m_updateDescExprSamp, when the
                    // children are mixed.
                    m_DescriptionExpressionValue = "Multiple expressions defined";
                }
                return m_DescriptionExpressionValue;
            }
            set
            {
                m_DescriptionExpressionValue = value;
                if (_StdPropType == StandardPropertyType.DESC)
                { _Dir.Dirty = ToolboxDirtyFlags.DescExpression; }
                else if (_StdPropType == StandardPropertyType.PARTNUM)
                { _Dir.Dirty = ToolboxDirtyFlags.PartNumExpression; }
                else
                { _Dir.Dirty = ToolboxDirtyFlags.CommentExpression; }
                OnPropertyChanged("CfgUserExprSample");
            }
        }

        //returns true if there exists at least one
        //child with tristate enabled as false
        public override bool HasACfgTriStateDisabledChild()
        {

            // A folder with no child list is treated as having no disabled child, which lets
            // CfgTriStateEnabled report true for it.
            if (_Dir.Children == null)
            {
                return false; // this dir has no children
            }
            foreach (ToolboxItemBase ChildObj in _Dir.Children)
            {
                //if the child is a dir check if the child dir
                //recursively has a disabled child
                if (ChildObj is ToolboxDirectory)
                {
                    // Recurses depth-first; the first disabled leaf anywhere below stops the walk.
                    if ((ChildObj as ToolboxDirectory).getStandardPropertyInstance(_StdPropType).HasACfgTriStateDisabledChild() == true)
                    {
                        return true;
                    }
                }

                if (ChildObj is ToolboxFile)
                {
                    ToolboxFile fileChild = ChildObj as ToolboxFile;
                    // if the file is disabled return true
                    if (fileChild.getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled == false || fileChild.getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled == null)
                    {
                        // A null state on a file also counts as disabled, although the file getter
                        // never returns null.
                        return true;
                    }
                }
            }
            //none of the children is disabled so return false
            return false;
        }

        //returns true if there exists atleast one enabled child
        //returns false if there exist no enabled child
        public override bool HasCfgTriStateEnabled
        {
            get
            {
                if (_Dir.Children == null)
                {
                    return false;
                }

                // Returns on the first enabled descendant; nested folders report through their own
                // HasCfgTriStateEnabled.
                foreach (ToolboxItemBase ChildObj in _Dir.Children)
                {
                    if (ChildObj is ToolboxDirectory)
                    {
                        if ((ChildObj as ToolboxDirectory).getStandardPropertyInstance(_StdPropType).HasCfgTriStateEnabled == true)
                        {
                            return true;
                        }
                    }
                    if (ChildObj is ToolboxFile)
                    {
                        if ((ChildObj as ToolboxFile).getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled == true) { return true; }
                    }
                }
                return false;
            }
        }

        public override bool? CfgTriStateEnabled
        {
            //returns true if it has no children
            //returns null if there exists atleast one child with enable==true and another with enable == false
            //returns true if there exists atleast one child enable==true (and none disabled )
            //returns false if there exists no child enable==true
            //in other words, return true if all children are true
            //               return false if none of the children are true
            //               return null if some children are true and some are false
            get
            {
                // An empty folder counts as fully enabled, so it never turns a parent's state into
                // null.
                if (this._Dir.Children == null || _Dir.Children.Count == 0)
                {
                    return true;
                }
                if (HasCfgTriStateEnabled == true)
                {
                    if (HasACfgTriStateDisabledChild())
                    {
                        // Mixed children produce null, which a WPF three-state check box shows as
                        // indeterminate.
                        return null;
                    }
                    return true;
                }
                else
                {
                    // The result of this call is discarded; the getter returns false either way.
                    HasACfgTriStateDisabledChild();
                    return false;
                }

            }
            set
            {
                // Setting a value cascades to every child, and folder children cascade further
                // through their own setters.
                if (value != null)
                {
                    if (_Dir.Children != null)
                    {
                        foreach (ToolboxItemBase child in _Dir.Children)
                        {
                            child.getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled = value;
                        }
                    }
                }
                else
                {
                    if (_Dir.Children != null)
                    {
                        foreach (ToolboxItemBase child in _Dir.Children)
                        {
                            // A null request (a three-state check box cycling to indeterminate) is
                            // stored as false on every child, so the folder then reads false, not
                            // null.
                            child.getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled = false;
                        }
                    }
                }
                if (_StdPropType == StandardPropertyType.DESC)
                { _Dir.Dirty = ToolboxDirtyFlags.EnabledDesc; }
                else if (_StdPropType == StandardPropertyType.PARTNUM)
                { _Dir.Dirty = ToolboxDirtyFlags.EnabledPartNum; }
                else
                { _Dir.Dirty = ToolboxDirtyFlags.EnabledComment; }
                OnPropertyChanged("CfgTriStateEnabled");
            }
        }

        public override void RefreshCfgTriStateEnabled()
        {
            OnPropertyChanged("CfgTriStateEnabled");
            // Notifies every ancestor folder in turn, because each folder's state is computed from
            // its descendants.
            if (_Dir.Parent != null && _Dir.Parent is ToolboxDirectory)
            {
                (_Dir.Parent as ToolboxDirectory).getStandardPropertyInstance(_StdPropType).RefreshCfgTriStateEnabled();
            }
        }

        public override void RefreshCfgUserExpression()
        {
            OnPropertyChanged("CfgUserExpression");
            // Same upward walk as RefreshCfgTriStateEnabled, for the expression binding.
            if (_Dir.Parent != null && _Dir.Parent is ToolboxDirectory)
            {
                (_Dir.Parent as ToolboxDirectory).getStandardPropertyInstance(_StdPropType).RefreshCfgUserExpression();
            }
        }

        public bool HasEnabledFiles
        {
            get
            {
                if (_Dir.Children == null)
                {
                    return false;
                }

                foreach (ToolboxItemBase ChildObj in _Dir.Children)
                {
                    if (ChildObj is ToolboxDirectory)
                    {
                        // True only if every descendant file retains its value; the first file
                        // that does not makes the whole folder false.
                        if (!(ChildObj as ToolboxDirectory).HasEnabledFiles)
                        {
                            return false;
                        }
                    }
                    if (ChildObj is ToolboxFile)
                    {
                        if (!(ChildObj as ToolboxFile).getStandardPropertyInstance(_StdPropType).CfgRetainValueEnabled) { return false; }
                    }
                }
                return true;
            }
        }

        public override Boolean CfgRetainValueEnabled
        {
            get
            {
                // Computed on every read, so it reflects any change made directly on a child.
                return HasEnabledFiles;
            }

            set
            {
                if (_Dir.Children != null)
                {
                    foreach (ToolboxItemBase child in _Dir.Children)
                    {
                        // Folder children forward the value down to their own files through this
                        // same setter.
                        child.getStandardPropertyInstance(_StdPropType).CfgRetainValueEnabled = value;
                    }
                }
                OnPropertyChanged("CfgRetainValueEnabled");
            }
        }

        public override void UpdateDirExpr()
        {
            // While the expression still holds "Change", the update flags stay off.
            if (m_CfgUserExpression != "Change")
            {
                // With these flags set, the getters stop recomputing from the children and keep
                // the folder's own value while it is being edited.
                m_updateDescExpr = true;
                m_updateDescExprSamp = true;
            }
        }
        public override void DisableUpdateDirExpr()
        {
            m_updateDescExpr = false;
            m_updateDescExprSamp = false;
        }

        // returns true if user description expressions
        // of all the directory's children are same
        // returns false otherwise
        public override bool HasSameUserDescExpression
        {
            get
            {
                bool isSameDescExpr = true;
                string desc_expr_value1 = null;
                string desc_expr_value2 = null;
                // The subfolders' baseline starts fresh on every scan, whichever getter asks.
                Prevtemp_CfgUserExpression = null;

                if (_Dir.Children == null)
                {
                    // A folder with no child list never counts as uniform, so CfgUserExpression
                    // reports "Multiple expressions defined" for it.
                    return false;
                }
                foreach (ToolboxItemBase ChildObj in this._Dir.Children)
                {
                    //recursively check if the child dirs have same description expression
                    if (ChildObj is ToolboxDirectory)
                    {
                        ToolboxDirectory Dir = ChildObj as ToolboxDirectory;
                        if (Dir.getStandardPropertyInstance(_StdPropType).HasSameUserDescExpression)
                        {
                            // Subfolder expressions are compared through fields, reset at the top
                            // of each scan.
                            temp_CfgUserExpression = Dir.getStandardPropertyInstance(_StdPropType).CfgUserExpression;

                            if (Prevtemp_CfgUserExpression == null)
                            {
                                Prevtemp_CfgUserExpression = temp_CfgUserExpression;
                            }

                            if (temp_CfgUserExpression == Prevtemp_CfgUserExpression)
                            {
                                Prevtemp_CfgUserExpression = temp_CfgUserExpression;

                            }
                            else if (temp_CfgUserExpression != null)
                            {
                                // A differing subfolder sets the result but keeps scanning, while
                                // a differing file returns at once. An empty subfolder has no
                                // expression and differs from none.
                                isSameDescExpr = false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    if (ChildObj is ToolboxFile)
                    {
                        desc_expr_value1 = (ChildObj as ToolboxFile).getStandardPropertyInstance(_StdPropType).CfgUserExpression;
                        // The first file's expression becomes the reference all later files are
                        // compared with.
                        if (desc_expr_value2 == null)
                        {
                            desc_expr_value2 = desc_expr_value1;
                        }
                        else
                        {
                            if (desc_expr_value1 == desc_expr_value2)
                            {
                                desc_expr_value2 = desc_expr_value1;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                // The files' expression must also be the subfolders' one.
                if (desc_expr_value2 != null && Prevtemp_CfgUserExpression != null && desc_expr_value2 != Prevtemp_CfgUserExpression)
                {
                    return false;
                }
                return isSameDescExpr;
            }
        }

        public override String CfgUserValueList
        {
            get
            {
                // Folders carry no value list; writes are discarded.
                return null;
            }
            set
            {
                return;
            }
        }
    }
}

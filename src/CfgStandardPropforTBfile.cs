/*
 * Holds the description, part-number or comment settings of one toolbox file. The property type
 * chosen in SetCfgItemStandardProperties picks which solve-table keys the expression and sample
 * getters load from when their cached value is null or "Change". It also picks which dirty flag
 * the setters raise on the file. Changing the enabled state also walks up the parent directories,
 * so their aggregated state re-raises its change notification.
 */
using System;

namespace sldtoolboxdata
{
    [Serializable]
    public class CfgStandardPropforTBfile : CfgItemStandardProperties
    {
        /// <summary>
        /// Cached expression; null or the "Change" marker makes the next get reload it from the
        /// solve table, unless UpdateDirExpr has frozen it.
        /// </summary>
        private string m_CfgUserExpression;

        private string m_strValueList;
        /// <summary>
        /// Retain-value starts enabled, so a directory's HasEnabledFiles check passes for files
        /// nobody has touched.
        /// </summary>
        private bool iCfgRetainValueEnabled = true;

        //Added sw2010
        private StandardPropertyType _StdPropType;
        //// The associated base architecture object
        private ToolboxFile _file;

        /// <summary>
        /// Set by UpdateDirExpr and cleared by DisableUpdateDirExpr; while set, the expression
        /// getter returns the stored value without reloading.
        /// </summary>
        protected bool m_updateDescExpr = false;
        protected bool m_updateDescExprSamp = false;

        //Added May '12
        private string m_UserExpressionValue;
        /// <summary>
        /// Starts false, not null, so a new file counts as disabled when a directory aggregates its
        /// children.
        /// </summary>
        private Boolean? m_CfgTriStateEnabled = false;

        public CfgStandardPropforTBfile(ToolboxItemBase tib)
            : base(tib)
        {
            _file = tib as ToolboxFile;
        }

        /// <summary>
        /// Must be called after construction to choose the property type; until then _StdPropType
        /// holds the enum's default value.
        /// </summary>
        public override void SetCfgItemStandardProperties(ToolboxItemBase tib, StandardPropertyType stdprt)
        {
            _file = tib as ToolboxFile;
            _StdPropType = stdprt;
        }

        public override Boolean? CfgTriStateEnabled
        {
            get
            {
                // A stored null is reported as false, so a single file never reads as
                // indeterminate.
                if (!m_CfgTriStateEnabled.HasValue)
                {
                    return false;
                }
                else
                {
                    return m_CfgTriStateEnabled;
                }
            }

            set
            {
                // Compares against the raw field, not the getter: setting false over a stored null
                // still counts as a change, marks the file dirty and refreshes the parents.
                if (value != m_CfgTriStateEnabled)
                {
                    m_CfgTriStateEnabled = value;

                    if (_StdPropType == StandardPropertyType.DESC)
                    {
                        _file.Dirty = ToolboxDirtyFlags.EnabledDesc;
                    }
                    else if (_StdPropType == StandardPropertyType.PARTNUM)
                    {
                        _file.Dirty = ToolboxDirtyFlags.EnabledPartNum;
                    }
                    else
                    {
                        _file.Dirty = ToolboxDirtyFlags.EnabledComment;
                    }

                    // Only a directory parent is refreshed; its RefreshCfgTriStateEnabled keeps
                    // climbing, so every ancestor re-raises its aggregated state.
                    ToolboxDirectory Parent = _file.Parent as ToolboxDirectory;

                    if (Parent != null)
                    {
                        Parent.getStandardPropertyInstance(_StdPropType).RefreshCfgTriStateEnabled();
                    }


                }
                // Raised even when the value did not change, so bindings re-read the getter on
                // every set.
                OnPropertyChanged("CfgTriStateEnabled");
            }
        }

        public override void RefreshCfgTriStateEnabled()
        {
            OnPropertyChanged("CfgTriStateEnabled");
            if (_file.Parent != null && _file.Parent is ToolboxDirectory)
            {
                (_file.Parent as ToolboxDirectory).getStandardPropertyInstance(_StdPropType).RefreshCfgTriStateEnabled();
            }
        }

        public override String CfgUserExpression
        {
            get
            {
                // "Change" behaves like null here: with a DESC type, the next get replaces it with
                // the "Description Expression" entry of the solve table.
                if (m_CfgUserExpression == null || m_CfgUserExpression == "Change")
                {
                    // While frozen, a null or "Change" value is returned unchanged instead of
                    // being reloaded.
                    if (!m_updateDescExpr)
                    {
                        if (_StdPropType == StandardPropertyType.DESC)
                        {
                            m_CfgUserExpression = _file.GetStringFromSolveTable("Description Expression");
                        }
                        else if (_StdPropType == StandardPropertyType.PARTNUM)
                        {
                            m_CfgUserExpression = _file.GetStringFromSolveTable("PartNum Expression");
                        }
                        else
                        {
                            m_CfgUserExpression = _file.GetStringFromSolveTable("Comment Expression");
                        }
                    }
                }
                return m_CfgUserExpression;
            }
            set
            {
                m_CfgUserExpression = value;
                // Storing null or "Change" marks nothing dirty; those values only force a reload
                // on the next get.
                if (m_CfgUserExpression != null)
                {
                    if (m_CfgUserExpression != "Change")
                    {
                        if (_StdPropType == StandardPropertyType.DESC)
                        { _file.Dirty = ToolboxDirtyFlags.DescExpression; }
                        else if (_StdPropType == StandardPropertyType.PARTNUM)
                        { _file.Dirty = ToolboxDirtyFlags.PartNumExpression; }
                        else
                        { _file.Dirty = ToolboxDirtyFlags.CommentExpression; }
                    }
                }
                OnPropertyChanged("CfgUserExpression");
                // The sample is announced too because it is derived from the expression.
                OnPropertyChanged("CfgUserExprSample");
            }
        }

        public override string CfgUserExprSample
        {
            get
            {
                // Reloads the sample on null or "Change"; unlike the expression getter, it does
                // not check an update flag.
                if (m_UserExpressionValue == null || m_UserExpressionValue == "Change")
                {
                    if (_StdPropType == StandardPropertyType.DESC)
                    {
                        m_UserExpressionValue = _file.GetStringFromSolveTable("User Description");
                    }
                    else if (_StdPropType == StandardPropertyType.PARTNUM)
                    {
                        m_UserExpressionValue = _file.GetStringFromSolveTable("User PartNum");
                    }
                    else
                    {
                        m_UserExpressionValue = _file.GetStringFromSolveTable("User Comment");
                    }
                }
                return m_UserExpressionValue;
            }
            set
            {
                // Storing a sample marks nothing dirty; only the expression and enabled setters
                // do.
                m_UserExpressionValue = value;
                OnPropertyChanged("CfgUserExprSample");
            }
        }

        public override Boolean CfgRetainValueEnabled
        {
            get
            {
                return iCfgRetainValueEnabled;
            }

            set
            {
                // A repeated value does nothing, so there is no dirty flag and no notification.
                if (value != iCfgRetainValueEnabled)
                {
                    iCfgRetainValueEnabled = value;
                    if (_StdPropType == StandardPropertyType.DESC)
                    {
                        _file.Dirty = ToolboxDirtyFlags.EnabledDesc;
                    }
                    else if (_StdPropType == StandardPropertyType.PARTNUM)
                    {
                        _file.Dirty = ToolboxDirtyFlags.EnabledPartNum;
                    }
                    else
                    {
                        _file.Dirty = ToolboxDirtyFlags.EnabledComment;
                    }
                    OnPropertyChanged("CfgRetainValueEnabled");
                }
            }
        }

        public override String CfgUserValueList
        {
            get
            {
                return m_strValueList;
            }
            set
            {
                m_strValueList = value;
                // The value list is stored as given, without a dirty flag.
                OnPropertyChanged("CfgUserValueList");
            }
        }

        // false since Configurable files have a value assigned
        // to all items therefore no configurable properties.
        public override bool HasCfgTriStateEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// A file reports false here; a directory compares its file children's CfgUserExpression
        /// values directly rather than calling this.
        /// </summary>
        public override bool HasSameUserDescExpression
        {
            get
            {
                return false;
            }
        }
        // ToolboxFile is a 'leaf' file so no Child.
        public override bool HasACfgTriStateDisabledChild()
        {
            return false;
        }

        /// <summary>
        /// Does nothing while the stored expression is "Change", so that marker still reloads on
        /// the next get.
        /// </summary>
        public override void UpdateDirExpr()
        {
            if (m_CfgUserExpression != "Change")
            {
                m_updateDescExpr = true;
                m_updateDescExprSamp = true;
            }
        }
        public override void DisableUpdateDirExpr()
        {
            m_updateDescExpr = false;
            m_updateDescExprSamp = false;
        }

        public override void RefreshCfgUserExpression()
        {

        }
    }
}

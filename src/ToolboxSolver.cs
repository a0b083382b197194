using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// The solver of one toolbox file: a thin layer over the file's RulesList, which holds the
    /// logic. Each successful solve leaves one ToolboxSolve that GetSolve hands out, and
    /// SolveAllConfigs builds the solve table, one row per configuration.
    /// </summary>
    [Guid("5B0E3C56-1E9A-4D54-9B7C-2F1D8A0C6E41")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToolboxSolver : IToolboxSolver
    {
        #region Member Variables
        private ToolboxFile iToolboxFile;
        private RulesList iRulesList;
        private DataTable iSolveTable;
        private List<ColumnData> iColumnData;
        private ConfigCustomPropertyValues iConfigCustomPropertyValues = new ConfigCustomPropertyValues();
        /// <summary>
        /// The enabled rows of the data tables that have an enabled column, copied on first use
        /// and dropped after each solve, so a size or length disabled since is no longer offered.
        /// </summary>
        private Dictionary<string, DataTable> iEnabledTables = new Dictionary<string, DataTable>();
        private List<ToolboxSolve> iSolves = new List<ToolboxSolve>();
        /// <summary>
        /// Configuration name, part number and description, as the caller set them.
        /// </summary>
        private List<string[]> iConfigNames = new List<string[]>();
        private string iErrorMessage = string.Empty;
        #endregion

        #region Methods used by the file and the rules
        /// <summary>
        /// Builds the rules from the file's config table and custom property definitions. The
        /// rules are not solved here; each solve starts from the first rule.
        /// </summary>
        public ErrorEnums Initialize(ToolboxFile theFile)
        {
            iToolboxFile = theFile;
            try
            {
                iRulesList = new RulesList(theFile, this);
            }
            catch (Exception ex)
            {
                iErrorMessage = "Failed to build the rules: " + ex.Message;
                return ErrorEnums.eFailedToLoadRules;
            }
            if (!iRulesList.IsValid(ref iErrorMessage))
            {
                iRulesList = null;
                return ErrorEnums.eImproperRulesDataFormat;
            }

            // Rule columns first, in their column number order, then the part number and
            // description, the configuration name (unless rule 999 has a column of its own) and
            // the hidden columns.
            iColumnData = new List<ColumnData>();
            int nColumn = 0;
            foreach (RuleDefBase rd in iRulesList)
            {
                if (rd.ColumnNumber >= 0)
                {
                    nColumn++;
                    if (rd.RuleId == 998) iAddColumnData(ColumnType.colComment, rd.ColumnNumber);
                    else if (rd.RuleId == 999) iAddColumnData(ColumnType.colConfigName, rd.ColumnNumber);
                    else if (rd.RuleId == 1001) iAddColumnData(ColumnType.colDesignation, rd.ColumnNumber);
                    else if (rd is RuleDefCustomProperty) iAddColumnData(ColumnType.colCustomProperty, rd.ColumnNumber);
                }
            }
            iAddColumnData(ColumnType.colPartNumber, nColumn++);
            iAddColumnData(ColumnType.colPartNumberDescription, nColumn++);
            if (GetColumn(ColumnType.colConfigName) < 0)
            {
                iAddColumnData(ColumnType.colConfigName, nColumn++);
            }
            iAddColumnData(ColumnType.colKey, nColumn++);
            iAddColumnData(ColumnType.colGridValues, nColumn++);
            iAddColumnData(ColumnType.colRowNo, nColumn);
            return ErrorEnums.eOk;
        }

        private void iAddColumnData(ColumnType eType, int nColumn)
        {
            iColumnData.Add(new ColumnData { iColumnType = eType, iColumnNumber = nColumn });
        }

        public bool IsValid()
        {
            return iRulesList != null && iRulesList.IsValid(ref iErrorMessage);
        }

        public ToolboxFile ToolBoxItem()
        {
            return iToolboxFile;
        }

        public RulesList RulesList { get { return iRulesList; } }

        /// <summary>
        /// Null until SolveAllConfigs has run.
        /// </summary>
        public DataTable SolveTable { get { return iSolveTable; } }

        /// <summary>
        /// The solve table, solving every configuration first if that has not been done.
        /// </summary>
        public DataTable getSolveTable()
        {
            if (iSolveTable == null)
            {
                SolveAllConfigs(null, null);
            }
            return iSolveTable;
        }

        public int SolveTableCount { get { return iSolveTable == null ? 0 : iSolveTable.Rows.Count; } }

        /// <summary>
        /// The solve table column of the given type; -1 when there is none.
        /// </summary>
        public int GetColumn(ColumnType eType)
        {
            foreach (ColumnData cd in iColumnData)
            {
                if (cd.iColumnType == eType)
                {
                    return cd.iColumnNumber;
                }
            }
            return -1;
        }

        public List<ColumnData> ColumnData { get { return iColumnData; } }

        public ConfigCustomPropertyValues ConfigCustomPropertyValues { get { return iConfigCustomPropertyValues; } }

        /// <summary>
        /// Solves every configuration that stepping the combo rules of the configuration table
        /// reaches and writes one solve table row for each. The default configuration name
        /// (rule 999) and designation (rule 1001) of each row are added to the two lists, row
        /// for row; a null list stands for the file's CustomConfigNames.DefaultConfigNameList or
        /// CustomDesignations.DefaultDesignationList. Each list is cleared first.
        /// </summary>
        public ErrorEnums SolveAllConfigs(List<string> lsDefaultConfigNames, List<string> lsDefaultDesignations)
        {
            if (lsDefaultConfigNames == null)
            {
                lsDefaultConfigNames = iToolboxFile.CustomConfigNames.DefaultConfigNameList;
            }
            if (lsDefaultDesignations == null)
            {
                lsDefaultDesignations = iToolboxFile.CustomDesignations.DefaultDesignationList;
            }
            lsDefaultConfigNames.Clear();
            lsDefaultDesignations.Clear();

            // The shown configuration name column is named custom_cfg_name; the key column, which
            // keeps the default name, takes the name that readers of rule 999's column look for.
            iSolveTable = new DataTable("SolveTable");
            RuleDefBase rdConfigName = GetRuleDef(999);
            foreach (RuleDefBase rd in iRulesList)
            {
                if (rd.ColumnNumber >= 0)
                {
                    iSolveTable.Columns.Add(rd == rdConfigName ? "custom_cfg_name" : rd.ColumnName).Caption = rd.Name;
                }
            }
            iSolveTable.Columns.Add("Part Number");
            iSolveTable.Columns.Add("Description");
            if (rdConfigName == null || rdConfigName.ColumnNumber < 0)
            {
                iSolveTable.Columns.Add("custom_cfg_name").Caption = "Configuration Name";
            }
            iSolveTable.Columns.Add(rdConfigName == null ? "ConfigurationName" : rdConfigName.ColumnName).Caption = "hidden_key";
            iSolveTable.Columns.Add("hidden_gridvalues");
            iSolveTable.Columns.Add("hidden_RowNo", typeof(int));

            iRulesList.RestoreMode = RestoreMode_e.eRestoreSome;
            ErrorEnums err = iRulesList.SolveAllRules(0, string.Empty, ref iErrorMessage);
            if (err == ErrorEnums.eOk)
            {
                iStepConfigs(0, delegate()
                {
                    iAddSolveTableRow(lsDefaultConfigNames, lsDefaultDesignations);
                    return false;
                });
            }
            // Edits made to the table from here on show as modified rows.
            iSolveTable.AcceptChanges();
            iEnabledTables.Clear();
            return err;
        }

        /// <summary>
        /// Steps, from the rule at nIndex on, the controller and every combo rule of the
        /// configuration table through its values, solving the rules after it at each step, and
        /// calls bConfigReached at each configuration reached. Returns true as soon as that does.
        /// A step whose solve fails is passed over.
        /// </summary>
        private bool iStepConfigs(int nIndex, Func<bool> bConfigReached)
        {
            for (; nIndex < iRulesList.Count; nIndex++)
            {
                RuleDefBase rd = iRulesList.Item(nIndex);
                if (rd.Controller ||
                    (rd.ShowInConfigTable &&
                     (rd.DisplayType == RuleDisplayTypeEnum.StringCombo ||
                      rd.DisplayType == RuleDisplayTypeEnum.NumericCombo)))
                {
                    ErrorEnums err = ErrorEnums.eOk;
                    while (true)
                    {
                        if (err == ErrorEnums.eOk && iStepConfigs(nIndex + 1, bConfigReached))
                        {
                            return true;
                        }
                        if (!rd.MoveToNextValue())
                        {
                            return false;
                        }
                        err = iRulesList.SolveAllRules(rd.RuleId, string.Empty, ref iErrorMessage);
                    }
                }
            }
            return bConfigReached();
        }

        private void iAddSolveTableRow(List<string> lsDefaultConfigNames, List<string> lsDefaultDesignations)
        {
            DataRow dr = iSolveTable.NewRow();
            foreach (RuleDefBase rd in iRulesList)
            {
                if (rd.ColumnNumber >= 0)
                {
                    dr[rd.ColumnNumber] = rd.CurrentValue;
                }
            }
            string sConfigName = GetRuleDefValue(999);
            string sDesignation = GetRuleDefValue(1001);
            IPartNumber pn = iToolboxFile.PartNumbers.GetPartNumberByConfigName(sConfigName);
            if (pn != null)
            {
                dr[GetColumn(ColumnType.colPartNumber)] = pn.PartNumberValue;
                dr[GetColumn(ColumnType.colPartNumberDescription)] = pn.Description;
            }
            // The name and designation columns show the custom values, which their
            // SaveFromSolveTable reads back; the key column keeps the default name.
            string sCustom = iToolboxFile.AllowCustomConfigName == true ? iToolboxFile.CustomConfigNames.GetCustomConfigNameByConfigName(sConfigName) : "";
            dr[GetColumn(ColumnType.colConfigName)] = sCustom == "" ? sConfigName : sCustom;
            sCustom = iToolboxFile.AllowCustomDesignation == true ? iToolboxFile.CustomDesignations.GetCustomDesignationByConfigName(sConfigName) : "";
            if (sCustom != "" && GetColumn(ColumnType.colDesignation) >= 0)
            {
                dr[GetColumn(ColumnType.colDesignation)] = sCustom;
            }
            dr[GetColumn(ColumnType.colKey)] = sConfigName;
            dr[GetColumn(ColumnType.colGridValues)] = iRulesList.GridValues;
            dr[GetColumn(ColumnType.colRowNo)] = iSolveTable.Rows.Count;
            iSolveTable.Rows.Add(dr);
            lsDefaultConfigNames.Add(sConfigName);
            lsDefaultDesignations.Add(sDesignation);
        }

        /// <summary>
        /// The file's data table of that name. A table with a boolean enabled column is handed
        /// out as a copy holding only the rows that are not disabled.
        /// </summary>
        public DataTable GetDataTable(string sName)
        {
            DataTable dt = iToolboxFile.ItemDataSet.Tables[sName];
            if (dt == null || !dt.Columns.Contains("enabled") || dt.Columns["enabled"].DataType != typeof(bool))
            {
                return dt;
            }
            DataTable dtEnabled;
            if (!iEnabledTables.TryGetValue(sName, out dtEnabled))
            {
                dtEnabled = new DataView(dt, "IsNull(enabled, true) = true", string.Empty, DataViewRowState.CurrentRows).ToTable();
                iEnabledTables.Add(sName, dtEnabled);
            }
            return dtEnabled;
        }

        public RuleDefBase GetRuleDef(int nID)
        {
            return iRulesList == null ? null : iRulesList.FindById(nID);
        }

        /// <summary>
        /// The rule's current value; empty when there is no such rule.
        /// </summary>
        public string GetRuleDefValue(int nID)
        {
            RuleDefBase rd = GetRuleDef(nID);
            return rd == null ? string.Empty : rd.CurrentValue;
        }

        /// <summary>
        /// A field of the data row that the rule's current value came from; empty when there is no
        /// such table rule.
        /// </summary>
        public string GetRuleDefFieldValue(int nID, string sField)
        {
            RuleDef rd = GetRuleDef(nID) as RuleDef;
            return rd == null ? string.Empty : rd.FieldValue(sField);
        }

        /// <summary>
        /// Keeps the result of a solve: a successful one is what GetSolve hands out, a failed one
        /// leaves no solve.
        /// </summary>
        private ErrorEnums iSetSolve(ErrorEnums err)
        {
            iSolves.Clear();
            if (err == ErrorEnums.eOk)
            {
                iSolves.Add(new ToolboxSolve(iRulesList));
            }
            iEnabledTables.Clear();
            return err;
        }

        /// <summary>
        /// Solves from the first configuration on until bFound holds; eSizeNotFound when no
        /// configuration gives it.
        /// </summary>
        private ErrorEnums iFindConfig(Func<bool> bFound)
        {
            iRulesList.RestoreMode = RestoreMode_e.eRestoreSome;
            ErrorEnums err = iRulesList.SolveAllRules(0, string.Empty, ref iErrorMessage);
            if (err == ErrorEnums.eOk && !iStepConfigs(0, bFound))
            {
                err = ErrorEnums.eSizeNotFound;
            }
            iEnabledTables.Clear();
            return err;
        }

        private static bool iIsDiameter(RuleDef rd, double nDiameter)
        {
            double nValue;
            return rd != null &&
                double.TryParse(rd.CurrentValue, NumberStyles.Float, new CultureInfo("en-US"), out nValue) &&
                Math.Abs(nValue - nDiameter) < 0.0001;
        }
        #endregion

        #region IToolboxSolver Members
        public ErrorEnums Restore(string sGridValues)
        {
            iRulesList.RestoreMode = RestoreMode_e.eRestoreAll;
            return iSetSolve(iRulesList.RestoreAllRules(0, sGridValues, ref iErrorMessage));
        }

        public ErrorEnums RestoreWithoutCommment(string sGridValues)
        {
            iRulesList.RestoreMode = RestoreMode_e.eRestoreAll;
            return iSetSolve(iRulesList.SolveAllRules(0, sGridValues, ref iErrorMessage));
        }

        /// <summary>
        /// A grid value that a rule does not hold, while the same value with an inch mark
        /// appended is one of its values, is solved as that value.
        /// </summary>
        public ErrorEnums SolveSingle(string sGridValues)
        {
            GridValues gv = new GridValues(sGridValues ?? string.Empty);
            string sErrorMessage = string.Empty;
            foreach (RuleDefBase rd in iRulesList)
            {
                string sValue = gv.ItemValue(rd);
                if (rd is RuleDef &&
                    rd.Solve(ref sErrorMessage, SolveValueMethod.eUseDefaultValue, sValue, true) == ErrorEnums.eOk &&
                    !string.IsNullOrEmpty(sValue) &&
                    !rd.Values.Contains(sValue) &&
                    rd.Values.Contains(sValue + "\""))
                {
                    rd.CurrentValue = sValue + "\"";
                    gv.SetItemValue(rd.RuleId.ToString(), rd.CurrentValue);
                }
            }
            return RestoreWithoutCommment(gv.GridValuesString);
        }

        public ErrorEnums SolveForSize(string sSize)
        {
            return iSetSolve(iRulesList.SolveForSize(sSize, string.Empty));
        }

        public ErrorEnums SolveForSizeWithGridValues(string sSize, string sGridValues)
        {
            return iSetSolve(iRulesList.SolveForSize(sSize, sGridValues));
        }

        public ErrorEnums SolveForLength(double nLength, bool bGreaterLengthNeeded, string sGridValues)
        {
            return iSetSolve(iRulesList.SolveForLength(nLength, bGreaterLengthNeeded, sGridValues));
        }

        public ErrorEnums SolveForSizeAndLength(string sSize, double nLength, bool bGreaterLengthNeeded, string sGridValues)
        {
            return iSetSolve(iRulesList.SolveForSizeAndLength(sSize, nLength, bGreaterLengthNeeded, sGridValues));
        }

        public ErrorEnums SolveForDiameter(double nDiameter, bool bInsideDiameter, bool bUseExactFitForDiameter, string sGridValues)
        {
            return iSetSolve(iRulesList.SolveForDiameter(nDiameter, bInsideDiameter, bUseExactFitForDiameter, sGridValues));
        }

        public ErrorEnums SolveForDiameterAndLength(double nDiameter, double nLength, bool bGreaterLengthNeeded, bool bInsideDiameter, bool bUseExactFitForDiameter, string sGridValues)
        {
            return iSetSolve(iRulesList.SolveForDiameterAndLength(nDiameter, nLength, bGreaterLengthNeeded, bInsideDiameter, bUseExactFitForDiameter, sGridValues));
        }

        /// <summary>
        /// The name may be a custom configuration name, when the file allows them.
        /// </summary>
        public ErrorEnums SolveForGivenConfig(string configName)
        {
            string sConfigName = configName;
            if (iToolboxFile.AllowCustomConfigName == true)
            {
                string sDefaultName = iToolboxFile.CustomConfigNames.GetConfigNameByCustomConfigName(configName);
                if (sDefaultName != "")
                {
                    sConfigName = sDefaultName;
                }
            }
            return iSetSolve(iFindConfig(delegate() { return string.Compare(GetRuleDefValue(999), sConfigName, true) == 0; }));
        }

        /// <summary>
        /// Steps through the configurations, so the rules are left at the matching one (or the
        /// last one); no solve is kept.
        /// </summary>
        public bool HasMatchingSize(string sSize)
        {
            RuleDef sizeRule = iRulesList.FindByParameterType(ParameterType.eSize);
            if (sizeRule == null)
            {
                sizeRule = iRulesList.FindByParameterType(ParameterType.eBaseSize);
            }
            return sizeRule != null &&
                iFindConfig(delegate() { return string.Compare(sizeRule.CurrentValue, sSize, true) == 0; }) == ErrorEnums.eOk;
        }

        /// <summary>
        /// Matches the inside or the outside diameter, within 0.0001, as HasMatchingSize does the
        /// size.
        /// </summary>
        public bool HasMatchingDiameter(double nDiameter)
        {
            RuleDef insideRule = iRulesList.FindByParameterType(ParameterType.eDiameterInternal);
            RuleDef outsideRule = iRulesList.FindByParameterType(ParameterType.eDiameterExternal);
            return (insideRule != null || outsideRule != null) &&
                iFindConfig(delegate() { return iIsDiameter(insideRule, nDiameter) || iIsDiameter(outsideRule, nDiameter); }) == ErrorEnums.eOk;
        }

        /// <summary>
        /// Solves the controller rules again, each keeping its value where it still can.
        /// </summary>
        public ErrorEnums SolveControllers()
        {
            ErrorEnums err = ErrorEnums.eOk;
            foreach (RuleDefBase rd in iRulesList)
            {
                if (rd.Controller && err == ErrorEnums.eOk)
                {
                    err = rd.Solve(ref iErrorMessage, SolveValueMethod.eUseOldValue, null, true);
                }
            }
            return err;
        }

        /// <summary>
        /// The number of display values of the controller; 0 without one.
        /// </summary>
        public int GetDisplyValueCount()
        {
            RuleDef controller = GetRuleDef(iRulesList.GetControllerID()) as RuleDef;
            return controller == null ? 0 : controller.GetDiplayValueCount;
        }

        public ErrorEnums Resolve(int nIdChanged, string sNewValue)
        {
            return iSetSolve(iRulesList.Resolve(nIdChanged, sNewValue, ref iErrorMessage));
        }

        public ErrorEnums ResolveOnEdit(int nIdChanged, string sNewValue)
        {
            return iSetSolve(iRulesList.ResolveOnEdit(nIdChanged, sNewValue, ref iErrorMessage));
        }

        public int SolveCount { get { return iSolves.Count; } }

        public void SetCopyPartModeStringValue(bool bCopyPartMode)
        {
            CopyPartMode = bCopyPartMode;
        }

        internal bool CopyPartMode { get; private set; }

        /// <summary>
        /// Null when there is no solve at that index.
        /// </summary>
        public IToolboxSolve GetSolve(int nWhichOne)
        {
            if (nWhichOne < 0 || nWhichOne >= iSolves.Count)
            {
                return null;
            }
            return iSolves[nWhichOne];
        }

        public ErrorEnums GetSolve2(int nWhichOne, out IToolboxSolve theSolve)
        {
            theSolve = GetSolve(nWhichOne);
            return theSolve == null ? ErrorEnums.eErrorInvalidArgument : ErrorEnums.eOk;
        }

        public void SetConfigCustomPropertyValues(string sConfigName, string sPropertyName, string sPropertyValue)
        {
            iConfigCustomPropertyValues.SetConfigCustomPropertyValue(sConfigName, sPropertyName, sPropertyValue);
        }

        public void SetConfigNames(string sConfigName)
        {
            SetConfigNamesDetailed(string.Empty, string.Empty, sConfigName);
        }

        public void SetConfigNamesDetailed(string partNumber, string partDescription, string sConfigName)
        {
            iConfigNames.Add(new string[] { sConfigName, partNumber, partDescription });
        }

        public void SetSortConfigNames()
        {
            iConfigNames.Sort(delegate(string[] a, string[] b) { return string.Compare(a[0], b[0], StringComparison.CurrentCultureIgnoreCase); });
        }

        public string ErrorMessage { get { return iErrorMessage; } }
        #endregion
    }
}

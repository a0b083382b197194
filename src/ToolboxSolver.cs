using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [Guid("5B0E3C56-1E9A-4D54-9B7C-2F1D8A0C6E41")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToolboxSolver : IToolboxSolver
    {
        public ErrorEnums Initialize(ToolboxFile theFile) { throw new NotImplementedException(); }
        public bool IsValid() { throw new NotImplementedException(); }
        public ToolboxFile ToolBoxItem() { throw new NotImplementedException(); }
        public RulesList RulesList { get { throw new NotImplementedException(); } }
        public DataTable SolveTable { get { throw new NotImplementedException(); } }
        public DataTable getSolveTable() { throw new NotImplementedException(); }
        public int SolveTableCount { get { throw new NotImplementedException(); } }
        public int GetColumn(ColumnType eType) { throw new NotImplementedException(); }
        public List<ColumnData> ColumnData { get { throw new NotImplementedException(); } }
        public ConfigCustomPropertyValues ConfigCustomPropertyValues { get { throw new NotImplementedException(); } }
        public ErrorEnums SolveAllConfigs(List<string> a, List<string> b) { throw new NotImplementedException(); }
        public DataTable GetDataTable(string sName) { throw new NotImplementedException(); }
        public RuleDefBase GetRuleDef(int nID) { throw new NotImplementedException(); }
        public string GetRuleDefValue(int nID) { throw new NotImplementedException(); }
        public string GetRuleDefFieldValue(int nID, string sField) { throw new NotImplementedException(); }

        public ErrorEnums Restore(string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums RestoreWithoutCommment(string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums SolveSingle(string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums SolveForSize(string sSize) { throw new NotImplementedException(); }
        public ErrorEnums SolveForSizeWithGridValues(string sSize, string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums SolveForLength(double nLength, bool bGreaterLengthNeeded, string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums SolveForSizeAndLength(string sSize, double nLength, bool bGreaterLengthNeeded, string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums SolveForDiameter(double nDiameter, bool bInsideDiameter, bool bUseExactFitForDiameter, string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums SolveForDiameterAndLength(double nDiameter, double nLength, bool bGreaterLengthNeeded, bool bInsideDiameter, bool bUseExactFitForDiameter, string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums SolveForGivenConfig(string configName) { throw new NotImplementedException(); }
        public bool HasMatchingSize(string sSize) { throw new NotImplementedException(); }
        public bool HasMatchingDiameter(double nDiameter) { throw new NotImplementedException(); }
        public ErrorEnums SolveControllers() { throw new NotImplementedException(); }
        public int GetDisplyValueCount() { throw new NotImplementedException(); }
        public ErrorEnums Resolve(int nIdChanged, string sNewValue) { throw new NotImplementedException(); }
        public ErrorEnums ResolveOnEdit(int nIdChanged, string sNewValue) { throw new NotImplementedException(); }
        public int SolveCount { get { throw new NotImplementedException(); } }
        public void SetCopyPartModeStringValue(bool bCopyPartMode) { throw new NotImplementedException(); }
        public IToolboxSolve GetSolve(int nWhichOne) { throw new NotImplementedException(); }
        public ErrorEnums GetSolve2(int nWhichOne, out IToolboxSolve theSolve) { throw new NotImplementedException(); }
        public void SetConfigCustomPropertyValues(string sConfigName, string sPropertyName, string sPropertyValue) { throw new NotImplementedException(); }
        public void SetConfigNames(string sConfigName) { throw new NotImplementedException(); }
        public void SetConfigNamesDetailed(string partNumber, string partDescription, string sConfigName) { throw new NotImplementedException(); }
        public void SetSortConfigNames() { throw new NotImplementedException(); }
        public string ErrorMessage { get { throw new NotImplementedException(); } }
    }
}

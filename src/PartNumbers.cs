using System;

namespace sldtoolboxdata
{
    public class PartNumbers : IPartNumbers
    {
        public PartNumbers(ToolboxFile tbFile) { throw new NotImplementedException(); }
        public bool Dirty { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        public void AddOrUpdatePartNumberRecord(string sPartNumber, string sDescription, string sConfigName, string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums SaveFromSolveTable(ToolboxSolver theSolver) { throw new NotImplementedException(); }
        public void RemoveFromFromListByConfigName(string sConfigName) { throw new NotImplementedException(); }
        public int Count { get { throw new NotImplementedException(); } }
        public IPartNumber GetItem(int nItem) { throw new NotImplementedException(); }
        public IPartNumber GetPartNumber(string sPartNumber) { throw new NotImplementedException(); }
        public IPartNumber GetPartNumberByConfigName(string sConfigName) { throw new NotImplementedException(); }
        public ErrorEnums Add(string sPartNumber, string sDescription, string sConfigName, string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums UpdateOnEdit(string sOldPartNumber, string sPartNumber, string sDescription, string sConfigName, string sGridValues) { throw new NotImplementedException(); }
        public ErrorEnums UpdateGridValues(string sConfigName, string sGridValues) { throw new NotImplementedException(); }
        public IPartNumber GetPartNumberByGridValue(string gridValue, string lengthId) { throw new NotImplementedException(); }
        public ErrorEnums Remove(string sPartNumber) { throw new NotImplementedException(); }
        public ErrorEnums RemoveByConfigName(string sConfigName) { throw new NotImplementedException(); }
        public string ErrorMessage { get { throw new NotImplementedException(); } }
    }
}

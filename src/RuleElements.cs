using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// The RuleElements class persistent RuleElement's for the solver.
    /// The Property Manager sets all the initial display items and values and 
    /// throws back the RuleElements array on calls from the Solver.
    /// </summary>
    [Guid("42A6D787-8A67-4c1d-BAA6-1C0AE3730D5E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisibleAttribute(true)]
    public class RuleElements : IEnumerable
    {
        /// <summary>
        /// Adds a RuleElement to the collection
        /// </summary>
        /// <param name="newElem">Valid RuleElement</param>
        internal void Add(RuleElement newElem)
        {
            // The list is created lazily on the first Add.
            if (iRuleElements == null) iRuleElements = new List<RuleElement>();
            iRuleElements.Add(newElem);
        }

        /// <summary>
        /// DispId -4 is the COM DISPID_NEWENUM, which lets COM clients enumerate the collection
        /// with For Each.
        /// </summary>
        [DispId(-4)]
        public IEnumerator GetEnumerator()
        {
            // An empty list when no element was ever added.
            if (iRuleElements == null) iRuleElements = new List<RuleElement>();
            return (IEnumerator)iRuleElements.GetEnumerator();
        }

        private List<RuleElement> iRuleElements;

    }
}

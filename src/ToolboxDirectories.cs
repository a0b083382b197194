/*
 * Holds ToolboxDirectory objects for COM clients, by count and index through IToolboxDirectories,
 * and for .NET callers by enumeration. The list is created on the first internal Add, so count,
 * search, ToString and enumeration all treat a missing list as empty. FindToolboxFile asks each
 * directory in insertion order and returns the first match.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections;
using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// The fixed GUID with ClassInterfaceType.None means COM clients reach the class only through
    /// its interfaces.
    /// </summary>
    [Guid ("548D0655-3E58-438f-B46E-66164189B24B"), 
    ClassInterface (ClassInterfaceType.None),
    Serializable(),]

    public class ToolboxDirectories: IToolboxDirectories,System.Collections.IEnumerable
    {
        List<ToolboxDirectory> iDirectories; 
        internal void Add(ToolboxDirectory directory)
        {
            // The directory collection is allocated only when it is needed.
            if (iDirectories == null)
            {
                iDirectories = new List<ToolboxDirectory>();
            }
            iDirectories.Add(directory);
        }

        /// <summary>
        /// Returns null when there are no directories or none finds the part number ID; the first
        /// match wins.
        /// </summary>
        public ToolboxFile FindToolboxFile(string sPartNumberID)
        {
            if (iDirectories == null)
            {
                return null;
            }

            ToolboxFile tbFound = null;
            foreach (ToolboxDirectory td in iDirectories)
            {
                tbFound = td.FindToolboxFileByPartNumberID(sPartNumberID);
                if (tbFound != null)
                {
                    break;
                }
            }
            return tbFound;
           
        }


        #region IToolboxDirectories Members

     
        public int ElementCount
        {
            get
            {
                if (iDirectories == null)
                {
                    return 0;
                }
                return iDirectories.Count;
            }
        }

      
        /// <summary>
        /// nWhichOne must be from 0 to ElementCount - 1, and at least one directory must have been
        /// added, since the list is indexed directly.
        /// </summary>
        public IToolboxDirectory GetElement(int nWhichOne)
        {
            return iDirectories[nWhichOne];
        }

        #endregion

        public override string ToString()
        {
            int nDirectories = 0;
            if (iDirectories != null)
            {
                nDirectories = iDirectories.Count;
            }
            // Two directories give "2 directories"; an empty collection gives "0 directories".
            return nDirectories.ToString() + " directories";
        }



        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            if (iDirectories == null)
            {
                // An empty enumerator lets foreach run before any Add.
                return new List<ToolboxDirectory>().GetEnumerator();
            }

            return (IEnumerator) iDirectories.GetEnumerator();
        }

        #endregion
    }
}

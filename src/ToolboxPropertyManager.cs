/*
 * Reads and writes named settings in the "properties" DataTable of a ToolboxFile's DataSet, where
 * each row holds a "name" (the ToolboxProperties member name) and a string "value". The bool and
 * int overloads convert to and from text through the string overloads, so every read and write
 * ends in one table lookup. Init finds the table on first use and caches it. Failures return
 * false, and some of them leave a reason in ErrorMessage.
 */
using sldtoolboxconfigureaddin;
using System;
using System.Linq;
using System.Data;


namespace sldtoolboxdata
{
    class ToolboxPropertyManager : IDisposable
    {
        /// <summary>
        /// Item whose DataSet supplies the properties table.
        /// </summary>
        private ToolboxFile iTbItem;
        /// <summary>
        /// Last failure reason; a later successful call does not clear it.
        /// </summary>
        private string iErrorMsg;
        /// <summary>
        /// Null until Init first finds the table, then reused by every later call.
        /// </summary>
        private DataTable iPropertiesTable;
        // Constructor
        public ToolboxPropertyManager(ToolboxFile tbItem)
        {
            iTbItem = tbItem;
        }
        // Reads the value property from the properties table
        public bool GetValue(ToolboxProperties eWhichOne, out bool bValue)
        {
            string sBuffer = string.Empty;
            bValue = false;
            if (!GetValue(eWhichOne, out sBuffer))
                return false;
            // The match ignores case, so "TRUE" or "yes" give true; any other text, such as "No"
            // or "1", gives false while the method still reports success.
            bValue = string.Compare(sBuffer, "Yes", true) == 0 || string.Compare(sBuffer, "True", true) == 0;
            return true;
        }
        public bool GetValue(ToolboxProperties eWhichOne, out string sValue)
        {
            sValue = string.Empty;
            // Init fails without setting a message when the item has no DataSet or no "properties"
            // table.
            if (!Init(true)) return false;
            sValue = iGetRecordValue(eWhichOne);
            // A missing row and a row with an empty value are both reported as failure, since
            // iGetRecordValue returns an empty string for both.
            if (string.IsNullOrEmpty(sValue))
            {
                iErrorMsg = eWhichOne.ToString() + " property value empty";
                return false;
            }
            return true;
        }
        // Reads record from the property table
        private string iGetRecordValue(ToolboxProperties eWhichOne)
        {
            try
            {
                // Filters on the enum member name; only the first matching row is used if names
                // repeat.
                DataRow[] rows = iPropertiesTable.Select("name='" + eWhichOne.ToString() + "'");
                if (rows != null && rows.GetLength(0) > 0) // Found
                    return rows[0]["value"].ToString();
            }
            catch (Exception)
            {
            }
            // Any exception from Select or the column lookup also ends here, so callers see it as
            // an empty value.
            return string.Empty;
        }
        // Overloaded method
        public bool GetValue(ToolboxProperties eWhichOne, out int nValue)
        {
            string sBuffer = string.Empty;
            // Stays -1 whenever the method returns false.
            nValue = -1;
            if (!GetValue(eWhichOne, out sBuffer)) return false;
            try
            {
                // "abc" throws FormatException and "3000000000" throws OverflowException; both are
                // caught below.
                nValue = Convert.ToInt32(sBuffer);
            }
            catch (Exception)
            {
                iErrorMsg = "Failed to convert custom property value to integer";
                return false;
            }
            return true;
        }
        //================
        // Writing methods
        //================
        /// <summary>
        /// Inserts or updates a record into the properties table
        /// </summary>
        public bool SetValue(ToolboxProperties eWhichOne, bool bValue)
        {
            // Writes the "Yes"/"No" text that the bool GetValue reads back as true/false.
            return SetValue(eWhichOne, bValue ? "Yes" : "No");
        }
        /// <summary>
        /// Inserts or updates a record into the properties table
        /// </summary>
        public bool SetValue(ToolboxProperties eWhichOne, string sValue)
        {
            if (!Init(false)) return false;
            try
            {
                DataRow[] rows = iPropertiesTable.Select("name='" + eWhichOne.ToString() + "'");
                DataRow row = null;
                // No match means a new row is created; otherwise the first match is edited in
                // place.
                bool bAdd = rows == null || (rows != null && rows.Length == 0); // No record found in the property table
                if (bAdd)
                {
                    // The new row stays detached until Rows.Add below.
                    row = iPropertiesTable.NewRow();
                    row["name"] = eWhichOne.ToString();
                }
                else
                {
                    row = rows[0];
                    row.BeginEdit();
                }
                row["value"] = sValue;
                if (bAdd)
                    iPropertiesTable.Rows.Add(row);
                else
                    row.EndEdit();
                // Marks the row Unchanged, so DataSet change tracking no longer lists it as added
                // or modified.
                row.AcceptChanges();
            }
            catch (Exception e)
            {
                // Callers read this text through ErrorMessage.
                iErrorMsg = e.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Inserts or updates a record into the properties table
        /// </summary>
        public bool SetValue(ToolboxProperties eWhichOne, int nValue)
        {
            return SetValue(eWhichOne, nValue.ToString());
        }
        /// <summary>
        /// Reads the properties table from the selected item
        /// </summary>
        private bool Init(bool bReadOnly)
        {
            // Once the table is cached, later calls do not look at the item's DataSet again.
            if (iPropertiesTable == null)
            {
                if (iTbItem.DataSet == null) return false;
                iPropertiesTable = iTbItem.DataSet.Tables["properties"];
                if (iPropertiesTable == null) return false;
            }
            return true;
        }

        public string ErrorMessage
        {
            get { return iErrorMsg; }
        }

        public void Dispose()
        {

        }
    } // End of class
}

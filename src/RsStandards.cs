/*
 * Maps each column of a standards query to a typed property over a recordset opened in its
 * constructor. Every getter and setter goes through the base class, so the same read-only and
 * editable rules and the same failure defaults apply, and boolean setters store 1 or 0 on SQLite.
 */
using System.Data.OleDb;

namespace sldtoolboxdata
{
    public class RsStandards : DbRecordset
    {

        public RsStandards(DbDatabase db, string sQuery, bool bReadonly)
            : base(db)
        {
            // The result of Open is not kept; check ErrorMessage and IsEOF before reading
            // properties.
            this.Open(sQuery, bReadonly); 
        }

        public string Name { get { return GetFieldValue("Name"); } set { SetFieldValue("Name", value); } }
        public bool Enabled { get { return GetFieldValueBool("Enabled"); } set { SetFieldValue("Enabled", value); } }
        public bool Protected { get { return GetFieldValueBool("Protected"); } set { SetFieldValue("Protected", value); } }
        public string CategoryID { get { return GetFieldValue("CategoryID"); } set { SetFieldValue("CategoryID", value); } }
        public string TypeID { get { return GetFieldValue("TypeID"); } set { SetFieldValue("TypeID", value); } }
        public string DefaultUnits { get { return GetFieldValue("DefaultUnits"); } set { SetFieldValue("DefaultUnits", value); } }
        public string TableNamePrefix { get { return GetFieldValue("TableNamePrefix"); } set { SetFieldValue("TableNamePrefix", value); } }
        public int OrderID { get { return GetFieldValueInt("OrderID"); } set { SetFieldValue("OrderID", value); } }
        public string TypeConvertTable { get { return GetFieldValue("TypeConvertTable"); } set { SetFieldValue("TypeConvertTable", value); } }
        public bool HasStackComponents { get { return GetFieldValueBool("HasStackComponents"); } set { SetFieldValue("HasStackComponents", value); } }
        public string SmartFastenerComponentTables { get { return GetFieldValue("SmartFastenerComponentTables"); } set { SetFieldValue("SmartFastenerComponentTables", value); } }
        public bool HasHoles { get { return GetFieldValueBool("HasHoles"); } set { SetFieldValue("HasHoles", value); } }
        public bool IsToolbox { get { return GetFieldValueBool("IsToolbox"); } set { SetFieldValue("IsToolbox", value); } }
        /// <summary>
        /// Reads and writes the column SWCONST_ENUM_VALUE, whose name differs from the property's;
        /// the value is read as a 32-bit int, so a value outside that range reads as 0.
        /// </summary>
        public int SwConstEnumValue { get { return GetFieldValueInt("SWCONST_ENUM_VALUE"); } set { SetFieldValue("SWCONST_ENUM_VALUE", value); } }
        public string ScrewClearancesExcludedTable { get { return GetFieldValue("ScrewClearancesExcludedTable"); } set { SetFieldValue("ScrewClearancesExcludedTable", value); } }
        public string ScrewClearancesTable { get { return GetFieldValue("ScrewClearancesTable"); } set { SetFieldValue("ScrewClearancesTable", value); } }
        public bool Installed { get { return GetFieldValueBool("Installed"); } set { SetFieldValue("Installed", value); } }
    }
}

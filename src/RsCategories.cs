/*
 * Gives category rows typed properties over a recordset opened in the constructor, so callers read
 * and write columns by property instead of by field name. Getters return an empty string, false or
 * 0 on failure, and setters need the recordset opened with bReadonly false.
 */
using System.Data.OleDb;

namespace sldtoolboxdata
{
    public class RsCategories : DbRecordset
    {
        public RsCategories(DbDatabase db, string sQuery, bool bReadonly)
            : base(db)
        {
            // Whether the open succeeded shows through ErrorMessage and IsEOF, because the bool
            // result is not kept.
            this.Open(sQuery, bReadonly); 
        }

        public string Name { get { return GetFieldValue("Name"); } set { SetFieldValue("Name", value); } }
        public bool Enabled { get { return GetFieldValueBool("Enabled"); } set { SetFieldValue("Enabled", value); } }
        public bool Protected { get { return GetFieldValueBool("Protected"); } set { SetFieldValue("Protected", value); } }
        public bool IsToolbox { get { return GetFieldValueBool("IsToolbox"); } set { SetFieldValue("IsToolbox", value); } }
        public bool HasHoles { get { return GetFieldValueBool("HasHoles"); } set { SetFieldValue("HasHoles", value); } }
        public string TypeID { get { return GetFieldValue("TypeID"); } set { SetFieldValue("TypeID", value); } }
        public int OrderID { get { return GetFieldValueInt("OrderID"); } set { SetFieldValue("OrderID", value); } }
        public bool HasStackComponents { get { return GetFieldValueBool("HasStackComponents"); } set { SetFieldValue("HasStackComponents", value); } }

    }
}

using System.Data.OleDb;

namespace sldtoolboxdata
{
    /// <summary>
    /// Wraps a types query in typed properties over a recordset opened by the constructor; reads
    /// and writes go through the base class by column name.
    /// </summary>
    public class RsTypes : DbRecordset
    {
        public RsTypes(DbDatabase db, string sQuery, bool bReadonly)
            : base(db)
        {
            // The open result is not kept, so a failed query shows only through ErrorMessage and
            // IsEOF.
            this.Open(sQuery, bReadonly);
        }

        public string CategoryID { get { return GetFieldValue("CategoryID"); } set { SetFieldValue("CategoryID", value); } }
        public bool Enabled { get { return GetFieldValueBool("Enabled"); } set { SetFieldValue("Enabled", value); } }
        public bool Protected { get { return GetFieldValueBool("Protected"); } set { SetFieldValue("Protected", value); } }
        public string Name { get { return GetFieldValue("Name"); } set { SetFieldValue("Name", value); } }
        /// <summary>
        /// ID is read as text through GetFieldValue, so a null value reads as an empty string.
        /// </summary>
        public string ID { get { return GetFieldValue("ID"); } set { SetFieldValue("ID", value); } }
        public bool IsToolbox { get { return GetFieldValueBool("IsToolbox"); } set { SetFieldValue("IsToolbox", value); } }
        public bool HasHoles { get { return GetFieldValueBool("HasHoles"); } set { SetFieldValue("HasHoles", value); } }
        public int OrderID { get { return GetFieldValueInt("OrderID"); } set { SetFieldValue("OrderID", value); } }
        public bool HasStackComponents { get { return GetFieldValueBool("HasStackComponents"); } set { SetFieldValue("HasStackComponents", value); } }

    }
}

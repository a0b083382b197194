using System;
using System.Diagnostics;

namespace sldtoolboxdata
{
	#region SFGENERICS class
	/// <summary>
	/// This class handles the retrieval and storage of SolidWorks SW_SFGeneric access table. 
	/// </summary> 
	public class SFGenericsRS : DbRecordset
	{
		#region Constructors

		/// <summary>
		/// Opens the SW_SFGeneric table, creating it first if it does not exist.
		/// </summary>
		/// <param name="db">Reference to a utility database object.</param>
		public SFGenericsRS(DbDatabase db) : base (db)
		{
			// The table is created only when missing; an existing table is opened as is, without
			// checking its columns.
			if (!Database.TableExists("SW_SFGeneric"))
			{
				//Create a table in the database with this information
				string sCommand = "Create table [SW_SFGeneric] ([Standard] varchar(255), [GenericSettings] varchar(255))";

				string strErr = ""; // Where the error message will go if any
				// If creation fails the constructor returns without opening, so the recordset
				// stays closed and later field access has no row to work on.
				if (!Database.ExecuteSQL(sCommand, ref strErr))
					return;
				// The unique index keeps one row per standard; its result is not checked, so a
				// failed index still leaves a usable table.
				Database.ExecuteSQL("create unique index tblInd on SW_SFGeneric([Standard])", ref strErr);
			}

			this.Open("Select * from SW_SFGeneric", false);
		}

		#endregion

		#region Properties
		public string Standard
		{
			get
			{
				return GetFieldValue("Standard");
			}
			set
			{
				SetFieldValue("Standard", value);
			}
		}
		public string GenericSettings
		{
			get
			{
				return GetFieldValue("GenericSettings");
			}
			set
			{
				SetFieldValue("GenericSettings", value);
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// This method clears all records of the SW_SFGeneric table.
		/// </summary>

		public void ClearAll()
		{
			string strErr = "";

			// SQLite does not accept "Delete *", so the statement differs by engine; both remove
			// every row and ignore failure.
			if (Database.IsSQLite)
			{
				Database.ExecuteSQL("Delete from SW_SFGeneric", ref strErr);
			}
			else
			{
				//Delete all the records from the SToolbox to remove in case the new table contains less records
				Database.ExecuteSQL("Delete * from SW_SFGeneric", ref strErr);
			}

		}
		#endregion
	}
	#endregion

	/// <summary> 
	/// This class handles the retrieval and storage of SolidWorks SW_SFSettings access table. 
	/// </summary> 
	public class SFSettingsRS : DbRecordset
	{
		private int _show_washer_sizes;
		private int _stack_change;
		private int _length_change;
		private string _washer_tolerance;
		private string _beyond_nut_length;
		private string _into_tapped_hole_length;

		public SFSettingsRS(DbDatabase db) : base (db)
		{


			// If the table does not exist or the open fails, every field keeps its default: zero
			// for the ints and null for the strings.
			if (this.Open("select * from SW_SFSettings", true))
			{
				//we want only 1 settings in this table...
				_show_washer_sizes = GetFieldValueInt("ShowWasherSizes");
				_stack_change = GetFieldValueInt("StackChange");
				_length_change = GetFieldValueInt("LengthChange");
				_washer_tolerance = GetFieldValue("WasherTolerance");
				_beyond_nut_length = GetFieldValue("BeyondNutLength");
				_into_tapped_hole_length = GetFieldValue("IntoTappedHoleLength");
			}
	
		}

		/// <summary>
		/// Save the status of this class.
		/// </summary>
		public void Save()
		{
			//  See if the table exists already. If not create it.
			if (!Database.TableExists("SW_SFSettings"))
			{
				// Create the table in the database
				string sCommand = "";
				// SQLite and the other engine need different auto-increment key syntax; the column
				// list must match in both branches.
				if (Database.IsSQLite)
				{
					sCommand = "Create table [SW_SFSettings] ([ShowWasherSizes] int, [StackChange] int, [LengthChange] int, [WasherTolerance] varchar(255), [BeyondNutLength] varchar(255), [IntoTappedHoleLength] varchar(255), [key] INTEGER PRIMARY KEY AUTOINCREMENT)";
				}
				else
				{
					sCommand = "Create table [SW_SFSettings] ([ShowWasherSizes] int, [StackChange] int, [LengthChange] int, [WasherTolerance] varchar(255), [BeyondNutLength] varchar(255), [IntoTappedHoleLength] varchar(255), [key] COUNTER PRIMARY KEY);";
				}

				string strErr = ""; // where error message will go.
				// If the create fails nothing is saved and the caller is not told.
				if (!Database.ExecuteSQL(sCommand, ref strErr))
					return;
			}

			// Determine whether there is any data. If so we will edit it, if not we will create
			// a new record for these values.
			string sSQL = "Select * from  SW_SFSettings";
			Open(sSQL, false);

			// Only the first row is ever read or written, so the table is treated as holding a
			// single settings record.
			if (IsEOF())
			{
				AddNew();
			}
			else
			{
				Edit();
			}

			// he entries may or may not exist so we need to create them
			SetFieldValue("ShowWasherSizes", _show_washer_sizes);
			SetFieldValue("StackChange", _stack_change);
			SetFieldValue("LengthChange", _length_change);
			SetFieldValue("WasherTolerance", _washer_tolerance);
			SetFieldValue("BeyondNutLength", _beyond_nut_length);
			SetFieldValue("IntoTappedHoleLength", _into_tapped_hole_length);
				// Update writes to whichever row AddNew or Edit prepared, which is the first row
				// when the table already has data.
				Update(); //assumes only 1 settings record!!!
		}

		#region Properties
		public int ShowWasherSizes
		{
			get
			{
				return _show_washer_sizes;
			}
			set
			{
				_show_washer_sizes = value;
			}
		}
		public int StackChange
		{
			get
			{
				return _stack_change;
			}
			set
			{
				_stack_change = value;
			}
		}
		public int LengthChange
		{
			get
			{
				return _length_change;
			}
			set
			{
				_length_change = value;
			}
		}
		public string WasherTolerance
		{
			get
			{
				return _washer_tolerance;
			}
			set
			{
				_washer_tolerance = value;
			}
		}
		public string BeyondNutLength
		{
			get
			{
				return _beyond_nut_length;
			}
			set
			{
				_beyond_nut_length = value;
			}
		}
		public string IntoTappedHoleLength
		{
			get
			{
				return _into_tapped_hole_length;
			}
			set
			{
				_into_tapped_hole_length = value;
			}
		}
		#endregion

	}

	/// <summary> 
	/// This class handles the retrieval and storage of SolidWorks SW_ToolboxSettings needed for publish
	/// </summary> 
	public class ToolboxSettingRS : DbRecordset
	{
		/// <summary>
		/// These public fields are read once in the constructor and written back only by Save;
		/// changing them does not touch the database until then.
		/// </summary>
		public string m_szCopyPartFolder;
		public string m_lShowAsCompNameInFeatMgr;
		public string m_lShowAsDescInBOM;
		public string m_lShowAsPartNumInBOM;
        public bool m_lWritingReadOnlyDocStatus;
        public bool m_lAllowDuplicatePN;
        public int m_szCreatePartMode;
        
        public ToolboxSettingRS(DbDatabase db) : base (db)
        {
            string sSQL = "Select * from  SW_ToolboxSettings";
            // A missing table or a failed open leaves all fields at their defaults: empty mode,
            // false flags and null strings.
            if (this.Open(sSQL, true))
            {
                m_szCreatePartMode = GetFieldValueInt("CreatePartMode");
                m_lWritingReadOnlyDocStatus = GetFieldValueBool("WritingReadOnlyDocStatus");
                m_lAllowDuplicatePN = GetFieldValueBool("AllowDuplicatePN");
                m_szCopyPartFolder = GetFieldValue("CopyPartFolder");
                m_lShowAsCompNameInFeatMgr = GetFieldValue("ShowAsCompNameInFeatMgr");
                m_lShowAsDescInBOM = GetFieldValue("ShowAsDescInBOM");
                m_lShowAsPartNumInBOM = GetFieldValue("ShowAsPartNumInBOM");
            }
        }

        /// <summary>
        /// Checks that each column has the type Save writes; stops at the first mismatch because of
        /// the short-circuit.
        /// </summary>
        private bool ValidateSW_ToolboxSettingsTable()
        {
            bool validate = true;
            validate = validate && IsIntFieldType("CreatePartMode");
            validate = validate && IsBooleanFieldType("WritingReadOnlyDocStatus");
            validate = validate && IsBooleanFieldType("AllowDuplicatePN");
            validate = validate && IsStringFieldType("CopyPartFolder");
            validate = validate && IsStringFieldType("ShowAsCompNameInFeatMgr");
            validate = validate && IsStringFieldType("ShowAsDescInBOM");
            validate = validate && IsStringFieldType("ShowAsPartNumInBOM");

            return validate;
        }

        private bool RepaireSW_ToolboxSettingsTable()
        {
            // Each flag is true when that column has the wrong type and needs converting.
            bool val1 = !IsIntFieldType("CreatePartMode");
            bool val2 = !IsBooleanFieldType("WritingReadOnlyDocStatus");
            bool val3 = !IsBooleanFieldType("AllowDuplicatePN");
            bool val4 = !IsStringFieldType("CopyPartFolder");
            bool val5 = !IsStringFieldType("ShowAsCompNameInFeatMgr");
            bool val6 = !IsStringFieldType("ShowAsDescInBOM");
            bool val7 = !IsStringFieldType("ShowAsPartNumInBOM");

            if (val1 || val2 || val3 || val4 || val5 || val6 || val7)
            {
                if (val1) ConvertFieldType("SW_ToolboxSettings", "CreatePartMode", "int");
                if (val2) ConvertFieldType("SW_ToolboxSettings", "WritingReadOnlyDocStatus", "yesno");
                if (val3) ConvertFieldType("SW_ToolboxSettings", "AllowDuplicatePN", "yesno");
                if (val4) ConvertFieldType("SW_ToolboxSettings", "CopyPartFolder", "varchar(255)");
                if (val5) ConvertFieldType("SW_ToolboxSettings", "ShowAsCompNameInFeatMgr", "varchar(255)");
                if (val6) ConvertFieldType("SW_ToolboxSettings", "ShowAsDescInBOM", "varchar(255)");
                if (val7) ConvertFieldType("SW_ToolboxSettings", "ShowAsPartNumInBOM", "varchar(255)");

                string sSQL = "Select * from  SW_ToolboxSettings";
                // Converting column types changes the table, so the recordset is reopened in
                // read-write mode before values are written.
                this.Open(sSQL, false);
            }

            // The table is checked again after the repair; false means at least one column could
            // not be converted.
            return ValidateSW_ToolboxSettingsTable();
        }

		/// <summary>
		/// Save the status of this class.
		/// </summary>
		public void Save()
		{
			//  See if the table exists already. If not create it.
			if(!Database.TableExists("SW_ToolboxSettings"))
			{
				// Create the table in the database
				string sCommand = "";
                if (Database.IsSQLite)
                {
                    // SQLite stores the two flags as int, while the other engine uses yesno; the
                    // validate and repair steps expect a boolean type for them.
                    sCommand = "Create table [SW_ToolboxSettings] ([CreatePartMode] int, [WritingReadOnlyDocStatus] int, [AllowDuplicatePN] int, [CopyPartFolder] varchar(255), [ShowAsCompNameInFeatMgr] varchar(255), [ShowAsDescInBOM] varchar(255), [ShowAsPartNumInBOM] varchar(255), [key] INTEGER PRIMARY KEY AUTOINCREMENT)";
                }
                else
                {
                    sCommand = "Create table [SW_ToolboxSettings] ([CreatePartMode] int, [WritingReadOnlyDocStatus] yesno, [AllowDuplicatePN] yesno, [CopyPartFolder] varchar(255), [ShowAsCompNameInFeatMgr] varchar(255), [ShowAsDescInBOM] varchar(255), [ShowAsPartNumInBOM] varchar(255), [key] COUNTER PRIMARY KEY)";
                }

                string strErr = ""; // where error message will go.
                if (!Database.ExecuteSQL(sCommand, ref strErr))
                    return;
	
			}

			// Determine whether there is any data. If so we will edit it, if not we will create
			// a new record for these values.
			string sSQL = "Select * from  SW_ToolboxSettings";
			Open(sSQL, false);

			// An empty table gets a new row; otherwise the first row is edited, so only one
			// settings record is kept.
			if (IsEOF())
			{
				AddNew();
			}
			else
			{
                Edit();
                // Types are checked only on an existing row; a freshly added row is in a table
                // this method just created with the right types.
                if (ValidateSW_ToolboxSettingsTable() == false)
                {
                    //Try to repaire the table
                    if (RepaireSW_ToolboxSettingsTable() == false)
                        return;
                }
			}

			// Whatever possibiliteis exist we will set the values correctly. 
			SetFieldValue("CreatePartMode", Convert.ToString(m_szCreatePartMode));
			// If repair failed the method returned above, so no values are written into columns of
			// the wrong type.
			SetFieldValue("WritingReadOnlyDocStatus", m_lWritingReadOnlyDocStatus);
			SetFieldValue("AllowDuplicatePN", m_lAllowDuplicatePN);
			SetFieldValue("CopyPartFolder", m_szCopyPartFolder);
			SetFieldValue("ShowAsCompNameInFeatMgr", m_lShowAsCompNameInFeatMgr);
			SetFieldValue("ShowAsDescInBOM", m_lShowAsDescInBOM);
			SetFieldValue("ShowAsPartNumInBOM", m_lShowAsPartNumInBOM);
			Update();
		}
	}

    /// <summary> 
    /// This class holds the generic fastener setting of a standard.
    /// </summary> 		
    public class SFGenericSetting
    {
        private string _standard;
        private string _categoryid;
        private string _typeid;
        private string _subtypeid;
        private string _partnumberid;

        #region Constructors

        // constructor to use when setting up a new part
        public SFGenericSetting(string sStandardName, string sFastenerString )
        {
            // The string must hold four parts separated by '~', in the order category, type,
            // subtype, part number ID, as DelimitedString builds it. Fewer than four parts throws
            // IndexOutOfRange in release builds, where the assert is not run.
            string[] FastenerParamsArray = sFastenerString.Split('~');
            
            Debug.Assert(FastenerParamsArray.Length == 4, "Error param string");
            _standard = sStandardName;
            _categoryid = FastenerParamsArray[0];
            _typeid = FastenerParamsArray[1];
            _subtypeid = FastenerParamsArray[2];
            _partnumberid = FastenerParamsArray[3];
        }

        /// <summary>
        /// Only the part number ID is set; standard, category, type and subtype stay null.
        /// </summary>
        public SFGenericSetting(ToolboxFile fast)
        {
            _partnumberid = fast.GetProperty(ToolboxProperties.TBOX_PartNumberID);
        }

        #endregion

        #region Properties
        public string Standard
        {
            get
            {
                return _standard;
            }
            set
            {
                _standard = value;
            }
        }
        public string Category
        {
            get
            {
                return _categoryid;
            }
            set
            {
                _categoryid = value;
            }
        }
        public string Type
        {
            get
            {
                return _typeid;
            }
            set
            {
                _typeid = value;
            }
        }
        public string Subtype
        {
            get
            {
                return _subtypeid;
            }
            set
            {
                _subtypeid = value;
            }
        }
        public string PartNumberID
        {
            get
            {
                return _partnumberid;
            }
            set
            {
                _partnumberid = value;
            }
        }

        public string DelimitedString
        {
            get
            {
                // With a null part the slot is empty, for example "A~B~~P" when the subtype is
                // null.
                return string.Format("{0}~{1}~{2}~{3}", _categoryid, _typeid, _subtypeid, _partnumberid);
            }
        }
        #endregion
    }
}

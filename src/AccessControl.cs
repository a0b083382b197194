/*
 * Loads, holds and saves the ToolboxAdmin access password and the per-feature permission flags
 * kept in the sw_access table of the Toolbox database. The constructor opens the database chosen
 * by a registry value and resets every flag to allowed through Init. It then clears each flag
 * whose bit is missing from the stored operations mask and decrypts the password, secret question
 * and answer through CPWEncrypt. Setters change memory only and mark the object dirty, which
 * raises AccessControlSettingsChanged; Save writes a single record, or drops the table once the
 * password is cleared. Most UiAllow properties combine a flag with the logged-in state, and Login
 * and the Password setter raise PropertyChanged for bound UI.
 */
using System;
using System.Linq;
using System.ComponentModel;

//****************************************************************
//	Class Name:		AccessControl
//	Abstract:		This class provides ToolboxAdmin access to restricted
//					functions
//	Return Values:	N/A
//	Initial		
//  Requirements:	Constructor
//****************************************************************

namespace sldtoolboxdata
{
    /// <summary>
    /// Implements INotifyPropertyChanged so bound controls re-read the login and UiAllow properties
    /// after Login or a password change.
    /// </summary>
    public class AccessControl : System.ComponentModel.INotifyPropertyChanged
    {
        // Database backed members
        private bool _logged_in;
        /// <summary>
        /// True when a non-empty password is loaded or set; it decides whether
        /// UiAllowConfigurePermissions needs a login.
        /// </summary>
        private bool _protected;
        /// <summary>
        /// The password, secret question and secret answer are held as plain text in memory; they
        /// are decrypted on load and encrypted again only in Save.
        /// </summary>
        private string _password;
        private string _secret_question;
        private string _secret_answer;
        /// <summary>
        /// Null when the database could not be opened; Save uses it directly, so Save requires
        /// IsDatabaseAvailable to be true.
        /// </summary>
        private DbDatabase _db;
        /// <summary>
        /// Set by every setter and cleared by a successful Save; Save returns at once while it is
        /// false.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// Each _allow_ flag says whether a feature is open without logging in, and each maps to
        /// one AccessType bit in the stored operations column.
        /// </summary>
        private bool _allow_edit_content;
        private bool _allow_add_parts;
        private bool _allow_configure_smartfasteners;
        private bool _allow_configure_settings;
        private bool _allow_configure_properties;
        private bool _allow_edit_favorites;

        private bool _allow_config_name_edit; //allow user to edit wheel part's config name in ToolboxAdmin + COMConfigure

        private bool _iLicenceCheckedOut;
        /// <summary>
        /// Records whether OpenDatabase succeeded; exposed through IsDatabaseAvailable.
        /// </summary>
        private bool _is_db_exist;

        public AccessControl()
        {
            // Opening comes first because the table check and the read below need _db; Init runs
            // either way, so a missing database leaves every feature allowed and no password set.
            _is_db_exist = OpenDatabase();

            // Init our defaults
            Init();

            // Don't do anything else if we couldn't open database.
            if (_is_db_exist && _db.TableExists("SW_ACCESS"))
            {
                // An exception while reading is swallowed; fields already assigned keep their
                // values and the others keep Init's defaults.
                try
                {
                    // Read in the values
                    using (DbRecordset record = new DbRecordset(_db))
                    {
                        // Only the first row is read, and Save edits or adds that same first
                        // record.
                        if (false == record.Open("Select * from sw_access", true))
                            return;

                        // An empty table leaves the Init defaults, so nothing is protected.
                        if (false == record.IsEOF())
                        {
                            // Get our column values
                            long permission = record.GetFieldValueLong("operations");
                            // Flags start true from Init and are only cleared here, so a set bit
                            // keeps its feature open. For example, a mask holding only
                            // eAllowEditContent and eAllowAddParts leaves those two true and
                            // clears the other five.
                            if ((permission & (long)AccessType.eAllowEditContent) != (long)AccessType.eAllowEditContent)
                                _allow_edit_content = false;
                            if ((permission & (long)AccessType.eAllowAddParts) != (long)AccessType.eAllowAddParts)
                                _allow_add_parts = false;
                            if ((permission & (long)AccessType.eAllowConfigureSmartFasteners) != (long)AccessType.eAllowConfigureSmartFasteners)
                                _allow_configure_smartfasteners = false;
                            if ((permission & (long)AccessType.eAllowConfigureSettings) != (long)AccessType.eAllowConfigureSettings)
                                _allow_configure_settings = false;
                            if ((permission & (long)AccessType.eAllowConfigureProperties) != (long)AccessType.eAllowConfigureProperties)
                                _allow_configure_properties = false;
                            if ((permission & (long)AccessType.eAllowEditFavorites) != (long)AccessType.eAllowEditFavorites)
                                _allow_edit_favorites = false;
                            if ((permission & (long)AccessType.eAllowConfigNameEdit) != (long)AccessType.eAllowConfigNameEdit)
                                _allow_config_name_edit = false;

                            // Columns field1 to field3 hold the three values in CPWEncrypt form;
                            // protection below is derived from the decrypted password alone, so an
                            // empty one means no protection even when the table exists.
                            _password = CPWEncrypt.DecryptString(record.GetFieldValue("field1"));
                            _secret_question = CPWEncrypt.DecryptString(record.GetFieldValue("field2"));
                            _secret_answer = CPWEncrypt.DecryptString(record.GetFieldValue("field3"));

                            // If password is set, it's protected
                            if (0 == _password.CompareTo(string.Empty))
                                _protected = false;
                            else
                                _protected = true;
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// True only when the constructor's OpenDatabase call succeeded.
        /// </summary>
        public bool IsDatabaseAvailable
        {
            get { return _is_db_exist; }
        }

        /// <summary>
        /// Chooses the SQLite or the default Toolbox database file from the UseSQLITEDB registry
        /// value and opens it; returns false with _db null when opening fails, and false on any
        /// exception.
        /// </summary>
        private bool OpenDatabase()
        {
            try
            {
                if (_db != null)
                    _db = null;

                // Open the existing database
                bool useSQLiteDb = false;
                TbReg tbReg = new TbReg("Solidworks Toolbox Browser");
                tbReg.GetBoolValue("UseSQLITEDB", ref useSQLiteDb);

                string dbFilePath = String.Empty;
                if (useSQLiteDb)
                    dbFilePath = AppUtils.GetToolboxSQLiteDatabaseFilename();
                else
                    dbFilePath = AppUtils.GetToolboxDatabaseFilename();
                _db = new DbDatabase(dbFilePath, useSQLiteDb);
                string sErrorMsg = "";
                if (false == _db.Open(false, ref sErrorMsg))
                {
                    _db = null;
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resets to the unprotected state: all seven flags allowed, not protected, not logged in.
        /// The password and secret fields are left as they are.
        /// </summary>
        private void Init()
        {
            // Unprotect things
            _allow_edit_content = true;
            _allow_add_parts = true;
            _allow_configure_smartfasteners = true;
            _allow_configure_settings = true;
            _allow_configure_properties = true;
            _allow_edit_favorites = true;
            _allow_config_name_edit = true;

            _logged_in = false;
            _protected = false;
        }

        /// <summary>
        /// Succeeds only when a non-empty password is stored and sPassword equals it under
        /// string.CompareTo, which compares culture-sensitively. With no password set it returns
        /// false, while the UiAllow properties already grant access.
        /// </summary>
        public bool Login(string sPassword)
        {
            if (true == (_password != null && 0 != _password.CompareTo(string.Empty) && 0 == _password.CompareTo(sPassword)))
            {
                // Logging in makes every UiAllow property true, so all of them are announced again
                // for bound controls.
                _logged_in = true;

                // Raise notify for logged_in and all other properties
                OnPropertyChanged("LoggedIn");
                OnPropertyChanged("UiAllowConfigureProperties");
                OnPropertyChanged("UiAllowConfigureSettings");
                OnPropertyChanged("UiAllowConfigureSmartFasteners");
                OnPropertyChanged("UiAllowEditContent");
                OnPropertyChanged("UiAllowEditContentHoleWizard");
                OnPropertyChanged("UiAllowConfigurePermissions");
                OnPropertyChanged("UiAllowAddParts");
                OnPropertyChanged("UiAllowEditFavorites");
                OnPropertyChanged("UiAllowConfigNameEdit");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the in-memory state to sw_access and returns false at the first failing database
        /// step. IsDirty then stays set, so a later call tries again.
        /// </summary>
        public bool Save()
        {
            if (false == IsDirty)
                return true;

            string last_err = "";
            // if we removed our password, drop our access table
            if (null != _password && 0 == _password.Length)
            {
                // A cleared password removes protection entirely: the table is dropped instead of
                // storing an empty password. The flags are not stored either; the Password setter
                // already reset them through Init.
                if (_db.TableExists("sw_access"))
                {
                    if (false == _db.ExecuteSQL("drop table [sw_access]", ref last_err))
                        return false;
                }

                _logged_in = false;
                _protected = false;
                IsDirty = false;

                return true;
            }

            // Get our bitmask of permissions
            long permission = 0;

            // Builds the mask from the seven flags; the constructor reads it back bit by bit, so a
            // new flag needs both a bit here and a check there.
            if (true == _allow_edit_content)
                permission |= (long)AccessType.eAllowEditContent;
            if (true == _allow_add_parts)
                permission |= (long)AccessType.eAllowAddParts;
            if (true == _allow_configure_smartfasteners)
                permission |= (long)AccessType.eAllowConfigureSmartFasteners;
            if (true == _allow_configure_settings)
                permission |= (long)AccessType.eAllowConfigureSettings;
            if (true == _allow_configure_properties)
                permission |= (long)AccessType.eAllowConfigureProperties;
            if (true == _allow_edit_favorites)
                permission |= (long)AccessType.eAllowEditFavorites;
            if (true == _allow_config_name_edit) //allow user to edit wheel part's config name in ToolboxAdmin + COMConfigure
                permission |= (long)AccessType.eAllowConfigNameEdit;

            _db.IsOnSave = true;
            // The table is created on the first save that has a password; operations is its
            // primary key and field1 gets a unique index.
            if (false == _db.TableExists("sw_access"))
            {
                // Create access table
                string sql = "create table [sw_access] ([field1] varchar(255), [field2] varchar(255), [field3] varchar(255), [operations] int PRIMARY KEY)";
                if (false == _db.ExecuteSQL(sql, ref last_err))
                    return false;

                // Create unique index
                if (false == _db.ExecuteSQL("create unique index tblIndex on sw_access([field1])", ref last_err))
                    return false;
            }

            // Open correct record
            using (DbRecordset record = new DbRecordset(_db))
            {
                if (false == record.Open("Select * from [sw_access]", false))
                    return false;

                // Edits the first existing record or adds one when the table is empty, so the
                // table holds one record.
                if (record.IsEOF())
                    record.AddNew();
                else
                    record.Edit();

                // Set our fields
                if (_password != null && 0 != _password.CompareTo(string.Empty))
                    record.SetFieldValue("field1", CPWEncrypt.EncryptString(_password));
                // Empty values are not written, so an empty secret question or answer leaves
                // whatever the record already holds.
                if (_secret_question != null && 0 != _secret_question.CompareTo(string.Empty))
                    record.SetFieldValue("field2", CPWEncrypt.EncryptString(_secret_question));
                if (_secret_answer != null && 0 != _secret_answer.CompareTo(string.Empty))
                    record.SetFieldValue("field3", CPWEncrypt.EncryptString(_secret_answer));
                
                // The mask is written on every save, even when only the password changed.
                record.SetFieldValue("operations", permission);

                // Update the record
                if (false == record.Update())
                    return false;

                // Cleared only after Update succeeds.
                IsDirty = false;
            }

            return true;
        }

        public void ShowPassword(string sSecretAnswer)
        {
        }

        // Properties
        public bool Protected
        {
            get { return _protected; }
        }

        public bool LoggedIn
        {
            get { return _logged_in; }
        }

        /// <summary>
        /// Setting a non-empty value both protects and logs in, so the current session keeps
        /// access; an empty value calls Init and removes protection. The value is trimmed, so a
        /// password of spaces counts as empty, and a null value throws.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value.Trim();
                if (false == String.IsNullOrEmpty(_password))
                {
                    _protected = true;
                    _logged_in = true;
                }
                else
                {
                    // Init our defaults
                    Init();
                }

                OnPropertyChanged("Protected");
                OnPropertyChanged("LoggedIn");
                OnPropertyChanged("UiAllowConfigureSmartFasteners");
                OnPropertyChanged("UiAllowConfigurePermissions");
                OnPropertyChanged("UiAllowEditContent");
                OnPropertyChanged("UiAllowConfigureSettings");
                OnPropertyChanged("UiAllowConfigureProperties");
                // IsDirty is set last, so AccessControlSettingsChanged handlers see the new
                // protected and logged-in state.
                IsDirty = true;
            }
        }

        // This method will facilitate the regression test suite for the ToolboxAdmin automation
        // It sets a known password, secret question and answer and saves them.
        private bool setPassword()
        {
            // Each setter marks the object dirty, so the Save below writes a record.
            Password = "toolbox";
            SecretQuestion = "toolbox";
            SecretAnswer = "toolbox";
            return Save();
        }

        // utility tests that we can run, and report results
        internal bool test(System.IO.StreamWriter sw)
        {
            // Writes a message to sw and returns false when setting and saving the fixed password
            // fails, when an encrypt-then-decrypt round trip does not return its input, or on any
            // exception. Running it replaces any stored password, question and answer in the
            // database.
            bool setOk = true;
            try
            {
                setOk = setPassword();

                if (!setOk)
                {
                    sw.WriteLine("Failed to set and save password");
                    return false;
                }

                // Test password encryptions (encrypt, decrypt, unencrypted)
                if ("toolbox" != CPWEncrypt.DecryptString(CPWEncrypt.EncryptString("toolbox")))
                {
                    sw.WriteLine("Encrypt or decrypt string failed");
                    return false;
                }

                return setOk;
            }
            catch (System.Exception ex)
            {
                sw.WriteLine("exception caught " + ex.Message);
            }
            return false;
        }

        public string SecretQuestion
        {
            get { return _secret_question; }
            // Trimmed like Password and only marks the object dirty, with no change notification;
            // a null value throws on Trim.
            set
            {
                _secret_question = value.Trim();
                IsDirty = true;
            }
        }

        public string SecretAnswer
        {
            get { return _secret_answer; }
            set
            {
                _secret_answer = value.Trim();
                IsDirty = true;
            }
        }

        public bool UiAllowConfigurePermissions
        {
            get
            {
                // return true if no password is set
                if (_protected == false)
                    return true;

                // If we're protected only allow when logged in
                return _logged_in;
            }
        }

        public bool CheckOutLicense()
        {
            return true;
        }

        public void CheckInLicense()
        {
        }

        public bool HasLicense
        {
            get { return iHasLicense(); }
        }

        private bool iHasLicense()
        {
            return true;
        }

        public bool UiAllowEditContentHoleWizard
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// True without a login when the flag is set; otherwise true only after Login or after
        /// setting a password. The matching Allow property reports the stored flag alone, which is
        /// what an admin edits. The other UiAllow and Allow pairs below follow the same pattern.
        /// </summary>
        public bool UiAllowEditContent
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return(_allow_edit_content || LoggedIn);
            }
        }

        /// <summary>
        /// Setting a flag changes memory and IsDirty only; it reaches the database through Save.
        /// </summary>
        public bool AllowEditContent
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return _allow_edit_content;
            }
            set
            {
                _allow_edit_content = value;
                IsDirty = true;
            }
        }

        public bool UiAllowAddParts
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return (_allow_add_parts || LoggedIn);
            }
        }

        public bool AllowAddParts
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return _allow_add_parts; 
            }
            set
            {
                _allow_add_parts = value;
                IsDirty = true;
            }
        }

        public bool UiAllowConfigureSmartFasteners
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return (_allow_configure_smartfasteners || LoggedIn);
            }
        }

        public bool AllowConfigureSmartFasteners
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return _allow_configure_smartfasteners;
            }
            set
            {
                _allow_configure_smartfasteners = value;
                IsDirty = true;
            }
        }

        public bool UiAllowConfigureSettings
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return (_allow_configure_settings || LoggedIn);
            }
        }

        public bool AllowConfigureSettings
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return _allow_configure_settings;
            }
            set
            {
                _allow_configure_settings = value;
                IsDirty = true;
            }
        }
        public bool UiAllowConfigureProperties
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return (_allow_configure_properties || LoggedIn);
            }
        }

        public bool AllowConfigureProperties
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return _allow_configure_properties;
            }
            set
            {
                _allow_configure_properties = value;
                IsDirty = true;
            }
        }

        public bool UiAllowEditFavorites
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return (_allow_edit_favorites || LoggedIn);
            }
        }

        public bool AllowEditFavorites
        {
            get
            {
                if (!iHasLicense())
                    return false;

                return _allow_edit_favorites;
            }
            set
            {
                _allow_edit_favorites = value;
                IsDirty = true;
            }
        }

        //allow user to edit wheel part's config name in ToolboxAdmin + COMConfigure
        public bool UiAllowConfigNameEdit
        {
            get
            {
                if (iHasLicense() == false)
                    return false;

                return (_allow_config_name_edit || LoggedIn);
            }
        }

        public bool AllowConfigNameEdit
        {
            get
            {
                if (iHasLicense() == false)
                    return false;

                return _allow_config_name_edit;
            }
            set
            {
                _allow_config_name_edit = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Every assignment, even of the same value, raises AccessControlSettingsChanged, including
        /// the false set by Save.
        /// </summary>
        public bool IsDirty
        {
            get { return _dirty; }
            set
            {
                _dirty = value;
                if(null != AccessControlSettingsChanged)
                    AccessControlSettingsChanged();
            }
        }

        // Function Delegate to call when settings are changed
        public delegate void AccessControlChangeHandler();

        /// <summary>
        /// Raised with no arguments from IsDirty's setter; handlers read the properties they need.
        /// </summary>
        public event AccessControlChangeHandler AccessControlSettingsChanged;

        /// <summary>
        /// Called only from Login and the Password setter in this class.
        /// </summary>
        protected virtual void OnPropertyChanged(string info)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

/*
 * Holds the toolbox options and the smart-fastener options behind a property-changed interface.
 * The constructor calls Load, which first applies hard-coded defaults and then overlays stored
 * values for two independent groups. Each group comes from a database table when one exists
 * (global mode) or from values under a TbReg key (local mode), and a flag records which source
 * each group used. Property setters update fields and route through OnPropertyChanged, which sets
 * the dirty flag. Save writes only when that flag is set and IsValid passes, choosing each group's
 * target from its current mode flag. Generic smart-fastener choices live in a lazily built list of
 * SFGenericSetting keyed by standard name, and the entry named "Unknown" is the generic one.
 */
using System.ComponentModel;
using System;
using Microsoft.Win32;
using System.Collections.Generic;

namespace sldtoolboxdata
{
    public class ToolboxSettings : INotifyPropertyChanged, IToolboxSettings
    {
        /// <summary>
        /// Suffix appended to custom property names stored in the three show-as fields, so they can
        /// be told apart from the default menu items. The getters strip it again: a stored
        /// "Material_TBX_Cust_Prop" is returned as "Material".
        /// </summary>
        string _toolbox_custom_prop_suffix = "_TBX_Cust_Prop";

        /// <summary>
        /// Parameterless callback type for SettingsChanged, which OnPropertyChanged raises before
        /// PropertyChanged on every change.
        /// </summary>
        public delegate void SettingsChangeHandler();

        /// <summary>
        /// The three create-mode flags, where configurations are the default. The setters keep them
        /// mutually exclusive when one is turned on, and Save encodes them as 0, 1 or 2.
        /// </summary>
        bool _create_parts;
        bool _create_configs;
        bool _create_parts_on_ctrl_drag;
        /// <summary>
        /// Target folder for copied parts. IsValid requires it to name an existing directory
        /// whenever either part-creating mode is on.
        /// </summary>
        string _copy_part_folder;
        /// <summary>
        /// These three fields hold either a default menu item name (see isDefaultMenuItem) or a
        /// custom property name carrying _toolbox_custom_prop_suffix.
        /// </summary>
        string _show_as_compname_in_featmgr;
        string _show_as_desc_in_bom;
        string _show_as_partnumber_in_bom;
        bool _allow_duplicate_part_numbers;
        /// <summary>
        /// True when the general settings were read from, and will be saved to, the
        /// SW_ToolboxSettings table; false means the registry.
        /// </summary>
        bool _global_toolbox_setting_mode;
        /// <summary>
        /// Same as the flag above, but for the smart-fastener group and the SW_SFSettings table.
        /// The two groups switch independently.
        /// </summary>
        bool _global_sf_toolbox_setting_mode;
        /// <summary>
        /// One field behind four properties. ChangeReadonlyMode and ChangeAlwaysReadOnlyMode expose
        /// it directly, while ErrorreadOnlystatus and ChangeErrorOnReadOnlyMode expose its inverse.
        /// </summary>
        bool _change_read_only_mode;
        /// <summary>
        /// Stored as an enum, but exposed as three radio-style bool properties (WasherMatchExact
        /// and the two after it).
        /// </summary>
        SF_WasherMatchMode _show_washer_sizes;
        bool _stack_change;
        bool _length_change;
        /// <summary>
        /// Kept as text exactly as stored. The defaults set in Load are "20", "2" and "1.5", and
        /// nothing here parses them.
        /// </summary>
        string _washer_tolerance;
        string _beyond_nut_length;
        string _into_tapped_hole_length;

        /// <summary>
        /// Bound popup state. The smart-fastener selection handler closes it after each pick.
        /// </summary>
        bool _popup_open;

        bool _bEnableCustomProp;

        /// <summary>
        /// Raised with no arguments on every OnPropertyChanged call, before PropertyChanged.
        /// </summary>
        public event SettingsChangeHandler SettingsChanged;

        /// <summary>
        /// Pending-change flag. OnPropertyChanged and the IsDirty setter set it, and the
        /// constructor and a completed Save clear it. While it is false, Save returns true without
        /// writing anything.
        /// </summary>
        bool _dirty;
        public ToolboxSettings()
        {
            Load();
            // Load assigns fields directly rather than through setters, and this line makes sure a
            // freshly loaded object reports no pending changes.
            _dirty = false;
        }

        /// <summary>
        /// Starts by resetting the defaults, then reads the general group from ToolboxSettingRS or
        /// the registry, then reads the smart-fastener group from SFSettingsRS or the registry.
        /// Each group sets its global-mode flag to show which store it came from, and Save later
        /// uses that flag to pick where to write.
        /// </summary>
        internal void Load()
        {

            _create_configs = true;
            _create_parts_on_ctrl_drag = false;
            _create_parts = false;
            _show_as_compname_in_featmgr = "Filename";
            _show_as_desc_in_bom = "Description";
            _show_as_partnumber_in_bom = "Configuration Name";
            _show_washer_sizes = SF_WasherMatchMode.WasherUnrestricted;
            _stack_change = false;
            _length_change = false;
            _washer_tolerance = "20";
            _beyond_nut_length = "2";
            _into_tapped_hole_length = "1.5";
            _copy_part_folder = "";
            // A null database or a missing SW_ToolboxSettings table both send the general group to
            // the registry branch.
            if (AppUtils.Database != null && AppUtils.Database.TableExists("SW_ToolboxSettings"))
            {
                using (ToolboxSettingRS rs = new ToolboxSettingRS(AppUtils.Database))
                {
                    _global_toolbox_setting_mode = true;
                    _allow_duplicate_part_numbers = rs.m_lAllowDuplicatePN;
                    _show_as_compname_in_featmgr = rs.m_lShowAsCompNameInFeatMgr;
                    _show_as_desc_in_bom = rs.m_lShowAsDescInBOM;
                    _show_as_partnumber_in_bom = rs.m_lShowAsPartNumInBOM;
                    // The database may hold boolean-style text in the show-as columns. "1", "Yes"
                    // and "True" become "Designation", while "0", "No" and "False" become the
                    // column's default name. Any other text, such as a custom property name, is
                    // kept unchanged.
                    if (iIsTrue(_show_as_compname_in_featmgr))
                        _show_as_compname_in_featmgr = "Designation";
                    else if (iIsFalse(_show_as_compname_in_featmgr))
                        _show_as_compname_in_featmgr = "Filename";
                    if (iIsTrue(_show_as_desc_in_bom))
                        _show_as_desc_in_bom = "Designation";
                    else if (iIsFalse(_show_as_desc_in_bom))
                        _show_as_desc_in_bom = "Description";
                    if (iIsTrue(_show_as_partnumber_in_bom))
                        _show_as_partnumber_in_bom = "Designation";
                    else if (iIsFalse(_show_as_partnumber_in_bom))
                        _show_as_partnumber_in_bom = "Configuration Name";
                    _change_read_only_mode  = rs.m_lWritingReadOnlyDocStatus;
                    // The code stored for the create mode is 0 for configurations, 1 for parts and
                    // 2 for parts on control-drag. Any other number matches no case and leaves the
                    // defaults from the top of Load (configurations on).
                    int option = rs.m_szCreatePartMode;
                    _copy_part_folder = rs.m_szCopyPartFolder;
                    switch (option)
                    {
                        case 0:
                            // Case 0 only needs to set configurations, because the other two flags
                            // were already reset to false at the start of Load.
                            _create_configs = true;

                            break;
                        case 1:
                            _create_parts = true;
                            _create_configs = false;
                            break;
                        case 2:
                            _create_parts_on_ctrl_drag = true;
                            _create_configs = false;
                            break;
                    }
                }
            }
            else
            {
                // Local branch. The registry supplies the general group, and the global flag is
                // cleared so that Save writes back to the registry.
                _global_toolbox_setting_mode = false;
                TbReg reg = new TbReg("Solidworks Toolbox Browser");
                string svalue = "";
                reg.GetStringValue("CopyFileDirectory", ref _copy_part_folder);
                if (reg.GetStringValue("CopyFileType", ref svalue))
                {
                    // Convert.ToInt32 throws FormatException on non-numeric text, and Load has no
                    // handler for it. Codes other than 0, 1 and 2 fall through like the database
                    // branch.
                    int option = Convert.ToInt32(svalue);
                    switch (option)
                    {
                        case 0:
                            _create_configs = true;
                            break;
                        case 1:
                            _create_parts = true;
                            _create_configs = false;
                            break;
                        case 2:
                            _create_parts_on_ctrl_drag = true;
                            _create_configs = false;
                            break;
                    }
                }
                reg.GetStringValue("ShowAsCompNameInFeatMgr", ref _show_as_compname_in_featmgr);
                reg.GetStringValue("ShowAsDescInBOM", ref _show_as_desc_in_bom);
                reg.GetStringValue("ShowAsPartNumInBOM", ref _show_as_partnumber_in_bom);
                
                // Same boolean-text mapping as the database branch, so both stores accept "1",
                // "Yes" or "True" as well as the real names.
                if (iIsTrue(_show_as_compname_in_featmgr))
                    _show_as_compname_in_featmgr = "Designation";
                else if (iIsFalse(_show_as_compname_in_featmgr))
                    _show_as_compname_in_featmgr = "Filename";
                if (iIsTrue(_show_as_desc_in_bom))
                    _show_as_desc_in_bom = "Designation";
                else if (iIsFalse(_show_as_desc_in_bom))
                    _show_as_desc_in_bom = "Description";
                if (iIsTrue(_show_as_partnumber_in_bom))
                    _show_as_partnumber_in_bom = "Designation";
                else if (iIsFalse(_show_as_partnumber_in_bom))
                    _show_as_partnumber_in_bom = "Configuration Name";
                
                reg.GetBoolValue("AllowPartNumberDuplicates", ref _allow_duplicate_part_numbers);
                // If ReadOnlyFlagDocuments cannot be read, read-only mode is forced on instead of
                // keeping the field's previous value.
                if (!reg.GetBoolValue("ReadOnlyFlagDocuments", ref _change_read_only_mode))
                {
                    _change_read_only_mode = true;
                }
            }
            // The smart-fastener group is chosen independently of the general group. A database
            // with SW_SFSettings makes it global and returns early, which skips the registry reads
            // below.
            if (AppUtils.Database != null)
            {
                if (AppUtils.Database.TableExists("SW_SFSettings"))
                {
                    using (SFSettingsRS sfrs = new SFSettingsRS(AppUtils.Database))
                    {
                        _global_sf_toolbox_setting_mode = true;
                        // The integer column is cast straight to the enum. Convert.ToBoolean maps
                        // 0 to false and any other number to true, matching the 0 or 1 that Save
                        // writes.
                        _show_washer_sizes = (SF_WasherMatchMode)sfrs.ShowWasherSizes;
                        _stack_change = Convert.ToBoolean(sfrs.StackChange);
                        _length_change = Convert.ToBoolean(sfrs.LengthChange);
                        _washer_tolerance = sfrs.WasherTolerance;
                        _beyond_nut_length = sfrs.BeyondNutLength;
                        _into_tapped_hole_length = sfrs.IntoTappedHoleLength;
                    }
                    return;
                }
            }
            // Registry fallback for the smart-fastener group, used when there is no database or no
            // SW_SFSettings table.
            _global_sf_toolbox_setting_mode = false;
            TbReg reg2 = new TbReg("Solidworks Toolbox Browser");
            int value = 0;
            // The enum is assigned only when the read succeeds, so a missing value keeps the
            // WasherUnrestricted default.
            if (reg2.GetIntValue("SmartFastenerShowWasherSizes", ref value))
                _show_washer_sizes = (SF_WasherMatchMode)value;
            reg2.GetBoolValue("SmartFastenerStackChange", ref _stack_change);
            reg2.GetBoolValue("SmartFastenerLengthChange", ref _length_change);
            reg2.GetStringValue("SmartFastenerShowWasherSizesTolPerc", ref _washer_tolerance);
            reg2.GetStringValue("SmartFastenerBeyondNutLength", ref _beyond_nut_length);
            reg2.GetStringValue("SmartFastenerIntoTappedHoleLength", ref _into_tapped_hole_length);
        }

        /// <summary>
        /// True for exactly "1", or for "Yes" or "True" in any letter case. A null argument throws
        /// NullReferenceException on the CompareTo call.
        /// </summary>
        private bool iIsTrue(string sValue)
        {
            if (sValue.CompareTo("1") == 0 || String.Compare(sValue, "Yes", true) == 0 ||
                String.Compare(sValue, "True", true) == 0) return true;
            else return false;
        }

        /// <summary>
        /// Mirror of iIsTrue for "0", "No" and "False". A string matching neither check is left for
        /// the caller to keep as is.
        /// </summary>
        private bool iIsFalse(string sValue)
        {
            if (sValue.CompareTo("0") == 0 || String.Compare(sValue, "No", true) == 0 ||
                String.Compare(sValue, "False", true) == 0) return true;
            else return false;
        }

        /// <summary>
        /// Resolves the generic ("Unknown") entry to a library file by its PartNumberID. If the
        /// library has no match, it retries once with the built-in default entry. The result is
        /// null when neither lookup yields a ToolboxFile. Every read repeats the library lookups.
        /// </summary>
        public ToolboxFile GenericSmartFastener
        {
            get 
            {
                // Reading this also triggers the lazy build of SmartFastenerGenericSettings if the
                // list does not exist yet.
                SFGenericSetting fast = GetGenericSmartFastener();
                IToolboxFile ifast = AppUtils.ToolboxLibrary.LoadByPartNumberID(fast.PartNumberID);
                if (ifast == null)
                {
                    fast = getDefaultSmartFastener();
                    ifast = AppUtils.ToolboxLibrary.LoadByPartNumberID(fast.PartNumberID);
                }
                return ifast as ToolboxFile;
            }
        }

        /// <summary>
        /// Returns an empty string instead of null when no generic fastener can be resolved.
        /// </summary>
        public string GenericSmartFastenerFilename
        {
            get
            {
                ToolboxFile fast = GenericSmartFastener;
                return fast == null ? string.Empty : fast.Filename;
            }
        }

        /// <summary>
        /// Writes straight to the registry under a key such as "GenericFastener_ISO###3" (standard
        /// "ISO", constant 3). This happens whatever the mode flags say, and it does not mark the
        /// object dirty.
        /// </summary>
        public void SetSmartFastenerPartNumberID(string sStandardName, int swConstEnum, string sSmartFastenerPartNumberID)
        {
            string svalue = "GenericFastener_" + sStandardName + "###" + swConstEnum.ToString();
            TbReg reg = new TbReg("Solidworks Toolbox Browser");
            reg.SetValue(svalue, sSmartFastenerPartNumberID);
            
        }

        /// <summary>
        /// Lookup order: first the exact "GenericFastener_&lt;standard&gt;###&lt;constant&gt;" key.
        /// If that is missing and no hole part number was given, it tries the per-standard key and
        /// then a built-in default chosen by upper-cased standard name. If that is missing but a
        /// hole part number was given, the hole part number is returned.
        /// </summary>
        public string GetSmartFastenerPartNumberID(string sStandardName, string sHolePartNumberID, int swConstEnum)
        {
            // Result used when no case matches, so a standard name not in the switch returns this
            // part number ID.
            string svalue = "SHCSCREW_AI_BS_PN";
            string spartnumberid = string.Empty;
            string skey = "GenericFastener_" + sStandardName + "###" + swConstEnum.ToString();
            TbReg reg = new TbReg("Solidworks Toolbox Browser");
            if (!reg.GetStringValue(skey, ref spartnumberid))
            {
                if (string.IsNullOrEmpty(sHolePartNumberID))
                {
                    skey = "GenericFastener_" + sStandardName;
                    if (!reg.GetStringValue(skey, ref spartnumberid))
                    {
                        // The name is upper-cased, so "Ansi Inch" and "ANSI INCH" both select the
                        // first case.
                        switch (sStandardName.ToUpper())
                        {
                            case "ANSI INCH":
                                svalue = "SHCSCREW_AI_BS_PN";
                                break;
                            case "ANSI METRIC":
                                svalue = "SHCSCREW_AM_BS_PN";
                                break;
                            case "BSI":
                                svalue = "SHCSCREW4762_BSI_BS_PN";
                                break;
                            case "DIN":
                                svalue = "SHCSCREW912_DIN_BS_PN";
                                break;
                            case "GB":
                                svalue = "GB_FASTENER_BOLTS_TYPE_17";
                                break;
                            case "IS":
                                svalue = "IS_BS_SHCS2269_PN";
                                break;
                            case "ISO":
                                svalue = "SHCSCREW4762_ISO_BS_PN";
                                break;
                            case "JIS":
                                svalue = "SBHSCREW1174_JIS_BS_PN";
                                break;
                            case "KS":
                                svalue = "KS_BS_SHSCREW_PN";
                                break;
                            case "AS":
                                svalue = "AS_BS_HEX_SOCKET_S_1420_PN";
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // The per-standard value is a '~'-separated path, and its last segment is
                        // the part number ID. For example,
                        // "DIN_CATEGORIES~DIN_TYPE_BS~DIN_BS_SHS~SHCSCREW912_DIN_BS_PN" yields
                        // "SHCSCREW912_DIN_BS_PN", and a value with no '~' is returned whole.
                        string[] spsettings = spartnumberid.Split(new char[] { '~' });
                        if (spsettings.Length > 0)
                            svalue = spsettings[spsettings.Length - 1];
                    }
                }
                else
                    svalue = sHolePartNumberID;
            }
            else
            {
                svalue = spartnumberid;
            }
            return svalue;
        }

        /// <summary>
        /// Returns true without writing when nothing changed, and returns false without writing
        /// when IsValid fails. Otherwise it writes the general group and then the smart-fastener
        /// group, each to the store chosen by its own mode flag, and clears the dirty flag only
        /// after both have been written.
        /// </summary>
        public bool Save(ref string sErrorMessage)
        {
            if (_dirty)
            {
                if (!IsValid(ref sErrorMessage))
                {
                    return false;
                }
                // Global mode needs a database as well. If the flag is set but there is no
                // database, the registry branch runs instead.
                if (_global_toolbox_setting_mode && AppUtils.Database != null)
                {
                    using (ToolboxSettingRS rs = new ToolboxSettingRS(AppUtils.Database))
                    {
                        rs.m_lAllowDuplicatePN = _allow_duplicate_part_numbers;
                        rs.m_lShowAsCompNameInFeatMgr = _show_as_compname_in_featmgr;
                        rs.m_lShowAsDescInBOM = _show_as_desc_in_bom;
                        rs.m_lShowAsPartNumInBOM = _show_as_partnumber_in_bom;
                        rs.m_lWritingReadOnlyDocStatus = _change_read_only_mode;
                        rs.m_szCopyPartFolder = _copy_part_folder;
                        // Later checks overwrite earlier ones, so if several flags were true the
                        // last one listed wins. If all three are false, the record's create mode
                        // is not assigned here.
                        if (_create_configs)
                            rs.m_szCreatePartMode = 0;
                        if (_create_parts)
                            rs.m_szCreatePartMode = 1;
                        if (_create_parts_on_ctrl_drag)
                            rs.m_szCreatePartMode = 2;
                        rs.Save();
                    }
                }
                else
                {
                    string serr = "";
                    // Dropping the table makes Load's TableExists check fail next time, so after a
                    // local save the next load reads the registry.
                    if (AppUtils.Database != null && AppUtils.Database.TableExists("SW_ToolboxSettings"))
                        AppUtils.Database.ExecuteSQL("drop table [sw_toolboxsettings]", ref serr);
                    TbReg reg = new TbReg("Solidworks Toolbox Browser");
                    int option = 0;
                    if (_create_configs) option = 0;
                    if (_create_parts) option = 1;
                    if (_create_parts_on_ctrl_drag) option = 2;
                    reg.SetValue("CopyFileType", option);
                    reg.SetValue("CopyFileDirectory", _copy_part_folder);
                    reg.SetValue("ShowAsCompNameInFeatMgr", _show_as_compname_in_featmgr);
                    reg.SetValue("ShowAsDescInBOM", _show_as_desc_in_bom);
                    reg.SetValue("ShowAsPartNumInBOM", _show_as_partnumber_in_bom);
                    reg.SetValue("AllowPartNumberDuplicates", _allow_duplicate_part_numbers);
                    reg.SetValue("ReadOnlyFlagDocuments", _change_read_only_mode);
                }

                // Same pattern as above for the smart-fastener group, using the SW_SFSettings
                // table and the per-standard generic fastener rows.
                if (_global_sf_toolbox_setting_mode && AppUtils.Database != null)
                {
                    using (SFSettingsRS rs = new SFSettingsRS(AppUtils.Database))
                    {
                        rs.ShowWasherSizes = (int)_show_washer_sizes;
                        rs.StackChange = Convert.ToInt32(_stack_change);
                        rs.LengthChange = Convert.ToInt32(_length_change);
                        rs.WasherTolerance = _washer_tolerance;
                        rs.BeyondNutLength = _beyond_nut_length;
                        rs.IntoTappedHoleLength = _into_tapped_hole_length;
                        rs.Save();
                    }
                    SFGenericsRS genrs = new SFGenericsRS(AppUtils.Database);
                    // The generic rows are rewritten in full: cleared, then one row per list
                    // entry. Reading SmartFastenerGenericSettings here builds the list with its
                    // "Unknown" entry if it does not exist yet.
                    genrs.ClearAll();
                    foreach (SFGenericSetting gen in SmartFastenerGenericSettings)
                    {
                        genrs.AddNew();
                        genrs.Standard = gen.Standard;
                        genrs.GenericSettings = gen.DelimitedString;
                        genrs.Update();
                    }
                }
                else
                {
                    string serr = "";
                    // Dropping SW_SFSettings sends the next Load's smart-fastener reads to the
                    // registry.
                    if (AppUtils.Database != null && AppUtils.Database.TableExists("SW_SFSettings"))
                        AppUtils.Database.ExecuteSQL("drop table [sw_sfsettings]", ref serr);
                    TbReg reg = new TbReg("Solidworks Toolbox Browser");
                    reg.SetValue("SmartFastenerShowWasherSizes", (int)_show_washer_sizes);
                    reg.SetValue("SmartFastenerStackChange", Convert.ToInt32(_stack_change));
                    reg.SetValue("SmartFastenerLengthChange", Convert.ToInt32(_length_change));
                    reg.SetValue("SmartFastenerShowWasherSizesTolPerc", _washer_tolerance);
                    reg.SetValue("SmartFastenerBeyondNutLength", _beyond_nut_length);
                    reg.SetValue("SmartFastenerIntoTappedHoleLength", _into_tapped_hole_length);
                    // Every value whose name starts with "GenericFastener" is deleted before the
                    // list is rewritten. That includes the "###" per-constant keys written by
                    // SetSmartFastenerPartNumberID. GetValueNames returns an array, so deleting
                    // inside the loop does not disturb the iteration.
                    RegistryKey key = reg.GetKey();
                    string[] svalues = key.GetValueNames();
                    foreach (string svalue in svalues)
                    {
                        if (svalue.StartsWith("GenericFastener"))
                        {
                            key.DeleteValue(svalue);
                        }
                    }
                    if (SmartFastenerGenericSettings != null)
                    {
                        foreach (SFGenericSetting gen in SmartFastenerGenericSettings)
                        {
                            reg.SetValue("GenericFastener_" + gen.Standard, gen.DelimitedString);
                        }
                    }
                }
                // Cleared only on this path, so a failed IsValid leaves the changes pending.
                _dirty = false;
            }
            return true;
        }

        /// <summary>
        /// Assigns a fixed set of sample values through the property setters, which marks the
        /// object dirty, and then calls Save. The folder is created first so that IsValid passes
        /// with CreateParts on. Any exception is written to the writer and reported as false.
        /// </summary>
        bool setCustom(System.IO.StreamWriter sw)
        {
            try
            {
                string s = "";
                // This setter writes the registry at once, independently of Save and of the mode
                // flags.
                this.ShowHelpPanel1 = false;
                this.CreateParts = true;
                this.CreateConfigs = false;
                System.IO.Directory.CreateDirectory(@"C:\junk2");
                this.CopyPartFolder = @"C:\junk2";
                this.AllowDuplicatePartNumbers = false;
                WasherMatchExact = true;
                this.BeyondNutLength = "20";
                Save(ref s);
                return true;
            }
            catch (Exception ex)
            {
                sw.WriteLine("Error in setting standards " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Compares the current properties with the values setCustom assigned. It writes the first
        /// mismatch, prefixed by the location label, and returns false. Only the help panel flag is
        /// read back from the registry; the rest come from in-memory fields.
        /// </summary>
        bool checkCustom(System.IO.StreamWriter sw, string local)
        {
            if (this.ShowHelpPanel1)
            {
                sw.WriteLine(local + " Help Panel not correctly saved");
                return false;
            }
            if (!this.CreateParts)
            {
                sw.WriteLine(local + " Create Parts Option not correctly saved");
                return false;
            }
            if (this.CopyPartFolder != @"C:\junk2")
            {
                sw.WriteLine(local + " Copy Parts Folder not correctly saved");
                return false;
            }
            if (this.AllowDuplicatePartNumbers)
            {
                sw.WriteLine(local + " Duplicate parts opotion not correctly saved");
                return false;
            }
            if (!WasherMatchExact)
            {
                sw.WriteLine(local + " Exact Match washers setting not correctly saved");
                return false;
            }
            if (this.BeyondNutLength != "20")
            {
                sw.WriteLine(local + " Beyond nut length not correctly saved");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the set-and-check cycle once in global mode and once in local mode, switching
        /// through the mode properties so that each Save targets a different store. Because of the
        /// &amp;&amp; operator, the local cycle runs only if the global one passed.
        /// </summary>
        internal bool test(System.IO.StreamWriter sw)
        {
            LocalToolboxSettings = false;
            GlobalToolboxSettings = true;
            bool bGlobalOk = setCustom(sw) && checkCustom(sw, "On Global");
            GlobalToolboxSettings = false;
            LocalToolboxSettings = true;
            return bGlobalOk && setCustom(sw) && checkCustom(sw, "On Local");
        }

        /// <summary>
        /// Reads and writes the registry on every access. It is not tied to the mode flags, the
        /// dirty flag or any change event. The getter starts from true before the read.
        /// </summary>
        public bool ShowHelpPanel1
        {
            set
            {
                TbReg reg = new TbReg("Solidworks Toolbox Browser");
                reg.SetValue("ShowHelpPanel1", value);
            }
            get
            {
                TbReg reg = new TbReg("Solidworks Toolbox Browser");
                bool bValue = true;
                reg.GetBoolValue("ShowHelpPanel1", ref bValue);
                return (bValue);
            }
        }

        public bool ShowHelpPanel2
        {
            set
            {
                TbReg reg = new TbReg("Solidworks Toolbox Browser");
                reg.SetValue("ShowHelpPanel2", value);
            }
            get
            {
                TbReg reg = new TbReg("Solidworks Toolbox Browser");
                bool bValue = true;
                reg.GetBoolValue("ShowHelpPanel2", ref bValue);
                return (bValue);
            }
        }

        // VERIFIES ALL OF THE SETTINGS ARE VALID
        public bool IsValid(ref string sErrorMessage)
        {
            // Only the two part-creating modes need a folder. Configuration mode passes whatever
            // the folder holds. A null or empty path, or one that does not exist on disk, fails
            // validation.
            if (_create_parts == true || _create_parts_on_ctrl_drag == true)
            {
                if (string.IsNullOrEmpty(_copy_part_folder))
                {
                    return false;
                }
                if (System.IO.Directory.Exists(_copy_part_folder) == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Setting true clears the other two modes. Setting false clears only this flag, which can
        /// leave all three off. A notification is raised only when the value actually changes.
        /// </summary>
        public bool CreateParts
        {
            get { return _create_parts; }
            set
            {
                if (_create_parts != value)
                {
                    _create_parts = value;
                    if (_create_parts)
                    {
                        _create_configs = _create_parts_on_ctrl_drag = false;
                    }
                    this.OnPropertyChanged("UICopyPartFolderEnabled");
                }
            }
        }

        /// <summary>
        /// Same exclusivity rule as CreateParts, with configurations as the mode being turned on.
        /// </summary>
        public bool CreateConfigs
        {
            get { return _create_configs; }
            set
            {
                if (_create_configs != value)
                {
                    _create_configs = value;
                    if (_create_configs)
                    {
                        _create_parts = _create_parts_on_ctrl_drag = false;
                    }
                    this.OnPropertyChanged("UICopyPartFolderEnabled");
                }
            }
        }

        /// <summary>
        /// Unlike the two setters above, this one raises a notification, and so marks the object
        /// dirty, on every assignment, even when the value does not change.
        /// </summary>
        public bool CreatePartsOnCtrlDrag
        {
            get { return _create_parts_on_ctrl_drag; }
            set
            {
                _create_parts_on_ctrl_drag = value;
                if (_create_parts_on_ctrl_drag)
                {
                    _create_configs = _create_parts = false;
                }
                this.OnPropertyChanged("UICopyPartFolderEnabled");
            }
        }

        /// <summary>
        /// Not validated here. IsValid checks the path only at save time, and only in the
        /// part-creating modes.
        /// </summary>
        public string CopyPartFolder
        {
            get { return _copy_part_folder; }
            set
            {
                _copy_part_folder = value;
                this.OnPropertyChanged("CopyPartFolder");
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison against five names. "filename" in lower case does not
        /// count as a default and is treated as a custom property. A null argument throws.
        /// </summary>
        public bool isDefaultMenuItem(string value)
        {
            bool bdefault = false;

            if (value.CompareTo("Filename") == 0 ||
                value.CompareTo("Description") == 0 ||
                value.CompareTo("Designation") == 0 ||
                value.CompareTo("Part Number") == 0 ||
                value.CompareTo("Configuration Name") == 0)
            {
                bdefault = true;
            }
            return bdefault;
        }

        /// <summary>
        /// Plain negation of isDefaultMenuItem, so every non-default string, including an empty
        /// one, counts as a custom property.
        /// </summary>
        public bool isToolboxCustomProperty(string value)
        {
            bool bcustomProp = false;
            if (!isDefaultMenuItem(value))
            {
                bcustomProp = true;
            }
            return bcustomProp;
        }
        /// <summary>
        /// The getter strips the suffix for display. The setter stores default names as given and
        /// appends the suffix once to anything else. For example, setting "Material" stores
        /// "Material_TBX_Cust_Prop" and reads back as "Material". IndexOf removes the first
        /// occurrence of the suffix, which is the trailing one unless the name also contains the
        /// suffix earlier.
        /// </summary>
        public string ShowAsCompNameInFeatMgr
        {
            get
            {
                string _value = _show_as_compname_in_featmgr;
                if (isToolboxCustomProperty(_value))
                {
                    if (_value.EndsWith(_toolbox_custom_prop_suffix))
                    {
                        int nIndex = _value.IndexOf(_toolbox_custom_prop_suffix);
                        _value = _value.Remove(nIndex, _toolbox_custom_prop_suffix.Length);
                    }
                }
                return _value;
            }
            set
            {
                if (isDefaultMenuItem(value) || isToolboxCustomProperty(value))
                {
                    _show_as_compname_in_featmgr = value;
                    if (isToolboxCustomProperty(_show_as_compname_in_featmgr)) 
                    {
                        if (!_show_as_compname_in_featmgr.EndsWith(_toolbox_custom_prop_suffix))
                        {
                            _show_as_compname_in_featmgr += _toolbox_custom_prop_suffix;
                        }
                    }
                    this.OnPropertyChanged("ShowAsCompNameInFeatMgr");
                }
            }
        }

        /// <summary>
        /// Same suffix handling as ShowAsCompNameInFeatMgr, applied to the BOM part number field.
        /// </summary>
        public string ShowAsPartNumInBOM
        {
            get
            {
                string _value = _show_as_partnumber_in_bom;
                if (isToolboxCustomProperty(_value))
                {
                    if (_value.EndsWith(_toolbox_custom_prop_suffix))
                    {
                        int nIndex = _value.IndexOf(_toolbox_custom_prop_suffix);
                        _value = _value.Remove(nIndex, _toolbox_custom_prop_suffix.Length);
                    }
                }
                return _value;
            }
            set
            {
                if (isDefaultMenuItem(value) || isToolboxCustomProperty(value))
                {
                    _show_as_partnumber_in_bom = value;
                    if (isToolboxCustomProperty(_show_as_partnumber_in_bom))
                    {
                        if (!_show_as_partnumber_in_bom.EndsWith(_toolbox_custom_prop_suffix))
                        {
                            _show_as_partnumber_in_bom += _toolbox_custom_prop_suffix;
                        }
                    }
                    this.OnPropertyChanged("ShowAsPartNumInBOM");
                }
            }
        }

        /// <summary>
        /// Same suffix handling as ShowAsCompNameInFeatMgr, applied to the BOM description field.
        /// </summary>
        public string ShowAsDescInBOM
        {
            get
            {
                string _value = _show_as_desc_in_bom;
                if (this.isToolboxCustomProperty(_value))
                {
                    if (_value.EndsWith(_toolbox_custom_prop_suffix))
                    {
                        int nIndex = _value.IndexOf(_toolbox_custom_prop_suffix);
                        _value = _value.Remove(nIndex, _toolbox_custom_prop_suffix.Length);
                    }
                }
                return _value;
            }
            set
            {
                if (isDefaultMenuItem(value) || isToolboxCustomProperty(value))
                {
                    _show_as_desc_in_bom = value;
                    if (isToolboxCustomProperty(_show_as_desc_in_bom))
                    {
                        if (!_show_as_desc_in_bom.EndsWith(_toolbox_custom_prop_suffix))
                        {
                            _show_as_desc_in_bom += _toolbox_custom_prop_suffix;
                        }
                    }

                    this.OnPropertyChanged("ShowAsDescInBOM");
                }
            }
        }

        /// <summary>
        /// Flips only the mode flag. No data moves until Save, which then writes to
        /// ToolboxSettingRS in global mode, or drops the table and writes the registry in local
        /// mode.
        /// </summary>
        public bool GlobalToolboxSettings
        {
            get
            {
                return _global_toolbox_setting_mode;
            }

            set
            {
                if (_global_toolbox_setting_mode != value)
                {
                    _global_toolbox_setting_mode = value;
                    this.OnPropertyChanged("GlobalToolboxSettings");
                }
            }
        }

        /// <summary>
        /// Inverse view of the same flag. Each of the two properties raises only its own name, so a
        /// binding to the other property is not notified.
        /// </summary>
        public bool LocalToolboxSettings
        {
            get { return !(_global_toolbox_setting_mode); }
            set
            {
                if (_global_toolbox_setting_mode != !value)
                {
                    _global_toolbox_setting_mode = !value;
                    this.OnPropertyChanged("LocalToolboxSettings");
                }

            }
        }

        /// <summary>
        /// Mode flag for the smart-fastener group. It behaves like GlobalToolboxSettings but
        /// affects only the SW_SFSettings and generic fastener writes.
        /// </summary>
        public bool GlobalSFSettings
        {
            get
            {
                return _global_sf_toolbox_setting_mode;
            }

            set
            {
                if (_global_sf_toolbox_setting_mode != value)
                {
                    _global_sf_toolbox_setting_mode = value;
                    this.OnPropertyChanged("GlobalSFSettings");
                }
            }
        }

        /// <summary>
        /// Inverse view of _global_sf_toolbox_setting_mode. It is also what
        /// GetSmartFastenerForStandard checks to choose registry or database.
        /// </summary>
        public bool LocalSFSettings
        {
            get { return !(_global_sf_toolbox_setting_mode); }
            set
            {
                if (_global_sf_toolbox_setting_mode != !value)
                {
                    _global_sf_toolbox_setting_mode = !value;
                    this.OnPropertyChanged("LocalSFSettings");
                }

            }
        }

        /// <summary>
        /// Raises a notification, and so marks the object dirty, on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public bool AllowDuplicatePartNumbers
        {
            get { return _allow_duplicate_part_numbers; }
            set { _allow_duplicate_part_numbers = value; this.OnPropertyChanged("AllowDuplicatePartNumbers"); }
        }

        public bool ChangeReadonlyMode
        {
            // Raises both names because ErrorreadOnlystatus is the inverse of the same field.
            set { _change_read_only_mode = value; this.OnPropertyChanged("ChangeReadonlyMode"); this.OnPropertyChanged("ErrorreadOnlystatus"); }
            get { return _change_read_only_mode; }
        }
        public bool ErrorreadOnlystatus
        {
            // Writes the shared field with no notification and does not set the dirty flag.
            set { _change_read_only_mode = !value; }
            get { return !_change_read_only_mode; }
        }

        /// <summary>
        /// The single place where changes are recorded: it marks the object dirty first, then
        /// raises SettingsChanged, then PropertyChanged. Any name marks the object dirty, including
        /// names such as "NeedsSave" that match no property.
        /// </summary>
        protected virtual void OnPropertyChanged(string info)
        {
            _dirty = true;

            if (SettingsChanged != null)
            {
                SettingsChanged();
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Lets internal callers raise a notification, and mark the object dirty, without changing
        /// any value.
        /// </summary>
        internal void RefreshProperty(string p)
        {
            this.OnPropertyChanged(p);
        }

        /// <summary>
        /// Radio-style: assigning false is ignored, so this mode can only be left by setting one of
        /// the other two properties to true. The three getters compare against the single enum
        /// field.
        /// </summary>
        public bool WasherMatchExact
        {
            get { return _show_washer_sizes == SF_WasherMatchMode.WasherExactMatch; }
            set
            {
                if (value == true)
                {
                    _show_washer_sizes = SF_WasherMatchMode.WasherExactMatch;
                    this.OnPropertyChanged("WasherMatchExact");
                }
            }
        }

        public bool WasherMatchGreaterThanTolerance
        {
            get { return _show_washer_sizes == SF_WasherMatchMode.WasherGreaterThanTol; }
            set
            {
                if (value == true)
                {
                    _show_washer_sizes = SF_WasherMatchMode.WasherGreaterThanTol;
                    this.OnPropertyChanged("WasherMatchGreaterThanTolerance");
                }
            }
        }

        public bool WasherMatchUnrestricted
        {
            get { return _show_washer_sizes == SF_WasherMatchMode.WasherUnrestricted; }
            set
            {
                if (value == true)
                {
                    _show_washer_sizes = SF_WasherMatchMode.WasherUnrestricted;
                    this.OnPropertyChanged("WasherMatchUnrestricted");
                }
            }
        }

        /// <summary>
        /// Raises a notification, and so marks the object dirty, on every assignment. LengthChange
        /// behaves the same way.
        /// </summary>
        public bool StackChange
        {
            get
            {
                return _stack_change;
            }
            set
            {
                _stack_change = value;
                this.OnPropertyChanged("StackChange");
            }
        }

        public bool LengthChange
        {
            get { return _length_change; }
            set
            {
                _length_change = value;
                this.OnPropertyChanged("LengthChange");
            }
        }

        /// <summary>
        /// Stored as free text with no check. The same holds for BeyondNutLength and
        /// IntoTappedHoleLength.
        /// </summary>
        public string WasherTolerance
        {
            get { return _washer_tolerance; }
            set
            {
                _washer_tolerance = value;
                this.OnPropertyChanged("WasherTolerance");
            }
        }

        public string BeyondNutLength
        {
            get { return _beyond_nut_length; }
            set
            {
                _beyond_nut_length = value;
                this.OnPropertyChanged("BeyondNutLength");
            }
        }

        public string IntoTappedHoleLength
        {
            get { return _into_tapped_hole_length; }
            set
            {
                _into_tapped_hole_length = value;
                this.OnPropertyChanged("IntoTappedHoleLength");
            }
        }

        /// <summary>
        /// Linear search by exact standard name that returns the first match or null. Reading the
        /// list triggers its lazy build.
        /// </summary>
        public SFGenericSetting GetSFSettingForStandard(HwStandard stdIn)
        {
            foreach (SFGenericSetting gen in SmartFastenerGenericSettings)
            {
                if (gen.Standard == stdIn.Name)
                {
                    return gen;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the generic entry, the one whose standard is "Unknown", or null if it is not in
        /// the list.
        /// </summary>
        public SFGenericSetting GetGenericSFSetting()
        {
            foreach (SFGenericSetting gen in SmartFastenerGenericSettings)
            {
                if (gen.Standard == "Unknown")
                {
                    return gen;
                }
            }
            return null;
        }

        /// <summary>
        /// Cache filled by updateSmartFasteners. The getter returns null until then. The setter
        /// ignores its value and only clears the cache.
        /// </summary>
        ToolboxDirectorySelection iToolboxDirectorySelection = null;
        public ToolboxDirectorySelection SmartFasteners
        {
            get
            {
                if (iToolboxDirectorySelection != null)
                {
                    return iToolboxDirectorySelection;
                }
                return iToolboxDirectorySelection;
            }
            set
            {
                iToolboxDirectorySelection = null;
            }
        }

        /// <summary>
        /// Each call builds a new selection and subscribes the handler to it, then preselects the
        /// current generic fastener when the library holds one.
        /// </summary>
        public void updateSmartFasteners()
        {
            // Each call creates a new selection and subscribes this object's handler to it. The
            // preselect is skipped when no generic fastener resolves.
            iToolboxDirectorySelection = new ToolboxDirectorySelection(AppUtils.ToolboxLibrary.ToolboxDirectory, null);
            iToolboxDirectorySelection.OnSmartFastenerChanged += new ToolboxDirectorySelection.SmartFastenerChangedHandler(iToolboxDirectorySelection_OnSmartFastenerChanged);
            ToolboxFile genericFastener = this.GenericSmartFastener;
            if (genericFastener != null)
                iToolboxDirectorySelection.SetSelectedItem(genericFastener.PartNumberID);


        }

        /// <summary>
        /// Closes the popup on every pick. The setting is stored only when the picked file has a
        /// different PartNumberID from the current generic one. It goes in as the "Unknown" entry,
        /// and the filename notification is raised for bindings.
        /// </summary>
        void iToolboxDirectorySelection_OnSmartFastenerChanged(ToolboxFile SmartFastenerSelected)
        {
            this.PopupOpen = false;
            if (SmartFastenerSelected != null && (this.GenericSmartFastener == null || this.GenericSmartFastener.PartNumberID != SmartFastenerSelected.PartNumberID))
            {
                this.SetGenericSmartFastener((ToolboxFile)SmartFastenerSelected);
                this.OnPropertyChanged("GenericSmartFastenerFilename");
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Returns the list's "Unknown" entry if there is one, then a stored entry from the
        /// registry or database, then the built-in default. While the list is being built, its
        /// field is assigned before this runs, so the nested read returns the empty list instead of
        /// recursing.
        /// </summary>
        SFGenericSetting GetGenericSmartFastener()
        {
            string std = "Unknown";
            string filepart = "AI_CATEGORIES~AI_TYPE_BS~AI_BS_SHS~SHCSCREW_AI_BS_PN";
            foreach (SFGenericSetting setting in this.SmartFastenerGenericSettings)
            {
                if (setting.Standard == "Unknown")
                    return setting;
            }
            SFGenericSetting usr = this.GetSmartFastenerForStandard("Unknown");
            if (usr == null)
                usr = new SFGenericSetting(std, filepart);
            return usr;
        }

        /// <summary>
        /// Built-in generic entry used when the stored generic part number does not load from the
        /// library.
        /// </summary>
        SFGenericSetting getDefaultSmartFastener()
        {
            string std = "Unknown";
            string filepart = "AI_CATEGORIES~AI_TYPE_BS~AI_BS_SHS~SHCSCREW_AI_BS_PN";
            return new SFGenericSetting(std, filepart);
        }

        /// <summary>
        /// Local mode reads the "GenericFastener_&lt;name&gt;" registry value. Global mode scans
        /// SFGenericsRS rows and takes the first row whose Standard matches exactly. An empty or
        /// missing value gives null.
        /// </summary>
        private SFGenericSetting GetSmartFastenerForStandard(string std)
        {
            string sparts = "";
            if (this.LocalSFSettings)
            {
                string skey = "GenericFastener_" + std;
                string settings = "";
                TbReg reg = new TbReg("SolidWorks Toolbox Browser");
                if (reg.GetStringValue(skey, ref settings))
                {
                    sparts = settings;
                }
            }
            else
            {
                if (AppUtils.Database != null)
                {
                    SFGenericsRS rs = new SFGenericsRS(AppUtils.Database);
                    while (!rs.IsEOF())
                    {
                        if (rs.Standard == std)
                        {
                            sparts = rs.GenericSettings;
                            break;
                        }
                        rs.MoveNext();
                    }
                }
            }

            if (!string.IsNullOrEmpty(sparts))
            {
                return new SFGenericSetting(std, sparts);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup as the string overload, plus built-in defaults for the listed standards. The
        /// switch matches the name case-sensitively, so "Ansi Inch" matches but "ANSI INCH" does
        /// not.
        /// </summary>
        private SFGenericSetting GetSmartFastenerForStandard(HwStandard std)
        {
            string sparts = "";
            if (this.LocalSFSettings)
            {
                string skey = "GenericFastener_" + std.Name;
                string settings = "";
                TbReg reg = new TbReg("SolidWorks Toolbox Browser");
                if (reg.GetStringValue(skey, ref settings))
                {
                    sparts = settings;
                }
            }
            else
            {
                if (AppUtils.Database != null)
                {
                    SFGenericsRS rs = new SFGenericsRS(AppUtils.Database);
                    while (!rs.IsEOF())
                    {
                        if (rs.Standard == std.Name)
                        {
                            sparts = rs.GenericSettings;
                            break;
                        }
                        rs.MoveNext();
                    }
                }
            }
            if (string.IsNullOrEmpty(sparts))
            {
                switch (std.Name)
                {
                    case "Ansi Inch":
                        sparts = "AI_CATEGORIES~AI_TYPE_BS~AI_BS_SHS~SHCSCREW_AI_BS_PN";
                        break;
                    case "Ansi Metric":
                        sparts = "AM_CATEGORIES~AM_TYPE_BS~AM_BS_SHS~SHCSCREW_AM_BS_PN";
                        break;
                    case "BSI":
                        sparts = "BSI_CATEGORIES~BSI_TYPE_BS~BSI_BS_SHS~SHCSCREW4762_BSI_BS_PN";
                        break;
                    case "DIN":
                        sparts = "DIN_CATEGORIES~DIN_TYPE_BS~DIN_BS_SHS~SHCSCREW912_DIN_BS_PN";
                        break;
                    case "GB":
                        sparts = "GB_CATEGORIES~GB_TYPE_BS~GB_BS_HIGH_STRENGTH~GB_FASTENER_BOLTS_TYPE_17";
                        break;
                    case "IS":
                        sparts = "IS_CATEGORIES~IS_TYPE_BS~IS_BS_SHS~IS_BS_SHCS2269_PN";
                        break;
                    case "ISO":
                        sparts = "ISO_CATEGORIES~ISO_TYPE_BS~ISO_BS_SHS~SHCSCREW4762_ISO_BS_PN";
                        break;
                    case "JIS":
                        sparts = "JIS_CATEGORIES~JIS_TYPE_BS~JIS_BS_SHS~SBHSCREW1174_JIS_BS_PN";
                        break;
                    case "KS":
                        sparts = "KS_CATEGORIES~KS_TYPE_BS~KS_BS_SOCKET HEAD SCREWS~KS_BS_SHSCREW_PN";
                        break;
                    case "AS":
                        sparts = "AS_CATEGORIES~AS_TYPE_BS~AS_BS_SHSCREW~AS_BS_HEX_SOCKET_S_1420_PN";
                        break;
                    default:
                        // This branch assigns nothing to sparts, so any standard name not listed
                        // above ends with null.
                        foreach (HwType type in std.Children)
                        {
                            if (type.Enabled)
                            {
                                if (!string.IsNullOrEmpty(sparts))
                                {
                                    break;
                                }
                            }
                        }
                        break;

                }

            }


            if (!string.IsNullOrEmpty(sparts))
            {
                return new SFGenericSetting(std.Name, sparts);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Updates the entry whose standard equals the file's TBOX_Standard property, or appends a
        /// new entry built from the file. The object is marked dirty, but nothing is stored until
        /// Save.
        /// </summary>
        public void SetSmartFastenerForStandard(ToolboxFile fast)
        {
            this.IsDirty = true;
            this.OnPropertyChanged("NeedsSave");
            foreach (SFGenericSetting setting in this.SmartFastenerGenericSettings)
            {
                if (fast.GetProperty(ToolboxProperties.TBOX_Standard) == setting.Standard)
                {
                    setting.PartNumberID = fast.GetProperty(ToolboxProperties.TBOX_PartNumberID);
                    return;
                }
            }
            SFGenericSetting usr = new SFGenericSetting(fast);
            this.SmartFastenerGenericSettings.Add(usr);
        }

        /// <summary>
        /// Marks the object dirty and points the "Unknown" entry at the file's part number. If no
        /// such entry exists, a new one is created from the file and renamed to "Unknown".
        /// </summary>
        public void SetGenericSmartFastener(ToolboxFile fast)
        {
            this.IsDirty = true;
            this.OnPropertyChanged("NeedsSave");
            foreach (SFGenericSetting setting in this.SmartFastenerGenericSettings)
            {
                if (setting.Standard == "Unknown")
                {
                    setting.PartNumberID = fast.PartNumberID;
                    return;
                }
            }
            SFGenericSetting user = new SFGenericSetting(fast);
            user.Standard = "Unknown";
            this.SmartFastenerGenericSettings.Add(user);

        }

        public bool IsDirty
        {
            // Writes the flag directly, with no notification.
            set { _dirty = value; }
            get { return _dirty; }
        }

        public bool PopupOpen
        {
            get { return _popup_open; }
            // Notifies only on a real change, but that notification still marks the settings
            // dirty.
            set { if (_popup_open != value) { _popup_open = value; this.OnPropertyChanged("PopupOpen"); } }
        }

        List<SFGenericSetting> _sf_generic_fasteners;
        /// <summary>
        /// Built on first read with one entry, the generic "Unknown" setting. The same list
        /// instance is returned every time, so Add calls by callers change what Save writes.
        /// </summary>
        public List<SFGenericSetting> SmartFastenerGenericSettings
        {
            get
            {
                if (_sf_generic_fasteners != null)
                {
                    return _sf_generic_fasteners;
                }
                else
                {
                    if (_sf_generic_fasteners == null)
                    {
                        _sf_generic_fasteners = new List<SFGenericSetting>();
                    }

                    _sf_generic_fasteners.Add(GetGenericSmartFastener());
                    return _sf_generic_fasteners;
                }
            }
        }

        /// <summary>
        /// Same field as ChangeReadonlyMode, but this one notifies only when the value changes.
        /// </summary>
        public bool ChangeAlwaysReadOnlyMode
        {
            get { return _change_read_only_mode; }
            set { if (_change_read_only_mode != value) {  _change_read_only_mode = value; this.OnPropertyChanged("ChangeAlwaysReadOnlyMode"); } }
        }

        public bool ChangeErrorOnReadOnlyMode
        {
            get { return  !_change_read_only_mode; }
            // Inverse of ChangeAlwaysReadOnlyMode. It notifies, and marks the object dirty, only
            // when set to true. Setting it to false changes the field silently.
            set { _change_read_only_mode = !value; if (value) this.OnPropertyChanged("ChangeErrorOnReadOnlyMode"); }
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Raised by OnPropertyChanged after SettingsChanged, with the name passed by the caller.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }

}

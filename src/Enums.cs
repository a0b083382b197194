using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace sldtoolboxdata
{
    /// <summary>
    /// Every member has an explicit number, so reordering members never changes the value of a
    /// column kind.
    /// </summary>
    public enum ColumnType : int
    {
        colPartNumber = 0,
        colPartNumberDescription = 1,
        colComment = 2,
        colConfigName = 3,
        colKey = 4,
        colGridValues = 5,
        colCustomProperty = 6,
        colRowNo = 7,
        colDesignation = 8
    }
    public enum FieldType : int
    {
        /// <summary>
        /// The numbers are not sequential. Keep each value exactly as written rather than
        /// renumbering the list.
        /// </summary>
        Text = 129,
        Integer = 3,
        Boolean = 11, // VARIANT_BOOL values would be 0xFFFF (True) and 0x0000 (False) - Automation Boolean type
        Double = 5,
        Autonumber = 6
    }

    public enum CustomPropertyType : int
    {
        eInput = 0,
        eChoiceList = 1,
        eColor = 2
    }
    /// <summary>
    /// Each member is its own bit, so changes combine; for example, AddProperty |
    /// ChangeDefaultValue is 2049. NoChange is 0, and HasFlag(NoChange) is always true, so test for
    /// it with equality.
    /// </summary>
    [Flags]
    public enum CustomPropertyChangeType : int
    {
        NoChange = 0,
        AddProperty = 1,
        RemoveProperty = 2,
        AddPropertyValue = 4,
        RemovePropertyValue = 8, 
        AssignProperty = 16,
        ChangePropertyType = 32,
        EnablePropertyValue = 64,
        ChangePropertyTitle = 128,
        ChangeAddCfgProperty = 256,
        ChangePropertyValue = 512,
        ChangeNewCfgPerValue = 1024,
        /// <summary>
        /// A further flag would need 4096 to stay a single bit.
        /// </summary>
        ChangeDefaultValue = 2048


    }


    /// <summary>
    /// Rights combine as bits; for example, eAllowEditContent | eAllowAddParts is 0x5.
    /// </summary>
    [Flags]
    public enum AccessType : int
{
    eAllowEditContent = 0x1, //ToolboxGlobalData.AllowEditContent
    eAllowConfigureToolbox = 0x2,//ToolboxGlobalData.AllowConfigureToolbox
    eAllowAddParts = 0x4, //ToolboxGlobalData.AllowAddParts
    eAllowConfigureSmartFasteners = 0x8,//ToolboxGlobalData.AllowConfigureSmartFasteners
    eAllowConfigureSettings = 0x10, //ToolboxGlobalData.AllowConfigureSettings
    eAllowConfigureProperties = 0x20,//ToolboxGlobalData.AllowConfigureProperties
    eAllowEditFavorites = 0x40,//ToolboxGlobalData.AllowEditFavorites
    eAllowConfigNameEdit = 0x80//ToolboxGlobalData.eAllowConfigNameEdit
}

    /// <summary>
    /// Values to filter display by in GetFilteredList method
    /// </summary>
    [ComVisible(true)]
    public enum FileFilter : int
    {
        eAllItems = 0,
        eSmartFasteners = 1,
        eStackComponents = 2,
        eTopStackComponents = 3,
        eBottomStackComponents = 4
    }

    /// <summary>
    /// The state enum of a check box
    /// </summary>
    [ComVisible(true)]
    public enum CheckBoxTriState_e : int
    {
        /// <summary>
        /// eIndeterminate is a third state, so this value cannot be mapped straight to a bool.
        /// </summary>
        eFalse = 0,
        eTrue = 1,
        eIndeterminate = 2
    }

    /// <summary>
    /// Method of retrieving from EPDM
    /// </summary>
    public enum GetLatestOptions : int
    {
        eDontGetLatest = 0,
        eGetLatestThisLevel = 1,
        eGetLatestAll = 2
    }

    /// <summary>
    /// Kinds of data errors in configuration and part names
    /// </summary>
    public enum DataErrorType_e : int
    {
        eDuplicateConfigName = 0,
        eInvalidConfigName = 1,
        eEmptyConfigName = 2,
        eDuplicatePartName = 3,
        eInvalidConfigName1 = 4,
        eInvalidConfigName2 = 5,
        eInvalidConfigName3 = 6
    }

    /// <summary>
    /// Kinds of data tables
    /// </summary>
    public enum DataTableType_e : int
    {
        eUndefinedTable = 0,
        eMasterTable = 1,
        eLengthTable = 2,
        eCustomPropertyTable = 3,
        eThreadTable = 4,
        eScrewClearanceTable = 5,
        eOtherTable = 6
    }
}

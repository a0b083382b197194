/*
 * Declares the numeric codes the toolbox data code shares. One is a bit-flag set that records what
 * changed on a toolbox item, including composite members built as sums of distinct bits. The rest
 * are plain enums for component kinds, property keys, model feature kinds, solver parameters, rule
 * comparisons and dependencies, value segments and part units. The ComVisible ones are exported to
 * COM callers, so renumbering a member changes the value those callers receive.
 */
using System;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// Flags marking what has changed on a toolbox item.
    /// </summary>
    [Flags]
    public enum ToolboxDirtyFlags
    {
        /// <summary>
        /// This binary literal is zero. HasFlag(None) is therefore true for any value, so test for
        /// no change with == None.
        /// </summary>
        None = 0b0,
        /// <summary>
        /// The sixteen change bits run from 0x1 to 0x8000, one bit each, so any mix of them
        /// combines without overlap.
        /// </summary>
        DataSet = 0x1,
        CustomProperties = 0x2,
        PartNumbers = 0x4,
        Title = 0x8,
        Enabled = 0x10,
        Color = 0x20,
        PartNumberID = 0x40,
        FileAdded = 0x80,
        FileRenamed = 0x100,
        FileDeleted = 0x200,
        FileMoved = 0x400,
        FileCopied = 0x800,
        FolderAdded = 0x1000,
        FolderRenamed = 0x2000,
        FolderDeleted = 0x4000,
        FolderMoved = 0x8000,

        /// <summary>
        /// These three take bits 0x10000 to 0x40000, above every single-item change bit, and the
        /// composites below reuse them.
        /// </summary>
        ChildDirty = 0x10000,
        IsToolboxPart = 0x20000,
        ApplySpecialLength = 0x40000,

        /// <summary>
        /// The six composites below hold ChildDirty | IsToolboxPart, the single-bit members they
        /// mark (Enabled, Color, PartNumberID), and one bit of their own from 0x80000 up, so that
        /// none of them contains another and setting one runs only its own update.
        /// </summary>
        EnabledDesc = 0x10000 + 0x20000 + 0x10 + 0x80000,
        /// <summary>
        /// Sums here equal ORs because the parts share no bit: 0x10000 + 0x20000 + 0x20 + 0x100000
        /// = 0x130020. That value holds Color, not Enabled, so HasFlag(Enabled) is false for it.
        /// </summary>
        EnabledPartNum = 0x10000 + 0x20000 + 0x20 + 0x100000,
        /// <summary>
        /// 0x30 is Enabled | Color, so this member is 0x230030, and both HasFlag(Enabled) and
        /// HasFlag(Color) return true for it.
        /// </summary>
        EnabledComment = 0x10000 + 0x20000 + 0x30 + 0x200000,

        /// <summary>
        /// Each expression holds PartNumberID, so the file's dataset is written with it.
        /// </summary>
        DescExpression = 0x10000 + 0x20000 + 0x40 + 0x400000,
        /// <summary>
        /// 0x50 adds Enabled to PartNumberID, giving 0x830050, so HasFlag(Enabled) is true here
        /// too.
        /// </summary>
        PartNumExpression = 0x10000 + 0x20000 + 0x50 + 0x800000,
        /// <summary>
        /// 0x60 adds Color to PartNumberID, giving 0x1030060, the highest member.
        /// </summary>
        CommentExpression = 0x10000 + 0x20000 + 0x60 + 0x1000000,
        /// <summary>
        /// 0x50000 is ChildDirty | ApplySpecialLength without IsToolboxPart. HasFlag(DataMode)
        /// needs both bits, so it is false for every composite above.
        /// </summary>
        DataMode = 0x10000 + 0x40000,
    }
    /// <summary>
    /// Enum of known toolbox component types.
    /// </summary>
    [ComVisible(true)]
    public enum ToolboxComponentType
    {
        /// <summary>
        /// Codes step by ten per kind, with CountersunkBolt at 11 next to Bolt and Other at 999.
        /// </summary>
        Bolt = 10,
        CountersunkBolt = 11,
        Nut = 20,
        Washer = 30,
        Bearing = 40,
        Oring = 50,
        RetainingRing = 60,
        Pin = 70,
        JigBushing = 80,
        PowerTransmission = 90,
        Seal = 100,
        RivetStud = 110,
        PemNut = 120,
        PemStandoff = 130,
        PemStud = 140,
        Key = 150,
        StructuralSteel = 160,
        Other = 999
    }
    /// <summary>
    /// Keeps the same DESC, PARTNUM, COMMENT order as the Desc, PartNum and Comment members of the
    /// flag, property and parameter enums.
    /// </summary>
    public enum StandardPropertyType
    {
        DESC = 0,
        PARTNUM = 1,
        COMMENT = 2,
    }
    [ComVisible(true)]
    public enum ToolboxProperties
    {
        /// <summary>
        /// Keys run from 0 to 29 with no gaps or repeats, so thirty slots cover every key.
        /// </summary>
        TBOX_Title = 0,
        TBOX_PartNumberID = 1,
        TBOX_Enabled = 2,
        TBOX_Protected = 3,

        TBOX_BaseStandard = 4,
        TBOX_StandardPrefix = 5,
        TBOX_ComponentType = 6,

        TBOX_HoleType = 7,
        TBOX_Version = 8,

        TBOX_IsUserPart = 9,
        TBOX_IsSmartFastener = 10,
        TBOX_IsTopStackComponent = 11,
        TBOX_IsBottomStackComponent = 12,
        TBOX_IsStackComponent = 13,
        TBOX_Obsolete = 14,
        TBOX_Unit = 15,
        TBOX_Color = 16,
        TBOX_Standard = 17,
        TBOX_Category = 18,
        TBOX_SubCategory = 19,

        //Internal System property. Do not reference
        IsToolboxPart = 20,
        TBOX_ApplySpecialLengthUI = 21,
        TBOX_Specification = 22,
        TBOX_Designation = 23,

        TBOX_HasDescExpression = 24,
        TBOX_HasPartNumExpression = 25,
        TBOX_HasCommentExpression = 26,
        TBOX_ComponentSource = 27,

        // custom config name
        TBOX_CustomConfigName = 28,
        // custom designation
        TBOX_CustomDesignation = 29,
    }
    /// <summary>
    /// The type of ModelFeatures available for manipulation of the custom feature in SolidWorks.
    /// </summary>
    [ComVisible(true)]
    public enum ModelFeatureType
    {
        eNone = 0,
        eSuppression = 1,
        eDimension = 2,
        eCustomProperty = 3,
        eMaterial = 4,
        eDocCustomProperty = 5
    }
    public enum RestoreMode_e
    {
        eRestoreAll = 0,
        eRestoreSome = 1
    }
    /// <summary>
    /// The parameters a toolbox component can be described by.
    /// </summary>
    [ComVisible(true)]
    public enum ParameterType
    {
        /// <summary>
        /// Codes are not in numeric order. Per-kind dimensions sit in blocks of twenty, such as
        /// bearing 1-3, bolt 21-25 and nut 41-43; user fields sit at 213-218 and 312-314, and
        /// naming fields start at 998. No value repeats, so a stored number maps back to one name.
        /// </summary>
        eUndefined = 0,
        eSize = 501,
        eBaseSize = 502,
        eDiameterInternal = 601,
        eDiameterExternal = 602,
        eDiameter = 21,
        eBoltDiameter = 22,
        eBoltHeadHeight = 23,
        eBoltLength = 24,
        eBoltHeadAngle = 25,
        eNutDiameter = 41,
        eNutHeadSize = 42,
        eNutHeadHeight = 43,
        eWasherInsideDiameter = 61,
        eWasherOutsideDiameter = 62,
        eWasherThickness = 63,
        eBearingInsideDiameter = 1,
        eBearingOutsideDiameter = 2,
        eBearingThickness = 3,
        eOringInsideDiameter = 81,
        eOringOutsideDiameter = 82,
        eInternalRetringGrooveDiameter = 101,
        eExternalRetringGrooveDiameter = 102,
        eRetringThickness = 103,
        ePinDiameter = 121,
        ePinLength = 122,
        eJigInsideDiameter = 141,
        eJigOutsideDiameter = 142,
        eJigHeadDiameter = 143,
        eJigHeadHeight = 144,
        eJigLength = 145,
        eGearHoleDiameter = 161,
        eGearOutsideDiameter = 162,
        eSealInsideDiameter = 181,
        eSealOutsideDiameter = 182,
        eRivetStudDiameter = 201,
        ePemNutInsideDiameter = 221,
        ePemNutOutsideDiamter = 222,
        ePemStandoffInsideDiameter = 241,
        ePemStandoffOutsideDiameter = 242,
        ePemStudDiameter = 261,
        eComment = 998,
        eConfigurationName = 999,
        eBaseName = 1000,
        eDesignation = 1001,
        eCustomPropertyRule = 2000,
        eCustomPropertySuffix = 2001,
        ePartNumber = 2002,
        ePartNumberDescription = 2003,
        eUserDesc = 213,
        eDescExpression = 214,
        eUserPartNum = 215,
        ePartNumExpression = 216,
        eUserComment = 217,
        eCommentExpression = 218,
        eUserPartStandard = 312,
        eUserPartName = 313,
        eUserPartSpecification = 314,
        eBoltHeadContactDia = 321,
        eBoltPitch = 322,
    }
    /// <summary>
    /// This enum is internal and not ComVisible, so it is visible only inside this assembly.
    /// </summary>
    internal enum RsEditMode
    {
        eRead = 0,
        eEdit = 1,
        eAddNew = 2,
        eDelete = 3,
    }
    public enum RuleConditionalComparison
    {
        Equal = 0,
        NotEqual = 1,
        LessThan = 2,
        GreaterThan = 3,
        LessThanOrEqual = 4,
        GreaterThanOrEqual = 5,
        Error = 6,
    }
    public enum RuleConfigureType
    {
        None = 0,
        DataGrid = 1,
        IconList = 2,
    }
    public enum RuleDependencyType
    {
        StaticString = 0,
        RuleValue = 1,
        RuleFieldValue = 2,
        Error = 3,
    }
    [Flags]
    public enum SF_WasherMatchMode
    {
        /// <summary>
        /// Because this member is zero under [Flags], HasFlag(WasherExactMatch) is true for every
        /// value, so detect an exact match with ==. The other two members are separate bits, and
        /// their combination 3 has no name.
        /// </summary>
        WasherExactMatch = 0,
        WasherGreaterThanTol = 1,
        WasherUnrestricted = 2,
    }
    public enum SolveValueMethod
    {
        eUseDefaultValue = 0,
        eUseOldValue = 1,
        eUseNone = 2,
    }
    public enum ValueSegmentType
    {
        MultiLineStringSegment = 0,
        StringSegment = 1,
        FieldValue = 2,
        RuleValue = 3,
        Conditional = 4,
        None = 5,
    }
    /// <summary>
    /// The unit system of a part.
    /// </summary>
    [ComVisible(true)]
    public enum ePartUnits
    {
        /// <summary>
        /// MM is 0, so a default-initialized ePartUnits reads as MM.
        /// </summary>
        MM = 0,
        INCH = 1,
    }
}

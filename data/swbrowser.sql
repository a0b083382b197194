-- The toolbox database (lang\english\swbrowser.sldedb under the toolbox data folder), as SQLite
-- text: the tables and columns that the library reads, with the rows of one small hole-wizard
-- standard. Create the database file from it with any SQLite client, for example
--   sqlite3 swbrowser.sldedb < swbrowser.sql
-- Flags are INTEGER 0/1. Tables edited through a recordset have [key] INTEGER PRIMARY KEY
-- AUTOINCREMENT. The table sw_access is created by the library when a password is first saved.

-- Toolbox settings kept in the database (ToolboxSettingRS, SFSettingsRS, SFGenericsRS). Without
-- SW_ToolboxSettings and SW_SFSettings the settings are kept in the registry.
CREATE TABLE [SW_ToolboxSettings] ([CreatePartMode] int, [WritingReadOnlyDocStatus] int, [AllowDuplicatePN] int, [CopyPartFolder] varchar(255), [ShowAsCompNameInFeatMgr] varchar(255), [ShowAsDescInBOM] varchar(255), [ShowAsPartNumInBOM] varchar(255), [key] INTEGER PRIMARY KEY AUTOINCREMENT);
INSERT INTO [SW_ToolboxSettings] ([CreatePartMode], [WritingReadOnlyDocStatus], [AllowDuplicatePN], [CopyPartFolder], [ShowAsCompNameInFeatMgr], [ShowAsDescInBOM], [ShowAsPartNumInBOM]) VALUES (0, 1, 0, '', 'Filename', 'Description', 'Configuration Name');

CREATE TABLE [SW_SFSettings] ([ShowWasherSizes] int, [StackChange] int, [LengthChange] int, [WasherTolerance] varchar(255), [BeyondNutLength] varchar(255), [IntoTappedHoleLength] varchar(255), [key] INTEGER PRIMARY KEY AUTOINCREMENT);
INSERT INTO [SW_SFSettings] ([ShowWasherSizes], [StackChange], [LengthChange], [WasherTolerance], [BeyondNutLength], [IntoTappedHoleLength]) VALUES (2, 0, 0, '20', '2', '1.5');

-- The generic smart fastener of each standard (SFGenericsRS), one row per standard.
CREATE TABLE [SW_SFGeneric] ([Standard] varchar(255), [GenericSettings] varchar(255));
CREATE UNIQUE INDEX tblInd ON [SW_SFGeneric]([Standard]);

-- Hole-wizard standards (RsStandards). A standard's tables all begin with its TableNamePrefix:
-- CategoryID and TypeID name its categories and types tables; each type's CategoryID names the
-- table of its items; an item's size table is the prefix followed by its DataTable without the
-- first character; <prefix>data_thrd holds the threads; ScrewClearancesTable the clearances.
CREATE TABLE [standards] ([key] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] varchar(255), [Enabled] INTEGER, [Protected] INTEGER, [CategoryID] varchar(255), [TypeID] varchar(255), [DefaultUnits] varchar(255), [TableNamePrefix] varchar(255), [OrderID] INTEGER, [TypeConvertTable] varchar(255), [HasStackComponents] INTEGER, [SmartFastenerComponentTables] varchar(255), [HasHoles] INTEGER, [IsToolbox] INTEGER, [SWCONST_ENUM_VALUE] INTEGER, [ScrewClearancesExcludedTable] varchar(255), [ScrewClearancesTable] varchar(255), [Installed] INTEGER);
INSERT INTO [standards] ([Name], [Enabled], [Protected], [CategoryID], [TypeID], [DefaultUnits], [TableNamePrefix], [OrderID], [TypeConvertTable], [HasStackComponents], [SmartFastenerComponentTables], [HasHoles], [IsToolbox], [SWCONST_ENUM_VALUE], [ScrewClearancesExcludedTable], [ScrewClearancesTable], [Installed]) VALUES ('Test Metric', 1, 1, 'TM_CATEGORIES', 'TM_TYPES', 'mm', 'TM_', 1, '', 0, '', 1, 1, 0, '', 'TM_DATA_HW_SCREWCLEARANCES', 1);

-- Categories (RsCategories): TypeID names the items table of the category.
CREATE TABLE [TM_CATEGORIES] ([key] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] varchar(255), [TypeID] varchar(255), [Enabled] INTEGER, [Protected] INTEGER, [IsToolbox] INTEGER, [HasHoles] INTEGER, [OrderID] INTEGER, [HasStackComponents] INTEGER);
INSERT INTO [TM_CATEGORIES] ([Name], [TypeID], [Enabled], [Protected], [IsToolbox], [HasHoles], [OrderID], [HasStackComponents]) VALUES ('Screws', 'TM_SCREWS', 1, 1, 1, 1, 1, 0);

-- Types (RsTypes): one row per item, joined by ID; CategoryID names the items table.
CREATE TABLE [TM_TYPES] ([key] INTEGER PRIMARY KEY AUTOINCREMENT, [ID] varchar(255), [Name] varchar(255), [CategoryID] varchar(255), [Enabled] INTEGER, [Protected] INTEGER, [IsToolbox] INTEGER, [HasHoles] INTEGER, [OrderID] INTEGER, [HasStackComponents] INTEGER);
INSERT INTO [TM_TYPES] ([ID], [Name], [CategoryID], [Enabled], [Protected], [IsToolbox], [HasHoles], [OrderID], [HasStackComponents]) VALUES ('TM_SHCS', 'Socket Head Cap Screw', 'TM_SCREWS', 1, 1, 1, 1, 1, 0);
INSERT INTO [TM_TYPES] ([ID], [Name], [CategoryID], [Enabled], [Protected], [IsToolbox], [HasHoles], [OrderID], [HasStackComponents]) VALUES ('TM_TAP', 'Tapped Hole', 'TM_SCREWS', 1, 1, 1, 1, 2, 0);

-- Items (RsType): ValidHoleTypes is one HoleType (1 counterbore, 8 tapped).
CREATE TABLE [TM_SCREWS] ([key] INTEGER PRIMARY KEY AUTOINCREMENT, [ID] varchar(255), [Name] varchar(255), [Title] varchar(255), [Filename] varchar(255), [AltFilename] varchar(255), [PartUnits] varchar(255), [ConfigurationTable] varchar(255), [DataTable] varchar(255), [DataTableSortField] varchar(255), [PartNumberID] varchar(255), [OrderID] INTEGER, [StackComponent] INTEGER, [SWConst_Enum_Value] INTEGER, [HoleDescriptionFormat] varchar(255), [ValidHoleTypes] INTEGER, [HasHoles] INTEGER, [Enabled] INTEGER, [Protected] INTEGER);
INSERT INTO [TM_SCREWS] ([ID], [Name], [Title], [Filename], [AltFilename], [PartUnits], [ConfigurationTable], [DataTable], [DataTableSortField], [PartNumberID], [OrderID], [StackComponent], [SWConst_Enum_Value], [HoleDescriptionFormat], [ValidHoleTypes], [HasHoles], [Enabled], [Protected]) VALUES ('TM_SHCS', 'Socket Head Cap Screw', 'Socket Head Cap Screw', '', '', 'mm', 'SHCS_Cfg', 'Tdata_cbore', 'Size', '', 1, 0, 0, 'CBORE for <SIZE>', 1, 1, 1, 1);
INSERT INTO [TM_SCREWS] ([ID], [Name], [Title], [Filename], [AltFilename], [PartUnits], [ConfigurationTable], [DataTable], [DataTableSortField], [PartNumberID], [OrderID], [StackComponent], [SWConst_Enum_Value], [HoleDescriptionFormat], [ValidHoleTypes], [HasHoles], [Enabled], [Protected]) VALUES ('TM_TAP', 'Tapped Hole', 'Tapped Hole', '', '', 'mm', 'TAP_Cfg', 'Tdata_tap', 'Size', '', 2, 0, 1, '<SIZE>x<PITCH> Tapped Hole', 8, 1, 1, 1);

-- Size tables.
CREATE TABLE [TM_data_cbore] ([key] INTEGER PRIMARY KEY AUTOINCREMENT, [Enabled] INTEGER, [Size] varchar(255), [HoleDia] REAL, [CBoreDia] REAL, [CBoreDepth] REAL);
INSERT INTO [TM_data_cbore] ([Enabled], [Size], [HoleDia], [CBoreDia], [CBoreDepth]) VALUES (1, 'M4', 4.5, 8, 4.4);
INSERT INTO [TM_data_cbore] ([Enabled], [Size], [HoleDia], [CBoreDia], [CBoreDepth]) VALUES (1, 'M5', 5.5, 9.5, 5.4);
INSERT INTO [TM_data_cbore] ([Enabled], [Size], [HoleDia], [CBoreDia], [CBoreDepth]) VALUES (1, 'M6', 6.6, 11, 6.5);

CREATE TABLE [TM_data_tap] ([key] INTEGER PRIMARY KEY AUTOINCREMENT, [Enabled] INTEGER, [Size] varchar(255), [Pitch] varchar(255), [TapDrillDia] REAL, [ThreadDepth] REAL);
INSERT INTO [TM_data_tap] ([Enabled], [Size], [Pitch], [TapDrillDia], [ThreadDepth]) VALUES (1, 'M4', '0.7', 3.3, 8);
INSERT INTO [TM_data_tap] ([Enabled], [Size], [Pitch], [TapDrillDia], [ThreadDepth]) VALUES (1, 'M4', '0.5', 3.5, 8);
INSERT INTO [TM_data_tap] ([Enabled], [Size], [Pitch], [TapDrillDia], [ThreadDepth]) VALUES (1, 'M6', '1.0', 5, 12);

-- Threads of the standard (ordered by thd_dia).
CREATE TABLE [TM_data_thrd] ([key] INTEGER PRIMARY KEY AUTOINCREMENT, [Enabled] INTEGER, [Size] varchar(255), [Pitch] varchar(255), [thd_dia] REAL, [minor_dia] REAL);
INSERT INTO [TM_data_thrd] ([Enabled], [Size], [Pitch], [thd_dia], [minor_dia]) VALUES (1, 'M4', '0.7', 4, 3.242);
INSERT INTO [TM_data_thrd] ([Enabled], [Size], [Pitch], [thd_dia], [minor_dia]) VALUES (1, 'M5', '0.8', 5, 4.134);
INSERT INTO [TM_data_thrd] ([Enabled], [Size], [Pitch], [thd_dia], [minor_dia]) VALUES (1, 'M6', '1.0', 6, 4.917);

-- Screw clearances (ordered by SIZE).
CREATE TABLE [TM_DATA_HW_SCREWCLEARANCES] ([key] INTEGER PRIMARY KEY AUTOINCREMENT, [Enabled] INTEGER, [Size] varchar(255), [Close] REAL, [Normal] REAL, [Loose] REAL);
INSERT INTO [TM_DATA_HW_SCREWCLEARANCES] ([Enabled], [Size], [Close], [Normal], [Loose]) VALUES (1, 'M4', 4.3, 4.5, 4.8);
INSERT INTO [TM_DATA_HW_SCREWCLEARANCES] ([Enabled], [Size], [Close], [Normal], [Loose]) VALUES (1, 'M5', 5.3, 5.5, 5.8);
INSERT INTO [TM_DATA_HW_SCREWCLEARANCES] ([Enabled], [Size], [Close], [Normal], [Loose]) VALUES (1, 'M6', 6.4, 6.6, 7);

using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// Entry point to the library; call Initialize with the part folder before any other member.
    /// </summary>
    [Guid("2986F61A-189F-4b74-8666-8ABBF7CE8AEB")]
    [ComVisible(true)]
    public interface IToolboxLibrary
    {
        ErrorEnums Initialize(string sPartFolder);
        /// <summary>
        /// Initializes the library the same way without the check that Initialize performs.
        /// </summary>
        ErrorEnums InitializeWIthOutCheck(string sPartFolder);

        /// <summary>
        /// Gets the hole files.
        /// </summary>
        /// <param name="sPartNumberID">Supported ID Types, 'Holes', 'Nested Holes', '{Section Holes}', '{Connectors}'.</param>
        /// <returns></returns>
        IToolboxFile LoadByPartNumberID(string sPartNumberID);

        /// <summary>
        /// Safe variants return ErrorEnums and give the file through an out parameter instead of
        /// returning the file directly.
        /// </summary>
        ErrorEnums LoadByPartNumberIDSafe(string sPartNumberID, out IToolboxFile toolBoxFile);

        /// <summary>
        /// Pulls a specific toolbox component to determine ownership of part number by holeID.
        /// </summary>
        /// <param name="sPartNumberID">PartNumber ID
        /// '{Structural Member}' for structural member hole part numbers,
        ///  Holes' for Traditional Hole PartNumber ids,
        ///  'Nested Holes' for Nested HOle Table Part Numbers.
        /// </param>
        /// <param name="sFileName"></param>
        /// <param name="toolBoxFile"></param>
        /// <returns></returns>
        ErrorEnums LoadByPartNumberIDAndFilename(string sPartNumberID, string sFileName, out IToolboxFile toolBoxFile);

        /// <summary>
        /// Loads a file by name; LoadByFileNameSafe below reports failures as an ErrorEnums code.
        /// </summary>
        IToolboxFile LoadByFileName(string sFilename);
        ErrorEnums LoadByFileNameSafe(string sFilename, out IToolboxFile toolBoxFile);

        /// <summary>
        /// Looks a file up by its title instead of its file name.
        /// </summary>
        ErrorEnums LoadByTitleSafe(string sFilTitle, out IToolboxFile toolBoxFile);


        /// <summary>
        /// Get the specified directory contents
        /// </summary>
        /// <param name="sPath">Path like:  "\Threads\Reducer Fitting"</param>
        IToolboxDirectory GetDirectory(string sPath);

        /// <summary>
        /// Gives the directory through an out parameter and returns nothing.
        /// </summary>
        void GetDirectorySafe(string sPath, out IToolboxDirectory theDirectory);

        /// <summary>
        /// Returns a directory view limited to the files that match the filter.
        /// </summary>
        IToolboxDirectory GetFilteredDirectory(FileFilter eFilter);

        /// <summary>
        /// Get the default top level folder
        /// </summary>
        IToolboxDirectory IToolboxDirectory { get; }

        /// <summary>
        /// This now saves everything in the toolbox library.  It is the toolbox equivalent
        /// of Save All on the configure add-in
        /// </summary>
        ErrorEnums SaveIndex();
        /// <summary>
        /// Returns an ErrorEnums code like the other mutators.
        /// </summary>
        ErrorEnums Save();

        // Set to this to TRUE before calling Initialize in order to get the very
        // latest Index File.bxi during file initialization
        bool EpdmGetLatestOnInitialize { set; }

        // Decouples CheckOut and CheckIn of the Index File from the
        // file Save functions
        ErrorEnums EpdmCheckOutIndexFile();
        /// <summary>
        /// sPath uses the same backslash folder path form as GetDirectory.
        /// </summary>
        ErrorEnums SetEnabledForToolboxItem(string sPath, bool bIsEnabled);
        /// <summary>
        /// A folder can be partly enabled, so its state is tri-state rather than a bool.
        /// </summary>
        ErrorEnums GetEnabledForToolboxItem(string sPath, ref CheckBoxTriState_e eTriState);
        ErrorEnums DeleteToolboxItem(string sPath);
        ErrorEnums AddNewFolderToToolboxItem(string sDestinationFolderPath, string sNewFolderName);
        ErrorEnums RenameToolboxItem(string sDestinationItemPath, string sNewName);
        ErrorEnums AddFileToToolboxItem(string sSourceFilePath, string sDestinationFolderPath);
        /// <summary>
        /// sFileSuffix is added to the name of the pasted copy.
        /// </summary>
        ErrorEnums CopyPasteToolboxItem(string sSourceFilePath, string sDestinationFolderPath, string sFileSuffix);
        ErrorEnums CutPasteToolboxItem(string sSourceFilePath, string sDestinationFolderPath);
        ErrorEnums AddCustomProperty(string sName, CustomPropertyType eType, bool bAddCfg, bool bNewCfgPerValue, bool bShwInPropMgr, bool bIsMaterial);
        ErrorEnums DeleteCustomProperty(string sCustomPropertyName);
        /// <summary>
        /// nValueID and nIndex place the value within the custom property's value list.
        /// </summary>
        ErrorEnums AddValueToCustomPropetry(string sDestinationPath, string sCustomPropertyName, string sValue, string sCfgSuffix, string sMaterialName, string sMaterialDB, int nValueID,  int nIndex);

        /// <summary>
        /// Changing the password takes the old one plus a secret question and answer used to
        /// recover it.
        /// </summary>
        ErrorEnums ApiSetPassword(string sOldPassword, string sPassword, string sSecretQuestion, string sSecretAnswer);
        ErrorEnums ApiRemovePassword(string sPassword);
        /// <summary>
        /// Permissions can only be set with the current password.
        /// </summary>
        ErrorEnums ApiSetPermissions(string sPassword, bool bAllowEditContent, bool bAllowEditCustProp, bool bAllowAddPart, bool bAllowEditPartNum, bool bAllowEditConfigName);
        ErrorEnums ApiGetPermissions(ref bool bAllowEditContent, ref bool bAllowEditCustProp, ref bool bAllowAddPart, ref bool bAllowEditPartNum, ref bool bAllowEditConfigName);
        ErrorEnums SetEnabledForHoleWizardSizeItem(string sName, string sSize, string pitchIn, bool bIsEnabled);
        ErrorEnums GetEnabledForHoleWizardSizeItem(string sName, string sSize, string pitchIn, ref bool bIsEnabled);
        /// <summary>
        /// bDeleteParts controls whether the standard's parts are deleted along with it.
        /// </summary>
        ErrorEnums DeleteHoleWizardStandard(string stdToDelete, bool bDeleteParts);
        ErrorEnums CopyHoleWizardStandard(string stdToCopy, string stdName);
        ErrorEnums SetEnabledForHoleWizardItem(string sName, bool bIsEnabled);
        ErrorEnums GetEnabledForHoleWizardItem(string sName, ref CheckBoxTriState_e eTriState);
        /// <summary>
        /// Reads all library settings in one call through ref parameters; ApiSetToolboxSettings
        /// writes the same set back.
        /// </summary>
        ErrorEnums ApiGetToolboxSettings(ref bool bCreateConfigs, ref bool bCreateParts, ref bool bCreatePartsOnCtrlDrag, ref string sFolder, ref string iShowAsCompNameInFeatMgr, ref string iShowAsPartNumInBOM, ref string iShowAsDescInBOM);
        ErrorEnums ApiSetToolboxSettings(bool bCreateConfigs, bool bCreateParts, bool bCreatePartsOnCtrlDrag, string sFolder, string iShowAsCompNameInFeatMgr, string iShowAsPartNumInBOM, string iShowAsDescInBOM);
        bool GetIndexFileCreationTime(out string sIndexfilecreationTime);
        /// <summary>
        /// Compares a time string against the index file creation time read by
        /// GetIndexFileCreationTime.
        /// </summary>
        bool CheckCreationTime(string inputtimestring);
        bool GetToolboxDirectoryPath(out string sToolboxDirectory);
        bool getTooboxResources();
        ErrorEnums ApiExportHoleWizardItem(string item, string exportFilePath);
        /// <summary>
        /// ReplaceData controls whether imported data overwrites what exists; xlsxErrorFile
        /// controls whether an xlsx error file is written.
        /// </summary>
        ErrorEnums ApiImportHoleWizardItem(string sHWPath, string importFilePath, bool ReplaceData, bool xlsxErrorFile);
        ErrorEnums ApiExportToolboxItem(string item, string exportFilePath);
        ErrorEnums ApiImportToolboxItem(string sHWPath, string importFilePath);
    }
}

/*
 * Defines the COM-visible numeric result codes returned across the toolbox data library. eOk is
 * the only success value, and every other member names one failure case, covering XML and rules
 * loading, storage, files, part numbers, Excel import and vault operations.
 */
using System.Runtime.InteropServices;


namespace sldtoolboxdata
{
    // ******************************************************
    // <summary>
    // URL ALL ERROR ENUMS EQUIVALENT
    // </summary>
    // ******************************************************
    [ComVisible(true)]
    public enum ErrorEnums : int
    {
        /// <summary>
        /// Members without an explicit value count up by one from eOk, so each code's number is its
        /// position in the list: eFailedToFindXML is 1, eExcelImportDidNotFindColumn is 28 and
        /// eFailedUnSpecifiedError is 84. Inserting, removing or reordering a member here shifts
        /// every later number that COM callers compare against.
        /// </summary>
        eOk = 0,
        eFailedToFindXML,
        eFailedToLoadXML,
        eFailedToLoadMetadata,
        eFailedToLoadRulesData,
        eFailedToLoadRules,
        eImproperRulesDataFormat,
        eExceptionCaught,
        eFailedToFindFile,						// Can't find the file location.
        eFailedToSolveRule,						// Can't find the value of the property
        eNoValuesForRule,						// There were no values in the list
        eSizeNotFound,							// Can't find the requested size
        eSizeNotFoundForDiameter,
        eInvalidFolder,
        eStorageNotFound,
        eFailedToOpenStorage,
        eFailedToOpenStream,
        eFailedToSaveStorage,
        eFailedToSaveFile,
        eFailedToDeleteFile,
        eFailedToCreateStorage,
        eFailedToCreateStream,
        eFailedToSaveProperties,
        eDuplicatePartNumber,
        eInvalidPartNumber,
        eFailedToSavePartNumber,
        eFailedToFindPartNumber,
        eFailedToSetReadOnlyState,
        eExcelImportDidNotFindColumn,
        eExcelImportWrongFile,
        eExcelCouldntOpenFile,
        eFailedToApplyCustomProperty,
        eFailedToRenameFile,                    //  Takes place when the user tries to rename a file and it's numbers already exists
        /// <summary>
        /// Implicit numbering continues through this group, so eErrPDMWEInteropFileCheckFail is 33
        /// and eErrPDMWEAddFileListFailed is 59.
        /// </summary>
        eErrPDMWEInteropFileCheckFail,			/// Fail to interop with the sldepdmwe file. File corrupted
        eErrPDMWEUnableToInitNoConnection,			/// Fail to init because the epdm connection object was not there
        eErrPDMWEUnableToInitNoRootFolder,
        eErrPDMWEUnableToInitRootFolderEmpty,
        eErrPDMWEUnableToInitNoConnectionName,
        eErrPDMWEFailedGetRootFolder,
        eErrPDMWEFailedGetVaultName,
        eErrPDMWEFailLoginNoConnection,
        eErrPDMWEFailedLogin,
        eErrPDMWEGetLatestFolderNoVault,
        eErrPDMWEGetLatestFolderNoFind,
        eErrPDMWEGetLatestFolderNoBatch,
        eErrPDMWEGetLatestFolderFailed,
        eErrPDMWEGetLatestFileNoVault,
        eErrPDMWEGetLatestFileNoFind,
        eErrPDMWEGetLatestFileNoBatch,
        eErrPDMWEGetLatestFileFailed,
        eErrPDMWECheckInNoVault,
        eErrPDMWECheckInFileNoFind,
        eErrPDMWECheckInFileFailed,
        eErrPDMWEFileStatusNoVault,
        eErrPDMWEFileStatusFileNoFind,
        eErrPDMWEFileStatusFailed,
        eErrPDMWEAddFolderFileNoVault,
        eErrPDMWEAddFileListNoVault,
        eErrPDMWEAddFileListNoBatch,
        eErrPDMWEAddFileListFailed,
        eFailedToCreateFolder,
        eErrInputEmptyOrInvalid,
        eFailedToCopyFile,
        eErrorEmptyCustomPropertyName,
        eErrorBlankCustomPropertyValue,
        eErrorNoMaterialCustomPropertyValue,
        eErrorDuplicateCustomPropertyValue,
        eErrorDuplicateCustomPropertySuffix,
        eErrorNoCustomPropertyValues,
        eErrPDMWECheckOutFileFailed,
        eErrPDMWEAddFileFailed,
        eErrorFailedToOpenDocumentWithDocumentManager,
        eFailedToMoveFolder,
        eFailedToMoveFile,
        eErrorInvalidArgument,
        eErrPDMWECopyFileNoFind,
        eErrorInvalidCustomPropertyName,
        errTooManyConfigs,
        errPartHasDesignTable,
        errTooManyConfigAndDesignTable,
        errMicrosoftExcelNotInstalled,
        eExcelSheetNameError,
        eFailedToSaveReportFile,
        eFailedDataError,
        eFailedUnSpecifiedError,
        /// <summary>
        /// From here the values are explicit. 85 happens to equal the next implicit number after
        /// 84, but 87, 89 and 91 leave 86, 88 and 90 unused. These err-prefixed Excel codes also
        /// differ in value from the similarly named e-prefixed members above, which are 28 and 29.
        /// </summary>
        errExcelImportDidNotFindColumn = 85,
        errExcelImportWrongFile = 87,
        errFailedToWriteIndexFile = 89,
        /// <summary>
        /// A member added after this one without an explicit value would take 92.
        /// </summary>
        eFailedToFindIndexFile = 91
    }
}

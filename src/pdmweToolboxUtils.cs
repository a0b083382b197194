using System;
using System.IO;
using System.Collections.Generic;
using EdmLib;
using System.ComponentModel;
using System.Runtime.InteropServices;

using sldtoolboxconfigureaddin;

using System.Collections;

//-------------------------------------
// Start of file
//-------------------------------------
namespace sldtoolboxdata
{
    public class PDMWEToolBoxUtils
    {
        private IEdmFolder5 m_pRootFolder; //Root folder

        //PDM
        private IEdmVault7 m_pVault;//the pdm interface
        private string m_sVaultName; //PDM name
        private string m_sRootFolder;//PDM folder path name
        private string m_sFilePath;
        private bool m_bSuccessLogin;
        private string m_sError;
        private ErrorEnums m_enumInvalidError;

        //Per file property settings
        private bool m_bFileHasReadRight;
        private bool m_bFileHasLockRight;
        private bool m_bFileHasAddRight;
        private bool m_bFileHasGetLatestRight;

        private bool m_bFolderHasReadRight;
        private bool m_bFolderHasLockRight;
        private bool m_bFolderHasAddRight;
        private bool m_bFolderHasGetLatestRight;

        private int m_nUserID;

        //Access right flags passed to HasRightsEx
        private const int mc_nRightRead = 1;
        private const int mc_nRightLock = 2;
        private const int mc_nRightAdd = 8;
        private const int mc_nRightGetLatest = 0x20000;

        //Get option flag that checks out the files
        private const int mc_nGetLockFlag = 2;

        /// <summary>
        /// PDM Check in/out/etc
        /// </summary>
        /// <param name="sDatabaseName">Provides the file path naming that provides PDM vault usage if pdm is installed</param>
        public PDMWEToolBoxUtils(string sDatabaseName)
        {
            iCommonConstruction(sDatabaseName);
        }
        public PDMWEToolBoxUtils()
        {
            iCommonConstruction("");
        }

        #region "Initialization functions"
        /// <summary>
        /// Set everything to defaults
        /// </summary>
        public virtual void iCommonInit()
        {
            // Resets every field except m_sError and m_nUserID, which keep their values from any
            // earlier construction.
            m_pVault = null;
            m_pRootFolder = null;
            m_bSuccessLogin = false;
            m_sVaultName = string.Empty;
            m_sRootFolder = string.Empty;
            m_bSuccessLogin = false;
            m_enumInvalidError = ErrorEnums.eOk;
            m_sFilePath = string.Empty;

            //Per file Rights set
            m_bFileHasReadRight = false;
            m_bFileHasLockRight = false;
            m_bFileHasAddRight = false;
            m_bFileHasGetLatestRight = false;

            //Per folder rights set
            m_bFolderHasReadRight = false;
            m_bFolderHasLockRight = false;
            m_bFolderHasAddRight = false;
            m_bFolderHasGetLatestRight = false;
        }

       /// <summary>
        /// Setup all the PDM objects, database (if can find it), and files needed to do PDM login
        /// upon failure, all objects are cleared
        /// <param name="sDatabaseName">Toolbox file name to search vault with</param>
        /// </summary>
        public virtual void iCommonConstruction(string sDatabaseName)
        {
            //Init everything to defaults
            iCommonInit();
            //------------------
            //Create the pdm obj
            //------------------
            try
            {
                m_pVault = new EdmLib.EdmVault5Class();

                //check it out and show error to contact administrator
                if( m_pVault == null )
                {
                    this.ErrorString = "Failed to create EdmVault5 object";
                }
            }
            catch( Exception failCreate )
            {
                // When the COM object cannot be created the method returns at once; the name, root
                // folder and login fields keep the defaults set by iCommonInit.
                this.ErrorString = "Failed to connect to PDMWE, " + failCreate.Message;
                m_pVault = null;
                return;
            }
            try
            {
                //------------------------------------
                //Get the toolbox vault name from .sldlfp
                //------------------------------------
                if (!string.IsNullOrEmpty(sDatabaseName))
                {
                    // Only the directory is kept; a null or empty database name leaves the path
                    // empty, and the vault lookup then works on an empty path.
                    m_sFilePath = StringUtil.GetDirectory(sDatabaseName);
                }
                m_sFilePath = StringUtil.RemoveSequentialSlashes(m_sFilePath);

                // The vault name must be resolved before logging in, because the login step
                // refuses to run without it.
                int nResult = iInitToolboxVaultName(m_sFilePath);
                // A negative result means the vault object is missing or the name lookup failed
                // with an error already recorded; zero means the path is simply not inside any
                // vault. Both clear the object, but only zero resets the error to eOk so callers
                // can tell "not a vault" from "broken".
                if (nResult <= 0)
                {
                    iClearAll();
                    if( nResult == 0 )
                    {
                        m_enumInvalidError = ErrorEnums.eOk; //well, we should have a vault to work with...
                    }
                    return;
                }

                //------
                //login
                //------
                iLoginToToolboxVault();

                //Get the root folder on the pdm vault, so we don't have to keep redoing it
                iInitRootFolderPath();

                // Rights are read against the full path passed in, not the directory kept in
                // m_sFilePath, so the file itself can be checked as well as its folder.
                SetupFolderAndFileRights(sDatabaseName);


                //are we valid
                if (!IsValid())
                {
                    iClearAll();
                }
            }
            catch (Exception)
            {
               // Any unexpected exception during setup leaves the object in the same cleared state
               // as a normal failure, so IsValid() is false afterwards.
               iClearAll();
            }
            return;
        }

        /// <summary>
	    /// delete everything created for pdm and set all to defaults
        /// </summary>
	    protected void iClearAll()
        {
            if (m_pVault != null)
            {
                m_pVault = null;
            }
            if (m_pRootFolder != null)
            {
                m_pRootFolder = null;
            }
            m_sVaultName = string.Empty;
            m_sRootFolder = string.Empty;
            m_sFilePath = string.Empty;
        }

        /// <summary>
	    /// Is the object still valid for doing COM
	    /// </summary>
	    /// <returns> true if it is, false if not</returns>
	    public bool IsValid()
        {
            // All five conditions must hold; iClearAll resets the vault and root folder, so any
            // failed setup makes this false for the lifetime of the object.
            return (m_pVault != null && m_pRootFolder != null && !string.IsNullOrEmpty(m_sVaultName) &&
                    !string.IsNullOrEmpty(m_sRootFolder) && m_bSuccessLogin);
        }

        /// <summary>
	    /// Add a file to the pdm vault. The file exists on the local machine,
        // we want to add it to the same folder tree as where the vault is supposed 
        // to exist. This assumes the caller has the file to be added already checked
        // out from the vault and the local version matches the vault version.
        // 
        /// </summary>
        /// <param name="sFilename">Filename including path</param>
        public bool AddAFile(string sFilename)
        {
            try
            {
                if (!File.Exists(sFilename))
                {
                    return false;
                }

                //---------------------
                // First, does the containing pdm folder exist
                // Note: all paths are on the SW local machine but will be re-mapped to the 
                // vault, thus storing the file in the same folder structure as the local
                // path name
                //---------------------
                IEdmFolder5 containingFolder = GetVaultFolder(Path.GetDirectoryName(sFilename), true);
                if(containingFolder == null)
                {
                    return false;
                }

                //---------------------
                // if it already exists add it again, PDM doesn't allow this, then just return OK since it exists now
                //---------------------
                IEdmFile5 pdmfile = null;
                try
                {
                    // A lookup that throws is treated the same as "not found", and the file is
                    // then added.
                    pdmfile = containingFolder.GetFile(Path.GetFileName(sFilename));
                }
                catch (Exception) { }
                // Adding a file that is already in the vault is reported as success without
                // touching it.
                if (pdmfile != null)
                {
                    return true;
                }

                //---------------------
                // add it to the vault
                //---------------------
                containingFolder.AddFile(0, sFilename, Path.GetFileName(sFilename), 0);
            }
            catch (Exception )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits the path provided into directory and filename
        /// </summary>
        /// <param name="sFullPath">Path and possibly the filename included</param>
        /// <param name="bCreateDirIfNotExists">[IN] True if you want a non-existent directory created (assumed to be under the vault folder mapping or throws an exception)</param>
        /// <param name="sDirectory">[IN/OUT] Passes in empty string directory but if filename is at the end of passed in path, will have filename as return </param>
        /// <param name="sFilename">[IN/OUT] Passes in full filename and path incase some portion of the path is empty then returns full path and filename to sDirectory only</param>
        private ErrorEnums GetDirectoryAndFilename(string sFullPath, bool bCreateDirIfNotExists, ref string sDirectory, ref string sFilename)
        {
            sDirectory = "";
            sFilename = "";
            try
            {
                string sEmptyCheck = Path.GetDirectoryName(sFullPath);
                // A bare name with no directory part is returned as the filename with an empty
                // directory and eOk.
                if (sEmptyCheck == null || sEmptyCheck == "")
                {
                    //nothing provided to split - return empty strings
                    sFilename = sFullPath;
                    return ErrorEnums.eOk;
                }

                if (!Directory.Exists(sEmptyCheck))
                {
                    if (bCreateDirIfNotExists  == true)
                    {
                        try
                        {
                            //create a rooted folder first, or if not rooted, do a general Create Directory
                            if (m_sRootFolder == "" || m_pRootFolder == null)
                            {
                                return ErrorEnums.eErrPDMWEUnableToInitNoRootFolder;
                            }
                            // The path under the vault root is created through the vault so the
                            // folder exists in the vault as well as locally; paths outside the
                            // root only get a plain local directory.
                            if (sEmptyCheck.StartsWith(m_sRootFolder, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Example: with root "C:\Vault" and target "C:\Vault\Parts\Bolts",
                                // the relative part passed to the vault is "\Parts\Bolts".
                                string sOnlyUnderRoot = sEmptyCheck.Substring(m_sRootFolder.Length);
                                m_pRootFolder.CreateFolderPath(sOnlyUnderRoot, 0);
                            }
                            else
                            {
                                Directory.CreateDirectory(sEmptyCheck);
                            }

                            //now init the pdm folder - will create local subfolders
                            GetVaultFolder(sEmptyCheck);

                            // The local directory must exist after creation, otherwise the caller
                            // gets eFailedToCreateFolder even when the vault call succeeded.
                            if (!Directory.Exists(sEmptyCheck))
                            {
                                return ErrorEnums.eFailedToCreateFolder;
                            }

                            sDirectory = sEmptyCheck;

                            // When the input ends in a separator the file part is empty, so
                            // sFilename stays empty and the whole path is treated as a directory.
                            string sFileOnly = Path.GetFileName(sFullPath);
                            if (sFileOnly != "")
                            {
                                sFilename = sFileOnly;
                            }
                        }
                        catch (Exception)
                        {
                            return ErrorEnums.eFailedToCreateFolder;
                        }
                    }
                    else
                    {
                        return ErrorEnums.eFailedToCreateFolder;
                    }
                }
                else
                {
                    sDirectory = sEmptyCheck;

                    string sFileOnly = Path.GetFileName(sFullPath);
                    if (sFileOnly != "")
                    {
                        sFilename = sFileOnly;
                    }
                }
            }
            catch (Exception )
            {
                return ErrorEnums.eFailedToCreateFolder;
            }
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// This makes a copy of existing file to another filename or another filename at another absolute path
        /// The caller must REPLACE the contents of the newly created file but this will set the file
        /// with the same filename, version, state, etc, as the existing file being copied as a new file
        /// </summary>
        /// <param name="sCopyFromFilename">Existing absolute path and filename of existing vault file</param>
        /// <param name="sCopyToFilenameOrDir">New absolute path and optional filename for new vault file</param>
        /// <returns></returns>
        public bool MakeCopyOfFile(string sCopyFromFilename, string sCopyToFilenameOrDir)
        {
            try
            {
                if (!File.Exists(sCopyFromFilename))
                {
                    return false;
                }

                string sCopyToDirectory = "";
                string sCopyToFilename = "";
                // The return code is ignored; when splitting or folder creation fails,
                // sCopyToDirectory stays empty and the vault folder lookup below then returns
                // null.
                GetDirectoryAndFilename(sCopyToFilenameOrDir, true, ref sCopyToDirectory, ref sCopyToFilename);

                IEdmFolder5 fromFolder = null;
                IEdmFile5 fromFile = Vault.GetFileFromPath(sCopyFromFilename, out fromFolder);

                IEdmFolder5 toFolder = GetVaultFolder(sCopyToDirectory, true);
                // A source file that is on disk but not in the vault is copied locally and then
                // added, so the destination must be a full file path, not just a directory.
                if (fromFile == null && toFolder != null)
                {
                    File.Copy(sCopyFromFilename, sCopyToFilenameOrDir);
                    toFolder.AddFile(0, sCopyToFilenameOrDir, System.IO.Path.GetFileName(sCopyToFilenameOrDir), 0);
                    return true;
                }

                if (fromFolder == null || toFolder == null || fromFile == null)
                {
                    return false;
                }
                //perform the copy
                toFolder.CopyFile(fromFile.ID, fromFolder.ID, 0, sCopyToFilename, 0);
            }
            catch (Exception )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This moves existing file to another filename or another filename at another absolute path
        /// </summary>
        /// <param name="sMoveFromFilename">Existing absolute path and filename of existing vault file</param>
        /// <param name="sMoveToFilenameOrDir">New absolute path and optional filename for new vault file;  the file rename</param>
        /// <returns></returns>
        public bool MoveFile(string sMoveFromFilename, string sMoveToFilenameOrDir)
        {
            try
            {
                if (!File.Exists(sMoveFromFilename))
                {
                    return false;
                }

                string sMoveToDirectory = "";
                string sMoveToFilename = "";
                // As in MakeCopyOfFile the split result is ignored; a failed split leaves the
                // target folder unresolved and the move returns false.
                GetDirectoryAndFilename(sMoveToFilenameOrDir, true, ref sMoveToDirectory, ref sMoveToFilename);

                IEdmFolder5 fromFolder = null;
                IEdmFile5 fromFile = Vault.GetFileFromPath(sMoveFromFilename, out fromFolder);

                IEdmFolder5 toFolder = GetVaultFolder(sMoveToDirectory);
                if (fromFolder == null || toFolder == null || fromFile == null)
                {
                    return false;
                }
                //perform the move
                IEdmFile6 tofileMove = (IEdmFile6)fromFile;
                if( tofileMove == null )
                {
                    return false;
                }
                // The move keeps the original name; any new name is applied afterwards by a
                // separate rename.
                tofileMove.Move(0, fromFolder.ID, toFolder.ID, 0 );

                //now, if the filename has changed, rename the file
                if (sMoveToFilename != "" && !sMoveToFilename.Equals(System.IO.Path.GetFileName(sMoveFromFilename)))
                {
                    {
                        //File name is different - pdm functon behaves as a rename if the underlying IEdmFile moved to is not the same filename
                        //as the one passed into this function.
                        IEdmFolder5 sTofolder = null;
                        // After the move the file sits in the target directory under its old name,
                        // so it is looked up there before being renamed.
                        string sNewMovePath = sMoveToDirectory + "\\" + System.IO.Path.GetFileName(sMoveFromFilename);
                        IEdmFile5 pdmfile = Vault.GetFileFromPath(sNewMovePath, out sTofolder);
                        if (pdmfile != null)
                        { //silent error incase underlying filename (by move) doesn't yet exist
                            // If the moved file cannot be found the rename is skipped and the
                            // method still returns true.
                            pdmfile.Rename(0, sMoveToFilename, true);
                        }
                    }
                }

            }
            catch (Exception )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// remove the directory from the pdm vault
        /// </summary>
        /// <param name="sDirectoryName"></param>
        public bool DeleteDirectory(string sDirectoryName)
        {
            IEdmFolder5 folderdel = GetVaultFolder(sDirectoryName);
            if( folderdel == null )
            {
                return false;
            }
            // The vault root has no parent, so it can never be deleted through this method.
            if (folderdel.ParentFolder == null)
            {
                return false;
            }
            // No exception handling here: a failed delete propagates to the caller instead of
            // returning false.
            folderdel.ParentFolder.DeleteFolder(0, folderdel.ID, true);
            return true;
        }

        /// <summary>
        /// Renames an existing folder
        /// </summary>
        /// <param name="sOriginalFolder">Original folder path to rename</param>
        /// <param name="sNewFolderName">The new name</param>
        /// <returns></returns>
        public bool RenameFolder(string sOriginalFolder, string sNewFolderName)
        {
            try
            {
                // The cast assumes the returned folder also implements IEdmFolder6; a null lookup
                // result casts to null and the method returns false.
                IEdmFolder6 folderRename = (IEdmFolder6)GetVaultFolder(sOriginalFolder);
                if (folderRename != null)
                {
                    folderRename.Rename(0, sNewFolderName, 0);
                    return true;
                }
            }
            catch (Exception )
            {
            }
            return false;
        }

        /// <summary>
        /// Moves an existing folder to another folder
        /// </summary>
        /// <param name="sOriginalFolder">Original folder path to rename</param>
        /// <param name="sNewFolder">The new folder to move to</param>
        /// <returns></returns>
        public bool MoveFolder(string sOriginalFolder, string sNewFolder)
        {
            try
            {
                IEdmFolder6 folderMove = (IEdmFolder6)GetVaultFolder(sOriginalFolder);
                if (folderMove != null)
                {
                    IEdmFolder5 folderNewParent = GetVaultFolder(sNewFolder);
                    if (folderNewParent != null)
                    {
                        folderMove.Move(0, folderNewParent.ID, 0);
                        return true;
                    }
                }
            }
            catch (Exception )
            {
            }
            return false;
        }


        /// <summary>
        /// Rename an existing file to the new absolute path and filename
        /// </summary>
        /// <param name="sRenameFromFilename">The Absolute path and filename to rename from (file must exist)</param>
        /// <param name="sRenameTo">The New Name of the file (this must just be the filename part not the absolute path)</param>
        /// <returns></returns>
        public bool RenameFile(string sRenameFromFilename, string sRenameTo)
        {
            try
            {
                if (!File.Exists(sRenameFromFilename))
                {
                    return false;
                }
                IEdmFolder5 containingFolder = null;
                IEdmFile5 pdmfile = Vault.GetFileFromPath(sRenameFromFilename, out containingFolder);
                if (containingFolder == null || pdmfile == null)
                {
                    return false;
                }
                if (pdmfile == null)
                {
                    return false;
                }
                // Only the file-name part of sRenameTo is used, so any directory in it is dropped
                // and the file stays in its folder.
                pdmfile.Rename(0, Path.GetFileName(sRenameTo), true);
            }
            catch (Exception )
            {
                return false;
            }
            return true;
        }

        /// <summary>
	    /// initialize the root folder within the toolbox vault
        /// </summary>
	    /// <returns>true or false</returns>
	    protected virtual bool iInitRootFolderPath()
        {
            m_sRootFolder = string.Empty;
            m_pRootFolder = null;

            //Check we have a valid db vault object
            if (m_pVault == null)
            {
                m_enumInvalidError = ErrorEnums.eErrPDMWEUnableToInitNoConnection;
                return false;
            }
            //---------------------
            // Get the root folder
            //---------------------
            try
            {
                m_pRootFolder = m_pVault.RootFolder;
                if (m_pRootFolder == null)
                {
                    m_enumInvalidError = ErrorEnums.eErrPDMWEUnableToInitNoRootFolder;
                    return false;
                }
                // An empty local path for the root is treated as a failure because later path
                // arithmetic strips this prefix from absolute paths.
                m_sRootFolder = m_pRootFolder.LocalPath;
                if (string.IsNullOrEmpty(m_sRootFolder))
                {
                    m_pRootFolder = null;
                    m_enumInvalidError = ErrorEnums.eErrPDMWEUnableToInitRootFolderEmpty;
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                m_enumInvalidError = ErrorEnums.eErrPDMWEFailedGetRootFolder;
            }
            return false;
        }
        /// <summary>
        /// Determines whether working directory points to a vault and there is a valid PDM vault name in .sldlfp
        /// </summary>
        /// <param name="sToolboxPath">Path where this SLDLFP document resides</param>
        /// <returns>true or false</returns>
        protected virtual int iInitToolboxVaultName(string sToolboxPath)
        {
            m_sVaultName = string.Empty;
            if (m_pVault == null)
            {
                m_enumInvalidError = ErrorEnums.eErrPDMWEUnableToInitNoConnectionName;
                return -1;
            }
            try
            {   //pass into vault the db path
                string sName = m_pVault.GetVaultNameFromPath(sToolboxPath);
                if (sName.Length > 0)
                {
                    m_sVaultName = sName;
                }
                // Returns 1 only when a non-empty vault name was found; an empty name returned by
                // the vault counts as "not in a vault".
                return (!string.IsNullOrEmpty(m_sVaultName)) ? 1 : 0;
            }
            catch (Exception e)
            {
                // A missing-key HRESULT from the vault name lookup means the path is not mapped to
                // any vault, so it is reported as the "no vault" case (0) rather than as a failure
                // (-1).
                if (Marshal.GetHRForException(e) == (int)EdmErrorCode.E_EDM_KEY_NOT_FOUND)
                {
                    return 0;
                }
                m_enumInvalidError = ErrorEnums.eErrPDMWEFailedGetVaultName;
            }
            return -1;
        }

        internal enum EdmErrorCode
        {
            // Retry Status Error Code
            S_EDM_REFRESH_LIST = 0x40201,
            S_EDM_REFRESH_TREE = 0x40202,
            S_EDM_TRY_AGAIN = 0x40203,
            S_EDM_REFRESH_MENU = 0x40218,
            S_EDM_MENU_ITEM_NOT_APPLICABLE = 0x40219,
            S_EDM_INVALID_FILE = 0x4023C,

            // Error Codes
            E_EDM_LOGIN_FAILED = unchecked((int)0x80040200),
            E_EDM_NOT_INITIALIZED,
            E_EDM_HAS_NO_PARENT,
            E_EDM_PERMISSION_DENIED,
            E_EDM_NOT_LOGGED_IN,
            E_EDM_ALREADY_LOGGED_IN,
            E_EDM_CANT_OPEN_DATABASE,
            E_EDM_DATABASE_ACCESS,
            E_EDM_END_OF_LIST,
            E_EDM_RCE_ERROR,
            E_EDM_LOCKED,
            E_EDM_FILE_SHARE_ERROR,
            E_EDM_MISSING_ATTRIBUTE,
            E_EDM_UPDATE_ATT_FAILED,
            E_EDM_MAPPING_FOUND,
            E_EDM_NAME_ALREADY_EXISTS,
            E_EDM_FILE_NOT_LOCKED_BY_YOU,
            E_EDM_FILE_IS_LOCKED,
            E_EDM_LOCKED_BY_ANOTHER_USER,
            E_EDM_FILE_NOT_FOUND,
            E_EDM_FOLDER_NOT_FOUND,
            E_EDM_LOCKED_ON_OTHER_COMPUTER,
            E_EDM_STATE_NOT_FOUND,
            E_EDM_OPERATION_REFUSED_BY_PLUGIN = unchecked((int)0x8004021A),
            E_EDM_ALREADY_INITIALIZED,
            E_EDM_INVALID_NAME = unchecked((int)0x8004021D),
            E_EDM_COULD_NOT_CREATE_LOCAL_FOLDER,
            E_EDM_FOLDER_NOT_EMPTY,
            E_EDM_SERVER_NOT_FOUND,
            E_EDM_COULD_NOT_OPEN_DATABASE = E_EDM_CANT_OPEN_DATABASE,
            E_EDM_DATASOURCE_NOT_FOUND = unchecked((int)0x80040222),
            E_EDM_HAS_NO_PREVIEW,
            E_EDM_INVALID_REVISION_NUMBER,
            E_EDM_INVALID_TYPE,
            E_EDM_CANCELLED_BY_USER,
            E_EDM_HAS_NO_CARD,
            E_EDM_IO_ERROR,
            E_EDM_INVALID_FILE,
            E_EDM_NO_MATCHING_PLUGIN,
            E_EDM_KEY_NOT_FOUND,
            E_EDM_VALUE_NOT_UNIQUE,
            E_EDM_FILE_IS_REFERENCED,
            E_EDM_VERSION_MISMATCH,
            E_EDM_CIRCULAR_XREF,
            E_EDM_INVALID_QUERY,
            E_EDM_END_OF_REV_GEN_LIST_STOP,
            E_EDM_END_OF_REV_GEN_LIST_CONTINUE,
            E_EDM_CONDITIONS_NOT_MET,
            E_EDM_TRANSITION_ACTION_FAILED,
            E_EDM_MAILSERVER_NOT_INSTALLED,
            E_EDM_MISSING_MANDATORY_VALUE,
            E_EDM_NO_REVISION_ON_REFERENCE,
            E_EDM_REVISION_ON_OLD_VERSION,
            E_EDM_DISK_FULL,
            E_EDM_END_OF_SN_FILE,
            E_EDM_SN_FILE_NOT_FOUND,
            E_EDM_EXCLUDED_FROM_PREVIEW,
            E_EDM_DISABLED,
            E_EDM_UNSUPPORTED_PROGRAM_VERSION,
            E_EDM_ARCHIVE_SERVER_NOT_FOUND,
            E_EDM_NULL_VALUE,
            E_EDM_INVALID_ID,
            E_EDM_BAD_LENGTH,
            E_EDM_ARCHIVE_LOGIN_FAILED,
            E_EDM_VARIABLE_USED_IN_COLUMN,
            E_EDM_MISSING_PLUGIN_COMPONENT,
            E_EDM_NOT_POWER_USER,
            E_EDM_NO_REVISION_GENERATOR,
            E_EDM_TOO_MANY_USERS,
            E_EDM_NEED_MIGRATING,
            E_EDM_WF_HAS_FILES,
            E_EDM_DUPLICATE_SEARCH_FAVORITE_NAME,
            E_EDM_MISSING_VIEW_INFO,
            E_EDM_VAULT_ALREADY_EXISTS,
            E_EDM_LOGIN_LOCK,
            E_EDM_MISSING_SEARCH_PROC,
            E_EDM_REVGENERATOR_IN_USE,
            E_EDM_REVISION_NO_VERSION,
            E_EDM_VARIABLE_NOT_FOUND,
            E_EDM_REVISION_CHANGED,
            E_EDM_NO_SECPKG_FOUND,
            E_EDM_REVNUMBER_IN_USE,
            E_EDM_INVALID_SERIAL_NUMBER_NAME,
            E_EDM_FILES_WERE_LOCKED,
            E_EDM_DOCTYPE_IN_USE,
            E_EDM_DOCTYPE_EXISTS,
            E_EDM_MISSING_PTID,
            E_EDM_CANT_START_EDMSERVER,
            E_EDM_NO_DOCTYPE,
            E_EDM_NO_WORKFLOW,
            E_EDM_REVGEN_EXISTS,
            E_EDM_REVNUM_EXISTS,
            E_EDM_INVALID_WORKFLOW_ID,
            E_EDM_INVALID_WORKFLOW_TRANSITION_ID,
            E_EDM_INVALID_WORKFLOW_STATE_ID,
            E_EDM_INVALID_CATEGORY_ID,
            E_EDM_INVALID_FILE_ID,
            E_EDM_USER_BLOCKED,
            E_EDM_LOCK_ERRORS,
            E_EDM_DATABASE_LINK_FAILURE,
            E_EDM_DUPLICATE_GROUP_NAME,
            E_EDM_UNSYNCED_CLOCK,
            E_EDM_FILE_FORMAT_UNSUPPORTED_BY_CONISIO_VERSION,
            E_EDM_OPERATION_UNSUPPORTED_BY_CONISIO_VERSION,
            E_EDM_XREF_OUTSIDE_VAULT,
            E_EDM_FILE_DELETED,
            E_EDM_MISSING_URL_PARAM,
            E_EDM_UNSUPPORTED_SN_TYPE,
            E_EDM_PROGRAM_VERSION_MISMATCH,
            E_EDM_PATH_TOO_LONG,
            E_EDM_MISSING_CONISIO_MODULE,
            E_EDM_SKIP_FILE,
            E_EDM_INVALID_TRANSITION_WEB,
            E_EDM_COLD_STORAGE_SCHEMA_NOT_FOUND,
            E_EDM_NO_ACTIVE_COLDSTORAGE_OPERATION,
            E_EDM_COLD_STORE_SCHEMA_EXISTS,
            E_EDM_FILE_IN_COLDSTORAGE,
            E_EDM_ROLLBACK_PAST_COLDSTORED,
            E_EDM_COULD_NOT_OPEN_CLIPBOARD,
            E_EDM_REFERENCE_EXISTS,
            E_EDM_SQLSERVER_UNSUPPORTED_VERSION,
            E_EDM_GET_EDMFORMATROUTER,
            E_EDM_CARD_NOT_FOUND,
            E_EDM_INDEXER_NOT_STARTED,
            E_EDM_AUTO_LOGGED_OUT,
            E_EDM_FILE_ALREADY_OPEN,
            E_EDM_FILE_NOT_OPEN,
            E_EDM_INSUFFICIENT_SQL_PERMISSION,
            E_EDM_ADDIN_LOADCONFLICT,
            E_EDM_LOCAL_FILE_NOT_FOUND,
            E_EDM_FILE_NAME_NOT_GLOBALLY_UNIQUE,
            E_EDM_INVALID_USER_NAME,
            E_EDM_USER_NAME_NOT_UNIQUE,
            E_EDM_ALL_USERS_NOT_VALIDATED,
            E_EDM_USER_NAME_ALREADY_EXISTS,
            E_EDM_INVALID_COMPLETE_NAME,
            E_EDM_INVALID_EMAIL,
            E_EDM_INVALID_INITIALS,
            E_EDM_INVALID_USER_DATA,
            E_EDM_INVALID_PASSWORD,
            E_EDM_COLUMN_VIEW_NOT_FOUND,
            E_EDM_INVALID_COLUMN_VIEW,
            E_EDM_USER_NOT_FOUND_IN_ARCHIVE_SERVER,
            E_EDM_PASSWORD_NOT_EMPTY,
            E_EDM_INVALID_GROUP_NAME,
            E_EDM_GROUP_NAME_NOT_UNIQUE,
            E_EDM_INVALID_GROUP_DESCRIPTION,
            E_EDM_GROUP_NAME_ALREADY_EXISTS,
            E_EDM_ALL_GROUPS_NOT_VALIDATED,
            E_EDM_INVALID_GROUP_MEMBER_ID,

            // locker errors
            S_FVC_STARTED = 0x40001,
            S_FVC_PROGRESS = 0x40400,

            // Cancelled by user error code reused
            E_FVC_CANCELLED_BY_USER = E_EDM_CANCELLED_BY_USER,

            // Error codes
            E_FVC_FILE_NOT_FOUND = unchecked((int)0x80040400),
            E_FVC_ARCHIVE_DISK_FULL,
            E_FVC_LOCAL_DISK_FULL = E_EDM_DISK_FULL,
            E_FVC_TIMEOUT = unchecked((int)0x80040403),
            E_FVC_CANT_OPEN_TEMPFILE,
            E_FVC_INVALID_OPERATION,
            E_FVC_END_OF_FILE,
            E_FVC_IO_ERROR,
            E_FVC_ARCHIVE_EXISTS,
            E_FVC_RCE_ERROR = E_EDM_RCE_ERROR,
            E_FVC_REVISION_MISMATCH = unchecked((int)0x8004040A),
            E_FVC_CANT_OPEN_LOCAL_FILE,
            E_FVC_CANT_OPEN_ARCHIVE,
            E_FVC_ARCHIVE_NO_RIGHTS,
            E_FVC_ARCHIVE_IS_LOCKED,
            E_FVC_CANT_LOCK_ARCHIVE,
            E_FVC_TOO_MANY_FILES,
            E_FVC_WRONG_MODE,
            E_FVC_CANT_OPEN_REGISTRY,
            E_FVC_CANT_READ_REGISTRY,
            E_FVC_CANT_CLOSE_REGISTRY,
            E_FVC_SOCKET_CANT_CREATE,
            E_FVC_SOCKET_CANT_BIND,
            E_FVC_SOCKET_CANT_LISTEN,
            E_FVC_SOCKET_CANT_ACCEPT,
            E_FVC_SOCKET_CANT_CLOSE,
            E_FVC_SOCKET_CANT_CONNECT,
            E_FVC_SOCKET_SEND_TIMEOUT,
            E_FVC_SOCKET_CANT_SEND,
            E_FVC_SOCKET_RECEIVE_TIMEOUT,
            E_FVC_SOCKET_CANT_RECEIVE,
            E_FVC_SOCKET_CANT_GET_PEERNAME,
            E_FVC_SOCKET_CANT_GET_SOCKET_NAME,
            E_FVC_SOCKET_CANT_GET_HOSTBYNAME,
            E_FVC_SOCKET_CANT_GET_HOSTBYADDRESS,
            E_FVC_UNKNOWN_ERROR,
            E_FVC_SERVER_SHUTTING_DOWN,
            E_FVC_CANT_WRITE_TO_REGISTRY,
            E_FVC_WAIT,
            E_FVC_NO_PARENT_FOLDER,
            E_FVC_CANT_CREATE_DIR,
            E_FVC_VAULT_EXISTS,
            E_FVC_DIRS_LEFT ,
            E_FVC_REMOTE_CANT_CONNECT ,
            E_FVC_REMOTE_NOT_VALID_DEFAULT,
            E_FVC_CANT_DELETE_ROOT_FOLDER ,
            E_FVC_SQLDMO_BAD_VERSION ,
            E_FVC_SQLDMO_NOT_INSTALLED ,
            E_FVC_SQLDMO_ERROR ,
            E_FVC_CANT_CREATE_ROOT_FOLDER ,
            E_FVC_RCE_ERR_FIRST ,
            E_FVC_RCE_ERR_LAST     = E_FVC_RCE_ERR_FIRST+146,
            E_FVC_NOT_DOMAIN_MEMBER,
            E_FVC_RCERAW_PARSE,
            E_FVC_CANT_UNLOCK_ARCHIVE,
            E_FVC_CANT_FIND_ARCHIVE_SERVER,
            E_FVC_COULD_NOT_REPLICATE,
            E_FVC_CANT_GET_COMPUTER_NAME,
            E_FVC_SCHEDULE_PARSE_ERROR,
            E_FVC_SOCKET_CLOSED,
            E_FVC_VAULT_DOESNT_EXIST,
            E_FVC_BAD_LOGIN_TYPE,
            E_FVC_BAD_SQL_ACCOUNT,
            E_FVC_BAD_USER_ACCOUNT,
            E_FVC_NO_COLDSTORAGE_HANDLER,
            E_FVC_WRONG_REPLICATED_SQL_INFORMATION,
            E_FVC_SERVER_DISCONNECTED,
            E_FVC_VAULT_VERSION_TOO_OLD,
            };

        /// <summary>
	    /// Determines pdm login is Ok to access pdm api and call lgnautosetwindow once window handle is obtainable
        /// </summary>
	    /// <returns>true or false</returns>
        protected virtual bool iLoginToToolboxVault()
        {
            m_bSuccessLogin = false;
            if (m_pVault == null || string.IsNullOrEmpty(m_sVaultName))
            {
                m_enumInvalidError = ErrorEnums.eErrPDMWEFailLoginNoConnection;
                return false;
            }

            try
            {   // login into the vault automatically
                EdmInternal.IEdmVaultInternal pVaultI = m_pVault as EdmInternal.EdmVaultInternal;
                int nMajorVersion = 0, nMinorVersion = 0;
                m_pVault.GetVersion(ref nMajorVersion, ref nMinorVersion);
                // The automatic login is attempted only when the client reports major version 16
                // or later and the internal interface is available; otherwise m_bSuccessLogin
                // stays false and IsValid() later fails.
                if (nMajorVersion>= 16 && pVaultI != null)
                {   //user sldlfp special login relative to directory where file resides
                    pVaultI.IntLgnAuto("<AUTO-LOGIN-KEY>", m_sVaultName, 0);
                    // Success is judged by the vault's own IsLoggedIn state after the call, not by
                    // the call returning without an exception.
                    if (m_pVault.IsLoggedIn)
                    {
                        m_bSuccessLogin = true;
                        EdmLib.IEdmVault11 pVault11 = (EdmLib.IEdmVault11)m_pVault;
                        if (pVault11 != null)
                        {
                            m_nUserID = pVault11.GetLoggedInWindowsUserID(m_sVaultName);
                        }

                        //------------------------------------------------------------------------
                        // look up the toolbox user stored in the vault dictionary
                        int lSWUserID = 0;
                        string ptcLoginName = string.Empty;
                        EdmLib.IEdmDictionary5 pDict = m_pVault.GetDictionary("SWSerial{B0C365F9-F3EE-4f09-AF68-EBCB4D6C9B94}", true);
                        if (pDict != null && pDict.StringGetAt("ToolboxUser", out ptcLoginName) && !string.IsNullOrEmpty(ptcLoginName))
                        {
                            EdmLib.IEdmUserMgr5 pVault5mgr = (EdmLib.IEdmUserMgr5)m_pVault;
                            if (pVault5mgr != null)
                            {
                                object oLoginName = ptcLoginName;
                                EdmLib.IEdmUser5 pUser = pVault5mgr.GetUser(ref oLoginName);
                                if (pUser != null)
                                {
                                    lSWUserID = pUser.ID;
                                }
                            }
                        }
                        //clone the login for the toolbox user when one was found
                        if (lSWUserID > 0)
                        {
                            EdmInternal.IEdmVaultInternal2 pVaultI2 = m_pVault as EdmInternal.IEdmVaultInternal2;
                            string ptcReserved;
                            ptcReserved = goMakeReserved(lSWUserID, ptcLoginName);
                            // The dictionary name is appended to the reserved string after a
                            // semicolon, so the receiving side gets both the derived value and the
                            // dictionary it came from.
                            ptcReserved += ";SWSerial{B0C365F9-F3EE-4f09-AF68-EBCB4D6C9B94}";
                            pVaultI2.Clone2("<ADDIN-KEY>", lSWUserID, ptcLoginName, ptcReserved, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
                m_enumInvalidError = ErrorEnums.eErrPDMWEFailedLogin;
                return false;
            }
            return m_bSuccessLogin;
        }

        /// <summary>
        /// User ID hash for cloned login
        /// </summary>
        /// <param name="lUserID">ID</param>
        /// <param name="ptcLoginName">Login name</param>
        /// <returns>string with unencrypted password</returns>
        public string goMakeReserved(long lUserID, string ptcLoginName)
        {
            // The result depends only on the user ID and login name, so the same user always
            // yields the same string.
            return string.Format("{0}-{1}-{2}-{3}", lUserID ^ 1234, ptcLoginName, lUserID + 5678, lUserID * 4488);
        }

        /// <summary>
        /// Gets latest files in a folder 
        /// We have a folder to get a file from this vault, get it
        /// Note: all paths are on the SW local machine but will be re-mapped to the 
        /// vault, thus storing the file in the same folder structure as the local
        /// path name
        /// </summary>
        /// <param name="sFolderName">Identifies the pdm folder to get latest</param>
        /// <param name="parentWnd">   - help window we should host the getlatest dialog in</param>
        /// <param name="nGetOptions">   - fine grain control, Options/Flags in next table below. But user could set this to 1 for new folder or 0 for nothing to refresh</param>
        /// <param name="enumError">   - If error in this process, error enum is set</param>
        public bool GetLatestFolder( string sFolderName, long parentWnd, long nGetOptions, ref ErrorEnums enumError)
        {
            //need pdm stuff
            if(!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEGetLatestFolderNoVault;
                return false;
            }
            try
            {

                IEdmFolder5 folder = GetVaultFolder(sFolderName);
                if (folder == null)
                {
                    enumError = ErrorEnums.eErrPDMWEGetLatestFolderNoFind;
                    return false;
                }

                //---------------------
                //Yahoo! we have a folder to get contents of
                // Create a folder-only selection object
                //---------------------
                EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[1];
                // A document ID of zero with a folder ID selects the whole folder rather than a
                // single file.
                selectionArray[0].mlDocID  = 0;
			    selectionArray[0].mlProjID = folder.ID;

                EdmLib.IEdmBatchGet batchGet = (EdmLib.IEdmBatchGet)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchGet);
                if (batchGet == null)
                {
                    enumError = ErrorEnums.eErrPDMWEGetLatestFolderNoBatch;
                    return false;
                }

                //-------------------
                // Now we add the folder only selection to the batch get object (recursive folders added too)
                //-------------------
                batchGet.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);

                //-------------------
                //Now create a tree that lists what has to be fetched
                // Descend into child folders if user says so!
                //-------------------
                long lExcludeParentWindow = 0;
                // nGetOptions is truncated to int; only the low 32 bits of the flags reach the
                // vault.
                batchGet.CreateTree((int)lExcludeParentWindow, (int)nGetOptions);
                //-------------------
                // Now get it!
                //-------------------
                batchGet.GetFiles((int)lExcludeParentWindow, null);
                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWEGetLatestFolderFailed;
            }
            return false;
        }
        /// <summary>
        /// Gets latest file
        /// </summary>
        /// <param name="sFileName">File name to get latest on , including path</param>
        /// <param name="bGotNewFile">[OUT]If true, latest file is now in fileList; otherwise, no file was updated and you need to use your local file</param>
        /// <param name="enumError">update error enum for misc getlatest file failures</param>
        /// <returns>true/false</returns>
        public bool GetLatestFile(string sFileName, ref bool bGotNewFile, ref ErrorEnums enumError)
        {
            bGotNewFile = false;
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEGetLatestFileNoVault;
                return false;
            }
            try
            {
                IEdmFolder5 folder;
		        string ptcFilePath = CleanUpPathForPDMWE(sFileName); //incase path has forward slashes instead of back
                IEdmFile5 file = m_pVault.GetFileFromPath(ptcFilePath, out folder);
                if (file == null || folder == null)
                {
                    enumError = ErrorEnums.eErrPDMWEGetLatestFileNoFind;
                    return false;
                }
                EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[1];
                selectionArray[0].mlDocID = file.ID;
                selectionArray[0].mlProjID = folder.ID;

                EdmLib.IEdmBatchGet batchGet = (EdmLib.IEdmBatchGet)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchGet);
                if (batchGet == null)
                {
                    enumError = ErrorEnums.eErrPDMWEGetLatestFileNoBatch;
                    return false;
                }

                //-------------------
                // Now we add the file only selection to the batch get object 
                //-------------------
                batchGet.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);

                //-------------------
                //Now create a tree that lists what has to be fetched
                // set options to 0;  Do not toggle ReadOnly!!!!
                // Global default is Release, but options to reject clearly can be set
                //-------------------
                long lExcludeParentWindow = 0;
                // Options are fixed at zero here so this overload never checks the file out.
                batchGet.CreateTree((int)lExcludeParentWindow, 0);
                //-------------------
                // Now get it!
                //-------------------
                batchGet.GetFiles((int)lExcludeParentWindow, null);

                // The list of retrieved files (flag 2): non-empty means a newer version was fetched
                // into the local copy.
                IEdmSelectionList5 list = batchGet.GetFileList(2);
                if (list != null)
                {
                    bGotNewFile = list.Count > 0;
                }

                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWEGetLatestFileFailed;
            }
            return false;
        }
        /// <summary>
        /// Gets latest file
        /// If you are using this function with the bool attribute, your refresh logic from GetLatestFile(string sFileName, ref bool bGotNewFile, ref ErrorEnums enumError)
        /// should match this function since this does NOT just return true/false but acutally does check the latest which could have checked out files
        /// </summary>
        /// <param name="sFileName">File name to get latest on , including path</param>
        /// <param name="parentWnd">   - help window we should host the getlatest dialog in</param>
        /// <param name="nGetOptions">   - fine grain control, Options/Flags in next table below.  integer bit flags</param>
        /// <param name="enumError">update error enum for misc getlatest file failures</param>
        /// <returns>true/false</returns>
        public bool GetLatestFile(string sFileName, long parentWnd, long nGetOptions, ref ErrorEnums enumError)
        {
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEGetLatestFileNoVault;
                return false;
            }
            try
            {
                IEdmFolder5 folder;
		        string ptcFilePath = CleanUpPathForPDMWE(sFileName); //incase path has forward slashes instead of back
                IEdmFile5 file = m_pVault.GetFileFromPath(ptcFilePath, out folder);
                if (file == null || folder == null)
                {
                    enumError = ErrorEnums.eErrPDMWEGetLatestFileNoFind;
                    return false;
                }

                //---------------------
                //Yahoo! we have a file to checkout
                // Create a folder-only selection object
                //---------------------
                EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[1];
                selectionArray[0].mlDocID = file.ID;
                selectionArray[0].mlProjID = folder.ID;

                EdmLib.IEdmBatchGet batchGet = (EdmLib.IEdmBatchGet)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchGet);
                if (batchGet == null)
                {
                    enumError = ErrorEnums.eErrPDMWEGetLatestFileNoBatch;
                    return false;
                }

                //-------------------
                // Now we add the folder only selection to the batch get object (recursive folders added too)
                //-------------------
                batchGet.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);

                //-------------------
                //Now create a tree that lists what has to be fetched
                // Descend into child folders if user says so!
                //-------------------
                long lExcludeParentWindow = 0;
                batchGet.CreateTree((int)lExcludeParentWindow, (int)nGetOptions);
                //-------------------
                // Now get it!
                //-------------------
                batchGet.GetFiles((int)lExcludeParentWindow, null);
                // When the check-out flag was requested the file is read again and must now be
                // locked; a get that succeeded without a lock returns false with enumError left
                // unchanged.
                if ((nGetOptions & mc_nGetLockFlag) != 0)
                {   //get our lock status
                    IEdmFile5 pFile7 = m_pVault.GetFileFromPath(ptcFilePath, out folder);
                    if (!(pFile7 != null && pFile7.IsLocked) )
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWEGetLatestFileFailed;
            }
            return false;
        }
        /// <summary>
        /// Is the file in the vault
        /// </summary>
        /// <param name="sFilename">absolute path and filename</param>
        /// <returns></returns>
        public bool IsFileInVault(string sFilename) 
        {
            IEdmFolder5 folder;
            return (IsValid() && (m_pVault.GetFileFromPath(sFilename, out folder) != null));
        }

        /// <summary>
        /// Same as the other refresh files functions except option to check in the file
        /// </summary>
        /// <param name="sFileName">Name of file to get refreshed info about</param>
        /// <param name="bSaveChanges">Set to true to save the file</param>
        /// <param name="bCallback">Shows dialog</param>
        /// <param name="parentWnd">Parent window handle (so dialog is on top of owner)</param>
        /// <param name="enumError">If error, this is set to something other than ErrorEnums.eOk</param>
        public bool CheckInFile(string sFileName, bool bSaveChanges, long parentWnd, bool bCallback, BackgroundWorker workerThread, ref ErrorEnums enumError)
        {
            //need pdm stuff
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWECheckInNoVault;
                return false;
            }
            try
            {
                IEdmFolder5 folder;
                IEdmFile5 file = m_pVault.GetFileFromPath(sFileName, out folder);
                if (file == null || folder == null)
                {
                    enumError = ErrorEnums.eErrPDMWECheckInFileNoFind;
                    return false;
                }
                // A file that is not checked out is treated as already checked in and reported as
                // success.
                if (!file.IsLocked)
                {
                    return true;
                }
                string sWorkFlowComment = "Toolbox internal check in";
                if (bSaveChanges)
                {
                    //---------------------
                    //Yahoo! we have a file to checkin
                    // Create a file-only selection object
                    //---------------------
                    if (bCallback)
                    {
                        EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[1];
                        selectionArray[0].mlDocID = file.ID;
                        selectionArray[0].mlProjID = folder.ID;

                        EdmLib.IEdmBatchUnlock batchUnlock =
                            (EdmLib.IEdmBatchUnlock)(m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchUnlock));
                        if (batchUnlock == null) { return false; }

                        //-------------------
                        // Now we add the file only selection to the batch unlock object (recursive folders added too)
                        //-------------------
                        batchUnlock.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);

                        //-------------------
                        //Now create a tree that lists what has to be fetched
                        //-------------------
                        long lExcludeParentWindow = 0;

                        //-------------------
                        // Now we create a tree that lists the files to be checked in 
                        //-------------------
                        EdmUnlockCallback checkin = null;
                        if (workerThread != null)
                        {
                            checkin = new EdmUnlockCallback(workerThread);
                        }
                        // The worker may be null, in which case the batch runs without a progress
                        // callback.
                        batchUnlock.CreateTree((int)lExcludeParentWindow, 1, checkin);

                        //-------------------
                        // Now unlock the files
                        //-------------------
                        batchUnlock.UnlockFiles((int)lExcludeParentWindow, checkin);
                    }
                    else
                    {
                        // The direct path checks in without any dialog, using a fixed comment.
                        file.UnlockFile(0, sWorkFlowComment, 4, null);
                    }
                }
                else
                {
                    // Without saving, the check-out is undone and local changes are discarded in
                    // favour of the vault version.
                    file.UndoLockFile(0, true);
                }

                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWECheckInFileFailed;
            }
            return false;
        }
        /// <summary>
        /// Delete a file in the pdm vault
        /// </summary>
        /// <param name="sFileName">Name of file to get refreshed info about</param>
        /// <param name="enumError">If error, this is set to something other than ErrorEnums.eOk</param>
        public bool DeleteFile(string sFileName, ref ErrorEnums enumError)
        {
            //need pdm stuff
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWECheckInNoVault;
                return false;
            }
            try
            {
                IEdmFolder5 folder;
                IEdmFile5 file = m_pVault.GetFileFromPath(sFileName, out folder);
                if (file == null || folder == null)
                {
                    enumError = ErrorEnums.eErrPDMWECheckInFileNoFind;
                    return false;
                }
                // DeleteFile reuses the check-in error codes, so callers see CheckIn values for
                // delete failures.
                folder.DeleteFile(0, file.ID, true);
                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWECheckInFileFailed;
            }
            return false;
        }
        /// <summary>
        /// Gets the lock status for a file
        /// </summary>
        /// <param name="sFileName">Filename to check lock status</param>
        /// <param name="parentWnd">AppParent window handle</param>
        /// <param name="bExists">Function will set this to true if file exists in the pdm vault</param>
        /// <param name="bIsLocked">Function will set this to true if file is locked on pdm vault</param>
		/// <param name="enumError">If error, this is set to something other than ErrorEnums.eOk</param>
        /// <returns></returns>
        public bool GetFileStatus(string sFileName, long parentWnd, 
                                  ref bool bExists, ref bool bIsLocked,
			                      ref ErrorEnums enumError)
        {
            int nInUseByUserID = 0;
            return GetFileStatus( sFileName,  parentWnd, ref bExists,  ref bIsLocked, ref nInUseByUserID, ref enumError);

        }
        /// <summary>
        /// Gets the lock status for a file
        /// </summary>
        /// <param name="sFileName">Filename to check lock status</param>
        /// <param name="parentWnd">AppParent window handle</param>
        /// <param name="bExists">Function will set this to true if file exists in the pdm vault</param>
        /// <param name="bIsLocked">Function will set this to true if file is locked on pdm vault</param>
        /// <param name="nInUseByUserID">exposed user id that is locked the file if file is locked</param>
		/// <param name="enumError">If error, this is set to something other than ErrorEnums.eOk</param>
        /// <returns></returns>
        public bool GetFileStatus(string sFileName, long parentWnd, 
                                  ref bool bExists, ref bool bIsLocked,
                                  ref int nInUseByUserID, ref ErrorEnums enumError)
        {
            bExists = false;
            bIsLocked = false;
            nInUseByUserID = 0;
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEFileStatusNoVault;
                return false;
            }

            try
            {
                IEdmFolder5 folder;
                IEdmFile5 file = m_pVault.GetFileFromPath(sFileName, out folder);
                if (file == null || folder == null)
                {
                    enumError = ErrorEnums.eErrPDMWEFileStatusFileNoFind;
                    return false;
                }
                bExists = true;
                bIsLocked = file.IsLocked;
                // The locking user's ID is reported even when the file is not locked, whatever the
                // vault returns in that case.
                nInUseByUserID = file.LockedByUserID;
                return true;
            }
            catch (Exception )
            {
                enumError = ErrorEnums.eErrPDMWEFileStatusFailed;
            }
            return false;
        }

        /// <summary>
        /// Gets a pdm folder at vault root
        /// </summary>
        /// <param name="sFolder">Absolute path of folder</param>
        /// <param name="bCreateIfNotFound">Creates the pdm folder if not found</param>
        /// <returns></returns>
        public IEdmFolder5 GetVaultFolder(string sFolder, bool bCreateIfNotFound)
        {
            if (!bCreateIfNotFound)
            {
                return GetVaultFolder(sFolder);
            }

            IEdmFolder5 folder = GetVaultFolder(sFolder);
            // Creation is only possible under the vault root; a path outside it returns null
            // without creating anything.
            if (folder == null && sFolder.StartsWith(m_sRootFolder, StringComparison.InvariantCultureIgnoreCase))
            {
                // Example: root "C:\Vault" and folder "C:\Vault\Lib\Nuts" give "\Lib\Nuts" to
                // CreateFolderPath.
                string sOnlyUnderRoot = sFolder.Substring(m_sRootFolder.Length);
                folder = m_pRootFolder.CreateFolderPath(sOnlyUnderRoot, 0);
            }

            return folder;
        }

        /// <summary>
        /// Creates a pdm folder at absolute path given
        /// </summary>
        /// <param name="sFolder">Absolute path of folder</param>
        public bool CreateFolder(string sFolder)
        {
            if (!IsValid())
            {
                return false;
            }
            return (GetVaultFolder(sFolder, true) != null);
        }
        /// <summary>
        /// Gets a pdm folder at vault root
        /// </summary>
        /// <param name="sFolder">Absolute path of the folder</param>
        /// <returns></returns>
        public IEdmFolder5 GetVaultFolder(string sFolder)
        {
            if (!IsValid())
            {
                return null;
            }
            IEdmFolder5 folder = null;
            try
            {
                // A lookup that throws is folded into a null result, so callers cannot tell
                // "missing" from "error".
                folder = m_pVault.GetFolderFromPath(sFolder);
            }
            catch (Exception)
            {
            }
            return folder;
        }

        public void GetFileRights(string sFilename, ref bool bFileHasReadRight, ref bool bFileHasLockRight, ref bool bFileHasAddRight)
        {
            IEdmFolder5 folder;
            // Unlike the other lookups this one does not check IsValid() first and has no
            // exception handling, so it needs a logged-in vault.
            IEdmFile5 file = m_pVault.GetFileFromPath(sFilename, out folder);
            if (file != null && folder != null)
            {
                bFileHasReadRight = folder.HasRightsEx(mc_nRightRead, file.ID);
                bFileHasLockRight = folder.HasRightsEx(mc_nRightLock, file.ID);
                bFileHasAddRight = folder.HasRightsEx(mc_nRightAdd, file.ID);
            }
        }

        public void SetupFolderAndFileRights(string sPathAndFilename)
        {
            // All rights are reset first, so an early return or an exception always leaves them
            // false rather than stale.
            m_bFileHasReadRight = m_bFileHasLockRight = m_bFileHasAddRight = m_bFileHasGetLatestRight = false;
            m_bFolderHasReadRight = m_bFolderHasLockRight = m_bFolderHasAddRight = m_bFolderHasGetLatestRight = false;
            sPathAndFilename = StringUtil.RemoveSequentialSlashes(sPathAndFilename);
            if (!IsValid() || string.IsNullOrEmpty(sPathAndFilename))
            {
                return;
            }

            try
            {   //due to a need to run this function in MultiCad Root saving, 
                //we can never try to use this file - Use our folder switching files in stringutil
                string sDirectory = "";
                string sFileOnly = "";
                string sSWPath = "";
                // The rights are read on the folder from sSWPath, which SplitPath derives from the
                // input path rather than the input path itself.
                StringUtil.SplitPath(sPathAndFilename, out sSWPath, out sDirectory, out sFileOnly);

                IEdmFolder5 folder = m_pVault.GetFolderFromPath(sSWPath);

                if (folder == null )
                {
                    return;
                }

                // Folder rights are asked with file ID zero, which means the folder itself rather
                // than a file in it.
                m_bFolderHasGetLatestRight = folder.HasRightsEx(mc_nRightGetLatest, 0);
                m_bFolderHasReadRight = folder.HasRightsEx(mc_nRightRead, 0);
                m_bFolderHasLockRight = folder.HasRightsEx(mc_nRightLock, 0);
                m_bFolderHasAddRight = folder.HasRightsEx(mc_nRightAdd, 0);

                //---------------
                // Should we updaet file rights
                //---------------
                IEdmFolder5 folderfile;
                IEdmFile5 pFile7 = m_pVault.GetFileFromPath(sPathAndFilename, out folderfile);
                if ( pFile7 != null && folderfile != null )
                {
                    // There is no separate per-file get-latest query; the file inherits the
                    // folder's value.
                    m_bFileHasGetLatestRight = m_bFolderHasGetLatestRight;
                    m_bFileHasReadRight = folderfile.HasRightsEx(mc_nRightRead, pFile7.ID);
                    m_bFileHasLockRight = folderfile.HasRightsEx(mc_nRightLock, pFile7.ID);
                    m_bFileHasAddRight  = folderfile.HasRightsEx(mc_nRightAdd, pFile7.ID);
                }

            }
            catch (Exception)
            { 
                
            }
        }


        #region "Routines for adding new files into vault when parent folder doesnt exist - related to MultCad if used (internally within C++ version of tool)
        public bool AddRelativeFolderAndFile(ref IEdmFolder5 pRootFolder, string sMasterPartPathAndFile, string sCopyPartRelativeVaultPath, 
                                             string sCopyPartName, ref string sCopiedPartPathAndName, ref ErrorEnums enumError)
        {
            if (!IsValid() || pRootFolder == null)
            {
                enumError = ErrorEnums.eErrPDMWEAddFolderFileNoVault;
                return false;
            }
            try
            {
                // The relative vault path is joined to the root's local path with a backslash, so
                // it should not start with one.
                string sCopyPartLocalFolderPath = pRootFolder.LocalPath + "\\" + sCopyPartRelativeVaultPath;
                IEdmFolder5 folder = null;
                try
                {
                    folder = m_pVault.GetFolderFromPath(sCopyPartLocalFolderPath);
                }
                catch (Exception)
                {
                }
                if (folder == null)
                {
                    folder = pRootFolder.CreateFolderPath(sCopyPartRelativeVaultPath, 0);
                    if (folder == null)
                    {
                        return false;
                    }
                }

                // The master file is added under the new name sCopyPartName, producing a copy in
                // the vault rather than moving the master.
                int nFileId = folder.AddFile(0, sMasterPartPathAndFile, sCopyPartName, 0);
                IEdmFile5 added_file = null;
                added_file = (IEdmFile5)m_pVault.GetObject(EdmObjectType.EdmObject_File, nFileId);
                
                sCopiedPartPathAndName = added_file.GetLocalPath(folder.ID);
                //It is checked out by this code and we didnt set a checkstatus non-local path, so it stays checked out at the SolidWorks level afterwards, so undo it
                if (added_file.IsLocked)
                { //need to check it in
                    string sCommit = "Toolbox initial copy standard check in";
                    added_file.UnlockFile(0, sCommit, 4, null);
                }
                // Success requires a non-empty local path for the added file.
                return (sCopiedPartPathAndName.Length > 0);
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool AddFileListFromVault(ref SortedList pdmList, ref ErrorEnums enumError)
        {
            // An empty list is a success even when the vault is not valid, because the validity
            // check comes after the count test.
            int nFilesToAdd = pdmList.Count;
            if (nFilesToAdd <= 0)
            {
                return true;
            }
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEAddFileListNoVault;
                return false;
            }
            try
            {

                EdmLib.IEdmBatchListing batchListing = (EdmLib.IEdmBatchListing)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchList);
                DateTime sDateTime = new DateTime();

                for (int nIndex = 0; nIndex < nFilesToAdd; nIndex++) //just following convention of other functions - this used to be puting fileList into pdm in a batch - have to map back up to filepath name as key.
                {
                    // The list index is passed as the item parameter so each listed file can be
                    // matched back to its SortedList entry, whose value is the destination path.
                    batchListing.AddFile(((string)(pdmList.GetKey(nIndex))), sDateTime, nIndex, 0);
                }

                // List all the folders in this folder
                EdmLib.EdmListCol[] cols = new EdmLib.EdmListCol[1];
                // The listing must be created before GetFiles, which replaces the one-element
                // array with the real results.
                batchListing.CreateList("", ref cols);

                // Print the list our of the files components
                EdmLib.EdmListFile[] files = new EdmLib.EdmListFile[1];
                batchListing.GetFiles(ref files);
                Array filelist = files;


                //-------------------
                // Now we want to add a file
                //-------------------
                IEdmBatchAdd pBatchAdd = (EdmLib.IEdmBatchAdd)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchAdd);
                if (pBatchAdd == null)
                {
                    enumError = ErrorEnums.eErrPDMWEAddFileListNoBatch;
                    return false;
                }
                string sFilename = "";
                string sDirectory = "";
                string sSWPath = "";
                int nNumFiles = filelist.Length;
                EdmLib.EdmListFile it = new EdmLib.EdmListFile();
                //-------------------
                for (int i = 0; i < nNumFiles; i++)
                {
                    it = (EdmListFile)filelist.GetValue(i);
                    // it.mlParam is the index given when the file was listed, so the value at that
                    // index supplies the destination for this vault file.
                    StringUtil.SplitPath((string)pdmList.GetByIndex(it.mlParam), out sSWPath, out sDirectory, out sFilename);
                    pBatchAdd.AddFileFromVaultToPath(it.mlFileID, it.mlFolderID, sSWPath, 0, sDirectory + sFilename, 0);
                }

                EdmLib.EdmFileInfo[] createdArray = new EdmLib.EdmFileInfo[1];
                // CommitAdd replaces createdArray with the files actually created; only those are
                // checked in below.
                pBatchAdd.CommitAdd(0, ref createdArray, 0, null);
                Array newfilelist = createdArray;
                
                //-------------------
                IEdmBatchUnlock pUnlockBatch = (EdmLib.IEdmBatchUnlock)(m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchUnlock));
                if (pUnlockBatch == null)
                {
                    enumError = ErrorEnums.eErrPDMWEAddFileListNoBatch;
                    return false;
                }
                int nNewFilesToAdd = newfilelist.Length;
                EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[nNewFilesToAdd];
                EdmLib.EdmFileInfo fitmp = new EdmLib.EdmFileInfo();
                //-------------------
                for (int i = 0; i < nNewFilesToAdd; i++)
                {
                    fitmp = (EdmLib.EdmFileInfo)newfilelist.GetValue(i);
                    selectionArray[i].mlDocID = fitmp.mlFileID;
                    selectionArray[i].mlProjID = fitmp.mlFolderID;
                }

                //-------------------
                // Now we add the file only selection to the batch unlock object (recursive folders added too)
                //-------------------
                pUnlockBatch.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);
                // Both add-list methods check in the newly created files right away with the same
                // fixed option flags.
                pUnlockBatch.CreateTree(0, 0x181, null);
                pUnlockBatch.UnlockFiles(0, null);

               
                //-------------------
                //----------------------
                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWEAddFileListFailed;
            }
            return false;
        }
        public bool AddFileListFromPath(ref SortedList pdmList, ref ErrorEnums enumError)
        {
            int nFilesToAdd = pdmList.Count;
            if (nFilesToAdd <= 0)
            {
                return true;
            }
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEAddFileListNoVault;
                return false;
            }
            try
            {

                //-------------------
                // Now we want to add a file - same from vault as #2 without strip of name
                // when we are NOT adding from the vault, we have a real file name on disk to replace the reversed mapped file
                //-------------------
                IEdmBatchAdd pBatchAdd = (EdmLib.IEdmBatchAdd)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchAdd);
                if (pBatchAdd == null)
                {
                    enumError = ErrorEnums.eErrPDMWEAddFileListNoBatch;
                    return false;
                }
                string sFilename = "";
                string sDirectory = "";
                string sSWPath = "";
                for (int i = 0; i < nFilesToAdd; i++)
                {
                    StringUtil.SplitPath((string)pdmList.GetByIndex(i), out sSWPath, out sDirectory, out sFilename);
                    // Here the key is a real file on disk and the value is the destination path
                    // inside the vault.
                    pBatchAdd.AddFileFromPathToPath((string)(pdmList.GetKey(i)), sSWPath, 0, sDirectory + sFilename, 0);
                }

                EdmLib.EdmFileInfo[] createdArray = new EdmLib.EdmFileInfo[1];
                pBatchAdd.CommitAdd(0, ref createdArray, 0, null);
                Array newfilelist = createdArray;

                //-------------------
                IEdmBatchUnlock pUnlockBatch = (EdmLib.IEdmBatchUnlock)(m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchUnlock));
                if (pUnlockBatch == null)
                {
                    enumError = ErrorEnums.eErrPDMWEAddFileListNoBatch;
                    return false;
                }
                int nNewFilesToAdd = newfilelist.Length;
                EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[nNewFilesToAdd];
                EdmLib.EdmFileInfo fitmp = new EdmLib.EdmFileInfo();
                //-------------------
                for (int i = 0; i < nNewFilesToAdd; i++)
                {
                    fitmp = (EdmLib.EdmFileInfo)newfilelist.GetValue(i);
                    selectionArray[i].mlDocID = fitmp.mlFileID;
                    selectionArray[i].mlProjID = fitmp.mlFolderID;
                }

                //-------------------
                // Now we add the file only selection to the batch unlock object (recursive folders added too)
                //-------------------
                pUnlockBatch.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);
                pUnlockBatch.CreateTree( 0, 0x181, null);
                pUnlockBatch.UnlockFiles(0, null);
                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWEAddFileListFailed;
            }
            return false;
        }
        /// <summary>
        /// Gets latest files in list
        /// If you are using this function with the bool attribute, your refresh logic from GetLatestFile(string sFileName, ref bool bGotNewFile, ref ErrorEnums enumError)
        /// should match this function since this does NOT just return true/false but acutally does check the latest which could have checked out files
        /// </summary>
        /// <param name="fileList">The list of files </param>
        /// <param name="parentWnd">   - help window we should host the getlatest dialog in</param>
        /// <param name="nGetOptions">   - fine grain control, Options/Flags in next table below.  integer bit flags</param>
        /// <param name="enumError">update error enum for misc getlatest file failures</param>
        /// <returns>true/false</returns>
        public bool GetLatestFileList(ref List<string> fileList, long parentWnd, long nGetOptions, ref ErrorEnums enumError)
        {
            int nFilesToAdd = fileList.Count;
            if (nFilesToAdd <= 0)
            {
                return true;
            }
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEGetLatestFileNoVault;
                return false;
            }
            try
            {

                EdmLib.IEdmBatchListing batchListing = (EdmLib.IEdmBatchListing)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchList);
                DateTime sDateTime = new DateTime();

                for (int nIndex = 0; nIndex < nFilesToAdd; nIndex++) //just following convention of other functions - this used to be puting fileList into pdm in a batch - have to map back up to filepath name as key.
                {                   
                    batchListing.AddFile(fileList[nIndex], sDateTime, nIndex, 0);
                }

                // List all the folders in this folder
                EdmLib.EdmListCol[] cols = new EdmLib.EdmListCol[1];
                batchListing.CreateList("", ref cols);

                // Print the list our of the files components
                EdmLib.EdmListFile[] files = new EdmLib.EdmListFile[1];
                batchListing.GetFiles(ref files);
                Array filelist = files;

                //-------------------
                EdmLib.IEdmBatchGet pBatchGet = (EdmLib.IEdmBatchGet)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchGet);
                if (pBatchGet == null)
                {
                    enumError = ErrorEnums.eErrPDMWEAddFileListNoBatch;
                    return false;
                }
                int nNumFiles = filelist.Length;
                EdmLib.EdmListFile it = new EdmLib.EdmListFile();
                //-------------------
                EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[nNumFiles];
                for (int i = 0; i < nNumFiles; i++)
                {
                    it = (EdmLib.EdmListFile)filelist.GetValue(i);
                    selectionArray[i].mlDocID = it.mlFileID;
                    selectionArray[i].mlProjID = it.mlFolderID;
                }

                //-------------------
                // Now we add the file only selection to the batch unlock object (recursive folders added too)
                //-------------------
                pBatchGet.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);
                // Files not found in the vault are not returned by the listing, so they drop out
                // of the selection silently.
                pBatchGet.CreateTree(0, (int)nGetOptions);
                pBatchGet.GetFiles(0, null);


                //-------------------
                //----------------------
                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWEAddFileListFailed;
            }
            return false;
        }

        public bool CheckOutFileList(ref List<string> fileList, ref ErrorEnums enumError)
        {
            int nFilesToAdd = fileList.Count;
            if (nFilesToAdd <= 0)
            {
                return true;
            }
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEGetLatestFileNoVault;
                return false;
            }
            try
            {

                EdmLib.IEdmBatchListing batchListing = (EdmLib.IEdmBatchListing)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchList);
                DateTime sDateTime = new DateTime();

                for (int nIndex = 0; nIndex < nFilesToAdd; nIndex++) //just following convention of other functions - this used to be puting fileList into pdm in a batch - have to map back up to filepath name as key.
                {
                    batchListing.AddFile(fileList[nIndex], sDateTime, nIndex, 0);
                }

                // List all the folders in this folder
                EdmLib.EdmListCol[] cols = new EdmLib.EdmListCol[1];
                batchListing.CreateList("", ref cols);

                // Print the list our of the files components
                EdmLib.EdmListFile[] files = new EdmLib.EdmListFile[1];
                batchListing.GetFiles(ref files);
                Array filelist = files;

                //-------------------
                EdmLib.IEdmBatchGet pBatchGet = (EdmLib.IEdmBatchGet)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchGet);
                if (pBatchGet == null)
                {
                    enumError = ErrorEnums.eErrPDMWEAddFileListNoBatch;
                    return false;
                }
                int nNumFiles = filelist.Length;
                EdmLib.EdmListFile it = new EdmLib.EdmListFile();
                //-------------------
                EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[nNumFiles];
                for (int i = 0; i < nNumFiles; i++)
                {
                    it = (EdmLib.EdmListFile)filelist.GetValue(i);
                    selectionArray[i].mlDocID = it.mlFileID;
                    selectionArray[i].mlProjID = it.mlFolderID;
                }

                //-------------------
                // Now we add the file only selection to the batch unlock object (recursive folders added too)
                //-------------------
                pBatchGet.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);

                // For check out use the following options!
                pBatchGet.CreateTree(0, mc_nGetLockFlag);
                // Perform the checkout
                pBatchGet.GetFiles(0, null);

                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWEAddFileListFailed;
            }
            return false;
        }

        public bool CheckInFileList(ref List<string> fileList, ref ErrorEnums enumError, BackgroundWorker workerThread)
        {
            int nFilesToAdd = fileList.Count;
            if (nFilesToAdd <= 0)
            {
                return true;
            }
            if (!IsValid())
            {
                enumError = ErrorEnums.eErrPDMWEAddFileListNoVault;
                return false;
            }
            try
            {
                //--------------
                // Obtain a selection from a file list
                //--------------

                EdmLib.IEdmBatchListing batchListing = (EdmLib.IEdmBatchListing)m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchList);
                DateTime sDateTime = new DateTime();

                for (int nIndex = 0; nIndex < nFilesToAdd; nIndex++) //just following convention of other functions - this used to be puting fileList into pdm in a batch - have to map back up to filepath name as key.
                {
                    batchListing.AddFile(fileList[nIndex], sDateTime, nIndex, 0);
                }

                // List all the folders in this folder
                EdmLib.EdmListCol[] cols = new EdmLib.EdmListCol[1];
                batchListing.CreateList("", ref cols);

                // Print the list our of the files components
                EdmLib.EdmListFile[] files = new EdmLib.EdmListFile[1];
                batchListing.GetFiles(ref files);
                Array filelist = files;

                //-------------------
                IEdmBatchUnlock pUnlockBatch = (EdmLib.IEdmBatchUnlock)(m_pVault.CreateUtility(EdmLib.EdmUtility.EdmUtil_BatchUnlock));
                if (pUnlockBatch == null)
                {
                    enumError = ErrorEnums.eErrPDMWEAddFileListNoBatch;
                    return false;
                }
                int nNumFiles = filelist.Length;
                EdmLib.EdmSelItem[] selectionArray = new EdmLib.EdmSelItem[nNumFiles];
                EdmLib.EdmListFile it = new EdmLib.EdmListFile();
                //-------------------
                for (int i = 0; i < nNumFiles; i++)
                {
                    it = (EdmLib.EdmListFile)filelist.GetValue(i);
                    selectionArray[i].mlDocID = it.mlFileID;
                    selectionArray[i].mlProjID = it.mlFolderID;
                }

                //-------------------
                // Now we add the file only selection to the batch unlock object (recursive folders added too)
                //-------------------
                pUnlockBatch.AddSelection((EdmLib.EdmVault5)m_pVault, ref selectionArray);


                //-------------------
                //Now create a tree that lists what has to be fetched
                //-------------------
                long lExcludeParentWindow = 0;

                //-------------------
                // Now we create a tree that lists the files to be checked in 
                //-------------------
                EdmUnlockCallback checkin = null;
                if (workerThread != null)
                {
                    checkin = new EdmUnlockCallback(workerThread);
                }
                // The option 1 here matches the single-file check-in path so both behave alike.
                pUnlockBatch.CreateTree((int)lExcludeParentWindow, 1, checkin);

                //-------------------
                // Now unlock the files
                //-------------------
                pUnlockBatch.UnlockFiles((int)lExcludeParentWindow, checkin);

                return true;
            }
            catch (Exception)
            {
                enumError = ErrorEnums.eErrPDMWEAddFileListFailed;
            }
            return false;
        }
        #endregion
        #endregion

        #region "Class accessors"
        /// <summary>
        /// this is the last error with description as to why the object isn't valid
        /// </summary>
        public ErrorEnums EnumInValidError
        {
            get { return m_enumInvalidError; }
            set { m_enumInvalidError = value; }
        }

        public bool FileHasReadRight
        {
            get
            {
                return m_bFileHasReadRight;
            }
        }
        public bool FileHasLockRight
        {
            get
            {
                return m_bFileHasLockRight;
            }
        }
        public bool FileHasAddRight
        {
            get
            {
                return m_bFileHasAddRight;
            }
        }
        public bool FileHasGetLatestRight
        {
            get
            {
                return m_bFileHasGetLatestRight;
            }
        }

        public bool FolderHasReadRight
        {
            get
            {
                return m_bFolderHasReadRight;
            }
        }
        public bool FolderHasLockRight
        {
            get
            {
                return m_bFolderHasLockRight;
            }
        }
        public bool FolderHasAddRight
        {
            get
            {
                return m_bFolderHasAddRight;
            }
        }
        public bool FolderHasGetLatestRight
        {
            get
            {
                return m_bFolderHasGetLatestRight;
            }
        }
        
        /// <summary>
        /// Vault object
        /// </summary>
        public IEdmVault7 Vault
        {
            get { return m_pVault; }
            // Setting the vault directly skips login and root folder setup; IsValid() still
            // depends on the other fields.
            set { m_pVault = value; }
        }

        /// <summary>
        /// Filepath
        /// </summary>
        public string FilePath
        {
            get { return m_sFilePath; }
            set { m_sFilePath = value; }
        }

        /// <summary>
        /// Some paths from MultiCad dabtabase are bad as they are designed for C++, so clean then up for pdmwe
        /// </summary>
        /// <param name="sInPath"></param>
        /// <returns></returns>
        public static string CleanUpPathForPDMWE(string sInPath)
        {
            // Forward slashes become backslashes before repeated slashes are collapsed, so mixed
            // forms such as "a//b\\c" end up with single backslashes.
            return StringUtil.RemoveSequentialSlashes(sInPath.Replace('/', '\\'));
        }

        /// <summary>
        /// A brief description of the error why IsValid()=false
        /// </summary>
        public string ErrorString
        {
            get { return m_sError; }
            set { m_sError = value; }
        }

        /// <summary>
        /// User ID that is logged in
        /// </summary>
        public int UserID
        {
            get
            {
                return m_nUserID;
            }
        }

        /// <summary>
        /// Get root folder
        /// </summary>
        public IEdmFolder5 RootFolder
        {
            get { return m_pRootFolder; }
        }
        #endregion

    }
}
//=================================
// End of file
//=================================

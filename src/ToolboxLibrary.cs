/*
 * Keeps a toolbox part library as a tree of directories and files under one RootToolboxDirectory,
 * saved beside the parts as a binary-serialized index file, and exposes it to API callers.
 * Initialize or InitializeWIthOutCheck must run first. Each loads the index and attaches a
 * document manager, Initialize can also rebuild the index by scanning the folder, and each adds
 * the root to Children. Lookups such as GetToolboxItemByPath and LoadByFileName then walk that
 * tree, and edits change it in memory until Save writes changed files and rewrites the index. When
 * the shared PDMUtils is present and valid, index reads fetch the latest copy from the vault and
 * writes check the index out and back in. The hole wizard calls work on a separately opened
 * database and item tree, and the Excel import and export calls drive a hidden Excel instance
 * through COM interop.
 */
using Microsoft.Win32;
using Microsoft.Office.Interop.Excel;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swdocumentmgr;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.Security.AccessControl;
using System.ComponentModel;
using sldtoolboxdata;
using System.Data;
using System.Security.Principal;
using System.Text.RegularExpressions;
using sldtoolboxconfigureaddin;

namespace sldtoolboxdata
{
    /// <summary>
    /// ClassInterfaceType.None generates no class interface, so COM clients reach this object only
    /// through the interfaces it implements, such as IToolboxLibrary. The Guid attribute fixes its
    /// CLSID.
    /// </summary>
    [Guid("1C7F8609-EB86-4a6b-8338-B9E2D80C14EE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToolboxLibrary : ToolboxItemBase, IToolboxLibrary
    {
        #region Private Fields

        /// <summary>
        /// Accumulator for IsStandardPropChanged. It becomes true once any description, part-number
        /// or comment expression flag is found, and only Save and IfStandardPropChanged clear it,
        /// so repeated IsStandardPropChanged calls keep reporting true until one of those runs.
        /// </summary>
        bool m_IsStandardPropChanged = false;
        /// <summary>
        /// True while the index is checked out through PDMUtils. EpdmCheckOutIndexFile sets it and
        /// returns early when it is already set; iSaveIndex and EpdmUndoCheckOutIndexFile clear it
        /// after checking the index back in.
        /// </summary>
        private bool iCheckedOutIndexFile = false;
        /// <summary>
        /// Static, so every ToolboxLibrary instance shares one vault helper. The first Initialize
        /// that finds it null creates it from its own part folder, and later instances reuse that
        /// one. When it is null or not IsValid, the vault calls below are skipped.
        /// </summary>
        private static PDMWEToolBoxUtils iPDMUtils = null; //no pdm file if standalone version
        /// <summary>
        /// Snapshot of the index file taken after each load or write. iLoadIndex compares its
        /// LastWriteTime with the file on disk to skip reloading an unchanged index,
        /// iNeedsValidation measures the index age from it, and GetIndexFileCreationTime reports
        /// it.
        /// </summary>
        private FileInfo iFileInfoIndex = null;
        /// <summary>
        /// Full path of ToolboxFiles.index inside the part folder, set at the start of Initialize.
        /// Every index read, write, check-out and timestamp call uses it, so those calls need
        /// Initialize to have run first.
        /// </summary>
        private string iIndexFile = null;
        /// <summary>
        /// Set once Initialize finds the part folder on disk, before the index is loaded.
        /// iIsLibraryValid also requires iToolboxDirectory, so lookups return null until both hold.
        /// </summary>
        private bool iValid = false;
        /// <summary>
        /// Root of the in-memory tree, either deserialized from the index or built by scanning the
        /// part folder. It is the object iSaveIndex serializes and the starting point of the
        /// lookups and edits below.
        /// </summary>
        private RootToolboxDirectory iToolboxDirectory = null;
        /// <summary>
        /// Backing field of the static DocManagerApp accessor, created on first read and shared by
        /// all instances; it is separate from pGLOBALDocManagerApp.
        /// </summary>
        private static ISwDMApplication iDocManagerApp = null;
        /// <summary>
        /// When true, Initialize fetches the latest copy of the whole part folder from the vault
        /// before rebuilding a missing or rejected index. Set it through EpdmGetLatestOnInitialize
        /// before calling Initialize.
        /// </summary>
        private bool iEpdmGetLatestOnInitialize = false;
        [NonSerialized()]
        private ISwDMApplication pGLOBALDocManagerApp = null;
        /// <summary>
        /// Hole wizard database, opened once by OpenDatabase and reused; null before that and after
        /// a failed open.
        /// </summary>
        private DbDatabase _the_database = null;
        /// <summary>
        /// Hole wizard item tree, built from _the_database on the first successful LoadHoleWizard
        /// and kept for later calls.
        /// </summary>
        private HwTopNode _Hw_tree = null;
        /// <summary>
        /// Translation resources for the Excel import and export, created by getTooboxResources on
        /// first use. The Excel helpers read this field without creating it.
        /// </summary>
        [NonSerialized()]
        private toolboxResouceManager toolboxResource = null;
        #endregion
        /// <summary>
        /// Opens the library at sPartFolder. The steps run in order: set the index path, create the
        /// shared PDMUtils if none exists, reject a missing folder, then try iLoadIndex. If loading
        /// fails, the tree is rebuilt from disk, after an optional vault fetch of the folder, and
        /// handed to SaveIndex, which writes only when the new tree is dirty or no index file
        /// exists. If loading succeeds, the loaded tree is pointed at sPartFolder. Either way a
        /// document manager is attached, the root is added to Children and its change event is
        /// forwarded. Error returns come before Children is touched.
        /// </summary>
        public ErrorEnums Initialize(string sPartFolder)
        {
            ErrorEnums retcode = ErrorEnums.eOk;

            // Index file name
            iIndexFile = StringUtil.RemoveSequentialSlashes(sPartFolder + "\\ToolboxFiles.index");
            
            // Do we need to intialize PDMWE?
            if (PDMUtils == null)
            {
                // Whether PDM is in use is decided later from PDMUtils being non-null and IsValid,
                // not from retcode.
                PDMUtils = PDMWEInit.InitToPDMWE(sPartFolder, ref retcode);
            }

            // Get the part folder
            if (!Directory.Exists(sPartFolder))
            {
                return ErrorEnums.eInvalidFolder;
            }

            // Set before the index load, so from here on iIsLibraryValid depends only on whether a
            // tree exists.
            iValid = true;

            // Do we need to index?
            if (!iLoadIndex(sPartFolder))
            {
                Stopwatch clockReindex = new Stopwatch();
                clockReindex.Start();

                // Get root if needed
                if (PDMUtils != null && PDMUtils.IsValid())
                {
                    ErrorEnums epdmerr = ErrorEnums.eOk;
                    // The whole folder is fetched only when EpdmGetLatestOnInitialize was set
                    // before this call. A failed fetch aborts initialization before any index is
                    // built.
                    if (iEpdmGetLatestOnInitialize)
                    {
                        if (!PDMUtils.GetLatestFolder(sPartFolder, 0, 0, ref epdmerr))
                        {
                            return ErrorEnums.eErrPDMWEFailedGetRootFolder;
                        }
                    }
                }
                
                // Create a global DocMgr since it is pretty heavyweight
                if (pGLOBALDocManagerApp == null)
                {
                    // The manager is created here only when none was supplied through
                    // setDocManager or an earlier call. If it cannot be created, the method
                    // returns before the tree is scanned.
                    try
                    {
                        pGLOBALDocManagerApp = new SwDMClassFactoryClass().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
                    }
                    catch (Exception)  //can't use TbUtils, because iDocManagerApp is in TbItemDialogs.
                    {
                        return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
                    }
                }

                // Create the index
                iToolboxDirectory = new RootToolboxDirectory(sPartFolder, true, pGLOBALDocManagerApp);

                // iToolboxDirectory now holds the freshly scanned tree, replacing any tree that
                // iLoadIndex deserialized but rejected. SaveIndex then persists it only under the
                // conditions SaveIndex checks.
                clockReindex.Stop();

                // Save
                SaveIndex();
            }
            else
            {
                // Set the part folder
                iToolboxDirectory.RootFolderName = sPartFolder;
                // The loaded tree has been given sPartFolder as its root folder name. A manager
                // already set is reused; otherwise one is created, as on the rebuild path.
                if (pGLOBALDocManagerApp == null)
                {
                    try
                    {
                        pGLOBALDocManagerApp = new SwDMClassFactoryClass().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
                    }
                    catch (Exception)  //can't use TbUtils, because iDocManagerApp is in TbItemDialogs.
                    {
                        return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
                    }

                }
                // The deserialized tree receives the manager here, while on the rebuild path it is
                // passed through the RootToolboxDirectory constructor.
                iToolboxDirectory.setDocMangerApp(pGLOBALDocManagerApp);
            }

            // Add as a child
            Children.Add(iToolboxDirectory);

            // Delegate event
            if (OnLibraryDataChanged != null)
            {
                // The new handler wraps the delegate instance OnLibraryDataChanged holds at this
                // moment. Handlers added to OnLibraryDataChanged after Initialize are therefore
                // not reached from the tree, so subscribe before initializing.
                iToolboxDirectory.OnToolboxItemDataChanged += new ToolboxItemBase.ToolboxItemChangedHandler(OnLibraryDataChanged.Invoke);
            }
            return ErrorEnums.eOk; ;
        }

        //  This will initialize the library with the current index or if there is no index it will create one.
        //  this was added to set up to bypass the validation check during getAllPartsData
        //  but if there is no index it cant create one without validating there is no 
        //  more parts in the WG folder.
        public ErrorEnums InitializeWIthOutCheck(string sPartFolder)
        {
            // Sets up the library like Initialize, but with no vault fetch and no rebuild: a
            // missing or rejected index returns eInvalidFolder. It still runs Validate through
            // iLoadIndexWithOutCheck. It never creates a document manager, so the tree receives
            // whatever setDocManager or createDocManager set beforehand, or null.
            ErrorEnums retcode = ErrorEnums.eOk;

            // Index file name
            iIndexFile = StringUtil.RemoveSequentialSlashes(sPartFolder + "\\ToolboxFiles.index");

            // Do we need to intialize PDMWE?
            if (PDMUtils == null)
            {
                PDMUtils = PDMWEInit.InitToPDMWE(sPartFolder, ref retcode);
            }

            // Get the part folder
            if (!Directory.Exists(sPartFolder))
            {
                return ErrorEnums.eInvalidFolder;
            }

            iValid = true;

            // eInvalidFolder is also returned when the folder exists but the index is missing,
            // unreadable or fails Validate.
            if (!iLoadIndexWithOutCheck(sPartFolder))
            {
                return ErrorEnums.eInvalidFolder;
            }
            else
            {
                // Set the part folder
                iToolboxDirectory.RootFolderName = sPartFolder;
                iToolboxDirectory.setDocMangerApp(pGLOBALDocManagerApp);
            }

            // Add as a child
            Children.Add(iToolboxDirectory);

            // Delegate event
            if (OnLibraryDataChanged != null)
            {
                iToolboxDirectory.OnToolboxItemDataChanged += new ToolboxItemBase.ToolboxItemChangedHandler(OnLibraryDataChanged.Invoke);
            }
            return ErrorEnums.eOk; ;
        }
        /// <summary>
        /// Runs the full iLoadIndex, so besides answering it may fetch the index from the vault and
        /// replace iToolboxDirectory with a freshly deserialized tree. True means an index exists
        /// and passed Validate, or an unchanged one is already loaded. Needs iIndexFile from
        /// Initialize.
        /// </summary>
        public bool CheckIndexFile(string sPartFolder)
        {
            if (!iLoadIndex(sPartFolder))
            {
                return false;
            }

            return true;
        }
        #region Private Methods

        /// <summary>
        /// Returns true when iToolboxDirectory holds a usable tree from the index. With a valid
        /// PDMUtils it first requests the latest index, and only when a newer copy came down does
        /// it request the part folder too. A missing file gives false. An already-loaded tree is
        /// kept without reading when the file's LastWriteTime equals the snapshot. Otherwise the
        /// file is deserialized, the snapshot renewed and Validate decides. Any exception, such as
        /// an unreadable index, yields false, which makes Initialize rebuild.
        /// </summary>
        private bool iLoadIndex(string sPartFolder)
        {
            // Create the formatter
            IFormatter f = new BinaryFormatter();

            // Get the index from WG if needed
            if (PDMUtils != null && PDMUtils.IsValid())
            {
                ErrorEnums err = ErrorEnums.eOk;
                bool bDidGetLatest = false;
                // bDidGetLatest reports whether a newer index actually came down, so the whole
                // folder is requested only in that case and the usual case costs a single file
                // request.
                if (PDMUtils.GetLatestFile(iIndexFile, ref bDidGetLatest, ref err))
                {
                    if (bDidGetLatest)
                    {
                        PDMUtils.GetLatestFolder(sPartFolder, 0, 0, ref err);
                    }
                }
            }

            // Does the index file exist?
            if (!File.Exists(iIndexFile))
            {
                return false;
            }
            // Has it been loaded already? If so, has it changed?
            if (iToolboxDirectory != null && iFileInfoIndex != null)
            {
                // Has it changed?
                FileInfo fiIndex = new FileInfo(iIndexFile);
                // An exact timestamp match is required. iSaveIndex renews the snapshot right after
                // writing, so the library's own saves do not cause a reload here, while any other
                // change to the write time does.
                if (fiIndex.LastWriteTime.CompareTo(iFileInfoIndex.LastWriteTime) == 0)
                {
                    return true;
                }
            }

            // Deserialize
            try
            {
                // FileShare.Read lets other readers open the index at the same time but keeps
                // writers out while it is being read.
                using(Stream stream = new FileStream(iIndexFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                     // If the stream holds another type the cast throws, and the catch below turns
                     // that into false.
                     iToolboxDirectory = (RootToolboxDirectory)f.Deserialize(stream);
                     stream.Close();
                }
                

                // Get new info
                iFileInfoIndex = new FileInfo(iIndexFile);

                // Validate the library
                if (!Validate())
                {
                    // Validate must run after the snapshot is taken, because iNeedsValidation
                    // reads iFileInfoIndex. A rejected index leaves the deserialized tree in
                    // iToolboxDirectory while this method reports false.
                    return false;
                }
                return iToolboxDirectory != null;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Reports the root directory's FullPath, or false with an empty string before any tree
        /// exists.
        /// </summary>
        public Boolean GetToolboxDirectoryPath(out string sOrgToolboxDirectory)
        {
            sOrgToolboxDirectory = string.Empty;
            if (iToolboxDirectory != null)
            {
                sOrgToolboxDirectory = iToolboxDirectory.FullPath;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Expresses the snapshot's last write time, taken as local time, as whole milliseconds
        /// since the Unix epoch in a decimal string. Example: a write time exactly one day after
        /// the epoch yields "86400000". CheckCreationTime builds the same string, so a value stored
        /// from here can later show whether the index was rewritten.
        /// </summary>
        public Boolean GetIndexFileCreationTime(out string indexFileCreationTime)
        {
            indexFileCreationTime = string.Empty;
            if (iFileInfoIndex != null)
            {
                long miliseconds = (long)(iFileInfoIndex.LastWriteTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
                indexFileCreationTime = Convert.ToString((long)(miliseconds));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates and initializes the resource manager on the first call only, while
        /// getResourceString runs on every call. It returns true in every case. The hole wizard
        /// import and export call it before toolboxResource is used.
        /// </summary>
        public Boolean getTooboxResources()
        {
            if (toolboxResource == null)
            {
                toolboxResource = new toolboxResouceManager();
                toolboxResource.InitResource();
            }
            toolboxResource.getResourceString();
            return true;
        }

        /// <summary>
        /// Compares the current write time of the index on disk, not the snapshot, with a string
        /// produced by GetIndexFileCreationTime. Equal strings mean the file has not been rewritten
        /// since that string was taken. Needs iIndexFile from Initialize.
        /// </summary>
        public Boolean CheckCreationTime(string inputtimestring)
        {
            FileInfo fiIndex = new FileInfo(iIndexFile);
            if (fiIndex != null)
            {
                if (Convert.ToString((long)(fiIndex.LastWriteTime - new DateTime(1970, 1, 1)).TotalMilliseconds).Equals(inputtimestring))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The loading half of iLoadIndex without the vault fetch: the same existence check,
        /// timestamp shortcut, deserialization and Validate, and the same false on any exception.
        /// </summary>
        private bool iLoadIndexWithOutCheck(string sPartFolder)
        {
            // Does the index file exist?
            if (!File.Exists(iIndexFile))
            {
                return false;
            }
            // Has it been loaded already? If so, has it changed?
            if (iToolboxDirectory != null && iFileInfoIndex != null)
            {
                // Has it changed?
                FileInfo fiIndex = new FileInfo(iIndexFile);
                if (fiIndex.LastWriteTime.CompareTo(iFileInfoIndex.LastWriteTime) == 0)
                {
                    return true;
                }
            }
            // Create the formatter
            IFormatter f = new BinaryFormatter();

            // Deserialize
            try
            {
                using(Stream stream = new FileStream(iIndexFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    iToolboxDirectory = (RootToolboxDirectory)f.Deserialize(stream);
                    stream.Close();
                }
                
                // Get new info
                iFileInfoIndex = new FileInfo(iIndexFile);

                // Validate the library
                if (!Validate())
                {
                    return false;
                }
                return iToolboxDirectory != null;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Depth-first check that every ToolboxFile below tib exists on disk, stopping at the first
        /// missing one. Children that are neither a directory nor a file are passed over. Example:
        /// a folder holding a.sldprt and a subfolder whose b.sldprt is missing returns false from
        /// the subfolder, which also ends the outer loop.
        /// </summary>
        private bool iValidate(ToolboxItemBase tib)
        {
            foreach (ToolboxItemBase tibChild in tib.Children)
            {
                // Is it a directory or a file? If directory, recurse into it
                if (tibChild is ToolboxDirectory)
                {
                    if (!iValidate(tibChild))
                        return false;
                }
                // Verify this file exists on disk
                else
                {
                    if (tibChild is ToolboxFile && !File.Exists((tibChild as ToolboxFile).Filename))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects, recursively, the full paths of all *.sldprt files under sFolder in lower case,
        /// subfolders first and then the folder's own files. Names beginning with "~" are left out.
        /// Validate hands the list to ValidateFileList. DirectoryInfo throws when sFolder does not
        /// exist.
        /// </summary>
        private void iGetDiskFiles(string sFolder, ref List<string> listFiles)
        {
            
            DirectoryInfo di = new DirectoryInfo(sFolder);
            FileInfo[] afiSld = di.GetFiles("*.sldprt");
            DirectoryInfo[] adi = di.GetDirectories();


            if (adi != null)
            {
                foreach (DirectoryInfo dithis in adi)
                {
                    iGetDiskFiles(dithis.FullName, ref listFiles);
                }

            }
            if (afiSld != null)
            {
                foreach (FileInfo fisThis in afiSld)
                {
                    if (!fisThis.Name.StartsWith("~"))
                    {
                        listFiles.Add(fisThis.FullName.ToLower());
                    }
                }
            }
        }
        /// <summary>
        /// Decides whether Validate does the disk scan. With any non-null PDMUtils it never does.
        /// Otherwise the index must be more than five minutes old, and then the scan runs when no
        /// IndexValidation value is stored, or when the stored time, parsed with the invariant
        /// culture, is more than five minutes ago. Example: index written 10 minutes ago and last
        /// validation 3 minutes ago gives no scan; 10 and 7 minutes gives a scan. It reads
        /// iFileInfoIndex, so the snapshot must already be set.
        /// </summary>
        private bool iNeedsValidation()
        {
            // If we're pdm, don't do it. We'll get in trouble
            // with client machines about being able to unlock the index
            bool bValidate = false;
            if (PDMUtils != null)
            {
                return false;
            }

            // Validate files not present
            TimeSpan ts = DateTime.Now.Subtract(iFileInfoIndex.LastWriteTime);
            if (ts.TotalMinutes > 5.0)
            {   // Don't validate more than once every 5 minutes
                // Get last validation time from registry
                TbReg reg = new TbReg("Solidworks Toolbox Browser");
                string sValidationDate = string.Empty;

                // New index?
                if (reg.GetStringValue("IndexValidation", ref sValidationDate))
                {
                    // Convert the date
                    DateTime dtValidation;
                    if (DateTime.TryParse(sValidationDate, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtValidation))
                    {
                        // 5 minutes from now?
                        ts = DateTime.Now.Subtract(dtValidation);
                        if (ts.TotalMinutes > 5.0)
                        {
                            bValidate = true;
                        }
                    }
                }
                else
                {
                    bValidate = true;
                }
            }
            return bValidate;
        }

        #endregion

        #region IToolboxLibrary Members

        /// <summary>
        /// Returns true without scanning when iNeedsValidation says no. Otherwise it lists the part
        /// files actually on disk under the root and lets the tree's ValidateFileList judge the
        /// index against them. On success the current time is stored as IndexValidation, so the
        /// next scan waits at least five minutes; a failed check leaves the stored time unchanged.
        /// </summary>
        public bool Validate()
        {
            bool bValidated = true;
            Stopwatch clockValidate = new Stopwatch();
            clockValidate.Start();
            // Crushing the validation of the index isn't practical.
            // Doesn't work in a PDM system
            if (iNeedsValidation())
            {
                // Get list of extracted files
                List<string> lstExtractedFiles = new List<string>();
                iGetDiskFiles(iToolboxDirectory.FullPath, ref lstExtractedFiles);

                // Validate each file exists
                bValidated = iToolboxDirectory.ValidateFileList(lstExtractedFiles);
            

                // Write back validation time to registry
                if (bValidated)
                {
                    TbReg reg = new TbReg("Solidworks Toolbox Browser");
                    // Written with the invariant culture so the TryParse in iNeedsValidation reads
                    // it back whatever the user's regional settings are.
                    reg.SetValue("IndexValidation", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            clockValidate.Stop();
            return bValidated;
        }

        /// <summary>
        /// Writes the index only when the root carries any dirty flag or no index file exists yet;
        /// otherwise it returns eOk without touching the disk. Requires a loaded tree.
        /// </summary>
        public ErrorEnums SaveIndex()
        {
            if (iToolboxDirectory.Dirty != ToolboxDirtyFlags.None || !File.Exists(iIndexFile))
            {
                return iSaveIndex();
            }
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Narrower than SaveIndex. It rewrites the index only when the root's Dirty equals one of
        /// the listed structural flags (file or folder added, copied, deleted, moved or renamed) or
        /// the file is missing. Each test compares the whole value rather than testing a flag bit,
        /// so other dirty states such as property edits do not cause a write here.
        /// LoadByPartNumberID calls it after every lookup.
        /// </summary>
        public ErrorEnums SaveIndexOnAddorRemove()
        {
            if (iToolboxDirectory.Dirty == ToolboxDirtyFlags.FileAdded
                || iToolboxDirectory.Dirty == ToolboxDirtyFlags.FileCopied
                || iToolboxDirectory.Dirty == ToolboxDirtyFlags.FileDeleted
                || iToolboxDirectory.Dirty == ToolboxDirtyFlags.FileMoved
                || iToolboxDirectory.Dirty == ToolboxDirtyFlags.FileRenamed
                || iToolboxDirectory.Dirty == ToolboxDirtyFlags.FolderAdded
                || iToolboxDirectory.Dirty == ToolboxDirtyFlags.FolderDeleted
                || iToolboxDirectory.Dirty == ToolboxDirtyFlags.FolderMoved
                || iToolboxDirectory.Dirty == ToolboxDirtyFlags.FolderRenamed
                || !File.Exists(iIndexFile))
            {
                return iSaveIndex();
            }
            return ErrorEnums.eOk;
        }
        /// <summary>
        /// Adds one for each ToolboxFile in the subtree, including item itself. For each child that
        /// is a RootToolboxDirectory it also adds that root's DeletedItemCount. Example: a folder
        /// with three files and a subfolder holding two gives 5.
        /// </summary>
        private void iGetFileCount(ToolboxItemBase item, ref int nFiles)
        {
            
            if (item.Children != null )
            {
                foreach (ToolboxItemBase tibChild in item.Children)
                {
                    // count deleted files for PDM users
                    if (tibChild is RootToolboxDirectory)
                    {
                        RootToolboxDirectory rD = (tibChild as RootToolboxDirectory);
                        nFiles += rD.DeletedItemCount;
                    }
                    iGetFileCount(tibChild, ref nFiles);
                }
            }
            if (item is ToolboxFile)
            {
                nFiles++;
            }
        }

        /// <summary>
        /// Recounted from the root on each read; throws when no tree has been loaded.
        /// </summary>
        public int FileCount
        {
            get
            {
                int nRet = 0;
                iGetFileCount(iToolboxDirectory, ref nRet);
                return nRet;
            }
        }

        /// <summary>
        /// The same walk as iGetFileCount, but it counts only ToolboxFile items whose Dirty is not
        /// None, plus the deleted-item counts of nested roots. Dirty folders add nothing
        /// themselves. Example: two edited files and one untouched file in a folder give 2.
        /// </summary>
        private void iGetDirtyCount(ToolboxItemBase item, ref int nDirtyFiles)
        {

            if (item.Children != null)
            {
                foreach (ToolboxItemBase tibChild in item.Children)
                {
                    // count deleted files for PDM users
                    if (tibChild is RootToolboxDirectory)
                    {
                        RootToolboxDirectory rD = (tibChild as RootToolboxDirectory);
                        nDirtyFiles += rD.DeletedItemCount;
                    }
                    iGetDirtyCount(tibChild, ref nDirtyFiles);
                }
            }
            if (item is ToolboxFile && item.Dirty != ToolboxDirtyFlags.None) //this does not count folders. was just for configurations
            {
                nDirtyFiles++;
            }
        }

        /// <summary>
        /// Post-order walk that collects the file name and the ToolboxFile object of every file
        /// whose NeedsWritableFile is true. The two lists grow together, so position i in each
        /// refers to the same file.
        /// </summary>
        private void iGetDirtyFiles(ToolboxItemBase item, List<string> iDirtyFiles, List<ToolboxFile> iFileObj)
        {

            if (item.Children != null)
            {
                foreach (ToolboxItemBase tibChild in item.Children)
                {
                    iGetDirtyFiles(tibChild, iDirtyFiles, iFileObj);
                }
            }
            if (item is ToolboxFile)
            {
                ToolboxFile tbf = (ToolboxFile)item;
                if (tbf.NeedsWritableFile())
                {
                    iDirtyFiles.Add(tbf.Filename);
                    iFileObj.Add(tbf);
                }

            }
        }

        /// <summary>
        /// Recounted from the root on each read, like FileCount.
        /// </summary>
        public int DirtyFileCount
        {
            get
            {
                int nRet = 0;
                iGetDirtyCount(iToolboxDirectory, ref nRet);
                return nRet;
            }
        }
        /// <summary>
        /// Makes the index writable through the vault before it is rewritten, and returns at once
        /// when it is already checked out. With a valid PDMUtils, an index that is in the vault is
        /// fetched with GetLatestFile using the arguments shown; a failure returns
        /// eErrPDMWECheckOutFileFailed and leaves the flag clear. The flag is set even when the
        /// file is not in the vault. Without PDM nothing happens and eOk is returned.
        /// </summary>
        public ErrorEnums EpdmCheckOutIndexFile()
        {
            ErrorEnums retcode = ErrorEnums.eOk;
            if (iCheckedOutIndexFile)
            {
                return ErrorEnums.eOk;
            }
            // Get access to the index
            if (PDMUtils != null && PDMUtils.IsValid())
            {
                if (PDMUtils.IsFileInVault(iIndexFile))
                {
                    if (!PDMUtils.GetLatestFile(iIndexFile, 0, 2, ref retcode))
                    {
                        return ErrorEnums.eErrPDMWECheckOutFileFailed;
                    }
                }

                iCheckedOutIndexFile = true;
            }
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// API entry without progress reporting; it forwards a null worker.
        /// </summary>
        public ErrorEnums Save()
        {
            return Save(null);
        }

        /// <summary>
        /// The steps run in order. checkIndexForWrite comes first, so nothing is written when the
        /// index cannot be. The tree is then given the current document manager and saves its
        /// files, and finally the index is rewritten. The index is rewritten even when the tree
        /// save failed, but then the tree's error is returned instead of the index result. With no
        /// tree loaded this returns eOk and does nothing.
        /// </summary>
        public override ErrorEnums Save(BackgroundWorker workerThread)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            List<string> listDirtyFiles = new List<string>();
            List<ToolboxFile> listFileObj = new List<ToolboxFile>();

            if (iToolboxDirectory != null)
            {
                //  Check if the index file is read only. If it is you need check it out.
                retVal = checkIndexForWrite();
                if (retVal != ErrorEnums.eOk)
                {
                    return retVal;
                }
                // Cleared here, so IsStandardPropChanged starts a fresh accumulation after each
                // save.
                m_IsStandardPropChanged = false;

                iToolboxDirectory.setDocMangerApp(pGLOBALDocManagerApp);
                retVal = iToolboxDirectory.Save(workerThread);

                if (retVal == ErrorEnums.eOk)
                {
                    retVal = iSaveIndex();
                }
                else
                {
                    iSaveIndex();
                }
            }
            return retVal;
        }
        /// <summary>
        /// Gate for Save. With a valid PDMUtils it passes at once, because writing then goes
        /// through the vault check-out in iSaveIndex. Otherwise the index must exist
        /// (eFailedToFindIndexFile if not) and must not carry the ReadOnly attribute
        /// (errFailedToWriteIndexFile). Only the attribute is examined, not access rules or locks.
        /// </summary>
        public ErrorEnums checkIndexForWrite()
        {
            ErrorEnums retVal = ErrorEnums.eOk;

            //if the index is read only and not checked out from PDM. we need to check it out first.
            if (PDMUtils != null && PDMUtils.IsValid())
            {
                return retVal;
            }

            if (File.Exists(iIndexFile))
            {
                FileInfo fiI = new FileInfo(iIndexFile);

                //file is a read only file.
                if ((fiI.Attributes).HasFlag(FileAttributes.ReadOnly))
                {
                    return ErrorEnums.errFailedToWriteIndexFile;
                }
            }
            else
            {
                return ErrorEnums.eFailedToFindIndexFile;
            }
            return retVal;
        }
        /// <summary>
        /// Checks a held index back in by rewriting it through iSaveIndex, which serializes the
        /// current tree and then checks in. When nothing is checked out it returns eOk without
        /// writing.
        /// </summary>
        public ErrorEnums EpdmCheckinIndexFile()
        {
            if (iCheckedOutIndexFile)
            {
                return iSaveIndex();
            }

            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Releases the index check-out without writing. With an existing index and a valid
        /// PDMUtils, CheckInFile runs with false as its second argument, where iSaveIndex passes
        /// true, and the flag is cleared. The result is whatever CheckInFile put in epReult, or eOk
        /// when the call was skipped. An exception stores its message in ErrorMessage and returns
        /// eExceptionCaught.
        /// </summary>
        public ErrorEnums EpdmUndoCheckOutIndexFile()
        {

            bool bIndexExists = File.Exists(iIndexFile);
            ErrorEnums epReult = ErrorEnums.eOk;
            try
            {
                // Write index here
                if (bIndexExists && PDMUtils != null && PDMUtils.IsValid())
                {
                    bool bCheckBoxStatus = false;
                    PDMUtils.CheckInFile(iIndexFile, false, 0 /*Anyone can do it*/, bCheckBoxStatus, null, ref epReult);

                    iCheckedOutIndexFile = false;
                }
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return ErrorEnums.eExceptionCaught;
            }
            return epReult;
        }
        /// <summary>
        /// Serializes the whole tree into the index file. An existing index is first checked out,
        /// and a check-out error is returned as is. FileMode.Create then creates or truncates the
        /// file with no sharing while it is written. With a valid PDMUtils, an index that this call
        /// created is added to the vault, then the index is checked in and the flag cleared. Any
        /// exception stores its message in ErrorMessage and returns eExceptionCaught.
        /// </summary>
        private ErrorEnums iSaveIndex()
        {
            bool bIndexExists = File.Exists(iIndexFile);

            // Get the formatter
            IFormatter f = new BinaryFormatter();
            try
            {
                // Get access to the index
                if (bIndexExists)
                {
                    ErrorEnums retcode = EpdmCheckOutIndexFile(); //sets the same flag that is getting checked before calling in 
                    if( retcode != ErrorEnums.eOk )
                    {
                        return retcode;
                    }
                }

                // Write index here
                using(Stream stream = new FileStream(iIndexFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // BinaryFormatter writes the full object graph reachable from the root, so
                    // every object in the tree must be serializable; NonSerialized fields are left
                    // out.
                    f.Serialize(stream, iToolboxDirectory);
                    stream.Close();
                    // Taken after Close, so its LastWriteTime reflects the finished write, which
                    // the equality test in iLoadIndex depends on.
                    iFileInfoIndex = new FileInfo(iIndexFile);
                }


                // If PDM/EPDM, make sure the file is released from checkout
                if (PDMUtils != null && PDMUtils.IsValid())
                {
                    // AddAFile runs only for an index this call created. If it fails, the method
                    // returns before the check-in, and iCheckedOutIndexFile keeps its value.
                    if (!bIndexExists)
                    {
                        if (!PDMUtils.AddAFile(iIndexFile))
                        {
                            return ErrorEnums.eErrPDMWEAddFileFailed;
                        }
                    }

                    // Check in the index
                    ErrorEnums epretErr = ErrorEnums.eOk;
                    // A check-in follows every successful write through the vault. Because the
                    // flag is then cleared, the next iSaveIndex checks out again.
                    PDMUtils.CheckInFile(iIndexFile, true, 0 /*Anyone can do it*/, false, null, ref epretErr);
                    iCheckedOutIndexFile = false;
                }
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return ErrorEnums.eExceptionCaught;
            }

            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Looks for a description, part-number or comment expression flag. For an item with
        /// children only the children are examined. A matching child sets the field and stops the
        /// loop, and a non-matching directory child is searched recursively; the recursion reports
        /// through the field rather than its return value. A childless item is judged by its own
        /// flags. The result is the accumulated field, so a true from any earlier call stays until
        /// Save or IfStandardPropChanged clears it.
        /// </summary>
        public bool IsStandardPropChanged(ToolboxItemBase iToolboxItem)
        {
            if (iToolboxItem.Children.Count != 0)
            {
                foreach (ToolboxItemBase tibChild in iToolboxItem.Children)
                {
                    // Is it a directory or a file? If directory, recurse into it
                    if (tibChild is ToolboxDirectory)
                    {
                        if (tibChild.Dirty.HasFlag(ToolboxDirtyFlags.DescExpression) || tibChild.Dirty.HasFlag(ToolboxDirtyFlags.PartNumExpression) || tibChild.Dirty.HasFlag(ToolboxDirtyFlags.CommentExpression))
                        {
                            m_IsStandardPropChanged = true;
                            break;
                        }
                        IsStandardPropChanged(tibChild);
                    }
                    else if (tibChild is ToolboxFile)
                    {
                        if (tibChild.Dirty.HasFlag(ToolboxDirtyFlags.DescExpression) || tibChild.Dirty.HasFlag(ToolboxDirtyFlags.PartNumExpression) || tibChild.Dirty.HasFlag(ToolboxDirtyFlags.CommentExpression))
                        {
                            m_IsStandardPropChanged = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (iToolboxItem.Dirty.HasFlag(ToolboxDirtyFlags.DescExpression) || iToolboxItem.Dirty.HasFlag(ToolboxDirtyFlags.PartNumExpression) || iToolboxItem.Dirty.HasFlag(ToolboxDirtyFlags.CommentExpression))
                {
                    m_IsStandardPropChanged = true;
                }
            }
            return m_IsStandardPropChanged;
        }
        //use to update standard properties
        public void IfStandardPropChanged(ToolboxItemBase iToolboxItem)
        {
            // Walks like IsStandardPropChanged but does not stop at the first match. It calls
            // AllowToUpdateStandardProp(true) on every directory or file child carrying any of the
            // three expression flags and recurses into every directory child. A childless item is
            // marked only when it is a ToolboxFile. The field is cleared again at each level of
            // recursion, so after this call it reads false.
            m_IsStandardPropChanged = false;
            if (iToolboxItem.Children.Count != 0)
            {
                foreach (ToolboxItemBase tibChild in iToolboxItem.Children)
                {
                    // Is it a directory or a file? If directory, recurse into it
                    if (tibChild is ToolboxDirectory)
                    {
                        if (tibChild.Dirty.HasFlag(ToolboxDirtyFlags.DescExpression) || tibChild.Dirty.HasFlag(ToolboxDirtyFlags.PartNumExpression) || tibChild.Dirty.HasFlag(ToolboxDirtyFlags.CommentExpression))
                        {
                            (tibChild as ToolboxDirectory).AllowToUpdateStandardProp(true);
                        }
                        IfStandardPropChanged(tibChild);
                    }
                    else if (tibChild is ToolboxFile)
                    {
                        if (tibChild.Dirty.HasFlag(ToolboxDirtyFlags.DescExpression) || tibChild.Dirty.HasFlag(ToolboxDirtyFlags.PartNumExpression) || tibChild.Dirty.HasFlag(ToolboxDirtyFlags.CommentExpression))
                        {
                            (tibChild as ToolboxFile).AllowToUpdateStandardProp(true);
                        }
                    }
                }
            }
            else
            {
                if (iToolboxItem.Dirty.HasFlag(ToolboxDirtyFlags.DescExpression) || iToolboxItem.Dirty.HasFlag(ToolboxDirtyFlags.PartNumExpression) || iToolboxItem.Dirty.HasFlag(ToolboxDirtyFlags.CommentExpression))
                {
                    if (iToolboxItem is ToolboxFile)
                    {
                        (iToolboxItem as ToolboxFile).AllowToUpdateStandardProp(true);
                    }
                }
            }
        }

        /// <summary>
        /// This is a private method that is used to locate a ToolboxDirectory object based on the path specified.
        /// </summary>
        /// <param name="sPath">
        /// This argument specifies a a toolbox directory path for which a ToolboxDirectory object has to be found.
        /// </param>
        private ToolboxDirectory iGetDirectory(ToolboxDirectory theDir, string sPath)
        {
            // Check all children
            foreach (ToolboxItemBase tibChild in theDir.Children)
            {
                // Depth-first and pre-order: a directory is compared before its subdirectories,
                // and the first case-insensitive FullPath match wins. Files are skipped. sPath
                // arrives from GetDirectory with a trailing backslash, so a directory matches only
                // when its FullPath ends with one too.
                if (tibChild is ToolboxDirectory)
                {
                    ToolboxDirectory tbd = tibChild as ToolboxDirectory;

                    if (0 == string.Compare(tbd.FullPath, sPath, true))
                    {
                        return tbd;
                    }

                    ToolboxDirectory tbdSub = iGetDirectory(tbd, sPath);
                    if (tbdSub != null)
                    {
                        return tbdSub;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This method uses the toolbox directory's full path name and returns a reference to the ToolboxDirectory object.
        /// </summary>
        /// <param name="sPath">This argument specifies the full path name of the toolbox file for which we need to access 
        /// the object reference.</param>
        /// See also:
        /// <seealso cref="IToolboxDirectory Interface"/>
        ///<epmexclude file="sldtoolboxdocument.cs"></epmexclude>
        public IToolboxDirectory GetDirectory(string sPath)
        {
            // Adds a trailing backslash to both the argument and the root path before the
            // case-insensitive comparison, so "X\Tools" and "x\tools\" name the same directory.
            // The root is tested first, then the subtree is searched. Returns null when no tree is
            // loaded or no directory matches; files never match.
            if (iToolboxDirectory == null)
            {
                return null;
            }

            // Append slashes
            if (!sPath.EndsWith("\\"))
            {
                sPath += "\\";
            }
            string sRoot = iToolboxDirectory.FullPath;
            if (!sRoot.EndsWith("\\"))
            {
                sRoot += "\\";
            }

            // Check to see if the user wants the root
            if (0 == string.Compare(sPath, sRoot, true))
            {
                return iToolboxDirectory;
            }

            // Otherwise, check the children
            return iGetDirectory(iToolboxDirectory, sPath);
        }

        /// <summary>
        /// Fills a new ToolboxSettings with the arguments but calls its Save only when each of the
        /// three display strings is either a default menu item or the name of a custom property
        /// defined on the root (compared case-insensitively). If any string fails, or Save fails,
        /// eFailedToSaveFile is returned.
        /// </summary>
        public ErrorEnums ApiSetToolboxSettings(bool bCreateConfigs, bool bCreateParts, bool bCreatePartsOnCtrlDrag, string sFolder, string iShowAsCompNameInFeatMgr, string iShowAsPartNumInBOM, string iShowAsDescInBOM)
        {
            ErrorEnums retVal = ErrorEnums.eFailedToSaveFile;

            ToolboxSettings tbs = new ToolboxSettings();

            tbs.CreateConfigs = bCreateConfigs;
            tbs.CreateParts = bCreateParts;
            tbs.CreatePartsOnCtrlDrag = bCreatePartsOnCtrlDrag;
            tbs.CopyPartFolder = sFolder;
            tbs.ShowAsCompNameInFeatMgr = iShowAsCompNameInFeatMgr;
            tbs.ShowAsPartNumInBOM = iShowAsPartNumInBOM;
            tbs.ShowAsDescInBOM = iShowAsDescInBOM;

            if (tbs.isDefaultMenuItem(iShowAsCompNameInFeatMgr) || isToolboxCustomProperty(iShowAsCompNameInFeatMgr))
            {
                if (tbs.isDefaultMenuItem(iShowAsPartNumInBOM) || isToolboxCustomProperty(iShowAsPartNumInBOM))
                {
                    if (tbs.isDefaultMenuItem(iShowAsDescInBOM) || isToolboxCustomProperty(iShowAsDescInBOM))
                    {
                        string sSaveResults = "";
                        if (tbs.Save(ref sSaveResults))
                        {
                            retVal = ErrorEnums.eOk;
                        }
                    }
                }
            }

            return retVal;
        }
        /// <summary>
        /// Copies each setting from a new ToolboxSettings into the ref arguments. It returns eOk
        /// because an object just created with new is never null.
        /// </summary>
        public ErrorEnums ApiGetToolboxSettings(ref bool bCreateConfigs, ref bool bCreateParts, ref bool bCreatePartsOnCtrlDrag, ref string sFolder, ref string iShowAsCompNameInFeatMgr, ref string iShowAsPartNumInBOM, ref string iShowAsDescInBOM)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;

            ToolboxSettings tbs = new ToolboxSettings();

            if (tbs != null)
            {
                bCreateConfigs = tbs.CreateConfigs;
                bCreateParts = tbs.CreateParts;
                bCreatePartsOnCtrlDrag = tbs.CreatePartsOnCtrlDrag;
                sFolder = tbs.CopyPartFolder;
                iShowAsCompNameInFeatMgr = tbs.ShowAsCompNameInFeatMgr;
                iShowAsPartNumInBOM = tbs.ShowAsPartNumInBOM;
                iShowAsDescInBOM = tbs.ShowAsDescInBOM;
                retVal = ErrorEnums.eOk;
            }

            return retVal;
        }
        /// <summary>
        /// Needs the access database. A protected database is logged into with sOldPassword, and
        /// permission to change is then read from UiAllowConfigurePermissions. Only when the new
        /// password, question and answer are all non-empty are they stored and saved. Every other
        /// outcome returns eErrorInvalidArgument, and a null argument throws from CompareTo.
        /// </summary>
        public ErrorEnums ApiSetPassword(string sOldPassword, string sPassword, string sSecretQuestion, string sSecretAnswer)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;

            AccessControl accControl = new AccessControl();

            if (accControl != null && accControl.IsDatabaseAvailable)
            {
                //login if the database is password protected.
                if (accControl.Protected)
                {
                    accControl.Login(sOldPassword);
                }

                //set the new information if we have permission to do so.
                if (accControl.UiAllowConfigurePermissions)
                {
                    if (sPassword.CompareTo(string.Empty) != 0 &&
                        sSecretQuestion.CompareTo(string.Empty) != 0 &&
                        sSecretAnswer.CompareTo(string.Empty) != 0)
                    {
                        //save all the information we have here since all of them are filled in.
                        accControl.Password = sPassword;
                        accControl.SecretQuestion = sSecretQuestion;
                        accControl.SecretAnswer = sSecretAnswer;


                        //save our information
                        if (accControl.Save())
                        {
                            retVal = ErrorEnums.eOk;
                        }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Logs in with sPassword when the database is protected. If configuring is then allowed,
        /// it sets the stored password to an empty string and saves, leaving the secret question
        /// and answer as they were. eErrorInvalidArgument covers an unavailable database, missing
        /// permission and a failed save.
        /// </summary>
        public ErrorEnums ApiRemovePassword(string sPassword)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;

            AccessControl accControl = new AccessControl();

            if (accControl != null && accControl.IsDatabaseAvailable)
            {
                //login if the database is password protected.
                if (accControl.Protected)
                {
                    accControl.Login(sPassword);
                }

                //set the new information if we have permission to do so.
                if (accControl.UiAllowConfigurePermissions)
                {
                    //if they are empty, remove the password information
                    accControl.Password = "";

                    //save our information
                    if (accControl.Save())
                    {
                        retVal = ErrorEnums.eOk;
                    }

                }
            }

            return retVal;
        }
        /// <summary>
        /// Permissions are stored only for a database that is available and password protected; an
        /// unprotected one returns eErrorInvalidArgument. After logging in, the five flags are
        /// written if configuring is allowed. bAllowEditPartNum goes into AllowEditFavorites, and
        /// ApiGetPermissions reads that back into the same parameter, so the two calls match.
        /// </summary>
        public ErrorEnums ApiSetPermissions(string sPassword, bool bAllowEditContent, bool bAllowEditCustProp, bool bAllowAddPart, bool bAllowEditPartNum, bool bAllowEditConfigName)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;

            AccessControl accControl = new AccessControl();
            if (accControl != null)
            {
                //If database is not password protected dont save permission.
                if (accControl.IsDatabaseAvailable && accControl.Protected)
                {
                    //login to database
                    accControl.Login(sPassword);

                    //Can Configure Permission
                    if (accControl.UiAllowConfigurePermissions)
                    {
                        accControl.AllowEditContent = bAllowEditContent;
                        accControl.AllowConfigureProperties = bAllowEditCustProp;
                        accControl.AllowAddParts = bAllowAddPart;
                        accControl.AllowConfigNameEdit = bAllowEditConfigName;
                        accControl.AllowEditFavorites = bAllowEditPartNum;

                        if (accControl.Save())
                        {
                            retVal = ErrorEnums.eOk;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Copies the five permission flags out when the database is available, without logging in.
        /// Otherwise the ref arguments keep their incoming values and eErrorInvalidArgument is
        /// returned.
        /// </summary>
        public ErrorEnums ApiGetPermissions(ref bool bAllowEditContent, ref bool bAllowEditCustProp, ref bool bAllowAddPart, ref bool bAllowEditPartNum, ref bool bAllowEditConfigName)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;

            AccessControl accControl = new AccessControl();

            if (accControl != null)
            {
                if (accControl.IsDatabaseAvailable)
                {
                    bAllowEditContent = accControl.AllowEditContent;
                    bAllowEditCustProp = accControl.AllowConfigureProperties;
                    bAllowAddPart = accControl.AllowAddParts;
                    bAllowEditConfigName = accControl.AllowConfigNameEdit;
                    bAllowEditPartNum = accControl.AllowEditFavorites;

                    retVal = ErrorEnums.eOk;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Case-insensitive search of the root's custom property names, skipping null entries.
        /// Returns false when there is no tree or no properties. ApiSetToolboxSettings uses it to
        /// accept display strings.
        /// </summary>
        public bool isToolboxCustomProperty(string sCustomPropertyName)
        {
            bool bRetVal = false;
            if (iToolboxDirectory != null && iToolboxDirectory.CustomProperties != null && iToolboxDirectory.CustomProperties.Count > 0)
            {   
                //get the liset of all the custom properties from the toolbox directory (index) file. 
                foreach (CustomPropertyApplication tbCustomProperty in iToolboxDirectory.CustomProperties)
                {
                    if (tbCustomProperty != null)
                    {
                        if (0 == String.Compare(tbCustomProperty.Name, sCustomPropertyName, true))
                        {
                            //the custom property was found. return true.
                            bRetVal = true;
                        }
                    }
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Resolves sDestinationPath with GetToolboxItemByPath and finds that item's custom
        /// property by name, case-insensitively, with the last match winning. It adds a value built
        /// from the remaining arguments to the property's definition and saves the whole library.
        /// eOk is returned once the value is added, whatever Save reports; an unknown path or
        /// property gives eErrorInvalidArgument.
        /// </summary>
        public ErrorEnums AddValueToCustomPropetry(string sDestinationPath, string sCustomPropertyName, string sValue, string sCfgSuffix, string sMaterialName, string sMaterialDB, int nValueID, int nIndex)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;
            //toolboxFileItem == selected TB item
            ToolboxItemBase toolboxFileItem = null;

            //get the toolboxitem based on the path.
            toolboxFileItem = GetToolboxItemByPath(sDestinationPath);

            CustomPropertyDefinition customPropertyDef = null;
            if (toolboxFileItem != null)
            {

                //Looks for the toolbox custom property name based on the string name passed in.
                foreach (CustomPropertyApplication tbCustomProperty in toolboxFileItem.CustomProperties)
                {
                    if (0 == String.Compare(tbCustomProperty.Name, sCustomPropertyName, true))
                    {
                        //we found the toolbox custom property name.
                        customPropertyDef = tbCustomProperty.Definition;

                    }
                }

                //if we didnt find the toolbox custom property, return an error.
                if (customPropertyDef != null)
                {
                    //add the possible management to the toolbox
                    CustomPropertyValue cpValue = new CustomPropertyValue(sValue, sCfgSuffix, sMaterialName, sMaterialDB, nValueID, nIndex, customPropertyDef);
                    customPropertyDef.AddCustomPropertyValue(cpValue);
                    Save();

                    //tell our users that our call succeeded.
                    retVal = ErrorEnums.eOk;
                }


            }
            return retVal;
        }

        /// <summary>
        /// Creates a definition with a fresh Guid and registers it on the root as unapplied,
        /// passing null for the item. Nothing is saved here, so the change reaches disk with the
        /// next Save. Returns eOk; throws when no tree is loaded.
        /// </summary>
        public ErrorEnums AddCustomProperty(string sName, CustomPropertyType eType, bool bAddCfg, bool bNewCfgPerValue, bool bShwInPropMgr, bool bIsMaterial)
        {
            int retVal = (int)ErrorEnums.eOk;

            System.Guid quid;
            CustomPropertyDefinition newCustomPropDef = new CustomPropertyDefinition(sName, eType, bAddCfg, bNewCfgPerValue, bShwInPropMgr, bIsMaterial, quid = System.Guid.NewGuid());
            //We do not use the Empty Value concept any more
            newCustomPropDef.AddEmptyValue = false;

            (iToolboxDirectory.Root as RootToolboxDirectory).AddUnappliedCustomProperty(null, newCustomPropDef);

            return (ErrorEnums)retVal;
        }


        /// <summary>
        /// Finds only properties listed on the root, matched case-insensitively with the last match
        /// winning, and has the root delete that definition. Nothing is saved here.
        /// </summary>
        public ErrorEnums DeleteCustomProperty(string sCustomPropertyName)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;
            ToolboxDirectory tbRootDirectory = iToolboxDirectory;
            CustomPropertyDefinition customPropertyDef = null;
            if (tbRootDirectory != null)
            {
                //look at all the ToolboxCustomproperties from the given Toolbox.
                foreach (CustomPropertyApplication tbCustomProperty in iToolboxDirectory.CustomProperties)
                {
                    if (0 == String.Compare(tbCustomProperty.Name, sCustomPropertyName, true))
                    {
                        //we found the Toolbox Custom property
                        customPropertyDef = tbCustomProperty.Definition;
                    }
                }
                if (customPropertyDef != null)
                {
                    //remove the custom property.

                    (iToolboxDirectory.Root as RootToolboxDirectory).DeleteCustomProperty(customPropertyDef);

                    //tell our users that our call succeeded.
                    retVal = ErrorEnums.eOk;
                }
            }


            return retVal;
        }

        /// <summary>
        /// Adds a folder to the in-memory tree under a directory found by path. Names containing
        /// characters not allowed in file names are rejected. An empty name passes that check,
        /// because IndexOfAny returns -1 on an empty string, and becomes "New Folder". The parent's
        /// GetValidChildName adjusts the name, and the new path is the parent's FullPath with that
        /// name appended directly. Nothing is written to disk or to the index here.
        /// </summary>
        public ErrorEnums AddNewFolderToToolboxItem(string sDestinationFolderPath, string sNewFolderName)
        {
            ErrorEnums retVal = ErrorEnums.eOk;

            //toolboxFolderItem == selected TB item
            ToolboxItemBase toolboxFolderItem = null;

            toolboxFolderItem = GetToolboxItemByPath(sDestinationFolderPath);
            //Validate the destination item is a Toolbox folder.
            if (toolboxFolderItem != null && toolboxFolderItem is ToolboxDirectory && sNewFolderName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
            {
                //we know it is a Toolbox item, lets add the directory.
                ToolboxDirectory ToolboxDirectoryItem = toolboxFolderItem as ToolboxDirectory;

                //set the default folder name if none is given.
                if (sNewFolderName.CompareTo(string.Empty) == 0)
                {
                    sNewFolderName = "New Folder";
                }
                //create a valid Toolbox Directory name and create a Toolbox Directory
                sNewFolderName = ToolboxDirectoryItem.GetValidChildName(sNewFolderName);
                ToolboxDirectory tbNewDir = new ToolboxDirectory(ToolboxDirectoryItem.FullPath + sNewFolderName, ToolboxDirectoryItem);

                //add the directory.
                ToolboxDirectoryItem.AddChild(tbNewDir);

            }
            else
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }


            return retVal;
        }

        /// <summary>
        /// Renames any item found by path; empty names and names with characters not allowed in
        /// file names return eErrorInvalidArgument. A directory with a parent has the new name
        /// passed through the parent's GetValidChildName, while files take sNewName as given. Only
        /// Title changes here, and saving is left to the caller.
        /// </summary>
        public ErrorEnums RenameToolboxItem(string sDestinationItemPath, string sNewName)
        {
            ErrorEnums retVal = ErrorEnums.eOk;

            //toolboxFolderItem == selected TB item
            ToolboxItemBase toolboxItem = null;

            toolboxItem = GetToolboxItemByPath(sDestinationItemPath);
            //Validate the destination item is a Toolbox item.
            if (toolboxItem != null && sNewName != "" && sNewName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
            {
                //we know it is a Toolbox item, lets validate and set the new name.

                ToolboxItemBase parentFolder = toolboxItem.Parent;
                //use a valid child name if the given item is a directory.
                if (toolboxItem is ToolboxDirectory && parentFolder != null)
                {
                    sNewName = parentFolder.GetValidChildName(sNewName);
                }

                toolboxItem.Title = sNewName;

            }
            else
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }

            return retVal;
        }
        /// <summary>
        /// Pastes a copy of the source item into the destination item with sFileSuffix, the cut
        /// flag false. Both paths go through GetToolboxItemByPath, and the destination is not
        /// checked to be a directory here, so PasteItem decides. eOk means the paste was issued.
        /// </summary>
        public ErrorEnums CopyPasteToolboxItem(string sSourceFilePath, string sDestinationFolderPath, string sFileSuffix)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;

            //toolboxFolderItem == selected TB item
            ToolboxItemBase toolboxFolderItem = null;


            //get the toolboxFolderItem from the destination folder
            toolboxFolderItem = GetToolboxItemByPath(sDestinationFolderPath);

            //toolboxDestItem == Item To Paste
            ToolboxItemBase toolboxDestItem = null;
            //get the toolboxDestItem from the source file
            toolboxDestItem = GetToolboxItemByPath(sSourceFilePath);

            //Copy The toolboxDestItem to the toolboxFolderItem
            if (toolboxFolderItem != null && toolboxDestItem != null)
            {
                // Do the paste
                toolboxFolderItem.PasteItem(toolboxDestItem, sFileSuffix, false);
                retVal = ErrorEnums.eOk;
            }

            return retVal;
        }

        /// <summary>
        /// A move done as cut plus paste: the source is flagged IsCut, then PasteItem runs with the
        /// cut flag true and no suffix. Success is judged afterwards by comparing the item's Parent
        /// with the destination. IsCut is set whenever the source resolves, even when the
        /// destination does not.
        /// </summary>
        public ErrorEnums CutPasteToolboxItem(string sSourceFilePath, string sDestinationFolderPath)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;

            //toolboxFolderItem == selected TB item
            ToolboxItemBase toolboxFolderItem = null;


            //get the toolboxFolderItem from the destination folder
            toolboxFolderItem = GetToolboxItemByPath(sDestinationFolderPath);

            //toolboxDestItem == Item To Paste
            ToolboxItemBase toolboxDestItem = null;
            //get the toolboxDestItem from the source file
            toolboxDestItem = GetToolboxItemByPath(sSourceFilePath);

            if (toolboxDestItem != null)
            {
                string lockname = string.Empty;
                toolboxDestItem.IsLocked(ref lockname, false);

                //cut operation
                toolboxDestItem.IsCut = true;
            }

            //Cut The toolboxDestItem from the toolboxOrgFolderItem and Copy the Same to toolboxFolderItem
            if (toolboxFolderItem != null && toolboxDestItem != null)
            {
                // Do the paste
                toolboxFolderItem.PasteItem(toolboxDestItem, string.Empty, true);


                // A refused item goes back to its old folder.
                retVal = (toolboxDestItem.Parent == toolboxFolderItem) ? ErrorEnums.eOk : ErrorEnums.eErrorInvalidArgument;
            }

            return retVal;
        }
        /// <summary>
        /// Brings an existing part file into a destination folder of the tree. When the destination
        /// is not a directory, or the source already sits in that folder, nothing happens and
        /// eErrorInvalidArgument is returned. The file is loaded as a standard toolbox part if
        /// possible, otherwise as a user file. On success it is appended to the folder's Children
        /// and the folder is marked FileAdded and ChildDirty.
        /// </summary>
        public ErrorEnums AddFileToToolboxItem(string sSourceFilePath, string sDestinationFolderPath)
        {
            ErrorEnums retVal = ErrorEnums.eErrorInvalidArgument;

            //toolboxFolderItem == selected TB item
            ToolboxItemBase toolboxFolderItem = null;

            toolboxFolderItem = GetToolboxItemByPath(sDestinationFolderPath);
            //Validate the destination item is a Toolbox folder.
            if (toolboxFolderItem != null && toolboxFolderItem is ToolboxDirectory)
            {
                //create a Toolbox Directory
                ToolboxDirectory ToolboxDirectoryItem = toolboxFolderItem as ToolboxDirectory;
                string sFullFolderPath = ToolboxDirectoryItem.FullPath;
                if (!sFullFolderPath.EndsWith("\\"))
                    sFullFolderPath += "\\";
                // Both folders get a trailing backslash so the comparison below does not depend on
                // either form. Example: a source parts\a.sldprt and a destination FullPath parts\
                // compare equal, so nothing is added.
                string sSourceFileFolder = Path.GetDirectoryName(sSourceFilePath);
                if (!sSourceFileFolder.EndsWith("\\"))
                    sSourceFileFolder += "\\";

                //we know it is a Toolbox item, if the given Source Path is not same as the Destination.

                if (0 != String.Compare(sSourceFileFolder, sFullFolderPath, true))
                {
                    // Checks the disk, not the tree, so a file already in the folder is refused
                    // even when the index does not know it.
                    if (File.Exists(sFullFolderPath + Path.GetFileName(sSourceFilePath)))
                    {
                        retVal = ErrorEnums.eErrPDMWEAddFileFailed;
                        return retVal;
                    }
                    //check if the file has already been added to the toolbox.
                    if (GetToolboxItemByPath(Path.GetFileName(sSourceFilePath)) != null)
                    {
                        // The lookup by bare file name falls through to the path-ignoring search
                        // of LoadByFileName. A bolt.sldprt anywhere else in the library therefore
                        // also blocks adding another bolt.sldprt.
                        retVal = ErrorEnums.eErrPDMWEAddFileFailed;
                        return retVal;
                    }
                    ToolboxFile toolboxRetFile = new ToolboxFile();
                    toolboxRetFile.setDocManager(pGLOBALDocManagerApp);
                    //see if this is our standard file.
                    if (ErrorEnums.eOk != toolboxRetFile.Load(sSourceFilePath))
                    {
                        //see if it is a User File.
                        toolboxRetFile = ToolboxFile.CreateUserFile(sSourceFilePath, ref retVal, ToolboxDirectoryItem);
                    }
                    else
                    {
                        toolboxRetFile.Dirty = ToolboxDirtyFlags.IsToolboxPart;
                        toolboxRetFile.Dirty = ToolboxDirtyFlags.FileCopied;
                        retVal = ErrorEnums.eOk;
                    }

                    // On failure, whatever code CreateUserFile put in retVal is replaced by
                    // eErrPDMWEAddFileFailed.
                    if (ErrorEnums.eOk == retVal)
                    {
                        // Add the file
                        toolboxRetFile.Parent = ToolboxDirectoryItem;
                        ToolboxDirectoryItem.Children.Add(toolboxRetFile);
                        ToolboxDirectoryItem.Dirty = ToolboxDirtyFlags.FileAdded;
                        ToolboxDirectoryItem.Dirty = ToolboxDirtyFlags.ChildDirty;
                    }
                    else
                    {
                        retVal = ErrorEnums.eErrPDMWEAddFileFailed;
                    }

                }
            }
            return retVal;
        }
        /// <summary>
        /// Refuses locked items and items with pending moves, returning eFailedToDeleteFile.
        /// Otherwise the item is recorded on the root's deleted list, except in the case noted
        /// below, and removed from its parent. Only the in-memory tree and the deleted list change
        /// here.
        /// </summary>
        public ErrorEnums DeleteToolboxItem(string sPath)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            //toolboxFileItem == selected TB item
            ToolboxItemBase toolboxFileItem = null;

            //get the toolboxitem based on the path.
            toolboxFileItem = GetToolboxItemByPath(sPath);
            if (toolboxFileItem != null)
            {
                string lockname = string.Empty;
                if (toolboxFileItem.IsLocked(ref lockname, false))
                {
                    return ErrorEnums.eFailedToDeleteFile;

                }
                if (toolboxFileItem.HasAnyMoveItems())
                {
                    return ErrorEnums.eFailedToDeleteFile;
                }

                RootToolboxDirectory tbRootDirectory = toolboxFileItem.Root as RootToolboxDirectory;
                //remove the toolbox item. A copy not saved yet is not on disk: its path is still its source's.
                if ((toolboxFileItem.Dirty & ToolboxDirtyFlags.FileCopied) != ToolboxDirtyFlags.FileCopied)
                {
                    tbRootDirectory.AddDeletedToolboxItem(toolboxFileItem);
                }
                toolboxFileItem.Parent.RemoveChild(toolboxFileItem);

            }
            else
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }



            return retVal;
        }

        /// <summary>
        /// Maps the item's nullable TriStateEnabled onto CheckBoxTriState_e: true to eTrue, false
        /// to eFalse and null to eIndeterminate. eTriState is left unchanged when the path does not
        /// resolve.
        /// </summary>
        public ErrorEnums GetEnabledForToolboxItem(string sPath, ref CheckBoxTriState_e eTriState)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            //toolboxFileItem == selected TB item
            ToolboxItemBase toolboxFileItem = null;

            //get the toolboxitem based on the path.
            toolboxFileItem = GetToolboxItemByPath(sPath);
            if (toolboxFileItem != null)
            {
               if (toolboxFileItem.TriStateEnabled == true)
               {
                   eTriState = CheckBoxTriState_e.eTrue;
               }
               else if (toolboxFileItem.TriStateEnabled == false)
               {
                   eTriState = CheckBoxTriState_e.eFalse;
               }
               else if (toolboxFileItem.TriStateEnabled == null)
               {
                   eTriState = CheckBoxTriState_e.eIndeterminate;
               }
            }
            else
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }

            return retVal;
        }
        /// <summary>
        /// Sets Enabled on the resolved item in memory only; no save follows.
        /// </summary>
        public ErrorEnums SetEnabledForToolboxItem(string sPath, bool bIsEnabled)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            //toolboxFileItem == selected TB item
            ToolboxItemBase toolboxFileItem = null;

            //get the toolboxitem based on the path.
            toolboxFileItem = GetToolboxItemByPath(sPath);
            if (toolboxFileItem != null)
            {
                //set the isEnabled state of the given Item
                (toolboxFileItem as ToolboxItemBase).Enabled = bIsEnabled;
            }
            else
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }


            return retVal;
        }
        /// <summary>
        /// Tries, in order: a directory by full path; a file by name, first with its path and then
        /// by bare file name; the root's relative-path search; and the root itself when sPath
        /// equals the root's Title or one of the literal aliases "Toolbox Standards" and "browser",
        /// all case-insensitive. Because directories are tried first, a folder path never resolves
        /// to a file. Returns null when nothing matches.
        /// </summary>
        private ToolboxItemBase GetToolboxItemByPath(string sPath)
        {
            ToolboxItemBase tbItem = null;

            //Look at the Path and see if it corresponds to any toolbox item.
            tbItem = GetDirectory(sPath) as ToolboxItemBase;
            if (tbItem == null)
            {

                tbItem = LoadByFileName(sPath) as ToolboxItemBase;
            }

            // Hack for items not in the index. check path like "browser\SolidWeks Hole Wizard\Hole Sizes.tbs\Hole Win 1 4 20 UNC.sldcoi"
            if (tbItem == null && iToolboxDirectory != null)
            {
                tbItem = iToolboxDirectory.FindToolboxItemByRelativePath(sPath);
            }

            // Hack for items not in the index. check path like "SolidWeks Hole Wizard\Hole Sizes.tbs\Hole Win 1 4 20 UNC.sldcoi"
            if (tbItem == null && iToolboxDirectory != null)
            {
                tbItem = iToolboxDirectory.Root;
                if (tbItem != null) //handle it to make sure it is the right item coming back.
                {
                    if (0 == String.Compare( sPath, tbItem.Title,true) || 0 == String.Compare(sPath, "Toolbox Standards", true) || 0 == String.Compare(sPath, "browser", true) )
                    {
                        return tbItem;
                    }
                }
                tbItem = null;
                
            }
            return tbItem;
        }
        /// <summary>
        /// Adds the relative-path fallback that GetDirectory lacks. A relative path that resolves
        /// to a file yields null through the as cast.
        /// </summary>
        public void GetDirectorySafe(string sPath, out IToolboxDirectory theDirectory)
        {
            theDirectory = GetDirectory(sPath);
            if (theDirectory == null && iToolboxDirectory != null)
            {
                theDirectory = iToolboxDirectory.FindToolboxItemByRelativePath(sPath) as ToolboxDirectory;
            }
        }
        /// <summary>
        /// Out-parameter wrapper: a null result becomes eErrorInvalidArgument.
        /// </summary>
        public ErrorEnums LoadByTitleSafe(string sFileTitle, out IToolboxFile toolBoxFile)
        {
            ErrorEnums retVal = ErrorEnums.eOk;

            toolBoxFile = LoadByTitle(sFileTitle);
            if (toolBoxFile == null)
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }
            return retVal;
        }

        // Implementation of LoadByTitleSafe.
        public ToolboxFile LoadByTitle(string sFileTitle)
        {
            // Null until Initialize has found the folder and a tree is loaded; after that the
            // root's title search decides.
            if (!iIsLibraryValid())
            {
                return null;
            }
            return iToolboxDirectory.FindToolboxFileByTitle(sFileTitle);
        }
        // Implementation of LoadByFileName.
        public ToolboxFile LoadByFileName(string sFilename, bool bIgnorePath)
        {
            // With bIgnorePath the directory part is removed before the search, so
            // "x\y\bolt.sldprt" is looked up as "bolt.sldprt", and the flag is passed on to the
            // root's search.
            if (!iIsLibraryValid())
            {
                return null;
            }
            string s = bIgnorePath ? Path.GetFileName(sFilename) : sFilename;
            return iToolboxDirectory.FindToolboxFileByFilename(s, bIgnorePath);
        }
        /// <summary>
        /// This method finds a file path for the specified file name. This method can be used for getting the full path of 
        /// a file by simply passing the name of the file.The following example shows how to load a toolbox file using the 
        /// LoadByFilename method and access specific properties of the loaded toolbox file.The following sample code segment 
        /// demonstrates the use of this method to get the full path of a file for which the file name is known.
        /// </summary>
        /// <param name="sFilename">This argument specifies the name of the toolbox file for which we need to access 
        /// the object reference. This value may contain name of any toolbox part and can include the .sld*file extension</param>
        public IToolboxFile LoadByFileName(string sFilename) //use this method to get the localPath.
        {
            // Try with extension
            IToolboxFile toolboxFile = LoadByFileName(sFilename, false);

            // Back off to a file w/out extension. Useful when looking up standard data from excel 
            // and the sFileName contains no extension or maybe the extension is improperly specified
            // (e.g. some items in din.xls has .prt or .asm extented file names that actually point
            // to .sldprt/sldasm files. 
            if (toolboxFile == null)
            {
                // Only the directory part is dropped on this second pass. The extension stays, and
                // the root's search with bIgnorePath true decides how it is matched.
                toolboxFile = LoadByFileName(sFilename, true);
            }
            return toolboxFile;
        }
        public ErrorEnums LoadByFileNameSafe(string sFilename, out IToolboxFile toolBoxFile)
        {
            ErrorEnums retVal = ErrorEnums.eOk;

            toolBoxFile = LoadByFileName(sFilename);
            if (toolBoxFile == null)
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }

            return retVal;
        }
        /// <summary>
        /// Finds a file by part number ID, then calls SaveIndexOnAddorRemove. So whenever the root
        /// carries a structural dirty flag at that moment, or the index file is missing, the lookup
        /// also writes the index. Returns null before initialization.
        /// </summary>
        public IToolboxFile LoadByPartNumberID(string sPartNumberID)
        {
            if (!iIsLibraryValid())
            {
                return null;
            }
            Stopwatch clockLoadCpnID = new Stopwatch();
            clockLoadCpnID.Start();
            ToolboxFile tbf = iToolboxDirectory.FindToolboxFileByPartNumberID(sPartNumberID);
            clockLoadCpnID.Stop();

            SaveIndexOnAddorRemove();
            return tbf;
        }

        /// <summary>
        /// The same search as LoadByPartNumberID, without the index write afterwards.
        /// </summary>
        public ToolboxFile FindToolboxByPartNumberID(string sPartNumberID)
        {
            if (!iIsLibraryValid())
            {
                return null;
            }
            return iToolboxDirectory.FindToolboxFileByPartNumberID(sPartNumberID);
        }

        /// <summary>
        /// Out-parameter wrapper around LoadByPartNumberID, including its index write.
        /// </summary>
        public ErrorEnums LoadByPartNumberIDSafe(string sPartNumberID, out IToolboxFile toolBoxFile)
        {
            ErrorEnums retVal = ErrorEnums.eOk;

            toolBoxFile = LoadByPartNumberID(sPartNumberID);
            if (toolBoxFile == null)
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }
            return retVal;
        }

        /// <summary>
        /// Starts from the first match for the part number ID. When that file's Filename does not
        /// end with the bare name of sFilename (case-insensitive), a search on both ID and name is
        /// tried, and its result replaces the first match only if found. Example: the ID matches
        /// a.sldprt but sFilename is x\b.sldprt, so b.sldprt is searched for, and a.sldprt is kept
        /// if nothing turns up.
        /// </summary>
        public ErrorEnums LoadByPartNumberIDAndFilename(string sPartNumberID, string sFilename, out IToolboxFile toolBoxFile)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            toolBoxFile = LoadByPartNumberID(sPartNumberID);
            if (toolBoxFile == null)
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
                return retVal;
            }
            string sThisFile = Path.GetFileName(sFilename);

            if (!toolBoxFile.Filename.EndsWith(sThisFile, StringComparison.CurrentCultureIgnoreCase))
            {
                ToolboxFile tBoxFile = iToolboxDirectory.FindToolboxFileByPartNumberIDAndFilename(sPartNumberID, sThisFile);
                if (tBoxFile != null)
                {
                    toolBoxFile = tBoxFile;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Copies the file with a given part number ID into a parallel folder structure. The parent
        /// folder's RelativePath loses its first sStandardFolderIn.Length characters and gets
        /// sDestinationBaseFolder in front: RelativePath std\bolts, sStandardFolderIn std and base
        /// copy give copy\bolts. That folder is created if needed, and the file is pasted into it
        /// with sDestinationBaseFolder also passed as the suffix. The copy's part number ID is
        /// returned. RelativePath must be at least as long as sStandardFolderIn, or Substring
        /// throws.
        /// </summary>
        public ErrorEnums CopyFileTo(string sPartNumberID, string sStandardFolderIn, string sDestinationBaseFolder, ref string sNewPartNumberID)
        {
            ToolboxFile tbf = iToolboxDirectory.FindToolboxFileByPartNumberID(sPartNumberID);
            if ((tbf == null) || (sDestinationBaseFolder.Equals(String.Empty)))
            {
                return ErrorEnums.eFailedToFindFile;
            }

            // Determine relative path from root with user selected folder. Create it if needed
            ToolboxDirectory parentFolder = (tbf.Parent as ToolboxDirectory);
            string sRelativePath = parentFolder.RelativePath;
            sRelativePath = sRelativePath.Substring(sStandardFolderIn.Length);
            sRelativePath = sDestinationBaseFolder + sRelativePath;

            // Get or create the subfolder
            IToolboxDirectory theDirectory = iToolboxDirectory.CreateDirectory(sRelativePath);
            ToolboxFile pastedFile = ((ToolboxItemBase)theDirectory).PasteItem(tbf, sDestinationBaseFolder, false) as ToolboxFile;
            sNewPartNumberID = pastedFile.PartNumberID;
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Builds a new ToolboxDirectory from the root through the filtering constructor; the
        /// library's own tree is not replaced.
        /// </summary>
        public IToolboxDirectory GetFilteredDirectory(FileFilter eFilter)
        {
            return new ToolboxDirectory(iToolboxDirectory, eFilter);
        }

        /// <summary>
        /// This will return the reference to the IToolboxDirectory object, through this reference one can navigate the 
        /// toolbox part tree structure in which the files are read. For explanation of how to use these objects refer to 
        /// the Index object model.
        /// </summary>
        ///<value>This member returns reference to IToolboxDirectory object. This is a read only property.</value>
        public IToolboxDirectory IToolboxDirectory
        {
            // The same root object that the ToolboxDirectory property returns, typed as the
            // interface.
            get { return iToolboxDirectory; }
        }

        /// <summary>
        /// This will return the reference to the ToolboxDirectory object, through this reference one can navigate the 
        /// toolbox part tree structure in which the files are read.
        /// </summary>
        ///<value> This member return reference to ToolboxDirectory object. This is a read only property.</value>
        ///<epmexclude file="sldtoolboxdocument.cs"></epmexclude>
        public ToolboxDirectory ToolboxDirectory
        {
            get { return iToolboxDirectory; }
        }
        /// <summary>
        /// Write-only. Initialize reads it only on the path that rebuilds the index, so it must be
        /// set before Initialize.
        /// </summary>
        public bool EpdmGetLatestOnInitialize
        {
            set
            {
                iEpdmGetLatestOnInitialize = value;
            }
        }
        /// <summary>
        /// This member is added for the future scope of the Toolbox where the changes to the index can be controlled manually through API.
        /// </summary>
        ///<value> This member a boolean flag identifying if the index is dirty.</value>
        ///<seealso cref="TbItemSldWrapper.IsDirty Property"/>
        public bool IsDirty
        {
            // True when the root carries any dirty flag, false when no tree is loaded. Only the
            // root's own flags are read.
            get
            {
                return iToolboxDirectory != null && iToolboxDirectory.Dirty != ToolboxDirtyFlags.None;
            }
        }

        #endregion

        #region Locals

        /// <summary>
        /// Both conditions come from Initialize: iValid once the folder exists, and
        /// iToolboxDirectory once an index has been loaded or built.
        /// </summary>
        private bool iIsLibraryValid()
        {
            if (!iValid)
            {
                return false;
            }

            if (iToolboxDirectory == null)
            {
                return false;
            }
            return true;
        }

        private void iDumpLibrary()
        {
        }

        private void iDumpItem(ToolboxItemBase tib)
        {
            // What is it?
            if (tib is ToolboxDirectory)
            {
                foreach (ToolboxItemBase itembChild in (tib as ToolboxDirectory).Children)
                {
                    iDumpItem(itembChild);
                }
            }
        }

        #endregion

        #region Static Accessors
        /// <summary>
        /// Static: created on first read with the license key and kept for the life of the process.
        /// It is separate from the per-instance manager that getDocManager returns.
        /// </summary>
        public static ISwDMApplication DocManagerApp
        {
            get
            {
                if (iDocManagerApp == null)
                {
                    iDocManagerApp = new SwDMClassFactoryClass().GetApplication(
                        SwVersion.SwDocumentManagerLicenseKey());
                }
                return iDocManagerApp;
            }
        }

        /// <summary>
        /// Shared by all instances. Initialize creates a helper only when this is null, so
        /// assigning it before Initialize chooses the vault helper that every library uses.
        /// </summary>
        public static PDMWEToolBoxUtils PDMUtils
        {
            get { return iPDMUtils; }
            set { iPDMUtils = value; }
        }
        #endregion

        #region Events

        public delegate void LibraryDataChangeHandler();
        /// <summary>
        /// Initialize forwards the root's change event to this one; see the note there on
        /// subscribing before initializing.
        /// </summary>
        public event LibraryDataChangeHandler OnLibraryDataChanged;
        #endregion

        #region ToolboxItemBase

        /// <summary>
        /// The library object has no standard properties or expressions of its own, so this and
        /// Evaluate return null.
        /// </summary>
        public override CfgItemStandardProperties getStandardPropertyInstance(StandardPropertyType stdprt)
        {
            return null;
        }

        public override string Evaluate(string inputExpression)
        {
            return null;
        }

        // The library's only child is its root directory: these forward to it.
        public override string Title
        {
            // Before Initialize, reads give null and writes are dropped; the other forwarding
            // members below behave the same way.
            get { return iToolboxDirectory?.Title; }
            set { if (iToolboxDirectory != null) iToolboxDirectory.Title = value; }
        }

        public override bool Enabled
        {
            get { return iToolboxDirectory != null && iToolboxDirectory.Enabled; }
            set { if (iToolboxDirectory != null) iToolboxDirectory.Enabled = value; }
        }

        public override bool? TriStateEnabled
        {
            get { return iToolboxDirectory?.TriStateEnabled; }
            set { if (iToolboxDirectory != null) iToolboxDirectory.TriStateEnabled = value; }
        }

        public override bool? AllowCustomConfigName
        {
            get { return iToolboxDirectory?.AllowCustomConfigName; }
            set { if (iToolboxDirectory != null) iToolboxDirectory.AllowCustomConfigName = value; }
        }

        public override bool? AllowCustomDesignation
        {
            get { return iToolboxDirectory?.AllowCustomDesignation; }
            set { if (iToolboxDirectory != null) iToolboxDirectory.AllowCustomDesignation = value; }
        }

        public override bool ShowAllowCustomConfigName
        {
            get { return iToolboxDirectory != null && iToolboxDirectory.ShowAllowCustomConfigName; }
        }

        public override bool ShowAllowCustomDesignation
        {
            get { return iToolboxDirectory != null && iToolboxDirectory.ShowAllowCustomDesignation; }
        }

        public override System.Collections.ObjectModel.ObservableCollection<CustomPropertyApplication> CustomProperties
        {
            get { return iToolboxDirectory?.CustomProperties; }
        }

        /// <summary>
        /// Before Initialize, reads give 0 and writes are dropped.
        /// </summary>
        public override int Color
        {
            get { return iToolboxDirectory != null ? iToolboxDirectory.Color : 0; }
            set { if (iToolboxDirectory != null) iToolboxDirectory.Color = value; }
        }

        #endregion

        /// <summary>
        /// Resolves sPath in the hole wizard tree to a hole item and enables or disables the size
        /// row identified by sSize and pitchIn in its size table. eExceptionCaught means the
        /// database could not be opened. A path that is not a hole item, or a size the item
        /// refuses, gives eErrorInvalidArgument. Nothing is saved here.
        /// </summary>
        public  ErrorEnums SetEnabledForHoleWizardSizeItem(string sPath, string sSize, string pitchIn, bool bIsEnabled)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            if (LoadHoleWizard())
            {
                HwHoleItem hwHole = null;
                hwHole = _Hw_tree.GetHoleWizardItemByPath(sPath) as HwHoleItem;
                if(hwHole != null)
                {
                    if (!hwHole.EnableSizeFromSizeTable(sSize, pitchIn, bIsEnabled))
                    {
                        retVal = ErrorEnums.eErrorInvalidArgument;
                    }
                }
                else
                {
                    retVal = ErrorEnums.eErrorInvalidArgument;
                }
            }
            else
            {
                retVal = ErrorEnums.eExceptionCaught;
            }
            return retVal;
        }

        /// <summary>
        /// Read counterpart of SetEnabledForHoleWizardSizeItem: bIsEnabled is filled by the size
        /// table lookup, with the same error mapping.
        /// </summary>
        public  ErrorEnums GetEnabledForHoleWizardSizeItem(string sPath, string sSize, string pitchIn, ref bool bIsEnabled)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            if (LoadHoleWizard())
            {
                HwHoleItem hwHole = null;
                hwHole = _Hw_tree.GetHoleWizardItemByPath(sPath) as HwHoleItem;
                if (hwHole != null)
                {
                    if (!hwHole.GetEnableSizeFromSizeTable(sSize, pitchIn, ref bIsEnabled))
                    {
                        retVal = ErrorEnums.eErrorInvalidArgument;
                    }
                }
                else
                {
                    retVal = ErrorEnums.eErrorInvalidArgument;
                }
            }
            else
            {
                retVal = ErrorEnums.eExceptionCaught;
            }
            return retVal;
        }

        /// <summary>
        /// Takes the HwStandards container among the top node's children (the last one if there are
        /// several) and the standard that stdToDelete resolves to, then deletes that standard, with
        /// its parts if bDeleteParts is set. AppUtils.ToolboxLibrary is pointed at this library
        /// first, and the final Save goes through it, so this library's index is the one saved. The
        /// library is saved only when both the delete and the standards save succeed; otherwise
        /// eFailedToDeleteFile is returned.
        /// </summary>
        public  ErrorEnums DeleteHoleWizardStandard(string stdToDelete, bool bDeleteParts)
        {
            ErrorEnums retVal = ErrorEnums.eFailedToDeleteFile;

            if (LoadHoleWizard())
            {
                HwStandards hwStds = null;
                HwStandard hwStdToDelete = null;
                foreach (HwBase hbase in _Hw_tree.Children)
                {
                    if (hbase is HwStandards)
                    {
                        hwStds = hbase as HwStandards;
                    }
                }

                hwStdToDelete = null;
                hwStdToDelete = _Hw_tree.GetHoleWizardItemByPath(stdToDelete) as HwStandard;
                if (hwStds != null && hwStdToDelete != null)
                {
                    AppUtils.ToolboxLibrary = this;
                    if (hwStds.DeleteStandard(hwStdToDelete, bDeleteParts))
                    {
                        if (hwStds.Save())
                        {
                            retVal = AppUtils.ToolboxLibrary.Save();
                        }
                    }
                }
                else
                {
                    retVal = ErrorEnums.eErrorInvalidArgument;
                }
            }
            else
            {
                retVal = ErrorEnums.eExceptionCaught;
            }
            return retVal;
        }

        /// <summary>
        /// Copies the standard at stdToCopy under the name stdName. Both names must be non-empty
        /// and resolve in the hole wizard tree, and AppUtils.ToolboxLibrary is set to this library
        /// before copying. After CopyStandard succeeds, both names must also resolve as toolbox
        /// items before the standards, the library and AppUtils.ToolboxSettings are saved. A failed
        /// CopyStandard, or a database that will not open, returns eExceptionCaught.
        /// </summary>
        public  ErrorEnums CopyHoleWizardStandard(string stdToCopy, string stdName)
        {
            //our general consensus here is something went wrong inside the else "SaveAs" was Pressed.
            ErrorEnums retVal = ErrorEnums.eExceptionCaught;
            if (LoadHoleWizard())
            {
                HwStandards hwStds = null;
                HwStandard hwStdToCopy = null;
                foreach (HwBase hbase in _Hw_tree.Children)
                {
                    if (hbase is HwStandards)
                    {
                        hwStds = hbase as HwStandards;
                    }
                }

                hwStdToCopy = null;
                hwStdToCopy = _Hw_tree.GetHoleWizardItemByPath(stdToCopy) as HwStandard;
                if (hwStds != null && hwStdToCopy != null && !stdToCopy.Equals(string.Empty) && !stdName.Equals(string.Empty))
                {
                    AppUtils.ToolboxLibrary = this;
                    if (!hwStds.CopyStandard(hwStdToCopy, stdName))
                    {
                        return retVal;
                    }
                    ToolboxItemBase tbDestItem = null;
                    tbDestItem = GetToolboxItemByPath(stdName);
                    ToolboxItemBase tbSrcItem = null;
                    tbSrcItem = GetToolboxItemByPath(stdToCopy);

                    if (tbDestItem != null && tbSrcItem != null)
                    {
                        hwStds.Save();
                        AppUtils.ToolboxLibrary.Save();
                        string sSaveResults = "";
                        AppUtils.ToolboxSettings.Save(ref sSaveResults);
                        retVal = ErrorEnums.eOk;
                    }
                    else
                    {
                        retVal = ErrorEnums.eErrorInvalidArgument;
                    }
                }
                else
                {
                    retVal = ErrorEnums.eErrorInvalidArgument;
                }

            }
            return retVal;
        }

        /// <summary>
        /// Sets the item's tri-state to a definite true or false. eExceptionCaught means the
        /// database could not be opened.
        /// </summary>
        public  ErrorEnums SetEnabledForHoleWizardItem(string sName, bool bIsEnabled)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            if (LoadHoleWizard())
            {
                HwBase hwHole = null;
                hwHole = _Hw_tree.GetHoleWizardItemByPath(sName);
                if (hwHole != null)
                {
                    hwHole.TriStateEnabled = bIsEnabled;
                    // Saved from the top, since the ancestors' state may have changed with it.
                    _Hw_tree.Save();
                }
                else
                {
                    retVal = ErrorEnums.eErrorInvalidArgument;
                }
            }
            else
            {
                retVal = ErrorEnums.eExceptionCaught;
            }
            return retVal;
        }

        /// <summary>
        /// Unlike GetEnabledForToolboxItem, every value other than true or false maps to
        /// eIndeterminate here.
        /// </summary>
        public  ErrorEnums GetEnabledForHoleWizardItem(string sPath, ref CheckBoxTriState_e eTriState)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            if (LoadHoleWizard())
            {
                HwBase hwHole = null;
                hwHole = _Hw_tree.GetHoleWizardItemByPath(sPath);
                if (hwHole != null)
                {
                    if (hwHole.TriStateEnabled == true)
                    {
                        eTriState = CheckBoxTriState_e.eTrue;
                    }
                    else if (hwHole.TriStateEnabled == false)
                    {
                        eTriState = CheckBoxTriState_e.eFalse;
                    }
                    else
                    {
                        eTriState = CheckBoxTriState_e.eIndeterminate;
                    }
                }
                else
                {
                    retVal = ErrorEnums.eErrorInvalidArgument;
                }
            }
            else
            {
                retVal = ErrorEnums.eExceptionCaught;
            }
            return retVal;
        }

        /// <summary>
        /// Imports Excel data into a hole item's data tables. The steps run in order: open the hole
        /// wizard database, load translation resources, resolve the path, populate the item's
        /// configurable items with those resources, then hand off to ApiImportHWItem. A path that
        /// does not name a hole item gives eErrorInvalidArgument.
        /// </summary>
        public  ErrorEnums ApiImportHoleWizardItem(string sHWPath, string importFilePath, bool ReplaceData, bool xlsxErrorFile)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            if (LoadHoleWizard())
            {
                getTooboxResources();
                HwBase hwHole = null;
                hwHole = _Hw_tree.GetHoleWizardItemByPath(sHWPath);
                if (hwHole != null)
                {
                    //FOr Now Work on Hole wizard standard only.
                    if (hwHole is HwHoleItem)
                    {
                        HwHoleItem hw = hwHole as HwHoleItem;
                        hw.populateConfigurableItems(toolboxResource);
                        retVal = ApiImportHWItem(hw, importFilePath, ReplaceData, xlsxErrorFile);
                    }
                    else
                    {
                        retVal = ErrorEnums.eErrorInvalidArgument;
                    }
                }
                else
                {
                    retVal = ErrorEnums.eErrorInvalidArgument;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Excel counts as installed when HKEY_CLASSES_ROOT has an Excel.Application key, the Excel
        /// ProgID; without it errMicrosoftExcelNotInstalled is returned. A missing import file
        /// gives eExcelCouldntOpenFile. importHWdataTableHelper does the work with the current
        /// toolboxResource and PDMUtils, so getTooboxResources must have run and the item must be
        /// populated, as ApiImportHoleWizardItem arranges.
        /// </summary>
        public  ErrorEnums ApiImportHWItem(HwHoleItem hw, string importFilePath, bool ReplaceData, bool xlsxErrorFile)
        {
            ErrorEnums retVal = ErrorEnums.eOk;

            RegistryKey rkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application");
            if (rkey == null)
            {
                return ErrorEnums.errMicrosoftExcelNotInstalled;
            }
            if (File.Exists(importFilePath))
            {
                importHWdataTableHelper importHWobj = new importHWdataTableHelper(hw, importFilePath, toolboxResource, PDMUtils, xlsxErrorFile, ReplaceData);
                retVal = importHWobj.importDataTables();
            }
            else
            {
                return ErrorEnums.eExcelCouldntOpenFile;
            }

            return retVal;
        }

        /// <summary>
        /// Exports a toolbox file's data to a workbook in exportFilePath. The file name is the
        /// part's standard prefix property followed by its title, passed through
        /// StringUtil.ValidateFilename with '-', plus ".xlsx", and a backslash is added to the
        /// folder when missing. Example: folder out becomes out\ followed by that name. Items that
        /// are not files return eErrorInvalidArgument. toolboxResource is passed as it stands; only
        /// getTooboxResources sets it.
        /// </summary>
        public  ErrorEnums ApiExportToolboxItem(string sSourceFilePath, string exportFilePath)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            RegistryKey rkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application");
            if (rkey == null)
            {
                return ErrorEnums.errMicrosoftExcelNotInstalled;
            }
            ToolboxItemBase tbRetFile = null;
            tbRetFile = GetToolboxItemByPath(sSourceFilePath);

            if (tbRetFile is ToolboxFile)
            {
                ToolboxFile tbr = tbRetFile as ToolboxFile;
                apiTBExcelimportExportHelper atbExcelimportExportHelper = new apiTBExcelimportExportHelper(sSourceFilePath, tbr, toolboxResource);
                //put the part number stadnard plus "-" in front and then validate the name
                string filename = StringUtil.ValidateFilename(
                    (tbr.GetProperty(ToolboxProperties.TBOX_StandardPrefix) + tbr.Title), '-');
                    filename = filename + ".xlsx";
                if (!exportFilePath.EndsWith("\\")) 
                    exportFilePath = exportFilePath + "\\";
                string sExportPath = exportFilePath + filename;          
                retVal = atbExcelimportExportHelper.ApiExcelExport(sExportPath);
            }
            else
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }
            return retVal;
        }
        /// <summary>
        /// Imports a toolbox file's data from Excel. importFilePath counts as a file when it ends
        /// in .xlsx or .xls, tested case-sensitively. Otherwise it is treated as a folder and given
        /// the same default name the export builds, so an export and an import given the same
        /// folder use the same file. Example: folder in, for a part whose export name is PQ.xlsx,
        /// resolves to in\PQ.xlsx.
        /// </summary>
        public  ErrorEnums ApiImportToolboxItem(string sSourceFilePath, string importFilePath)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            RegistryKey rkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application");
            if (rkey == null)
            {
                return ErrorEnums.errMicrosoftExcelNotInstalled;
            }
            ToolboxItemBase tbRetFile = null;
            tbRetFile = GetToolboxItemByPath(sSourceFilePath);

            if (tbRetFile is ToolboxFile)
            {
                ToolboxFile tbr = tbRetFile as ToolboxFile;
                apiTBExcelimportExportHelper atbExcelimportExportHelper = new apiTBExcelimportExportHelper(sSourceFilePath, tbr, toolboxResource);
                bool bFilenameNotSet = false;
                if (!importFilePath.EndsWith(".xlsx") && !importFilePath.EndsWith(".xls"))
                {
                    bFilenameNotSet = true;
                }
                if (bFilenameNotSet)
                {
                    if (!importFilePath.EndsWith("\\")) importFilePath = importFilePath + "\\";

                    //put the part number stadnard plus "-" in front and then validate the name
                    string filename = StringUtil.ValidateFilename(
                        (tbr.GetProperty(ToolboxProperties.TBOX_StandardPrefix) + tbr.Title), '-');
                    filename = filename + ".xlsx";
                    importFilePath = importFilePath + filename;
                }
                retVal = atbExcelimportExportHelper.ApiExcelImport(importFilePath);
            }
            else
            {
                retVal = ErrorEnums.eErrorInvalidArgument;
            }
            return retVal;
        }
        /// <summary>
        /// Opens the workbook in a hidden Excel instance with alerts off and appends each worksheet
        /// name in tab order; Excel collections start at 1. It then closes the workbooks and quits,
        /// and calls ReleaseComObject on the application repeatedly until it returns 0.
        /// </summary>
        private void getExcelSheetNames(string Filestrpath, List<string> excelSheetNames)
        {
            Microsoft.Office.Interop.Excel.Application m_ExcelApp;
            Microsoft.Office.Interop.Excel.Workbooks m_Workbooks;
            Microsoft.Office.Interop.Excel.Workbook m_Workbook;

            m_ExcelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            m_ExcelApp.Visible = false;
            m_ExcelApp.DisplayAlerts = false;
            m_Workbooks = m_ExcelApp.Workbooks;
            m_Workbook = m_ExcelApp.Workbooks._Open(
                Filestrpath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            for (int i = 1; i <= m_Workbook.Worksheets.Count; i++)
            {
                // Indexed through m_ExcelApp.Worksheets, which refers to the active workbook, here
                // the one just opened.
                Microsoft.Office.Interop.Excel.Worksheet xlWsNew = m_ExcelApp.Worksheets[i] as Microsoft.Office.Interop.Excel.Worksheet;
                excelSheetNames.Add(xlWsNew.Name);
            }
            m_Workbooks.Close();
            ComObjectUtil.ReleaseComObject(m_Workbook);
            ComObjectUtil.ReleaseComObject(m_Workbooks);
            m_ExcelApp.Quit();
            while (ComObjectUtil.ReleaseComObject(m_ExcelApp) != 0) ;
            m_ExcelApp = null; m_Workbook = null; m_Workbooks = null;

        }
        /// <summary>
        /// Checks the sheet names of an import workbook and records each problem in
        /// errorDesciptionSheeetNm; the return value is false in every case, so callers read the
        /// error object. Names starting with "Sheet" skip the character test, and others containing
        /// a listed special character or a double quote get an error naming the sheet expected at
        /// that position. Then position decides: the first sheet must be sizes, the second thread
        /// data (or screw clearances when there are exactly two sheets), the third screw
        /// clearances. Each is accepted in English, case-insensitively, or as the exact translated
        /// string.
        /// </summary>
        public Boolean CheckSheetNameListOnImport(List<string> sheetsName, importDataTableError errorDesciptionSheeetNm)
        {
            bool bRetVal = false;
            for (int i = 0, len = sheetsName.Count; i < len; i++)
            {
                string sheetName = sheetsName[i].ToString();
                if (!sheetName.StartsWith("Sheet"))  //HWx Wizard contains Default Sheet1/2/3 to Hide Sheet, this shouldn't do any validation check
                {
                    // Example: a sheet named Sizes(2) at position 0 matches on the parentheses and
                    // is reported against Sizes and First Sheet, then again by the position check
                    // below.
                    Regex regSpecialCharacters = new Regex(@"[*@?<>|{}^!#%:'()/\\]");
                    if (regSpecialCharacters.IsMatch(sheetName))
                    {

                        string invalidCharacters = "Excel Sheet name can not contain " + @" \ / : * ? "" ! @ # ^ % [ ] < > ( ) | @ ' { }";
                        string worksheetName = "Sizes";
                        string sheetName2 = "First Sheet";
                        if (i == 1)
                        {
                            if (sheetsName.Count == 1)
                            {
                                worksheetName = "Thread Data /Screw clearance";
                            }
                            else
                                worksheetName = "Thread Data";
                            sheetName2 = "Second Sheet";
                        }
                        if (i == 2)
                        {
                            worksheetName = "Screw clearance";
                            sheetName2 = "Third Sheet";
                        }
                        errorDesciptionSheeetNm.AddError("Sheet: unexpected name or order ", worksheetName, sheetName, sheetName2);
                    }
                    else if (sheetName.Contains("\""))
                    {
                        string invalidCharacters = "Excel Sheet name can not contain " + @" \ / : * ? "" ! @ # ^ % [ ] < > ( ) | @ ' { }";
                        string worksheetName = "Sizes";
                        string sheetName2 = "First Sheet";
                        if (i == 1)
                        {
                            if (sheetsName.Count == 1)
                            {
                                worksheetName = "Thread Data /Screw clearance";
                            }
                            else
                                worksheetName = "Thread Data";
                            sheetName2 = "Second Sheet";
                        }
                        if (i == 2)
                        {
                            worksheetName = "Screw clearance";
                            sheetName2 = "Third Sheet";
                        }
                        errorDesciptionSheeetNm.AddError("Sheet: unexpected name or order ", worksheetName, sheetName, sheetName2);
                    }
                }
                // The English test lower-cases the sheet name but the translated test is exact, so
                // a translated name that differs only in case is reported.
                if (i == 0)
                {
                    if (!sheetName.ToLower().Equals("sizes"))
                    {
                        string worksheetName = toolboxResource.ApiStringTranslator.TranslateString("sizes");
                        if (!sheetName.Equals(worksheetName))
                        {
                            string error = "Sheet: unexpected name or order";
                            string sheetName1 = "Sizes";
                            string sheetName2 = "First Sheet";
                            errorDesciptionSheeetNm.AddError(error, sheetName1, sheetName, sheetName2);
                        }

                    }
                }
                // Example: sheets Sizes and Screw Clearances pass, since two sheets allow either
                // name in second place. Sizes, Screw Clearances, Thread Data reports the second
                // sheet, and the third as well.
                if (i == 1)
                {
                    if (sheetsName.Count == 2)
                    {
                        if (!sheetName.ToLower().Equals("thread data") && !sheetName.ToLower().Equals("screw clearances"))
                        {
                            string worksheetName = toolboxResource.ApiStringTranslator.TranslateString("thread data");
                            string worksheetName2 = toolboxResource.ApiStringTranslator.TranslateString("screw clearances");
                            if (!sheetName.Equals(worksheetName) && !sheetName.Equals(worksheetName2))
                            {
                                string error = "Sheet: unexpected name or order";
                                string sheetName1 = "Thread Data/Screw Clearances";
                                string sheetName2 = "Second Sheet";
                                errorDesciptionSheeetNm.AddError(error, sheetName1, sheetName, sheetName2);
                            }
                        }

                    }
                    else
                    {
                        if (!sheetName.ToLower().Equals("thread data"))
                        {
                            string worksheetName = toolboxResource.ApiStringTranslator.TranslateString("thread data");
                            if (!sheetName.Equals(worksheetName))
                            {
                                string error = "Sheet: unexpected name or order";
                                string sheetName1 = "Thread Data";
                                string sheetName2 = "Second Sheet";
                                errorDesciptionSheeetNm.AddError(error, sheetName1, sheetName, sheetName2);
                            }
                        }
                    }
                }
                // Check the third sheet no matter how many sheets there are, to catch situations where
                // the last sheet is missing and the screw clearances would end up in the second sheet.
                if (i == 2)
                {
                    if (!sheetName.ToLower().Equals("screw clearances"))
                    {
                        string worksheetName = toolboxResource.ApiStringTranslator.TranslateString("screw clearances");
                        if (!sheetName.Equals(worksheetName))
                        {
                            string error = "Sheet: unexpected name or order";
                            string sheetName1 = "Screw Clearances";
                            string sheetName2 = "Third Sheet"; ;
                            errorDesciptionSheeetNm.AddError(error, sheetName1, sheetName, sheetName2);
                        }

                    }
                }
            }
            return bRetVal;
        }
        /// <summary>
        /// Mirror of ApiImportHoleWizardItem for export: open the database, load resources, resolve
        /// and populate the hole item, then ApiExportHWItem writes the workbook.
        /// </summary>
        public  ErrorEnums ApiExportHoleWizardItem(string sHWPath, string exportFilePath)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            if (LoadHoleWizard())
            {
                HwBase hwHole = null;
                getTooboxResources();
                hwHole = _Hw_tree.GetHoleWizardItemByPath(sHWPath);
                if (hwHole != null)
                {
                    //FOr Now Work on Hole wizard standard only.
                    if (hwHole is HwHoleItem)
                    {
                        HwHoleItem hw = hwHole as HwHoleItem;
                        hw.populateConfigurableItems(toolboxResource);
                        retVal = ApiExportHWItem(hw, exportFilePath);
                    }
                    else
                    {
                        retVal = ErrorEnums.eErrorInvalidArgument;
                    }
                }
                else
                {
                    retVal = ErrorEnums.eErrorInvalidArgument;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Writes each data table of a populated hole item to its own worksheet in exportFilePath.
        /// The file name joins the item's ancestor names (below the standards level) and its own
        /// name, translated, with backslashes, then turns the backslashes into underscores:
        /// ancestors A and B with item C give A_B_C.xlsx. The folder must allow adding files,
        /// judged by vault rights for a vault folder and by isDirectoryWriteable otherwise. A new
        /// file is built from a fresh workbook and its default sheets removed. An existing file is
        /// reopened, matching sheets cleared and refilled, others added, and the workbook saved.
        /// </summary>
        public  ErrorEnums ApiExportHWItem(HwHoleItem hw, string exportFilePath)
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            RegistryKey rkey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Excel.Application");
            if (rkey == null)
            {
                return ErrorEnums.errMicrosoftExcelNotInstalled;
            }
            HwBase tmp = hw.Parent as HwBase;
            string sFileName = hw.Name;
            sFileName = toolboxResource.ApiStringTranslator.TranslateString(sFileName);
            // Walks upward from the item's parent. HwTopNode and HwStandards contribute nothing,
            // and a name that already ends in a backslash is used as it is, untranslated.
            while (tmp != null)
            {
                if (!(tmp is HwTopNode) && !(tmp is HwStandards))
                {
                    string sDirName = tmp.Name;
                    if (sDirName != null && !sDirName.EndsWith("\\"))
                    {
                        sDirName = toolboxResource.ApiStringTranslator.TranslateString(sDirName);
                        sDirName += "\\";
                    }
                    sFileName = sDirName + sFileName;
                }
                tmp = tmp.Parent;
            }
            string edit_name = sFileName.Replace("\\", "_");
            edit_name = edit_name + ".xlsx";
            if (!exportFilePath.EndsWith("\\")) exportFilePath = exportFilePath + "\\";
            string sSaveAsDestination = exportFilePath + edit_name;
            string orgDatastorePathName = Path.GetDirectoryName(sSaveAsDestination);

            string orgFileNameAndPath = Path.GetFileName(sSaveAsDestination);
            bool bPdmDstLocalDataStoreExists = false;

            // A folder counts as a vault folder only when PDMUtils passes this check and
            // GetVaultFolder returns a folder for it.
            if (toolboxEPDMUtils.IsValid(PDMUtils))
            {
                if (null != PDMUtils.GetVaultFolder(orgDatastorePathName, false))
                {
                    bPdmDstLocalDataStoreExists = true;
                }
            }
            if (!bPdmDstLocalDataStoreExists)
            {
                if (!isDirectoryWriteable(orgDatastorePathName))
                {
                    return ErrorEnums.eFailedToSaveFile;
                }
            }
            else
            {
                // Rights for this folder are set up before FolderHasAddRight is read.
                PDMUtils.SetupFolderAndFileRights(orgDatastorePathName);
                if (!PDMUtils.FolderHasAddRight)
                {
                    return ErrorEnums.eFailedToSaveFile;
                }
            }

            Microsoft.Office.Interop.Excel.Application m_ExcelApp = null;
            Microsoft.Office.Interop.Excel.Workbooks m_Workbooks;
            Microsoft.Office.Interop.Excel.Workbook m_Workbook;
            
            int dataCount;
            dataCount = hw.GetDataTableCount();
            List<string> sheetsName = new List<string>();
            try
            {
                if (!File.Exists(sSaveAsDestination))
                {
                    string orgFilePathNoExt = Path.GetDirectoryName(sSaveAsDestination);
                    string orgFileNameNoExt = Path.GetFileNameWithoutExtension(sSaveAsDestination);
                    string orgFileExt = Path.GetExtension(sSaveAsDestination);
                    m_ExcelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    m_ExcelApp.Visible = false;
                    m_ExcelApp.DisplayAlerts = false;
                    m_Workbooks = m_ExcelApp.Workbooks;
                    m_Workbook = m_Workbooks.Add(Type.Missing);
                    // The number of sheets a new workbook starts with; the current count minus
                    // this one is how many table sheets have been added so far.
                    int InitworksheetCount = m_Workbook.Worksheets.Count;
                    foreach (ConfigurableItemBase item in hw.ConfigurableItems)
                    {
                        string worksheetName = item.Name;
                        System.Data.DataTable dt = (item as CfgItemHoleWizDataTable).DataTable;
                        if (dt != null)
                        {
                            int worksheetCntDifference = m_Workbook.Worksheets.Count - InitworksheetCount;
                            Microsoft.Office.Interop.Excel.Worksheet workSheet;
                            // Insertion keeps the table order. The first sheet goes in front of
                            // the active default sheet, so it lands at position 1, and each later
                            // one goes after position worksheetCntDifference, the last table sheet
                            // added. Example: with one table sheet added, the next is placed after
                            // sheet 1.
                            if (worksheetCntDifference == 0)
                            {
                                workSheet = (Microsoft.Office.Interop.Excel.Worksheet)m_Workbook.Worksheets.Add(Type.Missing, Type.Missing, 1, Type.Missing);
                            }
                            else
                            { 
                                workSheet = (Microsoft.Office.Interop.Excel.Worksheet)m_Workbook.Worksheets.Add(Type.Missing, m_Workbook.Sheets[worksheetCntDifference], 1, Type.Missing);
                            }    
                            string sheetName = worksheetName;
                            // Excel limits sheet names to 31 characters. Longer names are cut to
                            // their first 30, so a 35-character name becomes 30 characters while a
                            // 31-character one is kept. The reopen path below cuts names the same
                            // way, so it finds the sheets written here.
                            if (sheetName.Length > 31)
                            {
                                sheetName = sheetName.Substring(0, 30);
                            }
                            workSheet.Name = sheetName;
                            workSheet.Activate();
                            int colCount = 0;

                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                // Row 1 gets one header cell per column, except sort_ columns and
                                // the enabled1 and key columns. The caption starts as the column's
                                // Caption, and TranslateString may replace it through its ref
                                // argument, keyed by the English ColumnName.
                                if (!dt.Columns[i].ColumnName.StartsWith("sort_") && !(dt.Columns[i].ColumnName.ToLower().Equals("enabled1")) && !(dt.Columns[i].ColumnName.ToLower().Equals("key")))
                                {
                                    //ColumnName holds English string, Caption holds translated string.
                                    //Use the translated string from the resource file.
                                    string captionName = dt.Columns[i].Caption;
                                    toolboxResource.ApiStringTranslator.TranslateString(dt.Columns[i].ColumnName, ref captionName);
                                    workSheet.Cells[1, colCount + 1] = captionName;
                                    colCount++;

                                }

                            }
                            // Data starts in row 2 (r + 2, since Excel is 1-based). Each cell is
                            // formatted as text ("@") before its value is set, so numbers keep
                            // their exact string form.
                            for (int r = 0; r < dt.Rows.Count; r++)
                            {
                                colCount = 0;
                                for (int i = 0; i < dt.Columns.Count; i++)
                                {
                                    if (dt.Columns[i].ColumnName.ToLower().Equals("enabled"))
                                    {
                                        // Convert.ToBoolean throws on DBNull, so the enabled
                                        // column needs a value in every row; the result is written
                                        // as "0" or "1".
                                        bool dtEnabled = Convert.ToBoolean(dt.Rows[r][i]);
                                        Range strCell1 = workSheet.Cells[r + 2, colCount + 1] as Range;
                                        strCell1.NumberFormat = "@";
                                        if (!dtEnabled)
                                        {
                                            strCell1.set_Value(Type.Missing, "0");
                                        }
                                        else
                                        {
                                            strCell1.set_Value(Type.Missing, "1");
                                        }
                                        colCount++;
                                    }
                                    else if (!dt.Columns[i].ColumnName.ToLower().Equals("enabled1") && !dt.Columns[i].ColumnName.ToLower().Equals("key"))
                                    {
                                        // Integer and double columns are written through ToString,
                                        // which uses the current culture. Other columns are read
                                        // with the as cast, so a value that is not a string is
                                        // written as an empty cell.
                                        if (dt.Columns[i].DataType == Type.GetType("System.Int64") || dt.Columns[i].DataType == Type.GetType("System.Int32"))  //ensures to be stored as string even Int
                                        {
                                            string sVal = dt.Rows[r][i].ToString();
                                            Range strCell1 = workSheet.Cells[r + 2, colCount + 1] as Range;
                                            strCell1.NumberFormat = "@"; //setting the cell type to by an EXCEL thing
                                            strCell1.set_Value(Type.Missing, sVal);
                                            colCount++;
                                        }
                                        else if (dt.Columns[i].DataType == Type.GetType("System.Double"))
                                        {
                                            string sVal = dt.Rows[r][i].ToString();
                                            Range strCell1 = workSheet.Cells[r + 2, colCount + 1] as Range;
                                            strCell1.NumberFormat = "@";
                                            strCell1.set_Value(Type.Missing, sVal);
                                            colCount++;
                                        }
                                        else
                                        {
                                            string sVal = dt.Rows[r][i] as String;
                                            if (String.IsNullOrEmpty(sVal))
                                            {
                                                sVal = "";
                                            }
                                            Range strCell1 = workSheet.Cells[r + 2, colCount + 1] as Range;
                                            strCell1.NumberFormat = "@";
                                            strCell1.set_Value(Type.Missing, sVal);
                                            colCount++;
                                        }
                                    }
                                }
                            }
                            if (sSaveAsDestination != null && sSaveAsDestination != "")
                            {
                                // SaveAs on a sheet saves the whole workbook to the destination;
                                // it runs once per table, each time with the sheets added so far.
                                workSheet.SaveAs(sSaveAsDestination, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                                ComObjectUtil.ReleaseComObject(workSheet);
                            }
                        }
                    }
                    // Closing with true saves the changes once more to sSaveAsDestination before
                    // the workbook is released.
                    m_Workbook.Close(true, sSaveAsDestination, Missing.Value);
                    m_Workbooks.Close();
                    ComObjectUtil.ReleaseComObject(m_Workbook);
                    ComObjectUtil.ReleaseComObject(m_Workbooks);
                    m_ExcelApp.Quit();
                    while (ComObjectUtil.ReleaseComObject(m_ExcelApp) != 0) ;
                    m_ExcelApp = null; m_Workbook = null; m_Workbooks = null;

                    // A separate pass reopens the saved file to delete the default sheets that no
                    // table used.
                    removeUnwantedSheets(sSaveAsDestination);
                }
                else
                {
                    m_ExcelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    m_ExcelApp.Visible = false;
                    m_ExcelApp.DisplayAlerts = false;
                    m_Workbooks = m_ExcelApp.Workbooks;
                    m_Workbook = m_ExcelApp.Workbooks._Open(sSaveAsDestination, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    int worksheetCounter = 0;       
                    foreach (ConfigurableItemBase item in hw.ConfigurableItems)
                    {
                        string worksheetName = item.Name;
                        System.Data.DataTable dt = (item as CfgItemHoleWizDataTable).DataTable;
                        if (dt != null)
                        {                            
                            string sheetName = worksheetName;
                            Microsoft.Office.Interop.Excel.Worksheet workSheet = null;
                            if (sheetName.Length > 31)
                            {
                                sheetName = sheetName.Substring(0, 30);
                            }
                            
                            #region OldSheetRemovalLogic
                            // A sheet already carrying the cut-down name is reused with all of its
                            // cells cleared, so no rows from the earlier export remain. The search
                            // stops at the first match.
                            for (int i = 1; i <= m_Workbook.Worksheets.Count; i++)
                            {
                                Microsoft.Office.Interop.Excel.Worksheet xlWsRemoved = m_ExcelApp.Worksheets[i] as Microsoft.Office.Interop.Excel.Worksheet;
                                if (xlWsRemoved.Name.Equals(sheetName))
                                {
                                    workSheet = xlWsRemoved;
                                    workSheet.Cells.Clear();
                                    break;
                                }
                            }
                            #endregion    

                            if (workSheet == null)
                            {
                                // When no sheet matches, a new one is added before the active
                                // sheet and given the table's name.
                                workSheet = m_ExcelApp.Worksheets.Add(Missing.Value, Missing.Value, 1, Missing.Value) as Microsoft.Office.Interop.Excel.Worksheet;
                                workSheet.Name = sheetName;
                            }
                            workSheet.Activate();
                            int colCount = 0;                            
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                if (!dt.Columns[i].ColumnName.StartsWith("sort_") && !(dt.Columns[i].ColumnName.ToLower().Equals("enabled1")) && !(dt.Columns[i].ColumnName.ToLower().Equals("key")))
                                {
                                    //ColumnName holds English string, Caption holds translated string.
                                    //Use the translated string from the resource file.
                                    string colString = dt.Columns[i].Caption;
                                    toolboxResource.ApiStringTranslator.TranslateString(dt.Columns[i].ColumnName, ref colString);
                                    workSheet.Cells[1, colCount + 1] = colString;
                                    
                                    colCount++;
                                }
                            }
                            colCount = 0;
                            for (int r = 0; r < dt.Rows.Count; r++)
                            {
                                colCount = 0;
                                for (int i = 0; i < dt.Columns.Count; i++)
                                {
                                    if (dt.Columns[i].ColumnName.ToLower().Equals("enabled"))
                                    {
                                        bool dtEnabled = Convert.ToBoolean(dt.Rows[r][i]);
                                        Range strCell1 = workSheet.Cells[r + 2, colCount + 1] as Range;
                                        strCell1.NumberFormat = "@";
                                        if (!dtEnabled)
                                        {
                                            strCell1.set_Value(Type.Missing, "0");
                                        }
                                        else
                                        {
                                            strCell1.set_Value(Type.Missing, "1");
                                        }
                                        colCount++;
                                    }
                                    else if (!dt.Columns[i].ColumnName.ToLower().Equals("enabled1") && !dt.Columns[i].ColumnName.ToLower().Equals("key"))
                                    {
                                        if (dt.Columns[i].DataType == Type.GetType("System.Int64") || dt.Columns[i].DataType == Type.GetType("System.Int32"))  //ensures to be stored as string even Int
                                        {
                                            string sVal = dt.Rows[r][i].ToString();
                                            Range strCell1 = workSheet.Cells[r + 2, colCount + 1] as Range;
                                            strCell1.NumberFormat = "@";
                                            strCell1.set_Value(Type.Missing, sVal);
                                            colCount++;
                                        }
                                        else if (dt.Columns[i].DataType == Type.GetType("System.Double"))
                                        {
                                            string sVal = dt.Rows[r][i].ToString();
                                            Range strCell1 = workSheet.Cells[r + 2, colCount + 1] as Range;
                                            strCell1.NumberFormat = "@";
                                            strCell1.set_Value(Type.Missing, sVal);
                                            colCount++;
                                        }
                                        else
                                        {
                                            string sVal = dt.Rows[r][i] as String;
                                            if (String.IsNullOrEmpty(sVal))
                                            {
                                                sVal = "";
                                            }
                                            Range strCell1 = workSheet.Cells[r + 2, colCount + 1] as Range;
                                            strCell1.NumberFormat = "@";
                                            strCell1.set_Value(Type.Missing, sVal);
                                            colCount++;
                                        }
                                    }
                                }
                            }
                            worksheetCounter++;
                        }
                    }
                    // Saved in place. Sheets that match no table are left as they were.
                    m_Workbook.Save();
                    m_Workbooks.Close();
                    ComObjectUtil.ReleaseComObject(m_Workbook);
                    ComObjectUtil.ReleaseComObject(m_Workbooks);
                    m_ExcelApp.Quit();
                    while (ComObjectUtil.ReleaseComObject(m_ExcelApp) != 0) ;
                    m_ExcelApp = null; m_Workbook = null; m_Workbooks = null;
                }


            }
            catch (Exception exc)
            {
                // On any exception Excel is quit and released, and eExceptionCaught is returned.
                string errorMessage = "  exception caught " + exc.Message;
                retVal = ErrorEnums.eExceptionCaught;
                if (m_ExcelApp != null)
                {
                    m_ExcelApp.Quit();
                    while (ComObjectUtil.ReleaseComObject(m_ExcelApp) != 0) ;
                }
                m_ExcelApp = null;
            }

            return retVal;
        }
        /// <summary>
        /// Reopens filename and deletes the worksheets named exactly Sheet1, Sheet2 or Sheet3, the
        /// default names in a new workbook, then saves. The loop runs from the last sheet down, so
        /// each deletion shifts only sheets already visited.
        /// </summary>
        private void removeUnwantedSheets(string filename)
        {
            Microsoft.Office.Interop.Excel.Application m_ExcelApp;
            Microsoft.Office.Interop.Excel.Workbooks m_Workbooks;
            Microsoft.Office.Interop.Excel.Workbook m_Workbook;

            m_ExcelApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
            m_ExcelApp.Visible = false;
            m_ExcelApp.DisplayAlerts = false;
            m_Workbooks = m_ExcelApp.Workbooks;
            m_Workbook = m_ExcelApp.Workbooks._Open(filename, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            for (int i = m_Workbook.Worksheets.Count; i >= 1; i--)
            {
                Microsoft.Office.Interop.Excel.Worksheet xlWsRemoved = m_ExcelApp.Worksheets[i] as Microsoft.Office.Interop.Excel.Worksheet;
                if (xlWsRemoved.Name.StartsWith("Sheet"))
                {
                    if (xlWsRemoved.Name.Equals("Sheet1") || xlWsRemoved.Name.Equals("Sheet2") || xlWsRemoved.Name.Equals("Sheet3"))
                    {
                        xlWsRemoved.Delete();
                    }
                }
            }
            m_Workbook.Save();
            m_Workbooks.Close();
            ComObjectUtil.ReleaseComObject(m_Workbook);
            ComObjectUtil.ReleaseComObject(m_Workbooks);
            m_ExcelApp.Quit();
            while (ComObjectUtil.ReleaseComObject(m_ExcelApp) != 0) ;
            m_ExcelApp = null; m_Workbook = null; m_Workbooks = null;
        }
        /// <summary>
        /// Checks in two stages. First it reads the directory's explicit and inherited access rules
        /// as SIDs. Each rule that covers WriteData and for which principal.IsInRole is true
        /// counts: a Deny returns false at once, an Allow sets write. So one Allow and one Deny
        /// give false in either order, and no matching rule gives false. Then, if write is set, a
        /// randomly named file is created with DeleteOnClose, and failing to create it returns
        /// false. Being unable to read the rules also returns false.
        /// </summary>
        internal Boolean isDirectoryWriteable(string path)
        {
            Boolean write = false;
            try
            { // Get a WindowsPrincipal object representing the current windows user.

                WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(currentUser);

                // Get the collection of access rules representing the
                // permissions for the current directory.
                AuthorizationRuleCollection col = System.IO.Directory.GetAccessControl(path).GetAccessRules(true, true, typeof(SecurityIdentifier));

                // Iterate over each rule contained within the collection.
                foreach (AuthorizationRule rule in col)
                {
                    // Convert the current rule to a FileSystemAccessRule.
                    FileSystemAccessRule accessRule = rule as FileSystemAccessRule;

                    // If the rule is null, continue to the next iteration.
                    if (accessRule == null)
                        continue;

                    // Is the current user in the rule's role and does the rule cover writing data?
                    if (principal.IsInRole(rule.IdentityReference as SecurityIdentifier) &&
                        (FileSystemRights.WriteData & accessRule.FileSystemRights) == FileSystemRights.WriteData)
                    {
                        if (accessRule.AccessControlType == AccessControlType.Allow)
                        {
                            write = true;
                        }
                        else if (accessRule.AccessControlType == AccessControlType.Deny)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
            catch (PlatformNotSupportedException)
            {
                // No access rules on this platform (Mono): the trial file below decides.
                write = true;
            }
            if (write)
            {
                try
                {
                    // The probe file is created with a buffer size of 1 and DeleteOnClose, so it
                    // is removed when disposed.
                    using (System.IO.File.Create(System.IO.Path.Combine(path, System.IO.Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                    {
                    }
                }
                catch
                {
                    return false;
                }
            }
            return write;
        }

        /// <summary>
        /// Makes sure the hole wizard database is open and builds the item tree on first use, once
        /// per library. Returns true whenever OpenDatabase succeeds. When it fails, returns false
        /// unless a database and a tree are both already present.
        /// </summary>
        internal bool LoadHoleWizard()
        {
            // Load the toolbox standards database
            // and load all edm data for the part that belongs to it
            if (OpenDatabase())
            {
                if (_the_database != null)
                {
                    // Load part tree
                    if (_Hw_tree == null)
                    {
                        _Hw_tree = new HwTopNode(_the_database);
                    }
                }
            }
            else
            { // Bad database
                if (_the_database == null || _Hw_tree == null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the database on the first call only; later calls return true at once. The registry
        /// flag UseSQLITEDB chooses between the two database file names from AppUtils, and the same
        /// flag is passed to DbDatabase. A failed Open resets the field so the next call tries
        /// again; any exception returns false.
        /// </summary>
        internal bool OpenDatabase()
        {
            try
            {
                if (_the_database == null)
                {
                    bool bUseSQL = false;
                    TbReg reg = new TbReg("Solidworks Toolbox Browser");
                    reg.GetBoolValue("UseSQLITEDB", ref bUseSQL);

                    string sDBName = string.Empty;

                    if(bUseSQL)
                    {
                        sDBName = AppUtils.GetToolboxSQLiteDatabaseFilename();
                    }
                    else
                    {
                        sDBName = AppUtils.GetToolboxDatabaseFilename();
                    }

                    _the_database = new DbDatabase(sDBName, bUseSQL);

                    string msg = "";


                    if (!_the_database.Open(false, ref msg))
                    {
                        _the_database = null;
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Replaces the per-instance manager. The tree receives it when Initialize or Save next
        /// hands the manager over.
        /// </summary>
        public void setDocManager(ISwDMApplication pDocManager)
        {
            pGLOBALDocManagerApp = pDocManager;
        }
        /// <summary>
        /// Lets callers of InitializeWIthOutCheck supply a manager, since that path never creates
        /// one.
        /// </summary>
        public void createDocManager()
        {
            //only creates the doc manager if there isn't one set.
            if (pGLOBALDocManagerApp == null)
            {
                pGLOBALDocManagerApp = new SwDMClassFactoryClass().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
            }
        }
        /// <summary>
        /// Releases the COM manager and clears the field, so the next createDocManager or
        /// Initialize creates a new one.
        /// </summary>
        public void deleteDocManager()
        {
            if (pGLOBALDocManagerApp != null)
            {
                // Release the resoruces
                ComObjectUtil.ReleaseComObject(pGLOBALDocManagerApp);
                pGLOBALDocManagerApp = null;
            }
        }
        /// <summary>
        /// Returns the per-instance manager: null until it is created or set.
        /// </summary>
        public ISwDMApplication getDocManager()
        {
            return pGLOBALDocManagerApp;
        }
    }
}

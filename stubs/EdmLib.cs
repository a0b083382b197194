// Stand-in for the PDM vault client library (the EdmLib interop namespace). No vault server can be
// had here, so this is a small working replacement, on local disk, with the members src calls.
//
// Vault view: a local folder that holds a marker file named ".vault" whose first line is the
// vault's name (a test makes a view by writing that file). GetVaultNameFromPath finds the view of
// a path by looking for the marker in the path and its parents; the login (EdmInternal) then
// signs in to that view by name.
// Store (the server's archive): the folder "<view>.vaultstore" beside the view, so that nothing of
// it shows in the view. It persists between runs:
//   items         "next<TAB>id", then one folder or file a line:
//                 "folder|file<TAB>id<TAB>parent folder id<TAB>version<TAB>locking user id<TAB>name"
//                 (the view itself is folder 1; version 0: never checked in; user 0: unlocked)
//   v<id>.<n>     version n of file <id>
//   users         one login name a line; a user's id is its line number. Signing in adds the
//                 Windows user.
//   dictionaries  "dictionary<TAB>key<TAB>value" a line (read only: src writes none)
// A folder or file is in the vault once added (CreateFolderPath, AddFile, CopyFile, batch add).
// A new file is locked (checked out) by the signed-in user, with no version yet. A check-in
// (UnlockFile, batch unlock) stores the local file as one version more and unlocks it; UndoLockFile
// unlocks and, when asked, brings the latest version back. A get (batch get) copies the latest
// version into the view where the local file is missing or differs, unless the signed-in user has
// it checked out; with the lock flag (2) it checks the file out too. Its file list counts the files
// it checked out (flag 1) and those it copied (flag 2). Deleting, renaming and moving act on the view
// as well. Rights are all granted. Local files are never made read-only. Comments are not kept.
// Failures throw COMException with the vault's HRESULTs (src's EdmErrorCode values).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace EdmLib
{
    public enum EdmUtility
    {
        EdmUtil_BatchGet,
        EdmUtil_BatchUnlock,
        EdmUtil_BatchList,
        EdmUtil_BatchAdd
    }

    public enum EdmObjectType
    {
        EdmObject_File = 1
    }

    public struct EdmSelItem
    {
        public int mlDocID;     // file id, or 0 for every file under the folder
        public int mlProjID;    // folder id
    }

    public struct EdmListFile
    {
        public int mlFileID;
        public int mlFolderID;
        public int mlParam;     // the value given to IEdmBatchListing.AddFile
    }

    public struct EdmFileInfo
    {
        public int mlFileID;
        public int mlFolderID;
    }

    public struct EdmListCol
    {
    }

    public interface IEdmVault7
    {
        IEdmFile5 GetFileFromPath(string bsPath, out IEdmFolder5 poRetParentFolder);
        IEdmFolder5 GetFolderFromPath(string bsPath);
        IEdmFolder5 RootFolder { get; }
        string GetVaultNameFromPath(string bsPath);
        void GetVersion(ref int plMajorVersion, ref int plMinorVersion);
        bool IsLoggedIn { get; }
        IEdmDictionary5 GetDictionary(string bsName, bool bCreate);
        object CreateUtility(EdmUtility eType);
        object GetObject(EdmObjectType eType, int lObjectID);
    }

    public interface IEdmVault11 : IEdmVault7
    {
        int GetLoggedInWindowsUserID(string bsVaultName);
    }

    public interface EdmVault5 : IEdmVault7
    {
    }

    public interface IEdmUserMgr5
    {
        IEdmUser5 GetUser(ref object poUserName);
    }

    public interface IEdmUser5
    {
        int ID { get; }
    }

    public interface IEdmDictionary5
    {
        bool StringGetAt(string bsKey, out string pbsValue);
    }

    public interface IEdmFolder5
    {
        int ID { get; }
        string LocalPath { get; }
        IEdmFolder5 ParentFolder { get; }
        IEdmFile5 GetFile(string bsFileName);
        int AddFile(int hParentWnd, string bsSrcPath, string bsNewName, int lFlags);
        int CopyFile(int lSrcFileID, int lSrcFolderID, int hParentWnd, string bsNewName, int lFlags);
        IEdmFolder5 CreateFolderPath(string bsRelativePath, int hParentWnd);
        void DeleteFolder(int hParentWnd, int lFolderID, bool bDeleteLocal);
        void DeleteFile(int hParentWnd, int lFileID, bool bDeleteLocal);
        bool HasRightsEx(int lRights, int lFileID);
    }

    public interface IEdmFolder6 : IEdmFolder5
    {
        void Rename(int hParentWnd, string bsNewName, int lFlags);
        void Move(int hParentWnd, int lNewParentFolderID, int lFlags);
    }

    public interface IEdmFile5
    {
        int ID { get; }
        bool IsLocked { get; }
        int LockedByUserID { get; }
        int CurrentVersion { get; }
        void Rename(int hParentWnd, string bsNewName, bool bFlag);
        void UnlockFile(int hParentWnd, string bsComment, int lFlags, object poCallback);
        void UndoLockFile(int hParentWnd, bool bGetLatestVersion);
        string GetLocalPath(int lFolderID);
    }

    public interface IEdmFile6 : IEdmFile5
    {
        void Move(int hParentWnd, int lSrcFolderID, int lDestFolderID, int lFlags);
    }

    public interface IEdmSelectionList5
    {
        int Count { get; }
    }

    /// <summary>
    /// Told of a batch check-in's progress by IEdmBatchUnlock.UnlockFiles.
    /// </summary>
    public interface IEdmUnlockOpCallback
    {
        /// <summary>Called once, before the first file, with the number of files to check in.</summary>
        void ProgressBegin(int lSteps);
        /// <summary>Called after each file is checked in (lStep counts from 1); false stops the batch.</summary>
        bool ProgressStep(int lStep, string bsPath);
    }

    public interface IEdmBatchGet
    {
        void AddSelection(EdmVault5 poVault, ref EdmSelItem[] ppoSelection);
        void CreateTree(int hParentWnd, int lFlags);
        void GetFiles(int hParentWnd, object poCallback);
        IEdmSelectionList5 GetFileList(int lFlags);
    }

    public interface IEdmBatchUnlock
    {
        void AddSelection(EdmVault5 poVault, ref EdmSelItem[] ppoSelection);
        void CreateTree(int hParentWnd, int lFlags, IEdmUnlockOpCallback poCallback);
        void UnlockFiles(int hParentWnd, IEdmUnlockOpCallback poCallback);
    }

    public interface IEdmBatchListing
    {
        void AddFile(string bsPath, DateTime oDate, int lParam, int lFlags);
        void CreateList(string bsColumns, ref EdmListCol[] ppoColumns);
        void GetFiles(ref EdmListFile[] ppoFiles);
    }

    public interface IEdmBatchAdd
    {
        void AddFileFromVaultToPath(int lSrcFileID, int lSrcFolderID, string bsDestFolder, int lReserved, string bsNewName, int lFlags);
        void AddFileFromPathToPath(string bsSrcPath, string bsDestFolder, int lReserved, string bsNewName, int lFlags);
        void CommitAdd(int hParentWnd, ref EdmFileInfo[] ppoCreated, int lFlags, object poCallback);
    }

    /// <summary>
    /// The vault client: one view, signed in through EdmInternal.
    /// </summary>
    public class EdmVault5Class : EdmVault5, IEdmVault11, IEdmUserMgr5, EdmInternal.EdmVaultInternal, EdmInternal.IEdmVaultInternal2
    {
        internal const int E_EDM_LOGIN_FAILED = unchecked((int)0x80040200);
        internal const int E_EDM_NOT_LOGGED_IN = unchecked((int)0x80040204);
        internal const int E_EDM_NAME_ALREADY_EXISTS = unchecked((int)0x8004020F);
        internal const int E_EDM_FILE_NOT_LOCKED_BY_YOU = unchecked((int)0x80040210);
        internal const int E_EDM_LOCKED_BY_ANOTHER_USER = unchecked((int)0x80040212);
        internal const int E_EDM_FILE_NOT_FOUND = unchecked((int)0x80040213);
        internal const int E_EDM_FOLDER_NOT_FOUND = unchecked((int)0x80040214);
        internal const int E_EDM_KEY_NOT_FOUND = unchecked((int)0x8004022B);

        private string m_sViewName;
        private string m_sViewRoot;
        private bool m_bLoggedIn;
        private int m_nUserID; // the signed-in user, who locks files

        internal static COMException Error(int nHResult, string sWhat)
        {
            return new COMException(sWhat, nHResult);
        }

        internal int UserID
        {
            get { return m_nUserID; }
        }

        internal VaultStore Store()
        {
            if (!m_bLoggedIn)
            {
                throw Error(E_EDM_NOT_LOGGED_IN, "Not logged in to a vault");
            }
            return new VaultStore(m_sViewRoot);
        }

        public string GetVaultNameFromPath(string bsPath)
        {
            string sDir = string.IsNullOrEmpty(bsPath) ? null : VaultStore.FullPath(bsPath);
            for (; !string.IsNullOrEmpty(sDir); sDir = Path.GetDirectoryName(sDir))
            {
                string sMarker = Path.Combine(sDir, ".vault");
                if (File.Exists(sMarker))
                {
                    string sName = (File.ReadLines(sMarker).FirstOrDefault() ?? "").Trim();
                    if (!m_bLoggedIn)
                    {
                        m_sViewName = sName;
                        m_sViewRoot = sDir;
                    }
                    return sName;
                }
            }
            throw Error(E_EDM_KEY_NOT_FOUND, "No vault view holds " + bsPath);
        }

        // The sign-in (EdmInternal): no key is checked or kept.
        public void IntLgnAuto(string bsKey, string bsVaultName, int hParentWnd)
        {
            if (m_sViewRoot == null || !string.Equals(bsVaultName, m_sViewName, StringComparison.OrdinalIgnoreCase))
            {
                throw Error(E_EDM_LOGIN_FAILED, "No vault view named " + bsVaultName);
            }
            m_bLoggedIn = true;
            m_nUserID = FindUser(Environment.UserName, true);
        }

        // Signs in again as the given user; no key is checked or kept.
        public void Clone2(string bsKey, int lUserID, string bsLoginName, string bsReserved, bool bFlag)
        {
            Store();
            m_nUserID = lUserID;
        }

        public void GetVersion(ref int plMajorVersion, ref int plMinorVersion)
        {
            // The client version that has the automatic login src asks for.
            plMajorVersion = 16;
            plMinorVersion = 0;
        }

        public bool IsLoggedIn
        {
            get { return m_bLoggedIn; }
        }

        public int GetLoggedInWindowsUserID(string bsVaultName)
        {
            return FindUser(Environment.UserName, true);
        }

        public IEdmUser5 GetUser(ref object poUserName)
        {
            int nID = FindUser(poUserName.ToString(), false);
            return (nID > 0) ? new EdmUser(nID) : null;
        }

        // A user's id is its line number in the store's users file; 0 when absent and not added.
        private int FindUser(string sName, bool bAdd)
        {
            string sUsers = Path.Combine(Store().Dir, "users");
            List<string> users = File.Exists(sUsers) ? File.ReadAllLines(sUsers).ToList() : new List<string>();
            int nIndex = users.FindIndex(s => string.Equals(s, sName, StringComparison.OrdinalIgnoreCase));
            if (nIndex < 0 && bAdd)
            {
                users.Add(sName);
                File.WriteAllLines(sUsers, users);
                nIndex = users.Count - 1;
            }
            return nIndex + 1;
        }

        public IEdmDictionary5 GetDictionary(string bsName, bool bCreate)
        {
            return new EdmDictionary(Path.Combine(Store().Dir, "dictionaries"), bsName);
        }

        public IEdmFile5 GetFileFromPath(string bsPath, out IEdmFolder5 poRetParentFolder)
        {
            VaultItem it = Store().Find(bsPath);
            poRetParentFolder = (it != null && it.IsFile) ? new EdmFolder(this, it.ParentID) : null;
            return (poRetParentFolder != null) ? new EdmFile(this, it.ID) : null;
        }

        public IEdmFolder5 GetFolderFromPath(string bsPath)
        {
            VaultItem it = Store().Find(bsPath);
            return (it != null && !it.IsFile) ? new EdmFolder(this, it.ID) : null;
        }

        public IEdmFolder5 RootFolder
        {
            get
            {
                Store();
                return new EdmFolder(this, VaultStore.RootID);
            }
        }

        public object CreateUtility(EdmUtility eType)
        {
            switch (eType)
            {
                case EdmUtility.EdmUtil_BatchGet:
                    return new EdmBatchGet(this);
                case EdmUtility.EdmUtil_BatchUnlock:
                    return new EdmBatchUnlock(this);
                case EdmUtility.EdmUtil_BatchList:
                    return new EdmBatchListing(this);
                default:
                    return new EdmBatchAdd(this);
            }
        }

        public object GetObject(EdmObjectType eType, int lObjectID)
        {
            Store().Get(lObjectID, true);
            return new EdmFile(this, lObjectID);
        }

        #region Vault operations shared by the folders, files and batches (the caller saves the store)
        // Adds sSource to the folder as sName, locked by the signed-in user, with no version yet.
        internal int AddFile(VaultStore s, int nFolderID, string sSource, string sName)
        {
            s.Get(nFolderID, false);
            if (s.Child(nFolderID, sName) != null)
            {
                throw Error(E_EDM_NAME_ALREADY_EXISTS, sName);
            }
            VaultItem it = new VaultItem { IsFile = true, ID = s.NextID++, ParentID = nFolderID, Name = sName, LockedBy = m_nUserID };
            s.Items.Add(it);
            string sLocal = s.LocalPath(it);
            if (!string.Equals(VaultStore.FullPath(sSource), sLocal, StringComparison.OrdinalIgnoreCase))
            {
                CopyOver(sSource, sLocal);
            }
            return it.ID;
        }

        // Creates each missing folder of the relative path below folder it, in the vault and the view.
        internal VaultItem CreateFolderPath(VaultStore s, VaultItem it, string sRelativePath)
        {
            foreach (string sName in sRelativePath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                VaultItem child = s.Child(it.ID, sName);
                if (child == null)
                {
                    child = new VaultItem { ID = s.NextID++, ParentID = it.ID, Name = sName };
                    s.Items.Add(child);
                }
                else if (child.IsFile)
                {
                    throw Error(E_EDM_NAME_ALREADY_EXISTS, sName);
                }
                it = child;
                Directory.CreateDirectory(s.LocalPath(it));
            }
            return it;
        }

        // The vault folder at an absolute path in the view, created if missing.
        internal VaultItem FolderAt(VaultStore s, string sPath)
        {
            string sFull = VaultStore.FullPath(sPath);
            if (!(sFull + Path.DirectorySeparatorChar).StartsWith(s.Root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw Error(E_EDM_FOLDER_NOT_FOUND, sPath + " is outside the vault view");
            }
            return CreateFolderPath(s, s.Get(VaultStore.RootID, false), sFull.Substring(s.Root.Length));
        }

        internal void CheckIn(VaultStore s, VaultItem it)
        {
            MustHoldLock(it);
            CopyOver(s.LocalPath(it), s.VersionPath(it, it.Version + 1));
            it.Version++;
            it.LockedBy = 0;
        }

        internal void UndoLock(VaultStore s, VaultItem it, bool bGetLatest)
        {
            MustHoldLock(it);
            it.LockedBy = 0;
            if (bGetLatest && it.Version > 0)
            {
                CopyOver(s.VersionPath(it, it.Version), s.LocalPath(it));
            }
        }

        private void MustHoldLock(VaultItem it)
        {
            if (it.LockedBy != m_nUserID)
            {
                throw Error(E_EDM_FILE_NOT_LOCKED_BY_YOU, it.Name);
            }
        }

        // Returns true when the latest version was copied into the view.
        internal bool GetLatest(VaultStore s, VaultItem it, bool bLock)
        {
            if (it.LockedBy == m_nUserID)
            {
                return false; // the local file is the user's working copy
            }
            if (bLock && it.LockedBy != 0)
            {
                throw Error(E_EDM_LOCKED_BY_ANOTHER_USER, it.Name);
            }
            string sLocal = s.LocalPath(it);
            bool bGet = it.Version > 0 && !(File.Exists(sLocal) &&
                        File.ReadAllBytes(sLocal).SequenceEqual(File.ReadAllBytes(s.VersionPath(it, it.Version))));
            if (bGet)
            {
                CopyOver(s.VersionPath(it, it.Version), sLocal);
            }
            if (bLock)
            {
                it.LockedBy = m_nUserID;
            }
            return bGet;
        }

        // Removes a file, or a folder with all below it, from the vault and its versions.
        internal void Delete(VaultStore s, VaultItem it, bool bDeleteLocal)
        {
            foreach (VaultItem child in s.Children(it.ID).ToList())
            {
                Delete(s, child, bDeleteLocal);
            }
            string sLocal = s.LocalPath(it);
            for (int n = 1; n <= it.Version; n++)
            {
                File.Delete(s.VersionPath(it, n));
            }
            if (bDeleteLocal && it.IsFile && File.Exists(sLocal))
            {
                File.SetAttributes(sLocal, FileAttributes.Normal);
                File.Delete(sLocal);
            }
            else if (bDeleteLocal && !it.IsFile && Directory.Exists(sLocal))
            {
                Directory.Delete(sLocal, true);
            }
            s.Items.Remove(it);
        }

        // Renames or moves a file or folder, in the vault and the view.
        internal void Relocate(VaultStore s, VaultItem it, int nParentID, string sName)
        {
            s.Get(nParentID, false);
            VaultItem other = s.Child(nParentID, sName);
            if (other != null && other != it)
            {
                throw Error(E_EDM_NAME_ALREADY_EXISTS, sName);
            }
            string sOld = s.LocalPath(it);
            it.ParentID = nParentID;
            it.Name = sName;
            string sNew = s.LocalPath(it);
            if (sOld != sNew && (File.Exists(sOld) || Directory.Exists(sOld)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sNew));
                if (it.IsFile)
                {
                    File.Move(sOld, sNew);
                }
                else
                {
                    Directory.Move(sOld, sNew);
                }
            }
        }

        internal static void CopyOver(string sFrom, string sTo)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(sTo));
            if (File.Exists(sTo))
            {
                File.SetAttributes(sTo, FileAttributes.Normal);
            }
            File.Copy(sFrom, sTo, true);
            File.SetAttributes(sTo, FileAttributes.Normal);
        }
        #endregion
    }

    /// <summary>
    /// A folder or file of the store's items file.
    /// </summary>
    internal class VaultItem
    {
        public bool IsFile;
        public int ID;
        public int ParentID;
        public int Version;
        public int LockedBy;
        public string Name;
    }

    /// <summary>
    /// The store of one view, read whole from disk; Save writes the items back.
    /// </summary>
    internal class VaultStore
    {
        public const int RootID = 1;
        public readonly string Root;
        public readonly string Dir;
        public int NextID = RootID + 1;
        public readonly List<VaultItem> Items = new List<VaultItem>();

        public VaultStore(string sRoot)
        {
            Root = sRoot;
            Dir = sRoot + ".vaultstore";
            Directory.CreateDirectory(Dir);
            string sItems = Path.Combine(Dir, "items");
            if (!File.Exists(sItems))
            {
                Items.Add(new VaultItem { ID = RootID, Name = "" });
                return;
            }
            foreach (string sLine in File.ReadAllLines(sItems))
            {
                string[] a = sLine.Split('\t');
                if (a[0] == "next")
                {
                    NextID = int.Parse(a[1]);
                    continue;
                }
                Items.Add(new VaultItem { IsFile = a[0] == "file", ID = int.Parse(a[1]), ParentID = int.Parse(a[2]),
                                          Version = int.Parse(a[3]), LockedBy = int.Parse(a[4]), Name = a[5] });
            }
        }

        public void Save()
        {
            List<string> lines = new List<string> { "next\t" + NextID };
            foreach (VaultItem it in Items)
            {
                lines.Add(string.Join("\t", it.IsFile ? "file" : "folder", it.ID, it.ParentID, it.Version, it.LockedBy, it.Name));
            }
            File.WriteAllLines(Path.Combine(Dir, "items"), lines);
        }

        // Windows paths (backslashes) are taken on any system.
        public static string FullPath(string sPath)
        {
            return Path.GetFullPath(sPath.Replace('\\', '/')).TrimEnd('/', '\\');
        }

        public VaultItem Get(int nID, bool bFile)
        {
            VaultItem it = Items.Find(i => i.ID == nID && i.IsFile == bFile);
            if (it == null)
            {
                throw EdmVault5Class.Error(bFile ? EdmVault5Class.E_EDM_FILE_NOT_FOUND : EdmVault5Class.E_EDM_FOLDER_NOT_FOUND,
                                           "No vault " + (bFile ? "file " : "folder ") + nID);
            }
            return it;
        }

        public IEnumerable<VaultItem> Children(int nFolderID)
        {
            return Items.Where(i => i.ParentID == nFolderID);
        }

        public VaultItem Child(int nFolderID, string sName)
        {
            return Children(nFolderID).FirstOrDefault(i => string.Equals(i.Name, sName, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<VaultItem> FilesUnder(int nFolderID)
        {
            foreach (VaultItem it in Children(nFolderID).ToList())
            {
                if (it.IsFile)
                {
                    yield return it;
                }
                else
                {
                    foreach (VaultItem file in FilesUnder(it.ID))
                    {
                        yield return file;
                    }
                }
            }
        }

        public string LocalPath(VaultItem it)
        {
            return (it.ID == RootID) ? Root : Path.Combine(LocalPath(Get(it.ParentID, false)), it.Name);
        }

        public string VersionPath(VaultItem it, int nVersion)
        {
            return Path.Combine(Dir, "v" + it.ID + "." + nVersion);
        }

        // The folder or file at an absolute path, or null when it is not in the vault.
        public VaultItem Find(string sPath)
        {
            string sFull = FullPath(sPath);
            if (!(sFull + Path.DirectorySeparatorChar).StartsWith(Root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            VaultItem it = Get(RootID, false);
            foreach (string sName in sFull.Substring(Root.Length).Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                it = (it == null || it.IsFile) ? null : Child(it.ID, sName);
            }
            return it;
        }
    }

    internal class EdmUser : IEdmUser5
    {
        private readonly int m_nID;

        public EdmUser(int nID)
        {
            m_nID = nID;
        }

        public int ID
        {
            get { return m_nID; }
        }
    }

    internal class EdmDictionary : IEdmDictionary5
    {
        private readonly string m_sFile;
        private readonly string m_sName;

        public EdmDictionary(string sFile, string sName)
        {
            m_sFile = sFile;
            m_sName = sName;
        }

        public bool StringGetAt(string bsKey, out string pbsValue)
        {
            pbsValue = null;
            if (File.Exists(m_sFile))
            {
                foreach (string sLine in File.ReadAllLines(m_sFile))
                {
                    string[] a = sLine.Split('\t');
                    if (a.Length == 3 && a[0] == m_sName && a[1] == bsKey)
                    {
                        pbsValue = a[2];
                        return true;
                    }
                }
            }
            return false;
        }
    }

    internal class EdmFolder : IEdmFolder6
    {
        private readonly EdmVault5Class m_vault;
        private readonly int m_nID;

        public EdmFolder(EdmVault5Class vault, int nID)
        {
            m_vault = vault;
            m_nID = nID;
        }

        public int ID
        {
            get { return m_nID; }
        }

        public string LocalPath
        {
            get
            {
                VaultStore s = m_vault.Store();
                return s.LocalPath(s.Get(m_nID, false));
            }
        }

        public IEdmFolder5 ParentFolder
        {
            get
            {
                int nParentID = m_vault.Store().Get(m_nID, false).ParentID;
                return (nParentID == 0) ? null : new EdmFolder(m_vault, nParentID);
            }
        }

        public IEdmFile5 GetFile(string bsFileName)
        {
            VaultItem it = m_vault.Store().Child(m_nID, bsFileName);
            return (it != null && it.IsFile) ? new EdmFile(m_vault, it.ID) : null;
        }

        public int AddFile(int hParentWnd, string bsSrcPath, string bsNewName, int lFlags)
        {
            VaultStore s = m_vault.Store();
            int nID = m_vault.AddFile(s, m_nID, bsSrcPath, string.IsNullOrEmpty(bsNewName) ? Path.GetFileName(bsSrcPath) : bsNewName);
            s.Save();
            return nID;
        }

        // The copy starts from the source's latest version (its local file if it has none).
        public int CopyFile(int lSrcFileID, int lSrcFolderID, int hParentWnd, string bsNewName, int lFlags)
        {
            VaultStore s = m_vault.Store();
            VaultItem it = s.Get(lSrcFileID, true);
            string sSource = (it.Version > 0) ? s.VersionPath(it, it.Version) : s.LocalPath(it);
            int nID = m_vault.AddFile(s, m_nID, sSource, string.IsNullOrEmpty(bsNewName) ? it.Name : bsNewName);
            s.Save();
            return nID;
        }

        public IEdmFolder5 CreateFolderPath(string bsRelativePath, int hParentWnd)
        {
            VaultStore s = m_vault.Store();
            VaultItem it = m_vault.CreateFolderPath(s, s.Get(m_nID, false), bsRelativePath);
            s.Save();
            return new EdmFolder(m_vault, it.ID);
        }

        public void DeleteFolder(int hParentWnd, int lFolderID, bool bDeleteLocal)
        {
            VaultStore s = m_vault.Store();
            m_vault.Delete(s, s.Get(lFolderID, false), bDeleteLocal);
            s.Save();
        }

        public void DeleteFile(int hParentWnd, int lFileID, bool bDeleteLocal)
        {
            VaultStore s = m_vault.Store();
            m_vault.Delete(s, s.Get(lFileID, true), bDeleteLocal);
            s.Save();
        }

        public bool HasRightsEx(int lRights, int lFileID)
        {
            return true;
        }

        public void Rename(int hParentWnd, string bsNewName, int lFlags)
        {
            VaultStore s = m_vault.Store();
            VaultItem it = s.Get(m_nID, false);
            m_vault.Relocate(s, it, it.ParentID, bsNewName);
            s.Save();
        }

        public void Move(int hParentWnd, int lNewParentFolderID, int lFlags)
        {
            VaultStore s = m_vault.Store();
            VaultItem it = s.Get(m_nID, false);
            m_vault.Relocate(s, it, lNewParentFolderID, it.Name);
            s.Save();
        }
    }

    internal class EdmFile : IEdmFile6
    {
        private readonly EdmVault5Class m_vault;
        private readonly int m_nID;

        public EdmFile(EdmVault5Class vault, int nID)
        {
            m_vault = vault;
            m_nID = nID;
        }

        public int ID
        {
            get { return m_nID; }
        }

        public bool IsLocked
        {
            get { return m_vault.Store().Get(m_nID, true).LockedBy != 0; }
        }

        public int LockedByUserID
        {
            get { return m_vault.Store().Get(m_nID, true).LockedBy; }
        }

        public int CurrentVersion
        {
            get { return m_vault.Store().Get(m_nID, true).Version; }
        }

        public void Rename(int hParentWnd, string bsNewName, bool bFlag)
        {
            VaultStore s = m_vault.Store();
            VaultItem it = s.Get(m_nID, true);
            m_vault.Relocate(s, it, it.ParentID, bsNewName);
            s.Save();
        }

        // Checks the file in.
        public void UnlockFile(int hParentWnd, string bsComment, int lFlags, object poCallback)
        {
            VaultStore s = m_vault.Store();
            m_vault.CheckIn(s, s.Get(m_nID, true));
            s.Save();
        }

        public void UndoLockFile(int hParentWnd, bool bGetLatestVersion)
        {
            VaultStore s = m_vault.Store();
            m_vault.UndoLock(s, s.Get(m_nID, true), bGetLatestVersion);
            s.Save();
        }

        public string GetLocalPath(int lFolderID)
        {
            VaultStore s = m_vault.Store();
            return Path.Combine(s.LocalPath(s.Get(lFolderID, false)), s.Get(m_nID, true).Name);
        }

        public void Move(int hParentWnd, int lSrcFolderID, int lDestFolderID, int lFlags)
        {
            VaultStore s = m_vault.Store();
            VaultItem it = s.Get(m_nID, true);
            m_vault.Relocate(s, it, lDestFolderID, it.Name);
            s.Save();
        }
    }

    internal class EdmSelectionList : IEdmSelectionList5
    {
        private readonly int m_nCount;

        public EdmSelectionList(int nCount)
        {
            m_nCount = nCount;
        }

        public int Count
        {
            get { return m_nCount; }
        }
    }

    /// <summary>
    /// A batch's selection and the files it names (its tree).
    /// </summary>
    internal class EdmBatch
    {
        protected readonly EdmVault5Class m_vault;
        protected readonly List<EdmSelItem> m_selection = new List<EdmSelItem>();
        protected List<int> m_tree = new List<int>();

        public EdmBatch(EdmVault5Class vault)
        {
            m_vault = vault;
        }

        public void AddSelection(EdmVault5 poVault, ref EdmSelItem[] ppoSelection)
        {
            m_selection.AddRange(ppoSelection);
        }

        protected void MakeTree(VaultStore s)
        {
            m_tree = new List<int>();
            foreach (EdmSelItem sel in m_selection)
            {
                if (sel.mlDocID != 0)
                {
                    m_tree.Add(s.Get(sel.mlDocID, true).ID);
                }
                else
                {
                    m_tree.AddRange(s.FilesUnder(s.Get(sel.mlProjID, false).ID).Select(i => i.ID));
                }
            }
        }
    }

    internal class EdmBatchGet : EdmBatch, IEdmBatchGet
    {
        private const int mc_nLockFlag = 2;
        private const int mc_nListLocked = 1;
        private const int mc_nListRetrieved = 2;
        private bool m_bLock;
        private int m_nGot;
        private int m_nLocked;

        public EdmBatchGet(EdmVault5Class vault) : base(vault)
        {
        }

        public void CreateTree(int hParentWnd, int lFlags)
        {
            m_bLock = (lFlags & mc_nLockFlag) != 0;
            MakeTree(m_vault.Store());
        }

        public void GetFiles(int hParentWnd, object poCallback)
        {
            VaultStore s = m_vault.Store();
            m_nGot = 0;
            m_nLocked = 0;
            try
            {
                foreach (int nID in m_tree)
                {
                    if (m_vault.GetLatest(s, s.Get(nID, true), m_bLock))
                    {
                        m_nGot++;
                    }
                    if (m_bLock)
                    {
                        m_nLocked++;
                    }
                }
            }
            finally
            {
                s.Save();
            }
        }

        // The files that GetFiles checked out (flag 1) and those it copied into the view (flag 2).
        public IEdmSelectionList5 GetFileList(int lFlags)
        {
            return new EdmSelectionList(((lFlags & mc_nListLocked) != 0 ? m_nLocked : 0) + ((lFlags & mc_nListRetrieved) != 0 ? m_nGot : 0));
        }
    }

    internal class EdmBatchUnlock : EdmBatch, IEdmBatchUnlock
    {
        public EdmBatchUnlock(EdmVault5Class vault) : base(vault)
        {
        }

        // The tree holds the selected files that the signed-in user has checked out.
        public void CreateTree(int hParentWnd, int lFlags, IEdmUnlockOpCallback poCallback)
        {
            VaultStore s = m_vault.Store();
            MakeTree(s);
            m_tree.RemoveAll(nID => s.Get(nID, true).LockedBy != m_vault.UserID);
        }

        public void UnlockFiles(int hParentWnd, IEdmUnlockOpCallback poCallback)
        {
            VaultStore s = m_vault.Store();
            try
            {
                if (poCallback != null)
                {
                    poCallback.ProgressBegin(m_tree.Count);
                }
                for (int i = 0; i < m_tree.Count; i++)
                {
                    VaultItem it = s.Get(m_tree[i], true);
                    m_vault.CheckIn(s, it);
                    if (poCallback != null && !poCallback.ProgressStep(i + 1, s.LocalPath(it)))
                    {
                        break;
                    }
                }
            }
            finally
            {
                s.Save();
            }
        }
    }

    internal class EdmBatchListing : IEdmBatchListing
    {
        private readonly EdmVault5Class m_vault;
        private readonly List<KeyValuePair<string, int>> m_paths = new List<KeyValuePair<string, int>>();
        private EdmListFile[] m_files = new EdmListFile[0];

        public EdmBatchListing(EdmVault5Class vault)
        {
            m_vault = vault;
        }

        public void AddFile(string bsPath, DateTime oDate, int lParam, int lFlags)
        {
            m_paths.Add(new KeyValuePair<string, int>(bsPath, lParam));
        }

        // Lists the added paths that are files in the vault; no columns are read.
        public void CreateList(string bsColumns, ref EdmListCol[] ppoColumns)
        {
            VaultStore s = m_vault.Store();
            List<EdmListFile> files = new List<EdmListFile>();
            foreach (KeyValuePair<string, int> path in m_paths)
            {
                VaultItem it = s.Find(path.Key);
                if (it != null && it.IsFile)
                {
                    files.Add(new EdmListFile { mlFileID = it.ID, mlFolderID = it.ParentID, mlParam = path.Value });
                }
            }
            m_files = files.ToArray();
            ppoColumns = new EdmListCol[0];
        }

        public void GetFiles(ref EdmListFile[] ppoFiles)
        {
            ppoFiles = m_files;
        }
    }

    internal class EdmBatchAdd : IEdmBatchAdd
    {
        private readonly EdmVault5Class m_vault;
        private readonly List<string[]> m_adds = new List<string[]>(); // source file, destination folder, name

        public EdmBatchAdd(EdmVault5Class vault)
        {
            m_vault = vault;
        }

        // The new file starts from the source's latest version (its local file if it has none).
        public void AddFileFromVaultToPath(int lSrcFileID, int lSrcFolderID, string bsDestFolder, int lReserved, string bsNewName, int lFlags)
        {
            VaultStore s = m_vault.Store();
            VaultItem it = s.Get(lSrcFileID, true);
            string sSource = (it.Version > 0) ? s.VersionPath(it, it.Version) : s.LocalPath(it);
            m_adds.Add(new string[] { sSource, bsDestFolder, string.IsNullOrEmpty(bsNewName) ? it.Name : bsNewName });
        }

        public void AddFileFromPathToPath(string bsSrcPath, string bsDestFolder, int lReserved, string bsNewName, int lFlags)
        {
            m_adds.Add(new string[] { bsSrcPath, bsDestFolder, string.IsNullOrEmpty(bsNewName) ? Path.GetFileName(bsSrcPath) : bsNewName });
        }

        // Adds the files (destination folders are created as needed); they stay checked out.
        public void CommitAdd(int hParentWnd, ref EdmFileInfo[] ppoCreated, int lFlags, object poCallback)
        {
            VaultStore s = m_vault.Store();
            List<EdmFileInfo> created = new List<EdmFileInfo>();
            try
            {
                foreach (string[] add in m_adds)
                {
                    VaultItem folder = m_vault.FolderAt(s, add[1]);
                    created.Add(new EdmFileInfo { mlFileID = m_vault.AddFile(s, folder.ID, add[0], add[2]), mlFolderID = folder.ID });
                }
            }
            finally
            {
                s.Save();
            }
            m_adds.Clear();
            ppoCreated = created.ToArray();
        }
    }
}

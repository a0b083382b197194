/*
 * Models one folder in a tree of toolbox part files, with child folders and ToolboxFile items held
 * in Children. The constructors build the tree by recursively scanning a disk folder for *.sldprt
 * files and subfolders, by copying another directory with clones of its children, or by keeping
 * only the items of a source tree that pass a fastener or stack-component filter. Most
 * folder-level values, such as enabled state, the custom config name and designation options,
 * color and custom properties, are computed from the whole subtree, and their setters push the new
 * value down to every child. Pending changes are kept in Dirty flags, with iFolder holding the
 * on-disk name and iNewFolder the pending name. Save acts on those flags by creating, renaming or
 * moving the folder, through the PDM utilities when they are valid and otherwise with System.IO,
 * then saves the children and clears Dirty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using sldtoolboxconfigureaddin;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swdocumentmgr;

namespace sldtoolboxdata
{
    /// <summary>
    /// The ToolboxDirectory class represents a folder in the Folder Tree Control.
    /// Uses the Composite Pattern for implementation.
    /// </summary>
    [Guid("7EDFA2D4-19CD-4fb4-A6BF-282404D847E0")]
    [ClassInterface(ClassInterfaceType.None)]
    [Serializable()]
    public class ToolboxDirectory : ToolboxItemBase, IToolboxDirectory, INotifyPropertyChanged
    {
        /// <summary>
        /// Driver cached by getdriver; it is not serialized, so a deserialized directory starts
        /// without one until getdriver runs again.
        /// </summary>
        [NonSerialized]
        protected tbcSwBrowserDllPdmDriver m_pdmDriver = null;
        /// <summary>
        /// Description property object, created on the first DESC request in
        /// getStandardPropertyInstance and reused after that; the two fields below follow the same
        /// pattern for part number and comment.
        /// </summary>
        private CfgItemStandardProperties m_CfgDescriptionProperty = null;
        private CfgItemStandardProperties m_CfgPartNumberProperty = null;
        private CfgItemStandardProperties m_CfgCommentProperty = null;
        /// <summary>
        /// Selection state exposed through IsSelected; it is not serialized, so it always starts
        /// false.
        /// </summary>
        [NonSerialized]
        private bool iSelected;
        /// <summary>
        /// Folder path stored by SavePath and read back through OrigFullPath; Save uses it as the
        /// source path when the folder is flagged FolderMoved and empties it once the move
        /// succeeds.
        /// </summary>
        [NonSerialized]
        private string iOrigFullPath;

        /// <summary>
        /// For a root directory this holds the full path. For any other directory it holds the
        /// folder name as it currently exists on disk, which FullPath, FolderName and ToString
        /// read. It changes only after Save has created or renamed the folder.
        /// </summary>
        protected string iFolder;
        /// <summary>
        /// Pending folder name. The Title setter writes it and the Title getter returns it for
        /// non-root folders. Save copies it into iFolder once a create or rename succeeds, and puts
        /// iFolder back into it when a rename fails.
        /// </summary>
        private string iNewFolder;
        /// <summary>
        /// One-shot gate for the expression updates in Save. It is set through
        /// AllowToUpdateStandardProp and cleared by Save after one pass.
        /// </summary>
        private bool m_AllowToUpdateStandardProp;
        #region Methods
        /// <summary>
        /// Fetches the shared driver instance once. Later calls keep the cached reference.
        /// </summary>
        public void getdriver()
        {
            if (m_pdmDriver == null)
            {
                m_pdmDriver = tbcSwBrowserDllPdmDriver.GetInstance();
            }
        }
        /// <summary>
        /// Each of the three property types has its own instance, made on first use as a
        /// CfgStandardPropforTBDir tied to this directory. Every call binds it again to this
        /// directory and its type through SetCfgItemStandardProperties before returning it, so the
        /// caller always gets an object set up for the requested type. Any other enum value returns
        /// the description field as it stands, which is still null if no DESC request has run yet.
        /// </summary>
        public override CfgItemStandardProperties getStandardPropertyInstance(StandardPropertyType stdprt)
        {
            switch(stdprt)
            {
                case StandardPropertyType.DESC:
                    if(m_CfgDescriptionProperty==null)
                    {
                        m_CfgDescriptionProperty = new CfgStandardPropforTBDir(this);
                    }
                    m_CfgDescriptionProperty.SetCfgItemStandardProperties(this, StandardPropertyType.DESC);
                    return m_CfgDescriptionProperty;
                 case StandardPropertyType.PARTNUM:
                    if(m_CfgPartNumberProperty==null)
                    {
                        m_CfgPartNumberProperty = new CfgStandardPropforTBDir(this);
                    }
                    m_CfgPartNumberProperty.SetCfgItemStandardProperties(this, StandardPropertyType.PARTNUM);
                    return m_CfgPartNumberProperty;
                 case StandardPropertyType.COMMENT:
                    if(m_CfgCommentProperty==null)
                    {
                        m_CfgCommentProperty = new CfgStandardPropforTBDir(this);
                    }
                    m_CfgCommentProperty.SetCfgItemStandardProperties(this, StandardPropertyType.COMMENT);
                    return m_CfgCommentProperty;

            }
            // Reached only for a type other than the three cases above; no instance is created on
            // this path.
            return m_CfgDescriptionProperty;
        }

        /// <summary>
        /// Deep-copy constructor used by Clone. It takes the folder name and title from copyFrom,
        /// attaches the copy to newParent and flags it FolderAdded, so that Save creates it as a
        /// new folder at its new FullPath. Every child is cloned into this directory with
        /// sFileSuffix, so folders copy their own subtrees recursively through this same
        /// constructor.
        /// </summary>
        public ToolboxDirectory(ToolboxDirectory copyFrom, ToolboxDirectory newParent, string sFileSuffix)
        {
            // Set directly so that FolderName, and the FullPath of the cloned children, use the
            // source folder's on-disk name.
            iFolder = copyFrom.FolderName;
            Title = copyFrom.Title;
            Parent = newParent;
            // FolderAdded makes Save create the folder, by GetVaultFolder under a valid vault or
            // by Directory.CreateDirectory otherwise.
            Dirty = ToolboxDirtyFlags.FolderAdded;

            foreach (ToolboxItemBase itemBase in copyFrom.Children)
            {
                if (itemBase is ToolboxFile)
                {
                    ToolboxFile tf = itemBase as ToolboxFile;
                    ToolboxItemBase tib;
                    // When the source file belongs to a tree whose root is a RootToolboxDirectory,
                    // that root's document manager is handed to the file before it is cloned.
                    // Files without such a root are cloned without this step.
                    if (tf.Root != null)
                    {
                        RootToolboxDirectory rootToolboxDirectory = tf.Root as RootToolboxDirectory;
                        if (rootToolboxDirectory != null)
                        {
                            tf.setDocManager(rootToolboxDirectory.getDocMangerApp());
                        }
                    }
                    // Clone may return null. Such children are skipped, so the copy can have fewer
                    // children than the source.
                    tib = tf.Clone(this, sFileSuffix);
                    if (tib != null)
                    {
                        // The clone is re-parented here, so its Root and FullPath resolve through
                        // the new tree and not through the source tree.
                        tib.Parent = this;
                        Children.Add(tib);
                    }
                }
                else
                {
                    // Folders and any other item types clone themselves. For a ToolboxDirectory
                    // this recurses back into this constructor with this directory as the new
                    // parent.
                    ToolboxItemBase tib = itemBase.Clone(this, sFileSuffix);
                    if (tib != null)
                    {
                        tib.Parent = this;
                        Children.Add(tib);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the ToolboxDirectory class.
        /// </summary>
        /// <param name="sFolder">Directory.</param>
        /// <param name="parent">Parent ToolboxDirectory; null if root.</param>
        public ToolboxDirectory(string sFolder, ToolboxDirectory parent)
        {
            // Parent must be set before GetValidChildName is called below, and before Title is
            // assigned, because both go through the parent.
            Parent = parent as ToolboxDirectory;
            // A child's name is made unique among its parent's children before it is used.
            if (Parent != null)
            {
                sFolder = Parent.GetValidChildName(sFolder);
            }
            // Used only for its Name. A bare name such as "bolts" from CreateDirectory stays
            // "bolts", and a path such as "C:\Toolbox\bolts" gives "bolts".
            DirectoryInfo di = new DirectoryInfo(sFolder);
            if (parent == null)
            {
                // A root keeps the whole path, and FullPath later adds a trailing backslash to it.
                iFolder = sFolder;
            }
            else
            {
                // Both name fields already hold the name when Title is assigned. The Title getter
                // therefore returns that same name, the setter finds nothing to change, and no
                // FolderRenamed flag is raised.
                iFolder = iNewFolder = Title = di.Name;
            }
            // Written straight to the backing field, so any extra logic in the Dirty setter is
            // bypassed.
            iDirtyFlag = ToolboxDirtyFlags.FolderAdded;

        }
        /// <summary>
        /// Initializes a new instance of the ToolboxDirectory class.
        /// </summary>
        /// <param name="sFolder">Directory.</param>
        /// <param name="parent">Parent ToolboxDirectory; null if root.</param>
        /// <param name="bLoadChildren">If true, pre-builds children tree.</param>
        public ToolboxDirectory(string sFolder, ToolboxDirectory parent, bool bLoadChildren, bool initToolboxLibrary, ISwDMApplication docMgr)
        {
            // Parent is set first, because the file loop below reads Root, which is resolved
            // through the parent chain.
            Parent = parent;
            // An empty path gives a bare node with no names and no children.
            if (!sFolder.Equals(string.Empty))
            {
                // For a child, the name is the last path segment, so "C:\Toolbox\ansi inch\bolts"
                // becomes "bolts".
                DirectoryInfo di = new DirectoryInfo(sFolder);
                if (parent == null)
                {
                    iFolder = sFolder;
                }
                else
                {
                    // Set directly: the Title setter would flag a rename, which Save would then try.
                    iFolder = iNewFolder = di.Name;
                }
                // With bLoadChildren true, every level below is scanned as well, because each
                // subfolder is built by this same constructor with the same arguments.
                if (bLoadChildren)
                {
                    // If the scan throws, the exception is dropped and this directory keeps the
                    // children it had already added.
                    try
                    {
                        // Both helpers return null when the folder cannot be read, and the null
                        // checks below then skip that part of the scan.
                        FileInfo[] fi = GetFiles(di);
                        DirectoryInfo[] dis = iGetDirectories(di);
                        if (dis != null)
                        {
                            // Subfolders are added before files, so Children lists folders first
                            // and then files, each in the order the file system returned them.
                            foreach (DirectoryInfo d in dis)
                            {
                                // A folder found on disk is not flagged FolderAdded: Save would
                                // take it for a new one and create it again under a pending rename
                                // or move instead of renaming or moving it.
                                ToolboxDirectory tib = new ToolboxDirectory(d.FullName, this, bLoadChildren, initToolboxLibrary, docMgr);
                                Children.Add(tib);
                            }
                        }
                        if (fi != null)
                        {
                            foreach (FileInfo f in fi)
                            {
                                // Names starting with "~", such as "~bolt.sldprt", are never
                                // loaded or recorded.
                                if(f.Name.StartsWith("~"))
                                {
                                    continue;
                                }
                                // The new file gets its parent and document manager before Load,
                                // so that Load can reach the tree and the document manager.
                                ToolboxFile tbf = new ToolboxFile(initToolboxLibrary);
                                tbf.Parent = this;
                                tbf.setDocManager(docMgr);
                                // The lower-cased full path is recorded on the root before Load,
                                // so it is recorded even for files that the check below leaves out
                                // of Children.
                                RootToolboxDirectory rd = Root as RootToolboxDirectory;
                                if (rd != null)
                                {
                                    rd.AddSolidworksFile(f.FullName.ToLower());
                                }
                                ErrorEnums res = tbf.Load(f.FullName,false);
                                // A file is kept only when Load returns eOk, the file has a
                                // dataset and it is not obsolete. Any other file is left out of
                                // the tree.
                                if ((int)res == (int)ErrorEnums.eOk && tbf.HasDataset && !tbf.IsObsolete)
                                {
                                    Children.Add(tbf);
                                }
                            }
                            // FileAdded marks the new tree dirty, so that its index is saved.
                            Dirty = ToolboxDirtyFlags.FileAdded;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Initializes a new instance of the ToolboxDirectory class.
        /// </summary>
        /// <param name="sFolder">Directory.</param>
        /// <param name="parent">Parent ToolboxDirectory; null if root.</param>
        /// <param name="bLoadChildren">If true, pre-builds children tree.</param>
        public ToolboxDirectory(string sFolder, ToolboxDirectory parent, bool bLoadChildren)
        {
            // Same disk scan as the constructor above, with these differences: files are created
            // without the library flag or a document manager, Title is assigned, each scanned
            // subfolder is flagged FolderAdded, and obsolete files are not filtered out.
            Parent = parent;
            if (!sFolder.Equals(string.Empty))
            {
                DirectoryInfo di = new DirectoryInfo(sFolder);
                if (parent == null)
                {
                    // Root keeps the full path. A child takes only the last segment, in both name
                    // fields and in Title.
                    iFolder = sFolder;
                }
                else
                {
                    iFolder = iNewFolder = Title = di.Name;
                }
                if (bLoadChildren)
                {
                    try
                    {
                        FileInfo[] fi = GetFiles(di);
                        DirectoryInfo[] dis = iGetDirectories(di);
                        if (dis != null)
                        {
                            foreach (DirectoryInfo d in dis)
                            {
                                // Recursion with the same flag builds the whole subtree below this
                                // folder.
                                ToolboxDirectory tib = new ToolboxDirectory(d.FullName, this, bLoadChildren);
                                Children.Add(tib);
                                // Each scanned subfolder is flagged FolderAdded after it has been
                                // built, so Save takes the create branch for it.
                                // Directory.CreateDirectory does nothing for a folder that already
                                // exists.
                                tib.Dirty = ToolboxDirtyFlags.FolderAdded;
                            }
                        }
                        if (fi != null)
                        {
                            foreach (FileInfo f in fi)
                            {
                                // Files whose names start with "~" are skipped, as in the other
                                // loader.
                                if (f.Name.StartsWith("~"))
                                {
                                    continue;
                                }
                                ToolboxFile tbf = new ToolboxFile();
                                tbf.Parent = this;
                                RootToolboxDirectory rd = Root as RootToolboxDirectory;
                                if (rd != null)
                                {
                                    // The lower-cased path is recorded on the root before Load, so
                                    // a file that fails the check below is still recorded.
                                    rd.AddSolidworksFile(f.FullName.ToLower());
                                }
                                ErrorEnums res = tbf.Load(f.FullName, false);
                                // Unlike the other loader, there is no IsObsolete check here, so
                                // obsolete files with a dataset are kept.
                                if ((int)res == (int)ErrorEnums.eOk && tbf.HasDataset)
                                {
                                    Children.Add(tbf);
                                }
                            }
                            // Dirty is set to FileAdded once the file list has been read.
                            Dirty = ToolboxDirtyFlags.FileAdded;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }
        /// <summary>
        /// Builds a filtered view of tdSource with the same title. A subfolder is included, rebuilt
        /// with the same filter, only when a matching file exists somewhere below it, and matching
        /// files are added as the same objects, not clones. For example, with eSmartFasteners a
        /// folder whose only smart fastener sits two levels down is kept together with the path to
        /// that file, while sibling folders without one are dropped. eAllItems keeps everything.
        /// </summary>
        public ToolboxDirectory(ToolboxDirectory tdSource, FileFilter eFilter)
        {
            // The view sets no Parent, Dirty flag or folder name, so FullPath and Save do not
            // follow the source tree's location.
            Title = tdSource.Title;
            foreach (ToolboxItemBase tib in tdSource.Children)
            {
                if (tib is ToolboxDirectory)
                {
                    ToolboxDirectory dir = tib as ToolboxDirectory;
                    if (eFilter == FileFilter.eSmartFasteners &&
                        dir.HasSmartFastenersFiles)
                    {
                        // The recursion rebuilds the subfolder with the same filter, so its own
                        // subfolders and files are filtered in the same way.
                        Children.Add(new ToolboxDirectory(dir, eFilter));
                    }
                    else if (eFilter == FileFilter.eTopStackComponents &&
                        dir.HasTopStackComponentsFiles)
                    {
                        Children.Add(new ToolboxDirectory(dir, eFilter));
                    }
                    else if (eFilter == FileFilter.eBottomStackComponents &&
                        dir.HasBottomStackComponentsFiles)
                    {
                        Children.Add(new ToolboxDirectory(dir, eFilter));
                    }
                    else if (eFilter == FileFilter.eStackComponents &&
                        dir.HasStackComponentsFiles)
                    {
                        Children.Add(new ToolboxDirectory(dir, eFilter));
                    }
                    else if (eFilter == FileFilter.eAllItems)
                    {
                        Children.Add(new ToolboxDirectory(dir, eFilter));
                    }
                }
                if (tib is ToolboxFile)
                {
                    ToolboxFile tbf = tib as ToolboxFile;
                    if (eFilter == FileFilter.eSmartFasteners &&
                        tbf.IsSmartFastener)
                    {
                        // The same ToolboxFile instance now sits in the source Children and in
                        // this view, and its Parent still points into the source tree.
                        Children.Add(tbf);
                    }
                    else if (eFilter == FileFilter.eTopStackComponents &&
                        tbf.IsTopStackComponent)
                    {
                        Children.Add(tbf);
                    }
                    else if (eFilter == FileFilter.eBottomStackComponents &&
                        tbf.IsBottomStackComponent)
                    {
                        Children.Add(tbf);
                    }
                    else if (eFilter == FileFilter.eStackComponents &&
                        tbf.IsStackComponent)
                    {
                        Children.Add(tbf);
                    }
                    else if (eFilter == FileFilter.eAllItems)
                    {
                        Children.Add(tbf);
                    }
                }
            }
        }
        /// <summary>
        /// Gets the latest files from Vault if vault is configured
        /// </summary>
        /// <returns>ErrorEnums</returns>
        public ErrorEnums GetLatestFiles()
        {
            // Makes sure the shared PDM utilities exist, then asks the vault for the latest
            // version of every direct child file whose Filename is missing on disk. Files in
            // subfolders are not included.
            ErrorEnums ee = ErrorEnums.eOk;
            if (ToolboxLibrary.PDMUtils == null)
            {
                // The utilities are initialized with an empty string on first use, and the
                // instance is kept in the static ToolboxLibrary.PDMUtils for later callers.
                ToolboxLibrary.PDMUtils = PDMWEInit.InitToPDMWE("", ref ee);
            }
            // Without valid PDM utilities the method returns eOk without doing anything, and any
            // error that initialization wrote into ee is not returned.
            if (ToolboxLibrary.PDMUtils == null || ToolboxLibrary.PDMUtils.IsValid() == false)
            {
                return ErrorEnums.eOk;
            }
            List<string> files = null;
            foreach (ToolboxItemBase tib in Children)
            {
                if (tib is ToolboxFile)
                {
                    ToolboxFile tbf = tib as ToolboxFile;
                    // Only files missing locally are requested. When every file exists, the list
                    // stays null and no vault call is made.
                    if (File.Exists(tbf.Filename) == false)
                    {
                        if (files == null)
                        {
                            files = new List<string>();
                        }
                        files.Add(tbf.Filename);
                    }
                }
            }
            if (files != null)
            {
                if (ToolboxLibrary.PDMUtils == null)
                {
                    ToolboxLibrary.PDMUtils = PDMWEInit.InitToPDMWE("", ref ee);
                }
                if (ToolboxLibrary.PDMUtils.IsValid() == true)
                {
                    // The list goes by reference with both numeric arguments set to 0, and the
                    // error written into ee by this call is what the method returns.
                    ToolboxLibrary.PDMUtils.GetLatestFileList(ref files, 0, 0, ref ee);
                }
            }
            return ee;
        }

        #region Interface Implementation

        /// <summary>
        /// Creates a directory while preserving the underlying structure,
        /// checking parent directory names.
        /// </summary>
        /// <param name="sDirectoryName">Name of directory.</param>
        /// <returns></returns>
        public ToolboxDirectory CreateDirectory(string sDirectoryName)
        {
            // Walks or extends the tree along a backslash path, one segment per level. For
            // "Bolts\Hex\\M6", sChild is "Bolts" and the rest becomes "Hex\M6\", because empty
            // segments are dropped and each kept segment gets a trailing backslash. A path ending
            // in a backslash, such as "Bolts\", leaves an empty rest, so the "Bolts" folder itself
            // is returned.
            string[] sValues = sDirectoryName.Split(new char[] { '\\' });
            string sChild = string.Empty;
            if (sValues.Length > 1)
            {
                sChild = sValues[0];
                sDirectoryName = string.Empty;
                for (int i = 1; i < sValues.Length; i++)
                {
                    if (string.IsNullOrEmpty(sValues[i]))
                    {
                        continue;
                    }
                    sDirectoryName += sValues[i];
                    sDirectoryName += "\\";
                }
            }
            else
            {
                // A single segment means this level is the last one, and the loop below returns or
                // creates that child.
                sChild = sDirectoryName;
                sDirectoryName = string.Empty;
            }
            if (Children != null)
            {
                foreach (ToolboxItemBase tibItem in Children)
                {
                    if (tibItem is ToolboxDirectory)
                    {
                        // An existing child folder with the same title is reused. The comparison
                        // is case-sensitive, so "bolts" does not match an existing "Bolts", and a
                        // new "bolts" folder would be created.
                        if (string.Compare(tibItem.Title, sChild) == 0)
                        {
                            ToolboxDirectory tdChild = tibItem as ToolboxDirectory;
                            if (String.IsNullOrEmpty(sDirectoryName))
                            {
                                return tdChild;
                            }
                            // The rest of the path is resolved from the matching child,
                            // recursively.
                            return tdChild.CreateDirectory(sDirectoryName);
                        }
                    }
                }
            }
            // Created without a disk scan. The three-argument constructor does not pass the name
            // through GetValidChildName.
            ToolboxDirectory parentToolboxDir = new ToolboxDirectory(sChild, this, false);
            // FolderAdded makes the next Save create this folder on disk or in the vault.
            parentToolboxDir.Dirty = ToolboxDirtyFlags.FolderAdded;
            Children.Add(parentToolboxDir);
            if (String.IsNullOrEmpty(sDirectoryName))
            {
                return parentToolboxDir;
            }
            // The remaining segments are created under the new folder, so a missing "Bolts\Hex"
            // produces two new FolderAdded folders.
            return parentToolboxDir.CreateDirectory(sDirectoryName);
        }
        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <param name="sTitle"></param>
        /// <returns></returns>
        public bool GetTitle(out string sTitle)
        {
            // Always succeeds. The value is the Title property, so it is the pending name when a
            // rename is waiting.
            sTitle = Title;
            return true;
        }

        /// <summary>
        /// Method Name: GetHoleStdEnumValue
        /// Description: Mapping Standard file name string wise and return the integer value corresponding to that standard
        /// </summary>
        /// <returns></returns>
        public int GetHoleStdEnumValue()
        {
            // Maps the folder title to an integer, compared without case in the current culture,
            // so a folder titled "DIN" gives 4 and "Ansi Metric" gives 1. Titles "cisc" and "mil"
            // are mapped to -1 on purpose, and any title not listed also gives -1.
            int nValue = -1;
            if (Title.Equals("ansi inch", StringComparison.CurrentCultureIgnoreCase))
                nValue = 0;
            else if (Title.Equals("ANSI Metric", StringComparison.CurrentCultureIgnoreCase))
                nValue = 1;

            else if (Title.Equals("as", StringComparison.CurrentCultureIgnoreCase))
                nValue = 16;

            else if (Title.Equals("bsi", StringComparison.CurrentCultureIgnoreCase))
                nValue = 2;

            else if (Title.Equals("cisc", StringComparison.CurrentCultureIgnoreCase))
                nValue = -1;

            else if (Title.Equals("din", StringComparison.CurrentCultureIgnoreCase))
                nValue = 4;

            else if (Title.Equals("gb", StringComparison.CurrentCultureIgnoreCase))
                nValue = 13;

            else if (Title.Equals("is", StringComparison.CurrentCultureIgnoreCase))
                nValue = 15;

            else if (Title.Equals("iso", StringComparison.CurrentCultureIgnoreCase))
                nValue = 8;

            else if (Title.Equals("jis", StringComparison.CurrentCultureIgnoreCase))
                nValue = 9;

            else if (Title.Equals("ks", StringComparison.CurrentCultureIgnoreCase))
                nValue = 14;

            else if (Title.Equals("mil", StringComparison.CurrentCultureIgnoreCase))
                nValue = -1;

            else if (Title.Equals("pem inch", StringComparison.CurrentCultureIgnoreCase))
                nValue = 17;

            else if (Title.Equals("pem metric", StringComparison.CurrentCultureIgnoreCase))
                nValue = 18;

            else if (Title.Equals("helicoil inch", StringComparison.CurrentCultureIgnoreCase))
                nValue = 6;

            else if (Title.Equals("helicoil metric", StringComparison.CurrentCultureIgnoreCase))
                nValue = 7;
            else if (Title.Equals("hasco metric", StringComparison.CurrentCultureIgnoreCase))
                nValue = 5;
            else if (Title.Equals("dme", StringComparison.CurrentCultureIgnoreCase))
                nValue = 3;
            else if (Title.Equals("progressive", StringComparison.CurrentCultureIgnoreCase))
                nValue = 11;
            else if (Title.Equals("superior", StringComparison.CurrentCultureIgnoreCase))
                nValue = 12;
            else if (Title.Equals("pcs", StringComparison.CurrentCultureIgnoreCase))
                nValue = 10;
            return nValue;
        }

        /// <summary>
        /// Gets the toolboxFiles
        /// </summary>
        public IToolboxFiles ToolboxFiles
        {
            get
            {
                // Only direct child files are collected. The result is null, not an empty
                // collection, when there are none.
                ToolboxFiles files = null;
                if (Children != null)
                {
                    foreach (ToolboxItemBase tib in Children)
                    {
                        if (tib is ToolboxFile)
                        {
                            if (files == null)
                            {
                                files = new ToolboxFiles();
                            }
                            files.Add(tib as ToolboxFile);
                        }
                    }
                }
                return files;
            }
        }

        /// <summary>
        /// For GetParentDirectories interface implementation
        /// </summary>
        public IToolboxDirectory ParentDirectory
        {
            get
            {
                // Null for a root, or when the parent does not implement IToolboxDirectory.
                return Parent as IToolboxDirectory;
            }
        }

        /// <summary>
        /// For IToolboxDirectories Interface
        /// </summary>
        /// <returns></returns>
        public IToolboxDirectories Directories
        {
            get
            {
                // Only direct child folders are collected, and the result is null when there are
                // none.
                ToolboxDirectories dirs = null;
                if (Children != null)
                {
                    foreach (ToolboxItemBase tib in Children)
                    {
                        if (tib is ToolboxDirectory)
                        {
                            if (dirs == null)
                            {
                                dirs = new ToolboxDirectories();
                            }
                            dirs.Add(tib as ToolboxDirectory);
                        }
                    }
                }
                return dirs;
            }
        }

        /// <summary>
        /// Interface for GetDirectories
        /// </summary>
        /// <param name="toolboxDirectories"></param>
        /// <returns></returns>
        public bool GetDirectories(out IToolboxDirectories toolboxDirectories)
        {
            // True exactly when Directories found at least one child folder.
            toolboxDirectories = this.Directories;
            if (toolboxDirectories != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Interface for GetToolboxFiles
        /// </summary>
        /// <param name="toolboxFiles"></param>
        /// <returns></returns>
        public bool GetToolboxFiles(out IToolboxFiles toolboxFiles)
        {
            // True exactly when at least one direct child is a file.
            toolboxFiles = this.ToolboxFiles;
            if (toolboxFiles != null)
            { return true; }
            return false;
        }

        /// <summary>
        /// Gets the ParentDirectory
        /// </summary>
        /// <param name="parentDirectory"></param>
        /// <returns></returns>
        public bool GetParentDirectory(out IToolboxDirectory parentDirectory)
        {
            // False for a root directory, which has no parent.
            parentDirectory = ParentDirectory;
            if (parentDirectory != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the Toolbox file by title.
        /// </summary>
        /// <param name="sFileTitle"></param>
        /// <returns></returns>
        public ToolboxFile FindToolboxFileByTitle(string sFileTitle)
        {
            // Depth-first search in Children order. A subfolder's whole subtree is searched when
            // the loop reaches it, and the first title that matches without regard to case is
            // returned. A file deeper down in an earlier folder therefore wins over a file with
            // the same title later in this folder.
            ToolboxFile tbfPartFile = null;
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    tbfPartFile = (tibItem as ToolboxDirectory).FindToolboxFileByTitle(sFileTitle);
                    if (tbfPartFile != null)
                    {
                        return tbfPartFile;
                    }

                }
                if (tibItem is ToolboxFile)
                {
                    ToolboxFile tbf = tibItem as ToolboxFile;
                    if (string.Compare(tbf.Title, sFileTitle, true) == 0)
                    {
                        return tbf;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the Toolbox file by filename.
        /// </summary>
        /// <param name="sFilename"></param>
        /// <returns></returns>
        public ToolboxFile FindToolboxFileByFilename(string sFilename, bool bIgnorePath)
        {
            // With bIgnorePath, only ShortFilename is compared, so "hex bolt.sldprt" finds a file
            // in any folder. Without it, the full Filename must match. Both comparisons ignore
            // case, and the first match in depth-first order is returned.
            ToolboxFile tbfPartFile = null;
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    tbfPartFile = (tibItem as ToolboxDirectory).FindToolboxFileByFilename(sFilename, bIgnorePath);
                    if (tbfPartFile != null)
                    {
                        return tbfPartFile;
                    }

                }
                if (tibItem is ToolboxFile)
                {
                    ToolboxFile tbf = tibItem as ToolboxFile;
                    if (string.Compare(bIgnorePath ? tbf.ShortFilename : tbf.Filename, sFilename, true) == 0)
                    {
                        return tbf;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Part number IDs are compared without case, and the full Filename must then end with
        /// sFileName. For example, "C:\tb\hex bolt.sldprt" matches both "hex bolt.sldprt" and
        /// "bolt.sldprt".
        /// </summary>
        public ToolboxFile FindToolboxFileByPartNumberIDAndFilename(string sPartNumberID, string sFileName)
        {
            ToolboxFile tbfPartFile = null;
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    tbfPartFile = (tibItem as ToolboxDirectory).FindToolboxFileByPartNumberIDAndFilename(sPartNumberID, sFileName);
                    if (tbfPartFile != null)
                    {
                        return tbfPartFile;
                    }
                }
                if (tibItem is ToolboxFile)
                {
                    ToolboxFile tbf = tibItem as ToolboxFile;
                    if (string.Compare(tbf.PartNumberID, sPartNumberID, true) == 0)
                    {
                        if (tbf.Filename.EndsWith(sFileName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return tbf;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the Toolbox file by part number ID.
        /// </summary>
        /// <param name="sPartNumberID"></param>
        /// <returns></returns>
        public ToolboxFile FindToolboxFileByPartNumberID(string sPartNumberID)
        {
            // Returns the first file in depth-first order whose PartNumberID matches without
            // regard to case, or null when there is none.
            ToolboxFile tbfPartFile = null;
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    tbfPartFile = (tibItem as ToolboxDirectory).FindToolboxFileByPartNumberID(sPartNumberID);
                    if (tbfPartFile != null)
                    {
                        return tbfPartFile;
                    }
                }
                if (tibItem is ToolboxFile)
                {
                    ToolboxFile tbf = tibItem as ToolboxFile;
                    if (string.Compare(tbf.PartNumberID, sPartNumberID, true) == 0)
                    {
                        return tbf;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recursively looks for children of any disabled children.
        /// </summary>
        /// <returns>True if at least one disabled child found.</returns>
        public bool HasADisabledChild()
        {
            // A directory whose Enabled is false counts as a disabled child. Enabled is derived
            // from HasEnabledFiles; an empty folder is valid and enabled, as in TriStateEnabled.
            if (Enabled == false && Children.Count != 0)
            {
                return true;
            }
            if (Children == null)
            {
                return false;
            }
            // Past the check above, a file whose Enabled is false, or a subfolder that reports a
            // disabled child, makes the result true. This is how an enabled folder with one
            // disabled file still reports one.
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    if ((tibItem as ToolboxDirectory).HasADisabledChild() == true)
                    {
                        return true;
                    }
                }
                else if (tibItem is ToolboxFile)
                {
                    if ((tibItem as ToolboxFile).Enabled == false)
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Indicates that the directory has enabled files.
        /// </summary>
        public bool HasEnabledFiles
        {
            // True as soon as one enabled file exists anywhere below. Folders with no files add
            // nothing, so a tree holding only empty folders gives false. Enabled returns this
            // value.
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (ToolboxItemBase tibItem in Children)
                {
                    if (tibItem is ToolboxDirectory)
                    {
                        if ((tibItem as ToolboxDirectory).HasEnabledFiles == true)
                        {
                            return true;
                        }
                    }
                    else if (tibItem is ToolboxFile)
                    {
                        if ((tibItem as ToolboxFile).Enabled == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Indicates that the directory has the part number ID.
        /// </summary>
        public bool HasPartNumberId(string inPartNumberID)
        {
            // Files whose GetPartNumberID returns false are skipped. The other IDs are compared
            // without case, through all subfolders.
            if (Children == null)
            {
                return false;
            }
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    if ((tibItem as ToolboxDirectory).HasPartNumberId(inPartNumberID) == true)
                    {
                        return true;
                    }
                }
                else if (tibItem is ToolboxFile)
                {
                    string sPartNumberID = string.Empty;
                    if ((tibItem as ToolboxFile).GetPartNumberID(out sPartNumberID))
                    {
                        if (String.Compare(inPartNumberID, sPartNumberID, true) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Indicates that the directory has smart fastener files.
        /// </summary>
        public bool HasSmartFastenersFiles
        {
            // True when any file below is a smart fastener. The filter constructor uses this to
            // decide whether to keep a folder.
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (ToolboxItemBase tibItem in Children)
                {
                    if (tibItem is ToolboxDirectory)
                    {
                        if ((tibItem as ToolboxDirectory).HasSmartFastenersFiles == true)
                        {
                            return true;
                        }
                    }
                    else if (tibItem is ToolboxFile)
                    {
                        if ((tibItem as ToolboxFile).IsSmartFastener == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates that the directory has the top stack components.
        /// </summary>
        public bool HasTopStackComponentsFiles
        {
            // Same recursive search as HasSmartFastenersFiles, testing IsTopStackComponent.
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (ToolboxItemBase tibItem in Children)
                {
                    if (tibItem is ToolboxDirectory)
                    {
                        if ((tibItem as ToolboxDirectory).HasTopStackComponentsFiles == true)
                        {
                            return true;
                        }
                    }
                    else if (tibItem is ToolboxFile)
                    {
                        if ((tibItem as ToolboxFile).IsTopStackComponent == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Indicates that the directory has the bottom stack components.
        /// </summary>
        public bool HasBottomStackComponentsFiles
        {
            // Same recursive search, testing IsBottomStackComponent.
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (ToolboxItemBase tibItem in Children)
                {
                    if (tibItem is ToolboxDirectory)
                    {
                        if ((tibItem as ToolboxDirectory).HasBottomStackComponentsFiles == true)
                        {
                            return true;
                        }
                    }
                    else if (tibItem is ToolboxFile)
                    {
                        if ((tibItem as ToolboxFile).IsBottomStackComponent == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Indicates that the directory has the  stack components.
        /// </summary>
        public bool HasStackComponentsFiles
        {
            // Same recursive search, testing IsStackComponent.
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (ToolboxItemBase tibItem in Children)
                {
                    if (tibItem is ToolboxDirectory)
                    {
                        if ((tibItem as ToolboxDirectory).HasStackComponentsFiles == true)
                        {
                            return true;
                        }
                    }
                    else if (tibItem is ToolboxFile)
                    {
                        if ((tibItem as ToolboxFile).IsStackComponent == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A special property that allows mixed states for directories.
        /// </summary>
        public override bool? TriStateEnabled
        {
            get
            {
                // The result is true when some file below is enabled and none is disabled, null
                // when both kinds exist, and false when no file is enabled. For example, a folder
                // with file A enabled and file B disabled has Enabled true, and HasADisabledChild
                // finds B, so the checkbox shows the mixed state.
                bool? tsb = Enabled;
                // empty dirs are valid -enabled
                if (Children == null || Children.Count == 0)
                {
                    return true;
                }
                if (tsb == false)
                {
                    if (HasEnabledFiles == true)
                    {
                        tsb = null;
                    }
                    else
                    {
                        return tsb;
                    }
                }
                else if (HasADisabledChild() == true)
                {
                    tsb = null;
                }

                return tsb;
            }
            set
            {
                // tristate checkboxes cycle from null to true.
                if (value != null)
                {
                    // A true or false value is pushed to every child. A child folder's Enabled
                    // setter passes it on down, so the whole subtree ends up with one state.
                    if (Children != null)
                    {
                        foreach (ToolboxItemBase tibItem in Children)
                        {
                            tibItem.Enabled = (bool)value;
                        }
                    }
                }
                else
                {
                    // A null value from the checkbox turns every child off.
                    if (Children != null)
                    {
                        foreach (ToolboxItemBase tibItem in Children)
                        {
                            tibItem.Enabled = false;
                        }
                    }
                }
                // Both properties are notified, because Enabled is computed from the same
                // children.
                OnPropertyChanged("TriStateEnabled");
                OnPropertyChanged("Enabled");
            }
        }
        /// <summary>
        /// Used to control display of custom properties.
        /// </summary>
        public override bool ShowAllowCustomConfigName
        {
            // True when any file below shows the custom config name option.
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (ToolboxItemBase tibItem in Children)
                {
                    if (tibItem is ToolboxDirectory)
                    {
                        if ((tibItem as ToolboxDirectory).ShowAllowCustomConfigName == true)
                        {
                            return true;
                        }
                    }
                    else if (tibItem is ToolboxFile)
                    {
                        if ((tibItem as ToolboxFile).ShowAllowCustomConfigName == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates that children are not allowed custom config names.
        /// </summary>
        /// <returns></returns>
        public bool HasNotAllowedCustomConfigName()
        {
            // Only files that show the option are counted, so a file with AllowCustomConfigName
            // false but the option hidden does not make this true.
            if (Children == null)
            {
                return false;
            }
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    if ((tibItem as ToolboxDirectory).HasNotAllowedCustomConfigName() == true)
                    {
                        return true;
                    }
                }
                else if (tibItem is ToolboxFile)
                {
                    ToolboxFile tbf = tibItem as ToolboxFile;
                    if (tbf.ShowAllowCustomConfigName == true)
                    {
                        if (tbf.AllowCustomConfigName == false)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Indicates that children are allowed custom config names.
        /// </summary>
        /// <returns></returns>
        public bool HasAllowCustomConfigName()
        {
            // The counterpart of the method above: true when a file below shows the option and has
            // it allowed.
            if (Children == null)
            {
                return false;
            }
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    if ((tibItem as ToolboxDirectory).HasAllowCustomConfigName() == true)
                    {
                        return true;
                    }
                }
                else if (tibItem is ToolboxFile)
                {
                    ToolboxFile tbf = tibItem as ToolboxFile;
                    if (tbf.ShowAllowCustomConfigName == true)
                    {
                        if (tbf.AllowCustomConfigName == true)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Tristate for children.
        /// </summary>
        public override bool? AllowCustomConfigName
        {

            get
            {
                // The result is false for an empty folder, true when some visible file allows
                // custom config names, null when visible files disagree, and false when none allow
                // them. For example, visible files set to allowed and not allowed give null, and
                // only not-allowed files give false.
                bool? bEnabled = false;
                if (Children == null || Children.Count == 0)
                {
                    return false;
                }
                if (HasAllowCustomConfigName() == true)
                {
                    bEnabled = true;
                }
                if (HasAllowCustomConfigName() == true &&
                    HasNotAllowedCustomConfigName() == true)
                {
                    bEnabled = null;
                }
                return bEnabled;
            }
            set
            {
                // tristate checkboxes cycle from null to true.
                if (value != null)
                {
                    // A true or false value is pushed to every child, and child folders pass it on
                    // down through this same setter.
                    if (Children != null)
                    {
                        foreach (ToolboxItemBase tibItem in Children)
                        {
                            tibItem.AllowCustomConfigName = (bool)value;
                        }
                    }
                }
                else
                {
                    // A null value from the checkbox clears the option on every child.
                    if (Children != null)
                    {
                        foreach (ToolboxItemBase tibItem in Children)
                        {
                            tibItem.AllowCustomConfigName = false;
                        }
                    }
                }
                OnPropertyChanged("AllowCustomConfigName");
            }
        }
        /// <summary>
        /// True when any file below shows the custom designation option.
        /// </summary>
        public override bool ShowAllowCustomDesignation
        {
            get
            {
                if (Children == null)
                {
                    return false;
                }
                foreach (ToolboxItemBase tibItem in Children)
                {
                    if (tibItem is ToolboxDirectory)
                    {
                        if ((tibItem as ToolboxDirectory).ShowAllowCustomDesignation == true)
                        {
                            return true;
                        }
                    }
                    else if (tibItem is ToolboxFile)
                    {
                        if ((tibItem as ToolboxFile).ShowAllowCustomDesignation == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        public override bool? AllowCustomDesignation
        {

            get
            {
                // Same three-state rule as AllowCustomConfigName, using the designation methods:
                // true when visible files only allow it, null when they disagree, and false
                // otherwise or when the folder is empty.
                bool? bEnabled = false;
                if (Children == null || Children.Count == 0)
                {
                    return false;
                }
                if (HasAllowCustomDesignation() == true)
                {
                    bEnabled = true;
                }
                if (HasAllowCustomDesignation() == true &&
                    HasNotAllowedCustomDesignation() == true)
                {
                    bEnabled = null;
                }
                return bEnabled;
            }
            set
            {
                // tristate checkboxes cycle from null to true.
                if (value != null)
                {
                    // A true or false value goes to every child, and child folders pass it on down
                    // recursively.
                    if (Children != null)
                    {
                        foreach (ToolboxItemBase tibItem in Children)
                        {
                            tibItem.AllowCustomDesignation = (bool)value;
                        }
                    }
                }
                else
                {
                    // A null value clears the option on every child.
                    if (Children != null)
                    {
                        foreach (ToolboxItemBase tibItem in Children)
                        {
                            tibItem.AllowCustomDesignation = false;
                        }
                    }
                }
                OnPropertyChanged("AllowCustomDesignation");
            }
        }

        /// <summary>
        /// Indicates that children are not allowed custom designations.
        /// </summary>
        /// <returns></returns>
        public bool HasNotAllowedCustomDesignation()
        {
            // Only files that show the designation option and have it disallowed make this true.
            if (Children == null)
            {
                return false;
            }
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    if ((tibItem as ToolboxDirectory).HasNotAllowedCustomDesignation() == true)
                    {
                        return true;
                    }
                }
                else if (tibItem is ToolboxFile)
                {
                    ToolboxFile tbf = tibItem as ToolboxFile;
                    if (tbf.ShowAllowCustomDesignation == true)
                    {
                        if (tbf.AllowCustomDesignation == false)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Indicates that children are allowed custom designations.
        /// </summary>
        /// <returns></returns>
        public bool HasAllowCustomDesignation()
        {
            // True when a file that shows the designation option has it allowed, anywhere below.
            if (Children == null)
            {
                return false;
            }
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (tibItem is ToolboxDirectory)
                {
                    if ((tibItem as ToolboxDirectory).HasAllowCustomDesignation() == true)
                    {
                        return true;
                    }
                }
                else if (tibItem is ToolboxFile)
                {
                    ToolboxFile tbf = tibItem as ToolboxFile;
                    if (tbf.ShowAllowCustomDesignation == true)
                    {
                        if (tbf.AllowCustomDesignation == true)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Exact, case-sensitive match against the titles of direct children, files and folders
        /// alike.
        /// </summary>
        private bool iFindChildName(string sName)
        {
            foreach (ToolboxItemBase tibItem in Children)
            {
                if (String.Compare(sName, tibItem.Title) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks the name and appends "(i)" if needed
        /// </summary>
        /// <param name="tibItem"></param>
        /// <returns></returns>
        public override bool ValidateNewChild(ToolboxItemBase tibItem)
        {
            // Makes tibItem's title unique among this folder's direct children, trying at most
            // 9999 suffixes, and writes the result into tibItem.Title. Files get "(n)", which
            // replaces a trailing group in parentheses, and folders get digits appended to their
            // title. For example, a file "Bolt" whose name is taken becomes "Bolt(1)" and then
            // "Bolt(2)", a file "Bolt(3)" becomes "Bolt(1)", and a folder "Hex" becomes "Hex1".
            // The result is false only when every candidate is taken, in which case the title is
            // left unchanged.
            if (tibItem == null)
            {
                return false;
            }
            // With no child list there is nothing to clash with, so the title is accepted without
            // being checked or written.
            if (Children == null)
            {
                return true;
            }
            bool bRetVal = false;
            string sTitle = tibItem.Title;
            for (int i = 1; i < 10000; i++)
            {
                // if the name does not exist, we're cool
                if (iFindChildName(sTitle) == true)
                {
                    if (tibItem is ToolboxFile)
                    {
                        if (sTitle.EndsWith(")"))
                        {
                            int jndex = sTitle.LastIndexOf("(");
                            int index = sTitle.LastIndexOf(")");
                            // jndex > 0 requires text before the "(" and jndex < index requires it
                            // to come before the last ")". Otherwise, as with "(x)" alone, the
                            // suffix is appended to the original title.
                            if (jndex > 0 && jndex < index)
                            {
                                sTitle = sTitle.Substring(0, jndex) + "(" + i.ToString() + ")";
                            }
                            else
                            {
                                sTitle = tibItem.Title + "(" +
                                i.ToString() + ")";
                            }
                        }
                        else
                        {
                            sTitle = tibItem.Title + "(" +
                            i.ToString() + ")";
                        }

                    }
                    else
                    {
                        sTitle = tibItem.Title + String.Format("{0}", i);
                    }
                    continue;
                }
                // The first iteration tests the unchanged title, so a name that is free is written
                // back as it was.
                tibItem.Title = sTitle;
                bRetVal = true;
                break;

            }
            return bRetVal;
        }

        /// <summary>
        /// The full path of the directory.
        /// </summary>
        public string FullPath
        {
            // A root returns its own path with a trailing backslash. Any other folder starts from
            // its Title, which is the pending name, and puts the on-disk folder name of each
            // ancestor in front, ending with the root's full path. For example, root "C:\Toolbox",
            // parent "ansi inch" and this folder titled "bolts" give "C:\Toolbox\ansi
            // inch\bolts\".
            get
            {
                if (Parent == null)
                {
                    if (iFolder != null &&
                        iFolder.CompareTo(string.Empty) != 0 &&
                        !iFolder.EndsWith(@"\"))
                    {
                        // The separator is written back into iFolder, so the root's FolderName and
                        // ToString also end with it from now on. A null or empty root path is
                        // returned as it is.
                        iFolder += @"\";
                    }
                    return iFolder;
                }
                string sFull = Title;

                ToolboxDirectory tdParent = Parent as ToolboxDirectory;
                while (tdParent != null)
                {
                    // Ancestors contribute iFolder and not Title, so a parent's pending rename
                    // does not change this path until that parent has been saved.
                    string sRoot = tdParent.FolderName;
                    if (!sRoot.EndsWith(@"\"))
                    {
                        sRoot += @"\";
                    }
                    sFull = sRoot + sFull;
                    tdParent = tdParent.Parent as ToolboxDirectory;
                }
                // for backwards compatability
                if (!sFull.EndsWith(@"\"))
                {
                    sFull += @"\";
                }
                return sFull;
            }
        }

        /// <summary>
        /// Indicates that the object has configurable items.
        /// </summary>
        /// <returns>True/False</returns>
        public override bool HasConfigurableItems()
        {
            // Always true for directories, whatever their contents.
            return true;
        }
        #endregion

        /// <summary>
        /// Refreshes custom properties.
        /// </summary>
        public override void RefreshCustomProperties()
        {
            OnPropertyChanged("CustomProperties");
        }
        /// <summary>
        /// Refreshes Enabled Flag
        /// </summary>
        public void RefreshEnabled()
        {
            // Notifies this folder and then every ancestor up the parent chain, so each
            // mixed-state checkbox above reads its value again.
            OnPropertyChanged("TriStateEnabled");
            if (Parent != null &&
                Parent is ToolboxDirectory)
            {
                (Parent as ToolboxDirectory).RefreshEnabled();
            }
        }
        /// <summary>
        /// Saves the current path.
        /// </summary>
        public override void SavePath()
        {
            iSavePath(this);
        }
        /// <summary>
        /// For recursively calling save path.
        /// </summary>
        /// <param name="tib">Starting point.</param>
        private void iSavePath(ToolboxItemBase tib)
        {
            // Each call stores this directory's FullPath in iOrigFullPath. The recursion goes down
            // tib's subfolders and calls SavePath on every file found below them.
            iOrigFullPath = FullPath;
            if (tib.Children != null)
            {
                foreach (ToolboxItemBase ti in tib.Children)
                {
                    if (ti is ToolboxDirectory)
                    {
                        iSavePath(ti);
                    }
                    else if (ti is ToolboxFile)
                    {
                        (ti as ToolboxFile).SavePath();
                    }
                }
            }
        }
        /// <summary>
        /// Indicates that files are locked, optionally only checking dirty files.
        /// </summary>
        /// <param name="lockedFiles">A carriage return, line feed delimited string of filenames.</param>
        /// <param name="bOnlyCheckDirty">True if only newly added files are checked.</param>
        /// <returns>true if at least one file is locked.</returns>
        public override bool IsLocked(ref string lockedFiles, bool bOnlyCheckDirty)
        {
            // Delegates to the recursive walk starting at this folder. The file checks decide what
            // goes into lockedFiles.
            return iHasLockedChildren(this, bOnlyCheckDirty, ref lockedFiles);
        }
        /// <summary>
        /// Recursively checks to see if any files are locked.
        /// </summary>
        /// <param name="tib">The starting point.</param>
        /// <param name="bOnlyCheckDirty">True if just dirty files are checked.</param>
        /// <param name="lockedFiles">Returns a list of locked files.</param>
        /// <returns>True if a file is locked.</returns>
        protected bool iHasLockedChildren(ToolboxItemBase tib, bool bOnlyCheckDirty, ref string lockedFiles)
        {
            // The walk stops at the first locked file. With bOnlyCheckDirty, files whose Dirty is
            // None are not checked at all.
            if (tib.Children != null)
            {
                foreach (ToolboxItemBase ti in tib.Children)
                {
                    if (ti is ToolboxDirectory)
                    {
                        if (iHasLockedChildren(ti, bOnlyCheckDirty, ref lockedFiles) == true)
                        {
                            return true;
                        }
                    }
                    else if (ti is ToolboxFile)
                    {
                        ToolboxFile tf = ti as ToolboxFile;
                        if (bOnlyCheckDirty == false ||
                            tf.Dirty != ToolboxDirtyFlags.None)
                        {
                            if (tf.IsLocked(ref lockedFiles, bOnlyCheckDirty) == true)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the gate that Save reads for the expression updates and returns the value that was
        /// passed in.
        /// </summary>
        public bool AllowToUpdateStandardProp(bool allow)
        {
            m_AllowToUpdateStandardProp = allow;
            return m_AllowToUpdateStandardProp;
        }
        
        /// <summary>
        /// Recursively resets the child files' paths to their folders and, under the vault, checks
        /// them in.
        /// </summary>
        /// <param name="tibItem"></param>
        private void iCheckInChildren(ToolboxItemBase tibItem)
        {
            if (tibItem.Children != null)
            {
                foreach (ToolboxItemBase tibTmp in tibItem.Children)
                {
                    if (tibTmp is ToolboxDirectory)
                    {
                        iCheckInChildren(tibTmp);
                    }
                    else if (tibTmp is ToolboxFile)
                    {
                        ToolboxFile tbf = tibTmp as ToolboxFile;
                        // A file still to be moved or copied keeps the path it comes from.
                        if ((tbf.Dirty & (ToolboxDirtyFlags.FileMoved | ToolboxDirtyFlags.FileCopied)) == ToolboxDirtyFlags.None)
                            tbf.ResetPath();
                        ErrorEnums ee = ErrorEnums.eOk; 
                        // The check-in happens only under valid PDM utilities. Without them, only
                        // the path reset above takes place.
                        if (ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                            ToolboxLibrary.PDMUtils.CheckInFile(tbf.Filename, true, 0, false, null, ref ee);
                        
                    }
                }
            }
        }
        /// <summary>
        /// Saves changes to toolbox disc files.
        /// </summary>
        /// <returns>Null, if no errors found, otherwise the first ErrorEnums</returns>
        public override ErrorEnums Save(BackgroundWorker workerThread)
        {
            // Save runs in a fixed order. A root first processes deleted items. Then the standard
            // property expressions are applied when allowed, and at most one of create, rename or
            // move is carried out, with create taking precedence. Children are then saved if
            // ChildDirty is set, and Dirty is cleared. A failed create, rename or move returns at
            // once, so the children are not saved and Dirty keeps its flags.
            ErrorEnums ee = ErrorEnums.eOk;
            HasMoveChildren = false;
            if (this is RootToolboxDirectory)
            {
                ee = (this as RootToolboxDirectory).ProcessDeletedItems(workerThread);
            }
            
            #region BugId 17264 Changes for populating standard cnfg property for dir
            // For each expression flag that is set, the matching property object is switched into
            // directory mode, a CfgUpdater applies its user expression to this directory with
            // workerThread, and the mode is switched off again. The gate is then cleared, so later
            // saves skip this block until AllowToUpdateStandardProp(true) is called again.
            if(m_AllowToUpdateStandardProp)
            {
                //Desc
                if ((Dirty & ToolboxDirtyFlags.DescExpression) == ToolboxDirtyFlags.DescExpression)
                {
                    getStandardPropertyInstance(StandardPropertyType.DESC).UpdateDirExpr();
                    CfgUpdater cfgUpdater = new CfgUpdater(this, getStandardPropertyInstance(StandardPropertyType.DESC).CfgUserExpression, true, StandardPropertyType.DESC);
                    cfgUpdater.updateExpression(workerThread);
                    getStandardPropertyInstance(StandardPropertyType.DESC).DisableUpdateDirExpr();
                }
                //part number
                if((Dirty & ToolboxDirtyFlags.PartNumExpression) == ToolboxDirtyFlags.PartNumExpression)
                {
                    getStandardPropertyInstance(StandardPropertyType.PARTNUM).UpdateDirExpr();
                    CfgUpdater cfgUpdater = new CfgUpdater(this, getStandardPropertyInstance(StandardPropertyType.PARTNUM).CfgUserExpression, true, StandardPropertyType.PARTNUM);
                    cfgUpdater.updateExpression(workerThread);
                    getStandardPropertyInstance(StandardPropertyType.PARTNUM).DisableUpdateDirExpr();
                }
                //coment
                if((Dirty & ToolboxDirtyFlags.CommentExpression) == ToolboxDirtyFlags.CommentExpression)
                {
                    getStandardPropertyInstance(StandardPropertyType.COMMENT).UpdateDirExpr();
                    CfgUpdater cfgUpdater = new CfgUpdater(this, getStandardPropertyInstance(StandardPropertyType.COMMENT).CfgUserExpression, true, StandardPropertyType.COMMENT);
                    cfgUpdater.updateExpression(workerThread);
                    getStandardPropertyInstance(StandardPropertyType.COMMENT).DisableUpdateDirExpr();
                }
                m_AllowToUpdateStandardProp = false;
            }
            #endregion
            
            if ((Dirty & ToolboxDirtyFlags.FolderAdded) == ToolboxDirtyFlags.FolderAdded)
            {
                try
                {
                    // Under a valid vault the folder is obtained from the vault with
                    // GetVaultFolder(FullPath, true). Otherwise Directory.CreateDirectory creates
                    // it together with any missing parent folders, and does nothing if it already
                    // exists.
                    if (ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                    {
                        ToolboxLibrary.PDMUtils.GetVaultFolder(FullPath, true);
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(FullPath);
                    }
                    // Only after success does the pending name become the on-disk name, so
                    // children's FullPath now uses it.
                    iFolder = iNewFolder;
                }
                catch (Exception)
                {
                    return ErrorEnums.eFailedToCreateFolder;
                }
            }
            else if ((Dirty & ToolboxDirtyFlags.FolderRenamed) == ToolboxDirtyFlags.FolderRenamed)
            {
                try
                {
                    ToolboxDirectory tdParent = Parent as ToolboxDirectory;
                    if (ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                    {
                        // The old path is the parent's FullPath plus iFolder and the new one uses
                        // iNewFolder. For example, "C:\Toolbox\ansi inch\" + "bolts" becomes
                        // "C:\Toolbox\ansi inch\screws".
                        ToolboxLibrary.PDMUtils.RenameFolder(tdParent.FullPath + iFolder, iNewFolder);
                    }
                    else
                    {
                        System.IO.Directory.Move(tdParent.FullPath + iFolder, tdParent.FullPath + iNewFolder);
                    }
                    // Every file below the renamed folder gets its path reset (and under the vault
                    // is checked in), so the files are recorded under the new folder path.
                    iCheckInChildren(this);
                    // iFolder takes the new name only after the move and the child path resets, so
                    // iCheckInChildren runs while iFolder still holds the old name.
                    iFolder = iNewFolder;
                }
                catch (Exception e)
                {
                    // On failure the pending name goes back to the on-disk name and Title is
                    // notified, so the tree shows the name the folder really has. The exception
                    // text is kept in ErrorMessage.
                    iNewFolder = iFolder;
                    OnPropertyChanged("Title");
                    ErrorMessage = e.Message;
                    return ErrorEnums.eFailedToRenameFile;
                }
            }
            else if ((Dirty & ToolboxDirtyFlags.FolderMoved) == ToolboxDirtyFlags.FolderMoved)
            {
                try
                {
                    ToolboxDirectory tdParent = Parent as ToolboxDirectory;
                    if (ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                    {
                        // The source is OrigFullPath, which SavePath must have recorded before the
                        // move. Under the vault, the parent's FullPath is the target folder. On
                        // disk, the folder moves to the parent's FullPath plus iNewFolder.
                        ToolboxLibrary.PDMUtils.MoveFolder(OrigFullPath, tdParent.FullPath);
                    }
                    else
                    {
                        System.IO.DirectoryInfo diOrig = new System.IO.DirectoryInfo(OrigFullPath);
                        diOrig.MoveTo(tdParent.FullPath + iNewFolder);
                    }
                    iCheckInChildren(this);
                    // OrigFullPath is cleared after a successful move.
                    OrigFullPath = string.Empty;

                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    return ErrorEnums.eFailedToMoveFolder;
                }
            }
            // If child files have been modified, then call the child save for each!
            if (Children != null && (Dirty & ToolboxDirtyFlags.ChildDirty) == ToolboxDirtyFlags.ChildDirty)
            {
                // Children are saved in reverse index order, and every child is saved, not only
                // dirty ones. A failure does not stop the loop, so ee ends up holding the error of
                // the lowest-index child that failed. For example, if children 0 and 2 fail, child
                // 0's error is returned.
                for (int i = Children.Count - 1; i >= 0; i--)
                {
                    ToolboxItemBase tib = Children[i];
                    if (tib is ToolboxFile)
                    {
                        ToolboxFile tbf = tib as ToolboxFile;
                        if (tbf.Root != null)
                        {
                            RootToolboxDirectory rootToolboxDirectory = tbf.Root as RootToolboxDirectory;
                            if (rootToolboxDirectory != null)
                            {
                                // Before its Save, each file gets the document manager of its
                                // tree's root, when that root is a RootToolboxDirectory.
                                tbf.setDocManager(rootToolboxDirectory.getDocMangerApp());
                            }
                        }
                        ErrorEnums eeTmp = tbf.Save(workerThread);
                        if (eeTmp != ErrorEnums.eOk)
                        {
                            ee = eeTmp;
                        }
                    }
                    else
                    {
                        ErrorEnums eeTmp = tib.Save(workerThread);
                        if (eeTmp != ErrorEnums.eOk)
                        {
                            ee = eeTmp;
                        }
                    }
                }
            }
            // Reached after any successful folder step, whether or not children reported errors.
            Dirty = ToolboxDirtyFlags.None;
            return ee;
        }
        /// <summary>
        /// Gets the part files in the specified directory.
        /// </summary>
        /// <param name="di">The directory to search.</param>
        /// <returns>An array of FileInfo objects.</returns>
        private FileInfo[] GetFiles(DirectoryInfo di)
        {
            try
            {
                // Only part files directly in this folder are returned. Any exception gives null,
                // and the scanning constructors treat null as having no files.
                return di.GetFiles("*.sldprt");
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Gets a collection of DirecetoryInfo directories
        /// </summary>
        /// <param name="di">A root directory to search.</param>
        /// <returns>An array of DirectoryInfo objects.</returns>
        private DirectoryInfo[] iGetDirectories(DirectoryInfo di)
        {
            try
            {
                // Only immediate subfolders are returned, and an exception gives null. The
                // scanning constructors recurse into each subfolder themselves.
                return di.GetDirectories();
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        /// Applies a new, anchored data path to sub-contents.
        /// </summary>
        /// <param name="sTableName">New Data Table.</param>
        public override void ApplyGlobalDataTable(string sTableName, ToolboxFile source)
        {
            // Passes the table name and source file to every direct child. Child folders pass them
            // on down in the same way.
            if (Children == null)
            {
                return;
            }
            foreach (ToolboxItemBase tibItem in Children)
            {
                tibItem.ApplyGlobalDataTable(sTableName, source);
            }
        }
        /// <summary>
        /// Sets custom properties for child ToolboxFiles and ToolboxDirectories.
        /// </summary>
        /// <param name="cpDef">Definition containing the property information.</param>
        /// <returns>Noting to report</returns>
        public override ErrorEnums UpdateCustomProperty(CustomPropertyDefinition cpDef, bool isInEdit)
        {
            // Every child is updated even after one fails. The last non-eOk code in Children order
            // is returned, so failures in the first and third child report the third child's code.
            if (Children == null)
            {
                return ErrorEnums.eOk;
            }
            ErrorEnums ee = ErrorEnums.eOk;
            ErrorEnums eeTmp = ErrorEnums.eOk;
            foreach (ToolboxItemBase tibItem in Children)
            {
                eeTmp = tibItem.UpdateCustomProperty(cpDef, isInEdit);
                if (eeTmp != ErrorEnums.eOk)
                {
                    ee = eeTmp;
                }
            }
            return ee;
        }
        /// <summary>
        /// This function only applies custom properties to configurations that do not already have them.
        /// </summary>
        /// <param name="cpDef"></param>
        /// <returns></returns>
        public override ErrorEnums ApplyCustomProperty(CustomPropertyDefinition cpDef)
        {
            // Same pattern as UpdateCustomProperty: all children are processed and the last error
            // in Children order is returned.
            if (Children == null)
            {
                return ErrorEnums.eOk;
            }
            ErrorEnums ee = ErrorEnums.eOk;
            ErrorEnums eeTmp = ErrorEnums.eOk;
            foreach (ToolboxItemBase tibItem in Children)
            {
                eeTmp = tibItem.ApplyCustomProperty(cpDef);
                if (eeTmp != ErrorEnums.eOk)
                {
                    ee = eeTmp;
                }
            }
            return ee;
        }

        /// <summary>
        /// Removes custom properties from child directories and files.
        /// </summary>
        /// <param name="cpDef">The definition.</param>
        /// <returns>ErrorEnums if there are problems.</returns>
        public override ErrorEnums RemoveCustomProperty(CustomPropertyDefinition cpDef, bool bDelete)
        {
            // Only an exception thrown by a child produces a result other than eOk.
            // CustomProperties is re-notified only when bDelete is true.
            try
            {
                if (Children != null)
                {
                    foreach (ToolboxItemBase tibItem in Children)
                    {
                        tibItem.RemoveCustomProperty(cpDef, bDelete);
                    }
                }
                if (bDelete == true)
                {
                    OnPropertyChanged("CustomProperties");
                }
            }
            catch (Exception)
            {
                return ErrorEnums.eExceptionCaught;
            }
            return ErrorEnums.eOk;
        }
        /// <summary>
        /// Clones objects into new directory.
        /// </summary>
        /// <param name="destinationFolder"></param>
        /// <returns></returns>
        public override ToolboxItemBase Clone(ToolboxDirectory destinationFolder, string sFileSuffix)
        {
            // Delegates to the copy constructor, which flags the copy FolderAdded and clones the
            // whole subtree with the suffix.
            return new ToolboxDirectory(this, destinationFolder, sFileSuffix);
        }
        /// <summary>
        /// For internal use.
        /// </summary>
        /// <param name="theList"></param>
        /// <param name="theDir"></param>
        private void iGetAppliedCustomProperties(ref CustomPropertyApplications theList, ToolboxDirectory theDir)
        {
            // Gathers every distinct definition found on files anywhere below into theList, which
            // is created on first use. Each definition is cloned before it is added, attached to
            // theDir with the flag true, and the collection's Contains decides what counts as a
            // duplicate.
            if (Children == null)
            {
                return;
            }
            foreach (ToolboxItemBase tib in Children)
            {
                if (tib is ToolboxDirectory)
                {
                    ToolboxDirectory tbd = tib as ToolboxDirectory;
                    tbd.iGetAppliedCustomProperties(ref theList, theDir);
                }
                if (tib is ToolboxFile)
                {
                    ToolboxFile tbf = tib as ToolboxFile;
                    if (tbf.CustomPropertyDefinitions != null && tbf.CustomPropertyDefinitions.Items != null)
                    {
                        foreach (CustomPropertyDefinition cpdef in tbf.CustomPropertyDefinitions)
                        {
                            if (theList == null)
                            {
                                theList = new CustomPropertyApplications();
                            }
                            if (theList.Contains(cpdef) == false)
                            {
                                theList.AddCustomProperty(cpdef.Clone() as CustomPropertyDefinition, theDir, true);
                            }
                        }
                    }
                }
            }
        }/// <summary>
         /// Recursively searches for a given custom property.
         /// </summary>
         /// <param name="td">the source.</param>
         /// <param name="itemToIgnore">The item to temporarily ignore...</param>
         /// <param name="cpDef">the Custom Property definition to find.</param>
         /// <returns>True if property is found.</returns>
        internal bool iFindProperty(ToolboxDirectory td, ToolboxItemBase itemToIgnore, CustomPropertyDefinition cpDef)
        {
            // Searches td's subtree, except itemToIgnore and, when that is a folder, everything
            // under it, for a file with a definition equal to cpDef. It stops at the first match.
            foreach (ToolboxItemBase tb in td.Children)
            {
                if (tb != itemToIgnore)
                {
                    if (tb is ToolboxDirectory)
                    {
                        ToolboxDirectory tbd = tb as ToolboxDirectory;
                        if (this.iFindProperty(tbd, itemToIgnore, cpDef))
                        {
                            return true;
                        }
                    }
                    if (tb is ToolboxFile)
                    {
                        ToolboxFile tbf = tb as ToolboxFile;
                        if (tbf.CustomPropertyDefinitions != null && tbf.CustomPropertyDefinitions.Items != null)
                        {
                            foreach (CustomPropertyDefinition cpd in tbf.CustomPropertyDefinitions)
                            {
                                if (cpd.Equals(cpDef))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Recursively gets custom properties that are not applied to the item that is passed in.
        /// </summary>
        /// <param name="theList">A CustomProperties object that could be null.</param>
        /// <param name="itemToExclude">An item or list of items that should be skipped.</param>
        internal void GetOtherCustomProperties(ref CustomPropertyApplications theList, ToolboxItemBase itemToExclude)
        {
            // Called on the root with itemToExclude set to the directory whose properties are
            // being shown. It collects definitions from the rest of the tree, uncloned and with
            // the flag false. When this node is itemToExclude, its children are skipped, so the
            // excluded subtree adds nothing here.
            if (Children == null)
            {
                return;
            }
            if (this != itemToExclude)
            {
                foreach (ToolboxItemBase tib in Children)
                {
                    if (tib is ToolboxDirectory)
                    {
                        ToolboxDirectory tbd = tib as ToolboxDirectory;
                        tbd.GetOtherCustomProperties(ref theList, itemToExclude);
                    }
                    if (tib is ToolboxFile)
                    {
                        ToolboxFile tbf = tib as ToolboxFile;
                        if (tbf.CustomPropertyDefinitions != null && tbf.CustomPropertyDefinitions.Items != null)
                        {
                            foreach (CustomPropertyDefinition cpdef in tbf.CustomPropertyDefinitions)
                            {
                                if (theList == null)
                                {
                                    theList = new CustomPropertyApplications();
                                }
                                if (theList.Contains(cpdef) == false)
                                {
                                    theList.AddCustomProperty(cpdef, itemToExclude, false);
                                }
                            }
                        }
                    }
                }
            }
            // Add unapplied items...
            RootToolboxDirectory rootToolboxDirectory = this.Root as RootToolboxDirectory;
            // Every call, including each recursive call for a subfolder, then adds every
            // definition in the root's UnappliedCustomProperties, with no Contains check.
            if(rootToolboxDirectory != null && rootToolboxDirectory.UnappliedCustomProperties != null)
            {
                foreach (CustomPropertyDefinition custPropDef in rootToolboxDirectory.UnappliedCustomProperties)
                {
                    if(theList == null)
                    {
                        theList = new CustomPropertyApplications();                        
                    }
                    theList.AddCustomProperty(custPropDef, itemToExclude, false);
                }
            }
            
        }
        /// <summary>
        /// This function is used by iSetTriStateStatus to determine if a property is applied to all children...
        /// </summary>
        /// <returns></returns>
        private bool iPropertyAppliedToAllChildren(CustomPropertyDefinition cpDef, ToolboxDirectory theDir)
        {
            // True only when every file in theDir's subtree has cpDef. A folder with no files
            // passes.
            foreach (ToolboxItemBase tib in theDir.Children)
            {
                if (tib is ToolboxDirectory)
                {
                    if (this.iPropertyAppliedToAllChildren(cpDef, tib as ToolboxDirectory) == false)
                    {
                        return false;
                    }
                }
                if (tib is ToolboxFile)
                {
                    ToolboxFile tbf = tib as ToolboxFile;
                    if (tbf.HasCustomProperty(cpDef) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// This internal function converts CustomProperties applied to all children into null TriState...
        /// </summary>
        /// <param name="custProps"></param>
        /// <param name="theDir"></param>
        private void iSetTriStateStatus(ref CustomPropertyApplications custProps, ToolboxDirectory theDir)
        {
            // Each property that some file below does not have is switched to the mixed state.
            foreach (CustomPropertyApplication cpApp in custProps)
            {
                if (this.iPropertyAppliedToAllChildren(cpApp.Definition, theDir) == false)
                {
                    cpApp.SetTriState();
                }
            }
        }
        /// <summary>
        /// Property returning a collection of unique properties applied to this, and all sub-tools.
        /// </summary>
        public override ObservableCollection<CustomPropertyApplication> CustomProperties
        {
            // Reuses this directory's collection, releasing its contents first, or creates a new
            // one. It collects the definitions applied below, marks the ones not found on every
            // file as mixed, then adds definitions from the rest of the tree through the root,
            // stores the list back and returns Items. For example, if file A has "Material" and
            // file B does not, Material shows as mixed, and a property found only in a sibling
            // folder is added with the flag false.
            get
            {
                if (this.CustomPropertyApplications != null)
                    this.CustomPropertyApplications.Release();
                else this.CustomPropertyApplications = new CustomPropertyApplications();
                CustomPropertyApplications custProps = this.CustomPropertyApplications;
                this.iGetAppliedCustomProperties(ref custProps, this);
                if (custProps != null && custProps.Items != null)
                {
                    this.iSetTriStateStatus(ref custProps, this);
                }
                // add in other properties from other locations...
                (this.Root as ToolboxDirectory).GetOtherCustomProperties(ref custProps, this);
                this.CustomPropertyApplications = custProps;
                if (custProps != null)
                {
                    return custProps.Items;
                }
                return null;

            }
        }
        /// <summary>
        /// Evaluates the color of the item...
        /// </summary>
        /// <returns></returns>
        internal void GetColor(ref int nColor, ref bool bFilesFound)
        {
            // no point in continuing...
            if (nColor == -2)
            {
                return;
            }
            if (Children == null)
            {
                return;
            }
            // Starts with nColor -1 and bFilesFound false. The first file sets the color, and any
            // later file with a different color turns nColor into -2 and stops every level of the
            // walk. Colors 5 and 5 give 5, colors 5 and 7 give -2, and a tree with no files gives
            // -1.
            foreach (ToolboxItemBase tib in Children)
            {
                if (tib is ToolboxDirectory)
                {
                    ToolboxDirectory td = tib as ToolboxDirectory;
                    td.GetColor(ref nColor, ref bFilesFound);
                    if (nColor == -2)
                    {
                        return;
                    }
                }
                if (tib is ToolboxFile)
                {
                    ToolboxFile tf = tib as ToolboxFile;
                    if (nColor != tf.Color)
                    {
                        if (bFilesFound)
                        {
                            // There are different colors
                            nColor = -2;
                            return;
                        }

                    }
                    bFilesFound = true;
                    nColor = tf.Color;
                }
            }
        }
        /// <summary>
        /// Public interface to get colors...
        /// </summary>
        public override int Color
        {
            // The getter only combines the children's colors. The setter below pushes the value to
            // every file and folder below, and the directory stores no color of its own.
            get
            {
                int clr = -1;
                bool bFilesFound = false;
                this.GetColor(ref clr, ref bFilesFound);
                return clr;
            }
            set
            {
                if (Children != null && Children.Count > 0)
                {
                    foreach (ToolboxItemBase tib in Children)
                    {
                        if (tib is ToolboxDirectory)
                        {
                            ToolboxDirectory td = tib as ToolboxDirectory;
                            td.Color = value;
                        }
                        if (tib is ToolboxFile)
                        {
                            ToolboxFile tf = tib as ToolboxFile;
                            tf.Color = value;
                        }
                    }
                }
            }
        }
        #region "Cloning Methods"

        /// <summary>
        /// Gets the name of the folder.
        /// </summary>
        /// <returns>Instance members of the folder.</returns>
        public override string ToString()
        {
            // Returns iFolder, which is the full path for a root and the on-disk name otherwise. A
            // pending rename is not shown here.
            return iFolder;
        }
        /// <summary>
        /// Initializes the configurable item list.
        /// </summary>
        public override void InitConfigurableItems()
        {
            // Directory properties and color are always added. The part number, description and
            // comment items are added only when the m_PRJ17317 flag is set.
            ConfigurableItems.Add(new CfgItemDirectoryProperties(this));
            ConfigurableItems.Add(new CfgItemColor(this));
            if (m_PRJ17317)
            {
                ConfigurableItems.Add(new CfgItemPartNumber(this));
                ConfigurableItems.Add(new CfgItemDescription(this));
                ConfigurableItems.Add(new CfgItemComment(this));
            }
        }
        #endregion
        #endregion
        

        #region Properties
        /// <summary>
        /// UI selection flag with no side effects. It is not serialized.
        /// </summary>
        public bool IsSelected
        {
            get { return iSelected; }
            set { iSelected = value; }
        }

        /// <summary>
        /// The directory writes nothing about itself. It only delegates to each child folder and
        /// file in Children order.
        /// </summary>
        public override void Dump(System.IO.TextWriter tw)
        {
           if(Children != null && Children.Count > 0)
            {
                foreach(ToolboxItemBase tib in Children)
                {
                    if (tib is ToolboxDirectory)
                    {
                        (tib as ToolboxDirectory).Dump(tw);
                    }
                    if (tib is ToolboxFile)
                    {
                        (tib as ToolboxFile).Dump(tw);
                    }
                    
                }
            }
        }
        /// <summary>
        /// Contains the full path to be compared during write.
        /// </summary>
        public string OrigFullPath
        {
            get { return iOrigFullPath; }
            set { iOrigFullPath = value; }
        }
        /// <summary>
        /// The on-disk name, or the full path for a root, that FullPath uses for ancestors.
        /// </summary>
        private string FolderName
        {
            get { return iFolder; }
        }
        /// <summary>
        /// Indicates that it is a Root Folder.
        /// </summary>
        public bool IsRootFolder
        {
            // True only for a folder directly under a RootToolboxDirectory, not for the root
            // itself.
            get { return Parent != null && (Parent is RootToolboxDirectory); }
        }
        /// <summary>
        /// The title of the directory.
        /// </summary>
        public override String Title
        {
            // A rooted iFolder, as held by a root directory, gives its last segment, so
            // "C:\Toolbox" gives "Toolbox". Any other folder shows iNewFolder, so a pending rename
            // appears at once.
            get
            {
                if (System.IO.Path.IsPathRooted(iFolder) == true)
                {
                    DirectoryInfo di = new DirectoryInfo(iFolder);
                    return di.Name;
                }
                return iNewFolder;
            }
            set
            {
                // A change happens only when the value differs from both the shown title and the
                // pending name. Under a parent, the new name is first made unique among the
                // siblings through GetValidChildName. For example, renaming "bolts" to "screws"
                // sets iNewFolder to "screws" and flags FolderRenamed, while iFolder stays "bolts"
                // until Save renames the folder.
                if (Title != value && string.Compare(iNewFolder, value) != 0)
                {
                    if (Parent != null)
                    {
                        iNewFolder = Parent.GetValidChildName(value);
                    }
                    else
                    {
                        iNewFolder = value;
                    }
                    OnPropertyChanged("Title");
                    Dirty = ToolboxDirtyFlags.FolderRenamed;
                }
            }
        }
        /// <summary>
        /// The enabled state of the folder.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // A folder counts as enabled when at least one file anywhere below is enabled.
                return HasEnabledFiles;
            }
            set
            {
                // The value goes to every child, and child folders pass it on down through this
                // same setter. Only TriStateEnabled is notified here.
                if (Children != null)
                {
                    foreach (ToolboxItemBase tibItem in Children)
                    {
                        tibItem.Enabled = (bool)value;
                    }
                }
                OnPropertyChanged("TriStateEnabled");
            }
        }
        public override String Evaluate(String inputExpression)
        {
            // Only the first child is used. A folder passes the expression down to its own first
            // child, and a file resets its solver and then evaluates it. For example, a folder
            // whose first child is a subfolder with file X first evaluates against X. A folder
            // with no children returns null.
            String result = null;
           if( this.Children.Count != 0)
            {
                ToolboxItemBase tib = this.Children[0];
                if (tib is ToolboxDirectory)
                {
                    result = tib.Evaluate(inputExpression);
                }
                else if (tib is ToolboxFile)
                {
                    
                    ((ToolboxFile)tib).ResetSolver();
                    result = ((ToolboxFile)tib).Evaluate(inputExpression);
                    return result;
                }
               
            }
            return result;
        }
        #endregion
    }
}

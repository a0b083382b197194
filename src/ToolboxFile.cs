using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxconfigureaddin;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;


namespace sldtoolboxdata
{
    /// <summary>
    /// The fixed GUID keeps the COM class identity stable, and ClassInterfaceType.None means COM
    /// clients reach the object only through the interfaces it implements, such as IToolboxFile,
    /// not through a generated class interface. Fields marked NonSerialized (dataset, solver,
    /// document manager, driver, folder) come back null after deserialization, and the lazy loaders
    /// below rebuild them on first use.
    /// </summary>
    [System.Serializable]
    [GuidAttribute("F58F5057-E780-4aff-95E5-1D99BE131294")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ToolboxFile : ToolboxItemBase, IToolboxFile
    {
        /// <summary>
        /// Filled on demand by getdriver and consulted only in Save, around file copies and moves.
        /// </summary>
        [NonSerialized] // no need to be serialized
        protected tbcSwBrowserDllPdmDriver m_pdmDriver = null;

        /// <summary>
        /// One cached standard property object per kind (description, part number, comment),
        /// created on first request by getStandardPropertyInstance and reused after that.
        /// </summary>
        private  CfgItemStandardProperties  m_CfgDescriptionProperty = null;
        private  CfgItemStandardProperties  m_CfgPartNumberProperty   = null;
        private  CfgItemStandardProperties m_CfgCommentProperty      = null;


        /// <summary>
        /// Fetches the shared driver instance once and keeps the reference. Save calls this before
        /// reading m_pdmDriver.Attached, so any new use of the field must call it first as well.
        /// </summary>
        public  void  getdriver()
        {
            if (m_pdmDriver == null)
            {
                m_pdmDriver = tbcSwBrowserDllPdmDriver.GetInstance();
            }
        }
        /// <summary>
        /// The flag carries iRegenRules, which is true only while a custom property is applied,
        /// removed or refreshed, and false for table edits raised through CfgItemDataTable.
        /// </summary>
        public delegate void ToolboxFileDataChangedHandler(bool bRegenRules);
        /// <summary>
        /// The field target puts NonSerialized on the event's backing delegate field, so
        /// subscribers are not serialized along with the file.
        /// </summary>
        [field: NonSerialized]
        public event ToolboxFileDataChangedHandler OnToolboxFileDataChanged;


        /// <summary>
        /// Returns the cached object for the requested kind and creates it on first use. Every call
        /// re-binds it to this file and kind through SetCfgItemStandardProperties, so
        /// iSaveProperties and UpdateToolboxFile can call this repeatedly and always get the same
        /// object. Any other kind falls through to the description field as it stands, without
        /// creating or re-binding it.
        /// </summary>
        public override CfgItemStandardProperties getStandardPropertyInstance(StandardPropertyType stdprt)
        {
            switch (stdprt)
            {
                case StandardPropertyType.DESC:
                    {
                        if (m_CfgDescriptionProperty == null)
                        {
                            m_CfgDescriptionProperty = new CfgStandardPropforTBfile(this);
                        }
                        m_CfgDescriptionProperty.SetCfgItemStandardProperties(this, StandardPropertyType.DESC);
                        return m_CfgDescriptionProperty;
                    }
                    
                case StandardPropertyType.PARTNUM:
                    {
                        if (m_CfgPartNumberProperty == null)
                        {
                            m_CfgPartNumberProperty = new CfgStandardPropforTBfile(this);
                        }
                        m_CfgPartNumberProperty.SetCfgItemStandardProperties(this, StandardPropertyType.PARTNUM);
                        return m_CfgPartNumberProperty;
                    }
                case StandardPropertyType.COMMENT:
                    {
                        if (m_CfgCommentProperty == null)
                        {
                            m_CfgCommentProperty = new CfgStandardPropforTBfile(this);
                        }
                        m_CfgCommentProperty.SetCfgItemStandardProperties(this, StandardPropertyType.COMMENT);
                        return m_CfgCommentProperty;
                    }
                default:
                    {
                        return m_CfgDescriptionProperty;
                    }
            }
        }

        /// <summary>
        /// Adds to userdefinedConfig each configuration stored in the part document that the solve
        /// table does not produce, and returns true if at least one was added. Configurations named
        /// default or previewcfg, in any case, are ignored throughout. Example: the document holds
        /// Default, PreviewCfg, M10 and Custom1, and the solve table's configuration column holds
        /// M10 and M12, so Custom1 is added and the result is true.
        /// </summary>
        public  bool GetConfigInfo(bool needToSolve, StreamWriter sw, bool reportReqd, List<string> userdefinedConfig)
        {
            string columnName = "ConfigurationName";
            bool  userDefinedConfig = false;
            // The document manager comes from this object first, then from the root directory, and
            // only when both leave it null is a new application created with the license key.
            if (iDocManagerApp == null)
            {
                setDocManagerFromRooot();
            }
            if (iDocManagerApp == null)
            {
                iDocManagerApp = new SwDMClassFactory().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
            }
            if (iDocManagerApp != null)
            {
                SwDmDocumentOpenError oDmdocopnerr;
                ISwDMDocument pDoc = iDocManagerApp.GetDocument(Filename,SwDmDocumentType.swDmDocumentPart,true,out oDmdocopnerr);
                SwDMConfigurationMgr cfgmr = ((ISwDMDocument17)pDoc).ConfigurationManager;
                string[] cfgname = null;
                bool  foundhiddenCfg = false;
                // GetConfigurationNames returns an object, which is cast to a string array of
                // names.
                cfgname = (string[])cfgmr.GetConfigurationNames();
             
                // This pass only decides whether any configuration besides Default and PreviewCfg
                // exists. If none does, solving is skipped and the method returns false.
                for (int i = 0; i < cfgname.Length; i++)
                {
                    string sConfigname = cfgname[i].ToString();
                    if ( !( sConfigname.ToLower().Equals("default") || sConfigname.ToLower().Equals("previewcfg")))
                    {
                          foundhiddenCfg = true;
                    }
                }

                if (foundhiddenCfg)
                {
                    // With needToSolve the solver is rebuilt from scratch and every configuration
                    // is solved. A metadata or solve failure also returns false.
                    if (needToSolve)
                    {
                        if (!iLoadMetadata())
                        {
                            return  false;
                        }
                        ResetSolver();
                        ErrorEnums code = Solver.SolveAllConfigs(null, null);
                        if ( code != ErrorEnums.eOk)
                        {
                            string sCode = code.ToString();
                            return false;
                        }
                    }

                     // The configuration name column is taken from the rule whose id is 999;
                     // CreateUserFile defines grid item 999 as the hidden cfgname item. Without
                     // such a rule the default name ConfigurationName is used, and if several
                     // rules had id 999 the last one would win.
                     foreach (RuleDefBase rdef in iSolver.RulesList)
                     {
                            if (rdef.RuleId == 999)
                            {
                            columnName = rdef.ColumnName;
                            }
                     }

                     DataTable dt = iSolver.getSolveTable();
                     // The set gives constant-time lookups in the comparison loop below and
                     // collapses solve rows that share a configuration name.
                     HashSet<string>  uniqueConfig =  new HashSet<string>(); 
                    
                     for (int i = 0; i < dt.Rows.Count; i++)
                     {
                        string name  =(string)dt.Rows[i][columnName];
                        uniqueConfig.Add(name);
                     }

                    for (int i = 0; i < cfgname.Length; i++)
                    {
                       string sConfigname = cfgname[i].ToString();
                       // The default and previewcfg test ignores case, but the lookup in the solve
                       // names does not, so a document configuration m10 is not matched by a
                       // solve-table M10.
                       if (!sConfigname.ToLower().Equals("default") && !sConfigname.ToLower().Equals("previewcfg") && !uniqueConfig.Contains(sConfigname))
                       {
                          userdefinedConfig.Add(sConfigname);
                          userDefinedConfig = true;
                       }
                    }

                    uniqueConfig.Clear();
                    uniqueConfig.TrimExcess();
                 }

                return userDefinedConfig;
            }
            // Reached only when no document manager could be obtained from any of the three
            // sources.
            return  false;
        }

        /// <summary>
        /// Removes rows from the partnumbers table whose cfg_name no longer appears among the
        /// solved configurations, drops the same names from PartNumbers, saves, and re-solves. It
        /// returns quietly when metadata fails to load, when the table is missing or empty, or when
        /// a DataException occurs during removal.
        /// </summary>
        public void PurgeToolboxData(StreamWriter sw, bool reportReqd)
        {
            if (!iLoadMetadata())
            {
               return;
            }
            DataTable dt = ItemDataSet.Tables["partnumbers"];
            if (dt == null)
            {
                return;
            }
            if (dt.Rows.Count <= 0)
            {
                return;
            }

            // Indexes are stored in ascending order. The array is sized to the row count, so it
            // cannot overflow even when every row is unused.
            int[] unusedrows = new int[dt.Rows.Count];
            int unusedCount = 0;

            ResetSolver();
            // The solve result code is not acted on; the purge continues with whatever the solve
            // table holds.
            ErrorEnums code = Solver.SolveAllConfigs(null, null);
            if ( code != ErrorEnums.eOk)
            {
                string sCode = code.ToString();
            }
            string columnName="ConfigurationName";
            // Same column choice as in GetConfigInfo: the rule with id 999 names the configuration
            // column.
            foreach (RuleDefBase rdef in iSolver.RulesList)
            {
                if (rdef.RuleId == 999)
                {
                    columnName = rdef.ColumnName;
                }
            }

            DataTable fulldt = iSolver.getSolveTable();


            bool unusedRowFound = false;
            HashSet<string> list = new HashSet<string>();
            for (int i = 0; i < fulldt.Rows.Count; i++)
            {
                string name =(string)fulldt.Rows[i][columnName];
                list.Add(name);
            }

            List<string>  unusedConfigName = new List<string>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                string part_number = dr["part_number"].ToString();
                string  part_desc = dr["part_description"].ToString();
                string cfgName  = dr["cfg_name"].ToString();

                // Exact, case-sensitive lookup of the row's cfg_name among the solved names.
                if (!list.Contains(cfgName))
                {
                    unusedrows[unusedCount] = i;
                    unusedConfigName.Add(cfgName);
                    unusedCount++;
                    unusedRowFound = true;
                }
            }

            list.Clear();
            list.TrimExcess();

            if (unusedRowFound && unusedCount > 0)
            {
                try
                {
                    // Partial removal walks the indexes backwards. With unused rows at 1 and 2 out
                    // of three, removing 2 and then 1 leaves row 0. Removing 1 first would shift
                    // row 2 down to index 1 and leave index 2 past the end, which the bound check
                    // would then skip.
                    if (unusedCount < dt.Rows.Count)
                    {
                        for (int i = (unusedCount - 1); i >= 0; i--)
                        {
                            int rowIndex = unusedrows[i];
                            if (rowIndex < dt.Rows.Count)
                            {
                                dt.Rows.RemoveAt(rowIndex);
                            }

                        }
                    }
                    else
                    {
                        // When every row is unused, Clear empties the table in one step instead of
                        // removing rows one by one.
                        dt.Clear();
                    }

                    if (unusedConfigName.Count > 0)
                    {
                        for (int i = 0; i < unusedConfigName.Count; i++)
                        {
                            // Keeps the in-memory PartNumbers list in step with the trimmed table,
                            // matching by configuration name.
                            this.PartNumbers.RemoveFromFromListByConfigName(unusedConfigName[i]);
                        }
                    }

                }
                catch (DataException)
                {
                    return;
                }
                
                // Marks the dataset dirty so that Save writes the trimmed table back to the file.
                Dirty = ToolboxDirtyFlags.DataSet;
                Save();

                // The solver is rebuilt so that later reads of the solve table reflect the trimmed
                // data.
                ResetSolver();
                code = Solver.SolveAllConfigs(null, null);
                if (code != ErrorEnums.eOk)
                {
                    string sCode =code.ToString();
                }
            }
        }


        /// <summary>
        /// When pdmUtils is valid and the option is not eDontGetLatest, GetLatestFile runs first,
        /// and if it fails its error code is returned without loading. In every other case this
        /// loads with the solver, as Load(string) does.
        /// </summary>
        public ErrorEnums Load(string sPartFilename, PDMWEToolBoxUtils pdmUtils,
                               GetLatestOptions eGetLatestOptions)
        {
            if (pdmUtils != null && pdmUtils.IsValid() && (eGetLatestOptions != GetLatestOptions.eDontGetLatest))
            {
                ErrorEnums eReturnFromCVCiAPI = ErrorEnums.eOk;

                if (!pdmUtils.GetLatestFile(sPartFilename, (long)0, (long)0, ref eReturnFromCVCiAPI))
                {
                    return eReturnFromCVCiAPI;
                }
            }
            ErrorEnums eRet = Load(sPartFilename);
            return eRet;
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public ToolboxFile()
        {

        }

        /// <summary>
        /// parameter constructor
        /// </summary>
        /// <param name="initToolboxLibrary"></param>
        public ToolboxFile(bool initToolboxLibrary)
        {
            // Kept and passed to every ToolboxStorage through setInitToolboxLibFlag when the
            // dataset or custom properties are read.
            iInitToolboxLibrary = initToolboxLibrary;
        }

        /// <summary>
        /// Lets a caller share one document manager application; every ToolboxStorage opened by
        /// this object is handed this reference.
        /// </summary>
        public void setDocManager(ISwDMApplication DocManagerApp)
        {
            iDocManagerApp = DocManagerApp;
        }

        /// <summary>
        /// Takes the document manager from the root only when the root is a RootToolboxDirectory.
        /// Otherwise iDocManagerApp is left as it was, which may be null.
        /// </summary>
        public void setDocManagerFromRooot()
        {
            if (Root != null)
            {
                RootToolboxDirectory rootDir = Root as RootToolboxDirectory;
                if (rootDir != null)
                {
                    iDocManagerApp = (rootDir).getDocMangerApp();
                }
            }
        }
  
        public ISwDMApplication getDocManager()
        {
            return iDocManagerApp;
        }



        /// <summary>
        /// Passing false still builds the solver, because iLoadMetadata calls iInitializeSolver;
        /// the flag only controls whether a solver failure is reported.
        /// </summary>
        public ErrorEnums Load(string sPartFilename, bool bInitializeSolver)
        {
            return iLoad(sPartFilename, bInitializeSolver);
        }

        public ErrorEnums Load(string sPartFilename)
        {
            return iLoad(sPartFilename, true);
        }

        public ErrorEnums LoadNoSolver(string sPartFilename, bool bInitializeSolver)
        {
            return iLoadNoSolver(sPartFilename, bInitializeSolver);
        }


        /// <summary>
        /// With false, metadata is read through iLoadMetadataWithoutSolver, so no ToolboxSolver is
        /// created. This suits callers that only need the file's properties.
        /// </summary>
        public ErrorEnums LoadWithoutSolver(string sPartFilename)
        {
            return this.LoadNoSolver(sPartFilename, false);
        }

        /// <summary>
        /// Steps run in order: check that the file exists, split the path into folder and name,
        /// load metadata (dataset, properties and solver), then check the solver. If this object
        /// has already loaded metadata, iLoadMetadata returns at once and the properties of the
        /// newly named file are not read.
        /// </summary>
        private ErrorEnums iLoad(string sPartFilename, bool bInitializeSolver)
        {
            if (!File.Exists(sPartFilename))
            {
                return ErrorEnums.eFailedToFindFile;
            }
            iSetFilename(sPartFilename);
           
            if (!iLoadMetadata())
            {
                return ErrorEnums.eFailedToLoadMetadata;
            }
            if (bInitializeSolver && !iInitializeSolver())
            {
                return ErrorEnums.eFailedToLoadRules;
            }
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// With bInitializeSolver false, no solver is built at all. With true it behaves like
        /// iLoad: the second iInitializeSolver call reuses the solver that iLoadMetadata created
        /// and returns that solver's validity.
        /// </summary>
        private ErrorEnums iLoadNoSolver(string sPartFilename, bool bInitializeSolver)
        {
            if (!File.Exists(sPartFilename))
            {
                return ErrorEnums.eFailedToFindFile;
            }
            iSetFilename(sPartFilename);

            if ( !bInitializeSolver )
            {
                if (!iLoadMetadataWithoutSolver())
                {
                    return ErrorEnums.eFailedToLoadMetadata;
                }
            }
            else
            {
                if (!iLoadMetadata())
                {
                    return ErrorEnums.eFailedToLoadMetadata;
                }
            }
            if (bInitializeSolver && !iInitializeSolver())
            {
                return ErrorEnums.eFailedToLoadRules;
            }
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// Builds an unsaved copy under parent with a unique name, a copy of the dataset, copied
        /// display settings and a new PartNumberID. The file itself is copied on disk later, when
        /// Save sees the FileCopied flag. Returns null for a null parent or on any exception.
        /// </summary>
        public override ToolboxItemBase Clone(ToolboxDirectory parent, string sFileSuffix)
        {
            string sNewName = string.Empty;
            try
            {
                ToolboxFile tbFileCopy = new ToolboxFile();
                tbFileCopy.Parent = parent;
                // The copy starts with the source's full path, so its Filename keeps naming the
                // existing file until Save copies it to the new name.
                tbFileCopy.iSetFilename(Filename);
                if (parent == null)
                {
                    return null;
                }

                //
                // Create new name
                //
                string sFilename = Path.GetFileNameWithoutExtension(Filename);
                // Candidate names are checked with FindToolboxFileByFilename on the directory that
                // parent.Root returns, not on parent alone.
                ToolboxDirectory tbDir = parent.Root as ToolboxDirectory;
                // Each pass rebuilds the name from the text before the last underscore (or else
                // the last space, or else the whole name). From the second pass on it inserts _i,
                // then adds a separator, then the suffix or the text after the split point, then
                // the extension. With pin_std.sldprt and suffix copy, pass 0 gives pin_copy.sldprt
                // and pass 1 gives pin_1_copy.sldprt. With no suffix, pass 0 gives pin_std.sldprt
                // and pass 1 gives pin_1_std.sldprt. If all 10000 candidates exist, the last one
                // generated is kept.
                for (int i = 0; i < 10000; i++)
                {
                    // get base name less _## or ' ###' (manual append any number has bug, like 1_100)
                    int iEnd = sFilename.LastIndexOf('_');
                    if (iEnd == -1)
                    {
                        iEnd = sFilename.LastIndexOf(' ');
                    }
                    // With no underscore or space, iEnd becomes the full length. So bolt with
                    // suffix copy becomes bolt_copy plus the extension, and bolt without a suffix
                    // becomes bolt_ plus the extension.
                    if (iEnd < 0)
                    {
                        iEnd = sFilename.Length;
                    }
                    sNewName = sFilename.Substring(0, iEnd);

                    // on subsequent iterations start appending # to the filename
                    if (i > 0)
                    {
                        sNewName = sNewName + "_" + i.ToString();
                    }
                    sNewName += "_";

                    // append the suffix if its valid
                    if (iEnd > 0 && !string.IsNullOrEmpty(sFileSuffix))
                    {
                        sNewName += sFileSuffix;
                    }
                    // else tack on the LIB name
                    else if (iEnd < sFilename.Length - 1)
                    {
                        sNewName += sFilename.Substring(iEnd + 1);
                    }
                    // add extension
                    sNewName += Path.GetExtension(Filename);

                    // Exit loop if the name doesn't exist in the directory
                    ToolboxFile tf = tbDir.FindToolboxFileByFilename(sNewName, true);
                    if (tf == null)
                    {
                        break;
                    }
                }
               
                // Setting ShortFilename marks FileRenamed, and Dirty is set to FileCopied further
                // down. Save tests FileCopied before FileMoved and FileRenamed, so its copy branch
                // is the one taken.
                tbFileCopy.ShortFilename = sNewName;

                // The copy's Root comes from the parent just assigned. Its document manager is
                // borrowed from there so the copy can read its tables and properties.
                if (tbFileCopy.Root != null)
                {
                    RootToolboxDirectory rootDir = tbFileCopy.Root as RootToolboxDirectory;
                    if (rootDir != null)
                    {
                        tbFileCopy.setDocManager(rootDir.getDocMangerApp());
                    }
                }

                //
                // Copy the data set
                //
                tbFileCopy.DataSet         = ItemDataSet.Copy();
                // LoadDataSet returns at once because the DataSet setter has already filled
                // iDataSet, so the copy never reads from a file that does not yet exist.
                // iLoadMetadata then reads properties from the copied tables and starts the copy's
                // own solver.
                tbFileCopy.LoadDataSet();
                tbFileCopy.iLoadMetadata();
         
               
                //
                // copy enabled
                //
                tbFileCopy.Enabled = Enabled;
                tbFileCopy.Title   = Title;
                tbFileCopy.Color   = Color;
                tbFileCopy.PartUnits = PartUnits;
                tbFileCopy.IsSmartFastener = IsSmartFastener;
                // The copy receives a cloned definitions object instead of sharing the source's
                // reference.
                tbFileCopy.CustomPropertyDefinitions = this.CustomPropertyDefinitions.Clone() as CustomPropertyDefinitions;

                // The new ID is the source ID with a random non-negative integer appended, for
                // example ABC_PN plus 12345 gives ABC_PN12345. getParentPartId strips the text
                // after the last _PN to recover ABC_PN.
                Random r = new Random();
                string sId = PartNumberID + r.Next().ToString();
                tbFileCopy.PartNumberID    = sId;
                tbFileCopy.Dirty           = ToolboxDirtyFlags.FileCopied;
                return tbFileCopy;
            }
            catch (System.Exception)
            {
            }
            return null;
        }

        #region Properties

        /// <summary>
        /// Splits a full path into name and folder, and always ends the folder with a backslash so
        /// that Filename can simply concatenate them. For example, C:\lib\bolt.sldprt gives folder
        /// C:\lib\ and name bolt.sldprt. iNewFilename starts equal to iFilename, so ShortFilename
        /// reports the current name until a rename.
        /// </summary>
        private  void iSetFilename(string sFilename)
        {
            iFilename = iNewFilename = Path.GetFileName(sFilename);
            iFolder = Path.GetDirectoryName(sFilename);
            if (!iFolder.EndsWith("\\"))
            {
                iFolder += "\\";
            }
        }


        /// <summary>
        /// Becomes true once a dataset is in memory, or when forced through HasDataset's setter. It
        /// lets HasDataset answer without opening storage.
        /// </summary>
        private bool iHasDataSet = false;
        //
        // This should  tell us if we have  extra tables  added by  dataloader
        // definitely not  actual solidworks Doc
        // 
        public bool HasDocMgrDataset
        {
            // Always probes the file through ToolboxStorage and ignores any dataset already in
            // memory. When nothing is found, the storage's error message is copied to
            // ErrorMessage.
            get
            {
                bool hasdataSet = false;
                if (iDocManagerApp == null)
                {
                    setDocManagerFromRooot();
                }
                using (ToolboxStorage storage = new ToolboxStorage(Filename))
                {
                    storage.setDocManager(iDocManagerApp);
                    hasdataSet = storage.HasToolboxStorage();

                    if (!hasdataSet)
                    {
                        ErrorMessage = storage.ErrorMessage;
                    }
                }
                return hasdataSet;
            }
        }

        //
        // This should  tell us if we have loaded extra tables  added by  dataloader
        // what we  have loaded in cache 
        // 
        public bool HasDataset
        {
            // Answers from the cached flag first and only then probes storage. Unlike
            // HasDocMgrDataset, it does not borrow the root's document manager and records no
            // error.
            get
            {
                bool hasDatase = false;
                if (iHasDataSet)
                {
                    return true;
                }
                using (ToolboxStorage storage = new ToolboxStorage(Filename))
                {


                    storage.setDocManager(iDocManagerApp);
                    hasDatase = storage.HasToolboxStorage();
                }
                return hasDatase;
            }
            // CreateUserFile and UpdateuserPart force this to true for data that exists only in
            // memory, so the getter skips a storage probe that would find nothing in the file.
            set
            {
                iHasDataSet = value;
            }
        }


        public string StandardName
        {
            get
            {
                // Returns an empty string when no Standard item is available.
                string sStandard = string.Empty;
                if (Standard != null)
                {
                    sStandard = Standard.Title;
                }
                return sStandard;
            }
        }

        public override string Title
        {
            get
            {
                // An empty title triggers a metadata load, which falls back to the file name
                // without extension when TBOX_Title is missing. Once metadata is loaded, that call
                // returns at once and the stored title is kept as it is.
                if (string.IsNullOrEmpty(iTitle))
                {
                    iLoadMetadata();
                }
                return iTitle;
            }
            set
            {
                // Acts only on a real change. The Title flag makes iSaveProperties write
                // TBOX_Title on the next Save.
                if (value != iTitle)
                {
                    iTitle = value;
                    OnPropertyChanged("Title");
                    Dirty = ToolboxDirtyFlags.Title;
                }
            }
        }

        /// <summary>
        /// A single file has no mixed state, so the getter never returns null, and a null coming
        /// from a tri-state control is stored as disabled.
        /// </summary>
        public override bool? TriStateEnabled
        {
            get { return Enabled; }
            set
            {
                if (value == null)
                {
                    Enabled = false;
                }
                else
                {
                    Enabled = (bool)value;
                }
            }
        }

        public string DataMode
        {
            get { return iDataMode; }
            set
            {
                // A change raises the DataMode flag, which iSaveProperties writes as
                // TBOX_ComponentSource.
                if (!iDataMode.Equals(value))
                {
                    iDataMode = value;
                    Dirty = ToolboxDirtyFlags.DataMode;
                }

            }
        }


        /// <summary>
        /// Computed in iInitializeSolver; it gates the setter below.
        /// </summary>
        public override bool ShowAllowCustomConfigName
        {
            get { return iShowAllowCustomConfigName; }
        }

        public override bool? AllowCustomConfigName
        {
            get
            {
                return iAllowCustomConfigName;
            }
            set
            {
                // Ignored while ShowAllowCustomConfigName is false, and null is stored as false. A
                // change marks the dataset dirty because iSaveProperties writes
                // TBOX_CustomConfigName only under the DataSet flag.
                if (iAllowCustomConfigName != value && ShowAllowCustomConfigName)
                {
                    if (value == null)
                    {
                        iAllowCustomConfigName = false;
                    }
                    else
                    {
                        iAllowCustomConfigName = (bool)value;
                    }
                    Dirty = ToolboxDirtyFlags.DataSet;
                }
            }
        }

        /// <summary>
        /// Set from the base standard by the metadata loaders, then set again from rule 1001 when
        /// the solver is first built.
        /// </summary>
        public override bool ShowAllowCustomDesignation
        {
            get { return iShowAllowCustomDesignation; }
        }

        public override bool? AllowCustomDesignation
        {
            get
            {
                return iAllowCustomDesignation;
            }
            set
            {
                // Same gate and null rule as AllowCustomConfigName. The value is saved as
                // TBOX_CustomDesignation under the DataSet flag.
                if (iAllowCustomDesignation != value && ShowAllowCustomDesignation)
                {
                    if (value == null)
                    {
                        iAllowCustomDesignation = false;
                    }
                    else
                    {
                        iAllowCustomDesignation = (bool)value;
                    }
                    Dirty = ToolboxDirtyFlags.DataSet;
                }
            }
        }

        public bool ApplySpecialLengthUI
        {
            get { return iApplySpecialLengthUI; }
            set
            {
                // Saved as TBOX_ApplySpecialLengthUI. GetAllowSinglePartNumber reports this same
                // value.
                if (value != iApplySpecialLengthUI)
                {
                    iApplySpecialLengthUI = value;
                    Dirty = ToolboxDirtyFlags.ApplySpecialLength;
                    OnPropertyChanged("ApplySpecialLengthUI");
                }
            }
        }


        public override bool Enabled
        {
            get
            {
                // Loads metadata lazily, so the first read of Enabled can open the file.
                if (!iMetadataLoaded)
                {
                    iLoadMetadata();
                }
                return iEnabled;
               
            }
            set
            {
                // Raises change notices for both Enabled and TriStateEnabled, because
                // TriStateEnabled reads this value, then asks the parent directory to refresh its
                // enabled state.
                if (value != iEnabled)
                {
                    iEnabled = value;
                    Dirty = ToolboxDirtyFlags.Enabled;
                    OnPropertyChanged("Enabled");
                    OnPropertyChanged("TriStateEnabled");
                    ToolboxDirectory tbParent = Parent as ToolboxDirectory;
                    if (tbParent != null)
                    {
                        tbParent.RefreshEnabled();
                    }
                }
            }
        }

        public IToolboxSolver ISolver
        {
            get { return Solver; }
        }

        /// <summary>
        /// Builds the solver on first access and returns null when it is invalid or fails to
        /// initialize. After ResetSolver, the next access builds a fresh one.
        /// </summary>
        public ToolboxSolver Solver
        {
            get
            {
                if (!iInitializeSolver())
                {
                    return null;
                }
                return iSolver;
            }
        }
        #endregion



        /// <summary>
        /// Writes a text summary and the rule list to tw, then saves the raw dataset as XML next to
        /// the part under the same base name, replacing any older copy: C:\lib\bolt.sldprt gives
        /// C:\lib\bolt.xml. Reading Title and Enabled may load metadata as a side effect. A failed
        /// XML write is reported into tw rather than thrown.
        /// </summary>
        public override void Dump(TextWriter tw)
        {
            tw.WriteLine("------------------------------------------------------------");
            if (!HasDataset)
            {
                tw.WriteLine(" No dataset found for " + Filename);
                return;
            }

            tw.WriteLine(Title + ", " + Filename);
            tw.WriteLine("PartNumberID: " + PartNumberID);
            tw.WriteLine("Enabled: " + Enabled);
            tw.WriteLine(" ");
            if (Solver != null)
            {
                Solver.RulesList.DumpToFile(tw);
            }

            //
            // Raw data
            //
            string sXmlfile = Path.GetDirectoryName(Filename);
            if (!sXmlfile.EndsWith("\\"))
            {
                sXmlfile += "\\";

            }
            sXmlfile += Path.GetFileNameWithoutExtension(Filename);
            sXmlfile += ".xml";
            try
            {
                if (File.Exists(sXmlfile))
                {
                    File.Delete(sXmlfile);
                }
                // IgnoreSchema writes the data rows only, without an inline schema.
                DataSet.WriteXml(sXmlfile, XmlWriteMode.IgnoreSchema);
            }
            catch (Exception e)
            {
                tw.WriteLine("Exception caught writing dataset to '" + sXmlfile + "', " + e.Message);
            }
        }

        #region Methods
        /// <summary>
        /// When a solver already exists, this returns its validity without rebuilding it, so the
        /// flags below are computed only when a solver is first created. On failure, the failed
        /// solver stays in iSolver and iValid becomes false, so later calls return that solver's
        /// IsValid until ResetSolver drops it. This must run after the properties are read, since
        /// HasRules depends on iIsUserPart and iDataMode.
        /// </summary>
        private bool iInitializeSolver()
        {
            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            if (iSolver != null)
            {
                if (!iSolver.IsValid())
                {
                    return false;
                }
                return true;
            }
            // iSolver is assigned before Initialize runs. Any call back into this method from
            // inside Initialize therefore finds a non-null solver and does not start a second one.
            iSolver = new ToolboxSolver();
            if (iSolver.Initialize(this) != ErrorEnums.eOk)
            {
                ErrorMessage = iSolver.ErrorMessage;
                iValid = false;
                return false;
            }


            iHasSpecialLengthUIList = iSolver.RulesList.HasSpecialLengthUIList;

            // Custom configuration names are offered only when a rule with id 999 exists, the file
            // has rules, and there is no special length list. A user part added without data has
            // HasRules false, so it never offers the option.
            if (iSolver.RulesList.FindById(999) != null && HasRules && !HasSpecialLengthUIList)
            {
                iShowAllowCustomConfigName = true;
            }
            else
            {
                iShowAllowCustomConfigName = false;
            }

            // The same test on rule 1001 decides the custom designation option. It overrides the
            // choice the metadata loader made from the base standard.
            if (iSolver.RulesList.FindById(1001) != null && HasRules && !HasSpecialLengthUIList)
            {
                iShowAllowCustomDesignation = true;
            }
            else
            {
                iShowAllowCustomDesignation = false;
            }

            watch.Stop();
            return true;
        }


        /// <summary>
        /// remove the reference to the solver and reset it
        /// </summary>
        public void ResetSolver()
        {
            // The solve table is cleared before the reference is dropped. The next Solver access
            // builds a new solver from the current dataset and recomputes the show flags.
            if (iSolver != null && iSolver.SolveTable != null)
            {
                iSolver.SolveTable.Clear();
            }
            iSolver = null;
        }

        /// <summary>
        /// keeps the solver but flushes the solve table.
        /// </summary>
        public void ClearSolveTable()
        {
            // Keeps the solver and its rules, so solving again does not reinitialize from the
            // dataset.
            if (iSolver != null && iSolver.SolveTable != null)
            {
                iSolver.SolveTable.Clear();
            }
        }

        public string GetProperty(ToolboxProperties eWhichOne)
        {
            // A failed read leaves the empty string.
            string sRet = string.Empty;
            GetProperty(eWhichOne, ref sRet);
            return sRet;
        }


        public  bool GetProperty(ToolboxProperties eWhichOne, ref string sRetVal)
        {
            // Loads the dataset first, then reads one named property through a
            // ToolboxPropertyManager that is disposed at the end. Returns false if the dataset
            // cannot be loaded or the property cannot be read.
            if (LoadDataSet() != ErrorEnums.eOk)
            {
                return false;
            }
            using (ToolboxPropertyManager pm = new ToolboxPropertyManager(this))
            {
                if (!pm.GetValue(eWhichOne, out sRetVal))
                {
                    return false;
                }
            }
            return true;
        }


        public  bool GetProperty(ToolboxProperties eWhichOne, ref bool bRetVal)
        {
            string sRet = string.Empty;
            if (!GetProperty(eWhichOne, ref sRet))
            {
                return false;
            }
            // Only the exact text Yes counts as true; yes, True or 1 all give false.
            bRetVal = (sRet == "Yes");
            return true;
        }

        /// <summary>
        /// Reads the same properties as iLoadMetadata, but always rereads even when metadata is
        /// loaded, skips TBOX_Obsolete and the base-standard check, and never starts the solver. A
        /// file whose IsToolboxPart reads false is rejected; a missing IsToolboxPart property does
        /// not reject it.
        /// </summary>
        public bool LoadMetaDataOnImport()
        {

            if (LoadDataSet() != ErrorEnums.eOk)
            {
                return false;
            }
            using (ToolboxPropertyManager pm = new ToolboxPropertyManager(this))
            {

                bool bIsTbFileProperty =false;
                if (pm.GetValue(ToolboxProperties.IsToolboxPart, out bIsTbFileProperty))
                {
                   if (!bIsTbFileProperty)
                   {
                       return false;
                   }
                }
                // A missing title, enabled flag, component type (for non-user parts) or part
                // number ID marks the file invalid and leaves that error in ErrorMessage. The
                // title falls back to the file name so the file can still be listed.
                if (!pm.GetValue(ToolboxProperties.TBOX_Title, out iTitle))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                    iTitle = Path.GetFileNameWithoutExtension(iFilename);
                }
                if (!pm.GetValue(ToolboxProperties.TBOX_Enabled, out iEnabled))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                }

                // These reads are optional, so their results are ignored.
                pm.GetValue(ToolboxProperties.TBOX_ApplySpecialLengthUI, out iApplySpecialLengthUI);

                pm.GetValue(ToolboxProperties.TBOX_IsSmartFastener, out iIsSmartFastener);
                pm.GetValue(ToolboxProperties.TBOX_IsUserPart, out iIsUserPart);



                int idx = -1;
                // The component type is stored as an integer and cast to the enum. User parts may
                // lack it without becoming invalid.
                if (pm.GetValue(ToolboxProperties.TBOX_ComponentType, out idx))
                {
                    iComponentType = (ToolboxComponentType)idx;
                }
                else
                {
                    // user part
                    if (!iIsUserPart)
                    {
                        ErrorMessage = pm.ErrorMessage;
                        iValid = false;
                    }
                }
                if (!pm.GetValue(ToolboxProperties.TBOX_PartNumberID, out iPartNumberID))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                }
                string sTmp = "";
                // Only the exact text INCH means inches, and any other value present means
                // millimetres. If the property is absent, iPartUnits keeps its current value.
                if (pm.GetValue(ToolboxProperties.TBOX_Unit, out sTmp))
                {
                    if (sTmp == "INCH")
                    {
                        iPartUnits = ePartUnits.INCH;
                    }
                    else
                    {
                        iPartUnits = ePartUnits.MM;
                    }
                }
                pm.GetValue(ToolboxProperties.TBOX_Color, out iRgbColor);
                pm.GetValue(ToolboxProperties.TBOX_ComponentSource, out iDataMode);

                // Both custom flags default to false when their properties are absent.
                if (!pm.GetValue(ToolboxProperties.TBOX_CustomConfigName, out iAllowCustomConfigName))
                {
                    iAllowCustomConfigName = false;
                }

                if (!pm.GetValue(ToolboxProperties.TBOX_CustomDesignation, out iAllowCustomDesignation))
                {
                    iAllowCustomDesignation = false;
                }

                iMetadataLoaded = true;
            }

            // Definitions are normally already in memory from LoadDataSet's combined read, so this
            // returns at once. A failure here still marks the file invalid.
            if (iLoadCustomProperties() != ErrorEnums.eOk)
            {
                iValid = false;
            }
            return iValid;

        }

        /// <summary>
        /// The main lazy loader behind most getters. It runs its reads once per object: it loads
        /// the dataset, reads the properties, sets iMetadataLoaded, then builds the solver. Later
        /// calls return true at once, even when the first call ended invalid; IsValid keeps that
        /// outcome.
        /// </summary>
        private bool iLoadMetadata()
        {
            if (iMetadataLoaded)
            {
                return true;
            }
            if (LoadDataSet() != ErrorEnums.eOk)
            {
                return false;
            }
            using (ToolboxPropertyManager pm = new ToolboxPropertyManager(this))
            {
                 bool bIstbProperty = false;
                if (pm.GetValue(ToolboxProperties.IsToolboxPart, out bIstbProperty ))
                {
                    if (!bIstbProperty)
                    {
                        // This return comes before iMetadataLoaded is set, so each later call
                        // reads the property again and rejects the file again.
                        return false;
                    }
                }

                if (!pm.GetValue(ToolboxProperties.TBOX_Title, out iTitle))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                    iTitle = Path.GetFileNameWithoutExtension(iFilename);
                }
              
                if (!pm.GetValue(ToolboxProperties.TBOX_Enabled, out iEnabled))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                }
                pm.GetValue(ToolboxProperties.TBOX_Obsolete, out iObsolete);
                pm.GetValue(ToolboxProperties.TBOX_ApplySpecialLengthUI, out iApplySpecialLengthUI);

                pm.GetValue(ToolboxProperties.TBOX_IsSmartFastener, out iIsSmartFastener);
                pm.GetValue(ToolboxProperties.TBOX_IsUserPart, out iIsUserPart);

                //TBOX_CustomDesignation
                string sTmp = "";
                // The base standard is matched case-insensitively against a fixed list, and only
                // those standards offer custom designations by default. For example iso matches,
                // while ANSI Metric does not. CreateUserFile writes the root folder's title here.
                pm.GetValue(ToolboxProperties.TBOX_BaseStandard, out sTmp);
                if ((String.Compare(sTmp, "AS", true) == 0) ||
                    (String.Compare(sTmp, "DIN", true) == 0) ||
                    (String.Compare(sTmp, "GB", true) == 0) ||
                    (String.Compare(sTmp, "IS", true) == 0) ||
                    (String.Compare(sTmp, "ISO", true) == 0) ||
                    (String.Compare(sTmp, "KS", true) == 0))
                {
                    iShowAllowCustomDesignation = true;
                }
                else
                {
                    iShowAllowCustomDesignation = false;
                }
              

                int idx = -1;
                if (pm.GetValue(ToolboxProperties.TBOX_ComponentType, out idx))
                {
                    iComponentType = (ToolboxComponentType)idx;
                }
                else

                {
                    // user part
                    if (!iIsUserPart)
                    {
                        ErrorMessage = pm.ErrorMessage;
                        iValid = false;
                    }
                }
                if (!pm.GetValue(ToolboxProperties.TBOX_PartNumberID, out iPartNumberID))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                }
                sTmp = "";
                if (pm.GetValue(ToolboxProperties.TBOX_Unit, out sTmp))
                {
                    if (sTmp == "INCH")
                    {
                        iPartUnits = ePartUnits.INCH;
                    }
                    else
                    {
                        iPartUnits = ePartUnits.MM;
                    }
                }
                pm.GetValue(ToolboxProperties.TBOX_Color, out iRgbColor);
                pm.GetValue(ToolboxProperties.TBOX_ComponentSource, out iDataMode);

                if (!pm.GetValue(ToolboxProperties.TBOX_CustomConfigName, out iAllowCustomConfigName))
                {
                    iAllowCustomConfigName = false;
                }

                if (!pm.GetValue(ToolboxProperties.TBOX_CustomDesignation, out iAllowCustomDesignation))
                {
                    iAllowCustomDesignation = false;
                }
                
                // The guard is set before the solver starts, so any property getter reached during
                // solver setup finds metadata loaded and does not reload. The solver result is not
                // checked here; iLoad checks it separately.
                iMetadataLoaded = true;
                iInitializeSolver();
            }

            if (iLoadCustomProperties() != ErrorEnums.eOk)
            {
                iValid = false;
            }
            return iValid;

        }

        /// <summary>
        /// Performs the same reads as iLoadMetadata but builds no solver. Because it also sets
        /// iMetadataLoaded, a later iLoadMetadata returns early without building one; the Solver
        /// property or iInitializeSolver builds it on demand and computes the show flags at that
        /// point.
        /// </summary>
        private bool iLoadMetadataWithoutSolver()
        {
            if (iMetadataLoaded)
            {
                return true;
            }
            if (LoadDataSet() != ErrorEnums.eOk)
            {
                return false;
            }
            using (ToolboxPropertyManager pm = new ToolboxPropertyManager(this))
            {
                bool bIstbProperty = false;
                if (pm.GetValue(ToolboxProperties.IsToolboxPart, out bIstbProperty))
                {
                    if (!bIstbProperty)
                    {
                        return false;
                    }
                }
                if (!pm.GetValue(ToolboxProperties.TBOX_Title, out iTitle))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                    iTitle = Path.GetFileNameWithoutExtension(iFilename);
                }

                if (!pm.GetValue(ToolboxProperties.TBOX_Enabled, out iEnabled))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                }
                pm.GetValue(ToolboxProperties.TBOX_Obsolete, out iObsolete);
                pm.GetValue(ToolboxProperties.TBOX_ApplySpecialLengthUI, out iApplySpecialLengthUI);

                pm.GetValue(ToolboxProperties.TBOX_IsSmartFastener, out iIsSmartFastener);
                pm.GetValue(ToolboxProperties.TBOX_IsUserPart, out iIsUserPart);

                //TBOX_CustomDesignation
                string sTmp = "";
                pm.GetValue(ToolboxProperties.TBOX_BaseStandard, out sTmp);
                if ((String.Compare(sTmp, "AS", true) == 0) ||
                    (String.Compare(sTmp, "DIN", true) == 0) ||
                    (String.Compare(sTmp, "GB", true) == 0) ||
                    (String.Compare(sTmp, "IS", true) == 0) ||
                    (String.Compare(sTmp, "ISO", true) == 0) ||
                    (String.Compare(sTmp, "KS", true) == 0))
                {
                    iShowAllowCustomDesignation = true;
                }
                else
                {
                    iShowAllowCustomDesignation = false;
                }


                int idx = -1;
                if (pm.GetValue(ToolboxProperties.TBOX_ComponentType, out idx))
                {
                    iComponentType = (ToolboxComponentType)idx;
                }
                else

                {
                    // user part
                    if (!iIsUserPart)
                    {
                        ErrorMessage = pm.ErrorMessage;
                        iValid = false;
                    }
                }
                if (!pm.GetValue(ToolboxProperties.TBOX_PartNumberID, out iPartNumberID))
                {
                    iValid = false;
                    ErrorMessage = pm.ErrorMessage;
                }
                sTmp = "";
                if (pm.GetValue(ToolboxProperties.TBOX_Unit, out sTmp))
                {
                    if (sTmp == "INCH")
                    {
                        iPartUnits = ePartUnits.INCH;
                    }
                    else
                    {
                        iPartUnits = ePartUnits.MM;
                    }
                }
                pm.GetValue(ToolboxProperties.TBOX_Color, out iRgbColor);
                pm.GetValue(ToolboxProperties.TBOX_ComponentSource, out iDataMode);

                if (!pm.GetValue(ToolboxProperties.TBOX_CustomConfigName, out iAllowCustomConfigName))
                {
                    iAllowCustomConfigName = false;
                }

                if (!pm.GetValue(ToolboxProperties.TBOX_CustomDesignation, out iAllowCustomDesignation))
                {
                    iAllowCustomDesignation = false;
                }

                iMetadataLoaded = true;
            }

            if (iLoadCustomProperties() != ErrorEnums.eOk)
            {
                iValid = false;
            }
            return iValid;

        }

        /// <summary>
        /// Writes each property whose dirty bit is set through a ToolboxPropertyManager; Save calls
        /// this just before writing the dataset. Every failed write clears ret and replaces
        /// ErrorMessage, so the message describes the last property that failed.
        /// </summary>
        private bool iSaveProperties()
        {
            bool ret = true;
            // At least one of these flags must be set. The DataMode flag is not in this test, so
            // TBOX_ComponentSource is written here only together with one of the listed changes.
            if ((Dirty & ToolboxDirtyFlags.Title) == ToolboxDirtyFlags.Title ||
                (Dirty & ToolboxDirtyFlags.Enabled)  == ToolboxDirtyFlags.Enabled ||
                (Dirty & ToolboxDirtyFlags.EnabledDesc) == ToolboxDirtyFlags.EnabledDesc ||
                (Dirty & ToolboxDirtyFlags.EnabledPartNum) == ToolboxDirtyFlags.EnabledPartNum ||
                (Dirty & ToolboxDirtyFlags.EnabledComment) == ToolboxDirtyFlags.EnabledComment ||
                (Dirty & ToolboxDirtyFlags.PartNumberID) == ToolboxDirtyFlags.PartNumberID ||
                (Dirty & ToolboxDirtyFlags.Color) == ToolboxDirtyFlags.Color ||
                (Dirty & ToolboxDirtyFlags.ApplySpecialLength) == ToolboxDirtyFlags.ApplySpecialLength ||
                (Dirty & ToolboxDirtyFlags.DataSet) == ToolboxDirtyFlags.DataSet
               )
            {
                if (LoadDataSet() != ErrorEnums.eOk)
                {
                    return false;
                }
                using (ToolboxPropertyManager pm = new ToolboxPropertyManager(this))
                {
                    // The flag test comes first, so SetValue is called only for changed
                    // properties.
                    if ( ((Dirty & ToolboxDirtyFlags.Title) == ToolboxDirtyFlags.Title) && 
                        !pm.SetValue(ToolboxProperties.TBOX_Title, iTitle))
                    {
                        ret = false;
                        ErrorMessage = pm.ErrorMessage;
                    }
                    if ( ((Dirty & ToolboxDirtyFlags.Enabled) == ToolboxDirtyFlags.Enabled) &&
                         !pm.SetValue(ToolboxProperties.TBOX_Enabled, iEnabled))
                    {
                        ret = false;
                        ErrorMessage = pm.ErrorMessage;
                    }
                   
                    if (( (Dirty & ToolboxDirtyFlags.ApplySpecialLength) == ToolboxDirtyFlags.ApplySpecialLength) && 
                        !pm.SetValue(ToolboxProperties.TBOX_ApplySpecialLengthUI, iApplySpecialLengthUI))
                    {
                        ret = false;
                        ErrorMessage = pm.ErrorMessage;
                    }
                    if ( ((Dirty & ToolboxDirtyFlags.PartNumberID) == ToolboxDirtyFlags.PartNumberID) &&
                        !pm.SetValue(ToolboxProperties.TBOX_PartNumberID, iPartNumberID))
                    {
                        ret = false;
                        ErrorMessage = pm.ErrorMessage;
                    }
                    if ( ((Dirty & ToolboxDirtyFlags.Color) == ToolboxDirtyFlags.Color)&& 
                        !pm.SetValue(ToolboxProperties.TBOX_Color, iRgbColor))
                    {
                        ret = false;
                        ErrorMessage = pm.ErrorMessage;
                    }

                    //
                    // Write has Exp Expression
                    //
                    if ( ((Dirty & ToolboxDirtyFlags.EnabledDesc) == ToolboxDirtyFlags.EnabledDesc) && m_AllowToUpdateStandardProp)
                    {
                        // Expression flags are written only while m_AllowToUpdateStandardProp is
                        // set. The stored value is true only when the property object's tri-state
                        // is exactly true; null and false both store false.
                        bool  bHasExp = false;
                        if  ( (getStandardPropertyInstance(StandardPropertyType.DESC).CfgTriStateEnabled!= null) && (getStandardPropertyInstance(StandardPropertyType.DESC).CfgTriStateEnabled == true))
                        {
                            bHasExp = true;
                        }
                       
                        if ( !pm.SetValue(ToolboxProperties.TBOX_HasDescExpression, bHasExp))
                        {
                            ret = false;
                            ErrorMessage = pm.ErrorMessage;
                        }
                     }

                    if (((Dirty & ToolboxDirtyFlags.EnabledPartNum) == ToolboxDirtyFlags.EnabledPartNum) && m_AllowToUpdateStandardProp)
                    {
                        bool bHasExp = false;
                        if ((getStandardPropertyInstance(StandardPropertyType.PARTNUM).CfgTriStateEnabled != null) && (getStandardPropertyInstance(StandardPropertyType.PARTNUM).CfgTriStateEnabled == true))
                        {
                            bHasExp = true;
                        }

                        if (!pm.SetValue(ToolboxProperties.TBOX_HasPartNumExpression, bHasExp))
                        {
                            ret = false;
                            ErrorMessage = pm.ErrorMessage;
                        }
                    }

                    if (((Dirty & ToolboxDirtyFlags.EnabledComment) == ToolboxDirtyFlags.EnabledComment) && m_AllowToUpdateStandardProp)
                    {
                        bool bHasExp = false;
                        if ((getStandardPropertyInstance(StandardPropertyType.COMMENT).CfgTriStateEnabled != null) && (getStandardPropertyInstance(StandardPropertyType.COMMENT).CfgTriStateEnabled == true))
                        {
                            bHasExp = true;
                        }

                        if (!pm.SetValue(ToolboxProperties.TBOX_HasCommentExpression, bHasExp))
                        {
                            ret = false;
                            ErrorMessage = pm.ErrorMessage;
                        }
                    }

                    if ((Dirty & ToolboxDirtyFlags.DataMode) == ToolboxDirtyFlags.DataMode)
                    {
                        pm.SetValue(ToolboxProperties.TBOX_ComponentSource, iDataMode);
                    }

                    // The two custom option flags travel under the DataSet flag, which matches
                    // what their setters raise.
                    if (((Dirty & ToolboxDirtyFlags.DataSet) == ToolboxDirtyFlags.DataSet) &&
                       !pm.SetValue(ToolboxProperties.TBOX_CustomConfigName, iAllowCustomConfigName))
                    {
                        ret = false;
                        ErrorMessage = pm.ErrorMessage;
                    }

                    if (((Dirty & ToolboxDirtyFlags.DataSet) == ToolboxDirtyFlags.DataSet) &&
                       !pm.SetValue(ToolboxProperties.TBOX_CustomDesignation, iAllowCustomDesignation))
                    {
                        ret = false;
                        ErrorMessage = pm.ErrorMessage;
                    }
                }

            }
            return ret;
        }

        /// <summary>
        /// Like the getters that follow, this sets the out value to a default before loading, so
        /// callers get a defined value even when the load fails.
        /// </summary>
        public bool GetIsUserPart(out bool bIsUserPart)
        {
            bIsUserPart = false;
            if (!iLoadMetadata())
            {
                return false;
            }
            bIsUserPart = iIsUserPart;
            return true;
        }

        public bool GetTitle(out string sTitle)
        {
            sTitle = string.Empty;
            if (!iLoadMetadata())
            {
                return false;
            }
            sTitle = iTitle;
            return true;
        }

        /// <summary>
        /// Uses the rule with id 1000. If its current value is still empty, the rule is first
        /// solved with no value method. Returns false when there is no solver or no such rule.
        /// </summary>
        public bool GetBaseDesignation(out string sBaseDesignation)
        {
            sBaseDesignation = string.Empty;
            if (Solver != null && Solver.RulesList != null)
            {
                RuleDefBase rdBase = Solver.RulesList.FindById(1000);
                if (rdBase != null)
                {
                    if (string.IsNullOrEmpty(rdBase.CurrentValue))
                    {
                        string sErr = string.Empty;
                        rdBase.Solve(ref sErr, SolveValueMethod.eUseNone, string.Empty, false);
                    }
                    sBaseDesignation = rdBase.CurrentValue;
                    return true;
                }
            }
            return false;
        }

        public bool GetComponentSource(out string sComponentSource)
        {
            // This preset default stays in the out value when metadata fails to load.
            sComponentSource = "SolidWorks";
            if (!iLoadMetadata())
            {
                return false;
            }
            sComponentSource = iDataMode;
            return true;
        }

        /// <summary>
        /// Wraps the boolean value exposed in the Tools::Options UI
        /// </summary>
        /// <returns></returns>
        public bool GetAllowGostEditToolboxEnabled()
        {
            // Reads the setting again on every call through AllowGostStandardEdit.
            return AllowGostStandardEdit;
            
        }

        /// <summary>
        /// Is this file Enabled and can be placed?
        /// </summary>
        /// <param name="bEnabled">Out boolean to indicate TB File is enabled</param>
        /// <returns>True if the read and "iEnabled" property loaded</returns>
        public bool GetEnabled(out bool bEnabled)
        {
            bEnabled = false;
            if (!iLoadMetadata())
            {
                return false;
            }
            bEnabled = iEnabled;
            return true;
        }

        public bool GetAllowSinglePartNumber(out bool bAllowSinglePartNumber)
        {
            bAllowSinglePartNumber = false;
            if (!iLoadMetadata())
            {
                return false;
            }
            // Reports ApplySpecialLengthUI under another name.
            bAllowSinglePartNumber = iApplySpecialLengthUI;
            return true;
        }

        public bool GetIsTopStackComponent(out bool bIsTopStackComponent)
        {
            bIsTopStackComponent = false;
            if (!iLoadMetadata())
            {
                return false;
            }
            // Metadata is loaded first so that iComponentType has been read. Only a washer counts
            // as top of a stack, while the bottom and stack tests accept both washer and nut.
            bIsTopStackComponent = IsTopStackComponent;
            return true;
        }

        public bool GetIsBottomStackComponent(out bool bIsBottomStackComponent)
        {
            bIsBottomStackComponent = false;
            if (!iLoadMetadata())
            {
                return false;
            }
            bIsBottomStackComponent = IsBottomStackComponent;
            return true;
        }

        public bool GetIsStackComponent(out bool bIsStackComponent)
        {
            bIsStackComponent = false;
            if (!iLoadMetadata())
            {
                return false;
            }
            bIsStackComponent = IsStackComponent;
            return true;
        }


        public bool GetPartNumberID(out string sPartNumberID)
        {
            sPartNumberID = string.Empty;
            if (!iLoadMetadata())
            {
                return false;
            }
            sPartNumberID = iPartNumberID;
            return true;
        }


        /// <summary>
        /// Method finds the parent part ID for a nut or washer
        /// </summary>
        /// <param name="parentPartId">the parent part ID (if any)</param>
        /// <returns>true if resulting part ID is non-empty</returns>
        public bool getParentPartId(out string parentPartId)
        {
            // An ID starting with USER returns everything from its first underscore on, underscore
            // included, so USER_77 gives _77. Any other ID returns the text up to and including
            // its last _PN when something follows it, so X_BOLT_PN981 gives X_BOLT_PN. Both
            // X_BOLT_PN on its own and USER with no later underscore give false.
            parentPartId = string.Empty;

            if (!iLoadMetadata())
            {
                return false;
            }

            string sPartNumberID = iPartNumberID;

            if (sPartNumberID.StartsWith("USER"))
            {
                int strtpos = sPartNumberID.IndexOf("_");
                if (strtpos > 0)
                {
                    string st1 = sPartNumberID.Substring(strtpos);
                    parentPartId = st1;
                    return true;
                }
            }
            else
            {
                int endpos = sPartNumberID.LastIndexOf("_PN");
                // At least one character must follow _PN, which matches the random digits Clone
                // appends to a copied ID.
                if (endpos > 0 && sPartNumberID.Length > (endpos + 3))
                {
                    parentPartId = sPartNumberID.Substring(0, endpos);
                    parentPartId = parentPartId + "_PN";
                    return true;
                }
            }

            return false;
        }

        public double GetThreadDiameterForSize(string sSize)
        {
            // When the exact size finds nothing (a result of 0 or less), the base size is tried
            // instead: M10x1.25 finds no row, so M10 is searched. A final 0 means neither size was
            // found.
            double dOut = iGetThreadDiameterForSize(sSize);
            if (dOut <= 0)
            {
                string sBaseSize = "";
                if (sGetBaseSizeFromTrueSize(sSize, out sBaseSize))
                {
                    dOut = iGetThreadDiameterForSize(sBaseSize);
                }
            }
            return dOut;
        }
        /// <summary>
        /// Searches every table whose name ends in data_thrd, in any case, first by full_size and
        /// then by size. The first table with a match wins, and only its first matching row is
        /// read. ItemDataSet throws DataSetLoadException when the dataset cannot be loaded, while a
        /// filter that throws, for example on a missing column, counts as no match.
        /// </summary>
        private double iGetThreadDiameterForSize(string sSize)
        {
            // iterate thru the tables looking for thread dimensions
            foreach (System.Data.DataTable dt in ItemDataSet.Tables)
            {
                if (dt.TableName.EndsWith("data_thrd", StringComparison.InvariantCultureIgnoreCase))
                {
                    System.Data.DataRow[] drows = null;
                    try
                    {
                        drows = dt.Select("full_size='" + iEscapeFilterValue(sSize) + "'");
                    }
                    catch (Exception )
                    {

                    }
                    if (drows != null && drows.Length > 0)
                    {
                        // The cell is read with as string, so a non-string value arrives as null
                        // before conversion.
                        return NumberUtil.ConverToDouble( drows[0]["thd_dia"] as string);
                    }
                    try
                    {
                        drows = dt.Select("size='" + iEscapeFilterValue(sSize) + "'");
                    }
                    catch (Exception)
                    {

                    }
                    if (drows != null && drows.Length > 0)
                    {
                        return NumberUtil.ConverToDouble(drows[0]["thd_dia"] as string);
                    }
                }
            }
            return 0.0;
        }

        public double GetThreadAdvanceForSize(string sSize)
        {
            double dOut = iGetThreadAdvanceForSize(sSize);
            if (dOut <= 0)
            {
                string sBaseSize = "";
                if (sGetBaseSizeFromTrueSize(sSize, out sBaseSize))
                {
                    dOut = iGetThreadAdvanceForSize(sBaseSize);
                }
            }
            return dOut;
        }
        /// <summary>
        /// returns the thread advance from the thread table for a given size.
        /// </summary>
        /// <param name="sSize"></param>
        /// <returns></returns>
        public double iGetThreadAdvanceForSize(string sSize)
        {
            // iterate thru the tables looking for thread dimensions
            foreach (System.Data.DataTable dt in ItemDataSet.Tables)
            {
                // Same search order and rules as iGetThreadDiameterForSize, reading the advance
                // column instead.
                if (dt.TableName.EndsWith("data_thrd", StringComparison.InvariantCultureIgnoreCase))
                {
                    System.Data.DataRow[] drows = null;
                    try
                    {
                        drows = dt.Select("full_size='" + iEscapeFilterValue(sSize) + "'");
                    }
                    catch (Exception )
                    {

                    }
                    if (drows != null && drows.Length > 0)
                    {
                        return NumberUtil.ConverToDouble(drows[0]["advance"] as string);
                    }
                    try
                    {
                        drows = dt.Select("size='" + iEscapeFilterValue(sSize) + "'");
                    }
                    catch (Exception)
                    {

                    }
                    if (drows != null && drows.Length > 0)
                    {
                        return NumberUtil.ConverToDouble(drows[0]["advance"] as string);
                    }
                }
            }
            return 0.0;
        }

        // quotes a value for use inside a data table filter expression
        private static string iEscapeFilterValue(string sValue)
        {
            // DataTable filter literals escape a quote by doubling it, so O'Neil becomes O''Neil.
            // Null and empty values pass through unchanged, which makes the filter compare against
            // an empty literal.
            if (string.IsNullOrEmpty(sValue))
            {
                return sValue;
            }
            return sValue.Replace("'", "''");
        }

        // this scans all tables in the dataset for length tables  and determines if the requested length is
        // enabled for the specified table
        public ErrorEnums GetEnabledForTBXLengthItem(string sSize, string sLength, ref bool bIsEnabledOut)
        {
            // The input value passed here is ignored because bSetVal is false.
            return ModifierForTBXLengthItemEnabled(sSize, sLength, true, ref bIsEnabledOut, false);
        }

        public ErrorEnums SetEnabledForTBXLengthItem(string sSize, string sLength, bool bIsEnabledIn)
        {
            bool bIsEnableOut = false;
            return ModifierForTBXLengthItemEnabled( sSize, sLength, bIsEnabledIn, ref bIsEnableOut, true);
        }

        // Concept: If bSet is True then the value passed in bIsEnabledIn gets set in the dataset
        //          If bSet is False the the current value in the dataset is placed in bIsEnabledOut 
        // If GET or SET value is successfull ERROR_CODE enum Eok
        public ErrorEnums ModifierForTBXLengthItemEnabled(string sSize, string sLength, bool bIsEnabledIn, ref bool bIsEnabledOut, bool bSetVal = false) 
        {
            // Visits every length-table item. Within each, rows are matched on size and length
            // when the table has a size column, or on length alone otherwise, and enabled is set
            // or read on every match. Any matched row sets eOk, but a later length table that
            // lacks the columns or throws sets eErrorInvalidArgument again; a table that matches
            // nothing leaves the result unchanged. When reading several matches, the last row's
            // value is the one returned.
            ErrorEnums retErrorEnum = ErrorEnums.eErrorInvalidArgument;
            if ( ConfigurableItems.Count > 0)
            {
                foreach (ConfigurableItemBase cfgi in ConfigurableItems)
                {
                    // if the config item type is Data Table then it contain the values of length enabled
                    if (cfgi is CfgItemDataTable)
                    {
                        CfgItemDataTable cfgiDataTable  = cfgi as CfgItemDataTable;
                        if ( cfgiDataTable.DataTableType == DataTableType_e.eLengthTable)
                        {
                            try
                            {
                                // Okay we found the length table that we need to set sized enable toggle
                                DataRow[] lengthEnabled = null;
                                if ( cfgiDataTable.DataTable.Columns.Contains("size") && cfgiDataTable.DataTable.Columns.Contains("length") && cfgiDataTable.DataTable.Columns.Contains("enabled"))
                                {
                                    lengthEnabled = cfgiDataTable.DataTable.Select("size ='" + iEscapeFilterValue(sSize) + "'" + "and length ='" + iEscapeFilterValue(sLength) + "'");
                                }
                                else if ( cfgiDataTable.DataTable.Columns.Contains("length") && cfgiDataTable.DataTable.Columns.Contains("enabled"))
                                {
                                    lengthEnabled = cfgiDataTable.DataTable.Select("length ='" + iEscapeFilterValue(sLength) + "'");
                                }

                                if ( lengthEnabled != null )
                                {
                                    foreach ( DataRow row in lengthEnabled)
                                    {
                                        if ( bSetVal )
                                        {
                                            row["enabled"] = bIsEnabledIn;
                                        }
                                        else
                                        {
                                            // The cast throws for DBNull or a non-boolean cell,
                                            // which the catch below turns into
                                            // eErrorInvalidArgument.
                                            bIsEnabledOut = (bool)row["enabled"];
                                        }
                                        retErrorEnum = ErrorEnums.eOk;
                                    }
                                }
                                else
                                {
                                    retErrorEnum = ErrorEnums.eErrorInvalidArgument;
                                }
                            }
                            catch
                            {
                                retErrorEnum = ErrorEnums.eErrorInvalidArgument;
                            }
                          }
                    }
                }

            }
            else
            {
                retErrorEnum = ErrorEnums.eErrorInvalidArgument;
            }
            return retErrorEnum;
        }

        /// <summary>
        /// gets the enabled state of a thread display option of the graphic dataset
        /// </summary>
        /// <param name="sThreadDisplayOption"></param>
        /// <param name="bIsEnabledOut"></param>
        /// <returns></returns>
        public ErrorEnums GetEnabledForTBXThreadDisplayItem(string sThreadDisplayOption, ref bool bIsEnabledOut)
        {
            return ModifierForTBXThreadDisplayItemEnabled(sThreadDisplayOption, false, ref bIsEnabledOut, false);
        }

        public ErrorEnums SetEnabledForTBXThreadDisplayItem(string sThreadDisplayOption, bool bIsEnabledIn)
        {
            bool bIsEnableOut = false;
            return ModifierForTBXThreadDisplayItemEnabled( sThreadDisplayOption, bIsEnabledIn, ref bIsEnableOut, true);
        }

        public ErrorEnums ModifierForTBXThreadDisplayItemEnabled(string sThreadDisplayOption, bool bIsEnabledIn, ref bool bIsEnabledOut, bool bSetVal = false)
        {
            // Only the graphic dataset item named thread display, in any case, is searched, and
            // options are matched on display text ignoring case. There is no try/catch here. Any
            // match gives eOk, and a read with several matches returns the last one.
            ErrorEnums retErrorEnum = ErrorEnums.eErrorInvalidArgument;
           
            if (ConfigurableItems.Count > 0)
            {
                foreach (ConfigurableItemBase cfgi in ConfigurableItems)
                {
                    if (cfgi is CfgItemGraphicDataset)
                    {
                        CfgItemGraphicDataset cfgiGraphicDataSet = cfgi as CfgItemGraphicDataset;
                        
                        // look for the item in the graphic dataset with a specified space meaning it represents an icon list controlled 
                        // by a non icon list control.  Now the control recognized is the inch/metric toggle.
                        if (String.Compare(cfgiGraphicDataSet.Name, "thread display", true) == 0 && cfgiGraphicDataSet.Items.Count > 0)
                        {
                            foreach (GraphicDatasetItem item in cfgiGraphicDataSet.Items)
                            { 
                                if (String.Compare(item.DisplayText, sThreadDisplayOption, true) == 0)
                                {
                                    if (bSetVal)
                                    {
                                        item.Enabled = bIsEnabledIn;
                                    }
                                    else
                                    {
                                        bIsEnabledOut = item.Enabled;
                                    }
                                    retErrorEnum = ErrorEnums.eOk;
                                }
                                
                            }
                        }
                    }
                }
            }

            return retErrorEnum;
        }

        public ErrorEnums GetEnabledForTBXSizeItem(string sSize, string pitchIn, ref bool bIsEnabledOut)
        {
            return ModifierForTBXSizeItemEnabled( sSize, pitchIn, true, ref bIsEnabledOut, false);
        }

        public ErrorEnums SetEnabledForTBXSizeItem(string sSize, string pitchIn, bool bIsEnabledIn)
        {
            bool bIsEnableOut = false;
            return ModifierForTBXSizeItemEnabled( sSize, pitchIn,  bIsEnabledIn, ref bIsEnableOut, true);
        }

        // this scans all tables in the dataset looking for master tables and determines if the requested size is
        // enabled for specified table.
        // Concept: If bSet is True then the value passed in bIsEnabledIn gets set in the dataset
        //          If bSet is False the the current value in the dataset is placed in bIsEnabledOut 
        // If GET or SET value is successfull ERROR_CODE enum Eok
        public ErrorEnums ModifierForTBXSizeItemEnabled(string sSize, string pitchIn, bool bIsEnabledIn, ref bool bIsEnabledOut, bool bSetVal = false)
        {

            // Works like the length variant, but on master tables. Rows are matched on size and
            // pitch when a pitch column exists, so size M10 with pitch 1.5 gives the filter size
            // ='M10'and pitch ='1.5'; otherwise they are matched on size alone.
            ErrorEnums retErrorEnum = ErrorEnums.eErrorInvalidArgument;
            
            if (ConfigurableItems.Count > 0)
            {
                foreach (ConfigurableItemBase cfgi in ConfigurableItems)
                {
                    if (cfgi is CfgItemDataTable)
                    {
                        
                        CfgItemDataTable cfgiDataTable = cfgi as CfgItemDataTable;
                        if (cfgiDataTable.DataTableType == DataTableType_e.eMasterTable)
                        {
                            try
                            {
                                DataRow[] sizeEnabled = null;
                                if ( cfgiDataTable.DataTable.Columns.Contains("size") && cfgiDataTable.DataTable.Columns.Contains("pitch") && cfgiDataTable.DataTable.Columns.Contains("enabled"))
                                {
                                    sizeEnabled = cfgiDataTable.DataTable.Select( "size ='" + iEscapeFilterValue(sSize) + "'" + "and pitch ='" + iEscapeFilterValue(pitchIn) + "'");
                                }
                                else if ( cfgiDataTable.DataTable.Columns.Contains("size") && cfgiDataTable.DataTable.Columns.Contains("enabled")) 
                                { 
                                    sizeEnabled = cfgiDataTable.DataTable.Select( "size ='" + iEscapeFilterValue(sSize) + "'");
                                }
                                   
                                if ( sizeEnabled != null )
                                {
                                    foreach ( DataRow row in sizeEnabled)
                                    {
                                      if ( bSetVal )
                                      {                                  
                                        row["enabled"] = bIsEnabledIn;
                                      }
                                      else
                                      {
                                        bIsEnabledOut = (bool)row["enabled"];
                                      }
                                      retErrorEnum = ErrorEnums.eOk;
                                    }
                                }
                                else
                                {
                                    retErrorEnum = ErrorEnums.eErrorInvalidArgument;
                               }
                            }
                            catch
                            {
                                 retErrorEnum = ErrorEnums.eErrorInvalidArgument;
                            }

                        }
                    }
                }
            }
            else
            {
                 retErrorEnum = ErrorEnums.eErrorInvalidArgument;
            }

            return retErrorEnum;
        }
        /// <summary>
        /// property for the short filename for this toolboxfile without parent path. and also with changes if any to the
        /// filename.
        /// </summary>
        public string ShortFilename
        {
            get
            {
                return iNewFilename;
            }
            set
            {
                // Changes only the pending name. iFilename keeps naming the file on disk until
                // Save moves or renames it and calls iSetFilename.
                if (iNewFilename != value)
                {
                    iNewFilename = value;
                    Dirty = ToolboxDirtyFlags.FileRenamed;
                }
            }
        }

        public override void SavePath()
        {
           // Pins the current parent's folder when no folder is set. After Parent changes,
           // Filename then still names the existing file, which Save uses as the source of the
           // move.
           if (string.IsNullOrEmpty(iFolder))
           {
               ToolboxDirectory  tbParent =  Parent as ToolboxDirectory;
               iFolder = tbParent.FullPath;
           }
        }

        public void ResetPath()
        {
            // Once cleared, Filename is computed from the parent's FullPath again.
            iFolder = string.Empty;
        }
        public string Filename
        {
            get
            {
                // Without a parent, or with iFolder set, the path is iFolder plus iFilename.
                // Otherwise it is the parent's FullPath with a trailing backslash ensured, plus
                // iFilename: C:\tb\iso gives C:\tb\iso\bolt.sldprt. The pending iNewFilename is
                // never used here.
                if (Parent == null)
                {
                    return iFolder + iFilename;
                }
                else 
                {
                    if (!string.IsNullOrEmpty(iFolder))
                    {
                        return iFolder + iFilename;
                    }
                    else
                    {
                        ToolboxDirectory tbParent = Parent as ToolboxDirectory;

                        string  fullpath = tbParent.FullPath;
                        if (!fullpath.EndsWith("\\"))
                        {
                             fullpath = fullpath+ "\\";
                        }
                        fullpath +=  iFilename;
                        return fullpath;
                    }

                }
            }
        }

        public override int Color
        {
            get
            {
                // Loads metadata so that TBOX_Color has been read; the field starts at -1 before
                // any value is read. The setter raises Color for iSaveProperties.
                iLoadMetadata();
                return iRgbColor;
            }
            set
            {
                if (value != iRgbColor)
                {
                    iRgbColor = value;
                    Dirty = ToolboxDirtyFlags.Color;
                }
            }
        }

        public  ePartUnits PartUnits
        {
            get
            {
                 // A load failure only sets ErrorMessage, and the cached value is returned either
                 // way.
                 if (!iLoadMetadata())
                 {
                     ErrorMessage = "Failed to load metadata";
                 }
                return iPartUnits;
            }
            set
            {
                iPartUnits = value;
            }
        }

        public IPartNumbers IPartNumbers
        {
            get  { return PartNumbers; }
        }

        public  PartNumbers PartNumbers
        {
            get
            {
                // Created once the dataset is available and reused after that. Returns null when
                // the dataset cannot be loaded.
                if (iPartNumbers == null)
                {
                    if (LoadDataSet() != ErrorEnums.eOk)
                    {
                        return null;
                    }
                    iPartNumbers = new PartNumbers(this);
                }
                return iPartNumbers;
            }
        }

        public  CustomConfigNames  CustomConfigNames
        {
            get
            {
               // Same lazy pattern as PartNumbers: built over the loaded dataset and null when the
               // dataset cannot be loaded.
               if (iCustomConfigNames == null)
                {
                    if (LoadDataSet() != ErrorEnums.eOk)
                    {
                        return null;
                    }
                    iCustomConfigNames = new CustomConfigNames(this);
                }
                return iCustomConfigNames;
            }
        }


        public CustomDesignations CustomDesignations
        {
            get
            {
                // Same lazy pattern, for custom designations.
                if (iCustomDesignations == null)
                {
                    if (LoadDataSet() != ErrorEnums.eOk)
                    {
                        return null;
                    }
                    iCustomDesignations = new CustomDesignations(this);
                }
                return iCustomDesignations;
            }
        }


        public override void RefreshCustomProperties()
        {
            // Only raises a change notice; the collection is rebuilt the next time
            // CustomProperties is read.
            this.OnPropertyChanged("CustomProperties");
        }

        public bool HasCustomProperty(CustomPropertyDefinition cpDef)
        {
            // Returns false for missing or empty definitions. Matching uses the definitions' own
            // Equals.
            if (this.CustomPropertyDefinitions == null || this.CustomPropertyDefinitions.Items == null)
            {
                return false;
            }
            foreach (CustomPropertyDefinition lcpDef in this.CustomPropertyDefinitions)
            {
                if (lcpDef.Equals(cpDef))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the enabled value from the source row to the destination row with the same
        /// integer key, and sets bChanged only when the value actually differed. For example,
        /// source key 7 disabled against destination key 7 enabled is updated and reports a change.
        /// A key with no match, or a key or enabled value that fails to convert, ends in the catch
        /// and returns false.
        /// </summary>
        private bool iUpdateRow(DataTable dtDestination, DataRow drSource,ref bool bChanged)
        {
            try
            {
                int iKey = Convert.ToInt32(drSource["key"]);
                bool enabledVal = Convert.ToBoolean(drSource["enabled"]);
                bChanged = false;
                // Builds a numeric filter such as key=7.
                DataRow[] drow = dtDestination.Select("key=" + iKey.ToString());
                if (drow != null && Convert.ToBoolean(drow[0]["enabled"]) != enabledVal)
                {
                    drow[0]["enabled"] = enabledVal;
                    bChanged = true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies enabled states from the same-named table of another file, row by row by key. The
        /// destination table is found ignoring case, and only the first match is updated. Any real
        /// change marks the dataset dirty. An exception silently abandons the remaining rows, and
        /// applying a file to itself does nothing.
        /// </summary>
        public override void ApplyGlobalDataTable(string sTableName, ToolboxFile source)
        {
            if (this == source)
            {
                return;
            }
            LoadDataSet();
            try
            {
               bool changed = false;
               foreach (DataTable dt in ItemDataSet.Tables)
                {
                    if (String.Compare(dt.TableName, sTableName, true) == 0)
                    {
                        foreach (DataRow dr in source.ItemDataSet.Tables[sTableName].Rows)
                        {
                            if (iUpdateRow(dt, dr, ref changed))
                            {
                                if (changed)
                                {
                                    Dirty = ToolboxDirtyFlags.DataSet;
                                }
                            }

                        }
                        break;
                    }
                }

            } 
            catch (System.Exception)
            {
            }
        }

        public override ErrorEnums UpdateCustomProperty(
            CustomPropertyDefinition cpDef, bool isInEdit)
        {
             // Outside edit mode, the definitions are updated and the file is marked dirty when it
             // still holds the property. In edit mode only the edit-time update runs and nothing
             // is marked dirty. Every path returns 0 cast to ErrorEnums.
             int iRet = 0;
            
             if (!isInEdit)
             {
                 this.CustomPropertyDefinitions.UpdateCustomProperty(cpDef);
                 if(HasCustomProperty(cpDef))
                 {
                     Dirty = ToolboxDirtyFlags.CustomProperties;
                     return (ErrorEnums)iRet;
                 }
             }
             else
             {
                 this.CustomPropertyDefinitions.UpdateCustomPropertyOnEdit(cpDef);
             }
            return (ErrorEnums)iRet;
        }

        public override void RefreshCustomPropertiesDataSet()
        {
            // iRegenRules is true only around the handler, so subscribers learn that rules need
            // regenerating; it is reset afterwards so that later table edits report false.
            this.iRegenRules = true;
            this.DataChangedHandler();
            this.iRegenRules = false;
            Dirty = ToolboxDirtyFlags.CustomProperties;
        }
        
        public override ErrorEnums ApplyCustomProperty(CustomPropertyDefinition cpDef)

        {
            // Returns eFailedToApplyCustomProperty when there are no definitions. A failure from
            // the definitions returns before anything is marked dirty. Success marks custom
            // properties dirty, signals rule regeneration, and notifies bound views.
            int errorCode = (int)ErrorEnums.eOk;

            CustomPropertyChangeType eChanged = CustomPropertyChangeType.NoChange;
            if (this.CustomPropertyDefinitions == null)
            {
                return ErrorEnums.eFailedToApplyCustomProperty;
            }
            errorCode = (int)this.CustomPropertyDefinitions.ApplyCustomProperty(cpDef, ref eChanged);
            if (errorCode != (int)ErrorEnums.eOk)
            {
                return (ErrorEnums)errorCode;
            }


            Dirty = ToolboxDirtyFlags.CustomProperties;
            iRegenRules = true;
            DataChangedHandler();
            iRegenRules = false;

            OnPropertyChanged("CustomProperties");
            return (ErrorEnums)ErrorEnums.eOk;
        }

        public override ErrorEnums RemoveCustomProperty(
                CustomPropertyDefinition cpDef, bool bDelete)
        {
            // Missing definitions, or a property not in them, count as success with no change.
            // Otherwise the file is marked dirty and subscribers are notified whatever
            // RemoveCustomProperty returned.
            if (this.CustomPropertyDefinitions == null)
            {
                return ErrorEnums.eOk;
            }
            if (!this.CustomPropertyDefinitions.Contains(cpDef))
            {
                return ErrorEnums.eOk;
            }
            ErrorEnums retErr;

            retErr =  this.CustomPropertyDefinitions.RemoveCustomProperty(cpDef);
            Dirty = ToolboxDirtyFlags.CustomProperties;

            OnPropertyChanged("CustomProperties");

            iRegenRules = true;
            DataChangedHandler();
            iRegenRules = false;
            return  retErr;
        }

        public CustomPropertyDefinitions CustomPropertyDefinitions
        {
            get
            {
                // Loading metadata also reads the definitions together with the dataset. The
                // setter replaces the reference without marking the file dirty; Clone relies on it
                // to attach its cloned definitions.
                if (!iMetadataLoaded)
                {
                    iLoadMetadata();
                }
                return iCustomProperties;
            }
            set
            {
                iCustomProperties = value;
            }
        }

        public override System.Collections.ObjectModel.ObservableCollection
            <CustomPropertyApplication> CustomProperties
        {
            // Rebuilt on every read. The existing applications object is released, or created when
            // absent, then this file's definitions are added, then the root directory adds other
            // properties. The same collection object is kept across reads.
            get
            {
                if (this.CustomPropertyApplications != null)
                {
                    this.CustomPropertyApplications.Release();
                }
                else
                {
                    this.CustomPropertyApplications = new CustomPropertyApplications();
                }
                CustomPropertyApplications lCustomPropertyApplications = 
                    this.CustomPropertyApplications;

                if (this.CustomPropertyDefinitions != null && 
                    this.CustomPropertyDefinitions.Items != null)
                {
                    foreach (CustomPropertyDefinition cpDef in this.CustomPropertyDefinitions)
                    {
                        lCustomPropertyApplications.AddCustomProperty(cpDef, this,true);
                    }
                }
                (this.Root as ToolboxDirectory).GetOtherCustomProperties(ref lCustomPropertyApplications,this);
                this.CustomPropertyApplications = lCustomPropertyApplications;
                return lCustomPropertyApplications.Items;
            }
        }
        #endregion

        #region Data
        // sets base siz for true size (greater than 66 char  look for  code 'x' or Code '-')
        // return true if the size is true size and set is in variale by ref
        private  bool  sGetBaseSizeFromTrueSize(string sSize,out string sBaseSize)
        { 
            // Looks first for a lowercase x, then an uppercase X, then the last hyphen, and takes
            // the text before it with trailing spaces trimmed as the base size. M10 x 1.25 gives
            // M10 and 1/4-20 gives 1/4. With no delimiter, the size itself comes back with false.
            bool bReturn    = false;
            sBaseSize = "";
            int endPos0      = sSize.IndexOf('x');
           
            if ( endPos0 == -1)
            {
                endPos0  = sSize.IndexOf('X');
            }

            if ( endPos0 == -1)
            {
                endPos0  = sSize.LastIndexOf('-');
            }

            if (endPos0 != -1)
            {
                sBaseSize  = sSize.Substring(0,endPos0).TrimEnd();
                bReturn   = true;
              
            }
            else
            {
                sBaseSize = sSize;
            }
              
            return  bReturn;
        }


        /// <summary>
        /// Iimplements  a few checks for user defined config  and design table
        /// a) no more  than   config and if there are a total of two configs 
        ///    one of them is previewCfg.
        /// b) If there are design table in  toolbox part, bail out
        /// </summary>
        /// <param name="sFilename"></param>
        /// <returns></returns>
        public ErrorEnums  checkForConfigNDesignTable(string sFilename)
        {
            // Always creates its own document manager instead of using iDocManagerApp. One
            // configuration passes; two pass only when one of them is named PreviewCfg, ignoring
            // case; more than two give errTooManyConfigs. Default with PreviewCfg passes, while
            // Default with M10 fails. Any exception reports the open failure.
            try
            {
                ISwDMApplication pApp = new SwDMClassFactory().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
                if (pApp != null)
                {
                    SwDmDocumentOpenError retError;
                    ISwDMDocument pDoc = pApp.GetDocument(sFilename, SwDmDocumentType.swDmDocumentPart, true, out retError);
                    if (pDoc == null)
                    {
                        return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
                    }
                    SwDMConfigurationMgr _ptConfMgr = ((ISwDMDocument17)pDoc).ConfigurationManager;

                    string[] cfgNames = null;
                    ISwDMDocument2 swDoc1 = (ISwDMDocument2)pDoc;

                    cfgNames = (string[])_ptConfMgr.GetConfigurationNames();
                    

                    if ( cfgNames.Length > 2)
                    {
                        return ErrorEnums.errTooManyConfigs;
                    }
                    else 
                    {
                        bool organic = false;
                        if ( cfgNames.Length == 2)
                        {
                             for (int i=0; i<2; i++)
                             {
                                  if (cfgNames[i].Equals("PreviewCfg", StringComparison.CurrentCultureIgnoreCase))
                                  { 
                                      organic = true;
                                  }   
                             }
                             if ( !organic)
                             {
                                 return ErrorEnums.errTooManyConfigs;
                             }
                        }
                    }
                    
                    SwDmDesignTableDataError _designTableData;
                    ((ISwDMDocument13)pDoc).GetExternalDesignTable(null, out _designTableData);
                    // Only the no-external-table and no-design-table results pass; every other
                    // design table result rejects the part.
                    if ( (_designTableData == SwDmDesignTableDataError.swDmDesignTableDataErrorNoExternalTable) || _designTableData == SwDmDesignTableDataError.swDmDesignTableDataErrorNoDesignTable)
                    {
                        return ErrorEnums.eOk;
                    }
                    else
                    {
                        return ErrorEnums.errPartHasDesignTable;
                    }
                }
            }
            catch (Exception )
            {
                ErrorMessage = ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager.ToString();
                return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
            }
            return ErrorEnums.eOk;
        }

        /// <summary>
        /// set the component source value in the file
        /// </summary>
        /// <param name="sValue">value of the component source</param>
        /// <param name="sFilename">path to the file</param>
        /// <returns></returns>
        public ErrorEnums setTBoxIsComponentSource(string sValue, string sFilename)
        {
            // Writes an invisible custom property straight into the part document, outside the
            // dataset; Save uses it for user parts. It uses this object's document manager, or a
            // temporary one that is released only when created here.
            try
            {
                ISwDMApplication pApp = iDocManagerApp;
                if (iDocManagerApp == null)
                {
                    pApp = new SwDMClassFactory().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
                }
                    if (pApp != null)
                    {
                        SwDmDocumentOpenError retError;

                        // Passes false where the reading methods pass true, because this path
                        // saves the document.
                        ISwDMDocument pDoc = pApp.GetDocument(sFilename, SwDmDocumentType.swDmDocumentPart, false, out retError);
                        if (pDoc == null)
                        {
                            return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
                        }
                        ISwDMDocument2 swDoc1 = (ISwDMDocument2)pDoc;

                        // When adding fails, the property is overwritten with
                        // SetInvisibleCustomProperty instead.
                        if (!swDoc1.AddInvisibleCustomProperty("TBOX_ComponentSource", SwDmCustomInfoType.swDmCustomInfoText, sValue))
                        {
                            swDoc1.SetInvisibleCustomProperty("TBOX_ComponentSource", sValue);
                        }
                        swDoc1.Save();

                        if (swDoc1 != null)
                        {
                            swDoc1.CloseDoc();
                            ComObjectUtil.ReleaseComObject(swDoc1);
                        }

                        if (iDocManagerApp == null && pApp != null)
                        {
                            ComObjectUtil.ReleaseComObject(pApp);
                        }
                   
                } 
            }
            catch (Exception)
            {
                ErrorMessage = ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager.ToString();
                return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
            }
            return ErrorEnums.eOk;
        }


        /// <summary>
        /// set the toolbox file property in the file  
        /// </summary>
        /// <param name="sValue">value of the toolbox file property</param>
        /// <param name="sFilename">path to the file</param>
        /// <returns></returns>
        public ErrorEnums SetIsToolboxFileProperty(string sValue, string sFilename)
        {
            // Same open, add-or-set, save, close and release sequence as setTBoxIsComponentSource,
            // applied to the IsToolboxPart property.
            try
            {
                ISwDMApplication pApp = iDocManagerApp;
                if (iDocManagerApp == null)
                {
                    pApp = new SwDMClassFactory().GetApplication(SwVersion.SwDocumentManagerLicenseKey());
                }
                if (pApp != null)
                {
                    SwDmDocumentOpenError retError;
                    ISwDMDocument pDoc = pApp.GetDocument(sFilename, SwDmDocumentType.swDmDocumentPart, false, out retError);
                    if (pDoc == null)
                    {
                        return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
                    }
                    ISwDMDocument2 swDoc1 = (ISwDMDocument2)pDoc;

                    if (!swDoc1.AddInvisibleCustomProperty("IsToolboxPart", SwDmCustomInfoType.swDmCustomInfoText, sValue))
                    {
                        swDoc1.SetInvisibleCustomProperty("IsToolboxPart", sValue);
                    }
                    swDoc1.Save();

                    if (swDoc1 != null)
                    {
                        swDoc1.CloseDoc();
                        ComObjectUtil.ReleaseComObject(swDoc1);
                    }

                    if (iDocManagerApp == null && pApp != null)
                    {
                        ComObjectUtil.ReleaseComObject(pApp);
                    }
                }
            }
            catch (Exception)
            {
                ErrorMessage = ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager.ToString();
                return ErrorEnums.eErrorFailedToOpenDocumentWithDocumentManager;
            }
            return ErrorEnums.eOk;
        }


        private ErrorEnums iSetIsToolboxFileProperty(bool bIsToolbox, string sFilename)
        {
            // True is stored as the text 1, and false as an empty string.
            string sToolboxValue = bIsToolbox ? "1" : "";

            ErrorEnums retErr = SetIsToolboxFileProperty(sToolboxValue, sFilename);
            return retErr;
        }

        /// <summary>
        /// Builds an in-memory ToolboxFile for a part the user adds, with three tables: config,
        /// UserLib_Data and properties. Nothing reaches the disk until Save, and the Dirty flags
        /// set at the end decide what Save does.
        /// </summary>
        public static ToolboxFile CreateUserFile(string sFilename, ref ErrorEnums eRet
                ,ToolboxDirectory td)
        {
            eRet = ErrorEnums.eOk;

            ToolboxFile tbOut = new ToolboxFile();
            tbOut.iSetFilename(sFilename);
            tbOut.DataSet = new System.Data.DataSet("userlib");
            // One row per grid item; the three rows below define the user part's items.
            System.Data.DataTable tbl1 = new System.Data.DataTable("config");
            tbl1.Columns.Add(new DataColumn("Grid_Item_Number",
           System.Type.GetType("System.Int32")));

            tbl1.Columns.Add(new DataColumn("Grid_Item_Name",
           System.Type.GetType("System.String")));
            tbl1.Columns.Add(new DataColumn("Grid_Item_Type",
           System.Type.GetType("System.String")));
            tbl1.Columns.Add(new DataColumn("Controller",
           System.Type.GetType("System.Boolean")));
            tbl1.Columns.Add(new DataColumn("Dimension",
           System.Type.GetType("System.String")));
            tbl1.Columns.Add(new DataColumn("NoUnitConversion",
           System.Type.GetType("System.Boolean")));
            tbl1.Columns.Add(new DataColumn("AltDataSource",
           System.Type.GetType("System.String")));
            tbl1.Columns.Add(new DataColumn("ValueList",
           System.Type.GetType("System.String")));

            tbl1.Columns.Add(new DataColumn("RelationField",
           System.Type.GetType("System.String")));
            tbl1.Columns.Add(new DataColumn("OnFeatures",
           System.Type.GetType("System.String")));
            tbl1.Columns.Add(new DataColumn("OffFeatures",
           System.Type.GetType("System.String")));
            tbl1.Columns.Add(new DataColumn("OrderBy",
           System.Type.GetType("System.String")));
            tbl1.Columns.Add(new DataColumn("ParameterID",
           System.Type.GetType("System.String")));

            // Grid item 1 is the controlling combo, and its values come from the ConfigurationName
            // column of UserLib_Data.
            DataRow tbr1 = tbl1.NewRow();
            tbr1["Grid_Item_Number"]    = 1;
            tbr1["Grid_Item_Name"]      = "Configuration Name";
            tbr1["Grid_Item_Type"]      = "STRING_COMBO";
            tbr1["Controller"]          = true;
            tbr1["AltDataSource"]       = "UserLib_Data";
            tbr1["ValueList"]           = "{[ConfigurationName]}";
            tbr1["NoUnitConversion"]    = false;
            tbl1.Rows.Add(tbr1);


            // Grid item 998 is the free-text comment field; IscurrentvalueEqual skips rule 998
            // when comparing rows.
            DataRow tbr2 = tbl1.NewRow();
            tbr2["Grid_Item_Number"]    = 998;
            tbr2["Grid_Item_Name"]      = "Comment";
            tbr2["Grid_Item_Type"]      = "Edit";
            tbr2["Controller"]          = false;
            tbr2["AltDataSource"]       = "";
            tbr2["ValueList"]           = "";
            tbr2["ParameterID"]         = "";
            tbr2["NoUnitConversion"]    = false;
            tbl1.Rows.Add(tbr2);

            // Grid item 999 is the hidden cfgname item. GetConfigInfo, PurgeToolboxData,
            // getFirstConfigNameRow and iInitializeSolver look up the rule with id 999.
            DataRow tbr3 = tbl1.NewRow();
            tbr3["Grid_Item_Number"] = 999;
            tbr3["Grid_Item_Name"]   = "cfgname";
            tbr3["Grid_Item_Type"]   = "HIDDEN";
            tbr3["Controller"]       = false;
            tbr3["AltDataSource"]    = "UserLib_Data";
            tbr3["ValueList"]        = "{<Grid1>}";
            tbr3["ParameterID"]      = (999).ToString();
            tbr3["NoUnitConversion"] = false;
            tbl1.Rows.Add(tbr3);

            tbOut.DataSet.Tables.Add(tbl1);

            // Starts empty and holds one row per configuration with its enabled flag.
            System.Data.DataTable tbl2 = new System.Data.DataTable("UserLib_Data");
            tbl2.Columns.Add(new DataColumn("ConfigurationName",
           System.Type.GetType("System.String")));
            tbl2.Columns.Add(new DataColumn("Enabled",
           System.Type.GetType("System.Boolean")));
            tbOut.DataSet.Tables.Add(tbl2);


            // Name and value pairs, one row per property, named by ToolboxProperties enum names.
            System.Data.DataTable tbl3 = new System.Data.DataTable("properties");
            tbl3.Columns.Add(new DataColumn("name",
           System.Type.GetType("System.String")));
            tbl3.Columns.Add(new DataColumn("value",
           System.Type.GetType("System.String")));

            Random r = new Random();
            DataRow tbr4 = tbl3.NewRow();
            tbr4["name"] = ToolboxProperties.TBOX_PartNumberID.ToString();
            // A random number plus _PN, such as 123456_PN. Since nothing follows _PN,
            // getParentPartId reports no parent for it.
            string sId = r.Next().ToString() + "_PN";
            tbr4["value"] = sId;
            tbl3.Rows.Add(tbr4);

            DataRow tbr10 = tbl3.NewRow();
            tbr10["name"] = ToolboxProperties.TBOX_IsUserPart.ToString();
            tbr10["value"] = true.ToString();
            tbl3.Rows.Add(tbr10);

            DataRow tbr5 = tbl3.NewRow();
            tbr5["name"] = ToolboxProperties.TBOX_Enabled.ToString();
            tbr5["value"] = true.ToString();
            tbl3.Rows.Add(tbr5);

            DataRow tbr7 = tbl3.NewRow();
            tbr7["name"] = ToolboxProperties.TBOX_Obsolete.ToString();
            tbr7["value"] = false.ToString();
            tbl3.Rows.Add(tbr7);

            DataRow tbr6 = tbl3.NewRow();
            tbr6["name"] = ToolboxProperties.TBOX_Title.ToString();
            tbr6["value"] = Path.GetFileNameWithoutExtension(sFilename);
            tbl3.Rows.Add(tbr6);

            DataRow tbr13 = tbl3.NewRow();
            tbr13["name"] = ToolboxProperties.IsToolboxPart.ToString();
            tbr13["value"] = true.ToString();
            tbl3.Rows.Add(tbr13);

            DataRow tbr9 = tbl3.NewRow();
            tbr9["name"] = ToolboxProperties.TBOX_ComponentType.ToString();
            tbr9["value"] = (999).ToString();
            tbl3.Rows.Add(tbr9);

            ToolboxDirectory tbParent = td;
            string sCat = tbParent.Title;
            // Climbs from td until it reaches a directory whose IsRootFolder is true, and keeps
            // that directory's title. With Washers under a root folder ISO, sCat ends as ISO and
            // the prefix becomes ISO_, which in turn makes the metadata loaders offer custom
            // designations.
            while (tbParent != null && !tbParent.IsRootFolder)
            {
                tbParent = tbParent.Parent as ToolboxDirectory;
                if (tbParent != null)
                {
                    sCat = tbParent.Title;
                }
            }
            DataRow tbr11 = tbl3.NewRow();
            tbr11["name"] = ToolboxProperties.TBOX_BaseStandard.ToString();
            tbr11["value"] = sCat;
            tbl3.Rows.Add(tbr11);

            DataRow tbr12 = tbl3.NewRow();
            tbr12["name"] = ToolboxProperties.TBOX_StandardPrefix.ToString();
            tbr12["value"] = sCat + "_";
            tbl3.Rows.Add(tbr12);

            DataRow tbr14 = tbl3.NewRow();
            tbr14["name"] = ToolboxProperties.TBOX_Version.ToString();
            tbr14["value"] = "17.02";
            tbl3.Rows.Add(tbr14);

            DataRow tbr16 = tbl3.NewRow();
            tbr16["name"] = ToolboxProperties.TBOX_Unit.ToString();
            tbr16["value"] = "MM";
            tbl3.Rows.Add(tbr16);

            DataRow tbr17 = tbl3.NewRow();
            tbr17["name"] = ToolboxProperties.TBOX_IsSmartFastener.ToString();
            // tbOut is freshly constructed, so these rows record its default values.
            tbr17["value"] = tbOut.IsSmartFastener.ToString();
            tbl3.Rows.Add(tbr17);

            DataRow tbr18 = tbl3.NewRow();
            tbr18["name"] = ToolboxProperties.TBOX_IsStackComponent.ToString();
            tbr18["value"] = tbOut.IsStackComponent.ToString();
            tbl3.Rows.Add(tbr18);

            //
            // set the properties TBOX_ComponentSource, to default value
            //
            DataRow tbr20 = tbl3.NewRow();
            tbr20["name"] = "TBOX_ComponentSource";
            tbr20["value"] = "UserAddedWithoutData";
            tbl3.Rows.Add(tbr20);


            //
            // set the properties TBOX_CustomConfigName to default value
            //

            DataRow tbr21 = tbl3.NewRow();
            tbr21["name"] = ToolboxProperties.TBOX_CustomConfigName.ToString();
            tbr21["value"] = false.ToString();
            tbl3.Rows.Add(tbr21);

            //
            // set the properties TBOX_CustomDesignation to default value
            //

            DataRow tbr22 = tbl3.NewRow();
            tbr22["name"] = ToolboxProperties.TBOX_CustomDesignation.ToString();
            tbr22["value"] = false.ToString();
            tbl3.Rows.Add(tbr22);

            //
            // set dirty flag as needed        
            //

            tbOut.HasDataset = true;
            // HasDataset was forced true just above because the file has no stored data yet.
            // iDataMode is assigned directly, so no DataMode flag is raised.
            tbOut.DataSet.Tables.Add(tbl3);
            tbOut.iDataMode = "UserAddedWithoutData";
            // IsToolboxPart makes Save stamp the property into the document, FileCopied sends Save
            // down its copy branch, and the DataSet flag raised earlier by the DataSet setter
            // makes Save write the dataset.
            tbOut.Dirty = ToolboxDirtyFlags.IsToolboxPart;
            tbOut.Dirty = ToolboxDirtyFlags.FileCopied;
            return tbOut;
        }

        /// <summary>
        /// Brings a loaded user part's properties table up to date. It always gives the part a new
        /// random PartNumberID, adds TBOX_ComponentSource as UserAddedWithData when absent (and
        /// switches iDataMode to match), and adds both custom flags as false when absent. It then
        /// marks the dataset dirty and forces HasDataset. Nothing happens when no dataset is in
        /// memory.
        /// </summary>
        public void UpdateuserPart()
        {
            //load prop,set values, set dirty flag
            if (iDataSet != null)
            {
                for (int i = 0; i < DataSet.Tables.Count; i++)
                {
                    DataTable dtemp = DataSet.Tables[i];
                    if (dtemp.TableName.Equals("properties"))
                    {
                        bool  bTBOX_ComponentSource  =   false;
                        bool  bTBOX_CustomConfigName      =   false;
                        bool  bTBOX_CustomDesignation     =   false;
                        bool  bTBOX_PartNumberID = false;

                        for (int j = 0; j < dtemp.Rows.Count; j++)
                        {
                            DataRow dRow = dtemp.Rows[j];
                            // The boxed cell value is compared with Equals, which matches only the
                            // exact text.
                            if (dRow["name"].Equals("TBOX_ComponentSource"))
	                        {
                                bTBOX_ComponentSource = true;
	                        }
                            if (dRow["name"].Equals(ToolboxProperties.TBOX_CustomConfigName.ToString()))
                            {
                                bTBOX_CustomConfigName = true;
                            }

                            if (dRow["name"].Equals(ToolboxProperties.TBOX_CustomDesignation.ToString()))
                            {
                                bTBOX_CustomDesignation = true;
                            }

                            if (dRow["name"].Equals("TBOX_PartNumberID"))
                            {
                                // Any existing part number ID is replaced in place by a fresh
                                // random one.
                                Random r = new Random();
                                string sId = r.Next().ToString() + "_PN";
                                dRow["value"] = sId;
                                bTBOX_PartNumberID = true;
                            }

                        }


                        if (!bTBOX_ComponentSource)
                        {
                            DataRow tbr = dtemp.NewRow();
                            tbr["name"] = "TBOX_ComponentSource";
                            tbr["value"] = "UserAddedWithData";
                            dtemp.Rows.Add(tbr);
                            Dirty = ToolboxDirtyFlags.DataMode;

                            iDataMode = "UserAddedWithData";
                        }

                        if (!bTBOX_CustomConfigName)
                        {
                            DataRow tbr1 = dtemp.NewRow();
                            tbr1["name"] = ToolboxProperties.TBOX_CustomConfigName.ToString();
                            tbr1["value"] = false.ToString();
                            dtemp.Rows.Add(tbr1);
                        }

                        if (!bTBOX_CustomDesignation)
                        {
                            DataRow tbr2 = dtemp.NewRow();
                            tbr2["name"] = ToolboxProperties.TBOX_CustomDesignation.ToString();
                            tbr2["value"] = false.ToString();
                            dtemp.Rows.Add(tbr2);
                        }

                        if (!bTBOX_PartNumberID)
                        {
                            DataRow tbr3 = dtemp.NewRow();
                            tbr3["name"] = ToolboxProperties.TBOX_PartNumberID.ToString();
                            Random r = new Random();
                            string sId = r.Next().ToString() + "_PN";
                            tbr3["value"] = sId;
                            dtemp.Rows.Add(tbr3);
                        }

                        Dirty = ToolboxDirtyFlags.DataSet;

                    }
                }
                HasDataset = true;
            }
        }

        /// <summary>
        /// we have a situation where we want to know where it has data or not first to minimize 
        /// opening and looking for data in the file needlessly
        /// </summary>
        /// <returns></returns>
        private ErrorEnums LoadDataSet()
        {
            // The dataset is read at most once per object; RefreshDataSet is the way to read it
            // again.
            if (iDataSet != null)
            {
                return ErrorEnums.eOk;
            }

            ErrorEnums retErr = ErrorEnums.eOk;
            // A file loaded from the index holds no document manager: it takes the root's.
            if (iDocManagerApp == null)
            {
                setDocManagerFromRooot();
            }
            using (ToolboxStorage storage = new ToolboxStorage(Filename))
            {
                storage.setDocManager(iDocManagerApp);
                storage.setInitToolboxLibFlag(iInitToolboxLibrary);
                // iCustomProperties is serialized with the object while iDataSet is not, so after
                // deserialization only the dataset is read here. A fresh object reads both in one
                // storage pass.
                if (iCustomProperties == null)
                {
                    retErr = storage.ReadBothDataset(ref iDataSet, ref iCustomProperties);
                    if (retErr != ErrorEnums.eOk)
                    {
                        ErrorMessage = retErr.ToString() + ": " + storage.ErrorMessage;
                    }
                    // Guarantees a non-null, possibly empty, definitions object even after a
                    // failed read.
                    if (iCustomProperties == null)
                    {
                        iCustomProperties = new CustomPropertyDefinitions();
                    }
                }
                else
                {
                    retErr = storage.ReadDataset(ref iDataSet);
                }
                if (iDataSet != null)
                {
                    // force the locale on the dataset so sorting works correctly
                    iDataSet.Locale = new CultureInfo("en-US");
                }

                if (retErr != ErrorEnums.eOk)
                {
                    ErrorMessage = retErr.ToString() + ": " + storage.ErrorMessage;
                }
            }

            // The flag is set whenever storage produced a dataset, even if it also reported an
            // error.
            if (iDataSet != null)
            {
                iHasDataSet = true;
            }

            return retErr;
        }

        private ErrorEnums iLoadCustomProperties()
        {
            // Usually returns here, because LoadDataSet already filled the definitions in its
            // combined read.
            if (iCustomProperties != null)
            {
                return ErrorEnums.eOk;
            }

            ErrorEnums retErr = ErrorEnums.eOk;
            using (ToolboxStorage storage = new ToolboxStorage(Filename))
            {
                storage.setDocManager(iDocManagerApp);
                storage.setInitToolboxLibFlag(iInitToolboxLibrary);
                retErr = storage.ReadCustomProperties(ref iCustomProperties);
                if (retErr != ErrorEnums.eOk)
                {
                    ErrorMessage = retErr.ToString() + ": " + storage.ErrorMessage;
                }
            }
            if (iCustomProperties == null)
            {
                iCustomProperties = new CustomPropertyDefinitions();
            }
            return retErr;
        }
        //
        //  return  true  if there  is duplicate part names
        //
        public bool  checkPartNunmbers(SolveErrors error )
        {
            // Makes two passes over the solve table's Part Number column. When duplicates are
            // allowed, a repeat is reported only if its row's grid values differ from the first
            // row with that number in something other than display parameters. When they are not
            // allowed, every repeat of a non-empty number is reported. Row locations are 1-based,
            // so a repeat in the third row is reported as 3. The result also counts errors that
            // error held before the call.
            HashSet<string>  uniqueSet       = new HashSet<string>();
            Dictionary<string, string> myDictionary = new Dictionary<string, string>();
            ToolboxSettings tbset = new ToolboxSettings();
            if ( tbset.AllowDuplicatePartNumbers)
            {
                   for(int i=0; i <  iSolver.SolveTableCount;i++)
                   {
                       // Empty cells are recognised by the DBNull type name and skipped before the
                       // string cast.
                       if (!iSolver.SolveTable.Rows[i]["Part Number"].GetType().Name.Equals("DBNull"))
                       {
                               string strval =((string) iSolver.SolveTable.Rows[i]["Part Number"]);
                               if ( !string.IsNullOrEmpty(strval))
                               {

                                   if (uniqueSet.Contains(strval))
                                   {
                                       string strRow = iSolver.SolveTable.Rows[i][iSolver.GetColumn(ColumnType.colGridValues)].ToString();
                                       string duplicateStrRow = "";
                                        myDictionary.TryGetValue(strval, out duplicateStrRow);
                                       // IscurrentvalueEqual decides whether the two rows differ
                                       // in a way that makes the shared number a real conflict.
                                       if (!IscurrentvalueEqual(duplicateStrRow, strRow))
                                       {
                                           string partLocation = (i + 1).ToString();
                                           error.AddError(strval, DataErrorType_e.eDuplicatePartName, partLocation);
                                       }
                                   }
                                   else
                                   { 

                                       string strRow = iSolver.SolveTable.Rows[i][iSolver.GetColumn(ColumnType.colGridValues)].ToString();


                                       if (!string.IsNullOrEmpty(strval) && !string.IsNullOrWhiteSpace(strval))
                                       {
                                           uniqueSet.Add(strval);
                                           myDictionary.Add(strval, strRow);
                                       }
                               
                                   }

                               }
                        }
                    }
            }





            // This pass acts only when duplicates are not allowed, and in that case the first pass
            // left uniqueSet empty.
            if (iSolver.SolveTableCount > 0)
            {
                for (int i = 0; i < iSolver.SolveTableCount; i++)
                {
                    if (!iSolver.SolveTable.Rows[i]["Part Number"].GetType().Name.Equals("DBNull"))
                    {
                        string strval = ((string)iSolver.SolveTable.Rows[i]["Part Number"]);

                        if (!tbset.AllowDuplicatePartNumbers)
                        {
                  
                            if (!string.IsNullOrEmpty(strval))
                            {
                                if (uniqueSet.Contains(strval))
                                {
                                    string partLocation = (i + 1).ToString();
                                    error.AddError(strval, DataErrorType_e.eDuplicatePartName, partLocation);
                                }
                                else
                                {
                                    uniqueSet.Add(strval);
                                }
                            }
                        }

                    }
                }
            }


            if (error.DataError.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the 1-based row, as text, of the first exact match in the configuration name
        /// column (found as in GetConfigInfo), or an empty string when there is none. Requires
        /// iSolver to exist.
        /// </summary>
        public string getFirstConfigNameRow(string InName)
        {
            string  retVal = "";

            DataTable dt    = iSolver.getSolveTable();

            string columnName="ConfigurationName";
            foreach (RuleDefBase rdef in iSolver.RulesList)
            {
                if (rdef.RuleId == 999)
                {
                    columnName = rdef.ColumnName;
                }
            }
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                string name  =(string)dt.Rows[i][columnName];
                if (!string.IsNullOrEmpty(name))
                { 
                    if ( name.Equals(InName))
                    {
                        retVal = (i+1).ToString();
                        break;
                     }
                }
            }
            return retVal;
        }


        public string getFirstPartNameRow(string InName)
        {
            // Same search on the Part Number column, skipping empty cells.
            string retVal = "";

            DataTable dt = iSolver.getSolveTable();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
               if (!dt.Rows[i]["Part Number"].GetType().Name.Equals("DBNull"))
               {
                   string strval = ((string)iSolver.SolveTable.Rows[i]["Part Number"]);
                    if (!string.IsNullOrEmpty(strval))
                    {
                        if (strval.Equals(InName))
                        {
                            retVal = (i + 1).ToString();
                            break;
                        }
                    }
               }
            }
            return retVal;
        }

        /// <summary>
        /// Compares two grid value strings item by item. Items are skipped when the rule at the
        /// same position in the rule list is a custom property, when the values are equal, when the
        /// rule id is 998 or 999, when the rule is a custom property, or when it is a hidden
        /// RuleDef. Any other difference is allowed only for display parameters. Rows that differ
        /// only in Thread Display count as equal, while a difference in Length makes them unequal.
        /// </summary>
        public bool IscurrentvalueEqual(string sGridValue1, string sGridValue2)
        {
            bool retVal = true;
            GridValues  griValue1 = new GridValues(sGridValue1);
            GridValues  griValue2 = new GridValues(sGridValue2);
            int row = 0;
            foreach (KeyValuePair<string, string> kvp in griValue1)
            {
                try
                {
                    if (iSolver.RulesList != null)
                    {
                        if (iSolver.RulesList.Item(row) is RuleDefCustomProperty)
                        {
                            row++;
                            continue;
                        }
                    }
                    // Grid value keys are rule ids in text form, converted to integers here.
                    RuleDefBase rdef = iSolver.GetRuleDef(Convert.ToInt32(kvp.Key));

                    if (griValue2.ItemValue(kvp.Key) == kvp.Value)
                    {
                        row++;
                        continue;
                    }
                    if (rdef.RuleId == 998 || rdef.RuleId == 999)
                    {
                        row++;
                        continue;
                    }

                    if (rdef is RuleDefCustomProperty)
                    {
                        row++;
                        continue;
                    }
                    if (rdef is RuleDef && (rdef as RuleDef).DisplayType == RuleDisplayTypeEnum.Hidden)
                    {
                        row++;
                        continue;
                    }


                    if (!iIsDisplayParameter(rdef.Name, PartNumberID))
                    {
                        return false;
                    }
                    row++;
                }
                catch (Exception)
                 {
                     // Any error, such as a non-numeric key or a rule lookup failing, counts that
                     // item as equal and moves on.
                     row++;
                 }
            }

           
            return retVal;
        }


        private bool  iIsDisplayParameter(string sParameterName, string sPartNumberID)
        {
            // Names are upper-cased invariantly, so Thread Display and THREAD DISPLAY both match.
            // The first group always counts; each later name counts only for the part number IDs
            // listed in its case.
            switch (sParameterName.ToUpperInvariant())
            {
                case "THREAD DISPLAY":
                case "SHOW TEETH":
                case "SHOW BALLS":
                case "DISPLAY":
                case "COMMENT":
                case "SHOW GROOVES":
                case "SHOW ROLLERS":
                case "CAGE":
                case "DESIGNATION":
                    return true;
                case "RING USAGE":
                    if ( String.Compare(sPartNumberID, "RETEXT_GRIPRING_5555_WTI_RR_PN")  == 0)
                    {
                        return  true;
                    }
                    break;
                case "HEAD BEND LOCATION":
                    if ( String.Compare(sPartNumberID, "TW93_DIN_WASHERS_PN")  == 0)
                    {
                        return  true;
                    }
                    break;

                case "LONG TAB BEND":
                    if ( String.Compare(sPartNumberID, "TW93_DIN_WASHERS_PN") == 0)
                    {
                        return  true;
                    }
                    break;
                case "KNURL DISPLAY":
                    if ( (String.Compare(sPartNumberID, "KTHBCREW464_DIN_BS_PN")  == 0) || ( String.Compare(sPartNumberID, "KTTHBCREW653_DIN_BS_PN") == 0))
                    {
                        return  true;
                    }
                    break;

                case "MATERIAL":
                     if ( (String.Compare(sPartNumberID, "SPRING8752_ISO_PINS_PN") == 0) ||  ( String.Compare(sPartNumberID, "SPRING13337_ISO_PINS_PN") == 0))
                     {
                         return true;
                     }
                     break;

                 case "SPECIFICATION":
                     if ((String.Compare(sPartNumberID, "SPRING8752_ISO_PINS_PN") == 0) || (String.Compare(sPartNumberID, "SPRING13337_ISO_PINS_PN") == 0))
                     {
                         return true;
                     }
                     break;


                default:
                 break;
             }



            return false;
        }
        public void SaveCurrentPartNumbers()
        {
            //trigger save of the custom PartNumbers
            if (iPartNumbers != null && iSolver != null)
            {
               // Copies solver results into PartNumbers only when both exist, then clears its
               // dirty flag. Save calls this before writing the dataset.
               iPartNumbers.SaveFromSolveTable(iSolver);
               iPartNumbers.Dirty = false;
            }
        }

        public  void  SaveCustomConfigNames()
        {
            //trigger save of the custom  config names
            if ((CustomConfigNames != null) && (iSolver != null) )
            {
                // Reading CustomConfigNames may create it and load the dataset. The names are
                // saved only when the option is on, the names are dirty, and the dataset flag is
                // set.
                if ((AllowCustomConfigName == true) && CustomConfigNames.Dirty && ((Dirty & ToolboxDirtyFlags.DataSet) == ToolboxDirtyFlags.DataSet))
                {
                    CustomConfigNames.SaveFromSolveTable(iSolver);
                }
            }    
        }
        public void SaveCustomDesignations()
        {
            //trigger save of the custom  designations
            if ((CustomDesignations != null) && (iSolver != null))
            {
                // Same conditions as SaveCustomConfigNames, applied to custom designations.
                if ((AllowCustomDesignation == true) && CustomDesignations.Dirty && ((Dirty & ToolboxDirtyFlags.DataSet) == ToolboxDirtyFlags.DataSet))
                {
                    CustomDesignations.SaveFromSolveTable(iSolver);
                }
            }
        }
        public bool SupportsCustomProperties
        {
              get { return true;  }
        }
    
      public bool HasError
        {
            get { return false; }
        }
        public ErrorEnums Save()
        {
            // Saves without a progress reporter.
            return Save(null);
        }
        //
        // this method determines if file neeeds to be checked out so that it can be
        // modfied or is the modification not made to the file at all
        // 
        public bool NeedsWritableFile()
        {
            // data set needs to be written
            if ( (Dirty & ToolboxDirtyFlags.DataSet) == ToolboxDirtyFlags.DataSet ||
                (Dirty & ToolboxDirtyFlags.PartNumbers) == ToolboxDirtyFlags.PartNumbers ||
                 (Dirty & ToolboxDirtyFlags.CustomProperties) == ToolboxDirtyFlags.CustomProperties ||
                (Dirty & ToolboxDirtyFlags.Title) == ToolboxDirtyFlags.Title ||
                (Dirty & ToolboxDirtyFlags.Enabled) == ToolboxDirtyFlags.Enabled ||
                (Dirty & ToolboxDirtyFlags.EnabledDesc) == ToolboxDirtyFlags.EnabledDesc ||
                (Dirty & ToolboxDirtyFlags.EnabledPartNum) == ToolboxDirtyFlags.EnabledPartNum ||
                (Dirty & ToolboxDirtyFlags.EnabledComment) == ToolboxDirtyFlags.EnabledComment ||
                (Dirty & ToolboxDirtyFlags.PartNumberID) == ToolboxDirtyFlags.PartNumberID ||
                (Dirty & ToolboxDirtyFlags.Color) == ToolboxDirtyFlags.Color ||
                (Dirty & ToolboxDirtyFlags.ApplySpecialLength) == ToolboxDirtyFlags.ApplySpecialLength
                )
            {
                // Copies, moves, renames, DataMode and IsToolboxPart on their own do not need the
                // file opened for writing.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes all pending changes in a fixed order: expression rows, PDM add, file copy or move
        /// and rename (which repoints Filename), in-memory saves of part numbers, configuration
        /// names and designations, and then, when NeedsWritableFile is true, check-out, properties,
        /// dataset, custom properties, IsToolboxPart, component source and check-in. A copy or move
        /// failure returns at once with the flags left set. m_AllowToUpdateStandardProp is cleared
        /// at the end.
        /// </summary>
        public override ErrorEnums Save(BackgroundWorker workerThread)
        {
            ErrorEnums retErr = ErrorEnums.eOk;
            if (Dirty != ToolboxDirtyFlags.None)
            {
                if (workerThread != null)
                {
                    // Progress is reported only once, at 0.
                    workerThread.ReportProgress(0);
                }

                // Expression updates rewrite rows in the dataset's Config table and reset the
                // solver before any write happens.
                if (m_AllowToUpdateStandardProp == true)
                {
                    if ((Dirty & ToolboxDirtyFlags.DescExpression) == ToolboxDirtyFlags.DescExpression)
                    {
                        UpdateToolboxFile(workerThread, StandardPropertyType.DESC);
                    }

                    if ((Dirty & ToolboxDirtyFlags.PartNumExpression) == ToolboxDirtyFlags.PartNumExpression)
                    {
                        UpdateToolboxFile(workerThread, StandardPropertyType.PARTNUM);
                    }

                    if ((Dirty & ToolboxDirtyFlags.CommentExpression) == ToolboxDirtyFlags.CommentExpression)
                    {
                        UpdateToolboxFile(workerThread, StandardPropertyType.COMMENT);
                    }
                }
               
                

                if ((Dirty & ToolboxDirtyFlags.FileAdded) == ToolboxDirtyFlags.FileAdded &&
                    ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                {
                    ToolboxLibrary.PDMUtils.AddAFile(Filename);
                }

                //
                // reset our Filename in the case it was changed
                //
                if ((Dirty & ToolboxDirtyFlags.FileCopied) == ToolboxDirtyFlags.FileCopied)
                {
                    try
                    {
                        // The destination is the parent's FullPath plus the pending name. The
                        // driver is notified before and after when attached. With PDMUtils the
                        // copy is checked in; otherwise File.Copy, which throws when the
                        // destination exists, ends in eFailedToCopyFile. iSetFilename then points
                        // this object at the copy.
                        getdriver();
                        string newpathfilename = (Parent as ToolboxDirectory).FullPath + iNewFilename;
                        if (m_pdmDriver.Attached)
                        {
                            m_pdmDriver.BeforeCopyDocumentNotify(Filename, newpathfilename, false);
                        }
                        if (ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                        {
                            ToolboxLibrary.PDMUtils.MakeCopyOfFile(Filename, newpathfilename);
                            ToolboxLibrary.PDMUtils.CheckInFile(newpathfilename, true, (long)0, false, null, ref retErr);
                        }
                        else
                        {

                          File.Copy(Filename, newpathfilename);
                        }
                        if (m_pdmDriver.Attached)
                        {
                            m_pdmDriver.AfterCopyDocumentNotify(Filename, newpathfilename,false);
                        }
                        iSetFilename(newpathfilename);

                    }
                    catch (System.Exception)
                    {
                      return  ErrorEnums.eFailedToCopyFile;
                    }
                }
                else if ((Dirty & ToolboxDirtyFlags.FileMoved) == ToolboxDirtyFlags.FileMoved ||
                          (Dirty & ToolboxDirtyFlags.FileRenamed) == ToolboxDirtyFlags.FileRenamed)
                {
                    try
                    {
                        getdriver();
                        string newpathfilename = (Parent as ToolboxDirectory).FullPath + iNewFilename;
                        // Compared ignoring case, so a rename that only changes letter case does
                        // nothing on disk.
                        if (String.Compare(newpathfilename, Filename, true) != 0)
                        {
                            if (m_pdmDriver.Attached)
                            {
                                m_pdmDriver.BeforeCopyDocumentNotify(Filename, newpathfilename, true);
                            }
                             
                            if (ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                            {
                                // With PDMUtils, a move is preferred over a rename when both flags
                                // are set.
                                if ((Dirty & ToolboxDirtyFlags.FileMoved) == ToolboxDirtyFlags.FileMoved)
                                {
                                    ToolboxLibrary.PDMUtils.MoveFile(Filename, newpathfilename);
                                }
                                else if ((Dirty & ToolboxDirtyFlags.FileRenamed) == ToolboxDirtyFlags.FileRenamed)
                                {
                                    ToolboxLibrary.PDMUtils.RenameFile(Filename, newpathfilename);
                                }
                                ToolboxLibrary.PDMUtils.CheckInFile(newpathfilename, true, (long)0, false, null, ref retErr);
                            }
                            else
                            {
                                File.Move(Filename, newpathfilename);
                            }
                            iSetFilename(newpathfilename);
                            if (m_pdmDriver.Attached)
                            {
                                m_pdmDriver.AfterCopyDocumentNotify(Filename, newpathfilename, true);
                            }
                        }
                  }
                  catch (System.Exception)
                  {
                      return ErrorEnums.eFailedToRenameFile;
                  }
                }
                
              
                //
                // Lets save our data to the toolbox file
                // 


                SaveCurrentPartNumbers();
                // These fill the in-memory dataset from solver results so the dataset write below
                // includes them.
                SaveCustomConfigNames();
                SaveCustomDesignations();
                
                
                // After a copy or move, Filename names the new location; if that file is missing,
                // Save stops before any write.
                if (!File.Exists(Filename))
                {
                    return ErrorEnums.eFailedToFindFile;
                }

                // No need to open file, if data has not been modified.
                if (NeedsWritableFile())
                {

                    // The check-out result is stored in retErr, and writing continues either way.
                    if (ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                    {
                        List<string> lisFiles = new List<string>();
                        lisFiles.Add(Filename);
                        ToolboxLibrary.PDMUtils.CheckOutFileList(ref lisFiles, ref retErr);
                    }
                    // Any ErrorState other than eOk from MakeFileWritable stops the save before
                    // storage is opened.
                    using (MakeFileWritable mfw = new MakeFileWritable(Filename))
                    {
                        if (mfw.ErrorState != ErrorEnums.eOk)
                        {
                            retErr = mfw.ErrorState;
                            return retErr;
                        }

                        using (ToolboxStorage storage = new ToolboxStorage(Filename))
                        {
                            storage.setDocManager(iDocManagerApp);
                            // A property failure records eFailedToSaveProperties but does not stop
                            // the dataset write.
                            if (!iSaveProperties())
                            {
                               retErr = ErrorEnums.eFailedToSaveProperties;
                            }


                            // The same flags as NeedsWritableFile, without CustomProperties, which
                            // is written separately below.
                            if ((Dirty & ToolboxDirtyFlags.DataSet) == ToolboxDirtyFlags.DataSet ||
                                 (Dirty & ToolboxDirtyFlags.PartNumbers) == ToolboxDirtyFlags.PartNumbers ||
                                 (Dirty & ToolboxDirtyFlags.Title) == ToolboxDirtyFlags.Title ||
                                 (Dirty & ToolboxDirtyFlags.Enabled) == ToolboxDirtyFlags.Enabled ||
                                 (Dirty & ToolboxDirtyFlags.EnabledDesc) == ToolboxDirtyFlags.EnabledDesc ||
                                 (Dirty & ToolboxDirtyFlags.EnabledPartNum) == ToolboxDirtyFlags.EnabledPartNum ||
                                 (Dirty & ToolboxDirtyFlags.EnabledComment) == ToolboxDirtyFlags.EnabledComment ||
                                 (Dirty & ToolboxDirtyFlags.PartNumberID) == ToolboxDirtyFlags.PartNumberID ||
                                 (Dirty & ToolboxDirtyFlags.Color) == ToolboxDirtyFlags.Color ||
                                 (Dirty & ToolboxDirtyFlags.ApplySpecialLength) == ToolboxDirtyFlags.ApplySpecialLength
                                )
                            {
                                // A failed write replaces an earlier failure from iSaveProperties;
                                // a successful one keeps it.
                                ErrorEnums eeWrite = storage.WriteDataset(ref iDataSet);
                                if (eeWrite != ErrorEnums.eOk) { retErr = eeWrite; }
                            }

                            if ((Dirty & ToolboxDirtyFlags.CustomProperties) == ToolboxDirtyFlags.CustomProperties)
                            {
                                ErrorEnums eeWrite = storage.WriteCustomProperties(ref iCustomProperties);
                                if (eeWrite != ErrorEnums.eOk) { retErr = eeWrite; }
                            }
                          
                            if (retErr != ErrorEnums.eOk)
                            {
                                ErrorMessage = storage.ErrorMessage;
                            }
                        }
                        //
                        // Set the IsToolboxPart flag in the file
                        //
                        if ((Dirty & ToolboxDirtyFlags.IsToolboxPart) == ToolboxDirtyFlags.IsToolboxPart)
                        {
                            // Stamped through a separate document manager open of the file, after
                            // the storage has been disposed.
                            ErrorEnums eeWrite = iSetIsToolboxFileProperty(true, Filename);
                            if (eeWrite != ErrorEnums.eOk) { retErr = eeWrite; }
                        }



                        // Only the two user-part modes are written here, and only together with
                        // the DataSet flag.
                        if ((Dirty & ToolboxDirtyFlags.DataSet) == ToolboxDirtyFlags.DataSet  &&  (!string.IsNullOrEmpty(iDataMode)))
                        {
                            if (iDataMode.Equals("UserAddedWithoutData"))
                            {
                                setTBoxIsComponentSource("UserAddedWithoutData", Filename);
                            }
                            else if (iDataMode.Equals("UserAddedWithData"))
                            {
                                setTBoxIsComponentSource("UserAddedWithData", Filename);
                            }
                        }

                        if (ToolboxLibrary.PDMUtils != null && ToolboxLibrary.PDMUtils.IsValid())
                        {
                            // mfw is disposed before CheckInFile, and the method returns the
                            // check-in result directly, without reaching the Dirty reset below.
                            mfw.Dispose();
                            ToolboxLibrary.PDMUtils.CheckInFile(Filename, true, (long)0, false, null, ref retErr);
                            return retErr;
                        }
                    }

                }

                // Dirty is cleared only when every step reported eOk, so a failed save can be
                // retried with the same flags.
                if (retErr == ErrorEnums.eOk)
                {
                    Dirty = ToolboxDirtyFlags.None;
                }
            }
            
            // Permission to update standard property expressions lasts for a single Save.
            m_AllowToUpdateStandardProp = false;
            return retErr;
        }

        public override bool IsLocked(ref string lockedFiles, bool bOnlyCheckDirty)
        {
            try
            {
                // With bOnlyCheckDirty, clean files report unlocked without touching the disk.
                if (bOnlyCheckDirty)
                {
                    if (Dirty == ToolboxDirtyFlags.None)
                    {
                        return false;
                    }
                }
                // A missing file or directory counts as unlocked. Any other failure appends
                // ShortFilename to a comma-separated list and reports locked, so a.sldprt followed
                // by b.sldprt gives a.sldprt, b.sldprt.
                using (Stream file = new FileStream(Filename,FileMode.Open,FileAccess.Read,FileShare.None ))
                {
                    // The exclusive open is the probe: a byte-range lock on this read-only handle
                    // adds nothing, and Mono refuses one, which reported every file as locked.
                }
                
            }
            catch (System.IO.FileNotFoundException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (Exception)
            {
                if (!string.IsNullOrEmpty(lockedFiles))
                {
                    lockedFiles = lockedFiles + ", ";
                }
                lockedFiles = lockedFiles + ShortFilename;
                return true;
            }
            return false;
        }
        #endregion

        #region properties
        public bool IsValid
        {
            // False after any load or required-property failure. This class never sets it back to
            // true.
            get { return iValid; }
        }
        /// <summary>
        /// reference to the item dataset for this instance.
        /// </summary>
        public DataSet ItemDataSet
        {
            get
            {
                // Throws DataSetLoadException when the dataset cannot be loaded. The setter,
                // unlike the internal DataSet property, does not mark the file dirty.
                ErrorEnums retErr = LoadDataSet();
                if (retErr != ErrorEnums.eOk)
                {
                    throw new DataSetLoadException(retErr);
                }
                return iDataSet;
            }
            set  { iDataSet = value; }
        }

        /// <summary>
        /// HasSpecialLengthUIList
        /// </summary>
        public bool HasSpecialLengthUIList
        {
            // Set by iInitializeSolver from the rule list; when true, both custom name options
            // stay hidden.
            get { return iHasSpecialLengthUIList; }
            set { iHasSpecialLengthUIList = value; }
        }

        public bool ShowEditToolBoxDataButton
        {
            get { return iShowEditToolBoxDataButton;  }
            set { iShowEditToolBoxDataButton = value; }
        }

        public bool AllowGostStandardEdit
        {
            get
            {
                // Reads the integer Enable Edit Data setting under General on every call. Any
                // listed standard gives false whatever the setting says; other standards give true
                // only when the value equals 175. The value starts at 0, so if GetIntValue leaves
                // it unchanged the result is false.
                TbReg toolboxreg = new TbReg("General");
                int value = 0;
                toolboxreg.GetIntValue("Enable Edit Data", ref value);
                if ((StandardName.Equals("ansi Inch", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("ANSI Metric", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("as", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("bsi", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("cisc", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("din", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("gb", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("is", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("iso", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("jis", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("ks", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("mil", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("pem inch", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("pem metric", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("skf", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("torrington inch", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("torrington metric", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("truarc", StringComparison.CurrentCultureIgnoreCase)) ||
                  (StandardName.Equals("unistrut", StringComparison.CurrentCultureIgnoreCase)) 
                  )
                {
                    return false;
                }
                else 
                {
                    if (value == 175)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        public override string  ToString()
        {
            // Uses iTitle directly without loading metadata, giving for example Hex Bolt
            // (hex_bolt.sldprt), or just the file name while the title is empty.
            if (string.IsNullOrEmpty(iTitle))
            {
                return iFilename;
            }
            return iTitle + " (" + iFilename + ")";
        }

        /// <summary>
        /// Adds items in this order: fastener properties, then table and graphic items per rule
        /// (only when the solver is valid), then the color item, then three standard-property items
        /// under a flag.
        /// </summary>
        public override void InitConfigurableItems()
        {
            ConfigurableItems.Add(new CfgItemFastenerProperties(this));
            if (iInitializeSolver())
            {
                string prevTable = "";
                bool bhaslengthTable        = false;
                CfgItemDataTable    lengthCfgItem  = null;
                bool bfoundThreadTable      = false;

                foreach (RuleDefBase rdef in iSolver.RulesList)
                {
                    if (rdef is RuleDef)
                    {

                        RuleDef rd = rdef as RuleDef;

                        RuleConfigureType rctype = rd.ConfigureType;

                        switch (rctype)
                        {
                            case RuleConfigureType.DataGrid:
                                {
                                    // A new table item is made each time DataTableName changes
                                    // between consecutive rules, so neighbouring rules that share
                                    // a table give one item. The type is decided in order:
                                    // controller gives master, length parameter gives length, a
                                    // name ending in data_thrd gives thread, and anything else
                                    // gives other.
                                    if (rd.DataTableName != prevTable)
                                    {
                                        DataTableType_e tableType = DataTableType_e.eUndefinedTable;

                                        if (rd.Controller)
                                        {
                                            tableType = DataTableType_e.eMasterTable;
                                        }
                                        else if (rd.LengthParameter)
                                        {
                                            tableType = DataTableType_e.eLengthTable;
                                        }
                                        else if (rd.DataTableName.EndsWith("data_thrd", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            tableType = DataTableType_e.eThreadTable;
                                        }
                                        else
                                        {
                                            tableType = DataTableType_e.eOtherTable;
                                        }
                                        // we need to  pass name for table for sldprt file
                                        CfgItemDataTable cfgi = new CfgItemDataTable(rd.Name, this, rd.DataTableName, tableType, rd.OrderBy);
                                        cfgi.OnDataTableChanged += new CfgItemDataTable.DataTableItemChangeHandler(DataChangedHandler);
                                        ConfigurableItems.Add(cfgi);

                                        // The last master table seen is the one later length
                                        // tables relate to through size. A length table met before
                                        // any master gets no relation.
                                        if (tableType == DataTableType_e.eMasterTable)
                                        {
                                            lengthCfgItem = cfgi;
                                        }

                                        if (tableType == DataTableType_e.eLengthTable)
                                        {
                                                iSetupLengthRelation(cfgi, lengthCfgItem);
                                                bhaslengthTable = true;
                                        }
                                    }
                                    else
                                    {
                                        // A length rule in the same table as the previous rule
                                        // adds a length item only when the first branch has not
                                        // yet added a length table.
                                        if(rd.LengthParameter)
                                        {
                                            if (!bhaslengthTable)
                                            {
                                                DataTableType_e tableType = DataTableType_e.eLengthTable;
                                                CfgItemDataTable cfgi = new CfgItemDataTable(rd.Name, this, rd.DataTableName, tableType, rd.OrderBy);
                                                cfgi.OnDataTableChanged +=
                                                    new CfgItemDataTable.DataTableItemChangeHandler(DataChangedHandler);
                                                ConfigurableItems.Add(cfgi);
                                                iSetupLengthRelation(cfgi, lengthCfgItem);
                                            }
                                        }
                                    }

                                }
                                break;
                            case RuleConfigureType.IconList:
                                {
                                    // The icon list wraps a table item inside a graphic dataset.
                                    // Only the graphic dataset is added, but the table item's
                                    // change event is still routed to DataChangedHandler.
                                    CfgItemDataTable cfgi = new CfgItemDataTable(rd.Name, this, rd.DataTableName,
                                        DataTableType_e.eOtherTable, rd.OrderBy);
                                    cfgi.OnDataTableChanged +=
                                        new CfgItemDataTable.DataTableItemChangeHandler(DataChangedHandler);
                                    CfgItemGraphicDataset graphicDataset = new CfgItemGraphicDataset(this, rd, false, cfgi);
                                    ConfigurableItems.Add(graphicDataset);
                                }
                                break;

                        }
                        // One extra Thread Data item is added, for the first table whose name ends
                        // in data_thrd or DATA_THREAD in any case.
                        if (rd.DataTableName.EndsWith("data_thrd", StringComparison.CurrentCultureIgnoreCase) ||
                                rd.DataTableName.EndsWith("DATA_THREAD", StringComparison.CurrentCultureIgnoreCase))
                       {
                           if (!bfoundThreadTable)
                           {

                               DataTableType_e tableType = DataTableType_e.eThreadTable;

                               CfgItemDataTable  cfgiTmp =  new CfgItemDataTable( (string.IsNullOrEmpty(rd.Name)) ? "Thread Data" :"Thread Data", this, rd.DataTableName, tableType, rd.OrderBy);
                               cfgiTmp.OnDataTableChanged += new CfgItemDataTable.DataTableItemChangeHandler(DataChangedHandler);
                               ConfigurableItems.Add(cfgiTmp);
                               bfoundThreadTable = true;  

                           }
                           
                       }
                       // Keyway tables share the bfoundThreadTable flag, so at most one of Thread
                       // Data and Keyway Data is added, whichever comes first.
                       if (rd.DataTableName.EndsWith("KEYWAY_SQR_RECT", StringComparison.CurrentCultureIgnoreCase))
                       { 
                          if (!bfoundThreadTable)
                          {
                              DataTableType_e tableType = DataTableType_e.eOtherTable;
                              CfgItemDataTable cfgiTmp = new CfgItemDataTable((string.IsNullOrEmpty(rd.Name)) ? "Keyway Data" : "Keyway Data", this, rd.DataTableName, tableType, rd.OrderBy);
                              cfgiTmp.OnDataTableChanged += new CfgItemDataTable.DataTableItemChangeHandler(DataChangedHandler);
                              ConfigurableItems.Add(cfgiTmp);
                              bfoundThreadTable = true;
                          }
                       }
                        prevTable = rd.DataTableName;
                    }

                }
            }

            // A color change is routed to ColorChangeHandler, which raises the Color flag.
            CfgItemColor color_ = new CfgItemColor(this);
            color_.ColorChanged += new CfgItemColor.ColorChangedHandler(ColorChangeHandler);
            ConfigurableItems.Add(color_);

            if (m_PRJ17317)
            {
                ConfigurableItems.Add(new CfgItemPartNumber(this));
                ConfigurableItems.Add(new CfgItemDescription(this));
                ConfigurableItems.Add(new CfgItemComment(this));
            }
        }


        private void iSetupLengthRelation(CfgItemDataTable cfgItemLength, CfgItemDataTable cfgItemMaster)
        {
            // Links the length table to the master table by a relation on the size column.
            if (cfgItemMaster == null)
            {
                return;
            }
            cfgItemLength.DataViewRelation = 
                   new ConfigureDataSetRelation(cfgItemMaster.DataTable.TableName, "size");
        }

        private void ColorChangeHandler( )
        {
            Dirty = ToolboxDirtyFlags.Color;
        }

        private void DataChangedHandler( )
        {
            // Notifies subscribers first, passing iRegenRules, then marks the dataset dirty. Table
            // item edits and custom property operations both arrive here.
            if (OnToolboxFileDataChanged != null)
            {
                OnToolboxFileDataChanged(iRegenRules);
            }
            Dirty = ToolboxDirtyFlags.DataSet;
        }
        
        public override bool HasConfigurableItems()
        {
            return true;
        }

        /// <summary>
        /// The part number ID is it a user part ID
        /// </summary>
        public string PartNumberID
        {
            // Returns the raw field without loading metadata; GetPartNumberID loads first. A
            // change raises the PartNumberID flag.
            get { return iPartNumberID; }
            set
            {
                if (iPartNumberID != value)
                {
                    iPartNumberID = value;
                    Dirty = ToolboxDirtyFlags.PartNumberID;
                }
            }
        }

        internal DataSet DataSet
        {
            get
            {
                return iDataSet;
            }
            set
            {
                // Setting this marks the dataset dirty, unlike ItemDataSet's setter, which is why
                // Clone and CreateUserFile end up with their dataset written.
                iDataSet = value;
                Dirty = ToolboxDirtyFlags.DataSet;
            }
        }

        public bool HasRules
        {
            get
            {
                // introduce this  special casesw for user parts
                if (iIsUserPart)
                {
                    // User parts count as having rules only with data mode UserAddedWithData and a
                    // dataset in memory. Other files need only a loaded dataset. The dataset is
                    // never loaded from here.
                    if ( (string.IsNullOrEmpty(iDataMode))  || (!iDataMode.Equals("UserAddedWithData")) )
                    {
                        return  false;
                    }
                    if (iDataSet == null)
                    {
                        return  false;
                    }
                    return true;
                }
                return iDataSet != null;
            }
        }

        public bool IsObsolete
        {
            get { return iObsolete; }
        }

        public  bool getIsDescExprCntrled(out bool isExprCntrled)
        { 
            // Reads TBOX_HasDescExpression straight from the properties table. Only the text Yes
            // gives true, and a missing row gives false. The method always returns true.
            LoadDataSet();
            DataTable dt = iDataSet.Tables["properties"];
            string strSelect = "name ='TBOX_HasDescExpression'";
            DataRow[] resultRows = dt.Select(strSelect);
            if(resultRows.Length != 0)
            {
                if (resultRows[0]["value"].ToString().Equals("Yes"))
                {
                    isExprCntrled = true;
                }
                else
                {
                    isExprCntrled = false;           
                }
            }
            else
            {
                isExprCntrled = false;
            }
            
            return true;
        }

        public bool getIsPartNumExprCntrled(out bool isExprCntrled)
        {
            // Same lookup and rules for TBOX_HasPartNumExpression.
            LoadDataSet();
            DataTable dt = iDataSet.Tables["properties"];

            string strSelect = "name ='TBOX_HasPartNumExpression'";
            DataRow[] resultRows = dt.Select(strSelect);

            if(resultRows.Length != 0)
            {
                if (resultRows[0]["value"].ToString().Equals("Yes"))
                {
                    isExprCntrled = true;
                }
                else
                {
                    isExprCntrled = false;  
                }
            }
            else
            {            
                isExprCntrled = false;
            }

            return true;
        }

        public bool getIsCommentExprCntrled(out bool isExprCntrled)
        {
            // Same lookup and rules for TBOX_HasCommentExpression.
            LoadDataSet();
            DataTable dt = iDataSet.Tables["properties"];

            string strSelect = "name ='TBOX_HasCommentExpression'";
            DataRow[] resultRows = dt.Select(strSelect);

            if(resultRows.Length != 0)
            {
                if (resultRows[0]["value"].ToString().Equals("Yes"))
                {
                    isExprCntrled = true;
                }
                else
                {
                    isExprCntrled = false;  
                }
            }
            else
            {
                isExprCntrled = false;
            }

            return true;
        }


        public void UpdateToolboxFile(BackgroundWorker workerthread , StandardPropertyType _StdPropType)
        {
            // Save calls this once for each dirty expression kind. Evaluate has to run before the
            // value list is copied, because it fills m_strValueList. The solver is reset at both
            // ends, so evaluation solves the current data and later reads see the rewritten config
            // rows.
            ResetSolver();
           
            getStandardPropertyInstance(_StdPropType).UpdateDirExpr();
            getStandardPropertyInstance(_StdPropType).CfgUserExprSample = Evaluate(getStandardPropertyInstance(_StdPropType).CfgUserExpression);
            getStandardPropertyInstance(_StdPropType).DisableUpdateDirExpr();
            resetExpression();
 
            if((getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled) == true)
            {
                getStandardPropertyInstance(_StdPropType).CfgUserValueList = m_strValueList;       
                addorUpdateStandardPropertyRowToConfigTable(workerthread , _StdPropType);
            }
            ResetSolver();
        }

        public void UpdateToolboxFile(String  temp ,BackgroundWorker workerthread, StandardPropertyType _StdPropType)
        {
            // This overload takes the expression from temp, and neither resets the solver nor
            // toggles the directory expression update.
            getStandardPropertyInstance(_StdPropType).CfgUserExpression = temp;                              
            getStandardPropertyInstance(_StdPropType).CfgUserExprSample = Evaluate(
              getStandardPropertyInstance(_StdPropType).CfgUserExpression);
            resetExpression();
            if((getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled) == true)
            {
                getStandardPropertyInstance(_StdPropType).CfgUserValueList = m_strValueList;       
                addorUpdateStandardPropertyRowToConfigTable(workerthread , _StdPropType);
            }
        }

        public void addorUpdateStandardPropertyRowToConfigTable(BackgroundWorker workerthread , StandardPropertyType _StdPropType)
        {
            // Grid item pairs are 213/214 for description, 215/216 for part number and 217/218 for
            // comment. The first item of a pair takes the value list in braces, so <Grid210>
            // becomes {<Grid210>}; the second takes the user expression in braces. An empty value
            // sets the cell to null. Nothing happens unless the tri-state is exactly true, and
            // rows missing from Config are skipped.
            if((getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled) == true)
            {
                LoadDataSet();
                DataTable dt = iDataSet.Tables["Config"];

                DataRow[] resultRows;

                if (_StdPropType == StandardPropertyType.DESC)
                {
                   resultRows      = dt.Select("Grid_Item_Number=213");
                   Dirty           = ToolboxDirtyFlags.DescExpression;
                }
                else if (_StdPropType == StandardPropertyType.PARTNUM)
                {
                    resultRows = dt.Select("Grid_Item_Number=215");
                    Dirty = ToolboxDirtyFlags.PartNumExpression;

                }
                else
                {
                    resultRows = dt.Select("Grid_Item_Number=217");
                    Dirty = ToolboxDirtyFlags.CommentExpression;
                }
                if(resultRows.GetLength(0) != 0)
                {
                    if (getStandardPropertyInstance(_StdPropType).CfgUserValueList != ""  && getStandardPropertyInstance(_StdPropType).CfgUserValueList != null)
                    {
                        resultRows[0]["ValueList"] = "{"+getStandardPropertyInstance(_StdPropType).CfgUserValueList+"}";
                    }
                    else
                    {
                        resultRows[0]["ValueList"] = null;
                    }
                }

                DataRow[] resultRows1;

                if (_StdPropType == StandardPropertyType.DESC )
                { 
                  resultRows1 = dt.Select("Grid_Item_Number=214");
                }
                else if (_StdPropType == StandardPropertyType.PARTNUM)
                {
                    resultRows1 = dt.Select("Grid_Item_Number=216");
                }
                else
                {
                    resultRows1 = dt.Select("Grid_Item_Number=218");
                }

                if(resultRows1.GetLength(0) != 0)
                {
                    if(getStandardPropertyInstance(_StdPropType).CfgUserExpression != "" && getStandardPropertyInstance(_StdPropType).CfgUserExpression != null)
                    {
                        resultRows1[0]["ValueList"] = "{"+getStandardPropertyInstance(_StdPropType).CfgUserExpression+"}";
                        return;
                    }
                    resultRows1[0]["ValueList"] = null;
                }
            }
        }

        public bool getDesignationColumn()
        {
            // Builds and solves when no solver exists. Returns true when the solve table has a
            // column named exactly Designation.
            if (iSolver == null)
            {
                if (!iInitializeSolver())
                {
                    return false;
                }

                ErrorEnums code = iSolver.SolveAllConfigs(null, null);
            }

            DataTable dt = iSolver.getSolveTable();

            if(dt != null)
            {
                int ColCount = dt.Columns.Count;
                for(int i=0;i<ColCount;i++)
                {
                    if(dt.Columns[i].ColumnName == "Designation")
                    {
                        return true;
                    }
                }
            }
         return false;   
        }

        #region  parsing
        public override string Evaluate(string inputExpression)
        {
            //THIS METHOD IS USED TO FORM FINAL EXPRESSION STRING AS A HASHTABLE WHICH CAN BE ENTERED TO DATABASE
            string strArrangedString = null;
            // Splits the input on double quotes. Each piece that equals PartName, Standard,
            // Specification or Designation is replaced in the text by that column's value from the
            // first solve row, and in m_strValueList by grid tokens; every other piece is copied
            // to both. For example, "PartName" - "Standard" gives the part name, then " - ", then
            // the standard, with the value list <Grid1000> - <Grid210>. Null input returns null
            // and leaves the value list null.
            m_strValueList=null;
            char[] delimChars = "\"".ToCharArray();
            if(inputExpression != null)
            {
                string[] strSplitWords = inputExpression.Split(delimChars);
                for(int i = 0;i<strSplitWords.Length;i++)
                {
                    switch (strSplitWords[i])
                    {
                        case "PartName":
                            string strPart = GetStringFromSolveTable("Part Name");
                            strArrangedString += strPart;
                            m_strValueList += "<Grid1000>";
                            break;

                        case "Standard":
                            string strStandard = GetStringFromSolveTable("Standard");
                            strArrangedString += strStandard ;
                            m_strValueList +="<Grid210>";
                            break;

                        case "Specification":
                            string strspecification = GetStringFromSolveTable("Specification");
                            strArrangedString +=strspecification;
                            m_strValueList += "<Grid212>";
                            break;

                        case "Designation":
                            string strDesignation = GetStringFromSolveTable("Designation");
                            strArrangedString +=strDesignation;
                            m_strValueList +="<Grid1000> - <grid900>";
                            break;

                        default:
                            strArrangedString += strSplitWords[i];
                            m_strValueList += strSplitWords[i];
                            break;
                    }
                }
            }
            return strArrangedString;
        }


        public string GetStringFromSolveTable(string ColName)
        {
            // Builds and solves when no solver exists. Returns row 0's value for the named column,
            // or null when the solver cannot be built or the column is missing.
            string retVal = null;
            if (iSolver == null )
            {
                 if ( !iInitializeSolver() )
                 {
                     return null;
                 }

                ErrorEnums code = iSolver.SolveAllConfigs(null, null);
            }

            if(iSolver != null)
            {
                DataTable dt = iSolver.getSolveTable();
                if(dt != null)
                {
                    int ColCount = dt.Columns.Count;
                    for(int i = 0; i<ColCount ;i++)
                    {
                        if (dt.Columns[i].ColumnName == ColName)
                        {
                            retVal =   dt.Rows[0][ColName].ToString();
                        }
                    }
                }
            }
            return retVal;
        }


        #endregion



        public bool MetadataLoaded 
        { 
            // Clearing this makes the next iLoadMetadata reread properties from the dataset
            // already in memory, since LoadDataSet keeps iDataSet.
            get { return iMetadataLoaded; }
            set { iMetadataLoaded = value; }
        }



        public bool  AllowToUpdateStandardProp(bool allow)
        {
            // Allows expression writes in iSaveProperties and Save; Save clears the permission
            // when it finishes.
            m_AllowToUpdateStandardProp = allow;
            return  m_AllowToUpdateStandardProp;
        }

        public ErrorEnums RefreshDataSet()
        {
            // Rereads the dataset unconditionally and replaces iDataSet, unlike LoadDataSet, which
            // returns early once loaded. Custom properties are left untouched.
            ErrorEnums retErr = ErrorEnums.eOk;
            if (iDocManagerApp == null)
            {
                setDocManagerFromRooot();
            }
            using (ToolboxStorage storage = new ToolboxStorage(Filename))
            {
                storage.setDocManager(iDocManagerApp);
                retErr = storage.ReadDataset(ref iDataSet);
                if (iDataSet != null)
                {
                    // force the locale on the dataset so sorting works correctly
                    iDataSet.Locale = new CultureInfo("en-US");
                }

                if (retErr != ErrorEnums.eOk)
                {
                    ErrorMessage = retErr.ToString() + ": " + storage.ErrorMessage;
                }
            }

            if (iDataSet != null)
            {
                iHasDataSet = true;
            }

            return retErr;
        }

        public bool IsSmartFastener
        {
            get { return iIsSmartFastener; }
            set {   iIsSmartFastener = value; }
        }
        /// <summary>
        /// calls the iComponentenType
        /// </summary>
        public bool IsTopStackComponent
        {
            // Only a washer counts as a top stack component.
            get 
            {
                return (iComponentType == ToolboxComponentType.Washer); 
            }
        }
        /// <summary>
        /// calls the iComponenType
        /// </summary>
        public bool IsBottomStackComponent
        {
            // Accepts washer or nut, the same set as IsStackComponent.
            get 
            {
                return (iComponentType == ToolboxComponentType.Washer 
                    || iComponentType == ToolboxComponentType.Nut);
            }
        }
        /// <summary>
        /// calls the iComponentType
        /// </summary>
        public bool IsStackComponent
        {
            get 
            {
                return (iComponentType == ToolboxComponentType.Washer ||
                        iComponentType == ToolboxComponentType.Nut); 
            }
        }
        /// <summary>
        /// calls the iUserPart
        /// </summary>
        public bool IsUserPart
        {
            get { return iIsUserPart; }
        }

        public ToolboxComponentType ComponentType
        {
            get { return iComponentType; }
        }
        #endregion

        #region Data
        /// <summary>
        /// Either a folder with a trailing backslash or empty. Because it is not serialized, a
        /// deserialized file takes its path from its parent.
        /// </summary>
        [NonSerialized]
        private  string iFolder;

        /// <summary>
        /// Name of the file currently on disk, which Filename uses.
        /// </summary>
        private string iFilename;
        /// <summary>
        /// Pending name set through ShortFilename; Save applies it by copying, moving or renaming
        /// the file.
        /// </summary>
        private string iNewFilename;

        private bool iEnabled;
        private bool iHasSpecialLengthUIList;

        private ToolboxComponentType iComponentType;
        private bool iIsSmartFastener;
        private string iTitle;
        private string iPartNumberID;
        private bool  iIsUserPart;

        /// <summary>
        /// Not serialized; LoadDataSet reads it again on first use after deserialization.
        /// </summary>
        [NonSerialized]
        private DataSet iDataSet;

        [NonSerialized]
        private PartNumbers iPartNumbers;
        [NonSerialized]
        private CustomConfigNames iCustomConfigNames;
        [NonSerialized]
        private CustomDesignations iCustomDesignations;


        /// <summary>
        /// Serialized with the object, so after deserialization LoadDataSet reads only the dataset.
        /// </summary>
        private CustomPropertyDefinitions iCustomProperties;

        /// <summary>
        /// Guards the metadata loaders: once true, they return at once.
        /// </summary>
        private bool iMetadataLoaded;
        private ePartUnits iPartUnits;
        [NonSerialized]
        private ToolboxSolver iSolver;
        /// <summary>
        /// True only while a custom property operation runs DataChangedHandler, so subscribers can
        /// tell rule changes from table edits.
        /// </summary>
        [NonSerialized]
        private bool iRegenRules;
        private bool iApplySpecialLengthUI;
        private bool iObsolete;

        /// <summary>
        /// Scratch value list written by Evaluate and read straight after it by UpdateToolboxFile.
        /// </summary>
        string  m_strValueList = null;

        /// <summary>
        /// Set through AllowToUpdateStandardProp and cleared at the end of each Save.
        /// </summary>
        bool  m_AllowToUpdateStandardProp = false;

        /// <summary>
        /// Component source text. The values UserAddedWithoutData and UserAddedWithData select
        /// user-part behaviour in HasRules and Save.
        /// </summary>
        private string iDataMode;

        private bool  iAllowCustomConfigName;
        private bool  iAllowCustomDesignation;

        private bool  iShowAllowCustomDesignation;
        private bool  iShowAllowCustomConfigName; 

        private bool iShowEditToolBoxDataButton = true;


        private bool  iValid = true;       // valid by default

        //
        // cache this metadata no need  toolboxstorage to look oup this property all the time
        //
        private  int  iRgbColor = -1;


        /// <summary>
        /// Passed to ToolboxStorage on each read through setInitToolboxLibFlag.
        /// </summary>
        [NonSerialized]
        private bool iInitToolboxLibrary = false;
        /// <summary>
        /// Handle passed to every ToolboxStorage. It comes from setDocManager or from the root, or
        /// stays null. Methods that create their own instance release only that instance.
        /// </summary>
        [NonSerialized]
        private ISwDMApplication iDocManagerApp =null;

        #endregion
    }

}

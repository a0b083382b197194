/*
 * Keeps root-level bookkeeping for a toolbox directory tree: a document-manager handle, custom
 * property definitions still waiting to be applied, a list of lowercased SolidWorks file names,
 * and items queued for deletion. Changes to pending properties and queued deletions set the Dirty
 * flag, so a later save knows work remains. ProcessDeletedItems first clears file attributes on
 * every queued item through resetDeleteditems, then deletes each item. Deletes go through the PDM
 * utilities when they report valid and through System.IO otherwise, and directory removals are
 * bracketed by the driver's before and after delete notifications. The deletion queue is emptied
 * at the end whatever the outcome.
 */
using SolidWorks.Interop.swdocumentmgr;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System;

namespace sldtoolboxdata
{
    /// <summary>
    /// Fields marked NonSerialized, the document manager and the deletion queue, come back null
    /// after deserialization, while pending properties and the file list are serialized with the
    /// tree.
    /// </summary>
    [Serializable()]
     public class RootToolboxDirectory : ToolboxDirectory
    {
        /// <summary>
        /// Held only in memory, and set by the three-argument constructor or by setDocMangerApp.
        /// </summary>
        [NonSerialized()]
        private ISwDMApplication pGLOBALDocManagerApp = null;
        /// <summary>
        /// Stays null until the first add and is set back to null when the last definition is
        /// removed.
        /// </summary>
        private CustomPropertyDefinitions iUnappliedCustomProperties;
        /// <summary>
        /// Filled by AddSolidworksFile and compared as a multiset by ValidateFileList.
        /// </summary>
        private List<string> iSolidWorksFiles;
        /// <summary>
        /// Filled by AddDeletedToolboxItem, then consumed and reset to null by ProcessDeletedItems.
        /// </summary>
        [NonSerialized()]
        private List<ToolboxItemBase> iItemsToDelete;

        /// <summary>
        /// Stores no document manager, so getDocMangerApp returns null until setDocMangerApp is
        /// called.
        /// </summary>
        public RootToolboxDirectory(string sFolder)
            : base(sFolder, null, true)
        {
        }


        public ISwDMApplication getDocMangerApp()
        {
            return pGLOBALDocManagerApp;
        }

        public void setDocMangerApp(ISwDMApplication pdocMgr)
        {
            pGLOBALDocManagerApp = pdocMgr;
        }


        /// <summary>
        /// pdocMgr goes to the base constructor and is also kept locally, so getDocMangerApp
        /// returns it.
        /// </summary>
        public RootToolboxDirectory(string sFolder, bool InitToolboxLibrary, ISwDMApplication pdocMgr)
            : base(sFolder, null, true, InitToolboxLibrary, pdocMgr)
        {
           pGLOBALDocManagerApp = pdocMgr;
        }

        /// <summary>
        /// Returns without change if iFindProperty already finds the definition for this item
        /// context, or if the same definition is already pending (compared with ==).
        /// </summary>
        public void AddUnappliedCustomProperty(ToolboxItemBase itemContext, CustomPropertyDefinition cpDef)
        {
           
                if (iFindProperty(this, itemContext, cpDef))
                {
                    return;
                }
            
            if (iUnappliedCustomProperties == null)
            {
                iUnappliedCustomProperties = new CustomPropertyDefinitions();
            }
            // The duplicate scan runs only when Items is not null.
            if (iUnappliedCustomProperties.Items != null) 
            {
                foreach (Object obj in iUnappliedCustomProperties)
                {
                    if ((CustomPropertyDefinition)obj == cpDef)
                    {
                        return;
                    
                    }
                }
            }
            iUnappliedCustomProperties.AddCustomProperty(cpDef);
            //update the RootToolboxDirectory Dirty flag to indicate the need to
            // reapply unapplied custom properties on save.
            Dirty = ToolboxDirtyFlags.CustomProperties;
            // Lets bound views refresh the pending property list; UpdateUnappliedCustomProperty
            // raises no such notification.
            OnPropertyChanged("CustomProperties");
        }

        public void UpdateUnappliedCustomProperty(
            CustomPropertyDefinition cpDef)
        {
            // Returns early without marking Dirty when nothing is pending.
            if (iUnappliedCustomProperties == null || iUnappliedCustomProperties.Items == null)
            {
                return;
            }
            
            iUnappliedCustomProperties.UpdateCustomProperty(cpDef);
            //update the RootToolboxDirectory Dirty flag to indicate the need to
            // reapply unapplied custom properties on save.
            Dirty = ToolboxDirtyFlags.CustomProperties;
        }

        public void RemoveUnappliedCustomProperty(
            CustomPropertyDefinition cpDef)
        {
            iRemoveUnappliedCustomProperty(cpDef);
            //update the RootToolboxDirectory Dirty flag to indicate the need to
            // reapply unapplied custom properties on save.
            Dirty = ToolboxDirtyFlags.CustomProperties;
            OnPropertyChanged("CustomProperties");
        }

        /// <summary>
        /// Shared by RemoveUnappliedCustomProperty and DeleteCustomProperty, and the only place
        /// that clears the collection back to null.
        /// </summary>
        private void iRemoveUnappliedCustomProperty(
            CustomPropertyDefinition cpDef)
        {
            if (iUnappliedCustomProperties == null)
            {
                return;
            }
            iUnappliedCustomProperties.RemoveCustomProperty(cpDef);
            //Cleanup on last item removed.
            if (iUnappliedCustomProperties.Items.Count == 0)
            {
                iUnappliedCustomProperties = null;
            }
        }

        /// <summary>
        /// Order: drop the definition from the pending set, mark Dirty, then call
        /// RemoveCustomProperty with bDelete true. No CustomProperties notification is raised here.
        /// </summary>
        public void DeleteCustomProperty(CustomPropertyDefinition cpDef)
        {
            iRemoveUnappliedCustomProperty(cpDef);
            Dirty = ToolboxDirtyFlags.CustomProperties;
            RemoveCustomProperty(cpDef, true);
        }

        /// <summary>
        /// No duplicate check, so the same item can be queued more than once.
        /// </summary>
        public void AddDeletedToolboxItem(ToolboxItemBase tib)
        {
            //  Use a property-change notification to indicate
            //  that item has been deleted and is maybe savable now.
            Dirty = ToolboxDirtyFlags.FileDeleted;
            
            if (iItemsToDelete == null)
            {
                iItemsToDelete = new List<ToolboxItemBase>();
            }
            iItemsToDelete.Add(tib);
        }

        /// <summary>
        /// Returns eOk, or the error of the last queued item whose reset failed. One failure
        /// followed by successes still returns the failure, because result only changes on a
        /// non-eOk code.
        /// </summary>
        public ErrorEnums resetDeleteditems()
        {

            ErrorEnums result = ErrorEnums.eOk;
            ErrorEnums tempoResAdd = ErrorEnums.eOk;
            if (iItemsToDelete != null)
            {
                foreach (ToolboxItemBase tib in iItemsToDelete)
                {
                    tempoResAdd = iresetDeleteditems(tib);
                    if (tempoResAdd != ErrorEnums.eOk) { result = tempoResAdd; }
                }
            }
          
            return result;
        }


        /// <summary>
        /// Setting attributes to Normal clears read-only and similar flags before deletion; any
        /// exception is reported as eFailedToDeleteFile.
        /// </summary>
        public ErrorEnums iresetFileAttribute(string fileName)
        {
            ErrorEnums result = ErrorEnums.eOk;

            try
            {

                System.IO.File.SetAttributes(fileName, System.IO.FileAttributes.Normal);

            }
            catch (Exception)
            {
                
                result = ErrorEnums.eFailedToDeleteFile;

            }

            return result;


        }

        /// <summary>
        /// A directory is walked recursively and each existing file under it is reset; a single
        /// file is reset only if it exists, and missing files are skipped.
        /// </summary>
        public ErrorEnums iresetDeleteditems(ToolboxItemBase tib)
        {
            ErrorEnums result = ErrorEnums.eOk;

            if (tib is ToolboxDirectory)
            {

                foreach (ToolboxItemBase sub_tib in tib.Children)
                {

                    if (sub_tib is ToolboxDirectory)
                    {
                        iresetDeleteditems(sub_tib);
                    }
                    else if (sub_tib is ToolboxFile)
                    {
                        string fileName = (sub_tib as ToolboxFile).Filename;
                        if (File.Exists(fileName))
                        {
                            ErrorEnums tempoResAdd = iresetFileAttribute(fileName);
                            if (tempoResAdd != ErrorEnums.eOk) { result = tempoResAdd; }
                        }

                    }
                }

            }
            else if (tib is ToolboxFile)
            {

                string fileName = (tib as ToolboxFile).Filename;
                if (File.Exists(fileName))
                {
                    result = iresetFileAttribute(fileName);
                }

            }

            return result;


        }



        /// <summary>
        /// Attribute resets run for all queued items before any deletion starts. Progress is
        /// reported as 0 after each item when a worker is given.
        /// </summary>
        public ErrorEnums ProcessDeletedItems(BackgroundWorker workerThread)
        {
            ErrorEnums result = ErrorEnums.eOk;
            ErrorEnums tempoResAdd = ErrorEnums.eOk;

            result = resetDeleteditems();

            if (iItemsToDelete != null)
            {
                foreach (ToolboxItemBase tib in iItemsToDelete)
                {
                    tempoResAdd = iProcessDeletedItem(tib);
                    if (tempoResAdd != ErrorEnums.eOk) { result = tempoResAdd; }
                    if (workerThread != null)
                        workerThread.ReportProgress(0);
                }
            }
            // The queue is cleared even when some deletions failed, so those items are not tried
            // again by a later call.
            iItemsToDelete = null;
            return result;
        }

        /// <summary>
        /// Any exception returns eFailedToDeleteFile and discards a status the PDM call may have
        /// set through result.
        /// </summary>
        private ErrorEnums iProcessDeletedItem(ToolboxItemBase tib)
        {
            ErrorEnums result = ErrorEnums.eOk;
            try
            {
                // Called before m_pdmDriver is used below.
                getdriver();

                if (tib is ToolboxDirectory)
                {
                    // The path is rebuilt from the parent directory's FullPath plus this item's
                    // Title, e.g. parent "C:\tb" and title "bolts" give "C:\tb\bolts". The parent
                    // must be a ToolboxDirectory.
                    string sPath = (tib.Parent as ToolboxDirectory).FullPath;
                    if (!sPath.EndsWith("\\"))
                    {
                        sPath += "\\";
                    }
                    sPath += tib.Title;
                    if (System.IO.Directory.Exists(sPath))
                    {
                        // need to call deleteDocumentNotify to convert db_document information to
                        //the soft file name if  needed 
                        if (m_pdmDriver.Attached)
                        {
                            m_pdmDriver.BeforeDeleteDocumentNotify(sPath);
                        }
                        deleteDirectory(sPath);
                        if (m_pdmDriver.Attached)
                        {
                            m_pdmDriver.AfterDeleteDocumentNotify(sPath);
                        }
                       
                    }
                }
                else if (tib is ToolboxFile)
                {
                    ToolboxFile tf = tib as ToolboxFile;
                    if (System.IO.File.Exists(tf.Filename))
                    {
                        if ((ToolboxLibrary.PDMUtils != null)
                            && (ToolboxLibrary.PDMUtils.IsValid()))
                        {
                            // The PDM route reports its status through result by reference.
                            ToolboxLibrary.PDMUtils.DeleteFile(tf.Filename, ref result);
                        }
                        else
                        {
                            System.IO.File.Delete(tf.Filename);
                        }
                    }
                }
            }
            catch (Exception)
            {
               return ErrorEnums.eFailedToDeleteFile;
            }
                
            return result;
        }


        /// <summary>
        /// Works depth-first: files, then each subdirectory recursively, then the directory itself.
        /// Exceptions are not caught here, and the status from PDM file deletes is not returned.
        /// </summary>
        public void deleteDirectory(string target_dir)
        {

            string[] files = System.IO.Directory.GetFiles(target_dir);
            string[] dirs = System.IO.Directory.GetDirectories(target_dir);
            ErrorEnums resAdd = ErrorEnums.eOk;

            getdriver();


            foreach (string file in files)
            {


                if (System.IO.File.Exists(file))
                {
                    if ((ToolboxLibrary.PDMUtils != null)
                       && (ToolboxLibrary.PDMUtils.IsValid()))
                    {
                        ToolboxLibrary.PDMUtils.DeleteFile(file, ref resAdd);
                    }
                    else
                    {
                        // File.Delete fails on read-only files, so attributes are cleared first.
                        System.IO.File.SetAttributes(file, FileAttributes.Normal);
                        System.IO.File.Delete(file);
                        // need to call deleteDocumentNotify to convert db_document information to
                        //the soft file name if  needed 
                        if (m_pdmDriver.Attached)
                        {
                            m_pdmDriver.AfterDeleteDocumentNotify(file);
                        }

                    }
                }
            }


            foreach (string dir in dirs)
            {
                if (System.IO.Directory.Exists(dir))
                {
                    // need to call deleteDocumentNotify to convert db_document information to
                    //the soft file name if  needed 
                    if (m_pdmDriver.Attached)
                    {
                        m_pdmDriver.BeforeDeleteDocumentNotify(dir);
                    }
                    deleteDirectory(dir);
                    if (m_pdmDriver.Attached)
                    {
                        m_pdmDriver.AfterDeleteDocumentNotify(dir);
                    }
                }
            }

            if (System.IO.Directory.Exists(target_dir))
            {
                if (m_pdmDriver.Attached)
                {
                    m_pdmDriver.BeforeDeleteDocumentNotify(target_dir);
                }
                if ((ToolboxLibrary.PDMUtils != null)
                       && (ToolboxLibrary.PDMUtils.IsValid()))
                {
                    // CWE-314856, as of this patch, unstructered PDM does not properly 
                    // handle delting directories, this is a tempoaray fix till PDM fulfills this item
                    ToolboxLibrary.PDMUtils.DeleteDirectory(target_dir);
                }
                else
                {
                    // The non-recursive delete needs an empty directory, which the two loops above
                    // arrange.
                    System.IO.Directory.Delete(target_dir, false);
                }
                if (m_pdmDriver.Attached)
                {
                    m_pdmDriver.AfterDeleteDocumentNotify(target_dir);
                }
            }
        }

        public int DeletedItemCount
        {
            get
            {
                // Zero when nothing has been queued, or after ProcessDeletedItems.
                if (iItemsToDelete == null)
                {
                    return 0;
                }
                return iItemsToDelete.Count;
            }
        }

        public string RootFolderName
        {
            // Write-only; it replaces the inherited iFolder directly.
            set
            {
                iFolder = value;
            }
        }


        public void AddSolidworksFile(string sFilename)
        {
            if (iSolidWorksFiles == null)
            {
                iSolidWorksFiles = new List<string>();
            }
            // Stored lowercased, and duplicates are kept.
            iSolidWorksFiles.Add(sFilename.ToLower());
        }

        /// <summary>
        /// True only when listFiles holds exactly the recorded names, with the same counts. Matched
        /// entries are removed from the caller's list, and matching is exact against lowercase
        /// names. Recorded {a, b} against [b, a] gives true; against [a, a] the removal of b fails
        /// and gives false. Returns false when nothing was recorded, even for an empty list.
        /// </summary>
        public bool ValidateFileList(List<string> listFiles)
        {
            if (iSolidWorksFiles == null)
            {
                return false;
            }
            if (listFiles.Count != iSolidWorksFiles.Count)
            {
                return false;
            }
            foreach(string s in iSolidWorksFiles)
            {
                if (!listFiles.Remove(s))
                {
                    return false;
                }
            }
            // Equal counts and all removals succeeding leave nothing, so this only confirms it.
            if (listFiles.Count>0)
            {
                return false;
            }
            return true;
        }

        public CustomPropertyDefinitions UnappliedCustomProperties
        {
            // Null when nothing is pending.
            get { return iUnappliedCustomProperties; }
        }
        
    }
}

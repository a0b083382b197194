/*
 * Walks a toolbox item tree and, for one standard property type, sets the tri-state configuration
 * flag of each directory and file to a single value. Each file can also have an expression
 * applied, and percent progress goes to a BackgroundWorker. The constructor counts the files
 * first, so the total is fixed before updateExpression starts the recursive walk. updateBaseItems
 * descends through directories and hands each file to updateBaseItem, which bumps a shared counter
 * and reports counter * 100 / total. Each file's solver is reset right before and right after its
 * update.
 */
using System;
using System.ComponentModel;

namespace sldtoolboxdata
{
    public class CfgUpdater
    {   
        public ToolboxItemBase _iToolboxItem;
        string _iInputExpression = "";
        BackgroundWorker _workerThread = null;
        /// <summary>
        /// Number of files found by getChildrenCnt at construction; it is the divisor of every
        /// progress percentage.
        /// </summary>
        int _nChildCnt = 0;
        /// <summary>
        /// Files handled so far in the current run; updateExpression sets it back to zero.
        /// </summary>
        int _nitemUpdated = 0;
        /// <summary>
        /// The value written to CfgTriStateEnabled on every visited item; when true, files also get
        /// the expression applied.
        /// </summary>
        bool _updateCheckbox = false;
        StandardPropertyType _StdPropType;
        public CfgUpdater(ToolboxItemBase itemBase, string userExpression, bool updateCheckBox, StandardPropertyType stdprt)
        {
            _iToolboxItem = itemBase;
            _iInputExpression = userExpression;
            _nChildCnt = 0;
            _nitemUpdated = 0;
            _updateCheckbox = updateCheckBox;
            // Counting happens only here, so items added to the tree later are not part of the
            // total.
            getChildrenCnt(_iToolboxItem);
            _StdPropType = stdprt;
        }

        public void updateExpression(BackgroundWorker workerThread)
        {
            // The worker is kept so updateBaseItem can report progress; with null, no progress is
            // reported.
            _workerThread = workerThread;
            // Restarting the count lets the same instance run again with progress starting from
            // zero.
            _nitemUpdated = 0;
            updateBaseItems(_iToolboxItem, _iInputExpression);
        }

        void updateBaseItems(ToolboxItemBase iToolboxItem, string iInputExpression)
        {
            // A file is handled as a single item; a folder without children has nothing to update.
            if (0 < iToolboxItem.Children.Count)
            {
                foreach (ToolboxItemBase item in iToolboxItem.Children)
                {
                    // Directories only get the flag set; their files are reached through the
                    // recursive call.
                    if (item is ToolboxDirectory)
                    {
                        (item as ToolboxDirectory).getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled = _updateCheckbox;
                        updateBaseItems(item, iInputExpression);
                    }
                    else if (item is ToolboxFile)
                    {
                        (item as ToolboxFile).ResetSolver();

                        updateBaseItem(item, iInputExpression);
                        (item as ToolboxFile).ResetSolver();
                    }
                }
            }
            else if (iToolboxItem is ToolboxFile)
            {
                ((ToolboxFile)iToolboxItem).ResetSolver();

                updateBaseItem(iToolboxItem, iInputExpression);
                ((ToolboxFile)iToolboxItem).ResetSolver();
            }
        }
        public void updateBaseItem(ToolboxItemBase item, string inputExpression)
        {
            if (item != null && inputExpression != null)
            {
                (item as ToolboxFile).getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled = _updateCheckbox;
                // Only an enabled update applies the expression; with false the file just gets its
                // flag cleared and still counts toward progress.
                if (_updateCheckbox)
                {
                    (item as ToolboxFile).UpdateToolboxFile(inputExpression, _workerThread, _StdPropType);
                }
                int Value;
                _nitemUpdated++;

                // Integer percent, e.g. the 3rd of 8 files gives 300 / 8 = 37 and the 8th gives
                // 100.
                Value = _nitemUpdated * 100 / _nChildCnt;
                if (_workerThread != null)
                {
                    _workerThread.ReportProgress(Value);
                }
            }
            else
            {
                (item as ToolboxFile).getStandardPropertyInstance(_StdPropType).CfgTriStateEnabled = _updateCheckbox;
                // A null expression takes this branch: the flag is still set and the item still
                // counts toward progress.
                int Value;
                _nitemUpdated++;

                Value = _nitemUpdated * 100 / _nChildCnt;
                if (_workerThread != null)
                {
                    _workerThread.ReportProgress(Value);
                }
            }

        }

        /// <summary>
        /// Counts the files that updateBaseItems visits. A file given as the item counts as one.
        /// </summary>
        void getChildrenCnt(ToolboxItemBase iToolboxItem)
        {
            if (0 < iToolboxItem.Children.Count)
            {
                foreach (ToolboxItemBase item in iToolboxItem.Children)
                {
                    if (item is ToolboxDirectory)
                    {
                        getChildrenCnt(item);
                    }
                    else if (item is ToolboxFile)
                    {
                        _nChildCnt++;
                    }
                }
            }
            else if (iToolboxItem is ToolboxFile)
            {
                _nChildCnt++;
            }
        }
        /// <summary>
        /// Total counted at construction, also the denominator of the progress percentage.
        /// </summary>
        public int ChildCnt
        {
            get { return _nChildCnt; }
        }
    }
}

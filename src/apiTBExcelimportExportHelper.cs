/*
 * Exports one Toolbox fastener's solved configuration table to an Excel workbook, and imports
 * edited part numbers, descriptions, comments, designations, configuration names and some custom
 * property values back, driving Excel through COM interop. Both directions share one sheet layout:
 * fastener title in B1, PartNumberID in B2, column captions on row 4 and one configuration per row
 * from row 6, with cells addressed by A1-style strings from GetRange. Export writes the table and
 * saves the workbook. Import checks B2 and the row-4 captions, finds each table row's
 * configuration in the sheet by name through GetValueInSpreadsheet, writes matching cells into the
 * table and saves the fastener. Each public method starts its own hidden Excel instance and quits
 * it on its success and exception paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace sldtoolboxdata
{
    // Helper functions handle Excel interop calls to export the current table
    // of configuration data in a .xls spreadsheet.  Additionally, allows a user to import
    // a spreadsheet file they have edited and upload any changes in the .xls to sldtoolbox
    public class apiTBExcelimportExportHelper
    {
        /// <summary>
        /// Supplies the solved table for export and receives the imported values.
        /// </summary>
        ToolboxFile iFastener;
        toolboxResouceManager itoolboxResource;
        string iFilename;
        public apiTBExcelimportExportHelper(string Filename, ToolboxFile theFastener, toolboxResouceManager toolboxResource)
        {
            iFastener = theFastener;
            itoolboxResource = toolboxResource;
            iFilename = Filename;
        }
        /// <summary>
        /// Reads one cell by its A1 address and returns Value2 as text, or an empty string for a
        /// blank cell; the Range is released before returning. For example, row 6, column 2 reads
        /// B6.
        /// </summary>
        internal string GetCellValue(Excel.Worksheet theSheet, int nRow, int nCol)
        {
            string Range = GetRange(nRow, nCol);
            Excel.Range thisCell = theSheet.Range[Range, System.Reflection.Missing.Value];
            string theVal = "";
            if (thisCell.Value2 != null)
                theVal = thisCell.Value2.ToString();
            ComObjectUtil.ReleaseComObject(thisCell);
            thisCell = null;
            return theVal;
        }
        /// <summary>
        /// Copies the value in nValueColumn from the row whose configuration-name cell equals
        /// sConfigName. Row nRow is tried first, which hits when the sheet keeps the table's order.
        /// Otherwise Find searches rows 4 to nMaxRows of that column for a whole-cell,
        /// case-sensitive match in values. Returns false and leaves sValue unchanged when nothing
        /// matches; nRow itself is not changed.
        /// </summary>
        internal bool GetValueInSpreadsheet(Excel.Worksheet theSheet, string sConfigName, int nConfigNameColumn, ref int nRow, int nValueColumn, ref string sValue, int nMaxRows)
        {
            bool retVal = true;
            if (GetCellValue(theSheet, nRow, nConfigNameColumn) == sConfigName)
            {
                sValue = GetCellValue(theSheet, nRow, nValueColumn);
                return retVal;
            }

            string cellR1C1 = GetRange(4, nConfigNameColumn);
            string cellR2C2 = GetRange(nMaxRows, nConfigNameColumn);

            Excel.Range searchRange = theSheet.Range[cellR1C1, cellR2C2];
            Excel.Range thisRange = searchRange.Find(sConfigName, System.Reflection.Missing.Value, Excel.XlFindLookIn.xlValues, Excel.XlLookAt.xlWhole, Excel.XlSearchOrder.xlByRows, Excel.XlSearchDirection.xlNext, true);

            if (thisRange != null)
            {
                // Found a match for this configuration
                sValue = GetCellValue(theSheet, thisRange.Row, nValueColumn);
            }
            else
                retVal = false;
           
            return retVal;
        }

        // Map from excel column number to Excel letter column name
        internal string ExcelColtoLetter(int value)
        {
            // Converts a 1-based column number to letters in bijective base 26, whose digits run A
            // to Z with no zero; decrementing before each step makes 26 give Z. Example: 28
            // becomes 27; 27 % 26 = 1 gives B; 27 / 26 = 1, minus 1 = 0, gives A; result AB. Zero
            // or a negative number gives an empty string.
            string returnValue = string.Empty;
            value--;
            while (value >= 0)
            {
                returnValue = ((char)('A' + value % 26)) + returnValue;
                value /= 26;
                value--;
            }

            return returnValue;
        }
        /// <summary>
        /// Builds an A1 address, for example C4 from row 4 and column 3.
        /// </summary>
        internal string GetRange(int nRow, int nCol)
        {
            return ExcelColtoLetter(nCol) + nRow.ToString();
        }
        /// <summary>
        /// Returns eOk, or eExceptionCaught for any failure; in that case Excel is quit without
        /// closing or saving the workbook.
        /// </summary>
        public ErrorEnums ApiExcelExport(string exportFilePath)
        {
            ErrorEnums exportResult = ErrorEnums.eOk;

            Excel.Application excelApp = null;
            try
            {
                // Create the workbook with excel interop
                excelApp = new Excel.Application();
                excelApp.Visible = false;
                // The workbook collection, workbook and sheet are kept in variables so each can be
                // released explicitly below.
                Excel.Workbooks workBooks = excelApp.Workbooks;
                Excel.Workbook workBook = workBooks.Add(System.Reflection.Missing.Value);
                Excel.Worksheet workSheet = (Excel.Worksheet)workBook.Sheets[1];
                workSheet.Activate();

                // Write the fastener heading
                workSheet.Cells[1, 1] = "Fastener Name";
                // The import later compares B2 with PartNumberID to confirm the sheet belongs to
                // this fastener.
                workSheet.Cells[1, 2] = iFastener.Title;
                workSheet.Cells[2, 1] = "Fastener ID";
                workSheet.Cells[2, 2] = iFastener.PartNumberID;
                // Makes the header row get written once, during the first data row's iteration.
                bool firstPass = false;

                // get our DataTable from this file
                if (iFastener.Solver.SolveTable == null)
                {
                    // Solves every configuration only when no solved table exists yet; an existing
                    // table is exported as it is.
                    iFastener.ResetSolver();
                    iFastener.Solver.SolveAllConfigs(null, null);
                }
                System.Data.DataTable allConfigs = iFastener.Solver.SolveTable;

                // new strategy, we're only going to export cols that need to be exported from datatable
                int nCols = allConfigs.Columns.Count;
                // Five extra rows cover the two title rows, blank row 3, header row 4 and blank
                // row 5, so the text-format range ends at the last data row, 5 plus the row count.
                int nRows = allConfigs.Rows.Count + 5;

                // Rows beyond this cap are neither formatted nor written.
                int nMaxRows = 132000;
                if (nRows > nMaxRows)
                    nRows = nMaxRows;

                Excel.Range stringRange = workSheet.Range["A1", GetRange(nRows, nCols)];
                // Text format keeps Excel from turning values such as part numbers into numbers or
                // dates when they are written.
                stringRange.NumberFormat = "@";
                ComObjectUtil.ReleaseComObject(stringRange);

                // If we have more rows than excel can hold, we cannot export any more rows.
                int currentRow;
                // Row 4 receives the captions; startRow then jumps to 6, leaving row 5 blank, and
                // each configuration takes the next row.
                int startRow = 4;
                string curRange;
                foreach (System.Data.DataRow curRow in allConfigs.Rows)
                {
                    if (startRow > nMaxRows)
                        break;

                    //reset our current column for each row
                    currentRow = 1;

                    // write the column headings once
                    if (firstPass == false)
                    {
                        firstPass = true;

                        // Columns whose caption starts with hidden_ or with one of the User or
                        // Expression prefixes are left out, and the remaining captions are packed
                        // left with no gaps.
                        foreach (System.Data.DataColumn dcol in allConfigs.Columns)
                        {
                            // Increment current column
                            if (false == dcol.Caption.StartsWith("hidden_") &&
                                false == dcol.Caption.StartsWith( "User Description") &&          
                                false == dcol.Caption.StartsWith("Descrption Expression") &&     
                                false == dcol.Caption.StartsWith("User PartNum") &&          
                                false == dcol.Caption.StartsWith("PartNum Expression") &&          
                                false == dcol.Caption.StartsWith("User Comment") &&                
                                false == dcol.Caption.StartsWith( "Comment Expression"))
                            {
                                curRange = GetRange(startRow, currentRow++);

                                Excel.Range thisCell = workSheet.Range[curRange, curRange];

                                Excel.Font currentFont = thisCell.Font;
                                currentFont.Bold = true;
                                ComObjectUtil.ReleaseComObject(currentFont);
                                thisCell.Value2 = dcol.Caption;
                                ComObjectUtil.ReleaseComObject(thisCell);
                            }
                        }
                        startRow += 2; // skip one row to show some offset from our heading
                    }
                    currentRow = 1;// reset for current record

                    // new strategy
                    string[] curArray = new string[nCols];

                    // Column count should be synced between table and arraylist created
                    int arrayIndex = 0;
                    // write out this config to file
                    for (int dcCount = 0; dcCount < nCols; dcCount++)
                    {
                        // skip the same columns as the headings
                        if (false == allConfigs.Columns[dcCount].Caption.StartsWith("hidden_") &&
                            false == allConfigs.Columns[dcCount].Caption.StartsWith("User Description") &&
                            false == allConfigs.Columns[dcCount].Caption.StartsWith("Descrption Expression") &&
                            false == allConfigs.Columns[dcCount].Caption.StartsWith("User PartNum") &&
                            false == allConfigs.Columns[dcCount].Caption.StartsWith("PartNum Expression") &&
                            false == allConfigs.Columns[dcCount].Caption.StartsWith("User Comment") &&
                            false == allConfigs.Columns[dcCount].Caption.StartsWith("Comment Expression"))
                        {
                            // The same filter packs this row's values into curArray in the same
                            // order, so each value lands under its caption; entries past
                            // arrayIndex stay null.
                            curArray[arrayIndex] = curRow[dcCount].ToString();
                            arrayIndex++;
                        }
                    }

                    // transpose all values in a single operation
                    curRange = GetRange(startRow, 1);
                    // The target range spans all nCols columns of the row, so the whole array is
                    // written with one interop call instead of one per cell.
                    string curRangeLoc = GetRange(startRow, nCols);
                    Excel.Range rr2 = workSheet.Range[curRange, curRangeLoc];
                    object nonMissing = System.Reflection.Missing.Value;
                    rr2.set_Value(nonMissing, curArray);
                    ComObjectUtil.ReleaseComObject(rr2);

                    startRow++;
                }

                // size cols
                for (int colCount = 1; colCount <= nCols; colCount++)
                {
                    // Autofits each of the first nCols columns, including the title cells in rows
                    // 1 and 2.
                    curRange = GetRange(1, colCount);
                    Excel.Range thisColumn = workSheet.Range[curRange, curRange];
                    thisColumn.EntireColumn.AutoFit();
                    ComObjectUtil.ReleaseComObject(thisColumn);
                }

                // if this file exists, delete it first, this is allowed.
                if (System.IO.File.Exists(exportFilePath))
                    System.IO.File.Delete(exportFilePath);
                // Done save out the file
                workBook.Close(true, exportFilePath, System.Reflection.Missing.Value);
                // The Close call above saves the workbook to exportFilePath, and the collection is
                // closed before the objects are released.
                workBooks.Close();

                // release interop handle where necessary
                ComObjectUtil.ReleaseComObject(workSheet);
                ComObjectUtil.ReleaseComObject(workBook);
                ComObjectUtil.ReleaseComObject(workBooks);
                excelApp.Quit();
                // The release repeats until ComObjectUtil.ReleaseComObject returns 0, and the
                // forced collection below finalizes any remaining wrappers, so that the hidden
                // Excel process can end.
                while (ComObjectUtil.ReleaseComObject(excelApp) != 0)
                {
                    // do nothing
                }
                workSheet = null;
                excelApp = null;
                workBook = null;
                workBooks = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();

            } // try stmt
            catch (Exception)
            {
                exportResult = ErrorEnums.eExceptionCaught;
                if (excelApp != null)
                {
                    excelApp.Quit();
                    while (ComObjectUtil.ReleaseComObject(excelApp) != 0)
                    {
                        // do nothing
                    }
                }
                excelApp = null;
            }

            return exportResult;
        }

        /// <summary>
        /// Compares one sheet row with the table row it came from, nRow minus 6, since data starts
        /// at row 6: nRow 6 checks table row 0. Table column i is paired with sheet column i plus 1
        /// by its row-4 caption. Matched columns, except the editable ones and custom properties,
        /// must hold identical text; unmatched columns must be editable, hidden or custom ones.
        /// Returns false on any breach but checks every column.
        /// </summary>
        internal bool ValidateGridValueForRow(Excel.Worksheet theSheet, System.Data.DataTable allConfigs, int nRow, System.Collections.Generic.List<string> lsCustomPropNames)
        {
            bool retVal = true;
            int nCol = 0;
            string sNameDatatableValue = string.Empty;
            string sNameSpreadsheetValue = string.Empty;

            foreach (System.Data.DataColumn dcol in allConfigs.Columns)
            {
                if (dcol.Caption == GetCellValue(theSheet, 4, nCol + 1))
                {
                    if (dcol.Caption != "Part Number" &&
                                dcol.Caption != "Description" &&
                                dcol.Caption != "Comment" &&
                                dcol.Caption != "Configuration Name" &&
                                dcol.Caption != "Designation" &&
                                false == lsCustomPropNames.Contains(dcol.Caption))
                    {
                        sNameDatatableValue = allConfigs.Rows[nRow - 6][nCol].ToString();

                        sNameSpreadsheetValue = GetCellValue(theSheet, nRow, nCol + 1);
                        if (sNameDatatableValue.CompareTo(sNameSpreadsheetValue) != 0)
                        {
                            retVal = false;
                        }
                    }
                }
                else
                {
                    // Mismatch of column names
                    if (dcol.Caption != "Part Number" &&
                         dcol.Caption != "Description" &&
                         dcol.Caption != "Comment" &&
                         dcol.Caption != "Configuration Name" &&
                         dcol.Caption != "Designation" &&
                         dcol.Caption != "hidden_key" &&
                         dcol.Caption != "hidden_gridvalues" &&
                         dcol.Caption != "hidden_RowNo" &&
                         false == lsCustomPropNames.Contains(dcol.Caption))
                    {
                        retVal = false;
                    }
                }

                nCol++;
            }

            return retVal;
        }


        /// <summary>
        /// Returns eOk after the fastener saves. Otherwise: errExcelImportWrongFile when B2 is not
        /// this PartNumberID, errExcelImportDidNotFindColumn when a needed caption is out of place,
        /// eExcelCouldntOpenFile when no workbook opens, eExceptionCaught on any exception, or a
        /// failing save result.
        /// </summary>
        public ErrorEnums ApiExcelImport(string importFilePath)
        {
            ErrorEnums importResult = ErrorEnums.eOk;

            Excel.Application excelApp = null;
            try
            {
                // Opens the file with every optional argument left at Excel's default.
                excelApp = new Excel.Application();
                excelApp.Visible = false;
                Excel.Workbooks workBooks = excelApp.Workbooks;
                Excel.Workbook workBook = workBooks.Open(importFilePath, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                
                if (workBook != null)
                {
                    Excel.Worksheet workSheet = (Excel.Worksheet)workBook.Sheets[1];
                    // A sheet exported from another fastener is refused here, before the table is
                    // touched.
                    if (GetCellValue(workSheet, 2, 2) == iFastener.PartNumberID)
                    {
                        // get our DataTable from this file
                        if (iFastener.Solver.SolveTable == null)
                        {
                            iFastener.ResetSolver();
                            iFastener.Solver.SolveAllConfigs(null, null);
                        }
                        // The import writes into this solved table in place.
                        System.Data.DataTable allConfigs = iFastener.Solver.SolveTable;
                        int nCols = allConfigs.Columns.Count;
                        int nRows = allConfigs.Rows.Count;

                        // loop through our worksheet to extract data and insert it into our datatable
                        int index = 0;
                        int nPartNumber = -1;
                        int nDesc = -1;
                        int nComment = -1;
                        int nConfigName = -1;
                        int nDesignation = -1;

                        // Designations and configuration names are imported only when the fastener
                        // both shows and allows the custom option; their collections are marked
                        // dirty here, before any value is read.
                        bool bCustomDesignations = false;
                        if (iFastener.ShowAllowCustomDesignation)
                        {
                            if (iFastener.AllowCustomDesignation != false)
                            {
                                bCustomDesignations = true;
                                iFastener.CustomDesignations.Dirty = true;
                            }
                        }
                        
                        bool bCustomCfgNames = false;
                        if (iFastener.ShowAllowCustomConfigName)
                        {
                            if (iFastener.AllowCustomConfigName != false)
                            {
                                bCustomCfgNames = true;
                                iFastener.CustomConfigNames.Dirty = true;
                            }
                        }

                        // check the column name from the spreadsheet matches our datatable
                        foreach (System.Data.DataColumn dcol in allConfigs.Columns)
                        {
                            // Records each editable column's table index; -1 remains when a
                            // caption is absent.
                            if (dcol.Caption == "Part Number")
                                nPartNumber = index;
                            if (dcol.Caption == "Description")
                                nDesc = index;
                            if (dcol.Caption == "Comment")
                                nComment = index;
                            if (dcol.Caption == "Configuration Name")
                                nConfigName = index;
                            if (dcol.Caption == "Designation")
                                nDesignation = index;
                            index++;
                        }

                        // Each caption must sit in the sheet column equal to its table index plus
                        // 1, which is where the export puts it when no filtered column comes
                        // before it; Designation is checked only when custom designations are
                        // imported.
                        if ((GetCellValue(workSheet, 4, nPartNumber + 1) == "Part Number")
                            && (GetCellValue(workSheet, 4, nDesc + 1) == "Description")
                            && (GetCellValue(workSheet, 4, nComment + 1) == "Comment")
                            && ((GetCellValue(workSheet, 4, nConfigName + 1) == "Configuration Name"))
                            && ((bCustomDesignations == false) || (GetCellValue(workSheet, 4, nDesignation + 1) == "Designation")))
                        {
                            // Data rows on the excel sheet start at the 6th row.
                            // For each row in our datatable, we need to find a match within
                            // the current spreadsheet table (since spreadsheet user might have
                            // added rows or removed rows)
                            string pNumber = "";
                            string desc = "";
                            string comment = "";
                            string cfgName = "";
                            string cfgCfgName = "";
                            string designation = "";

                            // nExcelRow is where the current table row is expected and advances by
                            // one per table row; nMaxRows bounds Find to just past the rows a
                            // table of this size fills.
                            int nExcelRow = 6;
                            int nMaxRows = nRows + nExcelRow;

                            foreach (System.Data.DataRow curRow in allConfigs.Rows)
                            {
                                // Custom configuration names are read by position from the aligned
                                // row, not by search, and replace the table value before it
                                // becomes the lookup key below.
                                if(bCustomCfgNames)
                                {
                                    cfgCfgName = GetCellValue(workSheet, nExcelRow, nConfigName + 1);
                                    curRow[nConfigName] = cfgCfgName;
                                }

                                cfgName = curRow[nConfigName].ToString();

                                // Each value is looked up by configuration name, so a row the user
                                // moved is still found; a name missing from the sheet leaves that
                                // table cell unchanged.
                                if ((bCustomDesignations) 
                                    && GetValueInSpreadsheet(workSheet, cfgName, nConfigName + 1, ref nExcelRow, nDesignation + 1, ref designation, nMaxRows))
                                {
                                    curRow[nDesignation] = designation;
                                }

                                if (GetValueInSpreadsheet(workSheet, cfgName, nConfigName + 1, ref nExcelRow, nPartNumber + 1, ref pNumber, nMaxRows))
                                {
                                    curRow[nPartNumber] = pNumber;
                                }
                                if (GetValueInSpreadsheet(workSheet, cfgName, nConfigName + 1, ref nExcelRow, nDesc + 1, ref desc, nMaxRows))
                                {
                                    curRow[nDesc] = desc;
                                }
                                if (GetValueInSpreadsheet(workSheet, cfgName, nConfigName + 1, ref nExcelRow, nComment + 1, ref comment, nMaxRows))
                                {
                                    curRow[nComment] = comment;
                                }

                                // Import Custom Properties
                                if (iFastener.CustomPropertyDefinitions != null)
                                {
                                    string cusprop = "";
                                    // Only visible custom property rules are imported, minus three
                                    // kinds skipped below: per-value input properties, input
                                    // properties that are neither per-value nor configuration
                                    // properties, and choice lists that are not per-value.
                                    foreach (RuleDefBase rd in iFastener.Solver.RulesList)
                                    {
                                        if (rd is RuleDefCustomProperty)
                                        {
                                            RuleDefCustomProperty rdcp = rd as RuleDefCustomProperty;
                                            if (rdcp.DisplayType != RuleDisplayTypeEnum.Hidden)
                                            {
                                                if (rdcp.CustomPropertyDefinition.NewCfgPerValue &&
                                                    rdcp.CustomPropertyDefinition.Type == CustomPropertyType.eInput)
                                                    continue;
                                                if ((rdcp.CustomPropertyDefinition.NewCfgPerValue == false) &&
                                                    (rdcp.CustomPropertyDefinition.AddAsCfgProperty == false) &&
                                                    (rdcp.CustomPropertyDefinition.Type == CustomPropertyType.eInput))
                                                    continue;
                                                // choice list values cannot be edited in the spread sheet
                                                if ((rdcp.CustomPropertyDefinition.NewCfgPerValue == false) &&
                                                     (rdcp.CustomPropertyDefinition.Type == CustomPropertyType.eChoiceList))
                                                    continue;
                                                // ColumnNumber is the table index, so the sheet
                                                // column is again the index plus 1.
                                                if (GetValueInSpreadsheet(workSheet, cfgName, nConfigName + 1, ref nExcelRow, rdcp.ColumnNumber + 1, ref cusprop, nMaxRows))
                                                {
                                                    curRow[rdcp.ColumnNumber] = cusprop;
                                                }
                                            }
                                        }
                                    }
                                }
                                nExcelRow++; // Skip to our next config
                            }
                        }
                        else
                            importResult = ErrorEnums.errExcelImportDidNotFindColumn;
                    }
                    else
                        importResult = ErrorEnums.errExcelImportWrongFile;

                    // Close our workbook
                    workBook.Close(true, importFilePath, System.Reflection.Missing.Value);
                    // The Close call above saves the workbook back to importFilePath with
                    // SaveChanges true, even when the import was refused; the collection is then
                    // closed and the objects released.
                    workBooks.Close();

                    // release interop handle where necessary
                    ComObjectUtil.ReleaseComObject(workSheet);
                    ComObjectUtil.ReleaseComObject(workBook);
                    ComObjectUtil.ReleaseComObject(workBooks);
                    workSheet = null;

                    try
                    {
                        // Any exception from getdriver is ignored and never changes importResult.
                        iFastener.getdriver();
                    }
                    catch (Exception)
                    {
                    }

                    // Save the imported values
                    if (importResult == ErrorEnums.eOk)
                    {
                        // The fastener is saved only after a successful import, flagged as
                        // PartNumbers dirty, and its Save result becomes the returned value.
                        iFastener.Dirty = ToolboxDirtyFlags.PartNumbers;
                        importResult = iFastener.Save();
                    }
                }
                else
                    importResult = ErrorEnums.eExcelCouldntOpenFile;
                
                // Close our Excel application
                excelApp.Quit();
                // The same release loop and forced collection as in the export run after both a
                // successful import and a refused file.
                while (ComObjectUtil.ReleaseComObject(excelApp) != 0)
                {
                    // do nothing
                }

                excelApp = null;
                workBook = null;
                workBooks = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception)
            {
                // An exception anywhere, including in the fastener save, yields eExceptionCaught
                // after quitting Excel; table cells updated before the failure keep their new
                // values.
                importResult = ErrorEnums.eExceptionCaught;
                if (excelApp != null)
                {
                    excelApp.Quit();
                    while (ComObjectUtil.ReleaseComObject(excelApp) != 0)
                    {
                        // do nothing
                    }
                }
                excelApp = null;
                
            }
            return importResult;
        }
    }
}

/*
 * Moves a fastener's configuration table between the application and an Excel workbook through
 * Office interop. Export copies the solver table into a new hidden workbook, with the title and
 * part-number ID in rows 1 and 2, bold headings in row 4 and data from row 6, then saves it to the
 * given path. Import opens a workbook and checks B2 and the row 4 headings against the fastener
 * and the translated captions. It then writes part numbers, descriptions, comments and
 * custom-property columns back into the solver table, matching rows by configuration name. Both
 * run inside a ForceEnglishCulture scope and quit and release Excel on both the normal and the
 * exception path; PartNumber wraps one stored part-number record and flags its owning collection
 * dirty when a value changes.
 */
using System;
using System.Data;

using System.Reflection;
using Microsoft.Office.Interop.Excel;

namespace sldtoolboxdata
{
    /// <summary>
    /// Holds the translated heading captions that Import compares against row 4, and the message
    /// from the last failed Export; one instance keeps this state between calls.
    /// </summary>
    class PartNumberImportExport
    {
        /// <summary>
        /// Set only by Export's catch block; Import reports failures through its return value and
        /// leaves this unchanged.
        /// </summary>
        private string iErrorMessage;
        /// <summary>
        /// These four captions start as null, so Import's heading check cannot pass until the
        /// matching setters have been called with the texts that appear in row 4 of the sheet.
        /// </summary>
        private string iTransTextPartNumber;
        private string iTransTextPartNumberDescription;
        private string iTransTextComment;
        private string iTransTextConfigName;

        /// <summary>
        /// Write-only setters; they must be assigned before Import is called.
        /// </summary>
        public string transTextPartNumber              { set { iTransTextPartNumber = value; } }
        public string transTextPartNumberDescription   { set { iTransTextPartNumberDescription = value; } }
        public string transTextComment                 { set { iTransTextComment = value; } }
        public string transTextConfigName              { set { iTransTextConfigName = value; } }
        /// <summary>
        /// Holds the last Export failure text; it is not cleared by a later successful call.
        /// </summary>
        public string ErrorMessage                     { get { return iErrorMessage; } }

        /// <summary>
        /// Returns true when the workbook was written and saved; on any exception it sets
        /// ErrorMessage, quits Excel and returns false. The progress reports assume workerThread
        /// has progress reporting enabled.
        /// </summary>
        public bool Export(string sExportFilename, ToolboxFile theFastener, System.ComponentModel.BackgroundWorker workerThread)
        {
            bool ret = true;
            Microsoft.Office.Interop.Excel._Application oXL = null;

            // Everything, including the catch block, runs inside this scope, so the culture switch
            // is undone when the method leaves by return or by exception.
            using (new ForceEnglishCulture())
            {
                try 
                {
                    // Starts a separate, hidden Excel instance, so every COM object taken from it
                    // must be released before Quit for the process to end.
                    oXL = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    oXL.Visible = false;
                    Microsoft.Office.Interop.Excel.Workbooks oWBs = oXL.Workbooks;

                    // Create a new excel file.
                    Microsoft.Office.Interop.Excel._Workbook oWB = oWBs.Add(System.Reflection.Missing.Value);
                    // Sheets is 1-based in Excel, so index 1 is the first worksheet of the new
                    // workbook.
                    Microsoft.Office.Interop.Excel._Worksheet oSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWB.Sheets[1];
                    oSheet.Activate();

                    // Write the fastener name
                    oSheet.Cells[1, 1] = "Fastener Name";
                    oSheet.Cells[1, 2] = theFastener.Title;

                    // Write the fastener toolbox part number id
                    oSheet.Cells[2, 1] = "Fastener ID";
                    // Import later compares B2 with this same property to make sure a workbook
                    // belongs to this fastener.
                    oSheet.Cells[2, 2] = theFastener.GetProperty(ToolboxProperties.TBOX_PartNumberID);

                    // Write the headings
                    bool bHavePrintedHeadings = false;
                    // Works on a copy, so the export never changes the solver's own table.
                    System.Data.DataTable solverTable = theFastener.Solver.SolveTable.Copy();
                    // Counts every table column, hidden ones included, so the text-format range
                    // and the per-row write range are as wide as the full table.
                    int nColumns = solverTable.Columns.Count;
                    // The extra 5 rows cover the header block above the data, which starts at row
                    // 6; for example, 10 table rows give nRows 15, and the data lands in rows 6 to
                    // 15.
                    int nRows = solverTable.Rows.Count + 5;
                    // Caps both the formatting range and the row counter, so tables longer than
                    // this lose their trailing rows.
                    int nMaxCells = 32000;
                    if (nRows > nMaxCells)
                    {
                        nRows = nMaxCells;
                    }

                    // Set all the cells to string format
                    Microsoft.Office.Interop.Excel.Range range = oSheet.get_Range("A1", GetRange(nRows, nColumns));
                    // The "@" format makes Excel treat every cell as text, so values such as
                    // leading-zero part numbers stay as written instead of being turned into
                    // numbers.
                    range.NumberFormat = "@";
                    ComObjectUtil.ReleaseComObject(range);

                    string sCellID;
                    int nCol;
                    // Headings go to row 4; after they are written the counter jumps by 2, so the
                    // first data row is 6, which is where Import starts reading.
                    int nRow = 4;   // where the part configuration table starts.
                    // Each pass writes one table row; the headings are written once, just before
                    // the first row, so an empty table produces no heading row at all.
                    foreach (DataRow dr in solverTable.Rows)
                    {
                        // Stops writing once the row counter passes the cap, which matches the cap
                        // applied to nRows above.
                        if (nRow > nMaxCells)
                        {
                            break;
                        }
                        nCol = 1;
                        if (!bHavePrintedHeadings)
                        {
                            bHavePrintedHeadings = true;

                            // Print column headings.
                            foreach (DataColumn dc in solverTable.Columns)
                            {
                                // Hidden and temp user columns get no heading cell, as they get no
                                // data cell, so the visible headings are packed to the left.
                                if (!dc.Caption.StartsWith("hidden_") &&
                                    !dc.Caption.StartsWith("User Description") &&
                                    !dc.Caption.StartsWith("Descrption Expression") &&
                                    !dc.Caption.StartsWith("User PartNum") &&
                                    !dc.Caption.StartsWith("PartNum Expression") &&
                                    !dc.Caption.StartsWith("User Comment") &&
                                    !dc.Caption.StartsWith("Comment Expression"))
                                {
                                    // nCol only advances for visible columns, so with one hidden
                                    // column first, the second table column's caption lands in
                                    // column A.
                                    sCellID = GetRange(nRow, nCol++);
                                    // true bold in new read-write excel mode.
                                    Microsoft.Office.Interop.Excel.Range myrange = oSheet.get_Range(sCellID, sCellID);
                                    Microsoft.Office.Interop.Excel.Font fontmy = myrange.Font;
                                    fontmy.Bold = true;
                                    ComObjectUtil.ReleaseComObject(fontmy);
                                    // true bold in new read-write excel mode.
                                    myrange.Value2 = dc.Caption;
                                    ComObjectUtil.ReleaseComObject(myrange);
                                }
                            }
                            // Moves from heading row 4 to data row 6, leaving row 5 empty.
                            nRow += 2;
                        }

                        // Write data values.
                        nCol = 1;
                        // Sized to the full column count; visible values are packed to the front
                        // and the slots left by skipped columns stay null at the end, which gives
                        // empty cells.
                        string[] strValues = new string[nColumns];
                        int i = 0;
                        for (int j = 0; j < nColumns; j++)
                        {
                            // Do not print hidden columns or temp user columns
                            if (!solverTable.Columns[j].Caption.StartsWith("hidden_") &&    
                                !solverTable.Columns[j].Caption.StartsWith("User Description") &&
                                !solverTable.Columns[j].Caption.StartsWith("Descrption Expression") &&
                                !solverTable.Columns[j].Caption.StartsWith("User PartNum") &&
                                !solverTable.Columns[j].Caption.StartsWith("PartNum Expression") &&
                                !solverTable.Columns[j].Caption.StartsWith("User Comment") &&
                                !solverTable.Columns[j].Caption.StartsWith("Comment Expression"))
                            {
                                // The same caption filter as the headings is applied, so each
                                // value lines up under its packed heading.
                                strValues[i++] = dr[j].ToString();
                            }
                        }
                        // This writes quicker and does not write records with a leading ' character, because 
                        // all cells read as type string.
                        range = oSheet.get_Range(GetRange(nRow, 1), GetRange(nRow, nColumns));
                        // Writes the whole row in one COM call from the string array, instead of
                        // one call per cell.
                        range.set_Value(System.Reflection.Missing.Value, strValues);
                        ComObjectUtil.ReleaseComObject(range);

                        nRow++;
                        if (workerThread != null)
                        {
                            // Progress is measured against nRows; with 10 table rows (nRows 15)
                            // the first report is 7 / 15 * 100, which truncates to 46.
                            workerThread.ReportProgress((int)(((double)nRow / (double)nRows) * 100.0));
                        }
                    }

                    // Autofit the columns
                    Microsoft.Office.Interop.Excel.Range oRange;
                    // Runs over the full column count, so columns left empty by hidden ones are
                    // autofitted too.
                    for (int i=1; i<=nColumns; i++)
                    {
                        sCellID = GetRange(1, i);
                        oRange = oSheet.get_Range(sCellID, sCellID);
                        oRange.EntireColumn.AutoFit();
                        ComObjectUtil.ReleaseComObject(oRange);
                    }

                    // Where is this going to save the file?...dont care just overwrite its all scripted anyway,
                    // but don't show a save as dialog to the user
                    if (System.IO.File.Exists(sExportFilename))
                    {
                        // Deleting first means the close-and-save below writes to the path without
                        // Excel asking about an existing file.
                        System.IO.File.Delete(sExportFilename);
                    }
                    // Passing true with the file name saves the workbook to sExportFilename as
                    // part of closing it.
                    oWB.Close(true, sExportFilename, System.Reflection.Missing.Value);

                    // The sheet, workbook and collection are released in that order, each before
                    // the application itself.
                    oWBs.Close();
                    ComObjectUtil.ReleaseComObject(oSheet);
                    ComObjectUtil.ReleaseComObject(oWB);
                    ComObjectUtil.ReleaseComObject(oWBs);
 
                    // Close Excel
                    oXL.Quit();
                    while (ComObjectUtil.ReleaseComObject(oXL) != 0) ;

                    // a well respected work-around for hard to release azz.
                    oSheet = null;
                    oXL = null;
                    oWB = null;
                    oWBs = null;
                    // Collecting and then waiting for finalizers clears any interop wrappers still
                    // alive, so the hidden Excel process can end after Quit.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                catch (Exception ex)
                {
                    // Only the exception text is kept; the partly built workbook is not saved, and
                    // quitting Excel closes it.
                    iErrorMessage = "Export Failed, '" + ex.Message + "'";
                    ret = false;
                    // oXL is null here only when creating the Excel instance itself failed.
                    if (oXL != null)
                    {
                        oXL.Quit();
                        while (ComObjectUtil.ReleaseComObject(oXL) != 0) ;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Reads one cell as a string through GetRange, so nCol must be in 1 to 26; an empty cell
        /// gives "" rather than null.
        /// </summary>
        internal string GetCellValue(Worksheet theSheet, int nRow, int nCol)
        {
            string sCellID = GetRange(nRow, nCol);
            Microsoft.Office.Interop.Excel.Range oRange = theSheet.get_Range(sCellID, sCellID);
            string sRet = "";
            // Value2 is null for an empty cell; any other value, numbers included, is turned into
            // text with ToString.
            if (oRange.Value2 != null)
            {
                sRet = oRange.Value2.ToString();
            }
            ComObjectUtil.ReleaseComObject(oRange);
            oRange = null;

            return sRet;
        }

        // Only finds the configuration name if it is in the expected column.
        // This prevents cycling through the entire configuration name column
        // to find the value by searching.
        // Returns false if the configuration name is not found.
        internal bool GetValueInSpreadsheet(Worksheet theSheet, string sConfigName, int nConfigNameColumn, ref int nRow, int nValueColumn, ref string sValue, int nMaxRows)
        {
            // Puts the value-column cell of the matching row into sValue and returns true; sValue
            // is left unchanged when no match is found.
            bool bRet = true;
            // Fast path: when the configuration name sits in the expected row, a single cell read
            // replaces a search.
            if (GetCellValue(theSheet, nRow, nConfigNameColumn) == sConfigName)
            {
                sValue = GetCellValue(theSheet, nRow, nValueColumn);
            }
            else
            {
                // Do a Find for the configuration name.
                string sStartCell = GetRange(4, nConfigNameColumn);
                // The search covers rows 4 to nMaxRows of the configuration-name column, so it
                // includes the heading row and the empty row 5 as well as the data.
                string sEndCell = GetRange(nMaxRows, nConfigNameColumn);

                // Looks up whole-cell values only, matching case, so "M3" does not match "M3x10"
                // or "m3". nRow is read but never reassigned here, so the next lookup again starts
                // from the caller's expected row.
                Microsoft.Office.Interop.Excel.Range oRange = theSheet.get_Range(sStartCell, sEndCell).Find(
                    sConfigName,
                    Type.Missing,
                    Microsoft.Office.Interop.Excel.XlFindLookIn.xlValues,
                    Microsoft.Office.Interop.Excel.XlLookAt.xlWhole,
                    Microsoft.Office.Interop.Excel.XlSearchOrder.xlByRows,
                    Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext,
                    true,
                    Type.Missing,
                    Type.Missing);
                // Find returns null when no cell in the range matches.
                if (oRange != null)
                {
                    // Get the value in the value cell next to the found value cell.
                    sValue = GetCellValue(theSheet, oRange.Row, nValueColumn);
                }
                else
                {
                    // Didn't find the value.
                    bRet = false;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Returns eOk only when the workbook opened, cell B2 matches this fastener's part-number
        /// ID and the row 4 headings match the translated captions. Any exception quits and
        /// releases Excel and returns eExceptionCaught.
        /// </summary>
        public ErrorEnums Import(string sImportFilename, ToolboxFile theFastener, System.ComponentModel.BackgroundWorker workerThread)
        {
            // The solver's own SolveTable is changed row by row, so an exception partway through
            // leaves the rows before it already updated.
            ErrorEnums ret = ErrorEnums.eOk;
            Microsoft.Office.Interop.Excel._Application oXL = null;

            using (new ForceEnglishCulture())
            {
                try
                {
                    oXL = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    oXL.Visible = false;
                    Microsoft.Office.Interop.Excel.Workbooks oWBs = oXL.Workbooks;

                    // Opens the workbook by path; if the open throws, the catch block returns
                    // eExceptionCaught.
                    Microsoft.Office.Interop.Excel._Workbook oWB = oWBs.Open(sImportFilename);
                    if (oWB != null)
                    {
                        Microsoft.Office.Interop.Excel.Worksheet oSheet = (Microsoft.Office.Interop.Excel.Worksheet)oWB.Sheets[1];
                        // B2 holds the part-number ID written by Export; a different value means
                        // the sheet belongs to another fastener, and nothing is imported.
                        if (GetCellValue(oSheet, 2, 2) == theFastener.GetProperty(ToolboxProperties.TBOX_PartNumberID))
                        {
                            // Check the headings are in the expected order, otherwise we'll need to find the heading
                            // and note the column number in the spreadsheet.
                            System.Data.DataTable solverTable = theFastener.Solver.SolveTable;
                            // nCols and nRows are read but not used further in this method.
                            int nCols = solverTable.Columns.Count;
                            int nRows = solverTable.Rows.Count;

                            // GetColumn gives 0-based table column indices; the sheet is 1-based,
                            // which is why each is used with + 1 below.
                            int nColPartNumber = theFastener.Solver.GetColumn(ColumnType.colPartNumber);
                            int nColPartNumberDescription = theFastener.Solver.GetColumn(ColumnType.colPartNumberDescription);                            
                            int nColComment = theFastener.Solver.GetColumn(ColumnType.colComment);
                            int nColConfigName = theFastener.Solver.GetColumn(ColumnType.colConfigName);  

                            // All four captions must sit in row 4 at their table index plus one;
                            // for example, a part-number column at index 2 must have
                            // iTransTextPartNumber in C4.
                            if (GetCellValue(oSheet, 4, nColPartNumber + 1) == iTransTextPartNumber &&
                                GetCellValue(oSheet, 4, nColPartNumberDescription + 1) == iTransTextPartNumberDescription &&
                                GetCellValue(oSheet, 4, nColComment + 1) == iTransTextComment &&
                                GetCellValue(oSheet, 4, nColConfigName + 1) == iTransTextConfigName
                                )
                            {
                                string sPartNumber = "";
                                string sPartNumberDescription = "";
                                string sComment = "";
                                string sConfigName = "";
                                string sUserValue = "";

                                // Row 6 is the first data row that Export writes.
                                int nRow = 6;       // the starting data row.
                                // For example, 10 table rows give maxRows 16; this is the lower
                                // bound of each Find and the denominator of the progress value.
                                int maxRows = solverTable.Rows.Count + nRow;

                                // Import only strings (no booleans, they are immediatly done by the solve function).
                                // Import only Part numbers, part number descriptions and user columns (comments).
                                // Specfically: don't import configuration names, property table values or suppression states.
                                foreach (DataRow dr in solverTable.Rows)
                                {
                                    // The configuration name is the key used to find this row's
                                    // line in the sheet; configuration names themselves are never
                                    // written back.
                                    sConfigName = dr[nColConfigName].ToString();
                                    // Each field is looked up on its own; a field is assigned only
                                    // when its lookup succeeds, so a missing configuration leaves
                                    // that row unchanged.
                                    if (GetValueInSpreadsheet(oSheet, sConfigName, nColConfigName + 1, ref nRow, (nColPartNumber + 1), ref sPartNumber, maxRows))
                                    {
                                        // A matched row whose cell is empty still writes "" over
                                        // the existing part number.
                                        dr[nColPartNumber] = sPartNumber;
                                    }
                                    if (GetValueInSpreadsheet(oSheet, sConfigName, nColConfigName + 1, ref nRow, (nColPartNumberDescription + 1), ref sPartNumberDescription, maxRows))
                                    {
                                        dr[nColPartNumberDescription] = sPartNumberDescription;
                                    }
                                    if (GetValueInSpreadsheet(oSheet, sConfigName, nColConfigName + 1, ref nRow, (nColComment + 1), ref sComment, maxRows))
                                    {
                                        dr[nColComment] = sComment;
                                    }

                                    // Import the user columns as well, each from the sheet column of its table column (0 index to 1 index),
                                    // as the columns above.
                                    if (theFastener.Solver.ColumnData != null)
                                    {
                                        // Only columns of type colCustomProperty are copied; their
                                        // sheet column is iColumnNumber + 1, like the fixed
                                        // columns above.
                                        foreach (ColumnData cd in theFastener.Solver.ColumnData)
                                        {
                                            // The comments is always imported
                                            if (cd.iColumnType == ColumnType.colCustomProperty)
                                            {
                                                // sUserValue carries over between columns and rows,
                                                // but it is used only when this lookup returns true,
                                                // after it has just been set.
                                                if (GetValueInSpreadsheet(oSheet, sConfigName, nColConfigName + 1, ref nRow, (cd.iColumnNumber + 1), ref sUserValue, maxRows))
                                                {
                                                    dr[cd.iColumnNumber] = sUserValue;
                                                }
                                            }
                                        }
                                    }

                                    // Moves the expected sheet row forward by one for each table
                                    // row, so when no rows were reordered every lookup takes the
                                    // single-cell fast path.
                                    nRow++;
                                    if (workerThread != null)
                                    {
                                        // Reports against maxRows, which starts 6 rows ahead, so
                                        // the last report falls short of 100; with 10 rows it is
                                        // 16 / 16 only if nRow reached 16, which it does after the
                                        // tenth row.
                                        workerThread.ReportProgress((int)(((double)nRow / (double)maxRows) * 100.0));
                                    }
                                }
                            }
                            else
                            {
                                // Closed the file headings dont match.
                                ret = ErrorEnums.eExcelImportDidNotFindColumn;
                            }
                        }
                        else
                        {
                            // Closed the file arn't the columns have changed place.
                            ret = ErrorEnums.eExcelImportWrongFile;
                        }

                        // Close the spread sheet
                        oWB.Close(true, sImportFilename, System.Reflection.Missing.Value);
                        // Closing with true saves the workbook back to the import file, even after
                        // a failed check where nothing was changed.
                        oWBs.Close();

                        ComObjectUtil.ReleaseComObject(oSheet);
                        ComObjectUtil.ReleaseComObject(oWB);
                        ComObjectUtil.ReleaseComObject(oWBs);
                        oSheet = null;
                    }
                    else
                    {
                        // Closed the file it doesnt exist.
                        ret = ErrorEnums.eExcelCouldntOpenFile;
                    }

                    // Close Excel
                    oXL.Quit();
                    while (ComObjectUtil.ReleaseComObject(oXL) != 0) ;

                    // a well respected work-around for hard to release azz.
                    oXL = null;
                    oWB = null;
                    oWBs = null;
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
                catch (Exception)
                {
                    // Quitting Excel closes the workbook as well.
                    if (oXL != null)
                    {
                        // The exception itself is dropped; callers only get the enum value, and
                        // ErrorMessage is left as it was.
                        oXL.Quit();
                        while (ComObjectUtil.ReleaseComObject(oXL) != 0) ;
                    }
                    // Returning here skips the cleanup after the try block; the released wrappers
                    // are left to a later collection.
                    return ErrorEnums.eExceptionCaught;
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds an A1-style cell reference; only columns 1 to 26 map to A to Z, so callers must
        /// keep nCol in that range.
        /// </summary>
        internal string GetRange(int nRow, int nCol)
        {
            string col = "";
            switch (nCol)
            {
                case 1:  col = "A"; break;
                case 2:  col = "B"; break;
                case 3:  col = "C"; break;
                case 4:  col = "D"; break;
                case 5:  col = "E"; break;
                case 6:  col = "F"; break;
                case 7:  col = "G"; break;
                case 8:  col = "H"; break;
                case 9:  col = "I"; break;
                case 10: col = "J"; break;
                case 11: col = "K"; break;
                case 12: col = "L"; break;
                case 13: col = "M"; break;
                case 14: col = "N"; break;
                case 15: col = "O"; break;
                case 16: col = "P"; break;
                case 17: col = "Q"; break;
                case 18: col = "R"; break;
                case 19: col = "S"; break;
                case 20: col = "T"; break;
                case 21: col = "U"; break;
                case 22: col = "V"; break;
                case 23: col = "W"; break;
                case 24: col = "X"; break;
                case 25: col = "Y"; break;
                case 26: col = "Z"; break;
            }
            // For example, row 4 and column 3 give "C4"; a column outside 1 to 26 gives just the
            // row number, such as "4".
            string ret = col + nRow.ToString();
            return ret;
        }
    }

    #region class PartNumber

    /// <summary>
    /// Defines PartNumber class.
    /// </summary>
    [System.Runtime.InteropServices.Guid("6FFCF2FA-8559-4d48-9F41-48135018C4C2")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [Serializable()]
    public class PartNumber : IPartNumber
    {
        /// <summary>
        /// The owning collection, which is flagged dirty on any change and receives the updated
        /// record when the grid values change.
        /// </summary>
        private PartNumbers iPartNumbers;
        private string iPartNumber;     // The part number value.
        private string iGridValues;     // The fastener values.
        private string iConfigName;
        private string iDescription;
        private string iComment;

        /// <summary>
        /// Reads the record by column name, so drInput must have part_number, grid_values, cfg_name
        /// and part_description columns; the comment comes from item "998" of the parsed grid
        /// values.
        /// </summary>
        public PartNumber(PartNumbers allPartNumbers, DataRow drInput)
        {
            iPartNumber = drInput["part_number"].ToString();
            iGridValues = drInput["grid_values"].ToString();
            iConfigName = drInput["cfg_name"].ToString();
            iDescription = drInput["part_description"].ToString();
            GridValues gv = new GridValues(iGridValues);
            // The comment is taken from the grid values once, here; setting Comment later does not
            // write it back into iGridValues.
            iComment = gv.ItemValue("998");
            iPartNumbers = allPartNumbers;
        }

        #region Properties of a part number

        /// <summary>
        /// The comment.
        /// </summary>
        public string Comment
        {
            get { return iComment; }
            set
            {
                // Every setter follows this pattern: it marks the collection dirty and stores the
                // value only when the value differs, so assigning the same value keeps Dirty as it
                // was.
                if (value != iComment)
                {
                    iPartNumbers.Dirty = true;
                    iComment = value;
                }
            }
        }

        /// <summary>
        /// The part number value.
        /// </summary>
        public string PartNumberValue
        {
            get { return iPartNumber; }
            set
            {
                if (value != iPartNumber)
                {
                    iPartNumbers.Dirty = true;
                    iPartNumber = value;
                }
            }
        }

        /// <summary>
        /// The fasteners values.
        /// </summary>
        public string GridValues
        {
            get { return iGridValues; }
            set
            {
                if (value != iGridValues)
                {
                    iPartNumbers.Dirty = true;
                    iGridValues = value;
                    // Called after the field is assigned, so the record is stored with the new
                    // grid values and the current part number, description and configuration name.
                    iPartNumbers.AddOrUpdatePartNumberRecord(iPartNumber, iDescription, iConfigName, iGridValues);
                }
            }
        }

        /// <summary>
        /// The configuration name.
        /// </summary>
        public string ConfigName
        {
            get { return iConfigName; }
            set
            {
                if (value != iConfigName)
                {
                    iPartNumbers.Dirty = true;
                    iConfigName = value;
                }
            }
        }

        /// <summary>
        /// The description.
        /// </summary>
        public string Description
        {
            get
            {
                return iDescription;
            }
            set
            {
                if (value != iDescription)
                {
                    iPartNumbers.Dirty = true;
                    iDescription = value;
                }
            }
        }

        #endregion
    }

    #endregion
}

/*
 * Each sheet is first read into arrays of column values, one list per table, while every sheet,
 * column and cell that doesn't fit adds an entry to the shared error list. Only after Excel has
 * been closed and the list is still empty are the held rows written, by overwriting positions or
 * by adding missing rows, and the item saved. In the arrays, null means the sheet has no such
 * column, so the table value stays, and DBNull means an empty cell. Each error code that is set
 * replaces the one before, so the last failure is the one returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using sldtoolboxdata;
using Excel = Microsoft.Office.Interop.Excel;

namespace sldtoolboxconfigureaddin
{
    /// <summary>
    /// Reads a workbook in the layout ApiExportHWItem writes back into a hole-wizard item's tables:
    /// one sheet a table, named as the item shows the table (Sizes, Thread Data, Screw Clearances),
    /// row 1 the column captions, then one row a record. Replacing, row n of a sheet overwrites row
    /// n of its table and the table's rows past the sheet's are deleted; else the sheet's rows that
    /// the table doesn't hold yet are added. Each sheet, column or value that doesn't fit is an
    /// error entry, and then nothing is written; with bXlsxErrorFile the entries are saved as
    /// &lt;workbook&gt;_errors.xlsx beside the workbook.
    /// </summary>
    public class importHWdataTableHelper
    {
        HwHoleItem iHwItem;
        string iPath;
        toolboxResouceManager iResources;
        bool iXlsxErrorFile;
        /// <summary>
        /// True writes the sheet row by row over the table; false only adds sheet rows that no
        /// table row already holds.
        /// </summary>
        bool iReplace;
        /// <summary>
        /// Shared by the sheet-name check, iReadSheet and the error workbook; a single entry stops
        /// all writing.
        /// </summary>
        importDataTableError iErrors = new importDataTableError();

        public importHWdataTableHelper(HwHoleItem hwItem, string sPath, toolboxResouceManager resources, PDMWEToolBoxUtils pdmUtils, bool bXlsxErrorFile, bool bReplace)
        {
            iHwItem = hwItem;
            iPath = sPath;
            iResources = resources;
            iXlsxErrorFile = bXlsxErrorFile;
            iReplace = bReplace;
        }

        public ErrorEnums importDataTables()
        {
            ErrorEnums retVal = ErrorEnums.eOk;
            // Rows are kept here rather than written at once, so an error on a later sheet leaves
            // every table untouched. Two sheets that match the same table leave the second one's
            // rows.
            Dictionary<DataTable, List<object[]>> imported = new Dictionary<DataTable, List<object[]>>();

            Excel.Application excelApp = new Excel.ApplicationClass();
            excelApp.Visible = false;
            excelApp.DisplayAlerts = false;
            Excel.Workbooks workBooks = excelApp.Workbooks;
            // Any exception while opening or reading sets eExcelCouldntOpenFile; the error entries
            // gathered up to then are still saved below.
            try
            {
                Excel.Workbook workBook = workBooks._Open(iPath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                List<string> sheetNames = new List<string>();
                for (int i = 1; i <= workBook.Worksheets.Count; i++)
                {
                    sheetNames.Add(((Excel.Worksheet)workBook.Sheets[i]).Name);
                }

                ToolboxLibrary library = new ToolboxLibrary();
                library.getTooboxResources();
                // Adds its entries to iErrors; any entry means no sheet is read.
                library.CheckSheetNameListOnImport(sheetNames, iErrors);
                if (iErrors.Count > 0)
                {
                    retVal = ErrorEnums.eExcelSheetNameError;
                }
                else
                {
                    for (int i = 0; i < sheetNames.Count; i++)
                    {
                        // The sheet is named as ApiExportHWItem names it.
                        ConfigurableItemBase item = iHwItem.ConfigurableItems.Find(delegate(ConfigurableItemBase cfgItem)
                        {
                            // A name longer than 31 characters is matched by its first 30, so a
                            // 40-character name matches a sheet holding those 30; a 31-character
                            // name is compared whole.
                            string sheetName = cfgItem.Name.Length > 31 ? cfgItem.Name.Substring(0, 30) : cfgItem.Name;
                            return sheetName.Equals(sheetNames[i], StringComparison.CurrentCultureIgnoreCase);
                        });
                        DataTable dt = item == null ? null : (item as CfgItemHoleWizDataTable).DataTable;
                        if (dt != null)
                        {
                            // Excel numbers sheets from 1, so list index i is sheet i + 1.
                            imported[dt] = iReadSheet((Excel.Worksheet)workBook.Sheets[i + 1], dt);
                        }
                        else if (!sheetNames[i].StartsWith("Sheet"))
                        {
                            // Excel's default sheets (Sheet1...) are left alone, as CheckSheetNameListOnImport leaves them.
                            iErrors.AddError("Sheet: no table of this name", "", sheetNames[i], "Sheet " + (i + 1));
                        }
                    }
                    if (iErrors.Count > 0)
                    {
                        retVal = ErrorEnums.eFailedDataError;
                    }
                }
                workBooks.Close();
                ComObjectUtil.ReleaseComObject(workBook);
            }
            catch (Exception)
            {
                retVal = ErrorEnums.eExcelCouldntOpenFile;
            }
            // Excel is quit before the application object is released until no references remain.
            ComObjectUtil.ReleaseComObject(workBooks);
            excelApp.Quit();
            while (ComObjectUtil.ReleaseComObject(excelApp) != 0) ;

            // The report is written even when opening failed; a failed save replaces the return
            // code with eFailedToSaveReportFile.
            if (iErrors.Count > 0 && iXlsxErrorFile)
            {
                try
                {
                    iErrors.SaveAs(Path.Combine(Path.GetDirectoryName(iPath), Path.GetFileNameWithoutExtension(iPath) + "_errors.xlsx"));
                }
                catch (Exception)
                {
                    retVal = ErrorEnums.eFailedToSaveReportFile;
                }
            }
            if (retVal != ErrorEnums.eOk)
            {
                return retVal;
            }

            // Reached only with no errors, once Excel is closed.
            foreach (KeyValuePair<DataTable, List<object[]>> table in imported)
            {
                iWriteRows(table.Key, table.Value);
            }
            iHwItem.IsDirty = true;
            iHwItem.Save();
            foreach (DataTable dt in imported.Keys)
            {
                // A table keeps its changes when saving it failed.
                if (dt.GetChanges() != null)
                {
                    retVal = ErrorEnums.eFailedToSaveFile;
                }
            }
            return retVal;
        }

        /// <summary>
        /// The caption ApiExportHWItem writes for a column, or null for a column it leaves out.
        /// </summary>
        private string iCaption(DataColumn column)
        {
            // Columns starting with sort_, and enabled1 and key, are left out of the export. The
            // sheet is neither expected to have them nor reported as lacking them.
            string name = column.ColumnName.ToLower();
            if (name.StartsWith("sort_") || name.Equals("enabled1") || name.Equals("key"))
            {
                return null;
            }
            string caption = column.Caption;
            iResources.ApiStringTranslator.TranslateString(column.ColumnName, ref caption);
            return caption;
        }

        private static string iCellValue(Excel.Worksheet sheet, int nRow, int nCol)
        {
            // Value2 gives the cell's raw value, such as a double for a number, turned into text
            // here and converted to the column's type later.
            object value = (sheet.Cells[nRow, nCol] as Excel.Range).Value2;
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// One array a record, indexed as the table's columns; a column that the sheet lacks stays null.
        /// </summary>
        private List<object[]> iReadSheet(Excel.Worksheet sheet, DataTable dt)
        {
            List<DataColumn> columns = new List<DataColumn>();
            // Captions are read from column 1 until the first empty cell, so a gap in row 1 ends
            // the column list.
            for (int c = 1; iCellValue(sheet, 1, c) != ""; c++)
            {
                string caption = iCellValue(sheet, 1, c);
                DataColumn column = null;
                // There is no break: when two columns share a caption, the last one wins.
                foreach (DataColumn dc in dt.Columns)
                {
                    if (caption.Equals(iCaption(dc)))
                    {
                        column = dc;
                    }
                }
                if (column == null)
                {
                    iErrors.AddError("Column: unexpected name", "", caption, sheet.Name + " row 1 column " + c);
                }
                // A null is added for an unknown caption so that list position c still matches
                // sheet column c + 1.
                columns.Add(column);
            }
            foreach (DataColumn dc in dt.Columns)
            {
                if (iCaption(dc) != null && !columns.Contains(dc))
                {
                    iErrors.AddError("Column: missing", iCaption(dc), "", sheet.Name + " row 1");
                }
            }

            List<object[]> rows = new List<object[]>();
            // Reading stops at the first row empty in every captioned column, unknown ones
            // included, so a blank row in the middle cuts off the rows below it.
            for (int r = 2; ; r++)
            {
                object[] values = new object[dt.Columns.Count];
                bool bEmpty = true;
                for (int c = 0; c < columns.Count; c++)
                {
                    string sVal = iCellValue(sheet, r, c + 1);
                    bEmpty = bEmpty && sVal == "";
                    if (columns[c] == null)
                    {
                        continue;
                    }
                    try
                    {
                        // The export writes Enabled as 1 or 0.
                        if (sVal == "")
                            values[columns[c].Ordinal] = DBNull.Value;
                        else if (columns[c].ColumnName.ToLower().Equals("enabled"))
                            values[columns[c].Ordinal] = Convert.ChangeType(sVal != "0", columns[c].DataType);
                        else
                            values[columns[c].Ordinal] = Convert.ChangeType(sVal, columns[c].DataType);
                    }
                    catch (Exception)
                    {
                        // The value stays null, but the entry alone stops the import.
                        iErrors.AddError("Cell: not a " + columns[c].DataType.Name, iCaption(columns[c]), sVal, sheet.Name + " row " + r + " column " + (c + 1));
                    }
                }
                if (bEmpty)
                {
                    return rows;
                }
                rows.Add(values);
            }
        }

        private void iWriteRows(DataTable dt, List<object[]> rows)
        {
            // Each sheet row is checked against the rows present at that moment, so a row added
            // just before counts too. A duplicate sheet row is added only once.
            if (!iReplace)
            {
                foreach (object[] values in rows)
                {
                    if (Array.Find(dt.Select(), delegate(DataRow dr) { return iHolds(dr, values); }) == null)
                    {
                        iAddRow(dt, values);
                    }
                }
                return;
            }
            int nRows = dt.Rows.Count;
            // Runs to the larger of the two counts. With 3 sheet rows and 5 table rows, rows 0 to
            // 2 are updated and rows 3 and 4 deleted. With 5 sheet rows and 3 table rows, rows 3
            // and 4 are added. nRows is taken before any row is added, so added rows are not
            // visited again.
            for (int r = 0; r < rows.Count || r < nRows; r++)
            {
                if (r >= rows.Count)
                {
                    dt.Rows[r].Delete();
                }
                else if (r >= nRows)
                {
                    iAddRow(dt, rows[r]);
                }
                else
                {
                    for (int c = 0; c < dt.Columns.Count; c++)
                    {
                        // Values already have the column's type, so Equals compares like types. A
                        // cell is set only when the sheet supplied it and it differs from the
                        // table value.
                        if (rows[r][c] != null && !rows[r][c].Equals(dt.Rows[r][c]))
                        {
                            dt.Rows[r][c] = rows[r][c];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null entries are skipped, so an array with no sheet values matches any row.
        /// </summary>
        private static bool iHolds(DataRow dr, object[] values)
        {
            for (int c = 0; c < values.Length; c++)
            {
                if (values[c] != null && !values[c].Equals(dr[c]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Columns with a null entry keep the defaults that NewRow gives them.
        /// </summary>
        private static void iAddRow(DataTable dt, object[] values)
        {
            DataRow dr = dt.NewRow();
            for (int c = 0; c < values.Length; c++)
            {
                if (values[c] != null)
                {
                    dr[c] = values[c];
                }
            }
            dt.Rows.Add(dr);
        }
    }
}

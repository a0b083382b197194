using System;
using System.Collections.Generic;
using sldtoolboxdata;
using Excel = Microsoft.Office.Interop.Excel;

namespace sldtoolboxconfigureaddin
{
    /// <summary>
    /// What doesn't fit in a hole-wizard import: one entry per sheet, column or value, with what
    /// was expected, what was found and where.
    /// </summary>
    public class importDataTableError
    {
        List<string[]> iErrors = new List<string[]>();

        public void AddError(string sText, string sExpected, string sActual, string sSheetPos)
        {
            iErrors.Add(new string[] { sText, sExpected, sActual, sSheetPos });
        }

        internal int Count
        {
            get { return iErrors.Count; }
        }

        /// <summary>
        /// Writes the entries to a new workbook, as text: row 1 the captions, then one row an entry.
        /// </summary>
        internal void SaveAs(string sFilename)
        {
            Excel.Application excelApp = new Excel.ApplicationClass();
            excelApp.Visible = false;
            excelApp.DisplayAlerts = false;
            Excel.Workbooks workBooks = excelApp.Workbooks;
            Excel.Workbook workBook = workBooks.Add(Type.Missing);
            Excel.Worksheet workSheet = (Excel.Worksheet)workBook.Sheets[1];
            workSheet.Name = "Errors";
            workSheet.Range["A1", "D" + (iErrors.Count + 1)].NumberFormat = "@";
            workSheet.Range["A1", "D1"].set_Value(Type.Missing, new string[] { "Error", "Expected", "Actual", "Position" });
            for (int i = 0; i < iErrors.Count; i++)
            {
                workSheet.Range["A" + (i + 2), "D" + (i + 2)].set_Value(Type.Missing, iErrors[i]);
            }
            workBook.Close(true, sFilename, Type.Missing);
            workBooks.Close();
            ComObjectUtil.ReleaseComObject(workSheet);
            ComObjectUtil.ReleaseComObject(workBook);
            ComObjectUtil.ReleaseComObject(workBooks);
            excelApp.Quit();
            while (ComObjectUtil.ReleaseComObject(excelApp) != 0) ;
        }
    }
}

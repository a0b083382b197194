// Stand-in for Excel automation (Microsoft.Office.Interop.Excel). Excel is a host program and
// does not run here: this plain replacement keeps workbooks, worksheets and cells in memory,
// and reads and writes the .xlsx files, through the ClosedXML package. It declares only the
// members that src calls. A multi-cell Range reads the value and format of its first cell,
// and Worksheets.Add adds one sheet whatever the count asked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFindLookIn { xlValues }
    public enum XlLookAt { xlWhole }
    public enum XlSearchOrder { xlByRows }
    public enum XlSearchDirection { xlNext }

    public interface _Application
    {
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        void Quit();
    }

    // Lets callers write "new Application()", which creates an ApplicationClass.
    [ComImport, Guid("6f1d2c4e-93a8-4b57-b0e2-5c7a9d13f846"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
        bool DisplayAlerts { get; set; }
        Sheets Worksheets { get; }
    }

    public class ApplicationClass : Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        // The sheets of the active workbook, the one last added or opened.
        public Sheets Worksheets { get { return Workbooks.Active.Worksheets; } }
        // Closes every workbook without saving.
        public void Quit() { Workbooks.Close(); }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> Books = new List<Workbook>();
        internal Workbook Active { get { return Books.Last(); } }

        // A new workbook holds one empty sheet, "Sheet1".
        public Workbook Add(object template)
        {
            XLWorkbook book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return Opened(new Workbook(this, book, null));
        }

        public Workbook Open(string filename, params object[] options)
        {
            return Opened(new Workbook(this, new XLWorkbook(filename), filename));
        }

        public Workbook _Open(string filename, params object[] options)
        {
            return Open(filename);
        }

        // Closes every workbook without saving.
        public void Close() { Books.Clear(); }

        Workbook Opened(Workbook workbook)
        {
            Books.Add(workbook);
            return workbook;
        }
    }

    public interface _Workbook
    {
        Sheets Sheets { get; }
        void Close(object saveChanges, object filename, object routeWorkbook);
    }

    public class Workbook : _Workbook
    {
        readonly Workbooks owner;
        internal readonly XLWorkbook Book;
        string path;

        internal Workbook(Workbooks owner, XLWorkbook book, string path)
        {
            this.owner = owner;
            Book = book;
            this.path = path;
        }

        public Sheets Sheets { get { return new Sheets(this); } }
        public Sheets Worksheets { get { return Sheets; } }

        // Saves to the file the workbook was opened from or last saved as.
        public void Save() { SaveAs(path); }

        internal void SaveAs(string filename)
        {
            Book.SaveAs(filename);
            path = filename;
        }

        // With saveChanges true, saves first: under filename when one is given.
        public void Close(object saveChanges, object filename, object routeWorkbook)
        {
            if (true.Equals(saveChanges))
                SaveAs(filename as string ?? path);
            owner.Books.Remove(this);
        }
    }

    public class Sheets
    {
        readonly Workbook workbook;

        internal Sheets(Workbook workbook) { this.workbook = workbook; }

        public int Count { get { return workbook.Book.Worksheets.Count; } }

        // A sheet by its 1-based position or by its name.
        public object this[object index]
        {
            get
            {
                string name = index as string;
                return new Worksheet(workbook, name != null ? workbook.Book.Worksheet(name) : workbook.Book.Worksheet(Convert.ToInt32(index)));
            }
        }

        // Adds a sheet before or after the given one, else before the active sheet, and activates it.
        public object Add(object before, object after, object count, object type)
        {
            int position;
            if (before is Worksheet)
                position = ((Worksheet)before).Sheet.Position;
            else if (after is Worksheet)
                position = ((Worksheet)after).Sheet.Position + 1;
            else
                position = ActiveSheet().Position;
            int number = 1;
            while (workbook.Book.Worksheets.Any(s => s.Name == "Sheet" + number))
                number++;
            Worksheet added = new Worksheet(workbook, workbook.Book.AddWorksheet("Sheet" + number, position));
            added.Activate();
            return added;
        }

        IXLWorksheet ActiveSheet()
        {
            return workbook.Book.Worksheets.FirstOrDefault(s => s.TabActive) ?? workbook.Book.Worksheet(1);
        }
    }

    public interface _Worksheet
    {
        Range Cells { get; }
        void Activate();
        Range get_Range(object cell1, object cell2);
    }

    public class Worksheet : _Worksheet
    {
        readonly Workbook workbook;
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            this.workbook = workbook;
            Sheet = sheet;
        }

        public string Name { get { return Sheet.Name; } set { Sheet.Name = value; } }

        // Cells[row, column] and Range[cell1, cell2] both index the whole sheet.
        public Range Cells { get { return new Range(Sheet.AsRange()); } }
        public Range Range { get { return Cells; } }

        public Range get_Range(object cell1, object cell2) { return Cells[(string)cell1, cell2]; }

        public void Activate() { Sheet.SetTabActive(); }

        public void Delete() { Sheet.Delete(); }

        // Saves the whole workbook under filename.
        public void SaveAs(string filename, params object[] options) { workbook.SaveAs(filename); }
    }

    public class Range
    {
        readonly IXLRange range;

        internal Range(IXLRange range) { this.range = range; }

        // The one cell at row and column, counted from 1 at this range's first cell.
        public object this[int row, int column]
        {
            get { return new Range(range.Cell(row, column).AsRange()); }
            set { Put(range.Cell(row, column), value); }
        }

        // The rectangle between two "A1" addresses, or the one cell when cell2 is missing.
        public Range this[string cell1, object cell2]
        {
            get { return new Range(range.Range(cell1 + ":" + (cell2 as string ?? cell1))); }
        }

        public int Row { get { return range.RangeAddress.FirstAddress.RowNumber; } }

        public object Value2
        {
            get { return Get(range.FirstCell()); }
            set { set_Value(null, value); }
        }

        // A one-dimensional array fills the columns from the left; a single value fills every cell.
        public void set_Value(object type, object value)
        {
            int first = range.RangeAddress.FirstAddress.ColumnNumber;
            foreach (IXLCell cell in range.Cells())
                Put(cell, value is Array ? ((Array)value).GetValue(cell.Address.ColumnNumber - first) : value);
        }

        public string NumberFormat
        {
            get { return range.FirstCell().Style.NumberFormat.Format; }
            set { range.Style.NumberFormat.Format = value; }
        }

        // Empties the cells of their values and formats.
        public object Clear()
        {
            range.Clear();
            return null;
        }

        public Font Font { get { return new Font(range); } }

        public Range EntireColumn
        {
            get { return new Range(range.Worksheet.Range(1, range.RangeAddress.FirstAddress.ColumnNumber, XLHelper.MaxRowNumber, range.RangeAddress.LastAddress.ColumnNumber)); }
        }

        // Fits the width of the range's columns to their contents.
        public void AutoFit()
        {
            range.Worksheet.Columns(range.RangeAddress.FirstAddress.ColumnNumber, range.RangeAddress.LastAddress.ColumnNumber).AdjustToContents();
        }

        // The first cell, row by row, whose value is the whole of what, or null when none is.
        public Range Find(object what, object after, XlFindLookIn lookIn, XlLookAt lookAt, XlSearchOrder searchOrder, XlSearchDirection searchDirection, bool matchCase, params object[] options)
        {
            StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            IXLCell found = range.CellsUsed()
                .OrderBy(c => c.Address.RowNumber).ThenBy(c => c.Address.ColumnNumber)
                .FirstOrDefault(c => string.Equals(Convert.ToString(Get(c)), Convert.ToString(what), comparison));
            return found == null ? null : new Range(found.AsRange());
        }

        // As Excel gives it: a number as double, text as string, an empty cell as null.
        static object Get(IXLCell cell)
        {
            XLCellValue value = cell.Value;
            if (value.IsBlank)
                return null;
            if (value.IsBoolean)
                return value.GetBoolean();
            if (value.IsNumber || value.IsDateTime || value.IsTimeSpan)
                return value.GetUnifiedNumber();
            return value.ToString();
        }

        // As Excel does, text that reads as a number is kept as a number unless the cell is formatted as text ("@").
        static void Put(IXLCell cell, object value)
        {
            double number;
            string text = value as string;
            if (text != null && cell.Style.NumberFormat.Format != "@" && double.TryParse(text, out number))
                value = number;
            cell.Value = XLCellValue.FromObject(value);
        }
    }

    public class Font
    {
        readonly IXLRange range;

        internal Font(IXLRange range) { this.range = range; }

        public bool Bold
        {
            get { return range.FirstCell().Style.Font.Bold; }
            set { range.Style.Font.Bold = value; }
        }
    }
}

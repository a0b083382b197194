/*
 * These tests export hole-wizard items and toolbox parts to workbooks, change cells with
 * ClosedXML, and import them back. The results are checked through SQL on a TestDatabase or by
 * reloading the part. The library is expected to refuse Excel work when no Excel.Application key
 * exists under HKEY_CLASSES_ROOT. The constructor therefore creates that key and remembers whether
 * it did, so Dispose removes only a key it made. Dispose also puts back the static
 * ToolboxLibrary.PDMUtils, read when the instance was built, before disposing the database.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Microsoft.Win32;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    /// <summary>
    /// Excel export and import of hole-wizard items and toolbox parts. The workbooks are edited
    /// with ClosedXML, as a user edits them in Excel.
    /// </summary>
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// Item paths have three levels, joined by backslashes: standard, hole type, then item.
        /// </summary>
        private const string Counterbore = @"Test Metric\Counterbore Holes\Socket Head Cap Screw";
        private const string Tapped = @"Test Metric\Tapped Holes\Tapped Hole";
        private readonly TestDatabase _db = new TestDatabase();
        private readonly string _folder;
        private readonly string _parts;
        private readonly string _washer;
        private readonly string _bolt;
        /// <summary>
        /// Set to true only when the key was absent before this instance created it.
        /// </summary>
        private readonly bool _excelKeyCreated;
        private readonly PDMWEToolBoxUtils _pdmUtils = ToolboxLibrary.PDMUtils;
        private readonly SwDMApplication _app = new SwDMApplication();

        public ExcelTests()
        {
            _folder = Path.Combine(_db.DataFolder, "excel");
            Directory.CreateDirectory(_folder);
            _parts = Path.Combine(_db.DataFolder, "parts");
            _washer = Path.Combine(_parts, "ISO", "washer.sldprt");
            _bolt = Path.Combine(_parts, "ISO", "bolt.sldprt");
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey("Excel.Application"))
                _excelKeyCreated = key == null;
            // CreateSubKey opens the key if it already exists. Close releases the handle at once,
            // since only the key's presence matters.
            Registry.ClassesRoot.CreateSubKey("Excel.Application").Close();
        }

        public void Dispose()
        {
            // A key that was on the machine beforehand is left in place; only a key created here
            // is removed.
            if (_excelKeyCreated)
                Registry.ClassesRoot.DeleteSubKeyTree("Excel.Application", false);
            ToolboxLibrary.PDMUtils = _pdmUtils;
            _db.Dispose();
        }

        private string ExportHoleWizardItem(string sPath)
        {
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiExportHoleWizardItem(sPath, _folder));
            // The export names its workbook after the item path with backslashes turned into
            // underscores. Tapped, for example, gives "Test Metric_Tapped Holes_Tapped Hole.xlsx".
            return Path.Combine(_folder, sPath.Replace("\\", "_") + ".xlsx");
        }

        /// <summary>
        /// Writes the washer, with a "Finish" custom property, and the bolt into the parts folder.
        /// </summary>
        private void WriteParts()
        {
            Directory.CreateDirectory(Path.Combine(_parts, "ISO"));
            CustomPropertyDefinitions definitions = new CustomPropertyDefinitions();
            // The washer gets a "Finish" custom property, which the export is expected to show as
            // its own column after Size.
            definitions.AddCustomProperty(new CustomPropertyDefinition("Finish", CustomPropertyType.eInput, true, false, true, false, Guid.NewGuid()));
            TestParts.Write(_washer, _app, TestParts.WasherData(), definitions);
            TestParts.Bolt(_bolt, _app);
        }

        private ToolboxLibrary PartLibrary()
        {
            ToolboxLibrary library = new ToolboxLibrary();
            // The document manager is set before Initialize, so the library reads parts with the
            // same SwDMApplication that wrote them.
            library.setDocManager(_app);
            Assert.Equal(ErrorEnums.eOk, library.Initialize(_parts));
            return library;
        }

        private static void Edit(string file, Action<XLWorkbook> edit)
        {
            using (XLWorkbook workbook = new XLWorkbook(file))
            {
                edit(workbook);
                // The workbook is saved over the same file, which the import then reads.
                workbook.Save();
            }
        }

        /// <summary>
        /// Calls Export or Import of the internal PartNumberImportExport, with the headings named.
        /// </summary>
        private static object PartNumberImportExport(string method, string workbookFile, ToolboxFile file)
        {
            // PartNumberImportExport is not public, so it is reached by reflection. Its four
            // heading texts are set first, because the sheet's heading row uses these texts.
            Type type = typeof(ToolboxLibrary).Assembly.GetType("sldtoolboxdata.PartNumberImportExport");
            object importExport = Activator.CreateInstance(type);
            type.GetProperty("transTextPartNumber").SetValue(importExport, "Part Number");
            type.GetProperty("transTextPartNumberDescription").SetValue(importExport, "Description");
            type.GetProperty("transTextComment").SetValue(importExport, "Comment");
            type.GetProperty("transTextConfigName").SetValue(importExport, "Configuration Name");
            return type.GetMethod(method).Invoke(importExport, new object[] { workbookFile, file, null });
        }

        private double Number(string sql)
        {
            return Convert.ToDouble(_db.Scalar(sql));
        }

        [Fact]
        public void AHoleWizardItemExportsOneSheetATableAndImportsAChangedValue()
        {
            string file = ExportHoleWizardItem(Counterbore);
            string again = Directory.CreateDirectory(Path.Combine(_folder, "again")).FullName;
            // The second export goes to a subfolder, so the re-export at the end of this test
            // overwrites an existing workbook rather than writing a new one.
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiExportHoleWizardItem(Counterbore, again));

            using (XLWorkbook workbook = new XLWorkbook(file))
            {
                Assert.Equal(new[] { "Sizes", "Thread Data", "Screw Clearances" }, workbook.Worksheets.Select(s => s.Name));
                IXLWorksheet sizes = workbook.Worksheet("Sizes");
                Assert.Equal("HoleDia", sizes.Cell("C1").GetString());
                Assert.Equal("M5", sizes.Cell("B3").GetString());
                Assert.Equal("5.5", sizes.Cell("C3").GetString());
                Assert.Equal(4, sizes.LastRowUsed().RowNumber());
            }
            Edit(file, workbook =>
            {
                // Three changes: M5's HoleDia, a "0" in column A of row 4 (which the checks tie to
                // M6's Enabled flag), and M6's screw clearance row removed.
                workbook.Worksheet("Sizes").Cell("C3").Value = "5.7";
                workbook.Worksheet("Sizes").Cell("A4").Value = "0";
                workbook.Worksheet("Screw Clearances").Row(4).Delete();
            });

            ToolboxLibrary library = new ToolboxLibrary();
            // The third argument is true here and false in the test that keeps existing rows and
            // only adds new ones.
            Assert.Equal(ErrorEnums.eOk, library.ApiImportHoleWizardItem(Counterbore, file, true, false));

            Assert.Equal(5.7, Number("select [HoleDia] from [TM_data_cbore] where [Size]='M5'"));
            Assert.Equal(0, Number("select [Enabled] from [TM_data_cbore] where [Size]='M6'"));
            Assert.Equal(3, Number("select count(*) from [TM_data_cbore]"));
            Assert.Equal(0, Number("select count(*) from [TM_DATA_HW_SCREWCLEARANCES] where [Size]='M6'"));
            Assert.Equal(2, Number("select count(*) from [TM_DATA_HW_SCREWCLEARANCES]"));

            // The same library exports the imported value again, over the workbook of the first
            // export, whose sheet of screw clearances has a row more than the table now.
            Assert.Equal(ErrorEnums.eOk, library.ApiExportHoleWizardItem(Counterbore, again));
            // After the re-export, the Screw Clearances sheet in the reused workbook ends at row
            // 3. The row removed from the table does not survive from the earlier file.
            using (XLWorkbook workbook = new XLWorkbook(Path.Combine(again, Path.GetFileName(file))))
            {
                Assert.Equal(new[] { "Sizes", "Thread Data", "Screw Clearances" }, workbook.Worksheets.Select(s => s.Name));
                Assert.Equal("5.7", workbook.Worksheet("Sizes").Cell("C3").GetString());
                Assert.Equal(3, workbook.Worksheet("Screw Clearances").LastRowUsed().RowNumber());
            }
        }

        [Fact]
        public void AnExportThatCannotWriteItsWorkbookFails()
        {
            // A folder stands where the workbook should be written.
            Directory.CreateDirectory(Path.Combine(_folder, "Test Metric_Tapped Holes_Tapped Hole.xlsx"));

            Assert.Equal(ErrorEnums.eExceptionCaught, new ToolboxLibrary().ApiExportHoleWizardItem(Tapped, _folder));
        }

        [Fact]
        public void WithoutReplacingOnlyRowsTheTableLacksAreAdded()
        {
            // A tapped hole has two tables: Sizes and Thread Data.
            string file = ExportHoleWizardItem(Tapped);
            // The single Sizes row with pitch 0.5 in column 3 gets a new value in column 4.
            // Without replacing, the import adds that row beside the old one: M4 with pitch 0.5
            // then counts 2, and the table grows to 4 rows.
            Edit(file, workbook => workbook.Worksheet("Sizes").RowsUsed().Single(r => r.Cell(3).GetString() == "0.5").Cell(4).Value = "3.6");

            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiImportHoleWizardItem(Tapped, file, false, false));

            Assert.Equal(4, Number("select count(*) from [TM_data_tap]"));
            Assert.Equal(2, Number("select count(*) from [TM_data_tap] where [Size]='M4' and [Pitch]='0.5'"));
            Assert.Equal(3, Number("select count(*) from [TM_data_thrd]"));
        }

        [Fact]
        public void AWrongSheetNameIsRefusedAndReportedInTheErrorWorkbook()
        {
            string file = ExportHoleWizardItem(Counterbore);
            Edit(file, workbook =>
            {
                // The value change is made on the renamed sheet too. The check below shows that a
                // refused import writes none of it.
                workbook.Worksheet("Sizes").Name = "Size";
                workbook.Worksheet("Size").Cell("C3").Value = "5.7";
            });

            // The fourth argument is true only here, in the test that expects an _errors workbook.
            Assert.Equal(ErrorEnums.eExcelSheetNameError, new ToolboxLibrary().ApiImportHoleWizardItem(Counterbore, file, true, true));

            Assert.Equal(5.5, Number("select [HoleDia] from [TM_data_cbore] where [Size]='M5'"));
            // The error workbook sits beside the imported one, with "_errors" added to its name.
            // Its row 2 has the expected sheet name in column B and the name found in column C.
            using (XLWorkbook errors = new XLWorkbook(Path.Combine(_folder, Path.GetFileNameWithoutExtension(file) + "_errors.xlsx")))
            {
                IXLWorksheet sheet = errors.Worksheet(1);
                Assert.Equal(2, sheet.LastRowUsed().RowNumber());
                Assert.Equal("Sizes", sheet.Cell("B2").GetString());
                Assert.Equal("Size", sheet.Cell("C2").GetString());
            }
        }

        [Fact]
        public void AnUnknownColumnOrAValueOfTheWrongTypeWritesNothing()
        {
            string file = ExportHoleWizardItem(Counterbore);
            Edit(file, workbook =>
            {
                // A valid change is mixed in with the text "wide" in D3 and an unknown heading
                // "Minor" on Thread Data. The valid change must not be written either.
                workbook.Worksheet("Sizes").Cell("C3").Value = "5.7";
                workbook.Worksheet("Sizes").Cell("D3").Value = "wide";
                workbook.Worksheet("Thread Data").Cell("E1").Value = "Minor";
            });

            Assert.Equal(ErrorEnums.eFailedDataError, new ToolboxLibrary().ApiImportHoleWizardItem(Counterbore, file, true, false));

            Assert.Equal(5.5, Number("select [HoleDia] from [TM_data_cbore] where [Size]='M5'"));
            Assert.False(File.Exists(Path.Combine(_folder, Path.GetFileNameWithoutExtension(file) + "_errors.xlsx")));
        }

        [Fact]
        public void WithoutExcelNothingIsExportedOrImported()
        {
            string file = ExportHoleWizardItem(Counterbore);
            // Removing the key stands for a machine without Excel. The finally block restores it,
            // so Dispose still sees the key it expects.
            Registry.ClassesRoot.DeleteSubKeyTree("Excel.Application", false);
            try
            {
                ToolboxLibrary library = new ToolboxLibrary();
                Assert.Equal(ErrorEnums.errMicrosoftExcelNotInstalled, library.ApiImportHoleWizardItem(Counterbore, file, true, false));
                Assert.Equal(ErrorEnums.errMicrosoftExcelNotInstalled, library.ApiExportHoleWizardItem(Tapped, _folder));
            }
            finally
            {
                Registry.ClassesRoot.CreateSubKey("Excel.Application").Close();
            }
        }
    
        [Fact]
        public void APartExportsItsConfigurationsAndImportsAChangedPartNumber()
        {
            WriteParts();
            ToolboxFile file = TestParts.Load(_washer, _app);
            // The arguments go in this order: part number, description, configuration name,
            // comment. The export is expected to place them in columns D, E and F of each
            // configuration's row.
            file.IPartNumbers.Add("W-6", "Washer 6", "Washer M6", "");
            file.IPartNumbers.Add("W-8", "Washer 8", "Washer M8", "");
            Assert.Equal(ErrorEnums.eOk, file.Save());
            ToolboxLibrary library = PartLibrary();

            Assert.Equal(ErrorEnums.eOk, library.ApiExportToolboxItem(_washer, _folder));
            // A file stands where the folder should be.
            Assert.NotEqual(ErrorEnums.eOk, library.ApiExportToolboxItem(_washer, _bolt));

            // The part export names the workbook after the part's title.
            string workbookFile = Path.Combine(_folder, "Plain Washer ISO 7089.xlsx");
            using (XLWorkbook workbook = new XLWorkbook(workbookFile))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                // Row 1 holds the title and row 2 the part number id in column B. Row 4 holds the
                // headings, and rows 6 to 8 hold one row per configuration.
                Assert.Equal("Plain Washer ISO 7089", sheet.Cell("B1").GetString());
                Assert.Equal("TEST_WASHER_PN", sheet.Cell("B2").GetString());
                Assert.Equal(new[] { "Size", "Finish", "Comment", "Part Number", "Description", "Configuration Name" },
                    sheet.Row(4).CellsUsed().Select(c => c.GetString()));
                Assert.Equal(new[] { "Washer M6", "Washer M8", "Washer M10" }, new[] { 6, 7, 8 }.Select(r => sheet.Cell(r, 6).GetString()));
                Assert.Equal("W-8", sheet.Cell("D7").GetString());
                Assert.Equal("Washer 8", sheet.Cell("E7").GetString());
                Assert.Equal(8, sheet.LastRowUsed().RowNumber());
            }
            Edit(workbookFile, workbook =>
            {
                // Row 7 is Washer M8. Its part number and its Finish cell are changed.
                workbook.Worksheet(1).Cell("D7").Value = "W-8B";
                workbook.Worksheet(1).Cell("B7").Value = "zinc";
            });

            // Given a folder, the import reads the workbook that the export named.
            Assert.Equal(ErrorEnums.eOk, library.ApiImportToolboxItem(_washer, _folder));

            file = TestParts.Load(_washer, _app);
            Assert.Equal("W-8B", file.IPartNumbers.GetPartNumberByConfigName("Washer M8").PartNumberValue);
            // GridValues holds name=value entries separated by '^'. The imported Finish value
            // appears among them as "Finish=zinc".
            Assert.Contains("Finish=zinc", file.IPartNumbers.GetPartNumberByConfigName("Washer M8").GridValues.Split('^'));
            Assert.Equal("W-6", file.IPartNumbers.GetPartNumberByConfigName("Washer M6").PartNumberValue);
            // Washer M10 had no part number in the workbook, and the import adds none for it, so
            // the count stays at 2.
            Assert.Equal(2, file.IPartNumbers.Count);
        }

        [Fact]
        public void PartNumbersExportEveryConfigurationAndImportEachCustomPropertyFromItsColumn()
        {
            Directory.CreateDirectory(Path.Combine(_parts, "ISO"));
            CustomPropertyDefinitions definitions = new CustomPropertyDefinitions();
            foreach (string name in new[] { "Finish", "Grade" })
                definitions.AddCustomProperty(new CustomPropertyDefinition(name, CustomPropertyType.eInput, true, false, true, false, Guid.NewGuid()));
            TestParts.Write(_washer, _app, TestParts.WasherData(), definitions);
            ToolboxFile file = TestParts.Load(_washer, _app);
            // The solve table is taken before the import. The final check reads this same object,
            // so the import is expected to write into it.
            System.Data.DataTable table = file.Solver.getSolveTable();
            string workbookFile = Path.Combine(_folder, "washer.xlsx");

            Assert.Equal(true, PartNumberImportExport("Export", workbookFile, file));
            using (XLWorkbook workbook = new XLWorkbook(workbookFile))
            {
                IXLWorksheet sheet = workbook.Worksheet(1);
                Assert.Equal(new[] { "Size", "Finish", "Grade", "Comment", "Part Number", "Description", "Configuration Name" },
                    sheet.Row(4).CellsUsed().Select(c => c.GetString()));
                Assert.Equal(new[] { "Washer M6", "Washer M8", "Washer M10" }, new[] { 6, 7, 8 }.Select(r => sheet.Cell(r, 7).GetString()));
            }
            Edit(workbookFile, workbook =>
            {
                workbook.Worksheet(1).Cell("B7").Value = "zinc";
                workbook.Worksheet(1).Cell("C7").Value = "A2";
            });

            Assert.Equal(ErrorEnums.eOk, PartNumberImportExport("Import", workbookFile, file));

            // Row 1 of the table is Washer M8. Columns 1 and 2 are Finish and Grade, in the order
            // of the workbook's headings after Size.
            Assert.Equal(new object[] { "zinc", "A2" }, new[] { 1, 2 }.Select(c => table.Rows[1][c]));
        }

        [Fact]
        public void AWorkbookOfAnotherPartIsRefused()
        {
            WriteParts();
            ToolboxLibrary library = PartLibrary();
            Assert.Equal(ErrorEnums.eOk, library.ApiExportToolboxItem(_bolt, _folder));
            string workbookFile = Path.Combine(_folder, "Hex Bolt ISO 4017.xlsx");
            // The bolt's workbook gets a part number so that it carries data the washer could take
            // in. Then it is given to the washer's import.
            Edit(workbookFile, workbook => workbook.Worksheet(1).Cell("D6").Value = "B-620");

            // Here the import is passed the workbook file itself rather than a folder. It refuses
            // a workbook that was exported from another part.
            Assert.Equal(ErrorEnums.errExcelImportWrongFile, library.ApiImportToolboxItem(_washer, workbookFile));

            // The refused import leaves the washer with no part numbers.
            Assert.Equal(0, TestParts.Load(_washer, _app).IPartNumbers.Count);
        }
    }
}

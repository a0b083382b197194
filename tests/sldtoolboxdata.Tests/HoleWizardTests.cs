/*
 * Exercises the hole wizard side of ToolboxLibrary against a throwaway database from TestDatabase:
 * enabling standards, hole types, items and sizes, copying and deleting standards, exporting an
 * item to a workbook, and the DbRecordset that a copy adds its standard through. Most checks use a
 * new ToolboxLibrary, so a state read comes from what earlier calls wrote to the database rather
 * than from one library's memory. Tests that touch part folders first create them under the data
 * folder's browser folder and then initialize a library on that folder. Assertions on results go
 * through SQL against the same database, and Dispose releases it after each test.
 */
using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Microsoft.Win32;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class HoleWizardTests : IDisposable
    {
        /// <summary>
        /// Standard is the root standard of the test data; Tapped is a full standard\type\item
        /// path, used by every size helper below.
        /// </summary>
        private const string Standard = "Test Metric";
        private const string Tapped = @"Test Metric\Tapped Holes\Tapped Hole";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database.
        /// </summary>
        private readonly TestDatabase _db = new TestDatabase();

        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>The state read by a library that loads the hole wizard afresh.</summary>
        private static CheckBoxTriState_e State(string sPath)
        {
            CheckBoxTriState_e eState = CheckBoxTriState_e.eIndeterminate;
            // The call must return eOk before its state is used, so a failed lookup fails the test
            // instead of returning the seed value.
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().GetEnabledForHoleWizardItem(sPath, ref eState));
            return eState;
        }

        private static void AssertSizeEnabled(bool bExpected, string sSize, string sPitch)
        {
            // Seeded with the opposite of the expected value, so the final check passes only if
            // the call actually writes the flag.
            bool bEnabled = !bExpected;
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().GetEnabledForHoleWizardSizeItem(Tapped, sSize, sPitch, ref bEnabled));
            Assert.Equal(bExpected, bEnabled);
        }

        private int Count(string sql)
        {
            return Convert.ToInt32(_db.Scalar(sql));
        }

        /// <summary>A library on the data folder's browser folder (AppUtils.GetToolboxFolder), with a folder per standard.</summary>
        private ToolboxLibrary LibraryWithFolders(params string[] folders)
        {
            // The folders exist before Initialize reads the toolbox folder.
            foreach (string folder in folders)
                Directory.CreateDirectory(Path.Combine(_db.DataFolder, "browser", folder));
            ToolboxLibrary library = new ToolboxLibrary();
            Assert.Equal(ErrorEnums.eOk, library.Initialize(AppUtils.GetToolboxFolder()));
            return library;
        }

        [Fact]
        public void StandardsTypesAndItemsAreEnabledWithTheirAncestors()
        {
            // Disabling the standard carries down: the standard and its hole types read eFalse and
            // the sum of Enabled over every TM_SCREWS row is 0.
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().SetEnabledForHoleWizardItem(Standard, false));
            Assert.Equal(CheckBoxTriState_e.eFalse, State(Standard));
            Assert.Equal(CheckBoxTriState_e.eFalse, State(@"Test Metric\Counterbore Holes"));
            Assert.Equal(0, Count("select sum([Enabled]) from [TM_SCREWS]"));

            // Enabling one item makes its type fully on while the tapped type stays off, so the
            // standard rolls up to eIndeterminate.
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().SetEnabledForHoleWizardItem(@"Test Metric\Counterbore Holes\Socket Head Cap Screw", true));
            Assert.Equal(CheckBoxTriState_e.eTrue, State(@"Test Metric\Counterbore Holes"));
            Assert.Equal(CheckBoxTriState_e.eFalse, State(Tapped));
            Assert.Equal(CheckBoxTriState_e.eIndeterminate, State(Standard));

            // Once both types are on, the standard reads eTrue and its own row in standards holds
            // 1.
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().SetEnabledForHoleWizardItem(@"Test Metric\Tapped Holes", true));
            Assert.Equal(CheckBoxTriState_e.eTrue, State(Standard));
            Assert.Equal(1, Count("select [Enabled] from [standards] where [Name]='Test Metric'"));
        }

        [Fact]
        public void ASizeIsEnabledByItsSizeAndPitch()
        {
            // Only the M4 row with pitch 0.5 is switched off; M4 with pitch 0.7 stays on, and
            // exactly one TM_data_tap row has Enabled=0.
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().SetEnabledForHoleWizardSizeItem(Tapped, "M4", "0.5", false));

            AssertSizeEnabled(false, "M4", "0.5");
            AssertSizeEnabled(true, "M4", "0.7");
            Assert.Equal(1, Count("select count(*) from [TM_data_tap] where [Enabled]=0"));
        }

        [Fact]
        public void MissingStandardsItemsAndSizesAreInvalidArguments()
        {
            ToolboxLibrary library = new ToolboxLibrary();
            CheckBoxTriState_e eState = CheckBoxTriState_e.eTrue;
            bool bEnabled = true;
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.GetEnabledForHoleWizardItem("No Standard", ref eState));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.SetEnabledForHoleWizardItem(@"Test Metric\Tapped Holes\No Item", false));
            // A size call on a path that stops at a hole type, with no item, is refused.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.SetEnabledForHoleWizardSizeItem(@"Test Metric\Tapped Holes", "M4", "0.7", false));
            // An unknown size is refused and leaves the ref flag at its seeded true.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.GetEnabledForHoleWizardSizeItem(Tapped, "M9", "0.7", ref bEnabled));
            Assert.True(bEnabled);
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.CopyHoleWizardStandard("No Standard", "Copy"));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.DeleteHoleWizardStandard("No Standard", false));
        }

        [Fact]
        public void ACopiedStandardHasTablesOfItsOwn()
        {
            ToolboxLibrary library = LibraryWithFolders(Standard, "Copied Std");
            // A part file name shorter than the standard's name and prefix does not stop the copy.
            _db.Execute("update [TM_SCREWS] set [Filename]='Tapped Hole.sldprt' where [ID]='TM_TAP'");

            // The copy gets its own tables, so changes to its item and to its M5 counterbore size,
            // given with an empty pitch, leave the source untouched.
            Assert.Equal(ErrorEnums.eOk, library.CopyHoleWizardStandard(Standard, "Copied Std"));
            Assert.Equal(ErrorEnums.eOk, library.SetEnabledForHoleWizardItem(@"Copied Std\Tapped Holes\Tapped Hole", false));
            Assert.Equal(ErrorEnums.eOk, library.SetEnabledForHoleWizardSizeItem(@"Copied Std\Counterbore Holes\Socket Head Cap Screw", "M5", "", false));

            Assert.Equal(CheckBoxTriState_e.eFalse, State(@"Copied Std\Tapped Holes\Tapped Hole"));
            Assert.Equal(CheckBoxTriState_e.eTrue, State(Tapped));
            // A copy is not protected, and its counterbore sizes sit in a USER0_ prefixed table:
            // the one disabled M5 row is there, none in TM_data_cbore.
            Assert.Equal(0, Count("select [Protected] from [standards] where [Name]='Copied Std'"));
            Assert.Equal(1, Count("select count(*) from [USER0_TM_data_cbore] where [Enabled]=0"));
            Assert.Equal(0, Count("select count(*) from [TM_data_cbore] where [Enabled]=0"));

            // A target that differs from an existing standard only in letter case makes the copy
            // fail with eExceptionCaught, and standards still holds only two rows.
            Assert.Equal(ErrorEnums.eExceptionCaught, library.CopyHoleWizardStandard(Standard, "copied std"));
            Assert.Equal(2, Count("select count(*) from [standards]"));
        }

        /// <summary>The export reads an item's tables as the hole wizard loads them.</summary>
        [Fact]
        public void AnItemsTablesLoadWhateverTheirColumnsAreNamed()
        {
            // Drops Enabled from the thread table, renames ThreadDepth to a name with a space and
            // points the sort field at it, so the export must go by the columns the tables have.
            _db.Execute("alter table [TM_data_thrd] drop column [Enabled]; alter table [TM_data_tap] rename column [ThreadDepth] to [Value Interval]; update [TM_SCREWS] set [DataTableSortField]='Value Interval' where [ID]='TM_TAP'");
            // True only when the key was missing, so the finally block deletes just a key this
            // test created and leaves an existing one.
            bool bExcelKeyCreated = Registry.ClassesRoot.OpenSubKey("Excel.Application") == null;
            // The export runs with an Excel.Application class key present; CreateSubKey opens it
            // when it already exists.
            Registry.ClassesRoot.CreateSubKey("Excel.Application").Close();
            try
            {
                Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiExportHoleWizardItem(Tapped, _db.DataFolder));
            }
            finally
            {
                if (bExcelKeyCreated)
                    Registry.ClassesRoot.DeleteSubKeyTree("Excel.Application", false);
            }

            // The workbook is named after the item path with each backslash turned into an
            // underscore, giving Test Metric_Tapped Holes_Tapped Hole.xlsx in the data folder.
            using (XLWorkbook workbook = new XLWorkbook(Path.Combine(_db.DataFolder, Tapped.Replace("\\", "_") + ".xlsx")))
            {
                Assert.Equal(new[] { "Sizes", "Thread Data" }, workbook.Worksheets.Select(s => s.Name));
                // The Sizes sheet carries the renamed column as its header in E1, and the thread
                // sheet still fills through row 4 without an Enabled column.
                Assert.Equal("Value Interval", workbook.Worksheet("Sizes").Cell("E1").GetString());
                Assert.Equal(4, workbook.Worksheet("Thread Data").LastRowUsed().RowNumber());
            }
        }

        /// <summary>The editable recordset a copy adds its standard through.</summary>
        [Fact]
        public void ARowAddedToAnEditableRecordsetGetsItsKeyAndTheRecordsetRewinds()
        {
            using (DbRecordset rs = new DbRecordset(AppUtils.Database))
            using (DbRecordset other = new DbRecordset(AppUtils.Database))
            {
                Assert.True(rs.Open("Select * from standards order by [name]", false));
                // A second recordset is opened and closed on the same database before the add on
                // rs.
                Assert.True(other.Open("Select * from TM_CATEGORIES", false));
                other.Close();

                rs.AddNew();
                rs.SetFieldValue("Name", "Added Std");
                // After Update, rs reports the key the database gave the new row, matched against
                // a direct query.
                Assert.True(rs.Update());
                Assert.Equal(Count("select [key] from [standards] where [Name]='Added Std'"), rs.GetFieldValueInt("key"));
                // Past the added row the recordset is at its end.
                rs.MoveNext();
                Assert.True(rs.IsEOF());

                // The added row is not slotted into name order: Added Std would sort first, yet
                // MoveFirst lands on Test Metric.
                rs.MoveFirst();
                Assert.False(rs.IsEOF());
                Assert.Equal(Standard, rs.GetFieldValue("Name"));
            }
        }

        [Fact]
        public void ADeletedStandardLosesItsTablesAndPartFolder()
        {
            ToolboxLibrary library = LibraryWithFolders(Standard, "Copied Std");
            Assert.Equal(ErrorEnums.eOk, library.CopyHoleWizardStandard(Standard, "Copied Std"));

            // Deleting with true removes the standard's row, every USER0 table and its folder
            // under browser.
            Assert.Equal(ErrorEnums.eOk, library.DeleteHoleWizardStandard("Copied Std", true));

            Assert.Equal(0, Count("select count(*) from [standards] where [Name]='Copied Std'"));
            Assert.Equal(0, Count("select count(*) from [sqlite_master] where [name] like 'USER0%'"));
            Assert.False(Directory.Exists(Path.Combine(_db.DataFolder, "browser", "Copied Std")));
            // A fresh library on the same folder no longer lists the deleted copy but still lists
            // the source standard.
            ToolboxLibrary reloaded = new ToolboxLibrary();
            Assert.Equal(ErrorEnums.eOk, reloaded.Initialize(AppUtils.GetToolboxFolder()));
            Assert.Null(reloaded.GetDirectory(AppUtils.GetToolboxFolder() + "Copied Std"));
            Assert.NotNull(reloaded.GetDirectory(AppUtils.GetToolboxFolder() + Standard));
        }

        [Fact]
        public void AProtectedStandardIsNotDeleted()
        {
            ToolboxLibrary library = LibraryWithFolders(Standard);

            // The protected source standard is refused with eFailedToDeleteFile, and its row and
            // folder both remain.
            Assert.Equal(ErrorEnums.eFailedToDeleteFile, library.DeleteHoleWizardStandard(Standard, true));

            Assert.Equal(1, Count("select count(*) from [standards] where [Name]='Test Metric'"));
            Assert.True(Directory.Exists(Path.Combine(_db.DataFolder, "browser", Standard)));
            CheckBoxTriState_e eState = CheckBoxTriState_e.eFalse;
            // The same library still answers for the standard after the refused delete.
            Assert.Equal(ErrorEnums.eOk, library.GetEnabledForHoleWizardItem(Standard, ref eState));
        }
    }
}

/*
 * Round-trips part numbers, custom configuration names and custom designations through a bolt part
 * written by TestParts, reloading the file from disk after each Save so only stored data is
 * checked. Part numbers are added through IPartNumbers, edited either through its methods or
 * directly in the solver's solve table, and read back by value, by configuration name or through a
 * solve. Custom names and designations are typed into solve table rows and kept either by marking
 * their collections dirty or by SaveFromSolveTable before Save. Each test gets a fresh folder with
 * a bolt part that carries a Finish input property.
 */
using System;
using System.Data;
using System.IO;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class PartNumberTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One document manager application per test, used both to write and to reload the part.
        /// </summary>
        private readonly SwDMApplication _app = new SwDMApplication();
        private readonly string _path;

        public PartNumberTests()
        {
            Directory.CreateDirectory(_folder);
            _path = Path.Combine(_folder, "bolt.sldprt");
            CustomPropertyDefinitions definitions = new CustomPropertyDefinitions();
            // Finish is an input custom property; the designation test resolves it to check values
            // kept per configuration.
            definitions.AddCustomProperty(new CustomPropertyDefinition("Finish", CustomPropertyType.eInput, true, false, true, false, Guid.NewGuid()));
            TestParts.Write(_path, _app, TestParts.BoltData(), definitions);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private ToolboxFile Reload()
        {
            return TestParts.Load(_path, _app);
        }

        [Fact]
        public void PartNumbersAddedAndSavedReadBackByConfigurationAndThroughASolve()
        {
            ToolboxFile file = Reload();
            IPartNumbers partNumbers = file.IPartNumbers;
            // The last argument is a ^-separated list of id=value pairs; the later solve reports
            // black as the comment.
            Assert.Equal(ErrorEnums.eOk, partNumbers.Add("B-620", "Hex bolt M6 x 20", "M6x1x20", "1=M6^3=20^998=black"));
            Assert.Equal(ErrorEnums.eOk, partNumbers.Add("B-830", "Hex bolt M8 x 30", "M8x1.25x30", "1=M8^3=30"));
            // A second number for a configuration that already has one gives eDuplicatePartNumber
            // and an empty number gives eInvalidPartNumber; neither is stored, so two remain.
            Assert.Equal(ErrorEnums.eDuplicatePartNumber, partNumbers.Add("B-831", "", "M8x1.25x30", ""));
            Assert.Equal(ErrorEnums.eInvalidPartNumber, partNumbers.Add("", "", "M10x1.5x30", ""));
            Assert.Equal(ErrorEnums.eOk, file.Save());

            file = Reload();
            Assert.Equal(2, file.IPartNumbers.Count);
            // Lookup by configuration name ignores case: m6x1x20 finds the M6x1x20 entry.
            Assert.Equal("B-620", file.IPartNumbers.GetPartNumberByConfigName("m6x1x20").PartNumberValue);
            Assert.Equal("Hex bolt M8 x 30", file.IPartNumbers.GetPartNumber("B-830").Description);

            IToolboxSolver solver = file.ISolver;
            // Solving size M6x1 at length 20 lands on that configuration and carries its part
            // number and comment.
            Assert.Equal(ErrorEnums.eOk, solver.SolveForSizeAndLength("M6x1", 20, false, ""));
            IToolboxSolve solve = solver.GetSolve(0);
            Assert.Equal("B-620", solve.PartNumber.PartNumberValue);
            Assert.Equal("black", solve.Comment);
        }

        [Fact]
        public void PartNumbersEditedAndRemovedStaySoAfterSaving()
        {
            ToolboxFile file = Reload();
            file.IPartNumbers.Add("B-620", "", "M6x1x20", "");
            file.IPartNumbers.Add("B-830", "", "M8x1.25x30", "");
            file.IPartNumbers.Add("B-1040", "", "M10x1.5x40", "");
            file.Save();

            file = Reload();
            IPartNumbers partNumbers = file.IPartNumbers;
            // Renames B-620 to B-621 with a new description; after reload only B-621 exists.
            Assert.Equal(ErrorEnums.eOk, partNumbers.UpdateOnEdit("B-620", "B-621", "Hex bolt M6 x 20", "M6x1x20", ""));
            Assert.Equal(ErrorEnums.eOk, partNumbers.Remove("B-830"));
            // Removing a number that is already gone gives eFailedToFindPartNumber.
            Assert.Equal(ErrorEnums.eFailedToFindPartNumber, partNumbers.Remove("B-830"));
            // the solve table is the grid the part numbers are edited in: a cleared one goes
            DataTable table = file.Solver.getSolveTable();
            // getFirstConfigNameRow returns a 1-based row as a string, hence the parse and the
            // minus one for the DataTable index.
            int row = int.Parse(file.getFirstConfigNameRow("M10x1.5x40")) - 1;
            Assert.Equal("B-1040", table.Rows[row][file.Solver.GetColumn(ColumnType.colPartNumber)]);
            // Clearing the grid cell makes Save drop B-1040, leaving one part number.
            table.Rows[row][file.Solver.GetColumn(ColumnType.colPartNumber)] = "";
            Assert.Equal(ErrorEnums.eOk, file.Save());

            file = Reload();
            Assert.Equal(1, file.IPartNumbers.Count);
            Assert.Equal("Hex bolt M6 x 20", file.IPartNumbers.GetPartNumber("B-621").Description);
            Assert.Null(file.IPartNumbers.GetPartNumber("B-620"));
            Assert.Null(file.IPartNumbers.GetPartNumberByConfigName("M10x1.5x40"));
        }

        // rule 999 without a column of its own (HIDDEN) and with one (DISABLED)
        [Theory]
        [InlineData("HIDDEN")]
        [InlineData("DISABLED")]
        public void PurgeDropsThePartNumbersOfConfigurationsThatNoLongerExist(string configNameType)
        {
            DataSet bolt = TestParts.BoltData();
            // Sets rule 999's Grid_Item_Type to the case value before the part is written, so each
            // run saves and purges under that setting.
            bolt.Tables["config"].Select("Grid_Item_Number = 999")[0]["Grid_Item_Type"] = configNameType;
            TestParts.Write(_path, _app, bolt, null);
            ToolboxFile file = Reload();
            file.IPartNumbers.Add("B-620", "", "M6x1x20", "");
            file.IPartNumbers.Add("B-830", "", "M8x1.25x30", "");
            file.IPartNumbers.Add("B-1260", "", "M12x1.75x60", "");
            // a configuration with a custom name keeps its part number
            file.AllowCustomConfigName = true;
            DataTable table = file.Solver.getSolveTable();
            // Renames the M8 configuration in the grid; the Dirty flag below makes Save store it.
            table.Rows[int.Parse(file.getFirstConfigNameRow("M8x1.25x30")) - 1][file.Solver.GetColumn(ColumnType.colConfigName)] = "Bolt-8-30";
            file.CustomConfigNames.Dirty = true;
            Assert.Equal(ErrorEnums.eOk, file.Save());
            // PurgeToolboxData runs on its own reloaded copy; the next reload shows B-1260 gone
            // while B-620 and the renamed B-830 remain.
            Reload().PurgeToolboxData(null, false);

            file = Reload();
            Assert.Equal(2, file.IPartNumbers.Count);
            Assert.Equal("B-620", file.IPartNumbers.GetPartNumberByConfigName("M6x1x20").PartNumberValue);
            Assert.Equal("B-830", file.IPartNumbers.GetPartNumberByConfigName("M8x1.25x30").PartNumberValue);
            // The custom name still finds its configuration after the purge.
            Assert.Equal(ErrorEnums.eOk, file.ISolver.SolveForGivenConfig("Bolt-8-30"));
            Assert.Equal("Bolt-8-30", file.ISolver.GetSolve(0).ConfigElements.ConfigName);
        }

        [Fact]
        public void ACustomConfigurationNameAndDesignationAreSavedAndShownInTheSolve()
        {
            ToolboxFile file = Reload();
            file.IPartNumbers.Add("B-830", "Hex bolt M8 x 30", "M8x1.25x30", "");
            // Both Allow flags and both Dirty flags are set so that Save writes the name and
            // designation typed into the row.
            file.AllowCustomConfigName = true;
            file.AllowCustomDesignation = true;
            DataTable table = file.Solver.getSolveTable();
            DataRow row = table.Rows[int.Parse(file.getFirstConfigNameRow("M8x1.25x30")) - 1];
            row[file.Solver.GetColumn(ColumnType.colConfigName)] = "Bolt-8-30";
            row[file.Solver.GetColumn(ColumnType.colDesignation)] = "ISO 4017 M8x30";
            file.CustomConfigNames.Dirty = true;
            file.CustomDesignations.Dirty = true;
            Assert.Equal(ErrorEnums.eOk, file.Save());

            file = Reload();
            IToolboxSolver solver = file.ISolver;
            Assert.Equal(ErrorEnums.eOk, solver.SolveForGivenConfig("Bolt-8-30"));
            IToolboxSolve solve = solver.GetSolve(0);
            Assert.Equal("Bolt-8-30", solve.ConfigElements.ConfigName);
            Assert.Equal("ISO 4017 M8x30", solve.Designation);
            Assert.Equal("B-830", solve.PartNumber.PartNumberValue);

            // a configuration's custom property value is kept under the name it is shown with
            int finish = file.Solver.RulesList.FindByName("Finish").RuleId;
            // Finish set to zinc while Bolt-8-30 is solved stays with that configuration: solving
            // M6x1 x 20 shows an empty value and solving Bolt-8-30 again brings zinc back.
            Assert.Equal(ErrorEnums.eOk, solver.Resolve(finish, "zinc"));
            solver.SolveForSizeAndLength("M6x1", 20, false, "");
            Assert.Equal("", file.Solver.GetRuleDefValue(finish));
            solver.SolveForGivenConfig("Bolt-8-30");
            Assert.Equal("zinc", file.Solver.GetRuleDefValue(finish));
        }

        [Fact]
        public void ACustomNameOrDesignationTakenFromTheSolveTableMarksTheFileAndCanBeResetUnread()
        {
            // each taken by its own SaveFromSolveTable, with nothing else changed in the file
            ToolboxFile file = Reload();
            DataRow row = file.Solver.getSolveTable().Rows[int.Parse(file.getFirstConfigNameRow("M8x1.25x30")) - 1];
            row[file.Solver.GetColumn(ColumnType.colConfigName)] = "Bolt-8-30";
            // No Allow or Dirty flag is set here; SaveFromSolveTable alone makes the following
            // Save write the name.
            file.CustomConfigNames.SaveFromSolveTable(file.Solver);
            Assert.Equal(ErrorEnums.eOk, file.Save());
            file = Reload();
            row = file.Solver.getSolveTable().Rows[int.Parse(file.getFirstConfigNameRow("M8x1.25x30")) - 1];
            row[file.Solver.GetColumn(ColumnType.colDesignation)] = "ISO 4017 M8x30";
            file.CustomDesignations.SaveFromSolveTable(file.Solver);
            Assert.Equal(ErrorEnums.eOk, file.Save());

            file = Reload();
            Assert.Equal("Bolt-8-30", file.CustomConfigNames.GetCustomConfigNameByConfigName("M8x1.25x30"));
            Assert.Equal("ISO 4017 M8x30", file.CustomDesignations.GetCustomDesignationByConfigName("M8x1.25x30"));
            // the only stored record set back to its default before the records were ever read
            file = Reload();
            // Both calls succeed, and a custom name equal to the configuration's own name then
            // reads back as empty.
            Assert.True(file.CustomConfigNames.AddOrUpdateCustomConfigNameRecord("M8x1.25x30", "M8x1.25x30"));
            Assert.True(file.CustomDesignations.AddOrUpdateCustomDesignationRecord("M8x1.25x30", "ISO 4017 - M8x1.25x30", "ISO 4017 - M8x1.25x30"));
            Assert.Equal("", file.CustomConfigNames.GetCustomConfigNameByConfigName("M8x1.25x30"));
        }
    }
}

/*
 * Checks how enabling and disabling a bolt's size, length and thread-display rows is stored. Each
 * test writes the bolt part into a new temporary folder, changes rows through a loaded
 * ToolboxFile, saves it, and then loads a second ToolboxFile from disk to read the stored state
 * back. The Dirty flag shows whether a change marked the data set, and the solver checks which
 * sizes and lengths are still offered. A refused change is expected to leave Dirty at None.
 */
using System;
using System.Data;
using System.IO;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    /// <summary>
    /// A file's size, length and thread-display items: set through the file, saved into the part
    /// and read back from a fresh load.
    /// </summary>
    public class ConfigurableItemTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly SwDMApplication _app = new SwDMApplication();
        private readonly string _boltPath;

        public ConfigurableItemTests()
        {
            Directory.CreateDirectory(_folder);
            _boltPath = Path.Combine(_folder, "bolt.sldprt");
            TestParts.Bolt(_boltPath, _app);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Each call loads a new ToolboxFile, so "again" in the tests reads what Save wrote to disk
        /// and not in-memory state.
        /// </summary>
        private ToolboxFile Bolt()
        {
            return TestParts.Load(_boltPath, _app);
        }

        [Fact]
        public void ADisabledSizeAndLengthAreSavedAndNoLongerOffered()
        {
            ToolboxFile file = Bolt();
            // A size row is addressed by its size alone, with an empty length. A length row is
            // addressed by the pair of size and length.
            Assert.Equal(ErrorEnums.eOk, file.SetEnabledForTBXSizeItem("M10", "", false));
            Assert.Equal(ErrorEnums.eOk, file.SetEnabledForTBXLengthItem("M8", "30", false));
            Assert.Equal(ToolboxDirtyFlags.DataSet, file.Dirty);
            Assert.Equal(ErrorEnums.eOk, file.Save());

            ToolboxFile again = Bolt();
            // bEnabled starts as true, so a false result proves the getter wrote it. The same
            // variable is reused by ref for each later query.
            bool bEnabled = true;
            Assert.Equal(ErrorEnums.eOk, again.GetEnabledForTBXSizeItem("M10", "", ref bEnabled));
            Assert.False(bEnabled);
            Assert.Equal(ErrorEnums.eOk, again.GetEnabledForTBXSizeItem("M8", "", ref bEnabled));
            Assert.True(bEnabled);
            // the length is disabled for its size only
            Assert.Equal(ErrorEnums.eOk, again.GetEnabledForTBXLengthItem("M8", "30", ref bEnabled));
            Assert.False(bEnabled);
            Assert.Equal(ErrorEnums.eOk, again.GetEnabledForTBXLengthItem("M10", "30", ref bEnabled));
            Assert.True(bEnabled);

            IToolboxSolver solver = again.ISolver;
            // The disabled M10 size makes its size string unsolvable, while M8 still solves.
            Assert.Equal(ErrorEnums.eSizeNotFound, solver.SolveForSize("M10x1.5"));
            Assert.Equal(ErrorEnums.eOk, solver.SolveForSize("M8x1.25"));
            // The M8 solve lists lengths 20 and 40 without the disabled 30.
            ISolveValues lengths = solver.GetSolve(0).UiElements.GetElement(1).Values;
            Assert.Equal(2, lengths.Count);
            Assert.Equal("20", lengths.GetItem(0).Value);
            Assert.Equal("40", lengths.GetItem(1).Value);
        }

        [Fact]
        public void AnUnknownSizeOrLengthIsRefusedAndChangesNothing()
        {
            ToolboxFile file = Bolt();
            bool bEnabled = true;
            // M12 and length 25 are not rows of the bolt data. The unchanged bolt has no Cosmetic
            // thread-display row, so the getter refuses that name as well.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, file.SetEnabledForTBXSizeItem("M12", "", false));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, file.SetEnabledForTBXLengthItem("M8", "25", false));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, file.GetEnabledForTBXThreadDisplayItem("Cosmetic", ref bEnabled));
            // None of the refused calls marks the file dirty.
            Assert.Equal(ToolboxDirtyFlags.None, file.Dirty);
        }

        [Fact]
        public void AThreadDisplayItemIsToggledSavedAndReadBack()
        {
            // A config row is added that names the "bolt_thread_display" table, and the table is
            // built with two enabled display rows. The data set is written back into the part
            // before it is loaded.
            DataSet bolt = TestParts.BoltData();
            bolt.Tables["config"].Rows.Add(5, "Thread Display", "STRING_COMBO", false, "", false, "bolt_thread_display", "{[display]}", "", "", "", "", "");
            DataTable display = bolt.Tables.Add("bolt_thread_display");
            display.Columns.Add("display");
            display.Columns.Add("Enabled", typeof(bool));
            display.Rows.Add("Simplified", true);
            display.Rows.Add("Cosmetic", true);
            TestParts.Write(_boltPath, _app, bolt, null);

            ToolboxFile file = Bolt();
            // The lowercase "cosmetic" matches the "Cosmetic" row, so this setter matches the name
            // without regard to case.
            Assert.Equal(ErrorEnums.eOk, file.SetEnabledForTBXThreadDisplayItem("cosmetic", false));
            Assert.Equal(ToolboxDirtyFlags.DataSet, file.Dirty);
            Assert.Equal(ErrorEnums.eOk, file.Save());

            ToolboxFile again = Bolt();
            bool bEnabled = true;
            Assert.Equal(ErrorEnums.eOk, again.GetEnabledForTBXThreadDisplayItem("Cosmetic", ref bEnabled));
            Assert.False(bEnabled);
            Assert.Equal(ErrorEnums.eOk, again.GetEnabledForTBXThreadDisplayItem("Simplified", ref bEnabled));
            Assert.True(bEnabled);
        }
    }
}

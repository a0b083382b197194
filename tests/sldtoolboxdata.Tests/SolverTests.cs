/*
 * Drives IToolboxSolver's ways of choosing one configuration of a toolbox part: by grid values,
 * size, length, diameter, configuration name and later edits to single rules. The constructor
 * writes a bolt and a washer into a temp folder of the test's own through TestParts. It adds to
 * the bolt a part-number row B-830 that ties configuration M8x1.25x30 to the comment "zinc
 * plated". Bolt and Washer load a fresh solver on each call. A test that changes the data rewrites
 * bolt.sldprt before loading, and so drops the B-830 row. AssertSolve checks for eOk with exactly
 * one solve, then returns that solve.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class SolverTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the files of each test apart, since xUnit builds a fresh
        /// instance for every test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly SwDMApplication _app = new SwDMApplication();
        private readonly string _boltPath;
        private readonly string _washerPath;

        public SolverTests()
        {
            Directory.CreateDirectory(_folder);
            _boltPath = Path.Combine(_folder, "bolt.sldprt");
            _washerPath = Path.Combine(_folder, "washer.sldprt");
            DataSet bolt = TestParts.BoltData();
            // The last value lists grid values as rule=value pairs joined by '^'; rule 998 holds
            // the comment that the solves below take from this row.
            bolt.Tables["partnumbers"].Rows.Add("B-830", "Hex bolt M8 x 30", "M8x1.25x30", "1=M8^3=30^998=zinc plated");
            // The part also gets a configuration "Special" that no table row names;
            // TheSolveTableHoldsEveryConfiguration finds it.
            TestParts.Write(_boltPath, _app, bolt, null, "Default", "M8x1.25x30", "Special");
            TestParts.Washer(_washerPath, _app);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private IToolboxSolver Bolt()
        {
            return TestParts.Load(_boltPath, _app).ISolver;
        }

        private IToolboxSolver Washer()
        {
            return TestParts.Load(_washerPath, _app).ISolver;
        }

        private static IToolboxSolve AssertSolve(IToolboxSolver solver, ErrorEnums err, string configName, string size, string comment)
        {
            Assert.Equal(ErrorEnums.eOk, err);
            Assert.Equal(1, solver.SolveCount);
            IToolboxSolve solve = solver.GetSolve(0);
            Assert.Equal(configName, solve.ConfigElements.ConfigName);
            Assert.Equal(size, solve.Size);
            Assert.Equal(comment, solve.Comment);
            return solve;
        }

        [Fact]
        public void RestoreKeepsTheGivenCommentAndRestoreWithoutCommentTakesThePartNumbers()
        {
            IToolboxSolver solver = Bolt();
            // A comment given as rule 998 wins over the part-number row's "zinc plated".
            AssertSolve(solver, solver.Restore("1=M8^3=30^998=my note"), "M8x1.25x30", "M8x1.25", "my note");
            // Without rule 998, the comment comes from the part-number row of the configuration
            // solved.
            AssertSolve(solver, solver.RestoreWithoutCommment("1=M8^3=30"), "M8x1.25x30", "M8x1.25", "zinc plated");
        }

        [Fact]
        public void SolveSingleAddsTheInchMarkThatAValueLacks()
        {
            DataSet bolt = TestParts.BoltData();
            // Every listed length gets a trailing inch mark, so "3=30" matches "30\"" only if the
            // solver adds the mark to the value.
            foreach (DataRow row in bolt.Tables["bolt_length"].Rows)
            {
                row["length"] += "\"";
            }
            TestParts.Write(_boltPath, _app, bolt, null);

            IToolboxSolver solver = Bolt();
            // The comment is empty because the rewritten data no longer has the B-830 row.
            AssertSolve(solver, solver.SolveSingle("1=M8^3=30"), "M8x1.25x30\"", "M8x1.25", "");
        }

        [Fact]
        public void SolveForSizeFindsTheFullSizeThatALaterRuleCarries()
        {
            IToolboxSolver solver = Bolt();
            // Only the size is given, yet the solve lands on the full configuration M10x1.5x30
            // with a length.
            AssertSolve(solver, solver.SolveForSize("M10x1.5"), "M10x1.5x30", "M10x1.5", "");
            AssertSolve(solver, solver.SolveForSizeWithGridValues("M8x1.25", "3=30"), "M8x1.25x30", "M8x1.25", "zinc plated");

            // A failed solve also drops the solve left by the previous call: the count becomes 0
            // and GetSolve(0) returns null instead of throwing.
            Assert.Equal(ErrorEnums.eSizeNotFound, solver.SolveForSize("M12x1.75"));
            Assert.Equal(0, solver.SolveCount);
            Assert.Null(solver.GetSolve(0));
        }

        [Fact]
        public void SolveForLengthTakesTheNearestListedLength()
        {
            IToolboxSolver solver = Bolt();
            // The flag picks the side: with false, 22 gives the listed 20 below it; with true,
            // SolveForLength keeps size M6x1 and gives 25 above it.
            AssertSolve(solver, solver.SolveForSizeAndLength("M6x1", 22, false, ""), "M6x1x20", "M6x1", "");
            AssertSolve(solver, solver.SolveForLength(22, true, ""), "M6x1x25", "M6x1", "");
            // 60 lies past the M6x1 lengths, so both directions end at M6x1x30.
            AssertSolve(solver, solver.SolveForLength(60, false, ""), "M6x1x30", "M6x1", "");
            AssertSolve(solver, solver.SolveForLength(60, true, ""), "M6x1x30", "M6x1", "");
        }

        [Fact]
        public void ALengthResolvedAmongRowsOfTheSameLengthIsSearchedFromItsPlace()
        {
            DataSet bolt = TestParts.BoltData();
            // A second M8 row of length 30 makes a duplicate; moving from it to 40, and then down
            // to 20, must still find the neighbouring rows.
            bolt.Tables["bolt_length"].Rows.Add("M8", "30", true);
            TestParts.Write(_boltPath, _app, bolt, null);

            IToolboxSolver solver = Bolt();
            solver.SolveForSizeAndLength("M8x1.25", 30, false, "");
            AssertSolve(solver, solver.Resolve(3, "40"), "M8x1.25x40", "M8x1.25", "");
            AssertSolve(solver, solver.SolveForLength(20, false, ""), "M8x1.25x20", "M8x1.25", "");
        }

        [Fact]
        public void AStructuralSteelLengthIsWrittenWithADecimalPointUnderAnyCulture()
        {
            DataSet steel = TestParts.BoltData();
            // Structural steel with rule 3 turned into an EDIT field lets a length that no row
            // lists, 12.5, be typed in.
            TestParts.SetProperty(steel, "TBOX_ComponentType", ((int)ToolboxComponentType.StructuralSteel).ToString());
            steel.Tables["config"].Select("Grid_Item_Number = 3")[0]["Grid_Item_Type"] = "EDIT";
            TestParts.Write(_boltPath, _app, steel, null);

            IToolboxSolver solver = Bolt();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 12.5 as "12,5", but the configuration name must still read
            // M8x1.25x12.5; finally puts the thread's culture back for later tests.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                AssertSolve(solver, solver.SolveForSizeAndLength("M8x1.25", 12.5, false, ""), "M8x1.25x12.5", "M8x1.25", "");
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SolveForDiameterSearchesTheInsideOrOutsideDiameter()
        {
            IToolboxSolver washer = Washer();
            // The first flag chooses the inside diameter: 8.4 picks Washer M8.
            AssertSolve(washer, washer.SolveForDiameter(8.4, true, false, ""), "Washer M8", "M8", "");
            // a washer's outside diameter must be larger than the one asked for
            AssertSolve(washer, washer.SolveForDiameter(16, false, false, ""), "Washer M10", "M10", "");
            // No washer has a diameter of 5, which gives the diameter-specific error code.
            Assert.Equal(ErrorEnums.eSizeNotFoundForDiameter, washer.SolveForDiameter(5, true, false, ""));

            IToolboxSolver bolt = Bolt();
            // With the exact flag set, 8 picks the M8 bolt at the requested length 40.
            AssertSolve(bolt, bolt.SolveForDiameterAndLength(8, 40, false, true, true, ""), "M8x1.25x40", "M8x1.25", "");
            // without an exact fit a bolt must be smaller than the hole
            AssertSolve(bolt, bolt.SolveForDiameterAndLength(8, 40, false, true, false, ""), "M6x1x30", "M6x1", "");
        }

        [Fact]
        public void SolveForGivenConfigSolvesThatConfiguration()
        {
            IToolboxSolver solver = Bolt();
            AssertSolve(solver, solver.SolveForGivenConfig("M8x1.25x30"), "M8x1.25x30", "M8x1.25", "zinc plated");
            // M8x1.25x35 is not a configuration, so the call reports eSizeNotFound.
            Assert.Equal(ErrorEnums.eSizeNotFound, solver.SolveForGivenConfig("M8x1.25x35"));
        }

        [Fact]
        public void HasMatchingSizeAndDiameterLookThroughTheConfigurations()
        {
            IToolboxSolver bolt = Bolt();
            // The size comparison ignores case: "m10x1.5" matches.
            Assert.True(bolt.HasMatchingSize("m10x1.5"));
            Assert.False(bolt.HasMatchingSize("M12x1.75"));
            Assert.False(bolt.HasMatchingDiameter(7));

            IToolboxSolver washer = Washer();
            // 8.4 and 20 both match a washer, while 9 matches none.
            Assert.True(washer.HasMatchingDiameter(8.4));
            Assert.True(washer.HasMatchingDiameter(20));
            Assert.False(washer.HasMatchingDiameter(9));
        }

        [Fact]
        public void ResolveKeepsTheLaterValuesThatStillFit()
        {
            IToolboxSolver solver = Bolt();
            solver.SolveForSizeAndLength("M8x1.25", 40, false, "");
            // Changing rule 1 to M10 keeps length 40 because M10x1.5x40 exists; with M6 the length
            // falls to 20.
            AssertSolve(solver, solver.Resolve(1, "M10"), "M10x1.5x40", "M10x1.5", "");
            AssertSolve(solver, solver.Resolve(1, "M6"), "M6x1x20", "M6x1", "");
            // ResolveOnEdit on rule 998 changes only the comment and leaves the configuration.
            AssertSolve(solver, solver.ResolveOnEdit(998, "edited"), "M6x1x20", "M6x1", "edited");
            // An empty value for the length rule is refused, not solved.
            Assert.Equal(ErrorEnums.eErrInputEmptyOrInvalid, solver.Resolve(3, ""));
        }

        [Fact]
        public void RuleTextWithBracedValuesConditionalsAndAnUnclosedDependencySolves()
        {
            DataSet bolt = TestParts.BoltData();
            DataTable config = bolt.Tables["config"];
            // Rule 5 lists its choices in braces; rules 6 and 7 pick text by rule 1's value inside
            // $IF$..$ENDIF$, and rule 7 also puts rule 1's value in place of <1>.
            config.Rows.Add(5, "Finish", "STRING_COMBO", false, "", false, "", "{zinc plated},{black oxide},{plain}", "", "", "", "", "");
            config.Rows.Add(6, "Pitch", "HIDDEN", false, "", false, "", "$IF$<1>=M8:coarse|<1>=M10:fine$ENDIF$", "", "", "", "", "");
            config.Rows.Add(7, "Thread", "HIDDEN", false, "", false, "", "<1> $IF$<1>=M8:coarse|<1>=M10:fine$ENDIF$", "", "", "", "", "");
            // The table filter "[size=<1>" has no closing bracket, yet the solve below must still
            // return eOk.
            config.Rows.Add(8, "Advance", "HIDDEN", false, "", false, "bolt_data_thrd", "{[advance]}", "[size=<1>", "", "", "", "");
            TestParts.Write(_boltPath, _app, bolt, null);

            ToolboxFile file = TestParts.Load(_boltPath, _app);
            IToolboxSolver solver = file.ISolver;
            AssertSolve(solver, solver.SolveForSizeAndLength("M8x1.25", 30, false, ""), "M8x1.25x30", "M8x1.25", "");
            Assert.Equal(new[] { "zinc plated", "black oxide", "plain" }, file.Solver.GetRuleDef(5).Values);
            Assert.Equal("coarse", file.Solver.GetRuleDefValue(6));
            Assert.Equal("M8 coarse", file.Solver.GetRuleDefValue(7));
        }

        [Fact]
        public void AChoiceListOffersItsDefaultFirstAndKeepsItsChoiceForAValueNotOffered()
        {
            CustomPropertyDefinitions definitions = new CustomPropertyDefinitions();
            // The third argument is read back as MaterialName and the fourth as MaterialDB; the
            // middle entry, Brass, is made the default.
            CustomPropertyDefinition material = new CustomPropertyDefinition("Material", CustomPropertyType.eChoiceList, true, false, true, true, Guid.NewGuid());
            material.AddCustomPropertyValue("Steel", "", "AISI 1020", "steel.sldmat", 1, 0);
            material.AddCustomPropertyValue("Brass", "", "Brass", "copper.sldmat", 2, 1).Default = true;
            material.AddCustomPropertyValue("Aluminium", "", "6061 Alloy", "aluminium.sldmat", 3, 2);
            definitions.AddCustomProperty(material);
            TestParts.Write(_boltPath, _app, TestParts.BoltData(), definitions);

            ToolboxFile file = TestParts.Load(_boltPath, _app);
            IToolboxSolver solver = file.ISolver;
            RuleDefCustomProperty rule = (RuleDefCustomProperty)file.Solver.RulesList.FindByName("Material");
            solver.SolveForSizeAndLength("M8x1.25", 30, false, "");
            // Values lists the default first, then the others in their order.
            Assert.Equal(new[] { "Brass", "Steel", "Aluminium" }, rule.Values);
            Assert.Equal("Brass", rule.MaterialName);
            Assert.Equal(ErrorEnums.eOk, solver.Resolve(rule.RuleId, "Steel"));
            Assert.Equal("AISI 1020", rule.MaterialName);
            Assert.Equal("steel.sldmat", rule.MaterialDB);

            // "Copper" is not offered, yet Resolve returns eOk and the rule keeps Steel and its
            // material.
            Assert.Equal(ErrorEnums.eOk, solver.Resolve(rule.RuleId, "Copper"));
            Assert.Equal("Steel", file.Solver.GetRuleDefValue(rule.RuleId));
            Assert.Equal("AISI 1020", rule.MaterialName);
        }

        [Fact]
        public void TheSolveHoldsUiAndConfigurationElements()
        {
            IToolboxSolver solver = Bolt();
            // No display values before a solve; after it there are 3, and a disabled size lowers
            // that count to 2 in ADisabledSizeIsNotOffered.
            Assert.Equal(0, solver.GetDisplyValueCount());
            IToolboxSolve solve = AssertSolve(solver, solver.SolveForSizeAndLength("M8x1.25", 30, false, ""), "M8x1.25x30", "M8x1.25", "zinc plated");
            Assert.Equal(3, solver.GetDisplyValueCount());
            Assert.Equal(ErrorEnums.eOk, solver.GetSolve2(0, out IToolboxSolve solve2));
            Assert.Same(solve, solve2);
            // Index 1 is past the single solve, which gives an error code instead of an exception.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, solver.GetSolve2(1, out solve2));

            Assert.Equal("ISO 4017 - M8x1.25x30", solve.Designation);
            Assert.Equal("B-830", solve.PartNumber.PartNumberValue);

            IUiElements ui = solve.UiElements;
            Assert.Equal(4, ui.ElementCount); // Size, Length, Comment, Designation
            IUiElement length = ui.GetElement(1);
            Assert.Equal("Length", length.Description);
            Assert.Equal(3, length.Values.Count);
            // The Length element offers 3 values, and the current one is the solved 30.
            Assert.Equal("30", length.Values.GetCurrentItem().Value);

            List<string> elements = new List<string>();
            for (int i = 0; i < solve.ConfigElements.ElementCount; i++)
            {
                IConfigElement element = solve.ConfigElements.GetElement(i);
                elements.Add(element.FeatureName + "=" + element.FeatureValue);
            }
            // Each configuration element pairs a dimension name with its value: length 30 and
            // diameter 8 for M8.
            Assert.Equal(new[] { "Length@Boss-Extrude1=30", "D1@Sketch1=8" }, elements);
        }

        [Fact]
        public void TheSolveTableHoldsEveryConfiguration()
        {
            ToolboxFile file = TestParts.Load(_boltPath, _app);
            ToolboxSolver solver = file.Solver;
            // SolveTable stays null until getSolveTable builds it, with 9 rows.
            Assert.Null(solver.SolveTable);
            DataTable table = solver.getSolveTable();
            Assert.Equal(9, solver.SolveTableCount);

            int configName = solver.GetColumn(ColumnType.colConfigName);
            Assert.Equal("Configuration Name", table.Columns[configName].Caption);
            // Row 4, the fifth row, is M8x1.25x30; getFirstConfigNameRow below reports that same
            // row one-based, as "5".
            Assert.Equal("M8x1.25x30", table.Rows[4][configName]);
            Assert.Equal("B-830", table.Rows[4][solver.GetColumn(ColumnType.colPartNumber)]);
            Assert.Equal("zinc plated", table.Rows[4][solver.GetColumn(ColumnType.colComment)]);
            Assert.Equal("ISO 4017 - M8x1.25x30", table.Rows[4][solver.GetColumn(ColumnType.colDesignation)]);
            Assert.Equal(new[] { "Size", "Length", "Comment", "Designation", "Part Number", "Description", "Configuration Name" },
                new[] { 0, 1, 2, 3, 4, 5, 6 }.Select(i => table.Columns[i].Caption));
            Assert.Equal("M10x1.5x50", file.CustomConfigNames.DefaultConfigNameList[8]);

            // the part's own configurations that no row accounts for
            List<string> userConfigs = new List<string>();
            Assert.True(file.GetConfigInfo(true, null, false, userConfigs));
            Assert.Equal(new[] { "Special" }, userConfigs);
            Assert.Equal("5", file.getFirstConfigNameRow("M8x1.25x30"));
        }

        [Fact]
        public void ADisabledSizeIsNotOffered()
        {
            DataSet bolt = TestParts.BoltData();
            // Row 2 of bolt_size is M10x1.5, which the size search then no longer finds.
            bolt.Tables["bolt_size"].Rows[2]["Enabled"] = false;
            TestParts.Write(_boltPath, _app, bolt, null);

            IToolboxSolver solver = Bolt();
            Assert.Equal(ErrorEnums.eSizeNotFound, solver.SolveForSize("M10x1.5"));
            Assert.False(solver.HasMatchingSize("M10x1.5"));
            Assert.Equal(2, solver.GetDisplyValueCount());
        }
    }
}

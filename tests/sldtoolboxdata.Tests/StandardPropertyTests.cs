/*
 * Each test writes two identical bolts, a.sldprt and b.sldprt, under ISO\Bolts in a temp folder of
 * its own. It sets an expression on that folder or on one file through a ToolboxLibrary
 * initialized on the temp folder, then saves with IfStandardPropChanged and Save. A second
 * library, initialized afresh, shows what was stored: the value a solve of M8 length 30 gives to
 * an element, and what the folder reports. A quoted "Standard" in an expression becomes rule 210's
 * value, ISO 4017. When its files disagree, a folder reports "Multiple expressions defined".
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
    /// Standard property expressions of a folder and of a file: saved through the library into the
    /// files' rules 213 to 218, and seen after a fresh Initialize.
    /// </summary>
    public class StandardPropertyTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly SwDMApplication _app = new SwDMApplication();
        private readonly string _bolts;

        public StandardPropertyTests()
        {
            // Two folder levels under the root let a test name the Bolts folder itself, or a
            // subfolder of it, in BoltsStandardProperty.
            _bolts = Path.Combine(_folder, "ISO", "Bolts");
            Directory.CreateDirectory(_bolts);
            WriteBolts("", "");
        }

        // a.sldprt and b.sldprt: the bolt with a standard (210) and the description (213, 214),
        // part number (215, 216) and comment (217, 218) rules, with the given description and comment
        private void WriteBolts(string description, string comment)
        {
            DataSet bolt = TestParts.BoltData();
            DataTable config = bolt.Tables["config"];
            // Rule 210 holds the value that replaces "Standard" in an expression; rules 213 to 218
            // start with no expression.
            config.Rows.Add(210, "Standard", "DISABLED", false, "", false, "", "{ISO 4017}", "", "", "", "", "");
            config.Rows.Add(213, "User Description", "DISABLED", false, "", false, "", description, "", "", "", "", "");
            config.Rows.Add(214, "Description Expression", "DISABLED", false, "", false, "", "", "", "", "", "", "");
            config.Rows.Add(215, "User Part Number", "DISABLED", false, "", false, "", "", "", "", "", "", "");
            config.Rows.Add(216, "Part Number Expression", "DISABLED", false, "", false, "", "", "", "", "", "", "");
            config.Rows.Add(217, "User Comment", "DISABLED", false, "", false, "", comment, "", "", "", "", "");
            config.Rows.Add(218, "Comment Expression", "DISABLED", false, "", false, "", "", "", "", "", "", "");
            TestParts.Write(Path.Combine(_bolts, "a.sldprt"), _app, bolt, null);
            TestParts.Write(Path.Combine(_bolts, "b.sldprt"), _app, bolt, null);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private ToolboxLibrary Library()
        {
            ToolboxLibrary lib = new ToolboxLibrary();
            // The library gets the same document manager the parts were written with, and
            // Initialize on the root must return eOk.
            lib.setDocManager(_app);
            Assert.Equal(ErrorEnums.eOk, lib.Initialize(_folder));
            return lib;
        }

        private static CfgItemStandardProperties BoltsStandardProperty(ToolboxLibrary lib, StandardPropertyType type, string subfolder = "")
        {
            ToolboxDirectory root = (ToolboxDirectory)lib.IToolboxDirectory;
            // FullPath is joined to "ISO\\Bolts" without a separator, and subfolder starts with a
            // backslash, as in "\\Long".
            ToolboxDirectory bolts = (ToolboxDirectory)lib.GetDirectory(root.FullPath + "ISO\\Bolts" + subfolder);
            return bolts.getStandardPropertyInstance(type);
        }

        private void SaveExpressions(ToolboxLibrary lib)
        {
            // Edits made through the property instances are passed on by IfStandardPropChanged
            // before Save writes them; each test makes both calls.
            lib.IfStandardPropChanged(lib);
            Assert.Equal(ErrorEnums.eOk, lib.Save());
        }

        // the value of the solve's "User Description" (or other) element, for size M8, length 30
        private string SolvedDescription(ToolboxLibrary lib, string sFile, string element = "User Description")
        {
            IToolboxSolver solver = lib.LoadByFileName(Path.Combine(_bolts, sFile)).ISolver;
            Assert.Equal(ErrorEnums.eOk, solver.SolveSingle("1=M8^3=30"));
            IUiElements ui = solver.GetSolve(0).UiElements;
            for (int i = 0; i < ui.ElementCount; i++)
            {
                if (ui.GetElement(i).Description == element)
                {
                    return ui.GetElement(i).Values.GetCurrentItem().Value;
                }
            }
            // Null means no element has that description, so a test that expects a value fails on
            // it.
            return null;
        }

        [Fact]
        public void AFolderExpressionReachesEveryFileAfterAFreshInitialize()
        {
            ToolboxLibrary lib = Library();
            // The expression "Hex bolt \"Standard\"" solves as "Hex bolt ISO 4017".
            BoltsStandardProperty(lib, StandardPropertyType.DESC).CfgUserExpression = "Hex bolt \"Standard\"";
            SaveExpressions(lib);

            ToolboxLibrary fresh = Library();
            Assert.Equal("Hex bolt ISO 4017", SolvedDescription(fresh, "a.sldprt"));
            Assert.Equal("Hex bolt ISO 4017", SolvedDescription(fresh, "b.sldprt"));
            CfgItemStandardProperties desc = BoltsStandardProperty(fresh, StandardPropertyType.DESC);
            // Every file now shares the folder's expression, so the tri-state reads true rather
            // than null.
            Assert.True(desc.CfgTriStateEnabled);
            Assert.Equal("Hex bolt \"Standard\"", desc.CfgUserExpression);
        }

        [Fact]
        public void AnEmptySubfolderLeavesTheFolderExpressionToItsFiles()
        {
            // A subfolder with no files must not be counted as disagreeing with the files beside
            // it.
            Directory.CreateDirectory(Path.Combine(_bolts, "Empty"));
            ToolboxLibrary lib = Library();
            BoltsStandardProperty(lib, StandardPropertyType.DESC).CfgUserExpression = "Hex bolt \"Standard\"";
            SaveExpressions(lib);

            ToolboxLibrary fresh = Library();
            CfgItemStandardProperties desc = BoltsStandardProperty(fresh, StandardPropertyType.DESC);
            Assert.Equal("Hex bolt \"Standard\"", desc.CfgUserExpression);
            ToolboxFile a = (ToolboxFile)fresh.LoadByFileName(Path.Combine(_bolts, "a.sldprt"));
            // The folder's sample must equal file a's sample, which shows a's expression is the
            // one the folder reports.
            Assert.Equal(a.getStandardPropertyInstance(StandardPropertyType.DESC).CfgUserExprSample, desc.CfgUserExprSample);
            Assert.Equal("Hex bolt ISO 4017", SolvedDescription(fresh, "b.sldprt"));
        }

        [Fact]
        public void ASubfolderWithAnotherExpressionThanTheFilesBesideItMakesMultipleExpressions()
        {
            Directory.CreateDirectory(Path.Combine(_bolts, "Long"));
            // c.sldprt in Long takes the Bolts expression from the first save, then gets its own
            // expression from the second.
            File.Copy(Path.Combine(_bolts, "a.sldprt"), Path.Combine(_bolts, "Long", "c.sldprt"));
            ToolboxLibrary lib = Library();
            BoltsStandardProperty(lib, StandardPropertyType.DESC).CfgUserExpression = "Hex bolt \"Standard\"";
            SaveExpressions(lib);
            lib = Library();
            BoltsStandardProperty(lib, StandardPropertyType.DESC, "\\Long").CfgUserExpression = "Long \"Standard\"";
            SaveExpressions(lib);

            ToolboxLibrary fresh = Library();
            Assert.Equal("Long \"Standard\"", BoltsStandardProperty(fresh, StandardPropertyType.DESC, "\\Long").CfgUserExpression);
            // Long's expression differs from the one in a and b, so the Bolts folder reports
            // multiple expressions.
            Assert.Equal("Multiple expressions defined", BoltsStandardProperty(fresh, StandardPropertyType.DESC).CfgUserExpression);
        }

        [Fact]
        public void AFileWithItsOwnExpressionKeepsIt()
        {
            ToolboxLibrary lib = Library();
            ToolboxFile a = (ToolboxFile)lib.LoadByFileName(Path.Combine(_bolts, "a.sldprt"));
            CfgItemStandardProperties own = a.getStandardPropertyInstance(StandardPropertyType.DESC);
            // The file's own expression is switched on before it is set.
            own.CfgTriStateEnabled = true;
            own.CfgUserExpression = "Own \"Standard\" bolt";
            SaveExpressions(lib);

            ToolboxLibrary fresh = Library();
            Assert.Equal("Own ISO 4017 bolt", SolvedDescription(fresh, "a.sldprt"));
            // b keeps the empty user description it was written with.
            Assert.Equal("", SolvedDescription(fresh, "b.sldprt"));
            // the folder shows its files disagree
            CfgItemStandardProperties desc = BoltsStandardProperty(fresh, StandardPropertyType.DESC);
            // With a and b disagreeing, the tri-state is null.
            Assert.Null(desc.CfgTriStateEnabled);
            Assert.Equal("Multiple expressions defined", desc.CfgUserExpression);
        }

        [Fact]
        public void AFolderExpressionOfOneStandardPropertyLeavesTheOthers()
        {
            // The bolts are rewritten with a braced description and comment, so the values solved
            // below show whether the part-number expression changed them.
            WriteBolts("{Hex bolt}", "{Zinc plated}");
            ToolboxLibrary lib = Library();
            BoltsStandardProperty(lib, StandardPropertyType.PARTNUM).CfgUserExpression = "PN \"Standard\"";
            SaveExpressions(lib);
            lib = Library();
            Assert.Equal("PN ISO 4017", SolvedDescription(lib, "a.sldprt", "User Part Number"));
            Assert.Equal("Hex bolt", SolvedDescription(lib, "a.sldprt"));
            Assert.Equal("Zinc plated", SolvedDescription(lib, "a.sldprt", "User Comment"));
            // Setting only the part-number expression leaves the description property not enabled
            // for the folder.
            Assert.NotEqual(true, BoltsStandardProperty(lib, StandardPropertyType.DESC).CfgTriStateEnabled);

            BoltsStandardProperty(lib, StandardPropertyType.COMMENT).CfgUserExpression = "Note \"Standard\"";
            SaveExpressions(lib);
            lib = Library();
            Assert.Equal("Note ISO 4017", SolvedDescription(lib, "b.sldprt", "User Comment"));
            // Adding a comment expression still leaves the description from the rule text.
            Assert.Equal("Hex bolt", SolvedDescription(lib, "b.sldprt"));
        }
    }
}

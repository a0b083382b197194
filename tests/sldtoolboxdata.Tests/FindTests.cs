/*
 * These tests look up parts in the fixture toolbox by part number id, file name or title, then
 * read size data and solved configurations through the IToolboxFile they get back. Each test
 * builds its own folder under the temp path and deletes it in Dispose. Where a test calls
 * Initialize twice, the second library works from the index the first left.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class FindTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly SwDMApplication _app = new SwDMApplication();

        public FindTests()
        {
            TestParts.Toolbox(_folder, _app);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private ToolboxLibrary Initialize()
        {
            return TestParts.Initialize(_folder, _app);
        }

        private static string Title(IToolboxFile file)
        {
            // The return value of GetTitle is not checked. A failed call leaves the string as
            // GetTitle set it.
            file.GetTitle(out string title);
            return title;
        }

        [Fact]
        public void FindsAFileByPartNumberIdFileNameOrTitle()
        {
            ToolboxLibrary library = Initialize();
            Assert.Equal(ErrorEnums.eOk, library.LoadByPartNumberIDSafe("TEST_WASHER_PN", out IToolboxFile washer));
            Assert.Equal("Plain Washer ISO 7089", Title(washer));
            // On failure, the out parameter is expected to be null as well as the error code being
            // returned.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.LoadByPartNumberIDSafe("NO_SUCH_PN", out IToolboxFile none));
            Assert.Null(none);

            // The ISO and the DIN bolt share one part number id: the file name tells them apart.
            Assert.Equal(ErrorEnums.eOk, library.LoadByPartNumberIDAndFilename("TEST_HEXBOLT_PN", "din 933.sldprt", out IToolboxFile din));
            Assert.Equal("Hex Bolt DIN 933", Title(din));
            Assert.Equal(ErrorEnums.eOk, library.LoadByPartNumberIDAndFilename("TEST_HEXBOLT_PN", "hex bolt.sldprt", out IToolboxFile iso));
            Assert.Equal("Hex Bolt ISO 4017", Title(iso));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.LoadByPartNumberIDAndFilename("NO_SUCH_PN", "washer.sldprt", out none));

            Assert.Same(washer, library.LoadByFileName(washer.Filename));
            // A bare file name finds the same object, and the match ignores case. plain.sldprt is
            // on disk but not in the tree, so it is not found.
            Assert.Equal(ErrorEnums.eOk, library.LoadByFileNameSafe("WASHER.sldprt", out IToolboxFile byName));
            Assert.Same(washer, byName);
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.LoadByFileNameSafe("plain.sldprt", out none));

            // Title matching ignores case too. A title the tree lacks returns
            // eErrorInvalidArgument.
            Assert.Equal(ErrorEnums.eOk, library.LoadByTitleSafe("plain washer iso 7089", out IToolboxFile byTitle));
            Assert.Same(washer, byTitle);
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.LoadByTitleSafe("Plain Washer DIN 125", out none));
        }

        [Fact]
        public void AFileFromTheReloadedIndexReadsItsPartWithTheLibrarysDocumentManager()
        {
            Initialize();
            ToolboxLibrary library = Initialize();
            library.LoadByPartNumberIDAndFilename("TEST_HEXBOLT_PN", "hex bolt.sldprt", out IToolboxFile bolt);

            Assert.Equal("ISO", bolt.StandardName);
            // The ISO bolt's thread table gives a pitch of 1.25 for M8.
            Assert.Equal(1.25, bolt.GetThreadAdvanceForSize("M8"));
            Assert.Equal(ErrorEnums.eOk, bolt.Load(bolt.Filename));
            Assert.Equal(ErrorEnums.eOk, bolt.ISolver.SolveForGivenConfig("M10x1.5x40"));
            Assert.Equal("M10x1.5x40", bolt.ISolver.GetSolve(0).ConfigElements.ConfigName);

            ToolboxFile file = (ToolboxFile)bolt;
            Assert.Equal(ErrorEnums.eOk, file.Solver.SolveAllConfigs(null, null));
            // Solving every configuration fills nine default names; M6x1x20 is one of them.
            Assert.Equal(9, file.CustomConfigNames.DefaultConfigNameList.Count);
            Assert.Contains("M6x1x20", file.CustomConfigNames.DefaultConfigNameList);
            Assert.Equal(ErrorEnums.eFailedToFindFile, file.Load(_folder + "\\missing.sldprt", null, GetLatestOptions.eGetLatestThisLevel));
        }

        [Fact]
        public void HasDocMgrDatasetAndRefreshDataSetReadThePartWithTheLibrarysDocumentManager()
        {
            // The hex bolt is rewritten with a "Default" and an "Assembly Jig" configuration
            // before the index is built.
            TestParts.Write(Path.Combine(_folder, "ISO", "Bolts", "hex bolt.sldprt"), _app, TestParts.BoltData(), null, "Default", "Assembly Jig");
            Initialize();
            // Each call below is the first on its file, which this library took from the saved index.
            ToolboxLibrary library = Initialize();
            library.LoadByPartNumberIDAndFilename("TEST_HEXBOLT_PN", "din 933.sldprt", out IToolboxFile din);
            Assert.True(din.HasDocMgrDataset);
            TestParts.PartWithoutToolboxData(din.Filename);
            // Overwriting the file with a plain part turns the flag false, so it follows what the
            // file holds when read.
            Assert.False(din.HasDocMgrDataset);

            library.LoadByPartNumberIDSafe("TEST_WASHER_PN", out IToolboxFile washer);
            DataSet data = TestParts.WasherData();
            TestParts.SetProperty(data, "TBOX_Title", "Plain Washer ISO 7090");
            TestParts.Write(washer.Filename, _app, data, null);
            ToolboxFile file = (ToolboxFile)washer;
            Assert.Equal(ErrorEnums.eOk, file.RefreshDataSet());
            // RefreshDataSet picks up the title that was written to disk after the library loaded
            // the washer.
            Assert.Equal("Plain Washer ISO 7090", file.ItemDataSet.Tables["properties"].Select("name = 'TBOX_Title'")[0]["value"]);

            library.LoadByPartNumberIDAndFilename("TEST_HEXBOLT_PN", "hex bolt.sldprt", out IToolboxFile bolt);
            List<string> userConfigs = new List<string>();
            Assert.True(((ToolboxFile)bolt).GetConfigInfo(true, null, false, userConfigs));
            // Only "Assembly Jig" comes back in the list; "Default" is not among the user
            // configurations.
            Assert.Equal(new[] { "Assembly Jig" }, userConfigs);
        }

        [Fact]
        public void ThreadDiameterOfASizeFullSizeOrBaseSize()
        {
            ToolboxLibrary library = Initialize();
            IToolboxFile bolt = library.LoadByFileName("hex bolt.sldprt");
            Assert.Equal(8.0, bolt.GetThreadDiameterForSize("M8"));
            Assert.Equal(10.0, bolt.GetThreadDiameterForSize("M10x1.5"));
            // A pitch the thread table lacks falls back to the base size.
            Assert.Equal(8.0, bolt.GetThreadDiameterForSize("M8x1"));
            Assert.Equal(0.0, bolt.GetThreadDiameterForSize("M12"));
            Assert.Equal(0.0, library.LoadByFileName("washer.sldprt").GetThreadDiameterForSize("M8"));
        }

        [Fact]
        public void TheBaseDesignationComesFromRule1000OfTheSolvedSize()
        {
            ToolboxLibrary library = Initialize();
            IToolboxFile bolt = library.LoadByFileName("hex bolt.sldprt");
            Assert.Equal(ErrorEnums.eOk, bolt.ISolver.SolveForSize("M8x1.25"));
            Assert.True(bolt.GetBaseDesignation(out string baseDesignation));
            Assert.Equal("ISO 4017 - M8x1.25", baseDesignation);
            // The washer has no base designation, so the call returns false.
            Assert.False(library.LoadByFileName("washer.sldprt").GetBaseDesignation(out baseDesignation));
        }
    }
}

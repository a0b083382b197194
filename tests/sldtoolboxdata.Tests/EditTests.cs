/*
 * Each test gets its own toolbox folder under the temp path, because xUnit makes a new instance of
 * the class for every test. The constructor fills that folder and Dispose removes it, along with
 * the two part files that one test writes beside it. A test edits through a ToolboxLibrary from
 * Initialize and checks each edit's ErrorEnums result. It then compares the text from
 * BrowseTests.Describe with an expected tree. AssertSaved makes that comparison three times: after
 * Save, after a new Initialize, and after the index file is deleted.
 */
using System;
using System.IO;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    /// <summary>
    /// Editing the tree through IToolboxLibrary and saving it: each edit is checked in the library
    /// that made it, in a fresh Initialize from the saved index and in a new index built from the
    /// files on disk.
    /// </summary>
    public class EditTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each instance has a folder of its
        /// own. Its last segment starts every expected tree.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly SwDMApplication _app = new SwDMApplication();
        private readonly string _name;

        public EditTests()
        {
            TestParts.Toolbox(_folder, _app);
            // The root of the described tree carries the folder's own name, so every expected tree
            // string begins with _name.
            _name = Path.GetFileName(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            // These two files sit beside the folder, not inside it, so the recursive delete above
            // misses them. File.Delete raises no error when a file is absent, so tests that never
            // write them still dispose cleanly.
            File.Delete(_folder + ".sldprt");
            File.Delete(_folder + " bolt.sldprt");
        }

        private ToolboxLibrary Initialize()
        {
            return TestParts.Initialize(_folder, _app);
        }

        private string Item(string relativePath)
        {
            // Joins with a backslash, the form the library's item paths take. For example,
            // Item("ISO\\Washers") gives "<folder>\ISO\Washers".
            return _folder + "\\" + relativePath;
        }

        /// <summary>
        /// The tree, after checking that every file in it is on disk where it says.
        /// </summary>
        private static string Describe(ToolboxLibrary library)
        {
            // The files are checked before the tree is described. A tree that still lists a file
            // that was moved or deleted on disk fails here, with that file's path as the message.
            AssertFilesExist(library.IToolboxDirectory);
            return BrowseTests.Describe(library.IToolboxDirectory);
        }

        private static void AssertFilesExist(IToolboxDirectory directory)
        {
            // The null test sits in the loop condition, so a directory whose Directories or
            // ToolboxFiles is null is skipped rather than dereferenced.
            for (int i = 0; directory.Directories != null && i < directory.Directories.ElementCount; i++)
            {
                AssertFilesExist(directory.Directories.GetElement(i));
            }
            for (int i = 0; directory.ToolboxFiles != null && i < directory.ToolboxFiles.ElementCount; i++)
            {
                Assert.True(File.Exists(directory.ToolboxFiles.GetElement(i).Filename), directory.ToolboxFiles.GetElement(i).Filename);
            }
        }

        /// <summary>
        /// Saves, then checks the tree in the library, in a fresh Initialize from the index and in
        /// an index built again from the disk.
        /// </summary>
        private void AssertSaved(ToolboxLibrary library, string tree)
        {
            Assert.Equal(ErrorEnums.eOk, library.Save());
            // The library that made the edits must show the tree after saving.
            Assert.Equal(tree, Describe(library));
            // A second library made by Initialize must read the same tree back from what Save
            // wrote.
            Assert.Equal(tree, Describe(Initialize()));
            // Deleting the index comes only after the index has been checked. The next Initialize
            // then has to rebuild the tree from the files on disk alone.
            File.Delete(Item("ToolboxFiles.index"));
            Assert.Equal(tree, Describe(Initialize()));
        }

        private CheckBoxTriState_e Enabled(ToolboxLibrary library, string relativePath)
        {
            // The starting value only fills the ref argument. The helper returns whatever state
            // the call writes once it has asserted eOk.
            CheckBoxTriState_e state = CheckBoxTriState_e.eIndeterminate;
            Assert.Equal(ErrorEnums.eOk, library.GetEnabledForToolboxItem(Item(relativePath), ref state));
            return state;
        }

        [Fact]
        public void DisablingOneOfTwoFilesMakesTheFolderIndeterminateAndIsSaved()
        {
            // A second washer gives the Washers folder two files, so disabling just one of them
            // produces a mixed state upward.
            TestParts.Washer(Item("ISO\\Washers\\washer 2.sldprt"), _app);
            ToolboxLibrary library = Initialize();
            Assert.Equal(ErrorEnums.eOk, library.SetEnabledForToolboxItem(Item("ISO\\Washers\\washer.sldprt"), false));
            Assert.Equal(CheckBoxTriState_e.eFalse, Enabled(library, "ISO\\Washers\\washer.sldprt"));
            Assert.Equal(CheckBoxTriState_e.eIndeterminate, Enabled(library, "ISO\\Washers"));
            Assert.Equal(CheckBoxTriState_e.eIndeterminate, Enabled(library, "ISO"));
            // The fixture's DIN bolt starts disabled, as the expected trees show, so DIN reads
            // eFalse before any edit.
            Assert.Equal(CheckBoxTriState_e.eFalse, Enabled(library, "DIN"));
            // a folder passes its state to every file below it
            Assert.Equal(ErrorEnums.eOk, library.SetEnabledForToolboxItem(Item("DIN"), true));
            Assert.Equal(CheckBoxTriState_e.eTrue, Enabled(library, "DIN\\Bolts"));

            AssertSaved(library, _name + " [DIN [Bolts [din 933.sldprt: Hex Bolt DIN 933]], ISO [Bolts [hex bolt.sldprt: Hex Bolt ISO 4017], "
                + "Washers [washer 2.sldprt: Plain Washer ISO 7089, washer.sldprt: Plain Washer ISO 7089 (disabled)]]]");
            // A new library still finds Washers mixed, so the per-file flags written by Save are
            // enough to rebuild the folder state.
            Assert.Equal(CheckBoxTriState_e.eIndeterminate, Enabled(Initialize(), "ISO\\Washers"));

            // ISO\Nuts does not exist in the fixture, so both the getter and the setter are
            // expected to refuse it.
            CheckBoxTriState_e state = CheckBoxTriState_e.eTrue;
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.GetEnabledForToolboxItem(Item("ISO\\Nuts"), ref state));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.SetEnabledForToolboxItem(Item("ISO\\Nuts"), false));
        }

        [Fact]
        public void AddedAndRenamedFoldersAreSaved()
        {
            ToolboxLibrary library = Initialize();
            Assert.Equal(ErrorEnums.eOk, library.AddNewFolderToToolboxItem(Item("ISO"), "Nuts"));
            // a name that is taken gets a number
            Assert.Equal(ErrorEnums.eOk, library.AddNewFolderToToolboxItem(Item("ISO"), "Washers"));
            // Renaming a folder renames it on disk once saved (DIN\Bolts is gone below). Renaming
            // a file changes only its title, as "hex bolt.sldprt: Hex Screw" in the expected tree
            // shows.
            Assert.Equal(ErrorEnums.eOk, library.RenameToolboxItem(Item("DIN\\Bolts"), "Screws"));
            Assert.Equal(ErrorEnums.eOk, library.RenameToolboxItem(Item("ISO\\Bolts\\hex bolt.sldprt"), "Hex Screw"));
            // A name containing a slash is refused, a file cannot take a child folder, and a path
            // that does not exist cannot be renamed.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.AddNewFolderToToolboxItem(Item("ISO"), "a/b"));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.AddNewFolderToToolboxItem(Item("ISO\\Washers\\washer.sldprt"), "Nuts"));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.RenameToolboxItem(Item("ISO\\Nuts\\M8"), "M10"));

            // Washers1 is the numbered name given to the second "Washers". New empty folders read
            // "(no enabled files)".
            AssertSaved(library, _name + " [DIN (no enabled files) [Screws (no enabled files) [din 933.sldprt: Hex Bolt DIN 933 (disabled)]], "
                + "ISO [Bolts [hex bolt.sldprt: Hex Screw], Nuts (no enabled files) [], Washers [washer.sldprt: Plain Washer ISO 7089], Washers1 (no enabled files) []]]");
            Assert.True(Directory.Exists(Item("ISO\\Nuts")));
            Assert.False(Directory.Exists(Item("DIN\\Bolts")));
        }

        [Fact]
        public void AnAddedPlainPartBecomesAUserPartAndAnAddedToolboxPartKeepsItsData()
        {
            ToolboxLibrary library = Initialize();
            TestParts.PartWithoutToolboxData(_folder + ".sldprt");
            Assert.Equal(ErrorEnums.eOk, library.AddFileToToolboxItem(_folder + ".sldprt", Item("ISO\\Washers")));
            // plain.sldprt is on disk under ISO\Bolts but absent from every expected tree. Adding
            // it puts it under DIN with its title taken from the file name.
            Assert.Equal(ErrorEnums.eOk, library.AddFileToToolboxItem(Item("ISO\\Bolts\\plain.sldprt"), Item("DIN")));
            // A second add of the same outside file, this time into DIN, is expected to fail with
            // eErrPDMWEAddFileFailed.
            Assert.Equal(ErrorEnums.eErrPDMWEAddFileFailed, library.AddFileToToolboxItem(_folder + ".sldprt", Item("DIN")));

            AssertSaved(library, _name + " [DIN [Bolts (no enabled files) [din 933.sldprt: Hex Bolt DIN 933 (disabled)], plain.sldprt: plain], "
                + "ISO [Bolts [hex bolt.sldprt: Hex Bolt ISO 4017], Washers [" + _name + ".sldprt: " + _name + ", washer.sldprt: Plain Washer ISO 7089]]]");
            // A bare file name is enough for LoadByFileName to find the added part in a reloaded
            // library.
            IToolboxFile user = Initialize().LoadByFileName(_name + ".sldprt");
            Assert.True(user.GetIsUserPart(out bool isUserPart));
            Assert.True(isUserPart);
            Assert.True(File.Exists(_folder + ".sldprt"));

            // a part with toolbox data keeps it
            TestParts.Bolt(_folder + " bolt.sldprt", _app);
            library = Initialize();
            Assert.Equal(ErrorEnums.eOk, library.AddFileToToolboxItem(_folder + " bolt.sldprt", Item("DIN\\Bolts")));
            Assert.Equal(ErrorEnums.eOk, library.Save());
            // The added bolt is looked up by its full path inside DIN\Bolts, where the add placed
            // it under its own file name.
            IToolboxFile bolt = Initialize().LoadByFileName(Item("DIN\\Bolts\\" + _name + " bolt.sldprt"));
            Assert.True(bolt.GetIsUserPart(out isUserPart));
            Assert.False(isUserPart);
            Assert.Equal(ErrorEnums.eOk, bolt.Load(bolt.Filename));
            // Solving a named configuration succeeds only if the bolt's toolbox data came through
            // the add intact.
            Assert.Equal(ErrorEnums.eOk, bolt.ISolver.SolveForGivenConfig("M8x1.25x30"));
        }

        [Fact]
        public void CopyPasteMakesNewPartsBesideTheirSources()
        {
            ToolboxLibrary library = Initialize();
            // As the expected tree shows, the third argument names the copies: washer.sldprt
            // becomes washer_DIN.sldprt, and the copied Bolts folder becomes Bolts1 holding
            // hex_DIN.sldprt.
            Assert.Equal(ErrorEnums.eOk, library.CopyPasteToolboxItem(Item("ISO\\Washers\\washer.sldprt"), Item("DIN"), "DIN"));
            Assert.Equal(ErrorEnums.eOk, library.CopyPasteToolboxItem(Item("ISO\\Bolts"), Item("DIN"), "DIN"));
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.CopyPasteToolboxItem(Item("ISO\\Nuts"), Item("DIN"), "DIN"));

            AssertSaved(library, _name + " [DIN [Bolts (no enabled files) [din 933.sldprt: Hex Bolt DIN 933 (disabled)], Bolts1 [hex_DIN.sldprt: Hex Bolt ISO 4017], "
                + "washer_DIN.sldprt: Plain Washer ISO 7089], ISO [Bolts [hex bolt.sldprt: Hex Bolt ISO 4017], Washers [washer.sldprt: Plain Washer ISO 7089]]]");
            library = Initialize();
            // The copy gets its own part number id, derived from the source's and different from
            // it, so lookups by id can tell the two apart.
            Assert.True(library.LoadByFileName("washer_DIN.sldprt").GetPartNumberID(out string copyId));
            Assert.StartsWith("TEST_WASHER_PN", copyId);
            Assert.NotEqual("TEST_WASHER_PN", copyId);
            Assert.Equal(ErrorEnums.eOk, library.LoadByPartNumberIDSafe(copyId, out IToolboxFile copy));
            Assert.Equal(Item("DIN\\washer_DIN.sldprt"), copy.Filename);
        }

        [Fact]
        public void CutPasteMovesFilesAndFolders()
        {
            ToolboxLibrary library = Initialize();
            Assert.Equal(ErrorEnums.eOk, library.CutPasteToolboxItem(Item("ISO\\Bolts\\hex bolt.sldprt"), Item("ISO\\Washers")));
            Assert.Equal(ErrorEnums.eOk, library.CutPasteToolboxItem(Item("ISO\\Washers"), Item("DIN")));
            // ISO\Washers was moved by the line above and ISO\Nuts never existed, so this cut is
            // refused.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.CutPasteToolboxItem(Item("ISO\\Washers"), Item("ISO\\Nuts")));
            // a file takes no children: the cut item stays where it was
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.CutPasteToolboxItem(Item("DIN\\Washers\\washer.sldprt"), Item("DIN\\Bolts\\din 933.sldprt")));

            AssertSaved(library, _name + " [DIN [Bolts (no enabled files) [din 933.sldprt: Hex Bolt DIN 933 (disabled)], "
                + "Washers [hex bolt.sldprt: Hex Bolt ISO 4017, washer.sldprt: Plain Washer ISO 7089]], ISO (no enabled files) [Bolts (no enabled files) []]]");
            // Moving a folder removes it from its old place on disk. plain.sldprt, which is not in
            // the tree, is left where it was.
            Assert.False(Directory.Exists(Item("ISO\\Washers")));
            Assert.True(File.Exists(Item("ISO\\Bolts\\plain.sldprt")));
        }

        [Fact]
        public void DeletedFilesAndFoldersLeaveTheDiskOnSave()
        {
            ToolboxLibrary library = Initialize();
            Assert.Equal(ErrorEnums.eOk, library.DeleteToolboxItem(Item("ISO\\Washers\\washer.sldprt")));
            Assert.Equal(ErrorEnums.eOk, library.DeleteToolboxItem(Item("DIN")));
            // DIN was removed from the tree by the line above, so a second delete finds nothing.
            Assert.Equal(ErrorEnums.eErrorInvalidArgument, library.DeleteToolboxItem(Item("DIN")));
            // Deletion only reaches the disk on Save. Until then the file stays, and the check
            // after saving expects it gone.
            Assert.True(File.Exists(Item("ISO\\Washers\\washer.sldprt")));

            AssertSaved(library, _name + " [ISO [Bolts [hex bolt.sldprt: Hex Bolt ISO 4017], Washers (no enabled files) []]]");
            Assert.False(File.Exists(Item("ISO\\Washers\\washer.sldprt")));
            Assert.False(Directory.Exists(Item("DIN")));
        }

        [Fact]
        public void DeletingAnUnsavedCopyLeavesItsSource()
        {
            // The first library is discarded. The one below then works from the index that the
            // first left behind.
            Initialize();
            ToolboxLibrary library = Initialize();
            Assert.Equal(ErrorEnums.eOk, library.CopyPasteToolboxItem(Item("ISO\\Washers\\washer.sldprt"), Item("DIN"), "DIN"));
            // Deleting the copy before any save must not touch washer.sldprt, which is still in
            // the expected tree.
            Assert.Equal(ErrorEnums.eOk, library.DeleteToolboxItem(Item("DIN\\washer_DIN.sldprt")));

            AssertSaved(library, _name + " [DIN (no enabled files) [Bolts (no enabled files) [din 933.sldprt: Hex Bolt DIN 933 (disabled)]], "
                + "ISO [Bolts [hex bolt.sldprt: Hex Bolt ISO 4017], Washers [washer.sldprt: Plain Washer ISO 7089]]]");
        }
    }
}

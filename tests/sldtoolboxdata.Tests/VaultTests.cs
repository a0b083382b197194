/*
 * Tests how ToolboxLibrary works with a vault. Each test gets a temporary root holding a view
 * folder marked by a .vault file and a toolbox folder inside it. After Initialize inside the view,
 * the tests use the static ToolboxLibrary.PDMUtils to check whether the index and parts are in the
 * vault, whether they are locked, and their version numbers. PDMUtils is static and shared across
 * libraries, so NewLibrary and Dispose reset it to null; a later Initialize sets it again. Helpers
 * put the bolt into the vault and then delete local copies, so tests can check that getting the
 * latest files brings them back.
 */
using System;
using System.IO;
using EdmLib;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    // A vault view (a folder holding a .vault file) with a toolbox folder in it; the vault's store
    // is the folder "<view>.vaultstore" beside the view.
    public class VaultTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each test's view and its store apart.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "tbx-vault-" + Guid.NewGuid().ToString("N"));
        private readonly string _view;
        private readonly string _toolbox;
        private readonly string _index;

        public VaultTests()
        {
            _view = Path.Combine(_root, "view");
            _toolbox = Path.Combine(_view, "toolbox");
            // The index file inside the toolbox folder; Initialize is expected to create it even
            // outside a vault.
            _index = Path.Combine(_toolbox, "ToolboxFiles.index");
            Directory.CreateDirectory(_toolbox);
            // The .vault file is written before any library is initialized in this view.
            File.WriteAllText(Path.Combine(_view, ".vault"), "TestVault\n");
        }

        public void Dispose()
        {
            // Clearing the static keeps a later test from seeing this test's vault object.
            ToolboxLibrary.PDMUtils = null;
            Directory.Delete(_root, true);
        }

        private ToolboxLibrary NewLibrary()
        {
            // Cleared before each new library, so PDMUtils shows only what the next Initialize
            // sets.
            ToolboxLibrary.PDMUtils = null;
            ToolboxLibrary library = new ToolboxLibrary();
            library.setDocManager(new SwDMApplication());
            return library;
        }

        private IEdmFile5 VaultFile(string path)
        {
            IEdmFolder5 folder;
            // The containing folder returned through the out parameter is not used.
            return ToolboxLibrary.PDMUtils.Vault.GetFileFromPath(path, out folder);
        }

        private bool IsLocked(string path)
        {
            bool exists = false, locked = false;
            ErrorEnums err = ErrorEnums.eOk;
            // The status query must succeed; only the locked flag is returned.
            Assert.True(ToolboxLibrary.PDMUtils.GetFileStatus(path, 0, ref exists, ref locked, ref err));
            return locked;
        }

        [Fact]
        public void InitializeInAVaultViewAddsTheIndexCheckedIn()
        {
            Assert.Equal(ErrorEnums.eOk, NewLibrary().Initialize(_toolbox));

            Assert.True(ToolboxLibrary.PDMUtils.IsFileInVault(_index));
            Assert.False(IsLocked(_index));
            // A new index is checked in, so its version is 1.
            Assert.Equal(1, VaultFile(_index).CurrentVersion);
        }

        [Fact]
        public void CheckOutLocksTheIndexAndSaveChecksItInOneVersionMore()
        {
            ToolboxLibrary library = NewLibrary();
            Assert.Equal(ErrorEnums.eOk, library.Initialize(_toolbox));

            Assert.Equal(ErrorEnums.eOk, library.EpdmCheckOutIndexFile());
            Assert.True(IsLocked(_index));
            // The lock is held by the same user as the library's vault session.
            Assert.Equal(ToolboxLibrary.PDMUtils.UserID, VaultFile(_index).LockedByUserID);

            Assert.Equal(ErrorEnums.eOk, library.Save());
            Assert.False(IsLocked(_index));
            // Save checks the index back in, so its version goes from 1 to 2 and the lock is
            // released.
            Assert.Equal(2, VaultFile(_index).CurrentVersion);
        }

        [Fact]
        public void UndoCheckOutOfTheIndexBringsBackItsCheckedInVersion()
        {
            ToolboxLibrary library = NewLibrary();
            Assert.Equal(ErrorEnums.eOk, library.Initialize(_toolbox));
            // The checked-in content is kept so it can be compared after the undo.
            byte[] checkedIn = File.ReadAllBytes(_index);

            Assert.Equal(ErrorEnums.eOk, library.EpdmCheckOutIndexFile());
            File.AppendAllText(_index, "local change");
            // After the local change is appended, undoing the check-out must bring back the exact
            // bytes and release the lock.
            Assert.Equal(ErrorEnums.eOk, library.EpdmUndoCheckOutIndexFile());
            Assert.False(IsLocked(_index));
            Assert.Equal(checkedIn, File.ReadAllBytes(_index));
        }

        // A bolt in ISO\Bolts, added to the vault and checked in, then deleted from the view.
        private string BoltCheckedInAndDeletedFromTheView()
        {
            string bolt = Path.Combine(_toolbox, "ISO", "Bolts", "bolt.sldprt");
            Directory.CreateDirectory(Path.GetDirectoryName(bolt));
            TestParts.Bolt(bolt, new SwDMApplication());
            ErrorEnums err = ErrorEnums.eOk;
            // A separate vault object from PDMWEInit, not from a library, adds the bolt and checks
            // it in.
            PDMWEToolBoxUtils vault = PDMWEInit.InitToPDMWE(_toolbox, ref err);
            Assert.True(vault.AddAFile(bolt));
            Assert.True(vault.CheckInFile(bolt, true, 0, false, null, ref err));
            // After this, only the vault holds the bolt.
            File.Delete(bolt);
            return bolt;
        }

        [Fact]
        public void InitializeWithGetLatestBringsBackAPartMissingFromTheView()
        {
            string bolt = BoltCheckedInAndDeletedFromTheView();
            ToolboxLibrary library = NewLibrary();
            // With this flag set, Initialize is expected to fetch the missing bolt and index it
            // under the part number id that BoltData sets.
            library.EpdmGetLatestOnInitialize = true;

            Assert.Equal(ErrorEnums.eOk, library.Initialize(_toolbox));
            Assert.True(File.Exists(bolt));
            Assert.NotNull(library.LoadByPartNumberID("TEST_HEXBOLT_PN"));
        }

        // A library indexed on the bolt, with the bolt then added to the vault and checked in.
        private ToolboxLibrary LibraryWithTheBoltInTheVault(string bolt)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(bolt));
            TestParts.Bolt(bolt, new SwDMApplication());
            ToolboxLibrary library = NewLibrary();
            // Initialize runs before the bolt is added to the vault, so the index is built from
            // the local file; PDMUtils from this Initialize then adds and checks in the bolt.
            Assert.Equal(ErrorEnums.eOk, library.Initialize(_toolbox));
            ErrorEnums err = ErrorEnums.eOk;
            Assert.True(ToolboxLibrary.PDMUtils.AddAFile(bolt));
            Assert.True(ToolboxLibrary.PDMUtils.CheckInFile(bolt, true, 0, false, null, ref err));
            return library;
        }

        [Fact]
        public void InitializeOnAnEmptyViewGetsTheIndexAndThenItsFolder()
        {
            string bolt = Path.Combine(_toolbox, "ISO", "Bolts", "bolt.sldprt");
            LibraryWithTheBoltInTheVault(bolt);
            // The vault keeps the index and the bolt while the local toolbox folder becomes empty.
            Directory.Delete(_toolbox, true);
            Directory.CreateDirectory(_toolbox);

            ToolboxLibrary library = NewLibrary();
            // Here EpdmGetLatestOnInitialize is not set, yet Initialize is expected to restore the
            // index and then the bolt's folder.
            Assert.Equal(ErrorEnums.eOk, library.Initialize(_toolbox));
            Assert.True(File.Exists(bolt));
            Assert.NotNull(library.LoadByPartNumberID("TEST_HEXBOLT_PN"));
        }

        [Fact]
        public void GetLatestFilesBringsBackTheFilesOfAFolderMissingFromTheView()
        {
            string bolt = Path.Combine(_toolbox, "ISO", "Bolts", "bolt.sldprt");
            ToolboxLibrary library = LibraryWithTheBoltInTheVault(bolt);
            File.Delete(bolt);

            // GetLatestFiles on the Bolts directory alone is expected to restore the deleted bolt.
            Assert.Equal(ErrorEnums.eOk, library.GetDirectory(_toolbox + "\\ISO\\Bolts").GetLatestFiles());
            Assert.True(File.Exists(bolt));
        }

        [Fact]
        public void EditsOfTheTreeAreSavedIntoTheVault()
        {
            ToolboxLibrary library = LibraryWithTheBoltInTheVault(Path.Combine(_toolbox, "ISO", "Bolts", "bolt.sldprt"));
            string iso = _toolbox + "\\ISO\\";

            Assert.Equal(ErrorEnums.eOk, library.AddNewFolderToToolboxItem(iso, "Nuts"));
            Assert.Equal(ErrorEnums.eOk, library.CopyPasteToolboxItem(iso + "Bolts\\bolt.sldprt", iso + "Nuts\\", "copy"));
            Assert.Equal(ErrorEnums.eOk, library.Save());
            // The copy's file name is not fixed in advance, so the one file in Nuts is taken.
            string copy = Assert.Single(Directory.GetFiles(Path.Combine(_toolbox, "ISO", "Nuts")));
            Assert.True(ToolboxLibrary.PDMUtils.IsFileInVault(copy));
            Assert.False(IsLocked(copy));

            // Each tree edit is followed by a Save, which puts that edit into the vault.
            Assert.Equal(ErrorEnums.eOk, library.RenameToolboxItem(iso + "Nuts\\", "Screws"));
            Assert.Equal(ErrorEnums.eOk, library.Save());
            Assert.Equal(ErrorEnums.eOk, library.CutPasteToolboxItem(iso + "Bolts\\bolt.sldprt", iso + "Screws\\"));
            Assert.Equal(ErrorEnums.eOk, library.Save());
            Assert.Equal(ErrorEnums.eOk, library.DeleteToolboxItem(iso + "Bolts\\"));
            Assert.Equal(ErrorEnums.eOk, library.Save());
            // After the rename and the cut-paste, both the copy and the bolt are expected under
            // Screws, with Nuts and Bolts gone from the vault and Bolts gone from the view.
            Assert.True(ToolboxLibrary.PDMUtils.IsFileInVault(iso + "Screws\\" + Path.GetFileName(copy)));
            Assert.True(ToolboxLibrary.PDMUtils.IsFileInVault(iso + "Screws\\bolt.sldprt"));
            Assert.Null(ToolboxLibrary.PDMUtils.GetVaultFolder(iso + "Nuts"));
            Assert.Null(ToolboxLibrary.PDMUtils.GetVaultFolder(iso + "Bolts"));
            Assert.False(Directory.Exists(Path.Combine(_toolbox, "ISO", "Bolts")));
        }

        [Fact]
        public void AnIndexCheckedOutByAnotherUserIsNeitherCheckedOutNorSaved()
        {
            ToolboxLibrary library = NewLibrary();
            Assert.Equal(ErrorEnums.eOk, library.Initialize(_toolbox));
            ErrorEnums err = ErrorEnums.eOk;
            PDMWEToolBoxUtils other = PDMWEInit.InitToPDMWE(_toolbox, ref err);
            ((EdmInternal.IEdmVaultInternal2)other.Vault).Clone2("", ToolboxLibrary.PDMUtils.UserID + 1, "other", "", true);
            // After the other session gets the index, the library's check-out and save both fail,
            // and the version stays 1.
            Assert.True(other.GetLatestFile(_index, 0, 2, ref err));

            Assert.Equal(ErrorEnums.eErrPDMWECheckOutFileFailed, library.EpdmCheckOutIndexFile());
            Assert.Equal(ErrorEnums.eErrPDMWECheckOutFileFailed, library.Save());
            Assert.Equal(1, VaultFile(_index).CurrentVersion);
        }

        [Fact]
        public void AFolderOutsideAnyVaultRunsWithoutTheVault()
        {
            string folder = Path.Combine(_root, "outside");
            Directory.CreateDirectory(folder);
            ToolboxLibrary library = NewLibrary();

            Assert.Equal(ErrorEnums.eOk, library.Initialize(folder));
            // Outside any vault, Initialize leaves PDMUtils null but still creates the index file.
            Assert.Null(ToolboxLibrary.PDMUtils);
            Assert.True(File.Exists(Path.Combine(folder, "ToolboxFiles.index")));
            Assert.Equal(ErrorEnums.eOk, library.EpdmCheckOutIndexFile());
            Assert.Equal(ErrorEnums.eOk, library.Save());
            // Without a vault, check-out, save and getting the latest files all report eOk.
            Assert.Equal(ErrorEnums.eOk, ((ToolboxDirectory)library.IToolboxDirectory).GetLatestFiles());
        }
    }
}

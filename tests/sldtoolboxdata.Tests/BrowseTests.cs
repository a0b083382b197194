/*
 * Tests browsing of a toolbox folder tree that TestParts.Toolbox writes into a new temporary
 * folder for each test instance, which Dispose deletes afterwards. Describe turns a directory into
 * one sorted line of text, so a whole tree is checked with a single equality against _tree. The
 * tests cover building the tree and reloading it from the index file, looking up folders by full
 * or relative path, and filtering folders by file type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class BrowseTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance works in its
        /// own folder and parallel tests do not share files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        private readonly SwDMApplication _app = new SwDMApplication();
        private readonly string _tree;

        public BrowseTests()
        {
            TestParts.Toolbox(_folder, _app);
            // The expected Describe output. The root title is the folder's last path segment. DIN
            // and DIN\Bolts carry "(no enabled files)" because their one file reports itself
            // disabled.
            _tree = Path.GetFileName(_folder) + " [DIN (no enabled files) [Bolts (no enabled files) [din 933.sldprt: Hex Bolt DIN 933 (disabled)]], "
                + "ISO [Bolts [hex bolt.sldprt: Hex Bolt ISO 4017], Washers [washer.sldprt: Plain Washer ISO 7089]]]";
        }

        public void Dispose()
        {
            // The recursive delete also removes the index file and the parts that the tests write
            // under the folder.
            Directory.Delete(_folder, true);
        }

        private ToolboxLibrary Initialize()
        {
            return TestParts.Initialize(_folder, _app);
        }

        /// <summary>
        /// A folder as "title [children]", its subfolders and files sorted by name.
        /// </summary>
        internal static string Describe(IToolboxDirectory directory)
        {
            List<string> children = new List<string>();
            IToolboxDirectories directories = directory.Directories;
            // A null collection is treated the same as an empty one, so a folder with no
            // subfolders adds no children.
            for (int i = 0; directories != null && i < directories.ElementCount; i++)
            {
                children.Add(Describe(directories.GetElement(i)));
            }
            IToolboxFiles files = directory.ToolboxFiles;
            for (int i = 0; files != null && i < files.ElementCount; i++)
            {
                IToolboxFile file = files.GetElement(i);
                Assert.True(file.GetTitle(out string title));
                Assert.True(file.GetEnabled(out bool enabled));
                // Splitting on both separators keeps only the file name, whichever separator
                // Filename uses.
                string[] path = file.Filename.Split('\\', '/');
                children.Add(path[path.Length - 1] + ": " + title + (enabled ? "" : " (disabled)"));
            }
            // Subfolders and files are sorted together as plain strings, so the output does not
            // depend on enumeration order or culture. Ordinally, "DIN ..." comes before "ISO ...".
            children.Sort(StringComparer.Ordinal);
            // Unlike the file calls, the result of GetTitle is not asserted here.
            directory.GetTitle(out string folderTitle);
            return folderTitle + (directory.HasEnabledFiles ? "" : " (no enabled files)") + " [" + string.Join(", ", children) + "]";
        }

        [Fact]
        public void InitializeBuildsTheTreeAndALaterInitializeLoadsItFromTheIndex()
        {
            ToolboxLibrary first = Initialize();
            Assert.Equal(_tree, Describe(first.IToolboxDirectory));
            // The second library reads back the same creation time. CheckCreationTime accepts that
            // value and rejects "0", which ties the second load to the index written by the first.
            Assert.True(first.GetIndexFileCreationTime(out string written));

            ToolboxLibrary second = Initialize();
            Assert.Equal(_tree, Describe(second.IToolboxDirectory));
            Assert.True(second.GetIndexFileCreationTime(out string read));
            Assert.Equal(written, read);
            Assert.True(second.CheckCreationTime(written));
            Assert.False(second.CheckCreationTime("0"));
            Assert.True(second.GetToolboxDirectoryPath(out string path));
            // The directory path comes back with a trailing backslash.
            Assert.Equal(_folder + "\\", path);
        }

        [Fact]
        public void AFileListWithoutFilesEnumeratesNothing()
        {
            Assert.Empty(new ToolboxFiles());
        }

        [Fact]
        public void InitializeWithOutCheckNeedsTheIndexThatSaveIndexWrites()
        {
            ToolboxLibrary library = Initialize();
            // With the index gone, a fresh library refuses InitializeWIthOutCheck. The first
            // library still holds the tree, so SaveIndex can write the index again from memory.
            File.Delete(Path.Combine(_folder, "ToolboxFiles.index"));
            Assert.Equal(ErrorEnums.eInvalidFolder, new ToolboxLibrary().InitializeWIthOutCheck(_folder));

            Assert.Equal(ErrorEnums.eOk, library.SaveIndex());
            ToolboxLibrary reloaded = new ToolboxLibrary();
            // The document manager is set before InitializeWIthOutCheck, following the same order
            // as the shared helper.
            reloaded.setDocManager(_app);
            Assert.Equal(ErrorEnums.eOk, reloaded.InitializeWIthOutCheck(_folder));
            Assert.Equal(_tree, Describe(reloaded.IToolboxDirectory));
            // Reading the M8 diameter shows that file data, and not only the tree, is reachable
            // after the index-only load.
            Assert.Equal(8.0, reloaded.LoadByFileName("hex bolt.sldprt").GetThreadDiameterForSize("M8"));
        }

        [Fact]
        public void GetDirectoryTakesAFullPathAndGetDirectorySafeAlsoARelativeOne()
        {
            ToolboxLibrary library = Initialize();
            // A trailing backslash is accepted, and each lookup returns the same directory object,
            // so ParentDirectory can be compared by reference.
            Assert.Same(library.IToolboxDirectory, library.GetDirectory(_folder));
            IToolboxDirectory iso = library.GetDirectory(_folder + "\\ISO");
            IToolboxDirectory washers = library.GetDirectory(_folder + "\\ISO\\Washers\\");
            Assert.Same(iso, washers.ParentDirectory);
            Assert.Same(library.IToolboxDirectory, iso.ParentDirectory);
            // GetDirectory resolves full paths only. The same relative path passed to
            // GetDirectorySafe below is resolved from the root.
            Assert.Null(library.GetDirectory("ISO\\Washers"));

            library.GetDirectorySafe("DIN\\Bolts", out IToolboxDirectory dinBolts);
            Assert.Equal("Bolts (no enabled files) [din 933.sldprt: Hex Bolt DIN 933 (disabled)]", Describe(dinBolts));
            Assert.True(dinBolts.HasPartNumberId("test_hexbolt_pn"));
            Assert.False(washers.HasPartNumberId("TEST_HEXBOLT_PN"));
            // A folder missing from the tree is reported through a null out value, not through an
            // exception.
            library.GetDirectorySafe("ISO\\Nuts", out IToolboxDirectory missing);
            Assert.Null(missing);
        }

        [Fact]
        public void GetFilteredDirectoryKeepsTheFoldersThatHoldAMatchingFile()
        {
            ToolboxLibrary library = Initialize();
            // eStackComponents keeps only the washer. DIN, ISO\Bolts and every folder left without
            // a matching file are dropped, while ISO and the root stay as ancestors of Washers.
            Assert.Equal(Path.GetFileName(_folder) + " [ISO [Washers [washer.sldprt: Plain Washer ISO 7089]]]",
                Describe(library.GetFilteredDirectory(FileFilter.eStackComponents)));
            Assert.Equal(_tree, Describe(library.GetFilteredDirectory(FileFilter.eAllItems)));
        }
    }
}

/*
 * Checks that toolbox settings stored through ToolboxLibrary.ApiSetToolboxSettings are seen by a
 * newly made ToolboxLibrary, both with the database's settings tables and, once those are dropped,
 * through the registry. It also checks that ToolboxSettings keeps its read-only error choice
 * across Save and a reload. Each test instance owns a TestDatabase that Dispose releases, and
 * AssertReadBack is the shared read-back check.
 */
using System;
using System.IO;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class SettingsTests : IDisposable
    {
        private readonly TestDatabase _db = new TestDatabase();

        public void Dispose()
        {
            _db.Dispose();
        }

        /// <summary>
        /// Reads through a new ToolboxLibrary, so only stored settings can answer; configurations
        /// mode is expected to be the opposite of bCreateParts, and ctrl-drag is expected off.
        /// </summary>
        private static void AssertReadBack(bool bCreateParts, string sFolder, string sCompName, string sPartNum, string sDesc)
        {
            bool bConfigs = true, bParts = false, bCtrlDrag = true;
            string folder = null, compName = null, partNum = null, desc = null;
            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiGetToolboxSettings(ref bConfigs, ref bParts, ref bCtrlDrag, ref folder, ref compName, ref partNum, ref desc));
            Assert.Equal(!bCreateParts, bConfigs);
            Assert.Equal(bCreateParts, bParts);
            Assert.False(bCtrlDrag);
            Assert.Equal(sFolder, folder);
            Assert.Equal(sCompName, compName);
            Assert.Equal(sPartNum, partNum);
            Assert.Equal(sDesc, desc);
        }

        [Fact]
        public void SettingsSetInTheDatabaseAreReadBackByANewLibrary()
        {
            // Before any set, the database reads as configurations mode, an empty copy folder and
            // the names Filename, Configuration Name and Description.
            AssertReadBack(false, "", "Filename", "Configuration Name", "Description");

            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiSetToolboxSettings(false, true, false, _db.DataFolder, "Designation", "Part Number", "Filename"));

            AssertReadBack(true, _db.DataFolder, "Designation", "Part Number", "Filename");
            // Parts mode is stored as CreatePartMode 1, and the save leaves exactly one settings
            // row rather than adding another.
            Assert.Equal(1, Convert.ToInt32(_db.Scalar("select [CreatePartMode] from [SW_ToolboxSettings]")));
            Assert.Equal(1, Convert.ToInt32(_db.Scalar("select count(*) from [SW_ToolboxSettings]")));
        }

        [Fact]
        public void WithoutTheSettingsTablesTheRegistryKeepsTheSettings()
        {
            // With both settings tables gone, the set must still return eOk, and the registry must
            // hold CopyFileType as "1".
            _db.Execute("drop table [SW_ToolboxSettings]; drop table [SW_SFSettings]");

            Assert.Equal(ErrorEnums.eOk, new ToolboxLibrary().ApiSetToolboxSettings(false, true, false, _db.DataFolder, "Designation", "Part Number", "Filename"));

            AssertReadBack(true, _db.DataFolder, "Designation", "Part Number", "Filename");
            string sValue = "";
            Assert.True(new TbReg("Solidworks Toolbox Browser").GetStringValue("CopyFileType", ref sValue));
            Assert.Equal("1", sValue);
        }

        [Fact]
        public void ErrorOnReadOnlyModeSetThroughItsBindingIsSavedAndReadBack()
        {
            ToolboxSettings settings = new ToolboxSettings();
            settings.ChangeErrorOnReadOnlyMode = true;
            Assert.True(settings.ChangeErrorOnReadOnlyMode);
            string sError = "";
            Assert.True(settings.Save(ref sError));

            // A second ToolboxSettings shows what Save stored: the error mode on and the
            // always-read-only mode off.
            ToolboxSettings reloaded = new ToolboxSettings();
            Assert.True(reloaded.ChangeErrorOnReadOnlyMode);
            Assert.False(reloaded.ChangeAlwaysReadOnlyMode);
        }

        [Fact]
        public void PartsModeWithAMissingCopyFolderIsRefused()
        {
            // A copy folder that does not exist refuses parts mode with eFailedToSaveFile, and the
            // read-back shows the defaults, so nothing of the refused set was kept.
            Assert.Equal(ErrorEnums.eFailedToSaveFile, new ToolboxLibrary().ApiSetToolboxSettings(false, true, false, Path.Combine(_db.DataFolder, "missing"), "Filename", "Configuration Name", "Description"));

            AssertReadBack(false, "", "Filename", "Configuration Name", "Description");
        }
    }
}

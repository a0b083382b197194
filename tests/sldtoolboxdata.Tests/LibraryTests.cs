/*
 * Checks ToolboxLibrary.Initialize on a temporary folder: it writes an index file that a second
 * library loads, it stores the index validation time in the registry in a form that parses with
 * the invariant culture even when the thread runs under another one, and it refuses a folder that
 * does not exist. Each test instance gets its own folder, named with a GUID and deleted with its
 * contents in Dispose.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class LibraryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));

        public LibraryTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void InitializeWritesTheIndexAndASecondLibraryLoadsIt()
        {
            ToolboxLibrary first = new ToolboxLibrary();
            Assert.Equal(ErrorEnums.eOk, first.Initialize(_folder));
            // The first Initialize creates ToolboxFiles.index in the folder.
            Assert.True(File.Exists(Path.Combine(_folder, "ToolboxFiles.index")));

            ToolboxLibrary second = new ToolboxLibrary();
            // A second library finds the existing index and reports a non-empty creation time for
            // it.
            Assert.Equal(ErrorEnums.eOk, second.Initialize(_folder));
            Assert.True(second.GetIndexFileCreationTime(out string created));
            Assert.False(string.IsNullOrEmpty(created));
        }

        [Fact]
        public void TheIndexValidationTimeIsStoredSoThatItReadsBackUnderAnotherCulture()
        {
            SwDMApplication app = new SwDMApplication();
            TestParts.Washer(Path.Combine(_folder, "washer.sldprt"), app);
            TestParts.Initialize(_folder, app);
            // The part is indexed, then both the index file's write time and the stored
            // IndexValidation are moved an hour back, the latter in invariant format.
            File.SetLastWriteTime(Path.Combine(_folder, "ToolboxFiles.index"), DateTime.Now.AddHours(-1));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            using (RegistrySettings registry = new RegistrySettings())
            {
                registry.Set("Solidworks Toolbox Browser", "IndexValidation", DateTime.Now.AddHours(-1).ToString(CultureInfo.InvariantCulture));
                try
                {
                    // de-DE formats dates differently from the invariant culture, so this
                    // Initialize shows how the time is written under a foreign culture.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    TestParts.Initialize(_folder, app);
                }
                finally
                {
                    // Restores the thread's culture even if Initialize throws, so later tests on
                    // this thread do not run under de-DE.
                    Thread.CurrentThread.CurrentCulture = culture;
                }

                string sValidation = "";
                Assert.True(new TbReg("Solidworks Toolbox Browser").GetStringValue("IndexValidation", ref sValidation));
                Assert.True(DateTime.TryParse(sValidation, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime validated), sValidation);
                // The stored value must be under five minutes old, so the second Initialize
                // rewrote it instead of leaving the hour-old time.
                Assert.True(DateTime.Now.Subtract(validated).TotalMinutes < 5.0);
            }
        }

        [Fact]
        public void InitializeOnAMissingFolderIsRefused()
        {
            Assert.Equal(ErrorEnums.eInvalidFolder, new ToolboxLibrary().Initialize(Path.Combine(_folder, "missing")));
        }
    }
}

using System;
using System.IO;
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
            Assert.True(File.Exists(Path.Combine(_folder, "ToolboxFiles.index")));

            ToolboxLibrary second = new ToolboxLibrary();
            Assert.Equal(ErrorEnums.eOk, second.Initialize(_folder));
            Assert.True(second.GetIndexFileCreationTime(out string created));
            Assert.False(string.IsNullOrEmpty(created));
        }

        [Fact]
        public void InitializeOnAMissingFolderIsRefused()
        {
            Assert.Equal(ErrorEnums.eInvalidFolder, new ToolboxLibrary().Initialize(Path.Combine(_folder, "missing")));
        }
    }
}

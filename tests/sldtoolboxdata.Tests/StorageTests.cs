/*
 * Round-trips toolbox data through ToolboxStorage on part files kept in a temporary folder. xUnit
 * builds a new instance for each test, so each test gets its own folder, which Dispose deletes
 * recursively. Each test creates a part through TestParts or by hand, then opens a ToolboxStorage
 * in a using block. It hands the storage the shared SwDMApplication through setDocManager before
 * any read or write, and compares the ErrorEnums results. Some tests then reopen the part through
 * ToolboxFile to check what a later load sees.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Serialization.Formatters.Binary;
using SolidWorks.Interop.swdocumentmgr;
using sldtoolboxdata;
using Xunit;

namespace sldtoolboxdata.Tests
{
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format gives 32 hex digits without hyphens, so parallel test instances
        /// never share a folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "tbx-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One document manager for the instance, handed to every storage, file and load helper the
        /// tests use.
        /// </summary>
        private readonly SwDMApplication _app = new SwDMApplication();

        public StorageTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void DatasetAndCustomPropertiesWrittenIntoAPartReadBackAfterReopening()
        {
            string path = Path.Combine(_folder, "bolt.sldprt");
            CustomPropertyDefinitions definitions = new CustomPropertyDefinitions();
            // The single definition written here is what Assert.Single expects to read back below.
            definitions.AddCustomProperty(new CustomPropertyDefinition("Material", CustomPropertyType.eInput, true, false, true, false, Guid.NewGuid()));
            TestParts.Write(path, _app, TestParts.BoltData(), definitions);

            DataSet data = null;
            CustomPropertyDefinitions readDefinitions = null;
            using (ToolboxStorage storage = new ToolboxStorage(path))
            {
                storage.setDocManager(_app);
                Assert.True(storage.HasToolboxStorage());
                Assert.Equal(ErrorEnums.eOk, storage.ReadBothDataset(ref data, ref readDefinitions));
            }
            // The bolt config holds rules 1, 2, 3, 4, 998, 999, 1000 and 1001, so 8 rows.
            Assert.Equal(8, data.Tables["config"].Rows.Count);
            // bolt_size rows are added in the order M6, M8, M10, so index 1 is M8.
            Assert.Equal("M8", data.Tables["bolt_size"].Rows[1]["size"]);
            Assert.Equal("Material", Assert.Single(readDefinitions.Items).Name);
            // The title comes from the properties table NewData fills, so this checks that the
            // table survived the write.
            Assert.Equal("Hex Bolt ISO 4017", TestParts.Load(path, _app).Title);
        }

        [Fact]
        public void ADatasetWrittenAfterAReadOnTheSameStorageIsSaved()
        {
            string path = Path.Combine(_folder, "bolt.sldprt");
            TestParts.Bolt(path, _app);

            DataSet data = null;
            using (ToolboxStorage storage = new ToolboxStorage(path))
            {
                storage.setDocManager(_app);
                Assert.Equal(ErrorEnums.eOk, storage.ReadDataset(ref data));
                // The title is changed on the dataset just read, and it is written back through
                // the same storage instance.
                TestParts.SetProperty(data, "TBOX_Title", "Hex Bolt ISO 4014");
                Assert.Equal(ErrorEnums.eOk, storage.WriteDataset(ref data));
            }
            Assert.Equal("Hex Bolt ISO 4014", TestParts.Load(path, _app).Title);
        }

        [Fact]
        public void ADatasetStreamHoldingAnotherTypeIsNotRead()
        {
            string path = Path.Combine(_folder, "other.sldprt");
            TestParts.PartWithoutToolboxData(path);
            SwDmDocumentOpenError openError;
            ISwDMDocument19 doc = (ISwDMDocument19)_app.GetDocument(path, SwDmDocumentType.swDmDocumentPart, false, out openError);
            IStream stream;
            ((IStorage)doc.Get3rdPartyStorageStore("swTboxGeneral", true)).CreateStream("swTboxDataset", STGM.STGM_READWRITE, 0, 0, out stream);
            MemoryStream other = new MemoryStream();
            // A Hashtable rather than a DataSet is serialized, so the stream holds data of another
            // type.
            new BinaryFormatter().Serialize(other, new Hashtable { { "TBOX_Title", "Hex Bolt ISO 4017" } });
            // The whole buffer is written; passing IntPtr.Zero means the count of bytes written is
            // not reported.
            stream.Write(other.ToArray(), (int)other.Length, IntPtr.Zero);
            // Saving puts the stream into the part file before ToolboxStorage opens it.
            doc.Save();

            DataSet data = null;
            using (ToolboxStorage storage = new ToolboxStorage(path))
            {
                storage.setDocManager(_app);
                // Reading this stream is expected to report eExceptionCaught and to leave data
                // null.
                Assert.Equal(ErrorEnums.eExceptionCaught, storage.ReadDataset(ref data));
            }
            Assert.Null(data);
        }

        [Fact]
        public void APartWithoutToolboxDataReportsIt()
        {
            string path = Path.Combine(_folder, "plain.sldprt");
            TestParts.PartWithoutToolboxData(path);

            DataSet data = null;
            using (ToolboxStorage storage = new ToolboxStorage(path))
            {
                storage.setDocManager(_app);
                Assert.False(storage.HasToolboxStorage());
                // With no toolbox storage present, ReadDataset reports eFailedToLoadRulesData,
                // while ToolboxFile.Load on the same part reports eFailedToLoadMetadata.
                Assert.Equal(ErrorEnums.eFailedToLoadRulesData, storage.ReadDataset(ref data));
            }
            Assert.Null(data);

            ToolboxFile file = new ToolboxFile();
            file.setDocManager(_app);
            Assert.Equal(ErrorEnums.eFailedToLoadMetadata, file.Load(path));
        }
    }
}

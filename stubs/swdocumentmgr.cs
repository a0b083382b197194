// Stand-in for the CAD system's document manager (the swdocumentmgr interop library).
// The CAD system is not rebuilt here: this plain stand-in reads and writes part files in its own
// format below, with only the members that src calls.
//
// Licence: the class factory (SwDMClassFactoryClass, SwDMClassFactory) refuses every key and
// returns null. A caller that holds a licence creates SwDMApplication itself and hands it to
// ToolboxLibrary.setDocManager (or ToolboxFile's, ToolboxStorage's).
//
// Part file format (*.sldprt), written with BinaryWriter (strings length-prefixed UTF-8):
//   string  "SWDM-STANDIN-PART"            marker
//   int     version
//   int     n, then n x string             configuration names
//   int     n, then n x (string name, int SwDmCustomInfoType, string value, bool invisible)
//   int     n, then n x third-party storage store:
//             string name, int m, then m x (string stream name, int length, bytes)
//   int     preview PNG length (0: no preview), then the bytes
// A document is read whole by GetDocument; stream writes change it in memory, and only Save
// writes the file. SwDMApplication.CreatePart is the stand-in's own fixture entry: it writes an
// empty part, which src itself never does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;
using sldtoolboxdata;

namespace SolidWorks.Interop.swdocumentmgr
{
    public enum SwDmDocumentType
    {
        swDmDocumentPart
    }

    public enum SwDmDocumentOpenError
    {
        swDmDocumentOpenErrorNone,
        swDmDocumentOpenErrorFail,
        swDmDocumentOpenErrorFileNotFound
    }

    public enum SwDmDocumentSaveError
    {
        swDmDocumentSaveErrorNone,
        swDmDocumentSaveErrorFail,
        swDmDocumentSaveErrorReadOnly
    }

    public enum SwDmCustomInfoType
    {
        swDmCustomInfoText
    }

    public enum SwDmPreviewError
    {
        swDmPreviewErrorNone,
        swDmPreviewErrorNoPreview
    }

    public enum SwDmDesignTableDataError
    {
        swDmDesignTableDataErrorNoExternalTable,
        swDmDesignTableDataErrorNoDesignTable
    }

    public interface ISwDMApplication
    {
        ISwDMDocument GetDocument(string FullPathName, SwDmDocumentType docType, bool readOnly, out SwDmDocumentOpenError result);
    }

    public interface ISwDMDocument
    {
        SwDmDocumentSaveError Save();
        void CloseDoc();
    }

    public interface ISwDMDocument2 : ISwDMDocument
    {
        int GetVersion();
        bool AddInvisibleCustomProperty(string FieldName, SwDmCustomInfoType FieldType, string FieldValue);
        bool SetInvisibleCustomProperty(string FieldName, string FieldValue);
    }

    public interface ISwDMDocument11 : ISwDMDocument2
    {
        object GetPreviewPNGBitmapBytes(out SwDmPreviewError result);
    }

    public interface ISwDMDocument13 : ISwDMDocument11
    {
        object GetExternalDesignTable(object sheetName, out SwDmDesignTableDataError result);
    }

    public interface ISwDMDocument17 : ISwDMDocument13
    {
        SwDMConfigurationMgr ConfigurationManager { get; }
    }

    public interface ISwDMDocument19 : ISwDMDocument17
    {
        object Get3rdPartyStorageStore(string StreamName, bool IsStoring);
        bool Release3rdPartyStorageStore(string StreamName);
    }

    /// <summary>
    /// The licensed entry point: every key is refused.
    /// </summary>
    public class SwDMClassFactoryClass
    {
        public ISwDMApplication GetApplication(string key)
        {
            return null;
        }
    }

    /// <summary>
    /// The same factory under the name src also news.
    /// </summary>
    public class SwDMClassFactory : SwDMClassFactoryClass
    {
    }

    public class SwDMApplication : ISwDMApplication
    {
        internal const string Marker = "SWDM-STANDIN-PART";

        public ISwDMDocument GetDocument(string FullPathName, SwDmDocumentType docType, bool readOnly, out SwDmDocumentOpenError result)
        {
            if (!File.Exists(FullPathName))
            {
                result = SwDmDocumentOpenError.swDmDocumentOpenErrorFileNotFound;
                return null;
            }
            try
            {
                SwDMDocument doc = new SwDMDocument(FullPathName, readOnly);
                result = SwDmDocumentOpenError.swDmDocumentOpenErrorNone;
                return doc;
            }
            catch (Exception)
            {
                result = SwDmDocumentOpenError.swDmDocumentOpenErrorFail;
                return null;
            }
        }

        /// <summary>
        /// Writes an empty part file (version 1, the given configurations, nothing else).
        /// </summary>
        public static void CreatePart(string path, params string[] configurationNames)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                w.Write(Marker);
                w.Write(1);
                w.Write(configurationNames.Length);
                foreach (string name in configurationNames)
                {
                    w.Write(name);
                }
                w.Write(0);
                w.Write(0);
                w.Write(0);
            }
        }
    }

    public class SwDMConfigurationMgr
    {
        private List<string> iNames;

        internal SwDMConfigurationMgr(List<string> names)
        {
            iNames = names;
        }

        public object GetConfigurationNames()
        {
            return iNames.ToArray();
        }
    }

    internal class SwDMCustomProperty
    {
        public string Name;
        public SwDmCustomInfoType Type;
        public string Value;
        public bool Invisible;
    }

    internal class SwDMDocument : ISwDMDocument19
    {
        private string iPath;
        private bool iReadOnly;
        private bool iClosed;
        private int iVersion;
        private List<string> iConfigurations = new List<string>();
        private List<SwDMCustomProperty> iProperties = new List<SwDMCustomProperty>();
        private Dictionary<string, Dictionary<string, MemoryStream>> iStores = new Dictionary<string, Dictionary<string, MemoryStream>>();
        private byte[] iPreview;

        internal SwDMDocument(string path, bool readOnly)
        {
            iPath = path;
            iReadOnly = readOnly;
            using (BinaryReader r = new BinaryReader(File.OpenRead(path)))
            {
                if (r.ReadString() != SwDMApplication.Marker)
                {
                    throw new InvalidDataException(path);
                }
                iVersion = r.ReadInt32();
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    iConfigurations.Add(r.ReadString());
                }
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    iProperties.Add(new SwDMCustomProperty { Name = r.ReadString(), Type = (SwDmCustomInfoType)r.ReadInt32(), Value = r.ReadString(), Invisible = r.ReadBoolean() });
                }
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    Dictionary<string, MemoryStream> store = new Dictionary<string, MemoryStream>();
                    iStores.Add(r.ReadString(), store);
                    for (int m = r.ReadInt32(); m > 0; m--)
                    {
                        string name = r.ReadString();
                        MemoryStream data = new MemoryStream();
                        byte[] bytes = r.ReadBytes(r.ReadInt32());
                        data.Write(bytes, 0, bytes.Length);
                        store.Add(name, data);
                    }
                }
                int previewLength = r.ReadInt32();
                iPreview = previewLength > 0 ? r.ReadBytes(previewLength) : null;
            }
        }

        public SwDmDocumentSaveError Save()
        {
            if (iReadOnly)
            {
                return SwDmDocumentSaveError.swDmDocumentSaveErrorReadOnly;
            }
            if (iClosed)
            {
                return SwDmDocumentSaveError.swDmDocumentSaveErrorFail;
            }
            try
            {
                using (BinaryWriter w = new BinaryWriter(File.Create(iPath)))
                {
                    w.Write(SwDMApplication.Marker);
                    w.Write(iVersion);
                    w.Write(iConfigurations.Count);
                    foreach (string name in iConfigurations)
                    {
                        w.Write(name);
                    }
                    w.Write(iProperties.Count);
                    foreach (SwDMCustomProperty prop in iProperties)
                    {
                        w.Write(prop.Name);
                        w.Write((int)prop.Type);
                        w.Write(prop.Value);
                        w.Write(prop.Invisible);
                    }
                    w.Write(iStores.Count);
                    foreach (KeyValuePair<string, Dictionary<string, MemoryStream>> store in iStores)
                    {
                        w.Write(store.Key);
                        w.Write(store.Value.Count);
                        foreach (KeyValuePair<string, MemoryStream> stream in store.Value)
                        {
                            w.Write(stream.Key);
                            w.Write((int)stream.Value.Length);
                            w.Write(stream.Value.ToArray());
                        }
                    }
                    w.Write(iPreview == null ? 0 : iPreview.Length);
                    if (iPreview != null)
                    {
                        w.Write(iPreview);
                    }
                }
            }
            catch (Exception)
            {
                return SwDmDocumentSaveError.swDmDocumentSaveErrorFail;
            }
            return SwDmDocumentSaveError.swDmDocumentSaveErrorNone;
        }

        /// <summary>
        /// Only sets a flag, so later Save calls return swDmDocumentSaveErrorFail. The file was
        /// already closed once the constructor read it, and the other members go on working on the
        /// in-memory data, whereas the Document Manager's CloseDoc ends use of the document.
        /// </summary>
        public void CloseDoc()
        {
            iClosed = true;
        }

        public int GetVersion()
        {
            return iVersion;
        }

        /// <summary>
        /// False when an invisible property of that name is already there.
        /// </summary>
        public bool AddInvisibleCustomProperty(string FieldName, SwDmCustomInfoType FieldType, string FieldValue)
        {
            if (iProperties.Exists(p => p.Invisible && p.Name == FieldName))
            {
                return false;
            }
            iProperties.Add(new SwDMCustomProperty { Name = FieldName, Type = FieldType, Value = FieldValue, Invisible = true });
            return true;
        }

        public bool SetInvisibleCustomProperty(string FieldName, string FieldValue)
        {
            SwDMCustomProperty prop = iProperties.Find(p => p.Invisible && p.Name == FieldName);
            if (prop == null)
            {
                return false;
            }
            prop.Value = FieldValue;
            return true;
        }

        public object GetPreviewPNGBitmapBytes(out SwDmPreviewError result)
        {
            result = iPreview == null ? SwDmPreviewError.swDmPreviewErrorNoPreview : SwDmPreviewError.swDmPreviewErrorNone;
            return iPreview;
        }

        /// <summary>
        /// A stand-in part holds no design table.
        /// </summary>
        public object GetExternalDesignTable(object sheetName, out SwDmDesignTableDataError result)
        {
            result = SwDmDesignTableDataError.swDmDesignTableDataErrorNoDesignTable;
            return null;
        }

        public SwDMConfigurationMgr ConfigurationManager
        {
            get { return new SwDMConfigurationMgr(iConfigurations); }
        }

        /// <summary>
        /// Hands back the named store as an IStorage. A missing store is created when storing and
        /// is null when reading; a read-only document gives no store for storing.
        /// </summary>
        public object Get3rdPartyStorageStore(string StreamName, bool IsStoring)
        {
            Dictionary<string, MemoryStream> store;
            if (IsStoring && iReadOnly)
            {
                return null;
            }
            if (!iStores.TryGetValue(StreamName, out store))
            {
                if (!IsStoring)
                {
                    return null;
                }
                store = new Dictionary<string, MemoryStream>();
                iStores.Add(StreamName, store);
            }
            return new SwDMStorage(store, IsStoring);
        }

        /// <summary>
        /// Streams write straight into the document, so a released store keeps what was written
        /// for the next Save.
        /// </summary>
        public bool Release3rdPartyStorageStore(string StreamName)
        {
            return iStores.ContainsKey(StreamName);
        }
    }

    /// <summary>
    /// A third-party storage store: named streams, as the OLE storage interface src declares.
    /// </summary>
    internal class SwDMStorage : IStorage
    {
        private Dictionary<string, MemoryStream> iStreams;
        private bool iWritable;

        public SwDMStorage(Dictionary<string, MemoryStream> streams, bool writable)
        {
            iStreams = streams;
            iWritable = writable;
        }

        private static bool IsWriteMode(STGM grfMode)
        {
            return (grfMode & (STGM.STGM_WRITE | STGM.STGM_READWRITE)) != 0;
        }

        /// <summary>
        /// The share flags in grfMode are ignored here and in OpenStream, whereas OLE structured
        /// storage requires STGM_SHARE_EXCLUSIVE for a stream and refuses other sharing modes with
        /// STG_E_INVALIDFLAG.
        /// </summary>
        public HRESULT CreateStream(string pwcsName, STGM grfMode, int reserved1, int reserved2, out IStream ppstm)
        {
            ppstm = null;
            if (!iWritable)
            {
                return HRESULT.STG_E_ACCESSDENIED;
            }
            if (iStreams.ContainsKey(pwcsName) && (grfMode & STGM.STGM_CREATE) == 0)
            {
                return HRESULT.STG_E_FILEALREADYEXISTS;
            }
            iStreams[pwcsName] = new MemoryStream();
            ppstm = new SwDMStream(pwcsName, iStreams[pwcsName], true);
            return HRESULT.S_OK;
        }

        public HRESULT OpenStream(string pwcsName, IntPtr reserved1, STGM grfMode, int reserved2, out IStream ppstm)
        {
            ppstm = null;
            MemoryStream data;
            if (!iStreams.TryGetValue(pwcsName, out data))
            {
                return HRESULT.STG_E_FILENOTFOUND;
            }
            if (IsWriteMode(grfMode) && !iWritable)
            {
                return HRESULT.STG_E_ACCESSDENIED;
            }
            ppstm = new SwDMStream(pwcsName, data, IsWriteMode(grfMode));
            return HRESULT.S_OK;
        }

        /// <summary>
        /// Every member from here to the end of the class returns E_NOTIMPL, with null or empty out
        /// values, whereas an OLE storage carries these out; only named streams, through
        /// CreateStream and OpenStream, work in this stub.
        /// </summary>
        public HRESULT CreateStorage(string pwcsName, STGM grfMode, int reserved1, int reserved2, out IStorage ppstg)
        {
            ppstg = null;
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT OpenStorage(string pwcsName, IStorage pstgPriority, STGM grfMode, string[] snbExclude, int reserved, out IStorage ppstg)
        {
            ppstg = null;
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT CopyTo(int ciidExclude, Guid[] rgiidExclude, string[] snbExclude, IStorage pstgDest)
        {
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT MoveElementTo(string pwcsName, IStorage pstgDest, string pwcsNewName, STGMOVE grfFlags)
        {
            return HRESULT.E_NOTIMPL;
        }

        /// <summary>
        /// An OLE storage commits its pending changes here; this stub returns E_NOTIMPL instead,
        /// and the stream bytes already sit in the document's dictionary, written out only by the
        /// document's Save.
        /// </summary>
        public HRESULT Commit(STGC grfCommitFlags)
        {
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT Revert()
        {
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT EnumElements(int reserved1, IntPtr reserved2, int reserved3, out IEnumSTATSTG ppenum)
        {
            ppenum = null;
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT DestroyElement(string pwcsName)
        {
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT RenameElement(string pwcsOldName, string pwcsNewName)
        {
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT SetElementTimes(string pwcsName, ref FILETIME pctime, ref FILETIME patime, ref FILETIME pmtime)
        {
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT SetClass(ref Guid clsid)
        {
            return HRESULT.E_NOTIMPL;
        }

        public HRESULT SetStateBits(int grfStateBits, int grfMask)
        {
            return HRESULT.E_NOTIMPL;
        }

        /// <summary>
        /// An OLE storage fills in its statistics here; this stub hands back a default STATSTG with
        /// E_NOTIMPL.
        /// </summary>
        public HRESULT Stat(out STATSTG pstatstg, STATFLAG grfStatFlag)
        {
            pstatstg = new STATSTG();
            return HRESULT.E_NOTIMPL;
        }
    }

    /// <summary>
    /// One stream of a store, with its own seek pointer over the store's data.
    /// </summary>
    internal class SwDMStream : IStream
    {
        private string iName;
        private MemoryStream iData;
        private bool iWritable;
        private long iPosition;

        public SwDMStream(string name, MemoryStream data, bool writable)
        {
            iName = name;
            iData = data;
            iWritable = writable;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            iData.Position = iPosition;
            int read = iData.Read(pv, 0, cb);
            iPosition += read;
            if (pcbRead != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbRead, read);
            }
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            if (!iWritable)
            {
                throw new COMException(iName, (int)HRESULT.STG_E_ACCESSDENIED);
            }
            iData.Position = iPosition;
            iData.Write(pv, 0, cb);
            iPosition += cb;
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        /// <summary>
        /// IStream rejects an unknown dwOrigin, or a position before the start, with
        /// STG_E_INVALIDFUNCTION. This stub counts any other origin from the start and accepts a
        /// negative position, which then makes the next Read or Write throw when it sets
        /// MemoryStream.Position.
        /// </summary>
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
        {
            // dwOrigin: 0 from the start, 1 from the current position, 2 from the end
            long origin = dwOrigin == 1 ? iPosition : dwOrigin == 2 ? iData.Length : 0;
            iPosition = origin + dlibMove;
            if (plibNewPosition != IntPtr.Zero)
            {
                Marshal.WriteInt64(plibNewPosition, iPosition);
            }
        }

        public void SetSize(long libNewSize)
        {
            if (!iWritable)
            {
                throw new COMException(iName, (int)HRESULT.STG_E_ACCESSDENIED);
            }
            iData.SetLength(libNewSize);
        }

        /// <summary>
        /// Only the name, type and size are filled in; the times, access mode and class fields that
        /// an OLE stream reports stay zero here.
        /// </summary>
        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            // grfStatFlag 1 (STATFLAG_NONAME) leaves the name out; type 2 is a stream
            pstatstg = new STATSTG { pwcsName = grfStatFlag == 1 ? null : iName, type = 2, cbSize = iData.Length };
        }

        /// <summary>
        /// Direct mode: writes are already in the document, so there is nothing to commit.
        /// </summary>
        public void Commit(int grfCommitFlags)
        {
        }

        public void Revert()
        {
        }

        /// <summary>
        /// CopyTo, LockRegion, UnlockRegion and Clone all throw NotImplementedException in this
        /// stub. An OLE stream carries out CopyTo and Clone, so callers of those two fail only
        /// here.
        /// </summary>
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
        {
            throw new NotImplementedException();
        }

        public void LockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException();
        }

        public void UnlockRegion(long libOffset, long cb, int dwLockType)
        {
            throw new NotImplementedException();
        }

        public void Clone(out IStream ppstm)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    /// <summary>
    /// Structured storage property statistics.
    /// </summary>
    [ComVisible(false)]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct STATPROPSTG_S
    {
        /// <summary>
        /// LPWStr marshals the name as a pointer to a UTF-16 string. The field order of name,
        /// propid and vt must match the native STATPROPSTG layout, or the fields after it are read
        /// from the wrong offsets.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string lpwstrName;
        /// <summary>
        /// PROPID is an int-backed enum, so this field takes 4 bytes. With Pack = 4 it sits
        /// directly after the name pointer.
        /// </summary>
        public PROPID propid;
        /// <summary>
        /// The variant type comes last in the native layout, so it has to stay the final field.
        /// </summary>
        public VARTYPE vt;
    };

    /// <summary>
    /// Structured storage format enums.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum STGFMT
    {
        /// <summary>
        /// Opens the storage object using the native structured storage format.
        /// </summary>   
        STORAGE = 0,
        /// <summary>
        /// Opens the storage object as a file of bytes without adhering to the structured storage format.
        /// </summary>
        FILE = 3,
        /// <summary>
        /// Tells StgOpenStorageEx (or IStorage.OpenStorageEx?)to determine whether the file is a docfile or an ordinary file and to open the file in the corresponding mode.
        /// </summary>      
        ANY = 4,
        /// <summary>
        /// Opens the storage object using the docfile format.
        /// </summary>      
        DOCFILE = 5,
    }

    /// <summary>
    /// Structured Storage Enums.
    /// </summary>
    [ComVisible(false)]
    public enum PROPSETFLAG
    {
        /// <summary>
        /// Default (simple) property set
        /// </summary>
        PROPSETFLAG_DEFAULT = 0,
        /// <summary>
        /// Non-simple property set
        /// </summary>
        PROPSETFLAG_NONSIMPLE = 1,
        /// <summary>
        /// ANSI Simple Property Set
        /// </summary>
        PROPSETFLAG_ANSI = 2,
        /// <summary>
        /// Unbuffered property set
        /// </summary>
        PROPSETFLAG_UNBUFFERED = 4,
        /// <summary>
        /// Case-sensitive property names
        /// </summary>
        PROPSETFLAG_CASE_SENSITIVE = 8,
    }

    /// <summary>
    /// Structured Storage Enums.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum STGMOVE
    {
        /// <summary>
        /// Moves a storage object from one location to another.
        /// </summary>      
        STGMOVE_MOVE = 0,
        /// <summary>
        /// Copies a storage object from one location to another.
        /// </summary>
        STGMOVE_COPY = 1,
        /// <summary>
        /// Copies a storage object from one location to another without copying the top level storage object's elements contained by the source. However, storage objects contained by the source are recursively copied in their entirety. Any attempt to copy sibling storage objects from a source that has siblings other than those on the specified element path will fail.
        /// </summary>
        STGMOVE_SHALLOWCOPY = 2,
    }

    /// <summary>
    /// Structured Storage Enums.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum STGC
    {
        /// <summary>
        /// Normal commit semantics apply: data is committed unconditionally.
        /// </summary>
        STGC_DEFAULT = 0,
        /// <summary>
        /// Overwrites the compound file when there is one and only one higher level storage object.
        /// </summary>
        STGC_OVERWRITE = 1,
        /// <summary>
        /// Commits changes only if storage object is current.
        /// </summary>
        STGC_ONLYIFCURRENT = 2,
        /// <summary>
        /// Data is committed only to the device associated with a specified storage object; the device is not flushed.
        /// </summary>
        STGC_DANGEROUSLYCOMMITMERELYTODISKCACHE = 4,
        /// <summary>
        /// Stream is committed in a consolidated form after the other modifications have been made.
        /// </summary>
        STGC_CONSOLIDATE = 8,
    }

    /// <summary>
    /// Structured storage enums
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum STATFLAG
    {
        /// <summary>
        /// Stream name is included in the STATSTG structure's pwcsName member.
        /// </summary>
        STATFLAG_DEFAULT = 0,
        /// <summary>
        /// Stream name is not requested and so is omitted from the STATSTG structure's pwcsName member.
        /// </summary>
        STATFLAG_NONAME = 1,
        /// <summary>
        /// The element is not opened.
        /// </summary>
        STATFLAG_NOOPEN = 2,
    }

    /// <summary>
    /// Structured storage Enums
    /// </summary>
    [ComVisible(false)]
    public enum PROPID
    {
        /// <summary>
        /// dictionary
        /// </summary>
        PID_DICTIONARY = 0,
        /// <summary>
        /// Codepage
        /// </summary>
        PID_CODEPAGE = 1,
        /// <summary>
        /// first usable PID
        /// </summary>
        PID_FIRST_USABLE = 2,
        /// <summary>
        /// first valid non-reserved PID
        /// </summary>
        PID_FIRST_NAME_DEFAULT = 0xfff,

        /// <summary>
        /// first reserved PID
        /// </summary>
        PID_LOCALE = unchecked((int)0x80000000),
        /// <summary>
        /// 0x80000001
        /// </summary>
        PID_MODIFY_TIME = unchecked((int)0x80000001),
        /// <summary>
        /// 0x80000002
        /// </summary>
        PID_SECURITY = unchecked((int)0x80000002),
        /// <summary>
        /// 0x80000003
        /// </summary>
        PID_BEHAVIOR = unchecked((int)0x80000003),
        /// <summary>
        /// Illegal PID
        /// </summary>
        PID_ILLEGAL = -1,

        /// <summary>
        /// Range of reserved PIDs
        /// </summary>
        PID_MIN_READONLY = unchecked((int)0x80000000),
        /// <summary>
        /// 0xBFFFFFFF
        /// </summary>
        PID_MAX_READONLY = unchecked((int)0xbfffffff),

        /// <summary>
        /// Image                  VT_BLOB
        /// </summary>
        PIDDI_THUMBNAIL = 0x00000002,


        /// <summary>
        /// Title                  VT_LPSTR
        /// </summary>
        PIDSI_TITLE = 0x00000002,
        /// <summary>
        /// Topic                VT_LPSTR
        /// </summary>
        PIDSI_SUBJECT = 0x00000003,
        /// <summary>
        /// the author           VT_LPSTR
        /// </summary>
        PIDSI_AUTHOR = 0x00000004,
        /// <summary>
        /// Keywords/tags        VT_LPSTR
        /// </summary>
        PIDSI_KEYWORDS = 0x00000005,
        /// <summary>
        /// Comments             VT_LPSTR
        /// </summary>
        PIDSI_COMMENTS = 0x00000006,
        /// <summary>
        /// Template             VT_LPSTR
        /// </summary>
        PIDSI_TEMPLATE = 0x00000007,
        /// <summary>
        /// Last modified By     VT_LPSTR
        /// </summary>
        PIDSI_LASTAUTHOR = 0x00000008,
        /// <summary>
        /// Version no           VT_LPSTR
        /// </summary>
        PIDSI_REVNUMBER = 0x00000009,
        /// <summary>
        /// Editing time         VT_FILETIME
        /// </summary>
        PIDSI_EDITTIME = 0x0000000a,
        /// <summary>
        /// Last print           VT_FILETIME
        /// </summary>
        PIDSI_LASTPRINTED = 0x0000000b,
        /// <summary>
        /// created              VT_FILETIME
        /// </summary>
        PIDSI_CREATE_DTM = 0x0000000c,
        /// <summary>
        /// changed              VT_FILETIME
        /// </summary>
        PIDSI_LASTSAVE_DTM = 0x0000000d,
        /// <summary>
        /// no. of pages          VT_I4
        /// </summary>
        PIDSI_PAGECOUNT = 0x0000000e,
        /// <summary>
        /// no. of words          VT_I4
        /// </summary>
        PIDSI_WORDCOUNT = 0x0000000f,
        /// <summary>
        /// no. of characters     VT_I4
        /// </summary>
        PIDSI_CHARCOUNT = 0x00000010,
        /// <summary>
        /// Thumbnail            VT_CF
        /// </summary>
        PIDSI_THUMBNAIL = 0x00000011,
        /// <summary>
        /// name of creating app  VT_LPSTR
        /// </summary>
        PIDSI_APPNAME = 0x00000012,
        /// <summary>
        /// Security             VT_I4
        /// </summary>
        PIDSI_DOC_SECURITY = 0x00000013,

        /// <summary>
        /// Category             VT_LPSTR
        /// </summary>
        PIDDSI_CATEGORY = 0x00000002,
        /// <summary>
        /// Target Format        VT_LPSTR
        /// </summary>
        PIDDSI_PRESFORMAT = 0x00000003,
        /// <summary>
        /// # of bytes            VT_I4
        /// </summary>
        PIDDSI_BYTECOUNT = 0x00000004,
        /// <summary>
        /// # of lines            VT_I4
        /// </summary>
        PIDDSI_LINECOUNT = 0x00000005,
        /// <summary>
        /// # of paragraphs       VT_I4
        /// </summary>
        PIDDSI_PARCOUNT = 0x00000006,
        /// <summary>
        /// # of slides           VT_I4
        /// </summary>
        PIDDSI_SLIDECOUNT = 0x00000007,
        /// <summary>
        /// # of notes            VT_I4
        /// </summary>
        PIDDSI_NOTECOUNT = 0x00000008,
        /// <summary>
        /// # of slides hidden    VT_I4
        /// </summary>
        PIDDSI_HIDDENCOUNT = 0x00000009,
        /// <summary>
        /// # of multimedia clips VT_I4
        /// </summary>
        PIDDSI_MMCLIPCOUNT = 0x0000000a,
        /// <summary>
        /// Scale                VT_BOOL
        /// </summary>
        PIDDSI_SCALE = 0x0000000b,
        /// <summary>
        /// Heading pair         VT_VARIANT | VT_VECTOR
        /// </summary>
        PIDDSI_HEADINGPAIR = 0x0000000c,
        /// <summary>
        /// Document parts       VT_LPSTR   | VT_VECTOR
        /// </summary>
        PIDDSI_DOCPARTS = 0x0000000d,
        /// <summary>
        /// Manager              VT_LPSTR
        /// </summary>
        PIDDSI_MANAGER = 0x0000000e,
        /// <summary>
        /// Company              VT_LPSTR
        /// </summary>
        PIDDSI_COMPANY = 0x0000000f,
        /// <summary>
        /// Links dirty?         VT_BOOL
        /// </summary>
        PIDDSI_LINKSDIRTY = 0x00000010,

        /// <summary>
        /// Stream name for this stream
        /// </summary>
        PIDVSI_STREAM_NAME = 0x00000002,
        /// <summary>
        /// Greatest horizontal dimension in frame.
        /// </summary>
        PIDVSI_FRAME_WIDTH = 0x00000003,
        /// <summary>
        /// Greatest vertical dimension in frame.
        /// </summary>
        PIDVSI_FRAME_HEIGHT = 0x00000004,
        /// <summary>
        /// Number of frames in the video.
        /// </summary>
        PIDVSI_FRAME_COUNT = 0x00000005,
        /// <summary>
        /// Approximate video playback frame rate.
        /// </summary>
        PIDVSI_FRAME_RATE = 0x00000006,
        /// <summary>
        /// Length of video stream in milliseconds.
        /// </summary>
        PIDVSI_TIMELENGTH = 0x00000007,
        /// <summary>
        /// Approximate data rate of video stream.
        /// </summary>
        PIDVSI_DATA_RATE = 0x00000008,
        /// <summary>
        /// Size of a single video sample (typically a frame).
        /// </summary>
        PIDVSI_SAMPLE_SIZE = 0x00000009,
        /// <summary>
        /// Data compression type for the video stream.
        /// </summary>
        PIDVSI_COMPRESSION = 0x0000000a,
        /// <summary>
        /// Stream number for this stream within a multi-stream file.
        /// </summary>
        PIDVSI_STREAM_NUMBER = 0x0000000b,

        /// <summary>
        /// Audio format  VT_BSTR (not necessarily recorded?)
        /// </summary>
        PIDASI_FORMAT = 0x00000002,
        /// <summary>
        /// Length of audio stream in ms. VT_UI4
        /// </summary>
        PIDASI_TIMELENGTH = 0x00000003,
        /// <summary>
        /// Average data rate (bits/s). VT_UI4
        /// </summary>
        PIDASI_AVG_DATA_RATE = 0x00000004,
        /// <summary>
        /// Playback sampling rate (Hz). VT_UI4
        /// </summary>
        PIDASI_SAMPLE_RATE = 0x00000005,
        /// <summary>
        /// Size of audio sample (bits). VT_UI4
        /// </summary>
        PIDASI_SAMPLE_SIZE = 0x00000006,
        /// <summary>
        /// Number of audio channels in the stream.
        ///  This property can be used when some number
        ///  of output channels is know to be available,
        ///  depending on the hardware installed.
        ///  VT_UI4
        /// </summary>
        PIDASI_CHANNEL_COUNT = 0x00000007,
        /// <summary>
        /// Audio stream number. VT_UI4
        /// </summary>
        PIDASI_STREAM_NUMBER = 0x00000008,
        /// <summary>
        /// Stream Name, if any. VT_BSTR
        /// </summary>
        PIDASI_STREAM_NAME = 0x00000009,
        /// <summary>
        /// Audio stream compression format. VT_BSTR
        /// </summary>
        PIDASI_COMPRESSION = 0x0000000A,

        /// <summary>
        /// Last modified by, VT_LPSTR
        /// </summary>
        PIDMSI_EDITOR = 0x00000002,
        /// <summary>
        /// Name of vendor            VT_LPSTR
        /// </summary>
        PIDMSI_SUPPLIER = 0x00000003,
        /// <summary>
        /// from what source did the
        ///   the package originate?  VT_LPSTR
        /// </summary>
        PIDMSI_SOURCE = 0x00000004,
        /// <summary>
        /// version no. of this
        /// package?                VT_LPSTR
        /// </summary>
        PIDMSI_SEQUENCE_NO = 0x00000005,
        /// <summary>
        /// GUID or identifier for  VT_LPSTR
        /// the product
        /// </summary>
        PIDMSI_PROJECT = 0x00000006,
        /// <summary>
        /// Percentage complete       VT_I4
        /// </summary>
        PIDMSI_STATUS = 0x00000007,
        /// <summary>
        /// Author                    VT_LPSTR
        /// </summary>
        PIDMSI_OWNER = 0x00000008,
        /// <summary>
        /// Rating                    VT_UI4
        /// </summary>
        PIDMSI_RATING = 0x00000009,
        /// <summary>
        /// Production Date           VT_FILETIME (UTC)
        /// </summary>
        PIDMSI_PRODUCTION = 0x0000000A,
        /// <summary>
        /// Copyright notice          VT_LPSTR
        /// </summary>
        PIDMSI_COPYRIGHT = 0x0000000B,
    }//PROPID

    /// <summary>
    /// Structured Storage Enums.
    /// </summary>
    [ComVisible(false)]
    public enum PRSPEC
    {
        /// <summary>
        /// Invalid kind
        /// </summary>
        PRSPEC_INVALID = unchecked((int)0xFFFFFFFF),
        /// <summary>
        /// Lpwstr is valid
        /// </summary>
        PRSPEC_LPWSTR = 0,
        /// <summary>
        /// ProbID is valid
        /// </summary>
        PRSPEC_PROPID = 1, 
    }

    /// <summary>
    /// Structured storage enums.
    /// </summary>
    [ComVisible(false)]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PROPSPEC
    {
        /// <summary>
        /// Indicates kind of spec
        /// </summary>
        public PRSPEC ulKind;    // Indicates whether it is a Name or propid
        /// <summary>
        /// Property id of the structure
        /// </summary>
        public PROPID propid;    // PRSPEC_PROPID, property ID
        /// <summary>
        /// LPWSTR
        /// to be the property name
        /// </summary>
        public string lpwstr;    // PRSPEC_LPWSTR, to be the property name
    }

    /// <summary>
    /// Structured storage enums
    /// </summary>
    [ComVisible(false)]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PROPSPEC_S
    {
        /// <summary>
        /// Indicates the type of spec
        /// </summary>
        public PRSPEC ulKind;    // Indicates whether it is a Name or propid
        /// <summary>
        /// Property ID of structure
        /// </summary>
        public System.IntPtr propid;    // PRSPEC_PROPID, property ID
    }

    /// <summary>
    /// Structured storage Variant Structure
    /// </summary>
    [ComVisible(false)]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PROPVARIANT_S
    {
        /// <summary>
        /// Type of variant
        /// </summary>
        public VARTYPE vt;
        /// <summary>
        /// Reserved
        /// </summary>
        public System.Int16 wReserved1;
        /// <summary>
        /// Reserved
        /// </summary>
        public System.Int16 wReserved2;
        /// <summary>
        /// Reserved
        /// </summary>
        public System.Int16 wReserved3;
        /// <summary>
        /// Data 1
        /// </summary>
        public System.IntPtr data1;
        /// <summary>
        /// Data 2
        /// </summary>
        public System.IntPtr data2;
    }

    /// <summary>
    /// Structured Storage enums.
    /// </summary>
    [Flags]
    public enum StorageOpenFlags
    {
        /// <summary>
        /// No flags are passed to the storage open call ( we used to send in read-only )
        /// </summary>
        None = 0,

        /// <summary>
        /// Open the file in read-only, shared mode
        /// </summary>
        OpenReadOnly = 0x01,

        /// <summary>
        /// Create the file if it doesn't exists and return a valid handle to it.
        /// Also validate the filename as a compound file if it already exists.
        /// </summary>
        CreateIfNotFound = 0x02,

        /// <summary>
        /// If the storage file is not found in the vault, return a valid IEdmStorage5 object with null stream.
        /// </summary>
        ErrorIfNotFound = 0x04
    }

    /// <summary>
    /// Other structured storage enums.
    /// </summary>
    internal struct STGOPTIONS
    {
        /// <summary>
        /// This is sequential layout with no explicit Pack. The version and reserved words take 2
        /// bytes each, and the sector size takes 4, so the string pointer begins at offset 8.
        /// </summary>
        private UInt16 usVersion;
        private UInt16 reserved;
        private UInt32 uiSectorSize;

        /// <summary>
        /// The name is marshalled as a UTF-16 string pointer. It must remain the last field to keep
        /// the native order.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        private string pwcsname;

    }

    /// <summary>
    /// OLE result codes; only success or failure is tested (HRESULT_UTILITY).
    /// </summary>
    [ComVisible(false)]
    public enum HRESULT : int
    {
        S_OK = 0,
        S_FALSE = 1,
        E_NOTIMPL = unchecked((int)0x80004001),
        E_FAIL = unchecked((int)0x80004005),
        E_INVALIDARG = unchecked((int)0x80070057),
        STG_E_FILENOTFOUND = unchecked((int)0x80030002),
        STG_E_ACCESSDENIED = unchecked((int)0x80030005),
        STG_E_INVALIDFUNCTION = unchecked((int)0x80030001),
        STG_E_FILEALREADYEXISTS = unchecked((int)0x80030050),
    }

    /// <summary>
    /// Structured storage access, sharing and creation flags.
    /// </summary>
    [Flags]
    [ComVisible(false)]
    public enum STGM : uint
    {
        STGM_READ = 0x00000000,
        STGM_WRITE = 0x00000001,
        STGM_READWRITE = 0x00000002,
        STGM_SHARE_DENY_NONE = 0x00000040,
        STGM_SHARE_DENY_READ = 0x00000030,
        STGM_SHARE_DENY_WRITE = 0x00000020,
        STGM_SHARE_EXCLUSIVE = 0x00000010,
        STGM_PRIORITY = 0x00040000,
        STGM_CREATE = 0x00001000,
        STGM_CONVERT = 0x00020000,
        STGM_FAILIFTHERE = 0x00000000,
        STGM_DIRECT = 0x00000000,
        STGM_TRANSACTED = 0x00010000,
        STGM_DELETEONRELEASE = 0x04000000,
    }

    /// <summary>
    /// Variant type of a property value (16 bits).
    /// </summary>
    [ComVisible(false)]
    public enum VARTYPE : short
    {
        VT_EMPTY = 0,
        VT_NULL = 1,
        VT_I2 = 2,
        VT_I4 = 3,
        VT_R4 = 4,
        VT_R8 = 5,
        VT_CY = 6,
        VT_DATE = 7,
        VT_BSTR = 8,
        VT_ERROR = 10,
        VT_BOOL = 11,
        VT_VARIANT = 12,
        VT_UI1 = 17,
        VT_UI2 = 18,
        VT_UI4 = 19,
        VT_I8 = 20,
        VT_UI8 = 21,
        VT_LPSTR = 30,
        VT_LPWSTR = 31,
        VT_FILETIME = 64,
        VT_BLOB = 65,
        VT_CLSID = 72,
    }

    /// <summary>
    /// Property set statistics, filled by IPropertyStorage.Stat.
    /// </summary>
    [ComVisible(false)]
    [StructLayout(LayoutKind.Sequential)]
    public class STATPROPSETSTG
    {
        public Guid fmtid;
        public Guid clsid;
        public uint grfFlags;
        public System.Runtime.InteropServices.ComTypes.FILETIME mtime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ctime;
        public System.Runtime.InteropServices.ComTypes.FILETIME atime;
        public uint dwOSVersion;
    }

    /// <summary>
    /// Property set statistics, as returned by IEnumSTATPROPSETSTG.
    /// </summary>
    [ComVisible(false)]
    [StructLayout(LayoutKind.Sequential)]
    public struct STATPROPSETSTG_S
    {
        public Guid fmtid;
        public Guid clsid;
        public uint grfFlags;
        public System.Runtime.InteropServices.ComTypes.FILETIME mtime;
        public System.Runtime.InteropServices.ComTypes.FILETIME ctime;
        public System.Runtime.InteropServices.ComTypes.FILETIME atime;
        public uint dwOSVersion;
    }
}

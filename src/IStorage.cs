/*
 * Binding for the COM structured-storage IStorage interface, which creates, opens, copies, moves,
 * renames and deletes the streams and sub-storages inside a storage. Every method keeps
 * PreserveSig, so failures come back as HRESULT values that the caller must test. Streams use the
 * framework's ComTypes.IStream, and EnumElements hands out an IEnumSTATSTG for listing.
 */
using System;
using System.Runtime.InteropServices;
using stgstat = System.Runtime.InteropServices.ComTypes.STATSTG;
using wdfil = System.Runtime.InteropServices.ComTypes.FILETIME;
using strm = System.Runtime.InteropServices.ComTypes.IStream;

namespace sldtoolboxdata
{
    [ComImport, Guid("0000000b-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
    public interface IStorage
    {
        /// <summary>
        /// Both reserved arguments must be zero.
        /// </summary>
        [PreserveSig]
        HRESULT CreateStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, STGM grfMode, int reserved1, int reserved2, out strm ppstm);
        /// <summary>
        /// reserved1 is a pointer-sized slot that must be IntPtr.Zero.
        /// </summary>
        [PreserveSig]
        HRESULT OpenStream([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IntPtr reserved1, STGM grfMode, int reserved2, out strm ppstm);
        [PreserveSig]
        HRESULT CreateStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, STGM grfMode, int reserved1, int reserved2, out IStorage ppstg);
        /// <summary>
        /// pstgPriority and snbExclude are normally null; snbExclude lists element names to leave
        /// out.
        /// </summary>
        [PreserveSig]
        HRESULT OpenStorage([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgPriority, STGM grfMode, [In, MarshalAs(UnmanagedType.LPArray)] string[] snbExclude, int reserved, out IStorage ppstg);
        /// <summary>
        /// ciidExclude gives the count of interface IDs in rgiidExclude.
        /// </summary>
        [PreserveSig]
        HRESULT CopyTo(int ciidExclude, [In, MarshalAs(UnmanagedType.LPArray)] Guid[] rgiidExclude, [In, MarshalAs(UnmanagedType.LPArray)] string[] snbExclude, IStorage pstgDest);
        [PreserveSig]
        HRESULT MoveElementTo([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, IStorage pstgDest, [MarshalAs(UnmanagedType.LPWStr)] string pwcsNewName, STGMOVE grfFlags);
        [PreserveSig]
        HRESULT Commit(STGC grfCommitFlags);
        [PreserveSig]
        HRESULT Revert();
        /// <summary>
        /// All three reserved arguments must be zero or IntPtr.Zero.
        /// </summary>
        [PreserveSig]
        HRESULT EnumElements(int reserved1, IntPtr reserved2, int reserved3, out IEnumSTATSTG ppenum);
        [PreserveSig]
        HRESULT DestroyElement([MarshalAs(UnmanagedType.LPWStr)] string pwcsName);
        [PreserveSig]
        HRESULT RenameElement([MarshalAs(UnmanagedType.LPWStr)] string pwcsOldName, [MarshalAs(UnmanagedType.LPWStr)] string pwcsNewName);
        [PreserveSig]
        HRESULT SetElementTimes([MarshalAs(UnmanagedType.LPWStr)] string pwcsName, [In] ref wdfil pctime, [In] ref wdfil patime, [In] ref wdfil pmtime);
        [PreserveSig]
        HRESULT SetClass([In] ref Guid clsid);
        [PreserveSig]
        HRESULT SetStateBits(int grfStateBits, int grfMask);
        /// <summary>
        /// grfStatFlag decides whether the element name is filled into pstatstg.
        /// </summary>
        [PreserveSig]
        HRESULT Stat(out stgstat pstatstg, STATFLAG grfStatFlag);
    }
}

/*
 * Declares platform invoke bindings into OLE32 for opening an existing structured storage
 * (compound) file by path and getting back its root IStorage.
 */
using System;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    // Native entry points for opening structured storage files
    [ComVisible(false)]
    internal class Ole32
    {
        [DllImport("OLE32.DLL", EntryPoint = "StgOpenStorage")]
        public static extern HRESULT StgOpenStorage(
            [MarshalAs(UnmanagedType.LPWStr)] string pwcsName,
            IStorage pstgPriority,
            STGM grfMode,
            [MarshalAs(UnmanagedType.LPArray)] string[] snbExclude,
            int reserved,
            out IStorage ppstgOpen);

        /// <summary>
        /// Unlike StgOpenStorage, this returns the status as a raw int, so callers test it with the
        /// int overloads of HRESULT_UTILITY; riid selects the interface that comes back in
        /// ppObjectOpen.
        /// </summary>
        [DllImport("OLE32.DLL", EntryPoint = "StgOpenStorageEx")]
        internal static extern int StgOpenStorageEx(
            [MarshalAs(UnmanagedType.LPWStr)] string pwcsName,
            [MarshalAs(UnmanagedType.U4)] STGM grfMode,
            [MarshalAs(UnmanagedType.U4)] STGFMT stgfmt,
            [MarshalAs(UnmanagedType.U4)] int grfAttrs,
            IntPtr pStgOptions,
            IntPtr reserved2,
            ref Guid riid,
            out IStorage ppObjectOpen);
    }
}

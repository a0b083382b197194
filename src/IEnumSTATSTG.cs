/*
 * Binding for the COM IEnumSTATSTG enumerator, which IStorage.EnumElements returns to list the
 * streams and sub-storages of a storage.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace sldtoolboxdata
{

    [ComImport, Guid("0000000d-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
    public interface IEnumSTATSTG
    {
        /// <summary>
        /// Entries use the framework's ComTypes.STATSTG. As in the other enumerators, celt sizes
        /// rgelt and pceltFetched gives the count filled.
        /// </summary>
        [PreserveSig]
        HRESULT Next(
            [In, MarshalAs(UnmanagedType.U4)] int celt, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0), Out]
            System.Runtime.InteropServices.ComTypes.STATSTG[] rgelt, [Out] out int pceltFetched);
        [PreserveSig]
        HRESULT Skip([In, MarshalAs(UnmanagedType.U4)] int celt);
        [PreserveSig]
        HRESULT Reset();
        /// <summary>
        /// Clone yields a separate enumerator at the same position.
        /// </summary>
        [PreserveSig]
        HRESULT Clone([Out] out IEnumSTATSTG ppenum);
    }
}

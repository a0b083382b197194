/*
 * Binding for the COM IEnumSTATPROPSETSTG enumerator, which IPropertySetStorage.Enum returns to
 * list property sets.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [ComImport, Guid("0000013B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
    public interface IEnumSTATPROPSETSTG
    {
        /// <summary>
        /// PreserveSig hands back the HRESULT instead of throwing. SizeParamIndex ties the rgelt
        /// length to celt, and pceltFetched reports how many entries were filled.
        /// </summary>
        [PreserveSig]
        HRESULT Next(
            [In, MarshalAs(UnmanagedType.U4)] int celt, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0), Out]
            STATPROPSETSTG_S[] rgelt, [Out] out int pceltFetched);
        [PreserveSig]
        HRESULT Skip([In, MarshalAs(UnmanagedType.U4)] int celt);
        [PreserveSig]
        HRESULT Reset();
        [PreserveSig]
        HRESULT Clone([Out] out IEnumSTATPROPSETSTG ppenum);
    }
}

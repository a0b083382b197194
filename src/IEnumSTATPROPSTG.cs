/*
 * Binding for the COM IEnumSTATPROPSTG enumerator, which IPropertyStorage.Enum returns to list the
 * properties in one set.
 */
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [ComImport, ComVisible(false), Guid("00000139-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumSTATPROPSTG
    {
        /// <summary>
        /// Next fills at most celt entries of rgelt, whose marshaled length comes from celt, and
        /// reports the count filled in pceltFetched. The HRESULT is returned, not thrown.
        /// </summary>
        [PreserveSig]
        HRESULT Next(
            [In, MarshalAs(UnmanagedType.U4)] int celt, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0), Out]
            STATPROPSTG_S[] rgelt, [Out] out int pceltFetched);
        [PreserveSig]
        HRESULT Skip([In, MarshalAs(UnmanagedType.U4)] int celt);
        [PreserveSig]
        HRESULT Reset();
        [PreserveSig]
        HRESULT Clone([Out] out IEnumSTATPROPSTG ppenum);
    }
}

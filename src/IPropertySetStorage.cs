/*
 * Binding for the COM IPropertySetStorage interface. Create and Open yield an IPropertyStorage for
 * the set named by a format ID, Delete removes a set, and Enum lists the sets.
 */
using System;
using System.Runtime.InteropServices;

namespace sldtoolboxdata
{
    [ComImport, Guid("0000013A-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
    public interface IPropertySetStorage
    {
        /// <summary>
        /// The format ID and class ID pass by ref to match the native pointer arguments.
        /// </summary>
        [PreserveSig]
        HRESULT Create([In] ref Guid rfmtid, [In] ref Guid pclsid, PROPSETFLAG grfFlags, STGM grfMode, [Out] out IPropertyStorage ppprstg);
        [PreserveSig]
        HRESULT Open([In] ref Guid rfmtid, STGM grfMode, [Out] out IPropertyStorage ppprstg);
        [PreserveSig]
        HRESULT Delete([In] ref Guid rfmtid);
        [PreserveSig]
        HRESULT Enum([Out] out IEnumSTATPROPSETSTG ppenum);
    }
}

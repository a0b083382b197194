/*
 * Binding for the COM IPropertyStorage interface, which reads, writes and deletes the properties
 * of one property set. Properties are named by PROPSPEC_S entries and carried as PROPVARIANT_S
 * values, in arrays whose marshaled length comes from the leading count argument. Changes are kept
 * with Commit or dropped with Revert, and Enum returns an IEnumSTATPROPSTG over the set.
 */
using System;
using System.Runtime.InteropServices;
using wdfil = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace sldtoolboxdata
{
    [ComImport, ComVisible(false), Guid("00000138-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyStorage
    {
        /// <summary>
        /// rgpspec and rgpropvar share the cpspec length, so value i answers specifier i.
        /// </summary>
        [PreserveSig]
        HRESULT ReadMultiple([In, MarshalAs(UnmanagedType.U4)] int cpspec, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPSPEC_S[] rgpspec, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPVARIANT_S[] rgpropvar);
        /// <summary>
        /// propidNameFirst is the lowest ID the storage may assign to properties that are given by
        /// name.
        /// </summary>
        [PreserveSig]
        HRESULT WriteMultiple([In, MarshalAs(UnmanagedType.U4)] int cpspec, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPSPEC_S[] rgpspec, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPVARIANT_S[] rgpropvar, [In, MarshalAs(UnmanagedType.U4)] int propidNameFirst);
        [PreserveSig]
        HRESULT DeleteMultiple([In, MarshalAs(UnmanagedType.U4)] int cpspec, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] PROPSPEC_S[] rgpspec);
        /// <summary>
        /// Names come back as native string pointers, which the caller must turn into strings and
        /// release.
        /// </summary>
        [PreserveSig]
        HRESULT ReadPropertyNames([In, MarshalAs(UnmanagedType.U4)] int cpropid, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] int[] rgpropid, [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IntPtr[] rglpwstrName);
        [PreserveSig]
        HRESULT WritePropertyNames([In, MarshalAs(UnmanagedType.U4)] int cpropid, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] int[] rgpropid, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0, ArraySubType = UnmanagedType.LPWStr)] string[] rglpwstrName);
        [PreserveSig]
        HRESULT DeletePropertyNames([In, MarshalAs(UnmanagedType.U4)] int cpropid, [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] int[] rgpropid);
        [PreserveSig]
        HRESULT Commit(STGC grfCommitFlags);
        [PreserveSig]
        HRESULT Revert();
        [PreserveSig]
        HRESULT Enum([Out] out IEnumSTATPROPSTG ppenum);
        [PreserveSig]
        HRESULT SetTimes([In] ref wdfil pctime, [In] ref wdfil patime, [In] ref wdfil pmtime);
        [PreserveSig]
        HRESULT SetClass([In] ref System.Guid clsid);
        [PreserveSig]
        HRESULT Stat([Out] STATPROPSETSTG pstatpsstg);
    }
}

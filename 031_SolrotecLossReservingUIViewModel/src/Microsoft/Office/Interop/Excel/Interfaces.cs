/*
 * Declares the slice of the Excel COM object model that this program calls late-bound through
 * IDispatch: the workbook Names collection, a single Name, and cell Font. Each interface carries
 * TypeIdentifier with its Guid, so it is matched to the real Excel interface by type equivalence
 * instead of by a referenced interop assembly. Each member is reached by its DispId, so a DispId
 * must not change even if a member is renamed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Name collection; DispId 0 makes _Default the indexer, and enumeration follows
    /// DISPID_NEWENUM.
    /// </summary>
    [ComImport, Guid("000208B8-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), DefaultMember("_Default"), TypeIdentifier]
    public interface Names : System.Collections.IEnumerable
    {
        /// <summary>
        /// All three arguments are optional VARIANTs; a caller normally supplies only one way to
        /// pick the Name.
        /// </summary>
        [DispId(0), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Name _Default([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Index, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object IndexLocal, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object RefersTo);
        /// <summary>
        /// The custom marshaler wraps the COM enumerator as a .NET IEnumerator, which lets foreach
        /// walk the collection.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// A single defined name, whose default value is read as a BSTR.
    /// </summary>
    [ComImport, Guid("000208B9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeIdentifier, DefaultMember("_Default")]
    public interface Name
    {
        [DispId(0)]
        string _Default
        {
            [DispId(0), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Removes this name from its collection.
        /// </summary>
        [DispId(117), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Delete();
        
        /// <summary>
        /// Getter and setter share DispId 110, so they are the get and put halves of one dispatch
        /// property.
        /// </summary>
        [SpecialName]
        [DispId(110), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Name();
        [SpecialName]
        [DispId(110), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void set_Name([In] [MarshalAs(UnmanagedType.BStr)] string RHS);
    }

    /// <summary>
    /// Only Bold and Size are exposed; both travel as VARIANT.
    /// </summary>
    [ComImport, Guid("0002084D-0000-0000-C000-000000000046"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Font
    {
        /// <summary>
        /// Typed as object, so callers cast what they read and box what they write.
        /// </summary>
        [DispId(0x60)]
        object Bold
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x60)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x60)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Same VARIANT handling as Bold.
        /// </summary>
        [DispId(0x68)]
        object Size
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x68)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(0x68)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}

/*
 * Declares the Excel worksheet COM interface by its GUID, with Delete, a read-write Name string,
 * the Cells, Columns and Rows ranges, and a Range indexer. Each member is bound to Excel through
 * its DispId. Strings cross as BSTR and the optional object arguments cross as VARIANT.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier, ComImport, Guid("000208D8-0000-0000-C000-000000000046")]
	public interface _Worksheet
	{
		/// <summary>
		/// Delete takes no parameters, so LCIDConversion(0) makes the locale id its only unmanaged
		/// argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(117)]
		[LCIDConversion(0)]
		void Delete();

		[DispId(110)]
		string Name { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(110)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(110)] [param: MarshalAs(UnmanagedType.BStr), In] set; }

		[DispId(238)]
		Range Cells { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(238)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(241)]
		Range Columns { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(241)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		/// <summary>
		/// IndexerName exposes this indexer as Range. Cell2 is optional, so a single argument such
		/// as "A1" selects one cell, while two arguments span from Cell1 to Cell2.
		/// </summary>
		[IndexerName("Range")]
		[DispId(197)]
		Range this[[MarshalAs(UnmanagedType.Struct), In] object Cell1, [Optional, MarshalAs(UnmanagedType.Struct), In] object Cell2]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(197)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(258)]
		Range Rows { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(258)] [return: MarshalAs(UnmanagedType.Interface)] get; }
	}
}

/*
 * Declares the Excel workbook COM interface by its GUID, with Close and the Names, Styles and
 * Worksheets getters. TypeIdentifier lets the runtime treat this definition as equivalent to any
 * other with the same GUID. Each DispId selects the Excel member that is invoked.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier, ComImport, Guid("000208DA-0000-0000-C000-000000000046")]
	public interface _Workbook
	{
		/// <summary>
		/// LCIDConversion(3) has the runtime pass the locale id as the fourth unmanaged argument,
		/// after the three optional VARIANTs.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(277)]
		[LCIDConversion(3)]
		void Close([Optional, MarshalAs(UnmanagedType.Struct), In] object SaveChanges, [Optional, MarshalAs(UnmanagedType.Struct), In] object Filename, [Optional, MarshalAs(UnmanagedType.Struct), In] object RouteWorkbook);

		[DispId(442)]
		Names Names { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(442)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(493)]
		Styles Styles { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(493)] [return: MarshalAs(UnmanagedType.Interface)] get; }

		[DispId(494)]
		Sheets Worksheets { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(494)] [return: MarshalAs(UnmanagedType.Interface)] get; }
	}
}

/*
 * Embedded COM interop declaration of a search interface: no member has a managed body, so the
 * runtime forwards each call to the COM object under the dispatch id given.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace S50cSys22
{
	[ComImport]
	[TypeIdentifier]
	[Guid("CDD38B3C-F4E3-4E74-B561-7480815C1990")]
	public interface _QuickSearch
	{
		/// <summary>
		/// OwnerForm may be left out and crosses to COM as an IDispatch pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(0x6003000E)]
		bool SelectValue([In][Optional][MarshalAs(UnmanagedType.IDispatch)] object OwnerForm);
		
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(0x60030010)]
		double ValueSelectedDouble();
		
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(0x60030011)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ValueSelectedString();

		/// <summary>
		/// Write-only: with no getter declared, callers can hand in a collection but not read it
		/// back.
		/// </summary>
		[DispId(0x68040001)]
		S50cUtil22.clsCollection Parameters
		{
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(0x68040001)]
			set;
		}
	}
}

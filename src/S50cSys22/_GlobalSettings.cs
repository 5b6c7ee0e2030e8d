/*
 * A COM interface that creates quick searches and exposes system settings and a localizer. Its
 * members have no managed body, so the runtime forwards each call to the COM object through its
 * fixed dispatch ID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace S50cSys22
{
	[ComImport]
	[Guid("576251FD-C2E6-4C74-9EC2-07B0F8F79E7C")]
	[TypeIdentifier]
	public interface _GlobalSettings
	{
		/// <summary>
		/// The QuickSearchViews argument crosses as its integer value, so the enum numbers must
		/// match what the COM side expects.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(0x6003001A)]
		[return: MarshalAs(UnmanagedType.Interface)]
		QuickSearch CreateQuickSearch([In] QuickSearchViews QuickSearchID, [In] bool CacheIt);

		[DispId(0x68040008)]
		SystemSettings SystemSettings
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(0x68040008)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(0x68040004)]
		S50cLocalize22._ILocalizer gLng
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(0x68040004)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}

/*
 * A COM collection interface, enumerable from .NET, whose add method stores a VARIANT item under a
 * BSTR key.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace S50cUtil22
{
	[ComImport]
	[Guid("BE87F3A8-601A-44C8-A01A-F182E54185CC")]
	[TypeIdentifier]
	public interface _clsCollection : System.Collections.IEnumerable
	{
		/// <summary>
		/// When omitted, vbOverride and the by-reference vbIgnoreErrorIfAlreadyExists both default
		/// to false.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(0x60030001)]
		bool add([In][MarshalAs(UnmanagedType.Struct)] object vvntItem, [In][MarshalAs(UnmanagedType.BStr)] string vsKey, [In][Optional][DefaultParameterValue(false)] bool vbOverride, [In][Out][Optional][DefaultParameterValue(false)] ref bool vbIgnoreErrorIfAlreadyExists);
	}
}

/*
 * A dispatch-only picture interface that exposes a read-only integer Handle.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace stdole
{
	[ComImport]
	[Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeIdentifier]
	[DefaultMember("Handle")]
	public interface IPictureDisp
	{
		/// <summary>
		/// DispId 0 together with DefaultMember makes Handle the default property, which is read
		/// when the object itself is evaluated late-bound.
		/// </summary>
		[DispId(0)]
		int Handle
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(0)]
			get;
		}
	}
}

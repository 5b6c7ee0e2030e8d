/*
 * Gives read-only access to a DSOFactory through a dispatch property; since there is no setter,
 * the instance comes only from the COM side.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace S50cDL22;

[ComImport]
[Guid("78182F07-07C5-4DB8-8765-B00D9ABC0BD5")]
[TypeIdentifier]
public interface _GlobalSettings
{
    [DispId(1745027072)]
    DSOFactory DSOCache
    {
        [DispId(1745027072)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
    }
}

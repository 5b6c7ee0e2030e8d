/*
 * Exposes a read-only PrintingManager through a dispatch property whose ID, 1745027073, is one
 * above that of the DataManager and DSOCache properties.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace S50cPrint22;

[ComImport]
[Guid("9BD39500-342E-4FB5-BA23-395508146FA4")]
[TypeIdentifier]
public interface _GlobalSettings
{
    [DispId(1745027073)]
    PrintingManager PrintingManager
    {
        [DispId(1745027073)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
    }
}

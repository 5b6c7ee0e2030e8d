/*
 * Holds a DataManager behind a read-write dispatch property, unlike the DSOFactory and
 * PrintingManager settings interfaces, which have getters only.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace S50cData22;

[ComImport]
[Guid("D7860D91-E77A-45EF-A819-5FE1927CD907")]
[TypeIdentifier]
public interface _GlobalSettings
{
    [DispId(1745027072)]
    DataManager DataManager
    {
        [DispId(1745027072)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
        // The setter marshals its value as an interface pointer, so a replacement must be a COM
        // DataManager object.
        [DispId(1745027072)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [param: In]
        [param: MarshalAs(UnmanagedType.Interface)]
        set;
    }
}

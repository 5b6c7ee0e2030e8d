/*
 * Declares a COM interface, matched by GUID and embedded as an interop type, through which managed
 * code calls three methods by dispatch ID: initializing with a key string, registering an event
 * handler for one entity ID, and registering a system-wide event handler.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace S50cBL22;

[ComImport]
[Guid("2679CC33-454D-44A2-9380-C9B7D991F144")]
[TypeIdentifier]
public interface _ISageExtender
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809344)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string Initialize([In, MarshalAs(UnmanagedType.BStr)] string ApplicationKey);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809345)]
    void SetExtenderEventHandler([In, MarshalAs(UnmanagedType.BStr)] string EntityID, [In, MarshalAs(UnmanagedType.Interface)] ExtenderEvents EventHandler);

    /// <summary>
    /// The return is marshalled as a VARIANT, so it arrives as a boxed object whose runtime type
    /// depends on the COM implementation.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809346)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object SetExtenderSystemEventHandler([In, MarshalAs(UnmanagedType.Interface)] ExtenderSystemEvents EventHandler);
}

/*
 * Exposes a warehouse recordset selected by a type mask and an existence check by numeric ID.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ADODB;

namespace S50cDL22;

[ComImport]
[Guid("E6F408C4-F68B-4A43-9F5A-095B261F0675")]
[TypeIdentifier]
public interface _DSOWarehouse
{
    /// <summary>
    /// The mask is a 16-bit value defaulting to 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809353)]
    [return: MarshalAs(UnmanagedType.Interface)]
    Recordset GetWarehouseRS([In] short WarehouseTypeMask = 0);

    /// <summary>
    /// vsName is optional and by reference, so the COM side may write a name into it.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809357)]
    bool WarehouseExists([In] short WarehouseID, [In][Out][Optional][MarshalAs(UnmanagedType.BStr)] ref string vsName);
}

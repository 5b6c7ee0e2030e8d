/*
 * Exposes two dispatch methods that return ADO recordsets of price lines, one of them taking a
 * language and a cost-price exclusion flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ADODB;

namespace S50cDL22;

[ComImport]
[Guid("4EBFBC65-4176-4E4D-95DB-869DA0D8D283")]
[TypeIdentifier]
public interface _DSOPriceLine
{
    /// <summary>
    /// Both parameters are optional; omitting them passes an empty language string and leaves
    /// ExcludeCostPrice false.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809352)]
    [return: MarshalAs(UnmanagedType.Interface)]
    Recordset GetPriceLineRS([In, MarshalAs(UnmanagedType.BStr)] string LanguageID = "", [In] bool ExcludeCostPrice = false);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809353)]
    [return: MarshalAs(UnmanagedType.Interface)]
    Recordset GetAllPriceLineRS();
}

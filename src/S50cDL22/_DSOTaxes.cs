/*
 * Declares COM tax operations: a recordset of taxable groups, finding a taxable-group ID from a
 * rate, country and region, and a pair of methods converting between net and tax-inclusive prices.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using ADODB;
using S50cSys22;

namespace S50cDL22;

[ComImport]
[Guid("50D2FA9F-568B-4397-AFEF-9EEABAA85498")]
[TypeIdentifier]
public interface _DSOTaxes
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809359)]
    [return: MarshalAs(UnmanagedType.Interface)]
    Recordset GetTaxableGroupRS();

    /// <summary>
    /// The rate goes in as a double and the group ID comes back as a 16-bit short, the same type
    /// the two price conversion methods take.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809409)]
    short GetTaxableGroupIDFromTaxRate([In] double TaxRate, [In, MarshalAs(UnmanagedType.BStr)] string CountryID, [In, MarshalAs(UnmanagedType.BStr)] string TaxRegionID);

    /// <summary>
    /// Has the same parameter list and trailing defaults as GetItemTaxIncludePrice (fiscal status
    /// 0, txitmAll). Converting a price one way and back is only comparable when the group,
    /// country, region, fiscal status and item type arguments match.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809427)]
    double GetItemNetPrice([In] double TaxIncludePrice, [In] short TaxableGroupID, [In, MarshalAs(UnmanagedType.BStr)] string CountryID, [In, MarshalAs(UnmanagedType.BStr)] string TaxRegionID, [In] short EntityFiscalStatusID = 0, [In] TaxItemTypeEnum TaxItemType = TaxItemTypeEnum.txitmAll);

    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809428)]
    double GetItemTaxIncludePrice([In] double NetPrice, [In] short TaxableGroupID, [In, MarshalAs(UnmanagedType.BStr)] string CountryID, [In, MarshalAs(UnmanagedType.BStr)] string TaxRegionID, [In] short EntityFiscalStatusID = 0, [In] TaxItemTypeEnum TaxItemType = TaxItemTypeEnum.txitmAll);
}

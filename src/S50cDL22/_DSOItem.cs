/*
 * Declares COM item data access: loading an item by ID with a currency object and an optional
 * language, saving an item, and looking up a barcode.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using S50cBO22;
using S50cSys22;

namespace S50cDL22;

[ComImport]
[Guid("E9AE26B5-6FBF-48AA-9435-FFAF1265D467")]
[TypeIdentifier]
public interface _DSOItem
{
    /// <summary>
    /// Besides the item object, the caller passes the previous ID string and a flag for whether the
    /// record is new.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809349)]
    void Save([In, MarshalAs(UnmanagedType.Interface)] Item Item, [In, MarshalAs(UnmanagedType.BStr)] string OldItemID, [In] bool NewRec);

    /// <summary>
    /// Because blnLightLoad is by reference, callers must pass a variable, and the COM side may
    /// write to it; LanguageID defaults to an empty string.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809367)]
    [return: MarshalAs(UnmanagedType.Interface)]
    Item GetItem([In, MarshalAs(UnmanagedType.BStr)] string ItemID, [In, MarshalAs(UnmanagedType.Interface)] CurrencyDefinition objReturnCurrency, [In][Out][Optional][DefaultParameterValue(false)] ref bool blnLightLoad, [In, MarshalAs(UnmanagedType.BStr)] string LanguageID = "");

    /// <summary>
    /// Returns a BSTR rather than an Item object.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [DispId(1610809423)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetItemByBarCode([In, MarshalAs(UnmanagedType.BStr)] string strBarcode);
}

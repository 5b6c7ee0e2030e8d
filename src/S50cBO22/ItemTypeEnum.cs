/*
 * Enumerates item kinds with explicit integer values that must match the COM library's numbering.
 */
using System;
using System.Runtime.InteropServices;

namespace S50cBO22;

[Guid("547C2050-F81E-4EE1-92DB-3CEFBA05FF2A")]
[TypeIdentifier("8A78CA7C-F1B6-4D91-9403-ED3C67242880", "S50cBO22.ItemTypeEnum")]
public enum ItemTypeEnum
{
    /// <summary>
    /// This is the only negative member, so it sorts below the standard item at zero.
    /// </summary>
    itmComments = -1,
    itmStandard = 0,
    itmService = 1,
    itmEdition = 2,
    itmLot = 3,
    itmKit = 4,
    itmSerialized = 5,
    itmManufactured = 6,
    itmGroup = 7,
    /// <summary>
    /// Numbering jumps from 7 to 10 here, so casting 8 or 9 yields an unnamed value.
    /// </summary>
    itmInterestRate = 10,
    itmFreightCharge = 11,
    itmAdvancement = 12,
    itmServiceContract = 13,
    itmVolumeDiscount = 14,
    itmCustomerPaidDeductible = 15,
    itmReturnablePackaging = 16,
    itmAsset = 17,
    itmOtherProductOrService = 18
}

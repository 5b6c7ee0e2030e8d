/*
 * Lists document kinds with explicit values that must line up with the COM library; numbering
 * starts at -1 for none and leaves 4, 17 and 18 unassigned.
 */
using System;
using System.Runtime.InteropServices;

namespace S50cSys22;

[Guid("E53680FB-3944-49E0-9F22-06C0F6AC922F")]
[TypeIdentifier("02A3E2E0-4A7A-4643-9CBC-F680212B3536", "S50cSys22.DocumentTypeEnum")]
public enum DocumentTypeEnum
{
    dcTypeNone = -1,
    dcTypePurchase = 0,
    dcTypeSale = 1,
    dcTypeStock = 2,
    dcTypeAccount = 3,
    /// <summary>
    /// Value 4 is skipped here, so a cast from 4 gives an unnamed member.
    /// </summary>
    dcTypeTender = 5,
    dcTypeLedger = 6,
    dcTypeItemLabel = 7,
    dcTypeCustomLabel = 8,
    dcTypeCustomList = 9,
    dcTypeCustomerLabel = 10,
    dcTypeTill = 11,
    dcTypeTillScale = 12,
    dcTypeBankReceipt = 13,
    dcTypeBankRemittance = 14,
    dcTypeRectifyingTransaction = 15,
    dcTypeReportSalesmanSales = 16,
    /// <summary>
    /// Values jump from 16 to 19 here, so loops over a dense 0 to 26 range meet unnamed values.
    /// </summary>
    dcTypeEMVTicket = 19,
    dcTypeTempSale = 20,
    dcTypeSaleOffer = 21,
    dcTypeScheduler = 22,
    dcTypeVaspTicket = 23,
    dcTypeSecuritiesTransaction = 24,
    dcTypeCheckLabel = 25,
    dcTypeLetterOfAmendment = 26
}

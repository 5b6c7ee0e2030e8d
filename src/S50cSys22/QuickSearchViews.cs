/*
 * Numeric view identifiers for quick searches, passed to _GlobalSettings.CreateQuickSearch across
 * the COM boundary, so the other side sees each member's integer value, not its name or position.
 * Every member has an explicit value. That is why declaration order is free and some members
 * appear out of numeric sequence.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace S50cSys22
{
	/// <summary>
	/// The Guid and TypeIdentifier attributes let the runtime treat this embedded enum as
	/// equivalent to the same type in other assemblies. The identifier pair must stay unchanged or
	/// that matching fails.
	/// </summary>
	[Guid("17243DAF-FDFA-49E7-8B23-47CB29CEF2C2")]
	[TypeIdentifier("02A3E2E0-4A7A-4643-9CBC-F680212B3536", "S50cSys22.QuickSearchViews")]
	public enum QuickSearchViews
	{
		/// <summary>
		/// This is the only negative value; every other member is zero or above.
		/// </summary>
		QSV_None = -1,
		QSV_Currency = 0,
		QSV_Bank = 1,
		QSV_CountryCodes = 2,
		QSV_Payment = 3,
		QSV_Color = 4,
		QSV_Sizes = 5,
		QSV_POSCashDrawers = 6,
		QSV_POSCustomerDisplays = 7,
		QSV_POSPDTS = 8,
		QSV_POSPRInters = 9,
		QSV_POSScales = 10,
		QSV_POSScanners = 11,
		QSV_Zone = 12,
		QSV_TaxableGroup = 13,
		QSV_TaxGroup = 14,
		QSV_EntityFiscalStatus = 15,
		QSV_Tender = 16,
		QSV_Salesman = 17,
		QSV_SalesmanSalesGroup = 18,
		QSV_ComissionPlan = 19,
		QSV_Item = 20,
		QSV_Family = 21,
		QSV_Supplier = 22,
		QSV_OtherContact = 23,
		QSV_Customer = 24,
		QSV_Documents = 25,
		QSV_Operation = 26,
		QSV_PriceLine = 27,
		QSV_BankMethod = 28,
		/// <summary>
		/// After 29 the numbering skips 30 and resumes at 31, so no member here has the value 30.
		/// </summary>
		QSV_Function = 29,
		QSV_ConfStores = 31,
		QSV_ConfExtraFields = 32,
		QSV_AppGroups = 33,
		QSV_BankCategory = 34,
		QSV_Carrier = 35,
		QSV_CodPostal = 36,
		QSV_ConfWorkstationDocument = 37,
		QSV_ConfWorkstationhardware = 38,
		QSV_Film = 39,
		QSV_Person = 40,
		QSV_POSBalconyScales = 41,
		QSV_ProvinceCodes = 42,
		QSV_TaxAuthority = 43,
		QSV_TenderNames = 44,
		QSV_UnitOfMeasure = 45,
		QSV_Warehouse = 46,
		QSV_LoadUnloadPlace = 47,
		QSV_OperationStockTransation = 48,
		QSV_AccountTransaction = 49,
		QSV_BuyTransaction = 50,
		QSV_SaleTransaction = 51,
		QSV_StockTransaction = 52,
		QSV_TenderTransaction = 53,
		QSV_LedgerAccountTransaction = 54,
		QSV_DocumentsCanBeUsedAsPayment_Sale = 55,
		QSV_DocumentsCanBeUsedAsPayment_Buy = 56,
		QSV_PartyBankAccount = 57,
		QSV_CustomerContract = 58,
		QSV_ItemByFamily = 59,
		QSV_TempTransaction = 60,
		QSV_POSWinDrvPrinters = 61,
		QSV_BankAccountCodes = 62,
		QSV_BankReceipts = 63,
		QSV_BankReceiptsRemittance = 64,
		QSV_BankRemittance = 65,
		QSV_PartyBankAccountRemittance = 66,
		QSV_PartySaleTransaction = 69,
		QSV_PartyBuyTransaction = 70,
		QSV_POSBiometric = 71,
		QSV_POSVideoSurveillance = 77,
		QSV_SalesmanRoute = 78,
		QSV_SalesmanSubRouteCustomer = 79,
		QSV_LanguageCodes = 80,
		QSV_InterfaceDefinition = 81,
		QSV_InterfaceTerminals = 82,
		QSV_Promotion = 83,
		QSV_POSPriceCheckers = 84,
		QSV_PosMagneticStripeReader = 85,
		QSV_DiscPointsTransaction = 86,
		QSV_SalesmanSubRoute = 87,
		/// <summary>
		/// These five values, 72 to 76, sit between 71 and 77 numerically even though they are
		/// declared after 87. Because each value is explicit, moving these lines would change
		/// nothing.
		/// </summary>
		QSV_AccountTransactionByWorkstation = 72,
		QSV_SaleTransactionByWorkstation = 73,
		QSV_TenderTransactionByWorkstation = 74,
		QSV_BuyTransactionByWorkstation = 75,
		QSV_StockTransactionByWorkstation = 76,
		/// <summary>
		/// Likewise, 67 and 68 fill the space between 66 and 69.
		/// </summary>
		QSV_RectifyingSaleTransaction = 67,
		QSV_RectifyingBuyTransaction = 68,
		/// <summary>
		/// Numbering jumps from 87 to 122 here. C# accepts duplicate explicit values without
		/// complaint, so any new member placed in a gap must be checked against every existing
		/// number, or two names would alias one view.
		/// </summary>
		QSV_LocalityCodes = 122,
		QSV_POSiButtonReaders = 123,
		QSV_IntraStatCN = 130,
		QSV_IntraStatDeliveryTerm = 131,
		QSV_IntraStatModeOfTransport = 132,
		QSV_IntraStatNatureA = 133,
		QSV_IntraStatPort = 134,
		QSV_IntraStatRegion = 135,
		/// <summary>
		/// Here 136 is skipped, between 135 and 137.
		/// </summary>
		QSV_PartyAddress = 137,
		QSV_ItemExtraComments = 138,
		QSV_LedgerAccountTransactionByWorkstation = 139,
		QSV_ConversionPending = 140,
		QSV_CustomerImputeVehicle = 141,
		QSV_CustomerImputeWork = 142,
		QSV_CallType = 143,
		QSV_BuyGroups = 144,
		QSV_SaleGroups = 145,
		QSV_CustomerGroups = 146,
		QSV_SalesmanGroups = 147,
		QSV_Departments = 148,
		QSV_ItemProperty = 149,
		QSV_ItemPropertyValue = 150,
		QSV_ItemPropertyStockValue = 151,
		QSV_ItemProperty1StockValue = 152,
		QSV_ItemProperty2StockValue = 153,
		QSV_ItemProperty3StockValue = 154,
		QSV_SaleTransactionRect = 155,
		QSV_BuyTransactionRect = 156,
		QSV_DetailChangeMotive = 157,
		QSV_ItemWithProperty = 158,
		QSV_AccountAdvancementCustomer = 159,
		QSV_AggregateGroupItem = 160,
		QSV_TransactionStatus = 161,
		QSV_ImputeUserDefined = 162,
		QSV_StreetCodes = 163,
		QSV_ItemContractSale = 164,
		QSV_PartyRelationship = 165,
		QSV_DocsSaleCanBeUsedAsPayRemainValue = 166,
		QSV_DocsBuyCanBeUsedAsPayRemainValue = 167,
		QSV_DiscountDefinition = 168,
		QSV_Till = 169,
		QSV_AccountTypes = 170,
		QSV_StampTaxGroup = 171,
		QSV_CashDiscountTerms = 172,
		QSV_SecuritiesTransaction = 173,
		QSV_Till_AllStatusCode = 174,
		QSV_SalesmanByStore = 175,
		QSV_AccountAdvancementSupplier = 177,
		QSV_PartyAddressAll = 178,
		QSV_WireTransferTransaction = 179,
		QSV_RemoteData = 180,
		QSV_PartyCommentType = 181,
		QSV_PartyComment = 182,
		QSV_ItemGroup = 183,
		QSV_ItemByItemGroupID = 184,
		QSV_PSRTStores = 185,
		QSV_PSRTZones = 186,
		QSV_PSRTPrintLocations = 187,
		QSV_PSRTMenus = 188,
		QSV_PSRTItem = 189,
		QSV_ConfGDPRPurposes = 190,
		/// <summary>
		/// After 190 the values skip to 194.
		/// </summary>
		QSV_CostCenters = 194,
		QSV_Pricing = 195,
		QSV_AllFamilies = 196,
		QSV_StockProperty = 197,
		QSV_CustomReports = 198,
		QSV_PinPadAccountPeriod = 199,
		QSV_DocsSaleCanBeUsedAsPayRemainValueLC = 200,
		/// <summary>
		/// Although declared last, 176 fills the slot between 175 and 177.
		/// </summary>
		QSV_SaleTransactionByNatureCustomer = 176,
	}
}

// Absent classes of the Objsearch control, written from its callers: its event arguments, its
// enumerations (values follow the engine's constants; member names are ours), its exception and
// the event sink its engine is given.
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	public class ObjsearchErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class ObjsearchStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class ObjsearchWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public enum ObjsearchQBConnectionModes { qbcmNotConnected = 0, qbcmUserAppCancel = 1, qbcmMultiUserApp = 2, qbcmMultiUserOnlyApp = 3 }

	public enum ObjsearchQueryTypes {
		qtUnspecified = 0, qtVendors = 1, qtEmployees = 2, qtBills = 3, qtInvoices = 4, qtCreditMemos = 5, qtVendorCredits = 6,
		qtSalesReceipts = 7, qtPurchaseOrders = 8, qtChecks = 9, qtCreditCardCredits = 10, qtCreditCardCharges = 11,
		qtCustomers = 12, qtEstimates = 13, qtSalesOrders = 14, qtTimeTracking = 15, qtReceivePayments = 16,
		qtJournalEntries = 17, qtItems = 18, qtAccounts = 19, qtDeposits = 20, qtInventoryAdjustments = 21,
		qtPriceLevels = 22, qtClasses = 23, qtCustomerTypes = 24, qtJobTypes = 25, qtPaymentMethods = 26,
		qtPayrollItemWages = 27, qtSalesTaxCodes = 28, qtShipMethods = 29, qtSalesReps = 30, qtVendorTypes = 31,
		qtOtherTransaction = 100, qtOtherList = 101
	}

	public enum ObjsearchItemTypes {
		itAny = 0, itService = 1, itInventory = 2, itNonInventory = 3, itPayment = 4, itDiscount = 5, itSalesTax = 6,
		itSubtotal = 7, itOtherCharge = 8, itInventoryAssembly = 9, itGroup = 10, itSalesTaxGroup = 11
	}

	public enum ObjsearchPaidStatus { psUnspecified = 0, psAll = 1, psPaidOnly = 2, psNotPaidOnly = 3 }

	public enum ObjsearchActiveStatus { asUnspecified = 0, asActiveOnly = 1, asInactiveOnly = 2, asAll = 3 }

	public class IBizQBObjsearchException : Exception {
		internal IBizQBObjsearchException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}
}

namespace nsoftware.core {
	// The Objsearch control's event sink.
	internal interface ibq42de : ibq42da {
	}
}

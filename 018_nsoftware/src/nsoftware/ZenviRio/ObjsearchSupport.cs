// Written from SearchCriteria (Objsearch's criteria class) and the Objsearch component, which name these
// types (absent from the part): the criteria enums (each named member is the criterion's unset value 0,
// as the criteria object starts), the component's event args (filled by its Fire* methods), its
// licence provider (it refuses), its About editor (product 61, as its licence calls give), its
// request-mode and query-type enums (valued as ObjSearchEngine reads the query type) and its events
// interface.
namespace nsoftware.ZenviRio {
	public enum TActiveStatus {
		asUnspecified = 0
	}

	public enum SearchItemTypes {
		sitAll = 0
	}

	public enum TPaidStatus {
		psUnspecified = 0
	}
}

namespace nsoftware.ZenviRio {
	public class ObjsearchErrorEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	public class ObjsearchSSLServerAuthenticationEventArgs : System.EventArgs {
		internal string Charset = null;
		internal byte[] _CertEncodedB = null;
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public string CertEncoded { get { return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset); } }
		internal string _CertSubject = null;
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertIssuer = null;
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _Status = null;
		public string Status { get { return _Status; } }
		internal bool _Accept = false;
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
	}

	public class ObjsearchSSLStatusEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class ObjsearchStatusEventArgs : System.EventArgs {
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
	}

	public class ObjsearchWarningEventArgs : System.EventArgs {
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
	}

	internal sealed class ObjsearchExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
			return null;
		}
	}

	public class AboutObjsearchTypeEditor : App.Transactions.TypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
			return p(61, context, provider, value);
		}
	}

	public enum ObjsearchQBRequestModes {
		rmOnline = 0,
		rmOffline = 1
	}

	/// <summary>The object searched for, as ObjSearchEngine maps it to a query (100 and 101 take SpecialQueryType).</summary>
	public enum ObjsearchQueryTypes {
		qtNone = 0, qtVendors = 1, qtEmployees = 2, qtBills = 3, qtInvoices = 4, qtCreditMemos = 5, qtVendorCredits = 6,
		qtSalesReceipts = 7, qtPurchaseOrders = 8, qtChecks = 9, qtCreditCardCredits = 10, qtCreditCardCharges = 11,
		qtCustomers = 12, qtEstimates = 13, qtSalesOrders = 14, qtTimeTracking = 15, qtReceivePayments = 16,
		qtJournalEntries = 17, qtItems = 18, qtAccounts = 19, qtDeposits = 20, qtInventoryAdjustments = 21,
		qtPriceLevels = 22, qtClasses = 23, qtCustomerTypes = 24, qtJobTypes = 25, qtPaymentMethods = 26,
		qtPayrollItemWages = 27, qtSalesTaxCodes = 28, qtShipMethods = 29, qtSalesReps = 30, qtVendorTypes = 31,
		qtOtherTransaction = 100, qtOtherList = 101
	}

	internal interface IComponentEvents { }
}

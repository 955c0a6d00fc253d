// Absent classes of the Account control, written from its callers. The control is written against the
// runtime under readable names (AccountEngine, IControlHost/IEventSink, JString, CoreException, the licence
// classes); they are joined here to the built runtime: AccountEngine is the Account engine ibq42a9, JString
// the string wrapper ibq42d, CoreException the exception base ibq42ez, ProductLicense/LockedLicenseContext/
// AboutDialog the licence, licence context and About dialog, LicenseHelper the licence helper ibq42ba,
// which refuses every key.
global using JString = nsoftware.core.j2cs.ibq42d;
global using CoreException = nsoftware.core.ibq42ez;
global using ProductLicense = nsoftware.core.ibq42z;
global using LockedLicenseContext = nsoftware.core.ibq42gc;
global using AboutDialog = nsoftware.core.ibq42f9;
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	public class AccountErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class AccountStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class AccountWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public enum AccountQBConnectionModes { qbcmNotConnected = 0, qbcmUserAppCancel = 1, qbcmMultiUserApp = 2, qbcmMultiUserOnlyApp = 3 }

	// Values follow the engine's AccountType numbering (ibq42a9); names are the qbXML ones.
	public enum AccountAccountTypes {
		atUnspecified = 0, atAccountsPayable = 1, atAccountsReceivable = 2, atBank = 3, atCostOfGoodsSold = 4, atCreditCard = 5,
		atEquity = 6, atExpense = 7, atFixedAsset = 8, atIncome = 9, atLongTermLiability = 10, atOtherAsset = 11,
		atOtherCurrentAsset = 12, atOtherCurrentLiability = 13, atOtherExpense = 14, atOtherIncome = 15, atNonPosting = 16
	}

	public class IBizQBAccountException : Exception {
		internal IBizQBAccountException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}
}


namespace nsoftware.core {
	// The control's event sink, under its readable names.
	internal interface IEventSink {
		void fireError(int errorCode, ibq42d description);
		void fireMessage(ibq42d message);
		void fireWarning(int code, ibq42d description);
	}

	internal interface IControlHost : IEventSink {
	}

	// The Account engine's sink (ibq42a9 keeps its source only when it is one).
	internal interface ibq42k : ibq42da {
	}

	internal class AccountEngine : ibq42a9 {
		private class Sink : ibq42k {
			private readonly IEventSink host;

			internal Sink(IEventSink host) {
				this.host = host;
			}

			public void b(int errorCode, ibq42d description) { host.fireError(errorCode, description); }
			public void a(ibq42d message) { host.fireMessage(message); }
			public void a(int code, ibq42d description) { host.fireWarning(code, description); }
		}

		internal AccountEngine(object host, object owner) : base(host is IEventSink ? new Sink((IEventSink) host) : null, owner) {
		}

		public bool IgnoresEventErrors() { return ea(); }
		public ibq42d GetRefId() { return l(); }
		public bool GetIsActive() { return i(); }
		public void SetIsActive(bool value) { a(value); }
		public ibq42d GetParentName() { return k(); }
		public void SetParentName(ibq42d value) { c(value); }
		public ibq42d GetParentId() { return n(); }
		public void SetParentId(ibq42d value) { g(value); }
		public ibq42d GetAccountName() { return m(); }
		public void SetAccountName(ibq42d value) { b(value); }
		public ibq42d GetAccountNumber() { return g(); }
		public void SetAccountNumber(ibq42d value) { a(value); }
		public ibq42d GetBankNumber() { return b(); }
		public void SetBankNumber(ibq42d value) { i(value); }
		public int GetBalance() { return f(); }
		public int GetOpeningBalance() { return c(); }
		public void SetOpeningBalance(int value) { b(value); }
		public ibq42d GetOpeningBalanceDate() { return d(); }
		public void SetOpeningBalanceDate(ibq42d value) { f(value); }
		public ibq42d GetDescription() { return j(); }
		public void SetDescription(ibq42d value) { d(value); }
		public int GetAccountType() { return h(); }
		public void SetAccountType(int value) { a(value); }
		public ibq42d GetQBAddRequestAggregate() { return bh(); }
		public ibq42d GetQBResponseAggregate() { return bm(); }
		public void SetQBResponseAggregate(ibq42d value) { cx(value); }
		public int GetQBConnectionMode() { return b5(); }
		public void SetQBConnectionMode(int value) { ar(value); }
		public ibq42d GetQBConnectionString() { return bw(); }
		public void SetQBConnectionString(ibq42d value) { aw(value); }
		public ibq42d GetQBOpenCompanyFile() { return bv(); }
		public ibq42d GetQBRequestId() { return bt(); }
		public void SetQBRequestId(ibq42d value) { av(value); }
		public ibq42d GetQBXMLVersion() { return bz(); }
		public void SetQBXMLVersion(ibq42d value) { cu(value); }
		public void DoAdd() { dn(); }
		public void DoGet(ibq42d id) { cv(id); }
		public void DoGetByName(ibq42d fullName) { cw(fullName); }
		public void DoDelete() { bn(); }
		public void DoReset() { a(); }
		public ibq42d DoConfig(ibq42d setting) { return by(setting); }
		public ibq42d DoAXMExport() { return a3(); }
		public void DoAXMImport(ibq42d xml) { an(xml); }
		public void DoWebExport() { bk(); }
		public ibq42d DoCheckRequestStatus(ibq42d requestId) { return at(requestId); }
		public void DoOpenQBConnection() { b1(); }
		public void DoCloseQBConnection() { b2(); }
		public ibq42d DoGetCustomField(ibq42d name) { return ao(name); }
		public void DoSetCustomField(ibq42d name, ibq42d value) { b(name, value); }
	}
}

namespace nsoftware.core {
	internal static class LicenseHelper {
		internal static string GetLicenseKey(int product, Type type, ref int status) { return ibq42ba.a(product, type, ref status); }
		internal static void CacheLicense(int product, Type type, ibq42z license) { ibq42ba.a(product, type, license); }
		internal static string GetLicenseInfo(int product, Type type, ref int status, ref string info, bool full) { return ibq42ba.a(product, type, ref status, ref info, full); }
		internal static string GetErrorText(int status) { return ibq42ba.a(status); }
		internal static void SetRuntimeLicense(int product, Type type, string key) { ibq42ba.a(product, type, key); }
	}

	internal static class LicenseDecoder {
		internal static byte[] Decode(ibq42d key) { return ibq42bt.c(key); }
	}
}

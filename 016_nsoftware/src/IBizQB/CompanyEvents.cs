// Absent classes of the Company control, written from its callers: its event arguments, connection-mode
// enumeration, exception, event sink, and QBCompany0: the company engine CompanyQuery under the name and
// the member names the control uses.
using System;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB {
	public class CompanyErrorEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}

	public class CompanyStatusEventArgs : EventArgs {
		internal string _Message;
		public string Message { get { return _Message; } }
	}

	public class CompanyWarningEventArgs : EventArgs {
		internal int _Code;
		internal string _Description;
		public int Code { get { return _Code; } }
		public string Description { get { return _Description; } }
	}

	public enum CompanyQBConnectionModes { qbcmNotConnected = 0, qbcmUserAppCancel = 1, qbcmMultiUserApp = 2, qbcmMultiUserOnlyApp = 3 }

	public class IBizQBCompanyException : Exception {
		internal IBizQBCompanyException(ibq42ez cause) : base(ibq42d.a(cause.dx()), cause) {
			Code = cause.a4();
		}

		public int Code { get; private set; }
	}
}

namespace nsoftware.core {
	// The Company control's event sink.
	internal interface ibq42dh : ibq42da {
	}

	// The name the Company control gives its engine: the company engine written as CompanyQuery.
	internal class QBCompany0 : CompanyQuery {
		internal QBCompany0(object owner, object parent) : base(owner, parent) {
		}

		internal bool cancelinvoked { get { return ea(); } }
		public void qBGet() { Query(); }
		public ibq42d config(ibq42d setting) { return by(setting); }
		public ibq42d getCompanyName() { return GetCompanyName(); }
		public ibq42d getLegalName() { return GetLegalCompanyName(); }
		public ibq42d getAddress() { return GetAddress(); }
		public ibq42d getLegalAddress() { return GetLegalAddress(); }
		public ibq42d getShipToAddress() { return GetCompanyAddressForCustomer(); }
		public ibq42d getPhone() { return GetPhone(); }
		public ibq42d getFax() { return GetFax(); }
		public ibq42d getEmail() { return GetEmail(); }
		public ibq42d getWebsite() { return GetWebsite(); }
		public ibq42d getFirstMonthFiscal() { return GetFirstMonthFiscalYear(); }
		public ibq42d getFirstMonthTax() { return GetFirstMonthIncomeTaxYear(); }
		public ibq42d getCompanyType() { return GetCompanyType(); }
		public ibq42d getEIN() { return GetEin(); }
		public ibq42d getSSN() { return GetSsn(); }
		public ibq42d getTaxForm() { return GetTaxForm(); }
		public ibq42d getQBResponseAggregate() { return bm(); }
		public void setQBResponseAggregate(ibq42d value) { cx(value); }
		public ibq42d getQBConnectionString() { return bw(); }
		public void setQBConnectionString(ibq42d value) { aw(value); }
		public ibq42d getQBOpenCompanyFile() { return bv(); }
		public int getQBConnectionMode() { return b5(); }
		public void setQBConnectionMode(int value) { ar(value); }
		public ibq42d getQBRequestId() { return bt(); }
		public void setQBRequestId(ibq42d value) { av(value); }
		public ibq42d getQBXMLVersion() { return bz(); }
		public void setQBXMLVersion(ibq42d value) { cu(value); }
	}
}


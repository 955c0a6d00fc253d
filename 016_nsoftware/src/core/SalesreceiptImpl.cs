// Absent runtime class, written from the Salesreceipt control that creates it: the readable face of
// the sales receipt engine ibq42cz (and the sales layer ibq42a5/ibq42r under it). Text crosses as
// UTF-16 bytes; the engine's events go to the control through its iSalesreceipt members.
using System.Text;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal interface iSalesreceipt {
		void FireError(int errorCode, object description);
		void FireStatus(object message);
		void FireWarning(int code, object description);
	}

	internal class SalesreceiptImpl : ibq42cz {
		public SalesreceiptImpl(object owner, object context)
			: base(owner is iSalesreceipt ? new Sink((iSalesreceipt) owner) : owner, context) {
		}

		private class Sink : ibq42ef {
			private readonly iSalesreceipt control;

			internal Sink(iSalesreceipt control) {
				this.control = control;
			}

			public void b(int errorCode, ibq42d description) {
				control.FireError(errorCode, B(description));
			}

			public void a(ibq42d message) {
				control.FireStatus(B(message));
			}

			public void a(int code, ibq42d description) {
				control.FireWarning(code, B(description));
			}
		}

		private static ibq42d T(byte[] text) {
			return ibq42d.a(Encoding.Unicode.GetString(text));
		}

		private static byte[] B(ibq42d text) {
			return Encoding.Unicode.GetBytes(ibq42d.a(text));
		}

		public bool DesignMode() { return ea(); }

		public byte[] GetBillingAddress() { return B(s()); }
		public void SetBillingAddress(byte[] value) { q(T(value)); }
		public byte[] GetCCAggregate() { return B(b()); }
		public void SetCCAggregate(byte[] value) { c(T(value)); }
		public byte[] GetCheckNumber() { return B(c()); }
		public void SetCheckNumber(byte[] value) { b(T(value)); }
		public byte[] GetCustomerName() { return B(ap()); }
		public void SetCustomerName(byte[] value) { j(T(value)); }
		public byte[] GetCustomerId() { return B(@as()); }
		public void SetCustomerId(byte[] value) { n(T(value)); }
		public byte[] GetCustomerMessageName() { return B(ab()); }
		public void SetCustomerMessageName(byte[] value) { l(T(value)); }
		public byte[] GetCustomerMessageId() { return B(ad()); }
		public void SetCustomerMessageId(byte[] value) { v(T(value)); }
		public byte[] GetDepositToAccountId() { return B(h()); }
		public void SetDepositToAccountId(byte[] value) { d(T(value)); }
		public byte[] GetDepositToAccountName() { return B(e()); }
		public void SetDepositToAccountName(byte[] value) { a(T(value)); }
		public byte[] GetDueDate() { return B(r()); }
		public void SetDueDate(byte[] value) { z(T(value)); }
		public bool GetIsPending() { return d(); }
		public void SetIsPending(bool value) { a(value); }
		public bool GetIsToBePrinted() { return n(); }
		public void SetIsToBePrinted(bool value) { c(value); }
		public byte[] GetMemo() { return B(z()); }
		public void SetMemo(byte[] value) { r(T(value)); }
		public byte[] GetPaymentMethodId() { return B(f()); }
		public void SetPaymentMethodId(byte[] value) { f(T(value)); }
		public byte[] GetPaymentMethodName() { return B(i()); }
		public void SetPaymentMethodName(byte[] value) { g(T(value)); }
		public byte[] GetQBAddRequestAggregate() { return B(bh()); }
		public byte[] GetQBResponseAggregate() { return B(bm()); }
		public void SetQBResponseAggregate(byte[] value) { cx(T(value)); }
		public byte[] GetQBConnectionString() { return B(bw()); }
		public void SetQBConnectionString(byte[] value) { aw(T(value)); }
		public byte[] GetQBOpenCompanyFile() { return B(bv()); }
		public int GetQBConnectionMode() { return b5(); }
		public void SetQBConnectionMode(int value) { ar(value); }
		public byte[] GetQBRequestId() { return B(bt()); }
		public void SetQBRequestId(byte[] value) { av(T(value)); }
		public byte[] GetQBXMLVersion() { return B(bz()); }
		public void SetQBXMLVersion(byte[] value) { cu(T(value)); }
		public byte[] GetQBUpdateRequestAggregate() { return B(bq()); }
		public byte[] GetRefId() { return B(aj()); }
		public byte[] GetRefNumber() { return B(l()); }
		public void SetRefNumber(byte[] value) { p(T(value)); }
		public byte[] GetSalesRepName() { return B(ag()); }
		public void SetSalesRepName(byte[] value) { aa(T(value)); }
		public byte[] GetSalesRepId() { return B(ai()); }
		public void SetSalesRepId(byte[] value) { s(T(value)); }
		public int GetSalesTaxTotal() { return t(); }
		public byte[] GetShipDate() { return B(q()); }
		public void SetShipDate(byte[] value) { x(T(value)); }
		public byte[] GetShipMethodName() { return B(p()); }
		public void SetShipMethodName(byte[] value) { k(T(value)); }
		public byte[] GetShipMethodId() { return B(aq()); }
		public void SetShipMethodId(byte[] value) { y(T(value)); }
		public byte[] GetShippingAddress() { return B(av()); }
		public void SetShippingAddress(byte[] value) { m(T(value)); }
		public int GetSubtotal() { return m(); }
		public byte[] GetTaxItemName() { return B(al()); }
		public void SetTaxItemName(byte[] value) { o(T(value)); }
		public byte[] GetTaxItemId() { return B(ar()); }
		public void SetTaxItemId(byte[] value) { i(T(value)); }
		public int GetTotalAmount() { return g(); }
		public byte[] GetTransactionDate() { return B(w()); }
		public void SetTransactionDate(byte[] value) { u(T(value)); }

		public int GetItemCount() { return ax(); }
		public void SetItemCount(int value) { n(value); }
		public byte[] GetItemName(int index) { return B(x(index)); }
		public void SetItemName(int index, byte[] value) { t(index, T(value)); }
		public byte[] GetItemId(int index) { return B(r(index)); }
		public void SetItemId(int index, byte[] value) { l(index, T(value)); }
		public int GetItemAmount(int index) { return ao(index); }
		public void SetItemAmount(int index, int value) { e(index, value); }
		public byte[] GetItemClassName(int index) { return B(aa(index)); }
		public void SetItemClassName(int index, byte[] value) { k(index, T(value)); }
		public byte[] GetItemClassId(int index) { return B(ak(index)); }
		public void SetItemClassId(int index, byte[] value) { n(index, T(value)); }
		public byte[] GetItemDescription(int index) { return B(aq(index)); }
		public void SetItemDescription(int index, byte[] value) { j(index, T(value)); }
		public byte[] GetItemGroupName(int index) { return B(l(index)); }
		public void SetItemGroupName(int index, byte[] value) { w(index, T(value)); }
		public byte[] GetItemGroupId(int index) { return B(u(index)); }
		public void SetItemGroupId(int index, byte[] value) { o(index, T(value)); }
		public int GetItemQuantity(int index) { return ap(index); }
		public void SetItemQuantity(int index, int value) { b(index, value); }
		public int GetItemRate(int index) { return an(index); }
		public void SetItemRate(int index, int value) { c(index, value); }
		public int GetItemRatePercent(int index) { return m(index); }
		public void SetItemRatePercent(int index, int value) { f(index, value); }
		public byte[] GetItemPriceLevelId(int index) { return B(ad(index)); }
		public void SetItemPriceLevelId(int index, byte[] value) { i(index, T(value)); }
		public byte[] GetItemPriceLevelName(int index) { return B(ah(index)); }
		public void SetItemPriceLevelName(int index, byte[] value) { p(index, T(value)); }
		public byte[] GetItemTaxCodeId(int index) { return B(am(index)); }
		public void SetItemTaxCodeId(int index, byte[] value) { v(index, T(value)); }
		public byte[] GetItemTaxCodeName(int index) { return B(y(index)); }
		public void SetItemTaxCodeName(int index, byte[] value) { q(index, T(value)); }
		public byte[] GetItemServiceDate(int index) { return B(ab(index)); }
		public void SetItemServiceDate(int index, byte[] value) { s(index, T(value)); }

		public byte[] Config(byte[] configurationString) { return B(by(T(configurationString))); }
		public void Add() { dn(); }
		public void Delete() { bn(); }
		public void Get(byte[] id) { cv(T(id)); }
		public void Reset() { a(); }
		public void OpenQBConnection() { b1(); }
		public void CloseQBConnection() { b2(); }
		public void AXMImport(byte[] xmlData) { an(T(xmlData)); }
		public byte[] AXMExport() { return B(a3()); }
		public void WebExport() { bk(); }
		public byte[] CheckRequestStatus(byte[] requestId) { return B(at(T(requestId))); }
		public byte[] GetCustomField(byte[] fieldName) { return B(ao(T(fieldName))); }
		public void SetCustomField(byte[] fieldName, byte[] fieldValue) { b(T(fieldName), T(fieldValue)); }
		public void Cancel() { az(); }
	}
}

using System.Collections.Generic;
using System.Text;
using nsoftware.core;
using nsoftware.IBizQB;
using Xunit;

namespace IBizQB.Tests {
	// Salesreceipt: the engine the control creates (SalesreceiptImpl over ibq42cz), with text as UTF-16
	// bytes and the control's iSalesreceipt sink, against the QuickBooks stand-in.
	public class SalesreceiptTests {
		internal class Sink : iSalesreceipt {
			internal readonly List<string> Status = new List<string>();
			public void FireError(int errorCode, object description) { }
			public void FireStatus(object message) { Status.Add(Encoding.Unicode.GetString((byte[]) message)); }
			public void FireWarning(int code, object description) { }
		}

		private static byte[] U(string text) { return Encoding.Unicode.GetBytes(text); }
		private static string S(byte[] text) { return Encoding.Unicode.GetString(text); }

		private static SalesreceiptImpl Engine(Sink sink, string company) {
			SalesreceiptImpl engine = new SalesreceiptImpl(sink, sink);
			engine.SetQBConnectionString(U("ApplicationName='Tests' CompanyFile='" + company + "'"));
			engine.SetQBXMLVersion(U("6.0"));
			return engine;
		}

		[Fact]
		public void AddsAPaidReceiptWithCardInfoAndGetsItBack() {
			string company = CustomerTests.Company();
			nsoftware.core.ibq42gw customer = CustomerTests.Engine(company);
			customer.SetCustomerName(nsoftware.core.j2cs.ibq42d.a("Grace Hopper"));
			customer.dn();
			Sink sink = new Sink();
			SalesreceiptImpl add = Engine(sink, company);
			add.SetCustomerName(U("Grace Hopper"));
			add.SetRefNumber(U("SR-1"));
			add.SetCheckNumber(U("1042"));
			add.SetItemCount(1);
			add.SetItemName(0, U("Consulting"));
			add.SetItemQuantity(0, 2);
			add.SetItemRate(0, 5000);
			string result = "";
			foreach (string name in "ResultCode ResultMessage CreditCardTransID MerchantAccountNumber AuthorizationCode AVSStreet AVSZip ReconBatchID PaymentGroupingCode PaymentStatus TxnAuthorizationTime TxnAuthorizationStamp".Split(' ')) {
				result += "<" + name + ">1</" + name + ">";
			}
			add.SetCCAggregate(U("<CreditCardTxnInfo><CreditCardTxnInputInfo><CreditCardNumber>4111111111111111</CreditCardNumber>"
				+ "<ExpirationMonth>12</ExpirationMonth><ExpirationYear>2030</ExpirationYear><NameOnCard>G Hopper</NameOnCard>"
				+ "<CreditCardPostalCode>20001</CreditCardPostalCode></CreditCardTxnInputInfo>"
				+ "<CreditCardTxnResultInfo>" + result + "</CreditCardTxnResultInfo></CreditCardTxnInfo>"));
			add.Add();
			Assert.NotEmpty(sink.Status);

			SalesreceiptImpl get = Engine(sink, company);
			get.Get(add.GetRefId());
			Assert.Equal("SR-1", S(get.GetRefNumber()));
			Assert.Equal("1042", S(get.GetCheckNumber()));
			Assert.Equal(10000, get.GetItemAmount(0));
			Assert.Equal(10000, get.GetSubtotal());
			Assert.Equal("G Hopper", S(get.Config(U("CreditCardTxnInfo/CreditCardTxnInputInfo/NameOnCard"))));
		}

		[Fact]
		public void ReadsTheTaxPercentageUnderACommaCulture() {
			System.Globalization.CultureInfo saved = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try {
				SalesreceiptImpl receipt = Engine(new Sink(), CustomerTests.Company());
				receipt.SetQBResponseAggregate(U("<SalesReceiptRet><TxnID>1-1</TxnID><SalesTaxPercentage>7.5</SalesTaxPercentage></SalesReceiptRet>"));
				Assert.Equal(7.5f, receipt.aep.atj);
			}
			finally {
				System.Threading.Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		[Fact]
		public void PartCardInfoIsRefusedOnAdd() {
			SalesreceiptImpl add = Engine(new Sink(), CustomerTests.Company());
			add.SetCustomerName(U("Grace Hopper"));
			add.Config(U("CreditCardTxnInfo/CreditCardTxnInputInfo/CreditCardNumber=4111111111111111"));
			IBizQBException error = Assert.ThrowsAny<IBizQBException>(() => add.Add());
			Assert.Equal(201, new IBizQBSalesreceiptException(error).Code);
		}
	}
}

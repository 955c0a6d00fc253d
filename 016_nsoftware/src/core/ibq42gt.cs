// Absent runtime classes, written from the Qbmsauthorize control's calls: the TLS settings base
// (ibq42aw) and the credit-card engine (ibq42gt) that posts qbmsXML requests to the merchant
// service gateway (setting "URL") and reads the answer into the Response* values.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42aw : ibq42d5 {
		internal ibq42ao sslSink;
		private byte[] certEncoded = new byte[0], certStore = new byte[0], serverCert = new byte[0], acceptCert = new byte[0];
		private ibq42d certStorePassword = ibq42d.a(""), certSubject = ibq42d.a(""), serverCertStatus = ibq42d.a("");
		private int certStoreType;

		public ibq42aw(object owner) : base(owner) {
			sslSink = owner as ibq42ao;
		}

		public void v(int type) { certStoreType = type; }
		public int at() { return certStoreType; }
		public void f(byte[] value) { certEncoded = value ?? new byte[0]; }
		public byte[] c2() { return certEncoded; }
		public void c(byte[] value, int offset, int length) { f(Slice(value, offset, length)); }
		public void aj(byte[] value) { certStore = value ?? new byte[0]; }
		public byte[] ak() { return certStore; }
		public void d(byte[] value, int offset, int length) { aj(Slice(value, offset, length)); }
		public void j(byte[] value) { acceptCert = value ?? new byte[0]; }
		public byte[] dg() { return acceptCert; }
		public void h(byte[] value, int offset, int length) { j(Slice(value, offset, length)); }
		public void bt(ibq42d value) { certStorePassword = value; }
		public ibq42d au() { return certStorePassword; }
		public void al(ibq42d value) { certSubject = value; }
		public ibq42d am() { return certSubject; }
		public byte[] dh() { return serverCert; }
		public ibq42d c3() { return serverCertStatus; }

		private static byte[] Slice(byte[] value, int offset, int length) {
			byte[] part = new byte[length];
			Array.Copy(value, offset, part, 0, length);
			return part;
		}

		/// <summary>The client certificate (encoded, or from a PFX store) and the server certificate check.</summary>
		internal void Secure(HttpWebRequest request) {
			if (certEncoded.Length > 0) {
				request.ClientCertificates.Add(new X509Certificate(certEncoded));
			}
			else if (certStore.Length > 0 && (certStoreType == 2 || certStoreType == 3)) {
				byte[] pfx = certStoreType == 2 ? File.ReadAllBytes(j2cs.ibq42p.a(certStore)) : certStore;
				request.ClientCertificates.Add(new X509Certificate2(pfx, ibq42d.a(certStorePassword)));
			}
			request.ServerCertificateValidationCallback = (sender, cert, chain, errors) => {
				serverCert = cert.GetRawCertData();
				serverCertStatus = ibq42d.a(errors == System.Net.Security.SslPolicyErrors.None ? "OK" : errors.ToString());
				bool[] accept = { errors == System.Net.Security.SslPolicyErrors.None || j2cs.ibq42p.a(acceptCert) == j2cs.ibq42p.a(serverCert) };
				if (sslSink != null) {
					sslSink.da(ibq42d.a("Server certificate: " + cert.Subject));
					sslSink.db(serverCert, ibq42d.a(cert.Subject), ibq42d.a(cert.Issuer), serverCertStatus, accept);
				}
				return accept[0];
			};
		}
	}

	internal class ibq42gt : ibq42aw {
		private ibq42d applicationId, applicationLogin, applicationVersion, expMonth, expYear, cardNumber, securityCode,
			commercialCode, connectionTicket, installationId, nameOnCard, postalCode, authCode, authStamp, authTime,
			avsStreet, avsZip, batchId, cscMatch, responseCode, groupingCode, merchantAccount, responseMessage,
			paymentStatus, transactionId, salesTax, sessionTicket, amount, streetAddress;
		private bool eCommerce, recurring;
		private ibq42d lastRequest = ibq42d.a("");
		private ibq42d url = ibq42d.a("https://webmerchantaccount.quickbooks.com/j/AppGateway");
		private HttpWebRequest pending;

		public ibq42gt(object A_0, object A_1) : base(A_1) {
			if (A_0 is ibq42c5) {
				bo = (ibq42c5) A_0;
				sslSink = (ibq42c5) A_0;
			}
		}

		public void j(ibq42d v) { applicationId = v; }
		public ibq42d ar() { return applicationId; }
		public void x(ibq42d v) { applicationLogin = v; }
		public ibq42d s() { return applicationLogin; }
		public void u(ibq42d v) { applicationVersion = v; }
		public ibq42d a1() { return applicationVersion; }
		public void o(ibq42d v) { expMonth = v; }
		public ibq42d t() { return expMonth; }
		public void t(ibq42d v) { expYear = v; }
		public ibq42d q() { return expYear; }
		public void f(ibq42d v) { cardNumber = v; }
		public ibq42d r() { return cardNumber; }
		public void s(ibq42d v) { securityCode = v; }
		public ibq42d a2() { return securityCode; }
		public void ab(ibq42d v) { commercialCode = v; }
		public ibq42d aq() { return commercialCode; }
		public void p(ibq42d v) { connectionTicket = v; }
		public ibq42d be() { return connectionTicket; }
		public void c(bool v) { eCommerce = v; }
		public bool @as() { return eCommerce; }
		public void v(ibq42d v) { installationId = v; }
		public ibq42d k() { return installationId; }
		public void k(ibq42d v) { nameOnCard = v; }
		public ibq42d j() { return nameOnCard; }
		public void i(ibq42d v) { postalCode = v; }
		public ibq42d ad() { return postalCode; }
		public void a(bool v) { recurring = v; }
		public bool aj() { return recurring; }
		public void ae(ibq42d v) { authCode = v; }
		public ibq42d ap() { return authCode; }
		public void ak(ibq42d v) { authStamp = v; }
		public ibq42d l() { return authStamp; }
		public void ad(ibq42d v) { authTime = v; }
		public ibq42d az() { return authTime; }
		public void n(ibq42d v) { avsStreet = v; }
		public ibq42d bi() { return avsStreet; }
		public void l(ibq42d v) { avsZip = v; }
		public ibq42d bj() { return avsZip; }
		public void d(ibq42d v) { batchId = v; }
		public ibq42d ba() { return batchId; }
		public void h(ibq42d v) { cscMatch = v; }
		public ibq42d a4() { return cscMatch; }
		public void ao(ibq42d v) { responseCode = v; }
		public ibq42d ag() { return responseCode; }
		public void aa(ibq42d v) { groupingCode = v; }
		public ibq42d ab() { return groupingCode; }
		public void am(ibq42d v) { merchantAccount = v; }
		public ibq42d al() { return merchantAccount; }
		public void aj(ibq42d v) { responseMessage = v; }
		public ibq42d n() { return responseMessage; }
		public void g(ibq42d v) { paymentStatus = v; }
		public ibq42d z() { return paymentStatus; }
		public void af(ibq42d v) { transactionId = v; }
		public ibq42d bf() { return transactionId; }
		public void an(ibq42d v) { salesTax = v; }
		public ibq42d bb() { return salesTax; }
		public void ac(ibq42d v) { sessionTicket = v; }
		public ibq42d bd() { return sessionTicket; }
		public void ah(ibq42d v) { amount = v; }
		public ibq42d p() { return amount; }
		public void z(ibq42d v) { streetAddress = v; }
		public ibq42d bh() { return streetAddress; }

		/// <summary>GetXMLAggregate: the last request sent.</summary>
		public ibq42d ax() { return lastRequest; }

		protected internal override ibq42d dw(ibq42bg setting) {
			if (setting.a(ibq42d.a("URL"))) {
				if (setting.a()) {
					return url;
				}
				url = setting.b();
				return ibq42ec.r;
			}
			return base.dw(setting);
		}

		private static string E(string tag, ibq42d value) {
			return value == null || value.c("") ? "" : "<" + tag + ">" + ibq42d.a(ibq42i.b(value)) + "</" + tag + ">";
		}

		private string Card() {
			return E("CreditCardNumber", cardNumber) + E("ExpirationMonth", expMonth) + E("ExpirationYear", expYear)
				+ "<IsECommerce>" + (eCommerce ? "true" : "false") + "</IsECommerce>" + (recurring ? "<IsRecurring>true</IsRecurring>" : "")
				+ E("Amount", amount) + E("NameOnCard", nameOnCard) + E("CreditCardAddress", streetAddress)
				+ E("CreditCardPostalCode", postalCode) + E("CommercialCardCode", commercialCode) + E("SalesTaxAmount", salesTax)
				+ E("CardSecurityCode", securityCode);
		}

		/// <summary>AuthorizeCard.</summary>
		public void bc() { Send("CustomerCreditCardAuth", Card()); }

		/// <summary>ChargeCard.</summary>
		public void w() { Send("CustomerCreditCardCharge", Card()); }

		/// <summary>RefundTransaction.</summary>
		public void a8() { Send("CustomerCreditCardRefund", Card()); }

		/// <summary>CaptureTransaction.</summary>
		public void a(ibq42d id, ibq42d captureAmount) {
			Send("CustomerCreditCardCapture", E("CreditCardTransID", id) + E("Amount", captureAmount));
		}

		/// <summary>VoiceAuthorization.</summary>
		public void q(ibq42d voiceAuthCode) {
			Send("CustomerCreditCardVoiceAuth", Card() + E("AuthorizationCode", voiceAuthCode));
		}

		/// <summary>VoidTransaction.</summary>
		public void m(ibq42d id) {
			Send("CustomerCreditCardTxnVoid", E("CreditCardTransID", id));
		}

		/// <summary>Interrupt: aborts the request in progress.</summary>
		public void cj() {
			HttpWebRequest request = pending;
			if (request != null) {
				request.Abort();
			}
		}

		public void Dispose() {
			cj();
		}

		private void Send(string operation, string body) {
			string signon = sessionTicket.c("")
				? "<SignonAppCertRq><ClientDateTime>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ClientDateTime>"
					+ E("ApplicationLogin", applicationLogin) + E("ConnectionTicket", connectionTicket) + E("InstallationID", installationId)
					+ E("AppID", applicationId) + E("AppVer", applicationVersion) + "</SignonAppCertRq>"
				: "<SignonTicketRq><ClientDateTime>" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "</ClientDateTime>"
					+ E("SessionTicket", sessionTicket) + "</SignonTicketRq>";
			lastRequest = ibq42d.a("<?xml version=\"1.0\"?><?qbmsxml version=\"4.1\"?><QBMSXML><SignonMsgsRq>" + signon
				+ "</SignonMsgsRq><QBMSXMLMsgsRq><" + operation + "Rq><TransRequestID>" + Guid.NewGuid().ToString("N")
				+ "</TransRequestID>" + body + "</" + operation + "Rq></QBMSXMLMsgsRq></QBMSXML>");
			if (bo != null) {
				bo.a(ibq42d.a("Sending " + operation + " to " + ibq42d.a(url)));
			}
			string answer;
			try {
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create(ibq42d.a(url));
				request.Method = "POST";
				request.ContentType = "application/x-qbmsxml";
				if (ky > 0) {
					request.Timeout = ky * 1000;
				}
				Secure(request);
				pending = request;
				byte[] data = System.Text.Encoding.UTF8.GetBytes(ibq42d.a(lastRequest));
				using (Stream stream = request.GetRequestStream()) {
					stream.Write(data, 0, data.Length);
				}
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream())) {
					answer = reader.ReadToEnd();
				}
			}
			catch (WebException e) {
				throw new ibq42cx(151, ibq42d.a("HTTP error: " + e.Message));
			}
			finally {
				pending = null;
			}
			Read(operation, answer);
		}

		private void Read(string operation, string answer) {
			XmlDocument document = new XmlDocument();
			document.LoadXml(answer);
			XmlElement signon = document.SelectSingleNode("//SignonAppCertRs") as XmlElement;
			if (signon != null && signon["SessionTicket"] != null) {
				sessionTicket = ibq42d.a(signon["SessionTicket"].InnerText);
			}
			XmlElement rs = document.SelectSingleNode("//" + operation + "Rs") as XmlElement ?? document.SelectSingleNode("//SignonAppCertRs") as XmlElement;
			if (rs == null) {
				throw new ibq42cx(152, ibq42d.a("No " + operation + "Rs in the answer."));
			}
			responseCode = ibq42d.a(rs.GetAttribute("statusCode"));
			responseMessage = ibq42d.a(rs.GetAttribute("statusMessage"));
			Func<string, ibq42d> v = tag => ibq42d.a(rs[tag] == null ? "" : rs[tag].InnerText);
			transactionId = v("CreditCardTransID");
			authCode = v("AuthorizationCode");
			avsStreet = v("AVSStreet");
			avsZip = v("AVSZip");
			cscMatch = v("CardSecurityCodeMatch");
			merchantAccount = v("MerchantAccountNumber");
			batchId = v("ReconBatchID");
			groupingCode = v("PaymentGroupingCode");
			paymentStatus = v("PaymentStatus");
			authTime = v("TxnAuthorizationTime");
			authStamp = v("TxnAuthorizationStamp");
			if (!responseCode.c("0")) {
				int code;
				int.TryParse(ibq42d.a(responseCode), out code);
				throw new ibq42cx(code, responseMessage);
			}
		}
	}
}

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

		public void SetSSLCertStoreType(int type) { certStoreType = type; }
		public int GetSSLCertStoreType() { return certStoreType; }
		public void SetSSLCertEncoded(byte[] value) { certEncoded = value ?? new byte[0]; }
		public byte[] GetSSLCertEncoded() { return certEncoded; }
		public void SetSSLCertEncoded(byte[] value, int offset, int length) { SetSSLCertEncoded(Slice(value, offset, length)); }
		public void SetSSLCertStore(byte[] value) { certStore = value ?? new byte[0]; }
		public byte[] GetSSLCertStore() { return certStore; }
		public void SetSSLCertStore(byte[] value, int offset, int length) { SetSSLCertStore(Slice(value, offset, length)); }
		public void SetSSLAcceptServerCert(byte[] value) { acceptCert = value ?? new byte[0]; }
		public byte[] GetSSLAcceptServerCert() { return acceptCert; }
		public void SetSSLAcceptServerCert(byte[] value, int offset, int length) { SetSSLAcceptServerCert(Slice(value, offset, length)); }
		public void SetSSLCertStorePassword(ibq42d value) { certStorePassword = value; }
		public ibq42d GetSSLCertStorePassword() { return certStorePassword; }
		public void SetSSLCertSubject(ibq42d value) { certSubject = value; }
		public ibq42d GetSSLCertSubject() { return certSubject; }
		public byte[] GetSSLServerCert() { return serverCert; }
		public ibq42d GetSSLServerCertStatus() { return serverCertStatus; }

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

		public void SetApplicationId(ibq42d v) { applicationId = v; }
		public ibq42d GetApplicationId() { return applicationId; }
		public void SetApplicationLogin(ibq42d v) { applicationLogin = v; }
		public ibq42d GetApplicationLogin() { return applicationLogin; }
		public void SetApplicationVersion(ibq42d v) { applicationVersion = v; }
		public ibq42d GetApplicationVersion() { return applicationVersion; }
		public void SetCardExpMonth(ibq42d v) { expMonth = v; }
		public ibq42d GetCardExpMonth() { return expMonth; }
		public void SetCardExpYear(ibq42d v) { expYear = v; }
		public ibq42d GetCardExpYear() { return expYear; }
		public void SetCardNumber(ibq42d v) { cardNumber = v; }
		public ibq42d GetCardNumber() { return cardNumber; }
		public void SetCardSecurityCode(ibq42d v) { securityCode = v; }
		public ibq42d GetCardSecurityCode() { return securityCode; }
		public void SetCommercialCardCode(ibq42d v) { commercialCode = v; }
		public ibq42d GetCommercialCardCode() { return commercialCode; }
		public void SetConnectionTicket(ibq42d v) { connectionTicket = v; }
		public ibq42d GetConnectionTicket() { return connectionTicket; }
		public void SetECommerce(bool v) { eCommerce = v; }
		public bool GetECommerce() { return eCommerce; }
		public void SetInstallationId(ibq42d v) { installationId = v; }
		public ibq42d GetInstallationId() { return installationId; }
		public void SetNameOnCard(ibq42d v) { nameOnCard = v; }
		public ibq42d GetNameOnCard() { return nameOnCard; }
		public void SetPostalCode(ibq42d v) { postalCode = v; }
		public ibq42d GetPostalCode() { return postalCode; }
		public void SetRecurring(bool v) { recurring = v; }
		public bool GetRecurring() { return recurring; }
		public void SetResponseAuthCode(ibq42d v) { authCode = v; }
		public ibq42d GetResponseAuthCode() { return authCode; }
		public void SetResponseAuthStamp(ibq42d v) { authStamp = v; }
		public ibq42d GetResponseAuthStamp() { return authStamp; }
		public void SetResponseAuthTime(ibq42d v) { authTime = v; }
		public ibq42d GetResponseAuthTime() { return authTime; }
		public void SetResponseAVSStreet(ibq42d v) { avsStreet = v; }
		public ibq42d GetResponseAVSStreet() { return avsStreet; }
		public void SetResponseAVSZip(ibq42d v) { avsZip = v; }
		public ibq42d GetResponseAVSZip() { return avsZip; }
		public void SetResponseBatchId(ibq42d v) { batchId = v; }
		public ibq42d GetResponseBatchId() { return batchId; }
		public void SetResponseCSCMatch(ibq42d v) { cscMatch = v; }
		public ibq42d GetResponseCSCMatch() { return cscMatch; }
		public void SetResponseCode(ibq42d v) { responseCode = v; }
		public ibq42d GetResponseCode() { return responseCode; }
		public void SetResponseGroupingCode(ibq42d v) { groupingCode = v; }
		public ibq42d GetResponseGroupingCode() { return groupingCode; }
		public void SetResponseMerchantAccount(ibq42d v) { merchantAccount = v; }
		public ibq42d GetResponseMerchantAccount() { return merchantAccount; }
		public void SetResponseMessage(ibq42d v) { responseMessage = v; }
		public ibq42d GetResponseMessage() { return responseMessage; }
		public void SetResponsePaymentStatus(ibq42d v) { paymentStatus = v; }
		public ibq42d GetResponsePaymentStatus() { return paymentStatus; }
		public void SetResponseTransactionId(ibq42d v) { transactionId = v; }
		public ibq42d GetResponseTransactionId() { return transactionId; }
		public void SetSalesTaxAmount(ibq42d v) { salesTax = v; }
		public ibq42d GetSalesTaxAmount() { return salesTax; }
		public void SetSessionTicket(ibq42d v) { sessionTicket = v; }
		public ibq42d GetSessionTicket() { return sessionTicket; }
		public void SetTransactionAmount(ibq42d v) { amount = v; }
		public ibq42d GetTransactionAmount() { return amount; }
		public void SetStreetAddress(ibq42d v) { streetAddress = v; }
		public ibq42d GetStreetAddress() { return streetAddress; }

		/// <summary>GetXMLAggregate: the last request sent.</summary>
		public ibq42d GetXMLAggregate() { return lastRequest; }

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
		public void AuthorizeCard() { Send("CustomerCreditCardAuth", Card()); }

		/// <summary>ChargeCard.</summary>
		public void ChargeCard() { Send("CustomerCreditCardCharge", Card()); }

		/// <summary>RefundTransaction.</summary>
		public void RefundTransaction() { Send("CustomerCreditCardRefund", Card()); }

		/// <summary>CaptureTransaction.</summary>
		public void CaptureTransaction(ibq42d id, ibq42d captureAmount) {
			Send("CustomerCreditCardCapture", E("CreditCardTransID", id) + E("Amount", captureAmount));
		}

		/// <summary>VoiceAuthorization.</summary>
		public void VoiceAuthorization(ibq42d voiceAuthCode) {
			Send("CustomerCreditCardVoiceAuth", Card() + E("AuthorizationCode", voiceAuthCode));
		}

		/// <summary>VoidTransaction.</summary>
		public void VoidTransaction(ibq42d id) {
			Send("CustomerCreditCardTxnVoid", E("CreditCardTransID", id));
		}

		/// <summary>Interrupt: aborts the request in progress.</summary>
		public void Interrupt() {
			HttpWebRequest request = pending;
			if (request != null) {
				request.Abort();
			}
		}

		public void Dispose() {
			Interrupt();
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

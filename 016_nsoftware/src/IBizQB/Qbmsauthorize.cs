namespace nsoftware.IBizQB {
	using System;
	using System.Web.UI;
	using System.ComponentModel;

	/// <summary>
	///   Used to request authorization from a customer's bank to charge a credit card.
	/// </summary>
	/// <remarks>
	///   The Qbmsauthorize control communicates with your bank and QuickBooks to authorize a customer's credit
	///   card. It authorizes the credit card number specified by the <A HREF="%qbapplink-qbmsauthorize%CardNumber">CardNumber</A> property using the customer's <A HREF="%qbapplink-qbmsauthorize%StreetAddress">StreetAddress</A> and <A HREF="%qbapplink-qbmsauthorize%PostalCode">PostalCode</A> information for additional Address verification.
	/// 
	/// For example, you may set the following properties before calling <A HREF="%qbapplink-qbmsauthorize%AuthorizeCard">AuthorizeCard</A>:
	/// <ul>
	/// <li><A HREF="%qbapplink-qbmsauthorize%StreetAddress">StreetAddress</A> = "100 Example Street" </li>
	/// <li><A HREF="%qbapplink-qbmsauthorize%CardNumber">CardNumber</A> = "4000111122223333" </li>
	/// <li><A HREF="%qbapplink-qbmsauthorize%CardExpMonth">CardExpMonth</A> = "04" </li>
	/// <li><A HREF="%qbapplink-qbmsauthorize%CardExpYear">CardExpYear</A> = "2006" </li>
	/// <li><A HREF="%qbapplink-qbmsauthorize%PostalCode">PostalCode</A> = "12345" </li>
	/// <li><A HREF="%qbapplink-qbmsauthorize%TransactionAmount">TransactionAmount</A> = "219.99" </li>
	/// </ul>
	/// <br> You can verify the result of the AuthorizeCard in the <A HREF="%qbapplink-qbmsauthorize%ResponseCode">ResponseCode</A> property, and the ResponseCSCMatch ,
	/// ResponseAVSStreet , and ResponseAVSZip fields (if they were returned by the processor.)
	/// </remarks>
	[System.ComponentModel.LicenseProvider(typeof(nsoftware.IBizQB.QbmsauthorizeExtraValues))]
	[System.ComponentModel.DefaultEvent("OnSSLStatus")]
	public class Qbmsauthorize : System.Web.UI.Control, nsoftware.core.ibq42c5 {
		private static readonly object licenseManagerLock = new object();
		
		internal nsoftware.core.ibq42gt obj;
		
		private System.ComponentModel.License lob	=	null;

		private static string aspxRenderTemplate = "<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n              <tr><td>{2}</td></tr>\r\n            </table>";

		/// <summary>
		/// HttpContext.Current is null outside a request, for example in a designer or a background
		/// thread. Callers treat null as "not a web request".
		/// </summary>
		private static object GetHttpContextBase() {
			object context = System.Web.HttpContext.Current;
			return context;
		}

		private static object GetHttpContext() {
			// Any failure reading the context counts as no context, so the license checks in the
			// constructor never throw from here.
			try {
				return GetHttpContextBase();
			}catch {
				return null;
			}
		}

		/// <summary>
		/// Returns true when the request's client address equals the first address resolved for
		/// this machine, or starts with the IPv4 loopback prefix. With no HttpContext, or if
		/// resolution or request access throws, it returns false.
		/// </summary>
		private static bool FromLocalHostBase() {
			object context = GetHttpContext();
			if (context != null) {
				try {
					System.Web.HttpContext httpContext = (System.Web.HttpContext) context;
					// Only AddressList[0] is compared. A host with several addresses matches only
					// its first, and IPv6 loopback clients are not matched by either test.
					string localAddress = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
					if (httpContext.Request.UserHostAddress.Equals(localAddress)) {
						return true;
					}
					if (httpContext.Request.UserHostAddress.StartsWith("127.0.0.")) {
						return true;
					}
				}catch(Exception) {
				}
			}
			return false;
		}

		/// <summary>
		/// Adds a second guard so a failure in FromLocalHostBase always yields false and never
		/// aborts construction.
		/// </summary>
		private static bool FromLocalHost() {
			try {
				return FromLocalHostBase();
			}catch {
				return false;
			}
		}

		/// <summary>
		///   Id of the application you registered.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Id of the application you registered.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ApplicationId {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetApplicationId());
				return retVal;
			}
			// Setters wrap core failures in IBizQBQbmsauthorizeException; getters do not catch, so
			// core exceptions from reads propagate unwrapped. The other properties follow the same
			// pattern.
			set {
				try {
					obj.SetApplicationId(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}
		
		/// <summary>
		///   Name of the application that corresponds to the ApplicationId .
		/// </summary>
		/// <remarks>
		///   <A HREF="%qbapplink-qbmsauthorize%ApplicationLogin">ApplicationLogin</A> must correspond with the <A HREF="%qbapplink-qbmsauthorize%ApplicationId">ApplicationId</A>. See the <A HREF="%qbapplink-qbmsauthorize%ApplicationId">ApplicationId</A>
		///   property for more information.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Name of the application that corresponds to the ApplicationId .")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ApplicationLogin {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetApplicationLogin());
				return retVal;
			}
			set {
				try {
					obj.SetApplicationLogin(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Application version string.
		/// </summary>
		/// <remarks>
		///   Optional string that identifies the version number of the application corresponding to the given <A HREF="%qbapplink-qbmsauthorize%ApplicationId">ApplicationId</A>.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Application version string.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("1.0")]
		public string ApplicationVersion {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetApplicationVersion());
				return retVal;
			}
			set {
				try {
					obj.SetApplicationVersion(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Expiration month of the credit card specified in CardNumber .
		/// </summary>
		/// <remarks>
		///   Represent the month in which the <A HREF="%qbapplink-qbmsauthorize%CardNumber">CardNumber</A> expires. Use 2-digit convension with leading 0 (ex. January is "01").
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Expiration month of the credit card specified in CardNumber .")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("01")]
		public string CardExpMonth {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetCardExpMonth());
				return retVal;
			}
			set {
				try {
					obj.SetCardExpMonth(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Expiration year of the credit card specified in CardNumber .
		/// </summary>
		/// <remarks>
		///   Represents the 4-digit expiration year.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Expiration year of the credit card specified in CardNumber .")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string CardExpYear {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetCardExpYear());
				return retVal;
			}
			set {
				try {
					obj.SetCardExpYear(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Customer's Credit Card number.
		/// </summary>
		/// <remarks>
		///   This numeric value cannot contain any spaces or other numeric separators, and must consist of only digits (0-9). It is acceptable to omit the leading "1" from the card number, as it is implied by default.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Customer's Credit Card number.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string CardNumber {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetCardNumber());
				return retVal;
			}
			set {
				try {
					// Digits only, with no spaces or separators, as the remarks state. Null and
					// empty are passed through to the core unchanged here.
					obj.SetCardNumber(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   A three digit security code located on the back of many credit cards (optional).
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("A three digit security code located on the back of many credit cards (optional).")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string CardSecurityCode {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetCardSecurityCode());
				return retVal;
			}
			set {
				try {
					obj.SetCardSecurityCode(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Used only for commercial credit cards.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Used only for commercial credit cards.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string CommercialCardCode {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetCommercialCardCode());
				return retVal;
			}
			set {
				try {
					obj.SetCommercialCardCode(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Ticket that specifies which connection to use.
		/// </summary>
		/// <remarks>
		///   This is a magic cookie that identifies the connection. If a ticket is specified, the operation will occur for that connection. If no value is specified, the last open connection will be used.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Ticket that specifies which connection to use.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ConnectionTicket {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetConnectionTicket());
				return retVal;
			}
			set {
				try {
					obj.SetConnectionTicket(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Indicates whether this is an e-commerce or mail order transaction.
		/// </summary>
		/// <remarks>
		///   This value is set to True by default, indicating that this is an e-commerce transaction.
		///   Set this value to False when this transaction is part of a "Mail-Order/Telephone-Order" transaction.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Indicates whether this is an e-commerce or mail order transaction.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute(true)]
		public bool ECommerce {
			get {
				bool retVal = obj.GetECommerce();
				return retVal;
			}
			set {
				try {
					obj.SetECommerce(value);
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Optional unique Id.
		/// </summary>
		/// <remarks>
		///   You may generate your own installation Id and pass this as a unique string for each installation of your service item.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Optional unique Id.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string InstallationId {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetInstallationId());
				return retVal;
			}
			set {
				try {
					obj.SetInstallationId(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   The name on the customer's credit card.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("The name on the customer's credit card.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string NameOnCard {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetNameOnCard());
				return retVal;
			}
			set {
				try {
					obj.SetNameOnCard(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Customer's zip code (or postal code if outside of the USA).
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Customer's zip code (or postal code if outside of the USA).")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string PostalCode {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetPostalCode());
				return retVal;
			}
			set {
				try {
					obj.SetPostalCode(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Indicates whether this transaction is part of a recurring billing cycle.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Indicates whether this transaction is part of a recurring billing cycle.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool Recurring {
			get {
				bool retVal = obj.GetRecurring();
				return retVal;
			}
			set {
				try {
					obj.SetRecurring(value);
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Authorization code returned from the credit card processor.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Authorization code returned from the credit card processor.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseAuthCode {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseAuthCode());
				return retVal;
			}
			set {
				try {
					obj.SetResponseAuthCode(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Authorization Stamp returned from the QBMS server.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Authorization Stamp returned from the QBMS server.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseAuthStamp {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseAuthStamp());
				return retVal;
			}
			set {
				try {
					obj.SetResponseAuthStamp(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Time stamp indicating the time in which the card processor authorized the transaction
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Time stamp indicating the time in which the card processor authorized the transaction")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseAuthTime {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseAuthTime());
				return retVal;
			}
			set {
				try {
					obj.SetResponseAuthTime(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Contains the Address Verification System result code for the street address.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Contains the Address Verification System result code for the street address.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseAVSStreet {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseAVSStreet());
				return retVal;
			}
			set {
				try {
					obj.SetResponseAVSStreet(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Contains the Address Verification System result code for the postal code.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Contains the Address Verification System result code for the street address.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseAVSZip {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseAVSZip());
				return retVal;
			}
			set {
				try {
					obj.SetResponseAVSZip(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Needed for QuickBooks reconciliation.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Needed for QuickBooks reconciliation.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseBatchId {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseBatchId());
				return retVal;
			}
			set {
				try {
					obj.SetResponseBatchId(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Indicates whether the transaction was a success or a failure.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Indicates whether the transaction was a success or a failure.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseCode {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseCode());
				return retVal;
			}
			set {
				try {
					obj.SetResponseCode(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Contains the result of the Card Security Code check.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Contains the result of the Card Security Code check.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseCSCMatch {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseCSCMatch());
				return retVal;
			}
			set {
				try {
					obj.SetResponseCSCMatch(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Needed for QuickBooks reconciliation.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Needed for QuickBooks reconciliation.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseGroupingCode {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseGroupingCode());
				return retVal;
			}
			set {
				try {
					obj.SetResponseGroupingCode(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Merchant's QBMS account number.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Merchant's QBMS account number.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseMerchantAccount {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseMerchantAccount());
				return retVal;
			}
			set {
				try {
					obj.SetResponseMerchantAccount(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Provides a user-readable explanation of the ResponseCode
		/// </summary>
		/// <remarks>
		///   Contains the message if the <A HREF="%qbapplink-qbmsauthorize%ResponseCode">ResponseCode</A> is a failure. Provides a user-readable explanation of the response.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Provides a user-readable explanation of the ResponseCode")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseMessage {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseMessage());
				return retVal;
			}
			set {
				try {
					obj.SetResponseMessage(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Indicates whether the transaction has been settled successfully.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Indicates whether the transaction has been settled successfully.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponsePaymentStatus {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponsePaymentStatus());
				return retVal;
			}
			set {
				try {
					obj.SetResponsePaymentStatus(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Transaction id returned from the credit card processor.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Transaction id returned from the credit card processor.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string ResponseTransactionId {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetResponseTransactionId());
				return retVal;
			}
			set {
				try {
					obj.SetResponseTransactionId(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   The amount of sales tax charged in this transaction.
		/// </summary>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("The amount of sales tax charged in this transaction.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string SalesTaxAmount {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetSalesTaxAmount());
				return retVal;
			}
			set {
				try {
					obj.SetSalesTaxAmount(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Ticket used for session authentication.
		/// </summary>
		/// <remarks>
		///   This property identifies the session which has been opened. Until a connection is opened, this property will return an empty value.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Ticket used for session authentication.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string SessionTicket {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetSessionTicket());
				return retVal;
			}
			set {
				try {
					obj.SetSessionTicket(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Amount to charge the customer's credit card.
		/// </summary>
		/// <remarks>
		///   An amount that can either be a positive or a negative integer, but can not con tain any currency symbols. Numbers must contain either no decimal places, or 2 decimal place precision.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Amount to charge the customer's credit card.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string TransactionAmount {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetTransactionAmount());
				return retVal;
			}
			set {
				try {
					// The amount is kept as text, for example "219.99" or "220", with either no
					// decimals or exactly two, and no currency symbol.
					obj.SetTransactionAmount(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Customer's street address.
		/// </summary>
		/// <remarks>
		///   The street address is used to for Address Verification System checks at the time of authorization.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("Customer's street address.")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		public string StreetAddress {
			get {
				string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetStreetAddress());
				return retVal;
			}
			set {
				try {
					obj.SetStreetAddress(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		/// <remarks>
		///   Passes the configuration string to the control and returns its result.
		/// </remarks>
		public string Config(string configurationString) {
			try {
				// The configuration string and its result both pass through the core's string
				// conversion. Failures surface as IBizQBQbmsauthorizeException.
				return nsoftware.core.j2cs.ibq42d.a(obj.by(nsoftware.core.j2cs.ibq42d.a(configurationString)));
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   (Part of the QBCore object.) Performs credit card authorizations.
		/// </summary>
		/// <remarks>
		///   (Part of the QBCore object.) Performs credit card authorizations.
		/// </remarks>
		public void AuthorizeCard() {
			try {
				// Reads the card, address and amount properties as they stand when called. Set
				// them beforehand; the Response* properties carry the result afterwards.
				obj.AuthorizeCard();
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   (Part of the QBCore object.) Capture previously authorized credit card transactions.
		/// </summary>
		/// <remarks>
		///   (Part of the QBCore object.) Capture previously authorized credit card transactions.
		/// </remarks>
		public void CaptureTransaction(string transactionId, string amount) {
			try {
				// Both arguments are strings. The amount uses the same format as
				// TransactionAmount.
				obj.CaptureTransaction(nsoftware.core.j2cs.ibq42d.a(transactionId), nsoftware.core.j2cs.ibq42d.a(amount));
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   (Part of the QBCore object.) Performs authentication, authorization, and charge in a single operation.
		/// </summary>
		/// <remarks>
		///   (Part of the QBCore object.) Performs authentication, authorization, and charge in a single operation.
		/// </remarks>
		public void ChargeCard() {
			try {
				obj.ChargeCard();
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   Provides an aggregate XML generated by the Qbmsauthorize Control
		/// </summary>
		/// <remarks>
		///   (Part of the QBCore object.) Provides an aggregate XML generated by the Qbmsauthorize Control.
		/// </remarks>
		public string GetXMLAggregate() {
			try {
				return nsoftware.core.j2cs.ibq42d.a(obj.GetXMLAggregate());
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   (Part of the QBCore object.) Interrupts the current operation, allowing the Control to continue operating.
		/// </summary>
		/// <remarks>
		///   (Part of the QBCore object.) Interrupts the current operation, allowing the Control to continue operating.
		/// </remarks>
		public void Interrupt() {
			try {
				obj.Interrupt();
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   (Part of the QBCore object.) Performs a refund for a previous transaction processed by QBMS.
		/// </summary>
		/// <remarks>
		///   (Part of the QBCore object.) Performs a refund for a previous transaction processed by QBMS.
		/// </remarks>
		public void RefundTransaction() {
			try {
				obj.RefundTransaction();
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   (Part of the QBCore object.) Captures an authorization result for a credit card transaction that was authorized manually over the phone.
		/// </summary>
		/// <remarks>
		///   (Part of the QBCore object.) Captures an authorization result for a credit card transaction that was authorized manually over the phone.
		/// </remarks>
		public void VoiceAuthorization(string voiceAuthCode) {
			try {
				obj.VoiceAuthorization(nsoftware.core.j2cs.ibq42d.a(voiceAuthCode));
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   (Part of the QBCore object.) Void a previously processed transaction.
		/// </summary>
		/// <remarks>
		///   (Part of the QBCore object.) Void a previously processed transaction.
		/// </remarks>
		public void VoidTransaction(string transactionId) {
			try {
				obj.VoidTransaction(nsoftware.core.j2cs.ibq42d.a(transactionId));
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		public Qbmsauthorize() : this(null,null) {}

		public Qbmsauthorize(System.ComponentModel.IContainer container) :  this(container,null) {}

		public Qbmsauthorize(string initstr) : this(null,initstr) {}

		/// <summary>
		/// Every other constructor ends here, so the container registration, the defaults and the
		/// license checks run for all of them.
		/// </summary>
		public Qbmsauthorize(System.ComponentModel.IContainer container, string initstr) {
			string ini = initstr;
			// When a container is given, it owns this control and disposes it along with itself.
			if (container!=null) container.Add(this);

			try {
				// The control is passed twice because it implements the callback interfaces that
				// the core object raises events through.
				obj = new nsoftware.core.ibq42gt(this,this);

				// These calls set the same defaults that the DefaultValue attributes declare, so
				// the designer sees unchanged values as defaults. Examples are ApplicationVersion
				// "1.0", CardExpMonth "01", ECommerce true and Recurring false. Keep the two in
				// step when changing either.
				obj.SetApplicationId(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetApplicationLogin(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetApplicationVersion(nsoftware.core.j2cs.ibq42d.a("1.0"));
				obj.SetCardExpMonth(nsoftware.core.j2cs.ibq42d.a("01"));
				obj.SetCardExpYear(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetCardNumber(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetCardSecurityCode(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetCommercialCardCode(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetConnectionTicket(nsoftware.core.j2cs.ibq42d.a(""));
				// ECommerce starts true; set it false for mail or telephone orders.
				obj.SetECommerce(true);
				obj.SetInstallationId(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetNameOnCard(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetPostalCode(nsoftware.core.j2cs.ibq42d.a(""));
				// Recurring starts false.
				obj.SetRecurring(false);
				obj.SetResponseAuthCode(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseAuthStamp(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseAuthTime(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseAVSStreet(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseAVSZip(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseBatchId(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseCode(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseCSCMatch(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseGroupingCode(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseMerchantAccount(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseMessage(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponsePaymentStatus(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetResponseTransactionId(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetSalesTaxAmount(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetSessionTicket(nsoftware.core.j2cs.ibq42d.a(""));
				((nsoftware.core.ibq42aw) obj).SetSSLCertStore(nsoftware.core.ibq42bt.c(nsoftware.core.j2cs.ibq42d.a("MY")));
				obj.SetSSLCertStorePassword(nsoftware.core.j2cs.ibq42d.a(""));
				((nsoftware.core.ibq42aw) obj).SetSSLCertStoreType(0);
				obj.SetSSLCertSubject(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetStreetAddress(nsoftware.core.j2cs.ibq42d.a(""));
				obj.SetTransactionAmount(nsoftware.core.j2cs.ibq42d.a(""));
			}catch(nsoftware.core.ibq42ez) { }

			// Under the Mono runtime every license branch below is skipped.
			if (System.Type.GetType("Mono.Runtime") != null) {
				// Don't process the license as we're using mono 
			}  else if (ini != null) {
				// An explicit init string takes precedence over every context-based check below.
				nsoftware.core.ibq42ba.a(89, typeof(Qbmsauthorize), ini);
			}else if (FromLocalHost()) {
				// Do nothing
			}else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				System.ComponentModel.LicenseContext licenseContext;
				// Lock on the LicenseManager type for the whole swap, so other controls in the
				// same process never validate against the temporary context installed below.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					// Keep the caller's context so the finally block can put it back whether
					// validation succeeds or throws.
					licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// A temporary license context is used only for this validation and is
						// replaced in the finally block.
						System.ComponentModel.LicenseManager.CurrentContext = new nsoftware.core.ibq42gc();
						// LockContext stops other code from changing CurrentContext during
						// Validate. UnlockContext must be given the same licenseManagerLock
						// object, or it throws.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The license returned here is discarded, so lob stays null on this path
						// and MyDispose has nothing to release for it.
						System.ComponentModel.LicenseManager.Validate(typeof(Qbmsauthorize), this);
					}catch(Exception){
						// On a failed validation the exception is not rethrown. The fallback call
						// below gets a zero result slot passed by ref, and its outcome is not
						// checked here.
						int licenseResult = 0;
						nsoftware.core.ibq42ba.a(89, typeof(Qbmsauthorize), ref licenseResult);
					}
					finally {
						// Unlock before restoring the context; the context cannot be reassigned
						// while it is still locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
					}
				}
			}else  {
				// Only this path keeps the license in lob, which MyDispose disposes.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Qbmsauthorize), this);
			}
		}

		/// <summary>
		///   Dispose the object.
		/// </summary>
		/// <remarks>
		///   This method will properly dispose of the internally stored object.
		/// </remarks>
		private void MyDispose()	{
			// lob is non-null only when the final else branch of the constructor ran.
			if (lob!=null) {
				lob.Dispose();
				lob = null;
			}
			// obj is released before base.Dispose, which the finally in Dispose always reaches,
			// even if this throws.
			obj.Dispose();
		}

		/// <summary>
		/// Disposing twice calls obj.Dispose twice; only lob is cleared.
		/// </summary>
		public override void Dispose(){
			try {
				MyDispose();
			}
			finally {
				base.Dispose();
			}
		}

		protected override void Render(HtmlTextWriter output)	{
			// Output appears only when there is no HttpContext, which is the designer surface. At
			// run time the control renders nothing.
			if (System.Web.HttpContext.Current == null) {
				// Format slots: {0} is this control's ToString, {1} is its ID, {2} is the fixed
				// banner text.
				output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from Example Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
			}
		}
	
		/// <summary>
		///   Information about the control.
		/// </summary>
		/// <remarks>
		///   Always returns an empty string; setting it has no effect.
		/// </remarks>
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.Editor(typeof(nsoftware.IBizQB.AboutQbmsauthorizeTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About { get { string retVal = ""; return retVal;}
			// Writes are ignored so that a designer can serialize and restore the property without
			// effect.
			set { }
		}

		public delegate void OnErrorHandler(object sender, QbmsauthorizeErrorEventArgs e);
		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   The OnError event is fired in case of exceptional conditions with the service.
		///   
		///    This event information may be helpful when debugging communication or service errors.
		/// </remarks>
		[System.ComponentModel.DescriptionAttribute("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// Maps the core error callback onto OnError. With no subscribers, no event args are built
		/// and nothing happens.
		/// </summary>
		void nsoftware.core.ibq42da.b(int errorCode, nsoftware.core.j2cs.ibq42d description) {
			if (OnError == null) return;
			QbmsauthorizeErrorEventArgs e = new QbmsauthorizeErrorEventArgs();
			e._ErrorCode = errorCode;
			e._Description = nsoftware.core.j2cs.ibq42d.a(description);

			try	{
				// An exception from a subscriber is wrapped and rethrown into the core only when
				// obj.ea() returns false. Otherwise it is dropped and processing continues.
				OnError(this, e);
			}catch(Exception ex)    {
				nsoftware.core.ibq42ez wrapped = new nsoftware.core.ibq42ez(ex);
				if (!obj.ea()) { throw wrapped; }
			}
		}

		public delegate void OnStatusHandler(object sender, QbmsauthorizeStatusEventArgs e);
		/// <summary>
		///   Shows the progress of the QuickBooks connection.
		/// </summary>
		/// <remarks>
		///   The OnStatus event is fired every time an event occurs on a QuickBooks connection, indicating the status of the connection.
		///   
		///    This event may be fired extremely often, and is useful mostly as a tool to track connection progress.
		/// </remarks>
		[System.ComponentModel.DescriptionAttribute("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;
		/// <summary>
		/// Status callbacks can be very frequent, so the early return keeps the cost low when
		/// nobody listens.
		/// </summary>
		void nsoftware.core.ibq42da.a(nsoftware.core.j2cs.ibq42d message) {
			if (OnStatus == null) return;
			QbmsauthorizeStatusEventArgs e = new QbmsauthorizeStatusEventArgs();
			e._Message = nsoftware.core.j2cs.ibq42d.a(message);

			try	{
				// Subscriber exceptions are handled the same way as in the error callback; whether
				// they propagate depends on obj.ea().
				OnStatus(this, e);
			}catch(Exception ex)    {
				nsoftware.core.ibq42ez wrapped = new nsoftware.core.ibq42ez(ex);
				if (!obj.ea()) { throw wrapped; }
			}
		}

		public delegate void OnWarningHandler(object sender, QbmsauthorizeWarningEventArgs e);
		/// <summary>
		///   Fired when a warning occurs.
		/// </summary>
		/// <remarks>
		///   The event is fired in situations when the processing of the SSL message can continue, but there are minor warnings.
		/// </remarks>
		[System.ComponentModel.DescriptionAttribute("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;
		void nsoftware.core.ibq42da.a(int code, nsoftware.core.j2cs.ibq42d description) {
			if (OnWarning == null) return;
			QbmsauthorizeWarningEventArgs e = new QbmsauthorizeWarningEventArgs();
			e._Code = code;
			e._Description = nsoftware.core.j2cs.ibq42d.a(description);

			try	{
				// Handler failures follow the same obj.ea() rule as the other events.
				OnWarning(this, e);
			}catch(Exception ex)    {
				nsoftware.core.ibq42ez wrapped = new nsoftware.core.ibq42ez(ex);
				if (!obj.ea()) { throw wrapped; }
			}
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, QbmsauthorizeSSLServerAuthenticationEventArgs e);
		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		/// <remarks>
		///   This event is fired when the server presents its certificate to the client in the SSL
		///    handshake.
		///   
		///    If you choose not to handle this event (the Accept parameter will tell you if the server credentials Were valid) the component will:
		///    
		///    <ul>
		///    <li>Accept the connection if the <A HREF="%qbapplink-qbmsauthorize%SSLAcceptServerCert">SSLAcceptServerCert</A> property is set to a certificate matching the server
		///    certificate.</li>
		///   </ul>
		/// </remarks>
		[System.ComponentModel.DescriptionAttribute("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary>
		/// accept is a one-element array used as an in/out flag. The core's verdict comes in
		/// through accept[0], and the handler's decision goes back out the same way.
		/// </summary>
		void nsoftware.core.ibq42ao.db(byte[] certEncoded, nsoftware.core.j2cs.ibq42d certSubject, nsoftware.core.j2cs.ibq42d certIssuer, nsoftware.core.j2cs.ibq42d status, bool[] accept) {
			// With no subscriber, accept[0] is left as the core set it, so the core's own verdict
			// stands.
			if (OnSSLServerAuthentication == null) return;
			QbmsauthorizeSSLServerAuthenticationEventArgs e = new QbmsauthorizeSSLServerAuthenticationEventArgs();
			e._CertEncodedB = certEncoded;
			e._CertSubject = nsoftware.core.j2cs.ibq42d.a(certSubject);
			e._CertIssuer = nsoftware.core.j2cs.ibq42d.a(certIssuer);
			e._Status = nsoftware.core.j2cs.ibq42d.a(status);
			// The handler starts from the core's verdict. It can leave it, or override it either
			// way.
			e._Accept = accept[0];

			try	{
				OnSSLServerAuthentication(this, e);
			}catch(Exception ex)    {
				nsoftware.core.ibq42ez wrapped = new nsoftware.core.ibq42ez(ex);
				if (!obj.ea()) { throw wrapped; }
			}
			// This runs even when the handler threw and the exception was swallowed. In that case
			// the value is whatever e._Accept held at the moment of the throw.
			accept[0] = e._Accept;
		}

		public delegate void OnSSLStatusHandler(object sender, QbmsauthorizeSSLStatusEventArgs e);
		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		/// <remarks>
		///   This event is fired to indicate changes in the secure connection.
		/// </remarks>
		[System.ComponentModel.DescriptionAttribute("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		void nsoftware.core.ibq42ao.da(nsoftware.core.j2cs.ibq42d message) {
			if (OnSSLStatus == null) return;
			QbmsauthorizeSSLStatusEventArgs e = new QbmsauthorizeSSLStatusEventArgs();
			e._Message = nsoftware.core.j2cs.ibq42d.a(message);

			try	{
				// Subscriber exceptions follow the obj.ea() rule.
				OnSSLStatus(this, e);
			}catch(Exception ex)    {
				nsoftware.core.ibq42ez wrapped = new nsoftware.core.ibq42ez(ex);
				if (!obj.ea()) { throw wrapped; }
			}
		}

		/// <summary>
		///   The SSL certificate (PEM/base64 encoded).
		/// </summary>
		/// <remarks>
		///   If the <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> is cstPFXBlob (2), and a <A HREF="%qbapplink-qbmsauthorize%SSLCertStorePassword">SSLCertStorePassword</A> is
		///    supplied, the component will search the PFX pont in the blob for the certificate whose subject exactly
		///    matches the string specified in <A HREF="%qbapplink-qbmsauthorize%SSLCertStore">SSLCertStore</A>.
		/// </remarks>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.CategoryAttribute("SSL")]
		[System.ComponentModel.DescriptionAttribute("The SSL certificate (PEM/base64 encoded).")]
		public byte[] SSLCertEncodedB { get { byte[] retVal = obj.GetSSLCertEncoded(); return retVal;}
			// Shares storage with SSLCertEncoded: the byte and string forms read and write the
			// same certificate value through obj.c2 and f.
			set {
				try {
					((nsoftware.core.ibq42aw) obj).SetSSLCertEncoded(value);
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   The SSL certificate (PEM/base64 encoded).
		/// </summary>
		/// <remarks>
		///   If the <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> is cstPFXBlob (2), and a <A HREF="%qbapplink-qbmsauthorize%SSLCertStorePassword">SSLCertStorePassword</A> is
		///    supplied, the component will search the PFX pont in the blob for the certificate whose subject exactly
		///    matches the string specified in <A HREF="%qbapplink-qbmsauthorize%SSLCertStore">SSLCertStore</A>.
		/// </remarks>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.DescriptionAttribute("The SSL certificate (PEM/base64 encoded).")]
		public string SSLCertEncoded { get { string retVal = nsoftware.core.j2cs.ibq42p.a(obj.GetSSLCertEncoded()); return retVal;}
			// The string form is converted to bytes before storing, so reading SSLCertEncodedB
			// afterwards returns those bytes.
			set {
				try {
					((nsoftware.core.ibq42aw) obj).SetSSLCertEncoded(nsoftware.core.j2cs.ibq42p.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		/// Stores only value[offset .. offset+length). Range checks, if any, happen in the core.
		/// </summary>
		public void SetSSLCertEncoded(byte[] value, int offset, int length) {
			try {
				obj.SetSSLCertEncoded(value, offset, length);
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   The name of the certificate store for the client certificate.
		/// </summary>
		/// <remarks>
		///   The meaning of this property is platform-specific: see <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> for details.
		/// </remarks>
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.CategoryAttribute("SSL")]
		[System.ComponentModel.DescriptionAttribute("The name of the certificate store for the client certificate.")]
		public byte[] SSLCertStoreB { get { byte[] retVal = obj.GetSSLCertStore(); return retVal;}
			// Shares storage with SSLCertStore and with the constructor's "MY" default.
			set {
				try {
					((nsoftware.core.ibq42aw) obj).SetSSLCertStore(value);
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   The name of the certificate store for the client certificate.
		/// </summary>
		/// <remarks>
		///   The meaning of this property is platform-specific: see <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> for details.
		/// </remarks>
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DescriptionAttribute("The name of the certificate store for the client certificate.")]
		public string SSLCertStore { get { string retVal = nsoftware.core.j2cs.ibq42p.a(obj.GetSSLCertStore()); return retVal;}
			set {
				try {
					((nsoftware.core.ibq42aw) obj).SetSSLCertStore(nsoftware.core.j2cs.ibq42p.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		/// Sets the store name from a slice of the array, the same way SetSSLCertEncoded does.
		/// </summary>
		public void SetSSLCertStore(byte[] value, int offset, int length) {
			try {
				obj.SetSSLCertStore(value, offset, length);
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}

		/// <summary>
		///   The password for the certificate store (if any).
		/// </summary>
		/// <remarks>
		///   If the <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> is cstPFXBlob (2), the component will use this property to attempt
		///    to decrypt the PFX pointed at by the <A HREF="%qbapplink-qbmsauthorize%SSLCertEncoded">SSLCertEncoded</A> property.
		///   
		///    If you supply a PFX in the <A HREF="%qbapplink-qbmsauthorize%SSLCertEncoded">SSLCertEncoded</A>, and this property is empty or unset, the component will fail with
		///    the error code 187.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DescriptionAttribute("The password for the certificate store (if any).")]
		[System.ComponentModel.CategoryAttribute("SSL")]
		public string SSLCertStorePassword { get { string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetSSLCertStorePassword()); return retVal;}
			set {
				try {
					// Needed when SSLCertEncoded holds a PFX with store type 2. An empty password
					// there ends in error 187, per the remarks.
					obj.SetSSLCertStorePassword(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   The type of certificate store for the client certificate.
		/// </summary>
		/// <remarks>
		///   This property denotes the type of certificate store specified by the <A HREF="%qbapplink-qbmsauthorize%SSLCertStore">SSLCertStore</A> property. If the store is password protected,
		///    specify the password in <A HREF="%qbapplink-qbmsauthorize%SSLCertStorePassword">SSLCertStorePassword</A>.
		///   
		///    <i>Windows Certificate Stores</i>
		///    
		///    On Windows, <A HREF="%qbapplinkEx%cssMy">System certificate store</A> is a system storage location for certificates.
		///    The <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> property denotes the type of the system certificate store. The table below points out
		///    special features for each of the various Windows certificate stores that the component supports.
		///   
		///    <table>
		///    Value     Constant     Remarks
		///    "MY"      cstUser      The certificate store opens for the current user only.
		///    
		///                           This is a personal certificate store, and is the default
		///                           store for "MY" (e.g. %cssMy).
		///                           
		///    "CA"      cstCA       The certification authority certificate store.
		///    
		///    "Root"    cstRoot     The root certificate store.
		///    
		///    "SPC"     cstSPC      The software publisher certificate store.
		///   </table>
		///   
		///    <i>PEM Certificate Stores</i>
		///    
		///    On most Unix unix systems, certificates are stored either in individual .pem or .crt files, or together in a single file
		///    which may be .pem, .crt, or .cer.
		///    
		///    To use an individual file, set the <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> to cstPEMKey (4) and specify the path to the certificate in the 
		///    <A HREF="%qbapplink-qbmsauthorize%SSLCertStore">SSLCertStore</A> property.
		///    
		///    If you are storing multiple certificates in a single file, use cstPEMKeyFile (3). Specify the path to the file in the
		///    <A HREF="%qbapplink-qbmsauthorize%SSLCertStore">SSLCertStore</A> property, and the subject of the certificate you want to use in <A HREF="%qbapplink-qbmsauthorize%SSLCertSubject">SSLCertSubject</A>.
		///   
		///    On Mac OS X, certificates can also be added to the Keychain using PEM format. To access these certificates,  use cstKeychain (5) and
		///    specify the name of the Keychain in <A HREF="%qbapplink-qbmsauthorize%SSLCertStore">SSLCertStore</A>.
		///   
		///    <i>JAR Certificate Stores</i>
		///    
		///    A certificate store that is a file with the .jar or .zip extension can be opened by setting <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> to cstJKSFile (6) and
		///    specifying the path to the JAR file in <A HREF="%qbapplink-qbmsauthorize%SSLCertStore">SSLCertStore</A>. The password will be needed to unlock the file, and can be supplied in the <A HREF="%qbapplink-qbmsauthorize%SSLCertStorePassword">SSLCertStorePassword</A> property.
		/// </remarks>
		[System.ComponentModel.DefaultValueAttribute(0)]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DescriptionAttribute("The type of certificate store for the client certificate.")]
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		public QbmsauthorizeSSLCertStoreTypes SSLCertStoreType { get { QbmsauthorizeSSLCertStoreTypes retVal = (QbmsauthorizeSSLCertStoreTypes) obj.GetSSLCertStoreType(); return retVal;}
			// The enum is stored as a plain int, so an undefined enum value is passed through here
			// unchecked.
			set {
				try {
					((nsoftware.core.ibq42aw) obj).SetSSLCertStoreType((int) value);
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   The subject of the certificate used for client authentication.
		/// </summary>
		/// <remarks>
		///   This property can contain the entire certificate subject string, or a subset containing just the certificate's common name (CN).
		///   
		///    If  a matching certificate is not found, the component will fail with an error. If the value of this property is empty or *, then the first certificate in the certificate store will be selected (if any exist).
		///    If no certificates exist in the certificate store,
		///    then the component will still attempt to negotiate. If the server requires authentication based on the value of the certificate,
		///    then the negotiation itself will fail with an error.
		///    
		///    The certificate subject is a comma-separated list of distinguished name values.  See <A HREF="%qbapplink-qbmsauthorize%SSLCertStoreType">SSLCertStoreType</A> for more details.
		/// </remarks>
		[System.ComponentModel.CategoryAttribute("SSL")]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DescriptionAttribute("The subject of the certificate used for client authentication.")]
		public string SSLCertSubject { get { string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetSSLCertSubject()); return retVal;}
			set {
				try {
					obj.SetSSLCertSubject(nsoftware.core.j2cs.ibq42d.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   This property contains the server's certificate (PEM/base64 encoded). It is only available at run time.
		/// </remarks>
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		[System.ComponentModel.DescriptionAttribute("The server certificate for the last established connection.")]
		public byte[] SSLServerCertB { get { byte[] retVal = obj.GetSSLServerCert(); return retVal;}
		}

		/// <summary>
		///   The server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   This property contains the server's certificate (PEM/base64 encoded). It is only available at run time.
		/// </remarks>
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DescriptionAttribute("The server certificate for the last established connection.")]
		public string SSLServerCert { get { string retVal = nsoftware.core.j2cs.ibq42p.a(obj.GetSSLServerCert()); return retVal;}
		}

		/// <summary>
		///   The verification status of the server certificate for the last established connection.
		/// </summary>
		/// <remarks>
		///   This property includes information describing the most recently received server certificate whether or not the certificate was accepted.
		///    If the server credentials are not accepted, the component will fail with an error.
		///   
		///    The status is a string consisting of comma-separated values. The following strings may be included.
		///    
		///    <table>
		///    Value                        Description
		///    "ok"                    No error.
		///    "unknown_ca"            The signer root CA is unknown.
		///    "bad_date"              The certificate is expired.
		///    "wrong_usage"           The certificate cannot be used for the specified purpose.
		///    "name_mismatch"         The certificate was issued to another entity.
		///    "invalid"               The signature of the certificate cannot be verified.
		///    "revoked"               The certificate was revoked by its signer.
		///    "insecure"              The certificate key is insecure.
		///    "general_error"         The certificate was not accepted for other reasons.
		///   </table>
		/// </remarks>
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DefaultValueAttribute("")]
		[System.ComponentModel.DescriptionAttribute("The verification status of the server certificate for the last established connection.")]
		[System.ComponentModel.CategoryAttribute("QBMSAuthorize")]
		public string SSLServerCertStatus { get { string retVal = nsoftware.core.j2cs.ibq42d.a(obj.GetSSLServerCertStatus()); return retVal;}
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		/// <remarks>
		///   Normally the component will fail with an error if the server supplies a bad certificate with the following exceptions: (1) If no
		///    certificate was supplied by the server, or (2) if the certificate is revoked. This property can be used to cause the component to
		///    allow a connection despite the revocation or invalidity of a server certificate.
		/// </remarks>
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.BrowsableAttribute(false)]
		[System.ComponentModel.CategoryAttribute("SSL")]
		[System.ComponentModel.DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches th" +
			"e supplied certificate.")]
		public byte[] SSLAcceptServerCertB { get { byte[] retVal = obj.GetSSLAcceptServerCert(); return retVal;}
			// Shares storage with SSLAcceptServerCert: the byte and string forms read and write
			// the same value through obj.dg and j.
			set {
				try {
					((nsoftware.core.ibq42aw) obj).SetSSLAcceptServerCert(value);
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		/// <remarks>
		///   Normally the component will fail with an error if the server supplies a bad certificate with the following exceptions: (1) If no
		///    certificate was supplied by the server, or (2) if the certificate is revoked. This property can be used to cause the component to
		///    allow a connection despite the revocation or invalidity of a server certificate.
		/// </remarks>
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.BrowsableAttribute(true)]
		[System.ComponentModel.DescriptionAttribute("Instructs the component to unconditionally accept the server certificate that matches th" +
			"e supplied certificate.")]
		public string SSLAcceptServerCert { get { string retVal = nsoftware.core.j2cs.ibq42p.a(obj.GetSSLAcceptServerCert()); return retVal;}
			set {
				try {
					((nsoftware.core.ibq42aw) obj).SetSSLAcceptServerCert(nsoftware.core.j2cs.ibq42p.a(value));
				}catch(nsoftware.core.ibq42ez ex) {
					throw new IBizQBQbmsauthorizeException(ex);
				}
			}
		}

		/// <summary>
		/// Sets the accepted server certificate from a slice of the array.
		/// </summary>
		public void SetSSLAcceptServerCert(byte[] value, int offset, int length) {
			try {
				obj.SetSSLAcceptServerCert(value, offset, length);
			}catch(nsoftware.core.ibq42ez ex) {
				throw new IBizQBQbmsauthorizeException(ex);
			}
		}
	}
}

/*
 * Maps named configuration settings onto the connector's stored fields. ProcessSetting tests the
 * request's name against each known setting in turn. On a read it returns the current value as
 * text. On a write it converts the supplied text with StringValue, BoolValue or IntValue, stores
 * it through the matching setter and returns an empty string. A few settings do more than store a
 * value: index settings reload profile data from a parsed response, one posts to BlueSnap for a
 * token, and one loads vaulted-shopper JSON; names matched nowhere fall through to the base class.
 */
using System;

namespace PaymentGateway {
	internal sealed partial class CardFieldResolver : GatewayConnector {
		/// <summary>
		/// Every branch has the same shape: aq is reused as a flag, set false first when the name
		/// matches and then false when the request is a read. A matched read returns the getter's
		/// text, and a matched write stores the value and returns "". Branches are tried top to
		/// bottom and each matched one returns or throws, so if a name were listed twice only its
		/// first branch would ever run.
		/// </summary>
		protected internal override string ProcessSetting (FieldRequest ac) {
			// The name is tested before the direction, so IsGet is consulted only once a setting
			// has been identified.
			bool aq = !ac.Matches("CardholderPresentCode");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return FirstName();
				// On a write the string is handed straight to the setter; the empty return string
				// tells the caller that a write produces no output.
				this.SetFirstName (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CardPresent");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return cardPresent ? "True" : "False";
				// cardPresent is a field read and written directly here rather than through
				// accessors; BoolValue converts the incoming text, and reads report the flag back
				// as "True" or "False".
				cardPresent = ac.BoolValue();
				return "";
			}
			aq = !ac.Matches("CardIssueNumber");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return LastName();
				this.SetLastName (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CardLast4Digits");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.GetVersion();
				SetVersion (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CardStartMonth");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Company();
				SetCompany (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CardStartYear");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Address();
				SetAddress (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CardToken");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.GetReference();
				base.SetReference(ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CardType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return string.Concat ((object)cardDetails.GetCardType());
				// Card type is held as an integer on cardDetails. Reads format it with
				// string.Concat, so a stored 2 comes back as "2", and writes parse the incoming
				// text with IntValue.
				cardDetails.SetCardType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("CheckRoutingNumber");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return IsRecurring() ? "True" : "False";
				// Boolean settings all follow this pattern: the getter's result is rendered as
				// "True" or "False", and the written text goes through BoolValue before reaching
				// the setter.
				SetIsRecurring (ac.BoolValue());
				return "";
			}
			aq = !ac.Matches("CompanyName");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return City();
				SetCity (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("ConvenienceFee");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return State();
				SetState (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CustomerPassword");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return ZipCode();
				SetZipCode (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CustomerUsername");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Country();
				SetCountry (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("DateFormat");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Phone();
				SetPhone (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CheckNumber");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Fax();
				SetFax (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("ECI");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return IpAddress();
				SetIpAddress (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("LicenseDOB");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return InvoiceNumber();
				SetInvoiceNumber (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("LicenseNumber");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return OrderNumber();
				SetOrderNumber (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("LicenseState");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Reference();
				SetReference2 (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("MerchantCode");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Comment();
				SetComment (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("OtherHeaders");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Currency();
				SetCurrency (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("TaxId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return CardCode();
				SetCardCode (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("TerminalCapability");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return CardNumber();
				SetCardNumber (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("TerminalType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return ExpirationDate();
				SetExpirationDate (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("ValidateCardNumber");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return cardDetails.IsValidationDisabled() ? "False" : "True";
				// The stored flag is the inverse of the setting. Writing true clears the disabled
				// flag and writing false sets it, and the getter above flips it back the same way.
				// For example, writing "True" leaves validation enabled, and a later read returns
				// "True".
				aq = ac.BoolValue();
				if (!aq)
					cardDetails.SetValidationDisabled (true);
				else
					cardDetails.SetValidationDisabled (false);
				return "";
			}
			aq = !ac.Matches("AuthNetCIMGuestProfile");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return IsVerbose() ? "True" : "False";
				SetIsVerbose (ac.BoolValue());
				return "";
			}
			aq = !ac.Matches("AuthNetCIMMaskedCardNumber");
			if (!aq) {
				aq = !ac.IsGet();
				// A null profile id is reported as the empty string, so a read of this setting
				// never returns null; the other branches using ?? "" behave the same way.
				if (!aq)
					return this.ProfileId() ?? "";
				SetProfileId (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("AuthNetCIMRequestType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)CimRequestType());
				SetCimRequestType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("AuthNetCIMPaymentProfileId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.CustomerProfileId() ?? "";
				SetCustomerProfileId (ac.StringValue());
				return "";
			}
			// Only a read does anything here: the count comes from DelayDays(). A write returns ""
			// without storing anything, which makes this setting read-only from the caller's side.
			aq = !ac.Matches("AuthNetCIMPaymentProfileCount");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)DelayDays());
				return "";
			}
			aq = !ac.Matches("AuthNetCIMPaymentProfileIndex");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)this.Quantity());
				// A write both stores the index and reloads the payment profile fields from the
				// paymentProfiles path of the customer profile response. The store comes first, so
				// the reload runs with the new index already in place.
				SetQuantity (ac.IntValue());
				this.LoadPaymentProfileFields ("/getCustomerProfileResponse/profile/paymentProfiles");
				return "";
			}
			aq = !ac.Matches("AuthNetCIMShippingAddressId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return PaymentProfileId() ?? "";
				SetPaymentProfileId (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("AuthNetCIMShippingAddressCount");
			if (!aq) {
				aq = !ac.IsGet();
				// Read-only in the same way as the payment profile count: a write is accepted and
				// ignored.
				if (!aq)
					return String.Concat ((object)Interval());
				return "";
			}
			aq = !ac.Matches("AuthNetCIMShippingAddressIndex");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)Occurrences());
				// As with the payment profile index, the new index is stored before the shipping
				// address is reloaded from the shipToList path of the same response.
				this.SetOccurrences (ac.IntValue());
				this.LoadShippingAddress ("/getCustomerProfileResponse/profile/shipToList");
				return "";
			}
			aq = !ac.Matches("AuthNetGetSubscriptionDetails");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return IsPartialAllowed() ? "True" : "False";
				SetIsPartialAllowed (ac.BoolValue());
				return "";
			}
			aq = !ac.Matches("AuthNetShipToCompany");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return ShippingName() ?? "";
				this.SetShippingName (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("BamboraUsername");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.ShippingAddress() ?? "";
				this.SetShippingAddress (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("BlueSnapCardCount");
			if (!aq) {
				aq = !ac.IsGet();
				// Reads report CreditCardInfoId(), the same value that BlueSnapSetVSJSON checks
				// when choosing the starting card index; writes are ignored.
				if (!aq)
					return String.Concat ((object)CreditCardInfoId());
				return "";
			}
			aq = !ac.Matches("BlueSnapCardIndex");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)this.BlueSnapCardIndex());
				SetBlueSnapCardIndex (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("BlueSnapEnterpriseUdfs");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.BankAccountNumber();
				SetBankAccountNumber (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("BlueSnapGetToken");
			if (!aq) {
				// The direction test is inverted relative to the other branches: a write returns
				// "" at once, and only a read does the work. Reading this setting therefore
				// triggers a network request rather than returning a stored value.
				aq = !ac.IsGet();
				if (aq)
					return "";
				TextBuffer tokenUrl = new TextBuffer();
				TextBuffer location = new TextBuffer();
				// Test mode selects the sandbox host and otherwise the ws host. The same URL text
				// is reused below to remove that prefix from the response header.
				tokenUrl.Append ("https://" + (IsTestMode() ? "sandbox" : "ws") + ".bluesnap.com/services/2/payment-fields-tokens/");
				ApiRequest request = new ApiRequest (null, this);
				// The user is taken from GetMerchantLogin() and the password from
				// GetMerchantPassword(), so both must be in place before the token is requested.
				request.SetAuthorization (GetMerchantLogin());
				request.SetHeaders (this.GetMerchantPassword());
				request.Post (tokenUrl.Value());
				// The token is taken from the Location header of the POST response, with the
				// request URL replaced by the empty string. For example, a header holding the
				// token URL followed by abc123 yields "abc123".
				location.Append (HttpHeaders.GetValue (request.ResponseHeaders(), "Location"));
				location.Replace (tokenUrl.Value(), "");
				return location.Value();
			}
			aq = !ac.Matches("BlueSnapRequestType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)this.BlueSnapRequestType());
				this.SetBlueSnapRequestType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("BlueSnapSetVSJSON");
			if (!aq) {
				// Here the flag is IsGet() itself, not its negation: a read does nothing and
				// returns "", and only a write loads the supplied JSON.
				aq = ac.IsGet();
				if (!aq) {
					// Reset comes first so nothing from an earlier document remains. DOM building
					// and relaxed parsing are switched on before Load so that they take effect for
					// this parse.
					paymentSourceJson.Reset();
					paymentSourceJson.SetBuildDom (true);
					paymentSourceJson.SetRelaxed (true);
					paymentSourceJson.Load (ac.StringValue());
					// The card index restarts for each new document: -1 when CreditCardInfoId() is
					// zero or negative, otherwise 0. A value of 3 gives 0, and a value of 0 gives
					// -1. The index is set before LoadVaultedShopper runs.
					blueSnapCardIndex = (CreditCardInfoId() <= 0) ? -1 : 0;
					LoadVaultedShopper();
				}
				return "";
			}
			aq = !ac.Matches("BlueSnapVaultedShopperId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.BankName();
				this.SetBankName (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("CyberSourceDeleteSubscription");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return IsValidated() ? "True" : "False";
				this.SetIsValidated (ac.BoolValue());
				return "";
			}
			aq = !ac.Matches("CyberSourceXMLEscape");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return IsSaved() ? "True" : "False";
				this.SetIsSaved (ac.BoolValue());
				return "";
			}
			aq = !ac.Matches("EwayCustomerID");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return AccountHolder() ?? "";
				this.SetAccountHolder (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("EwayInitialDate");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.Signature() ?? "";
				this.SetSignature (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("EwayTransactionType");
			if (!aq) {
				aq = !ac.IsGet();
				// Integer settings are formatted by boxing the value and passing it to
				// String.Concat, which yields its plain decimal text, for example "-1" or "12".
				if (!aq)
					return String.Concat ((object)EwayTransactionType());
				this.SetEwayTransactionType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("FirstDataPayPointAgreedToTerms");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.IsReauthorization() ? "True" : "False";
				this.SetIsReauthorization (ac.BoolValue());
				return "";
			}
			aq = !ac.Matches("FirstDataPayPointTransactionType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)this.FirstDataPayPointTransactionType());
				this.SetFirstDataPayPointTransactionType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("NuveiPermittedTerminals");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return TaxId();
				this.SetTaxId (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("OmnifundTransactionType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)this.OmnifundTransactionType());
				SetOmnifundTransactionType (ac.IntValue());
				return "";
			}
			// String settings like this one pass through unchanged in both directions; this method
			// does no trimming, length check or validation of the text.
			aq = !ac.Matches("LitleCardholderID");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.PayerName();
				this.SetPayerName (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("LitleSubscriptionAggregate");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return MerchantReference();
				this.SetMerchantReference (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("LitleTransactionType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)LitleTransactionType());
				SetLitleTransactionType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("LitleTrialFrequency");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return ProductCode();
				this.SetProductCode (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("MerchantPartnersLast4Digits");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return ProductName();
				SetProductName (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("MerchantPartnersReaderType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)MerchantPartnersReaderType());
				this.SetMerchantPartnersReaderType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("MyVirtualMerchantUserId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return ReaderId();
				SetReaderId (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("NetBillingVersion");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return TerminalId();
				SetTerminalId2 (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("OrbitalConnectionPassword");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Vendor();
				this.SetVendor (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("OrbitalConnectionUsername");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Weight();
				this.SetWeight (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("OrbitalCustomerProfileFromOrderInd");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Memo();
				SetMemo (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("OrbitalCustomerProfileOrderOverrideInd");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Note();
				this.SetNote (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PaymentWorkSuiteClientCode");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Token();
				this.SetToken (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PaymentWorkSuiteLocationCode");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return SessionKey();
				SetSessionKey (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PaymentWorkSuiteMerchantCode");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return TrackingNumber();
				SetTrackingNumber (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PaymentWorkSuiteTransactionType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)PaymentWorkSuiteTransactionType());
				this.SetPaymentWorkSuiteTransactionType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("PayTraceIntegratorID");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return ClientId();
				this.SetClientId (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PayTraceTransactionType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)PayTraceTransactionType());
				this.SetPayTraceTransactionType (ac.IntValue());
				return "";
			}
			// Three setting names are accepted here as aliases for one stored value, and the same
			// holds for the other three-name branches below. Whichever name is used, reads and
			// writes reach the same getter and setter.
			aq = !ac.Matches("PhoeniXGateCustomerStatus") && !ac.Matches("RepayCustomerStatus") && !ac.Matches("BASYSCustomerStatus");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)PhoeniXGateCustomerStatus());
				this.SetPhoeniXGateCustomerStatus (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGatePaymentType") && !ac.Matches("RepayPaymentType") && !ac.Matches("BASYSPaymentType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)PhoeniXGatePaymentType());
				this.SetPhoeniXGatePaymentType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateTokenMode") && !ac.Matches("RepayTokenMode") && !ac.Matches("BASYSTokenMode");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)this.PhoeniXGateTokenMode());
				this.SetPhoeniXGateTokenMode (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateToken") && !ac.Matches("RepayToken") && !ac.Matches("BASYSToken");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Label();
				this.SetLabel (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PayWiserRequestType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)PayWiserRequestType());
				this.SetPayWiserRequestType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("PayWiserPlanPattern");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return PlanCode();
				this.SetPlanCode (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PayWiserRetryPattern");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Sku();
				this.SetSku (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PayWiserPaymentHour");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Location();
				SetLocation (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PayWiserRecurringPlanId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return ServiceName();
				this.SetServiceName (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PayWiserCardToken");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Region();
				this.SetRegion (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PayWiserTokenReferenceId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return RootPath();
				SetRootPath (ac.StringValue());
				return "";
			}
			// Another three-name alias group; the string is stored once, whichever of the three
			// names the caller uses.
			aq = !ac.Matches("PhoeniXGateCardInfoKey") && !ac.Matches("RepayCardInfoKey") && !ac.Matches("BASYSCardInfoKey");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Channel();
				SetChannel (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateRequestType") && !ac.Matches("RepayRequestType") && !ac.Matches("BASYSRequestType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)PhoeniXGateRequestType());
				this.SetPhoeniXGateRequestType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateCustomerKey") && !ac.Matches("RepayCustomerKey") && !ac.Matches("BASYSCustomerKey");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.Department();
				this.SetDepartment (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateCheckInfoKey") && !ac.Matches("RepayCheckInfoKey") && !ac.Matches("BASYSCheckInfoKey");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Category();
				SetCategory (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateContractId") && !ac.Matches("RepayContractId") && !ac.Matches("BASYSContractId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.Brand();
				SetBrand (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateContractKey") && !ac.Matches("RepayContractKey") && !ac.Matches("BASYSContractKey");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.Model();
				this.SetModel (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateNextBillingDate") && !ac.Matches("RepayNextBillingDate") && !ac.Matches("BASYSNextBillingDate");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.Serial();
				SetSerial (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PhoeniXGateNumberOfDays") && !ac.Matches("RepayNumberOfDays") && !ac.Matches("BASYSNumberOfDays");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return this.Version();
				GetPropertySafe (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PlanetPaymentFrequencyDate");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Hash();
				SetHeartlandSiteTrace (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PlanetPaymentFrequencyDay");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Nonce();
				GetProperty (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("PlanetPaymentFrequencyMonth");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Realm();
				SetCurrencyCode (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("QBMSTransactionType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)QbmsTransactionType());
				SetQbmsTransactionType (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("SkipJackStatusIndex");
			if (!aq) {
				// This check runs before any read/write test, so reads and writes alike throw
				// GatewayException 593 unless GeneralTransactionType() returns 3. When the check
				// passes, the value is parsed with IntValue, handed to ParseStatusIndex, and "" is
				// returned.
				aq = GeneralTransactionType() == 3;
				if (!aq)
					throw new GatewayException (593, "This config is only applicable after a GetStatus call.");
				ParseStatusIndex (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("SquareCustomerCardCount");
			if (!aq) {
				aq = !ac.IsGet();
				// Reads report CustomerCardId(); as with the other count settings, a write changes
				// nothing.
				if (!aq)
					return String.Concat ((object)CustomerCardId());
				return "";
			}
			aq = !ac.Matches("SquareCustomerCardId");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return Locale();
				SetHeartlandSecretApiKey (ac.StringValue());
				return "";
			}
			aq = !ac.Matches("SquareCustomerCardIndex");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)CustomerProfileStatus());
				SetTransactionMode (ac.IntValue());
				return "";
			}
			aq = !ac.Matches("SquareRequestType");
			if (!aq) {
				aq = !ac.IsGet();
				if (!aq)
					return String.Concat ((object)SquareRequestType());
				// This is the last setting handled here; any name not matched by the branches
				// above reaches the call below.
				SetSquareRequestType (ac.IntValue());
				return "";
			}
			// Unmatched names are passed to GatewayConnector's ProcessSetting, and its result is
			// returned as is, so this override only adds settings on top of the base class.
			return base.ProcessSetting (ac);
		}
	}
}

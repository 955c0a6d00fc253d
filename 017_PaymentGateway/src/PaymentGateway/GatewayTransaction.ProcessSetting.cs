/*
 * Handles configuration requests for a gateway transaction by testing request.P against a long
 * list of names in one if/else chain. Most branches come in pairs. When request.K() is true they
 * return a string from a parameterless member. Otherwise they pass request.h(), request.N() or
 * request.i() to another member and return an empty string. Some names instead run
 * ExecuteTransaction with a mode field set for the call and reset in a finally block, and several
 * check base.GetGatewayId() first and throw GatewayException 593 for other gateways. Names that no
 * branch matches go to base.ProcessSetting.
 */
using System;

namespace PaymentGateway
{
	internal partial class GatewayTransaction : GatewayConfigurator
	{
		/// <summary>
		/// Branches are tried strictly in order, and the first request.P call that returns true
		/// decides the result. Every test is a separate request.P call, so a name near the end of
		/// the chain, or one that matches nothing, is compared against every earlier name first.
		/// </summary>
		protected internal override string ProcessSetting(FieldRequest request)
		{
			if (request.P("3DSDSTransactionId")) {
				if (request.K()) {
					return qw();
				} else {
					// The write path always answers with an empty string, whatever OE does with
					// the value, so a caller never gets the passed text back from this method.
					OE(request.h());
					return "";
				}
			} else if (request.P("3DSEnrollmentStatus")) {
				if (request.K()) {
					return qy();
				} else {
					OL(request.h());
					return "";
				}
			} else if (request.P("3DSVersion")) {
				if (request.K()) {
					return qa();
				} else {
					OC(request.h());
					return "";
				}
			} else if (request.P("3DSAuthenticationStatus")) {
				if (request.K()) {
					return qd();
				} else {
					ON(request.h());
					return "";
				}
			} else if (request.P("3DSCAVV")) {
				if (request.K()) {
					return qM();
				} else {
					OK(request.h());
					return "";
				}
			} else if (request.P("3DSECI")) {
				if (request.K()) {
					return qk();
				} else {
					VA(request.h());
					return "";
				}
			} else if (request.P("3DSXID")) {
				if (request.K()) {
					return qj();
				} else {
					Vs(request.h());
					return "";
				}
			} else if (request.P("AllowPartialAuths")) {
				if (request.K()) {
					return GetHeaders() ? "True" : "False";
				} else {
					// The call-then-return form on one line recurs in every boolean branch below,
					// always with request.N() as the argument.
					sA(request.N()); return "";
				}
			} else if (request.P("ApplePayData")) {
				if (request.K()) {
					return F();
				} else {
					ss(request.h());
					return "";
				}
			} else if (request.P("ApplePayDescriptor")) {
				if (request.K()) {
					return GetHashAlgorithm();
				} else {
					sX(request.h());
					return "";
				}
			} else if (request.P("AuthenticationStatus")) {
				if (request.K()) {
					return qd();
				} else {
					ON(request.h());
					return "";
				}
			} else if (request.P("CardholderPresentCode")) {
				if (request.K()) {
					return Lr();
				} else {
					sT(request.h());
					return "";
				}
			} else if (request.P("CardLast4Digits")) {
				if (request.K()) {
					return o();
				} else {
					Bt(request.h());
					return "";
				}
			} else if (request.P("CardIssueNumber")) {
				if (request.K()) {
					return LL();
				} else {
					sq(request.h());
					return "";
				}
			} else if (request.P("CardStartMonth")) {
				if (request.K()) {
					return LT();
				} else {
					sm(request.h());
					return "";
				}
			} else if (request.P("CardStartYear")) {
				if (request.K()) {
					return LS();
				} else {
					sw(request.h());
					return "";
				}
			} else if (request.P("CardToken")) {
				if (request.K()) {
					return m();
				} else {
					a(request.h());
					return "";
				}
			} else if (request.P("CAVV")) {
				if (request.K()) {
					return qM();
				} else {
					OK(request.h());
					return "";
				}
			} else if (request.P("CAVVResponse")) {
				// CAVVResponse, like AuthNetCIMProfileResponse and FDMSCurrentBalance later on,
				// does nothing when request.K() is false: no member is called and an empty string
				// comes back.
				if (request.K()) {
					return qv();
				} else {
					return "";
				}
			} else if (request.P("ConvenienceFee")) {
				if (request.K()) {
					return LI();
				} else {
					sO(request.h());
					return "";
				}
			} else if (request.P("DynamicDescriptor")) {
				if (request.K()) {
					return LN();
				} else {
					sj(request.h());
					return "";
				}
			} else if (request.P("ECI")) {
				if (request.K()) {
					return qk();
				} else {
					VA(request.h());
					return "";
				}
			} else if (request.P("MerchantCode")) {
				if (request.K()) {
					return LB();
				} else {
					sN(request.h());
					return "";
				}
			} else if (request.P("OtherHeaders")) {
				if (request.K()) {
					return LP();
				} else {
					sf(request.h());
					return "";
				}
			} else if (request.P("PKPaymentToken")) {
				if (request.K()) {
					return LC();
				} else {
					sK(request.h());
					return "";
				}
			} else if (request.P("QBXMLAggregate")) {
				// Only the request.K() case returns here, with the text produced by
				// BuildCreditCardXml.
				if (request.K()) {
					return BuildCreditCardXml();
				}
			} else if (request.P("ResponseCardNumber")) {
				if (request.K()) {
					return Lx();
				} else {
					sp(request.h());
					return "";
				}
			} else if (request.P("ResponseCardType")) {
				if (request.K()) {
					return Lu();
				} else {
					sU(request.h());
					return "";
				}
			} else if (request.P("SurchargeAmount")) {
				if (request.K()) {
					return Lw();
				} else {
					sG(request.h());
					return "";
				}
			} else if (request.P("TipAmount")) {
				if (request.K()) {
					return Ly();
				} else {
					sE(request.h());
					return "";
				}
			} else if (request.P("UserId")) {
				if (request.K()) {
					return La();
				} else {
					sr(request.h());
					return "";
				}
			} else if (request.P("UserPassword")) {
				if (request.K()) {
					return Ld();
				} else {
					sY(request.h());
					return "";
				}
			} else if (request.P("ValidateCardNumber")) {
				if (request.K()) {
					return cardInfo.y() ? "False" : "True";
				}
				if (!request.N()) {
					cardInfo.d(true);
				} else {
					cardInfo.d(false);
				}
				return "";
			} else if (request.P("XID")) {
				if (request.K()) {
					return qj();
				} else {
					Vs(request.h());
					return "";
				}
			} else if (request.P("APSRequestType")) {
				// Enum-style branches such as this build their read result as "" +
				// ApsRequestType(), so the returned text is the value's string form. They take the
				// new value from request.i() rather than request.h().
				if (request.K()) {
					return "" + ApsRequestType();
				} else {
					SetApsRequestType(request.i());
					return "";
				}
			} else if (request.P("AuthNetBillToCompany")) {
				if (request.K()) {
					return Lv();
				} else {
					sL(request.h());
					return "";
				}
			} else if (request.P("AuthNetShipToCompany")) {
				if (request.K()) {
					return Lk();
				} else {
					sC(request.h());
					return "";
				}
			} else if (request.P("AuthNetCIMPaymentProfileId")) {
				if (request.K()) {
					return Lj();
				} else {
					sZ(request.h());
					return "";
				}
			} else if (request.P("AuthNetCIMProfileId")) {
				if (request.K()) {
					return Lg();
				} else {
					XA(request.h());
					return "";
				}
			} else if (request.P("AuthNetCIMProfileResponse")) {
				if (request.K()) {
					return Lz();
				} else {
					return "";
				}
			} else if (request.P("AuthNetCIMShippingAddressId")) {
				if (request.K()) {
					return LF();
				} else {
					XX(request.h());
					return "";
				}
			} else if (request.P("AuthNetCreateCIMProfile")) {
				// Same boolean form as AllowPartialAuths, this time using Tr for reading and XT
				// for writing.
				if (request.K()) {
					return Tr() ? "True" : "False";
				} else {
					XT(request.N()); return "";
				}
			} else if (request.P("AuthNetCryptogram")) {
				if (request.K()) {
					return TL();
				} else {
					Xq(request.h());
					return "";
				}
			} else if (request.P("AuthNetCustomerType")) {
				if (request.K()) {
					return "" + AuthNetCustomerType();
				} else {
					SetAuthNetCustomerType(request.i());
					return "";
				}
			} else if (request.P("AuthNetSolutionId")) {
				if (request.K()) {
					return TS();
				} else {
					Xw(request.h());
					return "";
				}
			} else if (request.P("AuthNetSplitTenderId")) {
				if (request.K()) {
					return TI();
				} else {
					XO(request.h());
					return "";
				}
			} else if (request.P("AuthNetTokenizedCard")) {
				if (request.K()) {
					return TH();
				} else {
					XV(request.h());
					return "";
				}
			} else if (request.P("BamboraPasscode")) {
				if (request.K()) {
					return TO();
				} else {
					XI(request.h());
					return "";
				}
			} else if (request.P("BarclayKeepTransactionOpen")) {
				if (request.K()) {
					return Tq() ? "True" : "False";
				} else {
					Xd(request.N()); return "";
				}
			} else if (request.P("BarclayPartialRefund")) {
				// The gateway check comes before the request.K() test, so both reading and writing
				// throw GatewayException 593 unless base.GetGatewayId() is 69 or 29.
				if (!(base.GetGatewayId() == 69 || base.GetGatewayId() == 29)) {
					throw new GatewayException(593, "The BarclayPartialRefund configuration setting is only available for the Barclay and Ingenico gateways.");
				}
				if (request.K()) {
					// Index 3 of Retries is also used by SagePayRepeat. The read reports "True"
					// only when o(Retries.G(3), "RFD") gives 0, so any other content, "RFS"
					// included, reads as "False".
					if (o(Retries.G(3), "RFD") == 0) {
						return "True";
					}
					return "False";
				} else if (request.N()) {
					Retries.d(3, "RFD");
				} else {
					Retries.d(3, "RFS");
				}
				return "";
			} else if (request.P("BluePayMasterId")) {
				if (request.K()) {
					return handler038.K();
				} else {
					handler038.P(request.h());
					return "";
				}
			} else if (request.P("BluePayUpdate")) {
				if (request.K()) {
					return TN() ? "True" : "False";
				} else {
					Xh(request.N()); return "";
				}
			} else if (request.P("BlueSnapEnterpriseUdfs")) {
				if (request.K()) {
					return TB();
				} else {
					Xj(request.h());
					return "";
				}
			} else if (request.P("BlueSnapGetToken")) {
				// Reading this name builds an ApiRequest that uses the merchant password from
				// base.GetMerchantPassword() and the URL assembled below. Writing it calls nothing
				// and returns an empty string.
				if (request.K()) {
					TextBuffer data = new TextBuffer();
					TextBuffer formData = new TextBuffer();
					data.P("https://" + (GetTestMode() ? "sandbox" : "ws") + ".bluesnap.com/services/2/payment-fields-tokens/");
					ApiRequest http = new ApiRequest(null, this);
					http.Sy(i());
					http.Sx(base.GetMerchantPassword());
					http.pn(data.K());
					// The returned text starts from what HttpHeaders.W gives for http.vL() and the
					// "Location" name. formData.E is then called with the same URL held in data
					// and an empty string, and formData.K() is returned.
					formData.P(HttpHeaders.W(http.vL(), "Location"));
					formData.E(data.K(), "");
					return formData.K();
				} else {
					return "";
				}
			} else if (request.P("BlueSnapRetrieveTransaction")) {
				// Unlike the paired branches, this one runs ExecuteTransaction whatever
				// request.K() returns, and it accepts only gateway 104. A passed value reaches T
				// only when request.K() is false and ((StringHelper)this).N gives more than 0 for
				// request.h().
				if (base.GetGatewayId() != 104) {
					throw new GatewayException(593, "BlueSnapRetrieveTransaction is only available for the BlueSnap gateway.");
				}
				try {
					// IsReferenceOnly is true only for the try block, and the finally clears it
					// even if ExecuteTransaction or handler008.P throws.
					IsReferenceOnly = true;
					// counter018 is set to -1 before ExecuteTransaction here and in the ExPay,
					// MonerisAddVault, SagePay token and Shift4GetAccessToken branches. None of
					// these branches sets it back afterwards.
					counter018 = -1;
					if (!request.K() && ((StringHelper)this).N(request.h()) > 0) {
						T(request.h());
					}
					ExecuteTransaction();
					// handler008.P receives response.z() only after ExecuteTransaction returns
					// normally; an exception skips straight to the finally.
					handler008.P(response.z());
				} finally {
					IsReferenceOnly = false;
				}
				return "";
			} else if (request.P("BlueSnapTransactionMetaData")) {
				if (request.K()) {
					return TP();
				} else {
					XN(request.h());
					return "";
				}
			} else if (request.P("ConvergeTokenMode")) {
				if (request.K()) {
					return "" + ConvergeTokenMode();
				} else {
					SetConvergeTokenMode(request.i());
					return "";
				}
			} else if (request.P("CustomerProfileId")) {
				if (request.K()) {
					return Tu();
				} else {
					Xp(request.h());
					return "";
				}
			} else if (request.P("CyberSourceAuthToken")) {
				if (request.K()) {
					return TC();
				} else {
					XU(request.h());
					return "";
				}
			} else if (request.P("CyberSourceProfileID")) {
				if (request.K()) {
					return Tw();
				} else {
					XK(request.h());
					return "";
				}
			} else if (request.P("CyberSourceVoidMode")) {
				// flag007 true reads as "Reverse" and false as "Void". On write, request.h() is
				// checked with o against "Reverse" and then "Void". A value that gives 0 for
				// neither throws GatewayException 593 and leaves flag007 unchanged.
				if (request.K()) {
					return flag007 ? "Reverse" : "Void";
				}
				if (o(request.h(), "Reverse") == 0) {
					flag007 = true;
				} else if (o(request.h(), "Void") == 0) {
					flag007 = false;
				} else {
					throw new GatewayException(593, "Unknown config setting.");
				}
				return "";
			} else if (request.P("CyberSourceXMLEscape")) {
				if (request.K()) {
					return Ty() ? "True" : "False";
				} else {
					XG(request.N()); return "";
				}
			} else if (request.P("PayWiserEMerchantPay")) {
				if (request.K()) {
					return Ta() ? "True" : "False";
				} else {
					XE(request.N()); return "";
				}
			} else if (request.P("DataCash3DSCardholderRegistered")) {
				if (request.K()) {
					return Td();
				} else {
					Xr(request.h());
					return "";
				}
			} else if (request.P("DataCashAuthOnlyFinality")) {
				if (request.K()) {
					return TM();
				}
				// Writing has three outcomes. When ((StringHelper)this).N gives 0 for request.h(),
				// XY gets an empty string. Otherwise XY gets lowercase "true" or "false" from
				// request.N(), unlike the capitalised "True"/"False" most branches return.
				if (((StringHelper)this).N(request.h()) == 0) {
					XY("");
				} else {
					XY(request.N() ? "true" : "false");
				}
				return "";
			} else if (request.P("DataCashExtendedPolicyAggregate")) {
				if (request.K()) {
					return Tv();
				} else {
					Xb(request.h());
					return "";
				}
			} else if (request.P("ExPayGetMethods")) {
				// Both ExPay action names ignore request.K() and run ExecuteTransaction with
				// counter005 set: 1 here and 2 for ExPayGetStatus. The finally puts it back to 0
				// whether or not the call throws.
				try {
					counter005 = 1;
					counter018 = -1;
					ExecuteTransaction();
				}  finally {
					counter005 = 0;
				}
				return "";
			} else if (request.P("ExPayGetStatus")) {
				try {
					counter005 = 2;
					counter018 = -1;
					ExecuteTransaction();
				} finally {
					counter005 = 0;
				}
				return "";
			} else if (request.P("ExPayPaymentId")) {
				if (request.K()) {
					return Tg();
				} else {
					XL(request.h());
					return "";
				}
			} else if (request.P("ExPayServiceId")) {
				if (request.K()) {
					return TF();
				} else {
					XC(request.h());
					return "";
				}
			} else if (request.P("FDMSCurrentBalance")) {
				if (request.K()) {
					return Tz();
				} else {
					return "";
				}
			} else if (request.P("FDMSGiftCardTransactionType")) {
				if (request.K()) {
					return "" + FdmsGiftCardTransactionType();
				} else {
					SetFdmsGiftCardTransactionType(request.i());
					return "";
				}
			} else if (request.P("FDMSKeyID")) {
				if (request.K()) {
					return SL();
				} else {
					TX(request.h());
					return "";
				}
			} else if (request.P("FDMSProcessGiftCard")) {
				if (request.K()) {
					return ST() ? "True" : "False";
				} else {
					TT(request.N()); return "";
				}
			} else if (request.P("FDMSTransArmorToken")) {
				if (request.K()) {
					return SS();
				} else {
					Tq(request.h());
					return "";
				}
			} else if (request.P("FDMSWalletProviderId")) {
				if (request.K()) {
					return SI();
				} else {
					Tm(request.h());
					return "";
				}
			} else if (request.P("GlobalIrisRefundPassword")) {
				if (request.K()) {
					return SH();
				} else {
					Tw(request.h());
					return "";
				}
			} else if (request.P("GlobalPayrollCreateToken")) {
				// flag011 is true only while this ExecuteTransaction runs. The finally block
				// resets it whether the call returns or throws.
				try {
					flag011 = true;
					ExecuteTransaction();
				} finally {
					flag011 = false;
				}
				return "";
			} else if (request.P("GlobalPayrollToken")) {
				if (request.K()) {
					return SO();
				} else {
					TO(request.h());
					return "";
				}
			} else if (request.P("GoEMerchantUseGatewayId")) {
				if (request.K()) {
					return Sq() ? "True" : "False";
				} else {
					TV(request.N()); return "";
				}
			} else if (request.P("HeartlandReversalAmount")) {
				if (request.K()) {
					return SE();
				} else {
					TI(request.h());
					return "";
				}
			} else if (request.P("HeartlandShipDay")) {
				// HeartlandShipDay and HeartlandShipMonth follow the enum-style form: reading
				// concatenates SN() or SB() with an empty string, and writing passes request.i()
				// on.
				if (request.K()) {
					return "" + SN();
				} else {
					Td(request.i());
					return "";
				}
			} else if (request.P("HeartlandShipMonth")) {
				if (request.K()) {
					return "" + SB();
				} else {
					Th(request.i());
					return "";
				}
			} else if (request.P("HeartlandTokenMapping")) {
				if (request.K()) {
					return "" + HeartlandTokenMapping();
				} else {
					SetHeartlandTokenMapping(request.i());
					return "";
				}
			} else if (request.P("AdyenShopperInteraction")) {
				if (request.K()) {
					return "" + AdyenShopperInteraction();
				} else {
					SetAdyenShopperInteraction(request.i());
					return "";
				}
			} else if (request.P("HeartlandTokenValue")) {
				if (request.K()) {
					return Sx();
				} else {
					TN(request.h());
					return "";
				}
			} else if (request.P("LitleAdvancedFraudChecksId")) {
				if (request.K()) {
					return Su();
				} else {
					Tf(request.h());
					return "";
				}
			} else if (request.P("LitleCustomBillingAggregate")) {
				if (request.K()) {
					return SC();
				} else {
					Tp(request.h());
					return "";
				}
			} else if (request.P("MerchantPartnersLast4Digits")) {
				if (request.K()) {
					return Sw();
				} else {
					TU(request.h());
					return "";
				}
			} else if (request.P("MerchantPartnersProfileId")) {
				if (request.K()) {
					return Sy();
				} else {
					TK(request.h());
					return "";
				}
			} else if (request.P("MerchantPartnersReaderType")) {
				if (request.K()) {
					return "" + MerchantPartnersReaderType();
				} else {
					SetMerchantPartnersReaderType(request.i());
					return "";
				}
			} else if (request.P("MerchantESolutionsAccountDataSource")) {
				if (request.K()) {
					return Sd();
				} else {
					TE(request.h());
					return "";
				}
			} else if (request.P("MerchantESolutionsCardOnFile")) {
				if (request.K()) {
					return SM() ? "True" : "False";
				} else {
					Tr(request.N()); return "";
				}
			} else if (request.P("MerchantESolutionsMerchantInitiated")) {
				if (request.K()) {
					return Sv() ? "True" : "False";
				} else {
					TY(request.N()); return "";
				}
			} else if (request.P("MerchantESolutionsMotoECommerceInd")) {
				if (request.K()) {
					return Sk();
				} else {
					Tb(request.h());
					return "";
				}
			} else if (request.P("MerchantESolutionsToken")) {
				if (request.K()) {
					return Sj();
				} else {
					TL(request.h());
					return "";
				}
			} else if (request.P("MerchantESolutionsTokenizeCard")) {
				if (request.K()) {
					return Sg() ? "True" : "False";
				} else {
					TC(request.N()); return "";
				}
			} else if (request.P("MetrobankLocale")) {
				if (request.K()) {
					return SF();
				} else {
					TZ(request.h());
					return "";
				}
			} else if (request.P("MetrobankReturnURL")) {
				if (request.K()) {
					return Sz();
				} else {
					qA(request.h());
					return "";
				}
			} else if (request.P("MetrobankThreePartyRequest")) {
				if (request.K()) {
					return Ir() ? "True" : "False";
				} else {
					qs(request.N()); return "";
				}
			} else if (request.P("MetrobankThreePartyResponse")) {
				// Reading goes through IL(), while writing runs a full transaction. The value goes
				// to qX first, then the gateway ID is switched and ExecuteTransaction runs.
				if (request.K()) {
					return IL();
				} else {
					qX(request.h());
					// The gateway ID set here is not restored afterwards, so later settings that
					// test base.GetGatewayId() see 112.
					SetGatewayId(112);
					ExecuteTransaction();
					// qX receives an empty string only after ExecuteTransaction returns without
					// throwing.
					qX("");
					return "";
				}
			} else if (request.P("MetrobankVoidType")) {
				if (request.K()) {
					return "" + MetrobankVoidType();
				} else {
					SetMetrobankVoidType(request.i());
					return "";
				}
			} else if (request.P("MITAESSeedId")) {
				if (request.K()) {
					return IS();
				} else {
					qq(request.h());
					return "";
				}
			} else if (request.P("MITBranchID")) {
				if (request.K()) {
					return II();
				} else {
					qm(request.h());
					return "";
				}
			} else if (request.P("MITCompanyID")) {
				if (request.K()) {
					return IH();
				} else {
					qw(request.h());
					return "";
				}
			} else if (request.P("MITCountry")) {
				if (request.K()) {
					return IO();
				} else {
					qO(request.h());
					return "";
				}
			} else if (request.P("MITEncryptionAlgorithm")) {
				if (request.K()) {
					return "" + MitEncryptionAlgorithm();
				} else {
					SetMitEncryptionAlgorithm(request.i());
					return "";
				}
			} else if (request.P("MITEncryptionKey")) {
				if (request.K()) {
					return IE();
				} else {
					qI(request.h());
					return "";
				}
			} else if (request.P("MITRecurring")) {
				if (request.K()) {
					return IN() ? "True" : "False";
				} else {
					qd(request.N()); return "";
				}
			} else if (request.P("MITTPOperation")) {
				if (request.K()) {
					return IB();
				} else {
					qh(request.h());
					return "";
				}
			} else if (request.P("MonerisNVPAPI")) {
				if (request.K()) {
					return IP() ? "True" : "False";
				}
				// Reading through IP() is not limited by gateway; only writing checks the ID. Each
				// Moneris ID has a partner 1000 higher. Example: gateway 1025 with request.N()
				// false becomes 25, and gateway 52 with true becomes 1052. Any other gateway
				// throws before qj is called.
				bool isEnabled = request.N();
				if (base.GetGatewayId() == 25 || base.GetGatewayId() == 1025) {
					SetGatewayId(isEnabled ? 1025 : 25);
				} else if (base.GetGatewayId() == 52 || base.GetGatewayId() == 1052) {
					SetGatewayId(isEnabled ? 1052 : 52);
				} else {
					throw new GatewayException(593, "MonerisNVPAPI is only available for Moneris and MonerisUSA gateways.");
				}
				qj(isEnabled);
				return "";
			} else if (request.P("MonerisAddVault")) {
				try {
					// transactionAction is 1 only while this ExecuteTransaction runs and returns
					// to 0 in the finally. request.K() is never consulted, so reading this name
					// also runs the transaction.
					transactionAction = 1;
					counter018 = -1;
					ExecuteTransaction();
				} finally {
					transactionAction = 0;
				}
				return "";
			} else if (request.P("MonerisParseNVPResponse")) {
				// The base IDs 25 and 52 and their NVP variants 1025 and 1052 are accepted here,
				// so this setting works whether or not MonerisNVPAPI has been enabled.
				if (!(base.GetGatewayId() == 25 || base.GetGatewayId() == 52 || base.GetGatewayId() == 1025 || base.GetGatewayId() == 1052)) {
					throw new GatewayException(593, "MonerisParseNVPResponse is only available for Moneris and MonerisUSA gateways.");
				}
				// request.h() goes to ParseResponse2 without any request.K() test, so this name
				// acts the same however it is used.
				ParseResponse2(request.h());
				return "";
			} else if (request.P("MyVirtualMerchantTransactionType")) {
				if (request.K()) {
					return Ix();
				} else {
					qN(request.h());
					return "";
				}
			} else if (request.P("MyVirtualMerchantUserId")) {
				if (request.K()) {
					return Iu();
				} else {
					qf(request.h());
					return "";
				}
			} else if (request.P("NetbanxAccountNumber")) {
				if (request.K()) {
					return IC();
				} else {
					qp(request.h());
					return "";
				}
			} else if (request.P("NetBillingVersion")) {
				if (request.K()) {
					return Iw();
				} else {
					qU(request.h());
					return "";
				}
			} else if (request.P("OrbitalAuthReversal")) {
				if (request.K()) {
					return Iy() ? "True" : "False";
				} else {
					qK(request.N()); return "";
				}
			} else if (request.P("OrbitalConnectionPassword")) {
				if (request.K()) {
					return Ia();
				} else {
					qG(request.h());
					return "";
				}
			} else if (request.P("OrbitalConnectionUsername")) {
				if (request.K()) {
					return Id();
				} else {
					qE(request.h());
					return "";
				}
			} else if (request.P("OrbitalCustomerProfileFromOrderInd")) {
				if (request.K()) {
					return IM();
				} else {
					qr(request.h());
					return "";
				}
			} else if (request.P("OrbitalCustomerProfileId")) {
				if (request.K()) {
					return Iv();
				} else {
					qY(request.h());
					return "";
				}
			} else if (request.P("OrbitalCustomerProfileOrderOverrideInd")) {
				if (request.K()) {
					return Ik();
				} else {
					qb(request.h());
					return "";
				}
			} else if (request.P("OrbitalDigitalTokenCryptogram")) {
				if (request.K()) {
					return Ij();
				} else {
					qL(request.h());
					return "";
				}
			} else if (request.P("OrbitalDPANIndicator")) {
				if (request.K()) {
					return Ig();
				} else {
					qC(request.h());
					return "";
				}
			} else if (request.P("OrbitalTxRefIdx")) {
				if (request.K()) {
					return IF();
				} else {
					qZ(request.h());
					return "";
				}
			} else if (request.P("OrbitalVoidAdjustedAmount")) {
				if (request.K()) {
					return Iz();
				} else {
					mA(request.h());
					return "";
				}
			} else if (request.P("PayDirectConvenienceFee")) {
				if (request.K()) {
					return LI();
				} else {
					sO(request.h());
					return "";
				}
			} else if (request.P("PayDirectMerchantAmount")) {
				if (request.K()) {
					return Hr();
				} else {
					ms(request.h());
					return "";
				}
			} else if (request.P("PayDirectSettleMerchantCode")) {
				if (request.K()) {
					return HL();
				} else {
					mX(request.h());
					return "";
				}
			} else if (request.P("PayFlowProToken")) {
				if (request.K()) {
					return HT();
				} else {
					mT(request.h());
					return "";
				}
			} else if (request.P("PayFlowProInquiry")) {
				// Only gateway 6 is accepted. IsInquiry is true for the call and reset in the
				// finally. T receives request.h() only when request.K() is false and
				// ((StringHelper)this).N gives more than 0 for it.
				if (!(base.GetGatewayId() == 6)) {
					throw new GatewayException(593, "The PayFlowProInquiry configuration setting is only available for the PayFlowPro gateway.");
				}
				try {
					IsInquiry = true;
					if (!request.K() && ((StringHelper)this).N(request.h()) > 0) {
						T(request.h());
					}
					ExecuteTransaction();
				} finally {
					IsInquiry = false;
				}
				return "";
			} else if (request.P("PayFlowProUpload")) {
				if (!(base.GetGatewayId() == 6)) {
					throw new GatewayException(593, "The PayFlowProUpload configuration setting is only available for the PayFlowPro gateway.");
				}
				try {
					// Same gateway 6 restriction as PayFlowProInquiry, but IsListing is the flag
					// set for the call and nothing is passed to T.
					IsListing = true;
					ExecuteTransaction();
				} finally {
					IsListing = false;
				}
				return "";
			} else if (request.P("PayJunctionUpdateAmount")) {
				if (request.K()) {
					return HS() ? "True" : "False";
				} else {
					mq(request.N()); return "";
				}
			} else if (request.P("PaymentWorkSuiteClientCode")) {
				if (request.K()) {
					return HI();
				} else {
					mm(request.h());
					return "";
				}
			} else if (request.P("PaymentWorkSuiteLocationCode")) {
				if (request.K()) {
					return HH();
				} else {
					mw(request.h());
					return "";
				}
			} else if (request.P("PaymentWorkSuiteMerchantCode")) {
				if (request.K()) {
					return HO();
				} else {
					mO(request.h());
					return "";
				}
			} else if (request.P("PayPointFreedomAPI")) {
				if (request.K()) {
					return Hq() ? "True" : "False";
				}
				// The Freedom variant of each gateway is a separate ID offset by 1000. Example: 58
				// becomes 1058 when enabled, and 1058 goes back to 58 when disabled.
				if (base.GetGatewayId() == 58 || base.GetGatewayId() == 1058) {
					SetGatewayId(request.N() ? 1058 : 58);
				} else if (base.GetGatewayId() == 47 || base.GetGatewayId() == 1047) {
					SetGatewayId(request.N() ? 1047 : 47);
				} else {
					throw new GatewayException(593, "PayPointAPI is only available for PayPoint and SECPay gateways.");
				}
				// mV is reached only after one of the two ID pairs matched. For any other gateway
				// the exception is thrown first, so neither SetGatewayId nor mV runs. Reading
				// through Hq() is not checked against the gateway.
				mV(request.N());
				return "";
			} else if (request.P("PayTraceAddPurchaseCardData")) {
				if (!(base.GetGatewayId() == 70)) {
					throw new GatewayException(593, "The PayTraceAddPurchaseCardData configuration setting is only available for the PayTrace gateway.");
				}
				try {
					// Only gateway 70 is accepted and a value is required. When request.K() is
					// true, or ((StringHelper)this).N gives 0 or less, the exception is thrown
					// inside the try, so flag024 is still reset and ExecuteTransaction never runs.
					// Reading this name therefore always throws.
					flag024 = true;
					if (!request.K() && ((StringHelper)this).N(request.h()) > 0) {
						T(request.h());
					} else {
						throw new GatewayException(593, "The PayTraceAddPurchaseCardData configuration setting requires that you specify a TransactionID value.");
					}
					ExecuteTransaction();
				} finally {
					flag024 = false;
				}
				return "";
			} else if (request.P("PayTraceIntegratorID")) {
				if (request.K()) {
					return HE();
				} else {
					mI(request.h());
					return "";
				}
			} else if (request.P("PayvisionTransactionGuid")) {
				if (request.K()) {
					return HN();
				} else {
					md(request.h());
					return "";
				}
			} else if (request.P("SagePayCreateToken")) {
				try {
					// counter015 is 1 for token creation here and 2 for SagePayRemoveToken; each
					// finally returns it to 0, and neither branch checks request.K().
					counter015 = 1;
					counter018 = -1;
					ExecuteTransaction();
				} finally {
					counter015 = 0;
				}
				return "";
			} else if (request.P("SagePayRemoveToken")) {
				try {
					counter015 = 2;
					counter018 = -1;
					// cardInfo.q() sits inside the try before ExecuteTransaction, so counter015 is
					// reset even if q throws.
					cardInfo.q();
					ExecuteTransaction();
				} finally {
					counter015 = 0;
				}
				return "";
			} else if (request.P("PhoeniXGateProcessRecurringCredit") || request.P("RepayProcessRecurringCredit") || request.P("BASYSProcessRecurringCredit")) {
				if (request.K()) {
					return HB() ? "True" : "False";
				} else {
					mh(request.N()); return "";
				}
			} else if (request.P("PhoeniXGateProcessTokenCredit") || request.P("RepayProcessTokenCredit") || request.P("BASYSProcessTokenCredit")) {
				if (request.K()) {
					return HP() ? "True" : "False";
				} else {
					mj(request.N()); return "";
				}
			} else if (request.P("PhoeniXGateTokenMode") || request.P("RepayTokenMode") || request.P("BASYSTokenMode")) {
				if (request.K()) {
					return "" + TokenMode();
				} else {
					SetTokenMode(request.i());
					return "";
				}
			} else if (request.P("PhoeniXGateVoidMode") || request.P("RepayVoidMode") || request.P("BASYSVoidMode")) {
				if (request.K()) {
					return "" + VoidMode();
				} else {
					SetVoidMode(request.i());
					return "";
				}
			} else if (request.P("PhoeniXGateToken") || request.P("RepayToken") || request.P("BASYSToken")) {
				if (request.K()) {
					return HC();
				} else {
					mp(request.h());
					return "";
				}
			} else if (request.P("PayWiserTokenReferenceId")) {
				if (request.K()) {
					return Hw();
				} else {
					mU(request.h());
					return "";
				}
			} else if (request.P("PayWiserReserveReferenceId")) {
				if (request.K()) {
					return Hy();
				} else {
					mK(request.h());
					return "";
				}
			} else if (request.P("PayWiserCaptureReferenceId")) {
				if (request.K()) {
					return Ha();
				} else {
					mG(request.h());
					return "";
				}
			} else if (request.P("PayWiserCardToken")) {
				if (request.K()) {
					return Hd();
				} else {
					mE(request.h());
					return "";
				}
			} else if (request.P("PayWiserTokenizeCard")) {
				if (request.K()) {
					return HM() ? "True" : "False";
				} else {
					mr(request.N()); return "";
				}
			} else if (request.P("PhoeniXGateCardInfoKey") || request.P("RepayCardInfoKey") || request.P("BASYSCardInfoKey")) {
				if (request.K()) {
					return Hv();
				} else {
					mY(request.h());
					return "";
				}
			} else if (request.P("PPSPaymentToken")) {
				if (request.K()) {
					return Hk();
				} else {
					mb(request.h());
					return "";
				}
			} else if (request.P("QBMSMobile")) {
				if (request.K()) {
					return Hj() ? "True" : "False";
				} else {
					mL(request.N()); return "";
				}
			} else if (request.P("QBPaymentsMobile")) {
				if (request.K()) {
					return Hg() ? "True" : "False";
				} else {
					mC(request.N()); return "";
				}
			} else if (request.P("SagePayRequestToken")) {
				if (request.K()) {
					return HF() ? "True" : "False";
				} else {
					mZ(request.N()); return "";
				}
			} else if (request.P("SagePayStoreToken")) {
				if (request.K()) {
					return Hz() ? "True" : "False";
				} else {
					wA(request.N()); return "";
				}
			} else if (request.P("SagePayToken")) {
				if (request.K()) {
					return OL();
				} else {
					ws(request.h());
					return "";
				}
			} else if (request.P("VeritasVoidRefundReasonId")) {
				if (request.K()) {
					return "" + VoidReasonId();
				} else {
					SetVoidReasonId(request.i());
					return "";
				}
			} else if (request.P("Shift4AuthToken")) {
				if (request.K()) {
					return OS();
				} else {
					wT(request.h());
					return "";
				}
			} else if (request.P("Shift4ClientGuid")) {
				if (request.K()) {
					return Oq();
				} else {
					wq(request.h());
					return "";
				}
			} else if (request.P("Shift4GetAccessToken")) {
				try {
					// accessMode is 1 only for this ExecuteTransaction and goes back to 0 in the
					// finally, even if the call throws.
					accessMode = 1;
					counter018 = -1;
					ExecuteTransaction();
				} finally {
					accessMode = 0;
				}
				return "";
			} else if (request.P("Shift4InterfaceName")) {
				if (request.K()) {
					return OE();
				} else {
					wm(request.h());
					return "";
				}
			} else if (request.P("Shift4InterfaceVersion")) {
				if (request.K()) {
					return ON();
				} else {
					ww(request.h());
					return "";
				}
			} else if (request.P("SquareAdditionalRecipients")) {
				if (request.K()) {
					return OB();
				} else {
					wO(request.h());
					return "";
				}
			} else if (request.P("SquareApplicationFee")) {
				if (request.K()) {
					return OP();
				} else {
					wV(request.h());
					return "";
				}
			} else if (request.P("SquareCustomerCardId")) {
				if (request.K()) {
					return Ou();
				} else {
					wI(request.h());
					return "";
				}
			} else if (request.P("SquareIdempotencyKey")) {
				if (request.K()) {
					return OC();
				} else {
					wd(request.h());
					return "";
				}
			} else if (request.P("SquareLocationId")) {
				if (request.K()) {
					return Oy();
				} else {
					wh(request.h());
					return "";
				}
			} else if (request.P("SquareOrderId")) {
				if (request.K()) {
					return Oa();
				} else {
					wj(request.h());
					return "";
				}
			} else if (request.P("SquareTenderId")) {
				if (request.K()) {
					return Od();
				} else {
					wN(request.h());
					return "";
				}
			} else if (request.P("StripeApplicationFee")) {
				if (request.K()) {
					return Ov();
				} else {
					wf(request.h());
					return "";
				}
			} else if (request.P("StripeDestinationAccount")) {
				if (request.K()) {
					return OF();
				} else {
					wp(request.h());
					return "";
				}
			} else if (request.P("StripeDestinationAmount")) {
				if (request.K()) {
					return Oz();
				} else {
					wU(request.h());
					return "";
				}
			} else if (request.P("StripeOnBehalfOf")) {
				if (request.K()) {
					return qr();
				} else {
					wK(request.h());
					return "";
				}
			} else if (request.P("StripeRefundApplicationFee")) {
				if (request.K()) {
					return qL();
				} else {
					wG(request.h());
					return "";
				}
			} else if (request.P("StripeRefundReason")) {
				if (request.K()) {
					return qT();
				} else {
					wE(request.h());
					return "";
				}
			} else if (request.P("StripeRefundReverseTransfer")) {
				if (request.K()) {
					return qS();
				} else {
					wr(request.h());
					return "";
				}
			} else if (request.P("StripeShippingCarrier")) {
				if (request.K()) {
					return qI();
				} else {
					wY(request.h());
					return "";
				}
			} else if (request.P("StripeShippingTrackingNumber")) {
				if (request.K()) {
					return qH();
				} else {
					wb(request.h());
					return "";
				}
			} else if (request.P("StripeTransferGroup")) {
				if (request.K()) {
					return qO();
				} else {
					wL(request.h());
					return "";
				}
			} else if (request.P("StripeVersion")) {
				if (request.K()) {
					return qq();
				} else {
					wC(request.h());
					return "";
				}
			} else if (request.P("BankName") || request.P("VeritasBankName")) {
				if (request.K()) {
					return qE();
				} else {
					wZ(request.h());
					return "";
				}
			} else if (request.P("VeritasToken")) {
				if (request.K()) {
					return qN();
				} else {
					OX(request.h());
					return "";
				}
			} else if (request.P("VeritasEncryptionKey")) {
				if (request.K()) {
					return qB();
				} else {
					OT(request.h());
					return "";
				}
			} else if (request.P("SagePayRepeat")) {
				// Only gateway 55 passes. Both checks throw before Retries.d is called, so slot 3
				// keeps its content when either one fails. The ID check applies whatever
				// request.K() returns, because this branch never tests request.K().
				if (!(base.GetGatewayId() == 55)) {
					throw new GatewayException(593, "The SagePayRepeat configuration setting is only available for the SagePay gateway.");
				}
				if (((StringHelper)this).N(request.h()) == 0) {
					throw new GatewayException(593, "SagePayRepeat requires a previous TransactionID value to be specified.");
				}
				// The repeat runs with retry slot 3 set to "REPEAT". The finally block then always
				// writes "REFUND" into that slot, whether Refund succeeds or throws. The slot
				// is not restored to its earlier value, so after a repeat, BarclayPartialRefund
				// reads "False" until it is set again.
				Retries.d(3, "REPEAT");
				try {
					// The passed transaction ID goes to Refund together with the transaction
					// amount, so the repeat uses the same amount as ordinary authorizations.
					Refund(request.h(), GetTransactionAmount());
				} finally {
					Retries.d(3, "REFUND");
				}
				return "";
			} else if (request.P("SagePayUseAbort")) {
				if (request.K()) {
					return OT() ? "True" : "False";
				} else {
					wX(request.N()); return "";
				}
			} else if (request.P("USAEPayPerformVoidRelease")) {
				if (request.K()) {
					// Index 5 of Retries works like index 3 does for BarclayPartialRefund. Reading
					// is "True" only when o(Retries.G(5), "void:release") gives 0. Writing sends
					// "void:release" for true and "void" for false, and no gateway check guards
					// it.
					if (o(Retries.G(5), "void:release") == 0) {
						return "True";
					}
					return "False";
				} else if (request.N()) {
					Retries.d(5, "void:release");
				} else {
					Retries.d(5, "void");
				}
				return "";
			} else if (request.P("WorldpayOnlineToken")) {
				if (request.K()) {
					return qx();
				} else {
					Om(request.h());
					return "";
				}
			} else if (request.P("WorldpayOnlineTokenAction")) {
				// Reading always yields an empty string; only writing does anything, passing
				// request.i() to IL.
				if (!request.K()) {
					IL(request.i());
				}
				return "";
			} else if (request.P("WorldPayXMLInteractionType")) {
				if (request.K()) {
					return qu();
				} else {
					Od(request.h());
					return "";
				}
			} else if (request.P("WorldPayXMLSession")) {
				if (request.K()) {
					return qC();
				} else {
					Oh(request.h());
					return "";
				}
			}
			// Names not matched above continue to the base class's ProcessSetting with the same
			// request object, and its result is returned unchanged.
			return base.ProcessSetting(request);
		}
	}
}

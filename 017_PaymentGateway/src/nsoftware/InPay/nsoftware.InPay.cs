/*
 * Declares the option enumerations for the InPay namespace: image formats, a tax-exempt flag,
 * OAuth client and grant settings, proxy settings, and gateway selectors for recurring and retail
 * payments. Where a member has an explicit value, the members after it count up from that value by
 * one, so numbers that are skipped stay unassigned.
 */
namespace nsoftware.InPay
{
	/// <summary>
	/// ifTIFF and ifIOCA are 0 and 1; the explicit 20 restarts the count, so ifJFIF is 21 and
	/// ifJPEG2000 is 24, leaving 2 through 19 unused.
	/// </summary>
	public enum ImageFormats { ifTIFF, ifIOCA, ifPNG = 20, ifJFIF, ifSPIFF, ifJBIG, ifJPEG2000 }

	/// <summary>
	/// teNotProvided is 0, the default for an unset enum field, so an uninitialized value reads as
	/// not provided rather than true or false.
	/// </summary>
	public enum Level2TaxExempts { teNotProvided, teTrue, teFalse }

	public enum OauthClientProfiles { cfApplication, cfWebServer, cfDevice, cfMobile, cfBrowser, cfJWT }

	public enum OauthFollowRedirects { frNever, frAlways, frSameScheme }

	public enum OauthGrantTypes { ogtAuthorizationCode, ogtImplicit, ogtPassword, ogtClientCredentials }

	public enum ProxyAuthSchemes { authBasic, authDigest, authProprietary, authNone, authNtlm, authNegotiate }

	public enum ProxySSLTypes { psAutomatic, psAlways, psNever, psTunnel }

	public enum RecurringbillingGateways
	{
		/// <summary>
		/// rbgwEprocessing is 2 and rbgwITransact is set to 4, so 3 is unused; rbgwPayFlowPro at 6
		/// makes rbgwUSAePay 7.
		/// </summary>
		rbgwNoGateway, rbgwAuthorizeNet, rbgwEprocessing, rbgwITransact = 4, rbgwPayFlowPro = 6, rbgwUSAePay, rbgwPlugNPay = 8, rbgwPlanetPayment = 9, rbgwMerchantAnywhere = 15,
		rbgwSkipjack, rbgwOrbital = 23, rbgwLinkPoint, rbgwMoneris, rbgwNetworkMerchants = 28, rbgwPRIGate = 30, rbgwMerchantPartners, rbgwFirstData = 33, rbgwYourPay, rbgwACHPayments,
		rbgwForte, rbgwCyberSource, rbgwEway, rbgwChase = 41, rbgwNexCommerce, rbgwTransactionCentral = 44, rbgwMyVirtualMerchant = 49, rbgwMonerisUSA = 52, rbgwBambora, rbgwVerifi,
		rbgwQBMS = 61, rbgwLitle = 63, rbgwPayTrace = 70, rbgwOmniFund = 73, rbgwTransNationalBankcard, rbgwPayscape = 83, rbgwAuthorizeNetCIM = 85, rbgwWorldPayLink = 87, rbgwPaymentWorkSuite,
		rbgwFirstDataPayPoint = 90, rbgwConverge = 93, rbgwAuthorizeNetXML = 96, rbgwPhoeniXGate, rbgwRepay, rbgwPayWiser = 100, rbgwBlueSnap = 104, rbgwBASYS = 106, rbgwSquare = 108,
		rbgwNuvei = 110
	}

	/// <summary>
	/// Gateways that also appear in RecurringbillingGateways have the same number here, for example
	/// PayFlowPro is 6, QBMS is 61 and TransNationalBankcard is 74 in both.
	/// </summary>
	public enum RetailGateways
	{
		rgwNoGateway, rgwAuthorizeNet, rgwEprocessing, rgwITransact = 4, rgwNetBilling, rgwPayFlowPro, rgwUSAePay, rgwPlugNPay = 8, rgwPlanetPayment, rgwMPCS, rgwRTWare,
		rgwECX, rgwBankOfAmerica, rgwMerchantAnywhere = 15, rgwSkipjack, rgwTrustCommerce = 19, rgwPayFuse = 21, rgwLinkPoint = 24, rgwFastTransact = 27, rgwNetworkMerchants = 28,
		rgwPRIGate = 30, rgwMerchantPartners, rgwFirstData = 33, rgwYourPay, rgwACHPAyments, rgwForte, rgwCyberSource, rgwGoEMerchant = 39, rgwChase = 41, rgwNexCommerce,
		rgwTransactionCentral = 44, rgwSterling, rgwPayJunction, rgwMyVirtualMerchant = 49, rgwVerifi = 54, rgwMerchantESolutions = 56, rgwPayLeap, rgwWorldPayXML = 59, rgwProPay, rgwQBMS,
		rgwHeartland, rgwLitle, rgwBrainTree, rgwJetPay, rgwHSBC, rgwBluePay, rgwPayTrace = 70, rgwTransNationalBankcard = 74, rgwFirstDataE4 = 80, rgwBluefin = 82, rgwPayscape,
		rgwPayDirect, rgwWorldPayLink = 87, rgwPaymentWorkSuite, rgwFirstDataPayPoint = 90, rgwPayeezy = 94, rgwAuthorizeNetXML = 96, rgwPhoeniXGate, rgwRepay, rgwBASYS = 106,
		/// <summary>
		/// rgwShift4 follows 113 and so is 114, while rgwHeartlandPortico is set to 116, leaving
		/// 115 unassigned.
		/// </summary>
		rgwQBPayments = 113, rgwShift4, rgwHeartlandPortico = 116
	}
}

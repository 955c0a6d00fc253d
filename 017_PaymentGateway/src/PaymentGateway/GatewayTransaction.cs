/*
 * Holds the settings of one payment transaction in private and protected fields, and exposes each
 * one through a get/set method pair. Text settings live in TextBuffer instances: string getters
 * return whatever the buffer's K yields, and string setters return P's result unchanged. Integer
 * and boolean settings are plain fields; several integer setters throw a GatewayException before
 * storing a value outside their range. The constructor passes both arguments to
 * GatewayConfigurator, runs cq(0), keeps the activator when it is an ErrorListener, then runs
 * ResetState. AddFlags, FireError and Notify send incoming data to ResultBuffer, the saved
 * ErrorListener and ChunkString in turn.
 */
using System;
using System.Windows.Forms;

namespace PaymentGateway {
	internal partial class GatewayTransaction : GatewayConfigurator {

		/// <summary>
		/// Backs GetTestMode. SetTestMode writes it only after its support check passes, so true
		/// can be stored only when both base-class conditions in that check hold.
		/// </summary>
		private bool SkipSolutionId;
		/// <summary>
		/// Read by GetHeaders and written by SetFlag002; no getter is named after this field.
		/// </summary>
		private bool flag002;
		/// <summary>
		/// SetApsRequestType stores only 0 through 4; any other value throws with code 593 and
		/// leaves the field as it was.
		/// </summary>
		private int apsRequestType;
		private bool flag003;
		/// <summary>
		/// Despite its name, this holds the value from SetAuthNetCustomerType, limited to 0, 1 or
		/// 2, and AuthNetCustomerType returns it.
		/// </summary>
		private int lastErrorCode;
		private bool flag004;
		private bool flag005;
		private bool IsReferenceOnly;
		/// <summary>
		/// SetConvergeTokenMode limits this to 0, 1 or 2, because its check rejects anything at or
		/// above 3.
		/// </summary>
		private int convergeTokenMode;
		private bool flag007;
		private bool flag008;
		private bool flag009;
		/// <summary>
		/// SetAdyenShopperInteraction limits this to 0 through 3.
		/// </summary>
		private int adyenShopperInteraction;
		private int counter005;
		/// <summary>
		/// Holds the value from SetFdmsGiftCardTransactionType, limited to 0 through 5, and
		/// FdmsGiftCardTransactionType returns it.
		/// </summary>
		private int counter006;
		private bool flag010;
		private bool flag011;
		private bool flag012;
		private int counter007;
		private int counter008;
		/// <summary>
		/// Holds the value from SetHeartlandTokenMapping, limited to 0, 1 or 2, and
		/// HeartlandTokenMapping returns it.
		/// </summary>
		private int counter009;
		/// <summary>
		/// SetMerchantPartnersReaderType accepts only 1 through 4 here, so unlike most integer
		/// settings in this class, 0 is refused.
		/// </summary>
		private int counter010;
		private bool flag013;
		private bool flag014;
		private bool flag015;
		private bool flag016;
		/// <summary>
		/// Holds the value from SetMetrobankVoidType, limited to 0, 1 or 2.
		/// </summary>
		private int counter011;
		/// <summary>
		/// Holds the value from SetMitEncryptionAlgorithm, which accepts only 0 or 1.
		/// </summary>
		private int counter012;
		/// <summary>
		/// Plain get/set pair with no check, so any caller can flip it in either direction.
		/// </summary>
		private bool isSubmitted;
		private bool flag018;
		private int transactionAction;
		private bool flag019;
		private bool IsInquiry;
		private bool IsListing;
		private bool flag022;
		private bool flag023;
		private bool flag024;
		private bool flag025;
		private bool flag026;
		/// <summary>
		/// Holds the value from SetTokenMode (0 or 1); TokenMode returns it.
		/// </summary>
		private int counter013;
		/// <summary>
		/// Holds the value from SetVoidMode (0 or 1); VoidMode returns it.
		/// </summary>
		private int counter014;
		private bool flag027;
		private bool flag028;
		private bool flag029;
		private bool flag030;
		private bool flag031;
		private int counter015;
		private bool flag032;
		private int accessMode;
		/// <summary>
		/// SetVoidReasonId stores only 1, 2 or 3 here, and it throws with code 503 rather than the
		/// 593 used by most range checks.
		/// </summary>
		private int counter017;
		/// <summary>
		/// Protected internal with no accessor in this class, so derived types and code in the same
		/// assembly read and write it directly.
		/// </summary>
		protected internal bool CardPresent;
		/// <summary>
		/// Holds the value from SetTransactionType, limited to 0 through 7 because 8 and above
		/// throw code 503.
		/// </summary>
		private int counter018;
		/// <summary>
		/// A second protected internal card-presence flag, separate from CardPresent; the two
		/// fields are independent, and setting one does not change the other.
		/// </summary>
		protected internal bool IsCardPresent;
		/// <summary>
		/// Set only in the constructor; it stays null unless the activator is an ErrorListener.
		/// </summary>
		private ErrorListener eventSink = null;
		/// <summary>
		/// Protected internal and replaced as a whole by SetProcessorSettings. GetCard then returns
		/// whatever object that setter last stored.
		/// </summary>
		protected internal EpCardRecord cardInfo = new EpCardRecord();
		/// <summary>
		/// Exposed as GetCustomer and replaced by SetCustomer.
		/// </summary>
		private Customer billingInfo = new Customer();
		/// <summary>
		/// A Subscription instance that GetShippingInfo returns and SetShippingInfo replaces.
		/// </summary>
		private Subscription shippingInfo = new Subscription();
		/// <summary>
		/// No setter exists for this field, so the instance created here is the one GetResponse
		/// hands out unless other code in the class replaces it.
		/// </summary>
		private Submission response = new Submission();
		/// <summary>
		/// Returned by GetAuthCode and written by SetAuthCode, despite the field's name.
		/// </summary>
		private TextBuffer OrderType = new TextBuffer();
		private TextBuffer handler002 = new TextBuffer();
		/// <summary>
		/// Returned by GetInvoiceNumber and written by SetCurrentValue.
		/// </summary>
		private TextBuffer currentValue = new TextBuffer();
		/// <summary>
		/// Returned by GetLevel2Aggregate and written by SetRequestFields.
		/// </summary>
		private TextBuffer RequestFields = new TextBuffer();
		/// <summary>
		/// Returned by GetLevel3Aggregate and written by SetItemData.
		/// </summary>
		private TextBuffer ItemData = new TextBuffer();
		/// <summary>
		/// Returned by GetTransactionAmount and written by SetAmount.
		/// </summary>
		private TextBuffer amount = new TextBuffer();
		/// <summary>
		/// Differs from the protected internal RequestBuffer field only in letter case. This one
		/// belongs to GetRequestText and SetRequestText, the other to GetRequestBuffer and
		/// SetRequestBuffer.
		/// </summary>
		private TextBuffer requestBuffer = new TextBuffer();
		private TextBuffer handler008 = new TextBuffer();
		/// <summary>
		/// Built with a null first argument and a fresh Object as the second. Each transaction
		/// therefore gets its own instance, and no other field here shares it.
		/// </summary>
		private CustomerProfile CardFields = new CustomerProfile(null, new Object());
		/// <summary>
		/// Built the same way as CardFields, with null and a new Object of its own.
		/// </summary>
		private Level3Transaction lineItems = new Level3Transaction(null, new Object());
		/// <summary>
		/// Returned by GetHashAlgorithm and written by SetHandler009.
		/// </summary>
		private TextBuffer handler009 = new TextBuffer();
		private TextBuffer handler010 = new TextBuffer();
		private TextBuffer handler011 = new TextBuffer();
		private TextBuffer PendingValue = new TextBuffer();
		private TextBuffer handler013 = new TextBuffer();
		private TextBuffer handler014 = new TextBuffer();
		private TextBuffer handler015 = new TextBuffer();
		private TextBuffer FirstAmount = new TextBuffer();
		private TextBuffer ExtraValue = new TextBuffer();
		private TextBuffer handler018 = new TextBuffer();
		private TextBuffer handler019 = new TextBuffer();
		/// <summary>
		/// Separate from the public ResultBuffer field; only GetResultBuffer2 and SetResultBuffer2
		/// touch this one.
		/// </summary>
		private TextBuffer ResultBuffer2 = new TextBuffer();
		private TextBuffer handler021 = new TextBuffer();
		private TextBuffer errorBuffer = new TextBuffer();
		private TextBuffer handler023 = new TextBuffer();
		private TextBuffer handler024 = new TextBuffer();
		private TextBuffer handler025 = new TextBuffer();
		/// <summary>
		/// Returned by GetLogBuffer and written by SetLogBuffer.
		/// </summary>
		private TextBuffer LogBuffer = new TextBuffer();
		private TextBuffer handler027 = new TextBuffer();
		private TextBuffer handler028 = new TextBuffer();
		private TextBuffer handler029 = new TextBuffer();
		private TextBuffer handler030 = new TextBuffer();
		private TextBuffer handler031 = new TextBuffer();
		private TextBuffer handler032 = new TextBuffer();
		private TextBuffer handler033 = new TextBuffer();
		private TextBuffer handler034 = new TextBuffer();
		private TextBuffer handler035 = new TextBuffer();
		private TextBuffer handler036 = new TextBuffer();
		private TextBuffer handler037 = new TextBuffer();
		private TextBuffer handler038 = new TextBuffer();
		private TextBuffer handler039 = new TextBuffer();
		private TextBuffer handler040 = new TextBuffer();
		private TextBuffer handler041 = new TextBuffer();
		private TextBuffer handler042 = new TextBuffer();
		private TextBuffer handler043 = new TextBuffer();
		private TextBuffer handler044 = new TextBuffer();
		private TextBuffer handler045 = new TextBuffer();
		private TextBuffer handler046 = new TextBuffer();
		private TextBuffer auxValue1 = new TextBuffer();
		private TextBuffer auxValue2 = new TextBuffer();
		private TextBuffer handler047 = new TextBuffer();
		private TextBuffer handler048 = new TextBuffer();
		private TextBuffer handler049 = new TextBuffer();
		private TextBuffer handler050 = new TextBuffer();
		private TextBuffer handler051 = new TextBuffer();
		private TextBuffer handler052 = new TextBuffer();
		private TextBuffer handler053 = new TextBuffer();
		private TextBuffer handler054 = new TextBuffer();
		private TextBuffer handler055 = new TextBuffer();
		private TextBuffer handler056 = new TextBuffer();
		private TextBuffer handler057 = new TextBuffer();
		private TextBuffer handler058 = new TextBuffer();
		private TextBuffer handler059 = new TextBuffer();
		private TextBuffer handler060 = new TextBuffer();
		private TextBuffer handler061 = new TextBuffer();
		private TextBuffer handler062 = new TextBuffer();
		private TextBuffer handler063 = new TextBuffer();
		private TextBuffer handler064 = new TextBuffer();
		private TextBuffer handler065 = new TextBuffer();
		private TextBuffer handler066 = new TextBuffer();
		private TextBuffer handler067 = new TextBuffer();
		private TextBuffer handler068 = new TextBuffer();
		private TextBuffer handler069 = new TextBuffer();
		private TextBuffer handler070 = new TextBuffer();
		private TextBuffer handler071 = new TextBuffer();
		private TextBuffer handler072 = new TextBuffer();
		private TextBuffer handler073 = new TextBuffer();
		private TextBuffer handler074 = new TextBuffer();
		/// <summary>
		/// Held in a TextBuffer like the other text settings; GetConnectionPassword returns its K
		/// result as is.
		/// </summary>
		private TextBuffer ConnectionPassword = new TextBuffer();
		/// <summary>
		/// Paired with ConnectionPassword, and handled the same way through GetConnectionUsername
		/// and SetConnectionUsername.
		/// </summary>
		private TextBuffer ConnectionUsername = new TextBuffer();
		/// <summary>
		/// SetHandler077 writes this buffer and also overwrites handler079 each time it runs.
		/// </summary>
		private TextBuffer handler077 = new TextBuffer();
		/// <summary>
		/// Written by SetHandler079 and also indirectly by SetHandler077, so a value set here
		/// directly is lost on the next SetHandler077 call.
		/// </summary>
		private TextBuffer handler078 = new TextBuffer();
		private TextBuffer handler079 = new TextBuffer();
		private TextBuffer handler080 = new TextBuffer();
		private TextBuffer handler081 = new TextBuffer();
		/// <summary>
		/// GetHandler082 returns the literal "NULL" when this buffer's o() gives 0, and returns K's
		/// result otherwise.
		/// </summary>
		private TextBuffer handler082 = new TextBuffer();
		private TextBuffer handler083 = new TextBuffer();
		private TextBuffer SecondAmount = new TextBuffer();
		private TextBuffer handler085 = new TextBuffer();
		private TextBuffer handler086 = new TextBuffer();
		private TextBuffer handler087 = new TextBuffer();
		private TextBuffer handler088 = new TextBuffer();
		private TextBuffer handler089 = new TextBuffer();
		private TextBuffer handler090 = new TextBuffer();
		private TextBuffer handler091 = new TextBuffer();
		private TextBuffer handler092 = new TextBuffer();
		private TextBuffer handler093 = new TextBuffer();
		private TextBuffer handler094 = new TextBuffer();
		private TextBuffer handler095 = new TextBuffer();
		private TextBuffer handler096 = new TextBuffer();
		private TextBuffer handler097 = new TextBuffer();
		private TextBuffer handler098 = new TextBuffer();
		private TextBuffer handler099 = new TextBuffer();
		private TextBuffer handler100 = new TextBuffer();
		private TextBuffer handler101 = new TextBuffer();
		private TextBuffer handler102 = new TextBuffer();
		private TextBuffer handler103 = new TextBuffer();
		private TextBuffer handler104 = new TextBuffer();
		private TextBuffer handler105 = new TextBuffer();
		private TextBuffer handler106 = new TextBuffer();
		private TextBuffer handler107 = new TextBuffer();
		private TextBuffer handler108 = new TextBuffer();
		private TextBuffer handler109 = new TextBuffer();
		private TextBuffer handler110 = new TextBuffer();
		private TextBuffer handler111 = new TextBuffer();
		private TextBuffer handler112 = new TextBuffer();
		private TextBuffer handler113 = new TextBuffer();
		private TextBuffer handler114 = new TextBuffer();
		private TextBuffer handler115 = new TextBuffer();
		private TextBuffer handler116 = new TextBuffer();
		private TextBuffer handler117 = new TextBuffer();
		private TextBuffer handler118 = new TextBuffer();
		private TextBuffer handler119 = new TextBuffer();
		private TextBuffer handler120 = new TextBuffer();
		private TextBuffer handler121 = new TextBuffer();
		private TextBuffer handler122 = new TextBuffer();
		private TextBuffer handler123 = new TextBuffer();
		private TextBuffer handler124 = new TextBuffer();
		private TextBuffer handler125 = new TextBuffer();
		private TextBuffer handler126 = new TextBuffer();
		private TextBuffer auxValue3 = new TextBuffer();
		private TextBuffer handler127 = new TextBuffer();
		private TextBuffer handler128 = new TextBuffer();
		private TextBuffer handler129 = new TextBuffer();
		private TextBuffer handler130 = new TextBuffer();
		private TextBuffer handler131 = new TextBuffer();
		private TextBuffer handler132 = new TextBuffer();
		private TextBuffer handler133 = new TextBuffer();
		/// <summary>
		/// From here on, the buffers are protected internal, so derived types and same-assembly
		/// code can use them without the accessors below.
		/// </summary>
		protected internal TextBuffer outputBuffer = new TextBuffer();
		protected internal TextBuffer CardNumber = new TextBuffer();
		protected internal TextBuffer customerPhone = new TextBuffer();
		protected internal TextBuffer billingAddress = new TextBuffer();
		protected internal TextBuffer shipToAddress = new TextBuffer();
		protected internal TextBuffer shipToCity = new TextBuffer();
		protected internal TextBuffer PrimaryHandler = new TextBuffer();
		protected internal TextBuffer RequestBuffer = new TextBuffer();
		protected internal TextBuffer shipToCountry = new TextBuffer();
		/// <summary>
		/// Public and also written by AddFlags, which stores each property name it receives here.
		/// </summary>
		public TextBuffer ResultBuffer = new TextBuffer();
		/// <summary>
		/// Internal and with no accessor in this class; only same-assembly code reaches it.
		/// </summary>
		internal TextBuffer sessionData = new TextBuffer();

		/// <summary>
		/// The base constructor receives both arguments first. cq(0) runs next, then the
		/// ErrorListener check, then ResetState, so eventSink is already set while ResetState runs.
		/// </summary>
		public GatewayTransaction(Object oObjectCtlActivator, Object oCtxAX) : base(oObjectCtlActivator, oCtxAX) {
			// Only a GatewayException is caught and discarded here, so construction goes on past a
			// failure in cq(0). Any other exception type still escapes the constructor.
			try { this.cq(0); } catch (GatewayException e0) { }
			// Errors reach the host only when the activator is an ErrorListener. With any other
			// activator, eventSink stays null and FireError does nothing.
			if (oObjectCtlActivator is ErrorListener) eventSink = (ErrorListener) oObjectCtlActivator;  // Save the transaction control.

			 {
				// Runs after eventSink is assigned, so any FireError call made during the reset
				// can already be forwarded. A GatewayException from it is swallowed, just like the
				// one from cq(0).
				try { this.ResetState(); } catch (GatewayException e1) { }
			}
		}

		/// <summary>
		/// Only the property name reaches ResultBuffer; the bool array is not read, and P's return
		/// value is dropped. Each call replaces whatever ResultBuffer held from the previous one.
		/// </summary>
		public override void AddFlags(String sPropName, bool[] vRecipientsSucceeded)
		{
			ResultBuffer.P(sPropName);
		}

		/// <summary>
		/// With no saved listener, the error code and text are dropped silently, and no exception
		/// is raised in their place.
		/// </summary>
		public override void FireError(int iErrCode, String sErrStr) {
			if (eventSink != null) eventSink.FireError(iErrCode, sErrStr);
		}

		/// <summary>
		/// Only the property name and the UTF-16 text go on to ChunkString; the charset, MIME type,
		/// mail-to and replace arguments are ignored here. A GatewayException from ChunkString is
		/// caught, so Notify never reports that failure to its caller.
		/// </summary>
		public override void Notify(String sPropName, String sUTF16Data, String sCharset, String aMIMEType, String sMailTo, bool boolReplace) {
			try { ChunkString(sPropName, sUTF16Data); } catch (GatewayException e1) { }
		}

		//
		// All the attribute-related code follows:
		//
		#region attribute-related
		public String GetAuthCode() {
			// Every getter in this region returns a field or its buffer's K result without
			// checking or changing it. GetHandler082 is the one exception, with its "NULL" case.
			return OrderType.K();
		}
		public String GetHandler002() {
			return handler002.K();
		}
		public String GetInvoiceNumber() {
			return currentValue.K();
		}
		public String GetLevel2Aggregate() {
			return RequestFields.K();
		}
		public String GetLevel3Aggregate() {
			return ItemData.K();
		}
		public bool GetTestMode() {
			// Reads SkipSolutionId, the field SetTestMode guards.
			return SkipSolutionId;
		}
		public String GetTransactionAmount() {
			return amount.K();
		}
		public String GetRequestText() {
			return requestBuffer.K();
		}
		public String GetHandler008() {
			return handler008.K();
		}
		public EpCardRecord GetCard() {
			// Returns the object currently held in cardInfo, which SetProcessorSettings may have
			// replaced.
			return cardInfo;
		}
		public Customer GetCustomer() {
			return billingInfo;
		}
		public Submission GetResponse() {
			return response;
		}
		public Subscription GetShippingInfo() {
			return shippingInfo;
		}
		public bool GetHeaders() {
			// Reads flag002, the same field SetFlag002 writes.
			return flag002;
		}
		public String GetHandler010() {
			return handler010.K();
		}
		public String GetHashAlgorithm() {
			// Reads handler009, which SetHandler009 writes.
			return handler009.K();
		}
		public String GetPendingValue() {
			return PendingValue.K();
		}
		public String GetHandler013() {
			return handler013.K();
		}
		public String GetHandler014() {
			return handler014.K();
		}
		public String GetHandler015() {
			return handler015.K();
		}
		public String GetFirstAmount() {
			return FirstAmount.K();
		}
		public String GetOutputBuffer() {
			return outputBuffer.K();
		}
		public String GetCardNumber() {
			return CardNumber.K();
		}
		public String GetCustomerPhone() {
			return customerPhone.K();
		}
		public String GetBillingAddress() {
			return billingAddress.K();
		}
		public String GetExtraValue() {
			return ExtraValue.K();
		}
		public String GetHandler018() {
			return handler018.K();
		}
		public String GetHandler019() {
			return handler019.K();
		}
		public String GetResultBuffer2() {
			return ResultBuffer2.K();
		}
		public String GetHandler021() {
			return handler021.K();
		}
		public String GetErrorBuffer() {
			return errorBuffer.K();
		}
		public String GetHandler023() {
			return handler023.K();
		}
		public String GetHandler024() {
			return handler024.K();
		}
		public String GetHandler025() {
			return handler025.K();
		}
		public String GetLogBuffer() {
			return LogBuffer.K();
		}
		public int ApsRequestType() {
			// Returns 0 through 4, the range that SetApsRequestType allows.
			return apsRequestType;
		}
		public String GetHandler027() {
			return handler027.K();
		}
		public String GetHandler028() {
			return handler028.K();
		}
		public String GetHandler029() {
			return handler029.K();
		}
		public String GetHandler030() {
			return handler030.K();
		}
		public String GetHandler031() {
			return handler031.K();
		}
		public String GetHandler032() {
			return handler032.K();
		}
		public bool GetFlag003() {
			return flag003;
		}
		public String GetHandler033() {
			return handler033.K();
		}
		public int AuthNetCustomerType() {
			// Returns lastErrorCode, the field that SetAuthNetCustomerType fills.
			return lastErrorCode;
		}
		public String GetHandler034() {
			return handler034.K();
		}
		public String GetHandler035() {
			return handler035.K();
		}
		public String GetHandler036() {
			return handler036.K();
		}
		public String GetHandler037() {
			return handler037.K();
		}
		public bool GetFlag004() {
			return flag004;
		}
		public String GetHandler038() {
			return handler038.K();
		}
		public bool GetFlag005() {
			return flag005;
		}
		public String GetHandler039() {
			return handler039.K();
		}
		public String GetHandler040() {
			return handler040.K();
		}
		public int ConvergeTokenMode() {
			return convergeTokenMode;
		}
		public String GetHandler041() {
			return handler041.K();
		}
		public String GetHandler042() {
			return handler042.K();
		}
		public String GetHandler043() {
			return handler043.K();
		}
		public bool GetFlag008() {
			return flag008;
		}
		public bool GetFlag009() {
			return flag009;
		}
		public String GetHandler044() {
			return handler044.K();
		}
		public String GetHandler045() {
			return handler045.K();
		}
		public String GetHandler046() {
			return handler046.K();
		}
		public int GetCounter005() {
			return counter005;
		}
		public int AdyenShopperInteraction() {
			return adyenShopperInteraction;
		}
		public String GetAuxValue1() {
			return auxValue1.K();
		}
		public String GetAuxValue2() {
			return auxValue2.K();
		}
		public String GetHandler047() {
			return handler047.K();
		}
		public int FdmsGiftCardTransactionType() {
			// Returns counter006, the field that SetFdmsGiftCardTransactionType fills.
			return counter006;
		}
		public String GetHandler048() {
			return handler048.K();
		}
		public bool GetFlag010() {
			return flag010;
		}
		public String GetHandler049() {
			return handler049.K();
		}
		public String GetHandler050() {
			return handler050.K();
		}
		public String GetHandler051() {
			return handler051.K();
		}
		public String GetHandler052() {
			return handler052.K();
		}
		public bool GetFlag012() {
			return flag012;
		}
		public String GetHandler053() {
			return handler053.K();
		}
		public int GetCounter007() {
			return counter007;
		}
		public int GetCounter008() {
			return counter008;
		}
		public int HeartlandTokenMapping() {
			// Returns counter009, the field that SetHeartlandTokenMapping fills.
			return counter009;
		}
		public String GetHandler054() {
			return handler054.K();
		}
		public String GetHandler055() {
			return handler055.K();
		}
		public String GetHandler056() {
			return handler056.K();
		}
		public String GetHandler057() {
			return handler057.K();
		}
		public String GetHandler058() {
			return handler058.K();
		}
		public int MerchantPartnersReaderType() {
			// Returns counter010, the field that SetMerchantPartnersReaderType fills with 1
			// through 4.
			return counter010;
		}
		public String GetHandler059() {
			return handler059.K();
		}
		public bool GetFlag013() {
			return flag013;
		}
		public bool GetFlag014() {
			return flag014;
		}
		public String GetHandler060() {
			return handler060.K();
		}
		public String GetHandler061() {
			return handler061.K();
		}
		public bool GetFlag015() {
			return flag015;
		}
		public String GetHandler062() {
			return handler062.K();
		}
		public String GetHandler063() {
			return handler063.K();
		}
		public bool GetFlag016() {
			return flag016;
		}
		public String GetHandler064() {
			return handler064.K();
		}
		public int MetrobankVoidType() {
			return counter011;
		}
		public String GetHandler065() {
			return handler065.K();
		}
		public String GetHandler066() {
			return handler066.K();
		}
		public String GetHandler067() {
			return handler067.K();
		}
		public String GetHandler068() {
			return handler068.K();
		}
		public int MitEncryptionAlgorithm() {
			return counter012;
		}
		public String GetHandler069() {
			return handler069.K();
		}
		public bool GetIsSubmitted() {
			// Reads the same field that SetIsSubmitted writes with no checks.
			return this.isSubmitted;
		}
		public String GetHandler070() {
			return handler070.K();
		}
		private bool GetFlag018() {
			// Private, although SetFlag018 is public, so outside callers can set this flag but
			// cannot read it back through this method.
			return flag018;
		}
		public String GetHandler071() {
			return handler071.K();
		}
		public String GetHandler072() {
			return handler072.K();
		}
		public String GetHandler073() {
			return handler073.K();
		}
		public String GetHandler074() {
			return handler074.K();
		}
		private bool GetFlag019() {
			// Private in the same way, with only SetFlag019 public.
			return flag019;
		}
		public String GetConnectionPassword() {
			return ConnectionPassword.K();
		}
		public String GetConnectionUsername() {
			return ConnectionUsername.K();
		}
		public String GetHandler077() {
			return handler077.K();
		}
		public String GetHandler078() {
			return handler078.K();
		}
		public String GetHandler079() {
			return handler079.K();
		}
		public String GetHandler080() {
			return handler080.K();
		}
		public String GetHandler081() {
			return handler081.K();
		}
		public String GetHandler082() {
			// The o() test comes before K, so when o() gives 0 the caller gets the four-character
			// text "NULL" instead of the buffer's own result. Callers that compare against an
			// empty string will not see an empty value in that case.
			if (handler082.o() == 0) return "NULL"; else return handler082.K();
		}
		public String GetHandler083() {
			return handler083.K();
		}
		public String GetSecondAmount() {
			return SecondAmount.K();
		}
		public String GetHandler085() {
			return handler085.K();
		}
		public String GetHandler086() {
			return handler086.K();
		}
		private bool GetFlag022() {
			// Private read access to flag022; SetFlag022 is public.
			return flag022;
		}
		public String GetHandler088() {
			return handler088.K();
		}
		public String GetHandler089() {
			return handler089.K();
		}
		public String GetHandler090() {
			return handler090.K();
		}
		private bool GetFlag023() {
			// Private read access to flag023; SetFlag023 is public.
			return flag023;
		}
		public String GetHandler091() {
			return handler091.K();
		}
		public String GetHandler087() {
			return handler087.K();
		}
		public bool GetFlag025() {
			return flag025;
		}
		public bool GetFlag026() {
			return flag026;
		}
		public int TokenMode() {
			return counter013;
		}
		public int VoidMode() {
			return counter014;
		}
		public String GetHandler092() {
			return handler092.K();
		}
		public String GetHandler096() {
			return handler096.K();
		}
		public String GetHandler094() {
			return handler094.K();
		}
		public String GetHandler095() {
			return handler095.K();
		}
		public String GetHandler097() {
			return handler097.K();
		}
		public bool GetFlag027() {
			return flag027;
		}
		public String GetHandler093() {
			return handler093.K();
		}
		public String GetHandler098() {
			return handler098.K();
		}
		public bool GetFlag028() {
			return flag028;
		}
		public bool GetFlag029() {
			return flag029;
		}
		public bool GetFlag030() {
			return flag030;
		}
		public bool GetFlag031() {
			return flag031;
		}
		public String GetHandler099() {
			return handler099.K();
		}
		public bool GetFlag032() {
			return flag032;
		}
		public String GetHandler100() {
			return handler100.K();
		}
		public String GetHandler101() {
			return handler101.K();
		}
		public String GetHandler102() {
			return handler102.K();
		}
		public String GetHandler103() {
			return handler103.K();
		}
		public String GetHandler104() {
			return handler104.K();
		}
		public String GetHandler105() {
			return handler105.K();
		}
		public String GetHandler106() {
			return handler106.K();
		}
		public String GetHandler107() {
			return handler107.K();
		}
		public String GetHandler108() {
			return handler108.K();
		}
		public String GetHandler109() {
			return handler109.K();
		}
		public String GetHandler110() {
			return handler110.K();
		}
		public String GetHandler111() {
			return handler111.K();
		}
		public String GetHandler112() {
			return handler112.K();
		}
		public String GetHandler113() {
			return handler113.K();
		}
		public String GetHandler114() {
			return handler114.K();
		}
		public String GetHandler115() {
			return handler115.K();
		}
		public String GetHandler116() {
			return handler116.K();
		}
		public String GetHandler117() {
			return handler117.K();
		}
		public String GetHandler118() {
			return handler118.K();
		}
		public String GetHandler119() {
			return handler119.K();
		}
		public String GetHandler120() {
			return handler120.K();
		}
		public String GetHandler121() {
			return handler121.K();
		}
		public String GetHandler011() {
			return handler011.K();
		}
		public String GetHandler122() {
			return handler122.K();
		}
		public String GetHandler123() {
			return handler123.K();
		}
		public int VoidReasonId() {
			// Returns counter017, the field that SetVoidReasonId fills with 1, 2 or 3.
			return counter017;
		}
		public String GetHandler124() {
			return handler124.K();
		}
		public String GetHandler125() {
			return handler125.K();
		}
		public String GetHandler126() {
			return handler126.K();
		}
		public String GetHandler129() {
			return handler129.K();
		}
		public String GetHandler130() {
			return handler130.K();
		}
		public String GetHandler131() {
			return handler131.K();
		}
		public String GetAuxValue3() {
			return auxValue3.K();
		}
		public String GetHandler127() {
			return handler127.K();
		}
		public String GetHandler128() {
			return handler128.K();
		}
		public String GetHandler132() {
			return handler132.K();
		}
		public String GetHandler133() {
			return handler133.K();
		}
		public String GetShipToAddress() {
			return shipToAddress.K();
		}
		public String GetShipToCity() {
			return shipToCity.K();
		}
		public String GetPrimaryHandler() {
			return PrimaryHandler.K();
		}
		public String GetRequestBuffer() {
			return RequestBuffer.K();
		}
		public String GetShipToCountry() {
			return shipToCountry.K();
		}
		public int TransactionType() {
			// Returns counter018, the field that SetTransactionType fills with 0 through 7.
			return counter018;
		}

		/// <summary>
		/// The order is fixed: SetAmountFormat first, then u with Options' K result, then the
		/// conditional BB. Each later step therefore sees the state left by the one before it.
		/// </summary>
		public override int SetGatewayId(int gatewayId) {
			int result = 0;
			SetAmountFormat(gatewayId);
			u(Options.K());
			// BB runs only when o reports a nonzero result for the pointer at index 4 compared
			// against "NULL"; otherwise the switch ends after u.
			if (this.o(base.Pointers.G(4), "NULL") != 0) BB(base.Pointers.G(4));
			// The result never changes after being set to 0, so callers always get 0; failures can
			// surface only as exceptions from the calls above.
			return result;
		}

		public int SetAuthCode(String value) {
			// Like every string setter here, this returns P's result directly, so any status that
			// P reports is passed on to the caller unchanged.
			return OrderType.P(value);
		}
		public int SetHandler002(String value) {
			return handler002.P(value);
		}
		public int SetCurrentValue(String value) {
			return currentValue.P(value);
		}
		public int SetRequestFields(String value) {
			return RequestFields.P(value);
		}
		public int SetItemData(String value) {
			return ItemData.P(value);
		}
		public int SetTestMode(bool value) {
			// Setting false always succeeds. Setting true throws code 511 unless both checks pass:
			// o for input 44 against "NULL" must give nonzero, and Results.L() must be nonzero. If
			// either gives 0, nothing is stored.
			if (value && !(this.o(base.Inputs.G(44), "NULL") != 0 && Results.L() != 0)) throw new GatewayException(511, "This gateway does not support TestMode.");
			SkipSolutionId = value;
			return 0;
		}
		public int SetAmount(String value) {
			return amount.P(value);
		}
		public int SetRequestText(String value) {
			return requestBuffer.P(value);
		}
		public int SetHandler008(String value) {
			return handler008.P(value);
		}
		public void SetProcessorSettings(EpCardRecord value) {
			// Replaces the whole cardInfo object, so edits made earlier to the object that GetCard
			// returned no longer apply to this transaction.
			cardInfo = value;
		}
		public void SetCustomer(Customer value) {
			billingInfo = value;
		}
		public void SetShippingInfo(Subscription value) {
			shippingInfo = value;
		}
		public int SetFlag002(bool value) {
			flag002 = value;
			return 0;
		}
		public int SetHandler010(String value) {
			return handler010.P(value);
		}
		public int SetHandler009(String value) {
			return handler009.P(value);
		}
		public int SetPendingValue(String value) {
			return PendingValue.P(value);
		}
		public int SetHandler013(String value) {
			return handler013.P(value);
		}
		public int SetHandler014(String value) {
			return handler014.P(value);
		}
		public int SetHandler015(String value) {
			return handler015.P(value);
		}
		public int SetFirstAmount(String value) {
			return FirstAmount.P(value);
		}
		public int SetOutputBuffer(String value) {
			return outputBuffer.P(value);
		}
		public int SetCardNumber(String value) {
			return CardNumber.P(value);
		}
		public int SetCustomerPhone(String value) {
			return customerPhone.P(value);
		}
		public int SetBillingAddress(String value) {
			return billingAddress.P(value);
		}
		public int SetExtraValue(String value) {
			return ExtraValue.P(value);
		}
		public int SetHandler018(String value) {
			return handler018.P(value);
		}
		public int SetHandler019(String value) {
			return handler019.P(value);
		}
		public int SetResultBuffer2(String value) {
			return ResultBuffer2.P(value);
		}
		public int SetHandler021(String value) {
			return handler021.P(value);
		}
		public int SetErrorBuffer(String value) {
			return errorBuffer.P(value);
		}
		public int SetHandler023(String value) {
			return handler023.P(value);
		}
		public int SetHandler024(String value) {
			return handler024.P(value);
		}
		public int SetHandler025(String value) {
			return handler025.P(value);
		}
		public int SetLogBuffer(String value) {
			return LogBuffer.P(value);
		}
		public int SetApsRequestType(int value) {
			// Both ends are inclusive: 0 and 4 are accepted, while -1 or 5 throw code 593.
			if (value < 0 || value > 4) throw new GatewayException(593, "Invalid APSRequestType");
			apsRequestType = value;
			return 0;
		}
		public int SetHandler027(String value) {
			return handler027.P(value);
		}
		public int SetHandler028(String value) {
			return handler028.P(value);
		}
		public int SetHandler029(String value) {
			return handler029.P(value);
		}
		public int SetHandler030(String value) {
			return handler030.P(value);
		}
		public int SetHandler032(String value) {
			return handler032.P(value);
		}
		public int SetHandler031(String value) {
			return handler031.P(value);
		}
		public int SetFlag003(bool value) {
			flag003 = value;
			return 0;
		}
		public int SetHandler033(String value) {
			return handler033.P(value);
		}
		public int SetAuthNetCustomerType(int value) {
			// Accepts 0, 1 or 2. A value of 3 throws code 593, and lastErrorCode keeps its
			// previous value.
			if (value < 0 || value > 2) throw new GatewayException(593, "AuthNetCustomerType must be 0, 1, or 2.");
			lastErrorCode = value;
			return 0;
		}
		public int SetHandler034(String value) {
			return handler034.P(value);
		}
		public int SetHandler035(String value) {
			return handler035.P(value);
		}
		public int SetHandler036(String value) {
			return handler036.P(value);
		}
		public int SetHandler037(String value) {
			return handler037.P(value);
		}
		public int SetFlag004(bool value) {
			flag004 = value;
			return 0;
		}
		public int SetFlag005(bool value) {
			flag005 = value;
			return 0;
		}
		public int SetHandler039(String value) {
			return handler039.P(value);
		}
		public int SetHandler040(String value) {
			return handler040.P(value);
		}
		public int SetConvergeTokenMode(int value) {
			// Written as value >= 3, which gives the same 0 to 2 range as the
			// HeartlandTokenMapping check.
			if (value < 0 || value >= 3) throw new GatewayException(593, "Invalid ConvergeTokenMode value.  Must be 0, 1, or 2 (please see help for more information).");
			convergeTokenMode = value;
			return 0;
		}
		public int SetHandler041(String value) {
			return handler041.P(value);
		}
		public int SetHandler042(String value) {
			return handler042.P(value);
		}
		public int SetHandler043(String value) {
			return handler043.P(value);
		}
		public int SetFlag008(bool value) {
			flag008 = value;
			return 0;
		}
		public int SetFlag009(bool value) {
			flag009 = value;
			return 0;
		}
		public int SetHandler044(String value) {
			return handler044.P(value);
		}
		public int SetHandler045(String value) {
			return handler045.P(value);
		}
		public int SetHandler046(String value) {
			return handler046.P(value);
		}
		public int SetAuxValue1(String value) {
			return auxValue1.P(value);
		}
		public int SetAuxValue2(String value) {
			return auxValue2.P(value);
		}
		public int SetAdyenShopperInteraction(int value) {
			// Accepts 0 through 3 inclusive; 4 throws code 593.
			if (value < 0 || value > 3) throw new GatewayException(593, "Invalid Adyen Shopper Interaction");
			adyenShopperInteraction = value;
			return 0;
		}
		public int SetHandler047(String value) {
			return handler047.P(value);
		}
		public int SetFdmsGiftCardTransactionType(int value) {
			// Accepts 0 through 5 inclusive; 6 throws code 593.
			if (value < 0 || value > 5) throw new GatewayException(593, "Invalid FDMSGiftCardTransactionType");
			counter006 = value;
			return 0;
		}
		public int SetHandler048(String value) {
			return handler048.P(value);
		}
		public int SetFlag010(bool value) {
			flag010 = value;
			return 0;
		}
		public int SetHandler049(String value) {
			return handler049.P(value);
		}
		public int SetHandler050(String value) {
			return handler050.P(value);
		}
		public int SetHandler051(String value) {
			return handler051.P(value);
		}
		public int SetHandler052(String value) {
			return handler052.P(value);
		}
		public int SetFlag012(bool value) {
			flag012 = value;
			return 0;
		}
		public int SetHandler053(String value) {
			return handler053.P(value);
		}
		public int SetCounter007(int value) {
			// No range check, so any int, negative ones included, is stored.
			counter007 = value;
			return 0;
		}
		public int SetCounter008(int value) {
			// Also unchecked; any int is stored.
			counter008 = value;
			return 0;
		}
		public int SetHeartlandTokenMapping(int value) {
			// Same check as ConvergeTokenMode: 2 is accepted and 3 throws code 593.
			if (value < 0 || value >= 3) throw new GatewayException(593, "Invalid HeartlandTokenMapping value.  Must be 0, 1, or 2 (please see help for more information).");
			counter009 = value;
			return 0;
		}
		public int SetHandler054(String value) {
			return handler054.P(value);
		}
		public int SetHandler055(String value) {
			return handler055.P(value);
		}
		public int SetHandler056(String value) {
			return handler056.P(value);
		}
		public int SetHandler057(String value) {
			return handler057.P(value);
		}
		public int SetHandler058(String value) {
			return handler058.P(value);
		}
		public int SetMerchantPartnersReaderType(int value) {
			// Lower bound is 1, so 0 throws code 593 here, while 1 and 4 are both accepted.
			if (value < 1 || value > 4) throw new GatewayException(593, "MerchantPartnersReaderType must be either 1, 2, 3, or 4.");
			counter010 = value;
			return 0;
		}
		public int SetHandler059(String value) {
			return handler059.P(value);
		}
		public int SetFlag013(bool value) {
			flag013 = value;
			return 0;
		}
		public int SetFlag014(bool value) {
			flag014 = value;
			return 0;
		}
		public int SetHandler060(String value) {
			return handler060.P(value);
		}
		public int SetHandler061(String value) {
			return handler061.P(value);
		}
		public int SetFlag015(bool value) {
			flag015 = value;
			return 0;
		}
		public int SetHandler062(String value) {
			return handler062.P(value);
		}
		public int SetHandler063(String value) {
			return handler063.P(value);
		}
		public int SetFlag016(bool value) {
			flag016 = value;
			return 0;
		}
		public int SetHandler064(String value) {
			return handler064.P(value);
		}
		public int SetMetrobankVoidType(int value) {
			// Accepts 0, 1 or 2; anything else throws code 593.
			if (value < 0 || value > 2) throw new GatewayException(593, "MetrobankVoidType must be 0, 1, or 2.");
			counter011 = value;
			return 0;
		}
		public int SetHandler065(String value) {
			return handler065.P(value);
		}
		public int SetHandler066(String value) {
			return handler066.P(value);
		}
		public int SetHandler067(String value) {
			return handler067.P(value);
		}
		public int SetHandler068(String value) {
			return handler068.P(value);
		}
		public int SetMitEncryptionAlgorithm(int value) {
			// Only 0 and 1 pass; 2 throws code 593.
			if (value < 0 || value > 1) throw new GatewayException(593, "MITEncryptionAlgorithm must be either 0 or 1.");
			counter012 = value;
			return 0;
		}
		public int SetHandler069(String value) {
			return handler069.P(value);
		}
		public int SetIsSubmitted(bool value) {
			// No state check; a caller can clear the flag after setting it, and the next read
			// returns false again.
			this.isSubmitted = value;
			return 0;
		}
		public int SetHandler070(String value) {
			return handler070.P(value);
		}
		public int SetFlag018(bool value) {
			flag018 = value;
			return 0;
		}
		public int SetHandler071(String value) {
			return handler071.P(value);
		}
		public int SetHandler072(String value) {
			return handler072.P(value);
		}
		public int SetHandler073(String value) {
			return handler073.P(value);
		}
		public int SetHandler074(String value) {
			return handler074.P(value);
		}
		public int SetFlag019(bool value) {
			flag019 = value;
			return 0;
		}
		public int SetConnectionPassword(String value) {
			// Stored through P like every other text setting; no length or format check is made
			// here.
			return ConnectionPassword.P(value);
		}
		public int SetConnectionUsername(String value) {
			return ConnectionUsername.P(value);
		}
		public int SetHandler077(String value) {
			// handler079 is written before handler077, so it changes even if storing handler077
			// then fails. For example, an input where N gives 3 leaves handler079 as "NO", while
			// an input where N gives 0 clears it to "".
			if (((StringHelper)this).N(value) > 0) SetHandler079("NO"); else SetHandler079("");
			return handler077.P(value);
		}
		public int SetHandler078(String value) {
			return handler078.P(value);
		}
		public int SetHandler079(String value) {
			return handler079.P(value);
		}
		public int SetHandler080(String value) {
			return handler080.P(value);
		}
		public int SetHandler081(String value) {
			return handler081.P(value);
		}
		public int SetHandler082(String value) {
			// The value is stored as given. Only GetHandler082 adds the "NULL" substitution when
			// reading.
			return handler082.P(value);
		}
		public int SetHandler083(String value) {
			return handler083.P(value);
		}
		public int SetSecondAmount(String value) {
			return SecondAmount.P(value);
		}
		public int SetHandler085(String value) {
			return handler085.P(value);
		}
		public int SetHandler086(String value) {
			return handler086.P(value);
		}
		public int SetFlag022(bool value) {
			flag022 = value;
			return 0;
		}
		public int SetHandler088(String value) {
			return handler088.P(value);
		}
		public int SetHandler089(String value) {
			return handler089.P(value);
		}
		public int SetHandler090(String value) {
			return handler090.P(value);
		}
		public int SetFlag023(bool value) {
			flag023 = value;
			return 0;
		}
		public int SetHandler091(String value) {
			return handler091.P(value);
		}
		public int SetHandler087(String value) {
			return handler087.P(value);
		}
		public int SetFlag025(bool value) {
			flag025 = value;
			return 0;
		}
		public int SetFlag026(bool value) {
			flag026 = value;
			return 0;
		}
		public int SetTokenMode(int value) {
			// Accepts 0 or 1; 2 throws code 593.
			if (value < 0 || value > 1) throw new GatewayException(593, "Token Mode must be either 0, or 1.");
			counter013 = value;
			return 0;
		}
		public int SetVoidMode(int value) {
			// Accepts 0 or 1; 2 throws code 593.
			if (value < 0 || value > 1) throw new GatewayException(593, "Void Mode must be either 0, or 1.");
			counter014 = value;
			return 0;
		}
		public int SetHandler092(String value) {
			return handler092.P(value);
		}
		public int SetHandler096(String value) {
			return handler096.P(value);
		}
		public int SetHandler094(String value) {
			return handler094.P(value);
		}
		public int SetHandler095(String value) {
			return handler095.P(value);
		}
		public int SetHandler097(String value) {
			return handler097.P(value);
		}
		public int SetFlag027(bool value) {
			flag027 = value;
			return 0;
		}
		public int SetHandler093(String value) {
			return handler093.P(value);
		}
		public int SetHandler098(String value) {
			return handler098.P(value);
		}
		public int SetFlag028(bool value) {
			flag028 = value;
			return 0;
		}
		public int SetFlag029(bool value) {
			flag029 = value;
			return 0;
		}
		public int SetFlag030(bool value) {
			flag030 = value;
			return 0;
		}
		public int SetFlag031(bool value) {
			flag031 = value;
			return 0;
		}
		public int SetHandler099(String value) {
			return handler099.P(value);
		}
		public int SetFlag032(bool value) {
			flag032 = value;
			return 0;
		}
		public int SetHandler100(String value) {
			return handler100.P(value);
		}
		public int SetHandler101(String value) {
			return handler101.P(value);
		}
		public int SetHandler102(String value) {
			return handler102.P(value);
		}
		public int SetHandler103(String value) {
			return handler103.P(value);
		}
		public int SetHandler104(String value) {
			return handler104.P(value);
		}
		public int SetHandler105(String value) {
			return handler105.P(value);
		}
		public int SetHandler106(String value) {
			return handler106.P(value);
		}
		public int SetHandler107(String value) {
			return handler107.P(value);
		}
		public int SetHandler108(String value) {
			return handler108.P(value);
		}
		public int SetHandler109(String value) {
			return handler109.P(value);
		}
		public int SetHandler110(String value) {
			return handler110.P(value);
		}
		public int SetHandler111(String value) {
			return handler111.P(value);
		}
		public int SetHandler112(String value) {
			return handler112.P(value);
		}
		public int SetHandler113(String value) {
			return handler113.P(value);
		}
		public int SetHandler114(String value) {
			return handler114.P(value);
		}
		public int SetHandler115(String value) {
			return handler115.P(value);
		}
		public int SetHandler116(String value) {
			return handler116.P(value);
		}
		public int SetHandler117(String value) {
			return handler117.P(value);
		}
		public int SetHandler118(String value) {
			return handler118.P(value);
		}
		public int SetHandler119(String value) {
			return handler119.P(value);
		}
		public int SetHandler120(String value) {
			return handler120.P(value);
		}
		public int SetHandler121(String value) {
			return handler121.P(value);
		}
		public int SetHandler011(String value) {
			return handler011.P(value);
		}
		public int SetHandler122(String value) {
			return handler122.P(value);
		}
		public int SetHandler123(String value) {
			return handler123.P(value);
		}
		public int SetVoidReasonId(int value) {
			// Range 1 to 3 with error code 503. For example, 0 and 4 both throw, and counter017
			// keeps its previous value.
			if (value < 1 || value > 3) throw new GatewayException(503, "Invalid Void Reason ID (Please see help file for valid values).");
			counter017 = value;
			return 0;
		}
		public int SetHandler124(String value) {
			return handler124.P(value);
		}
		public int SetHandler125(String value) {
			return handler125.P(value);
		}
		public int SetHandler126(String value) {
			return handler126.P(value);
		}
		public int SetAuxValue3(String value) {
			return auxValue3.P(value);
		}
		public int SetHandler127(String value) {
			return handler127.P(value);
		}
		public int SetHandler128(String value) {
			return handler128.P(value);
		}
		public int SetHandler129(String value) {
			return handler129.P(value);
		}
		public int SetHandler130(String value) {
			return handler130.P(value);
		}
		public int SetHandler131(String value) {
			return handler131.P(value);
		}
		public int SetHandler132(String value) {
			return handler132.P(value);
		}
		public int SetHandler133(String value) {
			return handler133.P(value);
		}
		public int SetShipToAddress(String value) {
			return shipToAddress.P(value);
		}
		public int SetShipToCity(String value) {
			return shipToCity.P(value);
		}
		public int SetPrimaryHandler(String value) {
			return PrimaryHandler.P(value);
		}
		public int SetRequestBuffer(String value) {
			// Writes the protected internal RequestBuffer, not the private requestBuffer that
			// SetRequestText writes.
			return RequestBuffer.P(value);
		}
		public int SetShipToCountry(String value) {
			return shipToCountry.P(value);
		}
		public int SetTransactionType(int value) {
			// Accepts 0 through 7. A value of 8 meets the >= 8 test and throws code 503 before
			// counter018 changes.
			if (value < 0 || value >= 8) throw new GatewayException(503, "Invalid Transaction Type (Please see help file for valid values).");
			counter018 = value;
			return 0;
		}
		#endregion attribute-related

	}
}

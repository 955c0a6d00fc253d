/*
 * Adds SOAP message signing with XAdES, and verification of signed SOAP messages. SOAPSigner
 * builds on vNT and keeps its XAdES settings in one vNv object (xades), which it creates in its
 * constructor; nearly every public accessor forwards to that object. The signing hooks pass each
 * TElXMLSigner to the base class first and then to xades. Timestamp and Upgrade act on an already
 * signed message: they check the input and output settings, call q(), take the handler at
 * signatureIndex and run a vXm against its XAdES processor. SOAPBasicVerifier loads one message
 * from a file, a stream or bytes, then verifies every signature handler in order, reporting
 * through an optional vNl event sink and recording a numeric result per signature and an overall
 * flag.
 */
using System;
namespace sbx200N {
/// <summary>
/// uh returns null until SetXAdESEnabled(true) is called, because the constructor sets xadesEnabled
/// to false, so by default no XAdES signer is produced.
/// </summary>
[fW("SOAPSigner", 923, "")] public class SOAPSigner : vNT {
	#region Fields
	/// <summary>
	/// Most getters and setters below read or write this object directly and cache nothing here. It
	/// is created in the constructor and passed to Di.L in oh.
	/// </summary>
	protected vNv xades;
	/// <summary>
	/// Zero-based index into eds, used by Timestamp and Upgrade. The constructor does not set it,
	/// so it starts at 0. Both methods reject values outside 0..SignatureHandlerCount-1.
	/// </summary>
	protected int signatureIndex;
	protected bool xadesEnabled;
	#endregion
	#region Events handling
	/// <summary>
	/// Only a vNJ is stored in edq; any other object leaves edq unchanged. The Handle* forwarders
	/// below depend on edq set this way.
	/// </summary>
	protected override void oX(object z) {
		if (z is vNJ) edq = (vNJ)z;
	}
	#endregion
	#region Overriden methods
	/// <summary>
	/// xades.Kl runs even when XAdES is disabled; only after it does the disabled case return null.
	/// When enabled, settings are pushed to xades (P with eec and eed, then O), then Mv(false)
	/// yields the signer, then Mo(eek) runs. If Mo throws, the signer is passed to Di.L before the
	/// exception is rethrown, so the caller never receives it.
	/// </summary>
	protected override SBXMLAdESIntf.TElXAdESSigner uh() {
		xades.Kl();
		SBXMLAdESIntf.TElXAdESSigner z;
		if (xadesEnabled == false) {
			z = null;
			return z;
		}
		xades.P(eec, eed);
		((ll)xades).O();
		z = xades.Mv(false);
		try {
			xades.Mo(eek);
		} catch (Exception) {
			object aa = z;
			Di.L(ref aa);
			z = (SBXMLAdESIntf.TElXAdESSigner)aa;
			throw;
		}
		// The prepared signer is handed to O under a fixed label before it is returned.
		O(0, "SOAPSigner.AfterPrepareSigner.XAdESSigner", z);
		return z;
	}
	protected override void om(SBXMLSig.TElXMLSigner z) {
		base.om(z);
	}
	/// <summary>
	/// Each signer hook runs the base step first and then the xades step, so xades sees the signer
	/// after the base class has worked on it.
	/// </summary>
	protected override void oz(SBXMLSig.TElXMLSigner z) {
		base.oz(z);
		xades.MW(z);
	}
	protected override void pi(SBXMLSig.TElXMLSigner z) {
		base.pi(z);
		// Ml and MU are called in this order on the same signer.
		xades.Ml(z);
		xades.MU(z);
	}
	protected override void pt(SBXMLSig.TElXMLSigner z) {
		base.pt(z);
		xades.MP(z);
	}
	/// <summary>
	/// base.uB is not called here; the step goes only to xades.
	/// </summary>
	protected override void uB() {
		xades.oz();
	}
	#endregion
	#region Protected methods
	/// <summary>
	/// The Handle* methods are the callbacks registered with xades in the constructor. When edq is
	/// null they do nothing. Arrays pass by reference, so anything a handler writes into them is
	/// visible to the caller.
	/// </summary>
	protected void HandleStoreCertificate(byte[] z, string[] aa) {
		if (edq != null) (edq as vNJ).FireStoreCertificate(z, aa);
	}
	protected void HandleStoreCRL(byte[] z, string[] aa) {
		if (edq != null) (edq as vNJ).FireStoreCRL(z, aa);
	}
	protected void HandleStoreOCSPResponse(byte[] z, string[] aa) {
		if (edq != null) (edq as vNJ).FireStoreOCSPResponse(z, aa);
	}
	protected void HandleTLSCertValidate(string z, string aa, bool[] ab) {
		if (edq != null) (edq as vNJ).FireTLSCertValidate(z, aa, ab);
	}
	/// <summary>
	/// The notification fires only when edq is set. When the sender is a vXm, its
	/// "TimestampResponse" value is filled from xades' own "TimestampResponse" value.
	/// </summary>
	protected void HandleTimestampRequest(DU z, string aa) {
		if (edq != null) {
			edq.FireNotification("TimestampRequest", aa);
			if ((object)z is vXm) ((object)z as vXm).to("TimestampResponse", xades.tX("TimestampResponse"));
		}
	}
	#endregion
	#region Public methods
	public int GetSignatureIndex() {
		return signatureIndex;
	}
	public void SetSignatureIndex(int z) {
		signatureIndex = z;
	}
	public bool GetXAdESEnabled() {
		return xadesEnabled;
	}
	public void SetXAdESEnabled(bool z) {
		xadesEnabled = z;
	}
	/// <summary>
	/// From here on, each accessor is a one-line forward to xades with no range or null checks in
	/// this class.
	/// </summary>
	public int GetXAdESVersion() {
		return xades.Ke();
	}
	public void SetXAdESVersion([DX("XAdESVersionEnum")] int z) {
		xades.MJ(z);
	}
	public int GetXAdESForm() {
		return xades.KM();
	}
	public void SetXAdESForm([DX("XAdESFormEnum")] int z) {
		xades.MN(z);
	}
	public string GetSignerText1() {
		return xades.KO();
	}
	public void SetSignerText1(string z) {
		xades.MH(z);
	}
	public string GetTimestampServer() {
		return xades.Ka();
	}
	public void SetTimestampServer(string z) {
		xades.MQ(z);
	}
	public bool GetSignerFlag1() {
		return xades.cA();
	}
	public void SetSignerFlag1(bool z) {
		xades.dd(z);
	}
	public bool GetSignerFlag2() {
		return xades.cl();
	}
	public void SetSignerFlag2(bool z) {
		xades.dt(z);
	}
	public int GetRevocationCheck() {
		return xades.cq();
	}
	public void SetRevocationCheck(int z) {
		xades.dh(z);
	}
	/// <summary>
	/// xades is cast to ll to reach S, the same cast that uh uses to call O.
	/// </summary>
	public lX GetCertificates1() {
		return ((ll)xades).S();
	}
	public void SetCertificates1(lX z) {
		xades.O(z);
	}
	public lX GetCertificates2() {
		return xades.cc();
	}
	public void SetCertificates2(lX z) {
		xades.j(z);
	}
	public lX GetCertificates3() {
		return xades.ct();
	}
	public void SetCertificates3(lX z) {
		xades.x(z);
	}
	public lN GetCRLs() {
		return xades.cO();
	}
	public void SetCRLs(lN z) {
		xades.I(z);
	}
	public lU GetOCSPResponses() {
		return xades.cJ();
	}
	public void SetOCSPResponses(lU z) {
		xades.Z(z);
	}
	public int GetChainValidationResult() {
		return xades.cf();
	}
	public int GetChainValidationDetails() {
		return xades.cy();
	}
	public string GetValidationLog() {
		return xades.cb();
	}
	public string GetSignerText2() {
		return xades.Kp();
	}
	public void SetSignerText2(string z) {
		xades.Ms(z);
	}
	public string GetSignerText3() {
		return xades.Ky();
	}
	public void SetSignerText3(string z) {
		xades.MB(z);
	}
	public string GetSignerText4() {
		return xades.KB();
	}
	public void SetSignerText4(string z) {
		xades.MC(z);
	}
	public string GetSignerText5() {
		return xades.KC();
	}
	public void SetSignerText5(string z) {
		xades.MD(z);
	}
	public string GetSignerText6() {
		return xades.KX();
	}
	public void SetSignerText6(string z) {
		xades.MG(z);
	}
	public string GetSignerText7() {
		return xades.Kw();
	}
	public void SetSignerText7(string z) {
		xades.Mr(z);
	}
	public string GetSignerText8() {
		return xades.rV();
	}
	public void SetSignerText8(string z) {
		xades.yP(z);
	}
	public string GetSignerText9() {
		return xades.KS();
	}
	public void SetSignerText9(string z) {
		xades.MI(z);
	}
	public string GetSignerText10() {
		return xades.Ku();
	}
	public void SetSignerText10(string z) {
		xades.MZ(z);
	}
	public byte[] GetSignerData() {
		return xades.Kh();
	}
	public void SetSignerData(byte[] z) {
		xades.yM(z);
	}
	public string GetSignerText11() {
		return xades.Kz();
	}
	public void SetSignerText11(string z) {
		xades.yy(z);
	}
	public string GetSignerText12() {
		return xades.tV();
	}
	public void SetSignerText12(string z) {
		xades.yk(z);
	}
	public string GetSignerText13() {
		return xades.tK();
	}
	public void SetSignerText13(string z) {
		xades.yE(z);
	}
	public string GetSignerText14() {
		return xades.tr();
	}
	public void SetSignerText14(string z) {
		xades.yv(z);
	}
	public string GetSignerText15() {
		return xades.tO();
	}
	public void SetSignerText15(string z) {
		xades.yl(z);
	}
	public string GetSignerText16() {
		return xades.tj();
	}
	public void SetSignerText16(string z) {
		xades.yW(z);
	}
	public string GetSignerText17() {
		return xades.ty();
	}
	public void SetSignerText17(string z) {
		xades.yU(z);
	}
	public string GetSignerText18() {
		return xades.rd();
	}
	public void SetSignerText18(string z) {
		xades.yf(z);
	}
	public string GetSignerText19() {
		return xades.rM();
	}
	public void SetSignerText19(string z) {
		xades.yx(z);
	}
	public string GetSignerText20() {
		return xades.rO();
	}
	public void SetSignerText20(string z) {
		xades.yB(z);
	}
	public string GetSignerText21() {
		return xades.ra();
	}
	public void SetSignerText21(string z) {
		xades.yC(z);
	}
	public int GetSignerNumber() {
		return xades.cW();
	}
	public void SetSignerNumber(int z) {
		xades.dr(z);
	}
	public bool GetSignerFlag3() {
		return xades.Ki();
	}
	public void SetSignerFlag3(bool z) {
		xades.Mf(z);
	}
	public bool GetSignerFlag4() {
		return xades.cH();
	}
	public void SetSignerFlag4(bool z) {
		xades.dm(z);
	}
	/// <summary>
	/// These three settings objects have getters only; there are no matching setters.
	/// </summary>
	public Wm GetConnectionSettings1() {
		return xades.cv();
	}
	public WE GetConnectionSettings2() {
		return xades.cR();
	}
	public Wf GetConnectionSettings3() {
		return xades.cp();
	}
	public lX GetCertificates4() {
		return xades.N();
	}
	public void SetCertificates4(lX z) {
		xades.g(z);
	}
	/// <summary>
	/// Certificates5 is read-only here, unlike Certificates4 above.
	/// </summary>
	public lX GetCertificates5() {
		return xades.x();
	}
	/// <summary>
	/// A setting name that xades recognises through tQ is read from xades; every other name falls
	/// through to the base lookup.
	/// </summary>
	protected override string td(string z) {
		if (xades.tQ(z)) return xades.tX(z);
		else return base.td(z);
	}
	/// <summary>
	/// Writes are routed the same way as td reads, so a name is always read and written through the
	/// same object.
	/// </summary>
	protected override void s(string z, string aa) {
		if (xades.tQ(z)) xades.to(z, aa);
		else base.s(z, aa);
	}
	#endregion
	#region Construction and destruction
	/// <summary>
	/// All five callbacks are registered with xades before anything else uses it, and XAdES stays
	/// off until it is enabled explicitly.
	/// </summary>
	public SOAPSigner(object z, object aa) : base(z, aa) {
		xades = new vNv();
		xades.yD(new vXD(HandleStoreCertificate));
		xades.yI(new vXA(HandleStoreCRL));
		xades.yZ(new vXZ(HandleStoreOCSPResponse));
		xades.H(new lP(HandleTLSCertValidate));
		xades.ka(new vNc(HandleTimestampRequest));
		xadesEnabled = false;
	}
	/// <summary>
	/// xades goes through Di.L and is stored back before base.oh runs.
	/// </summary>
	public override void oh() {
		object z = xades;
		Di.L(ref z);
		xades = (vNv)z;
		base.oh();
	}
	#endregion
	#region Published methods
	[fZ("Timestamp")]
	public void Timestamp(int z) {
		if (Di.N(edu) && edw == null && ((edy != null) ? edy.Length : 0) == 0) Di.w(1048578, "Neither input filename nor an input stream have been provided");
		if (!Di.N(edu) && edw != null) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
		if (!Di.N(edu) && System.IO.File.Exists(edu) == false) Di.w(33554433, "The input file does not exist");
		if (!Di.N(edv) && edx != null) Di.w(1048578, "Either output filename or output stream should be specified, but not both");
		m = Di.w();
		q();
		// The range check runs after q(), against eds.SignatureHandlerCount. For example, with 2
		// handlers only indices 0 and 1 pass; -1 and 2 both fail.
		if (signatureIndex < 0 || signatureIndex >= eds.SignatureHandlerCount) Di.T("Failed to load signature data");
		SBXMLSOAP.TElXMLSOAPCustomSignatureHandler aa = eds[signatureIndex];
		// Only TElXMLSOAPBaseSignatureHandler descendants are handled, because the XAdESProcessor
		// property used below is read from that type.
		if ((aa is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler) == false) Di.w(33554436, "Unsupported signature type");
		edt = aa as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
		// ab gets the same TLS and timestamp callbacks as xades, so its events also reach edq. It
		// is passed to Di.L in finally on every path.
		vXm ab = new vXm();
		try {
			ab.H(new lP(HandleTLSCertValidate));
			ab.XO(new vNc(HandleTimestampRequest));
			xades.Mk(ab);
			// The handler's existing XAdES processor is cast to a verifier, so ab works on the
			// signature already in the message.
			ab.b((SBXMLAdESIntf.TElXAdESVerifier)edt.XAdESProcessor);
			if (ab.Lk() == false) Di.w(1048579, "The signature is not a XAdES signature");
			// A receives the caller's z and the configured timestamp server; this is the only step
			// that differs from Upgrade.
			ab.A(z, TimestampServerName());
			xades.ME(ab);
			// M() is called only when ab.LY() reports true.
			if (ab.LY()) M();
		} finally {
			object ac = ab;
			Di.L(ref ac);
			ab = (vXm)ac;
		}
	}
	[fZ("Upgrade")]
	public void Upgrade(int z) {
		if (Di.N(edu) && edw == null && ((edy != null) ? edy.Length : 0) == 0) Di.w(1048578, "Neither input filename nor an input stream have been provided");
		if (!Di.N(edu) && edw != null) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
		if (!Di.N(edu) && System.IO.File.Exists(edu) == false) Di.w(33554433, "The input file does not exist");
		if (!Di.N(edv) && edx != null) Di.w(1048578, "Either output filename or output stream should be specified, but not both");
		m = Di.w();
		q();
		if (signatureIndex < 0 || signatureIndex >= eds.SignatureHandlerCount) Di.T("Failed to load signature data");
		SBXMLSOAP.TElXMLSOAPCustomSignatureHandler aa = eds[signatureIndex];
		if ((aa is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler) == false) Di.w(33554436, "Unsupported signature type");
		edt = aa as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
		vXm ab = new vXm();
		try {
			ab.H(new lP(HandleTLSCertValidate));
			ab.XO(new vNc(HandleTimestampRequest));
			xades.Mk(ab);
			ab.b((SBXMLAdESIntf.TElXAdESVerifier)edt.XAdESProcessor);
			if (ab.Lk() == false) Di.w(1048579, "The signature is not a XAdES signature");
			// Unlike Timestamp, this step also passes xades.rQ().
			ab.H(z, TimestampServerName(), xades.rQ());
			xades.ME(ab);
			if (ab.LY()) M();
		} finally {
			object ac = ab;
			Di.L(ref ac);
			ab = (vXm)ac;
		}
	}
	/// <summary>
	/// Protected property wrappers over the accessors above, marked with Dv.
	/// </summary>
	[Dv] protected string SignerText3 {get { return GetSignerText3(); } set { SetSignerText3(value); }}
	[Dv] protected string SignerText4 {get { return GetSignerText4(); } set { SetSignerText4(value); }}
	[Dv] protected string SignerText8 {get { return GetSignerText8(); } set { SetSignerText8(value); }}
	[Dv] protected string SignerText6 {get { return GetSignerText6(); } set { SetSignerText6(value); }}
	[Dv] protected string SignerText7 {get { return GetSignerText7(); } set { SetSignerText7(value); }}
	[Dv] protected string SignerText5 {get { return GetSignerText5(); } set { SetSignerText5(value); }}
	[Dv] protected string SignerText9 {get { return GetSignerText9(); } set { SetSignerText9(value); }}
	[Dv] protected string SignerText10 {get { return GetSignerText10(); } set { SetSignerText10(value); }}
	[Dv] protected byte[] SignerData {get { return GetSignerData(); } set { SetSignerData(value); }}
	[Dv] protected string SignerText11 {get { return GetSignerText11(); } set { SetSignerText11(value); }}
	[Dv] protected string SignerText12 {get { return GetSignerText12(); } set { SetSignerText12(value); }}
	[Dv] protected string SignerText13 {get { return GetSignerText13(); } set { SetSignerText13(value); }}
	[Dv] protected string SignerText14 {get { return GetSignerText14(); } set { SetSignerText14(value); }}
	[Dv] protected string SignerText15 {get { return GetSignerText15(); } set { SetSignerText15(value); }}
	[Dv] protected string SignerText16 {get { return GetSignerText16(); } set { SetSignerText16(value); }}
	[Dv] protected string SignerText17 {get { return GetSignerText17(); } set { SetSignerText17(value); }}
	[Dv] protected string SignerText18 {get { return GetSignerText18(); } set { SetSignerText18(value); }}
	[Dv] protected string SignerText19 {get { return GetSignerText19(); } set { SetSignerText19(value); }}
	[Dv] protected string SignerText20 {get { return GetSignerText20(); } set { SetSignerText20(value); }}
	[Dv] protected string SignerText21 {get { return GetSignerText21(); } set { SetSignerText21(value); }}
	[Dv] protected bool SignerFlag3 {get { return GetSignerFlag3(); } set { SetSignerFlag3(value); }}
	[Dv] protected int SignerNumber {get { return GetSignerNumber(); } set { SetSignerNumber(value); }}
	[Dv] protected bool SignerFlag4 {get { return GetSignerFlag4(); } set { SetSignerFlag4(value); }}

	/// <summary>
	/// Public properties tagged with DX enum names. TimestampServerName is exposed as a method, not
	/// a property.
	/// </summary>
	[DX("XAdESVersionEnum")] public int XAdESVersion {get { return GetXAdESVersion(); } set { SetXAdESVersion(value); }}
	[DX("XAdESFormEnum")] public int XAdESForm {get { return GetXAdESForm(); } set { SetXAdESForm(value); }}
	[System.Runtime.CompilerServices.SpecialName] public string TimestampServerName() { return GetTimestampServer(); }
	[DX("RevocationCheckOption")] public int RevocationCheck {get { return GetRevocationCheck(); } set { SetRevocationCheck(value); }}
	[DX("ChainValidity")] public int ChainValidationResult {get { return GetChainValidationResult(); }}
	#endregion
	#region Class information
	/// <summary>
	/// Every SOAPSigner returns the same Meta instance.
	/// </summary>
	public override Dr.Az oB() {
		return Meta.Instance;
	}
	/// <summary>
	/// Instance is built once by the static constructor. C creates a new SOAPSigner from the two
	/// constructor arguments.
	/// </summary>
	public class Meta : vNT.Ue {
		internal static readonly SOAPSigner.Meta Instance;
		public Meta() {
		}
		public override Type oR() {
			return typeof(SOAPSigner);
		}
		static Meta() {
			Instance = new SOAPSigner.Meta();
		}
		public override object C(object z, object aa) {
			return new SOAPSigner(z, aa);
		}
	}
	#endregion
}
/// <summary>
/// A subclass can change behaviour through the virtual hooks ConfirmSignature, ValidateSignerChain,
/// GetCertificateStorage, FinishVerification and AfterSignaturesVerified.
/// </summary>
[fW("SOAPBasicVerifier", 922, "")] public class SOAPBasicVerifier: fl {
	#region Constants
	/// <summary>
	/// HMACSignatureMethod is compared with Verifier.SignatureMethodType. The Soap* constants are
	/// compared with the validation status cast to int.
	/// </summary>
	private const int HMACSignatureMethod = 1;
	private const int SoapSignatureValid = 1;
	private const int SoapSignatureCorrupted = 2;
	private const int SoapReferencesCorrupted = 3;
	private const int SoapCertificateNotFound = 4;
	/// <summary>
	/// These values are assigned to TElCertificateLookup.Criteria and Options when VerifySignature
	/// searches for an unknown signer.
	/// </summary>
	private const int LookupByIssuerAndSerial = 1025;
	private const int LookupBySubjectKeyId = 128;
	private const int LookupOptions = 3;
	#endregion
	#region Fields
	/// <summary>
	/// Set only from the first constructor argument, and only when it is a vNl. When it is null, no
	/// events fire and the certificate lookup in VerifySignature is skipped entirely.
	/// </summary>
	protected vNl eventSink;
	protected SBXMLCore.TElXMLDOMDocument document;
	protected SBXMLSOAP.TElXMLSOAPMessage message;
	protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler currentHandler;
	protected string inputFile;
	protected System.IO.Stream inputStream;
	/// <summary>
	/// Used only when inputFile is empty and inputStream is null.
	/// </summary>
	protected byte[] inputBytes;
	protected string tempPath;
	protected string encoding;
	protected mA signingCertificate;
	protected byte[] hmacKey;
	protected si ownNamespaces;
	protected si namespaces;
	/// <summary>
	/// Per-signature list. ResetSignatureState clears it, sP.x fills it from the handler's
	/// references before and after validation, and HandleResolveReference reads entries by
	/// position.
	/// </summary>
	protected sg references;
	/// <summary>
	/// Codes set in VerifySignature: 0 valid, 1 not verified or skipped, 2 corrupted or rejected by
	/// ConfirmSignature, 3 certificate not found, 4 other status, 5 references corrupted.
	/// </summary>
	protected int validationResult;
	/// <summary>
	/// Starts false, becomes true at the start of each VerifyMessage, and becomes false after any
	/// signature with a non-zero result. A message with no signatures leaves it true.
	/// </summary>
	protected bool allValid;
	protected bool validateChain;
	protected int flags;
	/// <summary>
	/// True only between the start of the signature loop and its finally block.
	/// </summary>
	protected bool verifying;
	/// <summary>
	/// Starts false and has no setter in this class, so subclasses control it.
	/// </summary>
	protected bool removeVerifiedSignatures;
	#endregion
	#region Events handling
	protected virtual void SetEventSink(object d) {
		if (d is vNl) eventSink = (vNl)(d);
	}
	#endregion
	#region Services
	/// <summary>
	/// Runs at the start of every VerifySignature so the chain flag, certificate and references of
	/// the previous signature do not carry over.
	/// </summary>
	protected virtual void ResetSignatureState() {
		validateChain = false;
		if (signingCertificate != null) {
			object e = signingCertificate;
			Di.L(ref e);
			signingCertificate = (mA)e;
		}
		references.Clear();
	}
	protected virtual void FinishVerification() {
	}
	/// <summary>
	/// The base accepts every signature. An override returning false turns a result of 0 into 2.
	/// </summary>
	protected virtual bool ConfirmSignature() {
		return true;
	}
	/// <summary>
	/// Called only for a valid status. With validateChain set by the SignatureFound handler, the
	/// base reports that chain validation is unsupported.
	/// </summary>
	protected virtual void ValidateSignerChain() {
		if (validateChain) Di.w(1048578, "Certificate chain validation is not supported");
	}
	/// <summary>
	/// Used for the signer lookup and for the second Validate attempt in VerifySignature; the base
	/// returns null after calling Di.H.
	/// </summary>
	protected virtual SBCustomCertStorage.TElCustomCertStorage GetCertificateStorage() {
		SBCustomCertStorage.TElCustomCertStorage d = null;
		Di.H();
		return d;
	}
	/// <summary>
	/// A non-empty inputFile takes priority. Otherwise the caller's stream is used, or the bytes
	/// are wrapped by fQ.r. Only that wrapper goes to Di.L afterwards; the caller's stream is not.
	/// Any failure is passed to fQ.S with a generic message.
	/// </summary>
	protected virtual void LoadMessage() {
		try {
			if (!Di.N(inputFile)) {
				document.LoadFromFile(inputFile, encoding, true);
				O(0, "SOAPVerifier.AfterLoadDocument.XMLDocument", document);
				message.LoadFromXML(document);
			} else {
				System.IO.Stream source;
				if (inputStream == null) source = fQ.r(inputBytes); else source = inputStream;
				try {
					document.LoadFromStream(source, encoding, true);
					O(0, "SOAPVerifier.AfterLoadDocument.XMLDocument", document);
					message.LoadFromXML(document);
				} finally {
					if (source != inputStream) {
						object j = source;
						Di.L(ref j);
						source = (System.IO.Stream)j;
					}
				}
			}
			O(0, "SOAPVerifier.AfterLoadMessage.SOAPMessage", message);
		} catch (Exception ex) {
			fQ.S(ex, "Failed to load the message");
		}
	}
	protected virtual void AfterSignaturesVerified() {
	}
	/// <summary>
	/// Removes from the last stored index down to the first. For example, d = {0, 2, 3} removes 3,
	/// then 2, then 0, so if a removal renumbers later signatures the remaining indices still
	/// match. e is decremented to -1 to mark where the loop ends. A null or empty d removes
	/// nothing.
	/// </summary>
	protected virtual void RemoveSignatures(int[] d) {
		int e = 0;
		int h;
		if (d == null) h = 0; else h = d.Length;
		int j;
		j = h - 1;
		if (j >= e) {
			e--;
			do {
				message.RemoveSignature(d[j]);
				j--;
			} while (j != e);
		}
	}
	protected void VerifySignature(SBXMLSOAP.TElXMLSOAPBaseSignatureHandler d) {
		SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
		// Starts at 1, so a handler that declines below leaves the result at 1.
		validationResult = 1;
		currentHandler = d;
		ResetSignatureState();
		bool proceed = true;
		// Lets the verifier call HandleResolveReference while Validate runs; currentHandler, set
		// just above, is what that callback searches.
		d.Verifier.OnResolveReference += HandleResolveReference;
		if (eventSink != null) {
			// When the handler carries certificates, SignatureFound reports no issuer and no key
			// ID, with known set to true.
			if (d.Certificates.Count > 0) {
				bool[] proceedParam = Di.xx(proceed);
				bool[] chainParam = Di.xx(validateChain);
				eventSink.FireSignatureFound("", Di.w(), Di.w(), true, proceedParam, chainParam);
				proceed = Di.xp(proceedParam);
				validateChain = Di.xp(chainParam);
			} else {
				SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
				int last, index;
				// Finds the first X509Data entry in KeyInfo. With no such entry, x509Data stays
				// null.
				last = d.Verifier.Signature.KeyInfo.Count - 1;
				index = 0;
				if (index <= last) {
					last++;
					do {
						if (d.Verifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data) {
							x509Data = d.Verifier.Signature.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data;
							break;
						}
						index++;
					} while (index != last);
				}
				bool certificateKnown = false;
				if (x509Data != null) {
					SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((System.ComponentModel.Component)null);
					try {
						// Issuer and serial number take priority over the subject key identifier,
						// and only the first entry of each is used. The certificate counts as
						// known when FindFirst returns an index of 0 or more.
						if (x509Data.IssuerSerialCount > 0) {
							lookup.Criteria = LookupByIssuerAndSerial;
							lookup.IssuerRDN.Assign(x509Data[0]);
							lookup.SerialNumber = SBUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
							lookup.Options = LookupOptions;
							certificateKnown = GetCertificateStorage().FindFirst(lookup) >= 0;
						} else if (x509Data.SKICount > 0) {
							lookup.Criteria = LookupBySubjectKeyId;
							lookup.SubjectKeyIdentifier = SBUtils.__Global.CloneArray(x509Data.get_SKIs(0));
							lookup.Options = LookupOptions;
							certificateKnown = GetCertificateStorage().FindFirst(lookup) >= 0;
						}
					} finally {
						object lookupObject = lookup;
						Di.L(ref lookupObject);
						lookup = (SBCustomCertStorage.TElCertificateLookup)lookupObject;
					}
				}
				bool[] proceedFlag = Di.xx(proceed);
				bool[] chainFlag = Di.xx(validateChain);
				// The event arguments follow the X509Data content: none gives empty values with
				// known false. X509Data with neither issuer/serial nor SKI is reported as an
				// invalid key type.
				if (x509Data == null) eventSink.FireSignatureFound("", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedFlag, chainFlag); else if (x509Data.IssuerSerialCount > 0) eventSink.FireSignatureFound(x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), certificateKnown, proceedFlag, chainFlag); else if (x509Data.SKICount > 0) eventSink.FireSignatureFound("", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), certificateKnown, proceedFlag, chainFlag); else Di.w(33554434, "Invalid key type");
				proceed = Di.xp(proceedFlag); validateChain = Di.xp(chainFlag);
				// Declining with an unknown certificate gives 3. Declining with a known
				// certificate falls through to the check below and gives 1.
				if (proceed == false && certificateKnown == false) {
					validationResult = 3;
					return;
				}
			}
		}
		if (proceed == false) {
			validationResult = 1;
			return;
		}
		// For HMAC, a copy of hmacKey is set as key data before Validate. The finally block clears
		// it even when Validate throws.
		if (d.Verifier.SignatureMethodType == HMACSignatureMethod) {
			hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
			hmacData.Key.Key = SBUtils.__Global.CloneArray(hmacKey);
			d.Verifier.KeyData = hmacData;
		}
		// References are copied before Validate so HandleResolveReference can index them during
		// validation, and copied again afterwards to reflect the state after validation.
		sP.x(d.References, references, true);
		SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus status;
		try {
			O(0, "SOAPVerifier.BeforeValidateSignature.SOAPSignatureHandler", d);
			status = d.Validate();
		} finally {
			if (d.Verifier.SignatureMethodType == HMACSignatureMethod) {
				d.Verifier.KeyData = null;
				object keyObject;
				keyObject = hmacData;
				Di.L(ref keyObject);
				hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)keyObject;
			}
		}
		// When the certificate is not found, validation is retried once against
		// GetCertificateStorage(). A second miss returns 3 without firing SignatureValidated.
		if ((int)status == SoapCertificateNotFound) {
			status = d.Validate(GetCertificateStorage());
			if ((int)status == SoapCertificateNotFound) {
				validationResult = 3;
				return;
			}
		}
		// The signer certificate is cloned into a fresh mA, which ResetSignatureState releases on
		// the next signature.
		if (d.SignerCertificate != null) {
			signingCertificate = new mA();
			d.SignerCertificate.Clone((SBX509.TElX509Certificate)signingCertificate.at_, true);
		}
		sP.x(d.References, references, true);
		if ((int)status == SoapSignatureValid) {
			validationResult = 0;
		} else if ((int)status == SoapSignatureCorrupted) {
			validationResult = 2;
		} else if ((int)status == SoapReferencesCorrupted) {
			validationResult = 5;
		} else if ((int)status == SoapCertificateNotFound) {
			validationResult = 3;
		} else {
			validationResult = 4;
		}
		// ConfirmSignature runs only when the result is already 0.
		if (validationResult == 0 && ConfirmSignature() == false) validationResult = 2;
		if (eventSink != null) {
			SBXMLSec.TElXMLReference reference;
			int last, index;
			// A valid status reports every reference as valid. A references-corrupted status
			// rechecks each reference with ValidateReference. Other statuses fire no reference
			// events.
			if ((int)status == SoapSignatureValid) {
				last = d.References.Count - 1;
				index = 0;
				if (index <= last) {
					last++;
					do {
						reference = d.References[index];
						eventSink.FireReferenceValidated(reference.ID, reference.URI, reference.RefType, index, true);
						index++;
					} while (index != last);
				}
			} else if ((int)status == SoapReferencesCorrupted) {
				last = d.References.Count - 1;
				index = 0;
				if (index <= last) {
					last++;
					do {
						reference = d.References[index];
						eventSink.FireReferenceValidated(reference.ID, reference.URI, reference.RefType, index, d.Verifier.ValidateReference(reference));
						index++;
					} while (index != last);
				}
			}
			if (signingCertificate != null) eventSink.FireSignatureValidated(signingCertificate.vZ(), signingCertificate.vk(), signingCertificate.Hv(), validationResult); else eventSink.FireSignatureValidated("", Di.w(), Di.w(), validationResult);
		}
		// Checks status, not validationResult, so the chain step still runs when ConfirmSignature
		// rejected the signature.
		if ((int)status == SoapSignatureValid) ValidateSignerChain();
	}
	protected void VerifyMessage() {
		int[] d = null;
		allValid = true;
		validationResult = 1;
		// The same input rules as the signer: bytes count only when there is no file name and no
		// stream.
		if (Di.N(inputFile) && inputStream == null && ((inputBytes != null) ? inputBytes.Length : 0) == 0) Di.w(1048578, "Neither input filename nor an input stream have been provided");
		if (!Di.N(inputFile) && inputStream != null) Di.w(1048578, "Either input filename or input stream should be specified, but not both");
		if (!Di.N(inputFile) && System.IO.File.Exists(inputFile) == false) Di.w(33554433, "The input file does not exist");
		// LoadMessage runs outside the try block, so a load failure leaves verifying false and
		// skips FinishVerification.
		LoadMessage();
		try
		{
			verifying = true;
			int e = message.SignatureHandlerCount - 1;
			int h = 0;
			if (h <= e) {
				e++;
				do {
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler j = message[h];
					// A handler of an unsupported type is reported before any of its verification
					// starts.
					if (!(j is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)) Di.w(33554436, "Unsupported signature type");
					VerifySignature(j as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
					if (validationResult != 0) allValid = false;
					// Indices are collected in ascending order and removed only after the loop, so
					// message[h] stays stable while verifying.
					if (removeVerifiedSignatures) {
						int k;
						if (d == null) k = 0; else k = d.Length;
						d = Di.F(d, k + 1);
						d[k] = h;
					}
					h++;
				} while (h != e);
			}
			int count;
			if (d == null) count = 0; else count = d.Length;
			if (count > 0) RemoveSignatures(d);
			// Runs only if the loop completes. The finally block always clears verifying and calls
			// FinishVerification.
			AfterSignaturesVerified();
		} finally {
			verifying = false;
			FinishVerification();
		}
	}
	/// <summary>
	/// The reference is located by identity in currentHandler.References. A reference that is not
	/// found, or whose position is beyond the copied references list, is ignored.
	/// </summary>
	protected void HandleResolveReference(object d, string e, SBXMLSec.TElXMLReference h) {
		if (currentHandler == null) return;
		int j = -1;
		int k, o;
		k = currentHandler.References.Count - 1;
		o = 0;
		if (o <= k) {
			k++;
			do {
				if (currentHandler.References[o] == h) {
					j = o;
					break;
				}
				o++;
			} while (o != k);
		}
		if (j < 0 || j >= references.get_Count()) return;
		if (eventSink != null) eventSink.FireResolveReference(e, j);
		// The bound is checked again after the event, so the b(j) lookup stays within the list
		// even if it shrank during the event.
		if (j >= references.get_Count()) return;
		sE p = references.b(j);
		// An entry with a non-empty Fj value is resolved to an element in document using
		// ownNamespaces; URINode is set only if an element is found. Otherwise, non-empty FC data
		// is copied into URIData. With both empty, the reference is left unchanged.
		if (!Di.N(p.Fj())) {
			SBXMLCore.TElXMLDOMElement u = sP.H(document, p.Fj(), ownNamespaces);
			if (u != null) h.URINode = u;
		} else {
			byte[] z;
			z = p.FC();
			int aa;
			if (z == null) aa = 0; else aa = z.Length;
			if (aa > 0) h.URIData = SBUtils.__Global.CloneArray(p.FC());
		}
	}
	#endregion
	#region Public methods
	public string GetInputFile() {
		return inputFile;
	}
	public void SetInputFile(string d) {
		inputFile = d;
	}
	public System.IO.Stream GetInputStream() {
		return inputStream;
	}
	public void SetInputStream(System.IO.Stream d) {
		inputStream = d;
	}
	public byte[] GetInputBytes() {
		return inputBytes;
	}
	public void SetInputBytes(byte[] d) {
		inputBytes = Di.xE(d);
	}
	public string GetEncoding() {
		return encoding;
	}
	public void SetEncoding(string d) {
		encoding = d;
	}
	public mA GetSigningCertificate() {
		return signingCertificate;
	}
	/// <summary>
	/// Returns 1 for a WS-Security handler and 2 otherwise, including before any verification when
	/// currentHandler is null.
	/// </summary>
	public int GetSignatureType() {
		if (currentHandler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) return 1; else return 2;
	}
	/// <summary>
	/// These accessors describe currentHandler, which is the last handler verified, and return
	/// defaults (0, "" or false) before any verification.
	/// </summary>
	public int GetCanonicalizationMethod() {
		if (currentHandler != null && currentHandler.Verifier != null) return sP.F(currentHandler.Verifier.CanonicalizationMethod); else return 0;
	}
	public string GetInclusiveNamespacesPrefixList() {
		if (currentHandler != null && currentHandler.Verifier != null) return currentHandler.Verifier.InclusiveNamespacesPrefixList; else return "";
	}
	public string GetHashAlgorithm() {
		// For HMAC, the hash comes from the MAC method's digest method. Otherwise it is derived
		// from the signature method together with the signer certificate.
		if (currentHandler != null && currentHandler.Verifier != null) if (currentHandler.Verifier.SignatureMethodType == HMACSignatureMethod) return ZX.xj(SBXMLSec.__Global.DigestMethodToHashAlgorithm(SBXMLSec.__Global.GetDigestMethodFromMACMethod(currentHandler.Verifier.MACMethod))); else return ZX.xj(sP.M(currentHandler.Verifier.SignatureMethod, currentHandler.SignerCertificate)); else return "";
	}
	public bool GetUsePSS() {
		if (currentHandler != null && currentHandler.Verifier != null) return SBXMLSec.__Global.IsRSAPSSSignatureMethod(currentHandler.Verifier.SignatureMethod); else return false;
	}
	public bool GetIsHMAC() {
		if (currentHandler != null && currentHandler.Verifier != null) return currentHandler.Verifier.SignatureMethodType == HMACSignatureMethod; else return false;
	}
	public sg GetReferences() {
		return references;
	}
	public int GetSignatureValidationResult() {
		return validationResult;
	}
	public bool GetAllSignaturesValid() {
		return allValid;
	}
	public int GetFlags() {
		return flags;
	}
	public void SetFlags(int d) {
		flags = d;
	}
	public si GetNamespaces() {
		return namespaces;
	}
	/// <summary>
	/// namespaces always ends up as ownNamespaces or null, never as d itself. Passing the object
	/// namespaces already points to does nothing.
	/// </summary>
	public void SetNamespaces(si d) {
		if (d != namespaces) {
			if (d != null) {
				DQ h = d;
				ownNamespaces.tW(h);
				namespaces = ownNamespaces;
			} else {
				ownNamespaces.Clear();
				namespaces = null;
			}
		}
	}
	public string GetKeyName() {
		if (currentHandler != null)
			return currentHandler.KeyName;
		else
			return "";
	}
	public string GetSignatureId() {
		if (currentHandler != null && currentHandler.Verifier != null && currentHandler.Verifier.Signature != null) return currentHandler.Verifier.Signature.ID; else return "";
	}
	public string GetTempPath() {
		return tempPath;
	}
	public void SetTempPath(string d) {
		tempPath = d;
	}
	/// <summary>
	/// TempPath and HMACKey are matched case-insensitively. HMACKey is decoded through oB().A into
	/// the key that VerifySignature uses for HMAC signatures. All other names go to the base class.
	/// </summary>
	protected override void s(string d, string e) {
		if (SBStrUtils.__Global.StringEquals(d, "TempPath", true))
		{
			TempPath = oB().A(e);
		}
		else
		{
			if (SBStrUtils.__Global.StringEquals(d, "HMACKey", true))
			{
				hmacKey = oB().A(e, Di.w());
			}
			else
			{
				base.s(d, e);
			}
		}
	}
	#endregion
	#region Construction and destruction
	/// <summary>
	/// The event sink is taken from the first argument before any fields are set. The two library
	/// initialisation calls run last.
	/// </summary>
	public SOAPBasicVerifier(object d, object e) : base(d, e) {
		SetEventSink(d);
		inputFile = "";
		inputStream = null;
		tempPath = "";
		encoding = "";
		signingCertificate = null;
		hmacKey = Di.w();
		references = new sg();
		ownNamespaces = new si();
		namespaces = ownNamespaces;
		validationResult = 1;
		allValid = false;
		validateChain = false;
		flags = 0;
		document = new SBXMLCore.TElXMLDOMDocument();
		message = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
		currentHandler = null;
		verifying = false;
		removeVerifiedSignatures = false;
		AZ.D().x();
		SBXMLSOAPSecurity.__Global.Initialize();
	}
	/// <summary>
	/// Each owned object goes through Di.L and is stored back. currentHandler is only cleared,
	/// because it belongs to the message.
	/// </summary>
	public override void oh() {
		object d = message;
		Di.L(ref d);
		message = (SBXMLSOAP.TElXMLSOAPMessage)d;
		d = document;
		Di.L(ref d);
		document = (SBXMLCore.TElXMLDOMDocument)d;
		if (signingCertificate != null) {
			object e = signingCertificate;
			Di.L(ref e);
			signingCertificate = (mA)e;
		}
		d = references;
		Di.L(ref d);
		references = (sg)d;
		d = ownNamespaces;
		Di.L(ref d);
		ownNamespaces = (si)d;
		currentHandler = null;
		base.oh();
	}
	#endregion
	#region Published methods
	[fZ("Verify")]
	public void Verify() {
		VerifyMessage();
	}
	[Dv] protected string KeyName {get { return GetKeyName(); }}
	[Dv] protected string SignatureId {get { return GetSignatureId(); }}
	[Dv] protected string InclusiveNamespacesPrefixList {get { return GetInclusiveNamespacesPrefixList(); }}
	[Dv] protected string TempPath {get { return GetTempPath(); } set { SetTempPath(value); }}


	/// <summary>
	/// Public properties tagged with DX enum names. UsesPSS is exposed as a method.
	/// </summary>
	[DX("SOAPSignatureType")] public int SignatureType {get { return GetSignatureType(); }}
	[DX("XMLCanonicalizationMethod")] public int CanonicalizationMethod {get { return GetCanonicalizationMethod(); }}
	[System.Runtime.CompilerServices.SpecialName] public bool UsesPSS() { return GetUsePSS(); }
	[DX("XMLSignatureValidity")] public int SignatureValidationResult {get { return GetSignatureValidationResult(); }}
	#endregion
	#region Class information
	public override Dr.Az oB() {
		return Meta.Instance;
	}
	/// <summary>
	/// Same singleton pattern as SOAPSigner.Meta; on and ov only defer to the base class.
	/// </summary>
	public class Meta : fl.Ay {
		internal static readonly SOAPBasicVerifier.Meta Instance;
		public Meta() {
		}
		public override Type oR() {
			return typeof(SOAPBasicVerifier);
		}
		static Meta() {
			Instance = new SOAPBasicVerifier.Meta();
		}
		public override object C(object d, object e) {
			return new SOAPBasicVerifier(d, e);
		}
		public override void on() {
			base.on();
		}
		public override void ov() {
			base.ov();
		}
	}
	#endregion
}
}

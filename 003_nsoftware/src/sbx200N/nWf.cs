/*
 * Extends the SOAP verifier with XAdES handling through the nKl helper in xades, and can write the
 * message back to a file, a stream or outputBytes. ResetVerifier attaches the current handler's
 * XAdES processor, ValidateAdvancedForm and ValidateCertificateChain run the XAdES and chain
 * checks, and SaveMessage writes the document when xades.FS() allows it. The update actions call
 * PrepareSignatureUpdate to load the message and select the signature at signatureIndex, apply one
 * xades step, then save. Constructor-wired callbacks forward xades notifications to the nWs owner.
 */
namespace sbx200N {
	[sj("SOAPVerifier", 924, "")]
	public class nWf : nWV {
		/// <summary>
		/// Created in the constructor; nearly every accessor and setting in this class reads or
		/// writes through it.
		/// </summary>
		protected nKl xades;
		
		protected string outputFile;
		
		protected System.IO.Stream outputStream;
		
		protected byte[] outputBytes;
		
		/// <summary>
		/// Set by PrepareSignatureUpdate once the message is loaded and cleared at the start of
		/// SaveMessage; the update actions save only while it is set.
		/// </summary>
		protected bool updating;
		
		protected string customSetting;

		/// <summary>
		/// Keeps only an nWs owner. Because the base constructor calls this override too, events
		/// here is either null or an nWs, which the "as nWs" casts in the On methods rely on.
		/// </summary>
		protected override void SetEventHandler(object owner) {
			if (owner is nWs) {
				events = (nWs) owner;
			}
		}
		
		/// <summary>
		/// With no current handler, xades is reset and validateChain stays false. With a handler,
		/// validateChain becomes true, so the SignatureFound event in VerifySignature receives true
		/// for chain checking unless it changes it, and the handler's XAdES processor is attached
		/// to xades.
		/// </summary>
		protected override void ResetVerifier() {
			base.ResetVerifier();
			this.xades.FM();
			if (currentHandler == null) {
				this.xades.z();
				this.xades.Fc();
				((mT) this.xades).w();
				this.xades.FF();
				this.xades.Fx().t();
				return;
			}
			
			validateChain = true;
			// A processor of any other type makes this cast throw InvalidCastException.
			this.xades.p(((SBXMLAdESIntf.TElXAdESVerifier) (currentHandler.XAdESProcessor)));
			this.b(0, "SOAPVerifier.AfterPrepareVerifier.XAdESVerifier", this.xades.FW());
		}
		
		/// <summary>
		/// Calls xades.MZ once verification ends, from VerifyAll's finally block.
		/// </summary>
		protected override void FinishVerification() {
			this.xades.MZ();
		}
		
		protected override bool ValidateAdvancedForm() {
			// lo() is the same FQ test that PrepareSignatureUpdate requires. For XAdES signatures,
			// xades.Q(false, false) decides whether a signature with status svsValid keeps code 0;
			// other signatures are always accepted.
			if (this.lo()) {
				this.xades.Fk();
				return this.xades.Q(false, false);
			} else {
				return true;
			}
		}
		
		protected override void ValidateCertificateChain() {
			// XAdES signatures go through xades.Q with the validateChain choice. Other signatures
			// get xades.B over the signer and the handler's certificates only when validateChain
			// is set. Each path calls MZ in a finally block, and xades.R receives the signer
			// certificate in every case.
			if (this.lo()) {
				this.b(0, "SOAPVerifier.BeforeVerifyXAdES.SOAPSignatureHandler", currentHandler);
				this.b(0, "SOAPVerifier.BeforeVerifyXAdES.XAdESVerifier", this.xades.FW());
				((mT) this.xades).c();
				try {
					this.xades.Q(validateChain, true);
				} finally {
					this.xades.MZ();
				}
			} else if (validateChain) {
				((mT) this.xades).c();
				try {
					this.xades.B(currentHandler.SignerCertificate, currentHandler.Certificates);
				} finally {
					this.xades.MZ();
				}
			}
			
			this.xades.R(currentHandler.SignerCertificate);
		}
		
		/// <summary>
		/// VerifySignature uses this storage for key-info lookups and for the second Validate
		/// attempt.
		/// </summary>
		protected override SBCustomCertStorage.TElCustomCertStorage GetCertificateStorage() {
			((mT) this.xades).h();
			return ((mT) this.xades).Q();
		}

		/// <summary>
		/// Readies one signature for an update action. The output targets must not both be set;
		/// unless a verification is running, the input is checked as in VerifyAll, the message is
		/// loaded, and the handler at signatureIndex becomes currentHandler.
		/// </summary>
		protected void PrepareSignatureUpdate() {
			if ((!fc.t(outputFile)) && (!(outputStream == null))) {
				fc.y(1048578, "Either output filename or output stream should be specified, but not both");
			}
			
			// While VerifyAll runs, it returns here without loading the message or setting
			// updating.
			if (verifying) {
				return;
			}
			
			bool noInput = fc.t(inputFile) && inputStream == null && (inputBytes == null || inputBytes.Length == 0);
			if (noInput) {
				fc.y(1048578, "Neither input filename nor an input stream have been provided");
			}
			
			if ((!fc.t(inputFile)) && (!(inputStream == null))) {
				fc.y(1048578, "Either input filename or input stream should be specified, but not both");
			}
			
			if ((!fc.t(inputFile)) && (!System.IO.File.Exists(inputFile))) {
				fc.y(39845889, "The input file does not exist");
			}
			
			LoadMessage();
			updating = true;
			// signatureIndex must lie in [0, SignatureHandlerCount); with two signatures only 0
			// and 1 pass.
			if ((signatureIndex < 0) || (signatureIndex >= message.SignatureHandlerCount)) {
				fc.J("Failed to load signature data");
			}
			
			SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = message[signatureIndex];
			if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler)) {
				fc.y(33554436, "Unsupported signature type");
			}
			
			// Assigned before ResetVerifier so the override attaches this handler's XAdES
			// processor, which xades.FQ must then accept.
			currentHandler = (handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
			this.ResetVerifier();
			if (!this.xades.FQ()) {
				fc.y(1048579, "The signature is not a XAdES signature");
			}
			
			this.xades.Fk();
		}
		
		protected override void LoadMessage() {
			base.LoadMessage();
			// xades.c gets false after every load and again before saving, and true after
			// signatures are removed.
			this.xades.c(false);
		}
		
		protected override void SaveMessage() {
			// Cleared first, so updating is false after any save attempt, including when
			// xades.FS() is false and nothing is written.
			updating = false;
			if (!this.xades.FS()) {
				return;
			}
			
			try {
				this.xades.c(false);
				this.b(0, "SOAPSigner.BeforeSaveMessage.SOAPMessage", message);
				this.b(0, "SOAPSigner.BeforeSaveDocument.XMLDocument", document);
				// Writes to outputFile when fc.t(outputFile) is false; otherwise to outputStream,
				// or to a MemoryStream whose contents sr.p turns into outputBytes when no stream
				// is set. outputBytes is replaced only in that last case.
				if (!fc.t(outputFile)) {
					document.SaveToFile(outputFile, ((short) (0)), encoding);
				} else {
					System.IO.Stream target;
					if (outputStream == null) {
						target = new System.IO.MemoryStream();
					} else {
						target = outputStream;
					}
					
					try {
						document.SaveToStream(target, ((short) (0)), encoding);
						if (outputStream == null) {
							outputBytes = sr.p(target);
						}
						
					} finally {
						// Only the MemoryStream created here goes to fc.Q; a caller's outputStream
						// does not.
						if (((System.Object) (target)) != ((System.Object) (outputStream))) {
							object disposable = target;
							fc.Q(ref disposable);
							target = (System.IO.Stream) disposable;
						}
						
					}
				}
			} catch (System.Exception error) {
				// Failures on every path go to sr.B with one message.
				sr.B(error, "Failed to save the message");
			}
		}
		
		protected override void RemoveSignatures(int[] indices) {
			base.RemoveSignatures(indices);
			this.xades.c(true);
		}

		/// <summary>
		/// The On methods are the callbacks handed to xades in the constructor; each forwards its
		/// arguments unchanged to the matching nWs event and does nothing while events is null.
		/// </summary>
		protected void OnChainValidated(string subject, int validationResult, int validationDetails) {
			if (events != null) {
				(events as nWs).FireChainValidated(subject, validationResult, validationDetails);
			}
		}
		
		protected void OnTimestampFound(string issuer, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validate, bool[] validateChainRef) {
			if (events != null) {
				(events as nWs).FireTimestampFound(issuer, serialNumber, subjectKeyId, certFound, validate, validateChainRef);
			}
		}
		
		protected void OnTimestampValidated(string issuer, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
			if (events != null) {
				(events as nWs).FireTimestampValidated(issuer, serialNumber, subjectKeyId, time, validationResult, chainValidationResult, chainValidationDetails);
			}
		}
		
		protected void OnStoreCertificate(byte[] data, string[] uri) {
			if (events != null) {
				(events as nWs).FireStoreCertificate(data, uri);
			}
		}
		
		protected void OnStoreCRL(byte[] data, string[] uri) {
			if (events != null) {
				(events as nWs).FireStoreCRL(data, uri);
			}
		}
		
		protected void OnStoreOCSPResponse(byte[] data, string[] uri) {
			if (events != null) {
				(events as nWs).FireStoreOCSPResponse(data, uri);
			}
		}
		
		protected void OnRetrieveCertificate(string uri) {
			if (events != null) {
				(events as nWs).FireRetrieveCertificate(uri);
			}
		}
		
		protected void OnRetrieveCRL(string uri) {
			if (events != null) {
				(events as nWs).FireRetrieveCRL(uri);
			}
		}
		
		protected void OnRetrieveOCSPResponse(string uri) {
			if (events != null) {
				(events as nWs).FireRetrieveOCSPResponse(uri);
			}
		}
		
		protected void OnTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (events != null) {
				(events as nWs).FireTLSCertValidate(serverHost, serverIP, accept);
			}
		}
		
		/// <summary>
		/// Timestamp requests go out through the general FireNotification event under the name
		/// TimestampRequest, so no nWs cast is needed.
		/// </summary>
		protected void OnTimestampRequest(fi sender, string details) {
			if (events != null) {
				events.FireNotification("TimestampRequest", details);
			}
		}
		
		/// <summary>
		/// J, K, D, S and Q here take no arguments, like nWV's accessors of the same names, and
		/// hide them. Through an nWf reference, J returns outputFile rather than the hash
		/// algorithm. nWV's own properties call through an nWV-typed self, so A and j still reach
		/// the base methods.
		/// </summary>
		public string J() {
			return outputFile;
		}
		
		public void S(string value) {
			outputFile = value;
		}
		
		public System.IO.Stream t() {
			return outputStream;
		}
		
		public void D(System.IO.Stream value) {
			outputStream = value;
		}
		
		public byte[] I() {
			return outputBytes;
		}
		
		public string f() {
			return this.xades.Fi();
		}
		
		public void m(string value) {
			this.xades.tI(value);
		}
		
		public bool a() {
			return this.xades.wN();
		}
		
		public void f(bool value) {
			this.xades.y(value);
		}
		
		public int K() {
			return this.xades.wt();
		}
		
		public void I(int value) {
			this.xades.Ge(value);
		}
		
		public bool D() {
			return this.xades.ws();
		}
		
		public void V(bool value) {
			this.xades.Gb(value);
		}
		
		public int n() {
			return this.xades.wr();
		}
		
		/// <summary>
		/// The value goes through the mT view of xades; the property g reads and writes the same
		/// option.
		/// </summary>
		public void J([fO("RevocationCheckOption")]int value) {
			((mT) this.xades).f(value);
		}
		
		public bool Q() {
			return this.xades.wc();
		}
		
		public void n(bool value) {
			((mT) this.xades).z(value);
		}
		
		public mO S() {
			return ((mT) this.xades).V();
		}
		
		public void G(mO value) {
			this.xades.h(value);
		}
		
		public mO z() {
			return ((mT) this.xades).z();
		}
		
		public void c(mO value) {
			this.xades.U(value);
		}
		
		public mO Rv() {
			return this.xades.f();
		}
		
		public void e(mO value) {
			this.xades.x(value);
		}
		
		public mH RR() {
			return this.xades.wP();
		}
		
		public void K(mH value) {
			this.xades.c(value);
		}
		
		public mi RJ() {
			return this.xades.ww();
		}
		
		public void z(mi value) {
			this.xades.S(value);
		}
		
		public bool Rl() {
			return this.xades.FQ();
		}
		
		public int Rg() {
			return this.xades.FY();
		}
		
		public void Qr([fO("XAdESVersionEnum")]int value) {
			this.xades.tt(value);
		}
		
		public int RH() {
			return this.xades.Fb();
		}
		
		public string Ro() {
			return this.xades.Fp();
		}
		
		public string Ru() {
			return this.xades.Fa();
		}
		
		public string RP() {
			return this.xades.Fo();
		}
		
		public string Rt() {
			return this.xades.wd();
		}
		
		public int RI() {
			return this.xades.wY();
		}
		
		public int Rf() {
			return this.xades.wB();
		}
		
		public int Ra() {
			return this.xades.Fx().G();
		}
		
		public mO RK() {
			return this.xades.FT();
		}
		
		public mH RD() {
			return this.xades.Fg();
		}
		
		public mi RW() {
			return this.xades.FL();
		}
		
		public mn Rn() {
			return this.xades.FV();
		}
		
		public bool RC() {
			return this.xades.FN();
		}
		
		public mj Rb() {
			return this.xades.Fr();
		}
		
		public string RX() {
			return this.xades.Fz();
		}
		
		public string RM() {
			return this.xades.Uc();
		}
		
		public byte[] RY() {
			return this.xades.UU();
		}
		
		public string RE() {
			return this.xades.UM();
		}
		
		public string RQ() {
			return this.xades.Uk();
		}
		
		public string RS() {
			return this.xades.Ue();
		}
		
		public string Rz() {
			return this.xades.UJ();
		}
		
		public string Jv() {
			return this.xades.UW();
		}
		
		public string JR() {
			return this.xades.US();
		}
		
		public string JJ() {
			return this.xades.UT();
		}
		
		public string Jl() {
			return this.xades.UV();
		}
		
		public void QQ(string value) {
			this.xades.th(value);
		}
		
		public string Jg() {
			return this.xades.Ur();
		}
		
		public void QY(string value) {
			this.xades.ts(value);
		}
		
		public string JH() {
			return this.xades.UN();
		}
		
		public void QB(string value) {
			this.xades.tq(value);
		}
		
		public Vl Jo() {
			return this.xades.wh();
		}
		
		public Vu Ju() {
			return this.xades.wI();
		}
		
		public Vz JP() {
			return this.xades.wX();
		}
		
		public mO Jt() {
			return this.xades.w();
		}
		
		public void QA(mO value) {
			this.xades.G(value);
		}
		
		public mO JI() {
			return ((ms) this.xades).e();
		}
		
		public string Jf() {
			return customSetting;
		}
		
		public void QW(string value) {
			customSetting = value;
		}
		
		public bool Ja() {
			// When document is null the setting reads as true and assignments are ignored.
			if (document != null) return document.WriteBOM; else return true;
		}
		
		public void Qh(bool value) {
			if (document != null) document.WriteBOM = value;
		}
		
		protected override string HE(string name) {
			nWf self = this;
			// A name that xades recognises is answered by xades, ahead of WriteBOM,
			// RemoveSignature and every base setting.
			if (this.xades.HA(name)) return this.xades.Hg(name);
			else if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true)) return Ml().Mq(self.WriteBOMValue);
			else if (SBStrUtils.__Global.StringEquals(name, "RemoveSignature", true)) return Ml().Mq(removeSignature);
			else return base.HE(name);
		}
		
		protected override void T(string name, string value) {
			nWf self = this;
			// The RemoveSignature value written here is the flag VerifyAll reads to decide whether
			// processed signatures are removed.
			if (this.xades.HA(name)) this.xades.HM(name, value);
			else if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true)) self.WriteBOMValue = Ml().J(value, self.WriteBOMValue);
			else if (SBStrUtils.__Global.StringEquals(name, "RemoveSignature", true)) removeSignature = Ml().J(value, removeSignature);
			else base.T(name, value);
		}
		
		public nWf(object owner, object context) : base(owner, context) {
			// This runs after the base constructor has already called the override; every xades
			// callback is wired to an On method before any action can run.
			SetEventHandler(owner);
			this.xades = new nKl();
			this.xades.tD(new nKr(OnTimestampFound));
			this.xades.tn(new nKc(OnTimestampValidated));
			this.xades.tR(new nKu(OnChainValidated));
			this.xades.tV(new nWb(OnStoreCertificate));
			this.xades.tc(new nWn(OnStoreCRL));
			this.xades.tM(new nWE(OnStoreOCSPResponse));
			this.xades.tz(new nKQ(OnRetrieveCertificate));
			this.xades.lk(new nKm(OnRetrieveCRL));
			this.xades.lt(new nKP(OnRetrieveOCSPResponse));
			this.xades.t(new mV(OnTLSCertValidate));
			this.xades.ll(new nWX(OnTimestampRequest));
			outputFile = "";
			outputStream = null;
			customSetting = "";
			updating = false;
		}
		
		public override void MP() {
			// xades goes to fc.Q before base.MP processes the base fields.
			object disposable = this.xades;
			fc.Q(ref disposable);
			this.xades = (nKl) disposable;
			base.MP();
		}
		
		/// <summary>
		/// Runs the AddTimestamp action: PrepareSignatureUpdate loads and selects the signature,
		/// xades.h applies the type and server, and when updating is set MZ is called before
		/// SaveMessage writes the result. JK, JD and JW below follow the same sequence, each with a
		/// different xades step after the mT.c call.
		/// </summary>
		[fE("AddTimestamp")]
		public void y(int timestampType, string timestampServer) {
			nWf self = this;
			self.PrepareSignatureUpdate();
			this.xades.h(timestampType, timestampServer);
			if (updating) {
				this.xades.MZ();
				SaveMessage();
			}
		}
		
		[fE("AddValidationDataRefs")]
		public void JK() {
			nWf self = this;
			self.PrepareSignatureUpdate();
			((mT) this.xades).c();
			this.xades.Fe();
			if (updating) {
				this.xades.MZ();
				SaveMessage();
			}
		}
		
		[fE("AddValidationDataValues")]
		public void JD() {
			nWf self = this;
			self.PrepareSignatureUpdate();
			((mT) this.xades).c();
			this.xades.FJ();
			if (updating) {
				this.xades.MZ();
				SaveMessage();
			}
		}
		
		[fE("AddTimestampValidationData")]
		public void JW() {
			nWf self = this;
			self.PrepareSignatureUpdate();
			((mT) this.xades).c();
			this.xades.Fd();
			if (updating) {
				this.xades.MZ();
				SaveMessage();
			}
		}
		
		/// <summary>
		/// These XAdESDetail and XAdESSetting properties read through the R and J accessors to
		/// xades; the setters write through QQ, QY and QB.
		/// </summary>
		[fK]
		protected string XAdESDetail1 {
			get {
				nWf self = this;
				return self.RX();
			}
		}
		
		[fK]
		protected string XAdESDetail2 {
			get {
				nWf self = this;
				return self.RM();
			}
		}
		
		[fK]
		protected byte[] XAdESDetailBytes {
			get {
				nWf self = this;
				return self.RY();
			}
		}
		
		[fK]
		protected string XAdESDetail3 {
			get {
				nWf self = this;
				return self.RE();
			}
		}
		
		[fK]
		protected string XAdESDetail4 {
			get {
				nWf self = this;
				return self.RQ();
			}
		}
		
		[fK]
		protected string XAdESDetail5 {
			get {
				nWf self = this;
				return self.RS();
			}
		}
		
		[fK]
		protected string XAdESDetail6 {
			get {
				nWf self = this;
				return self.Rz();
			}
		}
		
		[fK]
		protected string XAdESDetail7 {
			get {
				nWf self = this;
				return self.Jv();
			}
		}
		
		[fK]
		protected string XAdESDetail8 {
			get {
				nWf self = this;
				return self.JR();
			}
		}
		
		[fK]
		protected string XAdESDetail9 {
			get {
				nWf self = this;
				return self.JJ();
			}
		}
		
		[fK]
		protected string XAdESSetting1 {
			get {
				nWf self = this;
				return self.Jl();
			}
			set {
				nWf self = this;
				self.QQ(value);
			}
		}
		
		[fK]
		protected string XAdESSetting2 {
			get {
				nWf self = this;
				return self.Jg();
			}
			set {
				nWf self = this;
				self.QY(value);
			}
		}
		
		[fK]
		protected string XAdESSetting3 {
			get {
				nWf self = this;
				return self.JH();
			}
			set {
				nWf self = this;
				self.QB(value);
			}
		}
		
		[fK]
		protected int XAdESIntSetting {
			get {
				nWf self = this;
				return self.K();
			}
			set {
				nWf self = this;
				self.I(value);
			}
		}
		
		[fK]
		protected bool XAdESFlag {
			get {
				nWf self = this;
				return self.D();
			}
			set {
				nWf self = this;
				self.V(value);
			}
		}
		
		[fK]
		protected bool WriteBOMValue {
			get {
				nWf self = this;
				return self.Ja();
			}
			set {
				nWf self = this;
				self.Qh(value);
			}
		}

		/// <summary>
		/// True when xades.FQ() accepts the current signature; selects the XAdES paths in
		/// ValidateAdvancedForm and ValidateCertificateChain.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool lo() {
			nWf self = this;
			return self.Rl();
		}
		
		[fO("XAdESVersionEnum")]
		public int F {
			get {
				nWf self = this;
				return self.Rg();
			}
			set {
				nWf self = this;
				self.Qr(value);
			}
		}
		
		[fO("XAdESFormEnum")]
		public int B {
			get {
				nWf self = this;
				return self.RH();
			}
		}
		
		[fO("RevocationCheckOption")]
		public int g {
			get {
				nWf self = this;
				return self.n();
			}
			set {
				nWf self = this;
				self.J(value);
			}
		}
		
		/// <summary>
		/// Hides nWV.r: through an nWf reference r gives the chain result from RI, while the
		/// signature validity stays reachable through nWV.r or FF.
		/// </summary>
		[fO("ChainValidity")]
		public int r {
			get {
				nWf self = this;
				return self.RI();
			}
		}
		
		[fO("QualifiedStatus")]
		public string x {
			get {
				nWf self = this;
				return self.Rt();
			}
		}
		
		public override fY.bp Ml() {
			return nWf.TW.h;
		}
		
		/// <summary>
		/// Descriptor for nWf, derived from nWV's Tb; Ml returns its static h, and b creates an
		/// nWf.
		/// </summary>
		public class TW : nWV.Tb {
			internal static readonly nWf.TW h;
			public TW() {
			}
			
			public override System.Type Ms() {
				return typeof(nWf);
			}
			
			static TW() {
				h = new nWf.TW();
			}
			
			public override object b(object owner, object context) {
				return new nWf(owner, context);
			}
		}
	}
}

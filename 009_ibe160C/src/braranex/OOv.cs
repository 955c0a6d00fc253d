/*
 * Implements the shared engine for ebMS 3.0 / AS4 style SOAP messaging. It holds the header values
 * that both directions share: parties, service, action, message ids, payload parts and errors. For
 * sending, Y writes the Messaging XML through WriteUserMessage and WriteSignalMessage and hands
 * signing, encryption and attachment settings to a new OUA. For receiving, WP reads the header
 * into the same fields, then Wo checks duplicates and security requirements and calls WG, which
 * writes the payloads out and creates the receipt through h. The cda field tracks progress (0
 * initial, 1 started, 2 parsed, 3 receipt created), so parsing and receipt creation are skipped
 * once done until NT resets everything.
 */
using System;
using braranex;
using nsoftware.InEDI;

namespace braranex {
	/// <summary>
	/// Abstract base extending fN and implementing OOd and OOi. Subclasses can override the virtual
	/// hooks WG, lB, BN and Bp, and the BZ, BA, BC and BB callbacks at the end of the class.
	/// </summary>
	internal abstract class OOv : fN, OOd, OOi {
		private string componentName = "";
		private string asyncReceiptInfoDir = "";
		private string ediDataDir = "";
		/// <summary>
		/// When this is 1, WriteUserMessage gzips each outgoing part (XML parts only while
		/// compressXmlPayloads is true) and adds a CompressionType property to it. Profiles 1 and 2
		/// in CW set it to 1.
		/// </summary>
		private int compressPayloads = 0;
		private bool compressXmlPayloads = true;
		/// <summary>
		/// These algorithm defaults are restored by NT and copied into every OUA that Y builds. CW
		/// writes the same values again when profile 1 or 2 is chosen.
		/// </summary>
		private string encryptionAlgorithm = "AES128GCM";
		/// <summary>
		/// Cz maps the short names RSA-v1.5, RSA-OAEP and RSA-OAEP-XMLENC11 to these XML Encryption
		/// URIs. Any other value is stored exactly as given.
		/// </summary>
		private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
		private string rsaHashAlgorithm = "SHA256";
		private string referenceHashAlgorithm = "SHA256";
		private string mgf1HashAlgorithm = "SHA256";
		private string oaepParams = "";
		/// <summary>
		/// When true, Wo rejects a message whose message, pull or receipt id already has a marker
		/// file under the log directory, and WG creates those marker files after processing.
		/// LogDirectory must then be set.
		/// </summary>
		private bool detectDuplicates = false;
		/// <summary>
		/// Appended after an '@' to every id that NewMessageId and NewPartId produce.
		/// </summary>
		private string idRight = "nsoftware";
		/// <summary>
		/// WP overwrites this with the prefix of the received Messaging element and falls back to
		/// eb3 when that prefix is empty. Replies built afterwards therefore use the peer's prefix.
		/// </summary>
		protected internal string cbl = "eb3"; //prefix for the ebMS elements
		/// <summary>
		/// Read by WP and WG. A value of 2 tolerates a failed read and suppresses receipt creation.
		/// A value of 1 tolerates a failed read only when cdb.w() is empty or matches '200 OK'.
		/// </summary>
		protected internal int N = 0;
		/// <summary>
		/// CW accepts only 0, 1 or 2. For 1, WriteUserMessage omits RefToMessageId, writes an empty
		/// ConversationId and sends every part as an attachment.
		/// </summary>
		protected internal int V = 0; //the message profile: default 0
		protected internal string cbm = ""; //the message Id
		protected internal string cbn = ""; //the message Id of the input message
		protected internal string I = ""; //Timestamp of the input message
		protected internal string T = ""; //RefToMessageId of the input message
		/// <summary>
		/// Ca sets this flag. While it is false, WriteUserMessage replaces cbm with a newly
		/// generated id, and SetMessageId may move the log files to match the new id.
		/// </summary>
		protected internal bool cbo = false; //Whether the outgoing message id has been set.
		protected internal string cbp = ""; //the Id of the SignalMessage for the PULL request
		protected internal string y = ""; //the timestamp of the PULL request
		protected internal string cbq = ""; //the Id of the SignalMessage for the receipt
		protected internal string s = ""; //the timestamp of the receipt message
		protected internal string W = ""; //the Id of the SignalMessage for the error
		protected internal string cbr = ""; //the timestamp of the error message
		/// <summary>
		/// Cn parses this text to fill U. The method on compares an incoming receipt against both
		/// values and reloads them from AsyncReceiptInfoDir when either is empty.
		/// </summary>
		protected internal string cbs = ""; //the original soap message (AS4 receipt)
		protected internal string U = ""; //the original message Id (AS4 receipt)
		protected internal ORN cbt = new ORN(true); //the AS4From Id type, role
		protected internal ORN cbu = new ORN(false); //the AS4To Id type, role
		protected internal string B = ""; //the AgreementRef
		protected internal string l = ""; //the type attr for AgreementRef
		protected internal string Z = ""; //the pmode attr for AgreementRef
		protected internal string cbv = ""; //the Service
		protected internal string cbw = ""; //the type attr for Service
		protected internal string cbx = ""; //the Action
		protected internal string oE = ""; //the ConversationId.
		protected internal string ok = ""; //the mpc
		protected internal fL cby = new fL(); //the MessageProperties element(s)
		/// <summary>
		/// Holds ORW parts: the outgoing parts read by WriteUserMessage, or after parsing the
		/// incoming parts that WG writes out. The EDIDataPartId setting addresses entries by index.
		/// </summary>
		protected internal fL cbz = new fL();//the PayloadInfo element(s)
		/// <summary>
		/// Holds ORU errors, both those parsed from incoming Error signals and those added by
		/// AddError. Y writes them as an error signal after Wm has dropped entries whose I() is
		/// false, and oC turns them into an exception.
		/// </summary>
		protected internal fL cca = new fL(); //the Error element(s)
		/// <summary>
		/// ccb is the outgoing receipt built by BuildReceipt. ccc is the incoming receipt captured
		/// by BN.
		/// </summary>
		protected internal ORd ccb = new ORd(); //the receipt info
		protected internal ORd ccc = new ORd(); //the incoming receipt
		private pA signingCert = null; //the certificate to use to sign outgoing messages
		private string signatureHashAlgorithm = "SHA256";
		private pA encryptionCert = null; //the public key of the certificate used to encrypt outgoing messages
		private pA decryptionCert = null; //the certificate used to decrypt incoming message
		/// <summary>
		/// When the list is non-empty, Y passes it to the OUA and WriteUserMessage calls ov(true)
		/// on every attachment.
		/// </summary>
		private fL canonicalTransforms = new fL(); //the C14n transforms
		/// <summary>
		/// Set by ParseUserMessage and cleared by lB. WG writes payloads and creates a receipt only
		/// while this is true.
		/// </summary>
		private bool hasUserMessage = false;
		private bool closeStreamAfterProcessing = true;
		private string logOptions = "all"; //the LogOptions
		/// <summary>
		/// Log helper created in the constructor and shared with cdb and with every OUA built by Y.
		/// WN and WE read the log directory and the log file name back from it.
		/// </summary>
		protected internal ORH K = null;
		private int logLevel = 1; //the LogLevel
		/// <summary>
		/// CQ keeps ccl and rawMessage in step: a zero-length array leaves ccl null, and any other
		/// array is wrapped so WP can hand it to cdb.
		/// </summary>
		protected internal fs ccl = null; //the input stream with the SOAP message
		private byte[] rawMessage = Lq.tm; //raw SOAP message

		/// <summary>
		/// Written through CY using Aq.j and read back through WR. WP passes that text to cdb, and
		/// ClearRequest empties the list.
		/// </summary>
		protected internal fL ccn = new fL();
		/// <summary>
		/// Backing fields for the BufferRequest, UseStatusCodeOnly and WarnOnReceiptFailure
		/// settings, read and written only through BA.
		/// </summary>
		protected internal bool cco = true;
		protected internal bool ccp = false;
		protected internal bool ccq = false;
		/// <summary>
		/// The TempPath setting. It is passed to both OUA objects and to every OUp and OUb created
		/// for attachments.
		/// </summary>
		protected internal string oF = "";
		private bool requireEncryption = false; //whether or not to require an encrypted payload
		private bool requireSignature = false; //whether or not to require an signed payload
		private string userPassword = "";
		private int passwordType = 0;
		private string userName = "";
		private bool useNonce = true;
		private string filenameProperty = "";
		/// <summary>
		/// Bit set built up while parsing: 1 PullRequest, 2 UserMessage, 4 Receipt, 8 Error. Wo
		/// applies RequireSignature and RequireEncryption only when bit 2 is set. Only NT clears
		/// it.
		/// </summary>
		private int messageType = 0;
		private bool attachXmlFiles = true;
		private bool allowWarnings = false;
		/// <summary>
		/// Wo returns early once this is 2 or more, and h returns early once it is 3 or more. Only
		/// NT sets it back to 0.
		/// </summary>
		protected internal int cda = 0; //0-initial, 1-started, 2-parsed, 3-receipt created
		/// <summary>
		/// OUA used to read incoming messages. The constructor gives it the shared log helper K,
		/// and NT and WP call its I() before reuse.
		/// </summary>
		protected internal OUA cdb = null;
		private int signingTokenFormat = 0;
		private int encryptionTokenFormat = 0;
		private bool buildInclusiveNamespaces = true;
		private bool transformReceipt = true;
		private bool normalizeIssuerSubject = true;
		private bool forceSigningCert = false;

		/// <summary>
		/// K must be created first because the OUA built next receives it through vy. After that,
		/// fixed strings are passed to the base-class calls DC and DD.
		/// </summary>
		public OOv(string name, object owner, object context): base(owner, context) {
			componentName = name;
			K = new ORH(this);
			cdb = new OUA(this, context);
			cdb.vy(this.K);
			this.DC("1.1");
			this.DD("EDI Integrator Component - www.nsoftware.example");
			V = 0;
			cbl = "eb3";
		}

		/// <summary>
		/// The accessor pairs below read and write the private settings. Most are also reachable by
		/// name through BA, and Y copies the getter values into each OUA it builds.
		/// </summary>
		public bool R() { //normalizeIssuerSubject
			return this.normalizeIssuerSubject;
		}

		public void n(bool value) {
			this.normalizeIssuerSubject = value;
		}

		public bool d() { //TransformReceipt
			return this.transformReceipt;
		}

		public void o(bool value) {
			this.transformReceipt = value;
		}

		public bool Y() { //BuildInclusiveNamespaces
			return this.buildInclusiveNamespaces;
		}

		public void u(bool value) {
			this.buildInclusiveNamespaces = value;
		}

		public int Q() { //SigningSecurityTokenFormat
			return this.signingTokenFormat;
		}

		public void a(int value) {
			this.signingTokenFormat = value;
		}

		public int b() { //EncryptionSecurityTokenFormat
			return this.encryptionTokenFormat;
		}

		public void e(int value) {
			this.encryptionTokenFormat = value;
		}

		public string P() {
			return this.logOptions;
		}

		/// <summary>
		/// Also forwards the value to cdb, so the options take effect on the incoming-message
		/// reader at once. BA lower-cases the value before calling this.
		/// </summary>
		public void b(string value) {
			this.logOptions = value;
			if (this.cdb != null) {
				this.cdb.vr(value);
			}
		}

		/// <summary>
		/// SetMessageId checks this value, together with K.h(), for the %messageid% token.
		/// </summary>
		public string o() {
			return this.K.kG();
		}

		public void h(string value) { //AsyncReceiptInfoDir
			this.asyncReceiptInfoDir = value;
		}

		public string a() {
			return this.asyncReceiptInfoDir;
		}

		/// <summary>
		/// ParseUserMessage also calls this, to adopt the mpc of a received UserMessage when it
		/// differs from the configured one.
		/// </summary>
		public void t(string value) {
			this.ok = value;
		}

		public string L() {
			return this.ok;
		}

		public int z() {
			return compressPayloads;
		}

		public void S(int value) { //CompressPayloads
			compressPayloads = value;
		}

		public string VJ() {
			return this.encryptionAlgorithm;
		}

		public void Q(string value) {
			this.encryptionAlgorithm = value;
		}

		public void Y(string value) {
			this.rsaHashAlgorithm = value;
		}

		public string VV() {
			return this.rsaHashAlgorithm;
		}

		public string VW() {
			return this.mgf1HashAlgorithm;
		}

		public void j(string value) {
			this.mgf1HashAlgorithm = value;
		}

		public void F(string value) {
			this.oaepParams = value;
		}

		public string Vi() {
			return this.oaepParams;
		}

		public fL VR() {
			return this.canonicalTransforms;
		}

		public pA Vd() {
			return this.signingCert;
		}

		public void z(pA value) {
			this.signingCert = value;
		}

		public string Vx() { //OriginalSOAPMessage
			return this.cbs;
		}

		/// <summary>
		/// Stores the original SOAP text. When that text holds a UserMessage MessageId, the id is
		/// copied into U through CC; otherwise U keeps its previous value.
		/// </summary>
		public void Cn(string value) {
			this.cbs = value;
			Mb reader = new Mb(null, ((Lq)this).P());
			reader.dU(true);
			reader.dw(this.cbs);
			if (reader.dB("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId")) {
				reader.dx("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId");
				this.CC(reader.HE());
			}
		}

		public string Vf() { //OriginalMessageId
			return this.U;
		}

		public void CC(string value) {
			this.U = value;
		}

		public int VC() {
			return N;
		}

		public void Co(int value) {
			this.N = value;
		}

		public ORN VY() { //AS4From
			return cbt;
		}

		public void Cu(ORN value) {
			cbt = value;
		}

		public ORN VQ() { //AS4To
			return cbu;
		}

		public void Cl(ORN value) {
			cbu = value;
		}

		public pA Vb() { //encryption certificate
			return this.encryptionCert;
		}

		public void CK(pA value) {
			this.encryptionCert = value;
		}

		public string VG() { //ConversationId
			return this.oE;
		}

		public void Cr(string value) {
			this.oE = value;
		}

		/// <summary>
		/// Accepts only 0, 1 or 2 and throws Mz 1219 for anything else. Profile 0 only records the
		/// value. Profiles 1 and 2 also turn on compression and XML attachment and set AES128GCM
		/// and SHA256 throughout. Settings changed here are not undone when switching back to 0.
		/// </summary>
		public void CW(int profile) {
			if (!(profile == 0 || profile == 1 || profile == 2)) {
				throw new Mz(1219, "Invalid profile value: " + profile);
			}
			this.V = profile;
			if (profile == 1) {
				this.S(1);
				this.Cj(true);
				this.Q("AES128GCM");
				// Profile 1 turns on duplicate detection, which makes Wo require a LogDirectory.
				this.detectDuplicates = true;
				this.CD("SHA256");
				this.Y("SHA256");
				this.Cm("SHA256");
				this.j("SHA256");
			}
			if (profile == 2) {
				this.S(1);
				this.Cj(true);
				this.Q("AES128GCM");
				// Profile 2 instead requires incoming user messages to be signed and encrypted,
				// and sets both security token formats to 1.
				this.oD(true);
				this.oS(true);
				this.CD("SHA256");
				this.Y("SHA256");
				this.Cm("SHA256");
				this.j("SHA256");
				this.e(1);
				this.a(1);
			}
		}

		public int VP() {
			return V;
		}

		public fL Vo() {
			return this.cbz;
		}

		public fL Vs() {
			return this.cca;
		}

		public string VH() {
			return cbm;
		}

		/// <summary>
		/// Marks the id as explicitly assigned. WriteUserMessage then keeps it instead of
		/// generating one, and SetMessageId leaves the log files where they are.
		/// </summary>
		public void Ca(string value) {
			cbm = value;
			cbo = true;
		}

		public string VK() {
			return T;
		}

		public void Cx(string value) {
			T = value;
		}

		public fL Va() {
			return cby;
		}

		public ORd VT() {
			return ccc;
		}

		public ORd Vm() {
			return ccb;
		}

		public void Ce(ORd value) {
			ccb = value;
		}

		public string VU() { //Service
			return cbv;
		}

		public void CG(string value) {
			cbv = value;
		}

		public string VN() { //ServiceType
			return cbw;
		}

		public void Cb(string value) {
			cbw = value;
		}

		public string VE() {
			return cbx;
		}

		public void Ch(string value) {
			cbx = value;
		}

		public string VL() {
			return B;
		}

		public void Ct(string value) {
			B = value;
		}

		public string Vz() {
			return Z;
		}

		public void Ci(string value) {
			Z = value;
		}

		public string WJ() {
			return l;
		}

		public void Cp(string value) {
			l = value;
		}

		public string WV() {
			return signatureHashAlgorithm;
		}

		/// <summary>
		/// Matches the name case-insensitively and stores SHA1, MD5, SHA256, SHA384, SHA512 or
		/// SHA224; for example 'Sha-384' becomes 'SHA384'. Null or empty clears the value. An
		/// unrecognised name throws Mz 601 and leaves the previous value in place.
		/// </summary>
		public void CD(string algorithm) { //signature hash algorithm
			if (algorithm == null) {
				algorithm = "";
			}
			algorithm = algorithm.ToLower();
			if (algorithm.Equals("")) {
				signatureHashAlgorithm = "";
			} else if (algorithm.Equals("sha1") || algorithm.Equals("sha-1") || algorithm.Equals("1.3.14.3.2.26")) {
				signatureHashAlgorithm = "SHA1";
			} else if (algorithm.Equals("md5") || algorithm.Equals("1.2.840.113549.2.5")) {
				signatureHashAlgorithm = "MD5";
			} else if (algorithm.Equals("sha-256") || algorithm.Equals("sha256") || algorithm.Equals("1.3.14.3.2.26")) {
				signatureHashAlgorithm = "SHA256";
			} else if (algorithm.Equals("sha-384") || algorithm.Equals("sha384") || algorithm.Equals("1.3.14.3.2.26")) {
				signatureHashAlgorithm = "SHA384";
			} else if (algorithm.Equals("sha-512") || algorithm.Equals("sha512") || algorithm.Equals("1.3.14.3.2.26")) {
				signatureHashAlgorithm = "SHA512";
			} else if (algorithm.Equals("sha-224") || algorithm.Equals("sha224") || algorithm.Equals("1.3.14.3.2.26")) {
				signatureHashAlgorithm = "SHA224";
			} else {
				throw new Mz(601, "Unsupported signature algorithm.");
			}
		}

		public void CS(pA value) {
			this.decryptionCert = value;
		}

		public pA WW() {
			return this.decryptionCert;
		}

		public byte[] Wi() {
			return rawMessage;
		}

		/// <summary>
		/// ccl is cleared first, and null is replaced by Lq.tm. A zero-length array therefore
		/// leaves no input stream for WP to read.
		/// </summary>
		public void CQ(byte[] value) {
			this.ccl = null;
			value = value != null ? value : Lq.tm;
			this.rawMessage = value;
			if (value.Length > 0) {
				this.ccl = new xL(value);
			}
		}

		public String WR() {
			return Aq.M(this.ccn);
		}

		public void CY(String value) {
			Aq.j(this.ccn, value);
		}

		public int Wd() {
			return this.messageType;
		}

		public bool Wx() { //AttachXMLFiles
			return this.attachXmlFiles;
		}

		public void Cj(bool value) {
			this.attachXmlFiles = value;
		}

		public bool Wf() { //AllowWarnings
			return this.allowWarnings;
		}

		public void CV(bool value) {
			this.allowWarnings = value;
		}

		public bool WC() {
			return this.forceSigningCert;
		}

		public void CF(bool value) {
			this.forceSigningCert = value;
		}

		public string WY() {
			return referenceHashAlgorithm;
		}

		public void Cm(string value) {
			referenceHashAlgorithm = value;
		}

		public string WQ() {
			return this.keyEncryptionAlgorithm;
		}

		/// <summary>
		/// Each short name is compared with Mq.Wa. For example 'RSA-OAEP' is stored as the
		/// rsa-oaep-mgf1p URI, while a full URI passes through unchanged.
		/// </summary>
		public void Cz(string algorithm) {
			if (Mq.Wa(algorithm, "RSA-v1.5")) {
				algorithm = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
			} else if (Mq.Wa(algorithm, "RSA-OAEP")) {
				algorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
			} else if (Mq.Wa(algorithm, "RSA-OAEP-XMLENC11")) {
				algorithm = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
			}
			this.keyEncryptionAlgorithm = algorithm;
		}

		/// <summary>
		/// Delegates to NT, so every field NT handles returns to its default.
		/// </summary>
		public override void Bp() {
			NT();
		}

		/// <summary>
		/// Creates the outgoing receipt only once. A later call after cda has reached 3 just logs
		/// at debug level. BuildReceipt replaces ccb with the new receipt.
		/// </summary>
		public void h(string messageId, string message, string securityPath) {
			if (cda >= 3) {
				g(2, "The receipt is already created and will not be re-created.");
				return;
			}
			g(1, "Creating receipt.");
			BuildReceipt(messageId, message, securityPath);
			cda = 3;
			g(1, "Finished creating receipt.");
		}

		/// <summary>
		/// Verifies an incoming receipt against the original message. A receipt whose t() is empty
		/// is ignored. Otherwise its RefToMessageId (Y()) must be non-empty and equal U. A signed
		/// receipt must repeat, for each Reference in the original's SignedInfo, the same URI and
		/// DigestValue. An unsigned receipt must carry the original UserMessage. Every failure
		/// records error 1214 and throws; success deletes the stored original.
		/// </summary>
		protected internal void on(ORd receipt) {
			if (Mq.ED(receipt.t())) {
				return;
			}
			if (Mq.ED(receipt.Y())) {
				AddError(1214);
				throw new Mz(1214, "RefToMessageId of the receipt is empty.");
			}
			if (Mq.ED(this.U) || Mq.ED(this.cbs)) {
				if (!Mq.ED(this.asyncReceiptInfoDir)) {
					string refToMessageId = receipt.Y();
					if (!Mq.ED(refToMessageId)) {
						// The stored file is named after the RefToMessageId with a '.msg' suffix,
						// the same name oa uses when the message is sent.
						this.cbs = this.LoadOriginalMessage(refToMessageId);
						if (Mq.ED(this.cbs)) {
							this.g(0, "Original message was not found in the AsyncReceiptInfoDir: " + this.a());
							this.AddError(1214);
							throw new Mz(1214, "Original message was not found in the AsyncReceiptInfoDir.");
						}
						// U is read again from the loaded message, so the comparison below uses
						// the id that message really carries.
						Mb original = new Mb(null, new object());
						original.dU(true);
						original.dw(this.cbs);
						string path = "/Envelope/Header/Messaging/UserMessage";
						if (original.dB(path)) {
							Mg userMessage = original.dH(path);
							this.U = OUM.b(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
						}
					}
				}
				// This check is also reached when no AsyncReceiptInfoDir is set; in that case
				// missing values fail here.
				if (Mq.ED(this.U) || Mq.ED(this.cbs)) {
					AddError(1214);
					throw new Mz(1214, "OriginalSOAPMessage is empty.");
				}
			}
			if (!this.U.Equals(receipt.Y())) {
				this.AddError(1214);
				throw new Mz(1214, "The message Id in the receipt does not match the original message Id.");
			}
			Mb receiptReader = new Mb(this, ((Lq)this).A);
			receiptReader.dU(true);
			receiptReader.dw(receipt.t());
			Mb originalReader = new Mb(this, ((Lq)this).A);
			originalReader.dU(true);
			originalReader.dw(this.cbs);
			if (receiptReader.dB("/Receipt/NonRepudiationInformation")) { //receipt is signed
				Mg nrInfo = receiptReader.dH("/Receipt/NonRepudiationInformation");
				Mg signedInfo = originalReader.dH("/Envelope/Header/Security/Signature/SignedInfo");
				if (signedInfo == null) {
					AddError(1214);
					throw new Mz(1214, "The original message was not signed, but the receipt is signed.");
				}
				// The original's References drive the check: each one that carries a URI must be
				// found in the receipt's MessagePartNRInformation entries.
				for (int index = 0; index < signedInfo.b(); index++) {
					Mg reference = signedInfo.M(index);
					if (reference.Y("Reference")) {
						string uri = this.t(reference, "URI", true);
						bool found = false;
						for (int partIndex = 0; partIndex < nrInfo.b(); partIndex++) {
							Mg partInfo = nrInfo.M(partIndex);
							if (partInfo.Y("MessagePartNRInformation")) {
								Mg partReference = this.F(partInfo, "Reference", true);
								string partUri = this.t(partReference, "URI", true);
								if (uri.Equals(partUri)) {
									found = true;
									if (!this.g(reference, "DigestValue", true).Equals(this.g(partReference, "DigestValue", true))) {
										AddError(1214);
										throw new Mz(1214, "Receipt digest does not match (part " + uri + ").");
									}
								}
							}
						}
						// Reached when no MessagePartNRInformation has the URI of this Reference,
						// even though the wording matches the digest case.
						if (!found) {
							AddError(1214);
							throw new Mz(1214, "Receipt digest does not match (part " + uri + ").");
						}
					}
				}
			} else {
				// Unsigned case. The receipt's UserMessage is canonicalised with OUM.I and
				// exclusive C14N. It is compared first with the original's raw text (also with
				// CRLF turned into LF), then with the original canonicalised the same way, and
				// finally both are recomputed with OUM.V. Only when all three differ is 1214
				// raised.
				Mg userMessage = this.F(originalReader.dH("/Envelope/Header/Messaging"), "UserMessage", true);
				string receiptXml = OUM.I(receipt.t(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
				string originalXml = originalReader.e(userMessage.asn, userMessage.m);
				if (!(receiptXml.Equals(originalXml) || receiptXml.Equals(originalXml.Replace("\r\n", "\n")))) {
					string canonical = OUM.I(this.cbs, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
					if (!receiptXml.Equals(canonical)) {
						receiptXml = OUM.V(receipt.t(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
						canonical = OUM.V(this.cbs, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
						if (!receiptXml.Equals(canonical)) {
							AddError(1214);
							throw new Mz(1214, "The UserMessage in the receipt does not match the original message.");
						}
					}
				}
			}
			// Reached only after every check has passed, so a rejected receipt leaves the stored
			// original in place.
			DeleteOriginalMessage(U);
		}

		/// <summary>
		/// Named-setting dispatcher. When setting.o() is true a branch returns the current value as
		/// text; otherwise it applies the new value and the method returns an empty string. Unknown
		/// names go to the base class. PullMessageId and MessageType are read-only, so writes to
		/// them are ignored.
		/// </summary>
		protected internal override String BA(My setting) {
			if (setting.k("BufferRequest")) {
				if (setting.o()) {
					return "" + cco;
				}
				cco = setting.e();
			} else if (setting.k("UseStatusCodeOnly")) {
				if (setting.o()) {
					return "" + ccp;
				}
				ccp = setting.e();
			} else if (setting.k("WarnOnReceiptFailure")) {
				if (setting.o()) {
					return "" + ccq;
				}
				ccq = setting.e();
			} else if (setting.k("TempPath")) {
				if (setting.o()) {
					return "" + oF;
				}
				oF = setting.v();
			} else if (setting.k("LogOptions")) {
				if (setting.o()) {
					return P();
				}
				// Stored lower-cased and, through b(string), pushed on to cdb.
				this.b(setting.v().ToLower());
			} else if (setting.k("PullMessageId")) {
				if (setting.o()) {
					return this.Wz();
				}
			} else if (setting.k("CompressXmlPayloads")) {
				if (setting.o()) {
					return "" + this.iR();
				}
				oi(setting.e());
			} else if (setting.k("DetectDuplicates")) {
				if (setting.o()) {
					return "" + detectDuplicates;
				}
				detectDuplicates = setting.e();
			} else if (setting.k("CloseStreamAfterProcessing")) {
				if (setting.o()) {
					return "" + closeStreamAfterProcessing;
				}
				closeStreamAfterProcessing = setting.e();
			} else if (setting.k("IdRight")) {
				if (setting.o()) {
					return "" + idRight;
				}
				idRight = setting.v();
			} else if (setting.k("LogLevel")) {
				if (setting.o()) {
					return "" + logLevel;
				}
				// Goes through op, so any value outside 0 to 2 throws Mz 1223.
				op(setting.b());
			} else if (setting.k("RequireEncryption")) {
				if (setting.o()) {
					return "" + requireEncryption;
				}
				oD(setting.e());
			} else if (setting.k("RequireSignature")) {
				if (setting.o()) {
					return "" + requireSignature;
				}
				oS(setting.e());
			} else if (setting.k("UseNonce")) {
				if (setting.o()) {
					return "" + useNonce;
				}
				oV(setting.e());
			} else if (setting.k("FilenameProperty")) {
				if (setting.o()) {
					return "" + filenameProperty;
				}
				filenameProperty = setting.g();
			} else if (setting.k("MessageType")) {
				if (setting.o()) {
					return "" + messageType;
				}
			} else if (setting.k("AttachXMLFiles")) {
				if (setting.o()) {
					return "" + this.Wx();
				}
				this.Cj(setting.e());
			} else if (setting.k("AllowWarnings")) {
				if (setting.o()) {
					return "" + this.Wf();
				}
				this.CV(setting.e());
			} else if (setting.k("FromIdCount")) {
				if (setting.o()) {
					return "" + VY().j();
				}
				// Passes the new count to VY().S. FromId and FromIdType below address single
				// entries using the index from setting.S().
				VY().S(setting.b());
			} else if (setting.k("FromId")) {
				int index = setting.S();
				if (setting.o()) {
					return "" + VY().P(index);
				}
				VY().d(index, setting.v());
			} else if (setting.k("FromIdType")) {
				int index = setting.S();
				if (setting.o()) {
					return "" + VY().j(index);
				}
				VY().Y(index, setting.v());
			} else if (setting.k("ToIdCount")) {
				if (setting.o()) {
					return "" + VQ().j();
				}
				VQ().S(setting.b());
			} else if (setting.k("ToId")) {
				int index = setting.S();
				if (setting.o()) {
					return "" + VQ().P(index);
				}
				VQ().d(index, setting.v());
			} else if (setting.k("ToIdType")) {
				int index = setting.S();
				if (setting.o()) {
					return "" + VQ().j(index);
				}
				VQ().Y(index, setting.v());
			} else if (setting.k("agreementRefPMode")) {
				if (setting.o()) {
					return "" + this.Vz();
				}
				this.Ci(setting.v());
			} else if (setting.k("agreementRefType")) {
				if (setting.o()) {
					return "" + this.WJ();
				}
				this.Cp(setting.v());
			} else if (setting.k("RSAHashAlgorithm")) {
				if (setting.o()) {
					return "" + this.VV();
				}
				this.Y(setting.v());
			} else if (setting.k("MGF1HashAlgorithm")) {
				if (setting.o()) {
					return "" + this.VW();
				}
				this.j(setting.v());
			} else if (setting.k("OAEPParams")) {
				if (setting.o()) {
					return "" + this.Vi();
				}
				this.F(setting.v());
			} else if (setting.k("SigningSecurityTokenFormat")) {
				if (setting.o()) {
					return "" + this.Q();
				}
				this.a(setting.b());
			} else if (setting.k("EncryptionSecurityTokenFormat")) {
				if (setting.o()) {
					return "" + this.b();
				}
				this.e(setting.b());
			} else if (setting.k("BuildInclusiveNamespaces")) {
				if (setting.o()) {
					return "" + this.Y();
				}
				this.u(setting.e());
			} else if (setting.k("TransformReceipt")) {
				if (setting.o()) {
					return "" + this.d();
				}
				this.o(setting.e());
			} else if (setting.k("EBPrefix")) {
				if (setting.o()) {
					return "" + this.WU();
				}
				this.ob(setting.v());
			} else if (setting.k("normalizeIssuerSubject")) {
				if (setting.o()) {
					return "" + this.R();
				}
				this.n(setting.e());
			} else if (setting.k("EDIDataPartId")) {
				int index = setting.S();
				// Indexes the current payload list. When cbz.d returns null, nothing is read or
				// written and an empty string is returned.
				ORW obj = (ORW)this.cbz.d(index);
				if (obj != null) {
					if (setting.o()) {
						return obj.I();
					}
					obj.L(setting.g());
				}
			} else if (setting.k("ForceSigningCert")) {
				if (setting.o()) {
					return "" + this.WC();
				}
				this.CF(setting.e());
			} else if (setting.k("ReferenceHashAlgorithm")) {
				if (setting.o()) {
					return "" + this.WY();
				}
				this.Cm(setting.v());
			} else if (setting.k("KeyEncryptionAlgorithm")) {
				if (setting.o()) {
					return "" + this.WQ();
				}
				this.Cz(setting.v());
			} else {
				return base.BA(setting);
			}
			return "";
		}

		/// <summary>
		/// Logs at error level and always throws Mz 1220. When Wo records that code, AddError maps
		/// it to EBMS:0303 DecompressionFailure.
		/// </summary>
		private void ReportBadGzip() {
			string message = "Bad GZIP format.";
			this.g(0, message);
			throw new Mz(1220, message);
		}

		/// <summary>
		/// Runs after a successful parse. Each incoming part is written to its own stream, to a
		/// file under EDIDataDir named by OUM.k, or to memory. Inline parts come from the SOAP body
		/// and 'cid:' parts from the matching attachment, with gzip unpacked. Afterwards it creates
		/// duplicate-detection markers, builds a receipt when needed, and logs every collected
		/// error.
		/// </summary>
		protected internal virtual void WG() {
			// hasUserMessage is part of the loop condition, so no parts are processed unless a
			// UserMessage was parsed.
			for (int index = 0; hasUserMessage && index < this.cbz.e(); index++) {
				ORW part = (ORW)this.cbz.d(index);
				// The RN() value read here is written back through Tk after the copy.
				bool partFlag = part.RN();
				bool closeOutput = false;
				fs output = part.Q();
				try {
					// A file is opened only when the part has no output stream and EDIDataDir is
					// set. The directory is created first.
					if (output == null && !Mq.ED(this.WL())) {
						gJ dir = new gJ(this.ediDataDir);
						dir.BX(); //create the path if it does not exist
						string fileName = OOf.k(this.ediDataDir, part.a(), "edi.data");
						part.S(fileName);
						output = new xp(fileName);
						closeOutput = true;
					}
					bool toMemory = false;
					if (output == null) { //return data as stream
						output = new xN();
						closeOutput = true;
						toMemory = true;
					}
					string href = part.I();
					// An empty href or a '#' fragment means the payload is the SOAP body, which is
					// fetched through cdb.vg.
					if (Mq.ED(href) || href.StartsWith("#")) {
						dk body = new dk();
						this.cdb.vg(body);
						output.BZ(body.Y());
					} else {
						if (href.StartsWith("cid:")) {
							// The attachment is looked up by the href with its 'cid:' prefix
							// removed, the same way ParseUserMessage resolves it.
							OUp attachment = cdb.vW(Mq.WJ(href, 4));
							dk contentType = new dk();
							attachment.Q(contentType);
							fs input = attachment.P();
							if (Mq.Wa(part.g(), contentType.h())) {
								if (Mq.Wa(part.g(), "application/gzip")) {
									// Decompression happens only when part.g() equals the
									// attachment's content type and is application/gzip. Such a
									// part without part.d() throws Mz 1245.
									if (Mq.ED(part.d())) {
										throw new Mz(1245, "MIME type of the payload is required.");
									}
									// Any exception while opening the gzip reader is turned into
									// Mz 1220 through ReportBadGzip.
									try {
										Hz gzip = new Hz(input);
										gzip.M("");
										input = gzip;
									} catch (Exception) {
										this.ReportBadGzip();
									}
								} else {
									throw new Mz(1220, "Unsupported compression type: " + part.g());
								}
							}
							// Copies in 4096-byte chunks until Bp returns 0 or less. Mz codes 101
							// and 102 raised while reading are reported as bad gzip; any other Mz
							// is rethrown.
							byte[] buffer = new byte[4096];
							while (true) {
								int count = 0;
								try {
									count = input.Bp(buffer);
								} catch (Mz e) {
									if (e.h() == 102 || e.h() == 101) {
										this.ReportBadGzip();
									} else {
										throw e;
									}
								}
								if (count <= 0) {
									break;
								}
								output.T(buffer, 0, count);
							}
						} else {
							throw new Mz(1204, "Invalid part href: " + href);
						}
					}
					// Data written to memory is copied onto the part through n, so the caller can
					// read the payload from the part.
					if (toMemory) {
						part.n(((xN)output).L());
					}
					part.Tk(partFlag);
				} catch (System.IO.IOException e) {
					this.g(0, "Error writing to stream: " + Mz.M(e));
					throw new Mz(774, "Error writing to stream: " + Mz.M(e));
				} finally {
					if (closeOutput && output != null) {
						try {
							output.NG();
						} catch (System.IO.IOException e) {
							this.g(0, "Error closing stream: " + Mz.M(e));
						}
					}
				}
			}

			// Marker files are created only after the payloads have been handled. A failure to
			// create one is logged at error level and does not stop processing.
			if (detectDuplicates) {
				if (!Mq.ED(this.cbm) && this.CheckMessageIdFile(true, "messageId", this.cdb.w()) != 0) {
					this.g(0, "Creation of message id file failed for: " + this.cbm);
				}
				if (!Mq.ED(this.cbp) && this.CheckMessageIdFile(true, "pullMessageId", this.cdb.w()) != 0) {
					this.g(0, "Creation of message id file failed for: " + this.cbp);
				}
				if (!Mq.ED(this.cbq) && this.CheckMessageIdFile(true, "receiptMessageId", this.cdb.w()) != 0) {
					this.g(0, "Creation of message id file failed for: " + this.cbq);
				}
			}

			// A receipt is made only for a parsed UserMessage, when N is not 2, and when ccb is
			// null or ccb.o() is true. The security path comes from cdb.vX.
			if (this.hasUserMessage && this.N != 2 && (ccb == null || ccb.o())) {
				string message = this.cdb.w();
				dk securityPath = new dk();
				this.cdb.vX(securityPath);
				this.h(this.cbm, message, securityPath.h());
			}

			// Every collected error is logged at error level here. None of them is thrown by this
			// method.
			for (int index = 0; index < this.cca.e(); index++) {
				this.g(0, ((ORU)this.cca.d(index)).ToString());
			}
		}

		/// <summary>
		/// Clears the signal state before WP parses a new header: receipt and error ids, the error
		/// list, both receipts and hasUserMessage. The request fields, pull ids and cda are left as
		/// they are.
		/// </summary>
		protected internal virtual void lB() {
			cbq = "";
			s = "";
			W = "";
			cbr = "";
			cca.Clear();
			ccb.g();
			ccc.g();
			hasUserMessage = false;
		}

		/// <summary>
		/// Each collected error fires error 1213 and is logged. Errors that refer to refToMessageId
		/// are joined with CRLF into one Mz 1213; all errors count when refToMessageId is empty or
		/// only one error exists. With AllowWarnings set, severity 0 errors are skipped. For
		/// example, two failures referring to other ids fire events but throw nothing.
		/// </summary>
		protected internal void oC(string refToMessageId) {
			if (this.cca == null || this.cca.e() <= 0) {
				return;
			}
			String errors = "";
			for (int index = 0; index < this.cca.e(); index++) {
				ORU error = (ORU)this.cca.d(index);
				String text = error.ToString();
				this.FireError(1213, text);
				this.g(0, "Receive error: " + text);
				if ((Mq.ED(refToMessageId) || refToMessageId.Equals(error.g()) || this.cca.e() == 1)) {
					if (allowWarnings) {
						if (error.Q() == 0) {
							continue;
						}
					}
					if (!Mq.ED(errors)) {
						errors = errors + "\r\n";
					}
					errors = errors + text;
				}
			}
			if (!Mq.ED(errors)) {
				throw new Mz(1213, errors);
			}
		}

		/// <summary>
		/// Full reset. It calls the base reset, then returns cda, the request, signal and receipt
		/// state and most settings to their declared defaults, and resets cdb. The certificates,
		/// signatureHashAlgorithm, canonicalTransforms, ccn, cco, ccp, ccq, idRight and logOptions
		/// keep their values.
		/// </summary>
		protected internal override void NT() {
			base.NT();
			cda = 0;
			ccl = null;
			rawMessage = Lq.tm;
			cbm = "";
			cbn = "";
			cbo = false;
			I = "";
			T = "";
			cbt.u();
			cbu.u();
			B = "";
			l = "";
			Z = "";
			cbv = "";
			cbw = "";
			cbx = "";
			oE = "";
			cby.Clear();
			cbz.Clear();
			cbp = "";
			y = "";
			cbq = "";
			s = "";
			W = "";
			cbr = "";
			oF = "";
			V = 0;
			cca.Clear();
			ccb.g();
			ccc.g();
			cdb.I();
			N = 0;
			compressPayloads = 0;
			encryptionAlgorithm = "AES128GCM";
			keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
			rsaHashAlgorithm = "SHA256";
			referenceHashAlgorithm = "SHA256";
			mgf1HashAlgorithm = "SHA256";
			cbs = "";
			U = "";
			ok = "";
			asyncReceiptInfoDir = "";
			ediDataDir = "";
			compressXmlPayloads = true;
			detectDuplicates = false;
			closeStreamAfterProcessing = true;
			logLevel = 1;
			requireEncryption = false;
			requireSignature = false;
			userPassword = "";
			passwordType = 0;
			userName = "";
			useNonce = true;
			filenameProperty = "";
			messageType = 0;
			attachXmlFiles = true;
			allowWarnings = false;
			cbl = "eb3";
			signingTokenFormat = 0;
			encryptionTokenFormat = 0;
			buildInclusiveNamespaces = true;
			transformReceipt = true;
			normalizeIssuerSubject = true;
			forceSigningCert = false;
		}

		/// <summary>
		/// Builds the outgoing Messaging header and a new OUA that carries it. The OUA receives the
		/// prefix, log and temp settings, certificates, algorithms, token formats and credentials.
		/// In order, it writes the UserMessage (when buildUserMessage), a receipt signal and a pull
		/// signal when those strings are non-empty, and an error signal. Each signal gets a new id
		/// and timestamp stored in its fields.
		/// </summary>
		protected internal OUA Y(string refToMessageId, string receiptRefToMessageId, string receipt, string pullRequest, bool buildUserMessage) {
			MH writer = new MH(this, ((Lq)this).A);
			// Opens the Messaging element with the configured prefix in the ebMS 3.0 core
			// namespace and gives it a freshly generated wsu:Id.
			writer.n("");
			writer.Q("");
			writer.P(cbl + ":Messaging", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			String messagingId = OUM.a();
			writer.v("wsu:Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", messagingId);
			string soapPrefix = "soapenv";
			// The SOAP prefix, version 2 and the SOAP 1.2 envelope namespace are fixed here; the
			// same prefix and version are handed to the OUA below.
			int soapVersion = 2;
			string soapNamespace = "http://www.w3.org/2003/05/soap-envelope";
			writer.v(soapPrefix + ":mustUnderstand", soapNamespace, "true");

			OUA soap = new OUA(this, ((Lq)this).A);
			soap.vF(this.cbl);
			soap.Ak("ebms");
			soap.vy(this.K);
			soap.vr(this.P());
			soap.vZ(iY());
			soap.vl(oF);
			soap.vU(soapPrefix);
			soap.vh(soapVersion);
			soap.vB(Vd());
			soap.vT(WV());
			soap.j(Vb());
			soap.g(this.WW());
			soap.X(this.VJ());
			soap.vv(this.WQ());
			soap.M(this.VV());
			soap.vq(this.WY());
			soap.F(this.VW());
			soap.h(this.Vi());
			soap.P(this.b());
			soap.c(this.Q());
			soap.k(this.Y());
			soap.v(this.R());
			soap.vs(this.WC());
			if (canonicalTransforms != null && canonicalTransforms.e() > 0)//canonical transforms
			{
				soap.n(this.canonicalTransforms);
			}
			// Credentials are switched on only when a user name is set, since Ar receives whether
			// iP() is non-empty.
			soap.Ar(!Mq.ED(this.iP()));
			soap.Av(this.iP());
			soap.AA(this.iQ());
			soap.Ay(this.ib());
			soap.Ac(this.io());

			if (buildUserMessage) { //Build user message
				try {
					this.WriteUserMessage(writer, soap, refToMessageId);
				} catch (Exception e) {
					string message = "Could not build user message: " + Mz.M(e);
					this.g(0, message);
					throw new Mz(1206, message);
				}
			}

			if (!Mq.ED(receipt)) {//Build receipt signal
				this.cbq = this.NewMessageId(); //receiptMessageId
				this.s = this.NewTimestamp();
				WriteSignalMessage(writer, receipt, this.cbq, this.s, receiptRefToMessageId, false);
			}

			if (!Mq.ED(pullRequest)) { //Build pull request signal
				this.cbp = this.NewMessageId(); //PullMessageId
				this.y = this.NewTimestamp();
				WriteSignalMessage(writer, pullRequest, this.cbp, this.y, "", false);
			}

			// Wm runs before the count, so only errors whose I() is true produce an error signal.
			this.Wm();
			if (this.cca.e() > 0) //Build error signal from payloads in incoming message.
			{
				this.W = this.NewMessageId(); //errorMessageId
				this.cbr = this.NewTimestamp();
				String errorRefToMessageId = "";
				// RefToMessageId is filled only when exactly one error exists, and then taken from
				// that error. With several errors the signal carries none.
				if (this.cca.e() == 1) {
					errorRefToMessageId = ((ORU)this.cca.d(0)).g();
				}
				this.WriteSignalMessage(writer, "", this.W, this.cbr, errorRefToMessageId, true);
			}

			// The finished Messaging XML, passed through Mq.Ef, is stored on the OUA together with
			// the wsu:Id used above.
			writer.j();
			string messagingXml = Mq.Ef(writer.X());
			soap.vj(messagingXml);
			soap.vM(messagingId);
			return soap;
		}

		/// <summary>
		/// Resets cdb, feeds it the temp path, log settings, WR() text and ccl, and reads the
		/// message. A read failure is fatal (1201) unless N allows it. When a header is present,
		/// signal state is cleared, the prefix adopted, and UserMessage and SignalMessage children
		/// parsed in document order. cda becomes 1 only in that case.
		/// </summary>
		protected internal void WP() { //Begin Parsing the message
			cdb.I();
			cdb.vl(oF);
			cdb.Ak("ebms");
			cdb.vr(P());
			cdb.vZ(iY());
			cdb.vc(this.WR());
			cdb.vA(ccl);
			g(2, "Csoapsa: Starting to read message.");
			try {
				cdb.j();
			} catch (Exception e) {
				bool invalid = true;
				if (this.N == 2) {// no http response
					invalid = false;
				} else if (this.N == 1) {
					invalid = cdb.w().Length > 0 && !Mq.Wa(cdb.w(), "200 OK");
				}
				if (invalid) {
					this.g(0, "Invalid eb message (Unexpected data). " + Mz.M(e));
					AddError(1201);
					throw new Mz(1201, "Invalid eb message (Unexpected data). " + Mz.M(e));
				}
			}
			dk header = new dk();
			cdb.vi(header);
			if (header.Q() > 0) {
				this.lB();
				Mb reader = new Mb(this, ((Lq)this).A);
				reader.dU(true);
				// The header text is wrapped in a <Header> root so that the XPath
				// '/Header/Messaging' can address it.
				reader.dw("<Header>" + header.h() + "</Header>");
				if (!reader.dB("/Header/Messaging")) {
					throw new Mz(1201, "There is no ebXML Messaging element.");
				}
				reader.dx("/Header/Messaging");
				cbl = reader.HO();
				if (Mq.ED(cbl)) {
					cbl = "eb3";
				}

				fL children = reader.HT();
				int signalIndex = 0;
				for (int index = 0; index < children.e(); index++) {
					Mg child = (Mg)children.d(index);
					if (child.Y("UserMessage")) {
						this.ParseUserMessage(reader, child);
					} else if (child.Y("SignalMessage")) {
						// signalIndex counts only SignalMessage children, starting at 1, which
						// matches the SignalMessage[n] position used in the XPath built by BN.
						signalIndex++;
						this.ParseSignalMessage(reader, child, signalIndex);
					}
				}

				cda = 1; //Started
			}
		}

		/// <summary>
		/// Second parsing stage, run after WP, and skipped once cda is 2 or more. With duplicate
		/// detection, LogDirectory must be set and an id with an existing marker file is rejected
		/// with 1218. cdb.CC() is then called with the temp path and both certificates set. Every
		/// failure adds an ebMS error to cca before it is rethrown.
		/// </summary>
		protected internal void Wo() {
			if (cda >= 2) {
				this.g(2, "The request is already parsed and will not be re-parsed.");
				return;
			}
			if (detectDuplicates) {
				if (Mq.ED(this.WN())) {
					String message = "LogDirectory must be set if DetectDuplicates is enabled.";
					g(0, message);
					AddError(1218);
					throw new Mz(1218, message);
				}
				if (!Mq.ED(cbm) && CheckMessageIdFile(false, "messageId", cdb.w()) == 1) {
					String message = "Duplicate message detected with Id: " + cbm;
					g(0, message);
					AddError(1218);
					throw new Mz(1218, message);
				}
				if (!Mq.ED(cbp) && CheckMessageIdFile(false, "pullMessageId", cdb.w()) == 1) {
					String message = "Duplicate message detected with Id: " + cbp;
					g(0, message);
					AddError(1218);
					throw new Mz(1218, message);
				}
				if (!Mq.ED(cbq) && CheckMessageIdFile(false, "receiptMessageId", cdb.w()) == 1) {
					String message = "Duplicate message detected with Id: " + cbq;
					g(0, message);
					AddError(1218);
					throw new Mz(1218, message);
				}
			}
			g(1, "Parsing eb message.");
			this.cdb.vl(this.oF);
			this.cdb.j(this.Vb());
			this.cdb.g(this.WW());
			try {
				cdb.CC();
			} catch (Mz e) {
				AddError(e.h());
				throw e;
			}
			// Bit 2 of messageType is set only by ParseUserMessage, so messages that carry only
			// signals skip the signature and encryption requirements.
			if ((Wd() & 2) == 2) {
				if (requireSignature && !cdb.CH()) {
					String message = "RequireSignature is set to 'True', but the message is not signed.";
					g(0, message);
					AddError(1239);
					throw new Mz(1239, message);
				}
				if (requireEncryption && !cdb.Cp()) {
					String message = "RequireEncryption is set to 'True', but the message is not encrypted.";
					g(0, message);
					AddError(1240);
					throw new Mz(1240, message);
				}
			}
			// cda is set before WG runs, so a failure inside WG still leaves the message marked as
			// parsed, and a second call to Wo does nothing.
			cda = 2;
			try {
				WG();
			} catch (Mz e) {
				AddError(e.h());
				throw e;
			}
			g(1, "Finished parsing eb message.");
		}

		/// <summary>
		/// Calls K.X(). When K.o() is false it also calls K.kk() and K.b(true) and sends the log
		/// options and level to cdb again; otherwise it calls K.X() a second time.
		/// </summary>
		protected internal void Ws() {
			this.K.X();
			if (!this.K.o()) {
				this.K.kk();
				this.K.b(true);
				this.cdb.vr(this.P());
				this.cdb.vZ(iY());
			} else {
				this.K.X();
			}
		}

		/// <summary>
		/// Clears earlier request data, marks a UserMessage as present and copies its header
		/// sections into the same fields used for sending. Required elements and attributes throw
		/// Mz 1201 through F and t. An mpc that differs from the configured one is logged and then
		/// adopted. Each PartInfo becomes an ORW, with properties filled from PartProperties or,
		/// failing that, from the attachment.
		/// </summary>
		private void ParseUserMessage(Mb reader, Mg userMessage) {
			if (userMessage == null) {
				return;
			}
			ClearRequest();
			hasUserMessage = true;
			g(2, "Found UserMessage element.");
			messageType |= 2; //UserMessage
			if (!Mq.ED(this.ok)) {
				String mpc = this.t(userMessage, "mpc", true);
				if (!Mq.Wa(this.ok, mpc)) {
					String message = "The MPC in the response does not match the MPC in the request: expected: " + this.ok + ", but was: " + mpc;
					g(0, message);
					this.t(mpc);
				}
			}

			for (int index = 0; index < userMessage.b(); index++) {
				Mg child = userMessage.M(index);
				if (child.Y("MessageInfo")) {
					g(2, "Found MessageInfo element.");
					String messageId = g(child, "MessageId", true);
					// cbo is cleared before SetMessageId, so a received id counts as not
					// explicitly assigned and the log-renaming path stays open. cbn keeps the
					// received id.
					cbo = false;
					SetMessageId(messageId);
					cbn = messageId;
					this.I = this.g(child, "Timestamp", true);
					this.T = this.g(child, "RefToMessageId", false);
					g(2, "\tMessageId: " + cbm + ", Timestamp: " + I);
					if (!Mq.ED(T)) {
						g(2, "\tRefToMessageId: " + T);
					}
				} else if (child.Y("PartyInfo")) {
					g(2, "Found PartyInfo element.");
					Mg from = this.F(child, "From", true);
					g(2, "Found From element in PartyInfo.");
					// Role is required. Each PartyId is added together with its optional type
					// attribute.
					cbt.X(this.g(from, "Role", true));
					for (int partyIndex = 0; partyIndex < from.b(); partyIndex++) {
						Mg party = from.M(partyIndex);
						if (party.Y("PartyId")) {
							cbt.R(party.n(), this.t(party, "type", false));
						}
					}
					g(2, "\tPartyId: " + cbt.t() + ", Role: " + cbt.o() + ", @type: " + cbt.F());

					Mg to = this.F(child, "To", true);
					g(2, "Found To element in PartyInfo.");
					cbu.X(this.g(to, "Role", true));
					for (int partyIndex = 0; partyIndex < to.b(); partyIndex++) {
						Mg party = to.M(partyIndex);
						if (party.Y("PartyId")) {
							cbu.R(party.n(), this.t(party, "type", false));
						}
					}
					g(2, "\tPartyId: " + cbu.t() + ", Role: " + cbu.o() + ", @type: " + cbu.F());
				} else if (child.Y("CollaborationInfo")) {
					g(2, "Found CollaborationInfo element.");
					Mg agreementRef = this.F(child, "AgreementRef", false);
					if (agreementRef != null) {
						g(2, "Found AgreementRef element.");
						this.B = agreementRef.n();
						this.l = this.t(agreementRef, "type", false);
						this.Z = this.t(agreementRef, "pmode", false);
						g(2, "\tAgreementRef: " + B + ", @type: " + l + ", @pmode: " + Z);
					}

					// Service, Action and ConversationId are required. AgreementRef and the type
					// attributes are optional.
					Mg service = this.F(child, "Service", true);
					g(2, "Found Service element.");
					cbv = service.n();
					cbw = this.t(service, "type", false);
					g(2, "\tService: " + cbv + ", @type: " + cbw);

					cbx = this.g(child, "Action", true);
					g(2, "Found Action element.");
					g(2, "\tAction: " + cbx);

					oE = this.g(child, "ConversationId", true);
					g(2, "Found ConversationId element.");
					g(2, "\tConversationId: " + oE);
				} else if (child.Y("MessageProperties")) {
					g(2, "Found MessageProperties element.");
					for (int propertyIndex = 0; propertyIndex < child.b(); propertyIndex++) {
						Mg property = child.M(propertyIndex);
						if (property.Y("Property")) {
							g(2, "Found Property element.");
							ORL messageProperty = new ORL(this.t(property, "name", true), property.n(), this.t(property, "type", false));
							cby.Add(messageProperty);
							g(2, "\tName: " + messageProperty.a() + ", Value: " + messageProperty.o() + ", @type: " + messageProperty.h());
						}
					}
				} else if (child.Y("PayloadInfo")) {
					g(2, "Found PayloadInfo element.");
					for (int partIndex = 0; partIndex < child.b(); partIndex++) {
						Mg partInfo = child.M(partIndex);
						if (partInfo.Y("PartInfo")) {
							g(2, "Found PartInfo element.");
							ORW part = new ORW();

							string href = this.t(partInfo, "href", false);
							part.L(href);
							this.cbz.Add(part);

							bool hasMimeType = false;
							bool hasFileName = false;

							// PartInfo properties
							Mg partProperties = this.F(partInfo, "PartProperties", false);
							if (partProperties != null) {
								g(2, "Found PartProperties element.");

								for (int propertyIndex = 0; propertyIndex < partProperties.b(); propertyIndex++) {
									Mg property = partProperties.M(propertyIndex);
									if (property.Y("Property")) {
										g(2, "Found Property element.");
										string name = this.t(property, "name", true);
										String value = property.n();

										g(2, "\tName: " + name + ", Value: " + value);
										// Property names are compared with OUy.L against MimeType,
										// CompressionType and the configured FilenameProperty. Any
										// other property is kept on the part through Te.
										if (OUy.L(name, "MimeType")) {
											part.Q(value);
											part.I(value);
											hasMimeType = true;
										} else if (OUy.L(name, "CompressionType")) {
											part.e(value);
										} else if (OUy.L(name, this.filenameProperty)) {
											part.k(value);
											part.v(value);
											hasFileName = true;
										} else {
											ORL partProperty = new ORL(name, value);
											part.Te(partProperty);
										}
									}
								}
							}

							OUp attachment = null; // attachment from package
							// Inline parts take their attachment from cdb.Ca(). 'cid:' hrefs look
							// it up by the id after the prefix, which Substring(4) removes.
							if (Mq.ED(href) || href.StartsWith("#")) {
								attachment = this.cdb.Ca();
							} else if (!Mq.ED(part.I()) && part.I().StartsWith("cid:")) {
								attachment = this.cdb.vW(part.I().Substring(4));
							}
							if (attachment != null) {
								// Set MimeType if not specified...
								if (!hasMimeType) {
									dk contentType = new dk();
									attachment.Q(contentType);
									if (contentType.Q() > 0) {
										part.Q(contentType.h());
									}
								}
								// Set filename if not specified...
								if (!hasFileName) {
									dk fileName = new dk();
									dk altFileName = new dk();
									attachment.oT(fileName);
									attachment.oy(altFileName);
									// When the attachment gives no primary file name the
									// alternative name is used instead. Nothing is set when both
									// are empty.
									if (fileName.Q() <= 0) {
										fileName = altFileName;
									}
									if (fileName.Q() > 0) {
										part.j(fileName.h());
										part.v(altFileName.h());
										part.S(altFileName.h());
									}
								}
							}

							// New incoming parts start with Tk(false). WG reads this flag through
							// RN() and restores it after writing the part.
							part.Tk(false);
						}
					}
				} else {
					g(2, "Unknown element " + child.t());
				}
			}
		}

		/// <summary>
		/// Copies the first mpc attribute of the PullRequest into ok. Without such an attribute, ok
		/// keeps its value.
		/// </summary>
		private void ParseMpc(Mb reader, Mg pullRequest) { //MPC
			for (int index = 0; index < pullRequest.R.e(); index++) {
				Mt attribute = (Mt)pullRequest.R.d(index);
				if (attribute.F("mpc")) {
					ok = attribute.Q();
					return;
				}
			}
		}

		/// <summary>
		/// With TransformReceipt on, the receipt is re-extracted from cdb.w() by its position and
		/// canonicalised with exclusive C14N. For example, the second Receipt in the first
		/// SignalMessage uses SignalMessage[1]/Receipt[2]. Otherwise the reader's raw text for the
		/// element is stored. The method always replaces ccc.
		/// </summary>
		protected internal virtual ORd BN(Mb reader, Mg receipt, int signalIndex, int receiptIndex) {
			ccc = new ORd();
			if (d()) { //Do XML transforms.
				ccc.j(OUM.I(cdb.w(), "/Envelope/Header/Messaging/SignalMessage[" + signalIndex + "]/Receipt[" + receiptIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
			} else {
				ccc.j(reader.e(receipt.asn, receipt.m));
			}
			return ccc;
		}

		/// <summary>
		/// Copies an Error element's attributes and its Description and ErrorDetail children onto a
		/// new ORU. errorCode and severity are required, and the severity text goes through oe.
		/// </summary>
		private ORU ParseError(Mg element) {
			ORU error = new ORU();
			error.R(this.t(element, "origin", false));
			error.a(this.t(element, "category", false));
			error.I(this.t(element, "errorCode", true));
			error.Q(oe(this.t(element, "severity", true)));
			error.e(this.t(element, "refToMessageInError", false));
			error.o(this.g(element, "Description", false));
			error.M(this.g(element, "ErrorDetail", false));
			error.w(this.t(element, "shortDescription", false));
			return error;
		}

		/// <summary>
		/// Adds an ebMS error for an internal code, with severity 1 and an empty detail. Header
		/// codes map to EBMS:0009, 1242 and 1227, 1229 and 1230 to EBMS:0101, 1236 and 1238 to
		/// EBMS:0102, and 1220 to EBMS:0303. 1239 and 1240 map to EBMS:0103, 1214 to EBMS:0302, and
		/// anything else to EBMS:0004. The reference is the message id, except for 1242, which uses
		/// the pull id.
		/// </summary>
		private void AddError(int code) {
			String errorCode = "";
			String detail = "";
			String shortDescription = "";
			String refToMessageInError = "";
			String category = "Communication";
			int severity = 1;
			if (code == 1225 || code == 1201 || code == 1226 || code == 1231 || code == 1232) {
				errorCode = "EBMS:0009";
				shortDescription = "InvalidHeader";
				category = "Unpackaging";
				refToMessageInError = VH();
			} else if (code == 1242) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refToMessageInError = Wz();
			} else if (code == 1230 || code == 1227 || code == 1229) {
				errorCode = "EBMS:0101";
				shortDescription = "FailedAuthentication";
				category = "Processing";
				refToMessageInError = VH();
			} else if (code == 1238 || code == 1236) {
				errorCode = "EBMS:0102";
				shortDescription = "FailedDecryption";
				category = "Processing";
				refToMessageInError = VH();
			} else if (code == 1220) {
				errorCode = "EBMS:0303";
				shortDescription = "DecompressionFailure";
				category = "Communication";
				refToMessageInError = VH();
			} else if (code == 1239 || code == 1240) {
				errorCode = "EBMS:0103";
				shortDescription = "PolicyNoncompliance";
				category = "Processing";
				refToMessageInError = VH();
			} else if (code == 1214 || code == 1240) {
				errorCode = "EBMS:0302";
				shortDescription = "InvalidReceipt";
				category = "Communication";
				refToMessageInError = VH();
			} else {
				errorCode = "EBMS:0004";
				shortDescription = "Other";
				category = "Content";
				refToMessageInError = VH();
			}
			ORU error = new ORU(errorCode, severity, detail, shortDescription);
			error.e(refToMessageInError);
			error.a(category);
			this.cca.Add(error);
		}

		/// <summary>
		/// Always writes errorCode and severity. The other attributes and the Description and
		/// ErrorDetail children are written only when they are non-empty. The entry is then passed
		/// through b(false).
		/// </summary>
		private void WriteError(MH writer, ORU error) {
			writer.P(this.cbl + ":Error", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.v("errorCode", "", error.S());
			writer.v("severity", "", oG(error.Q()));
			if (!Mq.ED(error.k())) {
				writer.v("origin", "", error.k());
			}
			if (!Mq.ED(error.a())) {
				writer.v("category", "", error.a());
			}
			if (!Mq.ED(error.g())) {
				writer.v("refToMessageInError", "", error.g());
			}
			if (!Mq.ED(error.X())) {
				writer.v("shortDescription", "", error.X());
			}
			if (!Mq.ED(error.w())) {
				writer.h(this.cbl + ":Description", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.w());
			}
			if (!Mq.ED(error.n())) {
				writer.h(this.cbl + ":ErrorDetail", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", error.n());
			}
			error.b(false);
			writer.o();
		}

		/// <summary>
		/// Returns without writing when content is empty and cca holds no errors. Otherwise it
		/// writes MessageInfo, followed by either every error in cca or the given content inserted
		/// as raw XML.
		/// </summary>
		private void WriteSignalMessage(MH writer, string content, string messageId, string timestamp, string refToMessageId, bool writeErrors) {
			if (Mq.ED(content) && this.cca.e() == 0) {
				return;
			}
			writer.P(cbl + ":SignalMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.P(cbl + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.h(cbl + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", timestamp);
			writer.h(cbl + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", messageId);
			if (!Mq.ED(refToMessageId)) {
				writer.h(cbl + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refToMessageId);
			}
			writer.o();
			if (writeErrors) {
				for (int index = 0; index < this.cca.e(); index++) {
					WriteError(writer, (ORU)this.cca.d(index));
				}
			} else {
				writer.M(content);
			}
			writer.o();
		}

		/// <summary>
		/// Returns quietly when there are no parts. Throws Mz 1210 when AS4From or AS4To lacks an
		/// id or role, or when Service or Action is empty. The first pass writes the header
		/// elements and PartInfo entries and assigns content ids. The second pass turns each part
		/// into an OUp, puts at most one XML part in the SOAP body and gzips flagged parts into an
		/// OUb.
		/// </summary>
		private void WriteUserMessage(MH writer, OUA soap, string refToMessageId) {
			g(1, "Started building user message.");
			if (cbz == null || cbz.e() <= 0) {
				return;
			}
			if (cbt == null || cbt.j() == 0 || Mq.ED(cbt.o())) {
				throw new Mz(1210, "Id and Role of AS4From are required.");
			}
			if (cbu == null || cbu.j() == 0 || Mq.ED(cbu.o())) {
				throw new Mz(1210, "Id and Role of AS4To are required.");
			}
			if (Mq.ED(cbv)) {
				throw new Mz(1210, "Service is required.");
			}
			if (Mq.ED(cbx)) {
				throw new Mz(1210, "ServiceAction is required.");
			}
			writer.P(cbl + ":UserMessage", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!Mq.ED(ok)) {
				writer.v("mpc", "", ok);
			}
			// A fresh id is generated unless one was set explicitly through Ca, so an id taken
			// from a parsed message is not reused.
			if (Mq.ED(cbm) || !cbo) {
				string messageId = this.NewMessageId();
				SetMessageId(messageId);
			}

			g(2, "Building UserMessage at id: " + cbm);

			g(2, "Building MessageInfo element.");
			writer.P(cbl + ":MessageInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			// The timestamp is generated here and is not stored on this object.
			writer.h(cbl + ":Timestamp", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", this.NewTimestamp());
			writer.h(cbl + ":MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", cbm);
			if (V != 1) { //RefToMessageId is not set for profile 1
				if (!Mq.ED(refToMessageId)) {
					writer.h(cbl + ":RefToMessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", refToMessageId);
				}
			}
			g(2, "Building UserMessage with RefToMessageId: " + refToMessageId);
			writer.o();

			g(2, "Building PartyInfo element.");
			writer.P(cbl + ":PartyInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			writer.P(cbl + ":From", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			for (int index = 0; index < cbt.j(); index++) {
				writer.P(cbl + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!Mq.ED(cbt.j(index))) {
					writer.v("type", "", cbt.j(index));
				}
				writer.S(cbt.P(index));
				writer.o();
			}
			writer.h(cbl + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", cbt.o());
			writer.o();

			writer.P(cbl + ":To", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			for (int index = 0; index < cbu.j(); index++) {
				writer.P(cbl + ":PartyId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!Mq.ED(cbu.j(index))) {
					writer.v("type", "", cbu.j(index));
				}
				writer.S(cbu.P(index));
				writer.o();
			}
			writer.h(cbl + ":Role", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", cbu.o());
			writer.o();
			writer.o();

			g(2, "Building CollaborationInfo element.");
			writer.P(cbl + ":CollaborationInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!Mq.ED(B)) {
				writer.P(cbl + ":AgreementRef", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				if (!Mq.ED(l)) {
					writer.v("type", "", l);
				}
				if (!Mq.ED(Z)) {
					writer.v("pmode", "", Z);
				}
				writer.S(B);
				writer.o();
			}
			writer.P(cbl + ":Service", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			if (!Mq.ED(cbw)) {
				writer.v("type", "", cbw);
			}
			writer.S(cbv);
			writer.o();
			writer.h(cbl + ":Action", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", cbx);
			if (V == 1) { //profile 1 writes an empty ConversationId
				writer.h(cbl + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", "");
			} else {
				// Without a ConversationId the message id is reused. For example, cbm 'abc@x' with
				// an empty oE writes ConversationId 'abc@x'.
				writer.h(cbl + ":ConversationId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/", Mq.ED(oE) ? cbm : oE);
			}
			writer.o();

			if (cby != null && cby.e() > 0) {
				g(2, "Building MessageProperties element.");
				writer.P(cbl + ":MessageProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				for (int index = 0; index < cby.e(); index++) {
					ORL property = (ORL)cby.d(index);
					writer.P(cbl + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					writer.v("name", "", property.a());
					if (!Mq.ED(property.h())) {
						writer.v("type", "", property.h());
					}
					writer.S(property.o());
					writer.o();
				}
				writer.o();
			}

			g(2, "Building PayloadInfo element.");
			writer.P(cbl + ":PayloadInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");

			ORW soapPart = null; //the part carried in the SOAP body
			// With AttachXMLFiles or profile 1, every part becomes an attachment. Otherwise the
			// first part without a content id that passes OUp.os goes in the SOAP body with an
			// empty id.
			bool attachAll = this.attachXmlFiles || this.V == 1;
			for (int index = 0; index < cbz.e(); index++) {
				ORW part = (ORW)cbz.d(index);
				// Only parts whose RN() is true are sent, and the second pass below repeats the
				// same test.
				if (part.RN()) {
					if (Mq.ED(part.I())) {
						if (!attachAll && soapPart == null && OUp.os(part.R())) {
							part.L("");
							soapPart = part;
						} else {
							part.L(this.NewPartId()); //PartId
						}
					}
					writer.P(cbl + ":PartInfo", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					if (!Mq.ED(part.I())) {
						writer.v("href", "", "cid:" + part.I());
					}
					writer.P(cbl + ":PartProperties", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");

					//compress payloads
					fL properties = new fL();
					// With CompressPayloads set to 1, non-XML parts are always compressed, and XML
					// parts only while CompressXmlPayloads is true. The part is flagged with
					// TS(true) and given the gzip compression type.
					if (z() == 1) {
						if (!OUp.os(part.R()) || compressXmlPayloads) {
							properties.Add(new ORL("CompressionType", "application/gzip"));
							part.TS(true);
							part.e("application/gzip");
						}
					}

					if (!Mq.ED(part.R())) {
						properties.Add(new ORL("MimeType", part.R()));
					}
					// The part's own extra properties follow CompressionType and MimeType in the
					// written list.
					if (part.w() > 0) {
						properties.t(part.RR());
					}
					for (int propertyIndex = 0; propertyIndex < properties.e(); propertyIndex++) {
						ORL property = (ORL)properties.d(propertyIndex);
						writer.P(cbl + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
						writer.v("name", "", property.a());
						writer.S(property.o());
						writer.o();
					}
					// When FilenameProperty is set, each part also gets a property with that name
					// whose value is part.a().
					if (!Mq.ED(filenameProperty)) {
						writer.P(cbl + ":Property", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
						writer.v("name", "", filenameProperty);
						writer.S(part.a());
						writer.o();
					}

					writer.o();
					writer.o();
				}
			}
			writer.o();
			writer.o();

			g(2, "UserMessage XML is ready. Starting to build SOAP message");
			for (int index = 0; index < cbz.e(); index++) {
				ORW part = (ORW)cbz.d(index);
				if (part.RN()) {
					OUp attachment = null;
					fs input = null;
					bool closeInput = false;
					// A part's content comes from one of three sources: a file path in part.h()
					// opened as a stream when Rd() is true, a file path handed to OUp otherwise,
					// or else the part's stream or its in-memory data.
					if (!Mq.ED(part.h())) {
						if (part.Rd()) {
							attachment = new OUp();
							attachment.j(oF);
							closeInput = true;
							try {
								input = new xf(part.h());
							} catch (System.IO.FileNotFoundException) {
								g(0, "Error opening file to compress.");
								throw new Mz(1221, "Input file not found: " + part.h());
							}
						} else {
							attachment = new OUp(part.h());
							attachment.j(oF);
							attachment.oG(4);
							String contentId = part.I();
							if (Mq.ED(contentId)) {
								contentId = OUM.a();
							}
							attachment.F(contentId);
						}
					} else {
						attachment = new OUp();
						attachment.j(oF);
						input = part.c();
						if (input != null) {
							attachment.oI(input);
						} else {
							try {
								attachment.a(part.Y());
							} catch (Mz) {
								// A failure while setting in-memory content is reported as Mz
								// 1224, naming the index of the part.
								throw new Mz(1224, "Error setting content for data at index " + index + " .");
							}
						}
					}
					attachment.oW(closeStreamAfterProcessing);
					attachment.F(part.I());
					attachment.v(part.R());
					attachment.ov(canonicalTransforms.e() > 0);
					// The body part's content is read into a dk and set as the SOAP body. A file
					// opened for it is closed at once.
					if (part == soapPart) {//SOAP 
						dk body = new dk();
						attachment.M(body);
						soap.vn(body.h());
						if (closeInput && input != null) {
							try {
								input.NG();
							} catch (System.IO.IOException) {
								this.g(0, "Error closing file stream.");
							}
						}
						soap.As(attachment);
					} else {
						attachment.oM(part.a());
						attachment.oa(part.a());
						// Gzips the input in 4096-byte chunks into an OUb created with the temp
						// path; data without a stream is wrapped from part.Y(). A file opened here
						// is closed in the finally block, and IO errors become Mz 1222.
						if (part.Rd()) { // need to compress
							OUb compressed = new OUb(oF, "");
							if (input == null) {
								input = new xL(part.Y());
							}
							yk gzip = new yk(compressed.R());
							try {
								byte[] buffer = new byte[4096];
								while (true) {
									int count = input.Bp(buffer);
									if (count <= 0) {
										gzip.NG();
										break;
									}
									gzip.T(buffer, 0, count);
								}
							} catch (System.IO.IOException) {
								this.g(0, "Error compressing file.");
								throw new Mz(1222, "Error compressing file.");
							} finally {
								if (closeInput && input != null) {
									try {
										input.NG();
									} catch (System.IO.IOException) {
										this.g(0, "Error closing file stream.");
									}
								}
							}
							// After compression, the attachment calls S() when
							// CloseStreamAfterProcessing is true and oI(null) otherwise. It then
							// takes the compressed OUb, with part.g() as its content type.
							compressed.M();
							if (closeStreamAfterProcessing) {
								attachment.S();
							} else {
								attachment.oI(null);
							}
							attachment.d(compressed);
							attachment.v(part.g());
						}
						soap.F().Add(attachment);
					}
				}
			}
			g(1, "Finished building user message.");
		}

		/// <summary>
		/// Builds the outgoing receipt in ccb for messageId. A signed message has each SignedInfo
		/// Reference copied into its own ebbp MessagePartNRInformation; an unsigned one has its
		/// whole UserMessage copied. With TransformReceipt the copy is canonicalised with exclusive
		/// C14N. Throws 1205 when neither a signed Reference nor a UserMessage is found.
		/// </summary>
		private void BuildReceipt(string messageId, string message, string securityPath) {
			ccb = new ORd();
			ccb.S(messageId);

			MH writer = new MH(this, ((Lq)this).A);
			writer.n("");
			writer.Q("");
			writer.P(cbl + ":Receipt", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");

			Mb reader = new Mb(this, ((Lq)this).A);
			reader.dU(true);
			reader.dw(message);
			if (Mq.ED(securityPath)) {
				if (reader.dB("/Envelope/Header/Security")) {
					securityPath = "/Envelope/Header/Security";
				}
			}
			string referencePath = securityPath + "/Signature/SignedInfo/Reference";

			// The message counts as signed only when a security path is known and at least one
			// Reference exists under it.
			if (!(Mq.ED(securityPath) || !reader.dB(referencePath))) { // message was signed
				Mg reference = reader.dH(referencePath);
				writer.P("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
				// The parent of the first Reference is walked, and only Reference children are
				// counted. The 1-based referenceIndex therefore matches the Reference[n] position
				// passed to OUM.V.
				Mg signedInfo = reference.d();
				int referenceIndex = 0;
				for (int index = 0; index < signedInfo.b(); index++) {
					reference = signedInfo.M(index);
					if (reference.Y("Reference")) {
						referenceIndex++;
						writer.P("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
						if (this.d()) { //Do XML transforms.
							writer.M(OUM.V(message, referencePath + "[" + referenceIndex + "]", "http://www.w3.org/2001/10/xml-exc-c14n#", "", true, false));
						} else {
							writer.M(reader.e(reference.asn, reference.m));
						}
						writer.o();
					}
				}
				writer.o();
			} else { // message was not signed
				Mg userMessage = reader.dH("/Envelope/Header/Messaging/UserMessage");
				if (userMessage == null) {
					g(0, "Unknown orginal message.");
					throw new Mz(1205, "Unknown original message.");
				}
				if (this.d()) { //Do XML transforms.
					writer.M(OUM.I(message, userMessage.c(), "http://www.w3.org/2001/10/xml-exc-c14n#", ""));
				} else {
					writer.M(reader.e(userMessage.asn, userMessage.m));
				}
			}
			writer.j();
			ccb.j(Mq.Ef(writer.X()));
		}

		/// <summary>
		/// Builds the marker path from LogDirectory (any trailing slash removed), gJ.u() and the
		/// name Bp gives for kind. An existing file returns 1. With create set, a new file is
		/// created and written only when content is non-empty; a write failure deletes the file and
		/// returns 2. Every other path returns 2, including create false with no file, or Bp
		/// returning false.
		/// </summary>
		private int CheckMessageIdFile(bool create, string kind, string content) { // 0-OK, 1-File Exists, 2-Error
			try {
				string logDir = this.WN().Trim();
				if (logDir.EndsWith("\\") || logDir.EndsWith("/")) {
					logDir = Mq.p(logDir, 0, logDir.Length - 1);
				}
				xU path = new xU();
				path.Tm(logDir + gJ.u());
				if (Bp(path, kind)) {
					gJ file = new gJ(path.X());
					if (file.X()) {
						return 1;
					}
					if (create && file.S()) {
						fs output = null;
						try {
							if (content != null && content.Length > 0) {
								output = new xp(file);
								output.BZ(Mq.EI(file.I()));
								output.Ns();
								output.NG();
								output = null;
							}
						} catch (Exception) {
							if (output != null) {
								output.NG();
							}
							file.h();
							return 2;
						}
						return 0;
					}
				}
			} catch (Exception e) {
				g(2, Mz.M(e));
			}

			return 2;
		}

		/// <summary>
		/// Part ids and message ids share the same form: OUM.a() followed by '@' and IdRight.
		/// </summary>
		private string NewPartId() {
			return OUM.a() + "@" + this.id();
		}

		private string NewMessageId() {
			return OUM.a() + "@" + this.id();
		}

		private string NewTimestamp() { //timestamp
			return OUM.h();
		}

		/// <summary>
		/// Equal ids or a missing K change nothing. When the log directory or file name contains
		/// %messageid% and the id was not set explicitly, K.X() and K.kk() run. If WE() then
		/// differs, each file in the old directory moves to the new directory under the new base
		/// name, replacing any existing target. A changed old directory is deleted.
		/// </summary>
		private void SetMessageId(string messageId) {
			if (messageId.Equals(this.cbm) || this.K == null) {
				return;
			}
			cbm = messageId;
			if (!(this.K.h().ToLower().Contains("%messageid%") || this.o().ToLower().Contains("%messageid%"))) {
				return; // log dir/file does not contain reset token
			}
			if (cbo) {
				return; // Id was assigned explicitly; do not reset the log dir.
			}
			string oldLogDir = this.WN();
			string oldLogFile = this.WE();
			this.K.X();
			this.K.kk();
			if (!oldLogFile.Equals(this.WE())) {
				gJ newLogFile = new gJ(this.WE());
				string newBaseName = newLogFile.I();
				gJ oldDir = new gJ(oldLogDir);
				gJ[] files = oldDir.Bt();
				for (int index = 0; index < files.Length; index++) {
					string fileName = files[index].I();
					string extension = Mq.WJ(fileName, fileName.IndexOf('.'));
					gJ target = new gJ(this.WN(), newBaseName + extension);
					if (target.I().Equals(fileName)) {
						continue;
					}
					if (target.X()) {
						target.h();
					}
					files[index].d(target);
				}
				if (!this.WN().Equals(oldLogDir)) {
					oldDir.h();
				}
			}
		}

		/// <summary>
		/// MessageInfo supplies the id, timestamp and RefToMessageId. Error children become ORU
		/// entries in cca; their reference defaults to the RefToMessageId seen so far and is
		/// overridden by refToMessageInError. PullRequest records the mpc and Receipt children go
		/// through BN. The id is then stored as an error, pull or receipt id, in that order of
		/// precedence.
		/// </summary>
		private void ParseSignalMessage(Mb reader, Mg signal, int signalIndex) { //the incoming SignalMessage element
			if (signal == null) {
				return;
			}
			this.g(2, "Found SignalMessage element.");
			String messageId = "";
			String timestamp = "";
			String refToMessageId = "";
			bool isError = false;
			bool isPullRequest = false;
			int receiptIndex = 0;
			ORd receipt = null;
			for (int index = 0; index < signal.b(); index++) {
				Mg child = signal.M(index);
				if (child.Y("MessageInfo")) {
					this.g(2, "Found MessageInfo element.");
					messageId = this.g(child, "MessageId", true);
					timestamp = this.g(child, "Timestamp", true);
					refToMessageId = this.g(child, "RefToMessageId", false);
					g(2, "\tMessageId: " + messageId + ", Timestamp: " + timestamp);
					if (!Mq.ED(refToMessageId)) {
						g(2, "\tRefToMessageId: " + refToMessageId);
					}
				} else if (child.Y("Error")) {
					messageType |= 8; //SignalMessage/Error
					isError = true;
					g(2, "Found Error element.");

					ORU error = this.ParseError(child);
					error.e(refToMessageId);
					string refToMessageInError = this.t(child, "refToMessageInError", false);
					if (!Mq.ED(refToMessageInError)) {
						error.e(refToMessageInError);
					}

					this.cca.Add(error);
					error.b(false);
					g(2, "\t@errorCode: " + error.S() + ", @severity: " + oG(error.Q()) + ", Description: " + error.w());
				} else if (child.Y("PullRequest")) {
					messageType |= 1; //PullRequest
					isPullRequest = true;
					this.ParseMpc(reader, child); //MPC
				} else if (child.Y("Receipt")) {
					receiptIndex++;
					messageType |= 4; //SignalMessage/Receipt
					receipt = this.BN(reader, child, signalIndex, receiptIndex);
				} else {
					g(2, "Unknown element " + child.t());
				}
			}

			if (isError) {
				this.W = messageId;
				this.cbr = timestamp;
			} else if (isPullRequest) {
				this.cbp = messageId;
				this.y = timestamp;
			} else {
				this.cbq = messageId;
				this.s = timestamp;
				receipt.S(refToMessageId);
			}
		}

		/// <summary>
		/// Clears only the request fields before a UserMessage is parsed. Signal ids, errors and
		/// settings are kept.
		/// </summary>
		private void ClearRequest() { // clear the request data
			cbm = "";
			cbn = "";
			this.I = "";
			this.T = "";
			cbt.u();
			cbu.u();
			B = "";
			l = "";
			Z = "";
			cbv = "";
			cbw = "";
			cbx = "";
			oE = "";
			cby.Clear();
			cbz.Clear();
			ccn.Clear();
		}

		/// <summary>
		/// Does nothing when AsyncReceiptInfoDir is not set, and creates the directory when it is
		/// missing. Any write failure throws Mz 1215.
		/// </summary>
		private void SaveAsyncData(string fileName, string data) {
			bool isEmpty = Mq.ED(this.asyncReceiptInfoDir);
			if (!isEmpty) {
				gJ dir = new gJ(this.asyncReceiptInfoDir);
				bool exists = dir.w();
				if (!exists) {
					dir.BX();
				}
				gJ file = new gJ(dir.n(), fileName);
				xp output = null;
				try {
					output = new xp(file, false);
					output.BZ(Mq.EI(data));
					output.Ns();
					output.NG();
				} catch (System.IO.FileNotFoundException) {
					g(0, "Error saving data to AsyncReceiptInfoDir (File not found).");
					throw new Mz(1215, "Error saving data to AsyncReceiptInfoDir (File not found).");
				} catch (System.IO.IOException) {
					g(0, "Error saving data to AsyncReceiptInfoDir.");
					throw new Mz(1215, "Error saving data to AsyncReceiptInfoDir.");
				} finally {
					if (output != null) {
						try {
							output.NG();
						} catch (System.IO.IOException) {
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the directory is unset or missing or has no such file.
		/// Otherwise it reads the whole file in 4096-byte chunks while input.Nl() stays positive.
		/// Read failures throw Mz 1216.
		/// </summary>
		private string LoadAsyncData(string fileName) {
			if (Mq.ED(this.asyncReceiptInfoDir)) {
				return "";
			}
			gJ dir = new gJ(this.asyncReceiptInfoDir);
			if (!dir.w()) {
				return "";
			}
			gJ file = new gJ(dir.n(), fileName);
			if (!file.BL()) {
				return "";
			}
			xf input = null;
			try {
				input = new xf(file);
				byte[] buffer = new byte[4096];
				dk data = new dk();
				while (input.Nl() > 0) {
					int count = input.Bp(buffer);
					if (count <= 0) {
						break;
					}
					data.D(buffer, count);
				}
				return data.h();
			} catch (System.IO.FileNotFoundException) {
				g(0, "Error reading data from AsyncReceiptInfoDir (File not found).");
				throw new Mz(1216, "Error reading data from AsyncReceiptInfoDir (File not found).");
			} catch (System.IO.IOException) {
				g(0, "Error reading data from AsyncReceiptInfoDir.");
				throw new Mz(1216, "Error reading data from AsyncReceiptInfoDir.");
			} finally {
				if (input != null) {
					try {
						input.NG();
					} catch (System.IO.IOException) {
					}
				}
			}
		}

		/// <summary>
		/// Stored originals use the message id plus '.msg', the same naming as oa and
		/// DeleteOriginalMessage.
		/// </summary>
		private string LoadOriginalMessage(string messageId) {
			return LoadAsyncData(messageId + ".msg");
		}

		/// <summary>
		/// A missing directory or file is ignored without error.
		/// </summary>
		private void DeleteOriginalMessage(string messageId) {
			string fileName = messageId + ".msg";

			bool isEmpty = Mq.ED(this.asyncReceiptInfoDir);
			if (!isEmpty) {
				gJ dir = new gJ(this.asyncReceiptInfoDir);
				if (!dir.w()) {
					return;
				}
				gJ file = new gJ(dir.n(), fileName);
				if (!file.BL()) {
					return;
				}
				file.h();
			}
		}

		/// <summary>
		/// Walks backwards, so removing an entry does not shift the indexes still to be visited.
		/// Entries whose I() is false are dropped.
		/// </summary>
		protected internal void Wm() {
			for (int index = this.cca.e() - 1; index >= 0; index--) {
				bool keep = ((ORU)this.cca.d(index)).I();
				if (!keep) {
					this.cca.Remove(index);
				}
			}
		}

		/// <summary>
		/// Does nothing without an AsyncReceiptInfoDir. Only messages that contain a UserMessage
		/// are saved, under the MessageId read in the ebMS core namespace.
		/// </summary>
		protected internal void oa(string message) { //save the original message for the asynchronous receipt
			if (Mq.ED(a())) {
				return;
			}

			Mb reader = new Mb(null, new object());
			reader.dU(true);
			reader.dw(message);
			string path = "/Envelope/Header/Messaging/UserMessage";
			if (reader.dB(path)) {
				Mg userMessage = reader.dH(path);
				String messageId = OUM.b(userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
				this.SaveAsyncData(messageId + ".msg", message);
			}
		}

		/// <summary>
		/// Logs when level is at or below LogLevel (0 error, 1 info, 2 debug). The line goes to K's
		/// '.log' output when cdb.vO("log") is true, and always to BZ prefixed with the component
		/// name. With LogLevel 1, for example, debug lines are dropped.
		/// </summary>
		protected internal void g(int level, string message) {
			if (level <= iY() && this.K != null && this.cdb.vO("log")) {
				this.K.t(".log", "[" + ox(level) + "]" + message + "\r\n");
			}
			if (level <= iY()) {
				BZ(ox(level), "[" + componentName + "]" + message);
			}
		}

		/// <summary>
		/// Returns the text of the named child, or an empty string when an optional child is
		/// missing.
		/// </summary>
		protected internal string g(Mg parent, string name, bool required) {
			Mg child = this.F(parent, name, required);
			return child != null ? child.n() : "";
		}

		/// <summary>
		/// Throws Mz 1201 when a required child is absent, and returns null for a missing optional
		/// one.
		/// </summary>
		protected internal Mg F(Mg parent, string name, bool required) {
			Mg child = parent.t(name);
			if (child == null && required) {
				throw new Mz(1201, "The " + name + " element is REQUIRED.");
			}
			return child;
		}

		/// <summary>
		/// Takes the first attribute for which F(name) is true. A missing required attribute throws
		/// Mz 1201; a missing optional one yields an empty string.
		/// </summary>
		protected internal string t(Mg element, string name, bool required) {
			Mt attribute = null;
			for (int index = 0; index < element.R.e(); index++) {
				if (((Mt)element.R.g(index)).F(name)) {
					attribute = (Mt)element.R.g(index);
					break;
				}
			}
			if (attribute == null && required) {
				throw new Mz(1201, "The " + name + " attribute is REQUIRED.");
			}
			if (attribute == null) { 
				return "";
			}
			return attribute.Q();
		}

		/// <summary>
		/// Any level outside 0 to 2 yields an empty label.
		/// </summary>
		public static String ox(int level) {
			switch (level) {
				case 2: { return "DEBUG"; }
				case 1: { return "INFO"; }
				case 0: { return "ERROR"; }
			}
			return "";
		}

		/// <summary>
		/// Only 'failure', as matched by OUy.L, gives 1. 'warning' and any other text give 0.
		/// </summary>
		public static int oe(String severity) {
			if (OUy.L(severity, "warning")) {
				return 0;
			}
			if (OUy.L(severity, "failure")) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Reverse mapping used when writing Error elements. Any value other than 0 or 1 produces
		/// an empty severity.
		/// </summary>
		public static String oG(int severity) {
			switch (severity) {
				case 0: { return "WARNING"; }
				case 1: { return "FAILURE"; }
				default: { return ""; }
			}
		}

		/// <summary>
		/// Empty log hooks. g calls the string overload for every line at or below LogLevel, so a
		/// subclass overrides it to receive log output.
		/// </summary>
		public virtual void BZ(string level, string message) {
		}
		public void BZ(string level, byte[] data) {
		}

		/// <summary>
		/// These callbacks refresh cdb's encryption and decryption certificates from Vb() and WW().
		/// </summary>
		public virtual void BA(string arg1, string arg2, string arg3, string arg4) {
			this.cdb.j(this.Vb());
		}

		public virtual void BC(string arg1, string arg2, string arg3) {
			this.cdb.g(this.WW());
		}
		public virtual void BB(string arg1, string[] arg2, string arg3, bool[] arg4) {
		}

		public void ob(string value) {
			cbl = value;
		}

		public string WU() {
			return cbl;
		}

		/// <summary>
		/// Sets the log directory on K. WN and WE read the current directory and file name back
		/// from K.
		/// </summary>
		public void oh(string value) {
			this.K.h(value);
		}

		public string WN() { //LogDirectory
			return this.K.n();
		}

		public string WE() {
			return this.K.Q();
		}

		/// <summary>
		/// Gives the marker name used by CheckMessageIdFile, and only when Mq.Wa matches kind with
		/// 'MessageId'. A missing message id is generated first. start and end skip a leading
		/// '&lt;' and a trailing '&gt;', and the rest goes through OUk.j and is wrapped in braces.
		/// Any other kind returns false.
		/// </summary>
		public virtual bool Bp(xU target, string kind) {
			string id = null;
			if (Mq.Wa(kind, "MessageId")) {
				if (Mq.ED(this.cbm)) {
					this.cbm = this.NewMessageId();
				}
				id = this.cbm;
			}
			if (!Mq.ED(id)) {
				int start = 0;
				if (id.Length > 0 && id[0] == '<') {
					start++;
				}
				int end = id.Length;
				if (id[end - 1] == '>') {
					end--;
				}
				id = Mq.p(id, start, end);
				target.Tm("{" + OUk.j(id) + "}");
				return true;
			}
			return false;
		}

		public String WL() {
			return this.ediDataDir;
		}

		public void ot(string value) {
			this.ediDataDir = value;
		}

		public string Wz() {
			return cbp;
		}
		public bool iR() { //CompressXmlPayloads
			return this.compressXmlPayloads;
		}
		public void oi(bool value) {
			this.compressXmlPayloads = value;
		}

		public String id() {
			return idRight;
		}

		public int iY() { //LogLevel
			return logLevel;
		}

		/// <summary>
		/// Accepts only 0, 1 or 2 and throws Mz 1223 otherwise. The new level is also sent to cdb.
		/// </summary>
		public void op(int level) {
			if (!(level >= 0 && level <= 2)) {
				throw new Mz(1223, "Only 0, 1 or 2 is valid for log level.");
			}
			logLevel = level;
			if (this.cdb != null) {
				this.cdb.vZ(level);
			}
		}

		public void oD(bool value) { //RequireEncryption
			requireEncryption = value;
		}

		public void oS(bool value) { //RequireSignature
			requireSignature = value;
		}

		/// <summary>
		/// User name, password, password type and nonce flag are stored here and handed to each OUA
		/// that Y builds.
		/// </summary>
		public void oQ(string value) {
			userPassword = value;
		}

		public string iQ() {
			return userPassword;
		}

		public void oY(int value) {
			passwordType = value;
		}

		public int ib() {
			return this.passwordType;
		}

		public void oj(string value) {
			userName = value;
		}

		public string iP() {
			return userName;
		}

		public bool io() {
			return this.useNonce;
		}

		public void oV(bool value) {
			useNonce = value;
		}
	}
}

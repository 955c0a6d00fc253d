/*
 * Implements an AS4 (ebMS 3.0) messaging component that both builds outgoing messages and reads
 * incoming ones. On the sending side, X writes the eb Messaging header (a UserMessage from
 * BuildUserMessage, plus receipt, pull-request and error signals from WriteSignalMessage) and
 * copies every security and logging setting into a fresh XHY. On the receiving side, Gu reads the
 * input through the shared reader cdq and parses UserMessage and SignalMessage elements into
 * fields. Gs then enforces the duplicate, signature and encryption rules, and GK writes the
 * payloads out. The stage counter cdp stops parsing and receipt building from running twice,
 * errors gather in ccv as ebMS error objects, and EC restores every default.
 */
using System;
using System.IO;

namespace calvoTro{
	/* A component that implements the AS4 secure ebMS 3.0 standard. */
	internal abstract class XXE : aE, XXN, XXR
	{
		/// <summary>
		/// Namespace given to every element written by WriteError, WriteSignalMessage and
		/// BuildUserMessage.
		/// </summary>
		private const string EbmsNamespace = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
		/// <summary>
		/// Canonicalization algorithm passed to XHm when TransformReceipt is on, in both LE and
		/// BuildReceipt.
		/// </summary>
		private const string ExcC14nAlgorithm = "http://www.w3.org/2001/10/xml-exc-c14n#";
		/// <summary>
		/// Prefixed in brackets to every message that x(level, message) forwards to Lz.
		/// </summary>
		private string componentName = "";
		/// <summary>
		/// When non-empty, Qa saves each sent message here as "&lt;MessageId&gt;.msg". Qr reads it
		/// back when the original is not held in memory and deletes it once the receipt verifies.
		/// </summary>
		private string asyncReceiptInfoDir = "";
		/// <summary>
		/// When set, GK writes each received payload that has no target stream to a file in this
		/// directory.
		/// </summary>
		private string payloadOutputDir = "";
		/// <summary>
		/// Value 1 makes BuildUserMessage gzip-tag and compress parts. Profiles 1 and 2 set it.
		/// </summary>
		private int compressionFormat = 0;
		/// <summary>
		/// Consulted only when compressionFormat is 1. When false, parts whose MIME type passes
		/// XHS.nJ are sent uncompressed.
		/// </summary>
		private bool compressXmlPayloads = true;
		private string encryptionAlgorithm = "AES128GCM";
		private string keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
		private string rsaHashAlgorithm = "SHA256";
		private string referenceHashAlgorithm = "SHA256";
		private string mgf1HashAlgorithm = "SHA256";
		private string oaepParams = "";
		/// <summary>
		/// When true, Gs rejects already-seen message IDs with code 1218 and GK records new ones
		/// through CheckMessageIdFile. A log directory is then required.
		/// </summary>
		private bool detectDuplicates = false;
		/// <summary>
		/// Appended after "@" to every ID made by NewMessageId and NewContentId. It can be changed
		/// through the IdRight config setting.
		/// </summary>
		private string idRight = "nsoftware";
		/// <summary>
		/// Prefix for every ebMS element written. Gu replaces it with the prefix found on the
		/// incoming Messaging element, so replies reuse the sender's prefix.
		/// </summary>
		protected internal string h = "eb3";
		/// <summary>
		/// Mode value read by Gu and GK. With 2, Gu ignores any read failure and GK builds no
		/// receipt. With 1, a read failure is fatal only when cdq.Z() is non-empty and differs from
		/// "200 OK".
		/// </summary>
		protected internal int ccf = 0;
		/// <summary>
		/// Profile number (0, 1 or 2), set only through Ex(int). Value 1 changes how RefToMessageId
		/// and ConversationId are written.
		/// </summary>
		protected internal int F = 0;
		protected internal string ccg = "";
		protected internal string t = "";
		protected internal string cch = "";
		protected internal string M = "";
		/// <summary>
		/// True when the message ID was set through Ed. BuildUserMessage then keeps ccg instead of
		/// generating one, and SetMessageId skips renaming the log files.
		/// </summary>
		protected internal bool g = false;
		protected internal string cci = "";
		protected internal string ccj = "";
		protected internal string cck = "";
		protected internal string ccl = "";
		protected internal string ccm = "";
		protected internal string ccn = "";
		protected internal string cco = "";
		protected internal string ccp = "";
		/// <summary>
		/// Sender party, filled from the From element by ParseUserMessage and required (an ID plus
		/// a Role) by BuildUserMessage.
		/// </summary>
		protected internal Xua ccq = new Xua(true);
		/// <summary>
		/// Receiver party, filled from the To element and required the same way as ccq.
		/// </summary>
		protected internal Xua ccr = new Xua(false);
		protected internal string S = "";
		protected internal string ccs = "";
		protected internal string cct = "";
		protected internal string wi = "";
		protected internal string ww = "";
		protected internal string wK = "";
		protected internal string wV = "";
		protected internal string wl = "";
		/// <summary>
		/// Message-level properties: filled from MessageProperties when parsing and written back as
		/// Property elements when building.
		/// </summary>
		protected internal aB J = new aB();
		/// <summary>
		/// Payload parts (Xut). ParseUserMessage adds one per PartInfo, GK fills their data, and
		/// BuildUserMessage turns each into PartInfo entries and MIME parts.
		/// </summary>
		protected internal aB ccu = new aB();
		/// <summary>
		/// Error objects (Xuf) collected from incoming Error signals and from AddProcessingError.
		/// They are thrown by QB and written as an error signal by X.
		/// </summary>
		protected internal aB ccv = new aB();
		/// <summary>
		/// Receipt built by BuildReceipt. GK builds a receipt only while this is null or its l() is
		/// true.
		/// </summary>
		protected internal XuN n = new XuN();
		/// <summary>
		/// Most recent receipt parsed from an incoming signal. LE replaces it on every Receipt
		/// element.
		/// </summary>
		protected internal XuN ccw = new XuN();
		private Nu encryptionCert = null;
		private string signingAlgorithm = "SHA256";
		private Nu decryptionCert = null;
		private Nu signerCert = null;
		private aB signingCerts = new aB();
		private bool userMessageReceived = false;
		private bool closeStreamAfterProcessing = true;
		private string logOptions = "all";
		/// <summary>
		/// Log helper created in the constructor. It supplies the log directory and file name (V,
		/// b) and takes log lines through w.
		/// </summary>
		protected internal XuB cdb = null;
		private int logLevel = 1;
		/// <summary>
		/// Input source handed to cdq in Gu. Qf sets it, and it stays null when no input bytes were
		/// given.
		/// </summary>
		protected internal pX cdd = null;
		private byte[] inputData = fm.n;
		/// <summary>
		/// Read and written as a single string through Sm (Dp and Qs), passed to cdq.bb, and
		/// cleared with each new UserMessage.
		/// </summary>
		protected internal aB cdf = new aB();
		/// <summary>
		/// Backs the BufferRequest config setting. Like cdh and cdi, it is only stored and read
		/// through z, and EC does not reset it.
		/// </summary>
		protected internal bool cdg = true;
		protected internal bool cdh = false;
		protected internal bool cdi = false;
		/// <summary>
		/// Temp path handed to every XHS and XHY created here and to the temp file used for
		/// compression.
		/// </summary>
		protected internal string wR = "";
		private bool requireEncryption = false;
		private bool requireSignature = false;
		private string tokenUser = "";
		private int tokenPasswordType = 0;
		private string tokenPassword = "";
		private bool useNonce = true;
		private string filenameProperty = "";
		/// <summary>
		/// Bit flags OR'd in while parsing: 1 pull request, 2 user message, 4 receipt, 8 error. For
		/// example, a message carrying a UserMessage and a Receipt gives 6. Only EC resets it, and
		/// Gs checks bit 2.
		/// </summary>
		private int messageType = 0;
		private bool attachXmlFiles = true;
		private bool allowWarnings = false;
		/// <summary>
		/// Processing stage: 1 after Gu reads a non-empty header, 2 once Gs has parsed, 3 after a
		/// receipt is built. Gs and x(string, string, string) use it so their work runs only once.
		/// </summary>
		protected internal int cdp = 0;
		/// <summary>
		/// Shared reader for incoming messages. The constructor links it to cdb, and EC clears it
		/// with x().
		/// </summary>
		protected internal XHY cdq = null;
		/// <summary>
		/// Profile 2 sets this and encryptionSecurityTokenFormat to 1. X copies both into each
		/// outgoing XHY.
		/// </summary>
		private int signingSecurityTokenFormat = 0;
		private int encryptionSecurityTokenFormat = 0;
		private bool buildInclusiveNamespaces = true;
		private bool transformReceipt = true;
		private bool normalizeIssuerSubject = true;
		private bool forceSigningCert = false;
		/// <summary>
		/// cdb must exist before cdq because cdq is given cdb through bX straight after creation. F
		/// and h repeat their field defaults.
		/// </summary>
		public XXE(string name, Object owner, Object context) : base(owner, context)
		{
			this.componentName = name;
			cdb = new XuB(this);
			cdq = new XHY(this, context);
			cdq.bX(cdb);
			Xl("1.1");
			this.Xt("EDI Integrator Component - www.nsoftware.com");
			F = 0;
			h = "eb3";
		}

		public bool a()
		{
			return normalizeIssuerSubject;
		}

		public void Q(bool value)
		{
			normalizeIssuerSubject = value;
		}

		public bool G()
		{
			return transformReceipt;
		}

		public void k(bool value)
		{
			transformReceipt = value;
		}

		public bool u()
		{
			return this.buildInclusiveNamespaces;
		}

		public void j(bool value)
		{
			this.buildInclusiveNamespaces = value;
		}

		public int H()
		{
			return signingSecurityTokenFormat;
		}

		public void I(int value)
		{
			signingSecurityTokenFormat = value;
		}

		public int O()
		{
			return encryptionSecurityTokenFormat;
		}

		public void c(int value)
		{
			encryptionSecurityTokenFormat = value;
		}

		public string b()
		{
			return logOptions;
		}

		public void r(string value)
		{
			logOptions = value;
			// Keeps cdq's log options in step, so reading and writing log alike.
			if (cdq != null) cdq.Z(value);
		}

		/// <summary>
		/// Log-file template from cdb. SetMessageId checks it for the %messageid% placeholder.
		/// </summary>
		public string c()
		{
			return cdb.M();
		}

		public void T(string value)
		{
			this.asyncReceiptInfoDir = value;
		}

		public string x()
		{
			return this.asyncReceiptInfoDir;
		}

		/// <summary>
		/// Sets the MPC. BuildUserMessage writes it as the mpc attribute, ParseUserMessage compares
		/// the incoming mpc with it, and ParsePullRequest overwrites it.
		/// </summary>
		public void x(string value)
		{
			wl = value;
		}

		public string Z()
		{
			return wl;
		}

		public int Ea()
		{
			return compressionFormat;
		}

		public void d(int value)
		{
			compressionFormat = value;
		}

		public string EG()
		{
			return this.encryptionAlgorithm;
		}

		public void a(string value)
		{
			this.encryptionAlgorithm = value;
		}

		public void N(string value)
		{
			rsaHashAlgorithm = value;
		}

		public string Eu()
		{
			return rsaHashAlgorithm;
		}

		public string EH()
		{
			return mgf1HashAlgorithm;
		}

		public void P(string value)
		{
			mgf1HashAlgorithm = value;
		}

		public void G(string value)
		{
			oaepParams = value;
		}

		public string EO()
		{
			return oaepParams;
		}

		public aB Eb()
		{
			return signingCerts;
		}

		public Nu Ec()
		{
			return encryptionCert;
		}

		public void Z(Nu value)
		{
			encryptionCert = value;
		}

		public string Ex()
		{
			return cco;
		}

		/// <summary>
		/// Stores the original SOAP message used by Qr to check a receipt, and copies its MessageId
		/// into ccp. When the message has no such path, ccp keeps its previous value.
		/// </summary>
		public void EQ(string value)
		{
			cco = value;
			VH reader = new VH(null, ((fm)this).T());
			reader.tg(true);
			reader.ta(cco);
			if (reader.tR("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId"))
			{
				reader.tP("/Envelope/Header/Messaging/UserMessage/MessageInfo/MessageId");
				this.Ek(reader.Bi());
			}
		}

		public string EZ()
		{
			return ccp;
		}

		public void Ek(string value)
		{
			ccp = value;
		}

		public int Da()
		{
			return ccf;
		}

		public void Ej(int value)
		{
			ccf = value;
		}

		public Xua DE()
		{
			return ccq;
		}

		public void EI(Xua value)
		{
			ccq = value;
		}

		public Xua DD()
		{
			return ccr;
		}

		public void Ec(Xua value)
		{
			ccr = value;
		}

		public Nu DG()
		{
			return decryptionCert;
		}

		public void Er(Nu value)
		{
			decryptionCert = value;
		}

		public string DK()
		{
			return this.wV;
		}

		public void ET(string value)
		{
			this.wV = value;
		}

		/// <summary>
		/// Only 0, 1 and 2 are accepted, and anything else throws 1219. Profile 0 sets only F and
		/// does not undo settings made by an earlier profile. Profile 1 turns on gzip compression,
		/// attaching all files, AES128GCM, duplicate detection and SHA256 for every hash. Profile 2
		/// does the same without duplicate detection, but requires encryption and signature and
		/// sets both token formats to 1.
		/// </summary>
		public void Ex(int profile)
		{
			if (profile != 0 && profile != 1 && profile != 2)
			{
				throw new VC(1219, "Invalid profile value: " + profile);
			}
			F = profile;
			if (profile == 1)
			{
				this.d(1);
				Qv(true);
				a("AES128GCM");
				detectDuplicates = true;
				Qy("SHA256");
				this.N("SHA256");
				QW("SHA256");
				P("SHA256");
			}
			if (profile == 2)
			{
				this.d(1);
				Qv(true);
				a("AES128GCM");
				yy(true);
				yk(true);
				Qy("SHA256");
				this.N("SHA256");
				QW("SHA256");
				P("SHA256");
				c(1);
				I(1);
			}
		}

		public int Du()
		{
			return F;
		}

		public aB Ds()
		{
			return ccu;
		}

		public aB DH()
		{
			return ccv;
		}

		public string DO()
		{
			return ccg;
		}

		/// <summary>
		/// Marks the ID as user supplied, so BuildUserMessage sends it unchanged and SetMessageId
		/// leaves the log files alone.
		/// </summary>
		public void Ed(string value)
		{
			ccg = value;
			this.g = true;
		}

		public string Dq()
		{
			return M;
		}

		public void Ea(string value)
		{
			M = value;
		}

		public aB Dy()
		{
			return this.J;
		}

		public XuN Db()
		{
			return ccw;
		}

		public XuN Dv()
		{
			return n;
		}

		public void EN(XuN value)
		{
			n = value;
		}

		public string DR()
		{
			return this.wi;
		}

		public void EP(string value)
		{
			this.wi = value;
		}

		public string DW()
		{
			return this.ww;
		}

		public void EG(string value)
		{
			this.ww = value;
		}

		public string Dm()
		{
			return wK;
		}

		public void EZ(string value)
		{
			wK = value;
		}

		public string Df()
		{
			return S;
		}

		public void Qm(string value)
		{
			S = value;
		}

		public string Dc()
		{
			return cct;
		}

		public void QE(string value)
		{
			cct = value;
		}

		public string Di()
		{
			return ccs;
		}

		public void QQ(string value)
		{
			ccs = value;
		}

		public string Dn()
		{
			return this.signingAlgorithm;
		}

		/// <summary>
		/// Matches case-insensitively on names and OIDs and stores a canonical upper-case name, so
		/// "Sha-256" is stored as "SHA256". Null or empty clears the algorithm, and any unknown
		/// value throws 601.
		/// </summary>
		public void Qy(string value)
		{
			if (value == null)
			{
				value = "";
			}
			value = value.ToLower();
			if (value.Equals(""))
			{
				this.signingAlgorithm = "";
			}
			else if (value.Equals("sha1") || value.Equals("sha-1") || value.Equals("1.3.14.3.2.26"))
			{
				this.signingAlgorithm = "SHA1";
			}
			else if (value.Equals("md5") || value.Equals("1.2.840.113549.2.5"))
			{
				this.signingAlgorithm = "MD5";
			}
			else if (value.Equals("sha-256") || value.Equals("sha256") || value.Equals("1.3.14.3.2.26"))
			{
				this.signingAlgorithm = "SHA256";
			}
			else if (value.Equals("sha-384") || value.Equals("sha384") || value.Equals("1.3.14.3.2.26"))
			{
				this.signingAlgorithm = "SHA384";
			}
			else if (value.Equals("sha-512") || value.Equals("sha512") || value.Equals("1.3.14.3.2.26"))
			{
				this.signingAlgorithm = "SHA512";
			}
			else if (value.Equals("sha-224") || value.Equals("sha224") || value.Equals("1.3.14.3.2.26"))
			{
				this.signingAlgorithm = "SHA224";
			}
			else
			{
				throw new VC(601, "Unsupported signature algorithm.");
			}
		}

		public void Qk(Nu value)
		{
			signerCert = value;
		}

		public Nu DL()
		{
			return signerCert;
		}

		public byte[] DJ()
		{
			return inputData;
		}

		/// <summary>
		/// Null is treated as an empty array. Only non-empty input is wrapped in La, so an empty
		/// value leaves cdd null and Gu hands cdq nothing.
		/// </summary>
		public void Qf(byte[] value)
		{
			cdd = null;
			value = value != null?value:fm.n;
			if (value.Length > 0)
			{
				cdd = new La(value);
			}
		}

		public string Dp()
		{
			return Sm.a(cdf);
		}

		public void Qs(string value)
		{
			Sm.y(cdf, value);
		}

		public int Dt()
		{
			return messageType;
		}

		public bool Dx()
		{
			return attachXmlFiles;
		}

		public void Qv(bool value)
		{
			attachXmlFiles = value;
		}

		public bool DZ()
		{
			return allowWarnings;
		}

		public void Qj(bool value)
		{
			allowWarnings = value;
		}

		public bool Ga()
		{
			return forceSigningCert;
		}

		public void QI(bool value)
		{
			forceSigningCert = value;
		}

		public string GE()
		{
			return referenceHashAlgorithm;
		}

		public void QW(string value)
		{
			referenceHashAlgorithm = value;
		}

		public string GD()
		{
			return keyEncryptionAlgorithm;
		}

		public void Qc(string value)
		{
			keyEncryptionAlgorithm = value;
		}

		/// <summary>
		/// Reset entry point. It runs the full EC reset.
		/// </summary>
		public override void LX()
		{
			this.EC();
		}

		/// <summary>
		/// Builds the receipt only once per message: after cdp reaches 3, later calls log at debug
		/// level and return.
		/// </summary>
		public void x(string refToMessageId, string originalMessage, string securityPath)
		{
			if (cdp >= 3)
			{
				x(2, "The receipt is already created and will not be re-created.");
			}
			else
			{
				x(1, "Creating receipt.");
				BuildReceipt(refToMessageId, originalMessage, securityPath);
				cdp = 3;
				x(1, "Finished creating receipt.");
			}
		}

		/// <summary>
		/// Verifies a received receipt against the original message. An empty receipt body returns
		/// at once. Missing RefToMessageId, a missing original, an ID mismatch or any digest or
		/// content mismatch each add error 1214 (EBMS:0302) and throw. The stored original file is
		/// deleted only after every check passes, so a failed check leaves it for a later attempt.
		/// </summary>
		protected internal void Qr(XuN receipt)
		{
			if (Vm.sU(receipt.b()))
			{
				return;
			}
			if (Vm.sU(receipt.c()))
			{
				AddProcessingError(1214);
				throw new VC(1214, "RefToMessageId of the receipt is empty.");
			}
			if (Vm.sU(ccp) || Vm.sU(cco))
			{
				// Falls back to the file stored by Qa when ccp or cco is empty in memory and a
				// receipt directory is set.
				if (!Vm.sU(this.asyncReceiptInfoDir))
				{
					String refMsgId = receipt.c();
					// The ID is used as a file name only if PayloadFileName leaves it unchanged.
					// For example, "../x" becomes "x" and is refused, so the "OriginalSOAPMessage
					// is empty" error follows.
					if (!Vm.sU(refMsgId) && PayloadFileName(refMsgId).Equals(refMsgId))
					{
						cco = LoadOriginalMessage(refMsgId);
						if (Vm.sU(cco))
						{
							x(0, "Original message was not found in the AsyncReceiptInfoDir: " + this.x());
							AddProcessingError(1214);
							throw new VC(1214, "Original message was not found in the AsyncReceiptInfoDir.");
						}
						VH vh = new VH(null, new Object());
						vh.tg(true);
						vh.ta(cco);

						String msgId = "/Envelope/Header/Messaging/UserMessage";
						if (vh.tR(msgId))
						{
							Vp vp = vh.tj(msgId);
							ccp = XHm.a(vp, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
						}
					}
				}
				if (Vm.sU(ccp) || Vm.sU(cco))
				{
					AddProcessingError(1214);
					throw new VC(1214, "OriginalSOAPMessage is empty.");
				}
			}
			if (!ccp.Equals(receipt.c()))
			{
				AddProcessingError(1214);
				throw new VC(1214, "The message Id in the receipt does not match the original message Id.");
			}
			VH vhOrigin = new VH(this, ((fm)this).L);
			vhOrigin.tg(true);
			vhOrigin.ta(receipt.b());

			VH vhOriginalMessage = new VH(this, ((fm)this).L);
			vhOriginalMessage.tg(true);
			vhOriginalMessage.ta(cco);
			// Signed case: every Reference in the original SignedInfo needs a
			// MessagePartNRInformation with the same URI and an equal DigestValue. An unsigned
			// original with a signed receipt fails.
			if (vhOrigin.tR("/Receipt/NonRepudiationInformation"))
			{
				Vp vpNonRepInfoOrigin = vhOrigin.tj("/Receipt/NonRepudiationInformation");

				Vp vpSignedInfoOriginal = vhOriginalMessage.tj("/Envelope/Header/Security/Signature/SignedInfo");
				if (vpSignedInfoOriginal == null)
				{
					AddProcessingError(1214);
					throw new VC(1214, "The original message was not signed, but the receipt is signed.");
				}
				// Children other than Reference are skipped. A Reference with no URI match throws,
				// as does a digest mismatch on a matching URI.
				for (int refIndex = 0; refIndex < vpSignedInfoOriginal.d(); refIndex++)
				{
					Vp vpRefInfoOriginal = vpSignedInfoOriginal.a(refIndex);
					if (vpRefInfoOriginal.x("Reference"))
					{
						String referenceUri = a(vpRefInfoOriginal, "URI", true);
						bool matched = false;
						for (int partIndex = 0; partIndex < vpNonRepInfoOrigin.d(); partIndex++)
						{
							Vp vpRef = vpNonRepInfoOrigin.a(partIndex);
							if (vpRef.x("MessagePartNRInformation"))
							{
								Vp vpRefInfo = this.O(vpRef, "Reference", true);
								String urlOrigin = a(vpRefInfo, "URI", true);
								if (referenceUri.Equals(urlOrigin))
								{
									matched = true;
									if (!r(vpRefInfoOriginal, "DigestValue", true).Equals(r(vpRefInfo, "DigestValue", true)))
									{
										AddProcessingError(1214);
										throw new VC(1214, "Receipt digest does not match (part " + referenceUri + ").");
									}
								}
							}
						}
						if (!matched)
						{
							AddProcessingError(1214);
							throw new VC(1214, "Receipt digest does not match (part " + referenceUri + ").");
						}
					}
				}
			}
			else
			{
				// Unsigned case: the receipt's UserMessage must equal the original's UserMessage.
				Vp vpMessage = this.O(vhOriginalMessage.tj("/Envelope/Header/Messaging"), "UserMessage", true);

				String s1 = XHm.e(receipt.b(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
				String s2 = vhOriginalMessage.l(vpMessage.ati, vpMessage.t);

				// Up to three comparisons are tried in order. First, the canonical receipt is
				// compared with the original's raw text, with and without CRLF-to-LF. Next, both
				// are canonicalized with XHm.e. Last, both are canonicalized with XHm.N. Only when
				// all three fail does it throw.
				if (!(s1.Equals(s2) || s1.Equals(s2.Replace("\r\n", "\n"))))
				{
					String s3 = XHm.e(cco, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
					if (!s1.Equals(s3))
					{
						s1 = XHm.N(receipt.b(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
						s3 = XHm.N(cco, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
						if (!s1.Equals(s3))
						{
							AddProcessingError(1214);
							throw new VC(1214, "The UserMessage in the receipt does not match the original message.");
						}
					}
				}
			}
			DeleteOriginalMessage(ccp);
		}

		/// <summary>
		/// Config handler. For each known name, when config.I() is true the current value is
		/// returned as text, otherwise the value is set and "" is returned. PullMessageId and
		/// MessageType can only be read, so setting them does nothing. Unknown names go to the base
		/// class.
		/// </summary>
		protected internal override string z(VY config)
		{
			if (config.O("BufferRequest"))
			{
				if (config.I()) return "" + cdg;
				cdg = config.G();
			}
			else if (config.O("UseStatusCodeOnly"))
			{
				if (config.I()) return "" + cdh;
				cdh = config.G();
			}
			else if (config.O("WarnOnReceiptFailure"))
			{
				if (config.I()) return "" + cdi;
				cdi = config.G();
			}
			else if (config.O("TempPath"))
			{
				if (config.I()) return "" + wR;
				wR = config.w();
			}
			else if (config.O("LogOptions"))
			{
				if (config.I()) return b();
				// Log options are stored lower-cased and also pushed to cdq through r.
				r(config.w().ToLower());
			}
			else if (config.O("PullMessageId"))
			{
				if (config.I()) return Gc();
			}
			else if (config.O("CompressXmlPayloads"))
			{
				if (config.I()) return "" + Gi();
				yE(config.G());
			}
			else if (config.O("DetectDuplicates"))
			{
				if (config.I()) return "" + detectDuplicates;
				detectDuplicates = config.G();
			}
			else if (config.O("CloseStreamAfterProcessing"))
			{
				if (config.I()) return "" + closeStreamAfterProcessing;
				closeStreamAfterProcessing = config.G();
			}
			else if (config.O("IdRight"))
			{
				if (config.I()) return "" + idRight;
				idRight = config.w();
			}
			else if (config.O("LogLevel"))
			{
				if (config.I()) return "" + logLevel;
				// yQ range-checks the level and throws 1223 outside 0 to 2.
				yQ(config.r());
			}
			else if (config.O("RequireEncryption"))
			{
				if (config.I()) return "" + requireEncryption;
				yy(config.G());
			}
			else if (config.O("RequireSignature"))
			{
				if (config.I()) return "" + requireSignature;
				yk(config.G());
			}
			else if (config.O("UseNonce"))
			{
				if (config.I()) return "" + useNonce;
				yj(config.G());
			}
			else if (config.O("FilenameProperty"))
			{
				if (config.I()) return "" + filenameProperty;
				filenameProperty = config.T();
			}
			else if (config.O("MessageType"))
			{
				if (config.I()) return "" + messageType;
			}
			else if (config.O("AttachXMLFiles"))
			{
				if (config.I()) return "" + Dx();
				Qv(config.G());
			}
			else if (config.O("AllowWarnings"))
			{
				if (config.I()) return "" + DZ();
				Qj(config.G());
			}
			else if (config.O("FromIdCount"))
			{
				if (config.I()) return "" + DE().x();
				// Setting FromIdCount changes how many sender party IDs exist. FromId and
				// FromIdType then address them by config.c() as the index.
				DE().e(config.r());
			}
			else if (config.O("FromId"))
			{
				int index = config.c();
				if (config.I()) return "" + DE().S(index);
				DE().c(index, config.w());
			}
			else if (config.O("FromIdType"))
			{
				int index = config.c();
				if (config.I()) return "" + DE().k(index);
				DE().M(index, config.w());
			}
			else if (config.O("ToIdCount"))
			{
				if (config.I()) return "" + DD().x();
				DD().e(config.r());
			}
			else if (config.O("ToId"))
			{
				int index = config.c();
				if (config.I()) return "" + DD().S(index);
				DD().c(index, config.w());
			}
			else if (config.O("ToIdType"))
			{
				int index = config.c();
				if (config.I()) return "" + DD().k(index);
				DD().M(index, config.w());
			}
			else if (config.O("agreementRefPMode"))
			{
				if (config.I()) return "" + Dc();
				QE(config.w());
			}
			else if (config.O("agreementRefType"))
			{
				if (config.I()) return "" + Di();
				QQ(config.w());
			}
			else if (config.O("RSAHashAlgorithm"))
			{
				if (config.I()) return "" + this.Eu();
				this.N(config.w());
			}
			else if (config.O("MGF1HashAlgorithm"))
			{
				if (config.I()) return "" + this.EH();
				P(config.w());
			}
			else if (config.O("OAEPParams"))
			{
				if (config.I()) return "" + this.EO();
				G(config.w());
			}
			else if (config.O("SigningSecurityTokenFormat"))
			{
				if (config.I()) return "" + H();
				I(config.r());
			}
			else if (config.O("EncryptionSecurityTokenFormat"))
			{
				if (config.I()) return "" + this.O();
				c(config.r());
			}
			else if (config.O("BuildInclusiveNamespaces"))
			{
				if (config.I()) return "" + this.u();
				j(config.G());
			}
			else if (config.O("TransformReceipt"))
			{
				if (config.I()) return "" + G();
				k(config.G());
			}
			else if (config.O("EBPrefix"))
			{
				if (config.I()) return "" + GR();
				QG(config.w());
			}
			else if (config.O("normalizeIssuerSubject"))
			{
				if (config.I()) return "" + a();
				this.Q(config.G());
			}
			else if (config.O("EDIDataPartId"))
			{
				// Addresses payload part config.c() in ccu. When no part comes back, nothing is
				// read or set and "" is returned.
				int index = config.c();
				Xut part = (Xut)ccu.M(index);
				if (part != null)
				{
					if (config.I())
					{
						return part.a();
					}
					else
					{
						part.d(config.T());
					}
				}
			}
			else if (config.O("ForceSigningCert"))
			{
				if (config.I()) return "" + Ga();
				QI(config.G());
			}
			else if (config.O("ReferenceHashAlgorithm"))
			{
				if (config.I()) return "" + GE();
				QW(config.w());
			}
			else if (config.O("KeyEncryptionAlgorithm"))
			{
				if (config.I()) return "" + GD();
				Qc(config.w());
			}
			else
			{
				return base.z(config);
			}
			return "";
		}

		/// <summary>
		/// Keeps only the text after the last '/', '\' or ':', so "in/a\b.xml" gives "b.xml" and
		/// "cid:x" gives "x". Null, ".", ".." or a trimmed equivalent gives "".
		/// </summary>
		private static String PayloadFileName(String name)
		{
			if (name == null)
			{
				return "";
			}
			int sep = name.LastIndexOfAny(new char[] { '/', '\\', ':' });
			if (sep >= 0)
			{
				name = name.Substring(sep + 1);
			}
			if (name.Trim().Equals(".") || name.Trim().Equals(".."))
			{
				return "";
			}
			return name;
		}

		/// <summary>
		/// Logs and throws 1220. When the caller records that code, AddProcessingError turns it
		/// into EBMS:0303 DecompressionFailure.
		/// </summary>
		private void ThrowBadGzip()
		{
			String errMsg = "Bad GZIP format.";
			x(0, errMsg);
			throw new VC(1220, errMsg);
		}

		/// <summary>
		/// Delivers the parsed payloads, records message IDs for duplicate detection, sends the
		/// receipt and logs the remaining errors. Parts are handled only when a UserMessage was
		/// received.
		/// </summary>
		protected internal virtual void GK()
		{
			for (int partIndex = 0; userMessageReceived && partIndex < ccu.Q(); partIndex++)
			{
				Xut vp = (Xut)ccu.M(partIndex);

				bool compressionSet = vp.sx();

				bool openedchannel = false;

				// Target stream selection: a stream already on the part is used as is; otherwise,
				// with an output directory, a file named from the part's T() (via PayloadFileName,
				// with "edi.data" as fallback) is opened; otherwise an in-memory Lf is used and
				// its result is later stored on the part with T.
				pX ts = vp.k();
				try
				{
					if (ts == null && !Vm.sU(Gf()))
					{
						String filename = "";
						gC file;
						file = new gC(payloadOutputDir);
						file.ta();
						filename = XXi.k(payloadOutputDir, PayloadFileName(vp.T()), "edi.data");
						vp.V(filename);
						ts = new Li(filename);

						openedchannel = true;
					}

					bool isBase64 = false;

					if (ts == null)
					{
						ts = new Lf();

						openedchannel = true;
						isBase64 = true;
					}

					String uri = vp.a();
					// An empty href or one starting with "#" means the data is the SOAP body, and
					// "cid:" means a MIME part found by the text after the first four characters.
					// Any other href throws 1204.
					if (Vm.sU(uri) || uri.StartsWith("#"))
					{
						fg data = new fg();
						cdq.bN(data);
						ts.LX(data.P());
					}
					else if (uri.StartsWith("cid:"))
					{
						XHS p = cdq.bY(Vm.XY(uri, 4));
						fg fgMime = new fg();
						p.O(fgMime);
						pX tsPart = p.e();
						// When the part's x() value matches the MIME part's type, only
						// "application/gzip" is accepted: H() must be non-empty (1245), and the
						// data is then read through EX. Any other matching type throws 1220.
						if (Vm.XR(vp.x(), fgMime.e()))
						{
							if (Vm.XR(vp.x(), "application/gzip"))
							{
								if (Vm.sU(vp.H()))
								{
									throw new VC(1245, "MIME type of the payload is required.");
								}
								try
								{
									EX base64decoder = new EX(tsPart);
									base64decoder.F();
									tsPart = base64decoder;
								}
								catch (Exception)
								{
									ThrowBadGzip();
								}
							}
							else
							{
								throw new VC(1220, "Unsupported compression type: " + vp.x());
							}
						}

						byte[] bin = new byte[4096];
						while (true)
						{
							int olen = 0;
							try
							{
								olen = tsPart.Lv(bin);
							}
							catch (VC e)
							{
								// Read codes 101 and 102 from the wrapped stream become the
								// bad-gzip error. Other codes are rethrown unchanged.
								if (e.S() == 102 || e.S() == 101)
								{
									ThrowBadGzip();
								}
								else
								{
									throw e;
								}
							}
							if (olen <= 0)
							{
								break;
							}
							ts.C(bin, 0, olen);
						}
					}
					else
					{
						throw new VC(1204, "Invalid part href: " + uri);
					}
					if (isBase64)
					{
						vp.T(((Lf)ts).e());
					}
					// Restores the sx() flag captured before the part was processed.
					vp.JG(compressionSet);
				}
				catch (IOException e)
				{
					x(0, "Error writing to stream: " + VC.Q(e));
					throw new VC(774, "Error writing to stream: " + VC.Q(e));
				}
				finally
				{
					// Only streams opened here are closed, and a failure to close is just logged.
					// Streams supplied with a part are left open for the caller.
					if (openedchannel && ts != null)
					{
						try
						{
							ts.ED();
						}
						catch (IOException e)
						{
							x(0, "Error closing stream: " + VC.Q(e));
						}
					}
				}
			}
			// Records each ID after successful processing. A failure to record is only logged, so
			// delivery still completes.
			if (detectDuplicates)
			{
				if (!Vm.sU(ccg))
				{
					if (CheckMessageIdFile(true, "messageId", cdq.Z()) != 0)
					{
						x(0, "Creation of message id file failed for: " + ccg);
					}
				}
				if (!Vm.sU(cci))
				{
					if (CheckMessageIdFile(true, "pullMessageId", cdq.Z()) != 0)
					{
						x(0, "Creation of message id file failed for: " + cci);
					}
				}
				if (!Vm.sU(cck))
				{
					if (CheckMessageIdFile(true, "receiptMessageId", cdq.Z()) != 0)
					{
						x(0, "Creation of message id file failed for: " + cck);
					}
				}

			}
			// Builds the receipt for ccg, passing cdq.Z() as the original message and cdq's bT
			// output as the security path. This is skipped when the mode is 2 or an existing
			// receipt's l() is false.
			if (userMessageReceived && ccf != 2 && (n == null || n.l()))
			{
				String httpStatusCode = cdq.Z();
				fg data = new fg();
				cdq.bT(data);
				x(ccg, httpStatusCode, data.e());
			}
			for (int errorIndex = 0; errorIndex < ccv.Q(); errorIndex++)
			{
				x(0, ccv.M(errorIndex).ToString());
			}
		}

		/// <summary>
		/// Clears per-message signal state and errors before a new header is parsed. UserMessage
		/// fields are cleared separately by ClearUserMessage when a UserMessage is found, and
		/// messageType is left as is.
		/// </summary>
		protected internal virtual void RL()
		{
			cck = "";
			ccl = "";
			ccm = "";
			ccn = "";
			ccv.Clear();
			n.P();
			ccw.P();
			userMessageReceived = false;
		}

		/// <summary>
		/// Every error in ccv is fired as event 1213 and logged. Only those whose RefToMessageId
		/// equals unMatchedMessageId are joined with CRLF into the exception, or all of them when
		/// that ID is empty or there is only one error. With allowWarnings, severity-0 errors are
		/// left out. For example, errors for A and B with QB("A") throw only A's text.
		/// </summary>
		protected internal void QB(String unMatchedMessageId)
		{
			if (ccv != null && ccv.Q() > 0)
			{
				String errors = "";
				for (int errorIndex = 0; errorIndex < ccv.Q(); errorIndex++)
				{
					Xuf errOb = (Xuf)ccv.M(errorIndex);

					String err = errOb.ToString();
					FireError(1213, err);
					x(0, "Receive error: " + err);
					if (Vm.sU(unMatchedMessageId) || unMatchedMessageId.Equals(errOb.c()) || ccv.Q() == 1)
					{
						if (allowWarnings && errOb.G() == 0)
						{
							continue;
						}
						if (!Vm.sU(errors))
						{
							errors += "\r\n";
						}
						errors += err;
					}
				}
				if (!Vm.sU(errors))
				{
					throw new VC(1213, errors);
				}
			}
		}

		/// <summary>
		/// Full reset to the field defaults, run after the base reset. Certificates, signingCerts,
		/// logOptions, signingAlgorithm, cdf and cdg to cdi keep their values.
		/// </summary>
		protected internal override void EC()
		{
			base.EC();
			cdp = 0;
			cdd = null;
			inputData = fm.n;
			ccg = "";
			t = "";
			this.g = false;
			cch = "";
			M = "";
			ccq.c();
			ccr.c();
			S = "";
			ccs = "";
			cct = "";
			this.wi = "";
			this.ww = "";
			wK = "";
			this.wV = "";
			this.J.Clear();
			ccu.Clear();
			cci = "";
			ccj = "";
			cck = "";
			ccl = "";
			ccm = "";
			ccn = "";
			this.wR = "";
			F = 0;
			ccv.Clear();
			n.P();
			ccw.P();
			cdq.x();
			ccf = 0;
			compressionFormat = 0;
			this.encryptionAlgorithm = "AES128GCM";
			keyEncryptionAlgorithm = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
			rsaHashAlgorithm = "SHA256";
			referenceHashAlgorithm = "SHA256";
			mgf1HashAlgorithm = "SHA256";
			cco = "";
			ccp = "";
			wl = "";
			this.asyncReceiptInfoDir = "";
			payloadOutputDir = "";
			compressXmlPayloads = true;
			detectDuplicates = false;
			closeStreamAfterProcessing = true;
			logLevel = 1;
			requireEncryption = false;
			requireSignature = false;
			this.tokenUser = "";
			tokenPasswordType = 0;
			tokenPassword = "";
			useNonce = true;
			filenameProperty = "";
			messageType = 0;
			attachXmlFiles = true;
			allowWarnings = false;
			h = "eb3";
			signingSecurityTokenFormat = 0;
			encryptionSecurityTokenFormat = 0;
			this.buildInclusiveNamespaces = true;
			transformReceipt = true;
			normalizeIssuerSubject = true;
			forceSigningCert = false;
		}

		/// <summary>
		/// Builds the outgoing Messaging header and the XHY that carries it. The header gets a
		/// fresh wsu:Id and a SOAP 1.2 mustUnderstand attribute. Signals are written in the order
		/// UserMessage, receipt, pull request, errors, and each signal gets a new ID and timestamp
		/// stored in cck/ccl, cci/ccj or ccm/ccn. Any failure while building the UserMessage is
		/// rethrown as 1206.
		/// </summary>
		protected internal XHY X(String refToMessageId, String receiptRefToMessageId, String receiptContent, String pullRequestContent, bool includeUserMessage)
		{
			VV writer = new VV(this, ((fm)this).L);
			writer.c("");
			writer.Y("");
			writer.Y(h + ":Messaging", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
			String headerId = XHm.w();
			writer.Y("wsu:Id", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", headerId);
			String soapPrefix = "soapenv";
			int soapVersion = 2;
			String soapNamespace = "http://www.w3.org/2003/05/soap-envelope";
			writer.Y(soapPrefix + ":mustUnderstand", soapNamespace, "true");
			XHY message = new XHY(this, ((fm)this).L);
			message.bD(h);
			message.bV("ebms");
			message.bX(cdb);
			message.Z(b());
			message.bS(GL());
			message.bk(this.wR);
			message.bL(soapPrefix);
			message.bH(soapVersion);
			message.bF(Ec());
			message.bq(Dn());
			message.j(DG());
			message.T(DL());
			message.H(EG());
			message.S(GD());
			message.F(this.Eu());
			message.bE(GE());
			message.P(this.EH());
			message.c(this.EO());
			message.N(this.O());
			message.M(H());
			message.Y(this.u());
			message.b(a());
			message.O(Ga());
			// Signing certificates are passed on only when some were added.
			if (signingCerts != null && signingCerts.Q() > 0)
			{
				message.k(signingCerts);
			}
			message.bZ(!Vm.sU(Gt()));
			message.bA(Gt());
			message.bu(GJ());
			message.iX(Gp());
			message.ib(Gx());
			if (includeUserMessage)
			{
				try
				{
					BuildUserMessage(writer, message, refToMessageId);
				}
				catch (Exception e)
				{
					String err = "Could not build user message: " + VC.Q(e);
					x(0, err);
					throw new VC(1206, err);
				}
			}
			if (!Vm.sU(receiptContent))
			{
				cck = NewMessageId();
				ccl = NewTimestamp();
				WriteSignalMessage(writer, receiptContent, cck, ccl, receiptRefToMessageId, false);
			}
			if (!Vm.sU(pullRequestContent))
			{
				cci = NewMessageId();
				ccj = NewTimestamp();
				WriteSignalMessage(writer, pullRequestContent, cci, ccj, "", false);
			}
			// Gv prunes ccv to the errors whose M() is true. Any that remain become one error
			// signal, which refers to that error's RefToMessageId when there is exactly one error.
			Gv();
			if (ccv.Q() > 0)
			{
				ccm = NewMessageId();
				ccn = NewTimestamp();
				String id = "";
				if (ccv.Q() == 1)
				{
					id = ((Xuf)ccv.M(0)).c();
				}
				WriteSignalMessage(writer, "", ccm, ccn, id, true);
			}
			writer.I();
			String sm = Vm.UP(writer.j());
			message.bR(sm);
			message.bW(headerId);
			return message;
		}

		/// <summary>
		/// Prepares cdq with the current settings and input, then reads the message. After a
		/// non-empty header has been parsed into fields, it sets cdp to 1.
		/// </summary>
		protected internal void Gu()
		{
			cdq.x();
			cdq.bk(this.wR);
			cdq.bV("ebms");
			cdq.Z(b());
			cdq.bS(GL());
			cdq.bb(Dp());
			cdq.u(cdd);
			x(2, "Csoapsa: Starting to read message.");
			bool headerFound;
			fg data = new fg();
			try
			{
				cdq.EG();
			}
			catch (Exception e)
			{
				// Whether a read failure is fatal depends on ccf. With 0 it always is. With 2 it
				// never is. With 1 it is only when cdq.Z() is non-empty and differs from "200 OK".
				// A fatal failure adds error 1201 (EBMS:0009).
				headerFound = true;
				if (ccf == 2)
				{
					headerFound = false;
				}
				else if (ccf == 1)
				{
					headerFound = cdq.Z().Length > 0 && !Vm.XR(cdq.Z(), "200 OK");
				}
				if (headerFound)
				{
					x(0, "Invalid eb message (Unexpected data). " + VC.Q(e));
					AddProcessingError(1201);
					throw new VC(1201, "Invalid eb message (Unexpected data). " + VC.Q(e));
				}
			}
			cdq.bM(data);
			if (data.a() > 0)
			{
				RL();
				VH vhEbMessage = new VH(this, ((fm)this).L);
				vhEbMessage.tg(true);
				// The header fragment is wrapped in a Header root so it can be read with absolute
				// paths from one root element.
				vhEbMessage.ta("<Header>" + data.e() + "</Header>");

				if (!vhEbMessage.tR("/Header/Messaging"))
				{
					throw new VC(1201, "There is no ebXML Messaging element.");
				}

				vhEbMessage.tP("/Header/Messaging");

				h = vhEbMessage.BD();
				aB options = vhEbMessage.H();
				// SignalMessage elements are numbered from 1 in document order, so LE can address
				// each one by position in an XPath.
				int signalCount = 0;
				for (int optionIndex = 0; optionIndex < options.Q(); optionIndex++)
				{
					Vp vpOption = (Vp)options.M(optionIndex);
					if (vpOption.x("UserMessage"))
					{
						ParseUserMessage(vhEbMessage, vpOption);
					}
					else if (vpOption.x("SignalMessage"))
					{
						signalCount++;
						ParseSignalMessage(vhEbMessage, vpOption, signalCount);
					}
				}
				cdp = 1;
			}
		}

		/// <summary>
		/// Parses the message once: a second call after cdp reaches 2 only logs. The order is
		/// duplicate checks, then cdq.Ec(), then the signature and encryption policy checks (only
		/// when a UserMessage was seen), then payload delivery in GK. Each failure adds a matching
		/// ebMS processing error before it propagates.
		/// </summary>
		protected internal void Gs()
		{
			if (cdp >= 2)
			{
				x(2, "The request is already parsed and will not be re-parsed.");
			}
			else
			{
				if (detectDuplicates)
				{
					// Duplicate detection keeps its ID files in the log directory, so an empty log
					// directory fails with 1218.
					if (Vm.sU(GW()))
					{
						String errmsg = "LogDirectory must be set if DetectDuplicates is enabled.";
						x(0, errmsg);
						AddProcessingError(1218);
						throw new VC(1218, errmsg);
					}
					if (!Vm.sU(ccg))
					{
						bool dup = (CheckMessageIdFile(false, "messageId", cdq.Z()) == 1);
						if (dup)
						{
							String errmsg = "Duplicate message detected with Id: " + ccg;
							x(0, errmsg);
							AddProcessingError(1218);
							throw new VC(1218, errmsg);
						}
					}
					if (!Vm.sU(cci))
					{
						bool dup = (CheckMessageIdFile(false, "pullMessageId", cdq.Z()) == 1);
						if (dup)
						{
							String errmsg = "Duplicate message detected with Id: " + cci;
							x(0, errmsg);
							AddProcessingError(1218);
							throw new VC(1218, errmsg);
						}
					}

					if (!Vm.sU(cck))
					{
						bool dup = (CheckMessageIdFile(false, "receiptMessageId", cdq.Z()) == 1);
						if (dup)
						{
							String errmsg = "Duplicate message detected with Id: " + cck;
							x(0, errmsg);
							AddProcessingError(1218);
							throw new VC(1218, errmsg);
						}
					}
				}
				x(1, "Parsing eb message.");
				cdq.bk(this.wR);
				cdq.j(DG());
				cdq.T(DL());
				try
				{
					cdq.Ec();
				}
				catch (VC e)
				{
					AddProcessingError(e.S());
					throw e;
				}
				if ((Dt() & 2) == 2)
				{
					if (requireSignature && !cdq.DK())
					{
						String errmsg = "RequireSignature is set to 'True', but the message is not signed.";
						x(0, errmsg);
						AddProcessingError(1239);
						throw new VC(1239, errmsg);
					}
					if (requireEncryption && !cdq.Du())
					{
						String errmsg = "RequireEncryption is set to 'True', but the message is not encrypted.";
						x(0, errmsg);
						AddProcessingError(1240);
						throw new VC(1240, errmsg);
					}
				}
				// Set before GK runs, so a failing GK is not repeated by calling Gs again.
				cdp = 2;
				try
				{
					GK();
				}
				catch (VC e)
				{
					AddProcessingError(e.S());
					throw e;
				}
				x(1, "Finished parsing eb message.");
			}
		}

		/// <summary>
		/// When cdb.S() is false, calls N and Q(true) on cdb and resends the log options and level
		/// to cdq.
		/// </summary>
		protected internal void GH()
		{
			cdb.I();
			if (!cdb.S())
			{
				cdb.N();
				cdb.Q(true);
				cdq.Z(b());
				cdq.bS(GL());
			}
			else
			{
				cdb.I();
			}
		}

		/// <summary>
		/// Fills the fields from an incoming UserMessage after clearing the previous one. It sets
		/// bit 2 of messageType and marks a user message as received for GK. Required child
		/// elements or attributes that are missing throw 1201 through r, O and a.
		/// </summary>
		private void ParseUserMessage(VH reader, Vp userMessage)
		{
			if (userMessage == null)
			{
				return;
			}
			ClearUserMessage();
			userMessageReceived = true;
			x(2, "Found UserMessage element.");
			messageType |= 2;
			if (!Vm.sU(wl))
			{
				String mpc = a(userMessage, "mpc", true);
				// An MPC mismatch is only logged, and the received MPC then replaces wl through
				// x(mpc).
				if (!Vm.XR(wl, mpc))
				{
					String err = "The MPC in the response does not match the MPC in the request: expected: " + wl + ", but was: " + mpc;
					x(0, err);
					x(mpc);
				}
			}
			for (int childIndex = 0; childIndex < userMessage.d(); childIndex++)
			{
				Vp vpUserMessage = userMessage.a(childIndex);
				if (vpUserMessage.x("MessageInfo"))
				{
					x(2, "Found MessageInfo element.");
					String messageId = r(vpUserMessage, "MessageId", true);
					// g is cleared before SetMessageId so an incoming ID can rename ID-based log
					// files.
					this.g = false;
					SetMessageId(messageId);
					t = messageId;
					cch = r(vpUserMessage, "Timestamp", true);
					M = r(vpUserMessage, "RefToMessageId", false);
					x(2, "\tMessageId: " + ccg + ", Timestamp: " + cch);
					if (!Vm.sU(M))
					{
						x(2, "\tRefToMessageId: " + M);
					}
				}
				else if (vpUserMessage.x("PartyInfo"))
				{
					x(2, "Found PartyInfo element.");
					Vp vpFrom = this.O(vpUserMessage, "From", true);
					x(2, "Found From element in PartyInfo.");
					ccq.M(r(vpFrom, "Role", true));
					for (int kp = 0; kp < vpFrom.d(); kp++)
					{
						Vp vpPartyId = vpFrom.a(kp);
						if (vpPartyId.x("PartyId"))
						{
							ccq.d(vpPartyId.N(), a(vpPartyId, "type", false));
						}
					}
					x(2, "\tPartyId: " + ccq.w() + ", Role: " + ccq.l() + ", @type: " + ccq.V());
					Vp vpTo = this.O(vpUserMessage, "To", true);
					x(2, "Found To element in PartyInfo.");
					ccr.M(r(vpTo, "Role", true));
					for (int kp = 0; kp < vpTo.d(); kp++)
					{
						Vp vpPartyId = vpTo.a(kp);
						if (vpPartyId.x("PartyId"))
						{
							ccr.d(vpPartyId.N(), a(vpPartyId, "type", false));
						}
					}
					x(2, "\tPartyId: " + ccr.w() + ", Role: " + ccr.l() + ", @type: " + ccr.V());
				}
				else if (vpUserMessage.x("CollaborationInfo"))
				{
					x(2, "Found CollaborationInfo element.");
					Vp vpAgreementRef = this.O(vpUserMessage, "AgreementRef", false);
					if (vpAgreementRef != null)
					{
						x(2, "Found AgreementRef element.");
						S = vpAgreementRef.N();
						ccs = a(vpAgreementRef, "type", false);
						cct = a(vpAgreementRef, "pmode", false);
						x(2, "\tAgreementRef: " + S + ", @type: " + ccs + ", @pmode: " + cct);
					}
					Vp vpService = this.O(vpUserMessage, "Service", true);
					x(2, "Found Service element.");
					this.wi = vpService.N();
					this.ww = a(vpService, "type", false);
					x(2, "\tService: " + this.wi + ", @type: " + this.ww);
					wK = r(vpUserMessage, "Action", true);
					x(2, "Found Action element.");
					x(2, "\tAction: " + wK);
					this.wV = r(vpUserMessage, "ConversationId", true);
					x(2, "Found ConversationId element.");
					x(2, "\tConversationId: " + this.wV);
				}
				else if (vpUserMessage.x("MessageProperties"))
				{
					x(2, "Found MessageProperties element.");
					for (int kp = 0; kp < vpUserMessage.d(); kp++)
					{
						Vp vpMessageProperty = vpUserMessage.a(kp);
						if (vpMessageProperty.x("Property"))
						{
							x(2, "Found Property element.");
							Xup property = new Xup(a(vpMessageProperty, "name", true), vpMessageProperty.N(), a(vpMessageProperty, "type", false));
							this.J.Add(property);
							x(2, "\tName: " + property.l() + ", Value: " + property.I() + ", @type: " + property.e());
						}
					}
				}
				else if (vpUserMessage.x("PayloadInfo"))
				{
					x(2, "Found PayloadInfo element.");
					for (int kp = 0; kp < vpUserMessage.d(); kp++)
					{
						Vp vpPartInfo = vpUserMessage.a(kp);
						if (vpPartInfo.x("PartInfo"))
						{
							x(2, "Found PartInfo element.");
							Xut part = new Xut();

							String href = a(vpPartInfo, "href", false);
							part.d(href);

							ccu.Add(part);
							bool mimeType = false;
							bool fileProp = false;
							Vp vpPProperties = this.O(vpPartInfo, "PartProperties", false);
							if (vpPProperties != null)
							{
								x(2, "Found PartProperties element.");
								for (int kp2 = 0; kp2 < vpPProperties.d(); kp2++)
								{
									Vp vpProperty = vpPProperties.a(kp2);
									if (vpProperty.x("Property"))
									{
										x(2, "Found Property element.");
										String name = a(vpProperty, "name", true);
										String value = vpProperty.N();
										x(2, "\tName: " + name + ", Value: " + value);
										// MimeType, CompressionType and the configured filename
										// property are stored on the part itself. Every other
										// property is kept as an extra Xup on the part.
										if (XHJ.O(name, "MimeType"))
										{
											part.x(value);
											part.S(value);
											mimeType = true;
										}
										else if (XHJ.O(name, "CompressionType"))
										{
											part.G(value);
										}
										else if (XHJ.O(name, filenameProperty))
										{
											part.Y(value);
											part.P(value);
											fileProp = true;
										}
										else
										{
											Xup prop = new Xup(name, value);
											part.Jh(prop);
										}
									}
								}
							}
							// Looks up the part's MIME data (the SOAP body for an empty or "#"
							// href, otherwise the cid: part) to fill in a MIME type or file name
							// that the PartProperties did not supply.
							XHS ts = null;
							if (Vm.sU(href) || href.StartsWith("#"))
							{
								ts = cdq.Ds();
							}
							else if (part.a().StartsWith("cid:"))
							{
								ts = cdq.bY(part.a().Substring(4));
							}
							if (ts != null)
							{
								if (!mimeType)
								{
									fg fgMime = new fg();
									ts.O(fgMime);
									if (fgMime.a() > 0)
									{
										part.x(fgMime.e());
									}
								}
								if (!fileProp)
								{
									fg fgName = new fg();
									ts.ny(fgName);
									fg fgName2 = new fg();
									ts.nO(fgName2);
									// The name from ny is preferred, and nO's value is used when
									// ny gives nothing. P and V always get nO's value.
									if (fgName.a() <= 0)
									{
										fgName = fgName2;
									}
									if (fgName.a() > 0)
									{
										part.I(fgName.e());
										part.P(fgName2.e());
										part.V(fgName2.e());
									}
								}
							}
							part.JG(false);
						}
					}
				}
				else
				{
					x(2, "Unknown element " + vpUserMessage.Q());
				}
			}
		}

		/// <summary>
		/// Only the first mpc attribute is used. It replaces wl, so a later reply uses that MPC.
		/// </summary>
		private void ParsePullRequest(VH reader, Vp pullRequest)
		{
			for (int attrIndex = 0; attrIndex < pullRequest.P.Q(); attrIndex++)
			{
				Vt attribute = (Vt)pullRequest.P.M(attrIndex);
				if (attribute.w("mpc"))
				{
					wl = attribute.G();
					return;
				}
			}
		}

		/// <summary>
		/// Stores each receipt in a new XuN. With TransformReceipt, the receipt is canonicalized
		/// from cdq.Z() using 1-based positions: the second signal's first receipt is
		/// "/Envelope/Header/Messaging/SignalMessage[2]/Receipt[1]". Otherwise its raw text is
		/// kept.
		/// </summary>
		protected internal virtual XuN LE(VH reader, Vp receiptElement, int signalIndex, int receiptIndex)
		{
			ccw = new XuN();
			if (G())
			{
				String path = "/Envelope/Header/Messaging/SignalMessage[" + signalIndex + "]/Receipt[" + receiptIndex + "]";
				ccw.d(XHm.e(cdq.Z(), path, ExcC14nAlgorithm, ""));
			}
			else
			{
				ccw.d(reader.l(receiptElement.ati, receiptElement.t));
			}
			return ccw;
		}

		/// <summary>
		/// errorCode and severity are required (missing gives 1201). Severity text becomes 0 or 1
		/// through QP.
		/// </summary>
		private Xuf ParseError(Vp errorElement)
		{
			Xuf error = new Xuf();
			error.hf(a(errorElement, "origin", false));
			error.hW(a(errorElement, "category", false));
			error.hB(a(errorElement, "errorCode", true));
			error.hv(QP(a(errorElement, "severity", true)));
			error.hp(a(errorElement, "refToMessageInError", false));
			error.hA(r(errorElement, "Description", false));
			error.hy(r(errorElement, "ErrorDetail", false));
			error.hX(a(errorElement, "shortDescription", false));
			return error;
		}

		/// <summary>
		/// Maps an internal error code to an ebMS error with severity 1 (FAILURE) and adds it to
		/// ccv. For example, 1240 gives EBMS:0103 PolicyNoncompliance in the Processing category.
		/// The error refers to the current message ID, except 1242, which refers to the
		/// pull-request ID.
		/// </summary>
		private void AddProcessingError(int code)
		{
			String errorCode;
			String shortDescription;
			String category;
			String refToMessageId;
			switch (code)
			{
				case 1201:
				case 1225:
				case 1226:
				case 1231:
				case 1232:
					errorCode = "EBMS:0009";
					shortDescription = "InvalidHeader";
					category = "Unpackaging";
					refToMessageId = DO();
					break;
				case 1242:
					errorCode = "EBMS:0101";
					shortDescription = "FailedAuthentication";
					category = "Processing";
					refToMessageId = Gc();
					break;
				case 1227:
				case 1229:
				case 1230:
					errorCode = "EBMS:0101";
					shortDescription = "FailedAuthentication";
					category = "Processing";
					refToMessageId = DO();
					break;
				case 1236:
				case 1238:
					errorCode = "EBMS:0102";
					shortDescription = "FailedDecryption";
					category = "Processing";
					refToMessageId = DO();
					break;
				case 1220:
					errorCode = "EBMS:0303";
					shortDescription = "DecompressionFailure";
					category = "Communication";
					refToMessageId = DO();
					break;
				case 1239:
				case 1240:
					errorCode = "EBMS:0103";
					shortDescription = "PolicyNoncompliance";
					category = "Processing";
					refToMessageId = DO();
					break;
				case 1214:
					errorCode = "EBMS:0302";
					shortDescription = "InvalidReceipt";
					category = "Communication";
					refToMessageId = DO();
					break;
				default:
					errorCode = "EBMS:0004";
					shortDescription = "Other";
					category = "Content";
					refToMessageId = DO();
					break;
			}
			Xuf error = new Xuf(errorCode, 1, "", shortDescription);
			error.hp(refToMessageId);
			error.hW(category);
			ccv.Add(error);
		}

		/// <summary>
		/// Attributes are written before the child elements. Optional attributes and elements are
		/// left out when empty, and after writing, the error is marked with hz(false).
		/// </summary>
		private void WriteError(VV writer, Xuf error)
		{
			writer.Y(h + ":Error", EbmsNamespace);
			writer.Y("errorCode", "", error.r());
			writer.Y("severity", "", QU(error.G()));
			if (!Vm.sU(error.F()))
			{
				writer.Y("origin", "", error.F());
			}
			if (!Vm.sU(error.P()))
			{
				writer.Y("category", "", error.P());
			}
			if (!Vm.sU(error.c()))
			{
				writer.Y("refToMessageInError", "", error.c());
			}
			if (!Vm.sU(error.N()))
			{
				writer.Y("shortDescription", "", error.N());
			}
			if (!Vm.sU(error.w()))
			{
				writer.x(h + ":Description", EbmsNamespace, error.w());
			}
			if (!Vm.sU(error.Q()))
			{
				writer.x(h + ":ErrorDetail", EbmsNamespace, error.Q());
			}
			error.hz(false);
			writer.c();
		}

		private void WriteSignalMessage(VV writer, String content, String messageId, String timestamp, String refToMessageId, bool writeErrors)
		{
			// A signal without content is written only while errors exist, so an empty receipt or
			// pull request produces no element.
			if (Vm.sU(content) && ccv.Q() == 0)
			{
				return;
			}
			writer.Y(h + ":SignalMessage", EbmsNamespace);
			writer.Y(h + ":MessageInfo", EbmsNamespace);
			writer.x(h + ":Timestamp", EbmsNamespace, timestamp);
			writer.x(h + ":MessageId", EbmsNamespace, messageId);
			if (!Vm.sU(refToMessageId))
			{
				writer.x(h + ":RefToMessageId", EbmsNamespace, refToMessageId);
			}
			writer.c();
			if (writeErrors)
			{
				for (int errorIndex = 0; errorIndex < ccv.Q(); errorIndex++)
				{
					WriteError(writer, (Xuf)ccv.M(errorIndex));
				}
			}
			else
			{
				writer.e(content);
			}
			writer.c();
		}

		/// <summary>
		/// Writes the UserMessage element and builds one MIME part per payload into message. With
		/// no parts, nothing is written at all. Missing party IDs or roles, Service or Action throw
		/// 1210. Only parts whose sx() is true are written.
		/// </summary>
		private void BuildUserMessage(VV writer, XHY message, String refToMessageId)
		{
			x(1, "Started building user message.");
			if (ccu == null || ccu.Q() <= 0)
			{
				return;
			}
			if (ccq == null || ccq.x() == 0 || Vm.sU(ccq.l()))
			{
				throw new VC(1210, "Id and Role of AS4From are required.");
			}
			if (ccr == null || ccr.x() == 0 || Vm.sU(ccr.l()))
			{
				throw new VC(1210, "Id and Role of AS4To are required.");
			}
			if (Vm.sU(this.wi))
			{
				throw new VC(1210, "Service is required.");
			}
			if (Vm.sU(wK))
			{
				throw new VC(1210, "ServiceAction is required.");
			}
			writer.Y(h + ":UserMessage", EbmsNamespace);
			if (!Vm.sU(wl))
			{
				writer.Y("mpc", "", wl);
			}
			// A new ID is generated unless one was set explicitly through Ed.
			if (Vm.sU(ccg) || !this.g)
			{
				SetMessageId(NewMessageId());
			}
			x(2, "Building UserMessage at id: " + ccg);
			x(2, "Building MessageInfo element.");
			writer.Y(h + ":MessageInfo", EbmsNamespace);
			writer.x(h + ":Timestamp", EbmsNamespace, NewTimestamp());
			writer.x(h + ":MessageId", EbmsNamespace, ccg);
			if (F != 1 && !Vm.sU(refToMessageId))
			{
				writer.x(h + ":RefToMessageId", EbmsNamespace, refToMessageId);
			}
			x(2, "Building UserMessage with RefToMessageId: " + refToMessageId);
			writer.c();
			x(2, "Building PartyInfo element.");
			writer.Y(h + ":PartyInfo", EbmsNamespace);
			writer.Y(h + ":From", EbmsNamespace);
			for (int idIndex = 0; idIndex < ccq.x(); idIndex++)
			{
				writer.Y(h + ":PartyId", EbmsNamespace);
				if (!Vm.sU(ccq.k(idIndex)))
				{
					writer.Y("type", "", ccq.k(idIndex));
				}
				writer.r(ccq.S(idIndex));
				writer.c();
			}
			writer.x(h + ":Role", EbmsNamespace, ccq.l());
			writer.c();
			writer.Y(h + ":To", EbmsNamespace);
			for (int idIndex = 0; idIndex < ccr.x(); idIndex++)
			{
				writer.Y(h + ":PartyId", EbmsNamespace);
				if (!Vm.sU(ccr.k(idIndex)))
				{
					writer.Y("type", "", ccr.k(idIndex));
				}
				writer.r(ccr.S(idIndex));
				writer.c();
			}
			writer.x(h + ":Role", EbmsNamespace, ccr.l());
			writer.c();
			writer.c();
			x(2, "Building CollaborationInfo element.");
			writer.Y(h + ":CollaborationInfo", EbmsNamespace);
			if (!Vm.sU(S))
			{
				writer.Y(h + ":AgreementRef", EbmsNamespace);
				if (!Vm.sU(ccs))
				{
					writer.Y("type", "", ccs);
				}
				if (!Vm.sU(cct))
				{
					writer.Y("pmode", "", cct);
				}
				writer.r(S);
				writer.c();
			}
			writer.Y(h + ":Service", EbmsNamespace);
			if (!Vm.sU(this.ww))
			{
				writer.Y("type", "", this.ww);
			}
			writer.r(this.wi);
			writer.c();
			writer.x(h + ":Action", EbmsNamespace, wK);
			// Profile 1 writes an empty ConversationId. Other profiles use wV, falling back to the
			// message ID.
			if (F == 1)
			{
				writer.x(h + ":ConversationId", EbmsNamespace, "");
			}
			else
			{
				writer.x(h + ":ConversationId", EbmsNamespace, Vm.sU(this.wV) ? ccg : this.wV);
			}
			writer.c();
			if (this.J != null && this.J.Q() > 0)
			{
				x(2, "Building MessageProperties element.");
				writer.Y(h + ":MessageProperties", EbmsNamespace);
				for (int propIndex = 0; propIndex < this.J.Q(); propIndex++)
				{
					Xup property = (Xup)this.J.M(propIndex);
					writer.Y(h + ":Property", EbmsNamespace);
					writer.Y("name", "", property.l());
					if (!Vm.sU(property.e()))
					{
						writer.Y("type", "", property.e());
					}
					writer.r(property.I());
					writer.c();
				}
				writer.c();
			}
			x(2, "Building PayloadInfo element.");
			writer.Y(h + ":PayloadInfo", EbmsNamespace);
			Xut bodyPart = null;
			// Unless all files are attached, the first part with no content ID whose MIME type
			// passes XHS.nJ goes into the SOAP body (no href). Every other part without an ID gets
			// a generated content ID.
			bool attachAll = attachXmlFiles || F == 1;
			for (int partIndex = 0; partIndex < ccu.Q(); partIndex++)
			{
				Xut part = (Xut)ccu.M(partIndex);
				if (!part.sx())
				{
					continue;
				}
				if (Vm.sU(part.a()))
				{
					if (!attachAll && bodyPart == null && XHS.nJ(part.F()))
					{
						part.d("");
						bodyPart = part;
					}
					else
					{
						part.d(NewContentId());
					}
				}
				writer.Y(h + ":PartInfo", EbmsNamespace);
				if (!Vm.sU(part.a()))
				{
					writer.Y("href", "", "cid:" + part.a());
				}
				writer.Y(h + ":PartProperties", EbmsNamespace);
				aB partProperties = new aB();
				// With compression on, a CompressionType property is added and the part is marked
				// through Jq(true) and G. XML-typed parts are skipped when compressXmlPayloads is
				// false.
				if (this.Ea() == 1)
				{
					if (!XHS.nJ(part.F()) || compressXmlPayloads)
					{
						partProperties.Add(new Xup("CompressionType", "application/gzip"));
						part.Jq(true);
						part.G("application/gzip");
					}
				}
				if (!Vm.sU(part.F()))
				{
					partProperties.Add(new Xup("MimeType", part.F()));
				}
				if (part.G() > 0)
				{
					partProperties.F(part.sH());
				}
				for (int propIndex = 0; propIndex < partProperties.Q(); propIndex++)
				{
					Xup property = (Xup)partProperties.M(propIndex);
					writer.Y(h + ":Property", EbmsNamespace);
					writer.Y("name", "", property.l());
					writer.r(property.I());
					writer.c();
				}
				if (!Vm.sU(filenameProperty))
				{
					writer.Y(h + ":Property", EbmsNamespace);
					writer.Y("name", "", filenameProperty);
					writer.r(part.T());
					writer.c();
				}
				writer.c();
				writer.c();
			}
			writer.c();
			writer.c();
			x(2, "UserMessage XML is ready. Starting to build SOAP message");
			for (int partIndex = 0; partIndex < ccu.Q(); partIndex++)
			{
				Xut part = (Xut)ccu.M(partIndex);
				if (!part.sx())
				{
					continue;
				}
				XHS mimePart = null;
				pX input = null;
				bool openedFile = false;
				// MIME part source: a file path Q() (opened for reading when the part will be
				// compressed), else a stream u(), else the bytes I(). Failing to set the bytes
				// throws 1224.
				if (!Vm.sU(part.Q()))
				{
					if (part.sn())
					{
						mimePart = new XHS();
						mimePart.x(this.wR);
						openedFile = true;
						try
						{
							input = new LN(part.Q());
						}
						catch (FileNotFoundException)
						{
							x(0, "Error opening file to compress.");
							throw new VC(1221, "Input file not found: " + part.Q());
						}
					}
					else
					{
						mimePart = new XHS(part.Q());
						mimePart.x(this.wR);
						mimePart.nv(4);
						String contentId = part.a();
						if (Vm.sU(contentId))
						{
							contentId = XHm.w();
						}
						mimePart.r(contentId);
					}
				}
				else
				{
					mimePart = new XHS();
					mimePart.x(this.wR);
					input = part.u();
					if (input != null)
					{
						mimePart.ng(input);
					}
					else
					{
						try
						{
							mimePart.k(part.I());
						}
						catch (VC)
						{
							throw new VC(1224, "Error setting content for data at index " + partIndex + " .");
						}
					}
				}
				mimePart.nq(closeStreamAfterProcessing);
				mimePart.r(part.a());
				mimePart.a(part.F());
				mimePart.nl(signingCerts.Q() > 0);
				// The body part's content is copied into the SOAP body and the part is handed over
				// with bg. It is not added to the attachments list.
				if (part == bodyPart)
				{
					fg body = new fg();
					mimePart.F(body);
					message.bj(body.e());
					if (openedFile && input != null)
					{
						try
						{
							input.ED();
						}
						catch (IOException)
						{
							x(0, "Error closing file stream.");
						}
					}
					message.bg(mimePart);
				}
				else
				{
					mimePart.nD(part.T());
					mimePart.na(part.T());
					// Compressed parts are copied in 4096-byte blocks through Eu into a temp file,
					// which then becomes the MIME part's data. The MIME part's own stream is
					// released (KK) or dropped (ng(null)) depending on closeStreamAfterProcessing.
					if (part.sn())
					{
						XHk tempFile = new XHk(this.wR, "");
						if (input == null)
						{
							input = new La(part.I());
						}
						Eu compressor = new Eu(tempFile.r());
						try
						{
							byte[] buffer = new byte[4096];
							while (true)
							{
								int length = input.Lv(buffer);
								if (length <= 0)
								{
									compressor.ED();
									break;
								}
								compressor.C(buffer, 0, length);
							}
						}
						catch (IOException)
						{
							x(0, "Error compressing file.");
							throw new VC(1222, "Error compressing file.");
						}
						finally
						{
							if (openedFile && input != null)
							{
								try
								{
									input.ED();
								}
								catch (IOException)
								{
									x(0, "Error closing file stream.");
								}
							}
						}
						tempFile.Q();
						if (closeStreamAfterProcessing)
						{
							mimePart.KK();
						}
						else
						{
							mimePart.ng(null);
						}
						mimePart.H(tempFile);
						mimePart.a(part.x());
					}
					message.Ea().Add(mimePart);
				}
			}
			x(1, "Finished building user message.");
		}

		/// <summary>
		/// Builds the receipt content into n for refToMessageId. With signature References, each
		/// one is copied into an ebbp MessagePartNRInformation (canonicalized when TransformReceipt
		/// is on, by 1-based index). Otherwise the whole original UserMessage is copied. An
		/// original with neither throws 1205.
		/// </summary>
		private void BuildReceipt(String refToMessageId, String originalMessage, String securityPath)
		{
			n = new XuN();
			n.c(refToMessageId);
			VV writer = new VV(this, ((fm)this).L);
			writer.c("");
			writer.Y("");
			writer.Y(h + ":Receipt", EbmsNamespace);
			VH reader = new VH(this, ((fm)this).L);
			reader.tg(true);
			reader.ta(originalMessage);
			// An empty securityPath defaults to the Envelope's Security header when one exists.
			if (Vm.sU(securityPath) && reader.tR("/Envelope/Header/Security"))
			{
				securityPath = "/Envelope/Header/Security";
			}
			String referencePath = securityPath + "/Signature/SignedInfo/Reference";
			if (!Vm.sU(securityPath) && reader.tR(referencePath))
			{
				Vp reference = reader.tj(referencePath);
				writer.Y("ebbp:NonRepudiationInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
				Vp signedInfo = reference.x();
				int referenceCount = 0;
				for (int childIndex = 0; childIndex < signedInfo.d(); childIndex++)
				{
					reference = signedInfo.a(childIndex);
					if (reference.x("Reference"))
					{
						referenceCount++;
						writer.Y("ebbp:MessagePartNRInformation", "http://docs.oasis-open.org/ebxml-bp/ebbp-signals-2.0");
						if (G())
						{
							writer.e(XHm.N(originalMessage, referencePath + "[" + referenceCount + "]", ExcC14nAlgorithm, "", true, false));
						}
						else
						{
							writer.e(reader.l(reference.ati, reference.t));
						}
						writer.c();
					}
				}
				writer.c();
			}
			else
			{
				Vp userMessage = reader.tj("/Envelope/Header/Messaging/UserMessage");
				if (userMessage == null)
				{
					x(0, "Unknown orginal message.");
					throw new VC(1205, "Unknown original message.");
				}
				if (G())
				{
					writer.e(XHm.e(originalMessage, userMessage.c(), ExcC14nAlgorithm, ""));
				}
				else
				{
					writer.e(reader.l(userMessage.ati, userMessage.t));
				}
			}
			writer.I();
			n.d(Vm.UP(writer.j()));
		}

		/// <summary>
		/// Returns 1 when the ID file already exists, 0 after it is created (create true), and 2 in
		/// every other case, including any exception. Example: with create false and no file, the
		/// result is 2, so Gs treats the message as new.
		/// </summary>
		private int CheckMessageIdFile(bool create, String key, String content)
		{
			try
			{
				String logDir = GW().Trim();
				// A single trailing slash or backslash is removed before the separator from gC.r()
				// is added.
				if (logDir.EndsWith("\\") || logDir.EndsWith("/"))
				{
					logDir = Vm.a(logDir, 0, logDir.Length - 1);
				}
				Lt path = new Lt();
				path.Cq(logDir + gC.r());
				if (this.LX(path, key))
				{
					gC file = new gC(path.Cm());
					if (file.c())
					{
						return 1;
					}
					if (create && file.V())
					{
						pX output = null;
						try
						{
							// Empty content leaves the newly created file empty and still returns
							// 0. A write failure deletes the file and returns 2.
							if (content != null && content.Length > 0)
							{
								output = new Li(file);
								output.LX(Vm.Ub(file.a()));
								output.Eo();
								output.ED();
								output = null;
							}
						}
						catch (Exception)
						{
							if (output != null)
							{
								output.ED();
							}
							file.Q();
							return 2;
						}
						return 0;
					}
				}
			}
			catch (Exception ex)
			{
				x(2, VC.Q(ex));
			}
			return 2;
		}

		/// <summary>
		/// Content IDs and message IDs share one form: a value from XHm.w(), then "@", then
		/// idRight.
		/// </summary>
		private String NewContentId()
		{
			return XHm.w() + "@" + Gn();
		}

		private String NewMessageId()
		{
			return XHm.w() + "@" + Gn();
		}

		private String NewTimestamp()
		{
			return XHm.V();
		}

		/// <summary>
		/// Sets ccg and, when the log directory or log file template contains %messageid%
		/// (case-insensitive) and the ID was not set explicitly, regenerates the log paths through
		/// cdb. When the file name changes, every file in the old directory is renamed to the new
		/// base name plus its text from the first '.'. Existing targets are overwritten, and the
		/// old directory is deleted if the directory changed.
		/// </summary>
		private void SetMessageId(String messageId)
		{
			if (messageId.Equals(ccg) || cdb == null)
			{
				return;
			}
			ccg = messageId;
			if (!cdb.O().ToLower().Contains("%messageid%") && !c().ToLower().Contains("%messageid%"))
			{
				return;
			}
			if (this.g)
			{
				return;
			}
			String oldLogDir = GW();
			String oldLogFile = Gm();
			cdb.I();
			cdb.N();
			if (!oldLogFile.Equals(Gm()))
			{
				gC newLogFile = new gC(Gm());
				String newBaseName = newLogFile.a();
				gC oldDir = new gC(oldLogDir);
				gC[] files = oldDir.tE();
				for (int fileIndex = 0; fileIndex < files.Length; fileIndex++)
				{
					String fileName = files[fileIndex].a();
					String extension = Vm.XY(fileName, fileName.IndexOf('.'));
					gC target = new gC(GW(), newBaseName + extension);
					if (!target.a().Equals(fileName))
					{
						if (target.c())
						{
							target.Q();
						}
						files[fileIndex].c(target);
					}
				}
				if (!GW().Equals(oldLogDir))
				{
					oldDir.Q();
				}
			}
		}

		/// <summary>
		/// Reads one SignalMessage. Error children go into ccv and set bit 8, PullRequest sets bit
		/// 1, and Receipt sets bit 4 through LE. The signal's ID and timestamp are stored by kind,
		/// with error taking precedence over pull request and pull request over receipt.
		/// </summary>
		private void ParseSignalMessage(VH reader, Vp signalMessage, int signalIndex)
		{
			if (signalMessage == null)
			{
				return;
			}
			x(2, "Found SignalMessage element.");
			String rmi = "";
			String ts = "";
			String refmi = "";
			bool isError = false;
			bool isPullRequest = false;
			int receiptCount = 0;
			XuN receipt = null;
			for (int childIndex = 0; childIndex < signalMessage.d(); childIndex++)
			{
				Vp vpSignalMessage = signalMessage.a(childIndex);
				if (vpSignalMessage.x("MessageInfo"))
				{
					x(2, "Found MessageInfo element.");
					rmi = r(vpSignalMessage, "MessageId", true);
					ts = r(vpSignalMessage, "Timestamp", true);
					refmi = r(vpSignalMessage, "RefToMessageId", false);
					x(2, "\tMessageId: " + rmi + ", Timestamp: " + ts);
					if (!Vm.sU(refmi))
					{
						x(2, "\tRefToMessageId: " + refmi);
					}
				}
				else if (vpSignalMessage.x("Error"))
				{
					messageType |= 8;
					isError = true;
					x(2, "Found Error element.");
					Xuf err = ParseError(vpSignalMessage);
					// The error refers to the signal's RefToMessageId only if MessageInfo came
					// before it. A refToMessageInError attribute replaces that value.
					err.hp(refmi);
					String rmiIErr = a(vpSignalMessage, "refToMessageInError", false);
					if (!Vm.sU(rmiIErr))
					{
						err.hp(rmiIErr);
					}
					ccv.Add(err);
					err.hz(false);
					x(2, "\t@errorCode: " + err.r() + ", @severity: " + QU(err.G()) + ", Description: " + err.w());
				}
				else if (vpSignalMessage.x("PullRequest"))
				{
					messageType |= 1;
					isPullRequest = true;
					ParsePullRequest(reader, vpSignalMessage);
				}
				else if (vpSignalMessage.x("Receipt"))
				{
					receiptCount++;
					messageType |= 4;
					receipt = this.LE(reader, vpSignalMessage, signalIndex, receiptCount);
				}
				else
				{
					x(2, "Unknown element " + vpSignalMessage.Q());
				}
			}
			if (isError)
			{
				ccm = rmi;
				ccn = ts;
			}
			else if (isPullRequest)
			{
				cci = rmi;
				ccj = ts;
			}
			else
			{
				cck = rmi;
				ccl = ts;
				receipt.c(refmi);
			}
		}

		/// <summary>
		/// Clears every field of the previous UserMessage before a new one is parsed, including
		/// payload parts and cdf.
		/// </summary>
		private void ClearUserMessage()
		{
			ccg = "";
			t = "";
			cch = "";
			M = "";
			ccq.c();
			ccr.c();
			S = "";
			ccs = "";
			cct = "";
			this.wi = "";
			this.ww = "";
			wK = "";
			this.wV = "";
			this.J.Clear();
			ccu.Clear();
			cdf.Clear();
		}

		/// <summary>
		/// Does nothing when no directory is set. Otherwise creates the directory when missing and
		/// writes data to fname. A missing file or any I/O failure throws 1215.
		/// </summary>
		private void SaveAsyncReceiptInfo(String fname, String data)
		{
			if (!Vm.sU(this.asyncReceiptInfoDir))
			{
				gC dir = new gC(this.asyncReceiptInfoDir);
				if (!dir.Z())
				{
					dir.ta();
				}
				gC faileddata = new gC(dir.u(), fname);
				Li fos = null;
				try
				{
					fos = new Li(faileddata, false);
					fos.LX(Vm.Ub(data));
					fos.Eo();
					fos.ED();
				}
				catch (FileNotFoundException)
				{
					x(0, "Error saving data to AsyncReceiptInfoDir (File not found).");
					throw new VC(1215, "Error saving data to AsyncReceiptInfoDir (File not found).");
				}
				catch (IOException)
				{
					x(0, "Error saving data to AsyncReceiptInfoDir.");
					throw new VC(1215, "Error saving data to AsyncReceiptInfoDir.");
				}
				finally
				{
					if (fos != null)
					{
						try
						{
							fos.ED();
						}
						catch (IOException)
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns "" when the directory is unset or missing or the file does not exist. Otherwise
		/// reads the file in 4096-byte blocks while ER() is positive. Read failures throw 1216.
		/// </summary>
		private String ReadAsyncReceiptInfo(String fname)
		{
			if (Vm.sU(this.asyncReceiptInfoDir))
			{
				return "";
			}
			gC dir = new gC(this.asyncReceiptInfoDir);
			if (!dir.Z())
			{
				return "";
			}
			gC faileddata = new gC(dir.u(), fname);
			if (!faileddata.tY())
			{
				return "";
			}

			LN fis = null;
			try
			{
				fis = new LN(faileddata);
				byte[] stringBytes= new byte[4096];
				fg data = new fg();

				int bytes;
				for (;fis.ER() > 0; )
				{
					bytes = fis.Lv(stringBytes);
					if (bytes <= 0) break;
					data.K(stringBytes, bytes);
				}
				return data.e();
			}
			catch (FileNotFoundException)
			{
				x(0, "Error reading data from AsyncReceiptInfoDir (File not found).");
				throw new VC(1216, "Error reading data from AsyncReceiptInfoDir (File not found).");
			}
			catch (IOException)
			{
				x(0, "Error reading data from AsyncReceiptInfoDir.");
				throw new VC(1216, "Error reading data from AsyncReceiptInfoDir.");
			}
			finally
			{
				if (fis != null)
				{
					try
					{
						fis.ED();
					}
					catch (IOException)
					{
					}
				}
			}
		}

		private String LoadOriginalMessage(String msgid)
		{
			return ReadAsyncReceiptInfo(msgid + ".msg");
		}

		/// <summary>
		/// Removes "&lt;msgid&gt;.msg" if it exists, and silently does nothing when the directory
		/// or file is absent.
		/// </summary>
		private void DeleteOriginalMessage(String msgid)
		{
			String fname = msgid + ".msg";
			if (Vm.sU(this.asyncReceiptInfoDir))
			{
				return;
			}
			gC dir = new gC(this.asyncReceiptInfoDir);
			if (!dir.Z())
			{
				return;
			}
			gC faileddata = new gC(dir.u(), fname);
			if (!faileddata.tY())
			{
				return;
			}
			faileddata.Q();
		}

		protected internal void Gv()
		{
			// Walks backwards so removing an entry does not shift the entries still to be checked.
			for (int errorIndex = ccv.Q() - 1; errorIndex >= 0; errorIndex--)
			{
				if (!((Xuf)ccv.M(errorIndex)).M())
				{
					ccv.Remove(errorIndex);
				}
			}
		}

		/// <summary>
		/// Stores msg under its own MessageId only when a receipt directory is set and msg contains
		/// a UserMessage, so Qr can later verify the receipt for it.
		/// </summary>
		protected internal void Qa(String msg)
		{
			if (!Vm.sU(this.x()))
			{
				VH vhoriginalMessage = new VH(null, new Object());
				vhoriginalMessage.tg(true);
				vhoriginalMessage.ta(msg);

				String msgId = "/Envelope/Header/Messaging/UserMessage";
				if (vhoriginalMessage.tR(msgId))
				{
					Vp vp = vhoriginalMessage.tj(msgId);
					String s2 = XHm.a(vp, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					SaveAsyncReceiptInfo(s2 + ".msg", msg);
				}

			}
		}

		/// <summary>
		/// Logs only when level is at or below the log level. At level 1, ERROR (0) and INFO (1)
		/// pass and DEBUG (2) is dropped. Lines go to cdb's ".log" only when cdq.bO("log") is true,
		/// and they always go to Lz.
		/// </summary>
		protected internal void x(int level, String message)
		{
			if (level <= GL())
			{
				if (cdb != null && cdq.bO("log"))
				{
					cdb.w(".log", "[" + QN(level) + "]" + message + "\r\n");
				}
				Lz(QN(level), "[" + this.componentName + "]" + message);
			}
		}

		protected internal String r(Vp parent, String name, bool required)
		{
			Vp child = this.O(parent, name, required);
			return child != null?child.N():"";
		}

		/// <summary>
		/// Returns the named child of parent, or null. A missing required child throws 1201.
		/// </summary>
		protected internal Vp O(Vp parent, String name, bool required)
		{
			Vp child = parent.d(name);
			if (child == null && required)
			{
				throw new VC(1201, "The " + name + " element is REQUIRED.");
			}
			return child;
		}

		/// <summary>
		/// Searches the element's attributes in order and returns the first match's value, or "". A
		/// missing required attribute throws 1201.
		/// </summary>
		protected internal String a(Vp element, String name, bool required)
		{
			Vt located = null;
			for (int attrIndex = 0; attrIndex < element.P.Q(); attrIndex++)
			{
				if (((Vt)element.P.k(attrIndex)).w(name))
				{
					located = (Vt)element.P.k(attrIndex);
					break;
				}
			}
			if (located == null && required)
			{
				throw new VC(1201, "The " + name + " attribute is REQUIRED.");
			}
			return located == null?"":located.G();
		}

		public static string QN(int level)
		{
			switch (level)
			{
				case 2:
					return "DEBUG";
				case 1:
					return "INFO";
				case 0:
					return "ERROR";
				default:
					return "";
			}
		}

		/// <summary>
		/// Only "failure" maps to 1. Any other text, including unknown values, counts as a warning
		/// (0).
		/// </summary>
		public static int QP(string severity)
		{
			if (XHJ.O(severity, "warning"))
			{
				return 0;
			}
			else if (XHJ.O(severity, "failure"))
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		public static string QU(int severity)
		{
			switch (severity)
			{
				case 0:
					return "WARNING";
				case 1:
					return "FAILURE";
				default:
					return "";
			}
		}

		public virtual void Lz(String where, String message)
		{
		}

		public void Lz(String where, byte[] message)
		{
		}

		/// <summary>
		/// Refreshes cdq's decryption certificate from DG().
		/// </summary>
		public virtual void Lm(String ThepartyName, String certsubjs, String certException, String Message)
		{
			cdq.j(DG());
		}

		/// <summary>
		/// Refreshes cdq's signer certificate from DL().
		/// </summary>
		public virtual void LK(String ThepartyName, String certsubj, String Message)
		{
			cdq.T(DL());
		}

		public virtual void LL(String thepartyname, String[] certsubj, String Message, bool[] Certfieldmatch)
		{
		}

		public void QG(String ns)
		{
			h = ns;
		}

		public String GR()
		{
			return h;
		}

		public void QZ(String value)
		{
			cdb.H(value);
		}

		public String GW()
		{
			return cdb.V();
		}

		public String Gm()
		{
			return cdb.b();
		}

		/// <summary>
		/// Adds a "{...}" segment derived from the message ID to path, generating an ID first when
		/// none exists. One leading '&lt;' and trailing '&gt;' are removed, so "&lt;abc@x&gt;" is
		/// encoded from abc@x. Returns false when no ID was chosen, and CheckMessageIdFile then
		/// returns 2.
		/// </summary>
		public virtual bool LX(Lt path, String key)
		{
			String id = null;
			if (Vm.XR(key, "MessageId"))
			{
				if (Vm.sU(ccg))
				{
					ccg = NewMessageId();
				}
				id = ccg;
			}
			if (!Vm.sU(id))
			{
				int start = 0;
				if (id.Length > 0 && id[0] == '<')
				{
					start++;
				}
				int end = id.Length;
				if (id[end - 1] == '>')
				{
					end--;
				}
				id = Vm.a(id, start, end);
				path.Cq("{" + XHu.O(id) + "}");
				return true;
			}
			return false;
		}

		public string Gf()
		{
			return payloadOutputDir;
		}

		public void ym(string value)
		{
			payloadOutputDir = value;
		}

		public string Gc()
		{
			return cci;
		}

		public bool Gi()
		{
			return compressXmlPayloads;
		}

		public void yE(bool value)
		{
			compressXmlPayloads = value;
		}

		public string Gn()
		{
			return idRight;
		}

		public int GL()
		{
			return logLevel;
		}

		/// <summary>
		/// Range-checked to 0 to 2 (1223 otherwise) and pushed to cdq so the reader logs at the
		/// same level.
		/// </summary>
		public void yQ(int value)
		{
			if (value < 0 || value > 2)
			{
				throw new VC(1223, "Only 0, 1 or 2 is valid for log level.");
			}
			logLevel = value;
			if (cdq != null)
			{
				cdq.bS(value);
			}
		}

		public void yy(bool value)
		{
			requireEncryption = value;
		}

		public void yk(bool value)
		{
			requireSignature = value;
		}

		public void yf(String value)
		{
			this.tokenUser = value;
		}

		public string GJ()
		{
			return this.tokenUser;
		}

		public void ys(int value)
		{
			tokenPasswordType = value;
		}

		public int Gp()
		{
			return tokenPasswordType;
		}

		public void yv(string value)
		{
			tokenPassword = value;
		}

		public string Gt()
		{
			return tokenPassword;
		}

		public bool Gx()
		{
			return useNonce;
		}

		public void yj(bool value)
		{
			useNonce = value;
		}
	}
}

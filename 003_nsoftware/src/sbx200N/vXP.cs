/*
 * Wraps a low-level XAdES processor (vXm) in a verifier component derived from vNN, adding
 * operations that load an existing signed XML document, extend it with timestamps or validation
 * data, and write it back. Each public operation first runs LoadSignature, which checks the input
 * and output settings, finds the signature element and prepares the processor through pC. It then
 * calls one processor step and, while saveRequired is set, saves through pm to a file, a caller
 * stream or an in-memory copy returned by q. Processor callbacks are sent on to the owning vXl
 * component that oC records during construction, and most accessors pass straight through to the
 * processor.
 */
using System;
using System.IO;

namespace sbx200N

	{
	[fW("XAdESVerifier", 1797, "")]
	public class vXP : vNN
		{
		/// <summary>
		/// Factory descriptor for vXP: oR reports the type it builds and C constructs a new vXP
		/// from the owner and data.
		/// </summary>
		public class UC : vNN.US
			{
			/// <summary>
			/// Built once by the static constructor and returned by vXP.oB.
			/// </summary>
			internal static readonly UC c;
			public UC()
				{
				}

			public override System.Type oR() => typeof(vXP); 
			static UC() => c = new vXP.UC();
			public override object C(object owner, object data) => new vXP(owner, data);
			public override void on() => base.on();
			public override void ov() => base.ov();
			}

		/// <summary>
		/// The low-level XAdES processor.
		/// </summary>
		protected vXm processor;

		/// <summary>
		/// Stores filename to save the output to.
		/// </summary>
		protected string outputFile;

		/// <summary>
		/// Points to a stream to save output to.
		/// </summary>
		protected Stream outputStream;

		/// <summary>
		/// Stores a copy of the processed signature if no output stream was given.
		/// </summary>
		protected byte[] outputBytes;

		/// <summary>
		/// True if the document is to be saved after the current operation.
		/// </summary>
		protected bool saveRequired;

		/// <summary>
		/// Within this class it is only read and written through Uz and dQ; the processor never
		/// receives it.
		/// </summary>
		protected string storedText;

		internal static char[] charTable;

		public string b() => outputFile;
		public void b(string value) => outputFile = value;
		public Stream E() => outputStream;
		public void M(Stream value) => outputStream = value;
		/// <summary>
		/// Set only by pm when it saved into its own MemoryStream; other saves leave the previous
		/// value in place.
		/// </summary>
		public byte[] q() => outputBytes;
		/// <summary>
		/// From here the accessors forward to the processor, so their values live there and not in
		/// fields of this object.
		/// </summary>
		public string x() => processor.LT();
		public void F(string value) => processor.JM(value);
		public bool H() => processor.cA();
		public void L(bool value) => processor.dd(value);
		public int c() => processor.cW();
		public void dv(int value) => processor.dr(value);
		public bool w() => processor.cH();
		public void dd(bool value) => processor.dm(value);
		public int T() => processor.cq();
		public void dI([DX("RevocationCheckOption")] int value) => processor.dh(value);
		public bool V() => processor.cl();
		public void da(bool value) => processor.dt(value);
		public lX Um() => processor.S();
		public void dt(lX value) => processor.O(value);
		public override lX pz() => processor.cc();
		public override void ok(lX value) => processor.j(value);
		public lX UU() => processor.ct();
		public void dX(lX value) => processor.x(value);
		public lN Ub() => processor.cO();
		public void dh(lN value) => processor.I(value);
		public lU UE() => processor.cJ();
		public void dp(lU value) => processor.Z(value);
		public bool Uk() => processor.Lk();
		public int Uq() => processor.Lm();
		public void dJ([DX("XAdESVersionEnum")] int value) => processor.JX(value);
		public int Ux() => processor.LA();
		public string UH() => processor.LO();
		public string Uc() => processor.LF();
		public string Uw() => processor.LR();
		public string Ua() => processor.cb();
		public int UY() => processor.cf();
		public int Up() => processor.cy();
		public int UT() => processor.LQ().N();
		public lX UG() => processor.LV();
		public lN Uo() => processor.Ln();
		public lU UR() => processor.Lb();
		public mA Ul() => processor.LH();
		public bool Ui() => processor.Lx();
		public lW Uf() => processor.LU();
		public Wm Us() => processor.cv();
		public WE Un() => processor.cR();
		public Wf UJ() => processor.cp();
		public lX UV() => processor.N();
		public void dn(lX value) => processor.g(value);
		/// <summary>
		/// The cast to ls selects the parameterless x that ls exposes; the x members called on vXm
		/// elsewhere take arguments.
		/// </summary>
		public lX Ud() => ((ls)processor).x();
		public string Uz() => storedText;
		public void dQ(string value) => storedText = value;

		/// Fires the chain validation event.
		protected void HandleCertificateEvent(string info, int result, int details)
			{
			// Each handler below forwards only when r is set; oC assigns it only from an owner
			// that is a vXl.
			if (r != null)
				((vXl)r).FireChainValidated(info, result, details);
			}

		/// Fires an event when a timestamp is found.
		protected void HandleTimestampFound(string info, byte[] data, byte[] extra, bool flag, bool[] validate, bool[] accept)
			{
			// validate and accept are arrays, so any value the event stores in them is visible to
			// the processor after the call.
			if (r != null)
				((vXl)r).FireTimestampFound(info, data, extra, flag, validate, accept);
			}

		/// Fires an event when a timestamp is validated.
		protected void HandleTimestampValidated(string info, byte[] data, byte[] extra, string text, int result, int details, int status)
			{
			if (r != null)
				((vXl)r).FireTimestampValidated(info, data, extra, text, result, details, status);
			}

		/// Fires when the validator attempts to store a new certificate.
		///   @param  Certificate Raw (original) certificate body.
		///   @param  Attributes Certificate attributes.
		/// 
		protected void HandleCertificateEvent(byte[] certificate, string[] attributes)
			{
			// Shares its name with the chain-validation handler above; the delegate type used in
			// the constructor decides which overload each registration binds to.
			if (r != null)
				((vXl)r).FireStoreCertificate(certificate, attributes);
			}

		/// Fires when the validator attempts to store a new CRL.
		///   @param  CRL Raw (original) CRL body.
		///   @param  Attributes CRL attributes.
		/// 
		protected void HandleValidationEvent(byte[] crl, string[] attributes)
			{
			// Same name as the TLS handler below; the constructor's delegate types pick between
			// them.
			if (r != null)
				((vXl)r).FireStoreCRL(crl, attributes);
			}

		/// Fires when the validator attempts to store a new OCSP response.
		///   @param  OCSPResponse Raw (original) OCSP response body.
		///   @param  Attributes OCSP response attributes.
		/// 
		protected void HandleStoreOCSPResponse(byte[] response, string[] attributes)
			{
			if (r != null)
				((vXl)r).FireStoreOCSPResponse(response, attributes);
			}

		/// Fires when a certificate needs to be retrieved.
		protected void HandleRetrieveCertificate(string info)
			{
			if (r != null)
				((vXl)r).FireRetrieveCertificate(info);
			}

		/// Fires when a CRL needs to be retrieved.
		protected void HandleRetrieveCRL(string info)
			{
			if (r != null)
				((vXl)r).FireRetrieveCRL(info);
			}

		/// Fires when an OCSP response needs to be retrieved.
		protected void HandleRetrieveOCSPResponse(string info)
			{
			if (r != null)
				((vXl)r).FireRetrieveOCSPResponse(info);
			}

		/// Fires when validation of a TLS certificate is requested.
		protected void HandleValidationEvent(string serverHostName, string serverCert, bool[] accept)
			{
			// accept is an array, so a decision written into it by the event reaches the caller.
			if (r != null)
				((vXl)r).FireTLSCertValidate(serverHostName, serverCert, accept);
			}

		protected void HandleTimestampRequest(DU request, string info)
			{
			// request is not passed on; only info reaches the generic FireNotification under the
			// name TimestampRequest, which needs no cast to vXl.
			if (r != null)
				r.FireNotification("TimestampRequest", info);
			}

		protected override void oC(object owner) 
			{
			// Any other owner leaves r as it was.
			if (owner is vXl)
				r = (vXl)owner; 
			}
			
		/// <summary>
		/// Prepares the XAdES processor once the low-level verifier is ready.
		/// </summary>
		protected override void pC() 
			{
			// Base preparation runs first, then LI on the processor; edn is set so that pk can
			// later take its certificate-collecting branch for signatures that fail the Lk check.
			base.pC();
			processor.LI();
			edn = true;
			// ect is bound to the processor again here because LI has just run; the constructor
			// made the first binding.
			ect.XAdESProcessor = processor.H(true);
			processor.LP();
			O(0, "XAdESVerifier.AfterPrepareVerifier.XAdESVerifier", ect.XAdESProcessor);
			}
			
		protected override bool pa() 
			{
			// For a signature that passes EH, the result comes from the processor's x(false,
			// false) after Ls; any other signature yields true without asking the processor.
			if(EH())
				{
				processor.Ls();
				return processor.x(false, false);
				}
			return true;
			}
			
		protected override void pk() 
			{
			processor.E(ect.SignerCertificate);

			// The processor call is bracketed by O and oz, with oz in finally so it runs even when
			// x throws.
			if(processor.Lk())
				{
				O(0, "XAdESVerifier.BeforeVerifyXAdES.XMLVerifier", ect);
				O(0, "XAdESVerifier.BeforeVerifyXAdES.XAdESVerifier", processor.Le());
				((ll)processor).O();
				try 
					{
					processor.x(edn, true);
					}
				finally
					{
					processor.oz();
					}
				}
			else if (edn)
				{
				((ll)processor).O();
				// Certificates embedded in the KeyInfo are gathered into a temporary memory
				// storage so the processor receives them along with the signer certificate.
				SBCustomCertStorage.TElMemoryCertStorage storage = 
					new SBCustomCertStorage.TElMemoryCertStorage(null);
				try
					{
					ect.Signature.KeyInfo.ExtractAllCertificates(storage);
					processor.E(ect.SignerCertificate, (SBCustomCertStorage.TElCustomCertStorage)storage);
					}
				finally
					{
					// Di.L takes an object by reference, so the storage passes through an
					// object-typed holder and is cast back; pm and oh use the same pattern.
					object holder = storage;
					Di.L(ref holder);
					storage = (SBCustomCertStorage.TElMemoryCertStorage)holder;
					processor.oz();
					}
				}
			}
			
		protected override SBCustomCertStorage.TElCustomCertStorage pQ() 
			{
			// q runs on the processor before its storage is read through M.
			processor.q();
			return processor.M();
			}
			
		protected void LoadSignature() 
			{
			// True only when Di.N(outputFile) is false and outputStream is set, matching the
			// message about both outputs; it runs before the edo exit, so it applies even then.
			if (Di.N(outputFile) ? false : outputStream != null)
				Di.w(1048578, "Either output filename or output stream should be specified, but not both");
			
			// With edo set, the method returns here: no input checks, no reload, and saveRequired
			// keeps its value, which is false unless an earlier load set it and no save followed,
			// so the calling operation skips the save.
			if(edo)
				return;

			// Fails only when Di.N(B) holds, ecv is null and ecx is null or empty, so any one of
			// the three sources is enough.
			if(Di.N(this.B) && ecv == null && (ecx == null || ecx.Length == 0))
				Di.w(1048578, "Neither input filename nor an input stream have been provided");

			// Only B and ecv are checked against each other; ecx is not part of this test.
			if(Di.N(this.B) ? false : ecv != null)
				Di.w(1048578, "Either input filename or input stream should be specified, but not both");
			
			// The existence check runs only when Di.N(B) is false.
			if (Di.N(this.B) ? false : !File.Exists(this.B))
				Di.w(39845889, "The input file does not exist");
			
			pX();
			// Set before parsing so the calling operation saves through pm once its processor step
			// has finished.
			saveRequired = true;
			
			SBXMLCore.TElXMLDOMElement element;
			// With edg, sP.H picks the element using edg and edh; without it, sP.Av works on ecr
			// alone.
			if (Di.N(edg))
				element = sP.Av(ecr);
			else 
				element = sP.H(ecr, edg, edh);

			if(element == null)
				Di.T("Failed to load signature data");
				
			// pC runs after the element is found and before ect.Load, so ect is already bound to
			// the processor while the signature is parsed.
			pC();
			try 
				{
				ect.Load(element);

				// This error is raised inside the try, so it goes through the catch and fQ.S like
				// any other load failure.
				if(!processor.Lk())
					Di.w(1048579, "The signature is not a XAdES signature");

				processor.Ls();
				}
			catch(Exception e) 
				{
				fQ.S(e , "Failed to load signature data");
				}
			}
			
		protected override void pX() 
			{
			base.pX();
			processor.D(false);
			}
			
		protected override void pm() 
			{
			// Cleared first, so even a save that returns early or throws is not retried by a later
			// saveRequired check.
			saveRequired = false;
			// When LY returns false nothing is written and outputBytes keeps its earlier value.
			if (!processor.LY())
				return;
			
			try 
				{
				processor.D(false);
				O(0, "XAdESVerifier.BeforeSaveDocument.XMLDocument", ecr);

				// The file name takes precedence when it passes Di.N; otherwise the document goes
				// to outputStream or, when that is null, to a new MemoryStream.
				if(!Di.N(outputFile))
					ecr.SaveToFile(outputFile, (short)0, ecz);
				else 
					{
					Stream stream;
					if (outputStream == null)
						stream = new MemoryStream();
					else 
						stream = outputStream;
					try 
						{
						ecr.SaveToStream(stream, (short)0, ecz);
						// Bytes are copied out only from the internal MemoryStream; a
						// caller-supplied stream keeps the data itself.
						if(outputStream == null)
							outputBytes = fQ.K(stream);
						}
					finally 
						{
						// Reference comparison: only the MemoryStream created here goes to Di.L,
						// and the caller's stream is left untouched.
						if ((object)stream != (object)outputStream)
							{
							object holder = stream;
							Di.L(ref holder);
							stream = (Stream)holder;
							}
						}
					}
				}
				catch(Exception e) 
					{
					fQ.S(e , "Failed to save the file");
					}
			}
			
		protected override void oa(SBXMLCore.TElXMLNodeSet nodes) 
			{
			base.oa(nodes);
			// After the base has handled the node set the processor gets D(true); pX and pm call
			// D(false).
			processor.D(true);
			}

		public string bm() => processor.Lz();
		public string bU() => processor.PC();
		public byte[] bb() => processor.PP();
		public string bE() => processor.PI();
		public string bk() => processor.Ps();
		public string bq() => processor.Pd();
		public string bx() => processor.Pg();
		public string bH() => processor.Pe();
		public string bc() => processor.PY();
		public string bw() => processor.PV();
		public string ba() => processor.PH();
		public void dG(string value) => processor.Ju(value);
		public string bY() => processor.PU();
		public void du(string value) => processor.JH(value);
		public string bp() => processor.Px();
		public void dw(string value) => processor.Jf(value);
		public bool bT() 
			{
			// Without a loaded document the getter reports true and the setter does nothing, so a
			// value set before loading is not kept.
			if (ecr != null) return ecr.WriteBOM;
			else return true;
			}
		public void @do(bool value) 
			{
			if (ecr != null) ecr.WriteBOM = value;
			}

		/// <summary>
		/// The object constructor.
		/// </summary>
		/// <remarks>
		/// Creates and initializes an instance of a low-level XAdES signature verifier.
		/// </remarks>
		public vXP(object owner, object data) : 
			base(owner, data) 
			{
			oC(owner);
			processor = new vXm();
			// Every processor callback is routed to a handler in this class, and those handlers
			// pass it on to the owning vXl through r.
			processor.Jv(new vXQ(HandleTimestampFound));
			processor.Jl(new vXi(HandleTimestampValidated));
			processor.Jw(new vXE(HandleCertificateEvent));
			processor.Js(new vXD(HandleCertificateEvent));
			processor.JD(new vXA(HandleValidationEvent));
			processor.Jz(new vXZ(HandleStoreOCSPResponse));
			processor.Xc(new vXg(HandleRetrieveCertificate));
			processor.XJ(new vXT(HandleRetrieveCRL));
			processor.XX(new vXJ(HandleRetrieveOCSPResponse));
			processor.H(new lP(HandleValidationEvent));
			processor.XO(new vNc(HandleTimestampRequest));
			// Binds ect to the processor at construction; pC binds it again after LI.
			ect.XAdESProcessor = processor.H(true);
			outputFile = "";
			outputStream = null;
			storedText = "";
			saveRequired = false;
			}

		/// <summary>
		/// Releases the low-level processor and the base resources.
		/// </summary>
		public override void oh()
			{
			// The processor goes through Di.L via an object holder before the base releases its
			// own resources.
			object holder = processor;
			Di.L(ref holder);
			processor = (vXm)holder;
			base.oh();
			}

		/// <summary>
		/// Adds a timestamp to the signature.
		/// </summary>
		[fZ("AddTimestamp")]
		public void E(int level, string reference)
			{
			// LoadSignature runs first, so input and output errors surface before the processor
			// adds the timestamp; unlike the three methods below, no O and oz bracket surrounds
			// the processor call.
			LoadSignature();
			O(0, "XAdESVerifier.BeforeAddTimestamp.XMLVerifier", ect);
			O(0, "XAdESVerifier.BeforeAddTimestamp.XAdESVerifier", processor.Le());
			processor.A(level, reference);
			if (saveRequired)
				pm();
			}

		/// <summary>
		/// Adds validation data references to the signature.
		/// </summary>
		[fZ("AddValidationDataRefs")]
		public void bG() 
			{
			LoadSignature();
			((ll)processor).O();
			try 
				{
				O(0, "XAdESVerifier.BeforeAddValidationDataRefs.XMLVerifier", ect);
				O(0, "XAdESVerifier.BeforeAddValidationDataRefs.XAdESVerifier", processor.Le());
				processor.Ld();
				if (saveRequired)
					pm();
				}
			finally
				{
				processor.oz();
				}
			}

		/// <summary>
		/// Adds validation data values to the signature.
		/// </summary>
		[fZ("AddValidationDataValues")]
		public void bo() 
			{
			LoadSignature();
			((ll)processor).O();
			try 
				{
				O(0, "XAdESVerifier.BeforeAddValidationDataValues.XMLVerifier", ect);
				O(0, "XAdESVerifier.BeforeAddValidationDataValues.XAdESVerifier", processor.Le());
				processor.Lg();
				if (saveRequired)
					pm();
				}
			finally
				{
				processor.oz();
				}
			}

		/// <summary>
		/// Adds validation data for a timestamp.
		/// </summary>
		[fZ("AddTimestampValidationData")]
		public void bR() 
			{
			LoadSignature();
			((ll)processor).O();
			try 
				{
				O(0, "XAdESVerifier.BeforeAddTimestampValidationData.XMLVerifier", ect);
				O(0, "XAdESVerifier.BeforeAddTimestampValidationData.XAdESVerifier", processor.Le());
				processor.LJ();
				if (saveRequired)
					pm();
				}
			finally
				{
				processor.oz();
				}
			}

		/// <summary>
		/// These Dv properties give protected access over the public accessor methods; getters and
		/// setters go to the processor except where noted.
		/// </summary>
		[Dv]
		protected string ProcessorText 
			{
			get 
				{
				return bm();
				}
			}

		[Dv]
		protected string k 
			{
			get 
				{
				return bU();
				}
			}

		[Dv]
		protected byte[] ProcessorData 
			{
			get 
				{
				return bb();
				}
			}

		[Dv]
		protected string P 
			{
			get 
				{
				return bE();
				}
			}

		[Dv]
		protected string ev_ 
			{
			get 
				{
				return bk();
				}
			}

		[Dv]
		protected string ew_
			{
			get 
				{
				return bq();
				}
			}

		[Dv]
		protected string v 
			{
			get 
				{
				return bx();
				}
			}

		[Dv]
		protected string Q 
			{
			get 
				{
				return bH();
				}
			}

		[Dv]
		protected string N 
			{
			get 
				{
				return bc();
				}
			}

		[Dv]
		protected string ex_ 
			{
			get 
				{
				return bw();
				}
			}

		[Dv]
		protected string t 
			{
			get 
				{
				return ba();
				}
			set 
				{ 
				dG(value);
				}
			}

		[Dv]
		protected string m 
			{
			get 
				{
				return bY();
				}
			set 
				{ 
				du(value);
				}
			}

		[Dv]
		protected string R 
			{
			get 
				{
				return bp();
				}
			set 
				{ 
				dw(value);
				}
			}

		[Dv]
		protected int ey_ 
			{
			get 
				{
				return c();
				}
			set 
				{ 
				dv(value);
				}
			}

		[Dv]
		protected bool ez_ 
			{
			get 
				{
				return w();
				}
			set 
				{ 
				dd(value);
				}
			}

		[Dv]
		protected bool WriteByteOrderMark 
			{
			get 
				{
				return bT();
				}
			set 
				{ 
				@do(value);
				}
			}

		/// <summary>
		/// Uses the same processor.Lk check with which LoadSignature rejects a signature as not
		/// XAdES.
		/// </summary>
		public bool EH() 
			{
			return Uk();
			}

		/// XAdES version of the signature.
		[DX("XAdESVersionEnum")]
		public int F_ 
			{
			get 
				{
				return Uq();
				}
			set 
				{ 
				dJ(value);
				}
			}

		/// Tells XAdES form of the signature.
		[DX("XAdESFormEnum")]
		public int fa_ 
			{
			get 
				{
				return Ux();
				}
			}

		/// The type of the revocation check to perform for each certificate.
		[DX("RevocationCheckOption")]
		public int g 
			{
			get 
				{
				return T();
				}
			set 
				{ 
				dI(value);
				}
			}

		/// The general status of the signature's chain.
		[DX("ChainValidity")]
		public int e 
			{
			get 
				{
				return UY();
				}
			}

		/// Signature qualification status.
		[DX("QualifiedStatus")]
		public string i
			{
			get 
				{
				return Ua();
				}
			}

		/// <summary>
		/// Returns the shared factory instance built by UC's static constructor.
		/// </summary>
		public override Dr.Az oB() => vXP.UC.c;

		}
	}

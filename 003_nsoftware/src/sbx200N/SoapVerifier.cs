/*
 * Connects a SOAP message's signature handler to a vXm kept in xadesVerifier, which serves almost
 * every property and operation here. LoadMessage checks the input and output settings, loads the
 * message through uG and picks handler efx from efj. It then prepares xadesVerifier with uR and
 * rejects the signature unless xadesVerifier.Lk() is true. AddTimestamp and the three
 * validation-data methods share one order: LoadMessage, one xadesVerifier operation, then oz and
 * uW, which write the document to outputFile, outputStream or outputBytes. Callbacks from
 * xadesVerifier are forwarded to the owner when it is a vNs, and named settings in td and s go to
 * xadesVerifier first.
 */
using System;
using System.IO;
using SBCustomCertStorage;
using SBXMLAdESIntf;
using SBXMLSOAP;

namespace sbx200N
{
	[fW("SOAPVerifier", 924, "")]
	public class SoapVerifier : vNP
	{
		/// <summary>
		/// Class reference returned by oB: oR reports SoapVerifier as the type and C builds a new
		/// SoapVerifier from owner and context. One shared Instance is created by the static
		/// constructor.
		/// </summary>
		public class SoapVerifierClassRef : vNP.UJ
		{
			internal static readonly SoapVerifier.SoapVerifierClassRef Instance;
			
			public SoapVerifierClassRef()
			{
			}
			
			public override Type oR()
			{
				return typeof(SoapVerifier);
			}
			
			static SoapVerifierClassRef()
			{
				Instance = new SoapVerifier.SoapVerifierClassRef();
			}
			
			public override object C(object owner, object context)
			{
				return new SoapVerifier(owner, context);
			}
		}
		
		/// <summary>
		/// Created in the constructor and passed through Di.L in oh; the Get/Set pairs below that
		/// have no field of their own all go through it.
		/// </summary>
		protected vXm xadesVerifier;
		protected string outputFile;
		protected Stream outputStream;
		/// <summary>
		/// Filled only by uW when neither outputFile nor outputStream is used, from the temporary
		/// stream the document was saved to.
		/// </summary>
		protected byte[] outputBytes;
		/// <summary>
		/// Set to true by LoadMessage after uG and cleared at the start of uW; the Add methods only
		/// save when it is true after their operation.
		/// </summary>
		protected bool messageLoaded;
		protected string additionalInfo;
		
		protected override void po(object owner)
		{
			// efh is only assigned when owner is a vNs; for any other owner it keeps its prior
			// value, and the forwarders below do nothing while it is null.
			if (owner is vNs)
				efh = (vNs)owner;
		}
		
		protected override void uR()
		{
			SoapVerifier self = this;
			base.uR();
			// With no handler in efk, xadesVerifier gets a fixed sequence of calls (T, LC, c, LL,
			// LQ().E) and the method returns before efw is set.
			self.xadesVerifier.LI();
			if (self.efk == null)
			{
				self.xadesVerifier.T();
				self.xadesVerifier.LC();
				self.xadesVerifier.c();
				self.xadesVerifier.LL();
				self.xadesVerifier.LQ().E();
				return;
			}
			// Otherwise efw is set and xadesVerifier receives the handler's XAdESProcessor, which
			// must be a TElXAdESVerifier for the cast to succeed.
			self.efw = true;
			self.xadesVerifier.b((TElXAdESVerifier) self.efk.XAdESProcessor);
			self.O(0, "SOAPVerifier.AfterPrepareVerifier.XAdESVerifier", self.xadesVerifier.Le());
		}
		
		protected override void un()
		{
			this.xadesVerifier.oz();
		}
		
		protected override bool uv()
		{
			SoapVerifier self = this;
			// For a XAdES signature this returns xadesVerifier.x(false, false) after calling Ls;
			// for any other signature it returns true without calling xadesVerifier.
			if (self.IsXAdES())
			{
				self.xadesVerifier.Ls();
				return self.xadesVerifier.x(false, false);
			}
			else
				return true;
		}
		
		protected override void uf()
		{
			SoapVerifier self = this;
			// Both branches call O on the ll view of xadesVerifier before their work and call oz
			// in a finally block, so oz runs even when x or E throws. The closing
			// E(efk.SignerCertificate) call runs after either branch, and also when neither
			// applies.
			if (self.IsXAdES())
			{
				self.O(0, "SOAPVerifier.BeforeVerifyXAdES.SOAPSignatureHandler", self.efk);
				self.O(0, "SOAPVerifier.BeforeVerifyXAdES.XAdESVerifier", self.xadesVerifier.Le());
				((ll) self.xadesVerifier).O();
				try
				{
					self.xadesVerifier.x(self.efw, true);
				}
				finally
				{
					self.xadesVerifier.oz();
				}
			}
			else if (self.efw)
			{
				((ll) self.xadesVerifier).O();
				try
				{
					self.xadesVerifier.E(self.efk.SignerCertificate, self.efk.Certificates);
				}
				finally
				{
					self.xadesVerifier.oz();
				}
			}
			self.xadesVerifier.E(self.efk.SignerCertificate);
		}
		
		protected override TElCustomCertStorage ud()
		{
			SoapVerifier self = this;
			self.xadesVerifier.q();
			return self.xadesVerifier.M();
		}
		
		protected void LoadMessage()
		{
			SoapVerifier self = this;
			// The output check comes before the efy early return, so setting both outputFile and
			// outputStream reaches Di.w even then.
			if (!Di.N(self.outputFile) && !(this.outputStream == null))
				Di.w(1048578, "Either output filename or output stream should be specified, but not both");
			if (self.efy)
				return;
			// Input needs efl, efm or a non-empty efn, and not both efl and efm. A set efl must
			// name an existing file, or Di.w receives 39845889.
			if (Di.N(self.efl) && self.efm == null && (self.efn == null ? 0 : self.efn.Length) == 0)
				Di.w(1048578, "Neither input filename nor an input stream have been provided");
			if (!Di.N(self.efl) && !(self.efm == null))
				Di.w(1048578, "Either input filename or input stream should be specified, but not both");
			if (!Di.N(self.efl) && !System.IO.File.Exists(self.efl))
				Di.w(39845889, "The input file does not exist");
			// messageLoaded is set right after uG so the Add methods know a save is due.
			self.uG();
			self.messageLoaded = true;
			// efx must index efj's handlers; with SignatureHandlerCount 2, only 0 and 1 pass,
			// while -1 or 2 reach Di.T.
			if (self.efx < 0 || self.efx >= self.efj.SignatureHandlerCount)
				Di.T("Failed to load signature data");
			TElXMLSOAPCustomSignatureHandler handler = self.efj[self.efx];
			// Only a TElXMLSOAPBaseSignatureHandler is accepted, since uR reads XAdESProcessor and
			// uf reads SignerCertificate and Certificates through efk.
			if (!(handler is TElXMLSOAPBaseSignatureHandler))
				Di.w(33554436, "Unsupported signature type");
			self.efk = handler as TElXMLSOAPBaseSignatureHandler;
			// uR needs efk set first; after it, xadesVerifier.Lk() must be true or Di.w receives
			// 1048579.
			self.uR();
			if (!self.xadesVerifier.Lk())
				Di.w(1048579, "The signature is not a XAdES signature");
			self.xadesVerifier.Ls();
		}
		
		protected override void uG()
		{
			base.uG();
			xadesVerifier.D(false);
		}
		
		protected override void uW()
		{
			SoapVerifier tthis = this;
			// messageLoaded is cleared before the LY check, so a skipped save also ends the loaded
			// state.
			tthis.messageLoaded = false;
			if (!tthis.xadesVerifier.LY())
				return;
			try
			{
				tthis.xadesVerifier.D(false);
				tthis.O(0, "SOAPSigner.BeforeSaveMessage.SOAPMessage", tthis.efj);
				tthis.O(0, "SOAPSigner.BeforeSaveDocument.XMLDocument", tthis.efi);
				// A non-empty outputFile, judged by Di.N, wins. Otherwise the document goes to
				// outputStream, or to a temporary MemoryStream whose content becomes outputBytes.
				if (!Di.N(tthis.outputFile))
					tthis.efi.SaveToFile(tthis.outputFile, (short)(0), tthis.efp);
				else 
				{
					Stream stream;
					if (this.outputStream == null)
						stream = new System.IO.MemoryStream();
					else 
						stream = this.outputStream;
					try
					{
						tthis.efi.SaveToStream(stream, (short)(0), tthis.efp);
						if (this.outputStream == null)
							this.outputBytes = fQ.K(stream);
					}
					finally
					{
						// Only the temporary MemoryStream is passed to Di.L; a caller-supplied
						// outputStream is not.
						if (stream != this.outputStream)
						{
							object streamObject = stream;
							Di.L(ref streamObject);
							stream = (Stream)streamObject;
						}
					}
				}
			}
			catch (System.Exception excep)
			{
				// Any exception raised while saving is handed to fQ.S together with the text
				// "Failed to save the message".
				fQ.S(excep, "Failed to save the message");
			}
		}
		
		protected override void pp(int[] flags)
		{
			base.pp(flags);
			xadesVerifier.D(true);
		}
		
		/// <summary>
		/// These forwarders are the targets bound to xadesVerifier in the constructor; each calls
		/// the matching vNs method only when efh is set.
		/// </summary>
		protected void OnChainValidated(string entityLabel, int validationResult, int validationDetails)
		{
			if (efh != null)
				(efh as vNs).FireChainValidated(entityLabel, validationResult, validationDetails);
		}
		
		protected void OnTimestampFound(string entityLabel, byte[] issuer, byte[] serial, bool contained, bool[] validate, bool[] skip)
		{
			if (efh != null)
				(efh as vNs).FireTimestampFound(entityLabel, issuer, serial, contained, validate, skip);
		}
		
		protected void OnTimestampValidated(string entityLabel, byte[] issuer, byte[] serial, string time, int validationResult, int chainResult, int chainDetails)
		{
			if (efh != null)
				(efh as vNs).FireTimestampValidated(entityLabel, issuer, serial, time, validationResult, chainResult, chainDetails);
		}
		
		protected void OnStoreCertificate(byte[] data, string[] uri)
		{
			if (efh != null)
				(efh as vNs).FireStoreCertificate(data, uri);
		}
		
		protected void OnStoreCRL(byte[] data, string[] uri)
		{
			if (efh != null)
				(efh as vNs).FireStoreCRL(data, uri);
		}
		
		protected void OnStoreOCSPResponse(byte[] data, string[] uri)
		{
			if (efh != null)
				(efh as vNs).FireStoreOCSPResponse(data, uri);
		}
		
		protected void OnRetrieveCertificate(string uri)
		{
			if (efh != null)
				(efh as vNs).FireRetrieveCertificate(uri);
		}
		
		protected void OnRetrieveCRL(string uri)
		{
			if (efh != null)
				(efh as vNs).FireRetrieveCRL(uri);
		}
		
		protected void OnRetrieveOCSPResponse(string uri)
		{
			if (efh != null)
				(efh as vNs).FireRetrieveOCSPResponse(uri);
		}
		
		protected void OnTLSCertValidate(string serverHost, string serverAddress, bool[] accept)
		{
			if (efh != null)
				(efh as vNs).FireTLSCertValidate(serverHost, serverAddress, accept);
		}
		
		/// <summary>
		/// Unlike the others, this one calls efh.FireNotification with the name "TimestampRequest"
		/// and the request text, without a cast to vNs.
		/// </summary>
		protected void OnTimestampRequest(DU sender, string request)
		{
			if (efh != null)
				efh.FireNotification("TimestampRequest", request);
		}
		
		public string GetOutputFile()
		{
			return outputFile;
		}
		
		public void SetOutputFile(string value)
		{
			outputFile = value;
		}
		
		public Stream GetOutputStream()
		{
			return this.outputStream;
		}
		
		public void SetOutputStream(Stream value)
		{
			this.outputStream = value;
		}
		
		public byte[] GetOutputBytes()
		{
			return this.outputBytes;
		}
		
		/// <summary>
		/// From here the Get/Set methods hold no state of their own and forward straight to the vXm
		/// currently in xadesVerifier.
		/// </summary>
		public string GetProfile()
		{
			return xadesVerifier.LT();
		}
		
		public void SetProfile(string value)
		{
			xadesVerifier.JM(value);
		}
		
		public bool GetOfflineMode()
		{
			return xadesVerifier.cA();
		}
		
		public void SetOfflineMode(bool value)
		{
			xadesVerifier.dd(value);
		}
		
		public int GetValidationOptions()
		{
			return xadesVerifier.cW();
		}
		
		public void SetValidationOptions(int value)
		{
			xadesVerifier.dr(value);
		}
		
		public bool GetIgnoreChainValidationErrors()
		{
			return xadesVerifier.cH();
		}
		
		public void SetIgnoreChainValidationErrors(bool value)
		{
			xadesVerifier.dm(value);
		}
		
		public int GetRevocationCheck()
		{
			return xadesVerifier.cq();
		}
		
		public void SetRevocationCheck([DX("RevocationCheckOption")] int value)
		{
			xadesVerifier.dh(value);
		}
		
		public bool GetCheckTrustedLists()
		{
			return xadesVerifier.cl();
		}
		
		public void SetCheckTrustedLists(bool value)
		{
			xadesVerifier.dt(value);
		}
		
		public lX GetKnownCertificates()
		{
			return xadesVerifier.S();
		}
		
		public void SetKnownCertificates(lX value)
		{
			xadesVerifier.O(value);
		}
		
		public lX GetTrustedCertificates()
		{
			return xadesVerifier.cc();
		}
		
		public void SetTrustedCertificates(lX value)
		{
			xadesVerifier.j(value);
		}
		
		public lX GetBlockedCertificates()
		{
			return xadesVerifier.ct();
		}
		
		public void SetBlockedCertificates(lX value)
		{
			xadesVerifier.x(value);
		}
		
		public lN GetKnownOCSPs()
		{
			return xadesVerifier.cO();
		}
		
		public void SetKnownOCSPs(lN value)
		{
			xadesVerifier.I(value);
		}
		
		public lU GetKnownCRLs()
		{
			return xadesVerifier.cJ();
		}
		
		public void SetKnownCRLs(lU value)
		{
			xadesVerifier.Z(value);
		}
		
		public bool GetIsXAdES()
		{
			return xadesVerifier.Lk();
		}
		
		public int GetXAdESVersion()
		{
			return xadesVerifier.Lm();
		}
		
		public void SetXAdESVersion([DX("XAdESVersionEnum")] int value)
		{
			xadesVerifier.JX(value);
		}
		
		public int GetXAdESForm()
		{
			return xadesVerifier.LA();
		}
		
		public string GetSignatureId()
		{
			return xadesVerifier.LO();
		}
		
		public string GetSignerLocation()
		{
			return xadesVerifier.LF();
		}
		
		public string GetSignerRole()
		{
			return xadesVerifier.LR();
		}
		
		public string GetQualifiedStatus()
		{
			return xadesVerifier.cb();
		}
		
		public int GetChainValidationResult()
		{
			return xadesVerifier.cf();
		}
		
		public int GetSignatureValidationResult()
		{
			return xadesVerifier.cy();
		}
		
		public int GetSignatureCount()
		{
			return xadesVerifier.LQ().N();
		}
		
		public lX GetCertificates()
		{
			return xadesVerifier.LV();
		}
		
		public lN GetOCSPs()
		{
			return xadesVerifier.Ln();
		}
		
		public lU GetCRLs()
		{
			return xadesVerifier.Lb();
		}
		
		public mA GetSigningCertificate()
		{
			return xadesVerifier.LH();
		}
		
		public bool GetContainsLongTermInfo()
		{
			return xadesVerifier.Lx();
		}
		
		public lW GetTimestamps()
		{
			return xadesVerifier.LU();
		}
		
		public string GetSigningTime()
		{
			return xadesVerifier.Lz();
		}
		
		public string GetEntityLabel()
		{
			return xadesVerifier.PC();
		}
		
		public byte[] GetSignatureBytes()
		{
			return xadesVerifier.PP();
		}
		
		public string GetHashAlgorithm()
		{
			return xadesVerifier.PI();
		}
		
		public string GetIssuerRdn()
		{
			return xadesVerifier.Ps();
		}
		
		public string GetPolicyHash()
		{
			return xadesVerifier.Pd();
		}
		
		public string GetPolicyHashAlgorithm()
		{
			return xadesVerifier.Pg();
		}
		
		public string GetPolicyId()
		{
			return xadesVerifier.Pe();
		}
		
		public string GetPolicyUri()
		{
			return xadesVerifier.PY();
		}
		
		public string GetSerialNumber()
		{
			return xadesVerifier.PV();
		}
		
		public string GetProductionPlace()
		{
			return xadesVerifier.PH();
		}
		
		public void SetProductionPlace(string value)
		{
			xadesVerifier.Ju(value);
		}
		
		public string GetClaimedRoles()
		{
			return xadesVerifier.PU();
		}
		
		public void SetClaimedRoles(string value)
		{
			xadesVerifier.JH(value);
		}
		
		public string GetSignerAttributes()
		{
			return xadesVerifier.Px();
		}
		
		public void SetSignerAttributes(string value)
		{
			xadesVerifier.Jf(value);
		}
		
		public Wm GetProxySettings()
		{
			return xadesVerifier.cv();
		}
		
		public WE GetSocketSettings()
		{
			return xadesVerifier.cR();
		}
		
		public Wf GetTLSSettings()
		{
			return xadesVerifier.cp();
		}
		
		public lX GetAdditionalCertificates()
		{
			return xadesVerifier.N();
		}
		
		public void SetAdditionalCertificates(lX value)
		{
			xadesVerifier.g(value);
		}
		
		public lX GetChainCertificates()
		{
			return ((ls) xadesVerifier).x();
		}
		
		public string GetAdditionalInfo()
		{
			return this.additionalInfo;
		}
		
		public void SetAdditionalInfo(string value)
		{
			additionalInfo = value;
		}
		
		/// <summary>
		/// Without efi the getter returns true and the setter drops the value, so a WriteBOM set
		/// before efi exists is not kept.
		/// </summary>
		public bool GetWriteBom()
		{
			if (this.efi != null)
				return this.efi.WriteBOM;
			else
				return true;
		}
		
		public void SetWriteBom(bool value)
		{
			if (this.efi != null)
				this.efi.WriteBOM = value;
		}
		
		protected override string td(string name)
		{
			SoapVerifier tthis = this;
			// Names recognised by xadesVerifier.tQ take priority over the two local cases.
			// WriteBOM and RemoveSignature are matched with StringEquals and true, and all
			// remaining names go to base.td.
			if (tthis.xadesVerifier.tQ(name))
				return tthis.xadesVerifier.tX(name);
			else if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true))
				return tthis.oB().oi(tthis.WriteBom);
			else if (SBStrUtils.__Global.StringEquals(name, "RemoveSignature", true))
				return tthis.oB().oi(tthis.efz);
			else
				return base.td(name);
		}
		
		protected override void s(string name, string value)
		{
			SoapVerifier tthis = this;
			// Setting mirrors td: xadesVerifier first, then WriteBOM and RemoveSignature (efz),
			// each read through oB().b with the current value as the second argument, then base.s.
			if (tthis.xadesVerifier.tQ(name))
				tthis.xadesVerifier.to(name, value);
			else if (SBStrUtils.__Global.StringEquals(name, "WriteBOM", true))
				tthis.WriteBom = tthis.oB().b(value, tthis.WriteBom);
			else if (SBStrUtils.__Global.StringEquals(name, "RemoveSignature", true))
				tthis.efz = tthis.oB().b(value, tthis.efz);
			else
				base.s(name, value);
		}
		
		public SoapVerifier(object owner, object context) : base(owner, context)
		{
			// po runs first so efh is assigned from owner before the verifier is built.
			po(owner);
			xadesVerifier = new vXm();
			// Eleven xadesVerifier callbacks are bound to the On... forwarders, each through its
			// own delegate type.
			xadesVerifier.Jv(new vXQ(this.OnTimestampFound));
			xadesVerifier.Jl(new vXi(this.OnTimestampValidated));
			xadesVerifier.Jw(new vXE(this.OnChainValidated));
			xadesVerifier.Js(new vXD(this.OnStoreCertificate));
			xadesVerifier.JD(new vXA(this.OnStoreCRL));
			xadesVerifier.Jz(new vXZ(this.OnStoreOCSPResponse));
			xadesVerifier.Xc(new vXg(this.OnRetrieveCertificate));
			xadesVerifier.XJ(new vXT(this.OnRetrieveCRL));
			xadesVerifier.XX(new vXJ(this.OnRetrieveOCSPResponse));
			xadesVerifier.H(new lP(this.OnTLSCertValidate));
			xadesVerifier.XO(new vNc(this.OnTimestampRequest));
			// Defaults are no output file, no output stream and no loaded message, so uW uses the
			// outputBytes path unless the caller sets an output.
			outputFile = "";
			this.outputStream = null;
			additionalInfo = "";
			messageLoaded = false;
		}
		
		public override void oh()
		{
			SoapVerifier tthis = this;
			// xadesVerifier goes through Di.L by reference and takes back what it returns before
			// base.oh runs.
			object verifierObject = tthis.xadesVerifier;
			Di.L(ref verifierObject);
			tthis.xadesVerifier = (vXm) verifierObject;
			base.oh();
		}
		
		[fZ("AddTimestamp")]
		public void AddTimestamp(int index, string timestampServer)
		{
			SoapVerifier tthis = this;
			// If LoadMessage throws, nothing is saved. When it returns early because efy is set,
			// messageLoaded keeps its previous value, and that value decides whether oz and uW
			// run.
			tthis.LoadMessage();
			tthis.xadesVerifier.A(index, timestampServer);
			if (tthis.messageLoaded)
			{
				tthis.xadesVerifier.oz();
				tthis.uW();
			}
		}
		
		[fZ("AddValidationDataRefs")]
		public void AddValidationDataRefs()
		{
			SoapVerifier tthis = this;
			tthis.LoadMessage();
			((ll) tthis.xadesVerifier).O();
			tthis.xadesVerifier.Ld();
			if (tthis.messageLoaded)
			{
				tthis.xadesVerifier.oz();
				tthis.uW();
			}
		}
		
		[fZ("AddValidationDataValues")]
		public void AddValidationDataValues()
		{
			SoapVerifier tthis = this;
			tthis.LoadMessage();
			((ll) tthis.xadesVerifier).O();
			tthis.xadesVerifier.Lg();
			if (tthis.messageLoaded)
			{
				tthis.xadesVerifier.oz();
				tthis.uW();
			}
		}
		
		[fZ("AddTimestampValidationData")]
		public void AddTimestampValidationData()
		{
			SoapVerifier tthis = this;
			tthis.LoadMessage();
			((ll) tthis.xadesVerifier).O();
			tthis.xadesVerifier.LJ();
			if (tthis.messageLoaded)
			{
				tthis.xadesVerifier.oz();
				tthis.uW();
			}
		}
		
		/// <summary>
		/// These protected [Dv] properties wrap the Get/Set methods above without adding logic.
		/// </summary>
		[Dv]
		protected string SigningTime
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetSigningTime();
			}
		}
		
		[Dv]
		protected string EntityLabel
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetEntityLabel();
			}
		}
		
		[Dv]
		protected byte[] SignatureBytes
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetSignatureBytes();
			}
		}
		
		[Dv]
		protected string HashAlgorithm
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetHashAlgorithm();
			}
		}
		
		[Dv]
		protected string IssuerRdn
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetIssuerRdn();
			}
		}
		
		[Dv]
		protected string PolicyHash
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetPolicyHash();
			}
		}
		
		[Dv]
		protected string PolicyHashAlgorithm
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetPolicyHashAlgorithm();
			}
		}
		
		[Dv]
		protected string PolicyId
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetPolicyId();
			}
		}
		
		[Dv]
		protected string PolicyUri
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetPolicyUri();
			}
		}
		
		[Dv]
		protected string SerialNumber
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetSerialNumber();
			}
		}
		
		[Dv]
		protected string ProductionPlace
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetProductionPlace();
			}
			set
			{
				SoapVerifier tthis = this;
				tthis.SetProductionPlace(value);
			}
		}
		
		[Dv]
		protected string ClaimedRoles
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetClaimedRoles();
			}
			set
			{
				SoapVerifier tthis = this;
				tthis.SetClaimedRoles(value);
			}
		}
		
		[Dv]
		protected string SignerAttributes
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetSignerAttributes();
			}
			set
			{
				SoapVerifier tthis = this;
				tthis.SetSignerAttributes(value);
			}
		}
		
		[Dv]
		protected int ValidationOptions
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetValidationOptions();
			}
			set
			{
				SoapVerifier tthis = this;
				tthis.SetValidationOptions(value);
			}
		}
		
		[Dv]
		protected bool IgnoreChainValidationErrors
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetIgnoreChainValidationErrors();
			}
			set
			{
				SoapVerifier tthis = this;
				tthis.SetIgnoreChainValidationErrors(value);
			}
		}
		
		[Dv]
		protected bool WriteBom
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetWriteBom();
			}
			set
			{
				SoapVerifier tthis = this;
				tthis.SetWriteBom(value);
			}
		}
		
		/// <summary>
		/// Gives the same value as GetIsXAdES, which uv and uf consult; LoadMessage calls
		/// xadesVerifier.Lk() directly for the same check.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsXAdES()
		{
			SoapVerifier tthis = this;
			return tthis.GetIsXAdES();
		}
		
		[DX("XAdESVersionEnum")]
		public int XAdESVersion
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetXAdESVersion();
			}
			set
			{
				SoapVerifier tthis = this;
				tthis.SetXAdESVersion(value);
			}
		}
		
		[DX("XAdESFormEnum")]
		public int XAdESForm
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetXAdESForm();
			}
		}
		
		[DX("RevocationCheckOption")]
		public int RevocationCheck
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetRevocationCheck();
			}
			set
			{
				SoapVerifier tthis = this;
				tthis.SetRevocationCheck(value);
			}
		}
		
		[DX("ChainValidity")]
		public int ChainValidationResult
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetChainValidationResult();
			}
		}
		
		[DX("QualifiedStatus")]
		public string QualifiedStatus
		{
			get
			{
				SoapVerifier tthis = this;
				return tthis.GetQualifiedStatus();
			}
		}
		
		/// <summary>
		/// Returns the shared SoapVerifierClassRef.Instance, on which td and s also call oi and b
		/// for WriteBOM and RemoveSignature.
		/// </summary>
		public override Dr.Az oB()
		{
			return SoapVerifierClassRef.Instance;
		}
	}
}

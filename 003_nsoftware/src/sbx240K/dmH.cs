using System;
using System.Windows.Forms;
using System.IO;
namespace sbx240K
{
	/// <summary>
	/// Component core that owns the server objects, the certificate storages and the TLS objects
	/// used for HTTPS timestamp requests; the constructor and ve both end in Reset, and vo releases
	/// everything.
	/// </summary>
	public class dmH : zw
	{
		#region Fields
		/// <summary>
		/// Host that receives the Fire... events; only AssignStorageClass sets it, and only when
		/// lpMain is a dmf.
		/// </summary>
		private dmf component;
		protected SBDCServer.TElDCStandardServer server;
		protected SBDCServer.TElDCServerPKCS1RequestSignatureHandler pkcs1Handler;
		protected SBDCServer.TElDCServerPSKRequestSignatureHandler pskHandler;
		protected SBDCPKI.TElDCX509SignOperationHandler x509Handler;
		protected SBDCCMS.TElDCCMSSignOperationHandler cmsHandler;
		/// <summary>
		/// Survives Reset, which calls its J() instead of replacing it. Its Ju() value picks the
		/// signing path: 2 turns on remote signing in be, 4 makes responses JSON, 3 and 4 route
		/// hashes and signatures through dda in SignExternal, 0 and 1 make a failed external match
		/// fatal, and 1 makes SignExternal return Qe.u() without asking the host.
		/// </summary>
		protected ddJ externalCrypto;
		/// <summary>
		/// Set by BeginProcess in be, passed to every EndProcess call of that run, and released in
		/// be's outer finally block.
		/// </summary>
		protected SBDCServer.TElDCServerRequest request;
		/// <summary>
		/// Holds one be call's certificate storage, which is a memory, file, Windows system or
		/// PKCS#11 storage depending on PrepareStorage; UnprepareStorage releases it and sets it to
		/// null.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage storage;
		/// <summary>
		/// When not null, PrepareStorage returns at once, and SetMergedStorage and Match use this
		/// storage in place of storage.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage mergedStorage;
		protected bool requireDefinedSignCert;
		/// <summary>
		/// The format number from DetectCertFileFormat, stored only after UpdateStorage has loaded
		/// the file without error.
		/// </summary>
		protected int storageFormat;
		protected SBCryptoProvPKCS11.TElPKCS11CryptoProvider pkcs11Provider;
		protected string storageProtocol;
		protected string storageURL;
		protected string dataURL;
		protected string goURL;
		protected string sessionID;
		protected string tokenName;
		protected string tokensLibraries;
		protected ddf signingCertificate;
		/// <summary>
		/// The list this object owns; signingChain is either this same list or null.
		/// </summary>
		protected ddH signingChainList;
		protected ddH signingChain;
		/// <summary>
		/// When non-empty, ReadNeeded returns it for every password prompt (PEM, PFX, PKCS#11)
		/// without asking the host.
		/// </summary>
		protected string password;
		/// <summary>
		/// Reset sets all four flags to true, and SBDCStandardServerParametersReceived can change
		/// them; PrepareStorage checks allowOSStorage, allowFileStorage and allowTokenStorage
		/// before it opens a system, file or PKCS#11 source.
		/// </summary>
		protected bool allowOSStorage;
		protected bool allowWindowsStorage;
		protected bool allowTokenStorage;
		protected bool allowFileStorage;
		protected string inputData;
		protected string outputData;
		protected int inputEncoding;
		protected int outputEncoding;
		protected string signingTime;
		protected string commonName;
		protected string keyID;
		/// <summary>
		/// Cleared at the start of be and set by the PSK callbacks; when non-empty it is reported
		/// to the host in place of keyID.
		/// </summary>
		protected string foundKeyID;
		protected string keyUsage;
		protected string fingerprint;
		/// <summary>
		/// The preset criteria are copied into commonName, keyID, keyUsage, fingerprint and
		/// storeType at each be call. If any preset is non-empty, a missing signing certificate is
		/// an error and the external lookup is not tried.
		/// </summary>
		protected string presetCommonName;
		protected string presetKeyID;
		protected string presetKeyUsage;
		protected string presetFingerprint;
		protected string storeType;
		protected string presetStoreType;
		protected string customData;
		protected string schemeParams;
		protected string policyID;
		protected string policyHashAlgorithm;
		protected string policyHash;
		protected string policyURI;
		/// <summary>
		/// sigAlgorithm through fixedPSSParams are reset at the start of be, then filled by
		/// SBDCOperationHandlerX509BeforeSignRequest and SBDCOperationHandlerX509CertificatesFound.
		/// </summary>
		protected string sigAlgorithm;
		protected string sigAlgParams;
		protected string pssParams;
		protected bool usePSS;
		protected bool fixedPSSParams;
		/// <summary>
		/// True when be put the handlers into remote-signing mode;
		/// SBDCOperationHandlerX509CertificatesFound reads it to decide whether pssParams comes
		/// from the certificate.
		/// </summary>
		protected bool remoteSigning;
		protected string fingerprintAlgorithm;
		protected string tspHashAlgorithm;
		protected string tspReqPolicy;
		/// <summary>
		/// Reset sets it to 1; it is passed to the timestamp client's G before each HTTP request
		/// and after each timestamp error.
		/// </summary>
		protected int tspAttemptCount;
		/// <summary>
		/// Bit flags read in be and in the callbacks: 0x01 turns off RequireSignature, 0x02 and
		/// 0x04 turn off external signing for X.509 and CMS requests, 0x08 forces tspURL, 0x10 and
		/// 0x20 make the CMS handler ignore the request's signing time and PKCS#7 settings, and
		/// 0x40 sets AlwaysTimestampSigs. Example: 0x0A turns off external X.509 signing and makes
		/// CMS timestamps always use tspURL.
		/// </summary>
		protected int options;
		protected string tspURL;
		/// <summary>
		/// Reset creates it again each time; CreateTimestampClient returns this one instance for
		/// every http, https or virtual URL.
		/// </summary>
		protected Ja tspClient;
		protected aY tlsClient;
		protected @as tlsParameters;
		protected aw tlsServerAuthentication;
		/// <summary>
		/// Reset rebuilds it over tlsParameters, tlsClient and tlsServerAuthentication; those three
		/// objects are reset in place, so they stay the same instances.
		/// </summary>
		protected ddL tlsHandler;
		/// <summary>
		/// Same pattern as signingChainList: tlsClientCertificates is either this list or null.
		/// </summary>
		protected ddH tlsClientCertList;
		protected ddH tlsClientCertificates;
		/// <summary>
		/// Filled by MCTLSClientValidateCertificate from the TLS server certificate and read
		/// through gz.
		/// </summary>
		protected ddH tlsServerChain;
		/// <summary>
		/// Filled from tlsClientCertificates once the host accepts the server certificate, then
		/// given to the TLS client as its client-certificate storage.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage tlsClientCertStorage;
		/// <summary>
		/// Reset by Reset and before each HTTPS timestamp request; Yi reads the TLS properties from
		/// it.
		/// </summary>
		protected zK tlsValidationInfo;
		#endregion
		
		#region Properties
		/// <summary>
		/// Reads from the current pskHandler; Reset creates a new handler, so a key ID or secret
		/// set before Reset or ve is lost.
		/// </summary>
		public string X()
		{
			return pskHandler.KeyID;
		}
		public void R(string value)
		{
			pskHandler.KeyID = value;
		}
		public string R()
		{
			return pskHandler.KeySecret;
		}
		public void F(string value)
		{
			pskHandler.KeySecret = value;
		}
		public string F()
		{
			return storageURL;
		}
		public void I(string value)
		{
			storageURL = value;
		}
		public string I()
		{
			return inputData;
		}
		public void c(string value)
		{
			inputData = value;
		}
		/// <summary>
		/// outputData has no setter here; ReadRequestContent writes it, or be writes it from the
		/// SignRequestExternal response.
		/// </summary>
		public string c()
		{
			return outputData;
		}
		public int y()
		{
			return inputEncoding;
		}
		/// <summary>
		/// A value of 2 makes be Base64-decode inputData before trimming it; any other value uses
		/// the text as given.
		/// </summary>
		public void y(int value)
		{
			inputEncoding = value;
		}
		public int gb()
		{
			return outputEncoding;
		}
		/// <summary>
		/// A value of 2 makes ReadRequestContent Base64-encode the response text before storing it
		/// in outputData.
		/// </summary>
		public void ge(int value)
		{
			outputEncoding = value;
		}
		public ddf gP()
		{
			return signingCertificate;
		}
		/// <summary>
		/// Hands the current certificate to Qe.G first; a new ddf is stored only when zs.dB(value)
		/// holds, and value's certificate is cloned into it instead of keeping value itself. Reset
		/// calls this with null.
		/// </summary>
		public void gg(ddf value)
		{
			System.Object tempRef_cert = signingCertificate;
			Qe.G(ref tempRef_cert);
			signingCertificate = (ddf) tempRef_cert;
			if (zs.dB(value))
			{
				signingCertificate = new ddf();
				value.fL().Clone((SBX509.TElX509Certificate) signingCertificate.fL(), true);
			}
		}
		public ddH gM()
		{
			return signingChain;
		}
		/// <summary>
		/// Does nothing when value is already signingChain or signingChainList. Otherwise the owned
		/// list is refilled from value through Ya, or it is cleared and signingChain becomes null
		/// when zs.dB(value) fails.
		/// </summary>
		public void gb(ddH value)
		{
			if ((object) value != (object) signingChain && (object) value != (object) signingChainList)
			{
				if (zs.dB(value))
				{
					signingChainList.Ya((QC) value);
					signingChain = signingChainList;
				}
				else
				{
					signingChainList.Clear();
					signingChain = null;
				}
			}
		}
		/// <summary>
		/// Has no setter; the same instance stays in place for this object's whole life.
		/// </summary>
		public ddJ gL()
		{
			return externalCrypto;
		}
		public string gQ()
		{
			return customData;
		}
		public void gU(string value)
		{
			customData = value;
		}
		public int gW()
		{
			return options;
		}
		public void gP(int value)
		{
			options = value;
		}
		public string gX()
		{
			return tspURL;
		}
		public void gM(string value)
		{
			tspURL = value;
		}
		public string gR()
		{
			return signingTime;
		}
		public void ga(string value)
		{
			signingTime = value;
		}
		/// <summary>
		/// These three objects are also the ones given to tlsHandler and, through LY.m, to each
		/// HTTPS timestamp client.
		/// </summary>
		public aY gF()
		{
			return tlsClient;
		}
		public @as gI()
		{
			return tlsParameters;
		}
		public aw gc()
		{
			return tlsServerAuthentication;
		}
		public ddH gy()
		{
			return tlsClientCertificates;
		}
		/// <summary>
		/// Unlike gb, this compares value only with tlsClientCertificates and not with the owned
		/// list.
		/// </summary>
		public void go(ddH value)
		{
			if ((object) value != (object) tlsClientCertificates)
				if (zs.dB(value))
				{
					tlsClientCertList.Ya((QC) value);
					tlsClientCertificates = tlsClientCertList;
				}
				else
				{
					tlsClientCertList.Clear();
					tlsClientCertificates = null;
				}
		}
		public ddH gz()
		{
			return tlsServerChain;
		}
		#endregion
		
		#region Handlers
		/// <summary>
		/// Tears down and rebuilds the server, the four handlers and the timestamp client, attaches
		/// each event to its callback, then clears lists and storages and restores every setting to
		/// its default. The constructor and ve call it, so values set directly on the old handlers
		/// do not carry over.
		/// </summary>
		private void Reset()
		{
			dmH _this = (dmH) this;
			
			System.Object tempRef_server;
			// On the first call, from the constructor, server and every handler field are null, so
			// nothing is passed to Qe.G.
			if (server != null)
			{
				tempRef_server = server;
				Qe.G(ref tempRef_server);
				server = (SBDCServer.TElDCStandardServer) tempRef_server;
			}
			server = new SBDCServer.TElDCStandardServer();
			
			// This is the default; be sets it again from options bit 0x01 before each request.
			server.SecurityParameters.RequireSignature = true;
			server.OnParametersReceived += new SBDCServer.TSBDCServerParametersReceivedEvent(SBDCStandardServerParametersReceived) ;
			
			System.Object tempRef_pkcs1Handler;
			if (pkcs1Handler != null)
			{
				tempRef_pkcs1Handler = pkcs1Handler;
				Qe.G(ref tempRef_pkcs1Handler);
				pkcs1Handler = (SBDCServer.TElDCServerPKCS1RequestSignatureHandler) tempRef_pkcs1Handler;
			}
			pkcs1Handler = new SBDCServer.TElDCServerPKCS1RequestSignatureHandler();
			
			// The requester's certificate is checked by
			// SBDCPKCS1RequestSignatureHandlerCertificateValidate before the handler accepts the
			// request signature.
			pkcs1Handler.OnCertificateValidate += new SBDCServer.TSBDCServerCertificateValidateEvent(SBDCPKCS1RequestSignatureHandlerCertificateValidate) ;
			server.AddRequestSignatureHandler(pkcs1Handler);
			
			System.Object tempRef_pskHandler;
			if (pskHandler != null)
			{
				tempRef_pskHandler = pskHandler;
				Qe.G(ref tempRef_pskHandler);
				pskHandler = (SBDCServer.TElDCServerPSKRequestSignatureHandler) tempRef_pskHandler;
			}
			pskHandler = new SBDCServer.TElDCServerPSKRequestSignatureHandler();
			
			// Both PSK events end in this class: the host provides the secret, and the reported
			// value is kept in foundKeyID.
			pskHandler.OnKeySecretNeeded += new SBDCServer.TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent(SBDCPSKRequestSignatureHandlerKeySecretNeeded) ;
			pskHandler.OnKeySecretFound += new SBDCServer.TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent(SBDCPSKRequestSignatureHandlerKeySecretFound) ;
			server.AddRequestSignatureHandler(pskHandler);
			
			System.Object tempRef_x509Handler;
			if (x509Handler != null)
			{
				tempRef_x509Handler = x509Handler;
				Qe.G(ref tempRef_x509Handler);
				x509Handler = (SBDCPKI.TElDCX509SignOperationHandler) tempRef_x509Handler;
			}
			x509Handler = new SBDCPKI.TElDCX509SignOperationHandler();
			
			// The four X.509 callbacks form the signing flow: decide on external signing, get
			// certificates, sign remotely when needed, and report completion.
			x509Handler.OnBeforeSignRequest += new SBDCServer.TSBDCBeforeSignRequestEvent(SBDCOperationHandlerX509BeforeSignRequest) ;
			x509Handler.OnSignRequestComplete += new SBDCServer.TSBDCSignRequestCompleteEvent(SBDCOperationHandlerX509SignRequestComplete) ;
			x509Handler.OnRemoteSign += new SBDCServer.TSBDCRemoteSignEvent(SBDCOperationHandlerX509RemoteSign) ;
			x509Handler.OnCertificatesFound += new SBDCServer.TSBDCCertificatesFoundEvent(SBDCOperationHandlerX509CertificatesFound) ;
			server.AddOperationHandler(x509Handler);
			
			System.Object tempRef_cmsHandler;
			if (cmsHandler != null)
			{
				tempRef_cmsHandler = cmsHandler;
				Qe.G(ref tempRef_cmsHandler);
				cmsHandler = (SBDCCMS.TElDCCMSSignOperationHandler) tempRef_cmsHandler;
			}
			cmsHandler = new SBDCCMS.TElDCCMSSignOperationHandler();
			
			// The CMS handler shares the X.509 callbacks, which tell the two apart by the sender's
			// type; only the CMS handler gets OnCMSPrepared and OnTSPClientNeeded.
			cmsHandler.OnBeforeSignRequest += new SBDCServer.TSBDCBeforeSignRequestEvent(SBDCOperationHandlerX509BeforeSignRequest) ;
			cmsHandler.OnSignRequestComplete += new SBDCServer.TSBDCSignRequestCompleteEvent(SBDCOperationHandlerX509SignRequestComplete) ;
			cmsHandler.OnRemoteSign += new SBDCServer.TSBDCRemoteSignEvent(SBDCOperationHandlerX509RemoteSign) ;
			cmsHandler.OnCertificatesFound += new SBDCServer.TSBDCCertificatesFoundEvent(SBDCOperationHandlerX509CertificatesFound) ;
			cmsHandler.OnCMSPrepared += new SBDCCMS.TSBDCCMSPreparedEvent(SBDCOperationHandlerCMSCMSPrepared) ;
			cmsHandler.OnTSPClientNeeded += new SBDCCMS.TSBDCCMSTSPClientNeededEvent(SBDCOperationHandlerCMSTSPClientNeeded) ;
			server.AddOperationHandler(cmsHandler);
			
			System.Object tempRef_tspClient;
			if (tspClient != null)
			{
				tempRef_tspClient = tspClient;
				Qe.G(ref tempRef_tspClient);
				tspClient = (Ja) tempRef_tspClient;
			}
			tspClient = new Ja();
			// The delegate given to F runs TSPClientHTTP_HTTPBeforeProcessRequest before each HTTP
			// timestamp request.
			tspClient.F(new Jn(TSPClientHTTP_HTTPBeforeProcessRequest));
			tspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(TSPClientTimestampNeeded) ;
			tspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(TSPClientTSPError) ;
			
			// These objects are reset in place rather than replaced, so references already
			// returned by gF, gI and gc stay valid; tlsHandler is then rebuilt over them.
			tlsClient.Jb();
			tlsParameters.dH();
			tlsServerAuthentication.LW();
			
			System.Object tempRef_tlsHandler;
			if (tlsHandler != null)
			{
				tempRef_tlsHandler = tlsHandler;
				Qe.G(ref tempRef_tlsHandler);
				tlsHandler = (ddL) tempRef_tlsHandler;
			}
			tlsHandler = new ddL(tlsParameters, tlsClient, tlsServerAuthentication, null);
			
			// The owned lists are cleared but not replaced; signingChain and tlsClientCertificates
			// keep pointing at them unless a setter nulled them.
			signingChainList.Clear();
			externalCrypto.J();
			tlsClientCertList.Clear();
			tlsServerChain.Clear();
			tlsClientCertStorage.Clear();
			tlsValidationInfo.Jr();
			// Passes null to gg, so the current signing certificate goes through Qe.G.
			_this.gg(null);
			request = null;
			// Releases any storage, PKCS#11 provider and merged storage left over from a previous
			// request.
			_this.UnprepareStorage();
			_this.UnprepareStorageCertificate();
			
			inputData = SBStrUtils.__Global.EmptyString;
			outputData = SBStrUtils.__Global.EmptyString;
			inputEncoding = 0;
			outputEncoding = 0;
			
			allowOSStorage = true;
			allowWindowsStorage = true;
			allowTokenStorage = true;
			allowFileStorage = true;
			
			storageProtocol = SBStrUtils.__Global.EmptyString;
			storageURL = SBStrUtils.__Global.EmptyString;
			dataURL = SBStrUtils.__Global.EmptyString;
			goURL = SBStrUtils.__Global.EmptyString;
			sessionID = SBStrUtils.__Global.EmptyString;
			tokenName = SBStrUtils.__Global.EmptyString;
			tokensLibraries = SBStrUtils.__Global.EmptyString;
			password = SBStrUtils.__Global.EmptyString;
			
			policyID = "";
			policyHashAlgorithm = "";
			policyHash = "";
			policyURI = "";
			
			commonName = SBStrUtils.__Global.EmptyString;
			keyID = SBStrUtils.__Global.EmptyString;
			keyUsage = SBStrUtils.__Global.EmptyString;
			fingerprint = SBStrUtils.__Global.EmptyString;
			storeType = SBStrUtils.__Global.EmptyString;
			
			presetCommonName = SBStrUtils.__Global.EmptyString;
			presetKeyID = SBStrUtils.__Global.EmptyString;
			presetKeyUsage = SBStrUtils.__Global.EmptyString;
			presetFingerprint = SBStrUtils.__Global.EmptyString;
			presetStoreType = SBStrUtils.__Global.EmptyString;
			schemeParams = SBStrUtils.__Global.EmptyString;
			
			requireDefinedSignCert = false;
			remoteSigning = false;
			
			sigAlgorithm = "";
			sigAlgParams = "";
			pssParams = "";
			
			usePSS = false;
			fixedPSSParams = false;
			
			tspHashAlgorithm = "";
			this.tspReqPolicy = "";
			// One attempt is the default; setting TspAttemptCount through q changes it.
			tspAttemptCount = 1;
			
			customData = "";
			options = 0;
		}
		
		#endregion
		
		#region Methods
		/// <summary>
		/// Loads a certificate file into a new memory storage. DetectCertFileFormat picks the
		/// loader: 1 loads a single certificate with LoadFromFileAuto, 2 is PEM and 3 is PFX (both
		/// take a password from ReadNeeded), 4 is PKCS#7, and any other value raises the
		/// unsupported-format error. On an exception the storage goes through Qe.G; a Qr is
		/// rethrown as it is, and any other exception goes to zs.u.
		/// </summary>
		protected void UpdateStorage(string _URL)
		{
			dmH _this = (dmH) this;
			
			storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
			
			try
			{
				int URLFormat = SBX509.TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(_URL);
				int res = 0;
				switch (URLFormat)
				{
					case 1:
					{
						System.Object tempRef_cert;
						SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase) null);
						try
						{
							// The loader gets an empty password, so this branch asks ReadNeeded
							// for nothing.
							res = cert.LoadFromFileAuto(_URL, "");
							if (res == 0)
								storage.Add(cert, false);
							else
								Qe.y(0x1100004, "Unsupported certificate storage format");
						}
						finally
						{
							tempRef_cert = cert;
							Qe.G(ref tempRef_cert);
							cert = (SBX509.TElX509Certificate) tempRef_cert;
						}
						break;
					}
					
					case 2:
					{
						// The password is fetched before the stream opens; ReadNeeded returns the
						// password field if it is set and otherwise asks OnPasswordNeeded.
						string pwd = _this.ReadNeeded("Read password for PEM file", _URL);
						System.IO.Stream s = Qe.vG(_URL);
						try
						{
							res = storage.LoadFromStreamPEM(s, pwd, 0);
						}
						finally
						{
							System.Object tempRef_s;
							tempRef_s = s;
							Qe.G(ref tempRef_s);
							s = (System.IO.Stream) tempRef_s;
						}
						break;
					}
					
					case 3:
					{
						string pwd = _this.ReadNeeded("Read password for PFX file", _URL);
						System.IO.Stream s = Qe.vG(_URL);
						try
						{
							res = storage.LoadFromStreamPFX(s, pwd, 0);
						}
						finally
						{
							System.Object tempRef_s;
							tempRef_s = s;
							Qe.G(ref tempRef_s);
							s = (System.IO.Stream) tempRef_s;
						}
						break;
					}
					
					case 4:
					{
						System.IO.Stream s = Qe.vG(_URL);
						try
						{
							res = storage.LoadFromStreamPKCS7(s, 0);
						}
						finally
						{
							System.Object tempRef_s;
							tempRef_s = s;
							Qe.G(ref tempRef_s);
							s = (System.IO.Stream) tempRef_s;
						}
						break;
					}
					default: 
						Qe.y(0x1100004, "Unsupported certificate storage format");
						break;
				}
				
				// A nonzero result from any loader is raised with that result as the error code.
				if (res != 0)
					Qe.y(res, "Failed to load the certificate storage");
				
				// storageFormat and storeType change only after the file has loaded without error.
				storageFormat = URLFormat;
				storeType = "file";
			}
			catch (Qr)
			{
				System.Object tempRef_storage;
				tempRef_storage = storage;
				Qe.G(ref tempRef_storage);
				storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				throw  ;
			}
			catch (System.Exception e)
			{
				System.Object tempRef_storage;
				tempRef_storage = storage;
				Qe.G(ref tempRef_storage);
				storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				zs.u(e, "Failed to load the certificate storage");
			}
			
		}
		
		protected void UpdateWindowsStorage(string _URL)
		{
			string _protocol = null;
			string _userName = null;
			string _password = null;
			string _host = null;
			string _docDir = null;
			string _fileName = null;
			string _parameters = null;
			ushort _port = 0;
			
			// The scheme prefix is put back so that ParseURL can split the rest into user,
			// password, host, path and parameters.
			string url = "system://" + _URL;
			SBStrUtils.__Global.ParseURL(url, true, ref _protocol, ref _userName, ref _password, 
				ref _host, ref _port, ref _docDir, ref _fileName, ref _parameters);
			SBWinCertStorage.TSBStorageAccessType atype = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
			
			if (_userName == "" || _userName == "currentuser")
				atype = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
			else
				if (_userName == "localmachine")
					atype = SBWinCertStorage.TSBStorageAccessType.atLocalMachine;
				else
					if (_userName == "currentservice")
						atype = SBWinCertStorage.TSBStorageAccessType.atCurrentService;
					else
						Qe.y(0x1100006, "Unsupported user: " + _userName);
			
			string _storeName = "";
			
			// Each '&'-separated pair is handled once. A pair such as cn=My%20Cert sets commonName
			// to "My Cert" after URLDecode.
			string[] parameters = SBStrUtils.__Global.StringSplit(_parameters, '&', true);
			int _idx0 = 0;
			// _idx1 starts at the last index, which is -1 when there are no parameters, so the
			// do-while runs only for one or more items; it is then raised by one to act as the
			// stop value. The other loops in this class use the same pattern.
			int _idx1 = (parameters != null ? ((System.Array) parameters).Length : 0) - 1;
			if (_idx0 <= _idx1)
			{
				_idx1 ++;
				string param;
				string value;
				do 
				{
					// A token with no '=' is taken as a name with an empty value.
					if (!SBStrUtils.__Global.StringSplitPV(parameters[_idx0], out param, out value, '='))
					{
						param = parameters[_idx0];
						value = "";
					}
					
					if (param == "store")
						_storeName = value;
					else
						if (param == "cn")
							commonName = SBEncoding.__Global.URLDecode(value, false);
						else
							if (param == "keyid")
								keyID = SBEncoding.__Global.URLDecode(value, false);
							else
								if (param == "keyusage")
									keyUsage = SBEncoding.__Global.URLDecode(value, false);
								else
									if (param == "fingerprint")
										fingerprint = SBEncoding.__Global.URLDecode(value, false);
					_idx0 ++;
				}
				while (_idx0 != _idx1);
			}
			
			string sname = _storeName;
			// When the URL names no store, "MY" is used.
			if ((((System.String) sname) == null?0:sname.Length) == 0)
				_storeName = "MY";

			storage = new SBWinCertStorage.TElWinCertStorage((SBBaseClasses.TSBComponentBase) null);
			try
			{
				((SBWinCertStorage.TElWinCertStorage) storage).AccessType = atype;
				((SBWinCertStorage.TElWinCertStorage) storage).SystemStores.Add(_storeName);
				
				storeType = "system";
			}
			catch (Qr)
			{
				System.Object tempRef_storage;
				tempRef_storage = storage;
				Qe.G(ref tempRef_storage);
				storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				throw  ;
			}
			catch (System.Exception e)
			{
				System.Object tempRef_storage;
				tempRef_storage = storage;
				Qe.G(ref tempRef_storage);
				storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				zs.u(e, "Failed to load the certificate storage");
			}
			
		}
		
		protected void UpdatePKCS11Storage(string _URL)
		{
			dmH _this = (dmH) this;
			string _protocol = null;
			string _userName = null;
			string _password = null;
			string _host = null;
			string _docDir = null;
			string _fileName = null;
			string _parameters = null;
			ushort _port = 0;
			
			string url = "pkcs11://" + _URL;
			SBStrUtils.__Global.ParseURL(url, true, ref _protocol, ref _userName, ref _password, 
				ref _host, ref _port, ref _docDir, ref _fileName, ref _parameters);
			int sotype = 1;
			if (_userName == "" || _userName == "user")
				sotype = 1;
			else
				if (_userName == "so" || _userName == "admin")
					sotype = 0;
				else
					Qe.y(0x1100006, "Unsupported user: " + _userName);
			
			// By default slot -1 means the first slot that has a token; sessions are read-only and
			// deep key lookup is off.
			int _slotNumber = -1;
			bool _readOnly = true;
			bool _deepKeyLookup = false;
			
			string param = _parameters;
			// The leading '?' is removed so the first parameter name matches.
			if (SBStrUtils.__Global.StringStartsWith(param, "?"))
				param = SBStrUtils.__Global.StringSubstring(param, 1);
			
			string[] arr = SBStrUtils.__Global.StringSplit(param, '&', true);
			int _idx0 = 0;
			int _idx1 = (arr != null ? ((System.Array) arr).Length : 0) - 1;
			if (_idx0 <= _idx1)
			{
				_idx1 ++;
				string p;
				string value;
				do 
				{
					if (!SBStrUtils.__Global.StringSplitPV(arr[_idx0], out p, out value, '='))
					{
						p = arr[_idx0];
						value = "";
					}
					
					if (p == "slot")
						_slotNumber = SBStrUtils.__Global.StrToIntDef(value, -1);
					else
						if (p == "readonly")
							_readOnly = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
						else
							if (p == "cn")
								commonName = SBEncoding.__Global.URLDecode(value, false);
							else
								if (p == "keyid")
									keyID = SBEncoding.__Global.URLDecode(value, false);
								else
									if (p == "keyusage")
										keyUsage = SBEncoding.__Global.URLDecode(value, false);
									else
										if (p == "fingerprint")
											fingerprint = SBEncoding.__Global.URLDecode(value, false);
										else
											if (p == "deepkeylookup")
												_deepKeyLookup = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
					_idx0 ++;
				}
				while (_idx0 != _idx1);
			}
			
			bool isWinPlatform = false;
			try
			{
				isWinPlatform = System.Environment.OSVersion.Platform == System.PlatformID.Win32NT || System.Environment.OSVersion.Platform == System.PlatformID.Win32S || System.Environment.OSVersion.Platform == System.PlatformID.Win32Windows || System.Environment.OSVersion.Platform == System.PlatformID.WinCE;
			}
			catch (System.Exception) {}
			string tempStr;
			// On Windows the path's slashes are normalized, and the first character is dropped
			// when the character at position Qe.d() is a slash or backslash.
			if (isWinPlatform)
			{
				tempStr = _docDir;
				string sname = tempStr;
				if ((((System.String) sname) == null?0:sname.Length) > 0)
				{
					tempStr = SBStrUtils.__Global.PathNormalizeSlashes(tempStr);
					if (tempStr[Qe.d()] == '/' || tempStr[Qe.d()] == '\\')
						tempStr = SBStrUtils.__Global.StringSubstring(tempStr, 1);
				}
			}
			else
				tempStr = _docDir;
			string sname2 = tempStr;
			bool flag;
			// When the character at Length - Qe.s() is a separator, the last character of the path
			// is cut off.
			if ((((System.String) sname2) == null?0:sname2.Length) > 0)
				flag = tempStr[((((System.String) tempStr) == null?0:tempStr.Length) - Qe.s())] == '/' || tempStr[((((System.String) tempStr) == null?0:tempStr.Length) - Qe.s())] == '\\';
			else
				flag = false;
			if (flag)
				tempStr = SBStrUtils.__Global.StringSubstring(tempStr, 0, ((((System.String) tempStr) == null?0:tempStr.Length) - 1));
			// Unless Qe.vR holds for the path, it is URL-decoded, so %20 becomes a space in the
			// module file name.
			if (!Qe.vR(tempStr))
				tempStr = SBEncoding.__Global.URLDecode(tempStr, false);
			pkcs11Provider = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
			storage = new SBPKCS11CertStorage.TElPKCS11CertStorage((SBBaseClasses.TSBComponentBase) null);
			try
			{
				((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).CryptoProvider = pkcs11Provider;
				((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).DLLName = tempStr;
				// Deep key lookup ORs 2048 into PKCS11Options; this must happen before Open.
				if (_deepKeyLookup)
					((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).PKCS11Options = ((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).PKCS11Options | 2048;
				((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).Open();
				// With slot -1 the first slot whose TokenPresent is true is chosen. With an
				// explicit number, that index is chosen even if it has no token, and the check
				// below then rejects it. Example: three slots, token only in slot 2: no parameter
				// gives 2, and slot=1 gives 1 and then the empty-slot error.
				int slotIdx = -1;
				int _idx00 = 0;
				int _idx11 = ((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).Module.SlotCount - 1;
				if (_idx00 <= _idx11)
				{
					_idx11 ++;
					do 
					{
						if ((_slotNumber == -1 && ((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).Module.get_Slot(_idx00).TokenPresent) || _slotNumber == _idx00)
						{
							slotIdx = _idx00;
							break;
						}
						_idx00 ++;
					}
					while (_idx00 != _idx11);
				}
				
				// This also catches a slot number past the end, because slotIdx stays -1 in that
				// case.
				if (slotIdx == -1 || !((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).Module.get_Slot(slotIdx).TokenPresent)
					Qe.y(0x1100005, "The slot has not been found or is empty");
				
				SBPKCS11Base.TElPKCS11SessionInfo sess = ((SBPKCS11CertStorage.TElPKCS11CertStorage) storage).OpenSession(slotIdx, _readOnly);
				// A password in the URL is used as it is; only an empty one makes ReadNeeded ask,
				// with the whole pkcs11 URL as the object text.
				string sname3 = _password;
				if ((((System.String) sname3) == null?0:sname3.Length) == 0)
					_password = _this.ReadNeeded("PKCS#11 session", url);
				sess.Login(sotype, _password);
				
				storeType = "pkcs11";
			}
			catch (Qr)
			{
				System.Object tempRef_storage;
				tempRef_storage = storage;
				Qe.G(ref tempRef_storage);
				storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				System.Object tempRef_provider;
				tempRef_provider = pkcs11Provider;
				Qe.G(ref tempRef_provider);
				pkcs11Provider = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider) tempRef_provider;
				throw  ;
			}
			catch (System.Exception e)
			{
				System.Object tempRef_storage;
				tempRef_storage = storage;
				Qe.G(ref tempRef_storage);
				storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				System.Object tempRef_provider;
				tempRef_provider = pkcs11Provider;
				Qe.G(ref tempRef_provider);
				pkcs11Provider = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider) tempRef_provider;
				zs.u(e, "Failed to load the certificate storage");
			}
		}
		
		/// <summary>
		/// Puts the directly set signing certificate into a new memory storage, then adds every
		/// chain certificate whose fL() is not null. The chain loop runs after the try, so only the
		/// first Add is covered by the release-on-failure handling.
		/// </summary>
		protected void UpdateMemoryStorage(SBX509.TElX509Certificate _Cert)
		{
			storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
			
			try
			{
				storage.Add(_Cert, true);
				storeType = "memory";
			}
			catch (Qr)
			{
				System.Object tempRef_storage;
				tempRef_storage = storage;
				Qe.G(ref tempRef_storage);
				storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				throw  ;
			}
			catch (System.Exception e)
			{
				System.Object tempRef_storage;
				tempRef_storage = storage;
				Qe.G(ref tempRef_storage);
				storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				zs.u(e, "Failed to load the certificate storage");
			}
			
			
			if (signingChain != null)
			{
				int _idx0 = 0;
				int _idx1 = signingChain.get_Count() - 1;
				if (_idx0 <= _idx1)
				{
					_idx1 ++;
					do 
					{
						if (signingChain.A(_idx0).fL() != null)
							storage.Add(signingChain.A(_idx0).fL(), true);
						_idx0 ++;
					}
					while (_idx0 != _idx1);
				}
			}
		}
		
		protected void PrepareStorage()
		{
			dmH _this = (dmH) this;
			
			if (mergedStorage != null)
				return ;
			
			if (signingCertificate != null && signingCertificate.fL() != null)
			{
				storageProtocol = "memory";
				_this.UpdateMemoryStorage((SBX509.TElX509Certificate) signingCertificate.fL());
				return ;
			}
			
			int pos = SBStrUtils.__Global.StringIndexOf(storageURL, "://");
			string _protocol;
			string _rest;
			if (pos >= 0)
			{
				_protocol = SBStrUtils.__Global.StringSubstring(storageURL, 0, pos - 0);
				_rest = SBStrUtils.__Global.StringSubstring(storageURL, pos + 3);
			}
			else
			{
				// Without "://" the whole value is a file path, and an empty storageURL becomes
				// "unspecified", which leaves storage null.
				_protocol = "file";
				_rest = storageURL;

				string sname = _rest;
				if ((((System.String) sname) == null?0:sname.Length) == 0)
					_protocol = "unspecified";
			}
			
			if (SBStrUtils.__Global.StringCompareIgnoreCase(_protocol, "unspecified") == 0)
				return ;
			
			// Protocol names are compared without case. A known protocol whose allow flag is false
			// falls through to the same unsupported-location error as an unknown one.
			if (SBStrUtils.__Global.StringCompareIgnoreCase(_protocol, "system") == 0 && allowOSStorage)
				_this.UpdateWindowsStorage(_rest);
			else
				if (SBStrUtils.__Global.StringCompareIgnoreCase(_protocol, "file") == 0 && allowFileStorage)
					_this.UpdateStorage(_rest);
				else
					if (SBStrUtils.__Global.StringCompareIgnoreCase(_protocol, "pkcs11") == 0 && allowTokenStorage)
						_this.UpdatePKCS11Storage(_rest);
					else
						Qe.y(0x1100003, "Unsupported storage location");
			// Recorded only after the chosen Update method has returned.
			storageProtocol = _protocol;
		}
		
		/// <summary>
		/// Releases the storage and the PKCS#11 provider through Qe.G; the finally block sets both
		/// to null even when a release throws, so the next PrepareStorage starts from null.
		/// </summary>
		protected void UnprepareStorage()
		{
			try
			{
				System.Object tempRef_storage;
				if (storage != null)
				{
					tempRef_storage = storage;
					Qe.G(ref tempRef_storage);
					storage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_storage;
				}
				System.Object tempRef_provider;
				if (pkcs11Provider != null)
				{
					tempRef_provider = pkcs11Provider;
					Qe.G(ref tempRef_provider);
					pkcs11Provider = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider) tempRef_provider;
				}
			}
			finally
			{
				storage = null;
				pkcs11Provider = null;
			}
		}
		
		/// <summary>
		/// Same release pattern for mergedStorage. Reset and vo call it, but be does not.
		/// </summary>
		protected void UnprepareStorageCertificate()
		{
			try
			{
				if (mergedStorage != null)
				{
					System.Object tempRef_mergedStorage;
					tempRef_mergedStorage = mergedStorage;
					Qe.G(ref tempRef_mergedStorage);
					mergedStorage = (SBCustomCertStorage.TElCustomCertStorage) tempRef_mergedStorage;
				}
			}
			finally
			{
				mergedStorage = null;
			}
		}
		
		/// <summary>
		/// Both operation handlers get the same storage, with mergedStorage preferred. It must run
		/// after PrepareStorage and before EndProcess, and be calls it again after
		/// GetExternalKeyCertificates.
		/// </summary>
		protected virtual void SetMergedStorage()
		{
			if (mergedStorage != null)
			{
				x509Handler.CertStorage = mergedStorage;
				cmsHandler.CertStorage = mergedStorage;
			}
			else
			{
				x509Handler.CertStorage = storage;
				cmsHandler.CertStorage = storage;
			}
		}
		
		/// <summary>
		/// Copies the current criteria into both handlers; be calls it after each change to
		/// commonName, keyID, keyUsage or fingerprint so that EndProcess uses the new values.
		/// </summary>
		protected virtual void UpdateCertSearchCriteria()
		{
			x509Handler.CertSearchCriteria.CommonName = commonName;
			x509Handler.CertSearchCriteria.KeyID = keyID;
			x509Handler.CertSearchCriteria.KeyUsage = keyUsage;
			x509Handler.CertSearchCriteria.Fingerprint = fingerprint;
			x509Handler.RequireDefinedSignCert = requireDefinedSignCert;
			cmsHandler.CertSearchCriteria.CommonName = commonName;
			cmsHandler.CertSearchCriteria.KeyID = keyID;
			cmsHandler.CertSearchCriteria.KeyUsage = keyUsage;
			cmsHandler.CertSearchCriteria.Fingerprint = fingerprint;
			cmsHandler.RequireDefinedSignCert = requireDefinedSignCert;
		}
		
		/// <summary>
		/// Reports whether any certificate with a private key in mergedStorage, or else in storage,
		/// meets the current criteria. For each such certificate the tests are tried in order until
		/// one passes: subject common name equal to commonName, fingerprint equal to the MD5, SHA-1
		/// or SHA-256 digest string, subject key identifier text equal to keyID, then
		/// CheckKeyUsage. The first match stops the loop, and a null storage gives false.
		/// </summary>
		protected bool Match()
		{
			bool res = false;
			SBCustomCertStorage.TElCustomCertStorage stor;
			if (mergedStorage != null)
				stor = mergedStorage;
			else
				stor = storage;
			if (stor == null)
				return res;
			int _idx0 = 0;
			int _idx1 = stor.Count - 1;
			if (_idx0 <= _idx1)
			{
				_idx1 ++;
				do 
				{
					SBX509.TElX509Certificate cert = stor[_idx0];
					
					if (cert.PrivateKeyExists)
					{
						if (!res)
							if (!SBStrUtils.__Global.StringIsEmpty(cert.SubjectName.CommonName))
								res = SBStrUtils.__Global.StringEquals(cert.SubjectName.CommonName, commonName);
						
						if (!res)
							if (!SBStrUtils.__Global.StringIsEmpty(fingerprint))
							{
								// All three digest strings are compared with the ignore-case flag
								// set, so a fingerprint of any of the three lengths can match.
								string md5 = SBBufferUtils.__Global.DigestToStr128(cert.GetHashMD5(), true);
								string sha1 = SBBufferUtils.__Global.DigestToStr160(cert.GetHashSHA1(), true);
								string sha256 = SBBufferUtils.__Global.DigestToStr256(cert.GetHashSHA256(), true);
								res = (SBStrUtils.__Global.StringEquals(md5, fingerprint, true) || SBStrUtils.__Global.StringEquals(sha1, fingerprint, true)) || SBStrUtils.__Global.StringEquals(sha256, fingerprint, true);
							}
						
						if (!res)
							if (!SBStrUtils.__Global.StringIsEmpty(keyID))
								res = SBStrUtils.__Global.StringEquals(SBBufferUtils.__Global.BinaryToString(cert.Extensions.SubjectKeyIdentifier.Value), keyID, true);
						
						if (!res)
							if (!SBStrUtils.__Global.StringIsEmpty(keyUsage))
								res = SBDCServer.__Global.CheckKeyUsage(cert, keyUsage);
						
						if (res)
							break;
					}
					_idx0 ++;
				}
				while (_idx0 != _idx1);
			}
			
			return res;
		}
		
		/// <summary>
		/// Returns the password field when it is set. Otherwise, with a host present,
		/// OnPasswordNeeded gets arrays made by Qe.vN and Qe.vq that it can fill with the text and
		/// a cancel flag. A cancel empties the answer, and the base OnPasswordNeeded does nothing,
		/// so without an override the result is "".
		/// </summary>
		protected string ReadNeeded(string _Text, string _Obj)
		{
			string res = "";
			bool result = false;
			
			string sname = password;
			if ((((System.String) sname) == null?0:sname.Length) > 0)
				res = password;
			else
				if (component != null)
				{
					string[] res2 = Qe.vN(res);
					bool[] result2 = Qe.vq(result);
					OnPasswordNeeded(_Text, _Obj, res2, result2);
					res = Qe.va(res2);
					result = Qe.vj(result2);
				}
			
			if (result)
				res = "";
			
			return res;
		}
		
		protected SBTSPClient.TElCustomTSPClient CreateTimestampClient(string _URL)
		{
			if ((SBStrUtils.__Global.StringStartsWith(_URL, "http://", true) || SBStrUtils.__Global.StringStartsWith(_URL, "https://", true)) || SBStrUtils.__Global.StringStartsWith(_URL, "virtual://", true))
			{
				tspClient.E(_URL, tspHashAlgorithm, "", 28932);
				return tspClient;
			}
			else
				return null;
		}
		
		/// <summary>
		/// Validates the requester's certificate against the supplied storage at the current UTC
		/// time; _Valid becomes true only for cvOk. It is set only after Validate returns, so an
		/// exception passes through once the validator has gone to Qe.G.
		/// </summary>
		protected void SBDCPKCS1RequestSignatureHandlerCertificateValidate(System.Object _Sender, SBX509.TElX509Certificate _Cert, SBCustomCertStorage.TElMemoryCertStorage _Storage, ref bool _Valid)
		{
			SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
			SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvInvalid;
			int reason = 0;
			try
			{
				validator.Validate(_Cert, _Storage, true, System.DateTime.UtcNow, ref validity, ref reason);
			}
			finally
			{
				System.Object tempRef_validator = validator;
				Qe.G(ref tempRef_validator);
			}
			_Valid = validity == SBX509.TSBCertificateValidity.cvOk;
		}
		
		/// <summary>
		/// Without a host the secret is left as the handler gave it; otherwise OnKeySecretNeeded
		/// records the key ID and lets the host fill the secret.
		/// </summary>
		protected void SBDCPSKRequestSignatureHandlerKeySecretNeeded(System.Object _Sender, string _KeyID, ref string _KeySecret)
		{
			
			if (component != null)
			{
				string[] _KeySecret2 = Qe.vN(_KeySecret);
				OnKeySecretNeeded(_KeyID, _KeySecret2);
				_KeySecret = Qe.va(_KeySecret2);
			}
		}
		
		/// <summary>
		/// Stores the value the handler reports in foundKeyID, which later sign-request
		/// notifications prefer over keyID.
		/// </summary>
		protected void SBDCPSKRequestSignatureHandlerKeySecretFound(System.Object _Sender, string _KeySecret)
		{
			foundKeyID = _KeySecret;
		}
		
		/// <summary>
		/// Goes through each parameter pair in the request, comparing the name bytes with the UTF-8
		/// bytes of fixed names. "neocps" goes only to OnCustomParametersReceived. Every other pair
		/// updates its field when the name is known and is then reported through
		/// OnParameterReceived, known or not.
		/// </summary>
		protected void SBDCStandardServerParametersReceived(System.Object _Sender, SBRDN.TElRelativeDistinguishedName _Parameters)
		{
			int _idx0 = 0;
			int _idx1 = _Parameters.Count - 1;
			if (_idx0 <= _idx1)
			{
				_idx1 ++;
				do 
				{
					string val = SBStrUtils.__Global.UTF8ToStr(_Parameters[_idx0]);
					if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("neocps")))
					{
						if (component != null)
							OnCustomParametersReceived(val);
					}
					else
					{
						if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("SessionID")))
							sessionID = val;
						else
							if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("DataURL")))
								dataURL = val;
							else
								if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("GoURL")))
									goURL = val;
								else
									if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("Token")))
										tokenName = val;
									else
										if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("PKCS11Libraries")))
											tokensLibraries = val;
										else
											if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("AllowFileStorage")))
												allowFileStorage = SBStrUtils.__Global.StringEquals(val, "true") || SBStrUtils.__Global.StringEquals(val, "yes");
											else
												if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("AllowTokenStorage")))
													allowTokenStorage = SBStrUtils.__Global.StringEquals(val, "true") || SBStrUtils.__Global.StringEquals(val, "yes");
												else
													if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("AllowWindowsStorage")))
														allowWindowsStorage = SBStrUtils.__Global.StringEquals(val, "true") || SBStrUtils.__Global.StringEquals(val, "yes");
													else
														if (SBBufferUtils.__Global.CompareContent(_Parameters.get_OIDs(_idx0), SBStrUtils.__Global.StrToUTF8("AllowOSStorage")))
															allowOSStorage = SBStrUtils.__Global.StringEquals(val, "true") || SBStrUtils.__Global.StringEquals(val, "yes");
						if (component != null)
							OnParameterReceived(SBStrUtils.__Global.UTF8ToStr(_Parameters.get_OIDs(_idx0)), val);
					}
					_idx0 ++;
				}
				while (_idx0 != _idx1);
			}
		}
		
		/// <summary>
		/// Runs before each signature for both handlers. It decides whether signing goes external
		/// and builds sigAlgParams and pssParams, which the completion, remote-sign and
		/// external-sign paths reuse. sigAlgorithm comes from the request's algorithm OID through
		/// dda.Ly; a failure there is rethrown only when DefaultExceptionHandler returns true.
		/// Finally the host sees the request through OnSignReq and may change _ExternalSign.
		/// </summary>
		protected void SBDCOperationHandlerX509BeforeSignRequest(System.Object _Sender, byte[] _Data, byte[] _SignAlgID, SBDC.TSBDCRequestedCertificatesOption _RequestedCertificatesOption, SBRDN.TElRelativeDistinguishedName _ExtraData, SBRDN.TElRelativeDistinguishedName _Parameters, SBRDN.TElRelativeDistinguishedName _Attributes, SBRDN.TElRelativeDistinguishedName _SignedAttributes, ref bool _ExternalSign)
		{
			
			try
			{
				sigAlgorithm = dda.Ly(SBConstants.__Global.GetAlgorithmByOID(_SignAlgID, false));
			}
			catch (System.Exception e_3)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(e_3, ""))
					throw  ;
			}
			
			int sigType = -1;
			if (_Sender is SBDCCMS.TElDCCMSSignOperationHandler)
			{
				// Options bit 0x04 keeps CMS requests local: external signing is turned off and no
				// notification is sent.
				if ((options & 0x04) == 0x04)
				{
					_ExternalSign = false;
					return ;
				}
				
				sigType = 1;
				SBDCDef.TElDCPKCS7SignParameters sp = new SBDCDef.TElDCPKCS7SignParameters();
				try
				{
					sp.LoadFromRDN(_Parameters);
					// InputIsHash=0 when the remote side calculates the hash, and 1 when a ready
					// hash is sent.
					if ((((SBDCCMS.TElDCCMSSignOperationHandler) _Sender).RemoteSigningParams.ExternalHashCalculation))
						sigAlgParams = "InputIsHash=0";
					else
						sigAlgParams = "InputIsHash=1";
					
					if ((options & 0x20) == 0x20)
						((SBDCCMS.TElDCCMSSignOperationHandler) _Sender).IgnoreRequestPKCS7Settings = true;
					
					if ((options & 0x10) == 0x10)
						((SBDCCMS.TElDCCMSSignOperationHandler) _Sender).IgnoreRequestSigningTime = true;
					
					// This is set on every CMS request, so clearing bit 0x40 turns timestamping of
					// signatures off again.
					cmsHandler.AlwaysTimestampSigs = (options & 0x40) == 0x40;
					
					string sname = tspHashAlgorithm;
					if ((((System.String) sname) == null?0:sname.Length) > 0)
						cmsHandler.TspHashAlgorithm = dda.LB(tspHashAlgorithm);
					
					string sname2 = signingTime;
					if ((((System.String) sname2) == null?0:sname2.Length) > 0)
						((SBDCCMS.TElDCCMSSignOperationHandler) _Sender).SigningTime = Qe.N(signingTime);
					
					// A scheme from schemeParams, taken through dda.LT, overrides the request: PSS
					// or PKCS1 is used as given, and only otherwise does the request's UsePSS
					// decide. Example: when dda.LT yields neither and the request asks for PSS
					// with local hashing, sigAlgParams becomes "InputIsHash=1;Scheme=PSS".
					string scheme = dda.LT(schemeParams);
					if (SBStrUtils.__Global.StringEquals(scheme, "PSS", true))
					{
						usePSS = true;
						sigAlgParams = sigAlgParams + ";Scheme=PSS";
					}
					else
						if (SBStrUtils.__Global.StringEquals(scheme, "PKCS1", true))
							sigAlgParams = sigAlgParams + ";Scheme=PKCS1";
						else
							if (sp.UsePSS)
							{
								sigAlgParams = sigAlgParams + ";Scheme=PSS";
								usePSS = true;
							}
							else
								sigAlgParams = sigAlgParams + ";Scheme=PKCS1";
				}
				finally
				{
					System.Object tempRef_sp;
					tempRef_sp = sp;
					Qe.G(ref tempRef_sp);
					sp = (SBDCDef.TElDCPKCS7SignParameters) tempRef_sp;
				}
			}
			else
				if (_Sender is SBDCPKI.TElDCX509SignOperationHandler)
				{
					// Options bit 0x02 keeps X.509 requests local, just as 0x04 does for CMS.
					if ((options & 0x02) == 0x02)
					{
						_ExternalSign = false;
						return ;
					}
					
					sigType = 0;
					SBDCDef.TElDCX509SignParameters sp = new SBDCDef.TElDCX509SignParameters();
					try
					{
						sp.LoadFromRDN(_Parameters);
						if (sp.ExternalHashCalculation)
							sigAlgParams = "InputIsHash=0";
						else
							sigAlgParams = "InputIsHash=1";
						
						// pssParams is rebuilt from the request's non-default values, each added
						// as ";Name=" plus Qe.Wv of the value. With SaltSize 32 and the other two
						// at 0, only the SaltSize entry is added.
						if (sp.UsePSS)
						{
							sigAlgParams = sigAlgParams + ";Scheme=PSS";
							usePSS = true;
							fixedPSSParams = sp.FixedPSSParams;
							pssParams = "";
							if (sp.SaltSize > 0)
								pssParams = pssParams + ";SaltSize=" + Qe.Wv(sp.SaltSize);
							
							if (sp.TrailerField > 0)
								pssParams = pssParams + ";TrailerField=" + Qe.Wv(sp.TrailerField);
							
							if (sp.MGFAlgorithm > 0 && sp.MGFAlgorithm != 32767)
								pssParams = pssParams + ";MGFAlgorithm=" + Qe.Wv(sp.MGFAlgorithm);
						}
						else
							sigAlgParams = sigAlgParams + ";Scheme=PKCS1";
					}
					finally
					{
						System.Object tempRef_sp;
						tempRef_sp = sp;
						Qe.G(ref tempRef_sp);
						sp = (SBDCDef.TElDCX509SignParameters) tempRef_sp;
					}
				}
			
			// The host gets sigAlgParams with pssParams appended, and foundKeyID in place of keyID
			// when it is set; the value written back through Qe.vj becomes _ExternalSign.
			if (component != null)
			{
				bool[] _ExternalSign2 = Qe.vq(_ExternalSign);
				string sname = foundKeyID;
				string _KeyID;
				if ((((System.String) sname) == null?0:sname.Length) > 0)
					_KeyID = foundKeyID;
				else
					_KeyID = keyID;
				OnSignReq(sigType, sigAlgorithm, _Data, _KeyID, sigAlgParams + pssParams, "", _ExternalSign2);
				_ExternalSign = Qe.vj(_ExternalSign2);
			}
		}
		
		/// <summary>
		/// Reports the finished signature with the same algorithm strings that the before-sign step
		/// built; signature type 1 means the CMS handler sent it, and 0 means any other sender.
		/// </summary>
		protected void SBDCOperationHandlerX509SignRequestComplete(System.Object _Sender, byte[] _Data, byte[] _SignAlgID, SBDC.TSBDCRequestedCertificatesOption _RequestedCertificatesOption, SBRDN.TElRelativeDistinguishedName _ExtraData, SBRDN.TElRelativeDistinguishedName _Parameters, SBRDN.TElRelativeDistinguishedName _Attributes, SBRDN.TElRelativeDistinguishedName _SignedAttributes, byte[] _Signature)
		{
			int sigType;
			if (_Sender is SBDCCMS.TElDCCMSSignOperationHandler)
				sigType = 1;
			else
				sigType = 0;
			
			string sname = foundKeyID;
			string _KeyID;
			if ((((System.String) sname) == null?0:sname.Length) > 0)
				_KeyID = foundKeyID;
			else
				_KeyID = keyID;
			OnSignReqComplete(sigType, sigAlgorithm, _Data, _KeyID, sigAlgParams + pssParams, "", _Signature);
		}
		
		/// <summary>
		/// Used in remote-signing mode: the hash goes to SignExternal with handle -1, and its
		/// result, which is Qe.u() on failure or when there is no host, is returned as the signed
		/// hash.
		/// </summary>
		protected virtual void SBDCOperationHandlerX509RemoteSign(System.Object _Sender, byte[] _Hash, ref byte[] _SignedHash)
		{
			dmH _this = (dmH) this;
			_SignedHash = _this.SignExternal(-1L, _Hash);
		}
		
		/// <summary>
		/// Adjusts PSS settings once the signing certificate is known. Unless the request fixed
		/// them, dda.I adapts them to the certificate. In remote signing, pssParams is taken from
		/// the certificate through dda.La when the parameters are not fixed, or when they are fixed
		/// but none were sent. Example: remote, fixed, with pssParams ";SaltSize=32" keeps that
		/// value.
		/// </summary>
		protected void SBDCOperationHandlerX509CertificatesFound(System.Object _Sender, SBX509.TElX509Certificate _Cert, SBCustomCertStorage.TElCustomCertStorage _Storage)
		{
			if (_Cert == null)
				return ;
			
			if (usePSS)
			{
				if (!fixedPSSParams)
					dda.I(_Cert, schemeParams, sigAlgorithm);
				
				bool flag;
				if (remoteSigning)
					if (!fixedPSSParams)
						flag = true;
					else
					{
						string sname = pssParams;
						flag = ((((System.String) sname) == null?0:sname.Length) == 0);
					}
				else
					flag = false;
				if (flag)
					pssParams = dda.La(_Cert);
			}
		}
		
		/// <summary>
		/// Changes only the first signature of the prepared CMS: the PSS flag, the fingerprint
		/// algorithm, and, only when policyID is set, the signature policy with optional hash, hash
		/// algorithm and URI qualifier. Included is set only in that case.
		/// </summary>
		protected void SBDCOperationHandlerCMSCMSPrepared(System.Object _Sender, SBCMS.TElSignedCMSMessage _CMS)
		{
			if (_CMS.SignatureCount > 0)
			{
				SBCMS.TElCMSSignature sig = _CMS[0];
				sig.UsePSS = usePSS;
				string sname = this.fingerprintAlgorithm;
				if ((((System.String) sname) == null?0:sname.Length) > 0)
					sig.FingerprintAlgorithm = dda.LB(this.fingerprintAlgorithm);
				
				string sname2 = policyID;
				if ((((System.String) sname2) == null?0:sname2.Length) > 0)
				{
					sig.SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyID);
					string sname3 = policyHash;
					if ((((System.String) sname3) == null?0:sname3.Length) > 0)
					{
						sig.SignaturePolicy.PolicyHash.HashValue = Qe.WS(policyHash);
						string sname4 = policyHashAlgorithm;
						if ((((System.String) sname4) == null?0:sname4.Length) > 0)
							sig.SignaturePolicy.PolicyHash.HashAlgorithm = dda.LB(policyHashAlgorithm);
					}
					
					string sname5 = policyURI;
					if ((((System.String) sname5) == null?0:sname5.Length) > 0)
					{
						sig.SignaturePolicy.AddQualifier();
						// Index 0 assumes the qualifier just added is the first and only one.
						sig.SignaturePolicy[0].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
						sig.SignaturePolicy[0].URI = policyURI;
					}
					
					sig.SignaturePolicy.Included = true;
				}
			}
		}
		
		/// <summary>
		/// Options bit 0x08, or an empty URL in the request, selects tspURL; otherwise the
		/// request's URL is decoded from UTF-8. _Handled is true even when CreateTimestampClient
		/// returns null.
		/// </summary>
		protected void SBDCOperationHandlerCMSTSPClientNeeded(System.Object _Sender, byte[] _URL, ref SBTSPClient.TElCustomTSPClient _TSPClient, ref bool _Handled)
		{
			dmH _this = (dmH) this;
			string tempStr;
			if ((options & 0x08) == 0x08 || (_URL == null ? 0 : ((System.Array) _URL).Length) == 0)
				tempStr = tspURL;
			else
				tempStr = SBStrUtils.__Global.UTF8ToStr(_URL);
			
			_TSPClient = _this.CreateTimestampClient(tempStr);
			_Handled = true;
		}
		
		/// <summary>
		/// Lets the host produce the timestamp. The hash stream is read from position 0 into a
		/// buffer sized to its Length, turned into text by Qe.u, and sent through
		/// FireTimestampRequest along with tspURL. A non-empty reply is turned into bytes by Qe.WS
		/// and written to _Timestamp. A failure in that step is swallowed and leaves _Timestamped
		/// false, as does an empty reply or a missing host.
		/// </summary>
		protected void TSPClientTimestampNeeded(System.Object _Sender, System.IO.Stream _Hash, System.IO.Stream _Timestamp, ref bool _Timestamped)
		{
			byte[] hashBuf = null;
			string res = null;
			_Timestamped = false;
			
			SBUtils.__Global.SetLength(ref hashBuf, (int) _Hash.Length);
			_Hash.Position = 0;
			_Hash.Read(hashBuf, 0, (hashBuf != null ? ((System.Array) hashBuf).Length : 0));
			string hashStr = Qe.u(hashBuf, 0, (hashBuf != null ? ((System.Array) hashBuf).Length : 0));
			if (component != null)
			{
				string[] res2 = Qe.vN("");
				bool[] TimestampHashRequest2 = Qe.vq(true);
				component.FireTimestampRequest(tspURL, hashStr, res2, TimestampHashRequest2);
				res = Qe.va(res2);
			}
			
			string sname = res;
			if ((((System.String) sname) == null?0:sname.Length) > 0)
			{
				try
				{
					byte[] timestampArr = Qe.WS(res);
					_Timestamp.Write(timestampArr, 0, (timestampArr != null ? ((System.Array) timestampArr).Length : 0));
					_Timestamped = true;
				}
				catch (System.Exception)
				{}
			}
		}
		
		/// <summary>
		/// Sends the error to the host as a TimestampError notification, then gives tspAttemptCount
		/// to the client's G again when the sender is a Ja.
		/// </summary>
		protected void TSPClientTSPError(System.Object _Sender, int _ErrorCode, int _PKIStatus, int _PKIFailureInfo, string _ErrorMessage)
		{
			
			if (component != null)
				component.FireNotification("TimestampError", Ja.l(_ErrorCode, _PKIStatus, _PKIFailureInfo, _ErrorMessage));
			if (_Sender is Ja)
				((Ja) _Sender).G(tspAttemptCount);
		}
		
		/// <summary>
		/// Validates the TLS server certificate during HTTPS timestamp requests, and only for
		/// TElCustomSimpleSSLClient senders. The host decides on the end certificate, which is one
		/// with no chain or the first element of its chain; it starts from the library's verdict.
		/// If the host accepts, the client certificate storage is filled from
		/// tlsClientCertificates, or emptied when that is null. Other chain certificates are set to
		/// cvOk here.
		/// </summary>
		protected void MCTLSClientValidateCertificate(System.Object _Sender, SBX509.TElX509Certificate _X509Certificate, ref SBX509.TSBCertificateValidity _Validity, ref int _Reason)
		{
			if (!(_Sender is SBSimpleSSL.TElCustomSimpleSSLClient))
				return ;
			
			SBSimpleSSL.TElCustomSimpleSSLClient ss = _Sender as SBSimpleSSL.TElCustomSimpleSSLClient;
			tlsValidationInfo.x = ss.ConnectionInfo.ClientAuthRequested;
			if (_X509Certificate.Chain != null?_X509Certificate.Chain[0].Equals(_X509Certificate):true)
			{
				// The server chain is saved before the host is asked, so gz shows it even when the
				// certificate is rejected.
				dfY.x(_X509Certificate, tlsServerChain, true);
				bool isValid = _Validity == SBX509.TSBCertificateValidity.cvOk;
				bool[] isValid2 = Qe.vq(isValid);
				if (component != null)
					component.FireTLSCertValidate(ss.RemoteHost, ss.RemoteIP, isValid2);
				if (Qe.vj(isValid2))
				{
					_Validity = SBX509.TSBCertificateValidity.cvOk;
					if (tlsClientCertificates != null)
						dfY.q(tlsClientCertificates, (SBCustomCertStorage.TElCustomCertStorage) tlsClientCertStorage, true);
					else
						tlsClientCertStorage.Clear();
					ss.ClientCertStorage = tlsClientCertStorage;
				}
				else
					_Validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			else
				_Validity = SBX509.TSBCertificateValidity.cvOk;
		}
		
		/// <summary>
		/// Reads the whole response stream as UTF-8 text and passes it to ddQ.L with the JSON flag
		/// (externalCrypto.Ju() equal to 4). outputData receives the text as it is, or
		/// Base64-encoded when outputEncoding is 2.
		/// </summary>
		protected void ReadRequestContent(System.IO.Stream _Request)
		{
			byte[] reqArr = null;
			_Request.Position = 0;
			reqArr = Qe.P(reqArr, (int) _Request.Length);
			_Request.Read(reqArr, 0, (reqArr != null ? ((System.Array) reqArr).Length : 0));
			string req = SBStrUtils.__Global.UTF8ToStr(reqArr);
			ddQ.L(req, externalCrypto.Ju() == 4);
			if (outputEncoding == 2)
				outputData = SBEncoding.__Global.Base64EncodeString(req, false);
			else
				outputData = req;
		}
		
		/// <summary>
		/// Gets a signature from the host through ExternalSign. In modes 3 and 4 the hash is
		/// wrapped by dda.X before sending and the reply is unwrapped by dda.N; in other modes both
		/// pass straight through Qe.u and Qe.WS. No host or mode 1 returns Qe.u() at once, and so
		/// does any exception.
		/// </summary>
		protected byte[] SignExternal(long Handle, byte[] hash)
		{
			byte[] res;
			if (component == null || externalCrypto.Ju() == 1)
			{
				res = Qe.u();
				return res;
			}
			try
			{
				string asn1 ;
				if (externalCrypto.Ju() == 3 || externalCrypto.Ju() == 4)
					asn1 = dda.X(externalCrypto, "", sigAlgorithm, sigAlgParams + pssParams, Qe.u(hash, 0, (hash != null ? ((System.Array) hash).Length : 0)));
				else
					asn1 = Qe.u(hash, 0, (hash != null ? ((System.Array) hash).Length : 0));
				string[] sign = Qe.vN("");
				ExternalSign(Handle, "", sigAlgorithm, sigAlgParams + pssParams, asn1, sign);
				if (externalCrypto.Ju() == 3 || externalCrypto.Ju() == 4)
					res = Qe.WS(dda.N(externalCrypto, Qe.va(sign)));
				else
					res = Qe.WS(Qe.va(sign));
			}
			catch (System.Exception)
			{
				res = Qe.u();
			}
			return res;
		}
		
		/// <summary>
		/// The base version leaves Response empty; be then retries the request in remote-signing
		/// mode.
		/// </summary>
		protected virtual void SignRequestExternal(string Operation, string Subject, string KeyParams, string Request, string[] Response)
		{
		}
		
		/// <summary>
		/// The handle is not passed on to the host; only the subject, algorithm, parameters and
		/// hash text reach FireExternalSign.
		/// </summary>
		protected virtual void ExternalSign(long AHandle, string ASubject, string ASigAlgID, string ASigAlgParams, string InHash, string[] OutSign)
		{
			if (component != null)
				component.FireExternalSign(ASubject, ASigAlgID, ASigAlgParams, "", InHash, OutSign);
		}
		
		/// <summary>
		/// The base version leaves all five values empty, so be clears the criteria, Match has
		/// little to test, and the flow goes on to external signing.
		/// </summary>
		protected virtual void GetExternalKeyCertificates(string[] CN, string[] KeyID, string[] KeyUsage, string[] Fingerprint, string[] StoreType)
		{
		}
		
		/// <summary>
		/// foundKeyID is recorded even without a host, so later notifications report this key ID.
		/// </summary>
		protected virtual void OnKeySecretNeeded(string KeyID, string[] KeySecret)
		{
			foundKeyID = KeyID;
			if (component != null)
				component.FireKeySecretNeeded(KeyID, KeySecret);
		}
		
		protected virtual void OnCustomParametersReceived(string CustomParameters)
		{
			
			if (component != null)
				component.FireCustomParametersReceived(CustomParameters);
		}
		
		protected virtual void OnParameterReceived(string Name, string Value)
		{
			
			if (component != null)
				component.FireParameterReceived(Name, Value);
		}
		
		protected virtual void OnSignReq(int SignatureType, string SigAlgID, byte[] ExtraSignData, string KeyID, string SigAlgParams, string Options, bool[] IsExternalSign)
		{
			
			if (component != null)
				component.FireSignRequest(SignatureType, SigAlgID, ExtraSignData, KeyID, SigAlgParams, Options, IsExternalSign);
		}
		
		protected virtual void OnSignReqComplete(int SignatureType, string SigAlgID, byte[] ExtraSignData, string KeyID, string SigAlgParams, string Options, byte[] Signature)
		{
			
			if (component != null)
				component.FireSignRequestCompleted(SignatureType, SigAlgID, ExtraSignData, KeyID, SigAlgParams, Options, Signature);
		}
		
		/// <summary>
		/// Does nothing here, so ReadNeeded returns "" unless the password field is set or an
		/// override fills the text.
		/// </summary>
		protected virtual void OnPasswordNeeded(string PresentationText, string ObjectIdentifier, string[] PasswordText, bool[] IsCanceled)
		{
		}
		
		protected virtual void OnError(int ErrorCode, string ErrorMessage)
		{
			
			if (component != null)
				component.FireError(ErrorCode, ErrorMessage);
		}
		
		protected virtual void OnNotification(string Notification, string Details)
		{
			
			if (component != null)
				component.FireNotification(Notification, Details);
		}
		
		/// <summary>
		/// Runs before each HTTP timestamp request. It sends the BeforeTimestamp notification,
		/// passes the attempt count, sets the URL to tspURL unless Qe.W(tspURL) holds, and sets
		/// ReqPolicy from tspReqPolicy as an OID or to an empty array. When httpClient.V() holds,
		/// validation info is reset first so the TLS properties describe this connection, and the
		/// HTTPS client gets the shared TLS objects through LY.m before vK runs on it.
		/// </summary>
		protected void TSPClientHTTP_HTTPBeforeProcessRequest(System.Object Sender)
		{
			if (!(Sender is Ja))
				return ;
			
			Ja httpClient = Sender as Ja;
			if (component != null)
				component.FireNotification("BeforeTimestamp", "");
			httpClient.G(tspAttemptCount);
			if (!Qe.W(tspURL))
				httpClient.E(tspURL);
			if (!Qe.W(this.tspReqPolicy))
				httpClient.ReqPolicy = SBStrUtils.__Global.StrToOID(this.tspReqPolicy);
			else
				httpClient.ReqPolicy = SBUtils.__Global.EmptyArray();
			
			if (httpClient.V())
			{
				tlsValidationInfo.Jr();
				SBHTTPSClient.TElHTTPSClient tlsHTTPClient = httpClient.A();
				tlsHTTPClient.AutoValidateCertificates = true;
				LY.m(tlsHTTPClient, tlsParameters, tlsClient, tlsServerAuthentication);
				this.vK(tlsHTTPClient);
			}
		}
		
		/// <summary>
		/// Any lpMain that is not a dmf leaves component null, and every host notification is then
		/// skipped.
		/// </summary>
		protected virtual void AssignStorageClass(object stor, object prop)
		{
			if (stor is dmf)
				component = (dmf) stor;
		}
		
		/// <summary>
		/// Reads extra properties by name and formats them through vl().vo; names not listed here
		/// go to the base class. DataURL, GoURL, SessionID, TokenName and TokensLibraries come from
		/// the request's parameters, and the TLS entries come from tlsValidationInfo.
		/// </summary>
		protected override string Yi(string PropName)
		{
			if (Qe.d(PropName, "DataURL"))
				return vl().vo(dataURL);
			else if (Qe.d(PropName, "GoURL"))
				return vl().vo(goURL);
			else if (Qe.d(PropName, "SessionID"))
				return vl().vo(sessionID);
			else if (Qe.d(PropName, "TokenName"))
				return vl().vo(tokenName);
			else if (Qe.d(PropName, "TokensLibraries"))
				return vl().vo(tokensLibraries);
			else if (Qe.d(PropName, "RequireDefinedSignCert"))
				return vl().vo(requireDefinedSignCert);
			else if (Qe.d(PropName, "SchemeParams"))
				return vl().vo(schemeParams);
			else if (Qe.d(PropName, "FingerprintAlgorithm"))
				return vl().vo(this.fingerprintAlgorithm);
			else if (Qe.d(PropName, "TspHashAlgorithm"))
				return vl().vo(tspHashAlgorithm);
			else if (Qe.d(PropName, "TspReqPolicy"))
				return vl().vo(this.tspReqPolicy);
			else if (Qe.d(PropName, "TspAttemptCount"))
				return vl().vo((long) tspAttemptCount);
			else if (Qe.d(PropName, "PolicyID"))
				return vl().vo(policyID);
			else if (Qe.d(PropName, "PolicyHash"))
				return vl().vo(policyHash);
			else if (Qe.d(PropName, "PolicyHashAlgorithm"))
				return vl().vo(policyHashAlgorithm);
			else if (Qe.d(PropName, "PolicyURI"))
				return vl().vo(policyURI);
			else if (Qe.d(PropName, "TLSClientAuthRequested"))
				return vl().vo(tlsValidationInfo.Ju());
			else if (Qe.d(PropName, "TLSValidationLog"))
				return vl().vo(tlsValidationInfo.Jz());
			else if (Qe.d(PropName, "TLSChainValidationResult"))
				return vl().vo((long) tlsValidationInfo.yC());
			else if (Qe.d(PropName, "TLSChainValidationDetails"))
				return vl().vo((long) tlsValidationInfo.yJ());
			else
				return base.Yi(PropName);
		}
		
		/// <summary>
		/// Sets the writable subset of the extra properties; the URL, session, token and TLS
		/// properties are not listed, so a write to them goes to the base class.
		/// </summary>
		protected override void q(string PropName, string NewValue)
		{
			if (Qe.d(PropName, "RequireDefinedSignCert"))
				requireDefinedSignCert = vl().J(NewValue, false);
			else if (Qe.d(PropName, "SchemeParams"))
				schemeParams = vl().E(NewValue);
			else if (Qe.d(PropName, "FingerprintAlgorithm"))
				this.fingerprintAlgorithm = vl().E(NewValue);
			else if (Qe.d(PropName, "TspHashAlgorithm"))
				tspHashAlgorithm = vl().E(NewValue);
			else if (Qe.d(PropName, "TspReqPolicy"))
				this.tspReqPolicy = vl().E(NewValue);
			else if (Qe.d(PropName, "TspAttemptCount"))
				tspAttemptCount = vl().W(NewValue);
			else if (Qe.d(PropName, "PolicyID"))
				policyID = vl().E(NewValue);
			else if (Qe.d(PropName, "PolicyHash"))
				policyHash = vl().E(NewValue);
			else if (Qe.d(PropName, "PolicyHashAlgorithm"))
				policyHashAlgorithm = vl().E(NewValue);
			else if (Qe.d(PropName, "PolicyURI"))
				policyURI = vl().E(NewValue);
			else
				base.q(PropName, NewValue);
		}
		
		/// <summary>
		/// The base reset runs first, then Reset rebuilds this object's handlers and defaults.
		/// </summary>
		protected override void ve()
		{
			dmH _this = (dmH) this;
			base.ve();
			_this.Reset();
		}
		
		/// <summary>
		/// Returns the shared io instance, which also parses and formats the property values in Yi
		/// and q.
		/// </summary>
		public override QH.Xe vl()
		{
			return dmH.io.Instance;
		}
		
		#endregion
		
		#region Constructor, destructor
		/// <summary>
		/// AssignStorageClass runs first so that component is known. The lists, externalCrypto and
		/// TLS objects are created once here because Reset only clears or resets them; it calls
		/// tlsClient.Jb() and related methods, so they must exist before Reset runs.
		/// </summary>
		public dmH(System.Object lpMain, System.Object lpObject) : base(lpMain, lpObject)
		{
			dmH _this = (dmH) this;
			AssignStorageClass(lpMain, lpObject);
			
			server = null;
			pkcs1Handler = null;
			pskHandler = null;
			x509Handler = null;
			cmsHandler = null;
			tspClient = null;
			
			signingChainList = new ddH();
			signingChain = signingChainList;
			
			externalCrypto = new ddJ();
			tlsClient = new aY();
			tlsParameters = new @as();
			tlsServerAuthentication = new aw();
			tlsHandler = null;
			tlsClientCertList = new ddH();
			tlsClientCertificates = tlsClientCertList;
			tlsServerChain = new ddH();
			tlsClientCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
			tlsValidationInfo = new zK();
			
			storage = null;
			mergedStorage = null;
			
			_this.Reset();
		}
		
		/// <summary>
		/// Releases the handlers, the server, the certificate, the lists and the TLS objects
		/// through Qe.G, then the storages, and only then the base class.
		/// </summary>
		public override void vo()
		{
			dmH _this = (dmH) this;
			System.Object tempRef_pkcs1Handler;
			tempRef_pkcs1Handler = pkcs1Handler;
			Qe.G(ref tempRef_pkcs1Handler);
			pkcs1Handler = (SBDCServer.TElDCServerPKCS1RequestSignatureHandler) tempRef_pkcs1Handler;
			System.Object tempRef_pskHandler;
			tempRef_pskHandler = pskHandler;
			Qe.G(ref tempRef_pskHandler);
			pskHandler = (SBDCServer.TElDCServerPSKRequestSignatureHandler) tempRef_pskHandler;
			System.Object tempRef_x509Handler;
			tempRef_x509Handler = x509Handler;
			Qe.G(ref tempRef_x509Handler);
			x509Handler = (SBDCPKI.TElDCX509SignOperationHandler) tempRef_x509Handler;
			System.Object tempRef_cmsHandler;
			tempRef_cmsHandler = cmsHandler;
			Qe.G(ref tempRef_cmsHandler);
			cmsHandler = (SBDCCMS.TElDCCMSSignOperationHandler) tempRef_cmsHandler;
			System.Object tempRef_server;
			tempRef_server = server;
			Qe.G(ref tempRef_server);
			server = (SBDCServer.TElDCStandardServer) tempRef_server;
			System.Object tempRef_signingCertificate;
			tempRef_signingCertificate = signingCertificate;
			Qe.G(ref tempRef_signingCertificate);
			signingCertificate = (ddf) tempRef_signingCertificate;
			System.Object tempRef_signingChainList;
			tempRef_signingChainList = signingChainList;
			Qe.G(ref tempRef_signingChainList);
			signingChainList = (ddH) tempRef_signingChainList;
			System.Object tempRef_externalCrypto;
			tempRef_externalCrypto = externalCrypto;
			Qe.G(ref tempRef_externalCrypto);
			externalCrypto = (ddJ) tempRef_externalCrypto;
			System.Object tempRef_tspClient;
			tempRef_tspClient = tspClient;
			Qe.G(ref tempRef_tspClient);
			tspClient = (Ja) tempRef_tspClient;
			System.Object tempRef_tlsHandler;
			tempRef_tlsHandler = tlsHandler;
			Qe.G(ref tempRef_tlsHandler);
			tlsHandler = (ddL) tempRef_tlsHandler;
			System.Object tempRef_tlsClientCertList;
			tempRef_tlsClientCertList = tlsClientCertList;
			Qe.G(ref tempRef_tlsClientCertList);
			tlsClientCertList = (ddH) tempRef_tlsClientCertList;
			System.Object tempRef_tlsServerChain;
			tempRef_tlsServerChain = tlsServerChain;
			Qe.G(ref tempRef_tlsServerChain);
			tlsServerChain = (ddH) tempRef_tlsServerChain;
			System.Object tempRef_tlsClientCertStorage;
			tempRef_tlsClientCertStorage = tlsClientCertStorage;
			Qe.G(ref tempRef_tlsClientCertStorage);
			tlsClientCertStorage = (SBCustomCertStorage.TElMemoryCertStorage) tempRef_tlsClientCertStorage;
			System.Object tempRef_tlsValidationInfo;
			tempRef_tlsValidationInfo = tlsValidationInfo;
			Qe.G(ref tempRef_tlsValidationInfo);
			tlsValidationInfo = (zK) tempRef_tlsValidationInfo;
			System.Object tempRef_tlsClient;
			tempRef_tlsClient = tlsClient;
			Qe.G(ref tempRef_tlsClient);
			tlsClient = (aY) tempRef_tlsClient;
			System.Object tempRef_tlsParameters;
			tempRef_tlsParameters = tlsParameters;
			Qe.G(ref tempRef_tlsParameters);
			tlsParameters = (@as) tempRef_tlsParameters;
			System.Object tempRef_tlsServerAuthentication;
			tempRef_tlsServerAuthentication = tlsServerAuthentication;
			Qe.G(ref tempRef_tlsServerAuthentication);
			tlsServerAuthentication = (aw) tempRef_tlsServerAuthentication;
			_this.UnprepareStorage();
			_this.UnprepareStorageCertificate();
			base.vo();
		}
		
		#endregion
		
		#region Public methods
		/// <summary>
		/// Processes one request from inputData and leaves the response in outputData. Empty input
		/// raises an error. The input is Base64-decoded when inputEncoding is 2 and trimmed; a
		/// leading '{' selects JSON, otherwise XML, both for ddQ.R and for BeginProcess. Any
		/// exception ends in zs.u.
		/// </summary>
		public void be()
		{
			dmH _this = (dmH) this;
			
			if (SBStrUtils.__Global.StringIsEmpty(inputData))
				Qe.y(0x1100001, "No input data");
			
			foundKeyID = "";
			try
			{
				string input;
				if (inputEncoding == 2)
					input = SBStrUtils.__Global.StringTrim(SBEncoding.__Global.Base64DecodeString(inputData));
				else
					input = SBStrUtils.__Global.StringTrim(inputData);
				bool json = false;
				if (SBStrUtils.__Global.StringStartsWith(input, "{"))
					json = true;
				input = ddQ.R(input, json);
				byte[] data = SBStrUtils.__Global.StrToUTF8(input);
				sigAlgorithm = "";
				sigAlgParams = "";
				pssParams = "";
				
				usePSS = false;
				fixedPSSParams = false;
				remoteSigning = false;
				
				// Remote signing is off by default. Mode 2 turns it on for both handlers, and mode
				// 2 together with externalCrypto.Ja() equal to 1 also makes the CMS handler
				// produce rstCMS signatures.
				x509Handler.RemoteSigningMode = false;
				cmsHandler.RemoteSigningMode = false;
				
				if (externalCrypto.Ju() == 2)
				{
					remoteSigning = true;
					x509Handler.RemoteSigningMode = true;
					cmsHandler.RemoteSigningMode = true;
					if (externalCrypto.Ja() == 1)
						cmsHandler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				}
				
				// Example: options 0x01 sets RequireSignature to false, so unsigned requests pass;
				// any value with bit 0x01 clear requires a signature.
				server.SecurityParameters.RequireSignature = !((options & 0x01) == 0x01);
				
				System.IO.Stream req = new System.IO.MemoryStream();
				System.IO.Stream resp = new System.IO.MemoryStream();
				try
				{
					req.Write(data, 0, (data != null ? ((System.Array) data).Length : 0));
					req.Position = 0;
					if (json)
						request = server.BeginProcess(req, SBDCJSONEnc.__Global.DCJSONEncoding());
					else
						request = server.BeginProcess(req, SBDCXMLEnc.__Global.DCXMLEncoding());
					// The criteria are cleared so that values from a previous URL do not carry
					// over, then each non-empty preset is copied in.
					commonName = SBStrUtils.__Global.EmptyString;
					keyUsage = SBStrUtils.__Global.EmptyString;
					keyID = SBStrUtils.__Global.EmptyString;
					fingerprint = SBStrUtils.__Global.EmptyString;
					storeType = SBStrUtils.__Global.EmptyString;
					if (!SBStrUtils.__Global.StringIsEmpty(presetCommonName))
						commonName = presetCommonName;
					if (!SBStrUtils.__Global.StringIsEmpty(presetKeyUsage))
						keyUsage = presetKeyUsage;
					if (!SBStrUtils.__Global.StringIsEmpty(presetKeyID))
						keyID = presetKeyID;
					if (!SBStrUtils.__Global.StringIsEmpty(presetFingerprint))
						fingerprint = presetFingerprint;
					if (!SBStrUtils.__Global.StringIsEmpty(presetStoreType))
						storeType = presetStoreType;
					
					// The storage has to exist before SetMergedStorage gives it to the handlers.
					_this.PrepareStorage();
					try
					{
						_this.SetMergedStorage();
						_this.UpdateCertSearchCriteria();
						
						// The response encoding depends on externalCrypto mode 4, not on whether
						// the input was JSON.
						if (externalCrypto.Ju() == 4)
							server.EndProcess(request, resp, SBDCJSONEnc.__Global.DCJSONEncoding());
						else
							server.EndProcess(request, resp, SBDCXMLEnc.__Global.DCXMLEncoding());
						bool noSigningCert = x509Handler.NoSigningCertificate || cmsHandler.NoSigningCertificate;
						// With preset criteria a missing certificate is final, and the external
						// lookup is not tried.
						if (_this.IsStorageCertificateCriteriaSet() && noSigningCert)
							Qe.y(0x110000A, "Signing certificate not found");
						
						// Fallback path: the first response is discarded for a fresh stream, the
						// external criteria replace the current ones, and both handlers are
						// updated. If Match finds a certificate, EndProcess runs again with the
						// new criteria.
						if (noSigningCert && component != null)
						{
							System.Object tempRef_resp;
							tempRef_resp = resp;
							Qe.G(ref tempRef_resp);
							resp = (System.IO.Stream) tempRef_resp;
							resp = new System.IO.MemoryStream();
							string[] _CN = Qe.vN("");
							string[] _KeyID = Qe.vN("");
							string[] _KeyUsage = Qe.vN("");
							string[] _Fingerprint = Qe.vN("");
							string[] _StoreType = Qe.vN("");
							GetExternalKeyCertificates(_CN, _KeyID, _KeyUsage, _Fingerprint, _StoreType);
							commonName = Qe.va(_CN);
							keyUsage = Qe.va(_KeyUsage);
							keyID = Qe.va(_KeyID);
							fingerprint = Qe.va(_Fingerprint);
							storeType = Qe.va(_StoreType);
							_this.SetMergedStorage();
							_this.UpdateCertSearchCriteria();
							if (_this.Match())
							{
								if (externalCrypto.Ju() == 4)
									server.EndProcess(request, resp, SBDCJSONEnc.__Global.DCJSONEncoding());
								else
									server.EndProcess(request, resp, SBDCXMLEnc.__Global.DCXMLEncoding());
								_this.ReadRequestContent(resp);
							}
							else
							{
								// Modes 0 and 1 cannot sign externally, so a failed match is an
								// error there. In other modes SignRequestExternal gets the
								// criteria text and the original inputData.
								if (externalCrypto.Ju() == 0 || externalCrypto.Ju() == 1)
									Qe.y(0x110000A, "Signing certificate not found");
								string s = _this.GetCustomCertificateParameters();
								string[] signRq = Qe.vN("");
								SignRequestExternal("DC sign", "", s, inputData, signRq);
								outputData = Qe.va(signRq);
								string sname6 = outputData;
								// An empty external response makes be retry in remote-signing mode
								// with fresh per-request state, taking ExternalHashCalculation
								// from externalCrypto.JY().
								if ((((System.String) sname6) == null?0:sname6.Length) == 0)
								{
									sigAlgorithm = "";
									sigAlgParams = "";
									pssParams = "";
									
									usePSS = false;
									fixedPSSParams = false;
									remoteSigning = true;
									
									x509Handler.RemoteSigningMode = true;
									cmsHandler.RemoteSigningMode = true;
									cmsHandler.RemoteSigningParams.ExternalHashCalculation = externalCrypto.JY();
									
									if (externalCrypto.Ju() == 4)
										server.EndProcess(request, resp, SBDCJSONEnc.__Global.DCJSONEncoding());
									else
										server.EndProcess(request, resp, SBDCXMLEnc.__Global.DCXMLEncoding());
									_this.ReadRequestContent(resp);
								}
								
								// If outputData is still empty after both external routes, the
								// request fails.
								string sname7 = outputData;
								if ((((System.String) sname7) == null?0:sname7.Length) == 0)
									Qe.y(0x110000A, "External signing failed");
							}
						}
						else
							_this.ReadRequestContent(resp);
					}
					finally
					{
						// The storage and PKCS#11 session are released after every EndProcess
						// attempt, whether it succeeded or failed.
						_this.UnprepareStorage();
					}
				}
				finally
				{
					System.Object tempRef_req;
					tempRef_req = req;
					Qe.G(ref tempRef_req);
					req = (System.IO.Stream) tempRef_req;
					System.Object tempRef_resp;
					tempRef_resp = resp;
					Qe.G(ref tempRef_resp);
					resp = (System.IO.Stream) tempRef_resp;
					System.Object tempRef_request;
					tempRef_request = request;
					Qe.G(ref tempRef_request);
					request = (SBDCServer.TElDCServerRequest) tempRef_request;
				}
			}
			catch (System.Exception e)
			{
				zs.u(e, "Failed to process the request");
			}
		}
		#endregion
		
		#region Private methods
		/// <summary>
		/// Builds one "Name=value" entry per line for SignRequestExternal, always in the order CN,
		/// KeyUsage, KeyID, Fingerprint, StoreType. Example: commonName "Signer" with the rest
		/// empty gives "CN=Signer", then "KeyUsage=" and the other keys with empty values.
		/// </summary>
		private string GetCustomCertificateParameters()
		{
			SBStringList.TElStringList s = new SBStringList.TElStringList();
			try
			{
				s.Add("CN=" + commonName);
				s.Add("KeyUsage=" + keyUsage);
				s.Add("KeyID=" + keyID);
				s.Add("Fingerprint=" + fingerprint);
				s.Add("StoreType=" + storeType);
				return s.Text;
			}
			finally
			{
				System.Object tempRef_s;
				tempRef_s = s;
				Qe.G(ref tempRef_s);
				s = (SBStringList.TElStringList) tempRef_s;
			}
		}
		
		/// <summary>
		/// True when at least one of the five presets is non-empty.
		/// </summary>
		private bool IsStorageCertificateCriteriaSet()
		{
			return !(SBStrUtils.__Global.StringIsEmpty(presetCommonName) && SBStrUtils.__Global.StringIsEmpty(presetKeyUsage) && SBStrUtils.__Global.StringIsEmpty(presetKeyID) && SBStrUtils.__Global.StringIsEmpty(presetFingerprint) && SBStrUtils.__Global.StringIsEmpty(presetStoreType));
		}
		#endregion
		
		/// <summary>
		/// Factory and descriptor for dmH: vl returns Instance, vf reports the type, and w builds a
		/// new dmH from the same two constructor arguments.
		/// </summary>
		public class io : zw.Xd
		{
			internal static readonly dmH.io Instance = new dmH.io();
			
			public override System.Type vf()
			{
				return typeof(dmH);
			}
			
			public override object w(object lpMain, object lpObject)
			{
				return new dmH(lpMain, lpObject);
			}
			
			public override void vr()
			{
				base.vr();
			}
			
			public override void vq()
			{
				base.vq();
			}
		}
	}
}

/*
 * Holds the shared server side of a SAML endpoint built on the simple SSL server. Nearly every
 * setting lives in a provider configuration object made by a virtual factory in the constructor,
 * and each public property forwards to it through a protected Get/Set pair. Setting URL also
 * parses the host and port into server fields. EnsureKeysReady later uses that host as the common
 * name of a self-signed certificate, which fills any signing, encryption or metadata-signing slot
 * left empty. Connection threads are tracked in a list and a string-keyed map under one write
 * lock, and session lookup can fall back to an event that restores saved state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace SBXMLSAMLCommon
{
	public abstract partial class TElSimpleSAMLServer : SBSSLServer.TElSimpleSSLServer
	{
		/// <summary>
		/// Settings store behind most public properties. It is created once by CreateProviderConfig
		/// in the constructor, so every Get/Set pair below needs it non-null until Destroy releases
		/// it.
		/// </summary>
		protected internal TElSAMLBaseProvider FProviderConfig;
		/// <summary>
		/// Kept on the server itself rather than in FProviderConfig; the constructor sets it to
		/// true and CacheMetadata exposes it.
		/// </summary>
		protected internal bool FCacheMetadata;

		protected internal SBXMLSAMLMetadata.TElSAMLMetadata FMetadata;
		/// <summary>
		/// Unlike the certificate properties, this storage and the signature algorithm below live
		/// on the server, not in the provider config, and no default is given to the storage.
		/// </summary>
		protected internal SBCustomCertStorage.TElCustomCertStorage FSigningCertStorage;
		/// <summary>
		/// Starts as an empty string from the constructor; the property stores whatever is assigned
		/// without checking it.
		/// </summary>
		protected internal string FSignatureAlgorithm;

		/// <summary>
		/// Handler fields are protected internal so derived classes can invoke them directly. Each
		/// is null until a handler is added through the matching event, so callers test for null
		/// before invoking, as FindSession does.
		/// </summary>
		protected internal TSBSAMLSessionEvent FOnSessionCreate;
		protected internal TSBSAMLSessionEvent FOnSessionDestroy;
		protected internal TSBSAMLBeforeHTTPSServerUseEvent FOnBeforeHTTPSServerUse;
		protected internal TSBSAMLBeforeHTTPSClientUseEvent FOnBeforeHTTPSClientUse;
		
		protected internal TSBSAMLRequestPreparedEvent FOnRequestPrepared;
		protected internal TSBSAMLResponsePreparedEvent FOnResponsePrepared;
		protected internal TSBSAMLResponseReceivedEvent FOnResponseReceived;
		protected internal TSBSAMLRequestReceivedEvent FOnRequestReceived;

		protected internal TSBSAMLLogoutEvent FOnLogout;
		
		protected internal TSBSAMLMetadataPreparedEvent FOnMetadataPrepared;
		protected internal SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent FOnChooseMetadataIDPDescriptor;
		protected internal SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent FOnBindingXMLPrepared;
		protected internal SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent FOnBindingXMLReceived;
		protected internal TSBSAMLBeforeBindingUseEvent FOnBeforeBindingUse;
		protected internal TSBSAMLResponderErrorEvent FOnResponderError;
		protected internal TSBSAMLResponseStatusCodeEvent FOnResponseStatusCode;
		protected internal TSBSAMLVerifyCredentialsEvent FOnVerifyCredentials;
		protected internal TSBSAMLMessageReceivedEvent FOnSAMLMessageReceived;
		protected internal TSBSAMLMessagePreparedEvent FOnSAMLMessagePrepared;
		protected internal TSBSAMLSessionInfoNeededEvent FOnSessionInfoNeeded;
		protected internal TSBSAMLSaveSessionStateEvent FOnSaveSessionState;
		/// <summary>
		/// Consulted by FindSession when the session manager has no entry for an ID, letting the
		/// host supply a session kept elsewhere.
		/// </summary>
		protected internal TSBSAMLRetrieveSessionStateEvent FOnRetrieveSessionState;
		protected internal TSBSAMLSignatureHandlerPreparedEvent FOnSignatureHandlerPrepared;
        protected internal TSBSAMLRedirectSignatureFoundEvent FOnRedirectSignatureFound;
        protected internal TSBSAMLRedirectSignatureValidatedEvent FOnRedirectSignatureValidated;
		protected internal TSBSAMLErrorEvent FOnError;

        /// <summary>
        /// Writes the metadata to a caller-supplied stream; the file-name overload below opens a
        /// stream and delegates here.
        /// </summary>
        public abstract void SaveMetadata(Stream Strm);
		/// <summary>
		/// Runs the base key preparation first, then makes sure all three SAML certificate slots
		/// are filled before anything needs them.
		/// </summary>
		protected internal override void EnsureKeysReady()
		{
			base.EnsureKeysReady();

			// One empty slot is enough to trigger generation; slots that already hold a
			// certificate are never replaced.
			if ((FProviderConfig.SigningCertificate == null || FProviderConfig.EncryptionCertificate == null) || FProviderConfig.MetaSigningCertificate == null)
			{
				var SelfCert = new SBX509Ex.TElX509CertificateEx(null);
				try
				{
					// Validity runs from the current time to the same moment one year later.
					SelfCert.ValidFrom = SBDateUtils.__Global.DateTimeNow();
					SelfCert.ValidTo = SBDateUtils.__Global.DateTimeAddYears(SelfCert.ValidFrom, 1);

					SBX509.TName Subject = new SBX509.TName();

					// FCommonName is the host part parsed in SetURL, so URL should be set before
					// this runs; otherwise the certificate carries whatever common name the server
					// held before.
					Subject.CommonName = FCommonName;
					Subject.Country = "US";
					Subject.Organization = "Sample Vendor";
					Subject.EMailAddress = "sales@vendor.example";

					// Issuer and subject are the same name, making the certificate self-signed.
					SelfCert.SetIssuer(Subject);
					SelfCert.SetSubject(Subject);

					// All six key usages are switched on because the one certificate may serve
					// signing, encryption and metadata signing at once.
					SelfCert.Extensions.KeyUsage.KeyAgreement = true;
					SelfCert.Extensions.KeyUsage.DigitalSignature = true;
					SelfCert.Extensions.KeyUsage.KeyEncipherment = true;
					SelfCert.Extensions.KeyUsage.DataEncipherment = true;
					SelfCert.Extensions.KeyUsage.NonRepudiation = true;
					SelfCert.Extensions.KeyUsage.KeyCertSign = true;
					SelfCert.Extensions.Included = SelfCert.Extensions.Included | 4;

					// If generation throws, control goes straight to the finally block and no slot
					// is assigned.
					SelfCert.Generate(8, 64);

					// Every empty slot gets the same generated instance. For example, with only
					// the encryption and metadata-signing slots empty, both receive this
					// certificate and the existing signing certificate stays.
					if (FProviderConfig.SigningCertificate == null)
					{
						FProviderConfig.SigningCertificate = SelfCert;
					}

					if (FProviderConfig.EncryptionCertificate == null)
					{
						FProviderConfig.EncryptionCertificate = SelfCert;
					}

					if (FProviderConfig.MetaSigningCertificate == null)
					{
						FProviderConfig.MetaSigningCertificate = SelfCert;
					}
				}
				finally
				{
					object tempRefParam = SelfCert;
					SBUtils.__Global.FreeAndNil(ref tempRefParam);
					SelfCert = (SBX509Ex.TElX509CertificateEx) tempRefParam;
				}
			}
		}

		/// <summary>
		/// This and the Get/Set pairs that follow forward straight to FProviderConfig with no
		/// validation; the public properties further down call them.
		/// </summary>
		protected internal string GetURL()
		{
			var result = FProviderConfig.URL;
			return result;
		}

		protected internal string GetServerName()
		{
			var result = FProviderConfig.ServerName;
			return result;
		}

		protected internal void SetServerName(string Value)
		{
			FProviderConfig.ServerName = Value;
		}

		protected internal string GetMetadataURL()
		{
			var result = FProviderConfig.MetadataURL;
			return result;
		}

		protected internal void SetMetadataURL(string Value)
		{
			FProviderConfig.MetadataURL = Value;
		}

		protected internal bool GetSignMetadata()
		{
			var result = FProviderConfig.SignMetadata;
			return result;
		}

		protected internal void SetSignMetadata(bool Value)
		{
			FProviderConfig.SignMetadata = Value;
		}

		protected internal string GetSLS()
		{
			var result = FProviderConfig.SingleLogoutService;
			return result;
		}

		protected internal void SetSLS(string Value)
		{
			FProviderConfig.SingleLogoutService = Value;
		}

		/// <summary>
		/// The constructor writes 56 to the provider field directly; the setter forwards any Int16
		/// without a range check.
		/// </summary>
		protected internal short GetSLSBindings()
		{
			var result = FProviderConfig.SingleLogoutServiceBindings;
			return result;
		}

		protected internal void SetSLSBindings(short Value)
		{
			FProviderConfig.SingleLogoutServiceBindings = Value;
		}

		protected internal string GetARS()
		{
			var result = FProviderConfig.ArtifactResolutionService;
			return result;
		}

		protected internal void SetARS(string Value)
		{
			FProviderConfig.ArtifactResolutionService = Value;
		}

		/// <summary>
		/// Only a getter exists for these bindings, so the public property is read-only; the
		/// constructor assigns the value on the provider field itself.
		/// </summary>
		protected internal short GetARSBindings()
		{
			var result = FProviderConfig.ArtifactResolutionServiceBindings;
			return result;
		}

		protected internal TElCustomSessionManager GetSessionMgr()
		{
			var result = FProviderConfig.SessionManager;
			return result;
		}

		protected internal void SetSessionMgr(TElCustomSessionManager Value)
		{
			FProviderConfig.SessionManager = Value;
		}

		protected internal string GetSessionCookieName()
		{
			var result = FProviderConfig.SessionCookieName;
			return result;
		}

		protected internal void SetSessionCookieName(string Value)
		{
			FProviderConfig.SessionCookieName = Value;
		}

		protected internal string GetSAMLSessionCookieName()
		{
			var result = FProviderConfig.SAMLSessionCookieName;
			return result;
		}

		protected internal void SetSAMLSessionCookieName(string Value)
		{
			FProviderConfig.SAMLSessionCookieName = Value;
		}

		protected internal int GetSessionTTL()
		{
			var result = FProviderConfig.SessionTTL;
			return result;
		}

		protected internal void SetSessionTTL(int Value)
		{
			FProviderConfig.SessionTTL = Value;
		}

		protected internal int GetSAMLSessionTTL()
		{
			var result = FProviderConfig.SAMLSessionTTL;
			return result;
		}

		protected internal void SetSAMLSessionTTL(int Value)
		{
			FProviderConfig.SAMLSessionTTL = Value;
		}

		protected internal int GetMaxIssueInstantTimeDiff()
		{
			var result = FProviderConfig.MaxIssueInstantTimeDiff;
			return result;
		}

		protected internal void SetMaxIssueInstantTimeDiff(int Value)
		{
			FProviderConfig.MaxIssueInstantTimeDiff = Value;
		}

		protected internal TSBSAMLAccessLevel GetAccessLevel()
		{
			var result = FProviderConfig.AccessLevel;
			return result;
		}

		protected internal void SetAccessLevel(TSBSAMLAccessLevel Value)
		{
			FProviderConfig.AccessLevel = Value;
		}

		protected internal SBPublicKeyCrypto.TElPublicKeyMaterial GetSigningKey()
		{
			var result = FProviderConfig.SigningKey;
			return result;
		}

		protected internal void SetSigningKey(SBPublicKeyCrypto.TElPublicKeyMaterial Value)
		{
			FProviderConfig.SigningKey = Value;
		}

		protected internal SBX509.TElX509Certificate GetSigningCertificate()
		{
			var result = FProviderConfig.SigningCertificate;
			return result;
		}

		protected internal SBX509.TElX509Certificate GetEncryptionCertificate()
		{
			var result = FProviderConfig.EncryptionCertificate;
			return result;
		}

		protected internal SBX509.TElX509Certificate GetMetaSigningCertificate()
		{
			var result = FProviderConfig.MetaSigningCertificate;
			return result;
		}

		protected internal void SetSigningCertificate(SBX509.TElX509Certificate Cert)
		{
			FProviderConfig.SigningCertificate = Cert;
		}

		protected internal void SetEncryptionCertificate(SBX509.TElX509Certificate Cert)
		{
			FProviderConfig.EncryptionCertificate = Cert;
		}

		protected internal void SetMetaSigningCertificate(SBX509.TElX509Certificate Cert)
		{
			FProviderConfig.MetaSigningCertificate = Cert;
		}

		protected internal TElCustomArtifactStorage GetArtifactStorage()
		{
			var result = FProviderConfig.ArtifactStorage;
			return result;
		}

		protected internal void SetArtifactStorage(TElCustomArtifactStorage Value)
		{
			FProviderConfig.ArtifactStorage = Value;
		}

		protected internal TSBSAMLSignatureValidationPolicy GetSignatureValidationPolicy()
		{
			var result = FProviderConfig.SignatureValidationPolicy;
			return result;
		}

		protected internal void SetSignatureValidationPolicy(TSBSAMLSignatureValidationPolicy Value)
		{
			FProviderConfig.SignatureValidationPolicy = Value;
		}

		/// <summary>
		/// Parses the URL and keeps only the host and port on the server, next to the full string.
		/// For example, a URL whose host part is H and whose port is 8443 sets FCommonName to H and
		/// FPort to 8443.
		/// </summary>
		protected internal virtual void SetURL(string Value)
		{
			string Proto = null, UserName = null, Password = null, CommonName = null, Path = null, Params = null, Anchor = null;
			ushort Port = 0;
			// The parsed user name, password, path, parameters and anchor are discarded, and the
			// URL string is stored unchanged, so the getter returns exactly what was assigned.
			SBStrUtils.__Global.ParseURL(Value, true, ref Proto, ref UserName, ref Password, ref CommonName, ref Port, ref Path, ref Params, ref Anchor);
			FCommonName = CommonName;
			FProviderConfig.URL = Value;
			FPort = Port;
		}

		/// <summary>
		/// Returns null here, yet the constructor dereferences the result at once, so a derived
		/// class must override this to return a provider object. The call comes from the base
		/// constructor, so the override runs before the derived constructor body has executed.
		/// </summary>
		protected internal virtual TElSAMLBaseProvider CreateProviderConfig()
		{
			TElSAMLBaseProvider result = null;
			return result;
		}

		/// <summary>
		/// Adds the thread to the connection list and to the map keyed by the decimal text of
		/// ConnID, both under the write lock so no reader sees one entry without the other.
		/// </summary>
		protected internal void RegisterThread(long ConnID, SBTCPServer.TElTCPServerClientThread Thread)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				FConnections.Add(Thread);
				FConnectionsMap.Add(SBStrUtils.__Global.IntToStr(ConnID), Thread);
			}
			finally
			{
				// Done sits in finally so the lock is released even if either Add throws.
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Removes a connection only when the map entry for ConnID is this very thread object. If
		/// the ID is absent or maps to another thread, both collections stay as they are.
		/// </summary>
		protected internal void UnregisterThread(long ConnID, SBTCPServer.TElTCPServerClientThread Thread)
		{
			object item = null;
			string Key = SBStrUtils.__Global.IntToStr(ConnID);
			FConnectionsAccess.WaitToWrite();
			try
			{
				// The reference comparison with Thread keeps an entry that belongs to a different
				// thread under the same ID from being removed.
				if (FConnectionsMap.TryGetValue(Key, out item) && item == Thread)
				{
					FConnections.Remove(item);
					FConnectionsMap.Remove(Key);
				}
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Builds the provider config through the virtual factory, then fills defaults that callers
		/// can change later through the properties.
		/// </summary>
		public  TElSimpleSAMLServer() : base()
		{
			FProviderConfig = CreateProviderConfig();
			// URL starts empty, and FCommonName and FPort are left alone here because only SetURL
			// updates them.
			FProviderConfig.URL = SBStrUtils.__Global.EmptyString;
			FProviderConfig.SessionCookieName = "SBBSESSION";
			FProviderConfig.SAMLSessionCookieName = "SBBSAMLSESSION";
			FProviderConfig.MetadataURL = "/sp/metadata";
			FProviderConfig.SignMetadata = false;
			FCacheMetadata = true;
			FProviderConfig.ServerName = "SecureBlackbox SAML Server";
			FProviderConfig.MaxIssueInstantTimeDiff = 30000;
			FProviderConfig.AccessLevel = TSBSAMLAccessLevel.salDomain;
			// 7200 * 1000 evaluates to 7,200,000 and is stored as the session lifetime;
			// SAMLSessionTTL gets no default in this constructor.
			FProviderConfig.SessionTTL = (int)7200 * 1000;
			// Both binding values are written to provider fields directly rather than through
			// setters; for artifact resolution this is the only assignment shown, since its
			// property has no setter.
			FProviderConfig.FSLSBindings = 56;
			FProviderConfig.FARSBindings = 2;

			FSignatureAlgorithm = "";
		}

		/// <summary>
		/// Releases the provider config before the base teardown; after this, no property that
		/// forwards to FProviderConfig can be used.
		/// </summary>
		public override void Destroy()
		{
			object tempRefParam = FProviderConfig;
			SBUtils.__Global.FreeAndNil(ref tempRefParam);
			FProviderConfig = (TElSAMLBaseProvider) tempRefParam;
			base.Destroy();
		}

		/// <summary>
		/// Returns null at once for a null or empty ID, without touching the session manager or
		/// raising the event.
		/// </summary>
		public TElSAMLSession FindSession(string SessionID)
		{
			TElSAMLSession result = null;
			if (SessionID != null && SessionID.Length > 0)
			{
				// SessionManager must be assigned here, since it is dereferenced for any non-empty
				// ID.
				result = SessionManager.Find(SessionID);
				if ((result == null))
				{
					// Only on a miss does the retrieve event get to supply a session through its
					// ref argument; with no handler attached, the result stays null.
					if (FOnRetrieveSessionState != null)
					{
						FOnRetrieveSessionState(this, SessionID, ref result);
					}

					// A restored session is added to the manager, so a later lookup of the same ID
					// is answered from the manager without raising the event again.
					if (result != null)
					{
						SessionManager.Add(result, true);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Does nothing when either the manager or the session is null; otherwise hands the session
		/// back to the manager.
		/// </summary>
		public void ReleaseSession(TElSAMLSession Session)
		{
			if ((SessionManager != null && Session != null))
			{
				SessionManager.ReleaseSession(Session);
			}
		}

		/// <summary>
		/// FileMode.Create creates the file or truncates an existing one, and the stream overload
		/// then writes the metadata into it.
		/// </summary>
		public void SaveMetadata(String FileName)
		{
			var AFS = new FileStream(FileName, FileMode.Create);
			try
			{
				SaveMetadata(AFS);
			}
			finally
			{
				// The stream is released in finally, so the file handle is closed even if writing
				// throws; the file then keeps whatever had been written.
				object tempRefParam = AFS;
				SBUtils.__Global.FreeAndNil(ref tempRefParam);
				AFS = (FileStream) tempRefParam;
			}
		}

		public Boolean CacheMetadata
		{
			get { return FCacheMetadata; }
			set { FCacheMetadata = value; }
		}	

		/// <summary>
		/// Assigning goes through the virtual SetURL, which also updates FCommonName and FPort, not
		/// just the stored string.
		/// </summary>
		public String URL
		{
			get
			{
				var result = GetURL();
				return result;
			}
			
			set
			{
				SetURL(value);
			}
		}

		public String ServerName
		{
			get
			{
				var result = GetServerName();
				return result;
			}
			
			set
			{
				SetServerName(value);
			}
		}
		
		public String MetadataURL
		{
			get
			{
				var result = GetMetadataURL();
				return result;
			}
			
			set
			{
				SetMetadataURL(value);
			}
		}
		
		public Boolean SignMetadata
		{
			get
			{
				var result = GetSignMetadata();
				return result;
			}
			
			set
			{
				SetSignMetadata(value);
			}
		}
		
		public String SingleLogoutService
		{
			get
			{
				var result = GetSLS();
				return result;
			}
			
			set
			{
				SetSLS(value);
			}
		}
		
		public Int16 SingleLogoutServiceBindings
		{
			get
			{
				var result = GetSLSBindings();
				return result;
			}
			
			set
			{
				SetSLSBindings(value);
			}
		}
		
		public String ArtifactResolutionService
		{
			get
			{
				var result = GetARS();
				return result;
			}
			
			set
			{
				SetARS(value);
			}
		}
		
		public Int16 ArtifactResolutionServiceBindings
		{
			get
			{
				var result = GetARSBindings();
				return result;
			}
		}

		/// <summary>
		/// Returns whatever manager the provider config holds; FindSession relies on it being set
		/// before a non-empty ID is looked up.
		/// </summary>
		public TElCustomSessionManager SessionManager
		{
			get
			{
				var result = GetSessionMgr();
				return result;
			}
			
			set
			{
				SetSessionMgr(value);
			}
		}

		public String SessionCookieName
		{
			get
			{
				var result = GetSessionCookieName();
				return result;
			}
			
			set
			{
				SetSessionCookieName(value);
			}
		}

		public String SAMLSessionCookieName
		{
			get
			{
				var result = GetSAMLSessionCookieName();
				return result;
			}
			
			set
			{
				SetSAMLSessionCookieName(value);
			}
		}

		/// <summary>
		/// Read and written in the same raw units as the constructor default of 7,200,000; no range
		/// is enforced.
		/// </summary>
		public Int32 SessionTTL
		{
			get
			{
				var result = GetSessionTTL();
				return result;
			}
			
			set
			{
				SetSessionTTL(value);
			}
		}

		public Int32 SAMLSessionTTL
		{
			get
			{
				var result = GetSAMLSessionTTL();
				return result;
			}
			
			set
			{
				SetSAMLSessionTTL(value);
			}
		}

		public Int32 MaxIssueInstantTimeDiff
		{
			get
			{
				var result = GetMaxIssueInstantTimeDiff();
				return result;
			}
			
			set
			{
				SetMaxIssueInstantTimeDiff(value);
			}
		}

		/// <summary>
		/// Defaults to salDomain from the constructor.
		/// </summary>
		public TSBSAMLAccessLevel AccessLevel
		{
			get
			{
				var result = GetAccessLevel();
				return result;
			}
			
			set
			{
				SetAccessLevel(value);
			}
		}

		public TElCustomArtifactStorage ArtifactStorage
		{
			get
			{
				var result = GetArtifactStorage();
				return result;
			}
			
			set
			{
				SetArtifactStorage(value);
			}
		}

		public SBPublicKeyCrypto.TElPublicKeyMaterial SigningKey
		{
			get
			{
				var result = GetSigningKey();
				return result;
			}
			
			set
			{
				SetSigningKey(value);
			}
		}

		/// <summary>
		/// May be left null. EnsureKeysReady then fills it, and the encryption and metadata-signing
		/// slots if they are empty too, with one generated self-signed certificate.
		/// </summary>
		public SBX509.TElX509Certificate SigningCertificate
		{
			get
			{
				var result = GetSigningCertificate();
				return result;
			}
			
			set
			{
				SetSigningCertificate(value);
			}
		}

		public SBCustomCertStorage.TElCustomCertStorage SigningCertStorage
		{
			get { return FSigningCertStorage; }
			set { FSigningCertStorage = value; }
		}

		public String SignatureAlgorithm
		{
			get { return FSignatureAlgorithm; }
			set { FSignatureAlgorithm = value; }
		}

		/// <summary>
		/// A value assigned before EnsureKeysReady runs is kept; otherwise the generated
		/// certificate shared with the other empty slots goes here.
		/// </summary>
		public SBX509.TElX509Certificate EncryptionCertificate
		{
			get
			{
				var result = GetEncryptionCertificate();
				return result;
			}
			
			set
			{
				SetEncryptionCertificate(value);
			}
		}
		
		public SBX509.TElX509Certificate MetaSigningCertificate
		{
			get
			{
				var result = GetMetaSigningCertificate();
				return result;
			}
			
			set
			{
				SetMetaSigningCertificate(value);
			}
		}
		
		/// <summary>
		/// Forwarded unchanged to the provider config; no default is set in the constructor.
		/// </summary>
		public TSBSAMLSignatureValidationPolicy SignatureValidationPolicy
		{
			get
			{
				var result = GetSignatureValidationPolicy();
				return result;
			}
			
			set
			{
				SetSignatureValidationPolicy(value);
			}
		}

		/// <summary>
		/// Each event adds and removes handlers with Delegate.Combine and Delegate.Remove on its
		/// backing field. Removing a handler that was never added leaves the chain unchanged, and
		/// removing the last one sets the field back to null.
		/// </summary>
		public event TSBSAMLSessionEvent OnSessionCreate
		{
			add { FOnSessionCreate = (TSBSAMLSessionEvent)Delegate.Combine(FOnSessionCreate, value); }
			remove { FOnSessionCreate = (TSBSAMLSessionEvent)Delegate.Remove(FOnSessionCreate, value); }
		}

		public event TSBSAMLSessionEvent OnSessionDestroy
		{
			add { FOnSessionDestroy = (TSBSAMLSessionEvent)Delegate.Combine(FOnSessionDestroy, value); }
			remove { FOnSessionDestroy = (TSBSAMLSessionEvent)Delegate.Remove(FOnSessionDestroy, value); }
		}

		public event TSBSAMLLogoutEvent OnLogout
		{
			add { FOnLogout = (TSBSAMLLogoutEvent)Delegate.Combine(FOnLogout, value); }
			remove { FOnLogout = (TSBSAMLLogoutEvent)Delegate.Remove(FOnLogout, value); }
		}

		public event TSBSAMLBeforeHTTPSServerUseEvent OnBeforeHTTPSServerUse
		{
			add { FOnBeforeHTTPSServerUse = (TSBSAMLBeforeHTTPSServerUseEvent)Delegate.Combine(FOnBeforeHTTPSServerUse, value); }
			remove { FOnBeforeHTTPSServerUse = (TSBSAMLBeforeHTTPSServerUseEvent)Delegate.Remove(FOnBeforeHTTPSServerUse, value); }
		}

		public event TSBSAMLBeforeHTTPSClientUseEvent OnBeforeHTTPSClientUse
		{
			add { FOnBeforeHTTPSClientUse = (TSBSAMLBeforeHTTPSClientUseEvent)Delegate.Combine(FOnBeforeHTTPSClientUse, value); }
			remove { FOnBeforeHTTPSClientUse = (TSBSAMLBeforeHTTPSClientUseEvent)Delegate.Remove(FOnBeforeHTTPSClientUse, value); }
		}

		public event TSBSAMLRequestPreparedEvent OnRequestPrepared
		{
			add { FOnRequestPrepared = (TSBSAMLRequestPreparedEvent)Delegate.Combine(FOnRequestPrepared, value); }
			remove { FOnRequestPrepared = (TSBSAMLRequestPreparedEvent)Delegate.Remove(FOnRequestPrepared, value); }
		}
		
		public event TSBSAMLRequestReceivedEvent OnRequestReceived
		{
			add { FOnRequestReceived = (TSBSAMLRequestReceivedEvent)Delegate.Combine(FOnRequestReceived, value); }
			remove { FOnRequestReceived = (TSBSAMLRequestReceivedEvent)Delegate.Remove(FOnRequestReceived, value); }
		}
		
		public event TSBSAMLResponseReceivedEvent OnResponseReceived
		{
			add { FOnResponseReceived = (TSBSAMLResponseReceivedEvent)Delegate.Combine(FOnResponseReceived, value); }
			remove { FOnResponseReceived = (TSBSAMLResponseReceivedEvent)Delegate.Remove(FOnResponseReceived, value); }
		}
		
		public event TSBSAMLResponsePreparedEvent OnResponsePrepared
		{
			add { FOnResponsePrepared = (TSBSAMLResponsePreparedEvent)Delegate.Combine(FOnResponsePrepared, value); }
			remove { FOnResponsePrepared = (TSBSAMLResponsePreparedEvent)Delegate.Remove(FOnResponsePrepared, value); }
		}

		public event TSBSAMLMetadataPreparedEvent OnMetadataPrepared
		{
			add { FOnMetadataPrepared = (TSBSAMLMetadataPreparedEvent)Delegate.Combine(FOnMetadataPrepared, value); }
			remove { FOnMetadataPrepared = (TSBSAMLMetadataPreparedEvent)Delegate.Remove(FOnMetadataPrepared, value); }
		}

		public event SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent OnBindingXMLPrepared
		{
			add { FOnBindingXMLPrepared = (SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent)Delegate.Combine(FOnBindingXMLPrepared, value); }
			remove { FOnBindingXMLPrepared = (SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent)Delegate.Remove(FOnBindingXMLPrepared, value); }
		}
		
		public event SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent OnBindingXMLReceived
		{
			add { FOnBindingXMLReceived = (SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent)Delegate.Combine(FOnBindingXMLReceived, value); }
			remove { FOnBindingXMLReceived = (SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent)Delegate.Remove(FOnBindingXMLReceived, value); }
		}
		
		public event TSBSAMLBeforeBindingUseEvent OnBeforeBindingUse
		{
			add { FOnBeforeBindingUse = (TSBSAMLBeforeBindingUseEvent)Delegate.Combine(FOnBeforeBindingUse, value); }
			remove { FOnBeforeBindingUse = (TSBSAMLBeforeBindingUseEvent)Delegate.Remove(FOnBeforeBindingUse, value); }
		}
		
		public event TSBSAMLResponseStatusCodeEvent OnResponseStatusCode
		{
			add { FOnResponseStatusCode = (TSBSAMLResponseStatusCodeEvent)Delegate.Combine(FOnResponseStatusCode, value); }
			remove { FOnResponseStatusCode = (TSBSAMLResponseStatusCodeEvent)Delegate.Remove(FOnResponseStatusCode, value); }
		}
		
		public event TSBSAMLVerifyCredentialsEvent OnVerifyCredentials
		{
			add { FOnVerifyCredentials = (TSBSAMLVerifyCredentialsEvent)Delegate.Combine(FOnVerifyCredentials, value); }
			remove { FOnVerifyCredentials = (TSBSAMLVerifyCredentialsEvent)Delegate.Remove(FOnVerifyCredentials, value); }
		}

		public event TSBSAMLResponderErrorEvent OnResponderError
		{
			add { FOnResponderError = (TSBSAMLResponderErrorEvent)Delegate.Combine(FOnResponderError, value); }
			remove { FOnResponderError = (TSBSAMLResponderErrorEvent)Delegate.Remove(FOnResponderError, value); }
		}
		
		public event TSBSAMLMessageReceivedEvent OnSAMLMessageReceived
		{
			add { FOnSAMLMessageReceived = (TSBSAMLMessageReceivedEvent)Delegate.Combine(FOnSAMLMessageReceived, value); }
			remove { FOnSAMLMessageReceived = (TSBSAMLMessageReceivedEvent)Delegate.Remove(FOnSAMLMessageReceived, value); }
		}

		public event TSBSAMLMessagePreparedEvent OnSAMLMessagePrepared
		{
			add { FOnSAMLMessagePrepared = (TSBSAMLMessagePreparedEvent)Delegate.Combine(FOnSAMLMessagePrepared, value); }
			remove { FOnSAMLMessagePrepared = (TSBSAMLMessagePreparedEvent)Delegate.Remove(FOnSAMLMessagePrepared, value); }
		}
		
		public event TSBSAMLSessionInfoNeededEvent OnSessionInfoNeeded
		{
			add { FOnSessionInfoNeeded = (TSBSAMLSessionInfoNeededEvent)Delegate.Combine(FOnSessionInfoNeeded, value); }
			remove { FOnSessionInfoNeeded = (TSBSAMLSessionInfoNeededEvent)Delegate.Remove(FOnSessionInfoNeeded, value); }
		}
		
		public event TSBSAMLSaveSessionStateEvent OnSaveSessionState
		{
			add { FOnSaveSessionState = (TSBSAMLSaveSessionStateEvent)Delegate.Combine(FOnSaveSessionState, value); }
			remove { FOnSaveSessionState = (TSBSAMLSaveSessionStateEvent)Delegate.Remove(FOnSaveSessionState, value); }
		}

		/// <summary>
		/// Handlers receive the server, the session ID and a ref session; setting the ref to a
		/// session makes FindSession add it to the session manager.
		/// </summary>
		public event TSBSAMLRetrieveSessionStateEvent OnRetrieveSessionState
		{
			add { FOnRetrieveSessionState = (TSBSAMLRetrieveSessionStateEvent)Delegate.Combine(FOnRetrieveSessionState, value); }
			remove { FOnRetrieveSessionState = (TSBSAMLRetrieveSessionStateEvent)Delegate.Remove(FOnRetrieveSessionState, value); }
		}
		
		public event TSBSAMLSignatureHandlerPreparedEvent OnSignatureHandlerPrepared
		{
			add { FOnSignatureHandlerPrepared = (TSBSAMLSignatureHandlerPreparedEvent)Delegate.Combine(FOnSignatureHandlerPrepared, value); }
			remove { FOnSignatureHandlerPrepared = (TSBSAMLSignatureHandlerPreparedEvent)Delegate.Remove(FOnSignatureHandlerPrepared, value); }
		}
		
		public event TSBSAMLRedirectSignatureFoundEvent OnRedirectSignatureFound
		{
			add { FOnRedirectSignatureFound = (TSBSAMLRedirectSignatureFoundEvent)Delegate.Combine(FOnRedirectSignatureFound, value); }
			remove { FOnRedirectSignatureFound = (TSBSAMLRedirectSignatureFoundEvent)Delegate.Remove(FOnRedirectSignatureFound, value); }
		}

		public event TSBSAMLRedirectSignatureValidatedEvent OnRedirectSignatureValidated
		{
			add { FOnRedirectSignatureValidated = (TSBSAMLRedirectSignatureValidatedEvent)Delegate.Combine(FOnRedirectSignatureValidated, value); }
			remove { FOnRedirectSignatureValidated = (TSBSAMLRedirectSignatureValidatedEvent)Delegate.Remove(FOnRedirectSignatureValidated, value); }
		}

		public event TSBSAMLErrorEvent OnError
		{
			add { FOnError = (TSBSAMLErrorEvent)Delegate.Combine(FOnError, value); }
			remove { FOnError = (TSBSAMLErrorEvent)Delegate.Remove(FOnError, value); }
		}
    }
}

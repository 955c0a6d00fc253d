/*
 * Wraps a SAML identity-provider server. The constructor builds the server with an in-memory
 * session manager, a password auth source and an artifact store, and forwards its accept, connect,
 * disconnect, TLS-error and session events to a WYS owner. Most getter/setter pairs pass straight
 * through to the server; the binding values are converted by WYO. TJ applies the socket settings,
 * copies the TLS and signing certificate lists into memory stores, applies the single certificates
 * and activates the server. TF deactivates it and empties those stores. Wh and R expose extra
 * settings by name, and MS hands each owned object to lj.MY before calling base.MS.
 */
using System;
using System.Collections.Generic;
using System.Security;

using SBSAMLIdentityProvider;
using SBTCPServer;
using SBXMLSAMLCommon;
using SBCustomCertStorage;
using SBUtils;
using SBSocket;
using SBXMLSAMLCore;

namespace sbx200m
{
	public class WYG : lA
	{
		#region Constants
		#endregion

		#region Variables
		/// <summary>
		/// Null when the construction owner is not a WYS. Every handler checks it, so events are
		/// then dropped.
		/// </summary>
		protected WYS owner;
		protected SBSAMLIdentityProvider.TElSimpleSAMLIdPServer server;
		protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
		protected SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource authSource;
		protected SBXMLSAMLCommon.TElCustomArtifactStorage artifactStorage;
		/// <summary>
		/// The owned list, which is never replaced; TJ copies it into tlsCertStorage.
		/// </summary>
		protected kk tlsCertificates;
		/// <summary>
		/// What x() returns: either the same object as tlsCertificates or null after U(null).
		/// </summary>
		protected kk tlsCertificatesValue;
		/// <summary>
		/// Filled from tlsCertificates in TJ and cleared in TF.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage tlsCertStorage;
		protected kk signingCertificates;
		/// <summary>
		/// Follows the same pairing as the TLS fields: the owned list plus the value returned by
		/// y().
		/// </summary>
		protected kk signingCertificatesValue;
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
		/// <summary>
		/// ApplyCertificates reads this owned object, not signingCertValue. After x(null) it still
		/// passes signingCert.L, on which Invalidate was called.
		/// </summary>
		protected kQ signingCert;
		protected kQ signingCertValue;
		protected kQ encryptionCert;
		protected kQ encryptionCertValue;
		protected kQ metaSigningCert;
		protected kQ metaSigningCertValue;
		/// <summary>
		/// No setter here writes this object; ApplyCertificates passes its L to the server while it
		/// is non-null.
		/// </summary>
		protected kQ confirmationCert;
		protected kQ confirmationCertValue;
		/// <summary>
		/// Set by HandleError: 1 for a remote error, 0 for a local one. GL can overwrite it.
		/// </summary>
		protected int errorSource;
		/// <summary>
		/// Set by HandleError: 2 for a fatal error, 1 otherwise. The constructor sets it to 1, and
		/// GY can overwrite it.
		/// </summary>
		protected int errorKind;
		/// <summary>
		/// Stored and returned only through the TempPath name in Wh and R.
		/// </summary>
		protected string tempPath;
		/// <summary>
		/// Copied into the server's socket settings only in TJ, so a change takes effect at the
		/// next start.
		/// </summary>
		protected bool dualStack;
		protected VZ socketOptions;
		protected eF connectionSettings;
		protected Zp options;
		#endregion

		#region Class Constructor, Destructor and Methods
		/// <summary>
		/// The accept flag goes to the owner as a bool[] built by lj.Mu and is read back through
		/// lj.MV, so the owner's choice replaces the server's. Without an owner, the server's value
		/// stands.
		/// </summary>
		protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (owner != null)
			{
				bool[] acceptRef = lj.Mu(accept);
				owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = lj.MV(acceptRef);
			}
		}
		protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket)
		{
			if (owner != null)
				owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}
		/// <summary>
		/// Only session-thread senders carry an id; any other sender is reported as connection -1.
		/// </summary>
		protected void HandleDisconnect(object sender)
		{
			if (owner != null)
			{
				long connectionId;
				if (sender is SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread)
					connectionId = (sender as SBSAMLIdentityProvider.TElSimpleSAMLIdPServerSessionThread).ThreadId;
				else
					connectionId = -1;
				owner.FireDisconnect(connectionId);
			}
		}
		/// <summary>
		/// The error kind and source are recorded even when there is no owner. The owner receives
		/// only the code, with an empty message.
		/// </summary>
		protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (fatal)
				errorKind = 2;
			else
				errorKind = 1;
			if (remote)
				errorSource = 1;
			else
				errorSource = 0;
			if (owner != null)
				owner.FireError(errorCode, "");
		}
		/// <summary>
		/// Used for both session create and destroy; an initial-stage session reports an
		/// established login, a finished one reports a close, and any other stage reports nothing.
		/// Nothing is forwarded when owner is null.
		/// </summary>
		protected void HandleSession(object sender, SBXMLSAMLCommon.TElSAMLSession session)
		{
			if (owner == null)
				return;
			SBSAMLIdentityProvider.TElSAMLIDPSession idpSession = session as SBSAMLIdentityProvider.TElSAMLIDPSession;
			SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
			if (idpSession.Stage == SBXMLSAMLCommon.TSBSAMLSessionStage.ssfInitial)
				owner.FireSessionEstablished(thread.ThreadId, idpSession.Login);
			else
				if (idpSession.Stage == SBXMLSAMLCommon.TSBSAMLSessionStage.ssfFinished)
				owner.FireSessionClosed(thread.ThreadId);
		}
		/// <summary>
		/// Copies the L of each non-null certificate holder into the server. It runs before
		/// metadata is saved and before the server starts, so both see the current certificates.
		/// </summary>
		protected void ApplyCertificates()
		{
			if (signingCert != null)
				server.SigningCertificate = signingCert.L;
			if (encryptionCert != null)
				server.EncryptionCertificate = encryptionCert.L;
			if (metaSigningCert != null)
				server.MetaSigningCertificate = metaSigningCert.L;
			if (confirmationCert != null)
				server.ConfirmationCertificate = confirmationCert.L;
		}
		public WYG(Object ownerObject, Object data)
			: base(ownerObject, data)
		{
			if (ownerObject is WYS)
				owner = (WYS)ownerObject;

			// Runs before any SAML object below is created.
			SBXMLSAMLCore.__Global.Initialize();
			tempPath = "";
			dualStack = false;
			errorKind = 1;
			// g, Gn and FZ cast authSource to the password memory type, so they rely on this
			// default.
			sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
			authSource = new SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource();
			artifactStorage = new SBXMLSAMLCommon.TElMemoryArtifactStorage();
			tlsCertificates = new kk();
			// Each Value field starts out as the same object as its owned counterpart.
			tlsCertificatesValue = tlsCertificates;
			tlsCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			signingCertificates = new kk();
			signingCertificatesValue = signingCertificates;
			signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			signingCert = new kQ();
			signingCertValue = signingCert;
			encryptionCert = new kQ();
			encryptionCertValue = encryptionCert;
			metaSigningCert = new kQ();
			metaSigningCertValue = metaSigningCert;
			confirmationCert = new kQ();
			confirmationCertValue = confirmationCert;
			// The collaborators are assigned to the server right after it is built, before any
			// event is hooked.
			server = new SBSAMLIdentityProvider.TElSimpleSAMLIdPServer();
			server.SessionManager = sessionManager;
			server.AuthSource = authSource;
			server.ArtifactStorage = artifactStorage;
			server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
			server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
			server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
			server.OnSSLError += new SBUtils.TSBErrorEvent(HandleError);
			// One handler serves both create and destroy; HandleSession tells them apart by the
			// session stage.
			server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSession);
			server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSession);
			socketOptions = new VZ();
			connectionSettings = new eF();
			options = new Zp();
			Zh.d().K();
		}
		/// <summary>
		/// Each owned reference goes through lj.MY and the result is stored back in its field. Then
		/// the base class does its part.
		/// </summary>
		public override void MS()
		{
			Object ptr;
			ptr = server;
			lj.MY(ref ptr);
			server = ptr as SBSAMLIdentityProvider.TElSimpleSAMLIdPServer;
			ptr = sessionManager;
			lj.MY(ref ptr);
			sessionManager = ptr as SBXMLSAMLCommon.TElCustomSessionManager;
			ptr = artifactStorage;
			lj.MY(ref ptr);
			artifactStorage = ptr as SBXMLSAMLCommon.TElCustomArtifactStorage;
			ptr = tlsCertStorage;
			lj.MY(ref ptr);
			tlsCertStorage = ptr as SBCustomCertStorage.TElMemoryCertStorage;
			ptr = tlsCertificates;
			lj.MY(ref ptr);
			tlsCertificates = ptr as kk;
			ptr = signingCertStorage;
			lj.MY(ref ptr);
			signingCertStorage = ptr as SBCustomCertStorage.TElMemoryCertStorage;
			ptr = signingCertificates;
			lj.MY(ref ptr);
			signingCertificates = ptr as kk;
			ptr = signingCert;
			lj.MY(ref ptr);
			signingCert = ptr as kQ;
			ptr = encryptionCert;
			lj.MY(ref ptr);
			encryptionCert = ptr as kQ;
			ptr = metaSigningCert;
			lj.MY(ref ptr);
			metaSigningCert = ptr as kQ;
			ptr = confirmationCert;
			lj.MY(ref ptr);
			confirmationCert = ptr as kQ;
			ptr = authSource;
			lj.MY(ref ptr);
			authSource = ptr as SBSAMLIdentityProvider.TElSAMLIDPCustomAuthSource;
			ptr = socketOptions;
			lj.MY(ref ptr);
			socketOptions = ptr as VZ;
			ptr = connectionSettings;
			lj.MY(ref ptr);
			connectionSettings = ptr as eF;
			ptr = options;
			lj.MY(ref ptr);
			options = ptr as Zp;
			base.MS();
		}

		// Methods
		public void GH(string fileName)
		{
			WYG self;
			self = this;
			// ApplyCertificates runs first, so the saved metadata uses the current certificates.
			// Any exception is handed to el.c with a message.
			try
			{
				self.ApplyCertificates();
				server.SaveMetadata(fileName);
			}
			catch (Exception ex)
			{
				el.c(ex, "Failed to save the SAMP SP metadata to a file");
			}
		}
		/// <summary>
		/// Loads service-provider metadata from the file, registers it, and returns the server's
		/// index, which Ge later takes. On failure the info object goes through lj.MY and the
		/// original exception is rethrown.
		/// </summary>
		public int Gd(string fileName)
		{
			SBSAMLIdentityProvider.TElSAMLServiceProviderInfo info = new SBSAMLIdentityProvider.TElSAMLServiceProviderInfo();
			try
			{
				info.LoadMetadata(fileName);
				return server.AddServiceProvider(info);
			}
			catch (Exception)
			{
				Object ptr = info;
				lj.MY(ref ptr);
				info = ptr as SBSAMLIdentityProvider.TElSAMLServiceProviderInfo;
				throw;
			}
		}
		/// <summary>
		/// Stream version of GH, with the same certificate step and error path.
		/// </summary>
		public void Gv(System.IO.Stream stream)
		{
			WYG self;
			self = this;
			try
			{
				try
				{
					self.ApplyCertificates();
					server.SaveMetadata(stream);
				}
				catch (Exception ex)
				{
					el.c(ex, "Failed to save the SAMP SP metadata to a file");
				}
			}
			finally
			{
			}
		}
		public void Ge(int index)
		{
			server.RemoveServiceProvider(index);
		}
		/// <summary>
		/// Builds an IdP-initiated SSO link for a service provider index and returns the server's
		/// index for it, which Gm later takes. On failure it follows the same lj.MY-and-rethrow
		/// path as Gd.
		/// </summary>
		public int c(int spIndex, string url, string relayState)
		{
			SBSAMLIdentityProvider.TElSAMLIdPSSOLink link = new SBSAMLIdentityProvider.TElSAMLIdPSSOLink();
			try
			{
				link.URL = url;
				link.RelayState = relayState;
				link.SPIndex = spIndex;
				return server.AddIdPSSOLink(link);
			}
			catch (Exception)
			{
				Object ptr = link;
				lj.MY(ref ptr);
				link = ptr as SBSAMLIdentityProvider.TElSAMLIdPSSOLink;
				throw;
			}
		}
		public void Gm(int index)
		{
			server.RemoveIdPSSOLink(index);
		}
		/// <summary>
		/// Same as g with an empty email, so no identifier is set.
		/// </summary>
		public void y(string login, string password)
		{
			g(login, "", password);
		}
		/// <summary>
		/// The email is stored as the login's SAML email-format identifier, and only when it is
		/// non-empty.
		/// </summary>
		public void g(string login, string email, string password)
		{
			(authSource as SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource).Add(login, password);
			if (!string.IsNullOrEmpty(email))
				(authSource as SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource).SetIdentifier(login, "urn:oasis:names:tc:SAML:2.0:nameid-format:email", email);
		}
		public void Gn(string login)
		{
			(authSource as SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource).Remove(login);
		}
		public void FZ()
		{
			(authSource as SBSAMLIdentityProvider.TElSAMLIDPPasswordMemoryAuthSource).Clear();
		}
		/// <summary>
		/// If the server is already active, lj.H is called with an error code and message. The
		/// connection settings, IPv6 flag and dual-stack flag are applied before activation. Each
		/// certificate list is copied into its store only when non-empty; an empty list leaves the
		/// server's store property as it was. The E hook receives the server under a fixed name
		/// just before Active is set.
		/// </summary>
		public void TJ()
		{
			WYG self;
			self = this;
			if (server.Active)
				lj.H(1048579, "The server is already in active state");
			connectionSettings.a(server);
			server.UseIPv6 = socketOptions.GF();
			server.SocketSettings.DualStack = dualStack;
			if (tlsCertificates != null && tlsCertificates.o() > 0)
			{
				RD.a(tlsCertificates, tlsCertStorage, true);
				server.CertStorage = tlsCertStorage;
			}
			if (signingCertificates != null && signingCertificates.o() > 0)
			{
				RD.a(signingCertificates, signingCertStorage, true);
				server.SigningCertStorage = signingCertStorage;
			}
			self.ApplyCertificates();
			try
			{
				self.E(0, "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", server);
				server.Active = true;
			}
			catch (Exception ex)
			{
				el.c(ex, "Failed to start the server");
			}
		}
		/// <summary>
		/// The stores are cleared in the finally block even when the server was inactive or
		/// stopping failed, so the next TJ rebuilds them from the lists.
		/// </summary>
		public void TF()
		{
			try
			{
				if (server.Active)
				{
					try
					{
						server.Active = false;
					}
					catch (Exception ex)
					{
						el.c(ex, "Failed to stop the server");
					}
				}
			}
			finally
			{
				tlsCertStorage.Clear();
				signingCertStorage.Clear();
			}
		}
		public bool T()
		{
			return server.Active;
		}
        public string g()
        {
            return server.Host;
        }
        public void r(string value)
        {
            server.Host = value;
        }
        public string v()
        {
            return server.URL;
        }
        public void b(string value)
        {
            server.URL = value;
        }
        public int P()
        {
            return server.Port;
        }
        public void a(int value)
        {
            server.Port = value;
        }
        public kk x()
        {
            return tlsCertificatesValue;
        }
        /// <summary>
        /// Assigning the current list back does nothing. A non-null value has its contents copied
        /// into the owned list via Wn, so x() afterwards returns the owned list, not the argument.
        /// Null empties the owned list and makes x() return null.
        /// </summary>
        public void U(kk value)
        {
            if (value == tlsCertificatesValue ||
                value == tlsCertificates)
                return;
            if (value != null)
            {
                tlsCertificates.Wn(value as ll);
                tlsCertificatesValue = tlsCertificates;
            }
            else
            {
                tlsCertificates.Clear();
                tlsCertificatesValue = null;
            }
        }
        public kk y()
        {
            return signingCertificatesValue;
        }
        /// <summary>
        /// Same rules as U, applied to the signing certificate list.
        /// </summary>
        public void w(kk value)
        {
            if (value == signingCertificatesValue ||
                value == signingCertificates)
                return;
            if (value != null)
            {
                signingCertificates.Wn(value as ll);
                signingCertificatesValue = signingCertificates;
            } else
            {
                signingCertificates.Clear();
                signingCertificatesValue = null;
            }
        }
        public kQ I()
        {
            return signingCertValue;
        }
        /// <summary>
        /// Compared against signingCertValue only. A non-null value is copied into the owned holder
        /// by Wp. Null calls Invalidate on the holder's current L and makes I() return null.
        /// </summary>
        public void x(kQ value)
        {
            if (value != signingCertValue)
            {
                if (value != null)
                {
                    signingCert.Wp(value as le);
                    signingCertValue = signingCert;
                } else
                {
                    if (signingCert.L != null)
                        signingCert.L.Invalidate();
                    signingCertValue = null;
                }
            }
        }
        public kQ w()
        {
            return encryptionCertValue;
        }
        /// <summary>
        /// Same rules as x, applied to the encryption certificate.
        /// </summary>
        public void L(kQ value)
        {
            if (value != encryptionCertValue)
            {
                if (value != null)
                {
                    encryptionCert.Wp(value as le);
                    encryptionCertValue = encryptionCert;
                }
                else
                {
                    if (encryptionCert.L != null)
                        encryptionCert.L.Invalidate();
                    encryptionCertValue = null;
                }
            }
        }
        public kQ U()
        {
            return metaSigningCertValue;
        }
        /// <summary>
        /// Same rules as x, applied to the metadata-signing certificate.
        /// </summary>
        public void o(kQ value)
        {
            if (value != metaSigningCertValue)
            {
                if (value != null)
                {
                    metaSigningCert.Wp(value as le);
                    metaSigningCertValue = metaSigningCert;
                }
                else
                {
                    if (metaSigningCert.L != null)
                        metaSigningCert.L.Invalidate();
                    metaSigningCertValue = null;
                }
            }
        }
        public string FJ()
        {
            return server.MetadataURL;
        }
        public void H(string value)
        {
            server.MetadataURL = value;
        }
        public bool FF()
        {
            return server.SignMetadata;
        }
        public void d(bool value)
        {
            server.SignMetadata = value;
        }
        public bool FT()
        {
            return server.UseTLS;
        }
        public void v(bool value)
        {
            server.UseTLS = value;
        }
        public string Fh()
        {
            return server.SingleSignOnService;
        }
        public void m(string value)
        {
            server.SingleSignOnService = value;
        }
        public string FD()
        {
            return server.SingleLogoutService;
        }
        public void c(string value)
        {
            server.SingleLogoutService = value;
        }
        public string Fg()
        {
            return server.ArtifactResolutionService;
        }
        public void GS(string value)
        {
            server.ArtifactResolutionService = value;
        }
        public string Fv()
        {
            return server.AttributeQueryService;
        }
        public void GG(string value)
        {
            server.AttributeQueryService = value;
        }
        public bool FP()
        {
            return server.SignResponse;
        }
        public void Gq(bool value)
        {
            server.SignResponse = value;
        }
        public bool FS()
        {
            return server.SignAssertions;
        }
        public void Gr(bool value)
        {
            server.SignAssertions = value;
        }
        public bool Fx()
        {
            return server.EncryptAssertions;
        }
        public void Gb(bool value)
        {
            server.EncryptAssertions = value;
        }
        public bool Fy()
        {
            return server.AllowIDPSSO;
        }
        public void Ga(bool value)
        {
            server.AllowIDPSSO = value;
        }
        /// <summary>
        /// WYO.H renders the binding flags as a list of five names, each prefixed with + or -.
        /// </summary>
        public String Fk()
        {
            return WYO.H(server.SingleLogoutServiceBindings);
        }
        /// <summary>
        /// WYO.w parses comma- or semicolon-separated names into flags. For example,
        /// "POST,Redirect" gives 16 | 8 = 24.
        /// </summary>
        public void Gj(String value)
        {
            server.SingleLogoutServiceBindings = WYO.w(value);
        }
        public string FC()
        {
            return WYO.H(server.SingleSignOnServiceBindings);
        }
        public void Gp(string value)
        {
            server.SingleSignOnServiceBindings = WYO.w(value);
        }
        /// <summary>
        /// WYO.m turns the single binding flag into an index from 0 to 5, and GU maps it back
        /// through WYO.c.
        /// </summary>
        public int FR()
        {
            return WYO.m(server.PreferredSingleSignOnResponseBinding);
        }
        public void GU(int value)
        {
            server.PreferredSingleSignOnResponseBinding = WYO.c(value);
        }
        public int FI()
        {
            return WYO.m(server.PreferredSingleLogoutResponseBinding);
        }
        public void Gt(int value)
        {
            server.PreferredSingleLogoutResponseBinding = WYO.c(value);
        }
        public string FB()
        {
            return server.IDPSSOPage;
        }
        public void Gw(string value)
        {
            server.IDPSSOPage = value;
        }
        public string FM()
        {
            return server.AuthFormTemplate;
        }
        public void Gi(string value)
        {
            server.AuthFormTemplate = value;
        }
        public int Fn()
        {
            return server.LoginAttemptsLimit;
        }
        public void Gx(int value)
        {
            server.LoginAttemptsLimit = value;
        }
        public string Fl()
        {
            return server.IDPSSOPageContent;
        }
        public void Gk(string value)
        {
            server.IDPSSOPageContent = value;
        }
        public int Fw()
        {
            return errorSource;
        }
        /// <summary>
        /// The stored value is replaced again at the next HandleError.
        /// </summary>
        public void GL(int value)
        {
            errorSource = value;
        }
        public int FQ()
        {
            return errorKind;
        }
        public void GY(int value)
        {
            errorKind = value;
        }
        public VZ Fe()
        {
            return socketOptions;
        }
        /// <summary>
        /// The as-cast yields null if connectionSettings is not an eY.
        /// </summary>
        public eY FO()
        {
            return connectionSettings as eY;
        }
        public Zp FU()
        {
            return options;
        }
        public bool FA()
        {
            return dualStack;
        }
        public void Go(bool value)
        {
            dualStack = value;
        }
        // Properties
        [sbx200m.ln]
        protected bool hk_
        {
            // Wraps FA and Go, so the name-based DualStack setting in Wh and R reads and writes
            // the same dualStack field.
            get
            {
                WYG self = this;
                return self.FA();
            }
            set
            {
                WYG self = this;
                self.Go(value);
            }
        }
        /// <summary>
        /// Returns the shared ln instance; Wh and R use its conversion methods.
        /// </summary>
        public override lV.IW MG()
        {
            return ln.Instance;
        }
        /// <summary>
        /// Each name is compared with StringEquals in a fixed order. Numeric server values are cast
        /// to long before WZ. TempPath and DualStack come from this object; every other listed name
        /// is read from the server. Unmatched names fall through to base.Wh.
        /// </summary>
        protected override String Wh(String name)
        {
            WYG self = this;
            if (SBStrUtils.__Global.StringEquals(name, "AssertionsOneTimeUse", true))
                return MG().WZ(server.AssertionsOneTimeUse);
            else
                if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
                return MG().WZ(server.ServerName);
            else
                    if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
                return MG().WZ((long)server.MaxIssueInstantTimeDiff);
            else
                        if (SBStrUtils.__Global.StringEquals(name, "AssertionsTTL", true))
                return MG().WZ((long)server.AssertionsTTL);
            else
                            if (SBStrUtils.__Global.StringEquals(name, "DefaultPassiveAuthnContextClassRef", true))
                return MG().WZ(server.DefaultPassiveAuthnContextClassRef);
            else
                                if (SBStrUtils.__Global.StringEquals(name, "SubjectConfirmationMethod", true))
                return MG().WZ(server.SubjectConfirmationMethod);
            else
                                    if (SBStrUtils.__Global.StringEquals(name, "DefaultNameIDPolicyFormat", true))
                return MG().WZ(server.DefaultNameIDPolicyFormat);
            else
                                        if (SBStrUtils.__Global.StringEquals(name, "NotBeforeTimeout", true))
                return MG().WZ((long)server.NotBeforeTimeout);
            else
                                            if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
                return MG().WZ((long)server.PortRangeFrom);
            else
                                                if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
                return MG().WZ((long)server.PortRangeTo);
            else
                                                    if (SBStrUtils.__Global.StringEquals(name, "BoundPort", true))
                return MG().WZ((long)server.BoundPort);
            else
                                                        if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
                return MG().WZ((long)server.SessionTTL);
            else
                                                            if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true))
                return MG().WZ((long)server.SessionTimeout);
            else
                                                                if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
                return MG().WZ((long)server.HandshakeTimeout);
            else
                                                                    if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
                return MG().WZ(tempPath);
            else
                                                                        if (SBStrUtils.__Global.StringEquals(name, "DualStack", true))
                return MG().WZ(self.hk_);
            else
                return base.Wh(name);
        }
        /// <summary>
        /// Each numeric or boolean setter passes the current value to the converter together with
        /// the text. BoundPort has no branch here, so writing it falls through to base.R.
        /// </summary>
        protected override void R(String name, String value)
        {
            WYG self = this;
            if (SBStrUtils.__Global.StringEquals(name, "AssertionsOneTimeUse", true))
                server.AssertionsOneTimeUse = MG().J(value, server.AssertionsOneTimeUse);
            else
                if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
                server.ServerName = MG().d(value);
            else
                    if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
                server.MaxIssueInstantTimeDiff = MG().WF(value, server.MaxIssueInstantTimeDiff);
            else
                        if (SBStrUtils.__Global.StringEquals(name, "AssertionsTTL", true))
                server.AssertionsTTL = MG().WF(value, server.AssertionsTTL);
            else
                            if (SBStrUtils.__Global.StringEquals(name, "DefaultPassiveAuthnContextClassRef", true))
                server.DefaultPassiveAuthnContextClassRef = MG().d(value);
            else
                                if (SBStrUtils.__Global.StringEquals(name, "SubjectConfirmationMethod", true))
                server.SubjectConfirmationMethod = MG().d(value);
            else
                                    if (SBStrUtils.__Global.StringEquals(name, "DefaultNameIDPolicyFormat", true))
                server.DefaultNameIDPolicyFormat = MG().d(value);
            else
                                        if (SBStrUtils.__Global.StringEquals(name, "NotBeforeTimeout", true))
                server.NotBeforeTimeout = MG().WF(value, server.NotBeforeTimeout);
            else
                                            if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
                server.PortRangeFrom = MG().WF(value, server.PortRangeFrom);
            else
                                                if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
                server.PortRangeTo = MG().WF(value, server.PortRangeTo);
            else
                                                    if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
                server.SessionTTL = MG().WF(value, server.SessionTTL);
            else
                                                        if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true))
                server.SessionTimeout = MG().WF(value, server.SessionTimeout);
            else
                                                            if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
                server.HandshakeTimeout = MG().WF(value, server.HandshakeTimeout);
            else
                                                                if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
                tempPath = MG().d(value);
            else
                                                                    if (SBStrUtils.__Global.StringEquals(name, "DualStack", true))
                self.hk_ = MG().J(value, self.hk_);
            else
                base.R(name, value);
        }
		#endregion

		#region Events
		#endregion

		// Nested Classes
		public class ln : lA.Ib
		{
			/// <summary>
			/// Shared instance returned by MG; its i creates a WYG for an owner and data.
			/// </summary>
			internal static readonly WYG.ln Instance = new WYG.ln();
			public override Type MO()
			{
				return typeof(WYG);
			}
			public override Object i(Object ownerObject, Object data)
			{
				return new WYG(ownerObject, data);
			}
			public override void MY()
			{
				base.MY();
			}
			public override void MB()
			{
				base.MB();
			}
		}
	}
}

/*
 * Wraps a TElSimpleSAMLSPServer together with a disk file system adapter, an in-memory session
 * manager and an in-memory one-time-use cache. Paired getter and setter methods expose the
 * server's settings, and server events are forwarded to an owner WOS when the parent passed to the
 * constructor is one. Certificates are held in kk and kQ holders that this class owns; the setters
 * copy incoming values into those holders. Nr pushes the held certificates into cert storages and
 * into the server, then activates it. NI deactivates the server and clears the storages, and MS
 * releases every owned object.
 */
#pragma warning disable
using System;
using SBUtils;
using SBSAMLServiceProvider;
using SBXMLSAMLCommon;
using SBX509;
using SBSocket;
using SBDiskFSAdapter;
using SBCustomCertStorage;
namespace sbx200m
{
    public class WOG : lA
    {
        protected WOS owner;
        protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;
        protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;
        protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
        protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;
        /// <summary>
        /// Owned holder that incoming certificate lists are copied into. currentCertificates either
        /// points at this holder or is null after a null assignment; E() returns
        /// currentCertificates.
        /// </summary>
        protected kk certificates;
        protected kk currentCertificates;
        protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
        protected kk signingCertificates;
        protected kk currentSigningCertificates;
        protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
        /// <summary>
        /// Owned holder for the single signing certificate. The current* companion field is null
        /// after a null assignment, but this holder stays in place and ApplyCertificates still
        /// reads its L.
        /// </summary>
        protected kQ signingCertificate;
        protected kQ currentSigningCertificate;
        protected kQ encryptionCertificate;
        protected kQ currentEncryptionCertificate;
        protected kQ metaSigningCertificate;
        protected kQ currentMetaSigningCertificate;
        /// <summary>
        /// Set by HandleSSLError: 1 when the peer reported the error, 0 when it was local. Callers
        /// can also overwrite it through qy.
        /// </summary>
        protected int errorOrigin;
        /// <summary>
        /// Set by HandleSSLError: 2 for a fatal error, 1 otherwise. The constructor starts it at 1.
        /// </summary>
        protected int errorSeverity;
        /// <summary>
        /// Only stored and read back through the "TempPath" key of R and Wh.
        /// </summary>
        protected string tempPath;
        protected VZ socketOptions;
        protected eF serverSettings;
        protected Zp auxiliaryInfo;
        /// <summary>
        /// Copied into server.SocketSettings.DualStack only inside Nr, so a change takes effect on
        /// the next start.
        /// </summary>
        protected bool dualStack;
        protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
        {
            if (owner != null)
            {
                // Passes accept to the owner inside an array built by lj.Mu so the owner's handler
                // can change it. lj.MV then reads the decision back into the ref parameter that
                // the server sees.
                bool[] acceptRef = lj.Mu(accept);
                owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
                accept = lj.MV(acceptRef);
            }
        }
        protected void HandleConnect(object sender, long threadId, SBSocket.TElSocket socket)
        {
            if (owner != null)
                owner.FireConnect(threadId, socket.RemoteIPAddress, socket.Port);
        }
        protected void HandleDisconnect(object sender)
        {
            if (owner != null)
            {
                long threadId;
                // The thread id comes from the session thread that raised the event; any other
                // sender is reported with -1.
                if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
                    threadId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ThreadId;
                else
                    threadId = -1L;
                owner.FireDisconnect(threadId);
            }
        }
        protected void HandleResourceOpen(object sender, string url, ref object handle)
        {
            object fileHandle = null;
            int result = diskAdapter.FileOpen(url, 1u, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref fileHandle);
            // A nonzero result from FileOpen hands the server a null handle instead of an open
            // file.
            if (result != 0)
                handle = null;
            else
                handle = fileHandle;
        }

        protected void HandleResourceRead(object sender, object handle, ref byte[] buffer, ref int count)
        {
            int error = 0;
            // FileRead returns the number of bytes placed into buffer. Any error forces count to
            // 0, so the server sees no data rather than a partial read.
            count = diskAdapter.FileRead(handle, buffer, 0, count, ref error);
            if (error != 0)
                count = 0;
        }

        protected void HandleResourceClose(object sender, object handle)
            => diskAdapter.FileClose(handle);
        protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote)
        {
            // Maps fatal to severity 2 and non-fatal to 1; remote becomes origin 1 and local
            // becomes 0. Callers read these back through Nw and NE after the owner's error event.
            if (fatal)
                errorSeverity = 2;
            else
                errorSeverity = 1;
            if (remote)
                errorOrigin = 1;
            else
                errorOrigin = 0;
            if (owner != null)
                owner.FireError(errorCode, "");
        }
        /// <summary>
        /// Used for both session create and session destroy. Only the established and closed stages
        /// are forwarded; other stages are dropped. Like the other handlers, it checks
        /// owner for null.
        /// </summary>
        protected void HandleSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session)
        {
            if (owner == null)
                return;
            SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
            SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
            if (spSession.Stage == SPSecurityStage.ssSessionEstablished)
                owner.FireSessionEstablished(thread.ThreadId, spSession.Session);
            else if (spSession.Stage == SPSecurityStage.ssSessionClosed)
                owner.FireSessionClosed(thread.ThreadId);
        }
        /// <summary>
        /// Copies the L certificate of each kQ holder onto the server. A null holder is skipped. Nr
        /// and both metadata-save methods call this first, so the server always carries the latest
        /// assigned certificates before it acts on them.
        /// </summary>
        protected void ApplyCertificates()
        {
            if (signingCertificate != null)
                this.server.SigningCertificate = signingCertificate.L;
            if (encryptionCertificate != null)
                this.server.EncryptionCertificate = encryptionCertificate.L;
            if (metaSigningCertificate != null)
                this.server.MetaSigningCertificate = metaSigningCertificate.L;
        }
        public bool N()
            => this.server.Active;
        public string m()
            => diskAdapter.BasePath;
        public void c(string value)
            => diskAdapter.BasePath = value;
        public string x()
            => this.server.Host;
        public void P(string value)
            => this.server.Host = value;
        public string c()
            => this.server.URL;
        public void b(string value)
            => this.server.URL = value;
        /// <summary>
        /// Joins the entries with ';' after each one, then removes the trailing separator. For
        /// example, "/a" and "/b" become "/a;/b;" and then "/a;/b".
        /// </summary>
        public string f()
        {
            string result = "";
            for (int i = 0; i < this.server.ProtectedResources.Count; i++)
                result = result + this.server.ProtectedResources[i] + ";";
            return SBStrUtils.__Global.StringRemove(result, result.Length - 1);
        }
        /// <summary>
        /// Replaces the whole list. Commas are first turned into ';', so "/a,/b;/c" becomes
        /// "/a;/b;/c" and then three entries. If the split yields null, the list is left empty.
        /// </summary>
        public void N(string value)
        {
            string normalized = SBStrUtils.__Global.StringReplace(value, ",", ";");
            string[] resources = SBStrUtils.__Global.StringSplit(normalized, ';', true);
            this.server.ProtectedResources.Clear();
            if (resources != null)
            {
                foreach (string resource in resources)
                    this.server.ProtectedResources.Add(resource);
            }
        }
        public int w()
            => this.server.Port;
        public void v(int value)
            => this.server.Port = value;
        public kk E()
            => currentCertificates;
        /// <summary>
        /// Assigning the current value or the owned holder itself does nothing. A non-null value is
        /// copied into the owned certificates holder with Wn, so the caller's object is not kept. A
        /// null value clears the holder and makes E() return null.
        /// </summary>
        public void y(kk value)
        {
            if (value != currentCertificates && value != certificates)
                if (value != null)
                {
                    certificates.Wn((ll)value);
                    currentCertificates = certificates;
                }
                else
                {
                    certificates.Clear();
                    currentCertificates = null;
                }
        }
        public kk v()
            => currentSigningCertificates;
        /// <summary>
        /// Same pattern as y, applied to the signing certificate list and signingCertificates.
        /// </summary>
        public void K(kk value)
        {
            if (value != currentSigningCertificates && value != signingCertificates)
                if (value != null)
                {
                    signingCertificates.Wn((ll)value);
                    currentSigningCertificates = signingCertificates;
                }
                else
                {
                    signingCertificates.Clear();
                    currentSigningCertificates = null;
                }
        }
        public kQ d()
            => currentSigningCertificate;
        /// <summary>
        /// A non-null value is copied into the owned holder with Wp. A null value invalidates the
        /// certificate the holder carries and sets the current field to null; the holder itself is
        /// kept, so ApplyCertificates still passes its L to the server.
        /// </summary>
        public void x(kQ value)
        {
            if (value != currentSigningCertificate)
                if (value != null)
                {
                    signingCertificate.Wp((le)value);
                    currentSigningCertificate = signingCertificate;
                }
                else
                {
                    if (signingCertificate.L != null)
                        signingCertificate.L.Invalidate();
                    currentSigningCertificate = null;
                }
        }
        public kQ g()
            => currentEncryptionCertificate;
        /// <summary>
        /// Same pattern as x, for the encryption certificate.
        /// </summary>
        public void E(kQ value)
        {
            if (value != currentEncryptionCertificate)
                if (value != null)
                {
                    encryptionCertificate.Wp((le)value);
                    currentEncryptionCertificate = encryptionCertificate;
                }
                else
                {
                    if (encryptionCertificate.L != null)
                        encryptionCertificate.L.Invalidate();
                    currentEncryptionCertificate = null;
                }
        }
        public kQ r()
            => currentMetaSigningCertificate;
        /// <summary>
        /// Same pattern as x, for the metadata-signing certificate.
        /// </summary>
        public void w(kQ value)
        {
            if (value != currentMetaSigningCertificate)
                if (value != null)
                {
                    metaSigningCertificate.Wp((le)value);
                    currentMetaSigningCertificate = metaSigningCertificate;
                }
                else
                {
                    if (metaSigningCertificate.L != null)
                        metaSigningCertificate.L.Invalidate();
                    currentMetaSigningCertificate = null;
                }
        }
        public string I()
            => this.server.MetadataURL;
        public void z(string value)
            => this.server.MetadataURL = value;
        public bool J()
            => this.server.SignMetadata;
        public void qt(bool value)
            => this.server.SignMetadata = value;
        public bool q()
            => this.server.UseTLS;
        public void qq(bool value)
            => this.server.UseTLS = value;
        public string o()
            => this.server.AssertionConsumerService;
        public void qD(string value)
            => this.server.AssertionConsumerService = value;
        public string z()
            => this.server.SingleLogoutService;
        public void qM(string value)
            => this.server.SingleLogoutService = value;
        public string Nb()
            => this.server.ArtifactResolutionService;
        public void qR(string value)
            => this.server.ArtifactResolutionService = value;
        public string NN()
            => this.server.LogoutPage;
        public void qc(string value)
            => this.server.LogoutPage = value;
        public string Nm()
            => this.server.Issuer;
        public void qP(string value)
            => this.server.Issuer = value;
        public bool Nx()
            => this.server.SignAuthnRequests;
        public void qA(bool value)
            => this.server.SignAuthnRequests = value;
        public bool Nc()
            => this.server.SignLogoutRequests;
        public void qb(bool value)
            => this.server.SignLogoutRequests = value;
        public bool Nt()
            => this.server.SignArtifactResolveRequests;
        public void qh(bool value)
            => this.server.SignArtifactResolveRequests = value;
        public string Nl()
            => this.server.RedirectOnLogoutPage;
        public void qj(string value)
            => this.server.RedirectOnLogoutPage = value;
        /// <summary>
        /// Bindings are exposed as integers; WYO.m converts the server's value to an int and WYO.c
        /// converts it back.
        /// </summary>
        public int Nu()
            => WYO.m(this.server.SPToIDPBinding);
        public void qS(int value)
            => this.server.SPToIDPBinding = WYO.c(value);
        public int Np()
            => WYO.m(this.server.PreferredIDPToSPBinding);
        public void qi(int value)
            => this.server.PreferredIDPToSPBinding = WYO.c(value);
        /// <summary>
        /// Binding sets are exposed as strings; WYO.H formats the server's value and WYO.w parses
        /// it back.
        /// </summary>
        public string NS()
            => WYO.H(this.server.SingleLogoutServiceBindings);
        public void qN(string value)
            => this.server.SingleLogoutServiceBindings = WYO.w(value);
        public string Nf()
            => WYO.H(this.server.AssertionConsumerServiceBindings);
        public void qv(string value)
            => this.server.AssertionConsumerServiceBindings = WYO.w(value);
        public int Nw()
            => errorOrigin;
        public void qy(int value)
            => errorOrigin = value;
        public int NE()
            => errorSeverity;
        public void qK(int value)
            => errorSeverity = value;
        /// <summary>
        /// Nr reads GF() from this object into server.UseIPv6 just before start.
        /// </summary>
        public VZ Nv()
            => this.socketOptions;
        /// <summary>
        /// Returns serverSettings, whose a() applies it to the server inside Nr.
        /// </summary>
        public eY Nd()
            => serverSettings;
        public Zp Ng()
            => auxiliaryInfo;
        public bool NA()
            => dualStack;
        public void qx(bool value)
            => dualStack = value;
        /// <summary>
        /// Tries each configuration key in turn. Numeric server values are widened to long before
        /// MG().WZ formats them, and DualStack is read through gp_. Any other name goes to base.Wh.
        /// </summary>
        protected override string Wh(string name)
        {
            if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true))
                return this.MG().WZ((long)this.server.SendBufferSize);
            else if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
                return this.MG().WZ(this.server.ServerName);
            else if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
                return this.MG().WZ((long)this.server.MaxIssueInstantTimeDiff);
            else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
                return this.MG().WZ((long)this.server.PortRangeFrom);
            else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
                return this.MG().WZ((long)this.server.PortRangeTo);
            else if (SBStrUtils.__Global.StringEquals(name, "BoundPort", true))
                return this.MG().WZ((long)this.server.BoundPort);
            else if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
                return this.MG().WZ((long)this.server.SessionTTL);
            else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true))
                return this.MG().WZ((long)this.server.SessionTimeout);
            else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
                return this.MG().WZ((long)this.server.HandshakeTimeout);
            else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
                return this.MG().WZ(tempPath);
            else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true))
                return this.MG().WZ(this.gp_);
            else
                return base.Wh(name);
        }

        /// <summary>
        /// Write side of Wh. Numeric keys pass the text together with the server's current value to
        /// MG().WF, and string keys go through MG().d. DualStack is written through gp_ via MG().J,
        /// and unknown names go to base.R.
        /// </summary>
        protected override void R(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true))
                this.server.SendBufferSize = this.MG().WF(value, this.server.SendBufferSize);
            else if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
                this.server.ServerName = this.MG().d(value);
            else if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
                this.server.MaxIssueInstantTimeDiff = this.MG().WF(value, this.server.MaxIssueInstantTimeDiff);
            else if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
                this.server.PortRangeFrom = this.MG().WF(value, this.server.PortRangeFrom);
            else if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
                this.server.PortRangeTo = this.MG().WF(value, this.server.PortRangeTo);
            else if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
                this.server.SessionTTL = this.MG().WF(value, this.server.SessionTTL);
            else if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true))
                this.server.SessionTimeout = this.MG().WF(value, this.server.SessionTimeout);
            else if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
                this.server.HandshakeTimeout = this.MG().WF(value, this.server.HandshakeTimeout);
            else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
                tempPath = this.MG().d(value);
            else if (SBStrUtils.__Global.StringEquals(name, "DualStack", true))
                this.gp_ = this.MG().J(value, this.gp_);
            else
                base.R(name, value);
        }
        /// <summary>
        /// Sets owner only when parent is a WOS; otherwise every handler skips forwarding.
        /// Initializes SBXMLSAMLCore before any SAML object is created, builds the owned holders
        /// with each current* field pointing at its holder, and creates the server with the session
        /// manager and one-time-use cache. It then subscribes the handlers and creates the option
        /// and settings objects.
        /// </summary>
        public WOG(object parent, object context) : base(parent, context)
        {
            if (parent is WOS)
                owner = (WOS)parent;
            SBXMLSAMLCore.__Global.Initialize();
            tempPath = "";
            dualStack = false;
            errorSeverity = 1;
            this.sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
            oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
            diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            certificates = new kk();
            currentCertificates = certificates;
            certStorage = new SBCustomCertStorage.TElMemoryCertStorage();
            signingCertificates = new kk();
            currentSigningCertificates = signingCertificates;
            signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
            this.server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
            // The session manager and cache must exist before this point, because the server is
            // handed references to them here.
            this.server.SessionManager = this.sessionManager;
            this.server.AssertionsOneTimeUseCache = oneTimeUseCache;
            signingCertificate = new kQ();
            currentSigningCertificate = signingCertificate;
            metaSigningCertificate = new kQ();
            currentMetaSigningCertificate = metaSigningCertificate;
            encryptionCertificate = new kQ();
            currentEncryptionCertificate = encryptionCertificate;
            this.server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
            this.server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(this.HandleConnect);
            this.server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
            this.server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(HandleResourceOpen);
            this.server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(HandleResourceRead);
            this.server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(HandleResourceClose);
            this.server.OnSSLError += new SBUtils.TSBErrorEvent(this.HandleSSLError);
            // Session creation and destruction share one handler, which tells them apart by the
            // session's Stage.
            this.server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
            this.server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
            this.socketOptions = new VZ();
            serverSettings = new eF();
            auxiliaryInfo = new Zp();
            Zh.d().K();
        }

        /// <summary>
        /// Boxes the value so lj.MY can take it by ref object, then casts back, letting MS store
        /// whatever lj.MY leaves in the variable.
        /// </summary>
        private static T Release<T>(T value)
        {
            object obj = value;
            lj.MY(ref obj);
            return (T)obj;
        }

        /// <summary>
        /// Releases the server first and then the objects it was given, followed by the storages,
        /// holders, adapter and option objects, and finally calls base.MS. The current* fields are
        /// not released separately because they either alias the released holders or are null.
        /// </summary>
        public override void MS()
        {
            this.server = Release(this.server);
            this.sessionManager = Release(this.sessionManager);
            oneTimeUseCache = Release(oneTimeUseCache);
            certStorage = Release(certStorage);
            certificates = Release(certificates);
            signingCertStorage = Release(signingCertStorage);
            signingCertificates = Release(signingCertificates);
            signingCertificate = Release(signingCertificate);
            encryptionCertificate = Release(encryptionCertificate);
            metaSigningCertificate = Release(metaSigningCertificate);
            diskAdapter = Release(diskAdapter);
            this.socketOptions = Release(this.socketOptions);
            serverSettings = Release(serverSettings);
            auxiliaryInfo = Release(auxiliaryInfo);
            base.MS();
        }
        public void qE(string fileName)
        {
            try
            {
                // Pushes the current certificates to the server first so the saved metadata
                // includes them. Any exception is passed to el.c with a message.
                ApplyCertificates();
                this.server.SaveMetadata(fileName);
            }
            catch (System.Exception ex)
            {
                el.c(ex, "Failed to save the SAMP SP metadata to a file");
            }
        }
        public void qu(string fileName)
        {
            try
            {
                // Loads the identity provider's metadata into the server. Any exception is passed
                // to el.c.
                this.server.LoadIDPMetadata(fileName);
            }
            catch (System.Exception ex)
            {
                el.c(ex, "Failed to load the SAMP IdP metadata from a file");
            }
        }
        public void qG(System.IO.Stream stream)
        {
            try
            {
                // Stream variant of qE, with the same certificate push before saving.
                ApplyCertificates();
                this.server.SaveMetadata(stream);
            }
            catch (System.Exception ex)
            {
                el.c(ex, "Failed to save the SAMP SP metadata to a file");
            }
        }
        public void ql(System.IO.Stream stream)
        {
            try
            {
                // Stream variant of qu.
                this.server.LoadIDPMetadata(stream);
            }
            catch (System.Exception ex)
            {
                el.c(ex, "Failed to load the SAMP IdP metadata from a file");
            }
        }
        /// <summary>
        /// Starts the server in a fixed order. It checks the base path and the inactive state, then
        /// applies serverSettings, IPv6 and dual-stack options. Next it fills the cert storages,
        /// applies the certificates and runs the disk-adapter hook, and fills default protected
        /// resources if none are set. Finally it runs the server hook and sets Active.
        /// </summary>
        public void Nr()
        {
            string basePath = diskAdapter.BasePath;
            if (string.IsNullOrEmpty(basePath))
                lj.H(30408707, "Base directory property is not set");
            if (this.server.Active)
                lj.H(1048579, "The server is already in active state");
            serverSettings.a(this.server);
            this.server.UseIPv6 = this.socketOptions.GF();
            this.server.SocketSettings.DualStack = dualStack;
            // A storage is filled and assigned only when its list holds at least one certificate.
            // With an empty list, the server's CertStorage is not assigned here.
            if (certificates != null && certificates.o() > 0)
            {
                RD.a(certificates, certStorage, true);
                this.server.CertStorage = certStorage;
            }
            if (signingCertificates != null && signingCertificates.o() > 0)
            {
                RD.a(signingCertificates, signingCertStorage, true);
                this.server.SigningCertStorage = signingCertStorage;
            }
            ApplyCertificates();
            // Calls the E hook with the disk adapter before the adapter lists files or serves
            // resources.
            E(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", diskAdapter);
            // With no configured resources, every file found by a recursive "*.*" listing of "/"
            // becomes protected. These entries stay in ProtectedResources after NI, so a later Nr
            // does not list the directory again.
            if (this.server.ProtectedResources.Count == 0)
            {
                SBCustomFSAdapter.TElVFSEntryInformationList entries;
                int result = diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
                // A nonzero listing result is passed to lj.H together with that code.
                if (result != 0)
                    lj.H(result, "Failed to list the base directory");
                for (int i = 0; i < entries.Count; i++)
                {
                    SBCustomFSAdapter.TElVFSEntryInformation entry = entries[i];
                    if (entry.FileType == SBCustomFSAdapter.TSBVFSFileType.ftFile)
                    {
                        // Normalizes each path to a leading slash and forward slashes. For
                        // example, "docs\a.html" becomes "/docs/a.html".
                        string path = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
                        if (!SBStrUtils.__Global.StringStartsWith(path, "/"))
                            path = "/" + path;
                        this.server.ProtectedResources.Add(path);
                    }
                }
            }
            try
            {
                // Calls the E hook with the fully configured server just before activation.
                // Exceptions from the hook or from activation go to el.c.
                E(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", this.server);
                this.server.Active = true;
            }
            catch (System.Exception ex)
            {
                el.c(ex, "Failed to start the server");
            }
        }
        /// <summary>
        /// Deactivates the server only if it is active, with exceptions passed to el.c. The finally
        /// block clears both cert storages even when stopping fails or the server was already
        /// stopped, so Nr refills them on the next start.
        /// </summary>
        public void NI()
        {
            try
            {
                if (this.server.Active)
                {
                    try
                    {
                        this.server.Active = false;
                    }
                    catch (System.Exception ex)
                    {
                        el.c(ex, "Failed to stop the server");
                    }
                }
            }
            finally
            {
                certStorage.Clear();
                signingCertStorage.Clear();
            }
        }

        /// <summary>
        /// Property view of the dualStack field through NA and qx, used by the "DualStack" key in
        /// Wh and R.
        /// </summary>
        [ln]
        protected bool gp_
        {
            get
            {
                return NA();
            }
            set
            {
                qx(value);
            }
        }
        /// <summary>
        /// Every WOG returns the same shared eU instance.
        /// </summary>
        public override lV.IW MG()
            => WOG.eU.Instance;
        /// <summary>
        /// Type descriptor for WOG: MO reports typeof(WOG) and i builds a new WOG from a parent and
        /// a context. The single Instance is created in the static constructor.
        /// </summary>
        public class eU : lA.Ib
        {
            internal static readonly WOG.eU Instance;
            public eU() : base() { }

            public override System.Type MO()
                => typeof(WOG);
            static eU()
            {
                WOG.eU.Instance = new WOG.eU();
            }
            public override object i(object parent, object context)
                => new WOG(parent, context);

            public override void MY()
                => base.MY();
            public override void MB()
                => base.MB();
        }
    }
}

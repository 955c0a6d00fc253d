/*
 * Wraps a TElSimpleSAMLSPServer and a disk file-system adapter behind paired getter and setter
 * methods, and forwards server events to the owning rtz component when the owner is one. The
 * constructor builds the server, an in-memory session manager and one-time-use cache, certificate
 * holders and settings objects, then subscribes the event handlers. Certificates given to the
 * setters are copied into holders that the class owns. kO checks its preconditions, pushes those
 * certificates and lists onto the server and activates it; kN deactivates it and clears the
 * certificate storages. Protected resources are read from the adapter's base path through the
 * open, read and close handlers, and CT and E expose extra named settings.
 */
namespace sbx200x {
using System;
using rtz = tpm.rtz;
using SBDiskFSAdapter = tdp.SBDiskFSAdapter;
using SBSAMLServiceProvider = sbj2a.SBSAMLServiceProvider;
using SBXMLSAMLCommon = sbj1x.SBXMLSAMLCommon;
using SBCustomCertStorage = sbc09.SBCustomCertStorage;
using Bw = cj.Bw;
using Bv = cj.Bv;
using SBSocket = sbs39.SBSocket;
using SBCustomFSAdapter = sbf1a.SBCustomFSAdapter;
using SBStrUtils = slu.SBStrUtils;
using zN = txl.zN;
using uq = tpj.uq;
using ua = tpj.ua;
using dg = bsx.dg;
using kp = kqf.kp;
using dk = bsk.dk;
using kt = btk.kt;
public class rHo : dk
{
	/// <summary>
	/// Set only when the constructor's owner is an rtz; every event handler checks it for null, so
	/// without such an owner events are handled silently.
	/// </summary>
	protected rtz component;

	protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;

	protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;

	protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;

	protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;

	/// <summary>
	/// The holder is created once in the constructor and receives copies of assigned lists;
	/// knownCertificates is what i() returns, either this holder or null after g(null).
	/// </summary>
	protected Bw knownCertificatesHolder;

	protected Bw knownCertificates;

	/// <summary>
	/// Filled from knownCertificatesHolder and given to the server in kO, and cleared in kN.
	/// </summary>
	protected SBCustomCertStorage.TElMemoryCertStorage knownCertStorage;

	protected Bw signingChainHolder;

	protected Bw signingChain;

	protected SBCustomCertStorage.TElMemoryCertStorage signingChainStorage;

	/// <summary>
	/// The same holder and alias scheme as the lists, but setting null keeps the holder and
	/// invalidates its H instead of clearing it.
	/// </summary>
	protected Bv signingCertificateHolder;

	protected Bv signingCertificate;

	protected Bv encryptionCertificateHolder;

	protected Bv encryptionCertificate;

	protected Bv metaSigningCertificateHolder;

	protected Bv metaSigningCertificate;

	/// <summary>
	/// Written by HandleSSLError, 1 for a remote error and 0 for a local one; kw and yg read and
	/// overwrite it.
	/// </summary>
	protected int errorOrigin;

	/// <summary>
	/// Written by HandleSSLError, 2 for fatal and 1 otherwise; the constructor starts it at 1.
	/// </summary>
	protected int errorSeverity;

	/// <summary>
	/// Reachable only through the "TempPath" named setting in CT and E.
	/// </summary>
	protected string tempPath;

	protected ua socketSettings;

	protected uq serverSettings;

	protected zN extraSettings;

	/// <summary>
	/// Copied into server.SocketSettings.DualStack when kO runs, so it takes effect on the next
	/// start.
	/// </summary>
	protected bool dualStack;

	protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
	{
		if (component != null)
		{
			// accept goes to the component inside a bool array and is reassigned from that array
			// afterwards, so the component's answer decides whether the socket is accepted.
			bool[] acceptRef = sbx200x.kB.ey(accept);
			component.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
			accept = sbx200x.kB.eF(acceptRef);
		}
	}

	protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket)
	{
		if (component != null)
			component.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
	}

	protected void HandleDisconnect(object sender)
	{
		if (component != null)
		{
			long connectionId;
			// Only a session thread carries a ThreadId; any other sender is reported with
			// connection id -1.
			if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
				connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ThreadId;
			else
				connectionId = -1;
			component.FireDisconnect(connectionId);
		}
	}

	protected void HandleResourceOpen(object sender, string url, ref object handle)
	{
		object fileHandle = null;
		// The url is opened through the disk adapter, so it resolves against the base path; any
		// nonzero error code leaves handle null instead of throwing.
		int errorCode = diskAdapter.FileOpen(url, 1, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref fileHandle);
		if (errorCode != 0)
			handle = null;
		else
			handle = fileHandle;
	}

	protected void HandleResourceRead(object sender, object handle, ref byte[] buffer, ref int count)
	{
		int errorCode = 0;
		// Reads into buffer from offset 0 and replaces count with FileRead's result; on an error
		// count becomes 0, so the server receives no data for that call.
		count = diskAdapter.FileRead(handle, buffer, 0, count, ref errorCode);
		if (errorCode != 0)
			count = 0;
	}

	protected void HandleResourceClose(object sender, object handle)
	{
		diskAdapter.FileClose(handle);
	}

	protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote)
	{
		// Maps the flags to the stored values; for example, a fatal remote error gives severity 2
		// and origin 1, and a non-fatal local one gives severity 1 and origin 0. FireError is
		// always passed an empty message.
		if (fatal)
			errorSeverity = 2;
		else
			errorSeverity = 1;
		if (remote)
			errorOrigin = 1;
		else
			errorOrigin = 0;
		if (component != null)
			component.FireError(errorCode, "");
	}

	/// <summary>
	/// Subscribed to both OnSessionCreate and OnSessionDestroy; the session's stage decides the
	/// notification. Established fires SessionEstablished with the thread id and session, Closing
	/// fires SessionClosed, and any other stage fires nothing.
	/// </summary>
	protected void HandleSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session)
	{
		if (component == null)
			return;
		SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
		SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
		if (spSession.Stage == SBXMLSAMLCommon.TSBSAMLSessionStage.ssEstablished)
			component.FireSessionEstablished(thread.ThreadId, spSession.Session);
		else
			if (spSession.Stage == SBXMLSAMLCommon.TSBSAMLSessionStage.ssClosing)
				component.FireSessionClosed(thread.ThreadId);
	}

	/// <summary>
	/// Copies each holder's H onto the server and skips null holders; it is called before saving
	/// metadata and before starting, so the server uses the latest certificates.
	/// </summary>
	protected void ApplyCertificates()
	{
		if (signingCertificateHolder != null)
			server.SigningCertificate = signingCertificateHolder.H;
		if (encryptionCertificateHolder != null)
			server.EncryptionCertificate = encryptionCertificateHolder.H;
		if (metaSigningCertificateHolder != null)
			server.MetaSigningCertificate = metaSigningCertificateHolder.H;
	}

	public bool t()
	{
		return server.Active;
	}

	public string e()
	{
		return diskAdapter.BasePath;
	}

	public void y(string value)
	{
		diskAdapter.BasePath = value;
	}

	public string D()
	{
		return server.Host;
	}

	public void b(string value)
	{
		server.Host = value;
	}

	public string V()
	{
		return server.URL;
	}

	public void n(string value)
	{
		server.URL = value;
	}

	/// <summary>
	/// Joins the resources with ';' and then cuts at the last index to drop the trailing separator;
	/// for example, "/a" and "/b" give "/a;/b;" and then "/a;/b".
	/// </summary>
	public string l()
	{
		string result = "";
		for (int index = 0; index < server.ProtectedResources.Count; index++)
			result = result + server.ProtectedResources[index] + ";";
		int length = result != null ? result.Length : 0;
		return SBStrUtils.__Global.StringRemove(result, length - 1);
	}

	public void F(string value)
	{
		// Commas are treated as separators too, so "/a,/b;/c" becomes "/a;/b;/c" and yields three
		// entries; the existing list is replaced as a whole.
		string normalized = SBStrUtils.__Global.StringReplace(value, ",", ";");
		string[] resources = SBStrUtils.__Global.StringSplit(normalized, ';', true);
		server.ProtectedResources.Clear();
		int count = resources != null ? resources.Length : 0;
		for (int index = 0; index < count; index++)
			server.ProtectedResources.Add(resources[index]);
	}

	public int w()
	{
		return server.Port;
	}

	public void V(int value)
	{
		server.Port = value;
	}

	public Bw i()
	{
		return knownCertificates;
	}

	public void g(Bw value)
	{
		// Assigning the current list or the holder itself does nothing; otherwise value is passed
		// to the holder's CS and the holder becomes the current list.
		if (value == knownCertificates || value == knownCertificatesHolder)
			return;

		if (value != null)
		{
			knownCertificatesHolder.CS(value);
			knownCertificates = knownCertificatesHolder;
		}
		else
		{
			// Null empties the holder but keeps it allocated for kO, and makes i() return null.
			knownCertificatesHolder.Clear();
			knownCertificates = null;
		}
	}

	public Bw M()
	{
		return signingChain;
	}

	/// <summary>
	/// Mirrors g for the signing chain list, which kO turns into the server's SigningCertStorage.
	/// </summary>
	public void D(Bw value)
	{
		if (value == signingChain || value == signingChainHolder)
			return;

		if (value != null)
		{
			signingChainHolder.CS(value);
			signingChain = signingChainHolder;
		}
		else
		{
			signingChainHolder.Clear();
			signingChain = null;
		}
	}

	public Bv r()
	{
		return signingCertificate;
	}

	public void e(Bv value)
	{
		// Only the alias is compared, not the holder; a non-null value is passed to the holder's
		// CY.
		if (value != signingCertificate)
		{
			if (value != null)
			{
				signingCertificateHolder.CY(value);
				signingCertificate = signingCertificateHolder;
			}
			else
			{
				// The holder stays non-null, so ApplyCertificates still passes its H, now
				// invalidated, to the server.
				if (signingCertificateHolder.H != null)
					signingCertificateHolder.H.Invalidate();
				signingCertificate = null;
			}
		}
	}

	public Bv O()
	{
		return encryptionCertificate;
	}

	public void h(Bv value)
	{
		if (value != encryptionCertificate)
		{
			if (value != null)
			{
				encryptionCertificateHolder.CY(value);
				encryptionCertificate = encryptionCertificateHolder;
			}
			else
			{
				if (encryptionCertificateHolder.H != null)
					encryptionCertificateHolder.H.Invalidate();
				encryptionCertificate = null;
			}
		}
	}

	public Bv P()
	{
		return metaSigningCertificate;
	}

	public void M(Bv value)
	{
		if (value != metaSigningCertificate)
		{
			if (value != null)
			{
				metaSigningCertificateHolder.CY(value);
				metaSigningCertificate = metaSigningCertificateHolder;
			}
			else
			{
				if (metaSigningCertificateHolder.H != null)
					metaSigningCertificateHolder.H.Invalidate();
				metaSigningCertificate = null;
			}
		}
	}

	public string kB()
	{
		return server.MetadataURL;
	}

	public void t(string value)
	{
		server.MetadataURL = value;
	}

	public bool kk()
	{
		return server.SignMetadata;
	}

	public void w(bool value)
	{
		server.SignMetadata = value;
	}

	public bool kS()
	{
		return server.UseTLS;
	}

	public void X(bool value)
	{
		server.UseTLS = value;
	}

	public string kG()
	{
		return server.AssertionConsumerService;
	}

	public void Z(string value)
	{
		server.AssertionConsumerService = value;
	}

	public string ka()
	{
		return server.SingleLogoutService;
	}

	public void yO(string value)
	{
		server.SingleLogoutService = value;
	}

	public string kF()
	{
		return server.ArtifactResolutionService;
	}

	public void yy(string value)
	{
		server.ArtifactResolutionService = value;
	}

	public string kC()
	{
		return server.LogoutPage;
	}

	public void yb(string value)
	{
		server.LogoutPage = value;
	}

	public string kt()
	{
		return server.Issuer;
	}

	public void yC(string value)
	{
		server.Issuer = value;
	}

	public bool ke()
	{
		return server.SignAuthnRequests;
	}

	public void yn(bool value)
	{
		server.SignAuthnRequests = value;
	}

	public bool kD()
	{
		return server.SignLogoutRequests;
	}

	public void yF(bool value)
	{
		server.SignLogoutRequests = value;
	}

	public bool kY()
	{
		return server.SignArtifactResolveRequests;
	}

	public void yV(bool value)
	{
		server.SignArtifactResolveRequests = value;
	}

	public string kx()
	{
		return server.RedirectOnLogoutPage;
	}

	public void yU(string value)
	{
		server.RedirectOnLogoutPage = value;
	}

	/// <summary>
	/// The binding enum is converted to an int with rer.n and back with rer.M, so callers see plain
	/// integers.
	/// </summary>
	public int kH()
	{
		return rer.n(server.SPToIDPBinding);
	}

	public void yS(int value)
	{
		server.SPToIDPBinding = rer.M(value);
	}

	public int kU()
	{
		return rer.n(server.PreferredIDPToSPBinding);
	}

	public void yJ(int value)
	{
		server.PreferredIDPToSPBinding = rer.M(value);
	}

	/// <summary>
	/// Binding sets are exchanged as strings, converted by rer.h on read and rer.A on write.
	/// </summary>
	public string kV()
	{
		return rer.h(server.SingleLogoutServiceBindings);
	}

	public void yk(string value)
	{
		server.SingleLogoutServiceBindings = rer.A(value);
	}

	public string kl()
	{
		return rer.h(server.AssertionConsumerServiceBindings);
	}

	public void ya(string value)
	{
		server.AssertionConsumerServiceBindings = rer.A(value);
	}

	public int kw()
	{
		return errorOrigin;
	}

	public void yg(int value)
	{
		errorOrigin = value;
	}

	public int ki()
	{
		return errorSeverity;
	}

	public void yQ(int value)
	{
		errorSeverity = value;
	}

	public ua kQ()
	{
		return socketSettings;
	}

	/// <summary>
	/// Exposes serverSettings, which kO passes the server to before start-up.
	/// </summary>
	public dg kJ()
	{
		return serverSettings;
	}

	public zN kM()
	{
		return extraSettings;
	}

	public bool kr()
	{
		return dualStack;
	}

	public void yD(bool value)
	{
		dualStack = value;
	}

	/// <summary>
	/// Each recognised name reads a server property or a local field and formats it with NG().Cz;
	/// unknown names go to base.CT. BoundPort is readable here, but E has no branch for it, so
	/// writing it falls through to base.E.
	/// </summary>
	protected override string CT(string name)
	{
		if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true))
			return NG().Cz(server.SendBufferSize);
		else
			if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
				return NG().Cz(server.ServerName);
			else
				if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
					return NG().Cz(server.MaxIssueInstantTimeDiff);
				else
					if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
						return NG().Cz(server.PortRangeFrom);
					else
						if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
							return NG().Cz(server.PortRangeTo);
						else
							if (SBStrUtils.__Global.StringEquals(name, "BoundPort", true))
								return NG().Cz(server.BoundPort);
							else
								if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
									return NG().Cz(server.SessionTTL);
								else
									if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true))
										return NG().Cz(server.SessionTimeout);
									else
										if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
											return NG().Cz(server.HandshakeTimeout);
										else
											if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
												return NG().Cz(tempPath);
											else
												if (SBStrUtils.__Global.StringEquals(name, "DualStack", true))
													return NG().Cz(B);
												else
													return base.CT(name);
	}

	/// <summary>
	/// Numeric and boolean settings pass the current value along with the text to NG(); string
	/// settings use NG().c; DualStack goes through property B into dualStack.
	/// </summary>
	protected override void E(string name, string value)
	{
		if (SBStrUtils.__Global.StringEquals(name, "SendBufferSize", true))
			server.SendBufferSize = NG().CU(value, server.SendBufferSize);
		else
			if (SBStrUtils.__Global.StringEquals(name, "ServerName", true))
				server.ServerName = NG().c(value);
			else
				if (SBStrUtils.__Global.StringEquals(name, "MaxIssueInstantTimeDiff", true))
					server.MaxIssueInstantTimeDiff = NG().CU(value, server.MaxIssueInstantTimeDiff);
				else
					if (SBStrUtils.__Global.StringEquals(name, "PortRangeFrom", true))
						server.PortRangeFrom = NG().CU(value, server.PortRangeFrom);
					else
						if (SBStrUtils.__Global.StringEquals(name, "PortRangeTo", true))
							server.PortRangeTo = NG().CU(value, server.PortRangeTo);
						else
							if (SBStrUtils.__Global.StringEquals(name, "SessionTTL", true))
								server.SessionTTL = NG().CU(value, server.SessionTTL);
							else
								if (SBStrUtils.__Global.StringEquals(name, "SessionTimeout", true))
									server.SessionTimeout = NG().CU(value, server.SessionTimeout);
								else
									if (SBStrUtils.__Global.StringEquals(name, "HandshakeTimeout", true))
										server.HandshakeTimeout = NG().CU(value, server.HandshakeTimeout);
									else
										if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
											tempPath = NG().c(value);
										else
											if (SBStrUtils.__Global.StringEquals(name, "DualStack", true))
												B = NG().u(value, B);
											else
												base.E(name, value);
	}

	public rHo(object owner, object options) : base(owner, options)
	{
		if (owner is rtz)
			component = (rtz)owner;
		// Runs before any SAML object is created below.
		SBXMLSAMLCore.__Global.Initialize();
		tempPath = "";
		dualStack = false;
		errorSeverity = 1;
		// The session manager and one-time-use cache are created here and attached to the server a
		// few lines below.
		sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
		oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
		diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
		knownCertificatesHolder = new Bw();
		knownCertificates = knownCertificatesHolder;
		knownCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
		signingChainHolder = new Bw();
		signingChain = signingChainHolder;
		signingChainStorage = new SBCustomCertStorage.TElMemoryCertStorage();
		server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
		server.SessionManager = sessionManager;
		server.AssertionsOneTimeUseCache = oneTimeUseCache;
		signingCertificateHolder = new Bv();
		signingCertificate = signingCertificateHolder;
		metaSigningCertificateHolder = new Bv();
		metaSigningCertificate = metaSigningCertificateHolder;
		encryptionCertificateHolder = new Bv();
		encryptionCertificate = encryptionCertificateHolder;
		// HandleSessionEvent is subscribed to both session events; it tells them apart by session
		// stage.
		server.OnAccept += HandleAccept;
		server.OnConnect += HandleConnect;
		server.OnDisconnect += HandleDisconnect;
		server.OnResourceOpen += HandleResourceOpen;
		server.OnResourceRead += HandleResourceRead;
		server.OnResourceClose += HandleResourceClose;
		server.OnSSLError += HandleSSLError;
		server.OnSessionCreate += HandleSessionEvent;
		server.OnSessionDestroy += HandleSessionEvent;
		socketSettings = new ua();
		serverSettings = new uq();
		extraSettings = new zN();
		zs.s().F();
	}

	/// <summary>
	/// Each owned object from the constructor is passed by reference to kB.s and its field is
	/// reassigned from the result, then base.NR runs; alias fields and component are left as they
	/// are.
	/// </summary>
	public override void NR()
	{
		object item = server;
		sbx200x.kB.s(ref item);
		server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)item;
		item = sessionManager;
		sbx200x.kB.s(ref item);
		sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager)item;
		item = oneTimeUseCache;
		sbx200x.kB.s(ref item);
		oneTimeUseCache = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache)item;
		item = knownCertStorage;
		sbx200x.kB.s(ref item);
		knownCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)item;
		item = knownCertificatesHolder;
		sbx200x.kB.s(ref item);
		knownCertificatesHolder = (Bw)item;
		item = signingChainStorage;
		sbx200x.kB.s(ref item);
		signingChainStorage = (SBCustomCertStorage.TElMemoryCertStorage)item;
		item = signingChainHolder;
		sbx200x.kB.s(ref item);
		signingChainHolder = (Bw)item;
		item = signingCertificateHolder;
		sbx200x.kB.s(ref item);
		signingCertificateHolder = (Bv)item;
		item = encryptionCertificateHolder;
		sbx200x.kB.s(ref item);
		encryptionCertificateHolder = (Bv)item;
		item = metaSigningCertificateHolder;
		sbx200x.kB.s(ref item);
		metaSigningCertificateHolder = (Bv)item;
		item = diskAdapter;
		sbx200x.kB.s(ref item);
		diskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)item;
		item = socketSettings;
		sbx200x.kB.s(ref item);
		socketSettings = (ua)item;
		item = serverSettings;
		sbx200x.kB.s(ref item);
		serverSettings = (uq)item;
		item = extraSettings;
		sbx200x.kB.s(ref item);
		extraSettings = (zN)item;
		base.NR();
	}

	/// <summary>
	/// Certificates are applied first so that the saved SP metadata reflects the current signing,
	/// encryption and metadata-signing certificates; failures are routed through dj.CU.
	/// </summary>
	public void ye(string fileName)
	{
		try
		{
			ApplyCertificates();
			server.SaveMetadata(fileName);
		}
		catch (Exception ex)
		{
			dj.CU(ex, "Failed to save the SAMP SP metadata to a file");
		}
	}

	/// <summary>
	/// Loads IdP metadata into the server; no certificates are applied, and failures go through
	/// dj.CU.
	/// </summary>
	public void yh(string fileName)
	{
		try
		{
			server.LoadIDPMetadata(fileName);
		}
		catch (Exception ex)
		{
			dj.CU(ex, "Failed to load the SAMP IdP metadata from a file");
		}
	}

	/// <summary>
	/// Stream variant of ye, with the same certificate step and error routing.
	/// </summary>
	public void yL(System.IO.Stream stream)
	{
		try
		{
			ApplyCertificates();
			server.SaveMetadata(stream);
		}
		catch (Exception ex)
		{
			dj.CU(ex, "Failed to save the SAMP SP metadata to a file");
		}
	}

	/// <summary>
	/// Stream variant of yh.
	/// </summary>
	public void yR(System.IO.Stream stream)
	{
		try
		{
			server.LoadIDPMetadata(stream);
		}
		catch (Exception ex)
		{
			dj.CU(ex, "Failed to load the SAMP IdP metadata from a file");
		}
	}

	/// <summary>
	/// Start-up needs a non-empty base path and an inactive server; each failed check is passed to
	/// kB.g with a code and message.
	/// </summary>
	public void kO()
	{
		string basePath = diskAdapter.BasePath;
		int basePathLength = basePath != null ? basePath.Length : 0;
		if (basePathLength == 0)
			sbx200x.kB.g(30408707, "Base directory property is not set");
		if (server.Active)
			sbx200x.kB.g(1048579, "The server is already in active state");
		// The server is passed to serverSettings.w before the IPv6 flag from socketSettings and
		// the dualStack flag are set.
		serverSettings.w(server);
		server.UseIPv6 = socketSettings.ww();
		server.SocketSettings.DualStack = dualStack;
		// A list is moved into its memory storage with Bd.b, and that storage is assigned to the
		// server, only when the holder's g() is positive; kN clears both storages.
		if (knownCertificatesHolder != null && knownCertificatesHolder.g() > 0)
		{
			Bd.b(knownCertificatesHolder, knownCertStorage, true);
			server.CertStorage = knownCertStorage;
		}

		if (signingChainHolder != null && signingChainHolder.g() > 0)
		{
			Bd.b(signingChainHolder, signingChainStorage, true);
			server.SigningCertStorage = signingChainStorage;
		}

		ApplyCertificates();
		// Gives the adapter to W under a named stage key before the base directory is listed.
		W(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", diskAdapter);
		// If no protected resources are configured, each file entry under the base path is
		// protected; directories are skipped. Paths get forward slashes and a leading '/', so
		// "docs\a.html" becomes "/docs/a.html".
		if (server.ProtectedResources.Count == 0)
		{
			SBCustomFSAdapter.TElVFSEntryInformationList entries;
			int errorCode = diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
			if (errorCode != 0)
				sbx200x.kB.g(errorCode, "Failed to list the base directory");
			for (int index = 0; index < entries.Count; index++)
			{
				SBCustomFSAdapter.TElVFSEntryInformation entry = entries[index];
				if (entry.FileType == SBCustomFSAdapter.TSBVFSFileType.vfsFile)
				{
					string resource = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
					if (!SBStrUtils.__Global.StringStartsWith(resource, "/"))
						resource = "/" + resource;
					server.ProtectedResources.Add(resource);
				}
			}
		}

		// The server is handed to W before activation, and an activation failure is routed through
		// dj.CU.
		try
		{
			W(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", server);
			server.Active = true;
		}
		catch (Exception ex)
		{
			dj.CU(ex, "Failed to start the server");
		}
	}

	/// <summary>
	/// The finally block clears both certificate storages even if deactivation fails; when the
	/// server is not active, only the clearing happens.
	/// </summary>
	public void kN()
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
					dj.CU(ex, "Failed to stop the server");
				}
			}
		}
		finally
		{
			knownCertStorage.Clear();
			signingChainStorage.Clear();
		}
	}

	/// <summary>
	/// Wraps dualStack through kr and yD so that CT and E can handle the "DualStack" setting.
	/// </summary>
	[kt()]
	protected bool B
	{
		get
		{
			return kr();
		}
		set
		{
			yD(value);
		}
	}

	/// <summary>
	/// Returns the WC singleton, which CT and E use for value conversions.
	/// </summary>
	public override kp.kS NG()
	{
		return WC.C;
	}

	/// <summary>
	/// Descriptor for rHo: NQ reports the type and d constructs a new instance with the given owner
	/// and options; the static constructor creates the single instance C, and NI and Nx only defer
	/// to the base.
	/// </summary>
	public class WC : dk.kA
	{
		internal static readonly WC C;

		static WC()
		{
			C = new WC();
		}

		public override Type NQ()
		{
			return typeof(rHo);
		}

		public override object d(object owner, object options)
		{
			return new rHo(owner, options);
		}

		public override void NI()
		{
			base.NI();
		}

		public override void Nx()
		{
			base.Nx();
		}
	}
}
}

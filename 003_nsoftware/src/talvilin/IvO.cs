/*
 * Runs a SAML service-provider HTTP server and bridges it to an owner object. A server instance is
 * built in Reset with every library event routed to a Handle* method. Most handlers turn the event
 * into an owner Fire* call, passing ref values through arrays so the owner can change them.
 * Configuration lives in fields, certificate holder/slot pairs, endpoint lists and setting
 * objects. ApplyCertificates and ApplyEndpoints push it to the server before start (eD) or
 * metadata export, and LoadFromServer pulls it back after metadata import. Resources are served
 * from a disk adapter, or from per-connection documents the owner supplies when a session thread
 * wants a custom response.
 */
using System;
using System.IO;

namespace talvilin
{
	/// <summary>
	/// Field pairs such as signingCertHolder/signingCert follow one pattern: the holder is created
	/// in the constructor and kept for the object's life, and the plain field points at the holder
	/// while a value is assigned or is null when cleared. Getters return the plain field, so null
	/// means "not set".
	/// </summary>
	public class IvO : Ixa
	{
		/// <summary>
		/// Receives every Fire* callback. It is set only when the constructor's sender is an Ivy,
		/// so handlers check it for null and skip the notification when it is missing.
		/// </summary>
		protected Ivy owner;

		/// <summary>
		/// Serves requests that are not custom responses, from its BasePath directory. eD also
		/// lists this directory to fill the protected resource list when that list is empty.
		/// </summary>
		protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;

		/// <summary>
		/// Document store keyed by connection ID and document ID. eO and HandleResourceWrite put
		/// data in; OO, OK and HandleResourceRead read it through K, and the resource handlers call
		/// B after each owner round trip.
		/// </summary>
		protected ON documents;

		/// <summary>
		/// When true, eD configures everything but never sets the server active and does not
		/// require a base directory, and the header accessors OB, Op and ee accept an inactive
		/// server.
		/// </summary>
		protected bool offlineMode;

		/// <summary>
		/// Replaced by a new instance on every Reset. The handler subscriptions exist only on that
		/// new instance, so a server created any other way would raise no callbacks into this
		/// class.
		/// </summary>
		protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;

		/// <summary>
		/// Created once in the constructor as a TElMemorySessionManager and kept across resets.
		/// Reset clears it rather than replacing it, and the SessionStickAroundTime and
		/// IgnoreSessionRefCountsWhenDisposing settings cast it back to that type.
		/// </summary>
		protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;

		/// <summary>
		/// Created once in the constructor. Reset clears it and attaches it to each new server so
		/// assertion reuse tracking carries the same object.
		/// </summary>
		protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;

		/// <summary>
		/// Always-present holder for the TLS server certificates. eD copies its contents into
		/// serverCertStorage when it holds at least one entry.
		/// </summary>
		protected INj serverCertsHolder;

		/// <summary>
		/// Either null or the same object as serverCertsHolder; j(INj) switches between the two.
		/// </summary>
		protected INj serverCerts;

		/// <summary>
		/// Filled from serverCertsHolder in eD and given to server.CertStorage. It is cleared in et
		/// after stopping and in Reset.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;

		/// <summary>
		/// Always-present holder for extra signing certificates. eD copies it into
		/// signingCertStorage when it holds at least one entry.
		/// </summary>
		protected INj signingCertsHolder;

		/// <summary>
		/// Either null or signingCertsHolder, switched by C(INj). eS returns this value through ep.
		/// </summary>
		protected INj signingCerts;

		/// <summary>
		/// Given to server.SigningCertStorage in eD, and to outgoing signature handlers when eS
		/// reports a non-empty list.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;

		/// <summary>
		/// Holds the single signing certificate. HandleSignatureHandlerPrepared reads its
		/// certificate directly for outgoing signatures.
		/// </summary>
		protected INu signingCertHolder;

		/// <summary>
		/// Non-null only while a signing certificate is assigned. ApplyCertificates then copies its
		/// certificate to server.SigningCertificate.
		/// </summary>
		protected INu signingCert;

		/// <summary>
		/// Always-present holder for the single encryption certificate.
		/// </summary>
		protected INu encryptionCertHolder;

		/// <summary>
		/// Non-null while an encryption certificate is assigned. ApplyCertificates uses it for
		/// server.EncryptionCertificate.
		/// </summary>
		protected INu encryptionCert;

		/// <summary>
		/// Always-present holder for the metadata signing certificate.
		/// </summary>
		protected INu metaSigningCertHolder;

		/// <summary>
		/// Non-null while a metadata signing certificate is assigned. Whether it is null decides
		/// server.SignMetadata in iB.
		/// </summary>
		protected INu metaSigningCert;

		/// <summary>
		/// Always-present holder for the signing key. Clearing the key through ia invalidates the
		/// holder's d_ value.
		/// </summary>
		protected fa signingKeyHolder;

		/// <summary>
		/// Non-null while a key is assigned. ApplyCertificates passes its d_ to server.SigningKey
		/// only when d_ is a TElPublicKeyMaterial.
		/// </summary>
		protected fa signingKey;

		/// <summary>
		/// Only stored and returned through the TempPath configuration key, and reset to an empty
		/// string.
		/// </summary>
		protected string tempPath;

		/// <summary>
		/// Reset through BP in Reset. Its BY value becomes server.UseIPv6 in eD.
		/// </summary>
		protected yI socketSettings;

		/// <summary>
		/// Applied to the server in eD by calling d with the server, after the session manager's
		/// metadata cache is reset.
		/// </summary>
		protected Zb tlsSettings;

		protected IIN auxiliarySettings;

		/// <summary>
		/// Copied to server.SocketSettings.DualStack in eD. Reset sets it back to false.
		/// </summary>
		protected bool dualStack;

		/// <summary>
		/// Organization strings feed the Organization element in HandleMetadataPrepared. The name
		/// gates the whole element, and the language applies to all three entries. ApplyEndpoints
		/// overwrites each one from spSettings when that value is non-empty.
		/// </summary>
		protected string organizationName;

		protected string organizationDisplayName;

		protected string organizationURL;

		protected string organizationLang;

		/// <summary>
		/// Semicolon-separated key=value text parsed into a ContactPerson element when metadata is
		/// prepared.
		/// </summary>
		protected string contactPerson;

		/// <summary>
		/// Semicolon-separated key=value text parsed into an AttributeConsumingService element when
		/// metadata is prepared.
		/// </summary>
		protected string attributeConsumingService;

		/// <summary>
		/// The four IdP service strings are only stored and returned through the IDPSSO, IDPSLS,
		/// IDPARS and IDPAQS keys, and reset to empty strings.
		/// </summary>
		protected string idpSSO;

		protected string idpSLS;

		protected string idpARS;

		protected string idpAQS;

		/// <summary>
		/// The SAML action and resource flags are kept only for the configuration keys of the same
		/// names.
		/// </summary>
		protected string samlAction;

		protected bool samlResourceProtected;

		protected bool samlResourceSpecial;

		/// <summary>
		/// Exposed two ways: SAMLBuffer passes it through Ol.V and Ol.Is, and SAMLString reads and
		/// writes it as UTF-8 text.
		/// </summary>
		protected byte[] samlBuffer;

		protected SBSharedResource.TElSharedResource sharedResource;

		/// <summary>
		/// Read in eD: 0 disables client authentication, 1 requests a client certificate, and any
		/// other value requires one.
		/// </summary>
		protected int clientAuthMode;

		/// <summary>
		/// Snapshot of one client connection built by iT. The previous instance goes through Ol.f
		/// before it is replaced or cleared.
		/// </summary>
		protected Zk clientInfo;

		/// <summary>
		/// Certificates of the connection last inspected by iT. iT clears the list before refilling
		/// it, and Reset clears it too.
		/// </summary>
		protected INj clientCertificates;

		/// <summary>
		/// Signing and metadata settings for this provider. The constructor registers
		/// HandleSettingsChanged with it, so any change sets the gev flag.
		/// </summary>
		protected Ixb spSettings;

		/// <summary>
		/// Returns the object to its starting state: clears the stores and caches, builds a new
		/// server wired to every handler, empties the certificate and key slots, resets the setting
		/// objects and sets simple fields to defaults. The constructor and aO call it. Every helper
		/// it touches must already exist, which is why the constructor creates them all first.
		/// </summary>
		private void Reset()
		{
			this.documents.h();
			this.serverCertsHolder.Clear();
			this.serverCertStorage.Clear();
			this.signingCertsHolder.Clear();
			this.signingCertStorage.Clear();
			this.sessionManager.Clear();
			this.oneTimeUseCache.Clear();
			object obj;
			// An existing server goes through Ol.f before a new one is always created, so each
			// subscription below is attached exactly once to the current instance.
			if (this.server != null)
			{
				obj = this.server;
				Ol.f(ref obj);
				this.server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)obj;
			}
			this.server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
			// The shared session manager and one-time-use cache outlive the server and are
			// reattached to every new instance. Without this, sessions would not be tracked by the
			// object the SessionStickAroundTime settings cast.
			this.server.SessionManager = this.sessionManager;
			this.server.AssertionsOneTimeUseCache = this.oneTimeUseCache;
			// Each library event gets one handler. HandleSessionEvent serves both session creation
			// and destruction and tells them apart by the session stage.
			this.server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(this.HandleAccept);
			this.server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(this.HandleConnect);
			this.server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(this.HandleDisconnect);
			this.server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(this.HandleResourceRequested);
			this.server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(this.HandleResourceOpen);
			this.server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(this.HandleResourceRead);
			this.server.OnResourceWrite += new SBXMLSAMLCommon.TSBSAMLResourceWriteEvent(this.HandleResourceWrite);
			this.server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(this.HandleResourceClose);
			this.server.OnSSLError += new SBUtils.TSBErrorEvent(this.HandleSSLError);
			this.server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(this.HandleSessionEvent);
			this.server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(this.HandleSessionEvent);
			this.server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(this.HandleMetadataPrepared);
			this.server.OnChangeSessionStage += new SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent(this.HandleChangeSessionStage);
			this.server.OnResponderError += new SBXMLSAMLCommon.TSBSAMLResponderErrorEvent(this.HandleResponderError);
			this.server.OnLogout += new SBXMLSAMLCommon.TSBSAMLLogoutEvent(this.HandleLogout);
			this.server.OnRequestPrepared += new SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent(this.HandleRequestPrepared);
			this.server.OnRequestReceived += new SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent(this.HandleRequestReceived);
			this.server.OnResponseReceived += new SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent(this.HandleResponseReceived);
			this.server.OnResponsePrepared += new SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent(this.HandleResponsePrepared);
			this.server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(this.HandleBindingXMLPrepared);
			this.server.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(this.HandleBindingXMLReceived);
			this.server.OnBeforeBindingUse += new SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent(this.HandleBeforeBindingUse);
			this.server.OnResponseStatusCode += new SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent(this.HandleResponseStatusCode);
			this.server.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(this.HandleListeningStarted);
			this.server.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(this.HandleListeningStopped);
			this.server.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(this.HandleException);
			this.server.OnSessionInfoNeeded += new SBXMLSAMLCommon.TSBSAMLSessionInfoNeededEvent(this.HandleSessionInfoNeeded);
			this.server.OnSaveSessionState += new SBXMLSAMLCommon.TSBSAMLSaveSessionStateEvent(this.HandleSaveSessionState);
			this.server.OnRetrieveSessionState += new SBXMLSAMLCommon.TSBSAMLRetrieveSessionStateEvent(this.HandleRetrieveSessionState);
			this.server.OnAuthnRequestPrepared += new SBSAMLServiceProvider.TSBSAMLSPAuthnRequestPreparedEvent(this.HandleAuthnRequestPrepared);
			this.server.OnLogoutRequestPrepared += new SBSAMLServiceProvider.TSBSAMLSPLogoutRequestPreparedEvent(this.HandleLogoutRequestPrepared);
			this.server.OnLogoutCompleted += new SBSAMLServiceProvider.TSBSAMLSPLogoutCompletedEvent(this.HandleLogoutCompleted);
			this.server.OnLogoutResponseReceived += new SBSAMLServiceProvider.TSBSAMLSPLogoutResponseReceivedEvent(this.HandleLogoutResponseReceived);
			this.server.OnAssertionReceived += new SBSAMLServiceProvider.TSBSAMLSPAssertionReceivedEvent(this.HandleAssertionReceived);
			this.server.OnSAMLMessageReceived += new SBXMLSAMLCommon.TSBSAMLMessageReceivedEvent(this.HandleSAMLMessageReceived);
			this.server.OnSAMLMessagePrepared += new SBXMLSAMLCommon.TSBSAMLMessagePreparedEvent(this.HandleSAMLMessagePrepared);
			this.server.OnSignatureHandlerPrepared += new SBXMLSAMLCommon.TSBSAMLSignatureHandlerPreparedEvent(this.HandleSignatureHandlerPrepared);
			this.server.OnRedirectSignatureFound += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureFoundEvent(this.HandleRedirectSignatureFound);
			this.server.OnRedirectSignatureValidated += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureValidatedEvent(this.HandleRedirectSignatureValidated);
			this.server.OnError += new SBXMLSAMLCommon.TSBSAMLErrorEvent(this.HandleError);
			// Null clears each single certificate and key slot. If a metadata signing certificate
			// was set, iB(null) also turns off SignMetadata, so this must run after the new server
			// exists.
			this.M((INu)null);
			this.iB(null);
			this.l((INu)null);
			this.ia(null);
			this.clientCertificates.Clear();
			// The client snapshot is released and the field cleared, so eI returns null until iT
			// runs again.
			if (this.clientInfo != null)
			{
				obj = this.clientInfo;
				Ol.f(ref obj);
				this.clientInfo = (Zk)obj;
				this.clientInfo = null;
			}
			// The setting objects are reset in place rather than replaced, so references handed
			// out earlier by eM, eb, eh and eO stay valid.
			this.socketSettings.BP();
			this.tlsSettings.gi();
			this.auxiliarySettings.P();
			this.spSettings.M();
			// Organization, contact and attribute-service strings are not reset here, so they keep
			// their values across a reset.
			this.offlineMode = false;
			this.tempPath = "";
			this.dualStack = false;
			this.idpSSO = "";
			this.idpSLS = "";
			this.idpARS = "";
			this.idpAQS = "";
			this.samlAction = "";
			this.samlResourceProtected = false;
			this.samlResourceSpecial = false;
			this.samlBuffer = Ol.V();
			// CRLF becomes the list separator used by x, Y and the SessionIndex session value.
			this.ewi = "\r\n";
		}

		/// <summary>
		/// Lets the owner veto an incoming socket. accept goes in through a bool array the owner
		/// may change, and the value read back replaces accept. Without an owner the library's
		/// default decision stands.
		/// </summary>
		protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (this.owner != null)
			{
				bool[] acceptRef = Ol.Ia(accept);
				this.owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = Ol.IC(acceptRef);
			}
		}

		/// <summary>
		/// Reports a new connection with the socket's remote address and port under the library's
		/// connection ID.
		/// </summary>
		protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket)
		{
			if (this.owner != null)
			{
				this.owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
			}
		}

		/// <summary>
		/// Only SP session threads carry a connection ID; any other sender is reported as -1, the
		/// same marker the other handlers use.
		/// </summary>
		protected void HandleDisconnect(object sender)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
				{
					connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				this.owner.FireDisconnect(connectionId);
			}
		}

		/// <summary>
		/// Asks the owner about a requested URL. The three flags and the status code travel through
		/// arrays so the owner can change any of them, and the HTTP method is passed as its string
		/// name. Senders that are not session threads are reported with ID -1 and an empty session.
		/// </summary>
		protected void HandleResourceRequested(object sender, string url, SBHTTPSCommon.TSBHTTPMethod method, ref bool flagA, ref bool flagB, ref bool flagC, ref int code)
		{
			if (this.owner != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1L;
					sessionId = "";
				}
				bool[] flagARef = Ol.Ia(flagA);
				bool[] flagBRef = Ol.Ia(flagB);
				bool[] flagCRef = Ol.Ia(flagC);
				int[] codeRef = Ol.IN(code);
				this.owner.FireResourceRequest(connectionId, sessionId, url, SBHTTPSCommon.__Global.GetHTTPMethodString(method), flagARef, flagBRef, flagCRef, codeRef);
				flagA = Ol.IC(flagARef);
				flagB = Ol.IC(flagBRef);
				flagC = Ol.IC(flagCRef);
				code = Ol.II(codeRef);
			}
		}

		/// <summary>
		/// Produces the handle that the read, write and close handlers receive. A custom-response
		/// thread gets an Ixx record the owner agreed to serve. Any other SP thread gets a disk
		/// file handle. handle is left untouched when there is no owner or the sender is not an SP
		/// session thread.
		/// </summary>
		protected void HandleResourceOpen(object sender, string url, SBHTTPSCommon.TSBHTTPMethod method, ref object handle)
		{
			object fileHandle = null;
			if (this.owner != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
			{
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
				long connectionId = thread.ConnectionId;
				string sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				// Custom responses do not touch the disk: the owner names a document ID, and the
				// data later comes from the documents store.
				if (thread.CustomResponse)
				{
					// The operation starts at 1, and the owner must leave it at 1 for a record to
					// be created. Any other value yields a null handle.
					int[] operation = Ol.IN(1);
					string[] documentRef = Ol.Ib("");
					this.owner.FireResourceOpen(connectionId, sessionId, url, SBHTTPSCommon.__Global.GetHTTPMethodString(method), operation, documentRef);
					if (Ol.II(operation) == 1)
					{
						string documentId = Ol.Iv(documentRef);
						Ixx resource = new Ixx();
						resource.B = url;
						resource.i = sessionId;
						resource.c = method;
						// M means the data is exhausted and starts false. HandleResourceRead sets
						// it once the store returns no bytes for the document.
						resource.M = false;
						// U is the document ID, which the read, write and close handlers use with
						// the documents store and the owner.
						resource.U = documentId;
						handle = resource;
					}
					else
					{
						handle = null;
					}
				}
				else
				{
					int openMode;
					// Write access needs both a POST or PUT request and AllowWriting on the
					// provider. For example, a PUT with AllowWriting false still opens with mode
					// 1, like a GET.
					if ((method == SBHTTPSCommon.TSBHTTPMethod.hmPost || method == SBHTTPSCommon.TSBHTTPMethod.hmPut) && thread.ServiceProvider.AllowWriting)
					{
						openMode = 23;
					}
					else
					{
						openMode = 1;
					}
					// Other writers are denied while the file is open. Any non-zero result gives a
					// null handle instead of a partly valid one.
					int error = this.diskAdapter.FileOpen(url, (uint)openMode, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref fileHandle);
					if (error != 0)
					{
						handle = null;
					}
					else
					{
						handle = fileHandle;
					}
				}
			}
		}

		/// <summary>
		/// Copies up to size bytes into buffer and sets size to the number written; 0 ends the
		/// resource. A custom record is read in order: first bytes left in u from an earlier fetch,
		/// then end of data if M is set, and only then the owner and the store. Example: a 10-byte
		/// document with size 4 returns 4 bytes and keeps 6 in u. The next two calls return 4 and 2
		/// from u without contacting the owner.
		/// </summary>
		protected void HandleResourceRead(object sender, object handle, ref byte[] buffer, ref int size)
		{
			int error = 0;
			if (this.owner == null || !(sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread))
			{
				return;
			}
			SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
			long connectionId = thread.ConnectionId;
			string sessionId = this.GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)thread);
			if (thread.CustomResponse && handle is Ixx)
			{
				Ixx resource = handle as Ixx;
				int count;
				int pendingLength = resource.u != null ? resource.u.Length : 0;
				if (pendingLength > 0)
				{
					// The copy never exceeds the caller's buffer size; the rest stays in u for the
					// next call.
					count = (int)SBUtils.__Global.Min((long)pendingLength, (long)size);
					size = count;
					Ol.I(resource.u, 0, buffer, 0, count);
					resource.u = Ol.i(resource.u, count, pendingLength - count);
				}
				else if (resource.M)
				{
					size = 0;
				}
				else
				{
					try
					{
						int[] operation = Ol.IN(1);
						this.owner.FireResourceRead(connectionId, sessionId, resource.U, size, operation);
						// Data is fetched only when the owner leaves the operation at 1. Otherwise
						// this call returns 0 bytes, but M stays false, so a later read asks
						// again.
						if (Ol.II(operation) == 1)
						{
							byte[] data = this.documents.K(connectionId, resource.U);
							int dataLength = data != null ? data.Length : 0;
							// An empty or missing document sets M, so further reads return 0 at
							// once without calling the owner.
							if (dataLength == 0)
							{
								resource.M = true;
								size = 0;
							}
							else
							{
								count = (int)SBUtils.__Global.Min((long)dataLength, (long)size);
								size = count;
								SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, count);
								// Bytes beyond this call's size, from offset count with length
								// dataLength - count, are kept in u and served before the owner is
								// contacted again.
								resource.u = Ol.i(data, count, dataLength - count);
							}
						}
						else
						{
							size = 0;
						}
					}
					finally
					{
						// B runs after every owner round, whether data arrived, the owner declined
						// or an exception was thrown.
						this.documents.B(connectionId, resource.U);
					}
				}
			}
			else
			{
				// Disk reads report a non-zero error as 0 bytes, which ends the resource.
				size = this.diskAdapter.FileRead(handle, buffer, 0, size, ref error);
				if (error != 0)
				{
					size = 0;
				}
			}
		}

		/// <summary>
		/// Stores uploaded data. A custom record puts the bytes in the documents store before
		/// telling the owner, so the owner can read them from there during FireResourceWrite. Disk
		/// handles get the data appended at the end of the file.
		/// </summary>
		protected void HandleResourceWrite(object sender, object handle, byte[] data)
		{
			int error = 0;
			if (this.owner == null || !(sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread))
			{
				return;
			}
			SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
			long connectionId = thread.ConnectionId;
			string sessionId = this.GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)thread);
			if (thread.CustomResponse && handle is Ixx)
			{
				Ixx resource = handle as Ixx;
				this.documents.d(connectionId, resource.U, data);
				try
				{
					int[] operation = Ol.IN(1);
					this.owner.FireResourceWrite(connectionId, sessionId, resource.U, operation);
				}
				finally
				{
					// As in the read path, B runs after the owner notification even if it throws.
					this.documents.B(connectionId, resource.U);
				}
			}
			else
			{
				// Seeking to the end before writing appends to the file. Seeking back to the start
				// afterwards makes a later read on the same handle begin at the first byte.
				this.diskAdapter.FileSeek(handle, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoEnd);
				this.diskAdapter.FileWrite(handle, data, 0, (data != null) ? data.Length : 0, ref error);
				this.diskAdapter.FileSeek(handle, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin);
			}
		}

		/// <summary>
		/// Ends a resource. A custom record is reported to the owner with its document ID and then
		/// passed to Ol.f. A disk handle is closed through the adapter.
		/// </summary>
		protected void HandleResourceClose(object sender, object handle)
		{
			if (this.owner == null || !(sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread))
			{
				return;
			}
			SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
			long connectionId = thread.ConnectionId;
			string sessionId = this.GetSessionId((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)thread);
			if (thread.CustomResponse && handle is Ixx)
			{
				Ixx resource = handle as Ixx;
				this.owner.FireResourceClose(connectionId, sessionId, resource.U);
				object obj = resource;
				Ol.f(ref obj);
			}
			else
			{
				this.diskAdapter.FileClose(handle);
			}
		}

		/// <summary>
		/// TLS errors go to the owner's general error event with an empty description, keeping the
		/// fatal and remote flags as reported.
		/// </summary>
		protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (this.owner != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1L;
					sessionId = "";
				}
				this.owner.FireError(connectionId, sessionId, errorCode, fatal, remote, "");
			}
		}

		/// <summary>
		/// Serves both session-created and session-destroyed events. Stage value 0 reports creation
		/// and stage value 10 reports destruction. Any other stage causes no notification.
		/// </summary>
		protected void HandleSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session)
		{
			SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
			SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
			if (this.owner == null)
				return;
			if ((int)spSession.Stage == 0)
			{
				this.owner.FireSessionCreated(thread.ConnectionId, spSession.Session);
			}
			else if ((int)spSession.Stage == 10)
			{
				this.owner.FireSessionDestroyed(thread.ConnectionId, spSession.Session);
			}
		}

		/// <summary>
		/// Adds extra content to generated metadata when its root is an EntityDescriptor:
		/// organization, an attribute-consuming service, a contact person and signature-handler
		/// settings. It then hands the serialized XML to the owner, who may replace it. Other root
		/// types are returned untouched.
		/// </summary>
		protected void HandleMetadataPrepared(object sender, SBXMLSAMLMetadata.TElSAMLMetadata metadata, ref bool flag)
		{
			if (!(metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement))
			{
				return;
			}
			SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement entity = metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
			// The organization name gates the whole element. The display name and URL are added
			// only under it, and all three take organizationLang as their language.
			if (!string.IsNullOrEmpty(this.organizationName))
			{
				entity.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
				SBXMLSAMLMetadata.TElSAMLOrganizationNameElement nameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
				nameElement.Value = this.organizationName;
				nameElement.Lang = this.organizationLang;
				entity.Organization.OrganizationNames.Add(nameElement);
				if (!string.IsNullOrEmpty(this.organizationDisplayName))
				{
					SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement displayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
					displayNameElement.Value = this.organizationDisplayName;
					displayNameElement.Lang = this.organizationLang;
					entity.Organization.OrganizationDisplayNames.Add(displayNameElement);
				}
				if (!string.IsNullOrEmpty(this.organizationURL))
				{
					SBXMLSAMLMetadata.TElSAMLOrganizationURLElement urlElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
					urlElement.Value = this.organizationURL;
					urlElement.Lang = this.organizationLang;
					entity.Organization.OrganizationURLs.Add(urlElement);
				}
			}
			string[] parts;
			int partCount;
			int position;
			string key;
			string keyLower;
			string value;
			// Entries are separated by ';' and written as key=value with the keys name, desc, lang
			// and attr. An attr value is Name|NameFormat|FriendlyName, and missing parts are left
			// unset. Example: "name=Portal;lang=en;attr=mail|fmt|Email" gives ServiceName Portal
			// in language en and one requested attribute with Name mail, NameFormat fmt and
			// FriendlyName Email.
			if (!string.IsNullOrEmpty(this.attributeConsumingService) && entity.Descriptors.Count > 0)
			{
				SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement service = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();
				SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceName = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
				serviceName.ElementName = "ServiceName";
				SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceDescription = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
				serviceDescription.ElementName = "ServiceDescription";
				parts = Ol.K(this.attributeConsumingService, ';', true);
				partCount = parts != null ? parts.Length : 0;
				for (int i = 0; i < partCount; i++)
				{
					// Empty entries, such as one left by a trailing ';', are skipped.
					if (string.IsNullOrEmpty(parts[i]))
					{
						continue;
					}
					position = Ol.s(parts[i], "=");
					key = Ol.T(Ol.h(parts[i], Ol.K(), position - Ol.B() - 1));
					keyLower = Ol.Im(key);
					value = Ol.Z(parts[i], position + 1);
					if (SBStrUtils.__Global.StringEquals(keyLower, "name"))
					{
						serviceName.Value = value;
					}
					else if (SBStrUtils.__Global.StringEquals(keyLower, "desc"))
					{
						serviceDescription.Value = value;
					}
					else if (SBStrUtils.__Global.StringEquals(keyLower, "lang"))
					{
						// lang applies to both the service name and the service description.
						serviceName.Lang = value;
						serviceDescription.Lang = value;
					}
					else if (SBStrUtils.__Global.StringEquals(keyLower, "attr"))
					{
						SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement requestedAttribute = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();
						requestedAttribute.UseIsRequired = false;
						requestedAttribute.Name = value;
						string[] attributeParts = Ol.K(value, '|', false);
						int attributePartCount = attributeParts != null ? attributeParts.Length : 0;
						if (attributePartCount > 0)
						{
							requestedAttribute.Name = attributeParts[0];
						}
						if (attributePartCount > 1)
						{
							requestedAttribute.NameFormat = attributeParts[1];
						}
						if (attributePartCount > 2)
						{
							requestedAttribute.FriendlyName = attributeParts[2];
						}
						service.RequestedAttributes.Add(requestedAttribute);
					}
				}
				// A name or description is added only when some entry gave it a value, so a list
				// of only attr entries produces a service without names.
				if (!string.IsNullOrEmpty(serviceName.Value))
				{
					service.ServiceNames.Add(serviceName);
				}
				if (!string.IsNullOrEmpty(serviceDescription.Value))
				{
					service.ServiceDescriptions.Add(serviceDescription);
				}
				// The service always gets index 0. It is attached only when the first descriptor
				// is an SPSSODescriptor; otherwise it is built but not added.
				service.Index = 0;
				if (entity.Descriptors[0] is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement)
				{
					(entity.Descriptors[0] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(service);
				}
			}
			// Uses the same ';' and key=value format. type selects technical, support,
			// administrative, billing or other and defaults to other. email and telephone may
			// repeat and each adds one entry. company, givenname and surname set single fields.
			// Any other key becomes an extension element.
			if (!string.IsNullOrEmpty(this.contactPerson))
			{
				SBXMLSAMLMetadata.TElSAMLContactPersonElement contact = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
				contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
				parts = Ol.K(this.contactPerson, ';', true);
				partCount = parts != null ? parts.Length : 0;
				for (int i = 0; i < partCount; i++)
				{
					if (string.IsNullOrEmpty(parts[i]))
					{
						continue;
					}
					position = Ol.s(parts[i], "=");
					key = Ol.T(Ol.h(parts[i], Ol.K(), position - Ol.B() - 1));
					keyLower = Ol.Im(key);
					value = Ol.Z(parts[i], position + 1);
					if (SBStrUtils.__Global.StringEquals(keyLower, "type"))
					{
						value = Ol.T(Ol.Im(value));
						if (SBStrUtils.__Global.StringEquals(value, "technical"))
						{
							contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
						}
						else if (SBStrUtils.__Global.StringEquals(value, "support"))
						{
							contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
						}
						else if (SBStrUtils.__Global.StringEquals(value, "administrative"))
						{
							contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
						}
						else if (SBStrUtils.__Global.StringEquals(value, "billing"))
						{
							contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
						}
						else if (SBStrUtils.__Global.StringEquals(value, "other"))
						{
							contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(keyLower, "company"))
					{
						contact.Company = value;
					}
					else if (SBStrUtils.__Global.StringEquals(keyLower, "email"))
					{
						contact.EmailAddresses.Add(value);
					}
					else if (SBStrUtils.__Global.StringEquals(keyLower, "telephone"))
					{
						contact.TelephoneNumbers.Add(value);
					}
					else if (SBStrUtils.__Global.StringEquals(keyLower, "givenname"))
					{
						contact.GivenName = value;
					}
					else if (SBStrUtils.__Global.StringEquals(keyLower, "surname"))
					{
						contact.SurName = value;
					}
					else
					{
						// For extension keys the 10-character "extension." prefix is dropped. The
						// text before the last dot becomes the namespace and the rest the tag
						// name. Example: "extension.ns.dept=HR" gives namespace ns, tag dept and
						// content HR. A key without a dot gets an empty namespace.
						if (SBStrUtils.__Global.StringStartsWith(keyLower, "extension."))
						{
							key = Ol.Z(key, Ol.K() + 10);
						}
						position = SBStrUtils.__Global.StringLastIndexOf(key, '.');
						string tagNamespace;
						string tagName;
						if (position >= 0)
						{
							tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, position);
							tagName = SBStrUtils.__Global.StringSubstring(key, position + 1);
						}
						else
						{
							tagNamespace = "";
							tagName = key;
						}
						SBXMLSAMLCore.TElSAMLElement extension = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
						(extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagName = tagName;
						(extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagContent = value;
						(extension as SBXMLSAMLCore.TElSAMLSimpleValueElement).TagNamespace = tagNamespace;
						contact.Extensions.Add(extension);
					}
				}
				entity.ContactPersons.Add(contact);
			}
			// Signature settings come from q(): a canonicalization URI, bit 1 for signature after
			// the issuer, bit 2 for signature before the descriptor, and signature and digest
			// URIs. Each URI is applied only when non-empty, so the handler keeps its own default
			// otherwise.
			if (metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler)
			{
				SBXMLSAMLCore.TElSAMLSignatureHandler handler = metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
				if (!string.IsNullOrEmpty(this.q().P()))
				{
					handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(this.q().P());
				}
				handler.SignatureAfterIssuer = ((this.q().l() & 1) > 0);
				handler.SignatureBeforeDescriptor = ((this.q().l() & 2) > 0);
				if (!string.IsNullOrEmpty(this.q().Y()))
				{
					handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(this.q().Y());
				}
				if (!string.IsNullOrEmpty(this.q().B()))
				{
					handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(this.q().B());
				}
			}
			// Owner round trip: the metadata is saved to bytes, or to an empty array if saving
			// throws. It is passed as UTF-8 text under element name EntityDescriptor with accept
			// preset to true. Returned text that is non-empty, accepted and different from the
			// original is loaded back into the metadata.
			if (this.owner != null)
			{
				MemoryStream stream;
				byte[] content;
				object obj;
				try
				{
					stream = new MemoryStream();
					try
					{
						metadata.SaveToStream(stream);
						content = SBStreams.__Global.StreamReadAll(stream);
					}
					finally
					{
						obj = stream;
						Ol.f(ref obj);
					}
				}
				catch (Exception)
				{
					content = SBUtils.__Global.EmptyArray();
				}
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				// The untouched copy lets the code reload only when the owner actually changed the
				// text. Unchanged accepted text leaves flag as the server passed it.
				byte[] original = SBBufferUtils.__Global.CloneArray(content);
				string[] messageRef = Ol.Ib(SBStrUtils.__Global.UTF8ToStr(content));
				bool[] acceptRef = Ol.Ia(true);
				string[] extraRef = Ol.Ib("");
				this.owner.FireSAMLMessagePrepared(connectionId, "", "", "", "", "", "", "EntityDescriptor", messageRef, extraRef, acceptRef);
				content = SBStrUtils.__Global.StrToUTF8(Ol.Iv(messageRef));
				int contentLength = content != null ? content.Length : 0;
				if (contentLength > 0 && Ol.IC(acceptRef))
				{
					if (!SBBufferUtils.__Global.CompareContent(content, original))
					{
						stream = new MemoryStream();
						try
						{
							try
							{
								SBStreams.__Global.StreamWrite(stream, content);
								SBStreams.__Global.SetStreamPosition(stream, 0L);
								metadata.LoadFromStream(stream);
								// flag is false after a successful reload and true when loading
								// fails. Empty or rejected text also sets it to true.
								flag = false;
							}
							catch (Exception)
							{
								flag = true;
							}
						}
						finally
						{
							obj = stream;
							Ol.f(ref obj);
						}
					}
				}
				else
				{
					flag = true;
				}
			}
		}

		/// <summary>
		/// Forwards a session stage change, converting the library stage through IxI.W before it
		/// reaches the owner.
		/// </summary>
		protected void HandleChangeSessionStage(object sender, SBSAMLServiceProvider.TElSAMLSPSession session, SBSAMLServiceProvider.TSBSAMLSPStage stage)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				this.owner.FireSessionEvent(connectionId, session.Session, IxI.W(stage));
			}
		}

		/// <summary>
		/// Reports responder errors as a notification string in the form
		/// "Status=...;StatusCode=...;RedirectLocation=...". The status code and redirect location
		/// are passed through unchanged.
		/// </summary>
		protected void HandleResponderError(object sender, SBXMLSAMLProtocol.TElSAMLStatusElement status, ref int statusCode, ref string redirectLocation)
		{
			if (this.owner != null)
			{
				this.owner.FireNotification("SAMLResponderError", "Status=" + status.TextValue + ";StatusCode=" + Ol.ID(statusCode) + ";RedirectLocation=" + redirectLocation);
			}
		}

		/// <summary>
		/// Sends a logout notification naming the session, then a logout-completed event. The name
		/// ID is empty unless the session holds a NameID element, and the session indexes are sent
		/// as their list text.
		/// </summary>
		protected void HandleLogout(object sender, SBXMLSAMLCommon.TElSAMLSession session, SBHTTPSServer.TElHTTPServerResponseParams response, string data)
		{
			SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
			if (this.owner != null)
			{
				this.owner.FireNotification("SAMLSessionLogout", "Session=" + spSession.Session);
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				string nameID;
				if (spSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
				{
					nameID = (spSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
				}
				else
				{
					nameID = "";
				}
				this.owner.FireUserLogoutCompleted(connectionId, spSession.Session, nameID, spSession.SessionIndexes.Text, data);
			}
		}

		/// <summary>
		/// This handler and the ones up to HandleResponseStatusCode have empty bodies. They are
		/// subscribed in Reset, but every ref argument keeps the value the server passed in.
		/// </summary>
		protected void HandleRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request)
		{
		}

		protected void HandleRequestReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, ref bool leaveUnprocessed)
		{
		}

		protected void HandleResponseReceived(object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response, ref bool leaveUnprocessed)
		{
		}

		protected void HandleResponsePrepared(object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response)
		{
		}

		protected void HandleBindingXMLPrepared(object sender, bool isBase64, string encoding, ref string contents)
		{
		}

		protected void HandleBindingXMLReceived(object sender, bool isBase64, ref string contents)
		{
		}

		protected void HandleBeforeBindingUse(object sender, SBXMLSAMLBind.TElSAMLBinding binding, SBXMLSAMLCommon.TSBSAMLBindingMode bindingMode)
		{
		}

		protected void HandleResponseStatusCode(object sender, ref int responseCode, ref string body, ref bool responseSigned)
		{
		}

		/// <summary>
		/// Listening start and stop are reported as notifications carrying "host:port".
		/// </summary>
		protected void HandleListeningStarted(object sender, string host, int port)
		{
			if (this.owner != null)
			{
				this.owner.FireNotification("ListeningStarted", host + ":" + Ol.ID(port));
			}
		}

		protected void HandleListeningStopped(object sender, string host, int port)
		{
			if (this.owner != null)
			{
				this.owner.FireNotification("ListeningStopped", host + ":" + Ol.ID(port));
			}
		}

		/// <summary>
		/// Chooses an error code from a TCP server error or a library error, or else the fixed
		/// fallback code. It reports the exception to the owner as non-fatal and remote with its
		/// message. yW.O is then called with the same fallback code whether or not an owner is
		/// present.
		/// </summary>
		protected void HandleException(object sender, Exception exception)
		{
			if (this.owner != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1L;
					sessionId = "";
				}
				int errorCode;
				if (exception is SBTCPServer.EElTCPServerError)
				{
					errorCode = (exception as SBTCPServer.EElTCPServerError).ErrorCode;
				}
				else if (exception is SBBaseClasses.ESecureBlackboxError)
				{
					errorCode = (exception as SBBaseClasses.ESecureBlackboxError).ErrorCode;
				}
				else
				{
					errorCode = 425721857;
				}
				this.owner.FireError(connectionId, sessionId, errorCode, false, true, exception.Message);
			}
			yW.O(exception, 425721857, "Server listener error");
		}

		/// <summary>
		/// Lets the owner supply or replace session info text through an array that is read back
		/// after the call.
		/// </summary>
		protected void HandleSessionInfoNeeded(object sender, ref string sessionInfo)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				string[] sessionInfoRef = Ol.Ib(sessionInfo);
				this.owner.FireSessionInfoNeeded(connectionId, sessionInfoRef);
				sessionInfo = Ol.Iv(sessionInfoRef);
			}
		}

		/// <summary>
		/// Serializes the session with Save and gives the state text to the owner with the session
		/// ID, so it can be stored outside the process.
		/// </summary>
		protected void HandleSaveSessionState(object sender, SBXMLSAMLCommon.TElSAMLSession session)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				string state = session.Save();
				this.owner.FireSessionStateSave(connectionId, session.Session, state);
			}
		}

		/// <summary>
		/// Reverse of HandleSaveSessionState. Non-empty state from the owner is loaded into a new
		/// SP session. If loading throws, that session goes through Ol.f and whatever comes back is
		/// returned. Empty state sets session to null. Without an owner, session keeps the value
		/// the server passed.
		/// </summary>
		protected void HandleRetrieveSessionState(object sender, string sessionID, ref SBXMLSAMLCommon.TElSAMLSession session)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				string[] stateRef = Ol.Ib("");
				this.owner.FireSessionStateRetrieve(connectionId, sessionID, stateRef);
				string state = Ol.Iv(stateRef);
				if (!string.IsNullOrEmpty(state))
				{
					session = new SBSAMLServiceProvider.TElSAMLSPSession();
					try
					{
						session.Load(state);
					}
					catch (Exception)
					{
						object obj = session;
						Ol.f(ref obj);
						session = (SBXMLSAMLCommon.TElSAMLSession)obj;
					}
				}
				else
				{
					session = null;
				}
			}
		}

		/// <summary>
		/// Flattens an assertion into strings for the owner. Fields from several AuthnStatements
		/// are joined by CRLF in statement order. Attributes become one "Name=v1;v2" line each.
		/// After the owner may change errorCode, the user-auth-completed event fires unless the
		/// code is 3.
		/// </summary>
		protected void HandleAssertionReceived(object sender, bool integrityValidated, bool authenticationValidated, SBXMLSAMLCore.TElSAMLAssertionElement assertion, string relayState, ref int errorCode)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				// The session ID comes from the provider's current session and stays empty when
				// the sender is not an SP thread or has no current session.
				string sessionId = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
				}
				string sessionIndexes = "";
				string authnInstants = "";
				string sessionNotOnOrAfter = "";
				string authnContextClassRefs = "";
				string issuer = "";
				string attributes = "";
				if (assertion.Issuer != null)
				{
					issuer = assertion.Issuer.Value;
				}
				for (int i = 0; i < assertion.StatementCount; i++)
				{
					if (assertion[i] is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
					{
						SBXMLSAMLCore.TElSAMLAuthnStatementElement authnStatement = assertion[i] as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
						if (!string.IsNullOrEmpty(sessionIndexes))
						{
							sessionIndexes += "\r\n";
						}
						sessionIndexes += authnStatement.SessionIndex;
						if (!string.IsNullOrEmpty(authnInstants))
						{
							authnInstants += "\r\n";
						}
						authnInstants += Ol.x(authnStatement.AuthnInstant);
						if (!string.IsNullOrEmpty(sessionNotOnOrAfter))
						{
							sessionNotOnOrAfter += "\r\n";
						}
						sessionNotOnOrAfter += Ol.x(authnStatement.SessionNotOnOrAfter);
						if (!string.IsNullOrEmpty(authnContextClassRefs))
						{
							authnContextClassRefs += "\r\n";
						}
						if (authnStatement.AuthnContext != null)
						{
							authnContextClassRefs += authnStatement.AuthnContext.AuthnContextClassRef;
						}
						else
						{
							// A statement without AuthnContext adds a single space rather than
							// nothing. This keeps the accumulated text non-empty, so the next
							// statement's value is still preceded by CRLF.
							authnContextClassRefs += " ";
						}
					}
					else if (assertion[i] is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
					{
						SBXMLSAMLCore.TElSAMLAttributeStatementElement attributeStatement = assertion[i] as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
						for (int j = 0; j < attributeStatement.AttributeCount; j++)
						{
							if (attributeStatement[j] is SBXMLSAMLCore.TElSAMLAttributeElement)
							{
								SBXMLSAMLCore.TElSAMLAttributeElement attribute = attributeStatement[j] as SBXMLSAMLCore.TElSAMLAttributeElement;
								string values = "";
								// Values are joined by ';' with none after the last. Example:
								// attribute role with values admin and user adds the line
								// "role=admin;user" followed by CRLF.
								for (int k = 0; k < attribute.ValueCount; k++)
								{
									values += attribute[k].Value;
									if (k < attribute.ValueCount - 1)
									{
										values += ";";
									}
								}
								attributes = string.Concat(new string[]
								{
									attributes,
									attribute.Name,
									"=",
									values,
									"\r\n"
								});
							}
						}
					}
				}
				MemoryStream stream = new MemoryStream();
				string assertionXml;
				try
				{
					// The assertion is written as a copy to a stream and rewound before the stream
					// is decoded as UTF-8 text.
					assertion.SaveCopyToStream(stream);
					stream.Position = 0L;
					assertionXml = SBXMLSAMLCore.__Global.StreamToStrUTF8(stream);
				}
				finally
				{
					object obj = stream;
					Ol.f(ref obj);
				}
				// The name ID and format stay empty when the subject is missing or its ID is not a
				// NameID element.
				SBXMLSAMLCore.TElSAMLNameIDElement nameID = assertion.Subject != null ? assertion.Subject.ID as SBXMLSAMLCore.TElSAMLNameIDElement : null;
				string nameIDValue = nameID != null ? nameID.Value : "";
				string nameIDFormat = nameID != null ? nameID.Format : "";
				int[] errorCodeRef = Ol.IN(errorCode);
				this.owner.FireAssertionReceived(connectionId, sessionId, assertion.ID, issuer, assertionXml, integrityValidated, authenticationValidated, authnContextClassRefs, nameIDValue, nameIDFormat, sessionIndexes, attributes, authnInstants, sessionNotOnOrAfter, relayState, errorCodeRef);
				errorCode = Ol.II(errorCodeRef);
				// Code 3 returned from the owner suppresses the user-auth-completed event. Any
				// other value lets it fire with the same flattened data.
				if (errorCode != 3)
				{
					this.owner.FireUserAuthCompleted(connectionId, sessionId, assertionXml, authnContextClassRefs, nameIDValue, nameIDFormat, sessionIndexes, authnInstants, sessionNotOnOrAfter, relayState);
				}
			}
		}

		/// <summary>
		/// Reports an outgoing AuthnRequest twice: first as a user-auth start with the IdP endpoint
		/// index, then with the request details. Kind 5 is the single sign-on kind, as in
		/// ApplyEndpoints. Both calls share one relay-state array, so a change made in the first is
		/// visible to the second, and the final value replaces relayState.
		/// </summary>
		protected void HandleAuthnRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request, SBXMLSAMLMetadata.TElSAMLEndpoint endpoint, ref string relayState)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				string sessionId = "";
				string nameIDFormat = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
				}
				if (request.NameIDPolicy != null)
				{
					nameIDFormat = request.NameIDPolicy.Format;
				}
				int endpointIndex = this.FindIdPEndpointIndex(5, endpoint);
				string[] relayStateRef = Ol.Ib(relayState);
				this.owner.FireUserAuthStart(connectionId, sessionId, endpointIndex, relayStateRef);
				this.owner.FireAuthnRequestPrepared(connectionId, sessionId, request.ID, request.Destination, nameIDFormat, request.ForceAuthn, request.IsPassive, relayStateRef);
				relayState = Ol.Iv(relayStateRef);
			}
		}

		/// <summary>
		/// Logout counterpart of HandleAuthnRequestPrepared. Kind 2 is the single logout kind,
		/// session indexes come from the current session, and name ID and format come from the
		/// request when it holds a NameID element.
		/// </summary>
		protected void HandleLogoutRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement request, SBXMLSAMLMetadata.TElSAMLEndpoint endpoint, ref string relayState)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				string sessionId = "";
				string sessionIndexes = "";
				string nameID = "";
				string nameIDFormat = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
					sessionIndexes = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.SessionIndexes.Text;
				}
				if (request.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
				{
					nameID = (request.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
					nameIDFormat = (request.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
				}
				int endpointIndex = this.FindIdPEndpointIndex(2, endpoint);
				string[] relayStateRef = Ol.Ib(relayState);
				this.owner.FireUserLogoutStart(connectionId, sessionId, endpointIndex, nameID, sessionIndexes, false, relayStateRef);
				this.owner.FireLogoutRequestPrepared(connectionId, sessionId, request.ID, request.Destination, nameID, nameIDFormat, sessionIndexes, relayStateRef);
				relayState = Ol.Iv(relayStateRef);
			}
		}

		/// <summary>
		/// Passes the logout response with fixed false flags and a null argument, plus the current
		/// session's name ID. The owner may change errorCode through the array.
		/// </summary>
		protected void HandleLogoutResponseReceived(object sender, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement response, string relayState, ref int errorCode)
		{
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				string sessionId = "";
				string nameID = "";
				string nameIDFormat = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					SBSAMLServiceProvider.TElSAMLSPSession currentSession = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession;
					sessionId = currentSession.Session;
					if (currentSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
					{
						nameID = (currentSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
						nameIDFormat = (currentSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
					}
				}
				string issuer = "";
				if (response.Issuer != null)
				{
					issuer = response.Issuer.Value;
				}
				int[] errorCodeRef = Ol.IN(errorCode);
				this.owner.FireLogoutResponseReceived(connectionId, sessionId, response.ID, issuer, false, false, nameID, nameIDFormat, null, relayState, errorCodeRef);
				errorCode = Ol.II(errorCodeRef);
			}
		}

		/// <summary>
		/// sessionIndexes stays null rather than empty when the sender has no current SP session.
		/// </summary>
		protected void HandleLogoutCompleted(object sender, string nameID, string data)
		{
			string sessionIndexes = null;
			if (this.owner != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				}
				else
				{
					connectionId = -1L;
				}
				string sessionId = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
					sessionIndexes = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.SessionIndexes.Text;
				}
				this.owner.FireUserLogoutCompleted(connectionId, sessionId, nameID, sessionIndexes, data);
			}
		}

		/// <summary>
		/// Describes a received message using request fields when a request is present, otherwise
		/// response fields. The owner may change action through the array.
		/// </summary>
		protected void HandleSAMLMessageReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, SBXMLSAMLProtocol.TElSAMLStatusResponseType response, string data, ref int action)
		{
			if (this.owner != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1L;
					sessionId = "";
				}
				string elementName = "";
				string messageId = "";
				string issuer = "";
				string issueInstant = "";
				if (request != null)
				{
					elementName = request.ElementName;
					messageId = request.ID;
					if (request.Issuer != null) issuer = request.Issuer.Value;
					issueInstant = Ol.x(request.IssueInstant);
				}
				else if (response != null)
				{
					elementName = response.ElementName;
					messageId = response.ID;
					if (response.Issuer != null) issuer = response.Issuer.Value;
					issueInstant = Ol.x(response.IssueInstant);
				}
				int[] actionRef = Ol.IN(action);
				this.owner.FireSAMLMessageReceived(connectionId, sessionId, messageId, issuer, issueInstant, "", "", elementName, data, false, "", actionRef);
				action = Ol.II(actionRef);
			}
		}

		/// <summary>
		/// Reports an outgoing message. The request it answers is serialized to canonical XML, and
		/// ID, destination and related fields are taken by message type. The owner may rewrite
		/// messageText and change flag.
		/// </summary>
		protected void HandleSAMLMessagePrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType inResponseToRequest, SBXMLSAMLCore.TElSAMLElement message, ref string messageText, ref bool flag)
		{
			if (this.owner != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1L;
					sessionId = "";
				}
				string requestXml;
				if (inResponseToRequest != null)
				{
					// A temporary DOM document holds the request only to produce its canonical
					// text, and goes through Ol.f afterwards even on failure.
					SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
					try
					{
						SBXMLCore.TElXMLDOMElement element = inResponseToRequest.SaveToXML(document);
						document.AppendChild(element);
						requestXml = document.DocumentElement.GetOuterXMLCanonical(1);
					}
					finally
					{
						object obj = document;
						Ol.f(ref obj);
					}
				}
				else
				{
					requestXml = "";
				}
				string inResponseTo;
				string elementName;
				string destination;
				string messageId;
				string issueInstant;
				if (message is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
				{
					SBXMLSAMLProtocol.TElSAMLStatusResponseType response = message as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
					inResponseTo = response.InResponseTo;
					elementName = response.ElementName;
					destination = response.Destination;
					messageId = response.ID;
					issueInstant = Ol.x(response.IssueInstant);
				}
				else if (message is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
				{
					SBXMLSAMLProtocol.TElSAMLRequestAbstractType request = message as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
					inResponseTo = "";
					elementName = request.ElementName;
					destination = request.Destination;
					messageId = request.ID;
					issueInstant = Ol.x(request.IssueInstant);
				}
				else
				{
					inResponseTo = "";
					elementName = "";
					destination = "";
					messageId = "";
					issueInstant = "";
				}
				string[] messageRef = Ol.Ib(messageText);
				bool[] flagRef = Ol.Ia(flag);
				string[] extraRef = Ol.Ib("");
				this.owner.FireSAMLMessagePrepared(connectionId, sessionId, messageId, destination, issueInstant, inResponseTo, requestXml, elementName, messageRef, extraRef, flagRef);
				flag = Ol.IC(flagRef);
				messageText = Ol.Iv(messageRef);
			}
		}

		/// <summary>
		/// Configures each signature handler. An Ixk tag carries the connection and session to the
		/// later signature events. Validation handlers check references but not the certificate, do
		/// not throw on failure, work offline and trust the certificates in the tag's M storage.
		/// Signing handlers get the signing certificate, optional extra certificates and the
		/// algorithm settings from ger.
		/// </summary>
		protected void HandleSignatureHandlerPrepared(object sender, SBXMLSAMLCore.TElSAMLSignatureHandler handler, bool isValidation)
		{
			long connectionId;
			string sessionId;
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
			{
				connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
			}
			else
			{
				connectionId = -1L;
				sessionId = "";
			}
			Ixk tag = new Ixk();
			tag.O(connectionId, sessionId, this.gey);
			// The tag is the only link from handler events back to a connection;
			// HandleWorkCompleted removes it again.
			handler.Tag = tag;
			if (isValidation)
			{
				handler.ValidateReferences = true;
				handler.ValidateCertificate = false;
				handler.ThrowExceptionOnFailure = false;
				handler.OfflineMode = true;
				handler.KnownCertStorage = tag.M;
				handler.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(this.HandleSignatureFound);
				handler.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(this.HandleSignatureValidated);
				handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(this.HandleWorkCompleted);
				return;
			}
			handler.OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent(this.HandleSignerPrepared);
			handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(this.HandleWorkCompleted);
			if (this.signingCertHolder != null)
			{
				handler.Certificate = this.signingCertHolder.mI();
			}
			else
			{
				handler.Certificate = null;
			}
			// Extra signing certificates are attached only when eS reports a non-empty list;
			// otherwise the handler's storage is set to null.
			if (this.eS() != null && this.eS().Count > 0)
			{
				handler.CertStorage = this.signingCertStorage;
			}
			else
			{
				handler.CertStorage = null;
			}
			if (!string.IsNullOrEmpty(this.ger.s()))
			{
				handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(this.ger.s());
			}
			if (!string.IsNullOrEmpty(this.ger.E()))
			{
				handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(this.ger.E());
			}
			// A digest value not starting with "http" is converted by IxI.K and stored back into
			// ger before use, so the URI-to-digest mapping always receives the converted form.
			if (!string.IsNullOrEmpty(this.ger.A()))
			{
				if (!SBStrUtils.__Global.StringStartsWith(this.ger.A(), "http", true))
				{
					this.ger.M(IxI.K(this.ger.A(), true));
				}
				handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(this.ger.A());
			}
			// Bit 1 of ger.V() places the signature after the issuer and bit 2 places it before
			// the descriptor.
			handler.SignatureAfterIssuer = ((this.ger.V() & 1) == 1);
			handler.SignatureBeforeDescriptor = ((this.ger.V() & 2) == 2);
		}

		/// <summary>
		/// Maps configuration bits to KeyInfo content. Bits 4, 8, 16, 32 and 64 of q().V() become
		/// IncludeDataParams bits 1, 2, 4, 8 and 16, each shifted down by two places. Example: V()
		/// = 12 (4 + 8) gives IncludeDataParams 3.
		/// </summary>
		protected void HandleSignerPrepared(object sender, ref SBXMLSig.TElXMLSigner signer)
		{
			if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
			{
				SBXMLSec.TElXMLKeyInfoX509Data keyData = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
				keyData.IncludeDataParams = 0;
				if ((this.q().V() & 4) == 4)
				{
					keyData.IncludeDataParams |= 1;
				}
				if ((this.q().V() & 8) == 8)
				{
					keyData.IncludeDataParams |= 2;
				}
				if ((this.q().V() & 16) == 16)
				{
					keyData.IncludeDataParams |= 4;
				}
				if ((this.q().V() & 32) == 32)
				{
					keyData.IncludeDataParams |= 8;
				}
				if ((this.q().V() & 64) == 64)
				{
					keyData.IncludeDataParams |= 16;
				}
			}
		}

		/// <summary>
		/// Lets the owner decide whether a found XML signature is validated. The certificate index
		/// is -1 and the subject and issuer are empty. cancel is always cleared.
		/// </summary>
		protected void HandleSignatureFound(object sender, string uri, byte[] signature, byte[] data, bool certFound, ref bool validate, ref bool cancel)
		{
			if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
			{
				return;
			}
			SBXMLSAMLCore.TElSAMLSignatureHandler handler = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
			string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod);
			string digestMethod = SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod);
			long connectionId;
			string sessionId;
			if (handler.Tag is Ixk)
			{
				connectionId = (handler.Tag as Ixk).P;
				sessionId = (handler.Tag as Ixk).gfk;
			}
			else
			{
				connectionId = -1L;
				sessionId = "";
			}
			if (this.owner != null)
			{
				int certIndex = -1;
				string subject = "";
				string issuer = "";
				// gfc.WaitToWrite and Done bracket the use of J, which is cleared and refilled
				// from the handler's certificate on every call.
				this.gfc.WaitToWrite();
				try
				{
					this.J.Clear();
					if (handler.Certificate != null)
					{
						IIb.G(handler.Certificate, this.J, false, false, true);
					}
					bool[] validateRef = Ol.Ia(validate);
					this.owner.FireSignatureFound(connectionId, sessionId, certIndex, "", issuer, subject, uri, signature, data, signatureMethod, digestMethod, certFound, validateRef);
					validate = Ol.IC(validateRef);
					// If the signature carried no usable certificate, every certificate in gex
					// that is not yet in the tag's storage is added, so validation can still find
					// a key among the configured ones.
					if (!certFound && handler.Tag is Ixk)
					{
						Ixk tag = handler.Tag as Ixk;
						for (int i = 0; i < this.gex.Count; i++)
						{
							if (tag.M.IndexOf(this.gex.Y(i).mI()) < 0)
							{
								tag.M.Add((SBX509.TElX509Certificate)this.gex.Y(i).mI(), false);
							}
						}
					}
				}
				finally
				{
					this.gfc.Done();
				}
			}
			cancel = false;
		}

		/// <summary>
		/// Reports a validation result. The library validity goes through IxI.Ou to an integer the
		/// owner may change, and back through IxI.OO.
		/// </summary>
		protected void HandleSignatureValidated(object sender, string uri, byte[] signature, byte[] data, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity)
		{
			if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler))
			{
				return;
			}
			SBXMLSAMLCore.TElSAMLSignatureHandler handler = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
			string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod);
			string digestMethod = SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod);
			long connectionId;
			string sessionId;
			if (handler.Tag is Ixk)
			{
				connectionId = (handler.Tag as Ixk).P;
				sessionId = (handler.Tag as Ixk).gfk;
			}
			else
			{
				connectionId = -1L;
				sessionId = "";
			}
			if (this.owner != null)
			{
				int certIndex = -1;
				string subject = "";
				string issuer = "";
				this.gfc.WaitToWrite();
				try
				{
					this.J.Clear();
					if (handler.Certificate != null)
					{
						IIb.G(handler.Certificate, this.J, false, false, true);
					}
					int[] validityRef = Ol.IN(IxI.Ou(validity));
					this.owner.FireSignatureValidated(connectionId, sessionId, certIndex, "", issuer, subject, uri, signature, data, signatureMethod, digestMethod, validityRef);
					validity = IxI.OO(Ol.II(validityRef));
				}
				finally
				{
					this.gfc.Done();
				}
			}
		}

		/// <summary>
		/// Ends the tag's lifetime: the handler's Tag is cleared before the tag gets W and Ol.f, so
		/// no later handler event can reach it.
		/// </summary>
		protected void HandleWorkCompleted(object sender, bool success)
		{
			if (sender is SBXMLSAMLCore.TElSAMLSecurityHandler && (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag is Ixk)
			{
				Ixk tag = (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag as Ixk;
				(sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag = null;
				tag.W();
				object obj = tag;
				Ol.f(ref obj);
			}
		}

		/// <summary>
		/// Any change to spSettings marks the state through gev; f also sets this flag when an
		/// endpoint is added.
		/// </summary>
		protected void HandleSettingsChanged(object sender)
		{
			this.gev = true;
		}

		/// <summary>
		/// Handles a signature on a redirect binding. The digest URI is derived from the signature
		/// algorithm and becomes empty for unknown algorithms. The starting decision is to validate
		/// unless ger.f() is 3. The owner is then asked, with certificate index 3 and empty
		/// buffers.
		/// </summary>
		protected void HandleRedirectSignatureFound(object sender, string url, SBXMLSAMLBind.TElSAMLRedirectBinding binding, ref bool validate)
		{
			string signatureAlgorithm = binding.SignatureAlg;
			string digestMethod;
			try
			{
				short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
				digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
			}
			catch (Exception)
			{
				digestMethod = "";
			}
			long connectionId;
			string sessionId;
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
			{
				connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
			}
			else
			{
				connectionId = -1L;
				sessionId = "";
			}
			validate = (this.ger.f() != 3);
			if (this.owner != null)
			{
				bool[] validateRef = Ol.Ia(validate);
				this.owner.FireSignatureFound(connectionId, sessionId, 3, "", "", "", url, Ol.V(), Ol.V(), signatureAlgorithm, digestMethod, binding.KeyMaterial != null, validateRef);
				validate = Ol.IC(validateRef);
				// When the owner wants validation but the binding has no key, the key from
				// geq.Gy() is built through x and attached only when x returns one.
				if (validate && binding.KeyMaterial == null)
				{
					if (!string.IsNullOrEmpty(this.geq.Gy()))
					{
						SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial = this.x(this.geq.Gy());
						if (keyMaterial != null)
						{
							binding.KeyMaterial = keyMaterial;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the thread's BindingKey before reporting, then lets the owner change the
		/// verification result through IIh.BR and IIh.Bk.
		/// </summary>
		protected void HandleRedirectSignatureValidated(object sender, string url, SBXMLSAMLBind.TElSAMLRedirectBinding binding, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult validationResult)
		{
			string signatureAlgorithm = binding.SignatureAlg;
			string digestMethod;
			try
			{
				short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
				digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
			}
			catch (Exception)
			{
				digestMethod = "";
			}
			long connectionId;
			string sessionId;
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
			{
				connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).BindingKey = null;
			}
			else
			{
				connectionId = -1L;
				sessionId = "";
			}
			if (this.owner != null)
			{
				int[] resultRef = Ol.IN(IIh.BR(validationResult));
				this.owner.FireSignatureValidated(connectionId, sessionId, 3, "", "", "", url, Ol.V(), Ol.V(), signatureAlgorithm, digestMethod, resultRef);
				validationResult = IIh.Bk(Ol.II(resultRef));
			}
		}

		/// <summary>
		/// Forwards library errors with their description; senders that are not session threads are
		/// reported as connection -1.
		/// </summary>
		protected void HandleError(object sender, int errorCode, string description, bool fatal, bool remote)
		{
			long connectionId;
			string sessionId;
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
			{
				connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				sessionId = this.GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
			}
			else
			{
				connectionId = -1L;
				sessionId = "";
			}
			if (this.owner != null)
			{
				this.owner.FireError(connectionId, sessionId, errorCode, fatal, remote, description);
			}
		}

		/// <summary>
		/// Copies only the slots that are set, so a cleared slot leaves the server's earlier
		/// certificate or key in place.
		/// </summary>
		protected void ApplyCertificates()
		{
			if (this.signingCert != null)
			{
				this.server.SigningCertificate = this.signingCert.mI();
			}
			if (this.encryptionCert != null)
			{
				this.server.EncryptionCertificate = this.encryptionCert.mI();
			}
			if (this.metaSigningCert != null)
			{
				this.server.MetaSigningCertificate = this.metaSigningCert.mI();
			}
			if (this.signingKey != null && this.signingKey.d_ is SBPublicKeyCrypto.TElPublicKeyMaterial)
			{
				this.server.SigningKey = this.signingKey.d_ as SBPublicKeyCrypto.TElPublicKeyMaterial;
			}
		}

		/// <summary>
		/// Rebuilds the server's endpoint configuration. IdP lists are emptied and refilled from
		/// gep by kind: 2 single logout, 3 artifact resolution, 4 attribute query, 5 single
		/// sign-on. The SP side is rebuilt from G into single locations plus binding masks. Signing
		/// flags, the metadata URL and the organization fields follow.
		/// </summary>
		protected void ApplyEndpoints()
		{
			SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
			object obj;
			while (this.server.IDPSingleSignOnServiceCount > 0)
			{
				this.server.RemoveIDPSingleSignOnService(0);
			}
			while (this.server.IDPSingleLogoutServiceCount > 0)
			{
				this.server.RemoveIDPSingleLogoutService(0);
			}
			while (this.server.IDPArtifactResolutionServiceCount > 0)
			{
				this.server.RemoveIDPArtifactResolutionService(0);
			}
			while (this.server.IDPAttributeQueryServiceCount > 0)
			{
				this.server.RemoveIDPAttributeQueryService(0);
			}
			int count = this.gep.Count;
			for (int num = 0; num < count; num++)
			{
				Ixu idpEndpoint = this.gep.B(num);
				endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
				endpoint.Location = idpEndpoint.W();
				endpoint.Binding = IxI.B(idpEndpoint.f());
				endpoint._Index = idpEndpoint.V();
				endpoint.Priority = idpEndpoint.x();
				// An endpoint starts as default when its priority is not negative. Among defaults
				// with the same location, the higher priority keeps the flag. Example: SSO
				// endpoints at one location with priorities 5 and then 10 leave only the second as
				// default. With equal priorities the newcomer loses the flag.
				endpoint.IsDefault = (endpoint.Priority >= 0);
				try
				{
					switch (idpEndpoint.GM())
					{
					case 2:
						for (int i = 0; i < this.server.IDPSingleLogoutServiceCount; i++)
						{
							if (SBStrUtils.__Global.StringEquals(this.server.get_IDPSingleLogoutServices(i).Location, endpoint.Location) && this.server.get_IDPSingleLogoutServices(i).IsDefault)
							{
								if (this.server.get_IDPSingleLogoutServices(i).Priority < endpoint.Priority)
								{
									this.server.get_IDPSingleLogoutServices(i).IsDefault = false;
								}
								else
								{
									endpoint.IsDefault = false;
								}
							}
						}
						this.server.AddIDPSingleLogoutService(endpoint);
						break;
					case 3:
						for (int i = 0; i < this.server.IDPArtifactResolutionServiceCount; i++)
						{
							if (SBStrUtils.__Global.StringEquals(this.server.get_IDPArtifactResolutionServices(i).Location, endpoint.Location) && this.server.get_IDPArtifactResolutionServices(i).IsDefault)
							{
								if (this.server.get_IDPArtifactResolutionServices(i).Priority < endpoint.Priority)
								{
									this.server.get_IDPArtifactResolutionServices(i).IsDefault = false;
								}
								else
								{
									endpoint.IsDefault = false;
								}
							}
						}
						this.server.AddIDPArtifactResolutionService(endpoint);
						break;
					case 4:
						for (int i = 0; i < this.server.IDPAttributeQueryServiceCount; i++)
						{
							if (SBStrUtils.__Global.StringEquals(this.server.get_IDPAttributeQueryServices(i).Location, endpoint.Location) && this.server.get_IDPAttributeQueryServices(i).IsDefault)
							{
								if (this.server.get_IDPAttributeQueryServices(i).Priority < endpoint.Priority)
								{
									this.server.get_IDPAttributeQueryServices(i).IsDefault = false;
								}
								else
								{
									endpoint.IsDefault = false;
								}
							}
						}
						this.server.AddIDPAttributeQueryService(endpoint);
						break;
					case 5:
						for (int i = 0; i < this.server.IDPSingleSignOnServiceCount; i++)
						{
							if (SBStrUtils.__Global.StringEquals(this.server[i].Location, endpoint.Location) && this.server[i].IsDefault)
							{
								if (this.server[i].Priority < endpoint.Priority)
								{
									this.server[i].IsDefault = false;
								}
								else
								{
									endpoint.IsDefault = false;
								}
							}
						}
						this.server.AddIDPSingleSignOnService(endpoint);
						break;
					// An unknown kind goes to Ol.C with an error code and a message naming the
					// kind.
					default:
						Ol.C(30408716, "IdP endpoint of unsupported type encountered (" + Ol.ID(idpEndpoint.GM()) + ")");
						break;
					}
				}
				catch (Exception)
				{
					// On any failure the endpoint built in this pass goes through Ol.f before the
					// exception is rethrown.
					obj = endpoint;
					Ol.f(ref obj);
					endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint)obj;
					throw;
				}
			}
			endpoint = null;
			// Preferred binding starts at 16 and bestPriority at -1, so only an ACS endpoint with
			// priority above -1 can change the preference.
			this.server.PreferredIDPToSPBinding = 16;
			int bestPriority = -1;
			this.server.AssertionConsumerService = "";
			this.server.SingleLogoutService = "";
			this.server.ArtifactResolutionService = "";
			this.server.AssertionConsumerServiceBindings = 0;
			this.server.SingleLogoutServiceBindings = 0;
			count = this.G.Count;
			for (int num = 0; num < count; num++)
			{
				Ixu spEndpoint = this.G.B(num);
				string location;
				// Relative locations are joined to the server URL with exactly one slash between
				// them. Example: a base URL ending in "/" and the path "acs" give the base without
				// its trailing slash, then "/acs".
				if (!SBStrUtils.__Global.StringStartsWith(spEndpoint.Z(), "http://") && !SBStrUtils.__Global.StringStartsWith(spEndpoint.Z(), "https://"))
				{
					location = this.g();
					if (SBStrUtils.__Global.StringEndsWith(location, "/"))
					{
						location = Ol.h(location, Ol.K(), (location != null ? location.Length : 0) - 1);
					}
					if (!SBStrUtils.__Global.StringStartsWith(spEndpoint.Z(), "/"))
					{
						location += "/";
					}
					location += spEndpoint.Z();
				}
				else
				{
					location = spEndpoint.Z();
				}
				try
				{
					switch (spEndpoint.GM())
					{
					case 1:
						// Only one location per service kind is allowed; a second, different
						// location goes to Ol.C. Repeats of the same location add their binding to
						// the mask.
						if (!string.IsNullOrEmpty(this.server.AssertionConsumerService) && !Ol.E(this.server.AssertionConsumerService, location))
						{
							Ol.C(30408717, "Multiple endpoints of the same kind are not supported");
						}
						this.server.AssertionConsumerService = location;
						this.server.AssertionConsumerServiceBindings += IxI.B(spEndpoint.f());
						// Among ACS endpoints the one with the highest priority above -1 decides
						// PreferredIDPToSPBinding.
						if (spEndpoint.x() != -1 && spEndpoint.x() > bestPriority)
						{
							bestPriority = spEndpoint.x();
							this.server.PreferredIDPToSPBinding = IxI.B(spEndpoint.f());
						}
						break;
					case 2:
						if (!string.IsNullOrEmpty(this.server.SingleLogoutService) && !Ol.E(this.server.SingleLogoutService, location))
						{
							Ol.C(30408717, "Multiple endpoints of the same kind are not supported");
						}
						this.server.SingleLogoutService = location;
						this.server.SingleLogoutServiceBindings += IxI.B(spEndpoint.f());
						break;
					case 3:
						if (!string.IsNullOrEmpty(this.server.ArtifactResolutionService) && !Ol.E(this.server.ArtifactResolutionService, location))
						{
							Ol.C(30408717, "Multiple endpoints of the same kind are not supported");
						}
						// Artifact resolution accepts only binding code 1, as the error text says.
						if (spEndpoint.f() != 1)
						{
							Ol.C(30408706, "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
						}
						this.server.ArtifactResolutionService = location;
						break;
					default:
						Ol.C(30408716, "SP endpoint of unsupported type encountered (" + Ol.ID(spEndpoint.GM()) + ")");
						break;
					}
				}
				catch (Exception)
				{
					obj = endpoint;
					Ol.f(ref obj);
					endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint)obj;
					throw;
				}
			}
			// Bits 65536, 262144 and 131072 of q().V() switch on signing of authentication, logout
			// and artifact-resolve requests. LoadFromServer sets the same bits from the server's
			// flags.
			this.server.SignAuthnRequests = ((this.q().V() & 65536) == 65536);
			this.server.SignLogoutRequests = ((this.q().V() & 262144) == 262144);
			this.server.SignArtifactResolveRequests = ((this.q().V() & 131072) == 131072);
			// An empty spSettings metadata URL keeps the server's current URL, since eU reads it
			// back from the server.
			if (!string.IsNullOrEmpty(this.spSettings.Gs()))
			{
				this.server.MetadataURL = this.spSettings.Gs();
			}
			else
			{
				this.server.MetadataURL = this.eU();
			}
			// Organization and contact fields are overwritten only by non-empty spSettings values,
			// so configuration keys set earlier survive otherwise.
			if (!string.IsNullOrEmpty(this.spSettings.GH()))
			{
				this.organizationName = this.spSettings.GH();
			}
			if (!string.IsNullOrEmpty(this.spSettings.Gu()))
			{
				this.organizationDisplayName = this.spSettings.Gu();
			}
			if (!string.IsNullOrEmpty(this.spSettings.GL()))
			{
				this.organizationURL = this.spSettings.GL();
			}
			if (!string.IsNullOrEmpty(this.spSettings.Gi()))
			{
				this.organizationLang = this.spSettings.Gi();
			}
			if (!string.IsNullOrEmpty(this.spSettings.GD()))
			{
				this.contactPerson = this.spSettings.GD();
			}
		}

		/// <summary>
		/// Reverse of ApplyEndpoints, run after metadata import. It clears and refills the IdP
		/// list, the SP list or both from the server. Default IdP endpoints get priority 10 and
		/// others -1. SP endpoints get one entry per binding bit with priority and index -1.
		/// Certificates, issuer, signing flags and metadata URL are then copied back.
		/// </summary>
		protected void LoadFromServer(bool sp, bool idp)
		{
			if (idp)
			{
				this.gep.Clear();
				this.geq.M();
			}
			if (sp)
			{
				this.G.Clear();
				this.spSettings.M();
				this.M((INu)null);
				this.l((INu)null);
				this.iB(null);
			}
			string baseUrl = this.server.URL;
			int priority;
			if (idp)
			{
				for (int i = 0; i < this.server.IDPSingleSignOnServiceCount; i++)
				{
					priority = this.server[i].IsDefault ? 10 : -1;
					this.M(5, IxI.h(this.server[i].Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, this.server[i].Location), priority, this.server[i]._Index);
				}
				for (int i = 0; i < this.server.IDPSingleLogoutServiceCount; i++)
				{
					priority = this.server.get_IDPSingleLogoutServices(i).IsDefault ? 10 : -1;
					this.M(2, IxI.h(this.server.get_IDPSingleLogoutServices(i).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, this.server.get_IDPSingleLogoutServices(i).Location), priority, this.server.get_IDPSingleLogoutServices(i)._Index);
				}
				for (int i = 0; i < this.server.IDPArtifactResolutionServiceCount; i++)
				{
					priority = this.server.get_IDPArtifactResolutionServices(i).IsDefault ? 10 : -1;
					this.M(3, IxI.h(this.server.get_IDPArtifactResolutionServices(i).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, this.server.get_IDPArtifactResolutionServices(i).Location), priority, this.server.get_IDPArtifactResolutionServices(i)._Index);
				}
				for (int i = 0; i < this.server.IDPAttributeQueryServiceCount; i++)
				{
					priority = this.server.get_IDPAttributeQueryServices(i).IsDefault ? 10 : -1;
					this.M(4, IxI.h(this.server.get_IDPAttributeQueryServices(i).Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, this.server.get_IDPAttributeQueryServices(i).Location), priority, this.server.get_IDPAttributeQueryServices(i)._Index);
				}
			}
			// Everything after this point concerns only the SP side.
			if (!sp)
			{
				return;
			}
			string url;
			if (!string.IsNullOrEmpty(this.server.AssertionConsumerService))
			{
				url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, this.server.AssertionConsumerService);
				// Binding bits 8, 16 and 32 of the mask become binding codes 3, 4 and 5. Example:
				// a mask of 24 yields two entries for the same URL, with codes 3 and 4.
				if ((8 & this.server.AssertionConsumerServiceBindings) == 8)
				{
					this.f(1, 3, url, -1, -1);
				}
				if ((16 & this.server.AssertionConsumerServiceBindings) == 16)
				{
					this.f(1, 4, url, -1, -1);
				}
				if ((32 & this.server.AssertionConsumerServiceBindings) == 32)
				{
					this.f(1, 5, url, -1, -1);
				}
			}
			if (!string.IsNullOrEmpty(this.server.SingleLogoutService))
			{
				url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, this.server.SingleLogoutService);
				if ((8 & this.server.SingleLogoutServiceBindings) == 8)
				{
					this.f(2, 3, url, -1, -1);
				}
				if ((16 & this.server.SingleLogoutServiceBindings) == 16)
				{
					this.f(2, 4, url, -1, -1);
				}
				if ((32 & this.server.SingleLogoutServiceBindings) == 32)
				{
					this.f(2, 5, url, -1, -1);
				}
			}
			if (!string.IsNullOrEmpty(this.server.ArtifactResolutionService))
			{
				url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, this.server.ArtifactResolutionService);
				// For artifact resolution, bit 2 maps to binding code 1, the only code
				// ApplyEndpoints accepts for that kind.
				if ((2 & this.server.ArtifactResolutionServiceBindings) == 2)
				{
					this.f(3, 1, url, -1, -1);
				}
			}
			byte[] certData;
			INu certificate;
			object obj;
			if (this.server.EncryptionCertificate != null)
			{
				// Each server certificate is copied into a new INu and passed to its setter. The
				// temporary object then goes through Ol.f in the finally block.
				certData = SBBufferUtils.__Global.CloneArrayPtr(this.server.EncryptionCertificate.CertificateBinary, 0, this.server.EncryptionCertificate.CertificateSize);
				certificate = new INu(certData, 0, certData != null ? certData.Length : 0);
				try
				{
					this.l(certificate);
				}
				finally
				{
					obj = certificate;
					Ol.f(ref obj);
				}
			}
			if (this.server.SigningCertificate != null)
			{
				certData = SBBufferUtils.__Global.CloneArrayPtr(this.server.SigningCertificate.CertificateBinary, 0, this.server.SigningCertificate.CertificateSize);
				certificate = new INu(certData, 0, certData != null ? certData.Length : 0);
				try
				{
					this.M(certificate);
				}
				finally
				{
					obj = certificate;
					Ol.f(ref obj);
				}
			}
			if (this.server.MetaSigningCertificate != null)
			{
				certData = SBBufferUtils.__Global.CloneArrayPtr(this.server.MetaSigningCertificate.CertificateBinary, 0, this.server.MetaSigningCertificate.CertificateSize);
				certificate = new INu(certData, 0, certData != null ? certData.Length : 0);
				try
				{
					this.iB(certificate);
				}
				finally
				{
					obj = certificate;
					Ol.f(ref obj);
				}
			}
			this.ip(this.server.Issuer);
			// Signing flags are added to q().V() with bitwise OR and never cleared, so bits that
			// were already set stay set.
			if (this.server.SignAuthnRequests)
			{
				this.q().T(this.q().V() | 65536);
			}
			if (this.server.SignLogoutRequests)
			{
				this.q().T(this.q().V() | 262144);
			}
			if (this.server.SignArtifactResolveRequests)
			{
				this.q().T(this.q().V() | 131072);
			}
			this.ii(SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, this.server.MetadataURL));
		}

		/// <summary>
		/// Returns the SP's current session ID, or an empty string when the thread is not an SP
		/// thread or has no provider or current session.
		/// </summary>
		protected string GetSessionId(SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread)
		{
			string result = "";
			if (thread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
			{
				result = (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
			}
			return result;
		}

		/// <summary>
		/// Guards operations that need a running server; an inactive server leads to Ol.C with "The
		/// server is not active".
		/// </summary>
		protected void CheckActive()
		{
			if (!this.server.Active)
			{
				Ol.C(1048579, "The server is not active");
			}
		}

		/// <summary>
		/// Finds the first entry in gep with the given kind, the endpoint's location and the mapped
		/// binding, and returns -1 when none matches. The handlers report this index to the owner.
		/// </summary>
		protected int FindIdPEndpointIndex(int kind, SBXMLSAMLMetadata.TElSAMLEndpoint endpoint)
		{
			int result = -1;
			int count = this.gep.Count;
			for (int num = 0; num < count; num++)
			{
				if (this.gep.i(num).GM() == kind && Ol.E(this.gep.i(num).Z(), endpoint.Location) && this.gep.i(num).f() == IxI.h(endpoint.Binding))
				{
					result = num;
					break;
				}
			}
			return result;
		}

		public bool M()
		{
			return this.server.Active;
		}

		public string h()
		{
			return this.diskAdapter.BasePath;
		}

		public void d(string value)
		{
			this.diskAdapter.BasePath = value;
		}

		public string W()
		{
			return this.server.Host;
		}

		public void f(string value)
		{
			this.server.Host = value;
		}

		public string g()
		{
			return this.server.URL;
		}

		public void T(string value)
		{
			this.server.URL = value;
		}

		/// <summary>
		/// Joins the protected resources with the current separator. Example with CRLF: "/a" and
		/// "/b" give "/a", CRLF, "/b".
		/// </summary>
		public string x()
		{
			string text = "";
			int count = this.server.ProtectedResources.Count;
			for (int num = 0; num < count; num++)
			{
				text = text + this.server.ProtectedResources[num] + this.ewi;
			}
			// The trailing separator is trimmed; an empty list stays empty.
			if (string.IsNullOrEmpty(text))
			{
				return text;
			}
			return SBStrUtils.__Global.StringRemove(text, text.Length - this.ewi.Length);
		}

		/// <summary>
		/// Replaces the whole protected resource list. When the separator is ";", commas are first
		/// turned into ";". Example: "/a,/b;/c" gives three entries.
		/// </summary>
		public void Y(string value)
		{
			string[] resources;
			if (this.ewi == ";")
			{
				string text = SBStrUtils.__Global.StringReplace(value, ",", ";");
				resources = SBStrUtils.__Global.StringSplit(text, ';', true);
			}
			else
			{
				resources = Ol.Q(value, this.ewi, true);
			}
			this.server.ProtectedResources.Clear();
			int count = resources != null ? resources.Length : 0;
			for (int i = 0; i < count; i++)
			{
				this.server.ProtectedResources.Add(resources[i]);
			}
		}

		public int j()
		{
			return this.server.Port;
		}

		public void o(int value)
		{
			this.server.Port = value;
		}

		public bool Z()
		{
			return this.offlineMode;
		}

		public void h(bool value)
		{
			this.offlineMode = value;
		}

		public Ixb eO()
		{
			return this.spSettings;
		}

		public INj ee()
		{
			return this.serverCerts;
		}

		/// <summary>
		/// Assigning the current slot or the holder itself does nothing. A value that yW.Oi accepts
		/// is loaded into the holder and the slot points to it. Anything else empties the holder
		/// and nulls the slot.
		/// </summary>
		public void j(INj value)
		{
			if (!ReferenceEquals(value, this.serverCerts) && !ReferenceEquals(value, this.serverCertsHolder))
			{
				if (yW.Oi(value))
				{
					this.serverCertsHolder.DI((OW)value);
					this.serverCerts = this.serverCertsHolder;
				}
				else
				{
					this.serverCertsHolder.Clear();
					this.serverCerts = null;
				}
			}
		}

		public INj ep()
		{
			return this.signingCerts;
		}

		public void C(INj value)
		{
			if (!ReferenceEquals(value, this.signingCerts) && !ReferenceEquals(value, this.signingCertsHolder))
			{
				if (yW.Oi(value))
				{
					this.signingCertsHolder.DI((OW)value);
					this.signingCerts = this.signingCertsHolder;
				}
				else
				{
					this.signingCertsHolder.Clear();
					this.signingCerts = null;
				}
			}
		}

		public INu eQ()
		{
			return this.signingCert;
		}

		/// <summary>
		/// Clearing invalidates the certificate still held by the holder, so a caller that fetched
		/// it earlier cannot keep using it.
		/// </summary>
		public void M(INu value)
		{
			if (!ReferenceEquals(value, this.signingCert))
			{
				if (yW.Oi(value))
				{
					this.signingCertHolder.Dv((OT)value);
					this.signingCert = this.signingCertHolder;
				}
				else
				{
					if (this.signingCertHolder.mI() != null)
					{
						this.signingCertHolder.mI().Invalidate();
					}
					this.signingCert = null;
				}
			}
		}

		public INu eY()
		{
			return this.encryptionCert;
		}

		public void l(INu value)
		{
			if (!ReferenceEquals(value, this.encryptionCert))
			{
				if (yW.Oi(value))
				{
					this.encryptionCertHolder.Dv((OT)value);
					this.encryptionCert = this.encryptionCertHolder;
				}
				else
				{
					if (this.encryptionCertHolder.mI() != null)
					{
						this.encryptionCertHolder.mI().Invalidate();
					}
					this.encryptionCert = null;
				}
			}
		}

		public INu ec()
		{
			return this.metaSigningCert;
		}

		public void iB(INu value)
		{
			if (!ReferenceEquals(value, this.metaSigningCert))
			{
				if (yW.Oi(value))
				{
					this.metaSigningCertHolder.Dv((OT)value);
					this.metaSigningCert = this.metaSigningCertHolder;
				}
				else
				{
					if (this.metaSigningCertHolder.mI() != null)
					{
						this.metaSigningCertHolder.mI().Invalidate();
					}
					this.metaSigningCert = null;
				}
				// Metadata signing follows the slot: assigning a certificate turns SignMetadata on
				// and clearing turns it off.
				this.server.SignMetadata = (this.metaSigningCert != null);
			}
		}

		public string eU()
		{
			return this.server.MetadataURL;
		}

		public void ii(string value)
		{
			this.server.MetadataURL = value;
		}

		public string ef()
		{
			return this.server.LogoutPage;
		}

		public void iU(string value)
		{
			this.server.LogoutPage = value;
		}

		public string eN()
		{
			return this.server.Issuer;
		}

		public void ip(string value)
		{
			this.server.Issuer = value;
		}

		public string eA()
		{
			return this.server.RedirectOnLogoutPage;
		}

		public void iQ(string value)
		{
			this.server.RedirectOnLogoutPage = value;
		}

		public yI eM()
		{
			return this.socketSettings;
		}

		public sO eb()
		{
			return this.tlsSettings;
		}

		public IIN eh()
		{
			return this.auxiliarySettings;
		}

		public int eR()
		{
			return this.server.HandshakeTimeout;
		}

		public void id(int value)
		{
			this.server.HandshakeTimeout = value;
		}

		public Zk eI()
		{
			return this.clientInfo;
		}

		public INj eL()
		{
			return this.clientCertificates;
		}

		public fa eW()
		{
			return this.signingKey;
		}

		/// <summary>
		/// Same assign-or-clear pattern as the certificates; clearing invalidates the holder's d_.
		/// </summary>
		public void ia(fa value)
		{
			if (!ReferenceEquals(value, this.signingKey))
			{
				if (yW.Oi(value))
				{
					this.signingKeyHolder.Dv((OT)value);
					this.signingKey = this.signingKeyHolder;
				}
				else
				{
					if (this.signingKeyHolder.d_ != null)
					{
						this.signingKeyHolder.d_.Invalidate();
					}
					this.signingKey = null;
				}
			}
		}

		/// <summary>
		/// Reports a processing result to the owner. U, q, Z and eO call it after each server
		/// operation.
		/// </summary>
		public void i(long connectionID, string messageID, string data, int processingResult, string response, bool isError)
		{
			if (this.owner != null)
			{
				this.owner.FireProcessingCompleted(connectionID, messageID, data, processingResult, response, isError);
			}
		}

		/// <summary>
		/// Getter for named configuration keys. Each value goes through am().aX, the two
		/// session-manager keys read from the memory session manager, and unknown names go to the
		/// base class.
		/// </summary>
		protected override string Dk(string Index)
		{
			if (Ol.E(Index, "SendBufferSize"))
			{
				return this.am().aX((long)this.server.SendBufferSize);
			}
			if (Ol.E(Index, "ServerName"))
			{
				return this.am().aX(this.server.ServerName);
			}
			if (Ol.E(Index, "MaxIssueInstantTimeDiff"))
			{
				return this.am().aX((long)this.server.MaxIssueInstantTimeDiff);
			}
			if (Ol.E(Index, "PortRangeFrom"))
			{
				return this.am().aX((long)this.server.PortRangeFrom);
			}
			if (Ol.E(Index, "PortRangeTo"))
			{
				return this.am().aX((long)this.server.PortRangeTo);
			}
			if (Ol.E(Index, "BoundPort"))
			{
				return this.am().aX((long)this.server.BoundPort);
			}
			if (Ol.E(Index, "SessionTTL"))
			{
				return this.am().aX((long)this.server.SessionTTL);
			}
			if (Ol.E(Index, "SessionTimeout"))
			{
				return this.am().aX((long)this.server.SessionTimeout);
			}
			if (Ol.E(Index, "HandshakeTimeout"))
			{
				return this.am().aX((long)this.server.HandshakeTimeout);
			}
			if (Ol.E(Index, "TempPath"))
			{
				return this.am().aX(this.tempPath);
			}
			if (Ol.E(Index, "DualStack"))
			{
				return this.am().aX(this.dualStack);
			}
			if (Ol.E(Index, "OrganizationName"))
			{
				return this.am().aX(this.organizationName);
			}
			if (Ol.E(Index, "OrganizationDisplayName"))
			{
				return this.am().aX(this.organizationDisplayName);
			}
			if (Ol.E(Index, "OrganizationURL"))
			{
				return this.am().aX(this.organizationURL);
			}
			if (Ol.E(Index, "OrganizationLang"))
			{
				return this.am().aX(this.organizationLang);
			}
			if (Ol.E(Index, "UseZeroIndexForDefaultServices"))
			{
				return this.am().aX(this.server.UseZeroIndexForDefaultServices);
			}
			if (Ol.E(Index, "ContactPerson"))
			{
				return this.am().aX(this.contactPerson);
			}
			if (Ol.E(Index, "AttributeConsumingService"))
			{
				return this.am().aX(this.attributeConsumingService);
			}
			if (Ol.E(Index, "WantAssertionsSigned"))
			{
				return this.am().aX(this.server.WantAssertionsSigned);
			}
			if (Ol.E(Index, "SignatureAlgorithm"))
			{
				return this.am().aX(this.server.SignatureAlgorithm);
			}
			if (Ol.E(Index, "IDPSSO"))
			{
				return this.am().aX(this.idpSSO);
			}
			if (Ol.E(Index, "IDPSLS"))
			{
				return this.am().aX(this.idpSLS);
			}
			if (Ol.E(Index, "IDPARS"))
			{
				return this.am().aX(this.idpARS);
			}
			if (Ol.E(Index, "IDPAQS"))
			{
				return this.am().aX(this.idpAQS);
			}
			if (Ol.E(Index, "SAMLAction"))
			{
				return this.am().aX(this.samlAction);
			}
			if (Ol.E(Index, "SAMLResourceProtected"))
			{
				return this.am().aX(this.samlResourceProtected);
			}
			if (Ol.E(Index, "SAMLResourceSpecial"))
			{
				return this.am().aX(this.samlResourceSpecial);
			}
			if (Ol.E(Index, "SAMLBuffer"))
			{
				return this.am().aX(Ol.V(this.samlBuffer, 0, this.samlBuffer != null ? this.samlBuffer.Length : 0));
			}
			if (Ol.E(Index, "SAMLString"))
			{
				return this.am().aX(SBStrUtils.__Global.UTF8ToStr(this.samlBuffer));
			}
			if (Ol.E(Index, "SessionStickAroundTime"))
			{
				return this.am().aX((long)(this.sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).DisposedStickAroundTime);
			}
			if (Ol.E(Index, "IgnoreSessionRefCountsWhenDisposing"))
			{
				return this.am().aX((this.sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).IgnoreRefCountsWhenDisposing);
			}
			return base.Dk(Index);
		}

		/// <summary>
		/// Setter counterpart of Dk. Numeric keys go through aF, flag keys through aw and text keys
		/// through aJ, and unknown names go to the base class. BoundPort has a getter but no setter
		/// here, so setting it reaches the base class.
		/// </summary>
		protected override void I(string Index, string newValue)
		{
			if (Ol.E(Index, "SendBufferSize"))
			{
				this.server.SendBufferSize = this.am().aF(newValue);
				return;
			}
			if (Ol.E(Index, "ServerName"))
			{
				this.server.ServerName = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "MaxIssueInstantTimeDiff"))
			{
				this.server.MaxIssueInstantTimeDiff = this.am().aF(newValue);
				return;
			}
			if (Ol.E(Index, "PortRangeFrom"))
			{
				this.server.PortRangeFrom = this.am().aF(newValue);
				return;
			}
			if (Ol.E(Index, "PortRangeTo"))
			{
				this.server.PortRangeTo = this.am().aF(newValue);
				return;
			}
			if (Ol.E(Index, "SessionTTL"))
			{
				this.server.SessionTTL = this.am().aF(newValue);
				return;
			}
			if (Ol.E(Index, "SessionTimeout"))
			{
				this.server.SessionTimeout = this.am().aF(newValue);
				return;
			}
			if (Ol.E(Index, "HandshakeTimeout"))
			{
				this.server.HandshakeTimeout = this.am().aF(newValue);
				return;
			}
			if (Ol.E(Index, "TempPath"))
			{
				this.tempPath = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "DualStack"))
			{
				this.dualStack = this.am().aw(newValue);
				return;
			}
			if (Ol.E(Index, "OrganizationName"))
			{
				this.organizationName = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "OrganizationDisplayName"))
			{
				this.organizationDisplayName = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "OrganizationURL"))
			{
				this.organizationURL = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "OrganizationLang"))
			{
				this.organizationLang = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "UseZeroIndexForDefaultServices"))
			{
				this.server.UseZeroIndexForDefaultServices = this.am().aw(newValue);
				return;
			}
			if (Ol.E(Index, "ContactPerson"))
			{
				this.contactPerson = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "AttributeConsumingService"))
			{
				this.attributeConsumingService = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "WantAssertionsSigned"))
			{
				this.server.WantAssertionsSigned = this.am().aw(newValue);
				return;
			}
			if (Ol.E(Index, "SignatureAlgorithm"))
			{
				this.server.SignatureAlgorithm = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "IDPSSO"))
			{
				this.idpSSO = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "IDPSLS"))
			{
				this.idpSLS = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "IDPARS"))
			{
				this.idpARS = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "IDPAQS"))
			{
				this.idpAQS = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "SAMLAction"))
			{
				this.samlAction = this.am().aJ(newValue);
				return;
			}
			if (Ol.E(Index, "SAMLResourceProtected"))
			{
				this.samlResourceProtected = this.am().aw(newValue);
				return;
			}
			if (Ol.E(Index, "SAMLResourceSpecial"))
			{
				this.samlResourceSpecial = this.am().aw(newValue);
				return;
			}
			if (Ol.E(Index, "SAMLBuffer"))
			{
				// SAMLBuffer and SAMLString both write samlBuffer; SAMLString stores the UTF-8
				// bytes of the text.
				this.samlBuffer = Ol.Is(this.am().aJ(newValue));
				return;
			}
			if (Ol.E(Index, "SAMLString"))
			{
				this.samlBuffer = SBStrUtils.__Global.StrToUTF8(this.am().aJ(newValue));
				return;
			}
			if (Ol.E(Index, "SessionStickAroundTime"))
			{
				(this.sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).DisposedStickAroundTime = this.am().aF(newValue);
				return;
			}
			if (Ol.E(Index, "IgnoreSessionRefCountsWhenDisposing"))
			{
				(this.sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).IgnoreRefCountsWhenDisposing = this.am().aw(newValue);
				return;
			}
			base.I(Index, newValue);
		}

		/// <summary>
		/// Lets the base class reset first, then rebuilds the server and local state.
		/// </summary>
		protected override void aO()
		{
			base.aO();
			this.Reset();
		}

		/// <summary>
		/// Creates every helper before Reset, which clears them and builds the server, so server
		/// stays null until Reset runs. spSettings is hooked to HandleSettingsChanged before Reset
		/// resets it.
		/// </summary>
		public IvO(object sender, object EventSink) : base(sender, EventSink)
		{
			if (sender is Ivy)
			{
				this.owner = (Ivy)sender;
			}
			SBXMLSAMLCore.__Global.Initialize();
			this.sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
			this.oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
			this.diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			this.documents = new ON();
			this.serverCertsHolder = new INj();
			this.serverCerts = this.serverCertsHolder;
			this.serverCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			this.signingCertsHolder = new INj();
			this.signingCerts = this.signingCertsHolder;
			this.signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			this.server = null;
			this.signingCertHolder = new INu();
			this.signingCert = null;
			this.metaSigningCertHolder = new INu();
			this.metaSigningCert = null;
			this.encryptionCertHolder = new INu();
			this.encryptionCert = null;
			this.clientCertificates = new INj();
			this.clientInfo = null;
			this.signingKeyHolder = new fa();
			this.signingKey = null;
			this.socketSettings = new yI();
			this.tlsSettings = new Zb();
			this.auxiliarySettings = new IIN();
			this.spSettings = new Ixb();
			this.spSettings.OO(new IxC(this.HandleSettingsChanged));
			this.Reset();
			INZ.pN().Lz();
		}

		/// <summary>
		/// Each owned helper goes through Ol.f and the result is stored back into its field. The
		/// base class follows last, after the server and stores have been handled.
		/// </summary>
		public override void av()
		{
			object obj = this.spSettings;
			Ol.f(ref obj);
			this.spSettings = (Ixb)obj;
			obj = this.server;
			Ol.f(ref obj);
			this.server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)obj;
			obj = this.sessionManager;
			Ol.f(ref obj);
			this.sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager)obj;
			obj = this.oneTimeUseCache;
			Ol.f(ref obj);
			this.oneTimeUseCache = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache)obj;
			obj = this.serverCertStorage;
			Ol.f(ref obj);
			this.serverCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = this.serverCertsHolder;
			Ol.f(ref obj);
			this.serverCertsHolder = (INj)obj;
			obj = this.signingCertStorage;
			Ol.f(ref obj);
			this.signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = this.signingCertsHolder;
			Ol.f(ref obj);
			this.signingCertsHolder = (INj)obj;
			obj = this.signingCertHolder;
			Ol.f(ref obj);
			this.signingCertHolder = (INu)obj;
			obj = this.encryptionCertHolder;
			Ol.f(ref obj);
			this.encryptionCertHolder = (INu)obj;
			obj = this.metaSigningCertHolder;
			Ol.f(ref obj);
			this.metaSigningCertHolder = (INu)obj;
			obj = this.diskAdapter;
			Ol.f(ref obj);
			this.diskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
			obj = this.documents;
			Ol.f(ref obj);
			this.documents = (ON)obj;
			obj = this.socketSettings;
			Ol.f(ref obj);
			this.socketSettings = (yI)obj;
			obj = this.tlsSettings;
			Ol.f(ref obj);
			this.tlsSettings = (Zb)obj;
			obj = this.auxiliarySettings;
			Ol.f(ref obj);
			this.auxiliarySettings = (IIN)obj;
			obj = this.sharedResource;
			Ol.f(ref obj);
			this.sharedResource = (SBSharedResource.TElSharedResource)obj;
			obj = this.clientInfo;
			Ol.f(ref obj);
			this.clientInfo = (Zk)obj;
			obj = this.clientCertificates;
			Ol.f(ref obj);
			this.clientCertificates = (INj)obj;
			obj = this.signingKeyHolder;
			Ol.f(ref obj);
			this.signingKeyHolder = (fa)obj;
			base.av();
		}

		/// <summary>
		/// Appends one SP endpoint to G and sets gev. LoadFromServer uses it with priority and
		/// index -1.
		/// </summary>
		public void f(int kind, int binding, string location, int priority, int index)
		{
			Ixu endpoint = new Ixu();
			endpoint.eO(kind);
			endpoint.g(binding);
			endpoint.Z(location);
			endpoint.j(priority);
			endpoint.x(index);
			endpoint.ee("");
			this.G.Add(endpoint);
			this.gev = true;
		}

		/// <summary>
		/// Case-insensitive lookup of the five metadata strings; any other name returns an empty
		/// string, and C ignores it.
		/// </summary>
		public string iR(string Index)
		{
			if (SBStrUtils.__Global.StringEquals(Index, "ContactPerson", true))
			{
				return this.contactPerson;
			}
			if (SBStrUtils.__Global.StringEquals(Index, "OrganizationName", true))
			{
				return this.organizationName;
			}
			if (SBStrUtils.__Global.StringEquals(Index, "OrganizationDisplayName", true))
			{
				return this.organizationDisplayName;
			}
			if (SBStrUtils.__Global.StringEquals(Index, "OrganizationURL", true))
			{
				return this.organizationURL;
			}
			if (SBStrUtils.__Global.StringEquals(Index, "OrganizationLang", true))
			{
				return this.organizationLang;
			}
			return "";
		}

		public void C(string Index, string valueNew)
		{
			if (SBStrUtils.__Global.StringEquals(Index, "ContactPerson", true))
			{
				this.contactPerson = valueNew;
				return;
			}
			if (SBStrUtils.__Global.StringEquals(Index, "OrganizationName", true))
			{
				this.organizationName = valueNew;
				return;
			}
			if (SBStrUtils.__Global.StringEquals(Index, "OrganizationDisplayName", true))
			{
				this.organizationDisplayName = valueNew;
				return;
			}
			if (SBStrUtils.__Global.StringEquals(Index, "OrganizationURL", true))
			{
				this.organizationURL = valueNew;
				return;
			}
			if (SBStrUtils.__Global.StringEquals(Index, "OrganizationLang", true))
			{
				this.organizationLang = valueNew;
			}
		}

		/// <summary>
		/// Reads one field of a stored SP session. Stage is returned as text, Authenticated is true
		/// when the stage value is 3, and SessionIndex is joined by the current separator. A
		/// missing or non-SP session goes to Ol.C, and unknown field names return an empty string.
		/// A found session is always released in the finally block.
		/// </summary>
		public string W(string sessionID, string Index)
		{
			SBXMLSAMLCommon.TElSAMLSession session = this.server.FindSession(sessionID);
			string result = null;
			try
			{
				if (session is SBSAMLServiceProvider.TElSAMLSPSession)
				{
					SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
					SBXMLSAMLCore.TElSAMLNameIDElement nameID = spSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement;
					if (SBStrUtils.__Global.StringEquals(Index, "Stage", true))
					{
						result = this.am().aX(SBSAMLServiceProvider.__Global.SPSessionStageEnumToStr(spSession.Stage));
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "Authenticated"))
					{
						result = this.am().aX((int)spSession.Stage == 3);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "SAMLSession", true))
					{
						result = this.am().aX(spSession.SAMLSession);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "NameID", true))
					{
						result = nameID != null ? this.am().aX(nameID.Value) : "";
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "NameIDFormat", true))
					{
						result = nameID != null ? this.am().aX(nameID.Format) : "";
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "FormattedNameID", true))
					{
						result = nameID != null ? this.am().aX(IuZ.d(nameID.Value, "", nameID.Format, nameID.NameQualifier, nameID.SPNameQualifier, nameID.SPProvidedID)) : "";
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "SessionIndex", true))
					{
						string text = "";
						int count = spSession.SessionIndexes.Count;
						for (int num = 0; num < count; num++)
						{
							text += spSession.SessionIndexes[num];
							if (num != spSession.SessionIndexes.Count - 1)
							{
								text += this.ewi;
							}
						}
						result = this.am().aX(text);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "Redirected", true))
					{
						result = this.am().aX(spSession.Redirected);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "AuthnRequestID", true))
					{
						result = this.am().aX(spSession.AuthnRequestID);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "LogoutRequestID", true))
					{
						result = this.am().aX(spSession.LogoutRequestID);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "URL", true))
					{
						result = this.am().aX(spSession.URL);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "Session", true))
					{
						result = this.am().aX(spSession.Session);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "RelayState", true))
					{
						result = this.am().aX(spSession.RelayState);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "Expires", true))
					{
						result = this.am().aX(Ol.x(spSession.Expires));
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "UserData", true))
					{
						result = this.am().aX(spSession.UserData);
					}
					else
					{
						result = "";
					}
				}
				else
				{
					Ol.C(30408719, "Session not found (" + sessionID + ")");
				}
			}
			finally
			{
				if (session != null)
				{
					this.server.ReleaseSession(session);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes one field of a stored SP session. NameID changes only when the session already
		/// has one. After any recognized field, the saved state is sent to the owner with
		/// connection -1, so externally stored state follows the change. Unknown field names change
		/// nothing and send nothing.
		/// </summary>
		public void Z(string sessionID, string Index, string Data)
		{
			SBXMLSAMLCommon.TElSAMLSession session = this.server.FindSession(sessionID);
			try
			{
				if (session is SBSAMLServiceProvider.TElSAMLSPSession)
				{
					bool changed = true;
					SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
					if (SBStrUtils.__Global.StringEquals(Index, "SAMLSession", true))
					{
						spSession.SAMLSession = this.am().aJ(Data);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "NameID", true))
					{
						if (spSession.NameID != null)
						{
							spSession.NameID.TextValue = this.am().aJ(Data);
						}
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "SessionIndex", true))
					{
						spSession.SessionIndexes.Text = this.am().aJ(Data);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "Redirected", true))
					{
						spSession.Redirected = this.am().aw(Data);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "AuthnRequestID", true))
					{
						spSession.AuthnRequestID = this.am().aJ(Data);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "LogoutRequestID", true))
					{
						spSession.LogoutRequestID = this.am().aJ(Data);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "URL", true))
					{
						spSession.URL = this.am().aJ(Data);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "Session", true))
					{
						spSession.Session = this.am().aJ(Data);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "Expires", true))
					{
						spSession.Expires = Ol.E(this.am().aJ(Data));
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "RelayState", true))
					{
						spSession.RelayState = this.am().aJ(Data);
					}
					else if (SBStrUtils.__Global.StringEquals(Index, "UserData", true))
					{
						spSession.UserData = this.am().aJ(Data);
					}
					else
					{
						changed = false;
					}
					if (changed && this.owner != null)
					{
						string state = spSession.Save();
						this.owner.FireSessionStateSave(-1L, sessionID, state);
					}
				}
				else
				{
					Ol.C(30408719, "Session not found (" + sessionID + ")");
				}
			}
			finally
			{
				if (session != null)
				{
					this.server.ReleaseSession(session);
				}
			}
		}

		/// <summary>
		/// Hands raw request bytes for a connection to the server and returns its response bytes.
		/// </summary>
		public byte[] n(long ConnectionID, byte[] IncomingData)
		{
			return this.server.ProcessGenericRequest(ConnectionID, IncomingData);
		}

		/// <summary>
		/// Loads SP or IdP metadata from text, reattaches the shared session manager, and refreshes
		/// only the matching side of the local configuration through LoadFromServer.
		/// </summary>
		public void Ou(string Data, bool SPMetadata)
		{
			byte[] array = SBStrUtils.__Global.StrToUTF8(Data);
			MemoryStream memoryStream = new MemoryStream();
			try
			{
				memoryStream.Write(array, 0, array != null ? array.Length : 0);
				memoryStream.Position = 0L;
				if (SPMetadata)
				{
					this.server.LoadSPMetadata(memoryStream);
				}
				else
				{
					this.server.LoadIDPMetadata(memoryStream);
				}
				this.server.SessionManager = this.sessionManager;
				this.LoadFromServer(SPMetadata, !SPMetadata);
			}
			finally
			{
				object obj = memoryStream;
				Ol.f(ref obj);
			}
		}

		/// <summary>
		/// Exports metadata as text. An inactive server first receives the current certificates and
		/// endpoints so the output reflects them. A running server exports what was applied at
		/// start. SP metadata comes from SaveMetadata; otherwise Ol.l() is called.
		/// </summary>
		public string @if(bool SPMetadata)
		{
			byte[] array = null;
			if (!this.M())
			{
				this.ApplyCertificates();
				this.ApplyEndpoints();
			}
			MemoryStream memoryStream = new MemoryStream();
			try
			{
				if (SPMetadata)
				{
					this.server.SaveMetadata(memoryStream);
				}
				else
				{
					Ol.l();
				}
				memoryStream.Position = 0L;
				array = Ol.T(array, (int)memoryStream.Length);
				memoryStream.Read(array, 0, array != null ? array.Length : 0);
				return SBStrUtils.__Global.UTF8ToStr(array);
			}
			finally
			{
				object obj = memoryStream;
				Ol.f(ref obj);
			}
		}

		public byte[] OO(long connectionID, string docID)
		{
			return this.documents.K(connectionID, docID);
		}

		public void eO(long connectionID, string docID, byte[] docData)
		{
			this.documents.d(connectionID, docID, docData);
		}

		public byte[] OK(long connectionID, string docID)
		{
			return this.documents.K(connectionID, docID);
		}

		/// <summary>
		/// Starts the server. It needs a base directory unless offline and fails if already active.
		/// It then resets cached metadata under the session-manager lock, applies TLS, socket,
		/// certificate and endpoint settings, fills protected resources and sets client
		/// authentication. M(0, ...) receives the disk adapter and then the server before
		/// activation.
		/// </summary>
		public void eD()
		{
			if (string.IsNullOrEmpty(this.diskAdapter.BasePath) && !this.offlineMode)
			{
				Ol.C(30408707, "Base directory not set");
			}
			if (this.server.Active)
			{
				Ol.C(1048579, "The server is already in active state");
			}
			this.sessionManager.Lock();
			try
			{
				this.sessionManager.ResetCachedMetadata();
			}
			finally
			{
				this.sessionManager.Unlock();
			}
			this.tlsSettings.d(this.server);
			this.server.UseIPv6 = this.socketSettings.BY();
			this.server.SocketSettings.DualStack = this.dualStack;
			// Certificate storages are filled only when a holder has entries, so an empty holder
			// leaves the server's storage as it was.
			if (this.serverCertsHolder != null && this.serverCertsHolder.U() > 0)
			{
				IIb.R(this.serverCertsHolder, this.serverCertStorage, true);
				this.server.CertStorage = this.serverCertStorage;
			}
			if (this.signingCertsHolder != null && this.signingCertsHolder.U() > 0)
			{
				IIb.R(this.signingCertsHolder, this.signingCertStorage, true);
				this.server.SigningCertStorage = this.signingCertStorage;
			}
			this.ApplyCertificates();
			this.ApplyEndpoints();
			this.M(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", (object)this.diskAdapter);
			// With no protected resources and a base path set, every entry of FileType 1 found
			// recursively under "/" is protected. Backslashes become slashes and a leading slash
			// is added. Example: "docs\a.txt" becomes "/docs/a.txt".
			if (this.server.ProtectedResources.Count == 0 && !string.IsNullOrEmpty(this.diskAdapter.BasePath))
			{
				SBCustomFSAdapter.TElVFSEntryInformationList entries;
				int error = this.diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
				if (error != 0)
				{
					Ol.C(error, "Failed to list the base directory");
				}
				int count = entries.Count;
				for (int num = 0; num < count; num++)
				{
					SBCustomFSAdapter.TElVFSEntryInformation entry = entries[num];
					if ((int)entry.FileType == 1)
					{
						string text = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
						if (!SBStrUtils.__Global.StringStartsWith(text, "/"))
						{
							text = "/" + text;
						}
						this.server.ProtectedResources.Add(text);
					}
				}
			}
			if (this.clientAuthMode == 0)
			{
				this.server.ClientAuthentication = false;
			}
			else
			{
				this.server.ClientAuthentication = true;
				if (this.clientAuthMode == 1)
				{
					this.server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
				}
				else
				{
					this.server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
				}
			}
			this.M(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", (object)this.server);
			// In offline mode all settings are applied but the server is never activated, and
			// start errors never arise here.
			if (!this.offlineMode)
			{
				try
				{
					this.server.Active = true;
				}
				catch (Exception innerException)
				{
					yW.i(innerException, "Failed to start the server");
				}
			}
		}

		/// <summary>
		/// Stops the server if it is running. The certificate storages are cleared in the finally
		/// block even when stopping fails.
		/// </summary>
		public void et()
		{
			try
			{
				if (this.server.Active)
				{
					try
					{
						this.server.Active = false;
					}
					catch (Exception innerException)
					{
						yW.i(innerException, "Failed to stop the server");
					}
				}
			}
			finally
			{
				this.serverCertStorage.Clear();
				this.signingCertStorage.Clear();
			}
		}

		/// <summary>
		/// Starts single sign-on through the IdP SSO service at serviceIndex. h(5, serviceIndex)
		/// gives the server-side index, and a negative one goes to Ol.C. The server fills the
		/// response, message ID and error flag, and the result is reported through i before it is
		/// returned.
		/// </summary>
		public int U(long connectionId, string requestId, int serviceIndex, string options, string relayState, string data)
		{
			byte[] response = null;
			int index = this.h(5, serviceIndex);
			if (index < 0)
			{
				Ol.C(30408716, "Could not find appropriate IdP SSO service in the list");
			}
			string messageId = requestId;
			bool isError = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = this.server.InitiateAuth(connectionId, ref messageId, index, options, relayState, ref response, ref isError);
			int result = this.q(processingResult);
			this.i(connectionId, messageId, data, result, SBStrUtils.__Global.UTF8ToStr(response), isError);
			return result;
		}

		/// <summary>
		/// Logout counterpart of U: looks up the single logout service (kind 2) and takes the name
		/// ID from the Value part of nameIDData.
		/// </summary>
		public int q(long connectionId, string requestId, int serviceIndex, string nameIDData, string relayState, string sessionIndex, string data)
		{
			byte[] response = null;
			int index = this.h(2, serviceIndex);
			if (index < 0)
			{
				Ol.C(30408716, "Could not find appropriate IdP SLO service in the list");
			}
			string nameID = IuZ.h(nameIDData, "Value");
			string messageId = requestId;
			bool isError = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = this.server.InitiateLogout(connectionId, ref messageId, index, sessionIndex, nameID, relayState, ref response, ref isError);
			int result = this.q(processingResult);
			this.i(connectionId, messageId, data, result, SBStrUtils.__Global.UTF8ToStr(response), isError);
			return result;
		}

		/// <summary>
		/// This and the next three operations return 6 without touching the server.
		/// </summary>
		public int A(long connectionId, string requestId, int serviceIndex, string options, string relayState)
		{
			return 6;
		}

		public int B(long connectionId, string requestId, int serviceIndex, string options, string relayState, string resource, string resourceId, string possessive, string special)
		{
			return 6;
		}

		public int k(long connectionId, string requestId, string message, string data)
		{
			return 6;
		}

		public int j(long connectionId, string requestId, string message, string data)
		{
			return 6;
		}

		/// <summary>
		/// Processes an incoming assertion message given as text. The possibly updated message ID
		/// and the response are reported through i.
		/// </summary>
		public int Z(long connectionId, string messageId, string message, string data)
		{
			byte[] response = null;
			string processedId = messageId;
			bool isError = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = this.server.ProcessAssertion(connectionId, ref processedId, SBStrUtils.__Global.StrToUTF8(message), ref response, ref isError);
			int result = this.q(processingResult);
			this.i(connectionId, processedId, data, result, SBStrUtils.__Global.UTF8ToStr(response), isError);
			return result;
		}

		public int eO(long connectionId, string messageId, string message, string data)
		{
			byte[] response = null;
			string processedId = messageId;
			bool isError = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processingResult = this.server.ProcessLogoutRequest(connectionId, ref processedId, SBStrUtils.__Global.StrToUTF8(message), ref response, ref isError);
			int result = this.q(processingResult);
			this.i(connectionId, processedId, data, result, SBStrUtils.__Global.UTF8ToStr(response), isError);
			return result;
		}

		/// <summary>
		/// Captures connection details and client certificates for one connection. The previous
		/// snapshot is replaced and the certificate list refilled. The temporary storage and info
		/// object go through Ol.f in the finally block.
		/// </summary>
		public void iT(long clientId)
		{
			this.CheckActive();
			SBSSLServer.TElSimpleSSLServerConnectionInfo connectionInfo = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
			SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			object obj;
			try
			{
				this.server.GetConnectionInfo((int)clientId, connectionInfo, certStorage);
				if (this.clientInfo != null)
				{
					obj = this.clientInfo;
					Ol.f(ref obj);
					this.clientInfo = (Zk)obj;
				}
				this.clientInfo = new Zk(clientId, connectionInfo.Address, connectionInfo.Port);
				this.clientInfo.OB(connectionInfo.ConnectionInfo);
				this.clientCertificates.Clear();
				int count = certStorage.Count;
				for (int num = 0; num < count; num++)
				{
					SBX509.TElX509Certificate certificate = certStorage[num];
					// Each certificate is saved to a buffer with format argument 1 and wrapped in
					// an INu for the client certificate list.
					byte[] array = certificate.SaveToBuffer("", 1);
					INu value = new INu(array, 0, array != null ? array.Length : 0);
					this.clientCertificates.f(value);
				}
			}
			finally
			{
				obj = certStorage;
				Ol.f(ref obj);
				obj = connectionInfo;
				Ol.f(ref obj);
			}
		}

		/// <summary>
		/// Lists connected clients with a CRLF after every entry, the last one included. Example:
		/// two clients give "c1", CRLF, "c2", CRLF.
		/// </summary>
		public string eg()
		{
			string text = "";
			SBStringList.TElStringList clients = new SBStringList.TElStringList();
			try
			{
				this.server.ListClients(clients);
				int count = clients.Count;
				for (int num = 0; num < count; num++)
				{
					text = text + clients[num] + "\r\n";
				}
			}
			finally
			{
				object obj = clients;
				Ol.f(ref obj);
			}
			return text;
		}

		/// <summary>
		/// Closes a client connection. A failure is passed to yW.i; if that call returns, the
		/// result is false.
		/// </summary>
		public bool OQ(long clientId, bool force)
		{
			this.CheckActive();
			bool closed;
			try
			{
				closed = this.server.CloseClient((int)clientId, force);
			}
			catch (Exception innerException)
			{
				closed = false;
				yW.i(innerException, "Disconnect failed");
			}
			return closed;
		}

		/// <summary>
		/// Reads a request header of the connection's current request. A custom header line
		/// beginning "headerName: " wins and its text after the prefix is returned. Otherwise an
		/// empty name returns the raw headers, known names such as content-length or user-agent map
		/// to request properties, and anything else goes to GetHeaderByName.
		/// </summary>
		public string OB(long connectionId, string headerName)
		{
			if (!this.server.Active && !this.offlineMode)
			{
				Ol.C(1048579, "The server is not active");
			}
			string result = "";
			try
			{
				SBTCPServer.TElTCPServerClientThread clientThread = this.server.GetClientThreadByID((int)connectionId);
				if (clientThread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (clientThread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentRequest != null)
				{
					SBHTTPSServer.TElHTTPServerRequestParams currentRequest = (clientThread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentRequest;
					SBStringList.TElStringList customHeaders = currentRequest.CustomHeaders;
					bool found = false;
					int count = customHeaders.Count;
					for (int num = 0; num < count; num++)
					{
						if (Ol.s(customHeaders[num], headerName + ": ") == Ol.K())
						{
							string prefix = headerName + ": ";
							result = Ol.Z(customHeaders[num], prefix.Length + Ol.K());
							found = true;
							break;
						}
					}
					if (!found)
					{
						string name = Ol.Im(headerName);
						if (SBStrUtils.__Global.StringIsEmpty(headerName))
						{
							result = currentRequest.RawHeaders;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "content-length"))
						{
							result = Ol.IR(currentRequest.ContentLength);
						}
						else if (SBStrUtils.__Global.StringEquals(name, "content-range-start"))
						{
							result = Ol.IR(currentRequest.ContentRangeStart);
						}
						else if (SBStrUtils.__Global.StringEquals(name, "content-range-end"))
						{
							result = Ol.IR(currentRequest.ContentRangeEnd);
						}
						else if (SBStrUtils.__Global.StringEquals(name, "content-range-fullsize"))
						{
							result = Ol.IR(currentRequest.ContentRangeFullSize);
						}
						else if (SBStrUtils.__Global.StringEquals(name, "content-type"))
						{
							result = currentRequest.ContentType;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "custom"))
						{
							result = currentRequest.CustomHeaders.Text;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "cookies") || SBStrUtils.__Global.StringEquals(name, "cookie"))
						{
							result = currentRequest.Cookies.Text;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "date"))
						{
							result = SBDateUtils.__Global.DateTimeToUTCTime(currentRequest.Date, true);
						}
						else if (SBStrUtils.__Global.StringEquals(name, "accept"))
						{
							result = currentRequest.Accept;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "accept-charset"))
						{
							result = currentRequest.AcceptCharset;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "accept-language"))
						{
							result = currentRequest.AcceptLanguage;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "authorization"))
						{
							result = currentRequest.Authorization;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "connection"))
						{
							result = currentRequest.Connection;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "if-match"))
						{
							result = currentRequest.IfMatch;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "if-modified-since"))
						{
							result = SBDateUtils.__Global.DateTimeToUTCTime(currentRequest.IfModifiedSince, true);
						}
						else if (SBStrUtils.__Global.StringEquals(name, "if-none-match"))
						{
							result = currentRequest.IfNoneMatch;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "if-unmodified-since"))
						{
							result = SBDateUtils.__Global.DateTimeToUTCTime(currentRequest.IfUnmodifiedSince, true);
						}
						else if (SBStrUtils.__Global.StringEquals(name, "from"))
						{
							result = currentRequest.From;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "referer"))
						{
							result = currentRequest.Referer;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "user-agent"))
						{
							result = currentRequest.UserAgent;
						}
						else if (SBStrUtils.__Global.StringEquals(name, "host"))
						{
							result = currentRequest.Host;
						}
						else
						{
							result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(currentRequest.CustomHeaders, headerName);
						}
					}
				}
			}
			catch (Exception innerException)
			{
				yW.i(innerException, "Failed to read the response data");
			}
			return result;
		}

		/// <summary>
		/// Reads a response header, looking only at the current response's custom header lines; a
		/// missing header returns an empty string.
		/// </summary>
		public string Op(long connectionId, string headerName)
		{
			if (!this.server.Active && !this.offlineMode)
			{
				Ol.C(1048579, "The server is not active");
			}
			string result = "";
			try
			{
				SBTCPServer.TElTCPServerClientThread clientThread = this.server.GetClientThreadByID((int)connectionId);
				if (clientThread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (clientThread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse != null)
				{
					SBStringList.TElStringList customHeaders = (clientThread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse.CustomHeaders;
					int count = customHeaders.Count;
					for (int num = 0; num < count; num++)
					{
						if (Ol.s(customHeaders[num], headerName + ": ") == Ol.K())
						{
							string prefix = headerName + ": ";
							result = Ol.Z(customHeaders[num], prefix.Length + Ol.K());
							break;
						}
					}
				}
			}
			catch (Exception innerException)
			{
				yW.i(innerException, "Failed to read the response data");
			}
			return result;
		}

		/// <summary>
		/// Sets a response header: the first matching custom header line is replaced, otherwise a
		/// new line is appended. Setting the same name twice leaves one line.
		/// </summary>
		public void ee(long connectionId, string headerName, string headerValue)
		{
			if (!this.server.Active && !this.offlineMode)
			{
				Ol.C(1048579, "The server is not active");
			}
			try
			{
				SBTCPServer.TElTCPServerClientThread clientThread = this.server.GetClientThreadByID((int)connectionId);
				if (clientThread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (clientThread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse != null)
				{
					SBStringList.TElStringList customHeaders = (clientThread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse.CustomHeaders;
					bool found = false;
					int count = customHeaders.Count;
					for (int num = 0; num < count; num++)
					{
						if (Ol.s(customHeaders[num], headerName + ": ") == Ol.K())
						{
							customHeaders[num] = headerName + ": " + headerValue;
							found = true;
							break;
						}
					}
					if (!found)
					{
						customHeaders.Add(headerName + ": " + headerValue);
					}
				}
			}
			catch (Exception innerException)
			{
				yW.i(innerException, "Failed to write the response data");
			}
		}

		/// <summary>
		/// Same list as ep; HandleSignatureHandlerPrepared uses it to decide whether extra signing
		/// certificates are attached.
		/// </summary>
		public INj eS()
		{
			return this.ep();
		}

		public override Of.BM am()
		{
			return IvO.hS.B;
		}

		/// <summary>
		/// Factory registered for this class: az returns its type, y builds a new instance from
		/// sender and sink, and the single instance B is created in the static constructor.
		/// </summary>
		public class hS : Ixa.ha
		{
			internal static readonly IvO.hS B;

			public override Type az()
			{
				return typeof(IvO);
			}

			public override object y(object sender, object EventSink)
			{
				return new IvO(sender, EventSink);
			}

			public override void LN()
			{
				base.LN();
			}

			public override void LD()
			{
				base.LD();
			}

			static hS()
			{
				IvO.hS.B = new IvO.hS();
			}
		}
	}
}

namespace velsaNo
{
	using System;

	/// <summary>
	/// One instance owns one server at a time plus the stores and settings that configure it; the
	/// nested Hq type creates instances of it.
	/// </summary>
	public class Jia : JPX
	{
		/// <summary>
		/// Receives the forwarded events. It is set only when the constructor's owner implements
		/// ISAMLSPServerEvents, so each handler that uses it checks for null first and otherwise
		/// lets the server's values pass unchanged.
		/// </summary>
		protected ISAMLSPServerEvents sink;
		/// <summary>
		/// Serves non-custom resources from the directory in its BasePath, which P and s expose; JP
		/// refuses to start with an empty base path unless offlineMode is set.
		/// </summary>
		protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;
		/// <summary>
		/// Holds data for custom responses, keyed by connection id and resource id, between the
		/// sink callbacks and the read and write handlers; ResetServer clears it through R.
		/// </summary>
		protected zz resourceStore;
		/// <summary>
		/// When true, JP neither checks the base path nor activates the server, and the header
		/// accessors work even though the server is inactive.
		/// </summary>
		protected bool offlineMode;
		/// <summary>
		/// Replaced by every ResetServer call, so any server property set directly is lost on reset
		/// unless it is applied again from the fields.
		/// </summary>
		protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;
		/// <summary>
		/// Created once as a TElMemorySessionManager; EQ and S cast it back to that type for two
		/// settings, and xy hands it to the server again after loading metadata.
		/// </summary>
		protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
		protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;
		/// <summary>
		/// The owned list object. serverCerts either points at it or is null, and the store itself
		/// is never replaced, only cleared or loaded.
		/// </summary>
		protected JJN serverCertsStore;
		/// <summary>
		/// The reference o returns; it is null after a setter call with a value zq.ka rejects.
		/// </summary>
		protected JJN serverCerts;
		/// <summary>
		/// The server-side copy built from serverCertsStore in JP and cleared again in JN and
		/// ResetServer.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;
		/// <summary>
		/// Same pairing as serverCertsStore and serverCerts, for certificates that
		/// signingCertStorage receives in JP and that HandleSignatureHandlerPrepared attaches when
		/// signing.
		/// </summary>
		protected JJN signingCertsStore;
		protected JJN signingCerts;
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
		/// <summary>
		/// Owned single-certificate holders: each of signingCertStore, encryptionCertStore and
		/// metaSigningCertStore stays alive, and its companion reference points at it while a
		/// certificate is set.
		/// </summary>
		protected JJP signingCertStore;
		/// <summary>
		/// Null until j accepts a certificate; ApplyCertificates pushes it to the server only when
		/// it is not null.
		/// </summary>
		protected JJP signingCert;
		protected JJP encryptionCertStore;
		protected JJP encryptionCert;
		protected JJP metaSigningCertStore;
		protected JJP metaSigningCert;
		/// <summary>
		/// Owned holder for the signing key; signingKey points at it while a key is set and is null
		/// otherwise.
		/// </summary>
		protected Tr signingKeyStore;
		protected Tr signingKey;
		/// <summary>
		/// Only stored and returned under the TempPath name in EQ and S; ResetServer empties it.
		/// </summary>
		protected string tempPath;
		protected Xq socketSettings;
		protected Xl tlsSettings;
		protected Jfe auxiliarySettings;
		/// <summary>
		/// Copied to server.SocketSettings.DualStack in JP, so a change takes effect only at the
		/// next start.
		/// </summary>
		protected bool dualStack;
		/// <summary>
		/// The four organization fields feed the Organization element that HandleMetadataPrepared
		/// adds; ApplyEndpoints overwrites each one with the spSettings value when that value is
		/// not empty.
		/// </summary>
		protected string organizationName;
		protected string organizationDisplayName;
		protected string organizationUrl;
		protected string organizationLang;
		/// <summary>
		/// A semicolon-separated list of key=value pairs that HandleMetadataPrepared parses into
		/// one ContactPerson element.
		/// </summary>
		protected string contactPerson;
		/// <summary>
		/// A semicolon-separated key=value list that HandleMetadataPrepared turns into an
		/// AttributeConsumingService element on the first descriptor.
		/// </summary>
		protected string attributeConsumingService;
		/// <summary>
		/// The four IdP service strings are only stored and returned through EQ and S under the
		/// names IDPSSO, IDPSLS, IDPARS and IDPAQS.
		/// </summary>
		protected string idpSsoService;
		protected string idpSloService;
		protected string idpArtifactService;
		protected string idpAttributeQueryService;
		/// <summary>
		/// samlAction and the following flags and buffer are likewise kept for EQ and S;
		/// ResetServer empties them.
		/// </summary>
		protected string samlAction;
		protected bool samlResourceProtected;
		protected bool samlResourceSpecial;
		/// <summary>
		/// Settable either in the form aT.qs reads for the SAMLBuffer name or as UTF-8 text for the
		/// SAMLString name; both names read back the same bytes.
		/// </summary>
		protected byte[] samlBuffer;
		protected SBSharedResource.TElSharedResource sharedResource;
		/// <summary>
		/// Read in JP: 0 turns client authentication off, 1 requests a certificate, and any other
		/// value requires one.
		/// </summary>
		protected int clientAuthMode;
		/// <summary>
		/// Describes one connection, filled by fX; each fX call replaces the previous object.
		/// </summary>
		protected JUH tlsConnectionInfo;
		/// <summary>
		/// Client certificates of the connection last passed to fX; that call and ResetServer clear
		/// it.
		/// </summary>
		protected JJN clientCertificates;
		/// <summary>
		/// Its change callback, registered in the constructor, runs HandleSettingsChanged.
		/// </summary>
		protected JPz spSettings;

		/// <summary>
		/// Puts the object back to its initial state: it clears the shared stores, replaces the
		/// server with a freshly wired one, drops the certificates and key, and resets the settings
		/// and scalar fields. The constructor calls it once and xN calls it again, so every object
		/// it touches must already exist.
		/// </summary>
		private void ResetServer()
		{
			// The stores are cleared rather than recreated because the same instances are handed
			// to the new server below and handed out by the accessors.
			resourceStore.R();
			serverCertsStore.Clear();
			serverCertStorage.Clear();
			signingCertsStore.Clear();
			signingCertStorage.Clear();
			sessionManager.Clear();
			oneTimeUseCache.Clear();
			// A previous server goes through aT.j before being replaced; on the constructor's
			// first call server is still null and this step is skipped.
			object obj;
			if (server != null)
			{
				obj = server;
				aT.j(ref obj);
				server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)obj;
			}
			// The new server gets the same session manager and one-time-use cache that were
			// cleared above, so no sessions or cached assertion ids carry over from before the
			// reset.
			server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
			server.SessionManager = sessionManager;
			server.AssertionsOneTimeUseCache = oneTimeUseCache;
			// Every handler below receives the session thread or the server as sender, and the
			// handlers derive the connection and session ids from that sender.
			server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
			server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
			server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
			server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(HandleResourceRequested);
			server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(HandleResourceOpen);
			server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(HandleResourceRead);
			server.OnResourceWrite += new SBXMLSAMLCommon.TSBSAMLResourceWriteEvent(HandleResourceWrite);
			server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(HandleResourceClose);
			server.OnSSLError += new SBUtils.TSBErrorEvent(HandleSslError);
			server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
			// Creation and destruction share one handler, which tells them apart by the session
			// stage.
			server.OnSessionDestroy += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
			server.OnMetadataPrepared += new SBXMLSAMLCommon.TSBSAMLMetadataPreparedEvent(HandleMetadataPrepared);
			server.OnChangeSessionStage += new SBSAMLServiceProvider.TSBSAMLChangeSPSessionStageEvent(HandleChangeSessionStage);
			server.OnResponderError += new SBXMLSAMLCommon.TSBSAMLResponderErrorEvent(HandleResponderError);
			server.OnLogout += new SBXMLSAMLCommon.TSBSAMLLogoutEvent(HandleLogout);
			server.OnRequestPrepared += new SBXMLSAMLCommon.TSBSAMLRequestPreparedEvent(HandleRequestPrepared);
			server.OnRequestReceived += new SBXMLSAMLCommon.TSBSAMLRequestReceivedEvent(HandleRequestReceived);
			server.OnResponseReceived += new SBXMLSAMLCommon.TSBSAMLResponseReceivedEvent(HandleResponseReceived);
			server.OnResponsePrepared += new SBXMLSAMLCommon.TSBSAMLResponsePreparedEvent(HandleResponsePrepared);
			server.OnBindingXMLPrepared += new SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent(HandleBindingXMLPrepared);
			server.OnBindingXMLReceived += new SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent(HandleBindingXMLReceived);
			server.OnBeforeBindingUse += new SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent(HandleBeforeBindingUse);
			server.OnResponseStatusCode += new SBXMLSAMLCommon.TSBSAMLResponseStatusCodeEvent(HandleResponseStatusCode);
			server.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(HandleListeningStarted);
			server.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(HandleListeningStopped);
			server.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(HandleServerException);
			server.OnSessionInfoNeeded += new SBXMLSAMLCommon.TSBSAMLSessionInfoNeededEvent(HandleSessionInfoNeeded);
			server.OnSaveSessionState += new SBXMLSAMLCommon.TSBSAMLSaveSessionStateEvent(HandleSaveSessionState);
			server.OnRetrieveSessionState += new SBXMLSAMLCommon.TSBSAMLRetrieveSessionStateEvent(HandleRetrieveSessionState);
			server.OnAuthnRequestPrepared += new SBSAMLServiceProvider.TSBSAMLSPAuthnRequestPreparedEvent(HandleAuthnRequestPrepared);
			server.OnLogoutRequestPrepared += new SBSAMLServiceProvider.TSBSAMLSPLogoutRequestPreparedEvent(HandleLogoutRequestPrepared);
			server.OnLogoutCompleted += new SBSAMLServiceProvider.TSBSAMLSPLogoutCompletedEvent(HandleLogoutCompleted);
			server.OnLogoutResponseReceived += new SBSAMLServiceProvider.TSBSAMLSPLogoutResponseReceivedEvent(HandleLogoutResponseReceived);
			server.OnAssertionReceived += new SBSAMLServiceProvider.TSBSAMLSPAssertionReceivedEvent(HandleAssertionReceived);
			server.OnSAMLMessageReceived += new SBXMLSAMLCommon.TSBSAMLMessageReceivedEvent(HandleSAMLMessageReceived);
			server.OnSAMLMessagePrepared += new SBXMLSAMLCommon.TSBSAMLMessagePreparedEvent(HandleSAMLMessagePrepared);
			server.OnSignatureHandlerPrepared += new SBXMLSAMLCommon.TSBSAMLSignatureHandlerPreparedEvent(HandleSignatureHandlerPrepared);
			server.OnRedirectSignatureFound += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureFoundEvent(HandleRedirectSignatureFound);
			server.OnRedirectSignatureValidated += new SBXMLSAMLCommon.TSBSAMLRedirectSignatureValidatedEvent(HandleRedirectSignatureValidated);
			server.OnError += new SBXMLSAMLCommon.TSBSAMLErrorEvent(HandleError);
			// These setters run after the new server exists because U writes server.SignMetadata.
			// With null they drop the signing, meta-signing and encryption certificates and the
			// signing key; U updates SignMetadata only when a meta-signing certificate had been
			// set.
			j((JJP)null);
			U((JJP)null);
			D(null);
			fs(null);
			clientCertificates.Clear();
			// Any connection info from an earlier fX call goes through aT.j and the field is then
			// set to null.
			if (tlsConnectionInfo != null)
			{
				obj = tlsConnectionInfo;
				aT.j(ref obj);
				tlsConnectionInfo = (JUH)obj;
				tlsConnectionInfo = null;
			}
			// The settings objects are reset in place, so references handed out by Js, JH and JV
			// stay valid.
			socketSettings.ki();
			tlsSettings.ki();
			auxiliarySettings.I();
			spSettings.uO();
			// Scalar settings go back to their defaults; the organization, contact and attribute
			// service fields are left as they were.
			offlineMode = false;
			tempPath = "";
			dualStack = false;
			idpSsoService = "";
			idpSloService = "";
			idpArtifactService = "";
			idpAttributeQueryService = "";
			samlAction = "";
			samlResourceProtected = false;
			samlResourceSpecial = false;
			samlBuffer = aT.P();
			// The list separator used by q, h and xV goes back to CRLF.
			euo = "\r\n";
		}

		/// <summary>
		/// Lets the sink veto an incoming connection by the peer address and port; without a sink
		/// the server's accept value stands.
		/// </summary>
		protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept)
		{
			if (sink != null)
			{
				// The sink gets the flag inside a bool array, and the value aT.qm returns from
				// that same array becomes accept, so a change made by the sink reaches the server.
				bool[] acceptRef = aT.qg(accept);
				sink.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = aT.qm(acceptRef);
			}
		}

		protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket)
		{
			if (sink != null) sink.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}

		/// <summary>
		/// Only the SP session thread type carries a connection id here; any other sender is
		/// reported with -1.
		/// </summary>
		protected void HandleDisconnect(object sender)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) connectionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ConnectionId;
				else connectionId = -1;
				sink.FireDisconnect(connectionId);
			}
		}

		/// <summary>
		/// Lets the sink classify a requested URL. Four by-ref values travel in arrays and are
		/// written back after the call, and the HTTP method is passed to the sink as its string
		/// form.
		/// </summary>
		protected void HandleResourceRequested(object sender, string url, SBHTTPSCommon.TSBHTTPMethod method, ref bool protectedResource, ref bool specialResource, ref bool processed, ref int action)
		{
			if (sink != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1;
					sessionId = "";
				}
				// Each value is copied into its own array before the call and read back
				// afterwards; without a sink all four keep what the server passed in.
				bool[] protectedRef = aT.qg(protectedResource);
				bool[] specialRef = aT.qg(specialResource);
				bool[] processedRef = aT.qg(processed);
				int[] actionRef = aT.z(action);
				sink.FireResourceRequest(connectionId, sessionId, url, SBHTTPSCommon.__Global.GetHTTPMethodString(method), protectedRef, specialRef, processedRef, actionRef);
				protectedResource = aT.qm(protectedRef);
				specialResource = aT.qm(specialRef);
				processed = aT.qm(processedRef);
				action = aT.qa(actionRef);
			}
		}

		/// <summary>
		/// Opens a resource for the server in one of two ways. With CustomResponse set, the sink
		/// supplies a resource id and a JNd object becomes the handle; otherwise the file at the
		/// URL is opened through diskAdapter. Without a sink, or with another sender type, data is
		/// left as it came in.
		/// </summary>
		protected void HandleResourceOpen(object sender, string url, SBHTTPSCommon.TSBHTTPMethod method, ref object data)
		{
			// Stays null unless FileOpen fills it.
			object handle = null;
			if (sink != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
			{
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
				long connectionId = thread.ConnectionId;
				string sessionId = GetSessionId(thread);
				// With a custom response the data is produced by the sink, not read from disk.
				if (thread.CustomResponse)
				{
					// The operation starts at 1 and the resource id starts empty; the sink may
					// change both.
					int[] operation = aT.z(1);
					string[] resourceId = aT.qF("");
					sink.FireResourceOpen(connectionId, sessionId, url, SBHTTPSCommon.__Global.GetHTTPMethodString(method), operation, resourceId);
					// Only an operation left at 1 yields a handle. The JNd records the URL,
					// session, method and the sink's resource id in y, and starts with U false,
					// which the read handler later sets once the data runs out.
					if (aT.qa(operation) == 1)
					{
						string id = aT.qR(resourceId);
						JNd resource = new JNd();
						resource.a = url;
						resource.q = sessionId;
						resource.K = method;
						resource.U = false;
						resource.y = id;
						data = resource;
					}
					else data = null;
				}
				else
				{
					int mode;
					// POST and PUT open the file with mode 23 when the service provider allows
					// writing; every other request opens it with mode 1.
					if ((method == SBHTTPSCommon.TSBHTTPMethod.hmPOST || method == SBHTTPSCommon.TSBHTTPMethod.hmPUT) && thread.ServiceProvider.AllowWriting) mode = 23;
					else mode = 1;
					// ssmDenyWrite is passed as the share mode for either open mode.
					int error = diskAdapter.FileOpen(url, (uint)mode, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref handle);
					// A nonzero error leaves data null, so the later read, write and close calls
					// get null for this resource.
					if (error != 0) data = null; else data = handle;
				}
			}
		}

		/// <summary>
		/// Fills buffer with at most count bytes and sets count to the number delivered; a count of
		/// 0 means no more data.
		/// </summary>
		protected void HandleResourceRead(object sender, object data, ref byte[] buffer, ref int count)
		{
			int error = 0;
			if (sink != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
			{
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
				long connectionId = thread.ConnectionId;
				string sessionId = GetSessionId(thread);
				// The custom path runs only when the handle is a JNd created by
				// HandleResourceOpen; any other handle goes to diskAdapter.
				if (thread.CustomResponse && data is JNd)
				{
					JNd resource = data as JNd;
					// Bytes left over from an earlier, larger chunk are kept in J and are
					// delivered before the sink is asked again.
					int pending = resource.J != null ? resource.J.Length : 0;
					int size;
					// With 10 bytes pending and count 4, four bytes are copied and J keeps the
					// other 6 for the next call. Once nothing is pending and U is set, count
					// becomes 0 without a sink call.
					if (pending > 0)
					{
						size = (int)SBUtils.__Global.Min(pending, count);
						count = size;
						aT.f(resource.J, 0, buffer, 0, size);
						resource.J = aT.Q(resource.J, size, pending - size);
					}
					else if (resource.U) count = 0;
					else
					{
						try
						{
							// The sink is told how many bytes are wanted and may clear the
							// operation to report that nothing is available.
							int[] operation = aT.z(1);
							sink.FireResourceRead(connectionId, sessionId, resource.y, count, operation);
							if (aT.qa(operation) == 1)
							{
								// The chunk is taken from resourceStore under the connection id
								// and the resource id the sink gave at open.
								byte[] chunk = resourceStore.e(connectionId, resource.y);
								int chunkSize = chunk != null ? chunk.Length : 0;
								// An empty chunk marks the end: U is set so that later reads
								// return 0 without asking the sink again.
								if (chunkSize == 0)
								{
									resource.U = true;
									count = 0;
								}
								else
								{
									// With a 100-byte chunk and count 64, 64 bytes go out now and
									// the remaining 36 stay in J for the next call.
									size = (int)SBUtils.__Global.Min(chunkSize, count);
									count = size;
									SBBufferUtils.__Global.SBMove(chunk, 0, buffer, 0, size);
									resource.J = aT.Q(chunk, size, chunkSize - size);
								}
							}
							else count = 0;
						}
						finally
						{
							// Runs even when the sink throws, so resourceStore is always released
							// for this connection and resource after the sink call.
							resourceStore.o(connectionId, resource.y);
						}
					}
				}
				else
				{
					// For disk handles a read error is reported as 0 bytes, which ends the
					// resource for the server.
					count = diskAdapter.FileRead(data, buffer, 0, count, ref error);
					if (error != 0) count = 0;
				}
			}
		}

		/// <summary>
		/// Receives one block of uploaded body data for a resource opened by HandleResourceOpen.
		/// </summary>
		protected void HandleResourceWrite(object sender, object data, byte[] buffer)
		{
			int error = 0;
			if (sink != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
			{
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
				long connectionId = thread.ConnectionId;
				string sessionId = GetSessionId(thread);
				if (thread.CustomResponse && data is JNd)
				{
					JNd resource = data as JNd;
					// The block is placed in resourceStore before the sink hears of it, under the
					// same connection and resource id the sink later uses.
					resourceStore.U(connectionId, resource.y, buffer);
					try
					{
						int[] operation = aT.z(1);
						// The operation value is not read back after this call.
						sink.FireResourceWrite(connectionId, sessionId, resource.y, operation);
					}
					finally
					{
						resourceStore.o(connectionId, resource.y);
					}
				}
				else
				{
					// Each block is appended at the end of the file, and the position is then
					// moved back to the start.
					diskAdapter.FileSeek(data, 0, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoEnd);
					diskAdapter.FileWrite(data, buffer, 0, buffer != null ? buffer.Length : 0, ref error);
					diskAdapter.FileSeek(data, 0, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin);
				}
			}
		}

		/// <summary>
		/// Ends a resource: the sink is told about custom handles, which then go through aT.j,
		/// while disk handles are closed through diskAdapter.
		/// </summary>
		protected void HandleResourceClose(object sender, object data)
		{
			if (sink != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
			{
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
				long connectionId = thread.ConnectionId;
				string sessionId = GetSessionId(thread);
				if (thread.CustomResponse && data is JNd)
				{
					JNd resource = data as JNd;
					// The sink gets the resource id it chose at open so that it can release its
					// own state.
					sink.FireResourceClose(connectionId, sessionId, resource.y);
					object obj = resource;
					aT.j(ref obj);
				}
				else diskAdapter.FileClose(data);
			}
		}

		/// <summary>
		/// TLS errors reach the sink through the same FireError call as other errors, with an empty
		/// description.
		/// </summary>
		protected void HandleSslError(object sender, int errorCode, bool fatal, bool remote)
		{
			if (sink != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1;
					sessionId = "";
				}
				sink.FireError(connectionId, sessionId, errorCode, fatal, remote, "");
			}
		}

		/// <summary>
		/// Session creation and destruction both arrive here and are told apart by stage.
		/// </summary>
		protected void HandleSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session)
		{
			SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
			SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
			if (sink == null)
				return;
			// A session still at psEmpty is reported as created and one at psEnded as destroyed;
			// any other stage produces no event.
			if (spSession.Stage == SBSAMLServiceProvider.TSBSAMLSPStage.psEmpty) sink.FireSessionCreated(thread.ConnectionId, spSession.Session);
			else if (spSession.Stage == SBSAMLServiceProvider.TSBSAMLSPStage.psEnded) sink.FireSessionDestroyed(thread.ConnectionId, spSession.Session);
		}

		/// <summary>
		/// Adds organization, attribute service and contact data to the SP metadata, applies
		/// signature options, and then lets the sink edit the XML. unchanged tells the server
		/// whether the metadata object was replaced.
		/// </summary>
		protected void HandleMetadataPrepared(object sender, SBXMLSAMLMetadata.TElSAMLMetadata metadata, ref bool unchanged)
		{
			// Only an EntityDescriptor root is changed; any other metadata passes through
			// untouched, with no sink call.
			if (!(metadata.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement)) return;
			SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement descriptor = metadata.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
			// The Organization element is written only when a name is set; its display name and
			// URL are added only inside that branch, and all three share organizationLang.
			if (!string.IsNullOrEmpty(organizationName))
			{
				descriptor.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
				SBXMLSAMLMetadata.TElSAMLOrganizationNameElement nameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
				nameElement.Value = organizationName;
				nameElement.Lang = organizationLang;
				descriptor.Organization.OrganizationNames.Add(nameElement);
				if (!string.IsNullOrEmpty(organizationDisplayName))
				{
					SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement displayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
					displayNameElement.Value = organizationDisplayName;
					displayNameElement.Lang = organizationLang;
					descriptor.Organization.OrganizationDisplayNames.Add(displayNameElement);
				}
				if (!string.IsNullOrEmpty(organizationUrl))
				{
					SBXMLSAMLMetadata.TElSAMLOrganizationURLElement urlElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
					urlElement.Value = organizationUrl;
					urlElement.Lang = organizationLang;
					descriptor.Organization.OrganizationURLs.Add(urlElement);
				}
			}
			string[] parts;
			int separator;
			string key, lowerKey, value;
			// The attribute service element is built only when the list is set and the descriptor
			// has at least one role descriptor to attach it to.
			if (!string.IsNullOrEmpty(attributeConsumingService) && descriptor.Descriptors.Count > 0)
			{
				SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement service = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();
				SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceName = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
				serviceName.ElementName = "ServiceName";
				SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceDescription = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
				serviceDescription.ElementName = "ServiceDescription";
				// Empty parts are skipped, and every other part is split at its first equals sign
				// into a key, compared in lower case, and the value after it.
				parts = aT.H(attributeConsumingService, ';', true);
				int partCount = parts != null ? parts.Length : 0;
				for (int i = 0; i < partCount; i++)
				{
					if (string.IsNullOrEmpty(parts[i])) continue;
					separator = aT.EZ(parts[i], "=");
					key = aT.b(aT.p(parts[i], aT.f(), separator - aT.s() - 1));
					lowerKey = aT.qh(key);
					value = aT.xJ(parts[i], separator + 1);
					// For example, name=Portal;lang=en;attr=mail|fmt|Mail gives the service name
					// Portal in language en and one requested attribute named mail with format fmt
					// and friendly name Mail. Keys other than name, desc, lang and attr are
					// ignored.
					if (SBStrUtils.__Global.StringEquals(lowerKey, "name")) serviceName.Value = value;
					else if (SBStrUtils.__Global.StringEquals(lowerKey, "desc")) serviceDescription.Value = value;
					else if (SBStrUtils.__Global.StringEquals(lowerKey, "lang"))
					{
						serviceName.Lang = value;
						serviceDescription.Lang = value;
					}
					else if (SBStrUtils.__Global.StringEquals(lowerKey, "attr"))
					{
						SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement attribute = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();
						attribute.UseIsRequired = false;
						attribute.Name = value;
						// An attr value without bars is used whole as the name; any parts after
						// the third are ignored.
						string[] attributeParts = aT.H(value, '|', false);
						int attributePartCount = attributeParts != null ? attributeParts.Length : 0;
						if (attributePartCount > 0) attribute.Name = attributeParts[0];
						if (attributePartCount > 1) attribute.NameFormat = attributeParts[1];
						if (attributePartCount > 2) attribute.FriendlyName = attributeParts[2];
						service.RequestedAttributes.Add(attribute);
					}
				}
				// Name and description elements are added only when they received a value, so the
				// lang key alone adds nothing.
				if (!string.IsNullOrEmpty(serviceName.Value)) service.ServiceNames.Add(serviceName);
				if (!string.IsNullOrEmpty(serviceDescription.Value)) service.ServiceDescriptions.Add(serviceDescription);
				// The service always gets index 0.
				service.Index = 0;
				// The service is attached only when the first descriptor is an SP SSO descriptor;
				// otherwise it is built and dropped.
				if (descriptor.Descriptors[0] is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement) (descriptor.Descriptors[0] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(service);
			}
			// The contact list uses the same key=value syntax; each listed email and telephone key
			// adds one more entry.
			if (!string.IsNullOrEmpty(contactPerson))
			{
				SBXMLSAMLMetadata.TElSAMLContactPersonElement contact = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
				// sctOther stays the type unless a type key names one of the five known values; an
				// unknown type value also leaves sctOther.
				contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
				parts = aT.H(contactPerson, ';', true);
				int partCount = parts != null ? parts.Length : 0;
				for (int i = 0; i < partCount; i++)
				{
					if (string.IsNullOrEmpty(parts[i])) continue;
					separator = aT.EZ(parts[i], "=");
					key = aT.b(aT.p(parts[i], aT.f(), separator - aT.s() - 1));
					lowerKey = aT.qh(key);
					value = aT.xJ(parts[i], separator + 1);
					if (SBStrUtils.__Global.StringEquals(lowerKey, "type"))
					{
						value = aT.b(aT.qh(value));
						if (SBStrUtils.__Global.StringEquals(value, "technical")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
						else if (SBStrUtils.__Global.StringEquals(value, "support")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
						else if (SBStrUtils.__Global.StringEquals(value, "administrative")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
						else if (SBStrUtils.__Global.StringEquals(value, "billing")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
						else if (SBStrUtils.__Global.StringEquals(value, "other")) contact.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
					}
					else if (SBStrUtils.__Global.StringEquals(lowerKey, "company")) contact.Company = value;
					else if (SBStrUtils.__Global.StringEquals(lowerKey, "email")) contact.EmailAddresses.Add(value);
					else if (SBStrUtils.__Global.StringEquals(lowerKey, "telephone")) contact.TelephoneNumbers.Add(value);
					else if (SBStrUtils.__Global.StringEquals(lowerKey, "givenname")) contact.GivenName = value;
					else if (SBStrUtils.__Global.StringEquals(lowerKey, "surname")) contact.SurName = value;
					else
					{
						// Any other key becomes an extension element. A key such as
						// extension.ns.Tag=v has the prefix cut and then splits at its last dot
						// into namespace ns and tag name Tag; a key without a dot gets an empty
						// namespace.
						if (SBStrUtils.__Global.StringStartsWith(lowerKey, "extension.")) key = aT.xJ(key, aT.f() + 10);
						separator = SBStrUtils.__Global.StringLastIndexOf(key, '.');
						string tagNamespace, tagName;
						if (separator >= 0)
						{
							tagNamespace = SBStrUtils.__Global.StringSubstring(key, 0, separator);
							tagName = SBStrUtils.__Global.StringSubstring(key, separator + 1);
						}
						else
						{
							tagNamespace = "";
							tagName = key;
						}
						SBXMLSAMLCore.TElSAMLSimpleValueElement extension = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
						extension.TagName = tagName;
						extension.TagContent = value;
						extension.TagNamespace = tagNamespace;
						contact.Extensions.Add(extension);
					}
				}
				// The result is a single contact person per metadata document, however many keys
				// were given.
				descriptor.ContactPersons.Add(contact);
			}
			// Signing options come from e(): a nonempty canonicalization, signature or digest URI
			// replaces the handler's default, and bits 1 and 2 of e().e() set the two placement
			// flags.
			if (metadata.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler)
			{
				SBXMLSAMLCore.TElSAMLSignatureHandler handler = metadata.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
				if (!string.IsNullOrEmpty(e().R())) handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(e().R());
				handler.SignatureAfterIssuer = (e().e() & 1) > 0;
				handler.SignatureBeforeDescriptor = (e().e() & 2) > 0;
				if (!string.IsNullOrEmpty(e().P())) handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(e().P());
				if (!string.IsNullOrEmpty(e().Y())) handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(e().Y());
			}
			// Without a sink, unchanged keeps whatever value the server passed in.
			if (sink != null)
			{
				System.IO.MemoryStream stream;
				byte[] content;
				object obj;
				// If saving the metadata fails, content becomes empty, the sink still gets the
				// event with empty XML, and unchanged ends up true.
				try
				{
					stream = new System.IO.MemoryStream();
					try
					{
						metadata.SaveToStream(stream);
						content = SBStreams.__Global.StreamReadAll(stream);
					}
					finally
					{
						obj = stream;
						aT.j(ref obj);
					}
				}
				catch (Exception)
				{
					content = SBUtils.__Global.EmptyArray();
				}
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				// The copy of the original bytes lets the code below tell whether the sink edited
				// the XML.
				byte[] original = SBBufferUtils.__Global.CloneArray(content);
				string[] xml = aT.qF(SBStrUtils.__Global.UTF8ToStr(content));
				bool[] apply = aT.qg(true);
				string[] unused = aT.qF("");
				// Metadata goes to the same FireSAMLMessagePrepared event as protocol messages,
				// with the type EntityDescriptor and empty ids.
				sink.FireSAMLMessagePrepared(connectionId, "", "", "", "", "", "", "EntityDescriptor", xml, unused, apply);
				content = SBStrUtils.__Global.StrToUTF8(aT.qR(xml));
				// An empty result or an apply flag cleared by the sink keeps the original
				// metadata.
				if ((content != null ? content.Length : 0) > 0 && aT.qm(apply))
				{
					// Edited XML is loaded back only when its bytes differ from the original;
					// identical text leaves unchanged at its incoming value.
					if (!SBBufferUtils.__Global.CompareContent(content, original))
					{
						stream = new System.IO.MemoryStream();
						try
						{
							try
							{
								SBStreams.__Global.StreamWrite(stream, content);
								SBStreams.__Global.SetStreamPosition(stream, 0);
								// If the edited XML does not load, unchanged is set true so the
								// server keeps its own document.
								metadata.LoadFromStream(stream);
								unchanged = false;
							}
							catch (Exception)
							{
								unchanged = true;
							}
						}
						finally
						{
							obj = stream;
							aT.j(ref obj);
						}
					}
				}
				else unchanged = true;
			}
		}

		/// <summary>
		/// Stage changes reach the sink with the stage converted by JPl.s.
		/// </summary>
		protected void HandleChangeSessionStage(object sender, SBSAMLServiceProvider.TElSAMLSPSession session, SBSAMLServiceProvider.TSBSAMLSPStage stage)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				sink.FireSessionEvent(connectionId, session.Session, JPl.s(stage));
			}
		}

		/// <summary>
		/// Only reports the error as a notification whose text has the form
		/// Status=...;StatusCode=...;RedirectLocation=...; the status code and redirect location
		/// are left unchanged.
		/// </summary>
		protected void HandleResponderError(object sender, SBXMLSAMLProtocol.TElSAMLStatusElement status, ref int statusCode, ref string redirectLocation)
		{
			if (sink != null) sink.FireNotification("SAMLResponderError", "Status=" + status.TextValue + ";StatusCode=" + aT.qC(statusCode) + ";RedirectLocation=" + redirectLocation);
		}

		/// <summary>
		/// Sends a SAMLSessionLogout notification and then a logout-completed event with the NameID
		/// value (empty when there is none), the session indexes text and the relay state.
		/// </summary>
		protected void HandleLogout(object sender, SBXMLSAMLCommon.TElSAMLSession session, SBHTTPSServer.TElHTTPServerResponseParams response, string relayState)
		{
			SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
			if (sink != null)
			{
				sink.FireNotification("SAMLSessionLogout", "Session=" + spSession.Session);
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				string nameId;
				if (spSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement) nameId = (spSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
				else nameId = "";
				sink.FireUserLogoutCompleted(connectionId, spSession.Session, nameId, spSession.SessionIndexes.Text, relayState);
			}
		}

		/// <summary>
		/// This handler and the following ones up to HandleResponseStatusCode are subscribed but do
		/// nothing, so every by-ref value keeps what the server passed in.
		/// </summary>
		protected void HandleRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request)
		{
		}

		protected void HandleRequestReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, ref bool accept)
		{
		}

		protected void HandleResponseReceived(object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response, ref bool accept)
		{
		}

		protected void HandleResponsePrepared(object sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType response)
		{
		}

		protected void HandleBindingXMLPrepared(object sender, bool flag, string text, ref string xml)
		{
		}

		protected void HandleBindingXMLReceived(object sender, bool flag, ref string xml)
		{
		}

		protected void HandleBeforeBindingUse(object sender, SBXMLSAMLBind.TElSAMLBinding binding, SBXMLSAMLCommon.TSBSAMLBindingMode mode)
		{
		}

		protected void HandleResponseStatusCode(object sender, ref int statusCode, ref string statusText, ref bool handled)
		{
		}

		protected void HandleListeningStarted(object sender, string host, int port)
		{
			if (sink != null) sink.FireNotification("ListeningStarted", host + ":" + aT.qC(port));
		}

		protected void HandleListeningStopped(object sender, string host, int port)
		{
			if (sink != null) sink.FireNotification("ListeningStopped", host + ":" + aT.qC(port));
		}

		/// <summary>
		/// Reports an internal server exception to the sink as a non-fatal remote error, then
		/// always calls zq.f with the same error, with or without a sink.
		/// </summary>
		protected void HandleServerException(object sender, Exception error)
		{
			if (sink != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1;
					sessionId = "";
				}
				int errorCode;
				// The code is taken from the TCP server or library exception when it has one; any
				// other exception type gets the fixed code 425721857.
				if (error is SBTCPServer.EElTCPServerError) errorCode = (error as SBTCPServer.EElTCPServerError).ErrorCode;
				else if (error is SBBaseClasses.ESecureBlackboxError) errorCode = (error as SBBaseClasses.ESecureBlackboxError).ErrorCode;
				else errorCode = 425721857;
				sink.FireError(connectionId, sessionId, errorCode, false, true, error.Message);
			}
			zq.f(error, 425721857, "Server listener error");
		}

		/// <summary>
		/// The sink may replace the session info string; the array round trip carries its value
		/// back to the server.
		/// </summary>
		protected void HandleSessionInfoNeeded(object sender, ref string info)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				string[] infoRef = aT.qF(info);
				sink.FireSessionInfoNeeded(connectionId, infoRef);
				info = aT.qR(infoRef);
			}
		}

		/// <summary>
		/// Passes the sink the session's saved state string so that it can persist it under the
		/// session id.
		/// </summary>
		protected void HandleSaveSessionState(object sender, SBXMLSAMLCommon.TElSAMLSession session)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				string state = session.Save();
				sink.FireSessionStateSave(connectionId, session.Session, state);
			}
		}

		/// <summary>
		/// Restores a session from state the sink supplies. Empty state yields a null session;
		/// without a sink the session parameter is left as it came in.
		/// </summary>
		protected void HandleRetrieveSessionState(object sender, string sessionId, ref SBXMLSAMLCommon.TElSAMLSession session)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				string[] stateRef = aT.qF("");
				sink.FireSessionStateRetrieve(connectionId, sessionId, stateRef);
				string state = aT.qR(stateRef);
				// A new SP session is created only for nonempty state and filled by Load.
				if (!string.IsNullOrEmpty(state))
				{
					session = new SBSAMLServiceProvider.TElSAMLSPSession();
					try
					{
						session.Load(state);
					}
					catch (Exception)
					{
						// When Load throws, the half-built session goes through aT.j and the
						// session becomes whatever that returns, instead of the exception reaching
						// the server.
						object obj = session;
						aT.j(ref obj);
						session = (SBXMLSAMLCommon.TElSAMLSession)obj;
					}
				}
				else session = null;
			}
		}

		/// <summary>
		/// Flattens an assertion into strings for the sink: session indexes, authentication
		/// instants, expirations and context class refs as CRLF-separated lists, one entry per
		/// authn statement, and attributes as one name=values line each. It then fires the
		/// assertion event and, unless the sink sets action to 3, a user-auth-completed event.
		/// </summary>
		protected void HandleAssertionReceived(object sender, bool isValid, bool isSigned, SBXMLSAMLCore.TElSAMLAssertionElement assertion, string relayState, ref int action)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				// The session id comes from the provider's current session and stays empty when
				// there is none.
				string sessionId = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
				}
				string sessionIndexes = "";
				string authnInstants = "";
				string sessionExpirations = "";
				string authnContexts = "";
				string issuer = "";
				string attributes = "";
				// An issuer that is null is reported as an empty string.
				if (assertion.Issuer != null) issuer = assertion.Issuer.Value;
				int statementCount = assertion.StatementCount;
				// Statements that are neither authn nor attribute statements are skipped.
				for (int i = 0; i < statementCount; i++)
				{
					if (assertion[i] is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
					{
						SBXMLSAMLCore.TElSAMLAuthnStatementElement statement = assertion[i] as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
						// A CRLF goes in only once the list already holds text, so two authn
						// statements give i1, a CRLF and i2.
						if (!string.IsNullOrEmpty(sessionIndexes)) sessionIndexes += "\r\n";
						sessionIndexes += statement.SessionIndex;
						if (!string.IsNullOrEmpty(authnInstants)) authnInstants += "\r\n";
						authnInstants += aT.U(statement.AuthnInstant);
						if (!string.IsNullOrEmpty(sessionExpirations)) sessionExpirations += "\r\n";
						sessionExpirations += aT.U(statement.SessionNotOnOrAfter);
						if (!string.IsNullOrEmpty(authnContexts)) authnContexts += "\r\n";
						// A missing context is written as a single space. Without it an empty
						// first entry would leave the list empty, and the next statement would
						// skip its CRLF, so its entry would take the first one's place.
						if (statement.AuthnContext != null) authnContexts += statement.AuthnContext.AuthnContextClassRef;
						else authnContexts += " ";
					}
					else if (assertion[i] is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
					{
						SBXMLSAMLCore.TElSAMLAttributeStatementElement statement = assertion[i] as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
						int attributeCount = statement.AttributeCount;
						// Values of one attribute are joined with semicolons, so an attribute mail
						// with values a and b gives the line mail=a;b followed by CRLF.
						for (int j = 0; j < attributeCount; j++)
						{
							if (statement[j] is SBXMLSAMLCore.TElSAMLAttributeElement)
							{
								SBXMLSAMLCore.TElSAMLAttributeElement attribute = statement[j] as SBXMLSAMLCore.TElSAMLAttributeElement;
								string values = "";
								int valueCount = attribute.ValueCount;
								for (int k = 0; k < valueCount; k++)
								{
									values += attribute[k].Value;
									if (k < attribute.ValueCount - 1) values += ";";
								}
								attributes += attribute.Name + "=" + values + "\r\n";
							}
						}
					}
				}
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				string assertionXml;
				try
				{
					// A copy of the assertion is serialized, so the full XML reaches the sink as
					// UTF-8 text.
					assertion.SaveCopyToStream(stream);
					stream.Position = 0;
					assertionXml = SBXMLSAMLCore.__Global.StreamToStrUTF8(stream);
				}
				finally
				{
					object obj = stream;
					aT.j(ref obj);
				}
				// The subject may carry a NameID element. Without one, its value and format are
				// passed as empty.
				SBXMLSAMLCore.TElSAMLNameIDElement nameId = assertion.Subject != null ? assertion.Subject.ID as SBXMLSAMLCore.TElSAMLNameIDElement : null;
				string nameIdValue = nameId != null ? nameId.Value : "";
				string nameIdFormat = nameId != null ? nameId.Format : "";
				// Action travels through an int array; the value read back decides whether the
				// completion event fires below.
				int[] actionRef = aT.z(action);
				sink.FireAssertionReceived(connectionId, sessionId, assertion.ID, issuer, assertionXml, isValid, isSigned, authnContexts, nameIdValue, nameIdFormat, sessionIndexes, attributes, authnInstants, sessionExpirations, relayState, actionRef);
				action = aT.qa(actionRef);
				// Any action other than 3 also fires the user-auth-completed event with the same
				// data, minus the issuer and attributes.
				if (action != 3) sink.FireUserAuthCompleted(connectionId, sessionId, assertionXml, authnContexts, nameIdValue, nameIdFormat, sessionIndexes, authnInstants, sessionExpirations, relayState);
			}
		}

		/// <summary>
		/// Before an AuthnRequest goes out, the sink gets two events and may change the relay
		/// state.
		/// </summary>
		protected void HandleAuthnRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request, SBXMLSAMLMetadata.TElSAMLEndpoint endpoint, ref string relayState)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				string sessionId = "";
				string nameIdFormat = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null) sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
				if (request.NameIDPolicy != null) nameIdFormat = request.NameIDPolicy.Format;
				// Type 5 is the type ApplyEndpoints registers as an IdP single sign-on service;
				// the result is -1 when no configured entry matches the endpoint's location and
				// binding.
				int endpointIndex = FindIdpEndpointIndex(5, endpoint);
				// One array serves both sink calls, so a relay state changed in the
				// user-auth-start event is what the request-prepared event sees, and the final
				// value is written back.
				string[] relayStateRef = aT.qF(relayState);
				sink.FireUserAuthStart(connectionId, sessionId, endpointIndex, relayStateRef);
				sink.FireAuthnRequestPrepared(connectionId, sessionId, request.ID, request.Destination, nameIdFormat, request.ForceAuthn, request.IsPassive, relayStateRef);
				relayState = aT.qR(relayStateRef);
			}
		}

		/// <summary>
		/// Same pattern for an outgoing LogoutRequest, with the IdP logout endpoint type 2 and the
		/// NameID taken from the request.
		/// </summary>
		protected void HandleLogoutRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement request, SBXMLSAMLMetadata.TElSAMLEndpoint endpoint, ref string relayState)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				string sessionId = "";
				string sessionIndexes = "";
				string nameId = "";
				string nameIdFormat = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null &&
				(sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
					sessionIndexes = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.SessionIndexes.Text;
				}
				if (request.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
				{
					nameId = (request.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
					nameIdFormat = (request.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
				}
				// -1 is passed on when the endpoint matches no configured IdP logout service.
				int endpointIndex = FindIdpEndpointIndex(2, endpoint);
				string[] relayStateRef = aT.qF(relayState);
				sink.FireUserLogoutStart(connectionId, sessionId, endpointIndex, nameId, sessionIndexes, false, relayStateRef);
				sink.FireLogoutRequestPrepared(connectionId, sessionId, request.ID, request.Destination, nameId, nameIdFormat, sessionIndexes, relayStateRef);
				relayState = aT.qR(relayStateRef);
			}
		}

		/// <summary>
		/// Reports a logout response; the NameID comes from the current session, not from the
		/// response.
		/// </summary>
		protected void HandleLogoutResponseReceived(object sender, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement response, string relayState, ref int action)
		{
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				string sessionId = "";
				string nameId = "";
				string nameIdFormat = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					SBSAMLServiceProvider.TElSAMLSPSession current = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession;
					sessionId = current.Session;
					if (current.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
					{
						nameId = (current.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
						nameIdFormat = (current.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
					}
				}
				string issuer = "";
				if (response.Issuer != null) issuer = response.Issuer.Value;
				int[] actionRef = aT.z(action);
				// The two flags are passed as false and the session indexes as null; only the
				// action the sink sets is carried back.
				sink.FireLogoutResponseReceived(connectionId, sessionId, response.ID, issuer, false, false, nameId, nameIdFormat, null, relayState, actionRef);
				action = aT.qa(actionRef);
			}
		}

		/// <summary>
		/// Reports the end of a logout with the current session's id and indexes.
		/// </summary>
		protected void HandleLogoutCompleted(object sender, string nameId, string relayState)
		{
			// Stays null when there is no current session, so the sink then receives null instead
			// of an empty string.
			string sessionIndexes = null;
			if (sink != null)
			{
				long connectionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				else connectionId = -1;
				string sessionId = "";
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (sender as
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null)
				{
					sessionId = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
					sessionIndexes = (sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.SessionIndexes.Text;
				}
				sink.FireUserLogoutCompleted(connectionId, sessionId, nameId, sessionIndexes, relayState);
			}
		}

		/// <summary>
		/// Reports an incoming SAML message with its type, id, issuer and issue instant.
		/// </summary>
		protected void HandleSAMLMessageReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, SBXMLSAMLProtocol.TElSAMLStatusResponseType response, string xml, ref int action)
		{
			if (sink != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1;
					sessionId = "";
				}
				string messageType = "";
				string messageId = "";
				string issuer = "";
				string issueInstant = "";
				// Fields come from the request when there is one, otherwise from the response;
				// with neither, all four stay empty.
				if (request != null)
				{
					messageType = request.ElementName;
					messageId = request.ID;
					if (request.Issuer != null) issuer = request.Issuer.Value;
					issueInstant = aT.U(request.IssueInstant);
				}
				else if (response != null)
				{
					messageType = response.ElementName;
					messageId = response.ID;
					if (response.Issuer != null) issuer = response.Issuer.Value;
					issueInstant = aT.U(response.IssueInstant);
				}
				int[] actionRef = aT.z(action);
				sink.FireSAMLMessageReceived(connectionId, sessionId, messageId, issuer, issueInstant, "", "", messageType, xml, false, "", actionRef);
				action = aT.qa(actionRef);
			}
		}

		/// <summary>
		/// Lets the sink inspect or replace the XML of an outgoing message and decide through apply
		/// whether to use the change.
		/// </summary>
		protected void HandleSAMLMessagePrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, SBXMLSAMLCore.TElSAMLElement message, ref string xml, ref bool apply)
		{
			if (sink != null)
			{
				long connectionId;
				string sessionId;
				if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				{
					connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
					sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				}
				else
				{
					connectionId = -1;
					sessionId = "";
				}
				// When the message answers a request, that request is serialized in canonical form
				// for the sink; otherwise an empty string is sent.
				string requestXml;
				if (request != null)
				{
					// A temporary DOM document holds the serialized request and goes through aT.j
					// in finally.
					SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
					try
					{
						SBXMLCore.TElXMLDOMElement element = request.SaveToXML(document);
						document.AppendChild(element);
						requestXml = document.DocumentElement.GetOuterXMLCanonical(1);
					}
					finally
					{
						object obj = document;
						aT.j(ref obj);
					}
				}
				else
				{
					requestXml = "";
				}
				string inResponseTo, messageType, destination, messageId, issueInstant;
				// Status responses supply InResponseTo; requests get an empty one; any other
				// element type leaves all five fields empty.
				if (message is SBXMLSAMLProtocol.TElSAMLStatusResponseType)
				{
					SBXMLSAMLProtocol.TElSAMLStatusResponseType response = message as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
					inResponseTo = response.InResponseTo;
					messageType = response.ElementName;
					destination = response.Destination;
					messageId = response.ID;
					issueInstant = aT.U(response.IssueInstant);
				}
				else if (message is SBXMLSAMLProtocol.TElSAMLRequestAbstractType)
				{
					SBXMLSAMLProtocol.TElSAMLRequestAbstractType outgoing = message as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
					inResponseTo = "";
					messageType = outgoing.ElementName;
					destination = outgoing.Destination;
					messageId = outgoing.ID;
					issueInstant = aT.U(outgoing.IssueInstant);
				}
				else
				{
					inResponseTo = "";
					messageType = "";
					destination = "";
					messageId = "";
					issueInstant = "";
				}
				// The XML and the apply flag both travel in arrays and are written back, so the
				// sink's edits reach the server.
				string[] xmlRef = aT.qF(xml);
				bool[] applyRef = aT.qg(apply);
				string[] unused = aT.qF("");
				sink.FireSAMLMessagePrepared(connectionId, sessionId, messageId, destination, issueInstant, inResponseTo, requestXml, messageType, xmlRef, unused, applyRef);
				apply = aT.qm(applyRef);
				xml = aT.qR(xmlRef);
			}
		}

		/// <summary>
		/// Prepares a signature handler for one message. A JNe context carrying the connection and
		/// session ids is attached to handler.Tag so the later signature events can report them,
		/// and HandleSecurityWorkCompleted detaches it again.
		/// </summary>
		protected void HandleSignatureHandlerPrepared(object sender, SBXMLSAMLCore.TElSAMLSignatureHandler handler, bool verifying)
		{
			long connectionId;
			string sessionId;
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
			{
				connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
			}
			else
			{
				connectionId = -1;
				sessionId = "";
			}
			// The context is created whether or not a sink is set.
			JNe context = new JNe();
			context.R(connectionId, sessionId, ggs);
			handler.Tag = context;
			// When verifying, the handler checks references but not the certificate, does not
			// throw on failure, works offline and looks up certificates in the context's storage
			// A.
			if (verifying)
			{
				// ThrowExceptionOnFailure false means a failed check is not raised by the handler
				// itself; the outcome travels through the validity events instead.
				handler.ValidateReferences = true;
				handler.ValidateCertificate = false;
				handler.ThrowExceptionOnFailure = false;
				handler.OfflineMode = true;
				handler.KnownCertStorage = context.A;
				handler.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(HandleSignatureFound);
				handler.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(HandleSignatureValidated);
				handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(HandleSecurityWorkCompleted);
			}
			else
			{
				// When signing, the certificate, chain, algorithms and placement flags are all
				// taken from the configured fields and ggm.
				handler.OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent(HandleSignerPrepared);
				handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(HandleSecurityWorkCompleted);
				// A null signingCertStore leaves the handler without a certificate.
				if (signingCertStore != null) handler.Certificate = signingCertStore.sT();
				else handler.Certificate = null;
				// The signing certificate chain is attached only when certificates are configured
				// through Jc.
				if (Jc() != null && Jc().get_Count() > 0) handler.CertStorage = signingCertStorage;
				else handler.CertStorage = null;
				// Empty URIs in ggm keep the handler's defaults.
				if (!string.IsNullOrEmpty(ggm.M())) handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(ggm.M());
				if (!string.IsNullOrEmpty(ggm.VS())) handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(ggm.VS());
				if (!string.IsNullOrEmpty(ggm.w()))
				{
					// A digest value that does not start with http is converted by JPl.R and
					// stored back into ggm before use, so later calls see the converted form.
					if (!SBStrUtils.__Global.StringStartsWith(ggm.w(), "http", true)) ggm.j(JPl.R(ggm.w(), true));
					handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(ggm.w());
				}
				// Bit 1 of ggm.VV() places the signature after the issuer, and bit 2 before the
				// descriptor.
				handler.SignatureAfterIssuer = (ggm.VV() & 1) == 1;
				handler.SignatureBeforeDescriptor = (ggm.VV() & 2) == 2;
			}
		}

		/// <summary>
		/// Chooses which X.509 data the signer includes, from bits of e().VV().
		/// </summary>
		protected void HandleSignerPrepared(object sender, ref SBXMLSig.TElXMLSigner signer)
		{
			if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
			{
				SBXMLSec.TElXMLKeyInfoX509Data keyData = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
				// Starts from 0 so that only bits set in the configuration are included.
				keyData.IncludeDataParams = 0;
				// Bits 4, 8, 16, 32 and 64 map to 1, 2, 4, 8 and 16, each one shifted right by
				// two: a value of 20 (4 plus 16) gives IncludeDataParams 5 (1 plus 4).
				if ((e().VV() & 4) == 4) keyData.IncludeDataParams |= 1;
				if ((e().VV() & 8) == 8) keyData.IncludeDataParams |= 2;
				if ((e().VV() & 16) == 16) keyData.IncludeDataParams |= 4;
				if ((e().VV() & 32) == 32) keyData.IncludeDataParams |= 8;
				if ((e().VV() & 64) == 64) keyData.IncludeDataParams |= 16;
			}
		}

		/// <summary>
		/// Tells the sink about a signature found in XML and lets it decide whether to validate it;
		/// chain validation is always turned off.
		/// </summary>
		protected void HandleSignatureFound(object sender, string signatureId, byte[] issuerRdn, byte[] serialNumber, bool certificateFound, ref bool validate, ref bool validateChain)
		{
			if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler)) return;
			SBXMLSAMLCore.TElSAMLSignatureHandler handler = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
			string signatureUri = SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod);
			string digestUri = SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod);
			long connectionId;
			string sessionId;
			// The ids come from the context set in HandleSignatureHandlerPrepared; without one
			// they are -1 and empty.
			if (handler.Tag is JNe)
			{
				connectionId = (handler.Tag as JNe).y;
				sessionId = (handler.Tag as JNe).C;
			}
			else
			{
				connectionId = -1;
				sessionId = "";
			}
			if (sink != null)
			{
				// The sink call and the work on ggw run between ggx.WaitToWrite and ggx.Done, with
				// Done in finally so the pair always matches even if the sink throws.
				ggx.WaitToWrite();
				try
				{
					// ggw is cleared and, when the handler has a certificate, refilled from it
					// before the sink is called.
					ggw.Clear();
					if (handler.Certificate != null) JfM.U(handler.Certificate, ggw, false, false, true);
					bool[] validateRef = aT.qg(validate);
					// The signature is reported with source type -1 and three empty strings; only
					// the validate flag comes back.
					sink.FireSignatureFound(connectionId, sessionId, -1, "", "", "", signatureId, issuerRdn, serialNumber, signatureUri, digestUri, certificateFound, validateRef);
					validate = aT.qm(validateRef);
					// When the library did not find the certificate, every certificate in ggr is
					// added to the context's storage A unless already present; A is the handler's
					// KnownCertStorage, so verification can look there.
					if (!certificateFound && handler.Tag is JNe)
					{
						JNe context = handler.Tag as JNe;
						int knownCount = ggr.get_Count();
						for (int i = 0; i < knownCount; i++)
						{
							if (context.A.IndexOf(ggr.Y(i).sT()) < 0) context.A.Add(ggr.Y(i).sT(), false);
						}
					}
				}
				finally
				{
					ggx.Done();
				}
			}
			// Set even without a sink, so certificate chains are never validated here.
			validateChain = false;
		}

		/// <summary>
		/// Reports a signature's validity to the sink, which may change it; the value converts to
		/// an int through JPl.v and back through JPl.OL.
		/// </summary>
		protected void HandleSignatureValidated(object sender, string signatureId, byte[] issuerRdn, byte[] serialNumber, ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity)
		{
			if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler)) return;
			SBXMLSAMLCore.TElSAMLSignatureHandler handler = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
			string signatureUri = SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod);
			string digestUri = SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod);
			long connectionId;
			string sessionId;
			if (handler.Tag is JNe)
			{
				connectionId = (handler.Tag as JNe).y;
				sessionId = (handler.Tag as JNe).C;
			}
			else
			{
				connectionId = -1;
				sessionId = "";
			}
			if (sink != null)
			{
				ggx.WaitToWrite();
				try
				{
					ggw.Clear();
					if (handler.Certificate != null) JfM.U(handler.Certificate, ggw, false, false, true);
					// The same exclusive section as in HandleSignatureFound guards ggw and the
					// sink call.
					int[] validityRef = aT.z(JPl.v(validity));
					sink.FireSignatureValidated(connectionId, sessionId, -1, "", "", "", signatureId, issuerRdn, serialNumber, signatureUri, digestUri, validityRef);
					validity = JPl.OL(aT.qa(validityRef));
				}
				finally
				{
					ggx.Done();
				}
			}
		}

		/// <summary>
		/// Detaches and releases the JNe context once the handler has finished.
		/// </summary>
		protected void HandleSecurityWorkCompleted(object sender, bool success)
		{
			// Tag is cleared before the context is released, so no later event can reach a
			// released context through the handler.
			if (sender is SBXMLSAMLCore.TElSAMLSecurityHandler && (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag is JNe)
			{
				JNe context = (sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag as JNe;
				(sender as SBXMLSAMLCore.TElSAMLSecurityHandler).Tag = null;
				context.L();
				object obj = context;
				aT.j(ref obj);
			}
		}

		/// <summary>
		/// Marks a change by setting ggp; S sets the same flag when an endpoint is added.
		/// </summary>
		protected void HandleSettingsChanged(object sender)
		{
			ggp = true;
		}

		/// <summary>
		/// Handles a signature carried in redirect-binding parameters and may supply key material
		/// for it.
		/// </summary>
		protected void HandleRedirectSignatureFound(object sender, string signatureId, SBXMLSAMLBind.TElSAMLRedirectBinding binding, ref bool validate)
		{
			string signatureAlgorithm = binding.SignatureAlg;
			string digestUri;
			// The digest method is derived from the signature algorithm; an unknown algorithm
			// gives an empty digest URI instead of an exception.
			try
			{
				short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
				digestUri = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
			}
			catch (Exception)
			{
				digestUri = "";
			}
			long connectionId;
			string sessionId;
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
			{
				connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
			}
			else
			{
				connectionId = -1;
				sessionId = "";
			}
			// The default decision comes from ggm: validation happens unless ggm.Vx() is 3.
			// Without a sink this default stands.
			validate = ggm.Vx() != 3;
			if (sink != null)
			{
				bool[] validateRef = aT.qg(validate);
				// Reported with source 3, empty issuer and serial arrays, and whether the binding
				// already has key material.
				sink.FireSignatureFound(connectionId, sessionId, 3, "", "", "", signatureId, aT.P(), aT.P(), signatureAlgorithm, digestUri, binding.KeyMaterial != null, validateRef);
				validate = aT.qm(validateRef);
				// Key material is loaded through L only when validation is wanted, the binding has
				// none, and ggl.ru() names something; a null result leaves the binding unchanged.
				if (validate && binding.KeyMaterial == null)
				{
					if (!string.IsNullOrEmpty(ggl.ru()))
					{
						SBPublicKeyCrypto.TElPublicKeyMaterial key = L(ggl.ru());
						if (key != null) binding.KeyMaterial = key;
					}
				}
			}
		}

		/// <summary>
		/// Reports the result of a redirect signature check and lets the sink change it.
		/// </summary>
		protected void HandleRedirectSignatureValidated(object sender, string signatureId, SBXMLSAMLBind.TElSAMLRedirectBinding binding, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult result)
		{
			string signatureAlgorithm = binding.SignatureAlg;
			string digestUri;
			try
			{
				short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
				digestUri = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
			}
			catch (Exception)
			{
				digestUri = "";
			}
			long connectionId;
			string sessionId;
			// When the sender is a session thread its BindingKey is cleared after the ids are
			// read.
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
			{
				connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
				(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).BindingKey = null;
			}
			else
			{
				connectionId = -1;
				sessionId = "";
			}
			if (sink != null)
			{
				// The result converts through JfV.kM to an int and back through JfV.kE.
				int[] resultRef = aT.z(JfV.kM(result));
				sink.FireSignatureValidated(connectionId, sessionId, 3, "", "", "", signatureId, aT.P(), aT.P(), signatureAlgorithm, digestUri, resultRef);
				result = JfV.kE(aT.qa(resultRef));
			}
		}

		/// <summary>
		/// Forwards library errors with their description; unlike HandleServerException it calls
		/// nothing else.
		/// </summary>
		protected void HandleError(object sender, int errorCode, string description, bool fatal, bool remote)
		{
			long connectionId;
			string sessionId;
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
			{
				connectionId = (sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread).ConnectionId;
				sessionId = GetSessionId(sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread);
			}
			else
			{
				connectionId = -1;
				sessionId = "";
			}
			if (sink != null) sink.FireError(connectionId, sessionId, errorCode, fatal, remote, description);
		}

		/// <summary>
		/// Copies the configured certificates and key into the server.
		/// </summary>
		protected void ApplyCertificates()
		{
			// Only set values are pushed; a null field does not clear what the server already
			// holds.
			if (signingCert != null) server.SigningCertificate = signingCert.sT();
			if (encryptionCert != null) server.EncryptionCertificate = encryptionCert.sT();
			if (metaSigningCert != null) server.MetaSigningCertificate = metaSigningCert.sT();
			// The key is used only when its L member is public key material.
			if (signingKey != null && signingKey.L is SBPublicKeyCrypto.TElPublicKeyMaterial) server.SigningKey = signingKey.L as SBPublicKeyCrypto.TElPublicKeyMaterial;
		}

		/// <summary>
		/// Rebuilds the server's IdP and SP endpoint settings from the inherited lists ggj (IdP
		/// entries) and ggk (SP entries), then applies the signing flags, the metadata URL and the
		/// organization overrides.
		/// </summary>
		protected void ApplyEndpoints()
		{
			// All four IdP service lists are emptied first, so repeated calls do not pile up
			// duplicates.
			SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
			while (server.IDPSingleSignOnServiceCount > 0) server.RemoveIDPSingleSignOnService(0);
			while (server.IDPSingleLogoutServiceCount > 0) server.RemoveIDPSingleLogoutService(0);
			while (server.IDPArtifactResolutionServiceCount > 0) server.RemoveIDPArtifactResolutionService(0);
			while (server.IDPAttributeQueryServiceCount > 0) server.RemoveIDPAttributeQueryService(0);
			// Entry types here: 2 single logout, 3 artifact resolution, 4 attribute query, 5
			// single sign-on.
			int count = ggj.get_Count();
			JNJ info;
			int index, serviceCount;
			object obj;
			for (int i = 0; i < count; i++)
			{
				info = ggj.kg(i);
				// Each entry becomes a new endpoint; a priority of 0 or more makes it a candidate
				// default.
				endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
				endpoint.Location = info.uy();
				endpoint.Binding = JPl.P(info.uN());
				endpoint._Index = info.uT();
				endpoint.Priority = info.uH();
				endpoint.IsDefault = endpoint.Priority >= 0;
				try
				{
					// Among defaults at the same location the higher priority wins: adding
					// priority 10 after an existing default with priority 5 clears the old one's
					// flag, while adding 3 clears the new one's. With equal priorities the new
					// endpoint loses.
					switch (info.uS())
					{
						case 2:
							serviceCount = server.IDPSingleLogoutServiceCount;
							for (index = 0; index < serviceCount; index++)
							{
								if (SBStrUtils.__Global.StringEquals(server.get_IDPSingleLogoutServices(index).Location, endpoint.Location) && server.get_IDPSingleLogoutServices(index).IsDefault)
								{
									if (server.get_IDPSingleLogoutServices(index).Priority < endpoint.Priority) server.get_IDPSingleLogoutServices(index).IsDefault = false;
									else endpoint.IsDefault = false;
								}
							}
							server.AddIDPSingleLogoutService(endpoint);
							break;
						case 3:
							serviceCount = server.IDPArtifactResolutionServiceCount;
							for (index = 0; index < serviceCount; index++)
							{
								if (SBStrUtils.__Global.StringEquals(server.get_IDPArtifactResolutionServices(index).Location, endpoint.Location) && server.get_IDPArtifactResolutionServices(index).IsDefault)
								{
									if (server.get_IDPArtifactResolutionServices(index).Priority < endpoint.Priority) server.get_IDPArtifactResolutionServices(index).IsDefault = false;
									else endpoint.IsDefault = false;
								}
							}
							server.AddIDPArtifactResolutionService(endpoint);
							break;
						case 4:
							serviceCount = server.IDPAttributeQueryServiceCount;
							for (index = 0; index < serviceCount; index++)
							{
								if (SBStrUtils.__Global.StringEquals(server.get_IDPAttributeQueryServices(index).Location, endpoint.Location) && server.get_IDPAttributeQueryServices(index).IsDefault)
								{
									if (server.get_IDPAttributeQueryServices(index).Priority < endpoint.Priority) server.get_IDPAttributeQueryServices(index).IsDefault = false;
									else endpoint.IsDefault = false;
								}
							}
							server.AddIDPAttributeQueryService(endpoint);
							break;
						case 5:
							serviceCount = server.IDPSingleSignOnServiceCount;
							for (index = 0; index < serviceCount; index++)
							{
								if (SBStrUtils.__Global.StringEquals(server[index].Location, endpoint.Location) && server[index].IsDefault)
								{
									if (server[index].Priority < endpoint.Priority) server[index].IsDefault = false;
									else endpoint.IsDefault = false;
								}
							}
							server.AddIDPSingleSignOnService(endpoint);
							break;
						default:
							// An unsupported type is reported through aT.Ed with 30408716 and the
							// type number in the text.
							aT.Ed(30408716, "IdP endpoint of unsupported type encountered (" + aT.qC(info.uS()) + ")");
							break;
					}
				}
				catch (Exception)
				{
					// When anything in the switch throws, the endpoint being built goes through
					// aT.j and the exception is rethrown.
					obj = endpoint;
					aT.j(ref obj);
					endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint)obj;
					throw;
				}
			}
			// endpoint is reset so that the SP loop's error path works on null instead of the last
			// IdP endpoint.
			endpoint = null;
			// 16 is the preferred binding unless an assertion consumer entry with a priority other
			// than -1 replaces it below.
			server.PreferredIDPToSPBinding = 16;
			// Only entries with a priority other than -1 take part: priorities 0 and 5 leave the
			// binding of the priority-5 entry.
			int bestPriority = -1;
			server.AssertionConsumerService = "";
			server.SingleLogoutService = "";
			server.ArtifactResolutionService = "";
			server.AssertionConsumerServiceBindings = 0;
			server.SingleLogoutServiceBindings = 0;
			// Each SP endpoint kind is a single location on the server, so the loop only fills or
			// confirms it and adds bindings.
			count = ggk.get_Count();
			for (int i = 0; i < count; i++)
			{
				info = ggk.kg(i);
				string location;
				if (!SBStrUtils.__Global.StringStartsWith(info.ud(), "http://") && !SBStrUtils.__Global.StringStartsWith(info.ud(), "https://"))
				{
					location = c();
					if (SBStrUtils.__Global.StringEndsWith(location, "/"))
					{
						location = aT.p(location, aT.f(), (location != null ? location.Length : 0) - 1);
					}
					if (!SBStrUtils.__Global.StringStartsWith(info.ud(), "/")) location += "/";
					location += info.ud();
				}
				else location = info.ud();
				try
				{
					switch (info.uS())
					{
						case 2:
							// A second entry of the same kind must name the same location;
							// otherwise aT.Ed is called with 30408717.
							if (!string.IsNullOrEmpty(server.SingleLogoutService) && !aT.EW(server.SingleLogoutService, location)) aT.Ed(30408717,
							"Multiple endpoints of the same kind are not supported");
							server.SingleLogoutService = location;
							// The binding value from JPl.P is added to the running total, so two
							// logout entries with different bindings both appear in
							// SingleLogoutServiceBindings.
							server.SingleLogoutServiceBindings = (short)(server.SingleLogoutServiceBindings + JPl.P(info.uN()));
							break;
						case 3:
							if (!string.IsNullOrEmpty(server.ArtifactResolutionService) && !aT.EW(server.ArtifactResolutionService, location)) aT.Ed(30408717,
							"Multiple endpoints of the same kind are not supported");
							// Artifact resolution entries accept binding 1 only; any other value
							// goes to aT.Ed with 30408706.
							if (info.uN() != 1) aT.Ed(30408706, "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
							server.ArtifactResolutionService = location;
							break;
						case 1:
							if (!string.IsNullOrEmpty(server.AssertionConsumerService) && !aT.EW(server.AssertionConsumerService, location)) aT.Ed(30408717,
							"Multiple endpoints of the same kind are not supported");
							server.AssertionConsumerService = location;
							server.AssertionConsumerServiceBindings = (short)(server.AssertionConsumerServiceBindings + JPl.P(info.uN()));
							// This is where the priority rule for the preferred binding is
							// applied.
							if (info.uH() != -1 && info.uH() > bestPriority)
							{
								bestPriority = info.uH();
								server.PreferredIDPToSPBinding = JPl.P(info.uN());
							}
							break;
						default:
							aT.Ed(30408716, "SP endpoint of unsupported type encountered (" + aT.qC(info.uS()) + ")");
							break;
					}
				}
				catch (Exception)
				{
					obj = endpoint;
					aT.j(ref obj);
					endpoint = (SBXMLSAMLMetadata.TElSAMLEndpoint)obj;
					throw;
				}
			}
			// Bits 65536, 262144 and 131072 of e().VV() switch request signing on for
			// AuthnRequest, LogoutRequest and ArtifactResolve messages.
			server.SignAuthnRequests = (e().VV() & 65536) == 65536;
			server.SignLogoutRequests = (e().VV() & 262144) == 262144;
			server.SignArtifactResolveRequests = (e().VV() & 131072) == 131072;
			// An empty metadata URL in spSettings keeps the server's current one, written back
			// through JJ.
			if (!string.IsNullOrEmpty(spSettings.uZ())) server.MetadataURL = spSettings.uZ();
			else server.MetadataURL = JJ();
			// Organization and contact fields are replaced only by nonempty spSettings values, so
			// values set through EQ, S or xA survive otherwise.
			if (!string.IsNullOrEmpty(spSettings.rE())) organizationName = spSettings.rE();
			if (!string.IsNullOrEmpty(spSettings.rJ())) organizationDisplayName = spSettings.rJ();
			if (!string.IsNullOrEmpty(spSettings.rx())) organizationUrl = spSettings.rx();
			if (!string.IsNullOrEmpty(spSettings.rk())) organizationLang = spSettings.rk();
			if (!string.IsNullOrEmpty(spSettings.ui())) contactPerson = spSettings.ui();
		}

		/// <summary>
		/// Reads endpoints, certificates and flags back from the server after it has loaded
		/// metadata, into the same lists and fields that ApplyEndpoints reads, clearing only the
		/// side being imported.
		/// </summary>
		protected void ImportEndpointsFromServer(bool spMetadata, bool idpMetadata)
		{
			// For IdP metadata the IdP entry list and ggl are reset first.
			if (idpMetadata)
			{
				ggj.Clear();
				ggl.uO();
			}
			// For SP metadata the SP list, spSettings and the three certificates are cleared
			// first, so those missing from the metadata stay unset.
			if (spMetadata)
			{
				ggk.Clear();
				spSettings.uO();
				j((JJP)null);
				D(null);
				U((JJP)null);
			}
			// Each relative location is made absolute against the server URL by
			// ComposeEndpointURL.
			string baseUrl = server.URL;
			int priority;
			if (idpMetadata)
			{
				int serviceCount = server.IDPSingleSignOnServiceCount;
				for (int i = 0; i < serviceCount; i++)
				{
					// A default service is recorded with priority 10 and any other with -1, and
					// each goes to f with its type, binding, full URL, priority and index.
					if (server[i].IsDefault) priority = 10; else priority = -1;
					f(5, JPl.f(server[i].Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server[i].Location), priority, server[i]._Index);
				}
				serviceCount = server.IDPSingleLogoutServiceCount;
				for (int i = 0; i < serviceCount; i++)
				{
					if (server.get_IDPSingleLogoutServices(i).IsDefault) priority = 10; else priority = -1;
					f(2, JPl.f(server.get_IDPSingleLogoutServices(i).Binding),
					SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.get_IDPSingleLogoutServices(i).Location), priority, server.get_IDPSingleLogoutServices(i)._Index);
				}
				serviceCount = server.IDPArtifactResolutionServiceCount;
				for (int i = 0; i < serviceCount; i++)
				{
					if (server.get_IDPArtifactResolutionServices(i).IsDefault) priority = 10; else priority = -1;
					f(3, JPl.f(server.get_IDPArtifactResolutionServices(i).Binding),
					SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.get_IDPArtifactResolutionServices(i).Location), priority, server.get_IDPArtifactResolutionServices(i)._Index);
				}
				serviceCount = server.IDPAttributeQueryServiceCount;
				for (int i = 0; i < serviceCount; i++)
				{
					if (server.get_IDPAttributeQueryServices(i).IsDefault) priority = 10; else priority = -1;
					f(4, JPl.f(server.get_IDPAttributeQueryServices(i).Binding),
					SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.get_IDPAttributeQueryServices(i).Location), priority, server.get_IDPAttributeQueryServices(i)._Index);
				}
			}
			if (spMetadata)
			{
				string url;
				if (!string.IsNullOrEmpty(server.AssertionConsumerService))
				{
					url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.AssertionConsumerService);
					// Binding bits 8, 16 and 32 of the assertion consumer service produce entries
					// with bindings 3, 4 and 5, all at the same URL with priority and index -1.
					if ((8 & server.AssertionConsumerServiceBindings) == 8) S(1, 3, url, -1, -1);
					if ((16 & server.AssertionConsumerServiceBindings) == 16) S(1, 4, url, -1, -1);
					if ((32 & server.AssertionConsumerServiceBindings) == 32) S(1, 5, url, -1, -1);
				}
				if (!string.IsNullOrEmpty(server.SingleLogoutService))
				{
					url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.SingleLogoutService);
					if ((8 & server.SingleLogoutServiceBindings) == 8) S(2, 3, url, -1, -1);
					if ((16 & server.SingleLogoutServiceBindings) == 16) S(2, 4, url, -1, -1);
					if ((32 & server.SingleLogoutServiceBindings) == 32) S(2, 5, url, -1, -1);
				}
				if (!string.IsNullOrEmpty(server.ArtifactResolutionService))
				{
					url = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.ArtifactResolutionService);
					// Artifact resolution is imported only when bit 2 is set, as binding 1.
					if ((2 & server.ArtifactResolutionServiceBindings) == 2) S(3, 1, url, -1, -1);
				}
				byte[] certData;
				JJP certificate;
				object obj;
				// Each certificate is copied from its binary into a new JJP, passed to the
				// matching setter, and the temporary then goes through aT.j.
				if (server.EncryptionCertificate != null)
				{
					certData = SBBufferUtils.__Global.CloneArrayPtr(server.EncryptionCertificate.CertificateBinary, 0, server.EncryptionCertificate.CertificateSize);
					certificate = new JJP(certData, 0, certData != null ? certData.Length : 0);
					try
					{
						D(certificate);
					}
					finally
					{
						obj = certificate;
						aT.j(ref obj);
					}
				}
				if (server.SigningCertificate != null)
				{
					certData = SBBufferUtils.__Global.CloneArrayPtr(server.SigningCertificate.CertificateBinary, 0, server.SigningCertificate.CertificateSize);
					certificate = new JJP(certData, 0, certData != null ? certData.Length : 0);
					try
					{
						j(certificate);
					}
					finally
					{
						obj = certificate;
						aT.j(ref obj);
					}
				}
				if (server.MetaSigningCertificate != null)
				{
					certData = SBBufferUtils.__Global.CloneArrayPtr(server.MetaSigningCertificate.CertificateBinary, 0, server.MetaSigningCertificate.CertificateSize);
					certificate = new JJP(certData, 0, certData != null ? certData.Length : 0);
					try
					{
						U(certificate);
					}
					finally
					{
						obj = certificate;
						aT.j(ref obj);
					}
				}
				// The issuer and metadata URL come from the server as well.
				ff(server.Issuer);
				// Flags are only ORed in: a server flag that is false leaves a bit already set in
				// e().VV() untouched.
				if (server.SignAuthnRequests) e().Y(e().VV() | 65536);
				if (server.SignLogoutRequests) e().Y(e().VV() | 262144);
				if (server.SignArtifactResolveRequests) e().Y(e().VV() | 131072);
				z(SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseUrl, server.MetadataURL));
			}
		}

		/// <summary>
		/// Returns the current SP session's id for a session thread, or an empty string when the
		/// thread is of another type or has no provider or session.
		/// </summary>
		protected string GetSessionId(SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread)
		{
			string result = "";
			if (thread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider != null && (thread as
			SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession != null) result = (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentSession.Session;
			return result;
		}

		/// <summary>
		/// Used by fX and xN, which need live connections; it calls aT.Ed with 1048579 when the
		/// server is inactive.
		/// </summary>
		protected void CheckActive()
		{
			if (!server.Active) aT.Ed(1048579, "The server is not active");
		}

		/// <summary>
		/// Returns the position in ggj of the first entry with the given type, the endpoint's
		/// location and the same binding after JPl.f, or -1 when none matches.
		/// </summary>
		protected int FindIdpEndpointIndex(int endpointType, SBXMLSAMLMetadata.TElSAMLEndpoint endpoint)
		{
			int result = -1;
			int count = ggj.get_Count();
			for (int i = 0; i < count; i++)
			{
				if (ggj.km(i).uS() == endpointType && aT.EW(ggj.km(i).ud(), endpoint.Location) && ggj.km(i).uN() == JPl.f(endpoint.Binding))
				{
					result = i;
					break;
				}
			}
			return result;
		}

		public bool M()
		{
			return server.Active;
		}

		/// <summary>
		/// P and s pass through to the disk adapter's base path; JP reads the same value.
		/// </summary>
		public string P()
		{
			return diskAdapter.BasePath;
		}

		public void s(string value)
		{
			diskAdapter.BasePath = value;
		}

		public string w()
		{
			return server.Host;
		}

		public void e(string value)
		{
			server.Host = value;
		}

		/// <summary>
		/// This URL is also the base ApplyEndpoints uses for relative SP locations.
		/// </summary>
		public string c()
		{
			return server.URL;
		}

		public void X(string value)
		{
			server.URL = value;
		}

		/// <summary>
		/// Joins the protected resource paths with the current separator euo.
		/// </summary>
		public string q()
		{
			string result = "";
			int count = server.ProtectedResources.Count;
			for (int i = 0; i < count; i++)
			{
				result = result + server.ProtectedResources[i] + euo;
			}
			// Removes the trailing separator; an empty list stays empty.
			if (string.IsNullOrEmpty(result)) return result;
			return SBStrUtils.__Global.StringRemove(result, result.Length - euo.Length);
		}

		/// <summary>
		/// Replaces the protected resources with the items in value.
		/// </summary>
		public void h(string value)
		{
			string[] items;
			// When the separator is a semicolon, commas count too: /a,/b;/c gives three entries.
			if (euo == ";")
			{
				string normalized = SBStrUtils.__Global.StringReplace(value, ",", ";");
				items = SBStrUtils.__Global.StringSplit(normalized, ';', true);
			}
			else items = aT.d(value, euo, true);
			// The list is cleared even when value yields no items.
			server.ProtectedResources.Clear();
			int itemCount = items != null ? items.Length : 0;
			for (int i = 0; i < itemCount; i++)
			{
				server.ProtectedResources.Add(items[i]);
			}
		}

		public int b()
		{
			return server.Port;
		}

		public void P(int value)
		{
			server.Port = value;
		}

		/// <summary>
		/// The offline flag is read and written as is; it takes effect at the next JP call.
		/// </summary>
		public bool Y()
		{
			return offlineMode;
		}

		public void M(bool value)
		{
			offlineMode = value;
		}

		/// <summary>
		/// Returns the live settings object, so changes through it set ggp via the registered
		/// callback.
		/// </summary>
		public JPz G()
		{
			return spSettings;
		}

		public JJN o()
		{
			return serverCerts;
		}

		/// <summary>
		/// Sets the server certificate list by loading it into the owned store.
		/// </summary>
		public void L(JJN value)
		{
			// Passing the current list or the store itself changes nothing, so the store is never
			// cleared or loaded from itself.
			if (value != serverCerts && value != serverCertsStore)
				if (zq.ka(value))
				{
					// An accepted list is loaded into serverCertsStore, and serverCerts then
					// points at the store, not at the caller's object.
					serverCertsStore.Ep(value);
					serverCerts = serverCertsStore;
				}
				else
				{
					// A rejected value empties the store and leaves serverCerts null.
					serverCertsStore.Clear();
					serverCerts = null;
				}
		}

		public JJN X()
		{
			return signingCerts;
		}

		/// <summary>
		/// Same rules as L, for the signing certificate list.
		/// </summary>
		public void t(JJN value)
		{
			if (value != signingCerts && value != signingCertsStore)
				if (zq.ka(value))
				{
					signingCertsStore.Ep(value);
					signingCerts = signingCertsStore;
				}
				else
				{
					signingCertsStore.Clear();
					signingCerts = null;
				}
		}

		public JJP a()
		{
			return signingCert;
		}

		/// <summary>
		/// Sets the signing certificate, keeping signingCertStore as the one held object.
		/// </summary>
		public void j(JJP value)
		{
			if (value != signingCert)
				if (zq.ka(value))
				{
					// An accepted certificate goes into the owned store through ES, and
					// signingCert then refers to the store.
					signingCertStore.ES(value);
					signingCert = signingCertStore;
				}
				else
				{
					// On removal the stored certificate is invalidated and the reference nulled;
					// the store object itself stays.
					if (signingCertStore.sT() != null) signingCertStore.sT().Invalidate();
					signingCert = null;
				}
		}

		public JJP z()
		{
			return encryptionCert;
		}

		/// <summary>
		/// Same rules as j, for the encryption certificate.
		/// </summary>
		public void D(JJP value)
		{
			if (value != encryptionCert)
				if (zq.ka(value))
				{
					encryptionCertStore.ES(value);
					encryptionCert = encryptionCertStore;
				}
				else
				{
					if (encryptionCertStore.sT() != null) encryptionCertStore.sT().Invalidate();
					encryptionCert = null;
				}
		}

		public JJP JU()
		{
			return metaSigningCert;
		}

		/// <summary>
		/// Same rules for the metadata signing certificate, with one addition below.
		/// </summary>
		public void U(JJP value)
		{
			if (value != metaSigningCert)
			{
				if (zq.ka(value))
				{
					metaSigningCertStore.ES(value);
					metaSigningCert = metaSigningCertStore;
				}
				else
				{
					if (metaSigningCertStore.sT() != null) metaSigningCertStore.sT().Invalidate();
					metaSigningCert = null;
				}
				// Metadata signing follows the certificate: on while one is set, off after
				// removal.
				server.SignMetadata = metaSigningCert != null;
			}
		}

		public string JJ()
		{
			return server.MetadataURL;
		}

		public void z(string value)
		{
			server.MetadataURL = value;
		}

		public string Jf()
		{
			return server.LogoutPage;
		}

		public void fb(string value)
		{
			server.LogoutPage = value;
		}

		public string Jd()
		{
			return server.Issuer;
		}

		public void ff(string value)
		{
			server.Issuer = value;
		}

		public string Je()
		{
			return server.RedirectOnLogoutPage;
		}

		public void fQ(string value)
		{
			server.RedirectOnLogoutPage = value;
		}

		public Xq Js()
		{
			return socketSettings;
		}

		public Xa JH()
		{
			return tlsSettings;
		}

		public Jfe JV()
		{
			return auxiliarySettings;
		}

		public int Ji()
		{
			return server.HandshakeTimeout;
		}

		public void fn(int value)
		{
			server.HandshakeTimeout = value;
		}

		public JUH Jr()
		{
			return tlsConnectionInfo;
		}

		public JJN JM()
		{
			return clientCertificates;
		}

		public Tr Jk()
		{
			return signingKey;
		}

		/// <summary>
		/// Same rules for the signing key, whose held object is L.
		/// </summary>
		public void fs(Tr value)
		{
			if (value != signingKey)
				if (zq.ka(value))
				{
					signingKeyStore.ES(value);
					signingKey = signingKeyStore;
				}
				else
				{
					if (signingKeyStore.L != null) signingKeyStore.L.Invalidate();
					signingKey = null;
				}
		}

		/// <summary>
		/// Raises the processing-completed event that Q, s, G and o end with.
		/// </summary>
		public void f(long connectionId, string url, string requestId, int result, string response, bool redirect)
		{
			if (sink != null) sink.FireProcessingCompleted(connectionId, url, requestId, result, response, redirect);
		}

		/// <summary>
		/// Reads a named configuration value; values go through xT(), and unknown names fall
		/// through to base.EQ.
		/// </summary>
		protected override string EQ(string name)
		{
			// BoundPort can only be read; S has no branch for it, so a write goes to base.S. The
			// session manager names rely on sessionManager being a TElMemorySessionManager, as the
			// constructor creates it.
			if (aT.EW(name, "SendBufferSize")) return xT().xA(server.SendBufferSize);
			else if (aT.EW(name, "ServerName")) return xT().xA(server.ServerName);
			else if (aT.EW(name, "MaxIssueInstantTimeDiff")) return xT().xA(server.MaxIssueInstantTimeDiff);
			else if (aT.EW(name, "PortRangeFrom")) return xT().xA(server.PortRangeFrom);
			else if (aT.EW(name, "PortRangeTo")) return xT().xA(server.PortRangeTo);
			else if (aT.EW(name, "BoundPort")) return xT().xA(server.BoundPort);
			else if (aT.EW(name, "SessionTTL")) return xT().xA(server.SessionTTL);
			else if (aT.EW(name, "SessionTimeout")) return xT().xA(server.SessionTimeout);
			else if (aT.EW(name, "HandshakeTimeout")) return xT().xA(server.HandshakeTimeout);
			else if (aT.EW(name, "TempPath")) return xT().xA(tempPath);
			else if (aT.EW(name, "DualStack")) return xT().xA(dualStack);
			else if (aT.EW(name, "OrganizationName")) return xT().xA(organizationName);
			else if (aT.EW(name, "OrganizationDisplayName")) return xT().xA(organizationDisplayName);
			else if (aT.EW(name, "OrganizationURL")) return xT().xA(organizationUrl);
			else if (aT.EW(name, "OrganizationLang")) return xT().xA(organizationLang);
			else if (aT.EW(name, "UseZeroIndexForDefaultServices")) return xT().xA(server.UseZeroIndexForDefaultServices);
			else if (aT.EW(name, "ContactPerson")) return xT().xA(contactPerson);
			else if (aT.EW(name, "AttributeConsumingService")) return xT().xA(attributeConsumingService);
			else if (aT.EW(name, "WantAssertionsSigned")) return xT().xA(server.WantAssertionsSigned);
			else if (aT.EW(name, "SignatureAlgorithm")) return xT().xA(server.SignatureAlgorithm);
			else if (aT.EW(name, "IDPSSO")) return xT().xA(idpSsoService);
			else if (aT.EW(name, "IDPSLS")) return xT().xA(idpSloService);
			else if (aT.EW(name, "IDPARS")) return xT().xA(idpArtifactService);
			else if (aT.EW(name, "IDPAQS")) return xT().xA(idpAttributeQueryService);
			else if (aT.EW(name, "SAMLAction")) return xT().xA(samlAction);
			else if (aT.EW(name, "SAMLResourceProtected")) return xT().xA(samlResourceProtected);
			else if (aT.EW(name, "SAMLResourceSpecial")) return xT().xA(samlResourceSpecial);
			else if (aT.EW(name, "SAMLBuffer")) return xT().xA(aT.W(samlBuffer, 0, samlBuffer != null ? samlBuffer.Length : 0));
			else if (aT.EW(name, "SAMLString")) return xT().xA(SBStrUtils.__Global.UTF8ToStr(samlBuffer));
			else if (aT.EW(name, "SessionStickAroundTime")) return xT().xA((sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).DisposedStickAroundTime);
			else if (aT.EW(name, "IgnoreSessionRefCountsWhenDisposing")) return xT().xA((sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).IgnoreRefCountsWhenDisposing);
			else return base.EQ(name);
		}

		protected override void S(string name, string value)
		{
			// Writes a named configuration value with the same names as EQ; server properties
			// change at once, while fields such as dualStack and the organization strings take
			// effect when JP or metadata generation reads them.
			if (aT.EW(name, "SendBufferSize")) server.SendBufferSize = xT().K(value);
			else if (aT.EW(name, "ServerName")) server.ServerName = xT().L(value);
			else if (aT.EW(name, "MaxIssueInstantTimeDiff")) server.MaxIssueInstantTimeDiff = xT().K(value);
			else if (aT.EW(name, "PortRangeFrom")) server.PortRangeFrom = xT().K(value);
			else if (aT.EW(name, "PortRangeTo")) server.PortRangeTo = xT().K(value);
			else if (aT.EW(name, "SessionTTL")) server.SessionTTL = xT().K(value);
			else if (aT.EW(name, "SessionTimeout")) server.SessionTimeout = xT().K(value);
			else if (aT.EW(name, "HandshakeTimeout")) server.HandshakeTimeout = xT().K(value);
			else if (aT.EW(name, "TempPath")) tempPath = xT().L(value);
			else if (aT.EW(name, "DualStack")) dualStack = xT().q(value);
			else if (aT.EW(name, "OrganizationName")) organizationName = xT().L(value);
			else if (aT.EW(name, "OrganizationDisplayName")) organizationDisplayName = xT().L(value);
			else if (aT.EW(name, "OrganizationURL")) organizationUrl = xT().L(value);
			else if (aT.EW(name, "OrganizationLang")) organizationLang = xT().L(value);
			else if (aT.EW(name, "UseZeroIndexForDefaultServices")) server.UseZeroIndexForDefaultServices = xT().q(value);
			else if (aT.EW(name, "ContactPerson")) contactPerson = xT().L(value);
			else if (aT.EW(name, "AttributeConsumingService")) attributeConsumingService = xT().L(value);
			else if (aT.EW(name, "WantAssertionsSigned")) server.WantAssertionsSigned = xT().q(value);
			else if (aT.EW(name, "SignatureAlgorithm")) server.SignatureAlgorithm = xT().L(value);
			else if (aT.EW(name, "IDPSSO")) idpSsoService = xT().L(value);
			else if (aT.EW(name, "IDPSLS")) idpSloService = xT().L(value);
			else if (aT.EW(name, "IDPARS")) idpArtifactService = xT().L(value);
			else if (aT.EW(name, "IDPAQS")) idpAttributeQueryService = xT().L(value);
			else if (aT.EW(name, "SAMLAction")) samlAction = xT().L(value);
			else if (aT.EW(name, "SAMLResourceProtected")) samlResourceProtected = xT().q(value);
			else if (aT.EW(name, "SAMLResourceSpecial")) samlResourceSpecial = xT().q(value);
			else if (aT.EW(name, "SAMLBuffer")) samlBuffer = aT.qs(xT().L(value));
			else if (aT.EW(name, "SAMLString")) samlBuffer = SBStrUtils.__Global.StrToUTF8(xT().L(value));
			else if (aT.EW(name, "SessionStickAroundTime")) (sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).DisposedStickAroundTime = xT().K(value);
			else if (aT.EW(name, "IgnoreSessionRefCountsWhenDisposing")) (sessionManager as SBXMLSAMLCommon.TElMemorySessionManager).IgnoreRefCountsWhenDisposing = xT().q(value);
			else base.S(name, value);
		}

		/// <summary>
		/// Resets the base state first and then the server and fields through ResetServer.
		/// </summary>
		protected override void xN()
		{
			base.xN();
			ResetServer();
		}

		/// <summary>
		/// Builds every owned store and settings object before ResetServer, since ResetServer
		/// clears and uses them.
		/// </summary>
		public Jia(object owner, object data) : base(owner, data)
		{
			// Without an owner that implements the events interface, sink stays null and events
			// are not forwarded.
			if (owner is ISAMLSPServerEvents) sink = (ISAMLSPServerEvents)owner;
			SBXMLSAMLCore.__Global.Initialize();
			sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
			oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
			diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			resourceStore = new zz();
			serverCertsStore = new JJN();
			serverCerts = serverCertsStore;
			serverCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			signingCertsStore = new JJN();
			signingCerts = signingCertsStore;
			signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			// Null here lets ResetServer skip releasing a previous server on the first call.
			server = null;
			signingCertStore = new JJP();
			signingCert = null;
			metaSigningCertStore = new JJP();
			metaSigningCert = null;
			encryptionCertStore = new JJP();
			encryptionCert = null;
			clientCertificates = new JJN();
			tlsConnectionInfo = null;
			signingKeyStore = new Tr();
			signingKey = null;
			socketSettings = new Xq();
			tlsSettings = new Xl();
			auxiliarySettings = new Jfe();
			spSettings = new JPz();
			// Registers HandleSettingsChanged, so changes through spSettings set ggp.
			spSettings.OL(new JPa(HandleSettingsChanged));
			ResetServer();
			Jfd.e().X();
		}

		/// <summary>
		/// Releases each owned object through aT.j and stores the returned value back into its
		/// field, then runs base.xC.
		/// </summary>
		public override void xC()
		{
			object obj = spSettings;
			aT.j(ref obj);
			spSettings = (JPz)obj;
			// The server goes before the session manager and the one-time-use cache that
			// ResetServer handed to it.
			obj = server;
			aT.j(ref obj);
			server = (SBSAMLServiceProvider.TElSimpleSAMLSPServer)obj;
			obj = sessionManager;
			aT.j(ref obj);
			sessionManager = (SBXMLSAMLCommon.TElCustomSessionManager)obj;
			obj = oneTimeUseCache;
			aT.j(ref obj);
			oneTimeUseCache = (SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache)obj;
			obj = serverCertStorage;
			aT.j(ref obj);
			serverCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = serverCertsStore;
			aT.j(ref obj);
			serverCertsStore = (JJN)obj;
			obj = signingCertStorage;
			aT.j(ref obj);
			signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
			obj = signingCertsStore;
			aT.j(ref obj);
			signingCertsStore = (JJN)obj;
			obj = signingCertStore;
			aT.j(ref obj);
			signingCertStore = (JJP)obj;
			obj = encryptionCertStore;
			aT.j(ref obj);
			encryptionCertStore = (JJP)obj;
			obj = metaSigningCertStore;
			aT.j(ref obj);
			metaSigningCertStore = (JJP)obj;
			obj = diskAdapter;
			aT.j(ref obj);
			diskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
			obj = resourceStore;
			aT.j(ref obj);
			resourceStore = (zz)obj;
			obj = socketSettings;
			aT.j(ref obj);
			socketSettings = (Xq)obj;
			obj = tlsSettings;
			aT.j(ref obj);
			tlsSettings = (Xl)obj;
			obj = auxiliarySettings;
			aT.j(ref obj);
			auxiliarySettings = (Jfe)obj;
			obj = sharedResource;
			aT.j(ref obj);
			sharedResource = (SBSharedResource.TElSharedResource)obj;
			obj = tlsConnectionInfo;
			aT.j(ref obj);
			tlsConnectionInfo = (JUH)obj;
			obj = clientCertificates;
			aT.j(ref obj);
			clientCertificates = (JJN)obj;
			obj = signingKeyStore;
			aT.j(ref obj);
			signingKeyStore = (Tr)obj;
			base.xC();
		}

		/// <summary>
		/// Adds an SP endpoint entry to ggk and sets ggp; ApplyEndpoints later turns these entries
		/// into server settings.
		/// </summary>
		public void S(int endpointType, int binding, string location, int priority, int index)
		{
			JNJ info = new JNJ();
			info.w(endpointType);
			info.G(binding);
			info.R(location);
			info.X(priority);
			info.a(index);
			// The entry's b value is always empty for entries added here.
			info.b("");
			ggk.Add(info);
			ggp = true;
		}

		/// <summary>
		/// Case-insensitive read of the five organization and contact fields; any other name
		/// returns an empty string.
		/// </summary>
		public string fe(string name)
		{
			if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) return contactPerson;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) return organizationName;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) return organizationDisplayName;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) return organizationUrl;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) return organizationLang;
			else return "";
		}

		/// <summary>
		/// Case-insensitive write of the same five fields, stored without conversion; other names
		/// are ignored.
		/// </summary>
		public void xA(string name, string value)
		{
			if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) contactPerson = value;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) organizationName = value;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) organizationDisplayName = value;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) organizationUrl = value;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) organizationLang = value;
		}

		/// <summary>
		/// Reads one property of a stored SP session by name.
		/// </summary>
		public string xV(string sessionId, string property)
		{
			// FindSession pairs with ReleaseSession in finally, which runs whenever a session was
			// found, even when reading a property throws.
			SBXMLSAMLCommon.TElSAMLSession session = server.FindSession(sessionId);
			string result = null;
			try
			{
				// A missing session or one of another type goes to aT.Ed with 30408719 and the id
				// in the message.
				if (session is SBSAMLServiceProvider.TElSAMLSPSession)
				{
					SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
					SBXMLSAMLCore.TElSAMLNameIDElement nameId = spSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement;
					// Unknown property names return an empty string; name fields read empty when
					// the session has no NameID element.
					if (SBStrUtils.__Global.StringEquals(property, "Stage", true)) result = xT().xA(SBSAMLServiceProvider.__Global.SPSessionStageEnumToStr(spSession.Stage));
					else if (SBStrUtils.__Global.StringEquals(property, "Authenticated")) result = xT().xA(spSession.Stage == SBSAMLServiceProvider.TSBSAMLSPStage.psAuthenticated);
					else if (SBStrUtils.__Global.StringEquals(property, "SAMLSession", true)) result = xT().xA(spSession.SAMLSession);
					else if (SBStrUtils.__Global.StringEquals(property, "NameID", true))
					{
						if (nameId != null) result = xT().xA(nameId.Value); else result = "";
					}
					else if (SBStrUtils.__Global.StringEquals(property, "NameIDFormat", true))
					{
						if (nameId != null) result = xT().xA(nameId.Format); else result = "";
					}
					else if (SBStrUtils.__Global.StringEquals(property, "FormattedNameID", true))
					{
						if (nameId != null) result = xT().xA(JrN.b(nameId.Value, "", nameId.Format, nameId.NameQualifier, nameId.SPNameQualifier, nameId.SPProvidedID));
						else result = "";
					}
					else if (SBStrUtils.__Global.StringEquals(property, "SessionIndex", true))
					{
						// Indexes are joined with euo: two indexes x and y give x, the separator,
						// y.
						string indexes = "";
						int indexCount = spSession.SessionIndexes.Count;
						for (int i = 0; i < indexCount; i++)
						{
							indexes += spSession.SessionIndexes[i];
							if (i != spSession.SessionIndexes.Count - 1) indexes += euo;
						}
						result = xT().xA(indexes);
					}
					else if (SBStrUtils.__Global.StringEquals(property, "Redirected", true)) result = xT().xA(spSession.Redirected);
					else if (SBStrUtils.__Global.StringEquals(property, "AuthnRequestID", true)) result = xT().xA(spSession.AuthnRequestID);
					else if (SBStrUtils.__Global.StringEquals(property, "LogoutRequestID", true)) result = xT().xA(spSession.LogoutRequestID);
					else if (SBStrUtils.__Global.StringEquals(property, "URL", true)) result = xT().xA(spSession.URL);
					else if (SBStrUtils.__Global.StringEquals(property, "Session", true)) result = xT().xA(spSession.Session);
					else if (SBStrUtils.__Global.StringEquals(property, "RelayState", true)) result = xT().xA(spSession.RelayState);
					else if (SBStrUtils.__Global.StringEquals(property, "Expires", true)) result = xT().xA(aT.U(spSession.Expires));
					else if (SBStrUtils.__Global.StringEquals(property, "UserData", true)) result = xT().xA(spSession.UserData);
					else result = "";
				}
				else aT.Ed(30408719, "Session not found (" + sessionId + ")");
			}
			finally
			{
				if (session != null) server.ReleaseSession(session);
			}
			return result;
		}

		/// <summary>
		/// Writes one property of a stored SP session and, after a recognized change, passes the
		/// new state to the sink.
		/// </summary>
		public void h(string sessionId, string property, string value)
		{
			SBXMLSAMLCommon.TElSAMLSession session = server.FindSession(sessionId);
			try
			{
				if (session is SBSAMLServiceProvider.TElSAMLSPSession)
				{
					// Stays true unless the name is unknown; Stage and Authenticated cannot be set
					// here.
					bool changed = true;
					SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
					if (SBStrUtils.__Global.StringEquals(property, "SAMLSession", true)) spSession.SAMLSession = xT().L(value);
					else if (SBStrUtils.__Global.StringEquals(property, "NameID", true))
					{
						// NameID text changes only when the session already has a NameID element.
						if (spSession.NameID != null) spSession.NameID.TextValue = xT().L(value);
					}
					else if (SBStrUtils.__Global.StringEquals(property, "SessionIndex", true)) spSession.SessionIndexes.Text = xT().L(value);
					else if (SBStrUtils.__Global.StringEquals(property, "Redirected", true)) spSession.Redirected = xT().q(value);
					else if (SBStrUtils.__Global.StringEquals(property, "AuthnRequestID", true)) spSession.AuthnRequestID = xT().L(value);
					else if (SBStrUtils.__Global.StringEquals(property, "LogoutRequestID", true)) spSession.LogoutRequestID = xT().L(value);
					else if (SBStrUtils.__Global.StringEquals(property, "URL", true)) spSession.URL = xT().L(value);
					else if (SBStrUtils.__Global.StringEquals(property, "Session", true)) spSession.Session = xT().L(value);
					else if (SBStrUtils.__Global.StringEquals(property, "Expires", true)) spSession.Expires = aT.e(xT().L(value));
					else if (SBStrUtils.__Global.StringEquals(property, "RelayState", true)) spSession.RelayState = xT().L(value);
					else if (SBStrUtils.__Global.StringEquals(property, "UserData", true)) spSession.UserData = xT().L(value);
					else changed = false;
					// The changed state is saved to the sink with connection id -1, since no
					// connection is involved.
					if (changed && sink != null)
					{
						string state = spSession.Save();
						sink.FireSessionStateSave(-1, sessionId, state);
					}
				}
				else aT.Ed(30408719, "Session not found (" + sessionId + ")");
			}
			finally
			{
				if (session != null) server.ReleaseSession(session);
			}
		}

		/// <summary>
		/// Passes a raw request to the server for the given connection and returns its response
		/// bytes.
		/// </summary>
		public byte[] xC(long connectionId, byte[] request) => server.ProcessGenericRequest(connectionId, request);

		/// <summary>
		/// Loads SP or IdP metadata from a string and then imports what the server learned from it.
		/// </summary>
		public void xy(string metadata, bool spMetadata)
		{
			byte[] content = SBStrUtils.__Global.StrToUTF8(metadata);
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				stream.Write(content, 0, content != null ? content.Length : 0);
				stream.Position = 0;
				// The flag chooses between SP and IdP metadata loading on the same server.
				if (spMetadata) server.LoadSPMetadata(stream);
				else server.LoadIDPMetadata(stream);
				// The session manager is handed to the server again after loading.
				server.SessionManager = sessionManager;
				// Only the side just loaded is imported, so the other side's lists stay as they
				// were.
				ImportEndpointsFromServer(spMetadata, !spMetadata);
			}
			finally
			{
				object obj = stream;
				aT.j(ref obj);
			}
		}

		/// <summary>
		/// Returns the SP metadata as text.
		/// </summary>
		public string fr(bool spMetadata)
		{
			byte[] content = null;
			// While the server is inactive the current configuration is applied first, so the
			// output matches the fields; an active server already had it applied in JP.
			if (!M())
			{
				ApplyCertificates();
				ApplyEndpoints();
			}
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				// Only SP metadata is written; the other choice goes to aT.j().
				if (spMetadata) server.SaveMetadata(stream);
				else aT.j();
				stream.Position = 0;
				// The buffer is sized to the stream length and filled from position 0.
				content = aT.El(content, (int)stream.Length);
				stream.Read(content, 0, content != null ? content.Length : 0);
				return SBStrUtils.__Global.UTF8ToStr(content);
			}
			finally
			{
				object obj = stream;
				aT.j(ref obj);
			}
		}

		public byte[] xg(long connectionId, string resourceId) => resourceStore.e(connectionId, "");

		/// <summary>
		/// Q and xm put and get data in resourceStore for a connection and resource id, the store
		/// the resource read and write handlers use.
		/// </summary>
		public void Q(long connectionId, string resourceId, byte[] data) => resourceStore.U(connectionId, resourceId, data);

		public byte[] xm(long connectionId, string resourceId) => resourceStore.e(connectionId, resourceId);

		/// <summary>
		/// Starts the server. The base directory is required unless offlineMode is set, and a
		/// second start while active is refused.
		/// </summary>
		public void JP()
		{
			if (string.IsNullOrEmpty(diskAdapter.BasePath) && !offlineMode) aT.Ed(30408707, "Base directory not set");
			if (server.Active) aT.Ed(1048579, "The server is already in active state");
			// Cached metadata in the session manager is reset under its lock, with Unlock in
			// finally.
			sessionManager.Lock();
			try
			{
				sessionManager.ResetCachedMetadata();
			}
			finally
			{
				sessionManager.Unlock();
			}
			// TLS, IPv6 and dual-stack settings are copied now, so later changes need a restart.
			tlsSettings.f(server);
			server.UseIPv6 = socketSettings.uk();
			server.SocketSettings.DualStack = dualStack;
			// The certificate lists go into the server's storages only when they hold at least one
			// entry.
			if (serverCertsStore != null && serverCertsStore.M() > 0)
			{
				JfM.f(serverCertsStore, serverCertStorage, true);
				server.CertStorage = serverCertStorage;
			}
			if (signingCertsStore != null && signingCertsStore.M() > 0)
			{
				JfM.f(signingCertsStore, signingCertStorage, true);
				server.SigningCertStorage = signingCertStorage;
			}
			// Certificates and endpoints are applied before the server is handed to U and started.
			ApplyCertificates();
			ApplyEndpoints();
			U(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", diskAdapter);
			bool listFiles;
			// With no protected resources configured and a base path set, every file under the
			// base directory becomes protected.
			if (server.ProtectedResources.Count == 0) listFiles = !string.IsNullOrEmpty(diskAdapter.BasePath);
			else listFiles = false;
			if (listFiles)
			{
				SBCustomFSAdapter.TElVFSEntryInformationList entries;
				// A listing error stops the start through aT.Ed with the error code.
				int error = diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
				if (error != 0) aT.Ed(error, "Failed to list the base directory");
				int entryCount = entries.Count;
				for (int i = 0; i < entryCount; i++)
				{
					SBCustomFSAdapter.TElVFSEntryInformation entry = entries[i];
					if (entry.FileType == SBCustomFSAdapter.TElVFSEntryType.vetFile)
					{
						// Paths are rooted and use forward slashes: docs\a.html becomes
						// /docs/a.html.
						string path = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
						if (!SBStrUtils.__Global.StringStartsWith(path, "/")) path = "/" + path;
						server.ProtectedResources.Add(path);
					}
				}
			}
			// The mapping of clientAuthMode to the server's client authentication settings.
			if (clientAuthMode == 0) server.ClientAuthentication = false;
			else
			{
				server.ClientAuthentication = true;
				if (clientAuthMode == 1) server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
				else server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
			}
			U(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", server);
			// Offline mode configures everything but leaves the server inactive.
			if (!offlineMode)
			{
				try
				{
					server.Active = true;
				}
				catch (Exception error)
				{
					// A failed start goes to zq.Ep with the original error.
					zq.Ep(error, "Failed to start the server");
				}
			}
		}

		/// <summary>
		/// Stops the server when it is active; the certificate storages built in JP are cleared in
		/// finally even when stopping fails.
		/// </summary>
		public void JN()
		{
			try
			{
				if (server.Active)
				{
					try
					{
						server.Active = false;
					}
					catch (Exception error)
					{
						zq.Ep(error, "Failed to stop the server");
					}
				}
			}
			finally
			{
				serverCertStorage.Clear();
				signingCertStorage.Clear();
			}
		}

		/// <summary>
		/// Starts sign-on at the IdP chosen by idpIndex and reports the outcome through f before
		/// returning it.
		/// </summary>
		public int Q(long connectionId, string url, int idpIndex, string relayState, string extraParams, string requestId)
		{
			byte[] response = null;
			// R maps the IdP index to a single sign-on service index; a negative value goes to
			// aT.Ed with 30408716.
			int serviceIndex = R(5, idpIndex);
			if (serviceIndex < 0) aT.Ed(30408716, "Could not find appropriate IdP SSO service in the list");
			string targetUrl = url;
			bool redirect = false;
			// The server may change the target URL and fills the response and redirect flag.
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processing = server.InitiateAuth(connectionId, ref targetUrl, serviceIndex, relayState, extraParams, ref response, ref redirect);
			int result = Y(processing);
			// The response bytes reach the sink as UTF-8 text together with the converted result.
			f(connectionId, targetUrl, requestId, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
			return result;
		}

		/// <summary>
		/// Starts logout at an IdP logout service; the NameID value is taken from nameId through
		/// JrN.R before the call.
		/// </summary>
		public int s(long connectionId, string url, int idpIndex, string nameId, string sessionIndexes, string relayState, string requestId)
		{
			byte[] response = null;
			int serviceIndex = R(2, idpIndex);
			if (serviceIndex < 0) aT.Ed(30408716, "Could not find appropriate IdP SLO service in the list");
			string nameIdValue = JrN.R(nameId, "Value");
			string targetUrl = url;
			bool redirect = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processing = server.InitiateLogout(connectionId, ref targetUrl, serviceIndex, relayState, nameIdValue, sessionIndexes, ref response, ref redirect);
			int result = Y(processing);
			f(connectionId, targetUrl, requestId, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
			return result;
		}

		public int p(long connectionId, string url, int idpIndex, string param1, string param2) => 6;

		public int J(long connectionId, string url, int idpIndex, string param1, string param2, string param3, string param4, string param5, string param6) => 6;

		public int Y(long connectionId, string url, string request, string requestId) => 6;

		public int l(long connectionId, string url, string request, string requestId) => 6;

		/// <summary>
		/// Processes an assertion given as text and reports the outcome through f.
		/// </summary>
		public int G(long connectionId, string url, string assertion, string requestId)
		{
			byte[] response = null;
			string targetUrl = url;
			bool redirect = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processing = server.ProcessAssertion(connectionId, ref targetUrl, SBStrUtils.__Global.StrToUTF8(assertion), ref response,
			ref redirect);
			int result = Y(processing);
			f(connectionId, targetUrl, requestId, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
			return result;
		}

		/// <summary>
		/// Processes a logout request given as text, in the same way as G.
		/// </summary>
		public int o(long connectionId, string url, string request, string requestId)
		{
			byte[] response = null;
			string targetUrl = url;
			bool redirect = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult processing = server.ProcessLogoutRequest(connectionId, ref targetUrl, SBStrUtils.__Global.StrToUTF8(request), ref response,
			ref redirect);
			int result = Y(processing);
			f(connectionId, targetUrl, requestId, result, SBStrUtils.__Global.UTF8ToStr(response), redirect);
			return result;
		}

		/// <summary>
		/// Collects TLS details and client certificates for one connection into tlsConnectionInfo
		/// and clientCertificates.
		/// </summary>
		public void fX(long connectionId)
		{
			CheckActive();
			SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
			SBCustomCertStorage.TElMemoryCertStorage certs = new SBCustomCertStorage.TElMemoryCertStorage();
			object obj;
			try
			{
				// The connection id is narrowed to int for the server call.
				server.GetConnectionInfo((int)connectionId, info, certs);
				// The earlier info object goes through aT.j before the new one is stored.
				if (tlsConnectionInfo != null)
				{
					obj = tlsConnectionInfo;
					aT.j(ref obj);
					tlsConnectionInfo = (JUH)obj;
				}
				tlsConnectionInfo = new JUH(connectionId, info.Address, info.Port);
				tlsConnectionInfo.kN(info.ConnectionInfo);
				clientCertificates.Clear();
				int certCount = certs.Count;
				for (int i = 0; i < certCount; i++)
				{
					SBX509.TElX509Certificate cert = certs[i];
					// Each client certificate is saved to a buffer in format 1 and added as a new
					// JJP.
					byte[] certData = cert.SaveToBuffer("", 1);
					JJP certificate = new JJP(certData, 0, certData != null ? certData.Length : 0);
					clientCertificates.h(certificate);
				}
			}
			finally
			{
				obj = certs;
				aT.j(ref obj);
				obj = info;
				aT.j(ref obj);
			}
		}

		/// <summary>
		/// Lists connected clients as text, each line ending in CRLF: two clients give a, CRLF, b,
		/// CRLF.
		/// </summary>
		public string Jw()
		{
			string result = "";
			SBStringList.TElStringList clients = new SBStringList.TElStringList();
			try
			{
				server.ListClients(clients);
				int clientCount = clients.Count;
				for (int i = 0; i < clientCount; i++)
				{
					result = result + clients[i] + "\r\n";
				}
			}
			finally
			{
				object obj = clients;
				aT.j(ref obj);
			}
			return result;
		}

		/// <summary>
		/// Closes one client connection; a failure returns false after zq.Ep has been called with
		/// the error.
		/// </summary>
		public bool xN(long connectionId, bool graceful)
		{
			CheckActive();
			bool result;
			try
			{
				result = server.CloseClient((int)connectionId, graceful);
			}
			catch (Exception error)
			{
				result = false;
				zq.Ep(error, "Disconnect failed");
			}
			return result;
		}

		/// <summary>
		/// Reads a request header of the connection's current request.
		/// </summary>
		public string xT(long connectionId, string headerName)
		{
			// The server must be active unless offlineMode is set.
			if (!server.Active && !offlineMode) aT.Ed(1048579, "The server is not active");
			string result = "";
			try
			{
				// Only SP session threads with a current request are searched; otherwise the
				// result stays empty.
				SBTCPServer.TElTCPServerClientThread thread = server.GetClientThreadByID((int)connectionId);
				if (thread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (thread as
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentRequest != null)
				{
					SBHTTPSServer.TElHTTPServerRequestParams request = (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentRequest;
					SBStringList.TElStringList headers = request.CustomHeaders;
					bool found = false;
					int headerCount = headers.Count;
					for (int i = 0; i < headerCount; i++)
					{
						// A custom header line matches when it starts with the name followed by a
						// colon and a space: X-Id: 42 gives 42.
						if (aT.EZ(headers[i], headerName + ": ") == aT.f())
						{
							string prefix = headerName + ": ";
							result = aT.xJ(headers[i], prefix.Length + aT.f());
							found = true;
							break;
						}
					}
					// Without a custom header match, the name is compared in lower case with the
					// known request properties.
					if (!found)
					{
						string lowerName = aT.qh(headerName);
						// An empty name returns the raw header block, and an unknown name falls
						// back to GetHeaderByName on the custom headers.
						if (SBStrUtils.__Global.StringIsEmpty(headerName)) result = request.RawHeaders;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "content-length")) result = aT.qj(request.ContentLength);
						else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-start")) result = aT.qj(request.ContentRangeStart);
						else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-end")) result = aT.qj(request.ContentRangeEnd);
						else if (SBStrUtils.__Global.StringEquals(lowerName, "content-range-fullsize")) result = aT.qj(request.ContentRangeFullSize);
						else if (SBStrUtils.__Global.StringEquals(lowerName, "content-type")) result = request.ContentType;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "custom")) result = request.CustomHeaders.Text;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "cookies") || SBStrUtils.__Global.StringEquals(lowerName, "cookie")) result = request.Cookies.Text;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "date")) result = SBDateUtils.__Global.DateTimeToUTCTime(request.Date, true);
						else if (SBStrUtils.__Global.StringEquals(lowerName, "accept")) result = request.Accept;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "accept-charset")) result = request.AcceptCharset;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "accept-language")) result = request.AcceptLanguage;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "authorization")) result = request.Authorization;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "connection")) result = request.Connection;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "if-match")) result = request.IfMatch;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "if-modified-since")) result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfModifiedSince, true);
						else if (SBStrUtils.__Global.StringEquals(lowerName, "if-none-match")) result = request.IfNoneMatch;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "if-unmodified-since")) result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfUnmodifiedSince, true);
						else if (SBStrUtils.__Global.StringEquals(lowerName, "from")) result = request.From;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "referer")) result = request.Referer;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "user-agent")) result = request.UserAgent;
						else if (SBStrUtils.__Global.StringEquals(lowerName, "host")) result = request.Host;
						else result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(request.CustomHeaders, headerName);
					}
				}
			}
			catch (Exception error)
			{
				// Errors go to zq.Ep, and result keeps its value.
				zq.Ep(error, "Failed to read the response data");
			}
			return result;
		}

		/// <summary>
		/// Reads a custom header of the current response, with the same matching rule and no
		/// fallback.
		/// </summary>
		public string xH(long connectionId, string headerName)
		{
			if (!server.Active && !offlineMode) aT.Ed(1048579, "The server is not active");
			string result = "";
			try
			{
				SBTCPServer.TElTCPServerClientThread thread = server.GetClientThreadByID((int)connectionId);
				if (thread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
				.ServiceProvider.CurrentResponse != null)
				{
					SBStringList.TElStringList headers = (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse.CustomHeaders;
					int headerCount = headers.Count;
					for (int i = 0; i < headerCount; i++)
					{
						if (aT.EZ(headers[i], headerName + ": ") == aT.f())
						{
							string prefix = headerName + ": ";
							result = aT.xJ(headers[i], prefix.Length + aT.f());
							break;
						}
					}
				}
			}
			catch (Exception error)
			{
				zq.Ep(error, "Failed to read the response data");
			}
			return result;
		}

		/// <summary>
		/// Sets a custom header of the current response, replacing the first matching line or
		/// adding a new one.
		/// </summary>
		public void v(long connectionId, string headerName, string headerValue)
		{
			if (!server.Active && !offlineMode) aT.Ed(1048579, "The server is not active");
			try
			{
				SBTCPServer.TElTCPServerClientThread thread = server.GetClientThreadByID((int)connectionId);
				if (thread is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread && (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse != null)
				{
					SBStringList.TElStringList headers = (thread as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread).ServiceProvider.CurrentResponse.CustomHeaders;
					bool found = false;
					int headerCount = headers.Count;
					for (int i = 0; i < headerCount; i++)
					{
						if (aT.EZ(headers[i], headerName + ": ") == aT.f())
						{
							// Only the first matching line is replaced; later lines with the same
							// name stay.
							headers[i] = headerName + ": " + headerValue;
							found = true;
							break;
						}
					}
					if (!found) headers.Add(headerName + ": " + headerValue);
				}
			}
			catch (Exception error)
			{
				zq.Ep(error, "Failed to write the response data");
			}
		}

		/// <summary>
		/// Returns the signing certificate list, the one whose count HandleSignatureHandlerPrepared
		/// checks.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public JJN Jc()
		{
			return X();
		}

		/// <summary>
		/// Returns the shared Hq instance.
		/// </summary>
		public override aN.sd xT()
		{
			return Hq.fup;
		}

		/// <summary>
		/// Describes the Jia type and creates instances of it.
		/// </summary>
		public new class Hq : JPX.VP
		{
			/// <summary>
			/// One shared instance, returned by xT.
			/// </summary>
			internal static readonly Jia.Hq fup = new Jia.Hq();

			public Hq()
			{}

			public override System.Type xH()
			{
				return typeof(Jia);
			}

			/// <summary>
			/// Creates a Jia with the given owner and data, so the owner receives events when it
			/// implements the events interface.
			/// </summary>
			public override object p(object owner, object data)
			{
				return new Jia(owner, data);
			}

			public override void xd()
			{
				base.xd();
			}

			public override void xS()
			{
				base.xS();
			}
		}
	}
}

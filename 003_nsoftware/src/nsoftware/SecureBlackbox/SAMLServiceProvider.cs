/*
 * Wraps a SAML service-provider HTTP server and turns its library events into events on an owning
 * SAMLSPServer. Every ref parameter travels to the owner through a one-element array and is copied
 * back, so the owner's handlers can change it. InitServer builds the server and wires each
 * handler. Start pushes certificates, endpoint lists and TLS settings into the server before
 * activating it, and Stop clears the certificate storages again. Resources are served either from
 * disk through a file-system adapter or, when a session thread asks for a custom response, from a
 * per-connection buffer store that the application fills with SetResponseBytes and reads with
 * GetResourceBytes. Loading metadata copies endpoints and certificates back out of the server,
 * while config and session-property accessors map names onto server and session fields.
 */
using System;
using System.IO;

namespace nsoftware.SecureBlackbox {
	public partial class SAMLServiceProvider : ComponentImpl
	{
		/// <summary>
		/// Code reported by HandleException when the exception carries no code of its own. It is
		/// also the code of the listener error that HandleException raises every time it runs.
		/// </summary>
		private const int ListenerErrorCode = 425721857;
		/// <summary>
		/// Bits in GetSecurity().GetFlags(): 65536, 131072 and 262144 are bits 16, 17 and 18.
		/// ApplyServices turns them into the server's SignAuthnRequests,
		/// SignArtifactResolveRequests and SignLogoutRequests switches, and ReadServicesFromServer
		/// sets them again from those switches.
		/// </summary>
		private const int FlagSignAuthnRequests = 65536;
		private const int FlagSignArtifactResolveRequests = 131072;
		private const int FlagSignLogoutRequests = 262144;

		/// <summary>
		/// Null when the constructor's owner argument is not a SAMLSPServer; nearly every handler
		/// then skips raising events.
		/// </summary>
		protected SAMLSPServer owner;
		protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;
		/// <summary>
		/// Per-connection byte buffers keyed by connection ID and resource key. The custom read and
		/// write handlers add and remove entries around each owner event.
		/// </summary>
		protected ConnectionBufferStore buffers;
		/// <summary>
		/// When true, Start configures the server without activating it and skips the
		/// base-directory check, and the header accessors accept an inactive server.
		/// </summary>
		protected bool offlineMode;
		protected SBSAMLServiceProvider.TElSimpleSAMLSPServer server;
		protected SBXMLSAMLCommon.TElCustomSessionManager sessionManager;
		protected SBSAMLServiceProvider.TElSAMLCustomOneTimeUseCache oneTimeUseCache;
		/// <summary>
		/// Each Holder/value pair follows one pattern: the holder is owned and long-lived, setters
		/// copy into it with Assign and point the public field at it, and clearing nulls the public
		/// field while the holder stays for reuse.
		/// </summary>
		protected CertificateList serverCertsHolder;
		protected CertificateList serverCerts;
		/// <summary>
		/// Filled from serverCertsHolder by Start and emptied by InitServer and Stop.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage serverCertStorage;
		protected CertificateList signingChainHolder;
		protected CertificateList signingChain;
		/// <summary>
		/// Filled from signingChainHolder by Start and emptied by InitServer and Stop. Outgoing
		/// signature handlers receive it whenever a signing chain is set.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage signingChainStorage;
		protected Certificate signingCertHolder;
		protected Certificate signingCert;
		protected Certificate encryptionCertHolder;
		protected Certificate encryptionCert;
		protected Certificate metaSigningCertHolder;
		protected Certificate metaSigningCert;
		protected CryptoKey signingKeyHolder;
		protected CryptoKey signingKey;
		protected string tempPath;
		protected SocketSettings socketSettings;
		protected TLSServerSettings tlsSettings;
		protected ExternalCrypto externalCrypto;
		protected bool dualStack;
		protected string organizationName;
		protected string organizationDisplayName;
		protected string organizationURL;
		protected string organizationLang;
		protected string contactPerson;
		protected string attributeConsumingService;
		protected string idpSSO;
		protected string idpSLS;
		protected string idpARS;
		protected string idpAQS;
		protected string samlAction;
		protected bool samlResourceProtected;
		protected bool samlResourceSpecial;
		/// <summary>
		/// Raw bytes behind the SAMLBuffer (hex) and SAMLString (UTF-8) config values; both names
		/// read and write this same array.
		/// </summary>
		protected byte[] samlBuffer;
		protected SBSharedResource.TElSharedResource sharedResource;
		/// <summary>
		/// Read by Start: 0 turns client authentication off, 1 requests a certificate, and any
		/// other value requires one.
		/// </summary>
		protected int clientAuth;
		protected ClientConnectionInfo clientInfo;
		protected CertificateList clientCerts;
		protected SPSecuritySettings spSecurity;

		/// <summary>
		/// Boxes the reference so Rtl.FreeAndNil can free and null it, then writes the result back,
		/// leaving the caller's variable null. The cast back succeeds because null converts to any
		/// class type.
		/// </summary>
		private static void FreeObject<T>(ref T value) where T : class {
			object obj = value;
			Rtl.FreeAndNil(ref obj);
			value = (T)obj;
		}

		/// <summary>
		/// Connection ID of a session-thread sender, or -1 for any other sender. The owner's events
		/// receive -1 when no connection applies.
		/// </summary>
		private static long ConnectionIdOf(object sender) {
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				return ((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)sender).ConnectionId;
			return -1L;
		}

		/// <summary>
		/// Session ID of a session-thread sender through GetSessionID, or an empty string for any
		/// other sender.
		/// </summary>
		private string SessionIdOf(object sender) {
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)
				return GetSessionID((SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)sender);
			return "";
		}

		/// <summary>
		/// Returns the sender as an SP session thread only when its provider and current session
		/// both exist. Callers can then read CurrentSession.Session without further null checks;
		/// otherwise the result is null.
		/// </summary>
		private static SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread ActiveSPThreadOf(object sender) {
			SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = sender as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
			if (thread != null && thread.ServiceProvider != null && thread.ServiceProvider.CurrentSession != null)
				return thread;
			return null;
		}

		/// <summary>
		/// Rebuilds the library server from scratch and restores per-run state to defaults. The
		/// storages, holders and session manager created by the constructor must already exist,
		/// because they are cleared first. The old server is freed before a new one is created and
		/// handed the same session manager and one-time-use cache. Organization, contact and
		/// attribute-service settings are not touched, so they survive a reset.
		/// </summary>
		private void InitServer() {
			buffers.Clear();
			serverCertsHolder.Clear();
			serverCertStorage.Clear();
			signingChainHolder.Clear();
			signingChainStorage.Clear();
			sessionManager.Clear();
			oneTimeUseCache.Clear();
			if (server != null)
				FreeObject(ref server);
			server = new SBSAMLServiceProvider.TElSimpleSAMLSPServer();
			server.SessionManager = sessionManager;
			server.AssertionsOneTimeUseCache = oneTimeUseCache;
			// Each library event is routed to the matching handler below. Session creation and
			// destruction share HandleSessionEvent, which tells them apart by the session's stage.
			server.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(HandleAccept);
			server.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(HandleConnect);
			server.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(HandleDisconnect);
			server.OnResourceRequested += new SBXMLSAMLCommon.TSBSAMLResourceRequestedEvent(HandleResourceRequested);
			server.OnResourceOpen += new SBXMLSAMLCommon.TSBSAMLResourceOpenEvent(HandleResourceOpen);
			server.OnResourceRead += new SBXMLSAMLCommon.TSBSAMLResourceReadEvent(HandleResourceRead);
			server.OnResourceWrite += new SBXMLSAMLCommon.TSBSAMLResourceWriteEvent(HandleResourceWrite);
			server.OnResourceClose += new SBXMLSAMLCommon.TSBSAMLResourceCloseEvent(HandleResourceClose);
			server.OnSSLError += new SBUtils.TSBErrorEvent(HandleSSLError);
			server.OnSessionCreate += new SBXMLSAMLCommon.TSBSAMLSessionEvent(HandleSessionEvent);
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
			server.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(HandleException);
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
			// Passing null through the setters invalidates the holders' certificates and key and
			// nulls the public fields; the holders themselves are not freed.
			SetSigningCertificate(null);
			SetMetaSigningCertificate(null);
			SetEncryptionCertificate(null);
			SetSigningKey(null);
			clientCerts.Clear();
			if (clientInfo != null)
				FreeObject(ref clientInfo);
			socketSettings.Reset();
			tlsSettings.Reset();
			externalCrypto.Reset();
			spSecurity.Reset();
			offlineMode = false;
			tempPath = "";
			dualStack = false;
			idpSSO = "";
			idpSLS = "";
			idpARS = "";
			idpAQS = "";
			samlAction = "";
			samlResourceProtected = false;
			samlResourceSpecial = false;
			samlBuffer = Rtl.EmptyBytes();
			// Protected-resource lists and session indexes are joined and split with this
			// delimiter.
			lineDelimiter = "\r\n";
		}

		/// <summary>
		/// Lets the owner veto an incoming connection by remote address and port. With no owner,
		/// the accept value chosen by the library stands.
		/// </summary>
		protected void HandleAccept(object sender, SBSocket.TElSocket socket, ref bool accept) {
			if (owner != null) {
				// The ref flag travels in a one-element array that the owner's handler may
				// overwrite, and is copied back afterwards. Every ref parameter in this class is
				// handled the same way.
				bool[] acceptRef = Rtl.BoolRef(accept);
				owner.FireAccept(socket.RemoteIPAddress, socket.Port, acceptRef);
				accept = Rtl.BoolVal(acceptRef);
			}
		}

		protected void HandleConnect(object sender, long connectionId, SBSocket.TElSocket socket) {
			if (owner != null)
				owner.FireConnect(connectionId, socket.RemoteIPAddress, socket.Port);
		}

		/// <summary>
		/// Only an SP session thread yields a real connection ID; any other sender reports -1.
		/// </summary>
		protected void HandleDisconnect(object sender) {
			if (owner != null) {
				long connectionId;
				if (sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)
					connectionId = ((SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)sender).ConnectionId;
				else
					connectionId = -1L;
				owner.FireDisconnect(connectionId);
			}
		}

		/// <summary>
		/// Gives the owner the URL and the method as text, plus four values it may change: return
		/// data, redirect, viewer support and the HTTP status code. All four are written back even
		/// when the owner leaves them unchanged.
		/// </summary>
		protected void HandleResourceRequested(object sender,
			string url, SBHTTPSCommon.TSBHTTPMethod httpMethod,
			ref bool returnData, ref bool redirect, ref bool viewerSupport,
			ref int statusCode) {

			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string session = SessionIdOf(sender);
				bool[] returnDataRef = Rtl.BoolRef(returnData);
				bool[] redirectRef = Rtl.BoolRef(redirect);
				bool[] viewerSupportRef = Rtl.BoolRef(viewerSupport);
				int[] statusCodeRef = Rtl.IntRef(statusCode);
				owner.FireResourceRequest(connectionId, session, url, SBHTTPSCommon.__Global.GetHTTPMethodString(httpMethod),
					returnDataRef, redirectRef, viewerSupportRef, statusCodeRef);
				returnData = Rtl.BoolVal(returnDataRef);
				redirect = Rtl.BoolVal(redirectRef);
				viewerSupport = Rtl.BoolVal(viewerSupportRef);
				statusCode = Rtl.IntVal(statusCodeRef);
			}
		}

		/// <summary>
		/// Produces the handle that the later read, write and close events receive as fileData.
		/// When owner is null or the sender is not an SP thread, fileData keeps the value the
		/// library passed in.
		/// </summary>
		protected void HandleResourceOpen(object sender,
			string url, SBHTTPSCommon.TSBHTTPMethod httpMethod,
			ref object fileData) {

			object handle = null;
			if (owner != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) {
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = (SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)sender;
				long connectionId = thread.ConnectionId;
				string session = GetSessionID(thread);
				// Custom responses are driven by the application. The owner may set a resource
				// name and must leave operation at 1 to accept the request. The resulting
				// CustomResource carries path, session, method and key, and starts unfinished. Any
				// other operation value yields a null handle.
				if (thread.CustomResponse) {
					int[] operation = Rtl.IntRef(1);
					string[] resourceName = Rtl.StrRef("");
					owner.FireResourceOpen(connectionId, session, url, SBHTTPSCommon.__Global.GetHTTPMethodString(httpMethod), operation, resourceName);
					if (Rtl.IntVal(operation) == 1) {
						CustomResource resource = new CustomResource();
						resource.Path = url;
						resource.Session = session;
						resource.Method = httpMethod;
						resource.Finished = false;
						resource.Key = Rtl.StrVal(resourceName);
						fileData = resource;
					} else {
						fileData = null;
					}
				} else {
					// A file is opened for writing only for POST or PUT, and only when the
					// provider allows writing; every other request opens it in the read mode. A
					// non-zero adapter result means failure and yields a null handle.
					bool writing = (httpMethod == SBHTTPSCommon.TSBHTTPMethod.mhPost || httpMethod == SBHTTPSCommon.TSBHTTPMethod.mhPut)
						&& thread.ServiceProvider.AllowWriting;
					uint openMode = writing ? 23u : 1u;
					int ret = diskAdapter.FileOpen(url, openMode, SBCustomFSAdapter.TSBFileShareMode.ssmDenyWrite, ref handle);
					if (ret != 0) {
						fileData = null;
					} else {
						fileData = handle;
					}
				}
			}
		}

		/// <summary>
		/// Fills chunk with up to size bytes and sets size to the count written, where 0 ends the
		/// resource. Custom resources go through three states. Bytes left over from the previous
		/// buffer are served first. Once the resource is finished, nothing more is served.
		/// Otherwise a new ResourceRead event fires, and its data is whatever the owner stored with
		/// SetResponseBytes under the resource key.
		/// </summary>
		protected void HandleResourceRead(object sender, object fileData, ref byte[] chunk, ref int size) {
			int ret = 0;
			if (owner != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) {
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = (SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)sender;
				long connectionId = thread.ConnectionId;
				string session = GetSessionID(thread);
				if (thread.CustomResponse && fileData is CustomResource) {
					CustomResource resource = (CustomResource)fileData;
					// Example: the owner stores 10000 bytes and size is 4096. The first call
					// copies 4096 and keeps 5904 pending. The next two calls copy 4096 and then
					// 1808 from Pending without firing events. The fourth call fires the event
					// again; if no new data was stored, length is 0, the resource is marked
					// finished, and every later call returns size 0.
					int pending = resource.Pending != null ? resource.Pending.Length : 0;
					if (pending > 0) {
						int count = (int)SBUtils.__Global.Min((long)pending, (long)size);
						size = count;
						Rtl.CopyBytes(resource.Pending, 0, chunk, 0, count);
						resource.Pending = Rtl.SubArray(resource.Pending, count, pending - count);
					} else if (resource.Finished) {
						size = 0;
					} else {
						try {
							int[] operation = Rtl.IntRef(1);
							owner.FireResourceRead(connectionId, session, resource.Key, size, operation);
							if (Rtl.IntVal(operation) == 1) {
								byte[] data = buffers.Get(connectionId, resource.Key);
								int length = data != null ? data.Length : 0;
								if (length == 0) {
									resource.Finished = true;
									size = 0;
								} else {
									int count = (int)SBUtils.__Global.Min((long)length, (long)size);
									size = count;
									SBBufferUtils.__Global.SBMove(data, 0, chunk, 0, count);
									resource.Pending = Rtl.SubArray(data, count, length - count);
								}
							} else {
								size = 0;
							}
						} finally {
							// The stored buffer is removed after every event round, exceptions
							// included, so each SetResponseBytes is consumed once. Any unread tail
							// survives only in resource.Pending.
							buffers.Remove(connectionId, resource.Key);
						}
					}
				} else {
					// A disk read returns the adapter's byte count. The count is forced to 0 when
					// the adapter reports an error, which ends the read.
					size = diskAdapter.FileRead(fileData, chunk, 0, size, ref ret);
					if (ret != 0) size = 0;
				}
			}
		}

		/// <summary>
		/// For a custom resource, each incoming chunk is visible to the owner only during the
		/// ResourceWrite event, where GetResourceBytes with the same connection and key returns it;
		/// it is removed right afterwards. Disk writes append at the end of the file and then move
		/// the position back to the start.
		/// </summary>
		protected void HandleResourceWrite(object sender, object fileData, byte[] chunk) {
			int ret = 0;
			if (owner != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) {
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = (SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)sender;
				long connectionId = thread.ConnectionId;
				string session = GetSessionID(thread);
				if (thread.CustomResponse && fileData is CustomResource) {
					CustomResource resource = (CustomResource)fileData;
					buffers.Set(connectionId, resource.Key, chunk);
					try {
						int[] operation = Rtl.IntRef(1);
						owner.FireResourceWrite(connectionId, session, resource.Key, operation);
					} finally {
						buffers.Remove(connectionId, resource.Key);
					}
				} else {
					diskAdapter.FileSeek(fileData, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoEnd);
					diskAdapter.FileWrite(fileData, chunk, 0, chunk != null ? chunk.Length : 0, ref ret);
					diskAdapter.FileSeek(fileData, 0L, SBCustomFSAdapter.TSBFileSeekOrigin.sfsoBegin);
				}
			}
		}

		/// <summary>
		/// A custom resource is freed here, after the owner's close event, so this is the last
		/// event in which its key is valid. Disk handles are closed through the adapter.
		/// </summary>
		protected void HandleResourceClose(object sender, object fileData) {
			if (owner != null && sender is SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread) {
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread thread = (SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread)sender;
				long connectionId = thread.ConnectionId;
				string session = GetSessionID(thread);
				if (thread.CustomResponse && fileData is CustomResource) {
					CustomResource resource = (CustomResource)fileData;
					owner.FireResourceClose(connectionId, session, resource.Key);
					FreeObject(ref resource);
				} else {
					diskAdapter.FileClose(fileData);
				}
			}
		}

		/// <summary>
		/// Library TLS errors carry only a code, so the owner's error event receives an empty
		/// description.
		/// </summary>
		protected void HandleSSLError(object sender, int errorCode, bool fatal, bool remote) {
			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string session = SessionIdOf(sender);
				owner.FireError(connectionId, session, errorCode, fatal, remote, "");
			}
		}

		/// <summary>
		/// Session creation and destruction arrive through this one handler. Stage value 0 fires
		/// SessionCreated, 10 fires SessionDestroyed, and any other stage fires nothing.
		/// </summary>
		protected void HandleSessionEvent(object sender, SBXMLSAMLCommon.TElSAMLSession session) {
			SBSAMLServiceProvider.TElSAMLSPSession localSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
			SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = sender as SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread;
			if ((int)localSession.Stage == 0) {
				owner.FireSessionCreated(thread.ConnectionId, localSession.Session);
			} else if ((int)localSession.Stage == 10) {
				owner.FireSessionDestroyed(thread.ConnectionId, localSession.Session);
			}
		}

		/// <summary>
		/// Edits outgoing entity-descriptor metadata before it is sent, then lets the owner rewrite
		/// the text. Metadata with any other root type is left untouched, and no event fires for
		/// it.
		/// </summary>
		protected void HandleMetadataPrepared(object sender, SBXMLSAMLMetadata.TElSAMLMetadata value, ref bool signatureProcessed) {
			if (!(value.RootElement is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement)) return;

			SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement entityDescriptor = value.RootElement as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;

			// apply custom organization info, if specified
			if (!string.IsNullOrEmpty(organizationName)) {
				// A new Organization element replaces any existing one. Display name and URL are
				// added only together with a name, and all three take organizationLang as their
				// language.
				entityDescriptor.Organization = new SBXMLSAMLMetadata.TElSAMLOrganizationElement();
				SBXMLSAMLMetadata.TElSAMLOrganizationNameElement organizationNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationNameElement();
				organizationNameElement.Value = organizationName;
				organizationNameElement.Lang = organizationLang;
				entityDescriptor.Organization.OrganizationNames.Add(organizationNameElement);

				if (!string.IsNullOrEmpty(organizationDisplayName)) {
					SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement organizationDisplayNameElement = new SBXMLSAMLMetadata.TElSAMLOrganizationDisplayNameElement();
					organizationDisplayNameElement.Value = organizationDisplayName;
					organizationDisplayNameElement.Lang = organizationLang;
					entityDescriptor.Organization.OrganizationDisplayNames.Add(organizationDisplayNameElement);
				}

				if (!string.IsNullOrEmpty(organizationURL)) {
					SBXMLSAMLMetadata.TElSAMLOrganizationURLElement organizationURLElement = new SBXMLSAMLMetadata.TElSAMLOrganizationURLElement();
					organizationURLElement.Value = organizationURL;
					organizationURLElement.Lang = organizationLang;
					entityDescriptor.Organization.OrganizationURLs.Add(organizationURLElement);
				}
			}

			// apply service identifiers, if specified
			if (!string.IsNullOrEmpty(attributeConsumingService) && entityDescriptor.Descriptors.Count > 0) {
				// attributeConsumingService is a ';'-separated list of key=value pairs. Keys are
				// trimmed and lowercased; values are kept as written. The recognised keys are
				// name, desc, lang (applied to both name and description) and attr, and other keys
				// are ignored. Example "name=Portal;lang=en;attr=mail" gives ServiceName "Portal"
				// in language "en" and one requested attribute named "mail".
				SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement service = new SBXMLSAMLMetadata.TElSAMLAttributeConsumingServiceElement();

				SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceName = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
				serviceName.ElementName = "ServiceName";

				SBXMLSAMLMetadata.TElSAMLLocalizedNameType serviceDescription = new SBXMLSAMLMetadata.TElSAMLLocalizedNameType();
				serviceDescription.ElementName = "ServiceDescription";

				string[] pairs = Rtl.Split(attributeConsumingService, ';', true);
				int pairCount = pairs != null ? pairs.Length : 0;
				for (int i = 0; i < pairCount; i++) {
					if (string.IsNullOrEmpty(pairs[i])) continue;
					int index = Rtl.IndexOf(pairs[i], "=");
					string rawName = Rtl.Trim(Rtl.Substring(pairs[i], Rtl.FirstIndex(), index - Rtl.IndexBase() - 1));
					string name = Rtl.ToLower(rawName);
					string fieldValue = Rtl.SubstringFrom(pairs[i], index + 1);

					if (SBStrUtils.__Global.StringEquals(name, "name")) {
						serviceName.Value = fieldValue;
					} else if (SBStrUtils.__Global.StringEquals(name, "desc")) {
						serviceDescription.Value = fieldValue;
					} else if (SBStrUtils.__Global.StringEquals(name, "lang")) {
						serviceName.Lang = fieldValue;
						serviceDescription.Lang = fieldValue;
					} else if (SBStrUtils.__Global.StringEquals(name, "attr")) {
						// An attr value splits on '|' into name, name format and friendly name;
						// with no '|', the whole value is the name. Example "mail|fmt|Mail" sets
						// Name "mail", NameFormat "fmt" and FriendlyName "Mail". Each attr key
						// adds one more requested attribute.
						SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement requestedAttribute = new SBXMLSAMLMetadata.TElSAMLRequestedAttributeElement();

						requestedAttribute.UseIsRequired = false;
						requestedAttribute.Name = fieldValue;
						// set other fields if they're defined
						string[] fields = Rtl.Split(fieldValue, '|', false);
						int fieldCount = fields != null ? fields.Length : 0;
						if (fieldCount > 0)
							requestedAttribute.Name = fields[0];
						if (fieldCount > 1)
							requestedAttribute.NameFormat = fields[1];
						if (fieldCount > 2)
							requestedAttribute.FriendlyName = fields[2];

						service.RequestedAttributes.Add(requestedAttribute);
					}
				}

				// Name and description elements with empty values are left out rather than written
				// blank.
				if (!string.IsNullOrEmpty(serviceName.Value))
					service.ServiceNames.Add(serviceName);
				if (!string.IsNullOrEmpty(serviceDescription.Value))
					service.ServiceDescriptions.Add(serviceDescription);

				// add only to the default service
				service.Index = 0;
				// The service is attached only when the first descriptor is an SP SSO descriptor;
				// otherwise it is built and then dropped.
				if (entityDescriptor.Descriptors[0] is SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement)
					(entityDescriptor.Descriptors[0] as SBXMLSAMLMetadata.TElSAMLSPSSODescriptorElement).AttributeConsumingServices.Add(service);
			}

			// contactPerson uses the same key=value list. The type key picks technical, support,
			// administrative, billing or other, and the default is other. Company, givenname and
			// surname each set one field. Email and telephone keys may repeat, and each occurrence
			// adds another entry.
			if (!string.IsNullOrEmpty(contactPerson)) {
				SBXMLSAMLMetadata.TElSAMLContactPersonElement contactPersonElement = new SBXMLSAMLMetadata.TElSAMLContactPersonElement();
				contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;

				string[] pairs = Rtl.Split(contactPerson, ';', true);
				int pairCount = pairs != null ? pairs.Length : 0;
				for (int i = 0; i < pairCount; i++) {
					if (string.IsNullOrEmpty(pairs[i])) continue;

					int index = Rtl.IndexOf(pairs[i], "=");
					string rawName = Rtl.Trim(Rtl.Substring(pairs[i], Rtl.FirstIndex(), index - Rtl.IndexBase() - 1));
					string name = Rtl.ToLower(rawName);
					string fieldValue = Rtl.SubstringFrom(pairs[i], index + 1);

					if (SBStrUtils.__Global.StringEquals(name, "type")) {
						fieldValue = Rtl.Trim(Rtl.ToLower(fieldValue));
						if (SBStrUtils.__Global.StringEquals(fieldValue, "technical")) contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctTechnical;
						else if (SBStrUtils.__Global.StringEquals(fieldValue, "support")) contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctSupport;
						else if (SBStrUtils.__Global.StringEquals(fieldValue, "administrative")) contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctAdministrative;
						else if (SBStrUtils.__Global.StringEquals(fieldValue, "billing")) contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctBilling;
						else if (SBStrUtils.__Global.StringEquals(fieldValue, "other")) contactPersonElement.ContactType = SBXMLSAMLMetadata.TSBSAMLContactType.sctOther;
					} else if (SBStrUtils.__Global.StringEquals(name, "company")) {
						contactPersonElement.Company = fieldValue;
					} else if (SBStrUtils.__Global.StringEquals(name, "email")) {
						contactPersonElement.EmailAddresses.Add(fieldValue);
					} else if (SBStrUtils.__Global.StringEquals(name, "telephone")) {
						contactPersonElement.TelephoneNumbers.Add(fieldValue);
					} else if (SBStrUtils.__Global.StringEquals(name, "givenname")) {
						contactPersonElement.GivenName = fieldValue;
					} else if (SBStrUtils.__Global.StringEquals(name, "surname")) {
						contactPersonElement.SurName = fieldValue;
					} else {
						// Any other key becomes an extension element. A leading "extension." (10
						// characters, matched on the lowercased key) is cut from the original-case
						// key, and the last '.' separates namespace from tag. Example
						// "extension.ns.Tag=v" yields namespace "ns", tag "Tag" and content "v".
						// "Tag=v" yields an empty namespace.
						if (SBStrUtils.__Global.StringStartsWith(name, "extension."))
							rawName = Rtl.SubstringFrom(rawName, Rtl.FirstIndex() + 10);

						int tagSplit = SBStrUtils.__Global.StringLastIndexOf(rawName, '.');
						string tagNamespace;
						string tagName;
						if (tagSplit >= 0) {
							tagNamespace = SBStrUtils.__Global.StringSubstring(rawName, 0, tagSplit);
							tagName = SBStrUtils.__Global.StringSubstring(rawName, tagSplit + 1);
						} else {
							tagNamespace = "";
							tagName = rawName;
						}

						SBXMLSAMLCore.TElSAMLSimpleValueElement sve = new SBXMLSAMLCore.TElSAMLSimpleValueElement();
						sve.TagName = tagName;
						sve.TagContent = fieldValue;
						sve.TagNamespace = tagNamespace;

						contactPersonElement.Extensions.Add(sve);
					}
				}

				entityDescriptor.ContactPersons.Add(contactPersonElement);
			}

			// apply signing settings, if the signature handler is used
			if (value.Handler is SBXMLSAMLCore.TElSAMLSignatureHandler) {
				// Empty method strings keep the handler's own defaults. Placement bit 1 puts the
				// signature after the issuer and bit 2 before the descriptor, so placement 3 sets
				// both.
				SBXMLSAMLCore.TElSAMLSignatureHandler handler = value.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler;
				if (!string.IsNullOrEmpty(GetSecurity().GetCanonicalizationMethod()))
					handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(GetSecurity().GetCanonicalizationMethod());

				handler.SignatureAfterIssuer = (GetSecurity().GetSignaturePlacement() & 1) > 0;
				handler.SignatureBeforeDescriptor = (GetSecurity().GetSignaturePlacement() & 2) > 0;

				if (!string.IsNullOrEmpty(GetSecurity().GetSignatureMethod()))
					handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(GetSecurity().GetSignatureMethod());

				if (!string.IsNullOrEmpty(GetSecurity().GetDigestMethod()))
					handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(GetSecurity().GetDigestMethod());
			}

			// The metadata is serialized to bytes for the owner. If serialization throws, the
			// owner receives an empty string instead.
			if (owner != null) {
				byte[] metadataMessage;
				try {
					MemoryStream memStream = new MemoryStream();
					try {
						value.SaveToStream(memStream);
						metadataMessage = SBStreams.__Global.StreamReadAll(memStream);
					} finally {
						FreeObject(ref memStream);
					}
				} catch (Exception) {
					metadataMessage = SBUtils.__Global.EmptyArray();
				}

				long connectionId = ConnectionIdOf(sender);
				// Copy of the original bytes, kept to detect whether the owner edited the text.
				byte[] tempBuf = SBBufferUtils.__Global.CloneArray(metadataMessage);

				string[] message = Rtl.StrRef(SBStrUtils.__Global.UTF8ToStr(metadataMessage));
				bool[] processed = Rtl.BoolRef(true);
				string[] metadataOut = Rtl.StrRef("");
				// The owner sees the metadata as a SAMLMessagePrepared event of type
				// "EntityDescriptor" with empty session, ID and destination fields. Processed
				// starts true, and the returned text is converted back to UTF-8.
				owner.FireSAMLMessagePrepared(connectionId, "", "", "", "", "", "", "EntityDescriptor", message, metadataOut, processed);
				metadataMessage = SBStrUtils.__Global.StrToUTF8(Rtl.StrVal(message));

				int messageLength = metadataMessage != null ? metadataMessage.Length : 0;
				// Outcome for signatureProcessed: changed, non-empty text that reloads cleanly
				// sets it false. Changed text that fails to load sets it true. An empty result, or
				// processed cleared by the owner, sets it true. Unchanged text leaves the
				// library's value.
				if (messageLength > 0 && Rtl.BoolVal(processed)) {
					// the application modified the metadata, so it needs to be re-parsed
					if (!SBBufferUtils.__Global.CompareContent(metadataMessage, tempBuf)) {
						MemoryStream memStream = new MemoryStream();
						try {
							try {
								SBStreams.__Global.StreamWrite(memStream, metadataMessage);
								SBStreams.__Global.SetStreamPosition(memStream, 0L);
								value.LoadFromStream(memStream);
								signatureProcessed = false;
							} catch (Exception) {
								signatureProcessed = true;
							}
						} finally {
							FreeObject(ref memStream);
						}
					}
				} else {
					signatureProcessed = true;
				}
			}
		}

		/// <summary>
		/// Forwards every stage change, with the stage rendered as text by
		/// SAMLUtils.SPStageToString.
		/// </summary>
		protected void HandleChangeSessionStage(object sender, SBSAMLServiceProvider.TElSAMLSPSession session,
			SBSAMLServiceProvider.TSBSAMLSPStage stage)
		{
			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				owner.FireSessionEvent(connectionId, session.Session, SAMLUtils.SPStageToString(stage));
			}
		}

		/// <summary>
		/// Only reports the error as a SAMLResponderError notification; statusCode and
		/// redirectLocation go back unchanged. Status text X, code 500 and an empty location give
		/// "Status=X;StatusCode=500;RedirectLocation=".
		/// </summary>
		protected void HandleResponderError(object sender, SBXMLSAMLProtocol.TElSAMLStatusElement status,
			ref int statusCode, ref string redirectLocation) {

			if (owner != null)
				owner.FireNotification("SAMLResponderError", "Status=" + status.TextValue +
					";StatusCode=" + Rtl.IntToStr(statusCode) + ";RedirectLocation=" + redirectLocation);
		}

		/// <summary>
		/// Fires a SAMLSessionLogout notification first, then UserLogoutCompleted. The latter
		/// carries the session's name ID value, which is empty when NameID is not a NameID element,
		/// and the session indexes as text.
		/// </summary>
		protected void HandleLogout(object sender, SBXMLSAMLCommon.TElSAMLSession session,
			SBHTTPSServer.TElHTTPServerResponseParams responseParams, string logoutLocation) {

			SBSAMLServiceProvider.TElSAMLSPSession localSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
			if (owner != null) {
				owner.FireNotification("SAMLSessionLogout", "Session=" + localSession.Session);

				long connectionId = ConnectionIdOf(sender);

				string nameId;
				if (localSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement)
					nameId = (localSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
				else
					nameId = "";

				owner.FireUserLogoutCompleted(connectionId, localSession.Session, nameId, localSession.SessionIndexes.Text, logoutLocation);
			}
		}

		protected void HandleRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request) {
		}

		protected void HandleRequestReceived(object sender,
			SBXMLSAMLProtocol.TElSAMLRequestAbstractType request, ref bool signatureProcessed) {
		}

		protected void HandleResponseReceived(object sender,
			SBXMLSAMLProtocol.TElSAMLStatusResponseType response,
			ref bool signatureProcessed) {
		}

		protected void HandleResponsePrepared(object sender,
			SBXMLSAMLProtocol.TElSAMLStatusResponseType response) {
		}

		protected void HandleBindingXMLPrepared(object sender, bool outgoing,
			string request, ref string modifiedRequest) {
		}

		protected void HandleBindingXMLReceived(object sender, bool incoming,
			ref string request) {
		}

		protected void HandleBeforeBindingUse(object sender, SBXMLSAMLBind.TElSAMLBinding binding, SBXMLSAMLCommon.TSBSAMLBindingMode mode) {
		}

		protected void HandleResponseStatusCode(object sender, ref int statusCode, ref string statusDescription, ref bool customResponse) {
		}

		/// <summary>
		/// Notification text is the address and port joined by a colon, so port 8080 on address A
		/// gives "A:8080".
		/// </summary>
		protected void HandleListeningStarted(object sender, string addr, int port) {
			if (owner != null)
				owner.FireNotification("ListeningStarted", addr + ":" + Rtl.IntToStr(port));
		}

		protected void HandleListeningStopped(object sender, string addr, int port) {
			if (owner != null)
				owner.FireNotification("ListeningStopped", addr + ":" + Rtl.IntToStr(port));
		}

		/// <summary>
		/// Reports the exception to the owner with the most specific code available, marked
		/// non-fatal and remote. It then raises it again wrapped with ListenerErrorCode, whether or
		/// not an owner exists, so the error still leaves this handler.
		/// </summary>
		protected void HandleException(object sender, Exception exception) {
			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string session = SessionIdOf(sender);
				int errorCode;
				if (exception is SBTCPServer.EElTCPServerError)
					errorCode = ((SBTCPServer.EElTCPServerError)exception).ErrorCode;
				else if (exception is SBBaseClasses.ESecureBlackboxError)
					errorCode = ((SBBaseClasses.ESecureBlackboxError)exception).ErrorCode;
				else
					errorCode = ListenerErrorCode;
				owner.FireError(connectionId, session, errorCode, false, true, exception.Message);
			}
			Errors.RaiseWithCode(exception, ListenerErrorCode, "Server listener error");
		}

		/// <summary>
		/// The owner may substitute the session ID the library should use; without an owner, the
		/// requested ID is kept.
		/// </summary>
		protected void HandleSessionInfoNeeded(object sender, ref string requestedSessionId) {
			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string[] arout = Rtl.StrRef(requestedSessionId);
				owner.FireSessionInfoNeeded(connectionId, arout);
				requestedSessionId = Rtl.StrVal(arout);
			}
		}

		/// <summary>
		/// Session state is persisted through the owner as the string returned by session.Save();
		/// HandleRetrieveSessionState reverses the step.
		/// </summary>
		protected void HandleSaveSessionState(object sender, SBXMLSAMLCommon.TElSAMLSession session) {
			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string state = session.Save();
				owner.FireSessionStateSave(connectionId, session.Session, state);
			}
		}

		/// <summary>
		/// Rebuilds an SP session from the string the owner saved. An empty string yields null. A
		/// string that fails to load frees the new session, which FreeObject leaves null, so no
		/// half-loaded session is returned. Without an owner, the session argument is left as
		/// passed.
		/// </summary>
		protected void HandleRetrieveSessionState(object sender, string sessionId, ref SBXMLSAMLCommon.TElSAMLSession session) {
			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string[] outgoingString = Rtl.StrRef("");
				owner.FireSessionStateRetrieve(connectionId, sessionId, outgoingString);
				string retString = Rtl.StrVal(outgoingString);
				if (!string.IsNullOrEmpty(retString)) {
					session = new SBSAMLServiceProvider.TElSAMLSPSession();
					try {
						session.Load(retString);
					} catch (Exception) {
						FreeObject(ref session);
					}
				} else {
					session = null;
				}
			}
		}

		/// <summary>
		/// Flattens an assertion into strings for the owner. Each authentication statement appends
		/// one entry to each of four CRLF-joined lists: session index, authn instant,
		/// not-on-or-after instant and context class. The session comes from the thread's current
		/// session, or is empty when none is active.
		/// </summary>
		protected void HandleAssertionReceived(object sender, bool loginProcessed, bool redirect, SBXMLSAMLCore.TElSAMLAssertionElement assertion, string relayState, ref int declarationFlags) {
			if (owner == null) return;

			long connectionId = ConnectionIdOf(sender);
			string localSession = "";
			SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = ActiveSPThreadOf(sender);
			if (spThread != null)
				localSession = spThread.ServiceProvider.CurrentSession.Session;

			string authnStatements = "";
			string authnInstants = "";
			string sessionNoLongerValidInstants = "";
			string authnContexts = "";
			string issuer = "";
			string attributes = "";

			if (assertion.Issuer != null)
				issuer = assertion.Issuer.Value;

			for (int i = 0; i < assertion.StatementCount; i++) {
				if (assertion[i] is SBXMLSAMLCore.TElSAMLAuthnStatementElement) {
					SBXMLSAMLCore.TElSAMLAuthnStatementElement statement = assertion[i] as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
					if (!string.IsNullOrEmpty(authnStatements))
						authnStatements += "\r\n";
					authnStatements += statement.SessionIndex;

					if (!string.IsNullOrEmpty(authnInstants))
						authnInstants += "\r\n";
					authnInstants += Rtl.DateToStr(statement.AuthnInstant);

					if (!string.IsNullOrEmpty(sessionNoLongerValidInstants))
						sessionNoLongerValidInstants += "\r\n";
					sessionNoLongerValidInstants += Rtl.DateToStr(statement.SessionNotOnOrAfter);

					if (!string.IsNullOrEmpty(authnContexts))
						authnContexts += "\r\n";
					// When a statement has no context, a single space is appended. This keeps
					// authnContexts non-empty, so the next statement still gets a line break
					// before its entry.
					if (statement.AuthnContext != null)
						authnContexts += statement.AuthnContext.AuthnContextClassRef;
					else
						authnContexts += " ";
				} else if (assertion[i] is SBXMLSAMLCore.TElSAMLAttributeStatementElement) {
					SBXMLSAMLCore.TElSAMLAttributeStatementElement statement = assertion[i] as SBXMLSAMLCore.TElSAMLAttributeStatementElement;
					// Attributes become "name=value" lines ending in CRLF, with multiple values
					// joined by ';'. An attribute role with values admin and user gives
					// "role=admin;user\r\n"; one with no values gives "role=\r\n".
					for (int j = 0; j < statement.AttributeCount; j++) {
						if (statement[j] is SBXMLSAMLCore.TElSAMLAttributeElement) {
							SBXMLSAMLCore.TElSAMLAttributeElement attribute = statement[j] as SBXMLSAMLCore.TElSAMLAttributeElement;

							string value = "";
							for (int temp = 0; temp < attribute.ValueCount; temp++) {
								value += attribute[temp].Value;
								if (temp < attribute.ValueCount - 1) {
									value += ";";
								}
							}
							attributes += attribute.Name + "=" + value + "\r\n";
						}
					}
				}
			}

			// The whole assertion is also serialized to UTF-8 text and passed to both owner
			// events; the stream is freed even if saving fails.
			MemoryStream memStream = new MemoryStream();
			string assertionData;
			try {
				assertion.SaveToStream(memStream);
				memStream.Position = 0L;
				assertionData = SBXMLSAMLCore.__Global.StreamToStrUTF8(memStream);
			} finally {
				FreeObject(ref memStream);
			}

			// The subject may carry a NameID element. Its value and format go to both events;
			// without one, both are empty.
			SBXMLSAMLCore.TElSAMLNameIDElement nameId = assertion.Subject != null ? assertion.Subject.ID as SBXMLSAMLCore.TElSAMLNameIDElement : null;
			string nameIdValue = nameId != null ? nameId.Value : "";
			string nameIdFormat = nameId != null ? nameId.Format : "";
			// The owner may change declarationFlags, and the changed value goes back to the
			// library. UserAuthCompleted then fires unless the value is exactly 3.
			int[] out1 = Rtl.IntRef(declarationFlags);
			owner.FireAssertionReceived(connectionId, localSession, assertion.ID, issuer, assertionData, loginProcessed, redirect, authnContexts, nameIdValue, nameIdFormat, authnStatements, attributes, authnInstants, sessionNoLongerValidInstants, relayState, out1);
			declarationFlags = Rtl.IntVal(out1);

			if (declarationFlags != 3)
				owner.FireUserAuthCompleted(connectionId, localSession, assertionData, authnContexts, nameIdValue, nameIdFormat, authnStatements, authnInstants, sessionNoLongerValidInstants, relayState);
		}

		/// <summary>
		/// Kind 5 is the IdP single sign-on list, as in ApplyServices. serviceIndex is the
		/// endpoint's position in idpServices, or -1 when no entry matches. Both owner events share
		/// idOut, so an ID override set during UserAuthStart is visible to AuthnRequestPrepared,
		/// and either one can set the final request ID.
		/// </summary>
		protected void HandleAuthnRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request,
			SBXMLSAMLMetadata.TElSAMLEndpoint endpoint, ref string overrideRequestId) {

			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string localSession = "";
				string nameIdFormat = "";
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = ActiveSPThreadOf(sender);
				if (spThread != null)
					localSession = spThread.ServiceProvider.CurrentSession.Session;
				if (request.NameIDPolicy != null)
					nameIdFormat = request.NameIDPolicy.Format;

				int serviceIndex = FindIdPServiceIndex(5, endpoint);
				string[] idOut = Rtl.StrRef(overrideRequestId);
				owner.FireUserAuthStart(connectionId, localSession, serviceIndex, idOut);
				owner.FireAuthnRequestPrepared(connectionId, localSession, request.ID, request.Destination, nameIdFormat, request.ForceAuthn, request.IsPassive, idOut);
				overrideRequestId = Rtl.StrVal(idOut);
			}
		}

		/// <summary>
		/// Same flow as the authn case, but with kind 2, the single-logout list. Name ID and format
		/// come from the request; session indexes come from the thread's current session when one
		/// is active.
		/// </summary>
		protected void HandleLogoutRequestPrepared(object sender, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement request,
			SBXMLSAMLMetadata.TElSAMLEndpoint endpoint, ref string overrideRequestId) {

			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string localSession = "";
				string localSessionIndexes = "";
				string nameId = "";
				string nameIdFormat = "";
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = ActiveSPThreadOf(sender);
				if (spThread != null) {
					localSession = spThread.ServiceProvider.CurrentSession.Session;
					localSessionIndexes = spThread.ServiceProvider.CurrentSession.SessionIndexes.Text;
				}

				if (request.NameID is SBXMLSAMLCore.TElSAMLNameIDElement) {
					nameId = (request.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
					nameIdFormat = (request.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
				}

				int serviceIndex = FindIdPServiceIndex(2, endpoint);
				string[] idOut = Rtl.StrRef(overrideRequestId);

				owner.FireUserLogoutStart(connectionId, localSession, serviceIndex, nameId, localSessionIndexes, false, idOut);
				owner.FireLogoutRequestPrepared(connectionId, localSession, request.ID,
					request.Destination, nameId, nameIdFormat, localSessionIndexes, idOut);

				overrideRequestId = Rtl.StrVal(idOut);
			}
		}

		/// <summary>
		/// Name ID and format come from the current session rather than the response. The owner may
		/// change the status code returned to the library.
		/// </summary>
		protected void HandleLogoutResponseReceived(object sender, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement response,
			string binding, ref int statusCode) {

			string sessionIndexes = null;

			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string localSession = "";
				string nameId = "";
				string nameIdFormat = "";
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = ActiveSPThreadOf(sender);
				if (spThread != null) {
					localSession = spThread.ServiceProvider.CurrentSession.Session;
					if (spThread.ServiceProvider.CurrentSession.NameID is SBXMLSAMLCore.TElSAMLNameIDElement) {
						nameId = (spThread.ServiceProvider.CurrentSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Value;
						nameIdFormat = (spThread.ServiceProvider.CurrentSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement).Format;
					}
				}

				string issuer = "";
				if (response.Issuer != null)
					issuer = response.Issuer.Value;

				int[] outParam = Rtl.IntRef(statusCode);
				owner.FireLogoutResponseReceived(connectionId, localSession, response.ID, issuer, false, false, nameId, nameIdFormat, sessionIndexes, binding, outParam);
				statusCode = Rtl.IntVal(outParam);
			}
		}

		/// <summary>
		/// Session indexes stay null when the sender is not an SP thread with an active session;
		/// otherwise they are the current session's indexes as text.
		/// </summary>
		protected void HandleLogoutCompleted(object sender, string nameId, string redirectLocation) {
			string sessionIndexes = null;
			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string loggedInLocalSession = "";
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = ActiveSPThreadOf(sender);
				if (spThread != null) {
					loggedInLocalSession = spThread.ServiceProvider.CurrentSession.Session;
					sessionIndexes = spThread.ServiceProvider.CurrentSession.SessionIndexes.Text;
				}
				owner.FireUserLogoutCompleted(connectionId, loggedInLocalSession, nameId, sessionIndexes, redirectLocation);
			}
		}

		/// <summary>
		/// A request takes precedence over a response when both are given; with neither, type, ID,
		/// issuer and instant stay empty. The owner may change action, which is copied back.
		/// </summary>
		protected void HandleSAMLMessageReceived(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request,
			SBXMLSAMLProtocol.TElSAMLStatusResponseType response, string message, ref int action) {

			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string session = SessionIdOf(sender);
				string type = "";
				string id = "";
				string issuer = "";
				string issueInstant = "";
				if (request != null) {
					type = request.ElementName;
					id = request.ID;
					issuer = request.Issuer != null ? request.Issuer.Value : "";
					issueInstant = Rtl.DateToStr(request.IssueInstant);
				} else if (response != null) {
					type = response.ElementName;
					id = response.ID;
					issuer = response.Issuer != null ? response.Issuer.Value : "";
					issueInstant = Rtl.DateToStr(response.IssueInstant);
				}
				int[] actionRef = Rtl.IntRef(action);
				owner.FireSAMLMessageReceived(connectionId, session, id, issuer, issueInstant, "", "", type, message, false, "", actionRef);
				action = Rtl.IntVal(actionRef);
			}
		}

		/// <summary>
		/// The owner may replace the outgoing message text and clear processed, and both are copied
		/// back. The optional request is serialized as canonical XML into a temporary document,
		/// which is freed even on failure.
		/// </summary>
		protected void HandleSAMLMessagePrepared(object sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType request,
			SBXMLSAMLCore.TElSAMLElement message, ref string messageText, ref bool processed) {

			if (owner != null) {
				long connectionId = ConnectionIdOf(sender);
				string session = SessionIdOf(sender);

				string requestXml;
				if (request != null) {
					SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();
					try {
						SBXMLCore.TElXMLDOMElement element = request.SaveToXML(document);
						document.AppendChild(element);
						requestXml = document.DocumentElement.GetOuterXMLCanonical(1);
					} finally {
						FreeObject(ref document);
					}
				} else {
					requestXml = "";
				}

				string inResponseTo, elementName, destination, id, issueInstant;
				// Status responses report their InResponseTo value, outgoing requests report none,
				// and any other element type reports empty fields.
				if (message is SBXMLSAMLProtocol.TElSAMLStatusResponseType) {
					SBXMLSAMLProtocol.TElSAMLStatusResponseType response = message as SBXMLSAMLProtocol.TElSAMLStatusResponseType;
					inResponseTo = response.InResponseTo;
					elementName = response.ElementName;
					destination = response.Destination;
					id = response.ID;
					issueInstant = Rtl.DateToStr(response.IssueInstant);
				} else if (message is SBXMLSAMLProtocol.TElSAMLRequestAbstractType) {
					SBXMLSAMLProtocol.TElSAMLRequestAbstractType outgoing = message as SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
					inResponseTo = "";
					elementName = outgoing.ElementName;
					destination = outgoing.Destination;
					id = outgoing.ID;
					issueInstant = Rtl.DateToStr(outgoing.IssueInstant);
				} else {
					inResponseTo = "";
					elementName = "";
					destination = "";
					id = "";
					issueInstant = "";
				}

				string[] messageRef = Rtl.StrRef(messageText);
				bool[] processedRef = Rtl.BoolRef(processed);
				string[] metadataOut = Rtl.StrRef("");
				owner.FireSAMLMessagePrepared(connectionId, session, id, destination, issueInstant, inResponseTo, requestXml, elementName, messageRef, metadataOut, processedRef);
				processed = Rtl.BoolVal(processedRef);
				messageText = Rtl.StrVal(messageRef);
			}
		}

		/// <summary>
		/// Attaches a SignatureHandlerContext through handler.Tag, so later signature events can
		/// recover the connection and session; HandleWorkCompleted releases it. Incoming handlers
		/// check references, run offline without certificate validation or exceptions on failure,
		/// and use the context's known-certificate storage. Outgoing handlers get the signing
		/// certificate, the chain storage when a chain is set, and the configured algorithms.
		/// </summary>
		protected void HandleSignatureHandlerPrepared(object sender, SBXMLSAMLCore.TElSAMLSignatureHandler handler, bool incoming) {
			long connectionId = ConnectionIdOf(sender);
			string session = SessionIdOf(sender);

			SignatureHandlerContext context = new SignatureHandlerContext();
			context.Init(connectionId, session, knownCertificates);
			handler.Tag = context;
			if (incoming) {
				handler.ValidateReferences = true;
				handler.ValidateCertificate = false;
				handler.ThrowExceptionOnFailure = false;
				handler.OfflineMode = true;
				handler.KnownCertStorage = context.KnownCertStorage;
				handler.OnSignatureFound += new SBXMLSAMLCore.TSBSAMLXMLSignatureFoundEvent(HandleSignatureFound);
				handler.OnSignatureValidated += new SBXMLSAMLCore.TSBSAMLXMLSignatureValidatedEvent(HandleSignatureValidated);
				handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(HandleWorkCompleted);
			} else {
				handler.OnSignerPrepared += new SBXMLSAMLCore.TSBSAMLXMLSignerPreparedEvent(HandleSignerPrepared);
				handler.OnWorkCompleted += new SBXMLSAMLCore.TSBSAMLSecurityHandlerWorkCompletedEvent(HandleWorkCompleted);
				if (signingCertHolder != null)
					handler.Certificate = signingCertHolder.GetX509();
				else
					handler.Certificate = null;
				if (GetSigningCertificates() != null && GetSigningCertificates().Count > 0)
					handler.CertStorage = signingChainStorage;
				else
					handler.CertStorage = null;

				if (!string.IsNullOrEmpty(signatureSettings.GetCanonicalizationMethod()))
					handler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(signatureSettings.GetCanonicalizationMethod());
				if (!string.IsNullOrEmpty(signatureSettings.GetSignatureMethod()))
					handler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureSettings.GetSignatureMethod());
				if (!string.IsNullOrEmpty(signatureSettings.GetDigestMethod())) {
					// A digest given as a name rather than a URI (not starting with "http") is
					// converted by SAMLUtils.DigestNameToURI and stored back in signatureSettings.
					// Later handlers then receive the URI directly.
					if (!SBStrUtils.__Global.StringStartsWith(signatureSettings.GetDigestMethod(), "http", true))
						signatureSettings.SetDigestMethod(SAMLUtils.DigestNameToURI(signatureSettings.GetDigestMethod(), true));
					handler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(signatureSettings.GetDigestMethod());
				}
				// Placement bits mean the same as in HandleMetadataPrepared, but here they come
				// from signatureSettings instead of the security settings.
				handler.SignatureAfterIssuer = (signatureSettings.GetSignaturePlacement() & 1) == 1;
				handler.SignatureBeforeDescriptor = (signatureSettings.GetSignaturePlacement() & 2) == 2;
			}
		}

		/// <summary>
		/// Maps security flag bits onto the X.509 key-info parameters by shifting them two places
		/// down: 4 to 1, 8 to 2, 16 to 4, 32 to 8 and 64 to 16. Flags 12 give IncludeDataParams 3,
		/// and flags 0 give 0. Key data of any other type is left unchanged.
		/// </summary>
		protected void HandleSignerPrepared(object sender, ref SBXMLSig.TElXMLSigner signer) {
			if (signer.KeyData is SBXMLSec.TElXMLKeyInfoX509Data) {
				SBXMLSec.TElXMLKeyInfoX509Data keyData = signer.KeyData as SBXMLSec.TElXMLKeyInfoX509Data;
				keyData.IncludeDataParams = 0;
				int flags = GetSecurity().GetFlags();
				if ((flags & 4) == 4) keyData.IncludeDataParams = (short)(keyData.IncludeDataParams | 1);
				if ((flags & 8) == 8) keyData.IncludeDataParams = (short)(keyData.IncludeDataParams | 2);
				if ((flags & 16) == 16) keyData.IncludeDataParams = (short)(keyData.IncludeDataParams | 4);
				if ((flags & 32) == 32) keyData.IncludeDataParams = (short)(keyData.IncludeDataParams | 8);
				if ((flags & 64) == 64) keyData.IncludeDataParams = (short)(keyData.IncludeDataParams | 16);
			}
		}

		/// <summary>
		/// Connection and session come from the attached context, or are -1 and empty when no
		/// context is attached. currentCertificates is rebuilt from the handler's certificate under
		/// the write lock, and the lock is held across the owner's event.
		/// </summary>
		protected void HandleSignatureFound(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID,
			bool certFound, ref bool validateSignature, ref bool validateChain) {

			if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler)) return;
			SBXMLSAMLCore.TElSAMLSignatureHandler handler = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
			string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod);
			string digestMethod = SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod);
			long connectionId;
			string session;
			SignatureHandlerContext context = handler.Tag as SignatureHandlerContext;
			if (context != null) {
				connectionId = context.ConnectionId;
				session = context.Session;
			} else {
				connectionId = -1L;
				session = "";
			}
			if (owner != null) {
				certificatesLock.WaitToWrite();
				try {
					currentCertificates.Clear();
					if (handler.Certificate != null)
						CertUtils.CopyTo(handler.Certificate, currentCertificates, false, false, true);
					bool[] validateRef = Rtl.BoolRef(validateSignature);
					owner.FireSignatureFound(connectionId, session, -1, "", "", "", issuerRDN, serialNumber, subjectKeyID, signatureMethod, digestMethod, certFound, validateRef);
					validateSignature = Rtl.BoolVal(validateRef);
					// When the library found no certificate, each entry now in foundCertificates
					// that the context's known storage lacks is added to it. That storage is the
					// one the incoming handler was given as KnownCertStorage.
					if (!certFound && context != null) {
						for (int i = 0; i < foundCertificates.Count; i++) {
							if (context.KnownCertStorage.IndexOf(foundCertificates.Get(i).GetX509()) < 0)
								context.KnownCertStorage.Add(foundCertificates.Get(i).GetX509(), false);
						}
					}
				} finally {
					certificatesLock.Done();
				}
			}
			// Chain validation is always switched off here, whatever the owner chose, and also
			// when there is no owner.
			validateChain = false;
		}

		protected void HandleSignatureValidated(object sender, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID,
			ref SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity) {

			if (!(sender is SBXMLSAMLCore.TElSAMLSignatureHandler)) return;
			SBXMLSAMLCore.TElSAMLSignatureHandler handler = sender as SBXMLSAMLCore.TElSAMLSignatureHandler;
			string signatureMethod = SBXMLSec.__Global.SignatureMethodToURI(handler.SignatureMethod);
			string digestMethod = SBXMLSec.__Global.DigestMethodToURI(handler.DigestMethod);
			long connectionId;
			string session;
			SignatureHandlerContext context = handler.Tag as SignatureHandlerContext;
			if (context != null) {
				connectionId = context.ConnectionId;
				session = context.Session;
			} else {
				connectionId = -1L;
				session = "";
			}
			if (owner != null) {
				certificatesLock.WaitToWrite();
				try {
					currentCertificates.Clear();
					if (handler.Certificate != null)
						CertUtils.CopyTo(handler.Certificate, currentCertificates, false, false, true);
					// Validity travels to the owner as an integer through the SAMLUtils
					// conversions and comes back as whatever value the owner set.
					int[] validityRef = Rtl.IntRef(SAMLUtils.SignatureValidityToInt(validity));
					owner.FireSignatureValidated(connectionId, session, -1, "", "", "", issuerRDN, serialNumber, subjectKeyID, signatureMethod, digestMethod, validityRef);
					validity = SAMLUtils.IntToSignatureValidity(Rtl.IntVal(validityRef));
				} finally {
					certificatesLock.Done();
				}
			}
		}

		/// <summary>
		/// Clears Tag before freeing the context, so any later signature event on the same handler
		/// finds no context and reports connection -1.
		/// </summary>
		protected void HandleWorkCompleted(object sender, bool success) {
			SBXMLSAMLCore.TElSAMLSecurityHandler handler = sender as SBXMLSAMLCore.TElSAMLSecurityHandler;
			if (handler != null && handler.Tag is SignatureHandlerContext) {
				SignatureHandlerContext context = handler.Tag as SignatureHandlerContext;
				handler.Tag = null;
				context.Cleanup();
				FreeObject(ref context);
			}
		}

		/// <summary>
		/// Any change to the SP security settings marks the service lists as modified.
		/// </summary>
		protected void HandleSettingsChanged(object sender) {
			servicesModified = true;
		}

		/// <summary>
		/// Handles signatures carried by the redirect binding. The digest URI is derived from the
		/// signature algorithm and is empty when the algorithm cannot be mapped. Validation starts
		/// on unless the validation mode is 3. If the owner keeps it on and the binding carries no
		/// key, the IdP signing key data is loaded and used when it yields a key.
		/// </summary>
		protected void HandleRedirectSignatureFound(object sender, string issuerRDN, SBXMLSAMLBind.TElSAMLRedirectBinding binding, ref bool validate) {
			string signatureAlgorithm = binding.SignatureAlg;
			string digestMethod;
			try {
				short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
				digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
			} catch (Exception) {
				digestMethod = "";
			}
			long connectionId = ConnectionIdOf(sender);
			string session = SessionIdOf(sender);
			validate = signatureSettings.GetSignatureValidationMode() != 3;
			if (owner != null) {
				bool[] validateRef = Rtl.BoolRef(validate);
				owner.FireSignatureFound(connectionId, session, 3, "", "", "", issuerRDN, Rtl.EmptyBytes(), Rtl.EmptyBytes(), signatureAlgorithm, digestMethod, binding.KeyMaterial != null, validateRef);
				validate = Rtl.BoolVal(validateRef);
				if (validate && binding.KeyMaterial == null) {
					if (!string.IsNullOrEmpty(idpSettings.GetSigningKeyData())) {
						SBPublicKeyCrypto.TElPublicKeyMaterial key = LoadPublicKey(idpSettings.GetSigningKeyData());
						if (key != null) binding.KeyMaterial = key;
					}
				}
			}
		}

		/// <summary>
		/// Algorithm handling matches HandleRedirectSignatureFound. The thread's BindingKey is
		/// cleared here, and the verification result travels to the owner and back through the
		/// CryptoUtils integer conversions.
		/// </summary>
		protected void HandleRedirectSignatureValidated(object sender, string issuerRDN, SBXMLSAMLBind.TElSAMLRedirectBinding binding,
			SBPublicKeyCrypto.TElPublicKeyCrypto crypto, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult result) {

			string signatureAlgorithm = binding.SignatureAlg;
			string digestMethod;
			try {
				short signatureMethod = SBXMLSec.__Global.URIToSignatureMethod(signatureAlgorithm);
				digestMethod = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(signatureMethod));
			} catch (Exception) {
				digestMethod = "";
			}
			long connectionId;
			string session;
			if (sender is SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread) {
				SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread = (SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread)sender;
				connectionId = thread.ConnectionId;
				session = GetSessionID(thread);
				thread.BindingKey = null;
			} else {
				connectionId = -1L;
				session = "";
			}
			if (owner != null) {
				int[] resultRef = Rtl.IntRef(CryptoUtils.VerificationResultToInt(result));
				owner.FireSignatureValidated(connectionId, session, 3, "", "", "", issuerRDN, Rtl.EmptyBytes(), Rtl.EmptyBytes(), signatureAlgorithm, digestMethod, resultRef);
				result = CryptoUtils.IntToVerificationResult(Rtl.IntVal(resultRef));
			}
		}

		/// <summary>
		/// Library errors pass straight through to the owner with their code, description and
		/// flags.
		/// </summary>
		protected void HandleError(object sender, int errorCode, string description, bool fatal, bool remote) {
			long connectionId = ConnectionIdOf(sender);
			string session = SessionIdOf(sender);
			if (owner != null)
				owner.FireError(connectionId, session, errorCode, fatal, remote, description);
		}

		/// <summary>
		/// Pushes only the certificates and key that are set; a null value leaves whatever the
		/// server already holds. The key is used only when it is public-key material.
		/// </summary>
		protected void ApplyCertificates() {
			if (signingCert != null) server.SigningCertificate = signingCert.GetX509();
			if (encryptionCert != null) server.EncryptionCertificate = encryptionCert.GetX509();
			if (metaSigningCert != null) server.MetaSigningCertificate = metaSigningCert.GetX509();
			if (signingKey != null && signingKey.Key is SBPublicKeyCrypto.TElPublicKeyMaterial)
				server.SigningKey = signingKey.Key as SBPublicKeyCrypto.TElPublicKeyMaterial;
		}

		/// <summary>
		/// When the existing endpoint is default and shares the new endpoint's location, only one
		/// of them keeps the flag. The existing one loses it when its priority is lower; otherwise,
		/// ties included, the new one loses it. Existing priority 5 against new priority 10 makes
		/// the existing endpoint non-default.
		/// </summary>
		private static void ResolveDefault(SBXMLSAMLMetadata.TElSAMLEndpoint existing, SBXMLSAMLMetadata.TElSAMLEndpoint endpoint) {
			if (SBStrUtils.__Global.StringEquals(existing.Location, endpoint.Location) && existing.IsDefault) {
				if (existing.Priority < endpoint.Priority)
					existing.IsDefault = false;
				else
					endpoint.IsDefault = false;
			}
		}

		/// <summary>
		/// Rebuilds the server's endpoints from idpServices and spServices. The IdP lists are
		/// emptied and refilled with one endpoint per entry: kind 2 goes to single logout, 3 to
		/// artifact resolution, 4 to attribute query and 5 to single sign-on, and any other kind
		/// raises. SP entries collapse to one location per kind.
		/// </summary>
		protected void ApplyServices() {
			SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = null;
			while (server.IDPSingleSignOnServiceCount > 0)
				server.RemoveIDPSingleSignOnService(0);
			while (server.IDPSingleLogoutServiceCount > 0)
				server.RemoveIDPSingleLogoutService(0);
			while (server.IDPArtifactResolutionServiceCount > 0)
				server.RemoveIDPArtifactResolutionService(0);
			while (server.IDPAttributeQueryServiceCount > 0)
				server.RemoveIDPAttributeQueryService(0);

			// Each IdP entry gets a fresh endpoint built from its full location, binding, index
			// and priority.
			for (int i = 0; i < idpServices.Count; i++) {
				ServiceEndpoint service = idpServices.Get(i);
				endpoint = new SBXMLSAMLMetadata.TElSAMLEndpoint();
				endpoint.Location = service.GetFullLocation();
				endpoint.Binding = SAMLUtils.ToLibraryBinding(service.GetBinding());
				endpoint._Index = service.GetIndex();
				endpoint.Priority = service.GetPriority();
				// Priority -1 marks a non-default endpoint. Any priority of 0 or more starts as
				// default and may lose the flag in ResolveDefault against earlier endpoints of the
				// same kind.
				endpoint.IsDefault = endpoint.Priority >= 0;
				try {
					switch (service.GetKind()) {
					case 2:
						for (int j = 0; j < server.IDPSingleLogoutServiceCount; j++)
							ResolveDefault(server.get_IDPSingleLogoutServices(j), endpoint);
						server.AddIDPSingleLogoutService(endpoint);
						break;
					case 3:
						for (int j = 0; j < server.IDPArtifactResolutionServiceCount; j++)
							ResolveDefault(server.get_IDPArtifactResolutionServices(j), endpoint);
						server.AddIDPArtifactResolutionService(endpoint);
						break;
					case 4:
						for (int j = 0; j < server.IDPAttributeQueryServiceCount; j++)
							ResolveDefault(server.get_IDPAttributeQueryServices(j), endpoint);
						server.AddIDPAttributeQueryService(endpoint);
						break;
					case 5:
						for (int j = 0; j < server.IDPSingleSignOnServiceCount; j++)
							ResolveDefault(server[j], endpoint);
						server.AddIDPSingleSignOnService(endpoint);
						break;
					default:
						Rtl.RaiseError(30408716, "IdP endpoint of unsupported type encountered (" + Rtl.IntToStr(service.GetKind()) + ")");
						break;
					}
				} catch (Exception) {
					FreeObject(ref endpoint);
					throw;
				}
			}

			endpoint = null;
			// Starts at binding value 16. It is replaced by the binding of the highest-priority
			// assertion-consumer entry, and entries with priority -1 never count.
			server.PreferredIDPToSPBinding = 16;
			int bestPriority = -1;
			server.AssertionConsumerService = "";
			server.SingleLogoutService = "";
			server.ArtifactResolutionService = "";
			server.AssertionConsumerServiceBindings = 0;
			server.SingleLogoutServiceBindings = 0;
			for (int i = 0; i < spServices.Count; i++) {
				ServiceEndpoint service = spServices.Get(i);
				string location;
				// Relative SP locations are joined to the server URL with exactly one '/'. URL
				// "X/" with location "acs" gives "X/acs", and with "/acs" also gives "X/acs".
				// Absolute http and https locations are used as given.
				if (!SBStrUtils.__Global.StringStartsWith(service.GetLocation(), "http://") && !SBStrUtils.__Global.StringStartsWith(service.GetLocation(), "https://")) {
					location = GetURL();
					if (SBStrUtils.__Global.StringEndsWith(location, "/"))
						location = Rtl.Substring(location, Rtl.FirstIndex(), (location != null ? location.Length : 0) - 1);
					if (!SBStrUtils.__Global.StringStartsWith(service.GetLocation(), "/"))
						location += "/";
					location += service.GetLocation();
				} else {
					location = service.GetLocation();
				}
				try {
					switch (service.GetKind()) {
					case 2:
						// Each SP kind allows one location, compared case-insensitively. Further
						// entries at that location add their binding values to that kind's mask.
						if (!string.IsNullOrEmpty(server.SingleLogoutService) && !Rtl.SameText(server.SingleLogoutService, location))
							Rtl.RaiseError(30408717, "Multiple endpoints of the same kind are not supported");
						server.SingleLogoutService = location;
						server.SingleLogoutServiceBindings = (short)(server.SingleLogoutServiceBindings + SAMLUtils.ToLibraryBinding(service.GetBinding()));
						break;
					case 3:
						if (!string.IsNullOrEmpty(server.ArtifactResolutionService) && !Rtl.SameText(server.ArtifactResolutionService, location))
							Rtl.RaiseError(30408717, "Multiple endpoints of the same kind are not supported");
						// Artifact resolution accepts only binding 1, which the error text names
						// SOAP.
						if (service.GetBinding() != 1)
							Rtl.RaiseError(30408706, "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
						server.ArtifactResolutionService = location;
						break;
					case 1:
						if (!string.IsNullOrEmpty(server.AssertionConsumerService) && !Rtl.SameText(server.AssertionConsumerService, location))
							Rtl.RaiseError(30408717, "Multiple endpoints of the same kind are not supported");
						server.AssertionConsumerService = location;
						server.AssertionConsumerServiceBindings = (short)(server.AssertionConsumerServiceBindings + SAMLUtils.ToLibraryBinding(service.GetBinding()));
						// Example: assertion-consumer entries with priorities -1, 0 and 5 set the
						// preferred binding first from priority 0, then from priority 5; the -1
						// entry never sets it.
						if (service.GetPriority() != -1 && service.GetPriority() > bestPriority) {
							bestPriority = service.GetPriority();
							server.PreferredIDPToSPBinding = SAMLUtils.ToLibraryBinding(service.GetBinding());
						}
						break;
					default:
						Rtl.RaiseError(30408716, "SP endpoint of unsupported type encountered (" + Rtl.IntToStr(service.GetKind()) + ")");
						break;
					}
				} catch (Exception) {
					FreeObject(ref endpoint);
					throw;
				}
			}
			// Each signing switch is on only when its bit is set in the security flags.
			server.SignAuthnRequests = (GetSecurity().GetFlags() & FlagSignAuthnRequests) == FlagSignAuthnRequests;
			server.SignLogoutRequests = (GetSecurity().GetFlags() & FlagSignLogoutRequests) == FlagSignLogoutRequests;
			server.SignArtifactResolveRequests = (GetSecurity().GetFlags() & FlagSignArtifactResolveRequests) == FlagSignArtifactResolveRequests;
			server.MetadataURL = GetMetadataURL();
		}

		/// <summary>
		/// Clones the certificate's binary into a new Certificate, so the copy does not share the
		/// server's object.
		/// </summary>
		private static Certificate CopyCertificate(SBX509.TElX509Certificate source) {
			byte[] data = SBBufferUtils.__Global.CloneArrayPtr(source.CertificateBinary, 0, source.CertificateSize);
			return new Certificate(data, 0, data != null ? data.Length : 0);
		}

		/// <summary>
		/// Copies endpoints and settings out of the server after metadata is loaded, clearing only
		/// the side being read. Default endpoints come back with priority 10 and others with -1,
		/// which ApplyServices turns back into the same default flags.
		/// </summary>
		protected void ReadServicesFromServer(bool sp, bool idp) {
			if (idp) {
				idpServices.Clear();
				idpSettings.Reset();
			}
			if (sp) {
				spServices.Clear();
				spSecurity.Reset();
				SetSigningCertificate(null);
				SetEncryptionCertificate(null);
				SetMetaSigningCertificate(null);
			}
			// Each location read from the server is combined with this base URL by
			// ComposeEndpointURL.
			string baseURL = server.URL;
			if (idp) {
				for (int i = 0; i < server.IDPSingleSignOnServiceCount; i++) {
					int priority = server[i].IsDefault ? 10 : -1;
					AddIdPService(5, SAMLUtils.FromLibraryBinding(server[i].Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseURL, server[i].Location), priority, server[i]._Index);
				}
				for (int i = 0; i < server.IDPSingleLogoutServiceCount; i++) {
					SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = server.get_IDPSingleLogoutServices(i);
					int priority = endpoint.IsDefault ? 10 : -1;
					AddIdPService(2, SAMLUtils.FromLibraryBinding(endpoint.Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseURL, endpoint.Location), priority, endpoint._Index);
				}
				for (int i = 0; i < server.IDPArtifactResolutionServiceCount; i++) {
					SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = server.get_IDPArtifactResolutionServices(i);
					int priority = endpoint.IsDefault ? 10 : -1;
					AddIdPService(3, SAMLUtils.FromLibraryBinding(endpoint.Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseURL, endpoint.Location), priority, endpoint._Index);
				}
				for (int i = 0; i < server.IDPAttributeQueryServiceCount; i++) {
					SBXMLSAMLMetadata.TElSAMLEndpoint endpoint = server.get_IDPAttributeQueryServices(i);
					int priority = endpoint.IsDefault ? 10 : -1;
					AddIdPService(4, SAMLUtils.FromLibraryBinding(endpoint.Binding), SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseURL, endpoint.Location), priority, endpoint._Index);
				}
			}
			if (sp) {
				string location;
				if (!string.IsNullOrEmpty(server.AssertionConsumerService)) {
					location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseURL, server.AssertionConsumerService);
					// Binding bits 8, 16 and 32 of the server masks become SP binding values 3, 4
					// and 5; for artifact resolution, bit 2 becomes binding 1.
					if ((8 & server.AssertionConsumerServiceBindings) == 8) AddSPService(1, 3, location, -1, -1);
					if ((16 & server.AssertionConsumerServiceBindings) == 16) AddSPService(1, 4, location, -1, -1);
					if ((32 & server.AssertionConsumerServiceBindings) == 32) AddSPService(1, 5, location, -1, -1);
				}
				if (!string.IsNullOrEmpty(server.SingleLogoutService)) {
					location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseURL, server.SingleLogoutService);
					if ((8 & server.SingleLogoutServiceBindings) == 8) AddSPService(2, 3, location, -1, -1);
					if ((16 & server.SingleLogoutServiceBindings) == 16) AddSPService(2, 4, location, -1, -1);
					if ((32 & server.SingleLogoutServiceBindings) == 32) AddSPService(2, 5, location, -1, -1);
				}
				if (!string.IsNullOrEmpty(server.ArtifactResolutionService)) {
					location = SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseURL, server.ArtifactResolutionService);
					if ((2 & server.ArtifactResolutionServiceBindings) == 2) AddSPService(3, 1, location, -1, -1);
				}
				Certificate cert;
				if (server.EncryptionCertificate != null) {
					// The setter copies the certificate into its holder, so the temporary copy is
					// freed right away.
					cert = CopyCertificate(server.EncryptionCertificate);
					try {
						SetEncryptionCertificate(cert);
					} finally {
						FreeObject(ref cert);
					}
				}
				if (server.SigningCertificate != null) {
					cert = CopyCertificate(server.SigningCertificate);
					try {
						SetSigningCertificate(cert);
					} finally {
						FreeObject(ref cert);
					}
				}
				if (server.MetaSigningCertificate != null) {
					cert = CopyCertificate(server.MetaSigningCertificate);
					try {
						SetMetaSigningCertificate(cert);
					} finally {
						FreeObject(ref cert);
					}
				}
				SetIssuer(server.Issuer);
				// Signing bits are only added here, never cleared.
				if (server.SignAuthnRequests) GetSecurity().SetFlags(GetSecurity().GetFlags() | FlagSignAuthnRequests);
				if (server.SignLogoutRequests) GetSecurity().SetFlags(GetSecurity().GetFlags() | FlagSignLogoutRequests);
				if (server.SignArtifactResolveRequests) GetSecurity().SetFlags(GetSecurity().GetFlags() | FlagSignArtifactResolveRequests);
				SetMetadataURL(SBXMLSAMLCommon.__Global.ComposeEndpointURL(baseURL, server.MetadataURL));
			}
		}

		/// <summary>
		/// Empty when the thread is not an SP thread with an active session.
		/// </summary>
		protected string GetSessionID(SBXMLSAMLCommon.TElSimpleSAMLServerSessionThread thread) {
			string session = "";
			SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = ActiveSPThreadOf(thread);
			if (spThread != null)
				session = spThread.ServiceProvider.CurrentSession.Session;
			return session;
		}

		protected void CheckActive() {
			if (!server.Active) Rtl.RaiseError(1048579, "The server is not active");
		}

		/// <summary>
		/// Position in idpServices of the first entry with the same kind, the same location
		/// (compared case-insensitively) and the same binding; -1 when none matches.
		/// </summary>
		protected int FindIdPServiceIndex(int kind, SBXMLSAMLMetadata.TElSAMLEndpoint endpoint) {
			int result = -1;
			for (int i = 0; i < idpServices.Count; i++) {
				if (idpServices.ItemAt(i).GetKind() == kind
					&& Rtl.SameText(idpServices.ItemAt(i).GetLocation(), endpoint.Location)
					&& idpServices.ItemAt(i).GetBinding() == SAMLUtils.FromLibraryBinding(endpoint.Binding)) {
					result = i;
					break;
				}
			}
			return result;
		}

		public bool GetActive() => server.Active;
		public string GetBaseDir() => diskAdapter.BasePath;
		public void SetBaseDir(string value) => diskAdapter.BasePath = value;
		public string GetHost() => server.Host;
		public void SetHost(string value) => server.Host = value;
		public string GetURL() => server.URL;
		public void SetURL(string value) => server.URL = value;

		public string GetProtectedResources() {
			string result = "";
			// Entries "/a" and "/b" with the default delimiter build "/a\r\n/b\r\n" before the
			// final delimiter is cut.
			for (int i = 0; i < server.ProtectedResources.Count; i++)
				result = result + server.ProtectedResources[i] + lineDelimiter;
			// Entries are joined with the line delimiter. The trailing delimiter is then removed;
			// an empty list stays empty.
			if (string.IsNullOrEmpty(result)) return result;
			return SBStrUtils.__Global.StringRemove(result, result.Length - (lineDelimiter != null ? lineDelimiter.Length : 0));
		}

		/// <summary>
		/// With ";" as the delimiter, commas also separate entries, so "/a,/b;/c" gives three. Any
		/// other delimiter is matched as a whole string. The server's list is replaced, not merged.
		/// </summary>
		public void SetProtectedResources(string value) {
			string[] items;
			if (lineDelimiter == ";") {
				string text = SBStrUtils.__Global.StringReplace(value, ",", ";");
				items = SBStrUtils.__Global.StringSplit(text, ';', true);
			} else {
				items = Rtl.SplitBy(value, lineDelimiter, true);
			}
			server.ProtectedResources.Clear();
			int count = items != null ? items.Length : 0;
			for (int i = 0; i < count; i++)
				server.ProtectedResources.Add(items[i]);
		}

		public int GetPort() => server.Port;
		public void SetPort(int value) => server.Port = value;
		public bool GetOfflineMode() => offlineMode;
		public void SetOfflineMode(bool value) => offlineMode = value;
		public SPSecuritySettings GetSPSecurity() => spSecurity;
		public CertificateList GetServerCertificates() => serverCerts;

		/// <summary>
		/// The identity checks skip the call when the caller passes back the current list or the
		/// holder itself. Null empties the holder and makes the getter return null.
		/// </summary>
		public void SetServerCertificates(CertificateList value) {
			if (!ReferenceEquals(value, serverCerts) && !ReferenceEquals(value, serverCertsHolder)) {
				if (value != null) {
					serverCertsHolder.Assign(value);
					serverCerts = serverCertsHolder;
				} else {
					serverCertsHolder.Clear();
					serverCerts = null;
				}
			}
		}

		public CertificateList GetSigningChain() => signingChain;

		public void SetSigningChain(CertificateList value) {
			if (!ReferenceEquals(value, signingChain) && !ReferenceEquals(value, signingChainHolder)) {
				if (value != null) {
					signingChainHolder.Assign(value);
					signingChain = signingChainHolder;
				} else {
					signingChainHolder.Clear();
					signingChain = null;
				}
			}
		}

		public Certificate GetSigningCertificate() => signingCert;

		/// <summary>
		/// Assign copies into the long-lived holder. Null invalidates the holder's X.509 object
		/// instead of freeing the holder. The encryption certificate, the meta-signing certificate
		/// and the signing key follow the same pattern.
		/// </summary>
		public void SetSigningCertificate(Certificate value) {
			if (!ReferenceEquals(value, signingCert)) {
				if (value != null) {
					signingCertHolder.Assign(value);
					signingCert = signingCertHolder;
				} else {
					if (signingCertHolder.GetX509() != null) signingCertHolder.GetX509().Invalidate();
					signingCert = null;
				}
			}
		}

		public Certificate GetEncryptionCertificate() => encryptionCert;

		public void SetEncryptionCertificate(Certificate value) {
			if (!ReferenceEquals(value, encryptionCert)) {
				if (value != null) {
					encryptionCertHolder.Assign(value);
					encryptionCert = encryptionCertHolder;
				} else {
					if (encryptionCertHolder.GetX509() != null) encryptionCertHolder.GetX509().Invalidate();
					encryptionCert = null;
				}
			}
		}

		public Certificate GetMetaSigningCertificate() => metaSigningCert;

		public void SetMetaSigningCertificate(Certificate value) {
			if (!ReferenceEquals(value, metaSigningCert)) {
				if (value != null) {
					metaSigningCertHolder.Assign(value);
					metaSigningCert = metaSigningCertHolder;
				} else {
					if (metaSigningCertHolder.GetX509() != null) metaSigningCertHolder.GetX509().Invalidate();
					metaSigningCert = null;
				}
				// Metadata is signed exactly when a meta-signing certificate is set.
				server.SignMetadata = metaSigningCert != null;
			}
		}

		public string GetMetadataURL() => server.MetadataURL;
		public void SetMetadataURL(string value) => server.MetadataURL = value;
		public string GetLogoutPage() => server.LogoutPage;
		public void SetLogoutPage(string value) => server.LogoutPage = value;
		public string GetIssuer() => server.Issuer;
		public void SetIssuer(string value) => server.Issuer = value;
		public string GetRedirectOnLogoutPage() => server.RedirectOnLogoutPage;
		public void SetRedirectOnLogoutPage(string value) => server.RedirectOnLogoutPage = value;
		public SocketSettings GetSocketSettings() => socketSettings;
		public TLSSettings GetTLSSettings() => tlsSettings;
		public ExternalCrypto GetExternalCrypto() => externalCrypto;
		public int GetHandshakeTimeout() => server.HandshakeTimeout;
		public void SetHandshakeTimeout(int value) => server.HandshakeTimeout = value;
		public ClientConnectionInfo GetClientInfo() => clientInfo;
		public CertificateList GetClientCertificates() => clientCerts;
		public CryptoKey GetSigningKey() => signingKey;

		public void SetSigningKey(CryptoKey value) {
			if (!ReferenceEquals(value, signingKey)) {
				if (value != null) {
					signingKeyHolder.Assign(value);
					signingKey = signingKeyHolder;
				} else {
					if (signingKeyHolder.Key != null) signingKeyHolder.Key.Invalidate();
					signingKey = null;
				}
			}
		}

		/// <summary>
		/// Called by the Initiate and Process methods with each result; it does nothing when there
		/// is no owner.
		/// </summary>
		public void FireProcessingCompleted(long connectionId, string session, string context, int result, string output, bool redirect) {
			if (owner != null)
				owner.FireProcessingCompleted(connectionId, session, context, result, output, redirect);
		}

		/// <summary>
		/// Config names match case-insensitively, and unknown names fall through to the base class.
		/// BoundPort can be read but has no setter. SAMLBuffer returns the buffer as hex, and
		/// SAMLString returns it decoded as UTF-8.
		/// </summary>
		protected override string GetConfigValue(string name) {
			if (Rtl.SameText(name, "SendBufferSize")) return GetConverter().Format((long)server.SendBufferSize);
			else if (Rtl.SameText(name, "ServerName")) return GetConverter().Format(server.ServerName);
			else if (Rtl.SameText(name, "MaxIssueInstantTimeDiff")) return GetConverter().Format((long)server.MaxIssueInstantTimeDiff);
			else if (Rtl.SameText(name, "PortRangeFrom")) return GetConverter().Format((long)server.PortRangeFrom);
			else if (Rtl.SameText(name, "PortRangeTo")) return GetConverter().Format((long)server.PortRangeTo);
			else if (Rtl.SameText(name, "BoundPort")) return GetConverter().Format((long)server.BoundPort);
			else if (Rtl.SameText(name, "SessionTTL")) return GetConverter().Format((long)server.SessionTTL);
			else if (Rtl.SameText(name, "SessionTimeout")) return GetConverter().Format((long)server.SessionTimeout);
			else if (Rtl.SameText(name, "HandshakeTimeout")) return GetConverter().Format((long)server.HandshakeTimeout);
			else if (Rtl.SameText(name, "TempPath")) return GetConverter().Format(tempPath);
			else if (Rtl.SameText(name, "DualStack")) return GetConverter().Format(dualStack);
			else if (Rtl.SameText(name, "OrganizationName")) return GetConverter().Format(organizationName);
			else if (Rtl.SameText(name, "OrganizationDisplayName")) return GetConverter().Format(organizationDisplayName);
			else if (Rtl.SameText(name, "OrganizationURL")) return GetConverter().Format(organizationURL);
			else if (Rtl.SameText(name, "OrganizationLang")) return GetConverter().Format(organizationLang);
			else if (Rtl.SameText(name, "UseZeroIndexForDefaultServices")) return GetConverter().Format(server.UseZeroIndexForDefaultServices);
			else if (Rtl.SameText(name, "ContactPerson")) return GetConverter().Format(contactPerson);
			else if (Rtl.SameText(name, "AttributeConsumingService")) return GetConverter().Format(attributeConsumingService);
			else if (Rtl.SameText(name, "WantAssertionsSigned")) return GetConverter().Format(server.WantAssertionsSigned);
			else if (Rtl.SameText(name, "SignatureAlgorithm")) return GetConverter().Format(server.SignatureAlgorithm);
			else if (Rtl.SameText(name, "IDPSSO")) return GetConverter().Format(idpSSO);
			else if (Rtl.SameText(name, "IDPSLS")) return GetConverter().Format(idpSLS);
			else if (Rtl.SameText(name, "IDPARS")) return GetConverter().Format(idpARS);
			else if (Rtl.SameText(name, "IDPAQS")) return GetConverter().Format(idpAQS);
			else if (Rtl.SameText(name, "SAMLAction")) return GetConverter().Format(samlAction);
			else if (Rtl.SameText(name, "SAMLResourceProtected")) return GetConverter().Format(samlResourceProtected);
			else if (Rtl.SameText(name, "SAMLResourceSpecial")) return GetConverter().Format(samlResourceSpecial);
			else if (Rtl.SameText(name, "SAMLBuffer")) return GetConverter().Format(Rtl.BytesToHex(samlBuffer, 0, samlBuffer != null ? samlBuffer.Length : 0));
			else if (Rtl.SameText(name, "SAMLString")) return GetConverter().Format(SBStrUtils.__Global.UTF8ToStr(samlBuffer));
			else return base.GetConfigValue(name);
		}

		/// <summary>
		/// Values are parsed with this class's converter. SAMLBuffer expects hex and SAMLString
		/// expects UTF-8 text, and both replace the same buffer.
		/// </summary>
		protected override void SetConfigValue(string name, string value) {
			if (Rtl.SameText(name, "SendBufferSize")) server.SendBufferSize = GetConverter().ToInt(value);
			else if (Rtl.SameText(name, "ServerName")) server.ServerName = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "MaxIssueInstantTimeDiff")) server.MaxIssueInstantTimeDiff = GetConverter().ToInt(value);
			else if (Rtl.SameText(name, "PortRangeFrom")) server.PortRangeFrom = GetConverter().ToInt(value);
			else if (Rtl.SameText(name, "PortRangeTo")) server.PortRangeTo = GetConverter().ToInt(value);
			else if (Rtl.SameText(name, "SessionTTL")) server.SessionTTL = GetConverter().ToInt(value);
			else if (Rtl.SameText(name, "SessionTimeout")) server.SessionTimeout = GetConverter().ToInt(value);
			else if (Rtl.SameText(name, "HandshakeTimeout")) server.HandshakeTimeout = GetConverter().ToInt(value);
			else if (Rtl.SameText(name, "TempPath")) tempPath = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "DualStack")) dualStack = GetConverter().ToBool(value);
			else if (Rtl.SameText(name, "OrganizationName")) organizationName = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "OrganizationDisplayName")) organizationDisplayName = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "OrganizationURL")) organizationURL = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "OrganizationLang")) organizationLang = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "UseZeroIndexForDefaultServices")) server.UseZeroIndexForDefaultServices = GetConverter().ToBool(value);
			else if (Rtl.SameText(name, "ContactPerson")) contactPerson = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "AttributeConsumingService")) attributeConsumingService = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "WantAssertionsSigned")) server.WantAssertionsSigned = GetConverter().ToBool(value);
			else if (Rtl.SameText(name, "SignatureAlgorithm")) server.SignatureAlgorithm = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "IDPSSO")) idpSSO = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "IDPSLS")) idpSLS = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "IDPARS")) idpARS = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "IDPAQS")) idpAQS = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "SAMLAction")) samlAction = GetConverter().ToStr(value);
			else if (Rtl.SameText(name, "SAMLResourceProtected")) samlResourceProtected = GetConverter().ToBool(value);
			else if (Rtl.SameText(name, "SAMLResourceSpecial")) samlResourceSpecial = GetConverter().ToBool(value);
			else if (Rtl.SameText(name, "SAMLBuffer")) samlBuffer = Rtl.HexToBytes(GetConverter().ToStr(value));
			else if (Rtl.SameText(name, "SAMLString")) samlBuffer = SBStrUtils.__Global.StrToUTF8(GetConverter().ToStr(value));
			else base.SetConfigValue(name, value);
		}

		/// <summary>
		/// Resets the base state first, then rebuilds the library server through InitServer.
		/// </summary>
		protected override void DoReset() {
			base.DoReset();
			InitServer();
		}

		/// <summary>
		/// Creates everything InitServer clears before calling it. The server starts null, so
		/// InitServer has nothing to free on the first call. Public certificate fields start null
		/// while their holders exist, and the certificate lists start out pointing at their
		/// holders.
		/// </summary>
		public SAMLServiceProvider(object owner, object data) : base(owner, data) {
			if (owner is SAMLSPServer) this.owner = (SAMLSPServer)owner;
			SBXMLSAMLCore.__Global.Initialize();
			sessionManager = new SBXMLSAMLCommon.TElMemorySessionManager();
			oneTimeUseCache = new SBSAMLServiceProvider.TElSAMLMemoryOneTimeUseCache();
			diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			buffers = new ConnectionBufferStore();
			serverCertsHolder = new CertificateList();
			serverCerts = serverCertsHolder;
			serverCertStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			signingChainHolder = new CertificateList();
			signingChain = signingChainHolder;
			signingChainStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			server = null;
			signingCertHolder = new Certificate();
			signingCert = null;
			metaSigningCertHolder = new Certificate();
			metaSigningCert = null;
			encryptionCertHolder = new Certificate();
			encryptionCert = null;
			clientCerts = new CertificateList();
			clientInfo = null;
			signingKeyHolder = new CryptoKey();
			signingKey = null;
			socketSettings = new SocketSettings();
			tlsSettings = new TLSServerSettings();
			externalCrypto = new ExternalCrypto();
			spSecurity = new SPSecuritySettings();
			// Changes to the security settings reach HandleSettingsChanged, which marks the
			// services as modified.
			spSecurity.SetOnChange(new NotifyEvent(HandleSettingsChanged));
			InitServer();
			LibraryRegistry.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Releases every owned object. The server is freed before the session manager and
		/// one-time-use cache that InitServer gave it.
		/// </summary>
		public override void Destroy() {
			FreeObject(ref spSecurity);
			FreeObject(ref server);
			FreeObject(ref sessionManager);
			FreeObject(ref oneTimeUseCache);
			FreeObject(ref serverCertStorage);
			FreeObject(ref serverCertsHolder);
			FreeObject(ref signingChainStorage);
			FreeObject(ref signingChainHolder);
			FreeObject(ref signingCertHolder);
			FreeObject(ref encryptionCertHolder);
			FreeObject(ref metaSigningCertHolder);
			FreeObject(ref diskAdapter);
			FreeObject(ref buffers);
			FreeObject(ref socketSettings);
			FreeObject(ref tlsSettings);
			FreeObject(ref externalCrypto);
			FreeObject(ref sharedResource);
			FreeObject(ref clientInfo);
			FreeObject(ref clientCerts);
			FreeObject(ref signingKeyHolder);
			base.Destroy();
		}

		/// <summary>
		/// The new entry starts with an empty full location and marks the service lists as
		/// modified.
		/// </summary>
		public void AddSPService(int kind, int binding, string location, int priority, int index) {
			ServiceEndpoint service = new ServiceEndpoint();
			service.SetKind(kind);
			service.SetBinding(binding);
			service.SetLocation(location);
			service.SetPriority(priority);
			service.SetIndex(index);
			service.SetFullLocation("");
			spServices.Add(service);
			servicesModified = true;
		}

		/// <summary>
		/// Names match case-insensitively. The getter returns an empty string for unknown names,
		/// and the setter ignores them.
		/// </summary>
		public string GetProviderProperty(string name) {
			if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) return contactPerson;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) return organizationName;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) return organizationDisplayName;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) return organizationURL;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) return organizationLang;
			else return "";
		}

		public void SetProviderProperty(string name, string value) {
			if (SBStrUtils.__Global.StringEquals(name, "ContactPerson", true)) contactPerson = value;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationName", true)) organizationName = value;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationDisplayName", true)) organizationDisplayName = value;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationURL", true)) organizationURL = value;
			else if (SBStrUtils.__Global.StringEquals(name, "OrganizationLang", true)) organizationLang = value;
		}

		/// <summary>
		/// Raises when no SP session has this ID. Name-ID fields are empty when the session has no
		/// NameID element. SessionIndex joins the indexes with lineDelimiter, without a trailing
		/// one. Unknown names return an empty string.
		/// </summary>
		public string GetSessionProperty(string sessionId, string name) {
			SBXMLSAMLCommon.TElSAMLSession session = server.FindSession(sessionId);
			string result = null;
			if (session is SBSAMLServiceProvider.TElSAMLSPSession) {
				SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
				SBXMLSAMLCore.TElSAMLNameIDElement nameId = spSession.NameID as SBXMLSAMLCore.TElSAMLNameIDElement;
				if (SBStrUtils.__Global.StringEquals(name, "Stage", true)) {
					result = GetConverter().Format(SBSAMLServiceProvider.__Global.SPSessionStageEnumToStr(spSession.Stage));
				} else if (SBStrUtils.__Global.StringEquals(name, "SAMLSession", true)) {
					result = GetConverter().Format(spSession.SAMLSession);
				} else if (SBStrUtils.__Global.StringEquals(name, "NameID", true)) {
					result = nameId != null ? GetConverter().Format(nameId.Value) : "";
				} else if (SBStrUtils.__Global.StringEquals(name, "NameIDFormat", true)) {
					result = nameId != null ? GetConverter().Format(nameId.Format) : "";
				} else if (SBStrUtils.__Global.StringEquals(name, "FormattedNameID", true)) {
					result = nameId != null
						? GetConverter().Format(NameIDUtils.FormatNameID(nameId.Value, "", nameId.Format, nameId.NameQualifier, nameId.SPNameQualifier, nameId.SPProvidedID))
						: "";
				} else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true)) {
					string indexes = "";
					for (int i = 0; i < spSession.SessionIndexes.Count; i++) {
						indexes += spSession.SessionIndexes[i];
						if (i != spSession.SessionIndexes.Count - 1) indexes += lineDelimiter;
					}
					result = GetConverter().Format(indexes);
				} else if (SBStrUtils.__Global.StringEquals(name, "Redirected", true)) {
					result = GetConverter().Format(spSession.Redirected);
				} else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true)) {
					result = GetConverter().Format(spSession.AuthnRequestID);
				} else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true)) {
					result = GetConverter().Format(spSession.LogoutRequestID);
				} else if (SBStrUtils.__Global.StringEquals(name, "URL", true)) {
					result = GetConverter().Format(spSession.URL);
				} else if (SBStrUtils.__Global.StringEquals(name, "Session", true)) {
					result = GetConverter().Format(spSession.Session);
				} else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true)) {
					result = GetConverter().Format(spSession.RelayState);
				} else if (SBStrUtils.__Global.StringEquals(name, "Expires", true)) {
					result = GetConverter().Format(Rtl.DateToStr(spSession.Expires));
				} else if (SBStrUtils.__Global.StringEquals(name, "UserData", true)) {
					result = GetConverter().Format(spSession.UserData);
				} else {
					result = "";
				}
			} else {
				Rtl.RaiseError(30408719, "Session not found (" + sessionId + ")");
			}
			return result;
		}

		/// <summary>
		/// Stage, Expires, NameIDFormat and FormattedNameID are read-only here. A recognised name
		/// makes the owner persist the updated session state with connection -1. NameID changes
		/// only when the session already has a NameID element, yet still counts as a change.
		/// </summary>
		public void SetSessionProperty(string sessionId, string name, string value) {
			SBXMLSAMLCommon.TElSAMLSession session = server.FindSession(sessionId);
			if (session is SBSAMLServiceProvider.TElSAMLSPSession) {
				bool changed = true;
				SBSAMLServiceProvider.TElSAMLSPSession spSession = session as SBSAMLServiceProvider.TElSAMLSPSession;
				if (SBStrUtils.__Global.StringEquals(name, "SAMLSession", true)) spSession.SAMLSession = GetConverter().ToStr(value);
				else if (SBStrUtils.__Global.StringEquals(name, "NameID", true)) {
					if (spSession.NameID != null) spSession.NameID.TextValue = GetConverter().ToStr(value);
				}
				else if (SBStrUtils.__Global.StringEquals(name, "SessionIndex", true)) spSession.SessionIndexes.Text = GetConverter().ToStr(value);
				else if (SBStrUtils.__Global.StringEquals(name, "Redirected", true)) spSession.Redirected = GetConverter().ToBool(value);
				else if (SBStrUtils.__Global.StringEquals(name, "AuthnRequestID", true)) spSession.AuthnRequestID = GetConverter().ToStr(value);
				else if (SBStrUtils.__Global.StringEquals(name, "LogoutRequestID", true)) spSession.LogoutRequestID = GetConverter().ToStr(value);
				else if (SBStrUtils.__Global.StringEquals(name, "URL", true)) spSession.URL = GetConverter().ToStr(value);
				else if (SBStrUtils.__Global.StringEquals(name, "Session", true)) spSession.Session = GetConverter().ToStr(value);
				else if (SBStrUtils.__Global.StringEquals(name, "RelayState", true)) spSession.RelayState = GetConverter().ToStr(value);
				else if (SBStrUtils.__Global.StringEquals(name, "UserData", true)) spSession.UserData = GetConverter().ToStr(value);
				else changed = false;
				if (changed && owner != null) {
					string state = spSession.Save();
					owner.FireSessionStateSave(-1L, sessionId, state);
				}
			} else {
				Rtl.RaiseError(30408719, "Session not found (" + sessionId + ")");
			}
		}

		/// <summary>
		/// Passes a raw request for the given connection straight to the library server.
		/// </summary>
		public byte[] ProcessGenericRequest(long connectionId, byte[] request) => server.ProcessGenericRequest(connectionId, request);

		/// <summary>
		/// SP metadata refreshes the SP endpoints, certificates, issuer, signing flags and metadata
		/// URL; IdP metadata refreshes the IdP endpoint list. Each read resets only its own side
		/// first.
		/// </summary>
		public void LoadMetadata(string metadata, bool isSP) {
			byte[] data = SBStrUtils.__Global.StrToUTF8(metadata);
			MemoryStream stream = new MemoryStream();
			try {
				stream.Write(data, 0, data != null ? data.Length : 0);
				stream.Position = 0L;
				if (isSP)
					server.LoadSPMetadata(stream);
				else
					server.LoadIDPMetadata(stream);
				ReadServicesFromServer(isSP, !isSP);
			} finally {
				FreeObject(ref stream);
			}
		}

		/// <summary>
		/// When the server is inactive, the current certificates and services are pushed first, as
		/// Start would do. Only SP metadata can be saved; asking for IdP metadata raises not
		/// supported.
		/// </summary>
		public string SaveMetadata(bool isSP) {
			byte[] data = null;
			if (!GetActive()) {
				ApplyCertificates();
				ApplyServices();
			}
			MemoryStream stream = new MemoryStream();
			try {
				if (isSP)
					server.SaveMetadata(stream);
				else
					Rtl.RaiseNotSupported();
				stream.Position = 0L;
				data = Rtl.SetLength(data, (int)stream.Length);
				stream.Read(data, 0, data != null ? data.Length : 0);
				return SBStrUtils.__Global.UTF8ToStr(data);
			} finally {
				FreeObject(ref stream);
			}
		}

		public byte[] GetRequestBytes(long connectionId, string requestFilter) => buffers.Get(connectionId, "");
		/// <summary>
		/// Stores response data that HandleResourceRead hands out after the ResourceRead event; the
		/// entry is removed once that event ends.
		/// </summary>
		public void SetResponseBytes(long connectionId, string key, byte[] data) => buffers.Set(connectionId, key, data);
		/// <summary>
		/// Returns the chunk that HandleResourceWrite stored under the key, which is present only
		/// during the ResourceWrite event.
		/// </summary>
		public byte[] GetResourceBytes(long connectionId, string key) => buffers.Get(connectionId, key);

		/// <summary>
		/// Needs a base directory unless offline mode is on, and refuses to run on an active
		/// server. Every setting is pushed into the server before it is activated.
		/// </summary>
		public void Start() {
			if (string.IsNullOrEmpty(diskAdapter.BasePath) && !offlineMode)
				Rtl.RaiseError(30408707, "Base directory not set");
			if (server.Active)
				Rtl.RaiseError(1048579, "The server is already in active state");
			// The session manager's cached metadata is reset under its lock, which is released
			// even if the reset throws.
			sessionManager.Lock();
			try {
				sessionManager.ResetCachedMetadata();
			} finally {
				sessionManager.Unlock();
			}
			// TLS settings, the IPv6 choice and dual stack are applied on every start, so changes
			// made between runs take effect.
			tlsSettings.ApplyTo(server);
			server.UseIPv6 = socketSettings.GetUseIPv6();
			server.SocketSettings.DualStack = dualStack;
			// Certificates are copied into the storages only when present; an empty list leaves
			// the server's storage assignment unchanged.
			if (serverCertsHolder != null && serverCertsHolder.GetCount() > 0) {
				CertUtils.CopyTo(serverCertsHolder, serverCertStorage, true);
				server.CertStorage = serverCertStorage;
			}
			if (signingChainHolder != null && signingChainHolder.GetCount() > 0) {
				CertUtils.CopyTo(signingChainHolder, signingChainStorage, true);
				server.SigningCertStorage = signingChainStorage;
			}
			ApplyCertificates();
			ApplyServices();
			NotifyInternalObject(0, "SAMLSPServer.BeforeDiskAdapterUse.DiskAdapter", diskAdapter);
			// With no explicit protected resources and a base directory set, each entry of
			// FileType 1 found under the base directory becomes protected. Backslashes turn into
			// slashes and a leading '/' is added, so "docs\a.html" becomes "/docs/a.html". An
			// enumeration failure raises with the adapter's code.
			bool listFiles = server.ProtectedResources.Count == 0 && !string.IsNullOrEmpty(diskAdapter.BasePath);
			if (listFiles) {
				SBCustomFSAdapter.TElVFSEntryInformationList entries;
				int ret = diskAdapter.EnumDirectoryEntries("/", "*.*", true, out entries);
				if (ret != 0) Rtl.RaiseError(ret, "Failed to list the base directory");
				for (int i = 0; i < entries.Count; i++) {
					SBCustomFSAdapter.TElVFSEntryInformation entry = entries[i];
					if ((int)entry.FileType == 1) {
						string path = SBStrUtils.__Global.StringReplace(entry.FullName, "\\", "/");
						if (!SBStrUtils.__Global.StringStartsWith(path, "/")) path = "/" + path;
						server.ProtectedResources.Add(path);
					}
				}
			}
			if (clientAuth == 0) {
				server.ClientAuthentication = false;
			} else {
				server.ClientAuthentication = true;
				if (clientAuth == 1)
					server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
				else
					server.AuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
			}
			NotifyInternalObject(0, "SAMLSPServer.BeforeStartServer.SAMLSPServer", server);
			// In offline mode the server is configured but never activated; activation failures
			// are raised again with their cause.
			if (!offlineMode) {
				try {
					server.Active = true;
				} catch (Exception e) {
					Errors.Raise(e, "Failed to start the server");
				}
			}
		}

		/// <summary>
		/// The storages are cleared even when deactivation fails, so the next Start refills them
		/// from the holders.
		/// </summary>
		public void Stop() {
			try {
				if (server.Active) {
					try {
						server.Active = false;
					} catch (Exception e) {
						Errors.Raise(e, "Failed to stop the server");
					}
				}
			} finally {
				serverCertStorage.Clear();
				signingChainStorage.Clear();
			}
		}

		/// <summary>
		/// Kind 5 selects the single sign-on list, and an idpServiceIndex with no matching entry
		/// raises. The library may replace the session ID; ProcessingCompleted reports the returned
		/// ID along with the output decoded as UTF-8. The result code is both fired and returned.
		/// </summary>
		public int InitiateAuth(long connectionId, string session, int idpServiceIndex, string relayState, string requestParams, string context) {
			byte[] output = null;
			int serviceIndex = FindServiceIndex(5, idpServiceIndex);
			if (serviceIndex < 0) Rtl.RaiseError(30408716, "Could not find appropriate IdP SSO service in the list");
			string sessionId = session;
			bool redirect = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult result = server.InitiateAuth(connectionId, ref sessionId, serviceIndex, relayState, requestParams, ref output, ref redirect);
			int code = ProcessingResultToInt(result);
			FireProcessingCompleted(connectionId, sessionId, context, code, SBStrUtils.__Global.UTF8ToStr(output), redirect);
			return code;
		}

		/// <summary>
		/// Same flow as InitiateAuth but with kind 2. Only the Value field of the formatted name ID
		/// is sent to the library.
		/// </summary>
		public int InitiateLogout(long connectionId, string session, int idpServiceIndex, string nameId, string sessionIndex, string relayState, string context) {
			byte[] output = null;
			int serviceIndex = FindServiceIndex(2, idpServiceIndex);
			if (serviceIndex < 0) Rtl.RaiseError(30408716, "Could not find appropriate IdP SLO service in the list");
			string nameIdValue = NameIDUtils.ExtractField(nameId, "Value");
			string sessionId = session;
			bool redirect = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult result = server.InitiateLogout(connectionId, ref sessionId, serviceIndex, relayState, nameIdValue, sessionIndex, ref output, ref redirect);
			int code = ProcessingResultToInt(result);
			FireProcessingCompleted(connectionId, sessionId, context, code, SBStrUtils.__Global.UTF8ToStr(output), redirect);
			return code;
		}

		public int InitiateArtifactResolve(long connectionId, string session, int idpServiceIndex, string artifact, string context) => 6;

		public int InitiateAttributeQuery(long connectionId, string session, int idpServiceIndex, string nameId, string nameIdFormat,
			string attributes, string sessionIndex, string relayState, string context) => 6;

		public int ProcessArtifact(long connectionId, string session, string request, string context) => 6;

		public int ProcessArtifactResolveRequest(long connectionId, string session, string request, string context) => 6;

		/// <summary>
		/// The assertion text goes to the library as UTF-8 bytes, and completion is reported as in
		/// InitiateAuth.
		/// </summary>
		public int ProcessAssertion(long connectionId, string session, string assertion, string context) {
			byte[] output = null;
			string sessionId = session;
			bool redirect = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult result = server.ProcessAssertion(connectionId, ref sessionId, SBStrUtils.__Global.StrToUTF8(assertion), ref output, ref redirect);
			int code = ProcessingResultToInt(result);
			FireProcessingCompleted(connectionId, sessionId, context, code, SBStrUtils.__Global.UTF8ToStr(output), redirect);
			return code;
		}

		/// <summary>
		/// The request text goes to the library as UTF-8 bytes, and completion is reported as in
		/// InitiateAuth.
		/// </summary>
		public int ProcessLogoutRequest(long connectionId, string session, string request, string context) {
			byte[] output = null;
			string sessionId = session;
			bool redirect = false;
			SBXMLSAMLCommon.TSBSAMLRequestProcessingResult result = server.ProcessLogoutRequest(connectionId, ref sessionId, SBStrUtils.__Global.StrToUTF8(request), ref output, ref redirect);
			int code = ProcessingResultToInt(result);
			FireProcessingCompleted(connectionId, sessionId, context, code, SBStrUtils.__Global.UTF8ToStr(output), redirect);
			return code;
		}

		/// <summary>
		/// Requires an active server. The previous client info is freed and replaced, and the
		/// client certificates are rebuilt from the connection's certificate storage. Both
		/// temporary objects are freed even on failure.
		/// </summary>
		public void LoadClientInfo(long connectionId) {
			CheckActive();
			SBSSLServer.TElSimpleSSLServerConnectionInfo info = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
			SBCustomCertStorage.TElMemoryCertStorage certs = new SBCustomCertStorage.TElMemoryCertStorage();
			try {
				server.GetConnectionInfo((int)connectionId, info, certs);
				if (clientInfo != null)
					FreeObject(ref clientInfo);
				clientInfo = new ClientConnectionInfo(connectionId, info.Address, info.Port);
				clientInfo.SetConnectionInfo(info.ConnectionInfo);
				clientCerts.Clear();
				for (int i = 0; i < certs.Count; i++) {
					SBX509.TElX509Certificate cert = certs[i];
					byte[] data = cert.SaveToBuffer("", 1);
					Certificate item = new Certificate(data, 0, data != null ? data.Length : 0);
					clientCerts.Add(item);
				}
			} finally {
				FreeObject(ref certs);
				FreeObject(ref info);
			}
		}

		/// <summary>
		/// Each client line ends with CRLF, the last one included; with no clients, the result is
		/// empty.
		/// </summary>
		public string ListClients() {
			string result = "";
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			try {
				server.ListClients(list);
				for (int i = 0; i < list.Count; i++)
					result = result + list[i] + "\r\n";
			} finally {
				FreeObject(ref list);
			}
			return result;
		}

		/// <summary>
		/// Requires an active server. The connection ID is narrowed to int, and library failures
		/// are raised again with a disconnect message.
		/// </summary>
		public bool DropClient(long connectionId, bool graceful) {
			CheckActive();
			bool result;
			try {
				result = server.CloseClient((int)connectionId, graceful);
			} catch (Exception e) {
				result = false;
				Errors.Raise(e, "Disconnect failed");
			}
			return result;
		}

		/// <summary>
		/// Custom headers are searched first for a line starting with "Name: ". If none matches, an
		/// empty name returns the raw header block, and well-known names, compared lowercased, map
		/// to request fields. Any other name falls back to GetHeaderByName. A "Content-Type"
		/// missing from the custom headers returns request.ContentType. An unknown connection or a
		/// non-SP thread yields an empty string.
		/// </summary>
		public string GetRequestHeader(long connectionId, string headerName) {
			if (!server.Active && !offlineMode) Rtl.RaiseError(1048579, "The server is not active");
			string result = "";
			try {
				SBTCPServer.TElTCPServerClientThread client = server.GetClientThreadByID((int)connectionId);
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = client as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
				if (spThread != null && spThread.ServiceProvider.CurrentRequest != null) {
					SBHTTPSServer.TElHTTPServerRequestParams request = spThread.ServiceProvider.CurrentRequest;
					SBStringList.TElStringList headers = request.CustomHeaders;
					bool found = false;
					string prefix = headerName + ": ";
					for (int i = 0; i < headers.Count; i++) {
						if (Rtl.IndexOf(headers[i], prefix) == Rtl.FirstIndex()) {
							result = Rtl.SubstringFrom(headers[i], prefix.Length + Rtl.FirstIndex());
							found = true;
							break;
						}
					}
					if (!found) {
						string key = Rtl.ToLower(headerName);
						if (SBStrUtils.__Global.StringIsEmpty(headerName)) result = request.RawHeaders;
						else if (SBStrUtils.__Global.StringEquals(key, "content-length")) result = Rtl.Int64ToStr(request.ContentLength);
						else if (SBStrUtils.__Global.StringEquals(key, "content-range-start")) result = Rtl.Int64ToStr(request.ContentRangeStart);
						else if (SBStrUtils.__Global.StringEquals(key, "content-range-end")) result = Rtl.Int64ToStr(request.ContentRangeEnd);
						else if (SBStrUtils.__Global.StringEquals(key, "content-range-fullsize")) result = Rtl.Int64ToStr(request.ContentRangeFullSize);
						else if (SBStrUtils.__Global.StringEquals(key, "content-type")) result = request.ContentType;
						else if (SBStrUtils.__Global.StringEquals(key, "custom")) result = request.CustomHeaders.Text;
						else if (SBStrUtils.__Global.StringEquals(key, "cookies") || SBStrUtils.__Global.StringEquals(key, "cookie")) result = request.Cookies.Text;
						else if (SBStrUtils.__Global.StringEquals(key, "date")) result = SBDateUtils.__Global.DateTimeToUTCTime(request.Date, true);
						else if (SBStrUtils.__Global.StringEquals(key, "accept")) result = request.Accept;
						else if (SBStrUtils.__Global.StringEquals(key, "accept-charset")) result = request.AcceptCharset;
						else if (SBStrUtils.__Global.StringEquals(key, "accept-language")) result = request.AcceptLanguage;
						else if (SBStrUtils.__Global.StringEquals(key, "authorization")) result = request.Authorization;
						else if (SBStrUtils.__Global.StringEquals(key, "connection")) result = request.Connection;
						else if (SBStrUtils.__Global.StringEquals(key, "if-match")) result = request.IfMatch;
						else if (SBStrUtils.__Global.StringEquals(key, "if-modified-since")) result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfModifiedSince, true);
						else if (SBStrUtils.__Global.StringEquals(key, "if-none-match")) result = request.IfNoneMatch;
						else if (SBStrUtils.__Global.StringEquals(key, "if-unmodified-since")) result = SBDateUtils.__Global.DateTimeToUTCTime(request.IfUnmodifiedSince, true);
						else if (SBStrUtils.__Global.StringEquals(key, "from")) result = request.From;
						else if (SBStrUtils.__Global.StringEquals(key, "referer")) result = request.Referer;
						else if (SBStrUtils.__Global.StringEquals(key, "user-agent")) result = request.UserAgent;
						else if (SBStrUtils.__Global.StringEquals(key, "host")) result = request.Host;
						else result = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(request.CustomHeaders, headerName);
					}
				}
			} catch (Exception e) {
				Errors.Raise(e, "Failed to read the response data");
			}
			return result;
		}

		/// <summary>
		/// Only the custom response headers are searched; the result is empty when no line starts
		/// with "Name: ".
		/// </summary>
		public string GetResponseHeader(long connectionId, string headerName) {
			if (!server.Active && !offlineMode) Rtl.RaiseError(1048579, "The server is not active");
			string result = "";
			try {
				SBTCPServer.TElTCPServerClientThread client = server.GetClientThreadByID((int)connectionId);
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = client as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
				if (spThread != null && spThread.ServiceProvider.CurrentResponse != null) {
					SBStringList.TElStringList headers = spThread.ServiceProvider.CurrentResponse.CustomHeaders;
					string prefix = headerName + ": ";
					for (int i = 0; i < headers.Count; i++) {
						if (Rtl.IndexOf(headers[i], prefix) == Rtl.FirstIndex()) {
							result = Rtl.SubstringFrom(headers[i], prefix.Length + Rtl.FirstIndex());
							break;
						}
					}
				}
			} catch (Exception e) {
				Errors.Raise(e, "Failed to read the response data");
			}
			return result;
		}

		/// <summary>
		/// Replaces the first line starting with "Name: " or, when none exists, appends "Name:
		/// value".
		/// </summary>
		public void SetResponseHeader(long connectionId, string headerName, string value) {
			if (!server.Active && !offlineMode) Rtl.RaiseError(1048579, "The server is not active");
			try {
				SBTCPServer.TElTCPServerClientThread client = server.GetClientThreadByID((int)connectionId);
				SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread spThread = client as SBSAMLServiceProvider.TElSimpleSAMLSPServerSessionThread;
				if (spThread != null && spThread.ServiceProvider.CurrentResponse != null) {
					SBStringList.TElStringList headers = spThread.ServiceProvider.CurrentResponse.CustomHeaders;
					bool found = false;
					string prefix = headerName + ": ";
					for (int i = 0; i < headers.Count; i++) {
						if (Rtl.IndexOf(headers[i], prefix) == Rtl.FirstIndex()) {
							headers[i] = prefix + value;
							found = true;
							break;
						}
					}
					if (!found) headers.Add(prefix + value);
				}
			} catch (Exception e) {
				Errors.Raise(e, "Failed to write the response data");
			}
		}

		/// <summary>
		/// Returns the same list as GetSigningChain.
		/// </summary>
		public CertificateList GetSigningCertificates() {
			return GetSigningChain();
		}

		public override Config.Converter GetConverter() => SAMLServiceProvider.Factory.Instance;

		/// <summary>
		/// The static constructor creates one shared instance, which also serves as this class's
		/// config converter.
		/// </summary>
		public class Factory : ComponentImpl.FactoryBase {
			internal static readonly Factory Instance;

			public Factory() {
			}

			public override Type GetImplType() => typeof(SAMLServiceProvider);

			static Factory() {
				Instance = new Factory();
			}

			public override object CreateInstance(object owner, object data) => new SAMLServiceProvider(owner, data);

			public override void Load() => base.Load();

			public override void Unload() => base.Unload();
		}
	}
}

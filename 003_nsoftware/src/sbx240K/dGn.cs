/*
 * Wraps a SAML identity provider server: the class owns a TElSimpleSAMLIdPServer together with the
 * session manager, password auth source, artifact storage, certificate holders, and user and
 * service provider lists that the server relies on, and turns the server's callbacks into calls on
 * an optional event sink. The constructor builds the shared objects, and InternalInitialize
 * creates and wires a fresh server; ve repeats that reset. Settings made through the setters and
 * the named-property methods reach the server when Jr starts it: certificate holders are copied
 * into cert storages, UpdateSSLServer assigns certificates and the key, FillSPs builds service
 * provider and own endpoint records, and the listener is then activated unless offline mode is on.
 * Per-request helpers look up sessions, headers and data buffers by connection id, and Jb stops
 * the server and clears the storages.
 */
using System;
using System.Collections;
using SBBaseClasses;
using SBCustomCertStorage;
using SBCustomFSAdapter;
using SBDiskFSAdapter;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBPublicKeyCrypto;
using SBSAMLIdentityProvider;
using SBSSLServer;
using SBSocket;
using SBStringList;
using SBTCPServer;
using SBX509;
using SBXMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLMetadata;
using SBXMLSAMLProtocol;
using SBXMLSec;
using SBXMLSig;
namespace sbx240K
{
	public class dGn : dti
	{
		/// <summary>
		/// Set only when the constructor's owner is a dGB. The forwarding handlers test it for
		/// null, and when it is missing most of them leave their ref arguments as the server passed
		/// them.
		/// </summary>
		protected dGB eventSink;
		/// <summary>
		/// Serves resource requests that are not custom responses straight from disk. Jr requires
		/// its BasePath to be non-empty unless offline mode is on.
		/// </summary>
		protected TElDiskFileSystemAdapter fileSystem;
		/// <summary>
		/// Buffers exchanged with the sink during custom resource reads and writes. Each call
		/// passes a connection id and a name (the dtO's v or a file name), and the resource
		/// handlers call Yr on that pair after the sink event.
		/// </summary>
		protected zB dataBuffers;
		/// <summary>
		/// Replaced on every InternalInitialize. The previous instance goes through Qe.G first, and
		/// the new one gets the shared session manager, auth source and artifact storage.
		/// </summary>
		protected TElSimpleSAMLIdPServer server;
		/// <summary>
		/// Created once as a TElMemorySessionManager and only cleared on reset, so Yi and q can
		/// cast it to that type for the stick-around and ref-count properties.
		/// </summary>
		protected TElCustomSessionManager sessionManager;
		protected TElSAMLIDPCustomAuthSource authSource;
		protected TElCustomArtifactStorage artifactStorage;
		/// <summary>
		/// Each certificate list and certificate comes as a holder/field pair. The holder is
		/// created once in the constructor, while the public field is either null or points at the
		/// holder, which tells getters and UpdateSSLServer whether a value was set.
		/// </summary>
		protected ddH trustedCertsHolder;
		protected ddH trustedCerts;
		/// <summary>
		/// Filled from trustedCertsHolder in Jr only when that holder has entries, then given to
		/// the server as CertStorage, and cleared again in Jb.
		/// </summary>
		protected TElMemoryCertStorage trustedCertStorage;
		/// <summary>
		/// Signing chain pair. Jr copies a non-empty holder into signingChainStorage for the
		/// server's SigningCertStorage.
		/// </summary>
		protected ddH signingChainHolder;
		protected ddH signingChain;
		protected TElMemoryCertStorage signingChainStorage;
		/// <summary>
		/// The signing, encryption, metadata-signing and confirmation certificates follow the same
		/// pair rule. UpdateSSLServer reads a holder only when its field is set.
		/// </summary>
		protected ddf signingCertHolder;
		protected ddf signingCert;
		protected ddf encryptionCertHolder;
		protected ddf encryptionCert;
		protected ddf metaSigningCertHolder;
		protected ddf metaSigningCert;
		protected ddf confirmationCertHolder;
		protected ddf confirmationCert;
		/// <summary>
		/// Local user list. FillSPs feeds each user into authSource, and
		/// OnAuthSourceValidateCredentialHandler checks credentials against it.
		/// </summary>
		protected dHd users;
		/// <summary>
		/// Registered service provider entries, kept beside the server's own list. P requires both
		/// lists to have the same count before it adds one.
		/// </summary>
		protected dtn serviceProviders;
		/// <summary>
		/// When true, Jr neither checks the base path nor activates the listener, and the header
		/// methods LU, Li and YK work while the server is inactive.
		/// </summary>
		protected bool offlineMode;
		protected string tempPath;
		protected bool dualStack;
		/// <summary>
		/// Read by Jr: 0 turns client authentication off, 1 requests a client certificate, and any
		/// other value requires one.
		/// </summary>
		protected int clientAuthentication;
		protected @as socketSettings;
		protected au tlsSettings;
		protected ddJ auxSettings;
		/// <summary>
		/// Organization and contact fields, used only when metadata is prepared. LR,
		/// d(string,string) and the named properties read and write them, and InternalInitialize
		/// does not reset them.
		/// </summary>
		protected string organizationName;
		protected string organizationDisplayName;
		protected string organizationURL;
		protected string organizationLang;
		/// <summary>
		/// Key=value items parsed into one ContactPerson element in OnServerMetadataPrepared.
		/// </summary>
		protected string contactPerson;
		/// <summary>
		/// Snapshot built by the last Lf call; each call replaces it.
		/// </summary>
		protected zK connectionInfo;
		/// <summary>
		/// Client certificate chain of the connection last passed to Lf, rebuilt by each call.
		/// </summary>
		protected ddH clientChain;
		/// <summary>
		/// Signing key pair that follows the holder/field rule. UpdateSSLServer uses it only when
		/// its q is a TElPublicKeyMaterial.
		/// </summary>
		protected nH signingKeyHolder;
		protected nH signingKey;
		/// <summary>
		/// Resets the instance to a fresh state and builds a new server. The constructor calls it
		/// while server is still null, and ve calls it on an existing instance. The shared objects
		/// (session manager, auth source, artifact storage, holders, storages) are cleared rather
		/// than recreated, so any references to them stay valid, and the session manager, auth
		/// source and artifact storage are attached to the new server.
		/// </summary>
		private void InternalInitialize()
		{
			dGn self = this;
			// Clearing happens before the server is rebuilt, so the new server never starts with
			// sessions, artifacts or credentials from the previous configuration.
			sessionManager.Clear();
			authSource.Clear();
			artifactStorage.Clear();
			dataBuffers.F();
			trustedCertsHolder.Clear();
			trustedCerts = null;
			trustedCertStorage.Clear();
			signingChainHolder.Clear();
			signingChain = null;
			signingChainStorage.Clear();
			// Passing null to the certificate and key setters invalidates any held certificate and
			// nulls the public field. On the first call server is still null. d touches server
			// only when the value differs from metaSigningCert, and that field is null right after
			// the constructor, so the access is skipped.
			self.y((ddf)null);
			self.P((ddf)null);
			self.d((ddf)null);
			self.c((ddf)null);
			self.Lk(null);
			users.Clear();
			serviceProviders.Clear();
			clientChain.Clear();
			connectionInfo = null;
			// If a previous server exists, it goes through Qe.G before the reference is
			// overwritten.
			if (server != null)
			{
				object sbLocalObj;
				{
					sbLocalObj = server;
					Qe.G(ref sbLocalObj);
					server = (TElSimpleSAMLIdPServer)sbLocalObj;
				}
			}
			server = new TElSimpleSAMLIdPServer();
			server.SessionManager = sessionManager;
			server.AuthSource = authSource;
			server.ArtifactStorage = artifactStorage;
			server.OnAccept += OnServerAcceptHandler;
			server.OnConnect += OnServerConnectHandler;
			server.OnDisconnect += OnServerDisconnectHandler;
			server.OnSSLError += OnServerSSLErrorHandler;
			// The create and destroy events both go to the same handler, which tells them apart by
			// the session's stage.
			server.OnSessionCreate += OnServerSessionCreateHandler;
			server.OnSessionDestroy += OnServerSessionCreateHandler;
			server.OnMetadataPrepared += OnServerMetadataPrepared;
			// Both binding XML events resolve by delegate signature to the bodiless overloads of
			// OnBindingXMLHandler, so binding XML is neither reported nor altered.
			server.OnBindingXMLPrepared += OnBindingXMLHandler;
			server.OnBindingXMLReceived += OnBindingXMLHandler;
			server.OnVerifyCredentials += OnVerifyCredentialsHandler;
			server.OnListeningStarted += OnServerListeningStartedHandler;
			server.OnListeningStopped += OnServerListeningStoppedHandler;
			server.OnException += OnServerExceptionHandler;
			server.OnSAMLMessageReceived += OnServerSAMLMessageReceivedHandler;
			server.OnSAMLMessagePrepared += OnServerSAMLMessagePreparedHandler;
			server.OnSessionInfoNeeded += OnServerSessionInfoNeededHandler;
			server.OnSaveSessionState += OnServerSaveSessionStateHandler;
			server.OnRetrieveSessionState += OnServerRetrieveSessionStateHandler;
			server.OnChangeSessionStage += OnServerChangeSessionStageHandler;
			server.OnLoginFormPrepared += OnServerLoginFormPreparedHandler;
			server.OnAssertionPrepared += OnServerAssertionPreparedHandler;
			server.OnAuthnRequestReceived += OnServerAuthnRequestReceivedHandler;
			server.OnLoginFormReceived += OnServerLoginFormReceivedHandler;
			server.OnChooseAuthnContext += OnServerChooseAuthnContextHandler;
			server.OnAuthnContextAttemptFailed += OnServerAuthnContextAttemptFailedHandler;
			server.OnAuthnContextAttemptSucceeded += OnServerAuthnContextAttemptSucceededHandler;
			server.OnLogoutRequestReceived += OnServerLogoutRequestReceivedHandler;
			server.OnLogoutResponsePrepared += OnServerLogoutResponsePreparedHandler;
			server.OnLogoutCompleted += OnServerLogoutCompletedHandler;
			server.OnSignatureHandlerPrepared += OnServerSignatureHandlerPreparedHandler;
			server.OnRedirectSignatureFound += OnServerRedirectSignatureFoundHandler;
			server.OnRedirectSignatureValidated += OnServerRedirectSignatureValidatedHandler;
			server.OnResourceRequested += OnServerResourceRequestedHandler;
			server.OnResourceOpen += OnServerResourceOpenHandler;
			server.OnResourceRead += OnServerResourceReadHandler;
			server.OnResourceWrite += OnServerResourceWriteHandler;
			server.OnResourceClose += OnServerResourceCloseHandler;
			server.OnServiceProviderInfoUpdate += OnServerSPInfoUpdateHandler;
			server.OnError += OnServerErrorHandler;
			// The settings objects and the simple flags return to their defaults.
			// clientAuthentication and the organization fields keep their values.
			socketSettings.dH();
			tlsSettings.LW();
			auxSettings.J();
			offlineMode = false;
			tempPath = "";
			dualStack = false;
		}
		/// <summary>
		/// Lets the sink veto a new socket. The accept flag goes out in a holder, and the value
		/// read back replaces the ref argument.
		/// </summary>
		protected void OnServerAcceptHandler(object e, TElSocket sbLocalSocket, ref bool sbLocalAccept)
		{
			if (eventSink != null)
			{
				var sbLocalAcceptArr = Qe.vq(sbLocalAccept);
				eventSink.FireAccept(sbLocalSocket.RemoteIPAddress, sbLocalSocket.Port, sbLocalAcceptArr);
				sbLocalAccept = Qe.vj(sbLocalAcceptArr);
			}
		}
		protected void OnServerConnectHandler(object e, long sbLocalConnectionId, TElSocket sbLocalSocket)
		{
			if (eventSink != null)
				eventSink.FireConnect(sbLocalConnectionId, sbLocalSocket.RemoteIPAddress, sbLocalSocket.Port);
		}
		/// <summary>
		/// Only IdP session threads supply a connection id here. Any other sender reports -1, the
		/// value used throughout the class for an unknown connection.
		/// </summary>
		protected void OnServerDisconnectHandler(object e)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLIdPServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLIdPServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				eventSink.FireDisconnect(sbLocalConnectionId);
			}
		}
		/// <summary>
		/// Forwards the resource check with the connection id and session, which are -1 and empty
		/// for other senders. The three flags and the permission value are copied into holders, and
		/// the HTTP method is sent as its text name. Whatever the sink leaves in each holder is
		/// written back to the ref arguments.
		/// </summary>
		protected void OnServerResourceRequestedHandler(object e, string sbLocalURL, TSBHTTPMethod sbLocalRequestMethod, ref bool sbLocalFileExists, ref bool sbLocalIsDirectory, ref bool sbLocalCanWrite, ref int sbLocalUserCanDo)
		{
			dGn self = this;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				var sbLocalFileExistsArr = Qe.vq(sbLocalFileExists);
				var sbLocalIsDirectoryArr = Qe.vq(sbLocalIsDirectory);
				var sbLocalCanWriteArr = Qe.vq(sbLocalCanWrite);
				var sbLocalUserCanDoArr = Qe.vX(sbLocalUserCanDo);
				eventSink.FireResourceRequest(sbLocalConnectionId, sbLocalSession, sbLocalURL, SBHTTPSCommon.__Global.GetHTTPMethodString(sbLocalRequestMethod), sbLocalFileExistsArr, sbLocalIsDirectoryArr, sbLocalCanWriteArr, sbLocalUserCanDoArr);
				sbLocalFileExists = Qe.vj(sbLocalFileExistsArr);
				sbLocalIsDirectory = Qe.vj(sbLocalIsDirectoryArr);
				sbLocalCanWrite = Qe.vj(sbLocalCanWriteArr);
				sbLocalUserCanDo = Qe.vt(sbLocalUserCanDoArr);
			}
		}
		/// <summary>
		/// Opens the stream object that the server later passes to the read, write and close
		/// handlers. Custom-response threads get an in-memory dtO if the sink agrees, and other IdP
		/// threads get a disk file from fileSystem. With no sink, or with a sender that is not an
		/// IdP session thread, the ref argument is left as it came in.
		/// </summary>
		protected void OnServerResourceOpenHandler(object e, string sbLocalURL, TSBHTTPMethod sbLocalRequestMethod, ref object sbLocalFileStream)
		{
			dGn self = this;
			object sbLocalNewFs = null;
			if (eventSink != null && e is TElSimpleSAMLIdPServerSessionThread)
			{
				long sbLocalConnectionId = ((TElSimpleSAMLIdPServerSessionThread)e).ConnectionId;
				string sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
				if (((TElSimpleSAMLIdPServerSessionThread)e).CustomResponse)
				{
					// The process flag starts at 1. The sink keeps it at 1 to serve the resource
					// itself; any other value yields a null stream.
					int[] sbLocalProcess = Qe.vX(1);
					string[] sbLocalStream = Qe.vN("");
					eventSink.FireResourceOpen(sbLocalConnectionId, sbLocalSession, sbLocalURL, SBHTTPSCommon.__Global.GetHTTPMethodString(sbLocalRequestMethod), sbLocalProcess, sbLocalStream);
					if (Qe.vt(sbLocalProcess) == 1)
					{
						string sbLocalStreamVal = Qe.va(sbLocalStream);
						// The dtO carries the URL, the session, the method and the sink's string
						// v, which later keys dataBuffers. gcp starts false; the read handler sets
						// it once the sink has no more data.
						dtO sbLocalFS = new dtO();
						sbLocalFS.C = sbLocalURL;
						sbLocalFS.Y = sbLocalSession;
						sbLocalFS.gco = sbLocalRequestMethod;
						sbLocalFS.gcp = false;
						sbLocalFS.v = sbLocalStreamVal;
						sbLocalFileStream = sbLocalFS;
					}
					else
						sbLocalFileStream = null;
				}
				else
				{
					int sbLocalFileShareMode;
					// Mode 23 is used only for POST or PUT, and only when the provider allows
					// writing. Every other request is opened with mode 1. ssmDenyWrite applies in
					// both cases.
					if ((sbLocalRequestMethod == TSBHTTPMethod.hmPost || sbLocalRequestMethod == TSBHTTPMethod.hmPut) && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.AllowWriting)
						sbLocalFileShareMode = 23;
					else
						sbLocalFileShareMode = 1;
					// A non-zero result from FileOpen hands the server a null stream.
					int sbLocalResult = fileSystem.FileOpen(sbLocalURL, (uint)sbLocalFileShareMode, TSBFileShareMode.ssmDenyWrite, ref sbLocalNewFs);
					if (sbLocalResult != 0)
						sbLocalFileStream = null;
					else
						sbLocalFileStream = sbLocalNewFs;
				}
			}
		}
		/// <summary>
		/// Fills the server's buffer for one read. sbLocalRead comes in as the requested size and
		/// goes out as the byte count, where 0 ends the transfer. Custom streams are served from
		/// the dtO's leftover bytes first and only then from a new ResourceRead event. Disk streams
		/// read straight from fileSystem.
		/// </summary>
		protected void OnServerResourceReadHandler(object e, object sbLocalFileStream, ref byte[] sbLocalBuffer, ref int sbLocalRead)
		{
			dGn self = this;
			int sbLocalResult = 0;
			if (eventSink != null && e is TElSimpleSAMLIdPServerSessionThread)
			{
				long sbLocalConnectionId = ((TElSimpleSAMLIdPServerSessionThread)e).ConnectionId;
				string sbLocalSession = self.GetSessionID((TElSimpleSAMLServerSessionThread)(e as TElSimpleSAMLIdPServerSessionThread));
				// A custom-response thread whose stream is not a dtO falls through to the disk
				// read below.
				if (((TElSimpleSAMLIdPServerSessionThread)e).CustomResponse && sbLocalFileStream is dtO)
				{
					dtO sbLocalFS = sbLocalFileStream as dtO;
					// gcq holds bytes the sink supplied that did not fit into an earlier buffer. A
					// null gcq counts as empty.
					byte[] sbLocalData = sbLocalFS.gcq;
					int sbLocalLen;
					if (sbLocalData != null)
						sbLocalLen = sbLocalData.Length;
					else
						sbLocalLen = 0;
					// Leftover bytes are served before the sink is asked again. Example: with 10
					// bytes left and room for 4, the code copies 4 and keeps the other 6 in gcq
					// for the next read.
					if (sbLocalLen > 0)
					{
						int sbLocalWritten = (int)SBUtils.__Global.Min((long)sbLocalLen, (long)sbLocalRead);
						sbLocalRead = sbLocalWritten;
						Qe.n(sbLocalFS.gcq, 0, sbLocalBuffer, 0, sbLocalWritten);
						sbLocalFS.gcq = Qe.X(sbLocalFS.gcq, sbLocalWritten, sbLocalLen - sbLocalWritten);
					}
					else if (sbLocalFS.gcp)
					{
						// Once the sink has run out of data, every further read returns 0 without
						// firing the event again.
						sbLocalRead = 0;
					}
					else
					{
						try
						{
							// The sink gets the requested size and a continue flag preset to 1.
							// Clearing the flag ends the stream; keeping it means data has been
							// stored under this connection id and v.
							int[] sbLocalContinue = Qe.vX(1);
							eventSink.FireResourceRead(sbLocalConnectionId, sbLocalSession, sbLocalFS.v, sbLocalRead, sbLocalContinue);
							if (Qe.vt(sbLocalContinue) == 1)
							{
								// The data comes from dataBuffers under the same connection id and
								// v that YH stores with dataBuffers.d.
								byte[] sbLocalMoreData = dataBuffers.Yf(sbLocalConnectionId, sbLocalFS.v);
								int sbLocalMoreLen;
								if (sbLocalMoreData != null)
									sbLocalMoreLen = sbLocalMoreData.Length;
								else
									sbLocalMoreLen = 0;
								// Continuing with no data counts as end of stream. gcp is set so
								// that later reads stop without another event.
								if (sbLocalMoreLen == 0)
								{
									sbLocalFS.gcp = true;
									sbLocalRead = 0;
								}
								else
								{
									// As with leftovers, at most the requested size is copied and
									// the rest is kept. Example: 100 bytes with room for 64
									// returns 64 and keeps 36 in gcq.
									int sbLocalWritten = (int)SBUtils.__Global.Min((long)sbLocalMoreLen, (long)sbLocalRead);
									sbLocalRead = sbLocalWritten;
									SBBufferUtils.__Global.SBMove(sbLocalMoreData, 0, sbLocalBuffer, 0, sbLocalWritten);
									sbLocalFS.gcq = Qe.X(sbLocalMoreData, sbLocalWritten, sbLocalMoreLen - sbLocalWritten);
								}
							}
							else
								sbLocalRead = 0;
						}
						finally
						{
							// dataBuffers.Yr runs for this key whether the event completed or
							// threw.
							dataBuffers.Yr(sbLocalConnectionId, sbLocalFS.v);
						}
					}
				}
				else
				{
					// For disk streams, a non-zero result from FileRead turns the count into 0,
					// which ends the transfer.
					object sbLocalFs = sbLocalFileStream;
					sbLocalRead = fileSystem.FileRead(sbLocalFs, sbLocalBuffer, 0, sbLocalRead, ref sbLocalResult);
					if (sbLocalResult != 0)
						sbLocalRead = 0;
				}
			}
		}
		/// <summary>
		/// Receives one chunk of the request body. Custom streams hand the chunk to the sink
		/// through dataBuffers for the length of a ResourceWrite event. Disk streams append it to
		/// the file.
		/// </summary>
		protected void OnServerResourceWriteHandler(object e, object sbLocalFileStream, byte[] sbLocalBuffer)
		{
			dGn self = this;
			int sbLocalResult = 0;
			if (eventSink != null && e is TElSimpleSAMLIdPServerSessionThread)
			{
				long sbLocalConnectionId = ((TElSimpleSAMLIdPServerSessionThread)e).ConnectionId;
				string sbLocalSession = self.GetSessionID((TElSimpleSAMLServerSessionThread)(e as TElSimpleSAMLIdPServerSessionThread));
				if (((TElSimpleSAMLIdPServerSessionThread)e).CustomResponse && sbLocalFileStream is dtO)
				{
					dtO sbLocalFS = sbLocalFileStream as dtO;
					// The chunk is stored under the connection id and v before the event, so the
					// sink can read it during FireResourceWrite; Yr is called on that key in the
					// finally block.
					dataBuffers.d(sbLocalConnectionId, sbLocalFS.v, sbLocalBuffer);
					try
					{
						int[] sbLocalContinue = Qe.vX(1);
						eventSink.FireResourceWrite(sbLocalConnectionId, sbLocalSession, sbLocalFS.v, sbLocalContinue);
					}
					finally
					{
						dataBuffers.Yr(sbLocalConnectionId, sbLocalFS.v);
					}
				}
				else
				{
					object sbLocalFs = sbLocalFileStream;
					// Each chunk is written at the end of the file, and the position then moves
					// back to the start. Successive writes therefore append, and a later read
					// starts at offset 0. A null buffer writes 0 bytes.
					fileSystem.FileSeek(sbLocalFs, 0L, TSBFileSeekOrigin.sfsoEnd);
					fileSystem.FileWrite(sbLocalFs, sbLocalBuffer, 0, sbLocalBuffer != null ? sbLocalBuffer.Length : 0, ref sbLocalResult);
					fileSystem.FileSeek(sbLocalFs, 0L, TSBFileSeekOrigin.sfsoBegin);
				}
			}
		}
		/// <summary>
		/// Ends a stream opened by OnServerResourceOpenHandler. For a custom dtO the sink is told
		/// first and the dtO then goes through Qe.G; a disk stream is closed through fileSystem.
		/// </summary>
		protected void OnServerResourceCloseHandler(object e, object sbLocalFileStream)
		{
			dGn self = this;
			if (eventSink != null && e is TElSimpleSAMLIdPServerSessionThread)
			{
				long sbLocalConnectionId = ((TElSimpleSAMLIdPServerSessionThread)e).ConnectionId;
				string sbLocalSession = self.GetSessionID((TElSimpleSAMLServerSessionThread)(e as TElSimpleSAMLIdPServerSessionThread));
				if (((TElSimpleSAMLIdPServerSessionThread)e).CustomResponse && sbLocalFileStream is dtO)
				{
					dtO sbLocalFS = sbLocalFileStream as dtO;
					eventSink.FireResourceClose(sbLocalConnectionId, sbLocalSession, sbLocalFS.v);
					object sbLocalObj = sbLocalFS;
					Qe.G(ref sbLocalObj);
					sbLocalFS = (dtO)sbLocalObj;
					sbLocalFS = null;
				}
				else
					fileSystem.FileClose(sbLocalFileStream);
			}
		}
		/// <summary>
		/// Supplies an encryption certificate for a service provider that has none. The code uses
		/// the first registered entry whose du() equals the EntityID. If that entry's dr() text is
		/// non-empty, gbw is searched for an entry whose fG() matches it, and that entry's fL()
		/// certificate is assigned. A provider with no matching entry or certificate is left
		/// unchanged.
		/// </summary>
		protected void OnServerSPInfoUpdateHandler(object e, TElSAMLServiceProviderInfo sbLocalServiceProvider)
		{
			dGn self = this;
			if (sbLocalServiceProvider.EncryptionCertificate == null)
			{
				// These count-minus-one loops, with a guard and a do/while, visit indexes 0 to
				// Count-1 and do nothing when the list is empty. The same shape appears throughout
				// the class.
				int sbLocalC = self.Jq().get_Count() - 1;
				int sbLocalI = 0;
				if (sbLocalI <= sbLocalC)
				{
					sbLocalC++;
					do
					{
						if (Qe.d(self.Jq().J(sbLocalI).du(), sbLocalServiceProvider.EntityID))
						{
							string sbLocalReg = self.Jq().J(sbLocalI).dr();
							int sbLocalRegLen;
							if ((object)sbLocalReg != null)
								sbLocalRegLen = sbLocalReg.Length;
							else
								sbLocalRegLen = 0;
							// An empty or null dr() skips the certificate search but still ends
							// the outer loop.
							if (sbLocalRegLen > 0)
							{
								int sbLocalJ = gbw.get_Count() - 1;
								int sbLocalK = 0;
								if (sbLocalK <= sbLocalJ)
								{
									sbLocalJ++;
									do
									{
										// The inner break stops at the first gbw match; later
										// matches are ignored.
										if (Qe.d(gbw.E(sbLocalK).fG(), self.Jq().J(sbLocalI).dr()))
										{
											sbLocalServiceProvider.EncryptionCertificate = gbw.E(sbLocalK).fL();
											break;
										}
										sbLocalK++;
									}
									while (sbLocalK != sbLocalJ);
								}
							}
							// Only the first matching registration is examined, whether or not a
							// certificate was found for it.
							break;
						}
						sbLocalI++;
					}
					while (sbLocalI != sbLocalC);
				}
			}
		}
		/// <summary>
		/// TLS errors go to the sink as errors, with the usual connection id and session rules and
		/// an empty message text.
		/// </summary>
		protected void OnServerSSLErrorHandler(object e, int sbLocalErrorCode, bool sbLocalFatal, bool sbLocalRemote)
		{
			dGn self = this;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				eventSink.FireError(sbLocalConnectionId, sbLocalSession, sbLocalErrorCode, sbLocalFatal, sbLocalRemote, "");
			}
		}
		/// <summary>
		/// Same as the TLS error handler, but passes the server's message text.
		/// </summary>
		protected void OnServerErrorHandler(object e, int sbLocalErrorCode, string sbLocalMessage, bool sbLocalFatal, bool sbLocalRemote)
		{
			dGn self = this;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				eventSink.FireError(sbLocalConnectionId, sbLocalSession, sbLocalErrorCode, sbLocalFatal, sbLocalRemote, sbLocalMessage);
			}
		}
		/// <summary>
		/// Handles both session creation and destruction, using the session stage to tell them
		/// apart. Any other stage is not reported. Unlike the other handlers, this one does not
		/// check the thread type for null.
		/// </summary>
		protected void OnServerSessionCreateHandler(object e, TElSAMLSession sbLocalSession)
		{
			if (eventSink == null)
				return ;
			TElSAMLIDPSession sbLocalIDPSession = (object)sbLocalSession as TElSAMLIDPSession;
			TElSimpleSAMLServerSessionThread sbLocalThread = e as TElSimpleSAMLServerSessionThread;
			if (sbLocalIDPSession.Stage == TSBSAMLIDPStage.issAuthnRequestReceived)
				eventSink.FireSessionCreated(sbLocalThread.ConnectionId, sbLocalIDPSession.Session);
			else if (sbLocalIDPSession.Stage == TSBSAMLIDPStage.issLogoutCompleted)
				eventSink.FireSessionDestroyed(sbLocalThread.ConnectionId, sbLocalIDPSession.Session);
		}
		/// <summary>
		/// Adjusts outgoing IdP metadata just before it is sent. Organization and contact data are
		/// added to the EntityDescriptor, signing parameters from k() are applied, and the sink can
		/// then rewrite the whole XML. Only the rewrite step sets sbLocalMetadataChanged; without a
		/// sink the flag keeps the value the server passed in.
		/// </summary>
		protected void OnServerMetadataPrepared(object e, TElSAMLMetadata sbLocalMetadataStorage, ref bool sbLocalMetadataChanged)
		{
			dGn self = this;
			// Any root other than an EntityDescriptor returns at once, which skips the sink step
			// as well.
			if (!((object)sbLocalMetadataStorage.RootElement is TElSAMLEntityDescriptorElement))
				return ;
			TElSAMLEntityDescriptorElement sbLocalEntity = (object)sbLocalMetadataStorage.RootElement as TElSAMLEntityDescriptorElement;
			string sbLocalValue = organizationName;
			int sbLocalValueLen;
			if ((object)sbLocalValue != null)
				sbLocalValueLen = sbLocalValue.Length;
			else
				sbLocalValueLen = 0;
			// The Organization element is created only when organizationName is non-empty. The
			// display name and URL are added inside it only when they are non-empty too, and all
			// three use organizationLang.
			if (sbLocalValueLen > 0)
			{
				sbLocalEntity.Organization = new TElSAMLOrganizationElement();
				TElSAMLOrganizationNameElement sbLocalOrgName = new TElSAMLOrganizationNameElement();
				sbLocalOrgName.Value = organizationName;
				sbLocalOrgName.Lang = organizationLang;
				sbLocalEntity.Organization.OrganizationNames.Add(sbLocalOrgName);
				string sbLocalValue2 = organizationDisplayName;
				int sbLocalValue2Len;
				if ((object)sbLocalValue2 != null)
					sbLocalValue2Len = sbLocalValue2.Length;
				else
					sbLocalValue2Len = 0;
				if (sbLocalValue2Len > 0)
				{
					TElSAMLOrganizationDisplayNameElement sbLocalOrgDispName = new TElSAMLOrganizationDisplayNameElement();
					sbLocalOrgDispName.Value = organizationDisplayName;
					sbLocalOrgDispName.Lang = organizationLang;
					sbLocalEntity.Organization.OrganizationDisplayNames.Add(sbLocalOrgDispName);
				}
				string sbLocalValue3 = organizationURL;
				int sbLocalValue3Len;
				if ((object)sbLocalValue3 != null)
					sbLocalValue3Len = sbLocalValue3.Length;
				else
					sbLocalValue3Len = 0;
				if (sbLocalValue3Len > 0)
				{
					TElSAMLOrganizationURLElement sbLocalOrgURL = new TElSAMLOrganizationURLElement();
					sbLocalOrgURL.Value = organizationURL;
					sbLocalOrgURL.Lang = organizationLang;
					sbLocalEntity.Organization.OrganizationURLs.Add(sbLocalOrgURL);
				}
			}
			// A non-empty contactPerson produces exactly one ContactPerson, whose type starts as
			// other.
			string sbLocalValue4 = contactPerson;
			int sbLocalValue4Len;
			if ((object)sbLocalValue4 != null)
				sbLocalValue4Len = sbLocalValue4.Length;
			else
				sbLocalValue4Len = 0;
			if (sbLocalValue4Len > 0)
			{
				TElSAMLContactPersonElement sbLocalContact = new TElSAMLContactPersonElement();
				sbLocalContact.ContactType = TSBSAMLContactType.sctOther;
				// The items produced by Qe.f from contactPerson and ';' are walked one by one.
				// Empty items are skipped, and an item such as 'type=support' sets ContactType to
				// support.
				string[] sbLocalStrings = Qe.f(contactPerson, ';', true);
				int sbLocalStringsLen;
				if (sbLocalStrings != null)
					sbLocalStringsLen = sbLocalStrings.Length;
				else
					sbLocalStringsLen = 0;
				int sbLocalZ = sbLocalStringsLen - 1;
				int sbLocalK = 0;
				if (sbLocalK <= sbLocalZ)
				{
					sbLocalZ++;
					do
					{
						string sbLocalValue5 = sbLocalStrings[sbLocalK];
						int sbLocalValue5Len;
						if ((object)sbLocalValue5 != null)
							sbLocalValue5Len = sbLocalValue5.Length;
						else
							sbLocalValue5Len = 0;
						if (sbLocalValue5Len != 0)
						{
							// Each item is split at the position Qe.u reports for '='. The key
							// part goes through Qe.b, its Qe.WD form (sbLocalRh) selects the
							// field, and sbLocalName holds the text after '='.
							int sbLocalP = Qe.u(sbLocalStrings[sbLocalK], "=");
							string sbLocalLh = Qe.b(Qe.r(sbLocalStrings[sbLocalK], Qe.d(), sbLocalP - Qe.s() - 1));
							string sbLocalRh = Qe.WD(sbLocalLh);
							string sbLocalName = Qe.JC(sbLocalStrings[sbLocalK], sbLocalP + 1);
							// For the type key, the value also goes through Qe.WD and Qe.b, and an
							// unrecognised type value leaves the current ContactType. email and
							// telephone add an entry for each item, while company, givenname and
							// surname keep the last value given.
							if (SBStrUtils.__Global.StringEquals(sbLocalRh, "type"))
							{
								sbLocalName = Qe.b(Qe.WD(sbLocalName));
								if (SBStrUtils.__Global.StringEquals(sbLocalName, "technical"))
									sbLocalContact.ContactType = TSBSAMLContactType.sctTechnical;
								else if (SBStrUtils.__Global.StringEquals(sbLocalName, "support"))
									sbLocalContact.ContactType = TSBSAMLContactType.sctSupport;
								else if (SBStrUtils.__Global.StringEquals(sbLocalName, "administrative"))
									sbLocalContact.ContactType = TSBSAMLContactType.sctAdministrative;
								else if (SBStrUtils.__Global.StringEquals(sbLocalName, "billing"))
									sbLocalContact.ContactType = TSBSAMLContactType.sctBilling;
								else if (SBStrUtils.__Global.StringEquals(sbLocalName, "other"))
									sbLocalContact.ContactType = TSBSAMLContactType.sctOther;
							}
							else if (SBStrUtils.__Global.StringEquals(sbLocalRh, "company"))
								sbLocalContact.Company = sbLocalName;
							else if (SBStrUtils.__Global.StringEquals(sbLocalRh, "email"))
								sbLocalContact.EmailAddresses.Add(sbLocalName);
							else if (SBStrUtils.__Global.StringEquals(sbLocalRh, "telephone"))
								sbLocalContact.TelephoneNumbers.Add(sbLocalName);
							else if (SBStrUtils.__Global.StringEquals(sbLocalRh, "givenname"))
								sbLocalContact.GivenName = sbLocalName;
							else if (SBStrUtils.__Global.StringEquals(sbLocalRh, "surname"))
								sbLocalContact.SurName = sbLocalName;
							else
							{
								// Any other key becomes an extension element. An optional
								// 'extension.' prefix (10 characters) is dropped. The text before
								// the last '.' becomes the namespace and the rest the tag name, so
								// 'extension.ns.tag=v' gives namespace 'ns', tag 'tag' and content
								// 'v'. A key without a dot gets an empty namespace.
								if (SBStrUtils.__Global.StringStartsWith(sbLocalRh, "extension."))
									sbLocalLh = Qe.JC(sbLocalLh, Qe.d() + 10);
								sbLocalP = SBStrUtils.__Global.StringLastIndexOf(sbLocalLh, '.');
								string sbLocalNS;
								string sbLocalStr;
								if (!(sbLocalP < 0))
								{
									sbLocalNS = SBStrUtils.__Global.StringSubstring(sbLocalLh, 0, sbLocalP);
									sbLocalStr = SBStrUtils.__Global.StringSubstring(sbLocalLh, sbLocalP + 1);
								}
								else
								{
									sbLocalNS = "";
									sbLocalStr = sbLocalLh;
								}
								TElSAMLElement sbLocalElement = new TElSAMLSimpleValueElement();
								((object)sbLocalElement as TElSAMLSimpleValueElement).TagName = sbLocalStr;
								((object)sbLocalElement as TElSAMLSimpleValueElement).TagContent = sbLocalName;
								((object)sbLocalElement as TElSAMLSimpleValueElement).TagNamespace = sbLocalNS;
								sbLocalContact.Extensions.Add(sbLocalElement);
							}
						}
						sbLocalK++;
					}
					while (sbLocalK != sbLocalZ);
				}
				sbLocalEntity.ContactPersons.Add(sbLocalContact);
			}
			if ((object)sbLocalMetadataStorage.Handler is TElSAMLSignatureHandler)
			{
				// When the metadata will be signed, non-empty canonicalization, signature and
				// digest URIs from k() replace the handler's settings. Bit 1 of k().d() sets
				// SignatureAfterIssuer and bit 2 sets SignatureBeforeDescriptor, so d() = 3 sets
				// both.
				string sbLocalCanonMethod = self.k().J();
				int sbLocalCanonMethodLen;
				if ((object)sbLocalCanonMethod != null)
					sbLocalCanonMethodLen = sbLocalCanonMethod.Length;
				else
					sbLocalCanonMethodLen = 0;
				if (sbLocalCanonMethodLen > 0)
					((object)sbLocalMetadataStorage.Handler as TElSAMLSignatureHandler).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(self.k().J());
				((object)sbLocalMetadataStorage.Handler as TElSAMLSignatureHandler).SignatureAfterIssuer = (self.k().d() & 1) > 0;
				((object)sbLocalMetadataStorage.Handler as TElSAMLSignatureHandler).SignatureBeforeDescriptor = (self.k().d() & 2) > 0;
				string sbLocalSigMethod = self.k().N();
				int sbLocalSigMethodLen;
				if ((object)sbLocalSigMethod != null)
					sbLocalSigMethodLen = sbLocalSigMethod.Length;
				else
					sbLocalSigMethodLen = 0;
				if (sbLocalSigMethodLen > 0)
					((object)sbLocalMetadataStorage.Handler as TElSAMLSignatureHandler).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(self.k().N());
				string sbLocalDigMethod = self.k().y();
				int sbLocalDigMethodLen;
				if ((object)sbLocalDigMethod != null)
					sbLocalDigMethodLen = sbLocalDigMethod.Length;
				else
					sbLocalDigMethodLen = 0;
				if (sbLocalDigMethodLen > 0)
					((object)sbLocalMetadataStorage.Handler as TElSAMLSignatureHandler).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(self.k().y());
			}
			// The sink sees the serialized metadata as editable text, with done preset to true.
			// The temporary stream goes through Qe.G in a finally block.
			if (eventSink != null)
			{
				System.IO.MemoryStream sbLocalStream = new System.IO.MemoryStream();
				byte[] sbLocalBuf;
				byte[] sbLocalComp;
				object sbLocalObj;
				try
				{
					sbLocalMetadataStorage.SaveToStream(sbLocalStream);
					sbLocalBuf = SBStreams.__Global.StreamReadAll(sbLocalStream);
				}
				finally
				{
					sbLocalObj = sbLocalStream;
					Qe.G(ref sbLocalObj);
					sbLocalStream = (System.IO.MemoryStream)sbLocalObj;
				}
				long sbLocalThr;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalThr = (e as TElSimpleSAMLServerSessionThread).ConnectionId;
				else
					sbLocalThr = -1;
				// A copy of the original bytes is kept so that an unchanged result can be detected
				// and the reload skipped.
				sbLocalComp = SBBufferUtils.__Global.CloneArray(sbLocalBuf);
				string[] sbLocalAction = Qe.vN(SBStrUtils.__Global.UTF8ToStr(sbLocalBuf));
				var sbLocalDoneArr = Qe.vq(true);
				eventSink.FireSAMLMessagePrepared(sbLocalThr, "", "", "", "", "", "", "EntityDescriptor", sbLocalAction, sbLocalDoneArr);
				sbLocalBuf = SBStrUtils.__Global.StrToUTF8(Qe.va(sbLocalAction));
				// Outcomes: empty text or a cleared done flag sets sbLocalMetadataChanged to true,
				// and identical text leaves it untouched. Different text is parsed back into the
				// metadata; success sets the flag to false and a parse failure sets it to true.
				if (sbLocalBuf != null && sbLocalBuf.Length > 0 && Qe.vj(sbLocalDoneArr))
				{
					if (!SBBufferUtils.__Global.CompareContent(sbLocalBuf, sbLocalComp))
					{
						sbLocalStream = new System.IO.MemoryStream();
						try
						{
							try
							{
								SBStreams.__Global.StreamWrite(sbLocalStream, sbLocalBuf);
								SBStreams.__Global.SetStreamPosition(sbLocalStream, 0L);
								sbLocalMetadataStorage.LoadFromStream(sbLocalStream);
								sbLocalMetadataChanged = false;
							}
							catch (Exception)
							{
								sbLocalMetadataChanged = true;
							}
						}
						finally
						{
							sbLocalObj = sbLocalStream;
							Qe.G(ref sbLocalObj);
							sbLocalStream = (System.IO.MemoryStream)sbLocalObj;
						}
					}
				}
				else
				{
					sbLocalMetadataChanged = true;
				}
			}
		}
		/// <summary>
		/// These overloads have no body. Both binding XML events are subscribed to them, so the XML
		/// is passed along as the server produced it.
		/// </summary>
		protected void OnBindingXMLHandler(object e, bool sbLocalRequest, string sbLocalXml, ref string sbLocalCustomXml)
		{
		}
		protected void OnBindingXMLHandler(object e, bool sbLocalRequest, ref string sbLocalXml)
		{
		}
		/// <summary>
		/// Passes the login, the password and the extra form field to the sink, together with the
		/// current SP's EntityID when one is known. The verified flag and the redirect string go
		/// through holders, and the sink's values replace the ref arguments. With no sink they are
		/// left as received.
		/// </summary>
		protected void OnVerifyCredentialsHandler(object e, string sbLocalLogin, string sbLocalPassword, string sbLocalFieldVal, ref bool sbLocalVerified, ref string sbLocalRedirect)
		{
			dGn self = this;
			if (eventSink != null)
			{
				string sbLocalSP = "";
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
					if ((e is TElSimpleSAMLIdPServerSessionThread) && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSP != null)
						sbLocalSP = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSP.EntityID;
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				var sbLocalVerifiedArr = Qe.vq(sbLocalVerified);
				var sbLocalRedirectArr = Qe.vN(sbLocalRedirect);
				eventSink.FireUserAuthVerifyCredentials(sbLocalConnectionId, sbLocalSession, sbLocalSP, sbLocalLogin, sbLocalPassword, sbLocalFieldVal, sbLocalVerifiedArr, sbLocalRedirectArr);
				sbLocalVerified = Qe.vj(sbLocalVerifiedArr);
				sbLocalRedirect = Qe.va(sbLocalRedirectArr);
			}
		}
		/// <summary>
		/// Reports the listening endpoint as the host, a colon, and the port text from Qe.Wv.
		/// </summary>
		protected void OnServerListeningStartedHandler(object e, string sbLocalHost, int sbLocalPort)
		{
			if (eventSink != null)
				eventSink.FireNotification("ListeningStarted", sbLocalHost + ":" + Qe.Wv(sbLocalPort));
		}
		protected void OnServerListeningStoppedHandler(object e, string sbLocalHost, int sbLocalPort)
		{
			if (eventSink != null)
				eventSink.FireNotification("ListeningStopped", sbLocalHost + ":" + Qe.Wv(sbLocalPort));
		}
		/// <summary>
		/// Forwards an unhandled server exception as a non-fatal remote error. The code comes from
		/// EElTCPServerError or ESecureBlackboxError when the exception is one of those, and is the
		/// fixed fallback code otherwise. zs.l is then called with that fallback code whether or
		/// not a sink is attached.
		/// </summary>
		protected void OnServerExceptionHandler(object e, Exception sbLocalException)
		{
			dGn self = this;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				int sbLocalErrCode;
				if ((object)sbLocalException is EElTCPServerError)
					sbLocalErrCode = ((object)sbLocalException as EElTCPServerError).ErrorCode;
				else if ((object)sbLocalException is ESecureBlackboxError)
					sbLocalErrCode = ((object)sbLocalException as ESecureBlackboxError).ErrorCode;
				else
					sbLocalErrCode = 425721857;
				eventSink.FireError(sbLocalConnectionId, sbLocalSession, sbLocalErrCode, false, true, sbLocalException.Message);
			}
			zs.l(sbLocalException, 425721857, "Server listener error");
		}
		/// <summary>
		/// Reports an incoming SAML message from its request or response object. Going by content
		/// rather than local names, the sink receives after the session: the message ID, the issuer
		/// value, the formatted IssueInstant, InResponseTo (for responses only), an empty string,
		/// the element name and the raw XML. The status code goes out and comes back through a
		/// holder.
		/// </summary>
		protected void OnServerSAMLMessageReceivedHandler(object e, TElSAMLRequestAbstractType sbLocalRequest, TElSAMLStatusResponseType sbLocalResponse, string sbLocalXML, ref int sbLocalStatusCode)
		{
			dGn self = this;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				string sbLocalID = "";
				string sbLocalIssuer = "";
				string sbLocalIssueTime = "";
				string sbLocalReqAddr = "";
				string sbLocalRelayState = "";
				// A request wins over a response when both are present. With neither, all five
				// fields are sent empty.
				if (sbLocalRequest != null)
				{
					sbLocalID = sbLocalRequest.ElementName;
					sbLocalIssuer = sbLocalRequest.ID;
					if (sbLocalRequest.Issuer != null)
						sbLocalIssueTime = sbLocalRequest.Issuer.Value;
					sbLocalReqAddr = Qe.M(sbLocalRequest.IssueInstant);
				}
				else if (sbLocalResponse != null)
				{
					sbLocalID = sbLocalResponse.ElementName;
					sbLocalIssuer = sbLocalResponse.ID;
					if (sbLocalResponse.Issuer != null)
						sbLocalIssueTime = sbLocalResponse.Issuer.Value;
					sbLocalReqAddr = Qe.M(sbLocalResponse.IssueInstant);
					sbLocalRelayState = sbLocalResponse.InResponseTo;
				}
				var sbLocalStatusCodeArr = Qe.vX(sbLocalStatusCode);
				eventSink.FireSAMLMessageReceived(sbLocalConnectionId, sbLocalSession, sbLocalIssuer, sbLocalIssueTime, sbLocalReqAddr, sbLocalRelayState, "", sbLocalID, sbLocalXML, false, sbLocalStatusCodeArr);
				sbLocalStatusCode = Qe.vt(sbLocalStatusCodeArr);
			}
		}
		/// <summary>
		/// Lets the sink inspect or replace an outgoing SAML message. The sink gets the message's
		/// ID, Destination, formatted IssueInstant and, for responses, InResponseTo. It also gets
		/// the canonical XML of the request being answered and the element name. The outgoing XML
		/// and the done flag come back from the sink.
		/// </summary>
		protected void OnServerSAMLMessagePreparedHandler(object e, TElSAMLRequestAbstractType sbLocalRequest, TElSAMLElement sbLocalMessage, ref string sbLocalXML, ref bool sbLocalDone)
		{
			dGn self = this;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				string sbLocalID = "";
				string sbLocalIssuer = "";
				string sbLocalIssueTime = "";
				string sbLocalReqAddr;
				TElXMLDOMDocument sbLocalDoc;
				TElXMLDOMElement sbLocalElement;
				string sbLocalOuterXML;
				object sbLocalObj;
				// The request is serialized into a temporary DOM document. If that step fails, an
				// empty request XML is sent instead and the message is not aborted.
				if (sbLocalRequest != null)
				{
					sbLocalReqAddr = sbLocalRequest.ID;
					try
					{
						sbLocalDoc = new TElXMLDOMDocument();
						try
						{
							sbLocalElement = sbLocalRequest.SaveCopyToXML(sbLocalDoc, null);
							sbLocalDoc.AppendChild(sbLocalElement);
							sbLocalOuterXML = sbLocalDoc.DocumentElement.GetOuterXMLCanonical((short)1);
						}
						finally
						{
							sbLocalObj = sbLocalDoc;
							Qe.G(ref sbLocalObj);
							sbLocalDoc = (TElXMLDOMDocument)sbLocalObj;
						}
					}
					catch (Exception)
					{
						sbLocalOuterXML = "";
					}
				}
				else
				{
					sbLocalReqAddr = "";
					sbLocalOuterXML = "";
				}
				string sbLocalRelayState;
				string sbLocalIssuer2;
				// A message that is neither a status response nor a request leaves the ID,
				// Destination and time empty.
				if ((object)sbLocalMessage is TElSAMLStatusResponseType)
				{
					sbLocalRelayState = ((object)sbLocalMessage as TElSAMLStatusResponseType).InResponseTo;
					sbLocalIssuer2 = ((object)sbLocalMessage as TElSAMLStatusResponseType).ElementName;
					sbLocalID = ((object)sbLocalMessage as TElSAMLStatusResponseType).ID;
					sbLocalIssuer = ((object)sbLocalMessage as TElSAMLStatusResponseType).Destination;
					sbLocalIssueTime = Qe.M(((object)sbLocalMessage as TElSAMLStatusResponseType).IssueInstant);
				}
				else if ((object)sbLocalMessage is TElSAMLRequestAbstractType)
				{
					sbLocalRelayState = "";
					sbLocalIssuer2 = ((object)sbLocalMessage as TElSAMLRequestAbstractType).ElementName;
					sbLocalID = ((object)sbLocalMessage as TElSAMLRequestAbstractType).ID;
					sbLocalIssuer = ((object)sbLocalMessage as TElSAMLRequestAbstractType).Destination;
					sbLocalIssueTime = Qe.M(((object)sbLocalMessage as TElSAMLRequestAbstractType).IssueInstant);
				}
				else
				{
					sbLocalRelayState = "";
					sbLocalIssuer2 = "";
				}
				string[] sbLocalAction = Qe.vN(sbLocalXML);
				var sbLocalDoneArr = Qe.vq(sbLocalDone);
				eventSink.FireSAMLMessagePrepared(sbLocalConnectionId, sbLocalSession, sbLocalID, sbLocalIssuer, sbLocalIssueTime, sbLocalRelayState, sbLocalOuterXML, sbLocalIssuer2, sbLocalAction, sbLocalDoneArr);
				sbLocalDone = Qe.vj(sbLocalDoneArr);
				sbLocalXML = Qe.va(sbLocalAction);
			}
		}
		/// <summary>
		/// The sink can supply or change the session id the server should use. With no sink, the
		/// ref value is kept.
		/// </summary>
		protected void OnServerSessionInfoNeededHandler(object e, ref string sbLocalSessionID)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string[] sbLocalAction = Qe.vN(sbLocalSessionID);
				eventSink.FireSessionInfoNeeded(sbLocalConnectionId, sbLocalAction);
				sbLocalSessionID = Qe.va(sbLocalAction);
			}
		}
		/// <summary>
		/// The session's Save() text is handed to the sink, together with the session id, for
		/// storage.
		/// </summary>
		protected void OnServerSaveSessionStateHandler(object e, TElSAMLSession sbLocalSession)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string sbLocalStateData = sbLocalSession.Save();
				eventSink.FireSessionStateSave(sbLocalConnectionId, sbLocalSession.Session, sbLocalStateData);
			}
		}
		/// <summary>
		/// Counterpart of the save handler: the sink returns stored text for the id. Non-empty text
		/// is loaded into a new TElSAMLIDPSession, and empty text sets the ref to null. A load
		/// failure is caught and the new object goes through Qe.G. With no sink, the ref argument
		/// is not touched.
		/// </summary>
		protected void OnServerRetrieveSessionStateHandler(object e, string sbLocalSessionID, ref TElSAMLSession sbLocalSession)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string[] sbLocalStateData = Qe.vN("");
				eventSink.FireSessionStateRetrieve(sbLocalConnectionId, sbLocalSessionID, sbLocalStateData);
				string sbLocalStateDataVal = Qe.va(sbLocalStateData);
				int sbLocalStateDataLen;
				if ((object)sbLocalStateDataVal != null)
					sbLocalStateDataLen = sbLocalStateDataVal.Length;
				else
					sbLocalStateDataLen = 0;
				if (sbLocalStateDataLen > 0)
				{
					sbLocalSession = new TElSAMLIDPSession();
					try
					{
						sbLocalSession.Load(sbLocalStateDataVal);
					}
					catch (Exception)
					{
						object sbLocalObj = sbLocalSession;
						Qe.G(ref sbLocalObj);
						sbLocalSession = (TElSAMLSession)sbLocalObj;
					}
				}
				else
					sbLocalSession = null;
			}
		}
		/// <summary>
		/// Reports a stage change, with the stage converted by dtu.ji for the sink.
		/// </summary>
		protected void OnServerChangeSessionStageHandler(object e, TElSAMLIDPSession sbLocalSession, TSBSAMLIDPStage sbLocalNewStage)
		{
			TElSAMLIDPSession sbLocalLocSession = sbLocalSession;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				eventSink.FireSessionEvent(sbLocalConnectionId, sbLocalLocSession.Session, dtu.ji(sbLocalNewStage));
			}
		}
		/// <summary>
		/// Lets the sink rewrite the login page before it is sent. The request id and session come
		/// from the current IdP session and the SP from CurrentSP; each is left empty when missing.
		/// The content and the done flag go out and come back through holders.
		/// </summary>
		protected void OnServerLoginFormPreparedHandler(object e, ref string sbLocalFormContent, ref bool sbLocalDone)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string sbLocalRequestID = "";
				string sbLocalSession = "";
				string sbLocalSP = "";
				if (e is TElSimpleSAMLIdPServerSessionThread && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null)
				{
					if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
					{
						sbLocalRequestID = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.AuthnRequestID;
						sbLocalSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Session;
					}
					if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSP != null)
						sbLocalSP = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSP.EntityID;
				}
				string[] sbLocalAction = Qe.vN(sbLocalFormContent);
				var sbLocalDoneArr = Qe.vq(sbLocalDone);
				eventSink.FireSignOnPagePrepared(sbLocalConnectionId, sbLocalSession, sbLocalRequestID, sbLocalSP, "", sbLocalAction, sbLocalDoneArr);
				sbLocalFormContent = Qe.va(sbLocalAction);
				sbLocalDone = Qe.vj(sbLocalDoneArr);
			}
		}
		/// <summary>
		/// Summarizes an assertion for the sink. Each AuthnStatement adds one line to each of four
		/// CRLF-joined lists, and each attribute in an attribute statement adds one 'name=values'
		/// line. The subject's NameID value and format are read from Subject.ID as a
		/// TElSAMLNameIDElement.
		/// </summary>
		protected void OnServerAssertionPreparedHandler(object e, TElSAMLAssertionElement sbLocalAssertion)
		{
			// Stays null when the sender is not an IdP session thread with a current session, and
			// is empty when the session has no LastSP.
			string sbLocalSP = null;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string sbLocalRequestID = "";
				string sbLocalSession = "";
				if ((e is TElSimpleSAMLIdPServerSessionThread) && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
				{
					sbLocalRequestID = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.AuthnRequestID;
					sbLocalSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Session;
					if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.LastSP != null)
						sbLocalSP = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.LastSP.EntityID;
					else
						sbLocalSP = "";
				}
				string sbLocalClasses = "";
				string sbLocalInstants = "";
				string sbLocalExpTimes = "";
				string sbLocalClassRefs = "";
				string sbLocalAttrs = "";
				// The four lists stay line-aligned: each AuthnStatement adds exactly one entry to
				// every one of them.
				int sbLocalI = sbLocalAssertion.StatementCount - 1;
				int sbLocalJ = 0;
				if (sbLocalJ <= sbLocalI)
				{
					sbLocalI++;
					do
					{
						if ((object)sbLocalAssertion[sbLocalJ] is TElSAMLAuthnStatementElement)
						{
							int sbLocalClassesLen;
							if ((object)sbLocalClasses != null)
								sbLocalClassesLen = sbLocalClasses.Length;
							else
								sbLocalClassesLen = 0;
							// A separator goes before every entry except the first. Two statements
							// with session indexes s1 and s2 therefore give 's1', CRLF, 's2', with
							// no trailing CRLF.
							if (sbLocalClassesLen > 0)
								sbLocalClasses += "\r\n";
							sbLocalClasses += ((object)sbLocalAssertion[sbLocalJ] as TElSAMLAuthnStatementElement).SessionIndex;
							int sbLocalInstantsLen;
							if ((object)sbLocalInstants != null)
								sbLocalInstantsLen = sbLocalInstants.Length;
							else
								sbLocalInstantsLen = 0;
							if (sbLocalInstantsLen > 0)
								sbLocalInstants += "\r\n";
							sbLocalInstants += Qe.M(((object)sbLocalAssertion[sbLocalJ] as TElSAMLAuthnStatementElement).AuthnInstant);
							int sbLocalExpTimesLen;
							if ((object)sbLocalExpTimes != null)
								sbLocalExpTimesLen = sbLocalExpTimes.Length;
							else
								sbLocalExpTimesLen = 0;
							if (sbLocalExpTimesLen > 0)
								sbLocalExpTimes += "\r\n";
							sbLocalExpTimes += Qe.M(((object)sbLocalAssertion[sbLocalJ] as TElSAMLAuthnStatementElement).SessionNotOnOrAfter);
							int sbLocalClassRefsLen;
							if ((object)sbLocalClassRefs != null)
								sbLocalClassRefsLen = sbLocalClassRefs.Length;
							else
								sbLocalClassRefsLen = 0;
							if (sbLocalClassRefsLen > 0)
								sbLocalClassRefs += "\r\n";
							// A statement without an AuthnContext adds a single space, so the
							// class-ref list keeps the same line count as the other three.
							if (((object)sbLocalAssertion[sbLocalJ] as TElSAMLAuthnStatementElement).AuthnContext != null)
								sbLocalClassRefs += ((object)sbLocalAssertion[sbLocalJ] as TElSAMLAuthnStatementElement).AuthnContext.AuthnContextClassRef;
							else
								sbLocalClassRefs += " ";
						}
						else if ((object)sbLocalAssertion[sbLocalJ] is TElSAMLAttributeStatementElement)
						{
							int sbLocalK = ((object)sbLocalAssertion[sbLocalJ] as TElSAMLAttributeStatementElement).AttributeCount - 1;
							int sbLocalZ = 0;
							if (sbLocalZ <= sbLocalK)
							{
								sbLocalK++;
								do
								{
									if ((object)((object)sbLocalAssertion[sbLocalJ] as TElSAMLAttributeStatementElement)[sbLocalZ] is TElSAMLAttributeElement)
									{
										TElSAMLAttributeElement sbLocalAttr = (object)((object)sbLocalAssertion[sbLocalJ] as TElSAMLAttributeStatementElement)[sbLocalZ] as TElSAMLAttributeElement;
										string sbLocalVal = "";
										// Values are joined with ';' and have no trailing
										// separator. An attribute 'role' with values a and b adds
										// 'role=a;b' plus CRLF, and one with no values adds
										// 'role=' plus CRLF.
										int sbLocalP = sbLocalAttr.ValueCount - 1;
										int sbLocalR = 0;
										if (sbLocalR <= sbLocalP)
										{
											sbLocalP++;
											do
											{
												sbLocalVal += sbLocalAttr[sbLocalR].Value;
												if (sbLocalR < sbLocalAttr.ValueCount - 1)
													sbLocalVal += ";";
												sbLocalR++;
											}
											while (sbLocalR != sbLocalP);
										}
										sbLocalAttrs = sbLocalAttrs + sbLocalAttr.Name + "=" + sbLocalVal + "\r\n";
									}
									sbLocalZ++;
								}
								while (sbLocalZ != sbLocalK);
							}
						}
						sbLocalJ++;
					}
					while (sbLocalJ != sbLocalI);
				}
				eventSink.FireAssertionPrepared(sbLocalConnectionId, sbLocalSession, sbLocalRequestID, sbLocalSP, "", sbLocalClassRefs, ((object)sbLocalAssertion.Subject.ID as TElSAMLNameIDElement).Value, ((object)sbLocalAssertion.Subject.ID as TElSAMLNameIDElement).Format, sbLocalClasses, sbLocalAttrs, sbLocalInstants, sbLocalExpTimes);
			}
		}
		/// <summary>
		/// Reports an incoming AuthnRequest with its NameIDPolicy format, or an empty format when
		/// the request has no policy. IsPassive, ForceAuthn, RequireChoice and the check result go
		/// through holders and come back from the sink. The two false arguments are fixed
		/// constants.
		/// </summary>
		protected void OnServerAuthnRequestReceivedHandler(object e, TElSAMLAuthnRequestElement sbLocalAuthnRequest, ref bool sbLocalIsPassive, ref bool sbLocalForceAuthn, ref bool sbLocalRequireChoice, ref int sbLocalCheckResult)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string sbLocalRequestID = "";
				string sbLocalSession = "";
				string sbLocalSP = "";
				if (e is TElSimpleSAMLIdPServerSessionThread && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null)
				{
					if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
					{
						sbLocalRequestID = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.AuthnRequestID;
						sbLocalSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Session;
					}
					if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSP != null)
						sbLocalSP = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSP.EntityID;
				}
				string[] sbLocalFormats;
				if (sbLocalAuthnRequest.NameIDPolicy != null)
					sbLocalFormats = Qe.vN(sbLocalAuthnRequest.NameIDPolicy.Format);
				else
					sbLocalFormats = Qe.vN("");
				var sbLocalIsPassiveArr = Qe.vq(sbLocalIsPassive);
				var sbLocalForceAuthnArr = Qe.vq(sbLocalForceAuthn);
				var sbLocalRequireChoiceArr = Qe.vq(sbLocalRequireChoice);
				var sbLocalCheckResultArr = Qe.vX(sbLocalCheckResult);
				eventSink.FireAuthnRequestReceived(sbLocalConnectionId, sbLocalSession, sbLocalAuthnRequest.ID, sbLocalSP, false, false, sbLocalFormats, sbLocalIsPassiveArr, sbLocalForceAuthnArr, sbLocalRequireChoiceArr, sbLocalCheckResultArr);
				sbLocalIsPassive = Qe.vj(sbLocalIsPassiveArr);
				sbLocalForceAuthn = Qe.vj(sbLocalForceAuthnArr);
				sbLocalRequireChoice = Qe.vj(sbLocalRequireChoiceArr);
				sbLocalCheckResult = Qe.vt(sbLocalCheckResultArr);
			}
		}
		/// <summary>
		/// Lets the sink read or replace the submitted login form and choose the action code. Both
		/// ref values come back from holders.
		/// </summary>
		protected void OnServerLoginFormReceivedHandler(object e, ref string sbLocalFormContent, ref int sbLocalAction)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string sbLocalRequestID = "";
				string sbLocalSession = "";
				if (e is TElSimpleSAMLIdPServerSessionThread && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
				{
					sbLocalRequestID = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.AuthnRequestID;
					sbLocalSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Session;
				}
				string[] sbLocalContentArr = Qe.vN(sbLocalFormContent);
				int[] sbLocalActionArr = Qe.vX(sbLocalAction);
				eventSink.FireSignOnResponseReceived(sbLocalConnectionId, sbLocalSession, sbLocalRequestID, sbLocalContentArr, sbLocalActionArr);
				sbLocalFormContent = Qe.va(sbLocalContentArr);
				sbLocalAction = Qe.vt(sbLocalActionArr);
			}
		}
		/// <summary>
		/// Lets the sink pick an authentication context from the offered mechanisms. The action
		/// starts at 2 when the current session already uses a custom flow, and at 1 otherwise.
		/// </summary>
		protected void OnServerChooseAuthnContextHandler(object e, TElSAMLAuthnRequestElement sbLocalAuthnRequest, TElStringList sbLocalMechanisms, ref string sbLocalAuthnContextClassRef)
		{
			dGn self = this;
			if (eventSink != null)
			{
				string sbLocalSP = "";
				bool sbLocalCustomAuthFlow = false;
				TElSAMLIDPSession sbLocalIDPSession = null;
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
					if (e is TElSimpleSAMLIdPServerSessionThread)
					{
						if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
						{
							sbLocalIDPSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession;
							if (sbLocalIDPSession.LastSP != null)
								sbLocalSP = sbLocalIDPSession.LastSP.EntityID;
							sbLocalCustomAuthFlow = sbLocalIDPSession.CustomAuthFlow;
						}
					}
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				string[] sbLocalAction = Qe.vN(sbLocalAuthnContextClassRef);
				int[] sbLocalActionArr;
				if (sbLocalCustomAuthFlow)
					sbLocalActionArr = Qe.vX(2);
				else
					sbLocalActionArr = Qe.vX(1);
				eventSink.FireUserAuthStart(sbLocalConnectionId, sbLocalSession, sbLocalSP, sbLocalMechanisms.Text, sbLocalAction, sbLocalActionArr);
				int sbLocalStatus = Qe.vt(sbLocalActionArr);
				sbLocalAuthnContextClassRef = Qe.va(sbLocalAction);
				// The sink's answer is stored back only when a current session was found: status 2
				// turns the custom flow on, and any other value turns it off. Status 3 replaces
				// the class ref with 'unsupported', whatever the sink wrote there.
				if (sbLocalIDPSession != null)
					sbLocalIDPSession.CustomAuthFlow = sbLocalStatus == 2;
				if (sbLocalStatus == 3)
					sbLocalAuthnContextClassRef = "unsupported";
			}
		}
		/// <summary>
		/// Reports a failed authentication attempt with the session's SP and login. The done flag
		/// goes out and comes back through a holder.
		/// </summary>
		protected void OnServerAuthnContextAttemptFailedHandler(object e, string sbLocalAuthnContextClassRef, bool sbLocalSupported, ref bool sbLocalDone)
		{
			dGn self = this;
			if (eventSink != null)
			{
				string sbLocalSP = "";
				string sbLocalUserID = "";
				long sbLocalConnectionId;
				string sbLocalSession;
				TElSAMLIDPSession sbLocalIDPSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
					if (e is TElSimpleSAMLIdPServerSessionThread)
					{
						if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
						{
							sbLocalIDPSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession;
							if (sbLocalIDPSession.LastSP != null)
								sbLocalSP = sbLocalIDPSession.LastSP.EntityID;
							sbLocalUserID = sbLocalIDPSession.Login;
						}
					}
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				var sbLocalDoneArr = Qe.vq(sbLocalDone);
				eventSink.FireUserAuthFailed(sbLocalConnectionId, sbLocalSession, sbLocalSP, sbLocalAuthnContextClassRef, sbLocalUserID, sbLocalSupported, sbLocalDoneArr);
				sbLocalDone = Qe.vj(sbLocalDoneArr);
			}
		}
		/// <summary>
		/// Reports a successful authentication and lets the sink adjust the subject, the response,
		/// the session index and the assertions TTL.
		/// </summary>
		protected void OnServerAuthnContextAttemptSucceededHandler(object e, string sbLocalAuthnContext, string sbLocalAuthnMechanism, ref string sbLocalSubject, ref string sbLocalResponse)
		{
			dGn self = this;
			if (eventSink != null)
			{
				string sbLocalSP = "";
				string sbLocalSubjectContext = sbLocalSubject;
				string sbLocalSessionIndex = "";
				TElSAMLIDPSession sbLocalIDPSession = null;
				int sbLocalAssertionsTTL = 0;
				long sbLocalConnectionId;
				string sbLocalSession;
				if (e is TElSimpleSAMLServerSessionThread)
				{
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
					sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
					if (e is TElSimpleSAMLIdPServerSessionThread)
					{
						if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
						{
							sbLocalIDPSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession;
							if (sbLocalIDPSession.LastSP != null)
								sbLocalSP = sbLocalIDPSession.LastSP.EntityID;
							// An empty subject falls back to the session's NameID value when the
							// NameID is a TElSAMLNameIDElement.
							if ((sbLocalSubjectContext == null || sbLocalSubjectContext.Length == 0) && (object)sbLocalIDPSession.NameID is TElSAMLNameIDElement)
								sbLocalSubjectContext = ((object)sbLocalIDPSession.NameID as TElSAMLNameIDElement).Value;
							sbLocalSessionIndex = sbLocalIDPSession.SessionIndex;
							sbLocalAssertionsTTL = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.AssertionsTTL;
						}
					}
				}
				else
				{
					sbLocalConnectionId = -1;
					sbLocalSession = "";
				}
				string[] sbLocalSubjectArr = Qe.vN(sbLocalSubjectContext);
				string[] sbLocalResponseArr = Qe.vN(sbLocalResponse);
				string[] sbLocalIndexArr = Qe.vN(sbLocalSessionIndex);
				int[] sbLocalTTLArr = Qe.vX(sbLocalAssertionsTTL);
				eventSink.FireUserAuthCompleted(sbLocalConnectionId, sbLocalSession, sbLocalSP, sbLocalAuthnContext, sbLocalAuthnMechanism, sbLocalSubjectArr, sbLocalResponseArr, sbLocalIndexArr, sbLocalTTLArr);
				sbLocalSubject = Qe.va(sbLocalSubjectArr);
				sbLocalResponse = Qe.va(sbLocalResponseArr);
				sbLocalSessionIndex = Qe.va(sbLocalIndexArr);
				sbLocalAssertionsTTL = Qe.vt(sbLocalTTLArr);
				// The index and TTL are written back only when a current session existed. In that
				// case the sender is an IdP session thread, so the cast below resolves.
				if (sbLocalIDPSession != null)
				{
					sbLocalIDPSession.SessionIndex = sbLocalSessionIndex;
					(e as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.AssertionsTTL = sbLocalAssertionsTTL;
				}
			}
		}
		/// <summary>
		/// Handles a logout request in two sink events. LogoutRequestReceived comes first. Only if
		/// it leaves the status at 1 is UserLogoutStart fired with that status, and its result
		/// becomes the final status.
		/// </summary>
		protected void OnServerLogoutRequestReceivedHandler(object e, TElSAMLLogoutRequestElement sbLocalRequest, string sbLocalRelayState, string sbLocalReqAddr, ref int sbLocalStatus)
		{
			// Remains null, not empty, when no current session is available, and is passed that
			// way to both events.
			string sbLocalSessionIndex = null;
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string sbLocalRequestID = sbLocalRequest.ID;
				string sbLocalSession = "";
				string sbLocalSP = "";
				string sbLocalUserID = "";
				if (e is TElSimpleSAMLIdPServerSessionThread && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
				{
					sbLocalSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Session;
					if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.LastSP != null)
						sbLocalSP = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.LastSP.EntityID;
					sbLocalUserID = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Login;
					sbLocalSessionIndex = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.SessionIndex;
				}
				var sbLocalStatusArr = Qe.vX(sbLocalStatus);
				eventSink.FireLogoutRequestReceived(sbLocalConnectionId, sbLocalSession, sbLocalRequestID, sbLocalSP, false, false, sbLocalRelayState, sbLocalReqAddr, sbLocalSessionIndex, sbLocalStatusArr);
				sbLocalStatus = Qe.vt(sbLocalStatusArr);
				if (sbLocalStatus == 1)
				{
					sbLocalStatusArr = Qe.vX(sbLocalStatus);
					eventSink.FireUserLogoutStart(sbLocalConnectionId, sbLocalSession, sbLocalSP, sbLocalUserID, sbLocalRelayState, sbLocalSessionIndex, false, sbLocalStatusArr);
					sbLocalStatus = Qe.vt(sbLocalStatusArr);
				}
			}
		}
		/// <summary>
		/// Reports the logout response. The session's NameID value and format are included when the
		/// NameID is a TElSAMLNameIDElement, and the SP comes from CurrentSP.
		/// </summary>
		protected void OnServerLogoutResponsePreparedHandler(object e, TElSAMLLogoutResponseElement sbLocalResponse)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string sbLocalRequestID = "";
				string sbLocalSession = "";
				string sbLocalSP = "";
				string sbLocalUserID = "";
				string sbLocalPv = "";
				string sbLocalSessionIndex = "";
				if (e is TElSimpleSAMLIdPServerSessionThread && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null)
				{
					if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
					{
						sbLocalRequestID = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.AuthnRequestID;
						sbLocalSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Session;
						if ((object)((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.NameID is TElSAMLNameIDElement)
						{
							sbLocalUserID = ((object)((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.NameID as TElSAMLNameIDElement).Value;
							sbLocalPv = ((object)((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.NameID as TElSAMLNameIDElement).Format;
						}
						sbLocalSessionIndex = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.SessionIndex;
					}
					if (((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSP != null)
						sbLocalSP = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSP.EntityID;
				}
				eventSink.FireLogoutResponsePrepared(sbLocalConnectionId, sbLocalSession, sbLocalRequestID, sbLocalSP, "", sbLocalUserID, sbLocalPv, sbLocalSessionIndex);
			}
		}
		/// <summary>
		/// Reports logout completion with an empty SP, the session's login and index, the relay
		/// state and the passive flag.
		/// </summary>
		protected void OnServerLogoutCompletedHandler(object e, string sbLocalRelayState, bool sbLocalPassive)
		{
			if (eventSink != null)
			{
				long sbLocalConnectionId;
				if (e is TElSimpleSAMLServerSessionThread)
					sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				else
					sbLocalConnectionId = -1;
				string sbLocalSession = "";
				string sbLocalUserID = "";
				string sbLocalSessionIndex = "";
				if (e is TElSimpleSAMLIdPServerSessionThread && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider != null && ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession != null)
				{
					sbLocalSession = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Session;
					sbLocalUserID = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.Login;
					sbLocalSessionIndex = ((TElSimpleSAMLIdPServerSessionThread)e).IdentityProvider.CurrentSession.SessionIndex;
				}
				eventSink.FireUserLogoutCompleted(sbLocalConnectionId, sbLocalSession, "", sbLocalUserID, sbLocalRelayState, sbLocalSessionIndex, sbLocalPassive);
			}
		}
		/// <summary>
		/// Configures each signature handler the server creates: for verification when
		/// sbLocalIsSignature is true, and for signing otherwise. A dtJ tag holding the connection
		/// id, the session and gbx is attached so the later callbacks can recover that context.
		/// OnSSHSignCompletedHandler detaches and releases the tag.
		/// </summary>
		protected void OnServerSignatureHandlerPreparedHandler(object e, TElSAMLSignatureHandler sbLocalSignatureHandler, bool sbLocalIsSignature)
		{
			dGn self = this;
			long sbLocalConnectionId;
			string sbLocalSession;
			if (e is TElSimpleSAMLServerSessionThread)
			{
				sbLocalConnectionId = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
			}
			else
			{
				sbLocalConnectionId = -1;
				sbLocalSession = "";
			}
			dtJ sbLocalTag = new dtJ();
			sbLocalTag.w(sbLocalConnectionId, sbLocalSession, gbx);
			sbLocalSignatureHandler.Tag = sbLocalTag;
			// Verification checks references but not the certificate, does not throw on failure
			// and works offline. Its known certificates come from the tag's X storage, which
			// OnSSHSignFoundHandler fills.
			if (sbLocalIsSignature)
			{
				sbLocalSignatureHandler.ValidateReferences = true;
				sbLocalSignatureHandler.ValidateCertificate = false;
				sbLocalSignatureHandler.ThrowExceptionOnFailure = false;
				sbLocalSignatureHandler.OfflineMode = true;
				sbLocalSignatureHandler.KnownCertStorage = sbLocalTag.X;
				sbLocalSignatureHandler.OnSignatureFound += OnSSHSignFoundHandler;
				sbLocalSignatureHandler.OnSignatureValidated += OnSSHSignValidatedHandler;
				sbLocalSignatureHandler.OnWorkCompleted += OnSSHSignCompletedHandler;
			}
			else
			{
				sbLocalSignatureHandler.OnSignerPrepared += OnSSHSignerPreparedHandler;
				sbLocalSignatureHandler.OnWorkCompleted += OnSSHSignCompletedHandler;
				// The certificate is read from signingCertHolder, not from the signingCert field.
				if (signingCertHolder != null)
					sbLocalSignatureHandler.Certificate = signingCertHolder.fL();
				else
					sbLocalSignatureHandler.Certificate = null;
				// Signing uses signingChainStorage only when the signing chain is not empty.
				if (self.JM() != null && self.JM().get_Count() > 0)
					sbLocalSignatureHandler.CertStorage = signingChainStorage;
				else
					sbLocalSignatureHandler.CertStorage = null;
				// Non-empty canonicalization, signature and digest URIs from gbr override the
				// handler's defaults.
				string sbLocalCanonMethod = gbr.P();
				int sbLocalCanonMethodLen;
				if ((object)sbLocalCanonMethod != null)
					sbLocalCanonMethodLen = sbLocalCanonMethod.Length;
				else
					sbLocalCanonMethodLen = 0;
				if (sbLocalCanonMethodLen > 0)
					sbLocalSignatureHandler.CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(gbr.P());
				string sbLocalSigMethod = gbr.M();
				int sbLocalSigMethodLen;
				if ((object)sbLocalSigMethod != null)
					sbLocalSigMethodLen = sbLocalSigMethod.Length;
				else
					sbLocalSigMethodLen = 0;
				if (sbLocalSigMethodLen > 0)
					sbLocalSignatureHandler.SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(gbr.M());
				string sbLocalDigMethod = gbr.b();
				int sbLocalDigMethodLen;
				if ((object)sbLocalDigMethod != null)
					sbLocalDigMethodLen = sbLocalDigMethod.Length;
				else
					sbLocalDigMethodLen = 0;
				if (sbLocalDigMethodLen > 0)
				{
					// A digest value that does not start with 'http' is converted by dtu.X and
					// written back into gbr before the lookup, so later handlers see the converted
					// form.
					if (!SBStrUtils.__Global.StringStartsWith(gbr.b(), "http", true))
						gbr.A(dtu.X(gbr.b(), true));
					sbLocalSignatureHandler.DigestMethod = SBXMLSec.__Global.URIToDigestMethod(gbr.b());
				}
				// Bit 1 of gbr.u() sets SignatureAfterIssuer and bit 2 sets
				// SignatureBeforeDescriptor, the same bits that metadata signing reads from
				// k().d().
				sbLocalSignatureHandler.SignatureAfterIssuer = (gbr.u() & 1) == 1;
				sbLocalSignatureHandler.SignatureBeforeDescriptor = (gbr.u() & 2) == 2;
			}
		}
		/// <summary>
		/// Chooses which X509 data goes into the signature's KeyInfo. IncludeDataParams is reset to
		/// 0, then bits 4, 8, 16, 32 and 64 of k().u() set bits 1, 2, 4, 8 and 16. For example, u()
		/// = 20 (4 and 16) gives 1 | 4 = 5. Other KeyData types are left untouched.
		/// </summary>
		protected void OnSSHSignerPreparedHandler(object e, ref TElXMLSigner sbLocalSigner)
		{
			dGn self = this;
			if ((object)sbLocalSigner.KeyData is TElXMLKeyInfoX509Data)
			{
				((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = 0;
				if ((self.k().u() & 4) == 4)
					((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)(((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 1);
				if ((self.k().u() & 8) == 8)
					((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)(((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 2);
				if ((self.k().u() & 16) == 16)
					((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)(((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 4);
				if ((self.k().u() & 32) == 32)
					((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)(((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 8);
				if ((self.k().u() & 64) == 64)
					((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = (short)(((object)sbLocalSigner.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams | 16);
			}
		}
		/// <summary>
		/// Reports a signature found during verification. The method URIs come from the handler,
		/// and the connection id and session come from its dtJ tag, or are -1 and empty without
		/// one. Senders that are not signature handlers return at once.
		/// </summary>
		protected void OnSSHSignFoundHandler(object e, string sbLocalXPath, byte[] sbLocalSignature, byte[] sbLocalDigest, bool sbLocalIsMeta, ref bool sbLocalCustomHandling, ref bool sbLocalValid)
		{
			if (!(e is TElSAMLSignatureHandler))
				return ;
			string sbLocalSignatureMethodUri = SBXMLSec.__Global.SignatureMethodToURI((e as TElSAMLSignatureHandler).SignatureMethod);
			string sbLocalDigestMethodUri = SBXMLSec.__Global.DigestMethodToURI((e as TElSAMLSignatureHandler).DigestMethod);
			long sbLocalConnID;
			string sbLocalSession;
			if ((e as TElSAMLSignatureHandler).Tag is dtJ)
			{
				sbLocalConnID = ((e as TElSAMLSignatureHandler).Tag as dtJ).t;
				sbLocalSession = ((e as TElSAMLSignatureHandler).Tag as dtJ).gcr;
			}
			else
			{
				sbLocalConnID = -1;
				sbLocalSession = "";
			}
			if (eventSink != null)
			{
				int sbLocalTimestamp = -1;
				string sbLocalCertRef = "";
				string sbLocalValidationLog = "";
				// gcc.WaitToWrite and gcc.Done bracket the whole block, so gcb is cleared,
				// refilled with the handler certificate through dfY.q, and read by the sink
				// between those two calls.
				gcc.WaitToWrite();
				try
				{
					gcb.Clear();
					if ((e as TElSAMLSignatureHandler).Certificate != null)
						dfY.q((e as TElSAMLSignatureHandler).Certificate, gcb, false, false, true);
					var sbLocalCustomArr = Qe.vq(sbLocalCustomHandling);
					eventSink.FireSignatureFound(sbLocalConnID, sbLocalSession, sbLocalTimestamp, "", sbLocalValidationLog, sbLocalCertRef, sbLocalXPath, sbLocalSignature, sbLocalDigest, sbLocalSignatureMethodUri, sbLocalDigestMethodUri, sbLocalIsMeta, sbLocalCustomArr);
					sbLocalCustomHandling = Qe.vj(sbLocalCustomArr);
					// For message signatures (not metadata), each gbw certificate not yet in the
					// tag's X storage is added to it. X is the storage assigned as
					// KnownCertStorage when the handler was prepared.
					if (!sbLocalIsMeta && (e as TElSAMLSignatureHandler).Tag is dtJ)
					{
						int sbLocalI = gbw.get_Count() - 1;
						int sbLocalJ = 0;
						if (sbLocalJ <= sbLocalI)
						{
							sbLocalI++;
							do
							{
								if (((e as TElSAMLSignatureHandler).Tag as dtJ).X.IndexOf(gbw.E(sbLocalJ).fL()) < 0)
									((e as TElSAMLSignatureHandler).Tag as dtJ).X.Add((TElX509Certificate)gbw.E(sbLocalJ).fL(), false);
								sbLocalJ++;
							}
							while (sbLocalJ != sbLocalI);
						}
					}
				}
				finally
				{
					gcc.Done();
				}
			}
			// Every call that passes the handler check ends with sbLocalValid false, whatever the
			// sink did with the custom flag.
			sbLocalValid = false;
		}
		/// <summary>
		/// Reports a verification result. The validity is converted to an integer by dtu.jY for the
		/// sink and converted back by dtu.jL, so the sink can override it.
		/// </summary>
		protected void OnSSHSignValidatedHandler(object e, string sbLocalXPath, byte[] sbLocalSignature, byte[] sbLocalDigest, ref TSBSAMLXMLSignatureValidity sbLocalSignatureValidity)
		{
			long sbLocalConnID;
			string sbLocalSession;
			if (!(e is TElSAMLSignatureHandler))
				return ;
			string sbLocalSignatureMethodUri = SBXMLSec.__Global.SignatureMethodToURI((e as TElSAMLSignatureHandler).SignatureMethod);
			string sbLocalDigestMethodUri = SBXMLSec.__Global.DigestMethodToURI((e as TElSAMLSignatureHandler).DigestMethod);
			if ((e as TElSAMLSignatureHandler).Tag is dtJ)
			{
				sbLocalConnID = ((e as TElSAMLSignatureHandler).Tag as dtJ).t;
				sbLocalSession = ((e as TElSAMLSignatureHandler).Tag as dtJ).gcr;
			}
			else
			{
				sbLocalConnID = -1;
				sbLocalSession = "";
			}
			if (eventSink != null)
			{
				int sbLocalTimestamp = -1;
				string sbLocalCertRef = "";
				string sbLocalValidationLog = "";
				gcc.WaitToWrite();
				try
				{
					gcb.Clear();
					if ((e as TElSAMLSignatureHandler).Certificate != null)
						dfY.q((e as TElSAMLSignatureHandler).Certificate, gcb, false, false, true);
					var sbLocalValidityArr = Qe.vX(dtu.jY(sbLocalSignatureValidity));
					eventSink.FireSignatureValidated(sbLocalConnID, sbLocalSession, sbLocalTimestamp, "", sbLocalValidationLog, sbLocalCertRef, sbLocalXPath, sbLocalSignature, sbLocalDigest, sbLocalSignatureMethodUri, sbLocalDigestMethodUri, sbLocalValidityArr);
					sbLocalSignatureValidity = dtu.jL(Qe.vt(sbLocalValidityArr));
				}
				finally
				{
					gcc.Done();
				}
			}
		}
		/// <summary>
		/// Runs after signing or verification. The dtJ tag is detached from the handler before
		/// dtJ.P and Qe.G are applied to it.
		/// </summary>
		protected void OnSSHSignCompletedHandler(object e, bool sbLocalSuccessfull)
		{
			if ((e is TElSAMLSecurityHandler) && ((e as TElSAMLSecurityHandler).Tag is dtJ))
			{
				dtJ sbLocalTag = (e as TElSAMLSecurityHandler).Tag as dtJ;
				(e as TElSAMLSecurityHandler).Tag = null;
				sbLocalTag.P();
				object sbLocalObj = sbLocalTag;
				Qe.G(ref sbLocalObj);
				sbLocalTag = (dtJ)sbLocalObj;
			}
		}
		/// <summary>
		/// Handles a signature on a redirect-binding message. The digest URI is derived from the
		/// signature algorithm, or left empty if that step fails. The valid flag starts false only
		/// when gbr.JC() is 3. The sink sees timestamp 3, the destination and whether key material
		/// is present, and may change the flag.
		/// </summary>
		protected void OnServerRedirectSignatureFoundHandler(object e, string sbLocalDestination, TElSAMLRedirectBinding sbLocalData, ref bool sbLocalValid)
		{
			dGn self = this;
			string sbLocalSignatureAlg = sbLocalData.SignatureAlg;
			short sbLocalSigAlg;
			string sbLocalDigALg;
			try
			{
				sbLocalSigAlg = SBXMLSec.__Global.URIToSignatureMethod(sbLocalSignatureAlg);
				sbLocalDigALg = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(sbLocalSigAlg));
			}
			catch (Exception)
			{
				sbLocalDigALg = "";
			}
			long sbLocalConnID;
			string sbLocalSession;
			if (e is TElSimpleSAMLServerSessionThread)
			{
				sbLocalConnID = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
			}
			else
			{
				sbLocalConnID = -1;
				sbLocalSession = "";
			}
			sbLocalValid = !(gbr.JC() == 3);
			if (eventSink != null)
			{
				var sbLocalValidArr = Qe.vq(sbLocalValid);
				eventSink.FireSignatureFound(sbLocalConnID, sbLocalSession, 3, sbLocalDestination, "", "", "", Qe.u(), Qe.u(), sbLocalSignatureAlg, sbLocalDigALg, !(sbLocalData.KeyMaterial == null), sbLocalValidArr);
				sbLocalValid = Qe.vj(sbLocalValidArr);
				// When the signature is accepted but no key came with the message, the first
				// service provider whose du() equals the destination, whose dB() text is
				// non-empty, and for which G returns key material supplies the key. Entries for
				// which G returns null are skipped.
				if (sbLocalValid && sbLocalData.KeyMaterial == null)
				{
					TElPublicKeyMaterial sbLocalKeyMaterial = null;
					int sbLocalC = serviceProviders.get_Count() - 1;
					int sbLocalI = 0;
					if (sbLocalI <= sbLocalC)
					{
						sbLocalC++;
						do
						{
							bool sbLocalHasCert;
							if (Qe.d(serviceProviders.J(sbLocalI).du(), sbLocalDestination))
							{
								string sbLocalX509 = serviceProviders.J(sbLocalI).dB();
								int sbLocalX509Len;
								if ((object)sbLocalX509 != null)
									sbLocalX509Len = sbLocalX509.Length;
								else
									sbLocalX509Len = 0;
								sbLocalHasCert = sbLocalX509Len > 0;
							}
							else
								sbLocalHasCert = false;
							if (sbLocalHasCert)
							{
								sbLocalKeyMaterial = self.G(serviceProviders.J(sbLocalI).dB());
								if (sbLocalKeyMaterial != null)
								{
									break;
								}
							}
							sbLocalI++;
						}
						while (sbLocalI != sbLocalC);
					}
					if (sbLocalKeyMaterial != null)
						sbLocalData.KeyMaterial = sbLocalKeyMaterial;
				}
			}
		}
		/// <summary>
		/// Reports a redirect-signature validation. The session thread's BindingKey is cleared
		/// first. The validity is converted through dda.Lk for the sink and back through dda.LV, so
		/// the sink can override it.
		/// </summary>
		protected void OnServerRedirectSignatureValidatedHandler(object e, string sbLocalDestination, TElSAMLRedirectBinding sbLocalData, TElPublicKeyCrypto sbLocalCrypto, ref TSBPublicKeyVerificationResult sbLocalValidity)
		{
			dGn self = this;
			string sbLocalSignatureAlg = sbLocalData.SignatureAlg;
			short sbLocalSigAlg;
			string sbLocalDigALg;
			try
			{
				sbLocalSigAlg = SBXMLSec.__Global.URIToSignatureMethod(sbLocalSignatureAlg);
				sbLocalDigALg = SBXMLSec.__Global.DigestMethodToURI(SBXMLSec.__Global.GetDigestMethodFromSignatureMethod(sbLocalSigAlg));
			}
			catch (Exception)
			{
				sbLocalDigALg = "";
			}
			long sbLocalConnID;
			string sbLocalSession;
			if (e is TElSimpleSAMLServerSessionThread)
			{
				sbLocalConnID = ((TElSimpleSAMLServerSessionThread)e).ConnectionId;
				sbLocalSession = self.GetSessionID(e as TElSimpleSAMLServerSessionThread);
				(e as TElSimpleSAMLServerSessionThread).BindingKey = null;
			}
			else
			{
				sbLocalConnID = -1;
				sbLocalSession = "";
			}
			if (eventSink != null)
			{
				var sbLocalValidityArr = Qe.vX(dda.Lk(sbLocalValidity));
				eventSink.FireSignatureValidated(sbLocalConnID, sbLocalSession, 3, "", "", "", "", Qe.u(), Qe.u(), sbLocalSignatureAlg, sbLocalDigALg, sbLocalValidityArr);
				sbLocalValidity = dda.LV(Qe.vt(sbLocalValidityArr));
			}
		}
		/// <summary>
		/// Checks a login against the users list. The first entry whose pl() equals the login
		/// decides the result through vR. An unknown login leaves sbLocalIsValid as the auth source
		/// passed it.
		/// </summary>
		protected void OnAuthSourceValidateCredentialHandler(object e, string sbLocalLogin, string sbLocalCredential, ref bool sbLocalIsValid)
		{
			int sbLocalCount = users.get_Count() - 1;
			int sbLocalI = 0;
			if (sbLocalI <= sbLocalCount)
			{
				sbLocalCount++;
				do
				{
					if (Qe.d(users.s(sbLocalI).pl(), sbLocalLogin))
					{
						sbLocalIsValid = users.s(sbLocalI).vR(sbLocalCredential);
						break;
					}
					sbLocalI++;
				}
				while (sbLocalI != sbLocalCount);
			}
		}
		/// <summary>
		/// Copies each configured certificate and the signing key from its holder into the server.
		/// A null field leaves the server's current value in place.
		/// </summary>
		protected void UpdateSSLServer()
		{
			if (signingCert != null)
				server.SigningCertificate = signingCertHolder.fL();
			if (encryptionCert != null)
				server.EncryptionCertificate = encryptionCertHolder.fL();
			if (metaSigningCert != null)
				server.MetaSigningCertificate = metaSigningCertHolder.fL();
			if (confirmationCert != null)
				server.ConfirmationCertificate = confirmationCertHolder.fL();
			if (signingKey != null && (object)signingKey.q is TElPublicKeyMaterial)
				server.SigningKey = (object)signingKey.q as TElPublicKeyMaterial;
		}
		/// <summary>
		/// Builds server-side configuration from the stored endpoint lists in three steps. First,
		/// gbp entries are grouped by entity id into fresh service provider records. Second, each
		/// record marks its highest-priority endpoint of each kind as default and is added to the
		/// server. Third, the IdP's own service URLs are rebuilt from gbo. Finally, the signing
		/// flags, metadata URL, validation policy and users are pushed into the server and the auth
		/// source.
		/// </summary>
		protected void FillSPs()
		{
			dGn self = this;
			TElSAMLEndpoint sbLocalSSO = null;
			// The preferred response bindings start at these values and are overwritten by the
			// default SSO and SLO endpoints picked below. The values carry over from one SP to the
			// next.
			short sbLocalIDPSSOBinding = 16;
			short sbLocalIDPSLOBinding = 8;
			ArrayList sbLocalSPs = new ArrayList();
			object sbLocalObj;
			try
			{
				int sbLocalC = gbp.get_Count() - 1;
				int sbLocalI = 0;
				if (sbLocalI <= sbLocalC)
				{
					sbLocalC++;
					do
					{
						dtp sbLocalSPInfo2 = gbp.W(sbLocalI);
						TElSAMLServiceProviderInfo sbLocalSP = null;
						// A linear search by EntityID, so that several gbp entries for one entity
						// end up in the same record.
						int sbLocalZ = sbLocalSPs.Count - 1;
						int sbLocalJ = 0;
						if (sbLocalJ <= sbLocalZ)
						{
							sbLocalZ++;
							do
							{
								if (Qe.d((sbLocalSPs[sbLocalJ] as TElSAMLServiceProviderInfo).EntityID, sbLocalSPInfo2.vM()))
								{
									sbLocalSP = sbLocalSPs[sbLocalJ] as TElSAMLServiceProviderInfo;
									break;
								}
								sbLocalJ++;
							}
							while (sbLocalJ != sbLocalZ);
						}
						if (sbLocalSP == null)
						{
							sbLocalSP = new TElSAMLServiceProviderInfo();
							sbLocalSP.EntityID = sbLocalSPInfo2.vM();
							sbLocalSPs.Add(sbLocalSP);
						}
						sbLocalSSO = new TElSAMLEndpoint();
						sbLocalSSO.Location = sbLocalSPInfo2.N();
						sbLocalSSO.Binding = dtu.R(sbLocalSPInfo2.R());
						sbLocalSSO._Index = sbLocalSPInfo2.Z();
						sbLocalSSO.IsDefault = false;
						sbLocalSSO.Priority = sbLocalSPInfo2.vW();
						try
						{
							// Endpoint kind 1 is an assertion consumer service, 2 is single logout
							// and 3 is artifact resolution; any other kind goes to Qe.y with the
							// kind number. If adding fails, the endpoint goes through Qe.G and the
							// exception is rethrown.
							switch (sbLocalSPInfo2.vX())
							{
								case 2:
									sbLocalSP.AddSingleLogoutService(sbLocalSSO);
									break;
								case 3:
									sbLocalSP.AddArtifactResolutionService(sbLocalSSO);
									break;
								case 1:
									sbLocalSP.AddAssertionConsumerService(sbLocalSSO);
									break;
								default:
									Qe.y(30408716, "SP endpoint of unsupported type encountered (" + Qe.Wv(sbLocalSPInfo2.vX()) + ")");
									break;
							}
						}
						catch (Exception)
						{
							sbLocalObj = sbLocalSSO;
							Qe.G(ref sbLocalObj);
							sbLocalSSO = (TElSAMLEndpoint)sbLocalObj;
							throw ;
						}
						sbLocalI++;
					}
					while (sbLocalI != sbLocalC);
				}
				sbLocalC = sbLocalSPs.Count - 1;
				sbLocalI = 0;
				if (sbLocalI <= sbLocalC)
				{
					sbLocalC++;
					do
					{
						TElSAMLServiceProviderInfo sbLocalSP = sbLocalSPs[sbLocalI] as TElSAMLServiceProviderInfo;
						int sbLocalP = -1;
						int sbLocalR = -1;
						// Default selection uses a strict '>' starting from -1. On a tie the first
						// endpoint with the highest priority wins, and endpoints with a priority
						// below 0 are never chosen. Example: priorities 0, 5, 5 pick index 1.
						int sbLocalJ = sbLocalSP.SingleLogoutServiceCount - 1;
						int sbLocalZ = 0;
						if (sbLocalZ <= sbLocalJ)
						{
							sbLocalJ++;
							do
							{
								if (sbLocalSP.get_SingleLogoutServices(sbLocalZ).Priority > sbLocalP)
								{
									sbLocalP = sbLocalSP.get_SingleLogoutServices(sbLocalZ).Priority;
									sbLocalR = sbLocalZ;
								}
								sbLocalZ++;
							}
							while (sbLocalZ != sbLocalJ);
						}
						if (sbLocalR >= 0)
						{
							sbLocalSP.get_SingleLogoutServices(sbLocalR).IsDefault = true;
							sbLocalIDPSLOBinding = sbLocalSP.get_SingleLogoutServices(sbLocalR).Binding;
						}
						sbLocalP = -1;
						sbLocalR = -1;
						sbLocalJ = sbLocalSP.ArtifactResolutionServiceCount - 1;
						sbLocalZ = 0;
						if (sbLocalZ <= sbLocalJ)
						{
							sbLocalJ++;
							do
							{
								if (sbLocalSP.get_ArtifactResolutionServices(sbLocalZ).Priority > sbLocalP)
								{
									sbLocalP = sbLocalSP.get_ArtifactResolutionServices(sbLocalZ).Priority;
									sbLocalR = sbLocalZ;
								}
								sbLocalZ++;
							}
							while (sbLocalZ != sbLocalJ);
						}
						if (sbLocalR >= 0)
							sbLocalSP.get_ArtifactResolutionServices(sbLocalR).IsDefault = true;
						sbLocalP = -1;
						sbLocalR = -1;
						sbLocalJ = sbLocalSP.AssertionConsumerServiceCount - 1;
						sbLocalZ = 0;
						if (sbLocalZ <= sbLocalJ)
						{
							sbLocalJ++;
							do
							{
								if (sbLocalSP[sbLocalZ].Priority > sbLocalP)
								{
									sbLocalP = sbLocalSP[sbLocalZ].Priority;
									sbLocalR = sbLocalZ;
								}
								sbLocalZ++;
							}
							while (sbLocalZ != sbLocalJ);
						}
						if (sbLocalR >= 0)
						{
							sbLocalSP[sbLocalR].IsDefault = true;
							sbLocalIDPSSOBinding = sbLocalSP[sbLocalR].Binding;
						}
						// The preferred bindings are set after each SP, so the last SP processed
						// decides the final values.
						server.AddServiceProvider(sbLocalSPs[sbLocalI] as TElSAMLServiceProviderInfo);
						server.PreferredSingleSignOnResponseBinding = sbLocalIDPSSOBinding;
						server.PreferredSingleLogoutResponseBinding = sbLocalIDPSLOBinding;
						sbLocalI++;
					}
					while (sbLocalI != sbLocalC);
				}
			}
			finally
			{
				sbLocalObj = sbLocalSPs;
				Qe.G(ref sbLocalObj);
				sbLocalSPs = (ArrayList)sbLocalObj;
			}
			// The IdP's own service URLs and binding masks are reset before gbo is replayed, so
			// each FillSPs call starts them from empty.
			server.SingleSignOnService = "";
			server.SingleLogoutService = "";
			server.ArtifactResolutionService = "";
			server.AttributeQueryService = "";
			server.SingleSignOnServiceBindings = 0;
			server.SingleLogoutServiceBindings = 0;
			int sbLocalCount = gbo.get_Count() - 1;
			int sbLocalII = 0;
			if (sbLocalII <= sbLocalCount)
			{
				sbLocalCount++;
				do
				{
					dtp sbLocalEndpoint = gbo.W(sbLocalII);
					string sbLocalEP;
					// Relative locations are joined to the server URL with exactly one '/'. With
					// base 'B/', both 'sso' and '/sso' give 'B/sso'.
					if (!SBStrUtils.__Global.StringStartsWith(sbLocalEndpoint.vF(), "http://") && !SBStrUtils.__Global.StringStartsWith(sbLocalEndpoint.vF(), "https://"))
					{
						sbLocalEP = self.b();
						if (SBStrUtils.__Global.StringEndsWith(sbLocalEP, "/"))
						{
							int sbLocalEPLen;
							if ((object)sbLocalEP != null)
								sbLocalEPLen = sbLocalEP.Length;
							else
								sbLocalEPLen = 0;
							sbLocalEP = Qe.r(sbLocalEP, Qe.d(), sbLocalEPLen - 1);
						}
						if (!SBStrUtils.__Global.StringStartsWith(sbLocalEndpoint.vF(), "/"))
							sbLocalEP = sbLocalEP + "/";
						sbLocalEP = sbLocalEP + sbLocalEndpoint.vF();
					}
					else
						sbLocalEP = sbLocalEndpoint.vF();
					try
					{
						// Kinds 2, 3, 4 and 5 set the single logout, artifact resolution,
						// attribute query and single sign-on URLs. Each kind may have only one
						// location: a second, different location goes to Qe.y, while repeating the
						// same location for another binding is allowed.
						switch (sbLocalEndpoint.vX())
						{
							case 2:
								string sbLocalSLO = server.SingleLogoutService;
								int sbLocalSLOLen;
								if ((object)sbLocalSLO != null)
									sbLocalSLOLen = sbLocalSLO.Length;
								else
									sbLocalSLOLen = 0;
								if (sbLocalSLOLen > 0 && !Qe.d(server.SingleLogoutService, sbLocalEP))
									Qe.y(30408717, "Multiple endpoints of the same kind are not supported");
								server.SingleLogoutService = sbLocalEP;
								// Binding values from dtu.R are added into the mask, so listing
								// the same location once per binding builds up the combined set.
								server.SingleLogoutServiceBindings = (short)(server.SingleLogoutServiceBindings + dtu.R(sbLocalEndpoint.R()));
								break;
							case 3:
								string sbLocalARS = server.ArtifactResolutionService;
								int sbLocalARSLen;
								if ((object)sbLocalARS != null)
									sbLocalARSLen = sbLocalARS.Length;
								else
									sbLocalARSLen = 0;
								if (sbLocalARSLen > 0 && !Qe.d(server.ArtifactResolutionService, sbLocalEP))
									Qe.y(30408717, "Multiple endpoints of the same kind are not supported");
								// Artifact resolution accepts only binding code 1; any other code
								// goes to Qe.y with a message about SOAP bindings.
								if (sbLocalEndpoint.R() != 1)
									Qe.y(30408706, "Only SOAP bindings are supported for ArtifactResolutionService endpoints");
								server.ArtifactResolutionService = sbLocalEP;
								break;
							case 4:
								string sbLocalAQS = server.AttributeQueryService;
								int sbLocalAQSLen;
								if ((object)sbLocalAQS != null)
									sbLocalAQSLen = sbLocalAQS.Length;
								else
									sbLocalAQSLen = 0;
								if (sbLocalAQSLen > 0 && !Qe.d(server.AttributeQueryService, sbLocalEP))
									Qe.y(30408717, "Multiple endpoints of the same kind are not supported");
								server.AttributeQueryService = sbLocalEP;
								break;
							case 5:
								string sbLocalSSOService = server.SingleSignOnService;
								int sbLocalSSOServiceLen;
								if ((object)sbLocalSSOService != null)
									sbLocalSSOServiceLen = sbLocalSSOService.Length;
								else
									sbLocalSSOServiceLen = 0;
								if (sbLocalSSOServiceLen > 0 && !Qe.d(server.SingleSignOnService, sbLocalEP))
									Qe.y(30408717, "Multiple endpoints of the same kind are not supported");
								server.SingleSignOnService = sbLocalEP;
								server.SingleSignOnServiceBindings = (short)(server.SingleSignOnServiceBindings + dtu.R(sbLocalEndpoint.R()));
								break;
							default:
								Qe.y(30408716, "SP endpoint of unsupported type encountered (" + Qe.Wv(sbLocalEndpoint.vX()) + ")");
								break;
						}
					}
					catch (Exception)
					{
						sbLocalObj = sbLocalSSO;
						Qe.G(ref sbLocalObj);
						sbLocalSSO = (TElSAMLEndpoint)sbLocalObj;
						throw ;
					}
					sbLocalII++;
				}
				while (sbLocalII != sbLocalCount);
			}
			// Bits 524288, 1048576 and 2097152 of k().u() switch on assertion signing, response
			// signing and assertion encryption. DefaultServerConfig copies the first two back from
			// the server.
			server.SignAssertions = (self.k().u() & 524288) == 524288;
			server.SignResponse = (self.k().u() & 1048576) == 1048576;
			server.EncryptAssertions = (self.k().u() & 2097152) == 2097152;
			server.MetadataURL = self.Jo();
			server.SignatureValidationPolicy = dtu.jR(self.k().L());
			// Each user is registered with its pl() login and pf() value. A user whose pY() is
			// non-empty also gets an email-format identifier.
			int sbLocalCount2 = users.get_Count() - 1;
			int sbLocalI2 = 0;
			if (sbLocalI2 <= sbLocalCount2)
			{
				sbLocalCount2++;
				do
				{
					authSource.Add(users.s(sbLocalI2).pl(), users.s(sbLocalI2).pf());
					string sbLocalEmail = users.s(sbLocalI2).pY();
					int sbLocalEmailLen;
					if ((object)sbLocalEmail != null)
						sbLocalEmailLen = sbLocalEmail.Length;
					else
						sbLocalEmailLen = 0;
					if (sbLocalEmailLen > 0)
						authSource.SetIdentifier(users.s(sbLocalI2).pl(), "urn:oasis:names:tc:SAML:2.0:nameid-format:email", users.s(sbLocalI2).pY(), true);
					sbLocalI2++;
				}
				while (sbLocalI2 != sbLocalCount2);
			}
		}
		/// <summary>
		/// Rebuilds the stored configuration from the server after local IdP metadata has been
		/// loaded, in the opposite direction from FillSPs. The gbo endpoint list is cleared and
		/// refilled from the server's service URLs, the server's certificates are copied into the
		/// holders, and the signing flags and metadata URL are updated.
		/// </summary>
		protected void DefaultServerConfig()
		{
			dGn self = this;
			gbo.Clear();
			gbq.d();
			// The certificate fields are cleared first, so a certificate the loaded server lacks
			// does not survive from the earlier configuration.
			self.y((ddf)null);
			self.P((ddf)null);
			self.d((ddf)null);
			string sbLocalURL = server.URL;
			string sbLocalSSOService = server.SingleSignOnService;
			int sbLocalSSOServiceLen;
			if ((object)sbLocalSSOService != null)
				sbLocalSSOServiceLen = sbLocalSSOService.Length;
			else
				sbLocalSSOServiceLen = 0;
			string sbLocalLocation;
			if (sbLocalSSOServiceLen > 0)
			{
				sbLocalLocation = SBXMLSAMLCommon.__Global.ComposeEndpointURL(sbLocalURL, server.SingleSignOnService);
				// Each binding bit in the mask becomes its own entry. Bits 8, 16 and 32 call
				// self.J with second argument 3, 4 and 5 for the same location, and -1 for the
				// last two arguments.
				if ((8 & server.SingleSignOnServiceBindings) == 8)
					self.J(5, 3, sbLocalLocation, -1, -1);
				if ((16 & server.SingleSignOnServiceBindings) == 16)
					self.J(5, 4, sbLocalLocation, -1, -1);
				if ((32 & server.SingleSignOnServiceBindings) == 32)
					self.J(5, 5, sbLocalLocation, -1, -1);
			}
			string sbLocalSLOService = server.SingleLogoutService;
			int sbLocalSLOServiceLen;
			if ((object)sbLocalSLOService != null)
				sbLocalSLOServiceLen = sbLocalSLOService.Length;
			else
				sbLocalSLOServiceLen = 0;
			if (sbLocalSLOServiceLen > 0)
			{
				sbLocalLocation = SBXMLSAMLCommon.__Global.ComposeEndpointURL(sbLocalURL, server.SingleLogoutService);
				if ((8 & server.SingleLogoutServiceBindings) == 8)
					self.J(2, 3, sbLocalLocation, -1, -1);
				if ((16 & server.SingleLogoutServiceBindings) == 16)
					self.J(2, 4, sbLocalLocation, -1, -1);
				if ((32 & server.SingleLogoutServiceBindings) == 32)
					self.J(2, 5, sbLocalLocation, -1, -1);
			}
			string sbLocalAQS = server.AttributeQueryService;
			int sbLocalAQSLen;
			if ((object)sbLocalAQS != null)
				sbLocalAQSLen = sbLocalAQS.Length;
			else
				sbLocalAQSLen = 0;
			if (sbLocalAQSLen > 0)
			{
				sbLocalLocation = SBXMLSAMLCommon.__Global.ComposeEndpointURL(sbLocalURL, server.AttributeQueryService);
				self.J(4, 1, sbLocalLocation, -1, -1);
			}
			string sbLocalARS = server.ArtifactResolutionService;
			int sbLocalARSLen;
			if ((object)sbLocalARS != null)
				sbLocalARSLen = sbLocalARS.Length;
			else
				sbLocalARSLen = 0;
			if (sbLocalARSLen > 0)
			{
				sbLocalLocation = SBXMLSAMLCommon.__Global.ComposeEndpointURL(sbLocalURL, server.ArtifactResolutionService);
				// The artifact resolution entry is recorded only when bit 2 of its binding mask is
				// set, and then with second argument 1.
				if ((2 & server.ArtifactResolutionServiceBindings) == 2)
					self.J(3, 1, sbLocalLocation, -1, -1);
			}
			byte[] sbLocalCert;
			ddf sbLocalCt;
			object sbLocalObj;
			// The certificate bytes are cloned into a temporary ddf that is handed to the setter,
			// and the temporary then goes through Qe.G. The d setter also updates
			// server.SignMetadata.
			if (server.EncryptionCertificate != null)
			{
				sbLocalCert = SBBufferUtils.__Global.CloneArrayPtr(server.EncryptionCertificate.CertificateBinary, 0, server.EncryptionCertificate.CertificateSize);
				sbLocalCt = new ddf(sbLocalCert, 0, sbLocalCert != null ? sbLocalCert.Length : 0);
				try
				{
					self.P(sbLocalCt);
				}
				finally
				{
					sbLocalObj = sbLocalCt;
					Qe.G(ref sbLocalObj);
					sbLocalCt = (ddf)sbLocalObj;
				}
			}
			if (server.SigningCertificate != null)
			{
				sbLocalCert = SBBufferUtils.__Global.CloneArrayPtr(server.SigningCertificate.CertificateBinary, 0, server.SigningCertificate.CertificateSize);
				sbLocalCt = new ddf(sbLocalCert, 0, sbLocalCert != null ? sbLocalCert.Length : 0);
				try
				{
					self.y(sbLocalCt);
				}
				finally
				{
					sbLocalObj = sbLocalCt;
					Qe.G(ref sbLocalObj);
					sbLocalCt = (ddf)sbLocalObj;
				}
			}
			if (server.MetaSigningCertificate != null)
			{
				sbLocalCert = SBBufferUtils.__Global.CloneArrayPtr(server.MetaSigningCertificate.CertificateBinary, 0, server.MetaSigningCertificate.CertificateSize);
				sbLocalCt = new ddf(sbLocalCert, 0, sbLocalCert != null ? sbLocalCert.Length : 0);
				try
				{
					self.d(sbLocalCt);
				}
				finally
				{
					sbLocalObj = sbLocalCt;
					Qe.G(ref sbLocalObj);
					sbLocalCt = (ddf)sbLocalObj;
				}
			}
			// The signing flags are only added here, never cleared, so bits already set in k().u()
			// stay set.
			self.O().np(0);
			if (server.SignAssertions)
				self.k().jj(self.k().u() | 524288);
			if (server.SignResponse)
				self.k().jj(self.k().u() | 1048576);
			// The metadata URL becomes absolute by composing it with the server URL.
			self.O(SBXMLSAMLCommon.__Global.ComposeEndpointURL(sbLocalURL, server.MetadataURL));
		}
		/// <summary>
		/// Returns the current IdP session's id. The result is empty when the thread is not an IdP
		/// session thread or has no provider or session.
		/// </summary>
		protected string GetSessionID(TElSimpleSAMLServerSessionThread o)
		{
			string sbLocalResult = "";
			if ((object)o is TElSimpleSAMLIdPServerSessionThread && ((object)o as TElSimpleSAMLIdPServerSessionThread).IdentityProvider != null && ((object)o as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession != null)
				sbLocalResult = ((object)o as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentSession.Session;
			return sbLocalResult;
		}
		/// <summary>
		/// The accessors below either forward to the server or to fileSystem, or expose the fields.
		/// The certificate, chain, user and key setters copy values into their holders.
		/// </summary>
		public bool d()
		{
			return server.Active;
		}
		public string L()
		{
			return fileSystem.BasePath;
		}
		public void h(string value)
		{
			fileSystem.BasePath = value;
		}
		public string P()
		{
			return server.Host;
		}
		public void k(string value)
		{
			server.Host = value;
		}
		public string b()
		{
			return server.URL;
		}
		public void V(string value)
		{
			server.URL = value;
		}
		public int s()
		{
			return server.Port;
		}
		public void R(int value)
		{
			server.Port = value;
		}
		public bool M()
		{
			return offlineMode;
		}
		public void X(bool value)
		{
			offlineMode = value;
		}
		public ddH u()
		{
			return trustedCerts;
		}
		/// <summary>
		/// Assigning the current value, or the holder itself, changes nothing. When zs.dB(value) is
		/// true, the holder takes the contents through Ya and trustedCerts points at the holder;
		/// otherwise the holder is cleared and the field is nulled.
		/// </summary>
		public void J(ddH value)
		{
			if ((object)value != (object)trustedCerts && (object)value != (object)trustedCertsHolder)
			{
				if (zs.dB(value))
				{
					trustedCertsHolder.Ya(value);
					trustedCerts = trustedCertsHolder;
				}
				else
				{
					trustedCertsHolder.Clear();
					trustedCerts = null;
				}
			}
		}
		public ddH JC()
		{
			return signingChain;
		}
		/// <summary>
		/// Applies the same rule as J(ddH) to the signing chain.
		/// </summary>
		public void E(ddH value)
		{
			if ((object)value != (object)signingChain && (object)value != (object)signingChainHolder)
			{
				if (zs.dB(value))
				{
					signingChainHolder.Ya(value);
					signingChain = signingChainHolder;
				}
				else
				{
					signingChainHolder.Clear();
					signingChain = null;
				}
			}
		}
		public ddf JJ()
		{
			return signingCert;
		}
		/// <summary>
		/// Unlike the list setters, a rejected value does not clear the holder. The held
		/// certificate, if any, is invalidated and only the field becomes null, which is the field
		/// UpdateSSLServer checks.
		/// </summary>
		public void y(ddf value)
		{
			if ((object)value != (object)signingCert)
			{
				if (zs.dB(value))
				{
					signingCertHolder.YB(value);
					signingCert = signingCertHolder;
				}
				else
				{
					if (signingCertHolder.fL() != null)
						signingCertHolder.fL().Invalidate();
					signingCert = null;
				}
			}
		}
		public ddf Jy()
		{
			return encryptionCert;
		}
		public void P(ddf value)
		{
			if ((object)value != (object)encryptionCert)
			{
				if (zs.dB(value))
				{
					encryptionCertHolder.YB(value);
					encryptionCert = encryptionCertHolder;
				}
				else
				{
					if (encryptionCertHolder.fL() != null)
						encryptionCertHolder.fL().Invalidate();
					encryptionCert = null;
				}
			}
		}
		public ddf Jv()
		{
			return metaSigningCert;
		}
		public void d(ddf value)
		{
			if ((object)value != (object)metaSigningCert)
			{
				if (zs.dB(value))
				{
					metaSigningCertHolder.YB(value);
					metaSigningCert = metaSigningCertHolder;
				}
				else
				{
					if (metaSigningCertHolder.fL() != null)
						metaSigningCertHolder.fL().Invalidate();
					metaSigningCert = null;
				}
				// The server signs metadata exactly when a metadata-signing certificate is set.
				// This line runs only when the value changed.
				server.SignMetadata = !(metaSigningCert == null);
			}
		}
		public string Jo()
		{
			return server.MetadataURL;
		}
		public void O(string value)
		{
			server.MetadataURL = value;
		}
		/// <summary>
		/// Confirmation certificate setter, following the same rule as the other certificate
		/// setters.
		/// </summary>
		public void c(ddf value)
		{
			if ((object)value != (object)confirmationCert)
			{
				if (zs.dB(value))
				{
					confirmationCertHolder.YB(value);
					confirmationCert = confirmationCertHolder;
				}
				else
				{
					if (confirmationCertHolder.fL() != null)
						confirmationCertHolder.fL().Invalidate();
					confirmationCert = null;
				}
			}
		}
		public bool JX()
		{
			return server.AllowIDPSSO;
		}
		public void T(bool value)
		{
			server.AllowIDPSSO = value;
		}
		public string Ji()
		{
			return server.IDPSSOPage;
		}
		public void Ln(string value)
		{
			server.IDPSSOPage = value;
		}
		public string JN()
		{
			return server.AuthFormTemplate;
		}
		public void LL(string value)
		{
			server.AuthFormTemplate = value;
		}
		public int Jt()
		{
			return server.LoginAttemptsLimit;
		}
		public void LU(int value)
		{
			server.LoginAttemptsLimit = value;
		}
		public string Jg()
		{
			return server.IDPSSOPageContent;
		}
		public void Li(string value)
		{
			server.IDPSSOPageContent = value;
		}
		public @as JH()
		{
			return socketSettings;
		}
		/// <summary>
		/// tlsSettings is stored as au and handed out as aw.
		/// </summary>
		public aw Jf()
		{
			return tlsSettings;
		}
		public ddJ Ja()
		{
			return auxSettings;
		}
		public dHd Je()
		{
			return users;
		}
		/// <summary>
		/// Replaces the user list: it is emptied first and refilled only when zs.dB(value) is true.
		/// Passing the current list changes nothing.
		/// </summary>
		public void LW(dHd value)
		{
			if ((object)value != (object)users)
			{
				users.Clear();
				if (zs.dB(value))
					users.Ya(value);
			}
		}
		public int Jd()
		{
			return server.HandshakeTimeout;
		}
		public void Lh(int value)
		{
			server.HandshakeTimeout = value;
		}
		public zK JL()
		{
			return connectionInfo;
		}
		public ddH JP()
		{
			return clientChain;
		}
		public nH JK()
		{
			return signingKey;
		}
		/// <summary>
		/// Signing key setter. A rejected value invalidates the held key's q and nulls signingKey.
		/// </summary>
		public void Lk(nH value)
		{
			if ((object)value != (object)signingKey)
			{
				if (zs.dB(value))
				{
					signingKeyHolder.YB(value);
					signingKey = signingKeyHolder;
				}
				else
				{
					if (signingKeyHolder.q != null)
						signingKeyHolder.q.Invalidate();
					signingKey = null;
				}
			}
		}
		public dtn Jq()
		{
			return serviceProviders;
		}
		/*<summary> Publishes the ProcessingCompleted event of TElSimpleSAMLIdPServer instance. </summary>*/
		public void H(long trafficId, string clientAddr, string uri, int status, string statusMessage, bool handled)
		{
			// Fires ProcessingCompleted. M, u and z call it after each request, so the sink sees
			// the status, the message and the handled flag.
			if (eventSink != null)
				eventSink.FireProcessingCompleted(trafficId, clientAddr, uri, status, statusMessage, handled);
		}
		/// <summary>
		/// Guard used by Lf and LL: an inactive server goes to Qe.y. Unlike the header methods, it
		/// does not consider offline mode.
		/// </summary>
		public void Jw()
		{
			if (!server.Active)
				Qe.y(1048579, "The server is not active");
		}
		/// <summary>
		/// Reads named properties. Names are compared with Qe.d, values are converted to text by
		/// vl().vo, and unknown names go to the base class. BoundPort can be read here but has no
		/// branch in q.
		/// </summary>
		protected override string Yi(string propName)
		{
			if (Qe.d(propName, "AssertionsOneTimeUse"))
				return vl().vo(server.AssertionsOneTimeUse);
			else if (Qe.d(propName, "ServerName"))
				return vl().vo(server.ServerName);
			else if (Qe.d(propName, "MaxIssueInstantTimeDiff"))
				return vl().vo((long)server.MaxIssueInstantTimeDiff);
			else if (Qe.d(propName, "AssertionsTTL"))
				return vl().vo((long)server.AssertionsTTL);
			else if (Qe.d(propName, "DefaultPassiveAuthnContextClassRef"))
				return vl().vo(server.DefaultPassiveAuthnContextClassRef);
			else if (Qe.d(propName, "SubjectConfirmationMethod"))
				return vl().vo(server.SubjectConfirmationMethod);
			else if (Qe.d(propName, "DefaultNameIDPolicyFormat"))
				return vl().vo(server.DefaultNameIDPolicyFormat);
			else if (Qe.d(propName, "NotBeforeTimeout"))
				return vl().vo((long)server.NotBeforeTimeout);
			else if (Qe.d(propName, "PortRangeFrom"))
				return vl().vo((long)server.PortRangeFrom);
			else if (Qe.d(propName, "PortRangeTo"))
				return vl().vo((long)server.PortRangeTo);
			else if (Qe.d(propName, "BoundPort"))
				return vl().vo((long)server.BoundPort);
			else if (Qe.d(propName, "SessionTTL"))
				return vl().vo((long)server.SessionTTL);
			else if (Qe.d(propName, "SessionTimeout"))
				return vl().vo((long)server.SessionTimeout);
			else if (Qe.d(propName, "HandshakeTimeout"))
				return vl().vo((long)server.HandshakeTimeout);
			else if (Qe.d(propName, "TempPath"))
				return vl().vo(tempPath);
			else if (Qe.d(propName, "DualStack"))
				return vl().vo(dualStack);
			else if (Qe.d(propName, "OrganizationName"))
				return vl().vo(organizationName);
			else if (Qe.d(propName, "OrganizationDisplayName"))
				return vl().vo(organizationDisplayName);
			else if (Qe.d(propName, "OrganizationURL"))
				return vl().vo(organizationURL);
			else if (Qe.d(propName, "OrganizationLang"))
				return vl().vo(organizationLang);
			else if (Qe.d(propName, "ContactPerson"))
				return vl().vo(contactPerson);
			else if (Qe.d(propName, "SessionStickAroundTime"))
				return vl().vo((long)((object)sessionManager as TElMemorySessionManager).DisposedStickAroundTime);
			else if (Qe.d(propName, "IgnoreSessionRefCountsWhenDisposing"))
				return vl().vo(((object)sessionManager as TElMemorySessionManager).IgnoreRefCountsWhenDisposing);
			else
				return base.Yi(propName);
		}
		/// <summary>
		/// Writes named properties. Text is converted with vl().V for flags, vl().W for numbers and
		/// vl().E for strings, and unknown names go to the base class.
		/// </summary>
		protected override void q(string propName, string propValue)
		{
			if (Qe.d(propName, "AssertionsOneTimeUse"))
				server.AssertionsOneTimeUse = vl().V(propValue);
			else if (Qe.d(propName, "ServerName"))
				server.ServerName = vl().E(propValue);
			else if (Qe.d(propName, "MaxIssueInstantTimeDiff"))
				server.MaxIssueInstantTimeDiff = vl().W(propValue);
			else if (Qe.d(propName, "AssertionsTTL"))
				server.AssertionsTTL = vl().W(propValue);
			else if (Qe.d(propName, "DefaultPassiveAuthnContextClassRef"))
				server.DefaultPassiveAuthnContextClassRef = vl().E(propValue);
			else if (Qe.d(propName, "SubjectConfirmationMethod"))
				server.SubjectConfirmationMethod = vl().E(propValue);
			else if (Qe.d(propName, "DefaultNameIDPolicyFormat"))
				server.DefaultNameIDPolicyFormat = vl().E(propValue);
			else if (Qe.d(propName, "NotBeforeTimeout"))
				server.NotBeforeTimeout = vl().W(propValue);
			else if (Qe.d(propName, "PortRangeFrom"))
				server.PortRangeFrom = vl().W(propValue);
			else if (Qe.d(propName, "PortRangeTo"))
				server.PortRangeTo = vl().W(propValue);
			else if (Qe.d(propName, "SessionTTL"))
				server.SessionTTL = vl().W(propValue);
			else if (Qe.d(propName, "SessionTimeout"))
				server.SessionTimeout = vl().W(propValue);
			else if (Qe.d(propName, "HandshakeTimeout"))
				server.HandshakeTimeout = vl().W(propValue);
			else if (Qe.d(propName, "TempPath"))
				tempPath = vl().E(propValue);
			else if (Qe.d(propName, "DualStack"))
				dualStack = vl().V(propValue);
			else if (Qe.d(propName, "OrganizationName"))
				organizationName = vl().E(propValue);
			else if (Qe.d(propName, "OrganizationDisplayName"))
				organizationDisplayName = vl().E(propValue);
			else if (Qe.d(propName, "OrganizationURL"))
				organizationURL = vl().E(propValue);
			else if (Qe.d(propName, "OrganizationLang"))
				organizationLang = vl().E(propValue);
			else if (Qe.d(propName, "ContactPerson"))
				contactPerson = vl().E(propValue);
			else if (Qe.d(propName, "SessionStickAroundTime"))
				((object)sessionManager as TElMemorySessionManager).DisposedStickAroundTime = vl().W(propValue);
			else if (Qe.d(propName, "IgnoreSessionRefCountsWhenDisposing"))
				((object)sessionManager as TElMemorySessionManager).IgnoreRefCountsWhenDisposing = vl().V(propValue);
			else base.q(propName, propValue);
		}
		/// <summary>
		/// Reset hook: the base state is reset first, then the server is rebuilt.
		/// </summary>
		protected override void ve()
		{
			dGn self = this;
			base.ve();
			self.InternalInitialize();
		}
		/*<summary> Constructor. </summary>*/
		public dGn(object aOwner, object bScope) : base(aOwner, bScope)
		{
			dGn self = this;
			// Events are delivered only when the owner is a dGB; any other owner leaves eventSink
			// null.
			if (aOwner is dGB)
				eventSink = (dGB)aOwner;
			// SAML core support is initialized before any SAML object below is created.
			SBXMLSAMLCore.__Global.Initialize();
			sessionManager = new TElMemorySessionManager();
			authSource = new TElSAMLIDPPasswordMemoryAuthSource();
			// Credential checks from the auth source are answered from the users list.
			authSource.OnValidateCredential += OnAuthSourceValidateCredentialHandler;
			artifactStorage = new TElMemoryArtifactStorage();
			fileSystem = new TElDiskFileSystemAdapter();
			dataBuffers = new zB();
			trustedCertsHolder = new ddH();
			trustedCerts = null;
			trustedCertStorage = new TElMemoryCertStorage((TSBComponentBase)null);
			signingChainHolder = new ddH();
			signingChain = null;
			signingChainStorage = new TElMemoryCertStorage((TSBComponentBase)null);
			signingCertHolder = new ddf();
			signingCert = null;
			encryptionCertHolder = new ddf();
			encryptionCert = null;
			metaSigningCertHolder = new ddf();
			metaSigningCert = null;
			confirmationCertHolder = new ddf();
			confirmationCert = null;
			users = new dHd();
			serviceProviders = new dtn();
			clientChain = new ddH();
			connectionInfo = null;
			signingKeyHolder = new nH();
			signingKey = null;
			// server starts null, so InternalInitialize skips Qe.G and simply creates the first
			// instance.
			server = null;
			socketSettings = new @as();
			tlsSettings = new au();
			auxSettings = new ddJ();
			// InternalInitialize runs only after every holder and storage exists, because it
			// clears them and attaches them to the server.
			self.InternalInitialize();
			ddO.gz().gt();
		}
		/// <summary>
		/// Passes each owned object through Qe.G in turn, then calls the base class. eventSink is
		/// not among them.
		/// </summary>
		public override void vo()
		{
			object sbLocalObj;
			sbLocalObj = server;
			Qe.G(ref sbLocalObj);
			server = (TElSimpleSAMLIdPServer)sbLocalObj;
			sbLocalObj = sessionManager;
			Qe.G(ref sbLocalObj);
			sessionManager = (TElCustomSessionManager)sbLocalObj;
			sbLocalObj = artifactStorage;
			Qe.G(ref sbLocalObj);
			artifactStorage = (TElCustomArtifactStorage)sbLocalObj;
			sbLocalObj = trustedCertStorage;
			Qe.G(ref sbLocalObj);
			trustedCertStorage = (TElMemoryCertStorage)sbLocalObj;
			sbLocalObj = trustedCertsHolder;
			Qe.G(ref sbLocalObj);
			trustedCertsHolder = (ddH)sbLocalObj;
			sbLocalObj = signingChainStorage;
			Qe.G(ref sbLocalObj);
			signingChainStorage = (TElMemoryCertStorage)sbLocalObj;
			sbLocalObj = signingChainHolder;
			Qe.G(ref sbLocalObj);
			signingChainHolder = (ddH)sbLocalObj;
			sbLocalObj = signingCertHolder;
			Qe.G(ref sbLocalObj);
			signingCertHolder = (ddf)sbLocalObj;
			sbLocalObj = encryptionCertHolder;
			Qe.G(ref sbLocalObj);
			encryptionCertHolder = (ddf)sbLocalObj;
			sbLocalObj = metaSigningCertHolder;
			Qe.G(ref sbLocalObj);
			metaSigningCertHolder = (ddf)sbLocalObj;
			sbLocalObj = confirmationCertHolder;
			Qe.G(ref sbLocalObj);
			confirmationCertHolder = (ddf)sbLocalObj;
			sbLocalObj = fileSystem;
			Qe.G(ref sbLocalObj);
			fileSystem = (TElDiskFileSystemAdapter)sbLocalObj;
			sbLocalObj = dataBuffers;
			Qe.G(ref sbLocalObj);
			dataBuffers = (zB)sbLocalObj;
			sbLocalObj = authSource;
			Qe.G(ref sbLocalObj);
			authSource = (TElSAMLIDPCustomAuthSource)sbLocalObj;
			sbLocalObj = socketSettings;
			Qe.G(ref sbLocalObj);
			socketSettings = (@as)sbLocalObj;
			sbLocalObj = tlsSettings;
			Qe.G(ref sbLocalObj);
			tlsSettings = (au)sbLocalObj;
			sbLocalObj = auxSettings;
			Qe.G(ref sbLocalObj);
			auxSettings = (ddJ)sbLocalObj;
			sbLocalObj = users;
			Qe.G(ref sbLocalObj);
			users = (dHd)sbLocalObj;
			sbLocalObj = serviceProviders;
			Qe.G(ref sbLocalObj);
			serviceProviders = (dtn)sbLocalObj;
			sbLocalObj = connectionInfo;
			Qe.G(ref sbLocalObj);
			connectionInfo = (zK)sbLocalObj;
			sbLocalObj = clientChain;
			Qe.G(ref sbLocalObj);
			clientChain = (ddH)sbLocalObj;
			sbLocalObj = signingKeyHolder;
			Qe.G(ref sbLocalObj);
			signingKeyHolder = (nH)sbLocalObj;
			base.vo();
		}
		/*<summary> Adds a new endpoint to the server. </summary>*/
		public void m(int type, int binding, string location, int priority, int index, string entityID)
		{
			// Adds one endpoint for an entity. An entity already in serviceProviders must also
			// exist in the server's list, while a new entity gets a dtB registration and a server
			// SP record. The endpoint is then added to the SP record by kind, and a dtp copy of
			// all parameters goes into gbp so that FillSPs can rebuild it.
			TElSAMLServiceProviderInfo sbLocalSP = null;
			TElSAMLEndpoint sbLocalSSO = null;
			int sbLocalServerProv = -1;
			int sbLocalC = serviceProviders.get_Count() - 1;
			int sbLocalI = 0;
			if (sbLocalI <= sbLocalC)
			{
				sbLocalC++;
				do
				{
					if (Qe.d(serviceProviders.J(sbLocalI).X(), entityID))
					{
						sbLocalServerProv = sbLocalI;
						break;
					}
					sbLocalI++;
				}
				while (sbLocalI != sbLocalC);
			}
			// A registration without a matching server record goes to Qe.y instead of creating a
			// second record.
			if (sbLocalServerProv >= 0)
			{
				sbLocalC = server.ServiceProviderCount - 1;
				sbLocalI = 0;
				if (sbLocalI <= sbLocalC)
				{
					sbLocalC++;
					do
					{
						if (Qe.d(server[sbLocalI].EntityID, entityID))
						{
							sbLocalSP = server[sbLocalI];
							break;
						}
						sbLocalI++;
					}
					while (sbLocalI != sbLocalC);
				}
				if (sbLocalSP == null)
					Qe.y(30408716, "The entity registration could not be found in the provider");
			}
			else
			{
				dtB sbLocalSPInfo = new dtB();
				serviceProviders.df(sbLocalSPInfo);
				sbLocalSP = new TElSAMLServiceProviderInfo();
				sbLocalSP.EntityID = entityID;
				sbLocalSPInfo.nE(sbLocalSP);
				server.AddServiceProvider(sbLocalSP);
			}
			sbLocalSSO = new TElSAMLEndpoint();
			sbLocalSSO.Location = location;
			sbLocalSSO.Binding = dtu.R(binding);
			sbLocalSSO._Index = index;
			sbLocalSSO.IsDefault = false;
			sbLocalSSO.Priority = priority;
			object sbLocalObj;
			try
			{
				// Uses the same kind codes as FillSPs: 1 for assertion consumer, 2 for single
				// logout, 3 for artifact resolution. On failure the endpoint goes through Qe.G,
				// the exception is rethrown and nothing is stored in gbp; a new entity registered
				// above stays registered.
				switch (type)
				{
					case 2:
						sbLocalSP.AddSingleLogoutService(sbLocalSSO);
						break;
					case 3:
						sbLocalSP.AddArtifactResolutionService(sbLocalSSO);
						break;
					case 1:
						sbLocalSP.AddAssertionConsumerService(sbLocalSSO);
						break;
					default:
						Qe.y(30408716, "SP endpoint of unsupported type encountered (" + Qe.Wv(type) + ")");
						break;
				}
			}
			catch (Exception)
			{
				sbLocalObj = sbLocalSSO;
				Qe.G(ref sbLocalObj);
				sbLocalSSO = (TElSAMLEndpoint)sbLocalObj;
				throw ;
			}
			dtp sbLocalEndpoint = new dtp();
			sbLocalEndpoint.L(sbLocalSSO);
			sbLocalEndpoint.jx(type);
			sbLocalEndpoint.A(binding);
			sbLocalEndpoint.jj(location);
			sbLocalEndpoint.jv(priority);
			sbLocalEndpoint.Z(index);
			sbLocalEndpoint.jq(entityID);
			gbp.df(sbLocalEndpoint);
		}
		/*<summary> Registers a new service provider. </summary>*/
		public void P(string entityID, string forwardedID)
		{
			// serviceProviders and the server's list must stay in step; this count check catches a
			// mismatch before any change is made.
			if (serviceProviders.get_Count() != server.ServiceProviderCount)
				Qe.y(1048579, "Internal error: inconsistent service state");
			int sbLocalCount = server.ServiceProviderCount - 1;
			int sbLocalI = 0;
			if (sbLocalI <= sbLocalCount)
			{
				sbLocalCount++;
				do
				{
					// EntityIDs must be unique across the server's providers; a duplicate goes to
					// Qe.y.
					if (Qe.d(entityID, server[sbLocalI].EntityID))
						Qe.y(1048577, "A service provider with this EntityID is already registered");
					sbLocalI++;
				}
				while (sbLocalI != sbLocalCount);
			}
			// If adding fails, the new record goes through Qe.G and the exception is not rethrown,
			// so the call returns without an error.
			TElSAMLServiceProviderInfo sbLocalSP = new TElSAMLServiceProviderInfo();
			try
			{
				sbLocalSP.EntityID = entityID;
				server.AddServiceProvider(sbLocalSP);
				dtB sbLocalSSA = new dtB();
				sbLocalSSA.nE(sbLocalSP);
				serviceProviders.df(sbLocalSSA);
			}
			catch (Exception)
			{
				object sbLocalObj = sbLocalSP;
				Qe.G(ref sbLocalObj);
				sbLocalSP = (TElSAMLServiceProviderInfo)sbLocalObj;
			}
		}
		/*<summary> Deregisters a service provider. </summary>*/
		public void LV(int Index)
		{
			// Only the server's list is changed. serviceProviders keeps its entry, and P compares
			// the counts of the two lists.
			server.RemoveServiceProvider(Index);
		}
		/*<summary> Gets basic metadata field. </summary>*/
		public string LR(string Field)
		{
			// Field names match without regard to case. An unknown field returns an empty string.
			if (SBStrUtils.__Global.StringEquals(Field, "ContactPerson", true))
				return contactPerson;
			else if (SBStrUtils.__Global.StringEquals(Field, "OrganizationName", true))
				return organizationName;
			else if (SBStrUtils.__Global.StringEquals(Field, "OrganizationDisplayName", true))
				return organizationDisplayName;
			else if (SBStrUtils.__Global.StringEquals(Field, "OrganizationURL", true))
				return organizationURL;
			else if (SBStrUtils.__Global.StringEquals(Field, "OrganizationLang", true))
				return organizationLang;
			return "";
		}
		/*<summary> Sets basic metadata field. </summary>*/
		public void d(string Field, string Value)
		{
			// Unknown field names are ignored.
			if (SBStrUtils.__Global.StringEquals(Field, "ContactPerson", true))
				contactPerson = Value;
			else if (SBStrUtils.__Global.StringEquals(Field, "OrganizationName", true))
				organizationName = Value;
			else if (SBStrUtils.__Global.StringEquals(Field, "OrganizationDisplayName", true))
				organizationDisplayName = Value;
			else if (SBStrUtils.__Global.StringEquals(Field, "OrganizationURL", true))
				organizationURL = Value;
			else if (SBStrUtils.__Global.StringEquals(Field, "OrganizationLang", true))
				organizationLang = Value;
		}
		/*<summary> Retrieves information about the specified session. </summary>*/
		public string O(string sessionID, string Info)
		{
			// Reads one session attribute as text. The session is found by id and released in the
			// finally block whatever happens. A missing or non-IdP session goes to Qe.y, and an
			// unknown attribute name gives an empty string.
			byte[] sbLocalBuf = null;
			TElSAMLSession sbLocalSession = server.FindSession(sessionID);
			TElSAMLIDPSession sbLocalIdPSession;
			string sbLocalResult = default(string);
			try
			{
				if ((object)sbLocalSession is TElSAMLIDPSession)
				{
					sbLocalIdPSession = (object)sbLocalSession as TElSAMLIDPSession;
					if (SBStrUtils.__Global.StringEquals(Info, "LoggedIn", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.LoggedIn);
					else if (SBStrUtils.__Global.StringEquals(Info, "Stage", true))
						sbLocalResult = vl().vo(SBSAMLIdentityProvider.__Global.IdPSessionStageEnumToStr(sbLocalIdPSession.Stage));
					else if (SBStrUtils.__Global.StringEquals(Info, "Login", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.Login);
					else if (SBStrUtils.__Global.StringEquals(Info, "Certificate", true))
					{
						if (sbLocalIdPSession.Certificate != null)
						{
							int sbLocalSz = 0;
							// The first SaveToBuffer call reports the needed size in sbLocalSz.
							// The buffer is then sized with Qe.P, and the second call fills it
							// before Qe.u converts it.
							sbLocalIdPSession.Certificate.SaveToBuffer(ref sbLocalBuf, ref sbLocalSz);
							sbLocalBuf = Qe.P(sbLocalBuf, sbLocalSz);
							sbLocalIdPSession.Certificate.SaveToBuffer(ref sbLocalBuf, ref sbLocalSz);
							sbLocalResult = vl().vo(Qe.u(sbLocalBuf, 0, sbLocalSz));
						}
						else
							sbLocalResult = "";
					}
					else if (SBStrUtils.__Global.StringEquals(Info, "NameID", true))
					{
						if (sbLocalIdPSession.NameID != null)
						{
							if ((object)sbLocalIdPSession.NameID is TElSAMLNameIDElement)
								sbLocalResult = vl().vo(((object)sbLocalIdPSession.NameID as TElSAMLNameIDElement).Value);
							else
								sbLocalResult = "";
						}
						else
							sbLocalResult = "";
					}
					else if (SBStrUtils.__Global.StringEquals(Info, "NameIDFormat", true))
					{
						if (sbLocalIdPSession.NameID != null)
						{
							if ((object)sbLocalIdPSession.NameID is TElSAMLNameIDElement)
								sbLocalResult = vl().vo(((object)sbLocalIdPSession.NameID as TElSAMLNameIDElement).Format);
							else
								sbLocalResult = "";
						}
						else
							sbLocalResult = "";
					}
					else if (SBStrUtils.__Global.StringEquals(Info, "FormattedNameID", true))
					{
						if (sbLocalIdPSession.NameID != null)
						{
							// FormattedNameID combines the value, format, name qualifier, SP name
							// qualifier and SP-provided id through drH.J.
							if ((object)sbLocalIdPSession.NameID is TElSAMLNameIDElement)
								sbLocalResult = vl().vo(drH.J(((object)sbLocalIdPSession.NameID as TElSAMLNameIDElement).Value, "", ((object)sbLocalIdPSession.NameID as TElSAMLNameIDElement).Format, ((object)sbLocalIdPSession.NameID as TElSAMLNameIDElement).NameQualifier, ((object)sbLocalIdPSession.NameID as TElSAMLNameIDElement).SPNameQualifier, ((object)sbLocalIdPSession.NameID as TElSAMLNameIDElement).SPProvidedID));
							else
								sbLocalResult = "";
						}
						else
							sbLocalResult = "";
					}
					else if (SBStrUtils.__Global.StringEquals(Info, "LoginAttempts", true))
						sbLocalResult = vl().vo((long)sbLocalIdPSession.LoginAttempts);
					else if (SBStrUtils.__Global.StringEquals(Info, "Binding", true))
						sbLocalResult = vl().vo(dtu.L(sbLocalIdPSession.Binding));
					else if (SBStrUtils.__Global.StringEquals(Info, "ResponseLocation", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.ResponseLocation);
					else if (SBStrUtils.__Global.StringEquals(Info, "AuthnContextClassRef", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.AuthnContextClassRef);
					else if (SBStrUtils.__Global.StringEquals(Info, "NameIDPolicyFormat", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.NameIDPolicyFormat);
					else if (SBStrUtils.__Global.StringEquals(Info, "NameIDPolicyIdentifier", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.NameIDPolicyIdentifier);
					else if (SBStrUtils.__Global.StringEquals(Info, "SessionIndex", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.SessionIndex);
					else if (SBStrUtils.__Global.StringEquals(Info, "IdPSSO", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.IdPSSO);
					else if (SBStrUtils.__Global.StringEquals(Info, "AuthnRequestID", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.AuthnRequestID);
					else if (SBStrUtils.__Global.StringEquals(Info, "LogoutRequestID", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.LogoutRequestID);
					else if (SBStrUtils.__Global.StringEquals(Info, "CustomAuthFlow", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.CustomAuthFlow);
					else if (SBStrUtils.__Global.StringEquals(Info, "URL", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.URL);
					else if (SBStrUtils.__Global.StringEquals(Info, "Session", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.Session);
					else if (SBStrUtils.__Global.StringEquals(Info, "RelayState", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.RelayState);
					else if (SBStrUtils.__Global.StringEquals(Info, "Expires", true))
						sbLocalResult = vl().vo(Qe.M(sbLocalIdPSession.Expires));
					else if (SBStrUtils.__Global.StringEquals(Info, "UserData", true))
						sbLocalResult = vl().vo(sbLocalIdPSession.UserData);
					else if (SBStrUtils.__Global.StringEquals(Info, "SP", true))
					{
						if (sbLocalIdPSession.LastSP != null)
							sbLocalResult = vl().vo(sbLocalIdPSession.LastSP.EntityID);
						else
							sbLocalResult = "";
					}
					else
						sbLocalResult = "";
				}
				else
					Qe.y(30408719, "Session not found (" + sessionID + ")");
			}
			finally
			{
				if (sbLocalSession != null)
					server.ReleaseSession(sbLocalSession);
			}
			return sbLocalResult;
		}
		/*<summary> Changes session-related information. </summary>*/
		public void YD(string sessionID, string Info, string Value)
		{
			// Changes one session attribute. The settable names are those O reads, except
			// LoggedIn, Stage, NameIDFormat, FormattedNameID, Binding, Expires and SP. A NameID
			// change applies only when the session already has one. The session is released in the
			// finally block.
			TElSAMLSession sbLocalSession = server.FindSession(sessionID);
			try
			{
				if ((object)sbLocalSession is TElSAMLIDPSession)
				{
					// sbLocalUnchanged stays true only when Info named a settable attribute,
					// including NameID on a session without one. The updated state is then sent to
					// the sink with connection id -1.
					bool sbLocalUnchanged = true;
					TElSAMLIDPSession sbLocalIdPSession = (object)sbLocalSession as TElSAMLIDPSession;
					if (SBStrUtils.__Global.StringEquals(Info, "Login", true))
						sbLocalIdPSession.Login = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "Certificate", true))
					{
						// The value is decoded by Qe.WS and loaded with LoadFromBufferAuto. A
						// non-zero result goes to Qe.y with the error number, and on any exception
						// the certificate object goes through Qe.G before the exception is
						// rethrown.
						byte[] sbLocalBuf = Qe.WS(vl().E(Value));
						TElX509Certificate sbLocalCert = new TElX509Certificate((TSBComponentBase)null);
						try
						{
							int sbLocalRet = sbLocalCert.LoadFromBufferAuto(sbLocalBuf, 0, (sbLocalBuf != null ? sbLocalBuf.Length : 0), "");
							if (sbLocalRet == 0)
								sbLocalIdPSession.Certificate = sbLocalCert;
							else
								Qe.y(30408708, "Failed to load certificate, error " + Qe.Wv(sbLocalRet));
						}
						catch (Exception)
						{
							object sbLocalObj = sbLocalCert;
							Qe.G(ref sbLocalObj);
							sbLocalCert = (TElX509Certificate)sbLocalObj;
							throw ;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(Info, "NameID", true))
					{
						if (sbLocalIdPSession.NameID != null)
							sbLocalIdPSession.NameID.TextValue = vl().E(Value);
					}
					else if (SBStrUtils.__Global.StringEquals(Info, "LoginAttempts", true))
						sbLocalIdPSession.LoginAttempts = vl().W(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "ResponseLocation", true))
						sbLocalIdPSession.ResponseLocation = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "AuthnContextClassRef", true))
						sbLocalIdPSession.AuthnContextClassRef = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "NameIDPolicyFormat", true))
						sbLocalIdPSession.NameIDPolicyFormat = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "NameIDPolicyIdentifier", true))
						sbLocalIdPSession.NameIDPolicyIdentifier = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "SessionIndex", true))
						sbLocalIdPSession.SessionIndex = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "IdPSSO", true))
						sbLocalIdPSession.IdPSSO = vl().V(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "AuthnRequestID", true))
						sbLocalIdPSession.AuthnRequestID = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "LogoutRequestID", true))
						sbLocalIdPSession.LogoutRequestID = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "CustomAuthFlow", true))
						sbLocalIdPSession.CustomAuthFlow = vl().V(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "URL", true))
						sbLocalIdPSession.URL = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "Session", true))
						sbLocalIdPSession.Session = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "RelayState", true))
						sbLocalIdPSession.RelayState = vl().E(Value);
					else if (SBStrUtils.__Global.StringEquals(Info, "UserData", true))
						sbLocalIdPSession.UserData = vl().E(Value);
					else
						sbLocalUnchanged = false;
					if (sbLocalUnchanged && eventSink != null)
					{
						string sbLocalStateData = sbLocalIdPSession.Save();
						eventSink.FireSessionStateSave(-1L, sessionID, sbLocalStateData);
					}
				}
				else
					Qe.y(30408719, "Session not found (" + sessionID + ")");
			}
			finally
			{
				if (sbLocalSession != null)
					server.ReleaseSession(sbLocalSession);
			}
		}
		/*<summary> Handles an arbitrary request, used internally. </summary>*/
		public byte[] c(long trafficId, byte[] requestData)
		{
			// Forwards raw request bytes to the server and returns its response bytes.
			return server.ProcessGenericRequest(trafficId, requestData);
		}
		/*<summary> Loads an identity provider or a service provider&apos;s metadata from a memory buffer. </summary>*/
		public void T(string metadata, bool isLocal)
		{
			dGn self = this;
			// Loads metadata text as UTF-8. Local metadata configures the IdP itself: the shared
			// session manager is reattached, and DefaultServerConfig then copies the result back
			// into the stored settings. Remote metadata becomes a new SP record added to the
			// server and to serviceProviders; a failure there is caught, and the call returns
			// without an error.
			byte[] sbLocalBuf = SBStrUtils.__Global.StrToUTF8(metadata);
			System.IO.MemoryStream sbLocalStream = new System.IO.MemoryStream();
			TElSAMLServiceProviderInfo sbLocalSP;
			dtB sbLocalSSA;
			object sbLocalObj;
			try
			{
				sbLocalStream.Write(sbLocalBuf, 0, sbLocalBuf != null ? sbLocalBuf.Length : 0);
				sbLocalStream.Position = 0L;
				if (isLocal)
				{
					server.LoadIdPMetadata(sbLocalStream);
					server.SessionManager = sessionManager;
					self.DefaultServerConfig();
				}
				else
				{
					sbLocalSP = new TElSAMLServiceProviderInfo();
					try
					{
						sbLocalSP.LoadMetadata(sbLocalStream);
						server.AddServiceProvider(sbLocalSP);
						sbLocalSSA = new dtB();
						sbLocalSSA.nE(sbLocalSP);
						serviceProviders.df(sbLocalSSA);
					}
					catch (Exception)
					{
						sbLocalObj = sbLocalSP;
						Qe.G(ref sbLocalObj);
						sbLocalSP = (TElSAMLServiceProviderInfo)sbLocalObj;
					}
				}
			}
			finally
			{
				sbLocalObj = sbLocalStream;
				Qe.G(ref sbLocalObj);
				sbLocalStream = (System.IO.MemoryStream)sbLocalObj;
			}
		}
		/*<summary> Retrieves a metadata of the identity provider or a service provider&apos;s metadata. </summary>*/
		public string Ln(bool isLocal, int Flags)
		{
			// Returns IdP metadata as text. On an inactive server the certificates are synced
			// first and, for local metadata, FillSPs builds the endpoints, so the output reflects
			// the current settings.
			dGn self = this;
			byte[] sbLocalData = null;
			if (!self.d())
			{
				self.UpdateSSLServer();
				if (isLocal)
					self.FillSPs();
			}
			System.IO.MemoryStream sbLocalStream = new System.IO.MemoryStream();
			object sbLocalObj;
			try
			{
				if (isLocal)
					server.SaveMetadata(sbLocalStream);
				else
					Qe.O();
				// The whole stream is read back into a byte array of its length and decoded as
				// UTF-8.
				sbLocalStream.Position = 0L;
				sbLocalData = Qe.P(sbLocalData, (int)sbLocalStream.Length);
				sbLocalStream.Read(sbLocalData, 0, sbLocalData != null ? sbLocalData.Length : 0);
				return SBStrUtils.__Global.UTF8ToStr(sbLocalData);
			}
			finally
			{
				sbLocalObj = sbLocalStream;
				Qe.G(ref sbLocalObj);
				sbLocalStream = (System.IO.MemoryStream)sbLocalObj;
			}
		}
		/*<summary> Starts the server. </summary>*/
		public void Jr()
		{
			// Starts the server. It requires a base path unless offline mode is on, and a server
			// that is not already active. Settings go in before activation in this order: TLS,
			// IPv6, dual stack, certificate storages, certificates and key, SP and endpoint
			// records, client authentication, and then the J hook with the server object.
			dGn self = this;
			if ((fileSystem.BasePath == null || fileSystem.BasePath.Length == 0) && !offlineMode)
				Qe.y(30408707, "Base directory not set");
			if (server.Active)
				Qe.y(1048579, "The server is already in active state");
			tlsSettings.J((TElSimpleSSLServer)server);
			server.UseIPv6 = socketSettings.dr();
			server.SocketSettings.DualStack = dualStack;
			// A storage is attached only when its holder has entries. An empty holder leaves the
			// server's storage setting as it was.
			if (trustedCertsHolder != null && trustedCertsHolder.P() > 0)
			{
				dfY.q(trustedCertsHolder, (TElCustomCertStorage)trustedCertStorage, true);
				server.CertStorage = trustedCertStorage;
			}
			if (signingChainHolder != null && signingChainHolder.P() > 0)
			{
				dfY.q(signingChainHolder, (TElCustomCertStorage)signingChainStorage, true);
				server.SigningCertStorage = signingChainStorage;
			}
			// FillSPs follows UpdateSSLServer and runs on every start, rebuilding the server's own
			// service URLs from gbo each time.
			self.UpdateSSLServer();
			self.FillSPs();
			if (clientAuthentication == 0)
				server.ClientAuthentication = false;
			else
			{
				server.ClientAuthentication = true;
				if (clientAuthentication == 1)
					server.AuthenticationLevel = TSBAuthenticationLevel.alRequestCert;
				else
					server.AuthenticationLevel = TSBAuthenticationLevel.alRequireCert;
			}
			self.J(0, "SAMLIdPServer.BeforeStartServer.SAMLIdPServer", (object)server);
			// In offline mode the method stops here, with everything configured but no listener. A
			// start failure is passed to zs.u with a message.
			if (!offlineMode)
			{
				try
				{
					server.Active = true;
				}
				catch (Exception e1)
				{
					zs.u(e1, "Failed to start the server");
				}
			}
		}
		/*<summary> Stops the server. </summary>*/
		public void Jb()
		{
			// Stops the listener if it is running, and passes a stop failure to zs.u. The two cert
			// storages are cleared in every case, and Jr refills them from the holders on the next
			// start.
			try
			{
				if (server.Active)
				{
					try
					{
						server.Active = false;
					}
					catch (Exception e5)
					{
						zs.u(e5, "Failed to stop the server");
					}
				}
			}
			finally
			{
				trustedCertStorage.Clear();
				signingChainStorage.Clear();
			}
		}
		/*<summary> Retrieves information about a binding layer connection, such as peer&apos;s certificate chain. </summary>*/
		public void Lf(long trafficId)
		{
			// Requires an active server. Fetches the connection details and the peer's
			// certificates for the id, which is narrowed to int for the server call.
			// connectionInfo is replaced, and clientChain is rebuilt from each certificate saved
			// with SaveToBuffer("", 1). The temporary info and storage go through Qe.G afterwards.
			dGn self = this;
			self.Jw();
			TElSimpleSSLServerConnectionInfo sbLocalInfo = new TElSimpleSSLServerConnectionInfo();
			TElMemoryCertStorage sbLocalStorage = new TElMemoryCertStorage();
			object sbLocalObj;
			try
			{
				server.GetConnectionInfo((int)trafficId, sbLocalInfo, sbLocalStorage);
				if (connectionInfo != null)
				{
					sbLocalObj = connectionInfo;
					Qe.G(ref sbLocalObj);
					connectionInfo = (zK)sbLocalObj;
				}
				connectionInfo = new zK(trafficId, sbLocalInfo.Address, sbLocalInfo.Port);
				connectionInfo.JN(sbLocalInfo.ConnectionInfo);
				clientChain.Clear();
				int sbLocalC = sbLocalStorage.Count - 1;
				int sbLocalI = 0;
				if (sbLocalI <= sbLocalC)
				{
					sbLocalC++;
					do
					{
						TElX509Certificate sbLocalCrt = sbLocalStorage[sbLocalI];
						byte[] sbLocalCert = sbLocalCrt.SaveToBuffer("", 1);
						ddf sbLocalCertObj = new ddf(sbLocalCert, 0, sbLocalCert != null ? sbLocalCert.Length : 0);
						clientChain.df(sbLocalCertObj);
						sbLocalI++;
					}
					while (sbLocalI != sbLocalC);
				}
			}
			finally
			{
				sbLocalObj = sbLocalStorage;
				Qe.G(ref sbLocalObj);
				sbLocalStorage = (TElMemoryCertStorage)sbLocalObj;
				sbLocalObj = sbLocalInfo;
				Qe.G(ref sbLocalObj);
				sbLocalInfo = (TElSimpleSSLServerConnectionInfo)sbLocalObj;
			}
		}
		/*<summary> Retrieves the list of currently connected clients. Lines are delimited by CRLF. </summary>*/
		public string Js()
		{
			// Every client line gets a CRLF, including the last one. With no clients the result is
			// an empty string.
			string sbLocalResult = "";
			TElStringList sbLocalClients = new TElStringList();
			try
			{
				server.ListClients(sbLocalClients);
				int sbLocalC = sbLocalClients.Count - 1;
				int sbLocalI = 0;
				if (sbLocalI <= sbLocalC)
				{
					sbLocalC++;
					do
					{
						sbLocalResult = sbLocalResult + sbLocalClients[sbLocalI] + "\r\n";
						sbLocalI++;
					}
					while (sbLocalI != sbLocalC);
				}
			}
			finally
			{
				object sbLocalObj = sbLocalClients;
				Qe.G(ref sbLocalObj);
				sbLocalClients = (TElStringList)sbLocalObj;
			}
			return sbLocalResult;
		}
		/*<summary> Disconnects the specified client. </summary>*/
		public bool LL(long trafficId, bool immediate)
		{
			// Requires an active server. A failed disconnect returns false after the exception is
			// passed to zs.u.
			dGn self = this;
			self.Jw();
			bool sbLocalResult;
			try
			{
				sbLocalResult = server.CloseClient((int)trafficId, immediate);
			}
			catch (Exception e2)
			{
				sbLocalResult = false;
				zs.u(e2, "Disconnect failed");
			}
			return sbLocalResult;
		}
		/// <summary>
		/// These overloads return 6 without using their arguments.
		/// </summary>
		public int L(long trafficId, string clientAddr, int clientPort, string uri)
		{
			return 6;
		}
		public int P(long trafficId, string clientAddr, int clientPort, string uri)
		{
			return 6;
		}
		public int u(long trafficId, string clientAddr, int clientPort, string uri, string request)
		{
			return 6;
		}
		public int X(long trafficId, string clientAddr, int clientPort, string uri, string request)
		{
			return 6;
		}
		public int w(long trafficId, string clientAddr, string uri, string request)
		{
			return 6;
		}
		public int b(long trafficId, string clientAddr, string uri, string request)
		{
			return 6;
		}
		public int s(long trafficId, string clientAddr, string uri, string request)
		{
			return 6;
		}
		/*<summary> Processes a logout request. </summary>*/
		public int M(long trafficId, string clientAddr, string samlMessage, string uri)
		{
			// Processes a sign-out message. The text goes in as UTF-8, the server may update the
			// client address, and the resulting bytes become the ProcessingCompleted message. The
			// status comes from s applied to the processing result and is returned to the caller.
			dGn self = this;
			byte[] sbLocalResult = null;
			string sbLocalClientAddr = clientAddr;
			bool sbLocalDone = false;
			TSBSAMLRequestProcessingResult sbLocalRes = server.ProcessSignOutRequest(trafficId, ref sbLocalClientAddr, SBStrUtils.__Global.StrToUTF8(samlMessage), ref sbLocalResult, ref sbLocalDone);
			int sbLocalStatus = self.s(sbLocalRes);
			self.H(trafficId, sbLocalClientAddr, uri, sbLocalStatus, SBStrUtils.__Global.UTF8ToStr(sbLocalResult), sbLocalDone);
			return sbLocalStatus;
		}
		/*<summary> Processes a sign-on request. </summary>*/
		public int u(long trafficId, string clientAddr, string samlMessage, string uri)
		{
			// Same flow as M, for sign-on requests.
			dGn self = this;
			byte[] sbLocalResult = null;
			string sbLocalClientAddr = clientAddr;
			bool sbLocalDone = false;
			TSBSAMLRequestProcessingResult sbLocalRes = server.ProcessSignOnRequest(trafficId, ref sbLocalClientAddr, SBStrUtils.__Global.StrToUTF8(samlMessage), ref sbLocalResult, ref sbLocalDone);
			int sbLocalStatus = self.s(sbLocalRes);
			self.H(trafficId, sbLocalClientAddr, uri, sbLocalStatus, SBStrUtils.__Global.UTF8ToStr(sbLocalResult), sbLocalDone);
			return sbLocalStatus;
		}
		/*<summary> Processes a submitted login form. </summary>*/
		public int z(long trafficId, string clientAddr, string samlMessage, string uri)
		{
			// Same flow as M, for a posted login form.
			dGn self = this;
			byte[] sbLocalResult = null;
			string sbLocalClientAddr = clientAddr;
			bool sbLocalDone = false;
			TSBSAMLRequestProcessingResult sbLocalRes = server.ProcessLoginForm(trafficId, ref sbLocalClientAddr, SBStrUtils.__Global.StrToUTF8(samlMessage), ref sbLocalResult, ref sbLocalDone);
			int sbLocalStatus = self.s(sbLocalRes);
			self.H(trafficId, sbLocalClientAddr, uri, sbLocalStatus, SBStrUtils.__Global.UTF8ToStr(sbLocalResult), sbLocalDone);
			return sbLocalStatus;
		}
		/*<summary> Retrieves information about HTTP request headers from a client request. </summary>*/
		public string LU(long trafficId, string headerName)
		{
			// Reads a request header for a connection. Custom headers are checked first against
			// headerName followed by ': '. Otherwise an empty name returns the raw headers, and
			// known names map to request fields, with date headers formatted as UTC text. Errors
			// are passed to zs.u, and the result then stays empty.
			if (!server.Active && !offlineMode)
				Qe.y(1048579, "The server is not active");
			string sbLocalResult = "";
			try
			{
				TElTCPServerClientThread sbLocalThr = server.GetClientThreadByID((int)trafficId);
				if (((object)sbLocalThr is TElSimpleSAMLIdPServerSessionThread) && ((object)sbLocalThr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentRequest != null)
				{
					TElHTTPServerRequestParams sbLocalRequestInfo = ((object)sbLocalThr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentRequest;
					TElStringList sbLocalCustomHeaders = sbLocalRequestInfo.CustomHeaders;
					bool sbLocalFound = false;
					int sbLocalC = sbLocalCustomHeaders.Count - 1;
					int sbLocalI = 0;
					if (sbLocalI <= sbLocalC)
					{
						sbLocalC++;
						do
						{
							// A custom header line matches when the position Qe.u reports for the
							// 'headerName: ' prefix equals Qe.d(). The value is taken with Qe.JC
							// from just past that prefix.
							if (Qe.u(sbLocalCustomHeaders[sbLocalI], headerName + ": ") == Qe.d())
							{
								sbLocalResult = Qe.JC(sbLocalCustomHeaders[sbLocalI], (headerName + ": ").Length + Qe.d());
								sbLocalFound = true;
								break;
							}
							sbLocalI++;
						}
						while (sbLocalI != sbLocalC);
					}
					if (!sbLocalFound)
					{
						string sbLocalHeaderName = Qe.WD(headerName);
						// The empty-name test uses headerName itself, while the name comparisons
						// use its Qe.WD form. Both 'cookie' and 'cookies' return the Cookies list,
						// and any other name falls back to GetHeaderByName on the custom headers.
						if (SBStrUtils.__Global.StringIsEmpty(headerName))
							sbLocalResult = sbLocalRequestInfo.RawHeaders;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "content-length"))
							sbLocalResult = Qe.WW(sbLocalRequestInfo.ContentLength);
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "content-range-start"))
							sbLocalResult = Qe.WW(sbLocalRequestInfo.ContentRangeStart);
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "content-range-end"))
							sbLocalResult = Qe.WW(sbLocalRequestInfo.ContentRangeEnd);
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "content-range-fullsize"))
							sbLocalResult = Qe.WW(sbLocalRequestInfo.ContentRangeFullSize);
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "content-type"))
							sbLocalResult = sbLocalRequestInfo.ContentType;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "custom"))
							sbLocalResult = sbLocalRequestInfo.CustomHeaders.Text;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "cookies") || SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "cookie"))
							sbLocalResult = sbLocalRequestInfo.Cookies.Text;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "date"))
							sbLocalResult = SBDateUtils.__Global.DateTimeToUTCTime(sbLocalRequestInfo.Date, true);
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "accept"))
							sbLocalResult = sbLocalRequestInfo.Accept;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "accept-charset"))
							sbLocalResult = sbLocalRequestInfo.AcceptCharset;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "accept-language"))
							sbLocalResult = sbLocalRequestInfo.AcceptLanguage;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "authorization"))
							sbLocalResult = sbLocalRequestInfo.Authorization;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "connection"))
							sbLocalResult = sbLocalRequestInfo.Connection;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "if-match"))
							sbLocalResult = sbLocalRequestInfo.IfMatch;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "if-modified-since"))
							sbLocalResult = SBDateUtils.__Global.DateTimeToUTCTime(sbLocalRequestInfo.IfModifiedSince, true);
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "if-none-match"))
							sbLocalResult = sbLocalRequestInfo.IfNoneMatch;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "if-unmodified-since"))
							sbLocalResult = SBDateUtils.__Global.DateTimeToUTCTime(sbLocalRequestInfo.IfUnmodifiedSince, true);
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "from"))
							sbLocalResult = sbLocalRequestInfo.From;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "referer"))
							sbLocalResult = sbLocalRequestInfo.Referer;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "user-agent"))
							sbLocalResult = sbLocalRequestInfo.UserAgent;
						else if (SBStrUtils.__Global.StringEquals(sbLocalHeaderName, "host"))
							sbLocalResult = sbLocalRequestInfo.Host;
						else
							sbLocalResult = SBHTTPSCommon.TElHTTPUtils.GetHeaderByName(sbLocalRequestInfo.CustomHeaders, headerName);
					}
				}
			}
			catch (Exception e22)
			{
				zs.u(e22, "Failed to read the response data");
			}
			return sbLocalResult;
		}
		/*<summary> Retrieves information about HTTP response headers. </summary>*/
		public string Li(long trafficId, string headerName)
		{
			// Same lookup as LU, but only over the response's custom headers and without a
			// fallback to named fields.
			if (!server.Active && !offlineMode)
				Qe.y(1048579, "The server is not active");
			string sbLocalResult = "";
			try
			{
				TElTCPServerClientThread sbLocalThr = server.GetClientThreadByID((int)trafficId);
				if (((object)sbLocalThr is TElSimpleSAMLIdPServerSessionThread) && ((object)sbLocalThr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse != null)
				{
					TElStringList sbLocalCustomHeaders = ((object)sbLocalThr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse.CustomHeaders;
					int sbLocalC = sbLocalCustomHeaders.Count - 1;
					int sbLocalI = 0;
					if (sbLocalI <= sbLocalC)
					{
						sbLocalC++;
						do
						{
							if (Qe.u(sbLocalCustomHeaders[sbLocalI], headerName + ": ") == Qe.d())
							{
								sbLocalResult = Qe.JC(sbLocalCustomHeaders[sbLocalI], (headerName + ": ").Length + Qe.d());
								break;
							}
							sbLocalI++;
						}
						while (sbLocalI != sbLocalC);
					}
				}
			}
			catch (Exception e23)
			{
				zs.u(e23, "Failed to read the response data");
			}
			return sbLocalResult;
		}
		/*<summary> Sets HTTP response headers </summary>*/
		public void YK(long trafficId, string headerName, string value)
		{
			// Sets a response header. The first custom header line matching 'headerName: ' is
			// replaced with the new value; otherwise a new line is appended. Errors are passed to
			// zs.u.
			if (!server.Active && !offlineMode)
				Qe.y(1048579, "The server is not active");
			try
			{
				TElTCPServerClientThread sbLocalThr = server.GetClientThreadByID((int)trafficId);
				if (((object)sbLocalThr is TElSimpleSAMLIdPServerSessionThread) && ((object)sbLocalThr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse != null)
				{
					TElStringList sbLocalCustomHeaders = ((object)sbLocalThr as TElSimpleSAMLIdPServerSessionThread).IdentityProvider.CurrentResponse.CustomHeaders;
					bool sbLocalFound = false;
					int sbLocalC = sbLocalCustomHeaders.Count - 1;
					int sbLocalI = 0;
					if (sbLocalI <= sbLocalC)
					{
						sbLocalC++;
						do
						{
							if (Qe.u(sbLocalCustomHeaders[sbLocalI], headerName + ": ") == Qe.d())
							{
								sbLocalCustomHeaders[sbLocalI] = headerName + ": " + value;
								sbLocalFound = true;
								break;
							}
							sbLocalI++;
						}
						while (sbLocalI != sbLocalC);
					}
					if (!sbLocalFound)
						sbLocalCustomHeaders.Add(headerName + ": " + value);
				}
			}
			catch (Exception e21)
			{
				zs.u(e21, "Failed to write the response data");
			}
		}
		/*<summary> Returns a memory buffer used to store the contents of the current request. </summary>*/
		public byte[] LW(long trafficId, string File)
		{
			// Reads the entry stored under the connection id and the empty name; File is not part
			// of the key here.
			return dataBuffers.Yf(trafficId, "");
		}
		/*<summary> Sets a memory buffer to store the contents of the current response. </summary>*/
		public void YH(long trafficId, string File, byte[] Data)
		{
			// Stores data under the connection id and File. The resource read handler takes it
			// back with File equal to the dtO's v.
			dataBuffers.d(trafficId, File, Data);
		}
		/*<summary> Returns a memory buffer used to store the contents of a resource. </summary>*/
		public byte[] Lh(long trafficId, string File)
		{
			// Reads the entry stored under the connection id and File, the pair the write handler
			// fills before FireResourceWrite.
			return dataBuffers.Yf(trafficId, File);
		}
		/// <summary>
		/// Same as JC.
		/// </summary>
		public ddH JM()
		{
			dGn self = this;
			return self.JC();
		}
		/// <summary>
		/// Returns the shared Ny instance, which supplies the vo, V, W and E conversions used by
		/// the property and session methods.
		/// </summary>
		public override QH.Xe vl()
		{
			return Ny.Instance;
		}
		/// <summary>
		/// Factory and type descriptor for dGn: vf reports the type, and w constructs an instance
		/// with an owner and a scope.
		/// </summary>
		public class Ny : dti.Ns
		{
			internal static readonly Ny Instance;
			public Ny()
			{
			}
			/// <summary>
			/// The single instance is created once, by the static constructor.
			/// </summary>
			static Ny()
			{
				Instance = new Ny();
			}
			public override Type vf()
			{
				return typeof(dGn);
			}
			public override object w(object aOwner, object bScope)
			{
				return new dGn(aOwner, bScope);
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

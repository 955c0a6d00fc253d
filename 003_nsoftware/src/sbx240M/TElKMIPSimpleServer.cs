/*
 * Wraps an internal KMIP server object (FKMIPServer) and turns each of its connection, TLS, HTTP
 * and KMIP operation events into a call on the owning Thc component, so the owner's handlers can
 * accept, veto or carry out every request. Values an event passes by ref are handed to the owner's
 * Fire methods in arrays and read back afterwards, so whatever the owner leaves there becomes the
 * server's answer. Certificates, keys and result buffers move through three per-client slot stores
 * keyed by ClientID. A handler stages data there; the owner reads or replaces it with
 * GetClientCert, SetClientCert, GetClientKey, SetClientKey or SetClientBytes while its event runs;
 * the handler then reads the slot back and clears it in a finally block. Settings are kept in
 * fields and pushed into FKMIPServer only by Start, and InitSelf, run from the constructor and
 * from xp, rebuilds the server and restores every default.
 */
using System;

namespace sbx240M
{
	/// <summary>
	/// Represents a KMIP server instance that handles encrypted connections.
	/// </summary>
	[Jv("KMIPServer", 4867, "")]
	public class TElKMIPSimpleServer : iZ
	{
		/// <summary>
		/// Receives every forwarded event. It is set only when the constructor's AOwner is a Thc,
		/// and while it is null nearly every handler below returns without doing anything, so the
		/// server's own incoming values stay in place.
		/// </summary>
		protected Thc FOwner;
		/// <summary>
		/// The object that does the actual listening and KMIP processing. InitSelf replaces it with
		/// a fresh instance, so any property set on it through the pass-through accessors below is
		/// lost when InitSelf runs again.
		/// </summary>
		protected SBKMIPSimpleServer.TElKMIPSimpleServer FKMIPServer;
		/// <summary>
		/// Given to FKMIPServer as its SessionPool in Start, but only when FTLSSettings.Nm() holds;
		/// otherwise the server gets no session pool at all.
		/// </summary>
		protected SBSessionPool.TElSessionPool FSingleGenerateStoragePool;
		/// <summary>
		/// Kept here and used only when Start passes it to FKMIPServer.Start, so changing it while
		/// the server runs has no effect until the next Start.
		/// </summary>
		protected int FListeningPort;
		/// <summary>
		/// Passed to InitServer in Start, and also read at run time by IsServerNameEmpty, whose
		/// result takes part in converting every Accept flag to and from the integer form given to
		/// the owner.
		/// </summary>
		protected string FServerName;
		/// <summary>
		/// This class's own CA certificate container. set_CACertificate never stores the caller's
		/// object; it fills a new container from it, and Start hands that container's certificate
		/// to FKMIPServer.
		/// </summary>
		protected TwL FCACertificate;
		/// <summary>
		/// Serves two roles: it backs the public ClientCertificate property, and it is the buffer
		/// through which GetClientCert and SetClientCert move a certificate between the owner and
		/// FGeneralCertificateReadStoragePool for one client.
		/// </summary>
		protected TwL FClientCertificate;
		/// <summary>
		/// Same two roles as FClientCertificate, for keys: it backs ClientKey and carries keys
		/// between the owner and FGeneralKeyReadStoragePool through GetClientKey and SetClientKey.
		/// </summary>
		protected Pr FClientKey;
		/// <summary>
		/// Per-client certificate slots keyed by ClientID. Handlers stage a certificate here before
		/// raising an owner event, then read the slot after the event and clear it in finally.
		/// </summary>
		protected Thr FGeneralCertificateReadStoragePool;
		/// <summary>
		/// Per-client key slots keyed by ClientID, used the same way as the certificate slots by
		/// the add-key, get-object and after-get-object handlers.
		/// </summary>
		protected Thg FGeneralKeyReadStoragePool;
		/// <summary>
		/// Per-client byte slots keyed by ClientID with an empty name. They hold response bodies,
		/// IVs and used keys for the owner to inspect, and results such as ciphertext, signatures,
		/// digests, MAC values and random data that the owner supplies with SetClientBytes.
		/// </summary>
		protected Jw FGeneralReadStoragePool;
		/// <summary>
		/// The instance that actually holds the accepted operators. set_AcceptedOperators loads
		/// into it, and FKMIPServerAuthenticationValidate always searches this one, even after
		/// FAcceptedOperators has been set to null.
		/// </summary>
		protected TvT FAcceptedOperatorsHandle;
		/// <summary>
		/// What get_AcceptedOperators returns: the handle after a non-null assignment, or null
		/// after a null assignment.
		/// </summary>
		protected TvT FAcceptedOperators;
		/// <summary>
		/// Holds the bound certificates; Start copies them into
		/// FSingleGenerateCertificateStoragePool every time the server is started.
		/// </summary>
		protected TwB FBoundCertificatesHandle;
		/// <summary>
		/// Public view of the bound certificates: either the handle itself or null after a null
		/// assignment.
		/// </summary>
		protected TwB FBoundCertificates;
		/// <summary>
		/// The certificate storage handed to FKMIPServer as CertStorage. Start fills it from the
		/// bound certificates, and both Stop and InitSelf empty it.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage FSingleGenerateCertificateStoragePool;
		/// <summary>
		/// Protocol version passed to InitServer together with FServerVersionMinor. InitSelf resets
		/// them to 1 and 3, and both can be read and written by name as MajorProtocolVersion and
		/// MinorProtocolVersion.
		/// </summary>
		protected int FServerVersionMajor;
		protected int FServerVersionMinor;
		/// <summary>
		/// Socket options applied to FKMIPServer through ThL.S in Start. InitSelf calls P() on this
		/// same object rather than replacing it.
		/// </summary>
		protected iT FSocketSettings;
		/// <summary>
		/// TLS options. Besides being applied in Start, they are read while connections run: h_
		/// decides renegotiation, Nr() supplies the extension list, and Nm() chooses whether a
		/// session pool is used.
		/// </summary>
		protected uJ FTLSSettings;
		/// <summary>
		/// Its eyf value is checked in Start, which refuses modes 3 and 4.
		/// </summary>
		protected TwZ FExternalCrypto;
		/// <summary>
		/// Copied into FKMIPServer.DualStack in Start. It is exposed by name as DualStack and reset
		/// to false by InitSelf.
		/// </summary>
		protected bool FDualStack;
		/// <summary>
		/// Describes the connection captured by PinClient. It is replaced on each PinClient call
		/// and released and cleared by InitSelf.
		/// </summary>
		protected Zq FPinnedClient;
		/// <summary>
		/// Certificate chain of the pinned client, rebuilt from the connection's certificate list
		/// on every PinClient call.
		/// </summary>
		protected TwB FPinnedClientChain;

		/// <summary>
		/// Restores the component to its defaults and builds a new FKMIPServer with all of this
		/// class's handlers attached. It runs from the constructor and from xp, so the collections
		/// and settings objects it clears or calls into must already exist; the constructor creates
		/// them before the first call.
		/// </summary>
		private void InitSelf()
		{
			object ReleasedObject;
			// Any previous server is passed through Jx.xg before the new one is created. On the
			// first call, from the constructor, FKMIPServer is null and this step is skipped.
			if (FKMIPServer != null)
			{
				ReleasedObject = FKMIPServer;
				Jx.xg(ref ReleasedObject);
				FKMIPServer = (SBKMIPSimpleServer.TElKMIPSimpleServer)ReleasedObject;
			}

			// A new server starts with its own default property values. This is why UseHTTP, Host,
			// ReadOnly, AuthRealm and the other pass-through settings revert whenever InitSelf
			// runs.
			FKMIPServer = new SBKMIPSimpleServer.TElKMIPSimpleServer((SBBaseClasses.TSBComponentBase)null);

			// Every server event is routed to a method of this class. A method that is not
			// subscribed here is never called by FKMIPServer, and each method's signature must
			// match its delegate type.
			FKMIPServer.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(FKMIPServerAuthAttempt);
			FKMIPServer.OnPreparedHeaders += new SBHTTPSServer.TSBSimpleHTTPSServerPreparedHeadersEvent(FKMIPServerPreparedHeaders);
			FKMIPServer.OnRenegotiationStart += new SBSSLCommon.TSBRenegotiationStartEvent(FKMIPServerRenegotiationStart);
			FKMIPServer.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(FKMIPServerCertificateValidate);
			FKMIPServer.OnAccept += new SBTCPServer.TSBTCPServerAcceptEvent(FKMIPServerAccept);
			FKMIPServer.OnConnect += new SBTCPServer.TSBTCPServerConnectEvent(FKMIPServerConnect);
			FKMIPServer.OnDisconnect += new SBTCPServer.TSBTCPServerDisconnectEvent(FKMIPServerDisconnect);
			FKMIPServer.OnOpenConnection += new SBUtils.TSBOpenConnectionEvent(FKMIPServerOpenConnection);
			FKMIPServer.OnCloseConnection += new SBUtils.TSBCloseConnectionEvent(FKMIPServerCloseConnection);
			FKMIPServer.OnException += new SBTCPServer.TSBTCPServerInternalExceptionEvent(FKMIPServerException);
			FKMIPServer.OnKeyNeeded += new SBSSLServer.TSBServerKeyNeededEvent(FKMIPServerKeyNeeded);
			FKMIPServer.OnExtensionsPrepared += new SBSSLCommon.TSBExtensionsPreparedEvent(FKMIPServerExtensionsPrepared);
			FKMIPServer.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(FKMIPServerExtensionsReceived);
			FKMIPServer.OnSSLError += new SBUtils.TSBErrorEvent(FKMIPServerSSLError);
			FKMIPServer.OnListeningStarted += new SBTCPServer.TSBTCPServerListeningStartedEvent(FKMIPServerListeningStarted);
			FKMIPServer.OnListeningStopped += new SBTCPServer.TSBTCPServerListeningStoppedEvent(FKMIPServerListeningStopped);
			// From here on the KMIP-level events are hooked: request and response bodies, KMIP
			// errors, the per-operation and credential checks, and then Before/After pairs that
			// let the owner veto an operation or adjust its result.
			FKMIPServer.OnRequest += new SBKMIPSimpleServer.TSBKMIPSimpleServerRequestEvent(FKMIPServerRequest);
			FKMIPServer.OnResponse += new SBKMIPSimpleServer.TSBKMIPSimpleServerResponseEvent(FKMIPServerResponse);
			FKMIPServer.OnKMIPError += new SBKMIPServerTransports.TSBKMIPErrorEvent(FKMIPServerKMIPError);
			FKMIPServer.OnOperationAttempt += new SBKMIPServer.TSBKMIPOperationAttemptEvent(FKMIPServerOperationAttempt);
			FKMIPServer.ObribeMexationValidate += new SBKMIPServer.TSBKMIPAuthenticationValidateEvent(FKMIPServerAuthenticationValidate);
			FKMIPServer.OnBeforeGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateCertificateEvent(FKMIPServerBeforeGenerateCertificate);
			FKMIPServer.OnAfterGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateCertificateEvent(FKMIPServerAfterGenerateCertificate);
			FKMIPServer.OnBeforeGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyEvent(FKMIPServerBeforeGenerateKey);
			FKMIPServer.OnAfterGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyEvent(FKMIPServerAfterGenerateKey);
			FKMIPServer.OnBeforeGenerateKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGenerateKeyPairEvent(FKMIPServerBeforeGenerateKeyPair);
			FKMIPServer.OnAfterGenerateKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGenerateKeyPairEvent(FKMIPServerAfterGenerateKeyPair);
			FKMIPServer.OnBeforeAddCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddCertificateEvent(FKMIPServerBeforeAddCertificate);
			FKMIPServer.OnAfterAddCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddCertificateEvent(FKMIPServerAfterAddCertificate);
			FKMIPServer.OnBeforeAddKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddKeyEvent(FKMIPServerBeforeAddKey);
			FKMIPServer.OnAfterAddKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddKeyEvent(FKMIPServerAfterAddKey);
			FKMIPServer.OnBeforeRekey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRekeyEvent(FKMIPServerBeforeRekey);
			FKMIPServer.OnAfterRekey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRekeyEvent(FKMIPServerAfterRekey);
			FKMIPServer.OnBeforeRekeyKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRekeyKeyPairEvent(FKMIPServerBeforeRekeyKeyPair);
			FKMIPServer.OnAfterRekeyKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRekeyKeyPairEvent(FKMIPServerAfterRekeyKeyPair);
			FKMIPServer.OnBeforeReCertify += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeReCertifyEvent(FKMIPServerBeforeReCertify);
			FKMIPServer.OnAfterReCertify += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterReCertifyEvent(FKMIPServerAfterReCertify);
			FKMIPServer.OnBeforeDeriveKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeDeriveKeyEvent(FKMIPServerBeforeDeriveKey);
			FKMIPServer.OnAfterDeriveKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterDeriveKeyEvent(FKMIPServerAfterDeriveKey);
			FKMIPServer.OnBeforeList += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeListEvent(FKMIPServerBeforeList);
			FKMIPServer.OnAfterList += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterListEvent(FKMIPServerAfterList);
			FKMIPServer.OnBeforeGetObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGetObjectEvent(FKMIPServerBeforeGetObject);
			FKMIPServer.OnAfterGetObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGetObjectEvent(FKMIPServerAfterGetObject);
			FKMIPServer.OnBeforeRemoveObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeRemoveObjectEvent(FKMIPServerBeforeRemoveObject);
			FKMIPServer.OnAfterRemoveObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterRemoveObjectEvent(FKMIPServerAfterRemoveObject);
			FKMIPServer.OnBeforeGetAttributes += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeGetAttributesEvent(FKMIPServerBeforeGetAttributes);
			FKMIPServer.OnAfterGetAttributes += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterGetAttributesEvent(FKMIPServerAfterGetAttributes);
			FKMIPServer.OnBeforeAddAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeAddAttributeEvent(FKMIPServerBeforeAddAttribute);
			FKMIPServer.OnAfterAddAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterAddAttributeEvent(FKMIPServerAfterAddAttribute);
			FKMIPServer.OnBeforeModifyAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeModifyAttributeEvent(FKMIPServerBeforeModifyAttribute);
			FKMIPServer.OnAfterModifyAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterModifyAttributeEvent(FKMIPServerAfterModifyAttribute);
			FKMIPServer.OnBeforeEncrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeEncryptEvent(FKMIPServerBeforeEncrypt);
			FKMIPServer.OnAfterEncrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterEncryptEvent(FKMIPServerAfterEncrypt);
			FKMIPServer.OnBeforeDecrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeDecryptEvent(FKMIPServerBeforeDecrypt);
			FKMIPServer.OnAfterDecrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterDecryptEvent(FKMIPServerAfterDecrypt);
			FKMIPServer.OnBeforeSign += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeSignEvent(FKMIPServerBeforeSign);
			FKMIPServer.OnAfterSign += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterSignEvent(FKMIPServerAfterSign);
			FKMIPServer.OnBeforeVerify += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeVerifyEvent(FKMIPServerBeforeVerify);
			FKMIPServer.OnAfterVerify += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterVerifyEvent(FKMIPServerAfterVerify);
			FKMIPServer.OnBeforeHash += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeHashEvent(FKMIPServerBeforeHash);
			FKMIPServer.OnAfterHash += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterHashEvent(FKMIPServerAfterHash);
			FKMIPServer.OnBeforeMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeMACEvent(FKMIPServerBeforeMAC);
			FKMIPServer.OnAfterMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterMACEvent(FKMIPServerAfterMAC);
			FKMIPServer.OnBeforeVerifyMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeVerifyMACEvent(FKMIPServerBeforeVerifyMAC);
			FKMIPServer.OnAfterVerifyMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterVerifyMACEvent(FKMIPServerAfterVerifyMAC);
			FKMIPServer.OnBeforeObtainLease += new SBKMIPBuiltInServer.TSBKMIPBuiltInBeforeObtainLeaseEvent(FKMIPServerBeforeObtainLease);
			FKMIPServer.OnAfterObtainLease += new SBKMIPBuiltInServer.TSBKMIPBuiltInAfterObtainLeaseEvent(FKMIPServerAfterObtainLease);
			// These events ask the owner to carry out the operation itself (generate, add, list,
			// read, encrypt and so on). The owner reports the outcome through ReturnStatus, the
			// ref arguments and the per-client slots.
			FKMIPServer.OnGenerateCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateCertificateEvent(FKMIPServerGenerateCertificate);
			FKMIPServer.OnGenerateKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateKeyEvent(FKMIPServerGenerateKey);
			FKMIPServer.OnGenerateKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInGenerateKeyPairEvent(FKMIPServerGenerateKeyPair);
			FKMIPServer.OnAddCertificate += new SBKMIPBuiltInServer.TSBKMIPBuiltInAddCertificateEvent(FKMIPServerAddCertificate);
			FKMIPServer.OnAddKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInAddKeyEvent(FKMIPServerAddKey);
			FKMIPServer.OnList += new SBKMIPBuiltInServer.TSBKMIPBuiltInListEvent(FKMIPServerList);
			FKMIPServer.OnGetObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInGetObjectEvent(FKMIPServerGetObject);
			FKMIPServer.OnRemoveObject += new SBKMIPBuiltInServer.TSBKMIPBuiltInRemoveObjectEvent(FKMIPServerRemoveObject);
			FKMIPServer.OnEncrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInEncryptEvent(FKMIPServerEncrypt);
			FKMIPServer.OnDecrypt += new SBKMIPBuiltInServer.TSBKMIPBuiltInDecryptEvent(FKMIPServerDecrypt);
			FKMIPServer.OnSign += new SBKMIPBuiltInServer.TSBKMIPBuiltInSignEvent(FKMIPServerSign);
			FKMIPServer.OnVerify += new SBKMIPBuiltInServer.TSBKMIPBuiltInVerifyEvent(FKMIPServerVerify);
			FKMIPServer.OnHash += new SBKMIPBuiltInServer.TSBKMIPBuiltInHashEvent(FKMIPServerHash);
			FKMIPServer.OnMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInMACEvent(FKMIPServerMAC);
			FKMIPServer.OnVerifyMAC += new SBKMIPBuiltInServer.TSBKMIPBuiltInVerifyMACEvent(FKMIPServerVerifyMAC);
			FKMIPServer.OnRekey += new SBKMIPBuiltInServer.TSBKMIPBuiltInRekeyEvent(FKMIPServerRekey);
			FKMIPServer.OnRekeyKeyPair += new SBKMIPBuiltInServer.TSBKMIPBuiltInRekeyKeyPairEvent(FKMIPServerRekeyKeyPair);
			FKMIPServer.OnReCertify += new SBKMIPBuiltInServer.TSBKMIPBuiltInReCertifyEvent(FKMIPServerReCertify);
			FKMIPServer.OnDeriveKey += new SBKMIPBuiltInServer.TSBKMIPBuiltInDeriveKeyEvent(FKMIPServerDeriveKey);
			FKMIPServer.OnCheck += new SBKMIPSimpleServer.TSBKMIPSimpleServerCheckEvent(FKMIPServerCheck);
			FKMIPServer.OnGetAttributes += new SBKMIPBuiltInServer.TSBKMIPBuiltInGetAttributesEvent(FKMIPServerGetAttributes);
			FKMIPServer.OnGetAttributeList += new SBKMIPSimpleServer.TSBKMIPSimpleServerGetAttributeListEvent(FKMIPServerGetAttributeList);
			FKMIPServer.OnAddAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInAddAttributeEvent(FKMIPServerAddAttribute);
			FKMIPServer.OnModifyAttribute += new SBKMIPBuiltInServer.TSBKMIPBuiltInModifyAttributeEvent(FKMIPServerModifyAttribute);
			FKMIPServer.OnDeleteAttribute += new SBKMIPSimpleServer.TSBKMIPSimpleServerDeleteAttributeEvent(FKMIPServerDeleteAttribute);
			FKMIPServer.OnObtainLease += new SBKMIPBuiltInServer.TSBKMIPBuiltInObtainLeaseEvent(FKMIPServerObtainLease);
			FKMIPServer.OnGetUsageAllocation += new SBKMIPSimpleServer.TSBKMIPSimpleServerGetUsageAllocationEvent(FKMIPServerGetUsageAllocation);
			FKMIPServer.OnActivateObject += new SBKMIPSimpleServer.TSBKMIPSimpleServerActivateObjectEvent(FKMIPServerActivateObject);
			FKMIPServer.OnRevokeObject += new SBKMIPSimpleServer.TSBKMIPSimpleServerRevokeObjectEvent(FKMIPServerRevokeObject);
			FKMIPServer.OnArchiveObject += new SBKMIPSimpleServer.TSBKMIPSimpleServerArchiveObjectEvent(FKMIPServerArchiveObject);
			FKMIPServer.OnRecoverObject += new SBKMIPSimpleServer.TSBKMIPSimpleServerRecoverObjectEvent(FKMIPServerRecoverObject);
			FKMIPServer.OnValidate += new SBKMIPSimpleServer.TSBKMIPSimpleServerValidateEvent(FKMIPServerValidate);
			FKMIPServer.OnCancel += new SBKMIPSimpleServer.TSBKMIPSimpleServerCancelEvent(FKMIPServerCancel);
			FKMIPServer.OnPoll += new SBKMIPSimpleServer.TSBKMIPSimpleServerPollEvent(FKMIPServerPoll);
			FKMIPServer.OnRNGRetrieve += new SBKMIPSimpleServer.TSBKMIPSimpleServerRNGRetrieveEvent(FKMIPServerRNGRetrieve);
			FKMIPServer.OnRNGSeed += new SBKMIPSimpleServer.TSBKMIPSimpleServerRNGSeedEvent(FKMIPServerRNGSeed);

			// Clears the collections the constructor created, so a repeated InitSelf starts with
			// no stored certificates, bound certificates, operators or pinned chain.
			FSingleGenerateCertificateStoragePool.Clear();
			FBoundCertificatesHandle.Clear();
			FAcceptedOperatorsHandle.Clear();
			FPinnedClientChain.Clear();

			// Each settings object and each of the three per-client stores gets its own call here.
			// They are kept, not recreated, so references handed out earlier through
			// GetSocketSettings, GetTLSSettings or get_ExternalCrypto still point at the objects
			// in use.
			FSocketSettings.P();
			FTLSSettings.Nd();
			FExternalCrypto.B();
			FGeneralCertificateReadStoragePool.J();
			FGeneralKeyReadStoragePool.J();
			FGeneralReadStoragePool.G();

			// Going through the setters releases any held container and leaves the fields null.
			// When a field is already null, the setter's reference check makes the call do
			// nothing.
			set_ClientCertificate(null);
			set_ClientKey(null);
			set_CACertificate(null);
			// The pinned client is released and set to null; its chain was already emptied above.
			if (FPinnedClient != null)
			{
				ReleasedObject = FPinnedClient;
				Jx.xg(ref ReleasedObject);
				FPinnedClient = (Zq)ReleasedObject;
				FPinnedClient = null;
			}

			// Defaults applied on every InitSelf: port 5696, an empty server name, protocol
			// version 1.3 and dual stack off.
			FListeningPort = 5696;
			FServerName = "";

			FServerVersionMajor = 1;
			FServerVersionMinor = 3;

			FDualStack = false;
		}

		/// <summary>
		/// True when FServerName is empty. Every Before handler passes this value both when
		/// encoding Accept for the owner and when decoding the owner's answer, so both sides of one
		/// event use the same flag.
		/// </summary>
		protected bool IsServerNameEmpty()
		{
			return SBStrUtils.__Global.StringIsEmpty(FServerName);
		}

		//event handler methods
		protected long DoGetConnectionIDFromSocket(object Sender)
		{
			// TLS-level events pass the client thread as Sender. Any other sender yields -1, and
			// the owner then receives -1 as the connection ID.
			if (Sender is SBTCPServer.TElTCPServerClientThread)
				return (Sender as SBTCPServer.TElTCPServerClientThread).ConnectionId;
			return -1;
		}

		/// <summary>
		/// Reports a listener exception to the owner with connection ID -1. The error code comes
		/// from the exception when it is a TCP server error or a library error, and a fixed code is
		/// used for any other exception type.
		/// </summary>
		protected void DoServerError(System.Exception E)
		{
			if (FOwner != null)
			{
				int ErrorCode;
				if (E is SBTCPServer.EElTCPServerError)
					ErrorCode = (E as SBTCPServer.EElTCPServerError).ErrorCode;
				else if (E is SBBaseClasses.ESecureBlackboxError)
					ErrorCode = (E as SBBaseClasses.ESecureBlackboxError).ErrorCode;
				else
					ErrorCode = 425721857;
				// The flags passed are true and false, and the message is the exception's own
				// text.
				FOwner.FireError(-1, ErrorCode, true, false, E.Message);
			}
		}

		/// <summary>
		/// Tells the owner that a TLS handshake is under way for ConnectionID, with the joined SNI
		/// names. It is called only from FKMIPServerExtensionsReceived.
		/// </summary>
		protected void DoHandshake(long ConnectionID, string SNI)
		{
			if (FOwner != null)
			{
				bool[] AllowConnection = Jx.Wo(false);
				FOwner.FireTLSHandshake(ConnectionID, SNI, AllowConnection);
			}
		}

		protected void DoNotify(long ConnectionID, string SubKind, string Data)
		{
			if (FOwner != null)
			{
				// The parameter text is Jx.WY's form of ConnectionID, then a '|', then Data, so
				// the owner can split the connection from the payload at the first '|'.
				string Params = Jx.WY(ConnectionID) + "|" + Data;
				FOwner.FireNotification(SubKind, Params);
			}
		}

		/// <summary>
		/// Forwards HTTP authentication to the owner. Accept is read back from Accept_Ref even when
		/// FOwner is null; in that case it keeps the value the server passed in.
		/// </summary>
		protected void FKMIPServerAuthAttempt(object Sender, long ClientID, string Login, string Password, string Domain, string Headers,
			string Cookies, ref bool Accept)
		{
			bool[] Accept_Ref = Jx.Wo(Accept);
			if (FOwner != null)
				FOwner.FireAuthAttempt(ClientID, Login, Password, Domain, Headers, Cookies, Accept_Ref);
			Accept = Jx.Ws(Accept_Ref);
		}

		/// <summary>
		/// Only the client ID is forwarded, not the Headers list itself, so the owner reaches the
		/// headers only through methods such as GetResponseHeader and SetResponseHeader.
		/// </summary>
		protected void FKMIPServerPreparedHeaders(object Sender, long ClientID, SBStringList.TElStringList Headers)
		{
			if (FOwner != null)
				FOwner.FireHeadersPrepared(ClientID);
		}

		/// <summary>
		/// Renegotiation is decided from the TLS settings alone, without the owner. When
		/// FTLSSettings.h_ is 1, a request is accepted exactly when it is forced; for any other
		/// value, Accept keeps what the server passed in.
		/// </summary>
		protected void FKMIPServerRenegotiationStart(object Sender, bool Forced, ref bool Accept)
		{
			if (FTLSSettings.h_ == 1)
				Accept = Forced;
		}

		/// <summary>
		/// Asks the owner only about the end-entity case. When the certificate has no chain, or is
		/// itself the first chain element, FireTLSCertValidate decides between cvOk and cvInvalid,
		/// with false as the starting value of the answer. A certificate further down a chain is
		/// marked cvOk without asking. Reason is never changed.
		/// </summary>
		protected void FKMIPServerCertificateValidate(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
		{
			if (Certificate.Chain == null || Certificate.Chain[0].Equals(Certificate))
			{
				bool[] Accept = Jx.Wo(false);
				if (FOwner != null)
					FOwner.FireTLSCertValidate(DoGetConnectionIDFromSocket(Sender), Accept);
				if (Jx.Ws(Accept))
					Validity = SBX509.TSBCertificateValidity.cvOk;
				else
					Validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			else
				Validity = SBX509.TSBCertificateValidity.cvOk;
		}

		/// <summary>
		/// Tells the owner that a TLS session is established for the connection that Sender
		/// identifies.
		/// </summary>
		protected void FKMIPServerOpenConnection(object Sender)
		{
			if (FOwner != null)
				FOwner.FireTLSEstablished(DoGetConnectionIDFromSocket(Sender));
		}

		/// <summary>
		/// Tells the owner that a TLS session has closed; the close reason is not forwarded.
		/// </summary>
		protected void FKMIPServerCloseConnection(object Sender, SBUtils.TSBCloseReason Reason)
		{
			if (FOwner != null)
				FOwner.FireTLSShutdown(DoGetConnectionIDFromSocket(Sender));
		}

		/// <summary>
		/// Virtual, so a subclass can replace the admission policy. The owner sees the remote
		/// address and port, and its Allow answer replaces the server's; without an owner, Allow
		/// stays as passed in.
		/// </summary>
		protected virtual void FKMIPServerAccept(object Sender, SBSocket.TElSocket NewConnection, ref bool Allow)
		{
			if (FOwner != null)
			{
				bool[] Allow_Ref = Jx.Wo(Allow);
				FOwner.FireAccept(NewConnection.RemoteIPAddress, NewConnection.Port, Allow_Ref);
				Allow = Jx.Ws(Allow_Ref);
			}
		}

		/// <summary>
		/// Reports a new connection with the server-assigned ConnID; nothing is read back.
		/// </summary>
		protected void FKMIPServerConnect(object Sender, long ConnID, SBSocket.TElSocket NewConnection)
		{
			if (FOwner != null)
				FOwner.FireConnect(ConnID, NewConnection.RemoteIPAddress, NewConnection.Port);
		}

		/// <summary>
		/// Reports a disconnect, using the connection ID derived from Sender (-1 for a sender that
		/// is not a client thread).
		/// </summary>
		protected void FKMIPServerDisconnect(object Sender)
		{
			if (FOwner != null)
				FOwner.FireDisconnect(DoGetConnectionIDFromSocket(Sender));
		}

		/// <summary>
		/// The owner is notified first through DoServerError. Only then is the exception passed to
		/// ie.G with a fixed code and the text 'Server listener error'.
		/// </summary>
		protected void FKMIPServerException(object Sender, System.Exception E)
		{
			DoServerError(E);
			ie.G(E, 425721857, "Server listener error");
		}

		/// <summary>
		/// Lets the owner supply the PSK identity and maximum length. The current Identity bytes
		/// and MaxPSKLength go out as strings, the hint is decoded as UTF-8, and the owner's
		/// answers are converted back. If that conversion throws, Identity becomes empty and
		/// MaxPSKLength 0. Without an owner, both ref values are left untouched.
		/// </summary>
		protected void FKMIPServerKeyNeeded(object Sender, byte[] Hint, ref byte[] Identity, ref int MaxPSKLength)
		{
			if (FOwner != null)
			{
				// A null Identity is converted with length 0 instead of being dereferenced.
				string[] CurrentPSK = Jx.Wr(Jx.L(Identity, 0, Identity == null ? 0 : Identity.Length));
				string[] IdentityHint = Jx.Wr(TTo.V(MaxPSKLength));
				FOwner.FireTLSPSK(DoGetConnectionIDFromSocket(Sender), SBStrUtils.__Global.UTF8ToStr(Hint), CurrentPSK, IdentityHint);
				try
				{
					Identity = Jx.WU(Jx.Wt(CurrentPSK));
					MaxPSKLength = TTo.w(Jx.Wt(IdentityHint));
				}
				catch (System.Exception)
				{
					Identity = SBUtils.__Global.EmptyArray();
					MaxPSKLength = 0;
				}
			}
		}

		/// <summary>
		/// Applies the extension list from FTLSSettings.Nr() to one connection's TLS server before
		/// its extensions are sent. The list is read per connection, so changing it affects later
		/// connections without a restart. Each entry begins with a mode sign: '+' enables, '-'
		/// disables, and '*' leaves most flags unchanged. An entry beginning with any other
		/// character is skipped.
		/// </summary>
		protected void FKMIPServerExtensionsPrepared(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
		{
			// Only simple TLS server threads carry a TLSServer to adjust; other senders are
			// ignored.
			if (!(Sender is SBSSLServer.TElSimpleSSLServerThread))
				return;

			string ExtensionList = FTLSSettings.Nr();
			// A null or empty list leaves every extension as the server set it.
			if ((ExtensionList == null ? 0 : ExtensionList.Length) == 0)
				return;

			SBSSLServer.TElSSLServer TLSServer = (Sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
			if (TLSServer == null)
				return;

			// Commas and semicolons both separate entries. For example,
			// '+ecpoints,-heartbeat;*psk' becomes three entries that enable ECPoints, disable
			// Heartbeat and leave PreSharedKey unchanged.
			string AdjustedList = SBStrUtils.__Global.StringReplace(FTLSSettings.Nr(), ",", ";");
			string[] Defs = SBStrUtils.__Global.StringSplit(AdjustedList, ';', true);
			int DefCount = Defs == null ? 0 : Defs.Length;

			for (int Index = 0; Index <= DefCount - 1; Index++)
			{
				string Extension = Defs[Index];
				int Mode;
				// The sign is read at index Jx.G() and then stripped by the StringSubstring call
				// below, leaving the name and any parameter part.
				if (Extension[Jx.G()] == '-')
					Mode = -1;
				else if (Extension[Jx.G()] == '+')
					Mode = 1;
				else if (Extension[Jx.G()] == '*')
					Mode = 0;
				else
					continue;

				Extension = SBStrUtils.__Global.StringSubstring(Extension, 1);
				// A '(' starts a parameter part, so 'certstatus(r1:r2)' yields the name
				// 'certstatus' and Params 'r1:r2', with the surrounding parentheses dropped when
				// present. Without a '(', Params is empty.
				int Pos = SBStrUtils.__Global.StringIndexOf(Extension, '(');
				string Params;
				if (Pos >= 0)
				{
					Params = SBStrUtils.__Global.StringSubstring(Extension, Pos);
					if (SBStrUtils.__Global.StringStartsWith(Params, "("))
						Params = SBStrUtils.__Global.StringSubstring(Params, 1);
					if (SBStrUtils.__Global.StringEndsWith(Params, ")"))
						Params = SBStrUtils.__Global.StringSubstring(Params, 0, (Params == null ? 0 : Params.Length) - 1);
					Extension = SBStrUtils.__Global.StringSubstring(Extension, 0, Pos - 0);
				}
				else
					Params = "";

				// Names are matched after lower-casing, so '+ECPoints' and '+ecpoints' behave the
				// same. Unknown names fall through every branch and are ignored.
				Extension = SBStrUtils.__Global.StringToLower(Extension);

				// For most names, '+' and '-' set the matching flag and '*' leaves it alone. Only
				// mfl and certstatus behave differently.
				if (SBStrUtils.__Global.StringEquals(Extension, "ecpoints"))
				{
					if (Mode == 1)
						TLSServer.Extensions.ECPoints.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.ECPoints.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "reninfo"))
				{
					if (Mode == 1)
						TLSServer.Extensions.RenegotiationInfo.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.RenegotiationInfo.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "mfl"))
				{
					// mfl can be enabled only if the client offered MaxFragmentLength. When the
					// peer did not offer it, the extension is switched off whatever the mode,
					// including '*'.
					if (!TLSServer.PeerExtensions.MaxFragmentLength.Enabled)
						TLSServer.Extensions.MaxFragmentLength.Enabled = false;
					else if (Mode == 1)
						TLSServer.Extensions.MaxFragmentLength.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.MaxFragmentLength.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "strictcert"))
				{
					if (Mode == 1)
						TLSServer.Extensions.StrictCertRequest = true;
					else if (Mode == -1)
						TLSServer.Extensions.StrictCertRequest = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "psk"))
				{
					if (Mode == 1)
						TLSServer.Extensions.PreSharedKey.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.PreSharedKey.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "keyshare"))
				{
					if (Mode == 1)
						TLSServer.Extensions.KeyShare.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.KeyShare.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "cas"))
				{
					if (Mode == 1)
						TLSServer.Extensions.CertificateAuthorities.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.CertificateAuthorities.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "certstatus"))
					if (Mode == 1)
					{
						// '+certstatus(...)' replaces the OCSP responses with the colon-separated
						// parameters, each converted to bytes by Jx.WU, and enables the extension.
						// When the split yields no parts, the whole method returns here, so
						// entries later in the list are not applied. Both '-' and '*' disable
						// CertificateStatus.
						string[] Responses = SBStrUtils.__Global.StringSplit(Params, ':', false);
						int ResponseCount = Responses == null ? 0 : Responses.Length;
						if (ResponseCount < 1)
							return;

						// Clear runs before the count is set, so no response from an earlier
						// configuration remains. Slots 0 through ResponseCount-1 are then filled
						// in order.
						TLSServer.Extensions.CertificateStatus.Clear();
						TLSServer.Extensions.CertificateStatus.OCSPResponseCount = ResponseCount;
						for (int p = 0; p <= ResponseCount - 1; p++)
							TLSServer.Extensions.CertificateStatus.set_OCSPResponses(p, Jx.WU(Responses[p]));
						TLSServer.Extensions.CertificateStatus.Enabled = true;
					}
					else
						TLSServer.Extensions.CertificateStatus.Enabled = false;
				else if (SBStrUtils.__Global.StringEquals(Extension, "trunchmac"))
				{
					if (Mode == 1)
						TLSServer.Extensions.TruncatedHMAC.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.TruncatedHMAC.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "eccurves"))
				{
					if (Mode == 1)
						TLSServer.Extensions.ECCurves.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.ECCurves.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "stateless"))
				{
					if (Mode == 1)
						TLSServer.Extensions.StatelessTLS = true;
					else if (Mode == -1)
						TLSServer.Extensions.StatelessTLS = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "hashtypes"))
				{
					if (Mode == 1)
						TLSServer.Extensions.CertHashTypes.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.CertHashTypes.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "heartbeat"))
				{
					if (Mode == 1)
						TLSServer.Extensions.Heartbeat.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.Heartbeat.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "sigalgs"))
				{
					if (Mode == 1)
						TLSServer.Extensions.SignatureAlgorithms.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.SignatureAlgorithms.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "srp"))
				{
					if (Mode == 1)
						TLSServer.Extensions.SRP.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.SRP.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "ems"))
				{
					if (Mode == 1)
						TLSServer.Extensions.ExtendedMasterSecret.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.ExtendedMasterSecret.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "versions"))
				{
					if (Mode == 1)
						TLSServer.Extensions.SupportedVersions.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.SupportedVersions.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "cookie"))
				{
					if (Mode == 1)
						TLSServer.Extensions.Cookie.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.Cookie.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "appproto"))
				{
					if (Mode == 1)
						TLSServer.Extensions.AppLayerProtocolNegotiation.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.AppLayerProtocolNegotiation.Enabled = false;
				}
				else if (SBStrUtils.__Global.StringEquals(Extension, "oidfilters"))
					if (Mode == 1)
						TLSServer.Extensions.OIDFilters.Enabled = true;
					else if (Mode == -1)
						TLSServer.Extensions.OIDFilters.Enabled = false;
			}
		}

		/// <summary>
		/// Runs after the client's extensions arrive. Only for the default disposition value does
		/// it collect the SNI names, announce the handshake to the owner and, when names were
		/// found, send a 'TLSExtensions.ServerName' notification.
		/// </summary>
		protected void FKMIPServerExtensionsReceived(object Sender, SBSSLCommon.TSBSSLExtensionDisposition Disposition)
		{
			if (!(Sender is SBSSLServer.TElSimpleSSLServerThread))
				return;

			SBSSLServer.TElSSLServer TLSServer = (Sender as SBSSLServer.TElSimpleSSLServerThread).SSLServer;
			if (TLSServer == null)
				return;

			if (Disposition == default(SBSSLCommon.TSBSSLExtensionDisposition))
			{
				// Names are joined with single spaces. While Jx.xY holds for the text collected so
				// far, the next name replaces it; otherwise the name is appended after a space.
				string ServerName = Jx.n();
				if (TLSServer.PeerExtensions.ServerName.Enabled)
					for (int i = 0; i <= TLSServer.PeerExtensions.ServerName.Count - 1; i++)
						if (Jx.xY(ServerName))
							ServerName = TLSServer.PeerExtensions.ServerName.GetName(i).Name;
						else
							ServerName = ServerName + " " + TLSServer.PeerExtensions.ServerName.GetName(i).Name;

				// DoHandshake runs even when the client sent no server name. The notification is
				// sent only when the collected text fails the Jx.xY test.
				DoHandshake(DoGetConnectionIDFromSocket(Sender), ServerName);
				if (!Jx.xY(ServerName))
					DoNotify(DoGetConnectionIDFromSocket(Sender), "TLSExtensions.ServerName", ServerName);
			}
		}

		/// <summary>
		/// The message carries the code twice, once through Jx.Wc and once after '0x' through
		/// Jx.qg(Error, 8), followed by the fatal and remote flags. The same flags are also passed
		/// as separate arguments.
		/// </summary>
		protected void FKMIPServerSSLError(object Sender, int Error, bool Fatal, bool Remote)
		{
			if (FOwner != null)
				FOwner.FireError(DoGetConnectionIDFromSocket(Sender), Error,
					Fatal, Remote, "TLS connection error " + Jx.Wc(Error) + " (0x" +
					Jx.qg(Error, 8) + ") (fatal: " + Jx.Wb(Fatal) + ", remote: "
					+ Jx.Wb(Remote) + ")");
		}

		/// <summary>
		/// Sends 'ListeningStarted' with 'address:port' as its parameter.
		/// </summary>
		protected void FKMIPServerListeningStarted(object Sender, string Address, int Port)
		{
			if (FOwner != null)
				FOwner.FireNotification("ListeningStarted", Address + ":" + Jx.Wc(Port));
		}

		/// <summary>
		/// Sends 'ListeningStopped' with 'address:port', built the same way as the start notice.
		/// </summary>
		protected void FKMIPServerListeningStopped(object Sender, string Address, int Port)
		{
			if (FOwner != null)
				FOwner.FireNotification("ListeningStopped", Address + ":" + Jx.Wc(Port));
		}

		/// <summary>
		/// Gives the owner the raw request bytes for inspection; nothing is read back.
		/// </summary>
		protected void FKMIPServerRequest(long ClientID, byte[] RequestData)
		{
			if (FOwner != null)
				FOwner.FireRequest(ClientID, RequestData);
		}

		/// <summary>
		/// Lets the owner replace the response body before it is sent.
		/// </summary>
		protected void FKMIPServerResponse(long ClientID, ref byte[] ResponseData)
		{
			if (FOwner != null)
			{
				try
				{
					// The response is placed in the client's byte slot before FireResponse.
					// Afterwards, a clone of the slot content becomes ResponseData, so a
					// SetClientBytes call from the owner's handler replaces the body that is sent.
					FGeneralReadStoragePool.G(ClientID, "", ResponseData);
					FOwner.FireResponse(ClientID, ResponseData);
					ResponseData = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					// k(ClientID, "") runs in finally, the same call SetClientBytes makes before
					// storing, so this client's entry does not outlast the event.
					FGeneralReadStoragePool.k(ClientID, "");
				}
			}
		}

		/// <summary>
		/// KMIP protocol errors reach the owner with code 0 and both the fatal and remote flags
		/// set.
		/// </summary>
		protected void FKMIPServerKMIPError(long ClientID, string ErrorInformation)
		{
			if (FOwner != null)
				FOwner.FireError(ClientID, 0, true, true, ErrorInformation);
		}

		/// <summary>
		/// Lets the owner veto a single KMIP operation. The user name is the Username of the first
		/// password credential, or empty when there is none or Credentials is null. The operation
		/// code is converted with ThL.Gj. Without an owner, Accept stays as the server set it.
		/// </summary>
		protected void FKMIPServerOperationAttempt(object Sender, long ClientID, int Operation, SBKMIPCommon.TElKMIPCredentialList Credentials, ref bool Accept)
		{
			string Username = "";
			if (Credentials != null)
			{
				for (int i = 0; i <= Credentials.Count - 1; i++)
					if (Credentials[i] is SBKMIPCommon.TElKMIPPasswordCredential)
					{
						Username = (Credentials[i] as SBKMIPCommon.TElKMIPPasswordCredential).Username;
						break;
					}
			}

			if (FOwner != null)
			{
				bool[] Accept_Ref = Jx.Wo(Accept);
				FOwner.FireOperationAttempt(ClientID, ThL.Gj(Operation), Username, Accept_Ref);
				Accept = Jx.Ws(Accept_Ref);
			}
		}

		/// <summary>
		/// Decides credential authentication in two steps: the accepted operators first, then the
		/// owner. Only the first password credential is read; when there is none, both user name
		/// and password stay empty.
		/// </summary>
		protected void FKMIPServerAuthenticationValidate(object Sender, long ClientID, SBKMIPCommon.TElKMIPCredentialList Credentials, ref bool Accept)
		{
			string UserName = "";
			string Password = "";
			for (int i = 0; i <= Credentials.Count - 1; i++)
				if (Credentials[i] is SBKMIPCommon.TElKMIPPasswordCredential)
				{
					UserName = (Credentials[i] as SBKMIPCommon.TElKMIPPasswordCredential).Username;
					Password = (Credentials[i] as SBKMIPCommon.TElKMIPPasswordCredential).Password;
					break;
				}

			// The first operator whose cS() matches UserName decides Accept through
			// IsValidPassword. When no operator matches, Accept keeps its incoming value.
			for (int i = 0; i <= FAcceptedOperatorsHandle.get_Count() - 1; i++)
				if (SBStrUtils.__Global.StringEquals(FAcceptedOperatorsHandle.V(i).cS(), UserName, true))
				{
					Accept = FAcceptedOperatorsHandle.V(i).A.IsValidPassword(Password);
					break;
				}

			// The owner sees the result of the operator check and may overturn it; without an
			// owner, that check is final.
			if (FOwner != null)
			{
				bool[] Accept_Ref = Jx.Wo(Accept);
				FOwner.FireKMIPAuthAttempt(ClientID, UserName, Password, Accept_Ref);
				Accept = Jx.Ws(Accept_Ref);
			}
		}

		/// <summary>
		/// Lets the owner approve certificate generation and edit the template. A TwL built from
		/// Template is put in the client's certificate slot, so during FireBeforeGenerate the owner
		/// can fetch it with GetClientCert and put back a changed one with SetClientCert.
		/// Afterwards the slot's certificate is cloned into Template.
		/// </summary>
		protected void FKMIPServerBeforeGenerateCertificate(object Sender, long ClientID, string UniqueID, SBX509.TElX509Certificate Template,
			SBPKCS10.TElCertificateRequest CertificateRequest, ref bool Accept)
		{
			if (FOwner != null)
			{
				if (Template != null)
				{
					TwL TemplateCerts = new TwL();
					try
					{
						TemplateCerts.w(Template, false);
						FGeneralCertificateReadStoragePool.G(ClientID, TemplateCerts);
					}
					finally
					{
						object ReleasedObject = TemplateCerts;
						Jx.xg(ref ReleasedObject);
						TemplateCerts = (TwL)ReleasedObject;
					}
				}
				try
				{
					// Accept is encoded by ie.k together with IsServerNameEmpty() and decoded by
					// ie.J with the same flag. Every Before handler below uses this same round
					// trip.
					int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
					FOwner.FireBeforeGenerate(ClientID, UniqueID, Accept_Ref);
					Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());

					if (Template != null)
					{
						TwL TemplateCerts = FGeneralCertificateReadStoragePool.G(ClientID);
						if (TemplateCerts != null)
							TemplateCerts.dE().Clone(Template, true);
					}
				}
				finally
				{
					// The slot is cleared in finally, even if the owner's handler throws, so a
					// later operation on the same ClientID does not see this template.
					FGeneralCertificateReadStoragePool.k(ClientID);
				}
			}
		}

		/// <summary>
		/// Reports the outcome to the owner. ReturnStatus goes out through ie.GD and comes back
		/// through ie.Gk, and the owner may replace the generated identifier. The other After
		/// handlers use the same status round trip.
		/// </summary>
		protected void FKMIPServerAfterGenerateCertificate(object Sender, long ClientID, ref string GeneratedCertificateUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				string[] GeneratedCertificateUniqueIdentifier_Ref = Jx.Wr(GeneratedCertificateUniqueIdentifier);
				FOwner.FireAfterGenerate(ClientID, GeneratedCertificateUniqueIdentifier_Ref, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
				GeneratedCertificateUniqueIdentifier = Jx.Wt(GeneratedCertificateUniqueIdentifier_Ref);
			}
		}

		/// <summary>
		/// Algorithm codes travel as text. TTy.BR turns CryptoAlgorithm into a string for the owner
		/// and TTy.Bp converts the answer back, so the owner can change the algorithm by name. The
		/// key length goes as a plain integer.
		/// </summary>
		protected void FKMIPServerBeforeGenerateKey(object Sender, long ClientID, ref int CryptoAlgorithm, ref int CryptoLength, ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] CryptoAlgorithm_Ref = Jx.Wr(TTy.BR(CryptoAlgorithm));
				int[] CryptoLength_Ref = Jx.Wv(CryptoLength);
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeGenerateKey(ClientID, CryptoAlgorithm_Ref, CryptoLength_Ref, Accept_Ref);
				CryptoAlgorithm = TTy.Bp(Jx.Wt(CryptoAlgorithm_Ref));
				CryptoLength = Jx.Wi(CryptoLength_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The owner may rewrite the generated key's identifier as well as the status.
		/// </summary>
		protected void FKMIPServerAfterGenerateKey(object Sender, long ClientID, ref string GeneratedKeyUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				string[] GeneratedKeyUniqueIdentifier_Ref = Jx.Wr(GeneratedKeyUniqueIdentifier);
				FOwner.FireAfterGenerateKey(ClientID, GeneratedKeyUniqueIdentifier_Ref, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
				GeneratedKeyUniqueIdentifier = Jx.Wt(GeneratedKeyUniqueIdentifier_Ref);
			}
		}

		/// <summary>
		/// Public and private algorithms use separate conversions: BY and Bd for the public one, BX
		/// and Bs for the private one. DerivationFunction_Ref starts empty and is not read back.
		/// </summary>
		protected void FKMIPServerBeforeGenerateKeyPair(object Sender, long ClientID, ref int PublicCryptoAlgorithm, ref int PublicCryptoLength,
			ref int PrivateCryptoAlgorithm, ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] PublicCryptoAlgorithm_Ref = Jx.Wr(TTy.BY(PublicCryptoAlgorithm));
				int[] PublicCryptoLength_Ref = Jx.Wv(PublicCryptoLength);
				string[] PrivateCryptoAlgorithm_Ref = Jx.Wr(TTy.BX(PrivateCryptoAlgorithm));
				string[] DerivationFunction_Ref = Jx.Wr("");
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeGenerateKeyPair(ClientID, PublicCryptoAlgorithm_Ref, PublicCryptoLength_Ref, PrivateCryptoAlgorithm_Ref, DerivationFunction_Ref, Accept_Ref);
				PublicCryptoAlgorithm = TTy.Bd(Jx.Wt(PublicCryptoAlgorithm_Ref));
				PublicCryptoLength = Jx.Wi(PublicCryptoLength_Ref);
				PrivateCryptoAlgorithm = TTy.Bs(Jx.Wt(PrivateCryptoAlgorithm_Ref));
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// Both key identifiers of the pair can be rewritten by the owner, along with the status.
		/// </summary>
		protected void FKMIPServerAfterGenerateKeyPair(object Sender, long ClientID, ref string PublicKeyUniqueIdentifier, ref string PrivateKeyUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				string[] PublicKeyUniqueIdentifier_Ref = Jx.Wr(PublicKeyUniqueIdentifier);
				string[] PrivateKeyUniqueIdentifier_Ref = Jx.Wr(PrivateKeyUniqueIdentifier);
				FOwner.FireAfterGenerateKeyPair(ClientID, PublicKeyUniqueIdentifier_Ref, PrivateKeyUniqueIdentifier_Ref, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
				PublicKeyUniqueIdentifier = Jx.Wt(PublicKeyUniqueIdentifier_Ref);
				PrivateKeyUniqueIdentifier = Jx.Wt(PrivateKeyUniqueIdentifier_Ref);
			}
		}

		/// <summary>
		/// Similar to certificate generation: the incoming certificate is staged in the client's
		/// slot, so the owner can inspect it with GetClientCert during FireBeforeAdd, and the owner
		/// may change UniqueID. Unlike generation, nothing is copied from the slot back into
		/// Certificate.
		/// </summary>
		protected void FKMIPServerBeforeAddCertificate(object Sender, long ClientID, SBX509.TElX509Certificate Certificate, ref string UniqueID,
			ref bool Accept)
		{
			if (FOwner != null)
			{
				if (Certificate != null)
				{
					TwL CertificateContainer = new TwL();
					try
					{
						CertificateContainer.w(Certificate, false);
						FGeneralCertificateReadStoragePool.G(ClientID, CertificateContainer);
					}
					finally
					{
						object ReleasedObject = CertificateContainer;
						Jx.xg(ref ReleasedObject);
						CertificateContainer = (TwL)ReleasedObject;
					}
				}
				try
				{
					string[] UniqueID_Ref = Jx.Wr(UniqueID);
					int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
					FOwner.FireBeforeAdd(ClientID, UniqueID_Ref, Accept_Ref);
					UniqueID = Jx.Wt(UniqueID_Ref);
					Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
				}
				finally
				{
					FGeneralCertificateReadStoragePool.k(ClientID);
				}
			}
		}

		/// <summary>
		/// TemporaryUniqueIdentifier and UniqueID can both be rewritten by the owner.
		/// </summary>
		protected void FKMIPServerAfterAddCertificate(object Sender, long ClientID, ref string TemporaryUniqueIdentifier, ref string UniqueID, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] TemporaryUniqueIdentifier_Ref = Jx.Wr(TemporaryUniqueIdentifier);
				string[] UniqueID_Ref = Jx.Wr(UniqueID);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterAdd(ClientID, TemporaryUniqueIdentifier_Ref, UniqueID_Ref, ReturnStatus_Ref);
				TemporaryUniqueIdentifier = Jx.Wt(TemporaryUniqueIdentifier_Ref);
				UniqueID = Jx.Wt(UniqueID_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Stages the incoming key material in the client's key slot, where the owner can read it
		/// with GetClientKey during FireBeforeAddKey. The slot is cleared in finally, and the key
		/// material itself is not changed.
		/// </summary>
		protected void FKMIPServerBeforeAddKey(object Sender, long ClientID, SBCustomCrypto.TElKeyMaterial KeyMaterial, ref string UniqueID, ref bool Accept)
		{
			if (FOwner != null)
			{
				if (KeyMaterial != null)
				{
					Pr KeyContainer = new Pr();
					try
					{
						KeyContainer.G(KeyMaterial);
						FGeneralKeyReadStoragePool.G(ClientID, KeyContainer);
					}
					finally
					{
						object ReleasedObject = KeyContainer;
						Jx.xg(ref ReleasedObject);
						KeyContainer = (Pr)ReleasedObject;
					}
				}
				try
				{
					string[] UniqueID_Ref = Jx.Wr(UniqueID);
					int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
					FOwner.FireBeforeAddKey(ClientID, UniqueID_Ref, Accept_Ref);
					UniqueID = Jx.Wt(UniqueID_Ref);
					Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
				}
				finally
				{
					FGeneralKeyReadStoragePool.k(ClientID);
				}
			}
		}

		/// <summary>
		/// Same round trip as the certificate variant, raised through FireAfterAddKey.
		/// </summary>
		protected void FKMIPServerAfterAddKey(object Sender, long ClientID, ref string TemporaryUniqueIdentifier, ref string UniqueID, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] TemporaryUniqueIdentifier_Ref = Jx.Wr(TemporaryUniqueIdentifier);
				string[] UniqueID_Ref = Jx.Wr(UniqueID);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterAddKey(ClientID, TemporaryUniqueIdentifier_Ref, UniqueID_Ref, ReturnStatus_Ref);
				TemporaryUniqueIdentifier = Jx.Wt(TemporaryUniqueIdentifier_Ref);
				UniqueID = Jx.Wt(UniqueID_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Veto for rekeying the given object; only the identifier and the Accept flag are
		/// exchanged.
		/// </summary>
		protected void FKMIPServerBeforeRekey(object Sender, long ClientID, string UniqueIdentifier, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeReKey(ClientID, UniqueIdentifier, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The owner may substitute the identifier of the rekeyed object.
		/// </summary>
		protected void FKMIPServerAfterRekey(object Sender, long ClientID, ref string UniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] UniqueIdentifier_Ref = Jx.Wr(UniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterReKey(ClientID, UniqueIdentifier_Ref, ReturnStatus_Ref);
				UniqueIdentifier = Jx.Wt(UniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Veto for rekeying a key pair; the owner sees one identifier only.
		/// </summary>
		protected void FKMIPServerBeforeRekeyKeyPair(object Sender, long ClientID, string UniqueIdentifier, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeRekeyKeyPair(ClientID, UniqueIdentifier, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// Both new identifiers of the rekeyed pair can be replaced by the owner.
		/// </summary>
		protected void FKMIPServerAfterRekeyKeyPair(object Sender, long ClientID, ref string PublicKeyUniqueIdentifier, ref string PrivateKeyUniqueIdentifier,
			ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] PublicKeyUniqueIdentifier_Ref = Jx.Wr(PublicKeyUniqueIdentifier);
				string[] PrivateKeyUniqueIdentifier_Ref = Jx.Wr(PrivateKeyUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterRekeyKeyPair(ClientID, PublicKeyUniqueIdentifier_Ref, PrivateKeyUniqueIdentifier_Ref, ReturnStatus_Ref);
				PublicKeyUniqueIdentifier = Jx.Wt(PublicKeyUniqueIdentifier_Ref);
				PrivateKeyUniqueIdentifier = Jx.Wt(PrivateKeyUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Veto for re-certification of the certificate named by UniqueID.
		/// </summary>
		protected void FKMIPServerBeforeReCertify(object Sender, long ClientID, string UniqueID, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeReCertify(ClientID, UniqueID, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The owner may replace the temporary identifier of the re-certified object.
		/// </summary>
		protected void FKMIPServerAfterReCertify(object Sender, long ClientID, ref string TemporaryUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] TemporaryUniqueIdentifier_Ref = Jx.Wr(TemporaryUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterReCertify(ClientID, TemporaryUniqueIdentifier_Ref, ReturnStatus_Ref);
				TemporaryUniqueIdentifier = Jx.Wt(TemporaryUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// DerivationParameters are joined with the ett separator, so 'p1' and 'p2' become p1 + ett
		/// + p2; an empty or null list gives ''. The method and key length are converted through
		/// ThL.w and ThL.Gl.
		/// </summary>
		protected void FKMIPServerBeforeDeriveKey(object Sender, long ClientID, short DerivationMethod, SBStringList.TElStringList DerivationParameters,
			int DerivedKeyLength, ref bool Accept)
		{
			if (FOwner != null)
			{
				string DerivationParametersList;
				if (DerivationParameters != null && DerivationParameters.Count > 0)
				{
					DerivationParametersList = DerivationParameters[0];
					for (int i = 1; i <= DerivationParameters.Count - 1; i++)
						DerivationParametersList = DerivationParametersList + ett + DerivationParameters[i];
				}
				else
					DerivationParametersList = "";

				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeDeriveKey(ClientID, ThL.w(DerivationMethod), DerivationParametersList,
					ThL.Gl(DerivedKeyLength), Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The owner may replace the identifier of the derived key.
		/// </summary>
		protected void FKMIPServerAfterDeriveKey(object Sender, long ClientID, ref string DerivedKeyUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DerivedKeyUniqueIdentifier_Ref = Jx.Wr(DerivedKeyUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterDeriveKey(ClientID, DerivedKeyUniqueIdentifier_Ref, ReturnStatus_Ref);
				DerivedKeyUniqueIdentifier = Jx.Wt(DerivedKeyUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// NamesRequested and ObjectType are converted with ThL.w and ThL.R; CheckAccess is passed
		/// unchanged.
		/// </summary>
		protected void FKMIPServerBeforeList(object Sender, long ClientID, short NamesRequested, short ObjectType, bool CheckAccess, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeList(ClientID, ThL.w(NamesRequested), ThL.R(ObjectType), CheckAccess, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The identifiers reach the owner as one ett-joined string. The list is rebuilt only when
		/// Identifiers is non-null and the returned string differs from the one sent, so an
		/// untouched answer leaves the list exactly as it was.
		/// </summary>
		protected void FKMIPServerAfterList(object Sender, long ClientID, short NamesRequested, short ObjectType, bool CheckAccess, SBStringList.TElStringList Identifiers,
			ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string IdentifiersList;
				if (Identifiers != null && Identifiers.Count > 0)
				{
					IdentifiersList = Identifiers[0];
					for (int i = 1; i <= Identifiers.Count - 1; i++)
						IdentifiersList = IdentifiersList + ett + Identifiers[i];
				}
				else
					IdentifiersList = "";

				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				string[] IdentifiersList_Ref = Jx.Wr(IdentifiersList);
				FOwner.FireAfterList(ClientID, ThL.w(NamesRequested), ThL.R(ObjectType),
					CheckAccess, IdentifiersList_Ref, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));

				if (Identifiers != null && !SBStrUtils.__Global.StringEquals(IdentifiersList, Jx.Wt(IdentifiersList_Ref)))
				{
					// The returned string is split with Jx.y on ett, and each part is added after
					// Clear, so the owner's string fully replaces the list.
					string[] Values = Jx.y(Jx.Wt(IdentifiersList_Ref), ett, true);
					Identifiers.Clear();
					int ValueCount = Values == null ? 0 : Values.Length;
					for (int i = 0; i <= ValueCount - 1; i++)
						Identifiers.Add(Values[i]);
				}
			}
		}

		/// <summary>
		/// A Get request is shown to the owner as a 'read object' veto.
		/// </summary>
		protected void FKMIPServerBeforeGetObject(object Sender, long ClientID, string Identifier, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeReadObject(ClientID, Identifier, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// Gives the owner a chance to change an object that has just been read. A key takes
		/// precedence: when KeyCredential is set, only the key slot is used and CertCredential is
		/// ignored. After FireAfterReadObject, the slot's content is written back into the server's
		/// object.
		/// </summary>
		protected void FKMIPServerAfterGetObject(object Sender, long ClientID, string Identifier, short ObjectType,
			SBCustomCrypto.TElKeyMaterial KeyCredential, SBX509.TElX509Certificate CertCredential, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				object ReleasedObject;
				int[] ReturnStatus_Ref;
				if (KeyCredential != null)
				{
					Pr Container = new Pr();
					try
					{
						Container.G(KeyCredential);
						FGeneralKeyReadStoragePool.G(ClientID, Container);
					}
					finally
					{
						ReleasedObject = Container;
						Jx.xg(ref ReleasedObject);
						Container = (Pr)ReleasedObject;
					}
					try
					{
						ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
						FOwner.FireAfterReadObject(ClientID, Identifier, ThL.w(ObjectType), ReturnStatus_Ref);
						ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));

						// When the slot still holds a key after the event,
						// KeyCredential.Assign(Container.A) writes it into the server's object, so
						// a key supplied with SetClientKey changes what the client receives.
						Container = FGeneralKeyReadStoragePool.G(ClientID);
						if (Container != null)
							KeyCredential.Assign(Container.A);
					}
					finally
					{
						FGeneralKeyReadStoragePool.k(ClientID);
					}
				}
				else if (CertCredential != null)
				{
					TwL Container = new TwL();
					try
					{
						Container.w(CertCredential, false);
						FGeneralCertificateReadStoragePool.G(ClientID, Container);
					}
					finally
					{
						ReleasedObject = Container;
						Jx.xg(ref ReleasedObject);
						Container = (TwL)ReleasedObject;
					}
					try
					{
						ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
						FOwner.FireAfterReadObject(ClientID, Identifier, ThL.w(ObjectType), ReturnStatus_Ref);
						ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
						Container = FGeneralCertificateReadStoragePool.G(ClientID);
						// The certificate is cloned back only when the slot's certificate is not
						// the same certificate, so an unchanged answer does not overwrite
						// CertCredential.
						if (Container != null && !Container.dE().SameCertificate(CertCredential))
							Container.dE().Clone(CertCredential, true);
					}
					finally
					{
						FGeneralCertificateReadStoragePool.k(ClientID);
					}
				}
			}
		}

		/// <summary>
		/// Veto for destroying the object named by Identifier.
		/// </summary>
		protected void FKMIPServerBeforeRemoveObject(object Sender, long ClientID, string Identifier, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeRemoveObject(ClientID, Identifier, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// Reports the removal result; the owner may change the status.
		/// </summary>
		protected void FKMIPServerAfterRemoveObject(object Sender, long ClientID, string Identifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterRemoveObject(ClientID, Identifier, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Attribute reads are shown to the owner as a browse of the object.
		/// </summary>
		protected void FKMIPServerBeforeGetAttributes(object Sender, long ClientID, string Identifier, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeBrowse(ClientID, Identifier, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The attribute list itself is not forwarded; only the status makes the round trip.
		/// </summary>
		protected void FKMIPServerAfterGetAttributes(object Sender, long ClientID, string Identifier, SBKMIPAttributes.TElKMIPAttributesList Attributes,
			ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterBrowse(ClientID, Identifier, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Adding and modifying an attribute both raise FireBeforeEdit, so the owner sees the same
		/// event for either, and the attribute itself is not passed.
		/// </summary>
		protected void FKMIPServerBeforeAddAttribute(object Sender, long ClientID, string Identifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeEdit(ClientID, Identifier, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// Shares FireAfterEdit with the modify case below.
		/// </summary>
		protected void FKMIPServerAfterAddAttribute(object Sender, long ClientID, string Identifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterEdit(ClientID, Identifier, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Same edit veto as adding an attribute.
		/// </summary>
		protected void FKMIPServerBeforeModifyAttribute(object Sender, long ClientID, string Identifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeEdit(ClientID, Identifier, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// Same FireAfterEdit as after adding an attribute.
		/// </summary>
		protected void FKMIPServerAfterModifyAttribute(object Sender, long ClientID, string Identifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterEdit(ClientID, Identifier, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The plaintext goes to FireBeforeEncrypt as a string and is converted back afterwards, so
		/// the owner can substitute the data. A null Data is converted with length 0.
		/// </summary>
		protected void FKMIPServerBeforeEncrypt(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, ref byte[] Data, ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeEncrypt(ClientID, KeyMaterialUniqueIdentifier, DataString_Ref, Accept_Ref);
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// IVData is placed in the client's byte slot and also passed directly. After the event,
		/// the IV is cloned from the slot, so SetClientBytes during the event replaces it. The
		/// ciphertext comes back through the string array, and the slot is cleared before
		/// EncryptedData and ReturnStatus are assigned.
		/// </summary>
		protected void FKMIPServerAfterEncrypt(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, ref byte[] EncryptedData, ref byte[] IVData, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(EncryptedData, 0, EncryptedData == null ? 0 : EncryptedData.Length));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				try
				{
					FGeneralReadStoragePool.G(ClientID, "", IVData);
					FOwner.FireAfterEncrypt(ClientID, KeyMaterialUniqueIdentifier, IVData, DataString_Ref, ReturnStatus_Ref);
					IVData = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
				EncryptedData = Jx.WU(Jx.Wt(DataString_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Same as the encrypt veto: the ciphertext can be replaced by the owner before decryption.
		/// </summary>
		protected void FKMIPServerBeforeDecrypt(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, ref byte[] Data, ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeDecrypt(ClientID, KeyMaterialUniqueIdentifier, DataString_Ref, Accept_Ref);
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// UsedKey goes through the byte slot, as the IV does for encryption, while the decrypted
		/// data comes back through the string array.
		/// </summary>
		protected void FKMIPServerAfterDecrypt(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, ref byte[] DecryptedData, ref byte[] UsedKey, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(DecryptedData, 0, DecryptedData == null ? 0 : DecryptedData.Length));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				try
				{
					FGeneralReadStoragePool.G(ClientID, "", UsedKey);
					FOwner.FireAfterDecrypt(ClientID, KeyMaterialUniqueIdentifier, UsedKey, DataString_Ref, ReturnStatus_Ref);
					UsedKey = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
				DecryptedData = Jx.WU(Jx.Wt(DataString_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Digest and padding codes become names through TTy.BY and TTy.Bm, and false is passed as
		/// the fifth argument. The owner can replace the data to be signed.
		/// </summary>
		protected void FKMIPServerBeforeSign(object Sender, long ClientID, string SigningKeyUniqueIdentifier, int DigestAlgorithmCode, int SignaturePaddingCode,
			ref byte[] Data, ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeSign(ClientID, SigningKeyUniqueIdentifier, TTy.BY(DigestAlgorithmCode),
					TTy.Bm(SignaturePaddingCode), false, DataString_Ref, Accept_Ref);
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The signature goes through the byte slot and the data through the string array, so the
		/// owner can replace either.
		/// </summary>
		protected void FKMIPServerAfterSign(object Sender, long ClientID, string SigningKeyUniqueIdentifier, ref byte[] Data, ref byte[] Signature, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				try
				{
					FGeneralReadStoragePool.G(ClientID, "", Signature);
					FOwner.FireAfterSign(ClientID, SigningKeyUniqueIdentifier, false, Signature, DataString_Ref, ReturnStatus_Ref);
					Signature = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Here the Signature, not the data, travels through the string array and can be replaced.
		/// The digest code goes through TTy.Bm.
		/// </summary>
		protected void FKMIPServerBeforeVerify(object Sender, long ClientID, string SigningKeyUniqueIdentifier, int DigestAlgorithmCode, ref byte[] Signature,
			ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Signature, 0, Signature == null ? 0 : Signature.Length));
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeVerify(ClientID, SigningKeyUniqueIdentifier, TTy.Bm(DigestAlgorithmCode), false, DataString_Ref, Accept_Ref);
				Signature = Jx.WU(Jx.Wt(DataString_Ref));
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// Validity is converted to an int with Pk.M and back with Pk.I, so the owner can override
		/// the verification result.
		/// </summary>
		protected void FKMIPServerAfterVerify(object Sender, long ClientID, string SigningKeyUniqueIdentifier, ref byte[] Signature,
			ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult Validity, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Signature, 0, Signature == null ? 0 : Signature.Length));
				int[] Validity_Ref = Jx.Wv(Pk.M(Validity));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterVerify(ClientID, SigningKeyUniqueIdentifier, false, Validity_Ref, DataString_Ref, ReturnStatus_Ref);
				Signature = Jx.WU(Jx.Wt(DataString_Ref));
				Validity = Pk.I(Jx.Wi(Validity_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Hashing and MAC share owner events. A hash passes an empty key identifier and a MAC
		/// passes its key identifier, which is how the owner tells them apart. MAC codes use
		/// TTy.Bl, digests TTy.Bm.
		/// </summary>
		protected void FKMIPServerBeforeHash(object Sender, long ClientID, int DigestAlgorithmCode, ref byte[] Data, ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeHash(ClientID, "", TTy.Bm(DigestAlgorithmCode), DataString_Ref, Accept_Ref);
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The digest goes through the byte slot, and the hashed data through the string array.
		/// </summary>
		protected void FKMIPServerAfterHash(object Sender, long ClientID, ref byte[] Data, ref byte[] Digest, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				try
				{
					FGeneralReadStoragePool.G(ClientID, "", Digest);
					FOwner.FireAfterHash(ClientID, "", Digest, DataString_Ref, ReturnStatus_Ref);
					Digest = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Raised as FireBeforeHash with the MAC key identifier and a TTy.Bl name.
		/// </summary>
		protected void FKMIPServerBeforeMAC(object Sender, long ClientID, string MACingKeyUniqueIdentifier, int MACAlgorithmCode, ref byte[] Data,
			ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeHash(ClientID, MACingKeyUniqueIdentifier, TTy.Bl(MACAlgorithmCode), DataString_Ref, Accept_Ref);
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// Raised as FireAfterHash with the MAC key identifier; the MAC value travels through the
		/// byte slot.
		/// </summary>
		protected void FKMIPServerAfterMAC(object Sender, long ClientID, string MACingKeyUniqueIdentifier, ref byte[] Data, ref byte[] MAC, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				try
				{
					FGeneralReadStoragePool.G(ClientID, "", MAC);
					FOwner.FireAfterHash(ClientID, MACingKeyUniqueIdentifier, MAC, DataString_Ref, ReturnStatus_Ref);
					MAC = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Raised as FireBeforeVerifyHash; the owner can replace the data.
		/// </summary>
		protected void FKMIPServerBeforeVerifyMAC(object Sender, long ClientID, string MACingKeyUniqueIdentifier, int MACAlgorithmCode, ref byte[] Data,
			ref bool Accept)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeVerifyHash(ClientID, MACingKeyUniqueIdentifier, TTy.Bl(MACAlgorithmCode), DataString_Ref, Accept_Ref);
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// The owner can change Valid as well as the data and status.
		/// </summary>
		protected void FKMIPServerAfterVerifyMAC(object Sender, long ClientID, string MACingKeyUniqueIdentifier, ref byte[] Data, ref bool Valid, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(Data, 0, Data == null ? 0 : Data.Length));
				bool[] Valid_Ref = Jx.Wo(Valid);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterVerifyHash(ClientID, MACingKeyUniqueIdentifier, Valid_Ref, DataString_Ref, ReturnStatus_Ref);
				Data = Jx.WU(Jx.Wt(DataString_Ref));
				Valid = Jx.Ws(Valid_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Veto for obtaining a lease on the given key material.
		/// </summary>
		protected void FKMIPServerBeforeObtainLease(object Sender, long ClientID, string KeyMaterialUniqueIdentifier,
			ref bool Accept)
		{
			if (FOwner != null)
			{
				int[] Accept_Ref = Jx.Wv(ie.k(Accept, IsServerNameEmpty()));
				FOwner.FireBeforeObtainLease(ClientID, KeyMaterialUniqueIdentifier, Accept_Ref);
				Accept = ie.J(Jx.Wi(Accept_Ref), IsServerNameEmpty());
			}
		}

		/// <summary>
		/// LastChangeDate is formatted with Jx.xF and parsed back with Jx.xm, so the owner edits it
		/// as text. LeaseTime makes the round trip as an integer.
		/// </summary>
		protected void FKMIPServerAfterObtainLease(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, ref int LeaseTime,
			ref System.DateTime LastChangeDate, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] LeaseTime_Ref = Jx.Wv(LeaseTime);
				string[] LastChangeDateString_Ref = Jx.Wr(Jx.xF(LastChangeDate));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireAfterObtainLease(ClientID, KeyMaterialUniqueIdentifier, LeaseTime_Ref, LastChangeDateString_Ref, ReturnStatus_Ref);
				LeaseTime = Jx.Wi(LeaseTime_Ref);
				LastChangeDate = Jx.xm(Jx.Wt(LastChangeDateString_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Asks the owner to generate a certificate. The template is staged in the certificate slot
		/// for GetClientCert, and the owner answers with the new identifier and a status.
		/// CertificateRequest is not passed on, and the slot is cleared whatever happens.
		/// </summary>
		protected void FKMIPServerGenerateCertificate(object Sender, long ClientID, string CertificateUniqueIdentifier,
			SBX509.TElX509Certificate Template, SBPKCS10.TElCertificateRequest CertificateRequest,
			ref string GeneratedCertificateUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				if (Template != null)
				{
					TwL TemplateCerts = new TwL();
					try
					{
						TemplateCerts.w(Template, false);
						FGeneralCertificateReadStoragePool.G(ClientID, TemplateCerts);
					}
					finally
					{
						object ReleasedObject = TemplateCerts;
						Jx.xg(ref ReleasedObject);
						TemplateCerts = (TwL)ReleasedObject;
					}
				}
				try
				{
					string[] GeneratedCertificateUniqueIdentifier_Ref = Jx.Wr(GeneratedCertificateUniqueIdentifier);
					int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireGenerate(ClientID, CertificateUniqueIdentifier, GeneratedCertificateUniqueIdentifier_Ref, ReturnStatus_Ref);
					GeneratedCertificateUniqueIdentifier = Jx.Wt(GeneratedCertificateUniqueIdentifier_Ref);
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
				}
				finally
				{
					FGeneralCertificateReadStoragePool.k(ClientID);
				}
			}
		}

		/// <summary>
		/// The algorithm is passed as a TTy.BR name, and the length and derivation function
		/// unchanged; the owner returns the new identifier.
		/// </summary>
		protected void FKMIPServerGenerateKey(object Sender, long ClientID, int CryptoAlgorithm, int CryptoLength, string DerivationFunction,
			ref string GeneratedKeyUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string CryptoAlgorithmString = TTy.BR(CryptoAlgorithm);
				string[] GeneratedKeyUniqueIdentifier_Ref = Jx.Wr(GeneratedKeyUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireGenerateKey(ClientID, CryptoAlgorithmString, CryptoLength, DerivationFunction, GeneratedKeyUniqueIdentifier_Ref, ReturnStatus_Ref);
				GeneratedKeyUniqueIdentifier = Jx.Wt(GeneratedKeyUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The private algorithm goes through TTy.BX, and an empty string is passed as the fifth
		/// argument.
		/// </summary>
		protected void FKMIPServerGenerateKeyPair(object Sender, long ClientID, int PublicCryptoAlgorithm, int PublicCryptoLength,
			int PrivateCryptoAlgorithm, string DerivationFunction, ref string PublicKeyUniqueIdentifier,
			ref string PrivateKeyUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string PublicCryptoAlgorithmString = TTy.BY(PublicCryptoAlgorithm);
				string[] PublicKeyUniqueIdentifier_Ref = Jx.Wr(PublicKeyUniqueIdentifier);
				string[] PrivateKeyUniqueIdentifier_Ref = Jx.Wr(PrivateKeyUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireGenerateKeyPair(ClientID, PublicCryptoAlgorithmString, PublicCryptoLength, TTy.BX(PrivateCryptoAlgorithm), "", DerivationFunction,
					PublicKeyUniqueIdentifier_Ref, PrivateKeyUniqueIdentifier_Ref, ReturnStatus_Ref);
				PublicKeyUniqueIdentifier = Jx.Wt(PublicKeyUniqueIdentifier_Ref);
				PrivateKeyUniqueIdentifier = Jx.Wt(PrivateKeyUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Makes two calls to the owner, in order: an edit pass on TemporaryUniqueIdentifier that
		/// applies the incoming attributes, then FireAdd with the certificate staged in the slot.
		/// ReturnStatus is overwritten by each call, so only the status of the last call is
		/// returned.
		/// </summary>
		protected void FKMIPServerAddCertificate(object Sender, long ClientID, SBX509.TElX509Certificate Certificate,
			SBKMIPAttributes.TElKMIPAttributesList Attributes, ref string UniqueID, ref string TemporaryUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				// Accept_Col starts from false, and the attribute loop runs when the decoded
				// answer is false. Each attribute is passed by Name and by its text form from
				// ThL.Gh.
				int[] Accept_Col = Jx.Wv(ie.k(false, IsServerNameEmpty()));
				FOwner.FireBeforeEdit(ClientID, TemporaryUniqueIdentifier, Accept_Col);
				int[] ReturnStatus_Col;
				if (!ie.J(Jx.Wi(Accept_Col), IsServerNameEmpty()))
				{
					for (int i = 0; i <= Attributes.Count - 1; i++)
					{
						ReturnStatus_Col = Jx.Wv(ie.GD(ReturnStatus));
						FOwner.FireSetAttribute(ClientID, TemporaryUniqueIdentifier, Attributes[i].Name,
							ThL.Gh(Attributes[i]), ReturnStatus_Col);
						ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Col));
					}
					ReturnStatus_Col = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireAfterEdit(ClientID, TemporaryUniqueIdentifier, ReturnStatus_Col);
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Col));
				}
				if (Certificate != null)
				{
					TwL CertificateContainer = new TwL();
					try
					{
						CertificateContainer.w(Certificate, false);
						FGeneralCertificateReadStoragePool.G(ClientID, CertificateContainer);
					}
					finally
					{
						object ReleasedObject = CertificateContainer;
						Jx.xg(ref ReleasedObject);
						CertificateContainer = (TwL)ReleasedObject;
					}
				}
				try
				{
					string[] UniqueID_Ref = Jx.Wr(UniqueID);
					string[] TemporaryUniqueIdentifier_Ref = Jx.Wr(TemporaryUniqueIdentifier);
					ReturnStatus_Col = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireAdd(ClientID, UniqueID_Ref, TemporaryUniqueIdentifier_Ref, ReturnStatus_Col);
					UniqueID = Jx.Wt(UniqueID_Ref);
					TemporaryUniqueIdentifier = Jx.Wt(TemporaryUniqueIdentifier_Ref);
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Col));
				}
				finally
				{
					FGeneralCertificateReadStoragePool.k(ClientID);
				}
			}
		}

		/// <summary>
		/// Same sequence as adding a certificate: attribute edits first, then FireAddKey with the
		/// key staged in the key slot, where the owner can read it with GetClientKey.
		/// </summary>
		protected void FKMIPServerAddKey(object Sender, long ClientID, SBCustomCrypto.TElKeyMaterial KeyMaterial,
			SBKMIPAttributes.TElKMIPAttributesList Attributes, ref string UniqueID, ref string TemporaryUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] Accept_Col = Jx.Wv(ie.k(false, IsServerNameEmpty()));
				FOwner.FireBeforeEdit(ClientID, TemporaryUniqueIdentifier, Accept_Col);
				int[] ReturnStatus_Col;
				if (!ie.J(Jx.Wi(Accept_Col), IsServerNameEmpty()))
				{
					for (int i = 0; i <= Attributes.Count - 1; i++)
					{
						ReturnStatus_Col = Jx.Wv(ie.GD(ReturnStatus));
						FOwner.FireSetAttribute(ClientID, TemporaryUniqueIdentifier, Attributes[i].Name,
							ThL.Gh(Attributes[i]), ReturnStatus_Col);
						ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Col));
					}
					ReturnStatus_Col = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireAfterEdit(ClientID, TemporaryUniqueIdentifier, ReturnStatus_Col);
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Col));
				}
				if (KeyMaterial != null)
				{
					Pr KeyContainer = new Pr();
					try
					{
						KeyContainer.G(KeyMaterial);
						FGeneralKeyReadStoragePool.G(ClientID, KeyContainer);
					}
					finally
					{
						object ReleasedObject = KeyContainer;
						Jx.xg(ref ReleasedObject);
						KeyContainer = (Pr)ReleasedObject;
					}
				}
				try
				{
					string[] UniqueID_Ref = Jx.Wr(UniqueID);
					string[] TemporaryUniqueIdentifier_Ref = Jx.Wr(TemporaryUniqueIdentifier);
					ReturnStatus_Col = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireAddKey(ClientID, UniqueID_Ref, TemporaryUniqueIdentifier_Ref, ReturnStatus_Col);
					UniqueID = Jx.Wt(UniqueID_Ref);
					TemporaryUniqueIdentifier = Jx.Wt(TemporaryUniqueIdentifier_Ref);
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Col));
				}
				finally
				{
					FGeneralKeyReadStoragePool.k(ClientID);
				}
			}
		}

		/// <summary>
		/// As with AfterList, the identifiers travel as one ett-joined string, and the list is
		/// rebuilt only when the returned string changed. MaxItems and Offset are passed unchanged,
		/// and LocatedItems can be set by the owner.
		/// </summary>
		protected void FKMIPServerList(object Sender, long ClientID, short NamesRequested, short ObjectType, bool CheckAccess, int MaxItems, int Offset,
			SBStringList.TElStringList Identifiers, ref int LocatedItems, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string IdentifiersList;
				if (Identifiers != null && Identifiers.Count > 0)
				{
					IdentifiersList = Identifiers[0];
					for (int i = 1; i <= Identifiers.Count - 1; i++)
						IdentifiersList = IdentifiersList + ett + Identifiers[i];
				}
				else
					IdentifiersList = "";

				string[] IdentifiersList_Ref = Jx.Wr(IdentifiersList);
				int[] LocatedItems_Ref = Jx.Wv(LocatedItems);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireList(ClientID, ThL.w(NamesRequested), ThL.R(ObjectType),
					CheckAccess, MaxItems, Offset, IdentifiersList_Ref, LocatedItems_Ref, ReturnStatus_Ref);
				LocatedItems = Jx.Wi(LocatedItems_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
				if (Identifiers != null && !SBStrUtils.__Global.StringEquals(IdentifiersList, Jx.Wt(IdentifiersList_Ref)))
				{
					string[] Values = Jx.y(Jx.Wt(IdentifiersList_Ref), ett, true);
					Identifiers.Clear();
					int ValueCount = Values == null ? 0 : Values.Length;
					for (int i = 0; i <= ValueCount - 1; i++)
						Identifiers.Add(Values[i]);
				}
			}
		}

		/// <summary>
		/// The owner supplies the object to return. It reports ObjectType, starting from 0, and a
		/// status, and during FireReadObject it places a key with SetClientKey and/or a certificate
		/// with SetClientCert.
		/// </summary>
		protected void FKMIPServerGetObject(object Sender, long ClientID, string Identifier, ref short ObjectType,
			ref SBCustomCrypto.TElKeyMaterial KeyCredential, ref SBX509.TElX509Certificate CertCredential, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				try
				{
					int[] ObjectType_Ref = Jx.Wv(0);
					int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireReadObject(ClientID, Identifier, ObjectType_Ref, ReturnStatus_Ref);
					ObjectType = ThL.q(Jx.Wi(ObjectType_Ref));
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
					// The slots are read only on status 0. A key is cloned into KeyCredential, and
					// a certificate is cloned into a new TElX509Certificate; both slots are
					// cleared in finally, on failure too.
					if (ReturnStatus == 0)
					{
						Pr KeyContainer = FGeneralKeyReadStoragePool.G(ClientID);
						if (KeyContainer != null)
							KeyCredential = KeyContainer.A.Clone();

						TwL CertificateContainer = FGeneralCertificateReadStoragePool.G(ClientID);
						if (CertificateContainer != null)
						{
							CertCredential = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
							CertificateContainer.dE().Clone(CertCredential, true);
						}
					}
				}
				finally
				{
					FGeneralKeyReadStoragePool.k(ClientID);
					FGeneralCertificateReadStoragePool.k(ClientID);
				}
			}
		}

		/// <summary>
		/// Asks the owner to destroy the object and returns its status.
		/// </summary>
		protected void FKMIPServerRemoveObject(object Sender, long ClientID, string Identifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireRemoveObject(ClientID, Identifier, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Asks the owner to encrypt. Mode and padding type go through Pk.E and Pk.l, and the key
		/// and IV travel as strings that the owner may replace. The ciphertext is not among the
		/// event's arguments: the owner places it in the client's byte slot with SetClientBytes.
		/// </summary>
		protected void FKMIPServerEncrypt(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, byte[] DataToEncrypt, bool PKCS5Padding,
			bool ZeroPadding, SBSymmetricCrypto.TSBSymmetricCryptoMode SymmetricCryptoMode, int CryptoMaskLength, SBSymmetricCrypto.TSBSymmetricCipherPadding PaddingType,
			bool StrictLength, ref byte[] SymmetricCryptoKey, ref byte[] SymmetricCryptoIV, ref byte[] EncryptedData, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				try
				{
					string[] SymmetricCryptoKeyString_Ref = Jx.Wr(Jx.L(SymmetricCryptoKey, 0, SymmetricCryptoKey == null ? 0 : SymmetricCryptoKey.Length));
					string[] SymmetricCryptoIVString_Ref = Jx.Wr(Jx.L(SymmetricCryptoIV, 0, SymmetricCryptoIV == null ? 0 : SymmetricCryptoIV.Length));
					int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireEncrypt(ClientID, KeyMaterialUniqueIdentifier, DataToEncrypt, PKCS5Padding, ZeroPadding,
						Pk.E(SymmetricCryptoMode), CryptoMaskLength, Pk.l(PaddingType),
						StrictLength, SymmetricCryptoKeyString_Ref, SymmetricCryptoIVString_Ref, ReturnStatus_Ref);
					SymmetricCryptoKey = Jx.WU(Jx.Wt(SymmetricCryptoKeyString_Ref));
					SymmetricCryptoIV = Jx.WU(Jx.Wt(SymmetricCryptoIVString_Ref));
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
					// The slot content is cloned into EncryptedData after the status is decoded;
					// the finally below clears the slot.
					EncryptedData = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
			}
		}

		/// <summary>
		/// Same slot scheme as encryption. The IV is passed to the owner only as a string and is
		/// not read back, while the key may be replaced. The plaintext comes from the byte slot.
		/// </summary>
		protected void FKMIPServerDecrypt(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, byte[] DataToDecrypt, byte[] IV,
			bool PKCS5Padding, bool ZeroPadding, SBSymmetricCrypto.TSBSymmetricCryptoMode SymmetricCryptoMode,
			int CryptoMaskLength, SBSymmetricCrypto.TSBSymmetricCipherPadding PaddingType, ref byte[] SymmetricCryptoKey, ref byte[] DecryptedData, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				try
				{
					int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
					string[] SymmetricCryptoKeyString_Ref = Jx.Wr(Jx.L(SymmetricCryptoKey, 0, SymmetricCryptoKey == null ? 0 : SymmetricCryptoKey.Length));
					FOwner.FireDecrypt(ClientID, KeyMaterialUniqueIdentifier, DataToDecrypt, Jx.L(IV, 0, IV == null ? 0 : IV.Length), PKCS5Padding, ZeroPadding,
						Pk.E(SymmetricCryptoMode), CryptoMaskLength, Pk.l(PaddingType),
						SymmetricCryptoKeyString_Ref, ReturnStatus_Ref);
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
					SymmetricCryptoKey = Jx.WU(Jx.Wt(SymmetricCryptoKeyString_Ref));
					DecryptedData = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
			}
		}

		/// <summary>
		/// SigningState makes the round trip as a string, which lets the owner carry state between
		/// calls; the finished signature is taken from the byte slot.
		/// </summary>
		protected void FKMIPServerSign(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, int DigestAlgorithmCode, int SignaturePaddingCode,
			byte[] DataToSign, bool DataPreDigested, bool DataPKCS1Prepared, ref byte[] SigningState, ref byte[] Signature, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				try
				{
					int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
					string[] SigningState_Ref = Jx.Wr(Jx.L(SigningState, 0, SigningState == null ? 0 : SigningState.Length));
					FOwner.FireSign(ClientID, KeyMaterialUniqueIdentifier, TTy.BY(DigestAlgorithmCode),
						TTy.Bm(SignaturePaddingCode), false, DataToSign, DataPreDigested, DataPKCS1Prepared, SigningState_Ref, ReturnStatus_Ref);
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
					SigningState = Jx.WU(Jx.Wt(SigningState_Ref));
					Signature = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
			}
		}

		/// <summary>
		/// SigningKeyUniqueIdentifier is a byte array here and makes the round trip as a string.
		/// Validity goes through Pk.M and Pk.I, and no slot is used.
		/// </summary>
		protected void FKMIPServerVerify(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, int DigestAlgorithmCode, byte[] DataValue,
			byte[] Signature, bool DataPreDigested, bool PresignIngPaddingFormat, ref byte[] SigningKeyUniqueIdentifier,
			ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult Validity, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] SigningKeyUniqueIdentifierString_Ref = Jx.Wr(Jx.L(SigningKeyUniqueIdentifier, 0, SigningKeyUniqueIdentifier == null ? 0 : SigningKeyUniqueIdentifier.Length));
				int[] Verification_Ref = Jx.Wv(Pk.M(Validity));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireVerify(ClientID, KeyMaterialUniqueIdentifier, TTy.Bm(DigestAlgorithmCode),
					false, DataValue, Signature, DataPreDigested, PresignIngPaddingFormat, Verification_Ref,
					SigningKeyUniqueIdentifierString_Ref, ReturnStatus_Ref);
				SigningKeyUniqueIdentifier = Jx.WU(Jx.Wt(SigningKeyUniqueIdentifierString_Ref));
				Validity = Pk.I(Jx.Wi(Verification_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Passes Offset and DerivationFunction unchanged; the owner returns the updated
		/// identifier.
		/// </summary>
		protected void FKMIPServerRekey(object Sender, long ClientID, string UniqueIdentifier, int Offset, string DerivationFunction,
			ref string UpdatedUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] UpdatedUniqueIdentifier_Ref = Jx.Wr(UpdatedUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireReKey(ClientID, UniqueIdentifier, Offset, DerivationFunction, UpdatedUniqueIdentifier_Ref, ReturnStatus_Ref);
				UpdatedUniqueIdentifier = Jx.Wt(UpdatedUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The owner returns both identifiers of the new pair.
		/// </summary>
		protected void FKMIPServerRekeyKeyPair(object Sender, long ClientID, string PublicKeyUniqueIdentifier, int Offset, string DerivationFunction,
						ref string ReturnPublicKeyUniqueIdentifier, ref string ReturnPrivateKeyUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] ReturnPublicKeyUniqueIdentifier_Ref = Jx.Wr(ReturnPublicKeyUniqueIdentifier);
				string[] ReturnPrivateKeyUniqueIdentifier_Ref = Jx.Wr(ReturnPrivateKeyUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireRekeyKeyPair(ClientID, PublicKeyUniqueIdentifier, Offset, DerivationFunction,
					ReturnPublicKeyUniqueIdentifier_Ref, ReturnPrivateKeyUniqueIdentifier_Ref, ReturnStatus_Ref);
				ReturnPublicKeyUniqueIdentifier = Jx.Wt(ReturnPublicKeyUniqueIdentifier_Ref);
				ReturnPrivateKeyUniqueIdentifier = Jx.Wt(ReturnPrivateKeyUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// CertificateRequest is not forwarded; only the identifier, Offset and DerivationFunction
		/// reach the owner.
		/// </summary>
		protected void FKMIPServerReCertify(object Sender, long ClientID, string CertificateUniqueIdentifier, int Offset,
			SBPKCS10.TElCertificateRequest CertificateRequest, string DerivationFunction, ref string GeneratedCertificateUniqueIdentifier,
			ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] GeneratedCertificateUniqueIdentifier_Ref = Jx.Wr(GeneratedCertificateUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireReCertify(ClientID, CertificateUniqueIdentifier, Offset, DerivationFunction, GeneratedCertificateUniqueIdentifier_Ref, ReturnStatus_Ref);
				GeneratedCertificateUniqueIdentifier = Jx.Wt(GeneratedCertificateUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Parameters are joined with ett as in the before-derive veto; Salt and Data are passed
		/// unchanged, and the owner returns the new key's identifier.
		/// </summary>
		protected void FKMIPServerDeriveKey(object Sender, long ClientID, short DerivationMethod, SBStringList.TElStringList DerivationParameters,
			int DerivedKeyLength, byte[] Salt, byte[] Data, ref string KeyMaterialUniqueIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string DerivationParametersList;
				if (DerivationParameters != null && DerivationParameters.Count > 0)
				{
					DerivationParametersList = DerivationParameters[0];
					for (int i = 1; i <= DerivationParameters.Count - 1; i++)
						DerivationParametersList = DerivationParametersList + ett + DerivationParameters[i];
				}
				else
					DerivationParametersList = "";
				string[] KeyMaterialUniqueIdentifier_Ref = Jx.Wr(KeyMaterialUniqueIdentifier);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireDeriveKey(ClientID, ThL.w(DerivationMethod),
					DerivationParametersList, ThL.Gl(DerivedKeyLength), Salt, Data, KeyMaterialUniqueIdentifier_Ref, ReturnStatus_Ref);
				KeyMaterialUniqueIdentifier = Jx.Wt(KeyMaterialUniqueIdentifier_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// UsageLimitsCount travels as a long, the mask and lease time as ints, and the owner can
		/// change all four values.
		/// </summary>
		protected void FKMIPServerCheck(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, ref long UsageLimitsCount,
			ref int CryptographicUsageMask, ref int LeaseTime, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				long[] UsageLimitsCount_Ref = Jx.Wx(UsageLimitsCount);
				int[] CryptographicUsageMask_Ref = Jx.Wv(CryptographicUsageMask);
				int[] LeaseTime_Ref = Jx.Wv(LeaseTime);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireCheck(ClientID, KeyMaterialUniqueIdentifier, UsageLimitsCount_Ref, CryptographicUsageMask_Ref, LeaseTime_Ref, ReturnStatus_Ref);
				UsageLimitsCount = Jx.WW(UsageLimitsCount_Ref);
				CryptographicUsageMask = Jx.Wi(CryptographicUsageMask_Ref);
				LeaseTime = Jx.Wi(LeaseTime_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Queries the owner one attribute at a time. For each requested name, FireReadAttribute
		/// returns a value string and a status; a non-empty value is turned into an attribute with
		/// ThL.C and added to Attributes.
		/// </summary>
		protected void FKMIPServerGetAttributes(object Sender, long ClientID, string Identifier,
			SBStringList.TElStringList Names, SBKMIPAttributes.TElKMIPAttributesList Attributes, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				for (int i = 0; i <= Names.Count - 1; i++)
				{
					string AttributeName = Names[i];
					string[] AttributeValue_Col = Jx.Wr("");
					int[] ReturnStatus_Col = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireReadAttribute(ClientID, Identifier, AttributeName, AttributeValue_Col, ReturnStatus_Col);
					string AttributeValue = Jx.Wt(AttributeValue_Col);
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Col));
					// The first nonzero status stops the loop and is the one returned. An empty
					// value with status 0 adds nothing, as does a null Attributes list.
					if (ReturnStatus == 0)
					{
						if (!SBStrUtils.__Global.StringIsEmpty(AttributeValue) && Attributes != null)
						{
							SBKMIPAttributes.TElKMIPAttribute Attribute = ThL.C(AttributeName, AttributeValue);
							if (Attribute != null)
							{
								Attributes.Add(Attribute);
								object ReleasedObject = Attribute;
								Jx.xg(ref ReleasedObject);
								Attribute = (SBKMIPAttributes.TElKMIPAttribute)ReleasedObject;
							}
						}
					}
					else
						break;
				}
			}
		}

		/// <summary>
		/// The owner returns the attribute names as one string. On status 0 it is split, and each
		/// name is added to Attributes.
		/// </summary>
		protected void FKMIPServerGetAttributeList(object Sender, long ClientID, string Identifier, SBStringList.TElStringList Attributes,
			ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] AttributesList_Ref = Jx.Wr("");
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireListAttributes(ClientID, Identifier, AttributesList_Ref, ReturnStatus_Ref);
				string AttributesList = Jx.Wt(AttributesList_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
				if (ReturnStatus == 0)
					if (!Jx.xY(AttributesList) && Attributes != null)
					{
						// Line breaks count as separators too: 'Name\r\nState;Owner' becomes
						// 'Name;State;Owner' and then three entries.
						AttributesList = SBStrUtils.__Global.StringReplace(AttributesList, "\r\n", ";");
						string[] Values = Jx.T(AttributesList, ';', true);
						int ValueCount = Values == null ? 0 : Values.Length;
						for (int i = 0; i <= ValueCount - 1; i++)
							Attributes.Add(Values[i]);
					}
			}
		}

		/// <summary>
		/// Adding and modifying both go through FireSetAttribute with the attribute's name and
		/// ThL.Gh text, so the owner cannot tell them apart.
		/// </summary>
		protected void FKMIPServerAddAttribute(object Sender, long ClientID, string Identifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireSetAttribute(ClientID, Identifier, Attribute.Name, ThL.Gh(Attribute), ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Identical to the add case above.
		/// </summary>
		protected void FKMIPServerModifyAttribute(object Sender, long ClientID, string Identifier, SBKMIPAttributes.TElKMIPAttribute Attribute, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireSetAttribute(ClientID, Identifier, Attribute.Name, ThL.Gh(Attribute), ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The owner returns the deleted attribute's value. Attribute is replaced only when the
		/// status is 0 and the value is non-empty, and AttributeIndex is not forwarded.
		/// </summary>
		protected void FKMIPServerDeleteAttribute(object Sender, long ClientID, string Identifier, string AttributeName, int AttributeIndex, ref SBKMIPAttributes.TElKMIPAttribute Attribute,
			ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] AttributeValue_Col = Jx.Wr("");
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireDeleteAttribute(ClientID, Identifier, AttributeName, AttributeValue_Col, ReturnStatus_Ref);
				string AttributeValue = Jx.Wt(AttributeValue_Col);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
				if (ReturnStatus == 0 && !SBStrUtils.__Global.StringIsEmpty(AttributeValue))
					Attribute = ThL.C(AttributeName, AttributeValue);
			}
		}

		/// <summary>
		/// Same date and lease round trip as the after-lease handler.
		/// </summary>
		protected void FKMIPServerObtainLease(object Sender, long ClientID, string Identifier, ref int LeaseTime, ref System.DateTime LastChangeDate,
			ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] LeaseTime_Ref = Jx.Wv(LeaseTime);
				string[] LastChangeDateString_Ref = Jx.Wr(Jx.xF(LastChangeDate));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireObtainLease(ClientID, Identifier, LeaseTime_Ref, LastChangeDateString_Ref, ReturnStatus_Ref);
				LeaseTime = Jx.Wi(LeaseTime_Ref);
				LastChangeDate = Jx.xm(Jx.Wt(LastChangeDateString_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The (int) cast narrows the long before it reaches the owner; in an unchecked context,
		/// 4294967297 arrives as 1.
		/// </summary>
		protected void FKMIPServerGetUsageAllocation(object Sender, long ClientID, string Identifier, long UsageLimitsCount, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireGetUsageAllocation(ClientID, Identifier, (int)UsageLimitsCount, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Activation, revocation, archiving and recovery all exchange only the identifier and the
		/// status.
		/// </summary>
		protected void FKMIPServerActivateObject(object Sender, long ClientID, string Identifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireActivateObject(ClientID, Identifier, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The revocation reason is converted with ThL.Gn; the message is passed unchanged.
		/// </summary>
		protected void FKMIPServerRevokeObject(object Sender, long ClientID, string Identifier, int RevocationReason, string RevocationMessage, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireRevokeObject(ClientID, Identifier, ThL.Gn(RevocationReason), RevocationMessage, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Archive request: identifier out, status back.
		/// </summary>
		protected void FKMIPServerArchiveObject(object Sender, long ClientID, string Identifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireArchiveObject(ClientID, Identifier, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Recover request: identifier out, status back.
		/// </summary>
		protected void FKMIPServerRecoverObject(object Sender, long ClientID, string Identifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireRecoverObject(ClientID, Identifier, ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Certificate identifiers are joined with ett; Validity goes through TTy.G and TTy.k, so
		/// the owner can set the chain's result.
		/// </summary>
		protected void FKMIPServerValidate(object Sender, long ClientID, SBStringList.TElStringList CertificateIdentifiers, ref SBX509.TSBCertificateValidity Validity,
			ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string CertificateIdentifiersList;
				if (CertificateIdentifiers != null && CertificateIdentifiers.Count > 0)
				{
					CertificateIdentifiersList = CertificateIdentifiers[0];
					for (int i = 1; i <= CertificateIdentifiers.Count - 1; i++)
						CertificateIdentifiersList = CertificateIdentifiersList + ett + CertificateIdentifiers[i];
				}
				else
					CertificateIdentifiersList = "";
				int[] Verification_Ref = Jx.Wv(TTy.G(Validity));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireValidateChain(ClientID, CertificateIdentifiersList, Verification_Ref, ReturnStatus_Ref);
				Validity = TTy.k(Jx.Wi(Verification_Ref));
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The cancellation ID bytes reach the owner as a string; the result code comes back as an
		/// int.
		/// </summary>
		protected void FKMIPServerCancel(object Sender, long ClientID, byte[] CancellationID, ref int CancellationResult, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] CancellationResult_Ref = Jx.Wv(CancellationResult);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireCancel(ClientID, Jx.L(CancellationID, 0, CancellationID == null ? 0 : CancellationID.Length),
					CancellationResult_Ref, ReturnStatus_Ref);
				CancellationResult = Jx.Wi(CancellationResult_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The request identifier bytes are passed as a string, and only the status is read back.
		/// </summary>
		protected void FKMIPServerPoll(object Sender, long ClientID, byte[] RequestIdentifier, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FirePoll(ClientID, Jx.L(RequestIdentifier, 0, RequestIdentifier == null ? 0 : RequestIdentifier.Length),
					ReturnStatus_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Shares FireHash with plain hashing; the key identifier tells them apart. TokenState
		/// carries streaming state as a string, Data, DataStream and StartStream are passed
		/// unchanged, and the MAC value comes from the client's byte slot.
		/// </summary>
		protected void FKMIPServerMAC(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, int MACAlgorithmCode, byte[] Data, bool DataStream, bool StartStream,
			ref byte[] TokenState, ref byte[] MACData, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				try
				{
					int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
					string[] DataString_Ref = Jx.Wr(Jx.L(TokenState, 0, TokenState == null ? 0 : TokenState.Length));
					FOwner.FireHash(ClientID, KeyMaterialUniqueIdentifier, TTy.Bl(MACAlgorithmCode), Data,
						DataStream, StartStream, DataString_Ref, ReturnStatus_Ref);
					TokenState = Jx.WU(Jx.Wt(DataString_Ref));
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
					MACData = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
			}
		}

		/// <summary>
		/// No slot is used here. TokenState and Verification make the round trip through arrays,
		/// and MACData is passed to the owner unchanged.
		/// </summary>
		protected void FKMIPServerVerifyMAC(object Sender, long ClientID, string KeyMaterialUniqueIdentifier, int MACAlgorithmCode,
			byte[] Data, byte[] MACData, bool DataStream, bool StartStream, ref byte[] TokenState, ref bool Verification, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				string[] DataString_Ref = Jx.Wr(Jx.L(TokenState, 0, TokenState == null ? 0 : TokenState.Length));
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				bool[] Verification_Ref = Jx.Wo(Verification);
				FOwner.FireVerifyHash(ClientID, KeyMaterialUniqueIdentifier, TTy.Bl(MACAlgorithmCode), Data, MACData,
					DataStream, StartStream, Verification_Ref, DataString_Ref, ReturnStatus_Ref);
				TokenState = Jx.WU(Jx.Wt(DataString_Ref));
				Verification = Jx.Ws(Verification_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// The owner receives only the requested length and supplies the random bytes with
		/// SetClientBytes. They are cloned into Data before the status is decoded, and the slot is
		/// cleared afterwards.
		/// </summary>
		protected void FKMIPServerRNGRetrieve(object Sender, long ClientID, int DataLength, ref byte[] Data, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				try
				{
					int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
					FOwner.FireRNGGenerate(ClientID, DataLength, ReturnStatus_Ref);
					Data = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
			}
		}

		/// <summary>
		/// The owner reports how much of the seed it accepted through Accepted.
		/// </summary>
		protected void FKMIPServerRNGSeed(object Sender, long ClientID, byte[] Data, ref int Accepted, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				int[] Accepted_Ref = Jx.Wv(Accepted);
				int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
				FOwner.FireRNGSeed(ClientID, Data, Accepted_Ref, ReturnStatus_Ref);
				Accepted = Jx.Wi(Accepted_Ref);
				ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
			}
		}

		/// <summary>
		/// Same streaming scheme as MAC, with an empty key identifier and TTy.Bm for the digest;
		/// the hash value comes from the byte slot.
		/// </summary>
		protected void FKMIPServerHash(object Sender, long ClientID, int DigestAlgorithmCode, byte[] Data, bool DataStream, bool StartStream,
			ref byte[] TokenState, ref byte[] HashData, ref int ReturnStatus)
		{
			if (FOwner != null)
			{
				try
				{
					int[] ReturnStatus_Ref = Jx.Wv(ie.GD(ReturnStatus));
					string[] DataString_Ref = Jx.Wr(Jx.L(TokenState, 0, TokenState == null ? 0 : TokenState.Length));
					FOwner.FireHash(ClientID, "", TTy.Bm(DigestAlgorithmCode), Data, DataStream, StartStream,
						DataString_Ref, ReturnStatus_Ref);
					TokenState = Jx.WU(Jx.Wt(DataString_Ref));
					ReturnStatus = ie.Gk(Jx.Wi(ReturnStatus_Ref));
					HashData = SBBufferUtils.__Global.CloneArray(FGeneralReadStoragePool.G(ClientID, ""));
				}
				finally
				{
					FGeneralReadStoragePool.k(ClientID, "");
				}
			}
		}

		/// <summary>
		/// Pass-through to FKMIPServer. Because InitSelf creates a new server, a value set here
		/// reverts to the new server's default whenever InitSelf runs.
		/// </summary>
		public bool get_UseHTTP()
		{
			return FKMIPServer.UseHTTP;
		}

		public void set_UseHTTP(bool value)
		{
			FKMIPServer.UseHTTP = value;
		}

		/// <summary>
		/// Pass-through to FKMIPServer.Host, also reverted by InitSelf.
		/// </summary>
		public string get_ServerHost()
		{
			return FKMIPServer.Host;
		}

		public void set_ServerHost(string value)
		{
			FKMIPServer.Host = value;
		}

		public int get_ListeningPort()
		{
			return FListeningPort;
		}

		/// <summary>
		/// Takes effect at the next Start; the value is stored without any check.
		/// </summary>
		public void set_ListeningPort(int value)
		{
			FListeningPort = value;
		}

		public string get_ServerName()
		{
			return FServerName;
		}

		/// <summary>
		/// Affects the next Start and, at once, the Accept encoding used by every Before handler
		/// through IsServerNameEmpty.
		/// </summary>
		public void set_ServerName(string value)
		{
			FServerName = value;
		}

		/// <summary>
		/// Pass-through to FKMIPServer.ReadOnly.
		/// </summary>
		public bool get_ReadOnly()
		{
			return FKMIPServer.ReadOnly;
		}

		public void set_ReadOnly(bool value)
		{
			FKMIPServer.ReadOnly = value;
		}

		public TvT get_AcceptedOperators()
		{
			return FAcceptedOperators;
		}

		/// <summary>
		/// Assigning the object already returned does nothing. A non-null value is loaded into
		/// FAcceptedOperatorsHandle with ib, and the handle becomes the property value; null clears
		/// the handle and makes the getter return null. Authentication always consults the handle.
		/// </summary>
		public void set_AcceptedOperators(TvT value)
		{
			if (!object.ReferenceEquals(value, FAcceptedOperators))
				if (value != null)
				{
					FAcceptedOperatorsHandle.ib((Je)value);
					FAcceptedOperators = FAcceptedOperatorsHandle;
				}
				else
				{
					FAcceptedOperatorsHandle.Clear();
					FAcceptedOperators = null;
				}
		}

		public TwL get_CACertificate()
		{
			return FCACertificate;
		}

		/// <summary>
		/// Assigning the current object does nothing. Otherwise the held container is released and
		/// set to null in finally, and a non-null value is loaded into a new container with ig. The
		/// getter therefore returns this class's own container, not the argument, and FKMIPServer
		/// sees the change only at the next Start.
		/// </summary>
		public void set_CACertificate(TwL value)
		{
			if (!object.ReferenceEquals(value, FCACertificate))
			{
				if (FCACertificate != null)
				{
					try
					{
						object ReleasedObject = FCACertificate;
						Jx.xg(ref ReleasedObject);
						FCACertificate = (TwL)ReleasedObject;
					}
					finally
					{
						FCACertificate = null;
					}
				}
				if (value != null)
				{
					FCACertificate = new TwL();
					FCACertificate.ig((Ja)value);
				}
			}
		}

		public TwB get_BoundCertificates()
		{
			return FBoundCertificates;
		}

		/// <summary>
		/// Works like set_AcceptedOperators: a non-null value is loaded into the handle, and null
		/// clears the handle and hides it from the getter.
		/// </summary>
		public void set_BoundCertificates(TwB value)
		{
			if (!object.ReferenceEquals(value, FBoundCertificates))
				if (value != null)
				{
					FBoundCertificatesHandle.ib((Je)value);
					FBoundCertificates = FBoundCertificatesHandle;
				}
				else
				{
					FBoundCertificatesHandle.Clear();
					FBoundCertificates = null;
				}
		}

		public TwL get_ClientCertificate()
		{
			return FClientCertificate;
		}

		/// <summary>
		/// Same copy-on-assign scheme as set_CACertificate. GetClientCert, by contrast, assigns the
		/// field directly without going through this setter.
		/// </summary>
		public void set_ClientCertificate(TwL value)
		{
			if (!object.ReferenceEquals(value, FClientCertificate))
			{
				if (FClientCertificate != null)
				{
					try
					{
						object ReleasedObject = FClientCertificate;
						Jx.xg(ref ReleasedObject);
						FClientCertificate = (TwL)ReleasedObject;
					}
					finally
					{
						FClientCertificate = null;
					}
				}
				if (value != null)
				{
					FClientCertificate = new TwL();
					FClientCertificate.ig((Ja)value);
				}
			}
		}

		public Pr get_ClientKey()
		{
			return FClientKey;
		}

		/// <summary>
		/// Same copy-on-assign scheme for the key, loaded into a new container with ig.
		/// GetClientKey assigns the field directly instead.
		/// </summary>
		public void set_ClientKey(Pr value)
		{
			if (!object.ReferenceEquals(value, FClientKey))
			{
				if (FClientKey != null)
				{
					try
					{
						object ReleasedObject = FClientKey;
						Jx.xg(ref ReleasedObject);
						FClientKey = (Pr)ReleasedObject;
					}
					finally
					{
						FClientKey = null;
					}
				}
				if (value != null)
				{
					FClientKey = new Pr();
					FClientKey.ig((Ja)value);
				}
			}
		}

		/// <summary>
		/// Returns the live settings object; changes to it are applied at the next Start.
		/// </summary>
		public iT GetSocketSettings()
		{
			return FSocketSettings;
		}

		/// <summary>
		/// Returns the live TLS settings. The extension list and the renegotiation value are read
		/// per connection, while the rest is applied in Start.
		/// </summary>
		public uJ GetTLSSettings()
		{
			return FTLSSettings;
		}

		/// <summary>
		/// Its eyf is checked in Start.
		/// </summary>
		public TwZ get_ExternalCrypto()
		{
			return FExternalCrypto;
		}

		public bool IsActive()
		{
			return FKMIPServer.Active;
		}

		/// <summary>
		/// The port the listener actually bound, read from FKMIPServer.
		/// </summary>
		public int get_BoundPort()
		{
			return FKMIPServer.BoundPort;
		}

		/// <summary>
		/// Null until PinClient succeeds, and again after InitSelf.
		/// </summary>
		public Zq get_PinnedClient()
		{
			return FPinnedClient;
		}

		public TwB get_PinnedClientChain()
		{
			return FPinnedClientChain;
		}

		/// <summary>
		/// Pass-through to FKMIPServer.AuthRealm, also settable by name.
		/// </summary>
		public string get_AuthRealm()
		{
			return FKMIPServer.AuthRealm;
		}

		public void set_AuthRealm(string value)
		{
			FKMIPServer.AuthRealm = value;
		}

		/// <summary>
		/// Maps to FKMIPServer.AllowKeepAlive and is reverted by InitSelf.
		/// </summary>
		public bool get_SupportKeepAlive()
		{
			return FKMIPServer.AllowKeepAlive;
		}

		public void set_SupportKeepAlive(bool value)
		{
			FKMIPServer.AllowKeepAlive = value;
		}

		/// <summary>
		/// Bit 1 stands for basic and bit 2 for digest, so both enabled give 3 and digest alone
		/// gives 2.
		/// </summary>
		public int get_AuthAllowedMethods()
		{
			int Result = 0;
			if (FKMIPServer.AuthBasic)
				Result = Result | 1;
			if (FKMIPServer.AuthDigest)
				Result = Result | 2;
			return Result;
		}

		/// <summary>
		/// Other bits are ignored: 7 enables both methods and 4 disables both.
		/// </summary>
		public void set_AuthAllowedMethods(int value)
		{
			FKMIPServer.AuthBasic = (value & 1) == 1;
			FKMIPServer.AuthDigest = (value & 2) == 2;
		}

		/// <summary>
		/// Pass-through to FKMIPServer.UseChunkedTransfer.
		/// </summary>
		public bool get_UseChunkedTransfer()
		{
			return FKMIPServer.UseChunkedTransfer;
		}

		public void set_UseChunkedTransfer(bool value)
		{
			FKMIPServer.UseChunkedTransfer = value;
		}

		/// <summary>
		/// Pass-through to FKMIPServer.UseCompression.
		/// </summary>
		public bool get_UseCompression()
		{
			return FKMIPServer.UseCompression;
		}

		public void set_UseCompression(bool value)
		{
			FKMIPServer.UseCompression = value;
		}

		/// <summary>
		/// Pass-through; the level is not range-checked here.
		/// </summary>
		public int get_CompressionLevel()
		{
			return FKMIPServer.CompressionLevel;
		}

		public void set_CompressionLevel(int value)
		{
			FKMIPServer.CompressionLevel = value;
		}

		/// <summary>
		/// Pass-through to FKMIPServer.SessionTimeout, reverted by InitSelf.
		/// </summary>
		public int get_SessionTimeout()
		{
			return FKMIPServer.SessionTimeout;
		}

		public void set_SessionTimeout(int value)
		{
			FKMIPServer.SessionTimeout = value;
		}

		/// <summary>
		/// Pass-through to FKMIPServer.HandshakeTimeout, reverted by InitSelf.
		/// </summary>
		public int get_HandshakeTimeout()
		{
			return FKMIPServer.HandshakeTimeout;
		}

		public void set_HandshakeTimeout(int value)
		{
			FKMIPServer.HandshakeTimeout = value;
		}

		//
		//  Methods
		//

		protected override string iU(string PropName)
		{
			// Returns a configuration value by name as text, through xh().xe. Names are compared
			// with Jx.P, and unknown names go to the base class. Several names, such as AuthBasic,
			// AuthDigestExpire and AllowOptionsResponseWithoutAuth, reach FKMIPServer properties
			// that have no accessor of their own here.
			if (Jx.P(PropName, "MajorProtocolVersion"))
				return this.xh().xe(FServerVersionMajor);
			else if (Jx.P(PropName, "MinorProtocolVersion"))
				return this.xh().xe(FServerVersionMinor);
			else if (Jx.P(PropName, "AuthRealm"))
				return this.xh().xe(get_AuthRealm());
			else if (Jx.P(PropName, "AllowKeepAlive"))
				return this.xh().xe(get_SupportKeepAlive());
			else if (Jx.P(PropName, "AuthBasic"))
				return this.xh().xe(FKMIPServer.AuthBasic);
			else if (Jx.P(PropName, "AuthDigest"))
				return this.xh().xe(FKMIPServer.AuthDigest);
			else if (Jx.P(PropName, "AllowOptionsResponseWithoutAuth"))
				return this.xh().xe(FKMIPServer.AllowOptionsResponseWithoutAuth);
			else if (Jx.P(PropName, "UseChunkedTransfer"))
				return this.xh().xe(get_UseChunkedTransfer());
			else if (Jx.P(PropName, "UseCompression"))
				return this.xh().xe(get_UseCompression());
			else if (Jx.P(PropName, "AuthDigestExpire"))
				return this.xh().xe(FKMIPServer.AuthDigestExpire);
			else if (Jx.P(PropName, "CompressionLevel"))
				return this.xh().xe(get_CompressionLevel());
			else if (Jx.P(PropName, "DualStack"))
				return this.xh().xe(FDualStack);
			else
				return base.iU(PropName);
		}

		protected override void b(string PropName, string PropValue)
		{
			// Integer values are parsed with xh().xj, booleans with xK and strings with xN,
			// matching each target's type. The protocol version and DualStack are only stored here
			// and take effect at the next Start, while the others change FKMIPServer at once.
			if (Jx.P(PropName, "MajorProtocolVersion"))
				FServerVersionMajor = this.xh().xj(PropValue);
			else if (Jx.P(PropName, "MinorProtocolVersion"))
				FServerVersionMinor = this.xh().xj(PropValue);
			else if (Jx.P(PropName, "AuthRealm"))
				set_AuthRealm(this.xh().xN(PropValue));
			else if (Jx.P(PropName, "AllowKeepAlive"))
				set_SupportKeepAlive(this.xh().xK(PropValue));
			else if (Jx.P(PropName, "AuthBasic"))
				FKMIPServer.AuthBasic = this.xh().xK(PropValue);
			else if (Jx.P(PropName, "AuthDigest"))
				FKMIPServer.AuthDigest = this.xh().xK(PropValue);
			else if (Jx.P(PropName, "AllowOptionsResponseWithoutAuth"))
				FKMIPServer.AllowOptionsResponseWithoutAuth = this.xh().xK(PropValue);
			else if (Jx.P(PropName, "UseChunkedTransfer"))
				set_UseChunkedTransfer(this.xh().xK(PropValue));
			else if (Jx.P(PropName, "UseCompression"))
				set_UseCompression(this.xh().xK(PropValue));
			else if (Jx.P(PropName, "AuthDigestExpire"))
				FKMIPServer.AuthDigestExpire = this.xh().xj(PropValue);
			else if (Jx.P(PropName, "CompressionLevel"))
				set_CompressionLevel(this.xh().xj(PropValue));
			else if (Jx.P(PropName, "DualStack"))
				FDualStack = this.xh().xK(PropValue);
			else
				base.b(PropName, PropValue);
		}

		/// <summary>
		/// Calls the base xp first and then InitSelf, so the server is rebuilt and every field of
		/// this class returns to its defaults.
		/// </summary>
		protected override void xp()
		{
			base.xp();
			InitSelf();
		}

		//
		// Constructor & destructor
		//

		public TElKMIPSimpleServer(object AOwner, object OldComponentToMigrateFrom) : base(AOwner, OldComponentToMigrateFrom)
		{
			// Only a Thc owner receives events; any other owner leaves FOwner null, and the
			// forwarding handlers then do nothing.
			if (AOwner is Thc)
				FOwner = (Thc)AOwner;
			// FKMIPServer starts null, so the first InitSelf has nothing to pass to Jx.xg.
			FKMIPServer = null;
			// Every object that InitSelf clears or calls into is created before InitSelf runs,
			// because InitSelf dereferences them without null checks.
			FSingleGenerateStoragePool = new SBSessionPool.TElSessionPool();
			FSingleGenerateCertificateStoragePool = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
			FBoundCertificatesHandle = new TwB();
			// The public properties start out pointing at their handles.
			FBoundCertificates = FBoundCertificatesHandle;

			FGeneralCertificateReadStoragePool = new Thr();
			FGeneralKeyReadStoragePool = new Thg();
			FGeneralReadStoragePool = new Jw();
			FAcceptedOperatorsHandle = new TvT();
			FAcceptedOperators = FAcceptedOperatorsHandle;

			FPinnedClientChain = new TwB();
			FExternalCrypto = new TwZ();
			FSocketSettings = new iT();
			FTLSSettings = new uJ();

			// These start null, so InitSelf's setter calls find nothing to release.
			FClientCertificate = null;
			FClientKey = null;
			FCACertificate = null;
			FPinnedClient = null;

			// InitSelf builds the first server and applies the defaults.
			InitSelf();

			TwJ.J().k();
		}

		/// <summary>
		/// Calls the base xg first, then passes each object this class created through Jx.xg and
		/// stores what comes back. FKMIPServer is handled after the stores and before the settings
		/// objects.
		/// </summary>
		public override void xg()
		{
			base.xg();
			object ReleasedObject = FGeneralReadStoragePool;
			Jx.xg(ref ReleasedObject);
			FGeneralReadStoragePool = (Jw)ReleasedObject;
			ReleasedObject = FGeneralKeyReadStoragePool;
			Jx.xg(ref ReleasedObject);
			FGeneralKeyReadStoragePool = (Thg)ReleasedObject;
			ReleasedObject = FGeneralCertificateReadStoragePool;
			Jx.xg(ref ReleasedObject);
			FGeneralCertificateReadStoragePool = (Thr)ReleasedObject;
			ReleasedObject = FAcceptedOperatorsHandle;
			Jx.xg(ref ReleasedObject);
			FAcceptedOperatorsHandle = (TvT)ReleasedObject;
			ReleasedObject = FSingleGenerateCertificateStoragePool;
			Jx.xg(ref ReleasedObject);
			FSingleGenerateCertificateStoragePool = (SBCustomCertStorage.TElMemoryCertStorage)ReleasedObject;
			ReleasedObject = FBoundCertificatesHandle;
			Jx.xg(ref ReleasedObject);
			FBoundCertificatesHandle = (TwB)ReleasedObject;
			ReleasedObject = FSingleGenerateStoragePool;
			Jx.xg(ref ReleasedObject);
			FSingleGenerateStoragePool = (SBSessionPool.TElSessionPool)ReleasedObject;
			ReleasedObject = FKMIPServer;
			Jx.xg(ref ReleasedObject);
			FKMIPServer = (SBKMIPSimpleServer.TElKMIPSimpleServer)ReleasedObject;
			ReleasedObject = FSocketSettings;
			Jx.xg(ref ReleasedObject);
			FSocketSettings = (iT)ReleasedObject;
			ReleasedObject = FTLSSettings;
			Jx.xg(ref ReleasedObject);
			FTLSSettings = (uJ)ReleasedObject;
			ReleasedObject = FExternalCrypto;
			Jx.xg(ref ReleasedObject);
			FExternalCrypto = (TwZ)ReleasedObject;
			ReleasedObject = FPinnedClient;
			Jx.xg(ref ReleasedObject);
			FPinnedClient = (Zq)ReleasedObject;
			ReleasedObject = FPinnedClientChain;
			Jx.xg(ref ReleasedObject);
			FPinnedClientChain = (TwB)ReleasedObject;
		}

		//
		// Methods
		//

		[JM("Start")]
		public void Start()
		{
			// A running server is reported through Jx.w with the 'already in active state' text
			// before any setting is touched.
			if (FKMIPServer.Active)
				Jx.w(1048579, "The server is already in active state");

			// Socket and TLS settings are applied first through ThL.S, then dual stack and the
			// session-pool choice.
			ThL.S(FKMIPServer, get_SocketSettings(), get_TLSSettings());
			FKMIPServer.DualStack = FDualStack;
			if (FTLSSettings.Nm())
				FKMIPServer.SessionPool = FSingleGenerateStoragePool;
			else
				FKMIPServer.SessionPool = null;
			// External crypto modes 3 and 4 are refused here through Jx.w.
			if ((get_ExternalCrypto().eyf == 3)
				|| (get_ExternalCrypto().eyf == 4))
				Jx.w(1048577, "Unsupported external crypto mode");

			// The CA certificate reaches FKMIPServer only here, so a later set_CACertificate takes
			// effect at the next Start.
			if (FCACertificate != null)
				FKMIPServer.CACertificate = FCACertificate.dE();
			else
				FKMIPServer.CACertificate = null;
			// The bound certificates are copied into the storage FKMIPServer uses; Stop empties
			// that storage again.
			TTg.n(FBoundCertificatesHandle, (SBCustomCertStorage.TElCustomCertStorage)FSingleGenerateCertificateStoragePool, true);
			FKMIPServer.CertStorage = FSingleGenerateCertificateStoragePool;
			// InitServer receives the server name and protocol version, and only then does Start
			// open the listener on FListeningPort.
			FKMIPServer.InitServer(FServerName, FServerVersionMajor, FServerVersionMinor, null);
			FKMIPServer.Start(FListeningPort);
		}

		/// <summary>
		/// Stops the listener if it is running. Stopping an inactive server only clears the
		/// certificate storage, which the finally below does on every path.
		/// </summary>
		[JM("Stop")]
		public void Stop()
		{
			try
			{
				if (FKMIPServer.Active)
				{
					try
					{
						B(0, "CKMIPServer.BeforeStopServer.KMIPServer", FKMIPServer);
						FKMIPServer.Stop();
					}
					catch (System.Exception E)
					{
						// A failed stop is passed to ie.q with 'Failed to stop the server'; the
						// storage is still cleared.
						ie.q(E, "Failed to stop the server");
					}
				}
			}
			finally
			{
				FSingleGenerateCertificateStoragePool.Clear();
			}
		}

		/// <summary>
		/// Reads the certificate staged for ClientID by the handlers above into ClientCertificate,
		/// assigning the field directly rather than through set_ClientCertificate.
		/// </summary>
		[JM("GetClientCert")]
		public void GetClientCert(long ClientID)
		{
			FClientCertificate = FGeneralCertificateReadStoragePool.G(ClientID);
		}

		/// <summary>
		/// Stores the current ClientCertificate in ClientID's slot. BeforeGenerateCertificate,
		/// AfterGetObject and GetObject read that slot after the owner event returns.
		/// </summary>
		[JM("SetClientCert")]
		public void SetClientCert(long ClientID)
		{
			FGeneralCertificateReadStoragePool.G(ClientID, FClientCertificate);
		}

		/// <summary>
		/// Reads the key staged for ClientID into ClientKey, assigning the field directly rather
		/// than through set_ClientKey.
		/// </summary>
		[JM("GetClientKey")]
		public void GetClientKey(long ClientID)
		{
			FClientKey = FGeneralKeyReadStoragePool.G(ClientID);
		}

		/// <summary>
		/// Stores the current ClientKey in ClientID's slot, where AfterGetObject and GetObject pick
		/// it up after the owner event.
		/// </summary>
		[JM("SetClientKey")]
		public void SetClientKey(long ClientID)
		{
			FGeneralKeyReadStoragePool.G(ClientID, FClientKey);
		}

		/// <summary>
		/// Calls k before G on the same key pair the handlers use, so setting a value twice during
		/// one event keeps only the last. Encrypt, Decrypt, Sign, Hash, MAC, RNGRetrieve, Response
		/// and the After handlers read the slot back after the owner event.
		/// </summary>
		[JM("SetClientBytes")]
		public void SetClientBytes(long ClientID, byte[] Value)
		{
			FGeneralReadStoragePool.k(ClientID, "");
			FGeneralReadStoragePool.G(ClientID, "", Value);
		}

		[JM("GetRequestHeader")]
		public string GetRequestHeader(long ClientID, string Name)
		{
			// Requires an active server. A failure while reading is passed to ie.q, and if that
			// call returns, the result is the default null string.
			if (!FKMIPServer.Active)
				Jx.w(1048579, "The server is not active");

			string Result = default;
			try
			{
				Result = FKMIPServer.GetRequestHeader(ClientID, Name);
			}
			catch (System.Exception E)
			{
				ie.q(E, "Failed to read the request data");
			}
			return Result;
		}

		[JM("GetResponseHeader")]
		public string GetResponseHeader(long ClientID, string Name)
		{
			// Unlike GetRequestHeader, this does not check that the server is active first.
			string Result = default;
			try
			{
				Result = FKMIPServer.GetResponseHeader(ClientID, Name);
			}
			catch (System.Exception E)
			{
				ie.q(E, "Failed to read the response data");
			}
			return Result;
		}

		[JM("SetResponseHeader")]
		public bool SetResponseHeader(long ClientID, string Name, string Value)
		{
			if (!FKMIPServer.Active)
				Jx.w(1048579, "The server is not active");

			// Returns false when FKMIPServer throws, after passing the exception to ie.q with the
			// request-data message.
			bool Result;
			try
			{
				Result = FKMIPServer.SetResponseHeader(ClientID, Name, Value);
			}
			catch (System.Exception E)
			{
				Result = false;
				ie.q(E, "Failed to read the request data");
			}
			return Result;
		}

		[JM("ProcessGenericRequest")]
		public byte[] ProcessGenericRequest(long ClientID, byte[] Request)
		{
			// A null or empty request is reported through Jx.w with 'No input data'; otherwise the
			// bytes go straight to FKMIPServer for the given client.
			int RequestLength;
			if (Request != null)
				RequestLength = Request.Length;
			else
				RequestLength = 0;
			if (RequestLength == 0)
				Jx.w(1048577, "No input data");

			return FKMIPServer.ProcessGenericRequest(ClientID, Request);
		}

		[JM("ListClients")]
		public string ListClients()
		{
			// Each client line is followed by CRLF, so clients 'A' and 'B' give 'A\r\nB\r\n' and
			// no clients give an empty string. The temporary list is released in finally.
			string Result = "";
			SBStringList.TElStringList Clients = new SBStringList.TElStringList();
			try
			{
				FKMIPServer.ListClients(Clients);
				for (int i = 0; i <= Clients.Count - 1; i++)
					Result = Result + Clients[i] + "\r\n";
			}
			finally
			{
				object ReleasedObject = Clients;
				Jx.xg(ref ReleasedObject);
				Clients = (SBStringList.TElStringList)ReleasedObject;
			}
			return Result;
		}

		[JM("PinClient")]
		public void PinClient(long ClientID)
		{
			// Captures the address, port, connection info and certificate chain of one connection
			// into FPinnedClient and FPinnedClientChain. ClientID is narrowed to int for
			// GetConnectionInfo.
			if (!FKMIPServer.Active)
				Jx.w(1048579, "The server is not active");

			SBSSLServer.TElSimpleSSLServerConnectionInfo ClientInfo = new SBSSLServer.TElSimpleSSLServerConnectionInfo();
			SBCustomCertStorage.TElMemoryCertStorage CertificateList = new SBCustomCertStorage.TElMemoryCertStorage();
			object ReleasedObject;
			try
			{
				FKMIPServer.GetConnectionInfo((int)ClientID, ClientInfo, CertificateList);
				// The earlier pinned client is released only after GetConnectionInfo succeeds; if
				// that call throws, FPinnedClient keeps its previous value.
				if (FPinnedClient != null)
				{
					ReleasedObject = FPinnedClient;
					Jx.xg(ref ReleasedObject);
					FPinnedClient = (Zq)ReleasedObject;
				}
				FPinnedClient = new Zq(ClientID, ClientInfo.Address, ClientInfo.Port);
				FPinnedClient.Wr(ClientInfo.ConnectionInfo);
				// The chain is emptied and refilled. Each certificate is saved with
				// SaveToBuffer("", 1) and loaded from those bytes into a new TwL, so the entries
				// are built from encoded data rather than from the temporary storage released
				// below.
				FPinnedClientChain.Clear();
				for (int k = 0; k <= CertificateList.Count - 1; k++)
				{
					SBX509.TElX509Certificate ChainEntry = CertificateList[k];
					byte[] Encoded = ChainEntry.SaveToBuffer("", 1);
					TwL Cert = new TwL(Encoded, 0, Encoded == null ? 0 : Encoded.Length);
					FPinnedClientChain.n((object)Cert);
				}
			}
			finally
			{
				// Both temporaries are released in finally, including when GetConnectionInfo
				// fails.
				ReleasedObject = CertificateList;
				Jx.xg(ref ReleasedObject);
				CertificateList = (SBCustomCertStorage.TElMemoryCertStorage)ReleasedObject;
				ReleasedObject = ClientInfo;
				Jx.xg(ref ReleasedObject);
				ClientInfo = (SBSSLServer.TElSimpleSSLServerConnectionInfo)ReleasedObject;
			}
		}

		[JM("DropClient")]
		public bool DropClient(long ClientID, bool Forced)
		{
			// Returns the result of CloseClient, or false when it throws, after passing the
			// exception to ie.q. ClientID is narrowed to int, and Forced is passed unchanged.
			if (!FKMIPServer.Active)
				Jx.w(1048579, "The server is not active");

			bool Result;
			try
			{
				Result = FKMIPServer.CloseClient((int)ClientID, Forced);
			}
			catch (System.Exception E)
			{
				Result = false;
				ie.q(E, "Disconnect failed");
			}
			return Result;
		}

		public void ResetLicense()
		{
		}

		/// <summary>
		/// Property-style alias for GetSocketSettings, used by Start.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public iT get_SocketSettings()
		{
			return GetSocketSettings();
		}

		/// <summary>
		/// Property-style alias for GetTLSSettings, used by Start.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public uJ get_TLSSettings()
		{
			return GetTLSSettings();
		}

		/// <summary>
		/// Returns the shared ServerClassInfo instance, whose xe, xj, xK and xN conversions iU and
		/// b use for named values.
		/// </summary>
		public override JP.AX xh() { return ServerClassInfo.Instance; }

		/// <summary>
		/// Class descriptor: xz reports TElKMIPSimpleServer as its type, and Q creates a new
		/// instance with the same owner and migration arguments the constructor takes.
		/// </summary>
		public class ServerClassInfo : iZ.Av
		{
			internal static readonly ServerClassInfo Instance;
			public ServerClassInfo() {}
			/// <summary>
			/// The single instance is created in the static constructor, so Instance exists before
			/// the first xh call.
			/// </summary>
			static ServerClassInfo() { Instance = new ServerClassInfo(); }
			public override System.Type xz() { return typeof(TElKMIPSimpleServer); }
			public override object Q(object Owner, object OldComponentToMigrateFrom) { return new TElKMIPSimpleServer(Owner, OldComponentToMigrateFrom); }
			public override void Wv() { base.Wv(); }
			public override void Wi() { base.Wi(); }
		}
	}
}

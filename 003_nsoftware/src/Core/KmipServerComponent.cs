/*
 * Runs a KMIP server on top of TElKMIPSimpleServer and turns each server callback into a call on
 * an IKmipEvents sink, which is the owner passed to the constructor. Most handlers follow one
 * pattern: they copy the callback's ref values into small arrays, fire the sink event, and then
 * copy back whatever the sink wrote; with no sink attached they do nothing. Certificates, keys and
 * byte buffers are too large for those arrays, so they travel through three caches keyed by
 * connection id. The sink reads and fills these caches during an event through GetClientCert,
 * SetClientCert, GetClientKey, SetClientKey and SetClientBytes, and the handlers release or clear
 * the slot in a finally block. The constructor creates the caches and settings holders before
 * InitializeServer wires a fresh server and resets them. Start then pushes settings, certificates
 * and the protocol version into the server before listening, and Stop clears the copied
 * certificates.
 */
using System;
using SBKMIPSimpleServer;
using SBTCPServer;
using SBSocket;
using SBUtils;
using SBSSLCommon;
using SBHTTPSServer;
using SBX509;
using SBSSLServer;
using SBStringList;
using SBStrUtils;
using SBKMIPServer;
using SBKMIPCommon;
using SBKMIPBuiltInServer;
using SBKMIPAttributes;
using SBKMIPServerTransports;
using SBBufferUtils;
using SBCustomCrypto;
using SBBaseClasses;
using SBCustomCertStorage;
using SBSessionPool;
using SBPKCS10;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;

namespace Core
{
	/// <summary>
	/// The class holds two kinds of state. The first is configuration that only reaches the server
	/// at Start: port, server key name, protocol version, dual stack, CA and trusted certificates,
	/// and session pool. The second is per-connection scratch caches that live only for the length
	/// of one sink event. Properties that go straight to FServer are the exception: they act on the
	/// current server instance at once, and InitializeServer replaces that instance.
	/// </summary>
	[TypeInfoAttribute("KMIPServer", 4867, "")]
	public class KmipServerComponent : ProviderSettings
	{
		/// <summary>
		/// Set only in the constructor, and only when the owner implements IKmipEvents. While it is
		/// null, the handlers leave the server's values as they arrived. The exceptions are the
		/// handlers that decide on their own: renegotiation, TLS certificate validation and the
		/// KMIP password check against UserRepository.
		/// </summary>
		protected internal IKmipEvents EventSink;

		/// <summary>
		/// Replaced by InitializeServer on every reset, including ClearState. Values written
		/// through the pass-through properties (UseHttp, Host4, ReadOnly, AuthRealm, timeouts,
		/// compression) are stored on this instance, so a reset discards them along with it.
		/// </summary>
		protected internal TElKMIPSimpleServer FServer;

		/// <summary>
		/// InitializeServer does not touch this pool, so it survives resets. Start attaches it to
		/// the server only when TlsSettingsStore.UseSessionResumption is set, and otherwise
		/// detaches any pool.
		/// </summary>
		protected internal TElSessionPool FSessionPool;

		/// <summary>
		/// Read only by Start, which passes it to FServer.Start. Changing it while the server
		/// listens has no effect until the next Start. BoundPort reports the port the server
		/// actually bound.
		/// </summary>
		protected internal int Port;

		/// <summary>
		/// Passed to FServer.InitServer at Start. Whether it is empty is also fed into every
		/// GetModeCode and CheckAutomationMode pair that the before-handlers use to translate the
		/// Reject flag.
		/// </summary>
		protected internal string ServerKeyName;

		/// <summary>
		/// Owned by the component. WriteCaCertificate disposes the old entry and keeps a fresh copy
		/// of the value assigned, and Start hands its NativeCertificate to the server as
		/// CACertificate.
		/// </summary>
		protected internal CertificateEntry CaCertificateHolder;

		/// <summary>
		/// Owned copy that WriteClientCertificate manages. GetClientCert repoints it at the entry
		/// that CertificateStore holds for a connection, and SetClientCert stores it back under a
		/// connection id.
		/// </summary>
		protected internal CertificateEntry ClientCertificateHolder;

		/// <summary>
		/// Owned copy that WriteClientKey manages. GetClientKey repoints it at KeyStore's entry for
		/// a connection, and SetClientKey stores it under a connection id.
		/// </summary>
		protected internal CryptoKey2 ClientKeyHolder;

		/// <summary>
		/// Per-connection certificate slot. Handlers put the event's certificate here before firing
		/// the sink, read it back afterwards so the sink's edits reach the server, and release it
		/// in a finally block.
		/// </summary>
		protected internal ObjectCache CertificateStore;

		/// <summary>
		/// Per-connection key slot with the same lifecycle as CertificateStore. It carries key
		/// material between the server callbacks and the sink's GetClientKey and SetClientKey
		/// calls.
		/// </summary>
		protected internal KeyCache KeyStore;

		/// <summary>
		/// Per-connection byte arrays, always under the empty name. Sinks supply output bytes here
		/// (responses, ciphertext, plaintext, signatures, hashes, MACs, random data) through
		/// SetClientBytes. Every handler that reads the array removes it in a finally block.
		/// </summary>
		protected internal ArrayCache DataBuffers;

		/// <summary>
		/// Internal collection that the KMIP password check searches. Assigning ActiveUsers copies
		/// into this collection, and assigning null clears it, so the check always works against
		/// this object.
		/// </summary>
		protected internal UserCollection UserRepository;

		/// <summary>
		/// Either points at UserRepository or is null after ActiveUsers was set to null. Reading
		/// ActiveUsers returns this reference, never the caller's collection.
		/// </summary>
		protected internal UserCollection ActiveUserRepository;

		/// <summary>
		/// Internal trusted-certificate list. Start copies its contents into
		/// FNativeServerCertificates; WriteTrustedStore copies into it or clears it.
		/// </summary>
		protected internal CertificateList2 TrustedCertificateStore;

		/// <summary>
		/// Points at TrustedCertificateStore, or is null after TrustedStore was set to null. It
		/// works like ActiveUserRepository.
		/// </summary>
		protected internal CertificateList2 ActiveTrustedStore;

		/// <summary>
		/// Native storage that the server reads as CertStorage. It is filled from
		/// TrustedCertificateStore at Start and cleared at Stop and on reset, so each Start sees
		/// the current trusted list.
		/// </summary>
		protected internal TElMemoryCertStorage FNativeServerCertificates;

		/// <summary>
		/// Major and minor protocol versions given to InitServer at Start. InitializeServer sets
		/// them to 1 and 3, and the MajorProtocolVersion and MinorProtocolVersion config entries
		/// can change them.
		/// </summary>
		protected internal int ProtocolMajor;

		protected internal int ProtocolMinor;

		/// <summary>
		/// Settings holders that InitializeServer resets to defaults. Start applies ServerOptions
		/// and TlsSettings through KmipValueConverter.ApplySettings and refuses some CryptoProvider
		/// builds.
		/// </summary>
		protected internal SocketSettingsStore ServerOptionsStore;

		protected internal TlsSettingsData TlsSettingsStore;

		protected internal ExternalCryptoSettings CryptoProviderStore;

		/// <summary>
		/// Copied to FServer.DualStack at Start. The DualStack config entry reads and writes this
		/// field, not the server.
		/// </summary>
		protected internal bool DualStackEnabled;

		/// <summary>
		/// Filled by PinClient with the address, port and connection details of one client. It is
		/// disposed on reset and replaced on the next pin.
		/// </summary>
		protected internal ConnectionInfoCore PinnedClientStore;

		/// <summary>
		/// Certificates captured by the last PinClient, rebuilt on every pin and cleared on reset.
		/// </summary>
		protected internal CertificateList2 PinnedCertificateStore;

		/// <summary>
		/// Builds a new server and subscribes every one of its events, then resets all shared
		/// stores and scalar settings to defaults. The constructor depends on having created the
		/// stores first, because this method calls Clear or a reset on each of them.
		/// </summary>
		internal void InitializeServer()
		{
			object disposable;
			// An existing server is disposed before the replacement is created, so its handlers
			// stop firing and its listening state does not linger next to the new instance.
			if (FServer != null)
			{
				disposable = FServer;
				ValueUtilities.DisposeAndNull(ref disposable);
				FServer = (TElKMIPSimpleServer)disposable;
			}
			// Created without an owner component. The subscriptions below attach to this new
			// instance only; any handler wired elsewhere on the old instance is gone.
			FServer = new TElKMIPSimpleServer((TSBComponentBase)null);
			// Each server event is routed to one handler in this class, and some handlers serve
			// two events. Removing a subscription means the sink never hears about that step, and
			// the server's ref values for it are not adjusted.
			FServer.OnAuthAttempt += HandleAuthAttempt;
			FServer.OnPreparedHeaders += tsbsimpleHttpsServerPreparedHeadersEventCallback;
			FServer.OnRenegotiationStart += HandleRenegotiationStart;
			FServer.OnCertificateValidate += tsbCertificateValidateEventCallback;
			FServer.OnAccept += tsbtcpServerAcceptEventCallback;
			FServer.OnConnect += tsbtcpServerConnectEventCallback;
			FServer.OnDisconnect += HandleDisconnect;
			FServer.OnOpenConnection += HandleTlsEstablished;
			FServer.OnCloseConnection += tsbcloseConnectionEventCallback;
			FServer.OnException += HandleListenerException;
			FServer.OnKeyNeeded += HandleTlsPskNeeded;
			FServer.OnExtensionsPrepared += tsbextensionsPreparedEventCallback;
			FServer.OnExtensionsReceived += tsbextensionsReceivedEventCallback;
			FServer.OnSSLError += HandleTlsError;
			FServer.OnListeningStarted += HandleListeningStarted;
			FServer.OnListeningStopped += HandleListeningStopped;
			FServer.OnRequest += HandleRequest;
			FServer.OnResponse += HandleResponse;
			FServer.OnKMIPError += HandleKmipError;
			FServer.OnOperationAttempt += tsbKMIPOperationAttemptEventCallback;
			FServer.ObribeMexationValidate += tsbKMIPAuthenticationValidateEventCallback;
			FServer.OnBeforeGenerateCertificate += tsbKMIPBuiltInBeforeGenerateCertificateEventCallback;
			FServer.OnAfterGenerateCertificate += HandleAfterGenerateCertificate;
			FServer.OnBeforeGenerateKey += HandleBeforeGenerateKey;
			FServer.OnAfterGenerateKey += HandleAfterGenerateKey;
			FServer.OnBeforeGenerateKeyPair += HandleBeforeGenerateKeyPair;
			FServer.OnAfterGenerateKeyPair += HandleAfterGenerateKeyPair;
			FServer.OnBeforeAddCertificate += tsbKMIPBuiltInBeforeAddCertificateEventCallback;
			FServer.OnAfterAddCertificate += HandleAfterAddCertificate;
			FServer.OnBeforeAddKey += tsbKMIPBuiltInBeforeAddKeyEventCallback;
			FServer.OnAfterAddKey += HandleAfterAddKey;
			FServer.OnBeforeRekey += HandleBeforeRekey;
			FServer.OnAfterRekey += HandleAfterRekey;
			FServer.OnBeforeRekeyKeyPair += HandleBeforeRekeyKeyPair;
			FServer.OnAfterRekeyKeyPair += HandleAfterRekeyKeyPair;
			FServer.OnBeforeReCertify += HandleBeforeReCertify;
			FServer.OnAfterReCertify += HandleAfterReCertify;
			FServer.OnBeforeDeriveKey += tsbKMIPBuiltInBeforeDeriveKeyEventCallback;
			FServer.OnAfterDeriveKey += HandleAfterDeriveKey;
			FServer.OnBeforeList += HandleBeforeList;
			FServer.OnAfterList += tsbKMIPBuiltInAfterListEventCallback;
			FServer.OnBeforeGetObject += HandleBeforeGetObject;
			FServer.OnAfterGetObject += tsbKMIPBuiltInAfterGetObjectEventCallback;
			FServer.OnBeforeRemoveObject += HandleBeforeRemoveObject;
			FServer.OnAfterRemoveObject += HandleAfterRemoveObject;
			FServer.OnBeforeGetAttributes += HandleBeforeBrowse;
			FServer.OnAfterGetAttributes += tsbKMIPBuiltInAfterGetAttributesEventCallback;
			FServer.OnBeforeAddAttribute += tsbKMIPBuiltInBeforeAddAttributeEventCallback;
			FServer.OnAfterAddAttribute += tsbKMIPBuiltInAfterAddAttributeEventCallback;
			FServer.OnBeforeModifyAttribute += tsbKMIPBuiltInBeforeModifyAttributeEventCallback;
			FServer.OnAfterModifyAttribute += tsbKMIPBuiltInAfterModifyAttributeEventCallback;
			FServer.OnBeforeEncrypt += HandleBeforeEncrypt;
			FServer.OnAfterEncrypt += HandleAfterEncrypt;
			FServer.OnBeforeDecrypt += HandleBeforeDecrypt;
			FServer.OnAfterDecrypt += HandleAfterDecrypt;
			FServer.OnBeforeSign += HandleBeforeSign;
			FServer.OnAfterSign += HandleAfterSign;
			FServer.OnBeforeVerify += HandleBeforeVerify;
			FServer.OnAfterVerify += tsbKMIPBuiltInAfterVerifyEventCallback;
			FServer.OnBeforeHash += HandleBeforeHash;
			FServer.OnAfterHash += HandleAfterHash;
			FServer.OnBeforeMAC += HandleBeforeMac;
			FServer.OnAfterMAC += HandleAfterMac;
			FServer.OnBeforeVerifyMAC += HandleBeforeVerifyMac;
			FServer.OnAfterVerifyMAC += HandleAfterVerifyMac;
			FServer.OnBeforeObtainLease += HandleBeforeObtainLease;
			FServer.OnAfterObtainLease += HandleAfterObtainLease;
			FServer.OnGenerateCertificate += tsbKMIPBuiltInGenerateCertificateEventCallback;
			FServer.OnGenerateKey += HandleGenerateKey;
			FServer.OnGenerateKeyPair += HandleGenerateKeyPair;
			FServer.OnAddCertificate += tsbKMIPBuiltInAddCertificateEventCallback;
			FServer.OnAddKey += tsbKMIPBuiltInAddKeyEventCallback;
			FServer.OnList += tsbKMIPBuiltInListEventCallback;
			FServer.OnGetObject += tsbKMIPBuiltInGetObjectEventCallback;
			FServer.OnRemoveObject += HandleRemoveObject;
			FServer.OnEncrypt += tsbKMIPBuiltInEncryptEventCallback;
			FServer.OnDecrypt += tsbKMIPBuiltInDecryptEventCallback;
			FServer.OnSign += HandleSign;
			FServer.OnVerify += tsbKMIPBuiltInVerifyEventCallback;
			FServer.OnHash += HandleHash;
			FServer.OnMAC += HandleMac;
			FServer.OnVerifyMAC += HandleVerifyMac;
			FServer.OnRekey += HandleRekey;
			FServer.OnRekeyKeyPair += HandleRekeyKeyPair;
			FServer.OnReCertify += tsbKMIPBuiltInReCertifyEventCallback;
			FServer.OnDeriveKey += tsbKMIPBuiltInDeriveKeyEventCallback;
			FServer.OnCheck += HandleCheck;
			FServer.OnGetAttributes += tsbKMIPBuiltInGetAttributesEventCallback;
			FServer.OnGetAttributeList += tsbKMIPSimpleServerGetAttributeListEventCallback;
			FServer.OnAddAttribute += tsbKMIPBuiltInAddAttributeEventCallback;
			FServer.OnModifyAttribute += tsbKMIPBuiltInModifyAttributeEventCallback;
			FServer.OnDeleteAttribute += tsbKMIPSimpleServerDeleteAttributeEventCallback;
			FServer.OnObtainLease += HandleObtainLease;
			FServer.OnGetUsageAllocation += HandleGetUsageAllocation;
			FServer.OnActivateObject += HandleActivateObject;
			FServer.OnRevokeObject += HandleRevokeObject;
			FServer.OnArchiveObject += HandleArchiveObject;
			FServer.OnRecoverObject += HandleRecoverObject;
			FServer.OnValidate += tsbKMIPSimpleServerValidateEventCallback;
			FServer.OnCancel += HandleCancel;
			FServer.OnPoll += HandlePoll;
			FServer.OnRNGRetrieve += HandleRngRetrieve;
			FServer.OnRNGSeed += HandleRngSeed;
			// Wipes the stores so that certificates, users, pins, cached keys and buffers from
			// before a ClearState cannot reach the new server.
			FNativeServerCertificates.Clear();
			TrustedCertificateStore.Clear();
			UserRepository.Clear();
			PinnedCertificateStore.Clear();
			ServerOptionsStore.ResetDefaults();
			TlsSettingsStore.ResetToDefaults();
			CryptoProviderStore.ResetDefaults();
			CertificateStore.Clear();
			KeyStore.Clear();
			DataBuffers.ClearEntries();
			// Calling the writers with null disposes any current client certificate, client key or
			// CA holder and leaves each field null.
			WriteClientCertificate(null);
			WriteClientKey(null);
			WriteCaCertificate(null);
			// The pinned client is disposed and the field is forced to null whatever
			// DisposeAndNull leaves behind, so PinnedClient reads null until the next PinClient.
			if (PinnedClientStore != null)
			{
				disposable = PinnedClientStore;
				ValueUtilities.DisposeAndNull(ref disposable);
				PinnedClientStore = (ConnectionInfoCore)disposable;
				PinnedClientStore = null;
			}
			// Defaults: listen port 5696, empty server key name, protocol version 1.3 and no dual
			// stack. All of these apply only at the next Start.
			Port = 5696;
			ServerKeyName = "";
			ProtocolMajor = 1;
			ProtocolMinor = 3;
			DualStackEnabled = false;
		}

		/// <summary>
		/// Shared helper for every before-handler and for the edit pass in the add handlers. The
		/// result feeds StreamUtils.GetModeCode and CheckAutomationMode alongside the Reject flag.
		/// </summary>
		protected internal bool IsServerKeyNameEmpty()
		{
			bool isEmpty = SBStrUtils.__Global.StringIsEmpty(ServerKeyName);
			return isEmpty;
		}

		/// <summary>
		/// Resolves the connection from a handler's Sender. Only a TElTCPServerClientThread carries
		/// an id; any other sender gives -1, which the sink receives as is.
		/// </summary>
		protected internal long GetConnectionId(object Sender)
		{
			long connectionId;
			if (Sender is TElTCPServerClientThread)
			{
				connectionId = (Sender as TElTCPServerClientThread).ConnectionId;
			}
			else
			{
				connectionId = -1L;
			}
			return connectionId;
		}

		/// <summary>
		/// Turns an exception into a sink error event with connection id -1, fatal true and remote
		/// false. The code comes from EElTCPServerError first, then ESecureBlackboxError, else a
		/// fixed fallback code. Without a sink the error is not reported here.
		/// </summary>
		protected internal void ReportException(Exception Error)
		{
			if (EventSink != null)
			{
				int errorCode;
				if (Error is EElTCPServerError)
				{
					errorCode = (Error as EElTCPServerError).ErrorCode;
				}
				else if (Error is ESecureBlackboxError)
				{
					errorCode = (Error as ESecureBlackboxError).ErrorCode;
				}
				else
				{
					errorCode = 425721857;
				}
				EventSink.FireError(-1L, errorCode, true, false, Error.Message);
			}
		}

		/// <summary>
		/// Lets the sink abort a handshake. The abort flag starts false, and when the sink sets it
		/// the client is closed at once through CloseClient with the second argument true. The long
		/// id is narrowed to int for that call.
		/// </summary>
		protected internal void ReportTlsHandshake(long ConnectionId, string ServerName)
		{
			if (EventSink != null)
			{
				bool[] abortRef = ValueUtilities.PackBool(false);
				EventSink.FireTLSHandshake(ConnectionId, ServerName, abortRef);
				if (ValueUtilities.UnpackBool(abortRef))
				{
					FServer.CloseClient((int)ConnectionId, true);
				}
			}
		}

		/// <summary>
		/// Prefixes the parameter with the connection id and a bar. For example, connection 7 with
		/// parameter "x" produces the data "7|x" under the given event id.
		/// </summary>
		protected internal void ReportNotification(long ConnectionId, string EventId, string EventParam)
		{
			if (EventSink != null)
			{
				string eventData = ValueUtilities.LongToString(ConnectionId) + "|" + EventParam;
				EventSink.FireNotification(EventId, eventData);
			}
		}

		/// <summary>
		/// The current Allow value goes to the sink and is read back. Without a sink the packing
		/// and unpacking leave Allow unchanged, so the server's decision stands.
		/// </summary>
		protected internal void HandleAuthAttempt(object Sender, long ConnectionId, string Username, string ClientRealm, string QOP, string Method, string URL, ref bool Allow)
		{
			bool[] allowRef = ValueUtilities.PackBool(Allow);
			if (EventSink != null)
			{
				EventSink.FireAuthAttempt(ConnectionId, Username, ClientRealm, QOP, Method, URL, allowRef);
			}
			Allow = ValueUtilities.UnpackBool(allowRef);
		}

		/// <summary>
		/// Only the connection id reaches the sink. The prepared Headers list is not passed on, so
		/// header changes must go through SetResponseHeader.
		/// </summary>
		protected internal void tsbsimpleHttpsServerPreparedHeadersEventCallback(object Sender, long ConnectionId, TElStringList Headers)
		{
			if (EventSink != null)
			{
				EventSink.FireHeadersPrepared(ConnectionId);
			}
		}

		/// <summary>
		/// Decides by itself without the sink. When the TLS settings' renegotiation prevention mode
		/// code is 1, renegotiation is allowed only if the server reports it as safe; for any other
		/// code Allow is left as the server set it.
		/// </summary>
		protected internal void HandleRenegotiationStart(object Sender, bool Safe, ref bool Allow)
		{
			if (TlsSettingsStore.RenegotiationAttackPreventionModeCode == 1)
			{
				Allow = Safe;
			}
		}

		/// <summary>
		/// Only the leaf certificate is put to the sink: the certificate has no chain, or it equals
		/// the chain's first element. Any other certificate in the chain is marked cvOk without
		/// asking. The sink's accept flag starts false, so a leaf with no sink, or one the sink
		/// does not accept, is cvInvalid. Reason is never changed.
		/// </summary>
		protected internal void tsbCertificateValidateEventCallback(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			if ((X509Certificate.Chain != null) ? X509Certificate.Chain[0].Equals(X509Certificate) : true)
			{
				bool[] acceptRef = ValueUtilities.PackBool(false);
				if (EventSink != null)
				{
					EventSink.FireTLSCertValidate(GetConnectionId(Sender), acceptRef);
				}
				if (ValueUtilities.UnpackBool(acceptRef))
				{
					Validity = TSBCertificateValidity.cvOk;
				}
				else
				{
					Validity = TSBCertificateValidity.cvInvalid;
				}
			}
			else
			{
				Validity = TSBCertificateValidity.cvOk;
			}
		}

		/// <summary>
		/// Reports that TLS came up on a connection. Sender is the client thread, from which
		/// GetConnectionId takes the id.
		/// </summary>
		protected internal void HandleTlsEstablished(object Sender)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSEstablished(GetConnectionId(Sender));
			}
		}

		/// <summary>
		/// Reports TLS shutdown for the connection. The close reason is not forwarded.
		/// </summary>
		protected internal void tsbcloseConnectionEventCallback(object Sender, TSBCloseReason CloseReason)
		{
			if (EventSink != null)
			{
				EventSink.FireTLSShutdown(GetConnectionId(Sender));
			}
		}

		/// <summary>
		/// Runs before a connection id exists, so the sink gets the remote address and port and may
		/// flip Accept. Without a sink, Accept stays as the server set it.
		/// </summary>
		protected internal virtual void tsbtcpServerAcceptEventCallback(object Sender, TElSocket NewSocket, ref bool Accept)
		{
			if (EventSink != null)
			{
				bool[] acceptRef = ValueUtilities.PackBool(Accept);
				EventSink.FireAccept(NewSocket.RemoteIPAddress, NewSocket.Port, acceptRef);
				Accept = ValueUtilities.UnpackBool(acceptRef);
			}
		}

		protected internal void tsbtcpServerConnectEventCallback(object Sender, long ConnectionId, TElSocket NewSocket)
		{
			if (EventSink != null)
			{
				EventSink.FireConnect(ConnectionId, NewSocket.RemoteIPAddress, NewSocket.Port);
			}
		}

		/// <summary>
		/// Reports the disconnect with the id resolved from Sender, which is -1 when Sender is not
		/// a client thread.
		/// </summary>
		protected internal void HandleDisconnect(object Sender)
		{
			if (EventSink != null)
			{
				EventSink.FireDisconnect(GetConnectionId(Sender));
			}
		}

		/// <summary>
		/// Reports the listener exception to the sink first, then hands it to
		/// StreamUtils.ThrowWithCode with the same fixed code and a generic message.
		/// </summary>
		protected internal void HandleListenerException(object Sender, Exception Error)
		{
			ReportException(Error);
			StreamUtils.ThrowWithCode(Error, 425721857, "Server listener error");
		}

		/// <summary>
		/// Exchanges the TLS pre-shared key with the sink as text. The current key (empty when
		/// null) and the cipher suite name go out. Both are converted back afterwards, and if
		/// either conversion throws, the key becomes an empty array and the cipher suite 0.
		/// </summary>
		protected internal void HandleTlsPskNeeded(object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite)
		{
			if (EventSink != null)
			{
				int keyLength = Key != null ? Key.Length : 0;
				string[] keyRef = ValueUtilities.PackString(ValueUtilities.BytesToString(Key, 0, keyLength));
				string[] cipherSuiteRef = ValueUtilities.PackString(TlsSettingsApplier.GetCipherSuiteName(CipherSuite));
				EventSink.FireTLSPSK(GetConnectionId(Sender), SBStrUtils.__Global.UTF8ToStr(Identity), keyRef, cipherSuiteRef);
				try
				{
					Key = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(keyRef));
					CipherSuite = TlsSettingsApplier.FindCipherSuiteIndex(ValueUtilities.UnpackString(cipherSuiteRef));
				}
				catch (Exception)
				{
					Key = SBUtils.__Global.EmptyArray();
					CipherSuite = 0;
				}
			}
		}

		/// <summary>
		/// Applies the TLS extension switches from TlsSettingsStore.Extensions to the connection's
		/// SSL server just before the server sends its extensions. Nothing happens for senders
		/// other than TElSimpleSSLServerThread, for an empty or null setting, or when the thread
		/// has no SSLServer.
		/// </summary>
		protected internal void tsbextensionsPreparedEventCallback(object Sender, TSBSSLExtensionDisposition Disposition)
		{
			if (!(Sender is TElSimpleSSLServerThread))
			{
				return;
			}
			string extensionList = TlsSettingsStore.Extensions;
			int extensionListLength;
			if (extensionList != null)
			{
				extensionListLength = extensionList.Length;
			}
			else
			{
				extensionListLength = 0;
			}
			if (extensionListLength == 0)
			{
				return;
			}
			string token;
			string parameter;
			string[] tokens;
			int index;
			int bracketPos;
			int action;
			TElSSLServer sslServer = (Sender as TElSimpleSSLServerThread).SSLServer;
			if (sslServer == null)
			{
				return;
			}
			// Commas are turned into semicolons so both work as separators. For example,
			// "+ems,-heartbeat" splits into the tokens "+ems" and "-heartbeat".
			token = SBStrUtils.__Global.StringReplace(TlsSettingsStore.Extensions, new string(',', 1), new string(';', 1));
			tokens = SBStrUtils.__Global.StringSplit(token, ';', true);
			if (tokens != null)
			{
				for (index = 0; index < tokens.Length; index++)
				{
					token = tokens[index];
					// The first character picks the action: '-' gives -1 (disable), '+' gives 1
					// (enable) and '*' gives 0. Tokens starting with anything else are skipped.
					// For most extensions, action 0 changes nothing.
					if (token[ValueUtilities.Zero()] == '-')
					{
						action = -1;
					}
					else if (token[ValueUtilities.Zero()] == '+')
					{
						action = 1;
					}
					else if (token[ValueUtilities.Zero()] == '*')
					{
						action = 0;
					}
					else
					{
						continue;
					}
					// After the sign is stripped, an optional parenthesised parameter is split
					// off. For "+certstatus(AAA:BBB)", the token becomes "certstatus(AAA:BBB)"
					// with '(' at index 10. The parameter becomes "AAA:BBB" once both brackets are
					// removed, and the token becomes "certstatus".
					token = SBStrUtils.__Global.StringSubstring(token, 1);
					bracketPos = SBStrUtils.__Global.StringIndexOf(token, '(');
					if (bracketPos >= 0)
					{
						parameter = SBStrUtils.__Global.StringSubstring(token, bracketPos);
						if (SBStrUtils.__Global.StringStartsWith(parameter, new string('(', 1)))
						{
							parameter = SBStrUtils.__Global.StringSubstring(parameter, 1);
						}
						if (SBStrUtils.__Global.StringEndsWith(parameter, new string(')', 1)))
						{
							int parameterLength;
							if (parameter != null)
							{
								parameterLength = parameter.Length;
							}
							else
							{
								parameterLength = 0;
							}
							parameter = SBStrUtils.__Global.StringSubstring(parameter, 0, parameterLength - 1);
						}
						token = SBStrUtils.__Global.StringSubstring(token, 0, bracketPos);
					}
					else
					{
						parameter = "";
					}
					// Only the extension name is lowercased, so names match in any case while the
					// parameter keeps its case.
					token = SBStrUtils.__Global.StringToLower(token);
					if (SBStrUtils.__Global.StringEquals(token, "ecpoints"))
					{
						if (action == 1)
						{
							sslServer.Extensions.ECPoints.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.ECPoints.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "reninfo"))
					{
						if (action == 1)
						{
							sslServer.Extensions.RenegotiationInfo.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.RenegotiationInfo.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "mfl"))
					{
						// For max fragment length, the client's own extension decides first: if
						// the peer did not enable it, the server side is disabled whatever the
						// action. Only when the peer enabled it do '+' and '-' apply.
						if (!sslServer.PeerExtensions.MaxFragmentLength.Enabled)
						{
							sslServer.Extensions.MaxFragmentLength.Enabled = false;
						}
						else if (action == 1)
						{
							sslServer.Extensions.MaxFragmentLength.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.MaxFragmentLength.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "strictcert"))
					{
						if (action == 1)
						{
							sslServer.Extensions.StrictCertRequest = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.StrictCertRequest = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "psk"))
					{
						if (action == 1)
						{
							sslServer.Extensions.PreSharedKey.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.PreSharedKey.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "keyshare"))
					{
						if (action == 1)
						{
							sslServer.Extensions.KeyShare.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.KeyShare.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "cas"))
					{
						if (action == 1)
						{
							sslServer.Extensions.CertificateAuthorities.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.CertificateAuthorities.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "certstatus"))
					{
						// With '+', the parameter is split on ':' into OCSP responses. Each piece
						// is converted to bytes and stored in order, and the count is set before
						// the responses are filled in. "+certstatus(AAA:BBB)" therefore yields two
						// responses.
						if (action == 1)
						{
							int responseIndex;
							string[] responses = SBStrUtils.__Global.StringSplit(parameter, ':', false);
							int responseCount;
							if (responses != null)
							{
								responseCount = responses.Length;
							}
							else
							{
								responseCount = 0;
							}
							if (responseCount < 1)
							{
								// No responses means the whole method returns here, so tokens
								// after this one in the list are not applied.
								return;
							}
							sslServer.Extensions.CertificateStatus.Clear();
							sslServer.Extensions.CertificateStatus.OCSPResponseCount = responseCount;
							if (responses != null)
							{
								for (responseIndex = 0; responseIndex < responses.Length; responseIndex++)
								{
									sslServer.Extensions.CertificateStatus.set_OCSPResponses(responseIndex, ValueUtilities.StringToBytes(responses[responseIndex]));
								}
							}
							sslServer.Extensions.CertificateStatus.Enabled = true;
						}
						else
						{
							// Unlike the other names, certstatus treats every action other than
							// '+' as a disable, including '*'.
							sslServer.Extensions.CertificateStatus.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "trunchmac"))
					{
						if (action == 1)
						{
							sslServer.Extensions.TruncatedHMAC.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.TruncatedHMAC.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "eccurves"))
					{
						if (action == 1)
						{
							sslServer.Extensions.ECCurves.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.ECCurves.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "stateless"))
					{
						if (action == 1)
						{
							sslServer.Extensions.StatelessTLS = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.StatelessTLS = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "hashtypes"))
					{
						if (action == 1)
						{
							sslServer.Extensions.CertHashTypes.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.CertHashTypes.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "heartbeat"))
					{
						if (action == 1)
						{
							sslServer.Extensions.Heartbeat.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.Heartbeat.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "sigalgs"))
					{
						if (action == 1)
						{
							sslServer.Extensions.SignatureAlgorithms.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.SignatureAlgorithms.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "srp"))
					{
						if (action == 1)
						{
							sslServer.Extensions.SRP.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.SRP.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "ems"))
					{
						if (action == 1)
						{
							sslServer.Extensions.ExtendedMasterSecret.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.ExtendedMasterSecret.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "versions"))
					{
						if (action == 1)
						{
							sslServer.Extensions.SupportedVersions.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.SupportedVersions.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "cookie"))
					{
						if (action == 1)
						{
							sslServer.Extensions.Cookie.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.Cookie.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "appproto"))
					{
						if (action == 1)
						{
							sslServer.Extensions.AppLayerProtocolNegotiation.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.AppLayerProtocolNegotiation.Enabled = false;
						}
					}
					else if (SBStrUtils.__Global.StringEquals(token, "oidfilters"))
					{
						if (action == 1)
						{
							sslServer.Extensions.OIDFilters.Enabled = true;
						}
						else if (action == -1)
						{
							sslServer.Extensions.OIDFilters.Enabled = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// On the ClientHello only, joins every SNI name the client sent, separated by spaces:
		/// names A and B become "A B". It then gives the sink a chance to abort through
		/// ReportTlsHandshake, even when no name was sent. A ServerName notification follows only
		/// when at least one name was present.
		/// </summary>
		protected internal void tsbextensionsReceivedEventCallback(object Sender, TSBSSLExtensionDisposition Disposition)
		{
			if (!(Sender is TElSimpleSSLServerThread))
			{
				return;
			}
			TElSSLServer sslServer = (Sender as TElSimpleSSLServerThread).SSLServer;
			if (sslServer == null)
			{
				return;
			}
			if (Disposition == TSBSSLExtensionDisposition.tedClientHello)
			{
				string serverNames = ValueUtilities.Empty();
				if (sslServer.PeerExtensions.ServerName.Enabled)
				{
					for (int index = 0; index < sslServer.PeerExtensions.ServerName.Count; index++)
					{
						if (ValueUtilities.IsNullOrEmptyString(serverNames))
						{
							serverNames = sslServer.PeerExtensions.ServerName.GetName(index).Name;
						}
						else
						{
							serverNames = serverNames + " " + sslServer.PeerExtensions.ServerName.GetName(index).Name;
						}
					}
				}
				ReportTlsHandshake(GetConnectionId(Sender), serverNames);
				if (!ValueUtilities.IsNullOrEmptyString(serverNames))
				{
					ReportNotification(GetConnectionId(Sender), "TLSExtensions.ServerName", serverNames);
				}
			}
		}

		/// <summary>
		/// Builds a readable message from the TLS error code in decimal and hex and the fatal and
		/// remote flags. Those values also go to the sink as separate arguments.
		/// </summary>
		protected internal void HandleTlsError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (EventSink != null)
			{
				EventSink.FireError(GetConnectionId(Sender), ErrorCode, Fatal, Remote, "TLS connection error " + ValueUtilities.IntToString(ErrorCode) + " (0x" + ValueUtilities.ToHexString(ErrorCode, 8) + ") (fatal: " + ValueUtilities.BoolToString(Fatal) + ", remote: " + ValueUtilities.BoolToString(Remote) + ")");
			}
		}

		/// <summary>
		/// The address and port are joined with a colon into the notification data.
		/// </summary>
		protected internal void HandleListeningStarted(object Sender, string IP, int Port)
		{
			if (EventSink != null)
			{
				EventSink.FireNotification("ListeningStarted", IP + ":" + ValueUtilities.IntToString(Port));
			}
		}

		protected internal void HandleListeningStopped(object Sender, string IP, int Port)
		{
			if (EventSink != null)
			{
				EventSink.FireNotification("ListeningStopped", IP + ":" + ValueUtilities.IntToString(Port));
			}
		}

		/// <summary>
		/// Passes the raw request bytes to the sink. Nothing is read back, so the sink cannot
		/// change the request here.
		/// </summary>
		protected internal void HandleRequest(long ConnectionId, byte[] Request)
		{
			if (EventSink != null)
			{
				EventSink.FireRequest(ConnectionId, Request);
			}
		}

		/// <summary>
		/// The outgoing response is parked in DataBuffers, so a sink that calls SetClientBytes
		/// during FireResponse replaces it. The result is cloned out of the cache, which gives the
		/// server an array the cache does not share. The finally block clears the slot even if the
		/// sink throws, so the next buffer event on this connection starts empty.
		/// </summary>
		protected internal void HandleResponse(long ConnectionId, ref byte[] Response)
		{
			if (EventSink != null)
			{
				try
				{
					DataBuffers.StoreArray(ConnectionId, "", Response);
					EventSink.FireResponse(ConnectionId, Response);
					Response = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
			}
		}

		/// <summary>
		/// KMIP protocol errors reach the sink with code 0 and both fatal and remote set, carrying
		/// only the message text.
		/// </summary>
		protected internal void HandleKmipError(long ConnectionId, string Message)
		{
			if (EventSink != null)
			{
				EventSink.FireError(ConnectionId, 0, true, true, Message);
			}
		}

		/// <summary>
		/// Takes the username from the first password credential in the request, or leaves it empty
		/// when there is none. The sink receives the operation's name and may set Reject. Without a
		/// sink, Reject stays as the server passed it.
		/// </summary>
		protected internal void tsbKMIPOperationAttemptEventCallback(object Sender, long ConnectionId, int Operation, TElKMIPCredentialList Authentications, ref bool Reject)
		{
			string username = "";
			bool[] rejectRef;
			if (Authentications != null)
			{
				for (int index = 0; index < Authentications.Count; index++)
				{
					if (Authentications[index] is TElKMIPPasswordCredential)
					{
						username = (Authentications[index] as TElKMIPPasswordCredential).Username;
						break;
					}
				}
			}
			if (EventSink != null)
			{
				rejectRef = ValueUtilities.PackBool(Reject);
				EventSink.FireOperationAttempt(ConnectionId, KmipValueConverter.GetOperationName(Operation), username, rejectRef);
				Reject = ValueUtilities.UnpackBool(rejectRef);
			}
		}

		/// <summary>
		/// Checks the first password credential against UserRepository before the sink is asked.
		/// The first user whose name matches sets Validate from IsValidPassword. With no matching
		/// user, Validate keeps its incoming value. The sink then sees the result, including the
		/// password, and may override it.
		/// </summary>
		protected internal void tsbKMIPAuthenticationValidateEventCallback(object Sender, long ConnectionId, TElKMIPCredentialList Authentications, ref bool Validate)
		{
			bool[] validateRef;
			string username = "";
			string password = "";
			for (int index = 0; index < Authentications.Count; index++)
			{
				if (Authentications[index] is TElKMIPPasswordCredential)
				{
					username = (Authentications[index] as TElKMIPPasswordCredential).Username;
					password = (Authentications[index] as TElKMIPPasswordCredential).Password;
					break;
				}
			}
			for (int index = 0; index < UserRepository.Count; index++)
			{
				if (SBStrUtils.__Global.StringEquals(UserRepository[index].Name, username, true))
				{
					Validate = UserRepository[index].NativeUser.IsValidPassword(password);
					break;
				}
			}
			if (EventSink != null)
			{
				validateRef = ValueUtilities.PackBool(Validate);
				EventSink.FireKMIPAuthAttempt(ConnectionId, username, password, validateRef);
				Validate = ValueUtilities.UnpackBool(validateRef);
			}
		}

		/// <summary>
		/// Puts a copy of the certificate template in this connection's certificate slot before the
		/// event, so the sink can read it with GetClientCert or replace it with SetClientCert.
		/// After the event, whatever the slot holds is cloned back into the template. The local
		/// entry is disposed right after it is stored.
		/// </summary>
		protected internal void tsbKMIPBuiltInBeforeGenerateCertificateEventCallback(object Sender, long ConnectionId, string PublicKeyUniqueIdentifier, TElX509Certificate CertTemplate, TElCertificateRequest CertRequest, ref bool Reject)
		{
			if (EventSink != null)
			{
				CertificateEntry entry;
				int[] rejectRef;
				if (CertTemplate != null)
				{
					entry = new CertificateEntry();
					try
					{
						entry.AssignCert(CertTemplate, false);
						CertificateStore.SetValue(ConnectionId, entry);
					}
					finally
					{
						object disposable = entry;
						ValueUtilities.DisposeAndNull(ref disposable);
						entry = (CertificateEntry)disposable;
					}
				}
				try
				{
					// The Reject flag goes to the sink as an int code from
					// StreamUtils.GetModeCode, which also takes whether ServerKeyName is empty.
					// CheckAutomationMode converts the sink's code back to a flag under the same
					// condition. Every before-handler below follows this pattern.
					rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
					EventSink.FireBeforeGenerate(ConnectionId, PublicKeyUniqueIdentifier, rejectRef);
					Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
					if (CertTemplate != null)
					{
						entry = CertificateStore.GetValue(ConnectionId);
						if (entry != null)
						{
							entry.NativeCertificate.Clone(CertTemplate, true);
						}
					}
				}
				finally
				{
					// Released in a finally block so the slot set up for this event is given up
					// even when the sink throws or the clone back fails.
					CertificateStore.Release(ConnectionId);
				}
			}
		}

		/// <summary>
		/// The status is translated into the sink's form with MapOperationState and back with
		/// MapResultCode. The sink may also replace the identifier the server will report. Every
		/// after-handler uses this status round trip.
		/// </summary>
		protected internal void HandleAfterGenerateCertificate(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				string[] idRef = ValueUtilities.PackString(UniqueIdentifier);
				EventSink.FireAfterGenerate(ConnectionId, idRef, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				UniqueIdentifier = ValueUtilities.UnpackString(idRef);
			}
		}

		/// <summary>
		/// The algorithm goes out as a symmetric algorithm name and comes back through
		/// GetSymmetricAlgorithmId, so the sink may change the algorithm, the length or the Reject
		/// decision before the server generates the key.
		/// </summary>
		protected internal void HandleBeforeGenerateKey(object Sender, long ConnectionId, ref int CryptographicAlgorithm, ref int CryptographicLength, ref bool Reject)
		{
			if (EventSink != null)
			{
				string[] algorithmRef = ValueUtilities.PackString(CryptoHelpers.GetSymmetricAlgorithmName(CryptographicAlgorithm));
				int[] lengthRef = ValueUtilities.PackInt(CryptographicLength);
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeGenerateKey(ConnectionId, algorithmRef, lengthRef, rejectRef);
				CryptographicAlgorithm = CryptoHelpers.GetSymmetricAlgorithmId(ValueUtilities.UnpackString(algorithmRef));
				CryptographicLength = ValueUtilities.UnpackInt(lengthRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		protected internal void HandleAfterGenerateKey(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				string[] idRef = ValueUtilities.PackString(UniqueIdentifier);
				EventSink.FireAfterGenerateKey(ConnectionId, idRef, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				UniqueIdentifier = ValueUtilities.UnpackString(idRef);
			}
		}

		/// <summary>
		/// The algorithm travels as a public key algorithm name, and OtherCryptographicAlgorithm
		/// travels as an elliptic curve name. Both are mapped back to ids afterwards.
		/// </summary>
		protected internal void HandleBeforeGenerateKeyPair(object Sender, long ConnectionId, ref int CryptographicAlgorithm, ref int CryptographicLength, ref int OtherCryptographicAlgorithm, ref bool Reject)
		{
			if (EventSink != null)
			{
				string[] algorithmRef = ValueUtilities.PackString(CryptoHelpers.GetPublicKeyAlgorithmName(CryptographicAlgorithm));
				string[] curveRef;
				string[] hashRef;
				int[] lengthRef = ValueUtilities.PackInt(CryptographicLength);
				curveRef = ValueUtilities.PackString(CryptoHelpers.FindEcCurveName(OtherCryptographicAlgorithm));
				// The hash slot is always offered empty and never read back, so a hash set by the
				// sink has no effect.
				hashRef = ValueUtilities.PackString("");
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeGenerateKeyPair(ConnectionId, algorithmRef, lengthRef, curveRef, hashRef, rejectRef);
				CryptographicAlgorithm = CryptoHelpers.GetPublicKeyAlgorithmId(ValueUtilities.UnpackString(algorithmRef));
				CryptographicLength = ValueUtilities.UnpackInt(lengthRef);
				OtherCryptographicAlgorithm = CryptoHelpers.FindEcCurveId(ValueUtilities.UnpackString(curveRef));
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// The sink may rewrite both identifiers of the new pair and the status before they return
		/// to the server.
		/// </summary>
		protected internal void HandleAfterGenerateKeyPair(object Sender, long ConnectionId, ref string PublicKeyUniqueIdentifier, ref string PrivateKeyUniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				string[] privateIdRef;
				string[] publicIdRef = ValueUtilities.PackString(PublicKeyUniqueIdentifier);
				privateIdRef = ValueUtilities.PackString(PrivateKeyUniqueIdentifier);
				EventSink.FireAfterGenerateKeyPair(ConnectionId, publicIdRef, privateIdRef, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				PublicKeyUniqueIdentifier = ValueUtilities.UnpackString(publicIdRef);
				PrivateKeyUniqueIdentifier = ValueUtilities.UnpackString(privateIdRef);
			}
		}

		/// <summary>
		/// The certificate being added is parked in the connection's certificate slot for the sink.
		/// Unlike the generate path, nothing is copied back into Cert afterwards; only the object
		/// group and the Reject decision return.
		/// </summary>
		protected internal void tsbKMIPBuiltInBeforeAddCertificateEventCallback(object Sender, long ConnectionId, TElX509Certificate Cert, ref string ObjectGroup, ref bool Reject)
		{
			if (EventSink != null)
			{
				CertificateEntry entry;
				string[] groupRef;
				int[] rejectRef;
				if (Cert != null)
				{
					entry = new CertificateEntry();
					try
					{
						entry.AssignCert(Cert, false);
						CertificateStore.SetValue(ConnectionId, entry);
					}
					finally
					{
						object disposable = entry;
						ValueUtilities.DisposeAndNull(ref disposable);
						entry = (CertificateEntry)disposable;
					}
				}
				try
				{
					groupRef = ValueUtilities.PackString(ObjectGroup);
					rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
					EventSink.FireBeforeAdd(ConnectionId, groupRef, rejectRef);
					ObjectGroup = ValueUtilities.UnpackString(groupRef);
					Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
				}
				finally
				{
					// The slot is released even if the sink throws, so a stale certificate is not
					// picked up by a later event on this connection.
					CertificateStore.Release(ConnectionId);
				}
			}
		}

		protected internal void HandleAfterAddCertificate(object Sender, long ConnectionId, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef;
				string[] groupRef = ValueUtilities.PackString(ObjectGroup);
				string[] idRef = ValueUtilities.PackString(UniqueIdentifier);
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterAdd(ConnectionId, groupRef, idRef, statusRef);
				ObjectGroup = ValueUtilities.UnpackString(groupRef);
				UniqueIdentifier = ValueUtilities.UnpackString(idRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Same flow as the certificate add, but the key material goes into KeyStore, where the
		/// sink can inspect it with GetClientKey. Only ObjectGroup and Reject come back.
		/// </summary>
		protected internal void tsbKMIPBuiltInBeforeAddKeyEventCallback(object Sender, long ConnectionId, TElKeyMaterial Key, ref string ObjectGroup, ref bool Reject)
		{
			if (EventSink != null)
			{
				CryptoKey2 keyEntry;
				string[] groupRef;
				int[] rejectRef;
				if (Key != null)
				{
					keyEntry = new CryptoKey2();
					try
					{
						keyEntry.AssignKey(Key);
						KeyStore.Store(ConnectionId, keyEntry);
					}
					finally
					{
						object disposable = keyEntry;
						ValueUtilities.DisposeAndNull(ref disposable);
						keyEntry = (CryptoKey2)disposable;
					}
				}
				try
				{
					groupRef = ValueUtilities.PackString(ObjectGroup);
					rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
					EventSink.FireBeforeAddKey(ConnectionId, groupRef, rejectRef);
					ObjectGroup = ValueUtilities.UnpackString(groupRef);
					Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
				}
				finally
				{
					KeyStore.Release(ConnectionId);
				}
			}
		}

		protected internal void HandleAfterAddKey(object Sender, long ConnectionId, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef;
				string[] groupRef = ValueUtilities.PackString(ObjectGroup);
				string[] idRef = ValueUtilities.PackString(UniqueIdentifier);
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterAddKey(ConnectionId, groupRef, idRef, statusRef);
				ObjectGroup = ValueUtilities.UnpackString(groupRef);
				UniqueIdentifier = ValueUtilities.UnpackString(idRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// A plain Reject round trip. The sink sees only the identifier of the key being rekeyed.
		/// </summary>
		protected internal void HandleBeforeRekey(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeReKey(ConnectionId, UniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		protected internal void HandleAfterRekey(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef;
				string[] idRef = ValueUtilities.PackString(UniqueIdentifier);
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterReKey(ConnectionId, idRef, statusRef);
				UniqueIdentifier = ValueUtilities.UnpackString(idRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandleBeforeRekeyKeyPair(object Sender, long ConnectionId, string PrivateKeyUniqueIdentifier, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeRekeyKeyPair(ConnectionId, PrivateKeyUniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// Both new identifiers and the status pass through the sink and are written back to the
		/// server in that order.
		/// </summary>
		protected internal void HandleAfterRekeyKeyPair(object Sender, long ConnectionId, ref string PublicKeyUniqueIdentifier, ref string PrivateKeyUniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef;
				string[] publicIdRef = ValueUtilities.PackString(PublicKeyUniqueIdentifier);
				string[] privateIdRef = ValueUtilities.PackString(PrivateKeyUniqueIdentifier);
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterRekeyKeyPair(ConnectionId, publicIdRef, privateIdRef, statusRef);
				PublicKeyUniqueIdentifier = ValueUtilities.UnpackString(publicIdRef);
				PrivateKeyUniqueIdentifier = ValueUtilities.UnpackString(privateIdRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandleBeforeReCertify(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeReCertify(ConnectionId, UniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		protected internal void HandleAfterReCertify(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef;
				string[] idRef = ValueUtilities.PackString(UniqueIdentifier);
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterReCertify(ConnectionId, idRef, statusRef);
				UniqueIdentifier = ValueUtilities.UnpackString(idRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Joins the source identifiers with ListDelimiterValue. For example, [A, B, C] becomes A,
		/// delimiter, B, delimiter, C, and a null or empty list becomes "". The object type is
		/// converted with KmipValueConverter.ToUsageFlags and the derivation method is sent by
		/// name.
		/// </summary>
		protected internal void tsbKMIPBuiltInBeforeDeriveKeyEventCallback(object Sender, long ConnectionId, short ObjectType, TElStringList UniqueIdentifiers, int DerivationMethod, ref bool Reject)
		{
			if (EventSink != null)
			{
				string identifiers;
				int[] rejectRef;
				if (UniqueIdentifiers != null ? UniqueIdentifiers.Count > 0 : false)
				{
					identifiers = UniqueIdentifiers[0];
					for (int index = 1; index < UniqueIdentifiers.Count; index++)
					{
						identifiers = string.Concat(identifiers, ListDelimiterValue, UniqueIdentifiers[index]);
					}
				}
				else
				{
					identifiers = "";
				}
				rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeDeriveKey(ConnectionId, KmipValueConverter.ToUsageFlags(ObjectType), identifiers, KmipValueConverter.GetKeyDerivationName(DerivationMethod), rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		protected internal void HandleAfterDeriveKey(object Sender, long ConnectionId, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef;
				string[] idRef = ValueUtilities.PackString(UniqueIdentifier);
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterDeriveKey(ConnectionId, idRef, statusRef);
				UniqueIdentifier = ValueUtilities.UnpackString(idRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The object type and status filters are converted for the sink, which may reject the list
		/// request before the server runs it.
		/// </summary>
		protected internal void HandleBeforeList(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeList(ConnectionId, KmipValueConverter.ToUsageFlags(ObjectType), KmipValueConverter.NormalizeShortCode(ObjectStatus), OnlyFreshObject, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// Shows the sink the identifiers found, joined with ListDelimiterValue, and lets it edit
		/// that text and the status.
		/// </summary>
		protected internal void tsbKMIPBuiltInAfterListEventCallback(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject, TElStringList UniqueIdentifiers, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string identifiers;
				int[] statusRef;
				string[] parts;
				string[] identifiersRef;
				if (UniqueIdentifiers != null ? UniqueIdentifiers.Count > 0 : false)
				{
					identifiers = UniqueIdentifiers[0];
					for (int index = 1; index < UniqueIdentifiers.Count; index++)
					{
						identifiers = string.Concat(identifiers, ListDelimiterValue, UniqueIdentifiers[index]);
					}
				}
				else
				{
					identifiers = "";
				}
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				identifiersRef = ValueUtilities.PackString(identifiers);
				EventSink.FireAfterList(ConnectionId, KmipValueConverter.ToUsageFlags(ObjectType), KmipValueConverter.NormalizeShortCode(ObjectStatus), OnlyFreshObject, identifiersRef, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				// The server's list is rebuilt only when the sink changed the joined text; when
				// the list is null nothing is rebuilt. On a change, the list is cleared and
				// refilled with the pieces split on the delimiter, in order.
				if (UniqueIdentifiers != null ? !SBStrUtils.__Global.StringEquals(identifiers, ValueUtilities.UnpackString(identifiersRef)) : false)
				{
					parts = ValueUtilities.SplitByString(ValueUtilities.UnpackString(identifiersRef), ListDelimiterValue, true);
					UniqueIdentifiers.Clear();
					if (parts != null)
					{
						for (int index = 0; index < parts.Length; index++)
						{
							UniqueIdentifiers.Add(parts[index]);
						}
					}
				}
			}
		}

		/// <summary>
		/// A Reject round trip before an object is read. The sink receives it as a read-object
		/// event.
		/// </summary>
		protected internal void HandleBeforeGetObject(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeReadObject(ConnectionId, UniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// Copies the retrieved key or certificate into the matching connection slot so the sink
		/// can inspect or replace it. A key takes priority: when Key is set, Cert is not handled.
		/// </summary>
		protected internal void tsbKMIPBuiltInAfterGetObjectEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, short ObjectType, TElKeyMaterial Key, TElX509Certificate Cert, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				CryptoKey2 keyEntry;
				CertificateEntry certEntry;
				int[] statusRef;
				object disposable;
				if (Key != null)
				{
					keyEntry = new CryptoKey2();
					try
					{
						keyEntry.AssignKey(Key);
						KeyStore.Store(ConnectionId, keyEntry);
					}
					finally
					{
						disposable = keyEntry;
						ValueUtilities.DisposeAndNull(ref disposable);
						keyEntry = (CryptoKey2)disposable;
					}
					try
					{
						statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
						EventSink.FireAfterReadObject(ConnectionId, UniqueIdentifier, KmipValueConverter.ToUsageFlags(ObjectType), statusRef);
						OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
						keyEntry = KeyStore.GetKey(ConnectionId);
						if (keyEntry != null)
						{
							// The sink's stored key is assigned into the server's own Key object,
							// which passes replacements back in place.
							Key.Assign(keyEntry.NativeKey);
						}
					}
					finally
					{
						KeyStore.Release(ConnectionId);
					}
				}
				else if (Cert != null)
				{
					certEntry = new CertificateEntry();
					try
					{
						certEntry.AssignCert(Cert, false);
						CertificateStore.SetValue(ConnectionId, certEntry);
					}
					finally
					{
						disposable = certEntry;
						ValueUtilities.DisposeAndNull(ref disposable);
						certEntry = (CertificateEntry)disposable;
					}
					try
					{
						statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
						EventSink.FireAfterReadObject(ConnectionId, UniqueIdentifier, KmipValueConverter.ToUsageFlags(ObjectType), statusRef);
						OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
						certEntry = CertificateStore.GetValue(ConnectionId);
						// The cached certificate is cloned back only when it differs from the
						// server's, which skips the copy when the sink left it alone.
						if (certEntry != null ? !certEntry.NativeCertificate.SameCertificate(Cert) : false)
						{
							certEntry.NativeCertificate.Clone(Cert, true);
						}
					}
					finally
					{
						CertificateStore.Release(ConnectionId);
					}
				}
			}
		}

		protected internal void HandleBeforeRemoveObject(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeRemoveObject(ConnectionId, UniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		protected internal void HandleAfterRemoveObject(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterRemoveObject(ConnectionId, UniqueIdentifier, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Attribute reads are reported to the sink as a browse event, with a Reject round trip.
		/// </summary>
		protected internal void HandleBeforeBrowse(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeBrowse(ConnectionId, UniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// The fetched attribute list itself is not shown to the sink; only the identifier and the
		/// status pass through.
		/// </summary>
		protected internal void tsbKMIPBuiltInAfterGetAttributesEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttributesList Attributes, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterBrowse(ConnectionId, UniqueIdentifier, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Adding and modifying an attribute both surface as the same before-edit event, so the
		/// sink cannot tell the two apart by the event alone.
		/// </summary>
		protected internal void tsbKMIPBuiltInBeforeAddAttributeEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeEdit(ConnectionId, UniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		protected internal void tsbKMIPBuiltInAfterAddAttributeEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterEdit(ConnectionId, UniqueIdentifier, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void tsbKMIPBuiltInBeforeModifyAttributeEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeEdit(ConnectionId, UniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		protected internal void tsbKMIPBuiltInAfterModifyAttributeEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterEdit(ConnectionId, UniqueIdentifier, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The plaintext travels to the sink as a string, with null treated as empty. It is always
		/// converted back into Data, so a sink that leaves the string unchanged still hands the
		/// server a freshly converted array.
		/// </summary>
		protected internal void HandleBeforeEncrypt(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] Data, ref bool Reject)
		{
			if (EventSink != null)
			{
				int dataLength = Data != null ? Data.Length : 0;
				int[] rejectRef;
				string[] dataRef = ValueUtilities.PackString(ValueUtilities.BytesToString(Data, 0, dataLength));
				rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeEncrypt(ConnectionId, UniqueIdentifier, dataRef, rejectRef);
				Data = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(dataRef));
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// Ciphertext is parked in DataBuffers and also passed directly. A sink that wants to
		/// replace it calls SetClientBytes, and the result is cloned out of the cache before the
		/// slot is cleared. The IV, counter or nonce round-trips as text.
		/// </summary>
		protected internal void HandleAfterEncrypt(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] IVCounterNonce, ref byte[] EncryptedData, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int nonceLength = IVCounterNonce != null ? IVCounterNonce.Length : 0;
				int[] statusRef;
				string[] nonceRef = ValueUtilities.PackString(ValueUtilities.BytesToString(IVCounterNonce, 0, nonceLength));
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				try
				{
					DataBuffers.StoreArray(ConnectionId, "", EncryptedData);
					EventSink.FireAfterEncrypt(ConnectionId, UniqueIdentifier, EncryptedData, nonceRef, statusRef);
					EncryptedData = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
				IVCounterNonce = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(nonceRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Mirrors HandleBeforeEncrypt for the ciphertext about to be decrypted.
		/// </summary>
		protected internal void HandleBeforeDecrypt(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] EncryptedData, ref bool Reject)
		{
			if (EventSink != null)
			{
				int dataLength = EncryptedData != null ? EncryptedData.Length : 0;
				int[] rejectRef;
				string[] dataRef = ValueUtilities.PackString(ValueUtilities.BytesToString(EncryptedData, 0, dataLength));
				rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeDecrypt(ConnectionId, UniqueIdentifier, dataRef, rejectRef);
				EncryptedData = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(dataRef));
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// The decrypted bytes go through the same park, read back and clear cycle in DataBuffers.
		/// The correlation value round-trips as text after the slot has been cleared.
		/// </summary>
		protected internal void HandleAfterDecrypt(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] DecryptedData, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				int[] statusRef;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				try
				{
					DataBuffers.StoreArray(ConnectionId, "", DecryptedData);
					EventSink.FireAfterDecrypt(ConnectionId, UniqueIdentifier, DecryptedData, correlationRef, statusRef);
					DecryptedData = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The sink gets the key and hash algorithm names and the correlation value as text, which
		/// it may change along with Reject.
		/// </summary>
		protected internal void HandleBeforeSign(object Sender, long ConnectionId, string UniqueIdentifier, int CryptographicAlgorithm, int DigitalSignatureAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				int[] rejectRef;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeSign(ConnectionId, UniqueIdentifier, CryptoHelpers.GetPublicKeyAlgorithmName(CryptographicAlgorithm), CryptoHelpers.GetHashAlgorithmName(DigitalSignatureAlgorithm), false, correlationRef, rejectRef);
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// Signature bytes follow the DataBuffers cycle, so a sink replaces them with
		/// SetClientBytes during FireAfterSign.
		/// </summary>
		protected internal void HandleAfterSign(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] SignatureData, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				int[] statusRef;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				try
				{
					DataBuffers.StoreArray(ConnectionId, "", SignatureData);
					EventSink.FireAfterSign(ConnectionId, UniqueIdentifier, false, SignatureData, correlationRef, statusRef);
					SignatureData = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Only the hash algorithm name is passed, not the key algorithm; the correlation value and
		/// Reject round-trip.
		/// </summary>
		protected internal void HandleBeforeVerify(object Sender, long ConnectionId, string UniqueIdentifier, int DigitalSignatureAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				int[] rejectRef;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeVerify(ConnectionId, UniqueIdentifier, CryptoHelpers.GetHashAlgorithmName(DigitalSignatureAlgorithm), false, correlationRef, rejectRef);
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// The verification result is converted with ModeConverter.ValidationResult for the sink
		/// and back with VerificationResult, so the sink can overturn the server's verdict.
		/// </summary>
		protected internal void tsbKMIPBuiltInAfterVerifyEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref TSBPublicKeyVerificationResult ValidationResult, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				int[] resultRef = ValueUtilities.PackInt(ModeConverter.ValidationResult(ValidationResult));
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterVerify(ConnectionId, UniqueIdentifier, false, resultRef, correlationRef, statusRef);
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				ValidationResult = ModeConverter.VerificationResult(ValueUtilities.UnpackInt(resultRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Plain hashing has no object, so the identifier argument to FireBeforeHash is always "".
		/// The MAC handlers reuse the same event with the key's identifier.
		/// </summary>
		protected internal void HandleBeforeHash(object Sender, long ConnectionId, int CryptographicAlgorithm, ref byte[] Data, ref bool Reject)
		{
			if (EventSink != null)
			{
				int dataLength = Data != null ? Data.Length : 0;
				int[] rejectRef;
				string[] dataRef = ValueUtilities.PackString(ValueUtilities.BytesToString(Data, 0, dataLength));
				rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeHash(ConnectionId, "", CryptoHelpers.GetHashAlgorithmName(CryptographicAlgorithm), dataRef, rejectRef);
				Data = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(dataRef));
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// Hash output follows the DataBuffers cycle. The empty identifier separates it from MAC
		/// output, which uses the same after-hash event.
		/// </summary>
		protected internal void HandleAfterHash(object Sender, long ConnectionId, ref byte[] CorrelationValue, ref byte[] DataHash, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				int[] statusRef;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				try
				{
					DataBuffers.StoreArray(ConnectionId, "", DataHash);
					EventSink.FireAfterHash(ConnectionId, "", DataHash, correlationRef, statusRef);
					DataHash = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// MAC requests reuse the hash event with the key's identifier and a digest algorithm name.
		/// The correlation value fills the data slot, and the sink may rewrite it.
		/// </summary>
		protected internal void HandleBeforeMac(object Sender, long ConnectionId, string UniqueIdentifier, int CryptographicAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				int[] rejectRef;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeHash(ConnectionId, UniqueIdentifier, CryptoHelpers.GetDigestAlgorithmName(CryptographicAlgorithm), correlationRef, rejectRef);
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// MAC bytes go through the DataBuffers cycle and surface through FireAfterHash with the
		/// key identifier.
		/// </summary>
		protected internal void HandleAfterMac(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref byte[] MACData, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				int[] statusRef;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				try
				{
					DataBuffers.StoreArray(ConnectionId, "", MACData);
					EventSink.FireAfterHash(ConnectionId, UniqueIdentifier, MACData, correlationRef, statusRef);
					MACData = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandleBeforeVerifyMac(object Sender, long ConnectionId, string UniqueIdentifier, int CryptographicAlgorithm, ref byte[] CorrelationValue, ref bool Reject)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeVerifyHash(ConnectionId, UniqueIdentifier, CryptoHelpers.GetDigestAlgorithmName(CryptographicAlgorithm), correlationRef, rejectRef);
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// The sink may flip the Validity verdict as well as the correlation value and status.
		/// </summary>
		protected internal void HandleAfterVerifyMac(object Sender, long ConnectionId, string UniqueIdentifier, ref byte[] CorrelationValue, ref bool Validity, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				bool[] validityRef = ValueUtilities.PackBool(Validity);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterVerifyHash(ConnectionId, UniqueIdentifier, validityRef, correlationRef, statusRef);
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				Validity = ValueUtilities.UnpackBool(validityRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandleBeforeObtainLease(object Sender, long ConnectionId, string UniqueIdentifier, ref bool Reject)
		{
			if (EventSink != null)
			{
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(Reject, IsServerKeyNameEmpty()));
				EventSink.FireBeforeObtainLease(ConnectionId, UniqueIdentifier, rejectRef);
				Reject = StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty());
			}
		}

		/// <summary>
		/// LastChangeDate goes out formatted as text and is parsed back afterwards, so a sink that
		/// returns unparseable text makes ParseDateTime decide the outcome.
		/// </summary>
		protected internal void HandleAfterObtainLease(object Sender, long ConnectionId, string UniqueIdentifier, ref int LeaseTime, ref DateTime LastChangeDate, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] leaseRef = ValueUtilities.PackInt(LeaseTime);
				string[] dateRef = ValueUtilities.PackString(ValueUtilities.FormatDateTime(LastChangeDate));
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireAfterObtainLease(ConnectionId, UniqueIdentifier, leaseRef, dateRef, statusRef);
				LeaseTime = ValueUtilities.UnpackInt(leaseRef);
				LastChangeDate = ValueUtilities.ParseDateTime(ValueUtilities.UnpackString(dateRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Performs certificate generation in the sink. The template is parked in the certificate
		/// slot for the sink to read, and the sink returns the new identifier and the status.
		/// Nothing is copied back into the template.
		/// </summary>
		protected internal void tsbKMIPBuiltInGenerateCertificateEventCallback(object Sender, long ConnectionId, string PublicKeyUniqueIdentifier, TElX509Certificate CertTemplate, TElCertificateRequest CertRequest, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				CertificateEntry entry;
				string[] idRef;
				int[] statusRef;
				if (CertTemplate != null)
				{
					entry = new CertificateEntry();
					try
					{
						entry.AssignCert(CertTemplate, false);
						CertificateStore.SetValue(ConnectionId, entry);
					}
					finally
					{
						object disposable = entry;
						ValueUtilities.DisposeAndNull(ref disposable);
						entry = (CertificateEntry)disposable;
					}
				}
				try
				{
					idRef = ValueUtilities.PackString(UniqueIdentifier);
					statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireGenerate(ConnectionId, PublicKeyUniqueIdentifier, idRef, statusRef);
					UniqueIdentifier = ValueUtilities.UnpackString(idRef);
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				}
				finally
				{
					CertificateStore.Release(ConnectionId);
				}
			}
		}

		/// <summary>
		/// Performs key generation in the sink. The algorithm becomes a symmetric algorithm name,
		/// and the attribute text is passed unchanged.
		/// </summary>
		protected internal void HandleGenerateKey(object Sender, long ConnectionId, int CryptographicAlgorithm, int CryptographicLength, string KeyAttributes, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string algorithmName = CryptoHelpers.GetSymmetricAlgorithmName(CryptographicAlgorithm);
				string[] idRef = ValueUtilities.PackString(UniqueIdentifier);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireGenerateKey(ConnectionId, algorithmName, CryptographicLength, KeyAttributes, idRef, statusRef);
				UniqueIdentifier = ValueUtilities.UnpackString(idRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The curve is passed by name and the hash slot is fixed to "". Only the two new
		/// identifiers and the status come back.
		/// </summary>
		protected internal void HandleGenerateKeyPair(object Sender, long ConnectionId, int CryptographicAlgorithm, int CryptographicLength, int OtherCryptographicAlgorithm, string KeyAttributes, ref string PublicKeyUniqueIdentifier, ref string PrivateKeyUniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string algorithmName = CryptoHelpers.GetPublicKeyAlgorithmName(CryptographicAlgorithm);
				string[] publicIdRef = ValueUtilities.PackString(PublicKeyUniqueIdentifier);
				string[] privateIdRef = ValueUtilities.PackString(PrivateKeyUniqueIdentifier);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireGenerateKeyPair(ConnectionId, algorithmName, CryptographicLength, CryptoHelpers.FindEcCurveName(OtherCryptographicAlgorithm), "", KeyAttributes, publicIdRef, privateIdRef, statusRef);
				PublicKeyUniqueIdentifier = ValueUtilities.UnpackString(publicIdRef);
				PrivateKeyUniqueIdentifier = ValueUtilities.UnpackString(privateIdRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Runs in two phases. First, a before-edit event with Reject starting false decides
		/// whether the incoming attributes are pushed. If they are, each attribute is sent through
		/// FireSetAttribute in list order, each one updating OperationStatus, followed by an
		/// after-edit event.
		/// </summary>
		protected internal void tsbKMIPBuiltInAddCertificateEventCallback(object Sender, long ConnectionId, TElX509Certificate Cert, TElKMIPAttributesList Attributes, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				CertificateEntry entry;
				string[] groupRef;
				string[] idRef;
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(false, IsServerKeyNameEmpty()));
				EventSink.FireBeforeEdit(ConnectionId, UniqueIdentifier, rejectRef);
				int[] statusRef;
				if (!StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty()))
				{
					for (int index = 0; index < Attributes.Count; index++)
					{
						statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
						EventSink.FireSetAttribute(ConnectionId, UniqueIdentifier, Attributes[index].Name, KmipValueConverter.GetAttributeValue(Attributes[index]), statusRef);
						OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					}
					statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireAfterEdit(ConnectionId, UniqueIdentifier, statusRef);
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				}
				// The add itself runs whatever the edit phase decided. The certificate is parked
				// for the sink, and FireAdd returns the object group, identifier and status.
				if (Cert != null)
				{
					entry = new CertificateEntry();
					try
					{
						entry.AssignCert(Cert, false);
						CertificateStore.SetValue(ConnectionId, entry);
					}
					finally
					{
						object disposable = entry;
						ValueUtilities.DisposeAndNull(ref disposable);
						entry = (CertificateEntry)disposable;
					}
				}
				try
				{
					groupRef = ValueUtilities.PackString(ObjectGroup);
					idRef = ValueUtilities.PackString(UniqueIdentifier);
					statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireAdd(ConnectionId, groupRef, idRef, statusRef);
					ObjectGroup = ValueUtilities.UnpackString(groupRef);
					UniqueIdentifier = ValueUtilities.UnpackString(idRef);
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				}
				finally
				{
					CertificateStore.Release(ConnectionId);
				}
			}
		}

		/// <summary>
		/// Same two phases as tsbKMIPBuiltInAddCertificateEventCallback, but the key material goes
		/// into KeyStore and the final event is FireAddKey.
		/// </summary>
		protected internal void tsbKMIPBuiltInAddKeyEventCallback(object Sender, long ConnectionId, TElKeyMaterial Key, TElKMIPAttributesList Attributes, ref string ObjectGroup, ref string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				CryptoKey2 keyEntry;
				string[] groupRef;
				string[] idRef;
				int[] rejectRef = ValueUtilities.PackInt(StreamUtils.GetModeCode(false, IsServerKeyNameEmpty()));
				EventSink.FireBeforeEdit(ConnectionId, UniqueIdentifier, rejectRef);
				int[] statusRef;
				if (!StreamUtils.CheckAutomationMode(ValueUtilities.UnpackInt(rejectRef), IsServerKeyNameEmpty()))
				{
					for (int index = 0; index < Attributes.Count; index++)
					{
						statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
						EventSink.FireSetAttribute(ConnectionId, UniqueIdentifier, Attributes[index].Name, KmipValueConverter.GetAttributeValue(Attributes[index]), statusRef);
						OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					}
					statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireAfterEdit(ConnectionId, UniqueIdentifier, statusRef);
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				}
				if (Key != null)
				{
					keyEntry = new CryptoKey2();
					try
					{
						keyEntry.AssignKey(Key);
						KeyStore.Store(ConnectionId, keyEntry);
					}
					finally
					{
						object disposable = keyEntry;
						ValueUtilities.DisposeAndNull(ref disposable);
						keyEntry = (CryptoKey2)disposable;
					}
				}
				try
				{
					groupRef = ValueUtilities.PackString(ObjectGroup);
					idRef = ValueUtilities.PackString(UniqueIdentifier);
					statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireAddKey(ConnectionId, groupRef, idRef, statusRef);
					ObjectGroup = ValueUtilities.UnpackString(groupRef);
					UniqueIdentifier = ValueUtilities.UnpackString(idRef);
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				}
				finally
				{
					KeyStore.Release(ConnectionId);
				}
			}
		}

		/// <summary>
		/// Performs Locate in the sink. The sink gets the filters, the offset and maximum item
		/// count, and the current identifiers joined with ListDelimiterValue. It returns the number
		/// of located items, the status and, when it changes the text, a new identifier list that
		/// is rebuilt as in tsbKMIPBuiltInAfterListEventCallback.
		/// </summary>
		protected internal void tsbKMIPBuiltInListEventCallback(object Sender, long ConnectionId, short ObjectType, short ObjectStatus, bool OnlyFreshObject, int OffsetItems, int MaximumItems, TElStringList UniqueIdentifiers, ref int LocatedItems, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string identifiers;
				string[] parts;
				string[] identifiersRef;
				int[] locatedRef;
				int[] statusRef;
				if (UniqueIdentifiers != null ? UniqueIdentifiers.Count > 0 : false)
				{
					identifiers = UniqueIdentifiers[0];
					for (int index = 1; index < UniqueIdentifiers.Count; index++)
					{
						identifiers = string.Concat(identifiers, ListDelimiterValue, UniqueIdentifiers[index]);
					}
				}
				else
				{
					identifiers = "";
				}
				identifiersRef = ValueUtilities.PackString(identifiers);
				locatedRef = ValueUtilities.PackInt(LocatedItems);
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireList(ConnectionId, KmipValueConverter.ToUsageFlags(ObjectType), KmipValueConverter.NormalizeShortCode(ObjectStatus), OnlyFreshObject, OffsetItems, MaximumItems, identifiersRef, locatedRef, statusRef);
				LocatedItems = ValueUtilities.UnpackInt(locatedRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				if (UniqueIdentifiers != null ? !SBStrUtils.__Global.StringEquals(identifiers, ValueUtilities.UnpackString(identifiersRef)) : false)
				{
					parts = ValueUtilities.SplitByString(ValueUtilities.UnpackString(identifiersRef), ListDelimiterValue, true);
					UniqueIdentifiers.Clear();
					if (parts != null)
					{
						for (int index = 0; index < parts.Length; index++)
						{
							UniqueIdentifiers.Add(parts[index]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Performs Get in the sink. The object type starts at 0, and the sink sets it and the
		/// status through FireReadObject.
		/// </summary>
		protected internal void tsbKMIPBuiltInGetObjectEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, ref short ObjectType, ref TElKeyMaterial Key, ref TElX509Certificate Cert, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				try
				{
					int[] typeRef = ValueUtilities.PackInt(0);
					int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireReadObject(ConnectionId, UniqueIdentifier, typeRef, statusRef);
					ObjectType = KmipValueConverter.ToShortCode(ValueUtilities.UnpackInt(typeRef));
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					// Only on status 0 is the object collected from whatever the sink stored with
					// SetClientKey or SetClientCert. A stored key is cloned, and a stored
					// certificate is cloned into a new object. Both slots are released in every
					// case.
					if (OperationStatus == 0)
					{
						CryptoKey2 keyEntry = KeyStore.GetKey(ConnectionId);
						if (keyEntry != null)
						{
							Key = keyEntry.NativeKey.Clone();
						}
						CertificateEntry certEntry = CertificateStore.GetValue(ConnectionId);
						if (certEntry != null)
						{
							Cert = new TElX509Certificate((TSBComponentBase)null);
							certEntry.NativeCertificate.Clone(Cert, true);
						}
					}
				}
				finally
				{
					KeyStore.Release(ConnectionId);
					CertificateStore.Release(ConnectionId);
				}
			}
		}

		/// <summary>
		/// Performs Destroy in the sink; only the status returns.
		/// </summary>
		protected internal void HandleRemoveObject(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireRemoveObject(ConnectionId, UniqueIdentifier, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Performs encryption in the sink. Mode and padding are passed as names, and the IV and
		/// correlation value are passed as text. The ciphertext is never parked beforehand: it
		/// comes only from what the sink stored with SetClientBytes during FireEncrypt, and the
		/// slot is cleared in finally.
		/// </summary>
		protected internal void tsbKMIPBuiltInEncryptEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, byte[] Data, bool InitIndicator, bool FinalIndicator, TSBSymmetricCryptoMode BlockCipherMode, int TagLength, TSBSymmetricCipherPadding PaddingMethod, bool RandomIV, ref byte[] IVCounterNonce, ref byte[] CorrelationValue, ref byte[] EncryptedData, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				try
				{
					int nonceLength = IVCounterNonce != null ? IVCounterNonce.Length : 0;
					string[] nonceRef = ValueUtilities.PackString(ValueUtilities.BytesToString(IVCounterNonce, 0, nonceLength));
					int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
					string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
					int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireEncrypt(ConnectionId, UniqueIdentifier, Data, InitIndicator, FinalIndicator, ModeConverter.GetSymmetricCryptoModeStr(BlockCipherMode), TagLength, ModeConverter.GetSymmetricCipherPaddingStr(PaddingMethod), RandomIV, nonceRef, correlationRef, statusRef);
					IVCounterNonce = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(nonceRef));
					CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					EncryptedData = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
			}
		}

		/// <summary>
		/// Performs decryption in the sink. The IV is passed as read-only text, and the plaintext
		/// is read from what the sink stored with SetClientBytes. The slot is cleared even if the
		/// sink throws.
		/// </summary>
		protected internal void tsbKMIPBuiltInDecryptEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, byte[] Data, byte[] IVCounterNonce, bool InitIndicator, bool FinalIndicator, TSBSymmetricCryptoMode BlockCipherMode, int TagLength, TSBSymmetricCipherPadding PaddingMethod, ref byte[] CorrelationValue, ref byte[] DecryptedData, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				try
				{
					int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
					string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
					int nonceLength = IVCounterNonce != null ? IVCounterNonce.Length : 0;
					EventSink.FireDecrypt(ConnectionId, UniqueIdentifier, Data, ValueUtilities.BytesToString(IVCounterNonce, 0, nonceLength), InitIndicator, FinalIndicator, ModeConverter.GetSymmetricCryptoModeStr(BlockCipherMode), TagLength, ModeConverter.GetSymmetricCipherPaddingStr(PaddingMethod), correlationRef, statusRef);
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
					DecryptedData = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
			}
		}

		/// <summary>
		/// Performs signing in the sink. The data travels as text and is written back, and the
		/// signature is taken from the DataBuffers slot that the sink fills.
		/// </summary>
		protected internal void HandleSign(object Sender, long ConnectionId, string UniqueIdentifier, int CryptographicAlgorithm, int DigitalSignatureAlgorithm, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, ref byte[] Data, ref byte[] SignatureData, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				try
				{
					int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					int dataLength = Data != null ? Data.Length : 0;
					string[] dataRef = ValueUtilities.PackString(ValueUtilities.BytesToString(Data, 0, dataLength));
					EventSink.FireSign(ConnectionId, UniqueIdentifier, CryptoHelpers.GetPublicKeyAlgorithmName(CryptographicAlgorithm), CryptoHelpers.GetHashAlgorithmName(DigitalSignatureAlgorithm), false, CorrelationValue, InitIndicator, FinalIndicator, dataRef, statusRef);
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					Data = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(dataRef));
					SignatureData = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
			}
		}

		/// <summary>
		/// Performs verification in the sink. The data and signature are passed as bytes, and the
		/// sink returns the verification result, which is converted back to the server's enum,
		/// along with the correlation value and status.
		/// </summary>
		protected internal void tsbKMIPBuiltInVerifyEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, int HashAlgorithm, byte[] Data, byte[] SignatureData, bool InitIndicator, bool FinalIndicator, ref byte[] CorrelationValue, ref TSBPublicKeyVerificationResult ValidationResult, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int correlationLength = CorrelationValue != null ? CorrelationValue.Length : 0;
				string[] correlationRef = ValueUtilities.PackString(ValueUtilities.BytesToString(CorrelationValue, 0, correlationLength));
				int[] resultRef = ValueUtilities.PackInt(ModeConverter.ValidationResult(ValidationResult));
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireVerify(ConnectionId, UniqueIdentifier, CryptoHelpers.GetHashAlgorithmName(HashAlgorithm), false, Data, SignatureData, InitIndicator, FinalIndicator, resultRef, correlationRef, statusRef);
				CorrelationValue = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(correlationRef));
				ValidationResult = ModeConverter.VerificationResult(ValueUtilities.UnpackInt(resultRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Performs rekeying in the sink. The offset and attribute text are passed, and the new
		/// identifier is returned.
		/// </summary>
		protected internal void HandleRekey(object Sender, long ConnectionId, string UniqueIdentifier, int Offset, string KeyAttributes, ref string NewUniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string[] newIdRef = ValueUtilities.PackString(NewUniqueIdentifier);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireReKey(ConnectionId, UniqueIdentifier, Offset, KeyAttributes, newIdRef, statusRef);
				NewUniqueIdentifier = ValueUtilities.UnpackString(newIdRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandleRekeyKeyPair(object Sender, long ConnectionId, string PrivateKeyUniqueIdentifier, int Offset, string KeyAttributes, ref string NewPublicKeyUniqueIdentifier, ref string NewPrivateKeyUniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string[] newPublicIdRef = ValueUtilities.PackString(NewPublicKeyUniqueIdentifier);
				string[] newPrivateIdRef = ValueUtilities.PackString(NewPrivateKeyUniqueIdentifier);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireRekeyKeyPair(ConnectionId, PrivateKeyUniqueIdentifier, Offset, KeyAttributes, newPublicIdRef, newPrivateIdRef, statusRef);
				NewPublicKeyUniqueIdentifier = ValueUtilities.UnpackString(newPublicIdRef);
				NewPrivateKeyUniqueIdentifier = ValueUtilities.UnpackString(newPrivateIdRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The certificate request object is not passed; the sink gets only the old identifier,
		/// offset and group.
		/// </summary>
		protected internal void tsbKMIPBuiltInReCertifyEventCallback(object Sender, long ConnectionId, string OldUniqueIdentifier, int Offset, TElCertificateRequest CertRequest, string ObjectGroup, ref string NewUniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string[] newIdRef = ValueUtilities.PackString(NewUniqueIdentifier);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireReCertify(ConnectionId, OldUniqueIdentifier, Offset, ObjectGroup, newIdRef, statusRef);
				NewUniqueIdentifier = ValueUtilities.UnpackString(newIdRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Performs key derivation in the sink. The source identifiers are joined as in the
		/// before-derive handler, and the IV and derivation data are passed as bytes.
		/// </summary>
		protected internal void tsbKMIPBuiltInDeriveKeyEventCallback(object Sender, long ConnectionId, short ObjectType, TElStringList UniqueIdentifiers, int DerivationMethod, byte[] InitializationVector, byte[] DerivationData, ref string NewUniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string identifiers;
				string[] newIdRef;
				int[] statusRef;
				if (UniqueIdentifiers != null ? UniqueIdentifiers.Count > 0 : false)
				{
					identifiers = UniqueIdentifiers[0];
					for (int index = 1; index < UniqueIdentifiers.Count; index++)
					{
						identifiers = string.Concat(identifiers, ListDelimiterValue, UniqueIdentifiers[index]);
					}
				}
				else
				{
					identifiers = "";
				}
				newIdRef = ValueUtilities.PackString(NewUniqueIdentifier);
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireDeriveKey(ConnectionId, KmipValueConverter.ToUsageFlags(ObjectType), identifiers, KmipValueConverter.GetKeyDerivationName(DerivationMethod), InitializationVector, DerivationData, newIdRef, statusRef);
				NewUniqueIdentifier = ValueUtilities.UnpackString(newIdRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The counter, current data, current response and status all round-trip, so the sink can
		/// update the usage counters the server keeps for the check.
		/// </summary>
		protected internal void HandleCheck(object Sender, long ConnectionId, string Username, ref long Counter, ref int CurrentData, ref int CurrentResponse, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				long[] counterRef = ValueUtilities.PackLong(Counter);
				int[] dataRef = ValueUtilities.PackInt(CurrentData);
				int[] responseRef = ValueUtilities.PackInt(CurrentResponse);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireCheck(ConnectionId, Username, counterRef, dataRef, responseRef, statusRef);
				Counter = ValueUtilities.UnpackLong(counterRef);
				CurrentData = ValueUtilities.UnpackInt(dataRef);
				CurrentResponse = ValueUtilities.UnpackInt(responseRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Asks the sink for each requested attribute name in order, with the value slot starting
		/// empty.
		/// </summary>
		protected internal void tsbKMIPBuiltInGetAttributesEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElStringList AttributeNames, TElKMIPAttributesList Attributes, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string attributeName;
				string attributeValue;
				string[] valueRef;
				int[] statusRef;
				TElKMIPAttribute attribute;
				int count = AttributeNames.Count;
				for (int index = 0; index < count; index++)
				{
					attributeName = AttributeNames[index];
					valueRef = ValueUtilities.PackString("");
					statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireReadAttribute(ConnectionId, UniqueIdentifier, attributeName, valueRef, statusRef);
					attributeValue = ValueUtilities.UnpackString(valueRef);
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					// On the first non-zero status the loop stops, so names after a failed one are
					// not queried. An empty value, or a null Attributes list, skips the add
					// without stopping the loop.
					if (OperationStatus == 0)
					{
						if ((!SBStrUtils.__Global.StringIsEmpty(attributeValue)) ? (Attributes != null) : false)
						{
							attribute = KmipValueConverter.GetAttribute(attributeName, attributeValue);
							if (attribute != null)
							{
								// Each attribute built from the sink's text is added to the
								// server's list, and then the local reference is passed to
								// DisposeAndNull.
								Attributes.Add(attribute);
								object disposable = attribute;
								ValueUtilities.DisposeAndNull(ref disposable);
								attribute = (TElKMIPAttribute)disposable;
							}
						}
					}
					else
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// The sink returns the attribute names as one string. On status 0 with non-empty text and
		/// a list present, CRLF line breaks are turned into semicolons before splitting. For
		/// example, "Name\r\nState" becomes "Name;State" and adds two names.
		/// </summary>
		protected internal void tsbKMIPSimpleServerGetAttributeListEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElStringList AttributeNameList, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string names;
				string[] parts;
				string[] namesRef = ValueUtilities.PackString("");
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireListAttributes(ConnectionId, UniqueIdentifier, namesRef, statusRef);
				names = ValueUtilities.UnpackString(namesRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				if (OperationStatus == 0)
				{
					if ((!ValueUtilities.IsNullOrEmptyString(names)) ? (AttributeNameList != null) : false)
					{
						names = SBStrUtils.__Global.StringReplace(names, "\r\n", new string(';', 1));
						parts = ValueUtilities.SplitByChar(names, ';', true);
						if (parts != null)
						{
							for (int index = 0; index < parts.Length; index++)
							{
								AttributeNameList.Add(parts[index]);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adding and modifying an attribute both go to the sink as the same set-attribute event,
		/// with the value converted to text by KmipValueConverter.GetAttributeValue.
		/// </summary>
		protected internal void tsbKMIPBuiltInAddAttributeEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireSetAttribute(ConnectionId, UniqueIdentifier, Attribute.Name, KmipValueConverter.GetAttributeValue(Attribute), statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void tsbKMIPBuiltInModifyAttributeEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireSetAttribute(ConnectionId, UniqueIdentifier, Attribute.Name, KmipValueConverter.GetAttributeValue(Attribute), statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The sink reports the deleted attribute's value as text. The server's Attribute is
		/// replaced only on status 0 with a non-empty value, and otherwise stays as the server
		/// passed it.
		/// </summary>
		protected internal void tsbKMIPSimpleServerDeleteAttributeEventCallback(object Sender, long ConnectionId, string UniqueIdentifier, string AttributeName, int AttributeIndex, ref TElKMIPAttribute Attribute, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string attributeValue;
				string[] valueRef = ValueUtilities.PackString("");
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireDeleteAttribute(ConnectionId, UniqueIdentifier, AttributeName, valueRef, statusRef);
				attributeValue = ValueUtilities.UnpackString(valueRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				if (OperationStatus == 0 && !SBStrUtils.__Global.StringIsEmpty(attributeValue))
				{
					Attribute = KmipValueConverter.GetAttribute(AttributeName, attributeValue);
				}
			}
		}

		/// <summary>
		/// Performs Obtain Lease in the sink, with the same date text round trip as the after-lease
		/// handler.
		/// </summary>
		protected internal void HandleObtainLease(object Sender, long ConnectionId, string UniqueIdentifier, ref int LeaseTime, ref DateTime LastChangeDate, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] leaseRef = ValueUtilities.PackInt(LeaseTime);
				string[] dateRef = ValueUtilities.PackString(ValueUtilities.FormatDateTime(LastChangeDate));
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireObtainLease(ConnectionId, UniqueIdentifier, leaseRef, dateRef, statusRef);
				LeaseTime = ValueUtilities.UnpackInt(leaseRef);
				LastChangeDate = ValueUtilities.ParseDateTime(ValueUtilities.UnpackString(dateRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The long usage limit is narrowed to int for the sink, so values outside the int range do
		/// not arrive intact.
		/// </summary>
		protected internal void HandleGetUsageAllocation(object Sender, long ConnectionId, string UID, long UsageLimit, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireGetUsageAllocation(ConnectionId, UID, (int)UsageLimit, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandleActivateObject(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireActivateObject(ConnectionId, UniqueIdentifier, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The revocation reason code is converted with KmipValueConverter.ToBitmask before
		/// reaching the sink, and the message is passed unchanged.
		/// </summary>
		protected internal void HandleRevokeObject(object Sender, long ConnectionId, string UniqueIdentifier, int RevocationReasonCode, string RevocationMessage, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireRevokeObject(ConnectionId, UniqueIdentifier, KmipValueConverter.ToBitmask(RevocationReasonCode), RevocationMessage, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandleArchiveObject(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireArchiveObject(ConnectionId, UniqueIdentifier, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandleRecoverObject(object Sender, long ConnectionId, string UniqueIdentifier, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireRecoverObject(ConnectionId, UniqueIdentifier, statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The identifiers are joined with ListDelimiterValue. Validity is converted to an int for
		/// the sink and back to the server's enum, which lets the sink set the chain's verdict.
		/// </summary>
		protected internal void tsbKMIPSimpleServerValidateEventCallback(object Sender, long ConnectionId, TElStringList UniqueIdentifiers, ref TSBCertificateValidity Validity, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				string identifiers;
				int[] validityRef;
				int[] statusRef;
				if (UniqueIdentifiers != null ? UniqueIdentifiers.Count > 0 : false)
				{
					identifiers = UniqueIdentifiers[0];
					for (int index = 1; index < UniqueIdentifiers.Count; index++)
					{
						identifiers = string.Concat(identifiers, ListDelimiterValue, UniqueIdentifiers[index]);
					}
				}
				else
				{
					identifiers = "";
				}
				validityRef = ValueUtilities.PackInt(CryptoHelpers.ConvertCertificateValidity(Validity));
				statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireValidateChain(ConnectionId, identifiers, validityRef, statusRef);
				Validity = CryptoHelpers.ConvertCertificateValidity(ValueUtilities.UnpackInt(validityRef));
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The asynchronous correlation value goes out as text, with null treated as empty. The
		/// cancellation result and status come back.
		/// </summary>
		protected internal void HandleCancel(object Sender, long ConnectionId, byte[] AsynchronousCorrelationValue, ref int CancellationResult, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] resultRef = ValueUtilities.PackInt(CancellationResult);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				int correlationLength = AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0;
				EventSink.FireCancel(ConnectionId, ValueUtilities.BytesToString(AsynchronousCorrelationValue, 0, correlationLength), resultRef, statusRef);
				CancellationResult = ValueUtilities.UnpackInt(resultRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		protected internal void HandlePoll(object Sender, long ConnectionId, byte[] AsynchronousCorrelationValue, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				int correlationLength = AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0;
				EventSink.FirePoll(ConnectionId, ValueUtilities.BytesToString(AsynchronousCorrelationValue, 0, correlationLength), statusRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Performs MAC computation in the sink through the hash event, with the key identifier and
		/// digest name. The MAC bytes come from the DataBuffers slot, and the data text is written
		/// back.
		/// </summary>
		protected internal void HandleMac(object Sender, long ConnectionId, string UniqueIdentifier, int CryptographicAlgorithm, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, ref byte[] Data, ref byte[] MACData, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				try
				{
					int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					int dataLength = Data != null ? Data.Length : 0;
					string[] dataRef = ValueUtilities.PackString(ValueUtilities.BytesToString(Data, 0, dataLength));
					EventSink.FireHash(ConnectionId, UniqueIdentifier, CryptoHelpers.GetDigestAlgorithmName(CryptographicAlgorithm), CorrelationValue, InitIndicator, FinalIndicator, dataRef, statusRef);
					Data = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(dataRef));
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					MACData = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
			}
		}

		/// <summary>
		/// Performs MAC verification in the sink. The sink may rewrite the data and sets Validity
		/// and the status.
		/// </summary>
		protected internal void HandleVerifyMac(object Sender, long ConnectionId, string UniqueIdentifier, int CryptographicAlgorithm, byte[] CorrelationValue, byte[] MACData, bool InitIndicator, bool FinalIndicator, ref byte[] Data, ref bool Validity, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int dataLength = Data != null ? Data.Length : 0;
				string[] dataRef = ValueUtilities.PackString(ValueUtilities.BytesToString(Data, 0, dataLength));
				bool[] validityRef;
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				validityRef = ValueUtilities.PackBool(Validity);
				EventSink.FireVerifyHash(ConnectionId, UniqueIdentifier, CryptoHelpers.GetDigestAlgorithmName(CryptographicAlgorithm), CorrelationValue, MACData, InitIndicator, FinalIndicator, validityRef, dataRef, statusRef);
				Data = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(dataRef));
				Validity = ValueUtilities.UnpackBool(validityRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// The sink is told only the requested length. The random bytes are read from the
		/// DataBuffers slot it filled with SetClientBytes, whatever status it returns.
		/// </summary>
		protected internal void HandleRngRetrieve(object Sender, long ConnectionId, int DataLength, ref byte[] Data, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				try
				{
					int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					EventSink.FireRNGGenerate(ConnectionId, DataLength, statusRef);
					Data = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
			}
		}

		/// <summary>
		/// The seed bytes are passed directly, and the sink may change the algorithm id as well as
		/// the status.
		/// </summary>
		protected internal void HandleRngSeed(object Sender, long ConnectionId, byte[] Data, ref int CryptographicAlgorithm, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				int[] algorithmRef = ValueUtilities.PackInt(CryptographicAlgorithm);
				int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
				EventSink.FireRNGSeed(ConnectionId, Data, algorithmRef, statusRef);
				CryptographicAlgorithm = ValueUtilities.UnpackInt(algorithmRef);
				OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
			}
		}

		/// <summary>
		/// Performs hashing in the sink with an empty identifier. The hash bytes come from the
		/// DataBuffers slot, and the data text is written back.
		/// </summary>
		protected internal void HandleHash(object Sender, long ConnectionId, int CryptographicAlgorithm, byte[] CorrelationValue, bool InitIndicator, bool FinalIndicator, ref byte[] Data, ref byte[] DataHash, ref int OperationStatus)
		{
			if (EventSink != null)
			{
				try
				{
					int[] statusRef = ValueUtilities.PackInt(StreamUtils.MapOperationState(OperationStatus));
					int dataLength = Data != null ? Data.Length : 0;
					string[] dataRef = ValueUtilities.PackString(ValueUtilities.BytesToString(Data, 0, dataLength));
					EventSink.FireHash(ConnectionId, "", CryptoHelpers.GetHashAlgorithmName(CryptographicAlgorithm), CorrelationValue, InitIndicator, FinalIndicator, dataRef, statusRef);
					Data = ValueUtilities.StringToBytes(ValueUtilities.UnpackString(dataRef));
					OperationStatus = StreamUtils.MapResultCode(ValueUtilities.UnpackInt(statusRef));
					DataHash = SBBufferUtils.__Global.CloneArray(DataBuffers.GetArray(ConnectionId, ""));
				}
				finally
				{
					DataBuffers.RemoveEntries(ConnectionId, "");
				}
			}
		}

		/// <summary>
		/// These read and write pairs for HTTP use, host and read-only mode go straight to FServer,
		/// so they take effect on the current instance only and are lost when InitializeServer
		/// replaces it.
		/// </summary>
		public bool ReadUseHttp()
		{
			bool value = FServer.UseHTTP;
			return value;
		}

		public void WriteUseHttp(bool value)
		{
			FServer.UseHTTP = value;
		}

		public string ReadHost()
		{
			string value = FServer.Host;
			return value;
		}

		public void WriteHost(string value)
		{
			FServer.Host = value;
		}

		/// <summary>
		/// Port and ServerKeyName are kept on the component rather than the server, so they survive
		/// a reset only until InitializeServer restores their defaults.
		/// </summary>
		public int ReadListenPort()
		{
			int value = Port;
			return value;
		}

		public void WriteListenPort(int value)
		{
			Port = value;
		}

		public string ReadServerKeyName()
		{
			string value = ServerKeyName;
			return value;
		}

		public void WriteServerKeyName(string value)
		{
			ServerKeyName = value;
		}

		public bool ReadReadOnlyFlag()
		{
			bool value = FServer.ReadOnly;
			return value;
		}

		public void WriteReadOnlyFlag(bool value)
		{
			FServer.ReadOnly = value;
		}

		public UserCollection ReadActiveUsers()
		{
			UserCollection value = ActiveUserRepository;
			return value;
		}

		/// <summary>
		/// Assigning the collection that is already active does nothing. Any other non-null value
		/// is copied into the internal UserRepository, which becomes the active one. Null clears
		/// the internal collection and leaves ActiveUsers null.
		/// </summary>
		public void WriteActiveUsers(UserCollection value)
		{
			if ((object)value != (object)ActiveUserRepository)
			{
				if (StreamUtils.IsNotNull(value))
				{
					UserRepository.CopyFrom((ObjectCollection)value);
					ActiveUserRepository = UserRepository;
				}
				else
				{
					UserRepository.Clear();
					ActiveUserRepository = null;
				}
			}
		}

		public CertificateEntry ReadCaCertificate()
		{
			CertificateEntry value = CaCertificateHolder;
			return value;
		}

		/// <summary>
		/// The reference check lets re-assigning the current holder pass without disposing it.
		/// Otherwise the old entry is disposed and the field forced to null in finally, and a
		/// non-null value is copied into a fresh entry, so the caller keeps ownership of its own
		/// object.
		/// </summary>
		public void WriteCaCertificate(CertificateEntry value)
		{
			if ((object)value != (object)CaCertificateHolder)
			{
				if (CaCertificateHolder != null)
				{
					try
					{
						object disposable = CaCertificateHolder;
						ValueUtilities.DisposeAndNull(ref disposable);
						CaCertificateHolder = (CertificateEntry)disposable;
					}
					finally
					{
						CaCertificateHolder = null;
					}
				}
				if (StreamUtils.IsNotNull(value))
				{
					CaCertificateHolder = new CertificateEntry();
					CaCertificateHolder.CopyFrom((CloneableItem)value);
				}
			}
		}

		public CertificateList2 ReadTrustedStore()
		{
			CertificateList2 value = ActiveTrustedStore;
			return value;
		}

		/// <summary>
		/// Same copy-in rule as ActiveUsers: the trusted list always ends up in the internal
		/// TrustedCertificateStore, which Start copies into the server's native storage.
		/// </summary>
		public void WriteTrustedStore(CertificateList2 value)
		{
			if ((object)value != (object)ActiveTrustedStore)
			{
				if (StreamUtils.IsNotNull(value))
				{
					TrustedCertificateStore.CopyFrom((ObjectCollection)value);
					ActiveTrustedStore = TrustedCertificateStore;
				}
				else
				{
					TrustedCertificateStore.Clear();
					ActiveTrustedStore = null;
				}
			}
		}

		public CertificateEntry ReadClientCertificate()
		{
			CertificateEntry value = ClientCertificateHolder;
			return value;
		}

		/// <summary>
		/// Same dispose-then-copy rule as WriteCaCertificate, applied to the client certificate
		/// holder.
		/// </summary>
		public void WriteClientCertificate(CertificateEntry value)
		{
			if ((object)value != (object)ClientCertificateHolder)
			{
				if (ClientCertificateHolder != null)
				{
					try
					{
						object disposable = ClientCertificateHolder;
						ValueUtilities.DisposeAndNull(ref disposable);
						ClientCertificateHolder = (CertificateEntry)disposable;
					}
					finally
					{
						ClientCertificateHolder = null;
					}
				}
				if (StreamUtils.IsNotNull(value))
				{
					ClientCertificateHolder = new CertificateEntry();
					ClientCertificateHolder.CopyFrom((CloneableItem)value);
				}
			}
		}

		public CryptoKey2 ReadClientKey()
		{
			CryptoKey2 value = ClientKeyHolder;
			return value;
		}

		/// <summary>
		/// Same dispose-then-copy rule, applied to the client key holder.
		/// </summary>
		public void WriteClientKey(CryptoKey2 value)
		{
			if ((object)value != (object)ClientKeyHolder)
			{
				if (ClientKeyHolder != null)
				{
					try
					{
						object disposable = ClientKeyHolder;
						ValueUtilities.DisposeAndNull(ref disposable);
						ClientKeyHolder = (CryptoKey2)disposable;
					}
					finally
					{
						ClientKeyHolder = null;
					}
				}
				if (StreamUtils.IsNotNull(value))
				{
					ClientKeyHolder = new CryptoKey2();
					ClientKeyHolder.CopyFrom((CloneableItem)value);
				}
			}
		}

		public SocketSettingsStore ReadServerOptions()
		{
			SocketSettingsStore value = ServerOptionsStore;
			return value;
		}

		public TlsSettingsData ReadTlsSettings()
		{
			TlsSettingsData value = TlsSettingsStore;
			return value;
		}

		public ExternalCryptoSettings ReadCryptoProvider()
		{
			ExternalCryptoSettings value = CryptoProviderStore;
			return value;
		}

		public bool CheckActive()
		{
			bool value = FServer.Active;
			return value;
		}

		/// <summary>
		/// Reports the port the live server bound, which can differ from ListenPort when the
		/// configured port lets the server choose.
		/// </summary>
		public int ReadBoundPort()
		{
			int value = FServer.BoundPort;
			return value;
		}

		public ConnectionInfoCore ReadPinnedClient()
		{
			ConnectionInfoCore value = PinnedClientStore;
			return value;
		}

		public CertificateList2 ReadPinnedCertificates()
		{
			CertificateList2 value = PinnedCertificateStore;
			return value;
		}

		public string ReadAuthRealm()
		{
			string value = FServer.AuthRealm;
			return value;
		}

		public void WriteAuthRealm(string value)
		{
			FServer.AuthRealm = value;
		}

		public bool ReadAllowKeepAlive()
		{
			bool value = FServer.AllowKeepAlive;
			return value;
		}

		public void WriteAllowKeepAlive(bool value)
		{
			FServer.AllowKeepAlive = value;
		}

		/// <summary>
		/// Packs the two server flags into bits: 1 for basic and 2 for digest. For example, both
		/// enabled gives 3 and digest alone gives 2.
		/// </summary>
		public int ReadAuthMethods()
		{
			int methods = 0;
			if (FServer.AuthBasic)
			{
				methods |= 1;
			}
			if (FServer.AuthDigest)
			{
				methods |= 2;
			}
			return methods;
		}

		/// <summary>
		/// Unpacks the same bits. A value of 3 turns both methods on and 0 turns both off; other
		/// bits are ignored.
		/// </summary>
		public void WriteAuthMethods(int value)
		{
			FServer.AuthBasic = ((value & 1) == 1);
			FServer.AuthDigest = ((value & 2) == 2);
		}

		public bool ReadUseChunkedTransfer()
		{
			bool value = FServer.UseChunkedTransfer;
			return value;
		}

		public void WriteUseChunkedTransfer(bool value)
		{
			FServer.UseChunkedTransfer = value;
		}

		public bool ReadUseCompression()
		{
			bool value = FServer.UseCompression;
			return value;
		}

		public void WriteUseCompression(bool value)
		{
			FServer.UseCompression = value;
		}

		public int ReadCompressionLevel()
		{
			int value = FServer.CompressionLevel;
			return value;
		}

		public void WriteCompressionLevel(int value)
		{
			FServer.CompressionLevel = value;
		}

		public int ReadSessionTimeout()
		{
			int value = FServer.SessionTimeout;
			return value;
		}

		public void WriteSessionTimeout(int value)
		{
			FServer.SessionTimeout = value;
		}

		public int ReadHandshakeTimeout()
		{
			int value = FServer.HandshakeTimeout;
			return value;
		}

		public void WriteHandshakeTimeout(int value)
		{
			FServer.HandshakeTimeout = value;
		}

		/// <summary>
		/// Serves the component-specific config names, matched ignoring case, and formats each
		/// value through the shared converter. Unknown names fall back to the base class.
		/// </summary>
		protected internal override string GetConfig(string Name)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(Name, "MajorProtocolVersion"))
			{
				result = GetConverter().FormatLong(ProtocolMajor);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "MinorProtocolVersion"))
			{
				result = GetConverter().FormatLong(ProtocolMinor);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthRealm"))
			{
				result = GetConverter().FormatString(ReadAuthRealm());
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AllowKeepAlive"))
			{
				result = GetConverter().FormatBool(ReadAllowKeepAlive());
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthBasic"))
			{
				result = GetConverter().FormatBool(FServer.AuthBasic);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthDigest"))
			{
				result = GetConverter().FormatBool(FServer.AuthDigest);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AllowOptionsResponseWithoutAuth"))
			{
				result = GetConverter().FormatBool(FServer.AllowOptionsResponseWithoutAuth);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "UseChunkedTransfer"))
			{
				result = GetConverter().FormatBool(ReadUseChunkedTransfer());
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "UseCompression"))
			{
				result = GetConverter().FormatBool(ReadUseCompression());
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthDigestExpire"))
			{
				result = GetConverter().FormatLong(FServer.AuthDigestExpire);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "CompressionLevel"))
			{
				result = GetConverter().FormatLong(ReadCompressionLevel());
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "DualStack"))
			{
				result = GetConverter().FormatBool(DualStackEnabled);
			}
			else
			{
				result = base.GetConfig(Name);
			}
			return result;
		}

		/// <summary>
		/// Parses each known config name into its field or server property. Protocol versions and
		/// DualStack land on component fields read at Start, while the auth, keep-alive, chunking
		/// and compression values go straight to the current server.
		/// </summary>
		protected internal override void SetConfig(string Name, string Value)
		{
			if (ValueUtilities.EqualsIgnoreCase(Name, "MajorProtocolVersion"))
			{
				ProtocolMajor = GetConverter().ParseIntValue(Value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "MinorProtocolVersion"))
			{
				ProtocolMinor = GetConverter().ParseIntValue(Value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthRealm"))
			{
				WriteAuthRealm(GetConverter().FormatRaw(Value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AllowKeepAlive"))
			{
				WriteAllowKeepAlive(GetConverter().ParseBoolValue(Value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthBasic"))
			{
				FServer.AuthBasic = GetConverter().ParseBoolValue(Value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthDigest"))
			{
				FServer.AuthDigest = GetConverter().ParseBoolValue(Value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AllowOptionsResponseWithoutAuth"))
			{
				FServer.AllowOptionsResponseWithoutAuth = GetConverter().ParseBoolValue(Value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "UseChunkedTransfer"))
			{
				WriteUseChunkedTransfer(GetConverter().ParseBoolValue(Value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "UseCompression"))
			{
				WriteUseCompression(GetConverter().ParseBoolValue(Value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "AuthDigestExpire"))
			{
				FServer.AuthDigestExpire = GetConverter().ParseIntValue(Value);
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "CompressionLevel"))
			{
				WriteCompressionLevel(GetConverter().ParseIntValue(Value));
			}
			else if (ValueUtilities.EqualsIgnoreCase(Name, "DualStack"))
			{
				DualStackEnabled = GetConverter().ParseBoolValue(Value);
			}
			else
			{
				base.SetConfig(Name, Value);
			}
		}

		/// <summary>
		/// A state reset rebuilds the whole server through InitializeServer after the base reset,
		/// discarding its subscriptions, settings and cached objects.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			InitializeServer();
		}

		/// <summary>
		/// The owner becomes the event sink only if it implements IKmipEvents. Every store is
		/// created before InitializeServer because that method clears them. FServer starts null, so
		/// the first InitializeServer has nothing to dispose.
		/// </summary>
		public KmipServerComponent(object Owner, object Parent) : base(Owner, Parent)
		{
			if (Owner is IKmipEvents)
			{
				EventSink = (IKmipEvents)Owner;
			}
			FServer = null;
			FSessionPool = new TElSessionPool();
			FNativeServerCertificates = new TElMemoryCertStorage((TSBComponentBase)null);
			TrustedCertificateStore = new CertificateList2();
			ActiveTrustedStore = TrustedCertificateStore;
			CertificateStore = new ObjectCache();
			KeyStore = new KeyCache();
			DataBuffers = new ArrayCache();
			UserRepository = new UserCollection();
			ActiveUserRepository = UserRepository;
			PinnedCertificateStore = new CertificateList2();
			CryptoProviderStore = new ExternalCryptoSettings();
			ServerOptionsStore = new SocketSettingsStore();
			TlsSettingsStore = new TlsSettingsData();
			ClientCertificateHolder = null;
			ClientKeyHolder = null;
			CaCertificateHolder = null;
			PinnedClientStore = null;
			InitializeServer();
			// Called last, after the server and stores exist.
			RetrieverRegistrar.GetInstance().EnsureInitialized();
		}

		/// <summary>
		/// Disposes the caches, user and certificate stores, session pool, server, settings holders
		/// and pins, leaving each field as DisposeAndNull returns it.
		/// </summary>
		public override void DisposeManaged()
		{
			base.DisposeManaged();
			object disposable = DataBuffers;
			ValueUtilities.DisposeAndNull(ref disposable);
			DataBuffers = (ArrayCache)disposable;
			disposable = KeyStore;
			ValueUtilities.DisposeAndNull(ref disposable);
			KeyStore = (KeyCache)disposable;
			disposable = CertificateStore;
			ValueUtilities.DisposeAndNull(ref disposable);
			CertificateStore = (ObjectCache)disposable;
			disposable = UserRepository;
			ValueUtilities.DisposeAndNull(ref disposable);
			UserRepository = (UserCollection)disposable;
			disposable = FNativeServerCertificates;
			ValueUtilities.DisposeAndNull(ref disposable);
			FNativeServerCertificates = (TElMemoryCertStorage)disposable;
			disposable = TrustedCertificateStore;
			ValueUtilities.DisposeAndNull(ref disposable);
			TrustedCertificateStore = (CertificateList2)disposable;
			disposable = FSessionPool;
			ValueUtilities.DisposeAndNull(ref disposable);
			FSessionPool = (TElSessionPool)disposable;
			disposable = FServer;
			ValueUtilities.DisposeAndNull(ref disposable);
			FServer = (TElKMIPSimpleServer)disposable;
			disposable = ServerOptionsStore;
			ValueUtilities.DisposeAndNull(ref disposable);
			ServerOptionsStore = (SocketSettingsStore)disposable;
			disposable = TlsSettingsStore;
			ValueUtilities.DisposeAndNull(ref disposable);
			TlsSettingsStore = (TlsSettingsData)disposable;
			disposable = CryptoProviderStore;
			ValueUtilities.DisposeAndNull(ref disposable);
			CryptoProviderStore = (ExternalCryptoSettings)disposable;
			disposable = PinnedClientStore;
			ValueUtilities.DisposeAndNull(ref disposable);
			PinnedClientStore = (ConnectionInfoCore)disposable;
			disposable = PinnedCertificateStore;
			ValueUtilities.DisposeAndNull(ref disposable);
			PinnedCertificateStore = (CertificateList2)disposable;
		}

		/// <summary>
		/// Registration goes through the shared factory instance, which also serves as this
		/// component's value converter.
		/// </summary>
		public static void RegisterComponent()
		{
			RegisterDefinition(KmipServerComponent.KmipServerComponentFactory.Instance28);
		}

		public static void UnregisterComponent()
		{
			UnregisterDefinition(KmipServerComponent.KmipServerComponentFactory.Instance28);
		}

		/// <summary>
		/// Fails if the server is already listening. Otherwise, in order, it applies socket and TLS
		/// settings, dual stack and the session pool, refuses crypto provider builds 3 and 4, sets
		/// the CA certificate, copies the trusted list into native storage, initializes the server
		/// with name and version, and starts listening on Port.
		/// </summary>
		[MethodInfoAttribute("Start")]
		public void Start()
		{
			if (FServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is already in active state");
			}
			KmipValueConverter.ApplySettings(FServer, ServerOptions, TlsSettings);
			FServer.DualStack = DualStackEnabled;
			if (TlsSettingsStore.UseSessionResumption)
			{
				FServer.SessionPool = FSessionPool;
			}
			else
			{
				FServer.SessionPool = null;
			}
			// This check runs after the settings above have already been applied to the server,
			// but before any certificate is attached or the server starts listening.
			if (ReadCryptoProvider().Build == 3 || ReadCryptoProvider().Build == 4)
			{
				ValueUtilities.ThrowWithCode(1048577, "Unsupported external crypto mode");
			}
			if (CaCertificateHolder != null)
			{
				FServer.CACertificate = CaCertificateHolder.NativeCertificate;
			}
			else
			{
				FServer.CACertificate = null;
			}
			// The trusted list is copied into the native storage at every Start, which works
			// because Stop and InitializeServer clear that storage.
			StorageCopier.CopyCertificates(TrustedCertificateStore, (TElCustomCertStorage)FNativeServerCertificates, true);
			FServer.CertStorage = FNativeServerCertificates;
			// InitServer receives ServerKeyName and the configured protocol version just before
			// Start binds the port.
			FServer.InitServer(ServerKeyName, ProtocolMajor, ProtocolMinor, null);
			FServer.Start(Port);
		}

		/// <summary>
		/// Stops only an active server, after raising the intercept for it. A failure is rethrown
		/// with a stop message. The native certificate storage is cleared in every case, including
		/// when the server was not active.
		/// </summary>
		[MethodInfoAttribute("Stop")]
		public void Stop()
		{
			try
			{
				if (FServer.Active)
				{
					try
					{
						RaiseIntercept(
							0,
							"CKMIPServer.BeforeStopServer.KMIPServer",
							FServer);
						FServer.Stop();
					}
					catch (Exception error)
					{
						StreamUtils.ThrowWithMessage(
							error,
							"Failed to stop the server");
					}
				}
			}
			finally
			{
				FNativeServerCertificates.Clear();
			}
		}

		/// <summary>
		/// Points ClientCertificate at the entry that CertificateStore holds for the connection.
		/// This is how a sink reads the certificate a handler parked there during its event.
		/// </summary>
		[MethodInfoAttribute("GetClientCert")]
		public void GetClientCert(long ConnectionId)
		{
			ClientCertificateHolder = CertificateStore.GetValue(ConnectionId);
		}

		/// <summary>
		/// Stores the current ClientCertificate, which may be null, in the connection's slot. The
		/// handler that fired the event reads it back after the sink returns.
		/// </summary>
		[MethodInfoAttribute("SetClientCert")]
		public void SetClientCert(long ConnectionId)
		{
			CertificateStore.SetValue(ConnectionId, ClientCertificateHolder);
		}

		/// <summary>
		/// Points ClientKey at the key KeyStore holds for the connection, which is the key a
		/// handler parked for the current event.
		/// </summary>
		[MethodInfoAttribute("GetClientKey")]
		public void GetClientKey(long ConnectionId)
		{
			ClientKeyHolder = KeyStore.GetKey(ConnectionId);
		}

		/// <summary>
		/// Stores the current ClientKey in the connection's slot for the handler to read back once
		/// the sink returns.
		/// </summary>
		[MethodInfoAttribute("SetClientKey")]
		public void SetClientKey(long ConnectionId)
		{
			KeyStore.Store(ConnectionId, ClientKeyHolder);
		}

		/// <summary>
		/// Replaces the connection's byte buffer. The handlers that clone their output from
		/// DataBuffers pick it up after the sink returns, for example the encrypted data, hash or
		/// random bytes.
		/// </summary>
		[MethodInfoAttribute("SetClientBytes")]
		public void SetClientBytes(long ConnectionId, byte[] Data)
		{
			DataBuffers.RemoveEntries(ConnectionId, "");
			DataBuffers.StoreArray(ConnectionId, "", Data);
		}

		/// <summary>
		/// Requires a listening server and wraps any failure in a message.
		/// </summary>
		[MethodInfoAttribute("GetRequestHeader")]
		public string GetRequestHeader(long ConnectionId, string HeaderName)
		{
			if (!FServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}
			string headerValue = default(string);
			try
			{
				headerValue = FServer.GetRequestHeader(ConnectionId, HeaderName);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to read the request data");
			}
			return headerValue;
		}

		/// <summary>
		/// Unlike the request-side accessors, this one does not check that the server is active
		/// before asking it.
		/// </summary>
		[MethodInfoAttribute("GetResponseHeader")]
		public string GetResponseHeader(long ConnectionId, string HeaderName)
		{
			string headerValue = default(string);
			try
			{
				headerValue = FServer.GetResponseHeader(ConnectionId, HeaderName);
			}
			catch (Exception error)
			{
				StreamUtils.ThrowWithMessage(error, "Failed to read the response data");
			}
			return headerValue;
		}

		/// <summary>
		/// Requires a listening server. On failure the exception is rethrown with a message, so
		/// false is returned only when the server itself reports failure.
		/// </summary>
		[MethodInfoAttribute("SetResponseHeader")]
		public bool SetResponseHeader(long ConnectionId, string HeaderName, string HeaderValue)
		{
			if (!FServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}
			bool success;
			try
			{
				success = FServer.SetResponseHeader(ConnectionId, HeaderName, HeaderValue);
			}
			catch (Exception error)
			{
				success = false;
				StreamUtils.ThrowWithMessage(error, "Failed to read the request data");
			}
			return success;
		}

		/// <summary>
		/// Rejects null or empty input before the server sees it, then returns whatever the server
		/// produces for the request on that connection.
		/// </summary>
		[MethodInfoAttribute("ProcessGenericRequest")]
		public byte[] ProcessGenericRequest(long ConnectionId, byte[] Data)
		{
			int dataLength;
			if (Data != null)
			{
				dataLength = Data.Length;
			}
			else
			{
				dataLength = 0;
			}
			if (dataLength == 0)
			{
				ValueUtilities.ThrowWithCode(1048577, "No input data");
			}
			byte[] response = FServer.ProcessGenericRequest(ConnectionId, Data);
			return response;
		}

		/// <summary>
		/// Lists clients one per line, each followed by CRLF. Two clients A and B give
		/// "A\r\nB\r\n", and no clients give "". The temporary list is disposed even if listing
		/// throws.
		/// </summary>
		[MethodInfoAttribute("ListClients")]
		public string ListClients()
		{
			TElStringList clients;
			string result = "";
			clients = new TElStringList();
			try
			{
				FServer.ListClients(clients);
				for (int index = 0; index < clients.Count; index++)
				{
					result = string.Concat(result, clients[index], "\r\n");
				}
			}
			finally
			{
				object disposable = clients;
				ValueUtilities.DisposeAndNull(ref disposable);
				clients = (TElStringList)disposable;
			}
			return result;
		}

		/// <summary>
		/// Captures one connection's details and certificate chain so they stay readable after the
		/// client leaves. The temporary info and storage are disposed in finally.
		/// </summary>
		[MethodInfoAttribute("PinClient")]
		public void PinClient(long ConnectionId)
		{
			if (!FServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}
			TElSimpleSSLServerConnectionInfo connectionInfo = new TElSimpleSSLServerConnectionInfo();
			TElMemoryCertStorage certificates = new TElMemoryCertStorage();
			TElX509Certificate certificate;
			CertificateEntry entry;
			byte[] encoded;
			object disposable;
			try
			{
				// Connection info is fetched before anything is replaced, so a failure here keeps
				// the previous pin and certificates.
				FServer.GetConnectionInfo((int)ConnectionId, connectionInfo, certificates);
				if (PinnedClientStore != null)
				{
					disposable = PinnedClientStore;
					ValueUtilities.DisposeAndNull(ref disposable);
					PinnedClientStore = (ConnectionInfoCore)disposable;
				}
				PinnedClientStore = new ConnectionInfoCore(ConnectionId, connectionInfo.Address, connectionInfo.Port);
				PinnedClientStore.Load(connectionInfo.ConnectionInfo);
				// The pinned certificates are rebuilt from scratch. Each is saved to a buffer and
				// wrapped in a new entry that the list takes by reference.
				PinnedCertificateStore.Clear();
				int count = certificates.Count;
				for (int index = 0; index < count; index++)
				{
					certificate = certificates[index];
					encoded = certificate.SaveToBuffer("", 1);
					int encodedLength = encoded != null ? encoded.Length : 0;
					entry = new CertificateEntry(encoded, 0, encodedLength);
					PinnedCertificateStore.AppendReference(entry);
				}
			}
			finally
			{
				disposable = certificates;
				ValueUtilities.DisposeAndNull(ref disposable);
				certificates = (TElMemoryCertStorage)disposable;
				disposable = connectionInfo;
				ValueUtilities.DisposeAndNull(ref disposable);
				connectionInfo = (TElSimpleSSLServerConnectionInfo)disposable;
			}
		}

		/// <summary>
		/// Requires a listening server. HardClose is passed through, and the long id is narrowed to
		/// int for the server call.
		/// </summary>
		[MethodInfoAttribute("DropClient")]
		public bool DropClient(long ConnectionId, bool HardClose)
		{
			if (!FServer.Active)
			{
				ValueUtilities.ThrowWithCode(1048579, "The server is not active");
			}
			bool success;
			try
			{
				success = FServer.CloseClient((int)ConnectionId, HardClose);
			}
			catch (Exception error)
			{
				success = false;
				StreamUtils.ThrowWithMessage(error, "Disconnect failed");
			}
			return success;
		}

		public void ReservedHook()
		{
		}

		/// <summary>
		/// The properties below wrap the Read and Write methods above. Those going to FServer act
		/// on the live server, while those backed by fields wait for Start.
		/// </summary>
		public bool UseHttp
		{
			get
			{
				return ReadUseHttp();
			}
			set
			{
				WriteUseHttp(value);
			}
		}

		public string Host4
		{
			get
			{
				return ReadHost();
			}
			set
			{
				WriteHost(value);
			}
		}

		public int ListenPort
		{
			get
			{
				return ReadListenPort();
			}
			set
			{
				WriteListenPort(value);
			}
		}

		/// <summary>
		/// Exposes ServerKeyName, which Start passes to InitServer and which the Reject translation
		/// in the before-handlers consults.
		/// </summary>
		public string ServerName
		{
			get
			{
				return ReadServerKeyName();
			}
			set
			{
				WriteServerKeyName(value);
			}
		}

		public bool ReadOnly
		{
			get
			{
				return ReadReadOnlyFlag();
			}
			set
			{
				WriteReadOnlyFlag(value);
			}
		}

		/// <summary>
		/// Reads return the internal collection, never the instance the caller assigned.
		/// </summary>
		public UserCollection ActiveUsers
		{
			get
			{
				return ReadActiveUsers();
			}
			set
			{
				WriteActiveUsers(value);
			}
		}

		public CertificateEntry CaCertificate
		{
			get
			{
				return ReadCaCertificate();
			}
			set
			{
				WriteCaCertificate(value);
			}
		}

		public CertificateList2 TrustedStore
		{
			get
			{
				return ReadTrustedStore();
			}
			set
			{
				WriteTrustedStore(value);
			}
		}

		public CertificateEntry ClientCertificate
		{
			get
			{
				return ReadClientCertificate();
			}
			set
			{
				WriteClientCertificate(value);
			}
		}

		public CryptoKey2 ClientKey
		{
			get
			{
				return ReadClientKey();
			}
			set
			{
				WriteClientKey(value);
			}
		}

		/// <summary>
		/// Read-only holders that are changed in place; Start applies them to the server.
		/// </summary>
		public SocketSettingsStore ServerOptions
		{
			get
			{
				return ReadServerOptions();
			}
		}

		public TlsSettingsData TlsSettings
		{
			get
			{
				return ReadTlsSettings();
			}
		}

		public ExternalCryptoSettings CryptoProvider
		{
			get
			{
				return ReadCryptoProvider();
			}
		}

		/// <summary>
		/// Reflects the current server instance, so it reads false after a reset until Start runs
		/// again.
		/// </summary>
		public bool IsActive
		{
			get
			{
				return CheckActive();
			}
		}

		public int BoundPort
		{
			get
			{
				return ReadBoundPort();
			}
		}

		public ConnectionInfoCore PinnedClient
		{
			get
			{
				return ReadPinnedClient();
			}
		}

		public CertificateList2 PinnedCertificates
		{
			get
			{
				return ReadPinnedCertificates();
			}
		}

		/// <summary>
		/// The factory singleton doubles as this component's value converter for every config parse
		/// and format.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return KmipServerComponent.KmipServerComponentFactory.Instance28;
		}

		/// <summary>
		/// Calls Open2 on the shared ProviderSettings factory; the definition argument is not read.
		/// </summary>
		public static void RegisterDefinition(ComponentBase.ValueConverter definition)
		{
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterDefinition(ComponentBase.ValueConverter definition)
		{
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Creates the component through CreateComponent and supplies the shared converter instance
		/// used by GetConverter.
		/// </summary>
		public class KmipServerComponentFactory : ProviderSettings.ProviderFactory
		{
			public static readonly KmipServerComponent.KmipServerComponentFactory Instance28;

			protected internal KmipServerComponentFactory()
			{
			}

			/// <summary>
			/// The singleton is created once by the static constructor, before any member of the
			/// factory is first used.
			/// </summary>
			static KmipServerComponentFactory()
			{
				Instance28 = new KmipServerComponent.KmipServerComponentFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(KmipServerComponent);
			}

			public override object CreateComponent(object owner, object parent)
			{
				return new KmipServerComponent(owner, parent);
			}

			/// <summary>
			/// Open2 and Close2 route back to the component's static register and unregister
			/// methods, passing this factory.
			/// </summary>
			public override void Open2()
			{
				KmipServerComponent.RegisterDefinition(this);
			}

			public override void Close2()
			{
				KmipServerComponent.UnregisterDefinition(this);
			}
		}
	}
}

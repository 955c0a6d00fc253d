using System;
using SBUtils;
using SBBaseClasses;
using SBSocket;
using SBSSLCommon;
using SBSSLServer;
using SBTCPServer;
using SBHTTPSServer;
using SBX509;
using SBKMIPServerTransports;
using SBKMIPBuiltInServer;

// Written from their callers: the fields, transport creation and request/response/error hooks of
// TElKMIPSimpleServer that its first-commit parts use and no file of the tree declares. The event fields are those the
// class's own `event` accessors add to and remove from; the transport's events are forwarded to them.
namespace SBKMIPSimpleServer
{
	public partial class TElKMIPSimpleServer
	{
		protected internal TElKMIPTLSServerTransport FKMIPTransport;
		protected internal TElKMIPSavingSignList FSavingSignList;
		protected internal TElKMIPSavingHashList FSavingHashList;
		protected internal bool FUseHTTP;
		protected internal string FAuthRealm;
		protected internal bool FAllowKeepAlive;
		protected internal bool FAuthBasic;
		protected internal bool FAuthDigest;
		protected internal int FAuthDigestExpire;
		protected internal bool FAllowWebSockets;
		protected internal bool FAllowCustomRequests;
		protected internal bool FAllowOptionsResponseWithoutAuth;
		protected internal bool FUseChunkedTransfer;
		protected internal bool FUseCompression;
		protected internal int FCompressionLevel;
		protected internal TSBSimpleHTTPSServerAuthAttemptEvent FOnAuthAttempt;
		protected internal TSBSimpleHTTPSServerPreparedHeadersEvent FOnPreparedHeaders;
		protected internal TSBRenegotiationStartEvent FOnRenegotiationStart;
		protected internal TSBOpenConnectionEvent FOnOpenConnection;
		protected internal TSBCloseConnectionEvent FOnCloseConnection;
		protected internal TSBTCPServerInternalExceptionEvent FOnException;
		protected internal TSBServerKeyNeededEvent FOnKeyNeeded;
		protected internal TSBExtensionsReceivedEvent FOnExtensionsReceived;
		protected internal TSBExtensionsPreparedEvent FOnExtensionsPrepared;
		protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal TSBTCPServerAcceptEvent FOnAccept;
		protected internal TSBTCPServerConnectEvent FOnConnect;
		protected internal TSBTCPServerDisconnectEvent FOnDisconnect;
		protected internal TSBTCPServerListeningStartedEvent FOnListeningStarted;
		protected internal TSBTCPServerListeningStoppedEvent FOnListeningStopped;
		protected internal TSBSimpleSSLServerRemoteSignEvent FOnRemoteSign;
		protected internal TSBSimpleSSLServerRemoteDecryptEvent FOnRemoteDecrypt;
		protected internal TSBErrorEvent FOnSSLError;
		protected internal TSBKMIPSimpleServerRequestEvent FOnRequest;
		protected internal TSBKMIPSimpleServerResponseEvent FOnResponse;
		protected internal TSBKMIPErrorEvent FOnKMIPError;
		protected internal TSBKMIPBuiltInBeforeGenerateCertificateEvent FOnBeforeGenerateCertificate;
		protected internal TSBKMIPBuiltInGenerateCertificateEvent FOnGenerateCertificate;
		protected internal TSBKMIPBuiltInAfterGenerateCertificateEvent FOnAfterGenerateCertificate;
		protected internal TSBKMIPBuiltInBeforeGenerateKeyEvent FOnBeforeGenerateKey;
		protected internal TSBKMIPBuiltInGenerateKeyEvent FOnGenerateKey;
		protected internal TSBKMIPBuiltInAfterGenerateKeyEvent FOnAfterGenerateKey;
		protected internal TSBKMIPBuiltInBeforeGenerateKeyPairEvent FOnBeforeGenerateKeyPair;
		protected internal TSBKMIPBuiltInGenerateKeyPairEvent FOnGenerateKeyPair;
		protected internal TSBKMIPBuiltInAfterGenerateKeyPairEvent FOnAfterGenerateKeyPair;
		protected internal TSBKMIPBuiltInBeforeAddCertificateEvent FOnBeforeAddCertificate;
		protected internal TSBKMIPBuiltInAddCertificateEvent FOnAddCertificate;
		protected internal TSBKMIPBuiltInAfterAddCertificateEvent FOnAfterAddCertificate;
		protected internal TSBKMIPBuiltInBeforeAddKeyEvent FOnBeforeAddKey;
		protected internal TSBKMIPBuiltInAddKeyEvent FOnAddKey;
		protected internal TSBKMIPBuiltInAfterAddKeyEvent FOnAfterAddKey;
		protected internal TSBKMIPBuiltInBeforeDeriveKeyEvent FOnBeforeDeriveKey;
		protected internal TSBKMIPBuiltInDeriveKeyEvent FOnDeriveKey;
		protected internal TSBKMIPBuiltInAfterDeriveKeyEvent FOnAfterDeriveKey;
		protected internal TSBKMIPBuiltInBeforeRekeyEvent FOnBeforeRekey;
		protected internal TSBKMIPBuiltInRekeyEvent FOnRekey;
		protected internal TSBKMIPBuiltInAfterRekeyEvent FOnAfterRekey;
		protected internal TSBKMIPBuiltInBeforeRekeyKeyPairEvent FOnBeforeRekeyKeyPair;
		protected internal TSBKMIPBuiltInRekeyKeyPairEvent FOnRekeyKeyPair;
		protected internal TSBKMIPBuiltInAfterRekeyKeyPairEvent FOnAfterRekeyKeyPair;
		protected internal TSBKMIPBuiltInBeforeReCertifyEvent FOnBeforeReCertify;
		protected internal TSBKMIPBuiltInReCertifyEvent FOnReCertify;
		protected internal TSBKMIPBuiltInAfterReCertifyEvent FOnAfterReCertify;
		protected internal TSBKMIPBuiltInBeforeListEvent FOnBeforeList;
		protected internal TSBKMIPBuiltInListEvent FOnList;
		protected internal TSBKMIPBuiltInAfterListEvent FOnAfterList;
		protected internal TSBKMIPBuiltInBeforeGetObjectEvent FOnBeforeGetObject;
		protected internal TSBKMIPBuiltInGetObjectEvent FOnGetObject;
		protected internal TSBKMIPBuiltInAfterGetObjectEvent FOnAfterGetObject;
		protected internal TSBKMIPBuiltInBeforeRemoveObjectEvent FOnBeforeRemoveObject;
		protected internal TSBKMIPBuiltInRemoveObjectEvent FOnRemoveObject;
		protected internal TSBKMIPBuiltInAfterRemoveObjectEvent FOnAfterRemoveObject;
		protected internal TSBKMIPBuiltInBeforeGetAttributesEvent FOnBeforeGetAttributes;
		protected internal TSBKMIPBuiltInGetAttributesEvent FOnGetAttributes;
		protected internal TSBKMIPBuiltInAfterGetAttributesEvent FOnAfterGetAttributes;
		protected internal TSBKMIPBuiltInBeforeAddAttributeEvent FOnBeforeAddAttribute;
		protected internal TSBKMIPBuiltInAddAttributeEvent FOnAddAttribute;
		protected internal TSBKMIPBuiltInAfterAddAttributeEvent FOnAfterAddAttribute;
		protected internal TSBKMIPBuiltInBeforeModifyAttributeEvent FOnBeforeModifyAttribute;
		protected internal TSBKMIPBuiltInModifyAttributeEvent FOnModifyAttribute;
		protected internal TSBKMIPBuiltInAfterModifyAttributeEvent FOnAfterModifyAttribute;
		protected internal TSBKMIPBuiltInBeforeEncryptEvent FOnBeforeEncrypt;
		protected internal TSBKMIPBuiltInEncryptEvent FOnEncrypt;
		protected internal TSBKMIPBuiltInAfterEncryptEvent FOnAfterEncrypt;
		protected internal TSBKMIPBuiltInBeforeDecryptEvent FOnBeforeDecrypt;
		protected internal TSBKMIPBuiltInDecryptEvent FOnDecrypt;
		protected internal TSBKMIPBuiltInAfterDecryptEvent FOnAfterDecrypt;
		protected internal TSBKMIPBuiltInBeforeSignEvent FOnBeforeSign;
		protected internal TSBKMIPBuiltInSignEvent FOnSign;
		protected internal TSBKMIPBuiltInAfterSignEvent FOnAfterSign;
		protected internal TSBKMIPBuiltInBeforeVerifyEvent FOnBeforeVerify;
		protected internal TSBKMIPBuiltInVerifyEvent FOnVerify;
		protected internal TSBKMIPBuiltInAfterVerifyEvent FOnAfterVerify;
		protected internal TSBKMIPBuiltInBeforeHashEvent FOnBeforeHash;
		protected internal TSBKMIPBuiltInHashEvent FOnHash;
		protected internal TSBKMIPBuiltInAfterHashEvent FOnAfterHash;
		protected internal TSBKMIPBuiltInBeforeMACEvent FOnBeforeMAC;
		protected internal TSBKMIPBuiltInMACEvent FOnMAC;
		protected internal TSBKMIPBuiltInAfterMACEvent FOnAfterMAC;
		protected internal TSBKMIPBuiltInBeforeVerifyMACEvent FOnBeforeVerifyMAC;
		protected internal TSBKMIPBuiltInVerifyMACEvent FOnVerifyMAC;
		protected internal TSBKMIPBuiltInAfterVerifyMACEvent FOnAfterVerifyMAC;
		protected internal TSBKMIPBuiltInBeforeObtainLeaseEvent FOnBeforeObtainLease;
		protected internal TSBKMIPBuiltInObtainLeaseEvent FOnObtainLease;
		protected internal TSBKMIPBuiltInAfterObtainLeaseEvent FOnAfterObtainLease;
		protected internal TSBKMIPSimpleServerCheckEvent FOnCheck;
		protected internal TSBKMIPSimpleServerGetAttributeListEvent FOnGetAttributeList;
		protected internal TSBKMIPSimpleServerDeleteAttributeEvent FOnDeleteAttribute;
		protected internal TSBKMIPSimpleServerGetUsageAllocationEvent FOnGetUsageAllocation;
		protected internal TSBKMIPSimpleServerActivateObjectEvent FOnActivateObject;
		protected internal TSBKMIPSimpleServerRevokeObjectEvent FOnRevokeObject;
		protected internal TSBKMIPSimpleServerArchiveObjectEvent FOnArchiveObject;
		protected internal TSBKMIPSimpleServerRecoverObjectEvent FOnRecoverObject;
		protected internal TSBKMIPSimpleServerValidateEvent FOnValidate;
		protected internal TSBKMIPSimpleServerCancelEvent FOnCancel;
		protected internal TSBKMIPSimpleServerPollEvent FOnPoll;
		protected internal TSBKMIPSimpleServerRNGRetrieveEvent FOnRNGRetrieve;
		protected internal TSBKMIPSimpleServerRNGSeedEvent FOnRNGSeed;

		/// <summary>
		/// Makes the transport FUseHTTP names (the HTTP transport derives from the TLS one), replacing an earlier one, and
		/// routes its requests to DoRequestReceived and its connection (and, over HTTP, authentication and header) events to this
		/// server's events.
		/// </summary>
		protected internal void CreateTransport()
		{
			if (FKMIPTransport != null)
			{
				object Obj = FKMIPTransport;
				SBUtils.__Global.FreeAndNil(ref Obj);
				FKMIPTransport = null;
			}
			if (FUseHTTP)
			{
				TElKMIPHTTPServerTransport HTTPTransport = new TElKMIPHTTPServerTransport();
				HTTPTransport.OnAuthAttempt += (object Sender, long ConnectionId, string Username, string ClientRealm, string QOP, string Method, string URL, ref bool Allow) =>
				{
					if (FOnAuthAttempt != null) FOnAuthAttempt(Sender, ConnectionId, Username, ClientRealm, QOP, Method, URL, ref Allow);
				};
				HTTPTransport.OnPreparedHeaders += (Sender, ConnectionId, Headers) => { if (FOnPreparedHeaders != null) FOnPreparedHeaders(Sender, ConnectionId, Headers); };
				FKMIPTransport = HTTPTransport;
			}
			else
				FKMIPTransport = new TElKMIPTLSServerTransport();
			FKMIPTransport.OnRequestReceived += DoRequestReceived;
			FKMIPTransport.OnKMIPError += DoKMIPError;
			FKMIPTransport.OnAccept += (object Sender, TElSocket NewSocket, ref bool Accept) => { if (FOnAccept != null) FOnAccept(Sender, NewSocket, ref Accept); };
			FKMIPTransport.OnConnect += (Sender, ConnectionId, NewSocket) => { if (FOnConnect != null) FOnConnect(Sender, ConnectionId, NewSocket); };
			FKMIPTransport.OnDisconnect += (Sender) => { if (FOnDisconnect != null) FOnDisconnect(Sender); };
			FKMIPTransport.OnOpenConnection += (Sender) => { if (FOnOpenConnection != null) FOnOpenConnection(Sender); };
			FKMIPTransport.OnCloseConnection += (Sender, CloseReason) => { if (FOnCloseConnection != null) FOnCloseConnection(Sender, CloseReason); };
			FKMIPTransport.OnSSLError += (Sender, ErrorCode, Fatal, Remote) => { if (FOnSSLError != null) FOnSSLError(Sender, ErrorCode, Fatal, Remote); };
			FKMIPTransport.OnCertificateValidate += (object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason) => { if (FOnCertificateValidate != null) FOnCertificateValidate(Sender, Certificate, ref Validity, ref Reason); };
			FKMIPTransport.OnException += (Sender, Ex) => { if (FOnException != null) FOnException(Sender, Ex); };
			FKMIPTransport.OnKeyNeeded += (object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite) => { if (FOnKeyNeeded != null) FOnKeyNeeded(Sender, Identity, ref Key, ref CipherSuite); };
			FKMIPTransport.OnExtensionsReceived += (Sender, Disposition) => { if (FOnExtensionsReceived != null) FOnExtensionsReceived(Sender, Disposition); };
			FKMIPTransport.OnExtensionsPrepared += (Sender, Disposition) => { if (FOnExtensionsPrepared != null) FOnExtensionsPrepared(Sender, Disposition); };
			FKMIPTransport.OnListeningStarted += (Sender, Host, Port) => { if (FOnListeningStarted != null) FOnListeningStarted(Sender, Host, Port); };
			FKMIPTransport.OnListeningStopped += (Sender, Host, Port) => { if (FOnListeningStopped != null) FOnListeningStopped(Sender, Host, Port); };
			FKMIPTransport.OnRenegotiationStart += (object Sender, bool Safe, ref bool Allow) => { if (FOnRenegotiationStart != null) FOnRenegotiationStart(Sender, Safe, ref Allow); };
		}

		protected internal void DoRequest(long ConnectionId, byte[] RequestData)
		{
			if (FOnRequest != null)
				FOnRequest(ConnectionId, RequestData);
		}

		/// <summary>The handler may replace the encoded reply; without one it is sent as encoded.</summary>
		protected internal byte[] DoResponse(long ConnectionId, byte[] ResponseData)
		{
			if (FOnResponse != null)
				FOnResponse(ConnectionId, ref ResponseData);
			return ResponseData;
		}

		protected internal void DoKMIPError(long ConnectionId, string Mes)
		{
			if (FOnKMIPError != null)
				FOnKMIPError(ConnectionId, Mes);
		}
	}
}

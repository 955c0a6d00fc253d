/*
 * Dispatches KMIP cryptographic requests (sign, signature verify, hash, MAC, MAC verify, RNG
 * retrieve and seed) through a chain of per-operation hooks, and answers through the TElKMIPServer
 * that arrives as Sender. Each keyed or hashing operation runs a before hook that may reject the
 * request, then an operation step and an after hook that share a by-reference status and
 * correlation value; only a final status of 0 produces a success response. The rest of the class
 * is property accessors and the lifecycle. Most accessors forward straight to FKMIPTransport,
 * while the HTTP-only settings are kept in fields and copied to the transport when Start runs. The
 * constructor builds the transport, and InitServer must set a non-zero protocol version before
 * Start will run.
 */
using System;
using System.IO;
using System.Security;
using System.Timers;

using SBUtils;

using SBSocket;
using SBSSLCommon;
using SBSSLServer;
using SBRandom;
using SBX509;

using SBCustomCertStorage;

using SBConstants;
using SBUtils;
using SBSessionPool;

using SBStrUtils;

using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBX509;
using SBPublicKeyCrypto;
using SBSSLConstants;
using SBX509Ex;

using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPMessage;
using SBKMIPOperations;

using SBKMIPBuiltInServer;
using SBKMIPServer;
using SBKMIPServerTransports;

using SBBaseClasses;
using SBDumper;

namespace SBKMIPSimpleServer
{
public partial class TElKMIPSimpleServer : TSBComponentBase
{
	/// <summary>
	///  The event is fired when the server receives a SIGN request.
	/// </summary>
	/// <remarks>
	///  <para>This event is fired when the server receives a SIGN request from the client. 
	///  The application must respond with a SIGN response or a failure response.</para>
	/// </remarks>
	protected internal void DoCustomSign(System.Object Sender, long ConnectionId, TElKMIPSignRequest Request, ref int OperationStatus)
	{
		TElKMIPSimpleServer pThis = this;
		int AlgorithmType;
		int HashAlg;
		bool Reject = false;
		byte[] Correlation = null;
		// Reject is cleared and the request's correlation value is copied into a local so that the
		// before hook, the sign step and the after hook can each replace it by reference; whatever
		// value it holds at the end is returned in the SIGN response.
		Reject = false;
		Correlation = Request.CorrelationValue;
		// The KMIP algorithm and hash identifiers are converted once to the library's own
		// constants, and those converted values are given to both the before hook and the sign
		// step, so handlers do not work with raw KMIP codes.
		AlgorithmType = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(Request.CryptographicParameters.CryptographicAlgorithm);
		HashAlg = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(Request.CryptographicParameters.HashAlgorithm);
		// The before hook runs before any signing work and can set Reject to stop the request at
		// this point.
		pThis.DoBeforeSign(Sender, ConnectionId, Request.UniqueIdentifier, AlgorithmType, HashAlg, ref Correlation, ref Reject);
		if (!Reject)
		{
			// The status is preset to 5, a non-zero value, so a sign step that never sets it leads
			// to a failure response with that code, not a success response carrying a null
			// signature.
			OperationStatus = 5;
			byte[] Signature = null;
			// InitIndicator and FinalIndicator are passed through unchanged, so the handler can
			// tell the first and last parts of a multi-part signing operation.
			pThis.DoSign(Sender, ConnectionId, Request.UniqueIdentifier, AlgorithmType, HashAlg, Request.Data, Request.InitIndicator, Request.FinalIndicator, ref Correlation, ref Signature, ref OperationStatus);
			// The after hook runs whether or not the sign step succeeded, and it may overwrite the
			// signature, the correlation value and the status; only the status it leaves behind
			// decides the response.
			pThis.DoAfterSign(Sender, ConnectionId, Request.UniqueIdentifier, ref Correlation, ref Signature, ref OperationStatus);
			// 0 is the only success value. Any other status goes back to the client through
			// BaseFailureResponse with that same code.
			if (OperationStatus == 0)
				(Sender as TElKMIPServer).Sign(0, Request.UniqueIdentifier, Signature, Correlation, Request.UniqueID, null, null);
			else
				(Sender as TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);

		}
		else
		{
			// A rejected request is answered with status 12 and fixed text. OperationStatus then
			// takes the value returned by FailureResponse, not the literal 12.
			OperationStatus = (Sender as TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
		}
	}
	/// <summary>
	///  The event is fired when the server receives a SIGNATURE VERIFY request.
	/// </summary>
	/// <remarks>
	///  <para>The event is fired when the server receives a SIGNATURE VERIFY request
	///  from the client. The implementation must verify the request and respond with
	///  a SIGNATURE VERIFY response or a failure response.</para>
	/// </remarks>
	protected internal void DoCustomSignatureVerify(System.Object Sender, long ConnectionId, TElKMIPSignatureVerifyRequest Request, ref int OperationStatus)
	{
		TElKMIPSimpleServer pThis = this;
		int HashAlg;
		byte[] Correlation;
		bool Reject = false;
		Correlation = Request.CorrelationValue;
		// Only the hash algorithm is converted here. Unlike signing, no public key algorithm is
		// derived, so the verify hooks must work out the key type from the identifier.
		HashAlg = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(Request.CryptographicParameters.HashAlgorithm);
		pThis.DoBeforeVerify(Sender, ConnectionId, Request.UniqueIdentifier, HashAlg, ref Correlation, ref Reject);
		if (!Reject)
		{
			// As in signing, the non-zero preset turns an unhandled verification into a failure
			// response.
			OperationStatus = 5;
			// The result starts as pkvrFailure, so a handler that sets status 0 but never sets a
			// result still produces a negative verification.
			TSBPublicKeyVerificationResult VerificationResult = TSBPublicKeyVerificationResult.pkvrFailure;
			pThis.DoVerify(Sender, ConnectionId, Request.UniqueIdentifier, HashAlg, Request.Data, Request.SignatureData, Request.InitIndicator, Request.FinalIndicator, ref Correlation, ref VerificationResult, ref OperationStatus);
			pThis.DoAfterVerify(Sender, ConnectionId, Request.UniqueIdentifier, ref Correlation, ref VerificationResult, ref OperationStatus);
			if (OperationStatus == 0)
			{
				// Verification outcomes map to three response codes: pkvrSuccess gives 1,
				// pkvrKeyNotFound gives 3, and every other result gives 2. Empty byte arrays fill
				// the two remaining data fields.
				switch (VerificationResult)
				{
				case TSBPublicKeyVerificationResult.pkvrSuccess:
					(Sender as TElKMIPServer).SignatureVerify(0, Request.UniqueIdentifier, 1, new byte[0], new byte[0], Request.UniqueID, null, null);
					break;
				case TSBPublicKeyVerificationResult.pkvrKeyNotFound:
					(Sender as TElKMIPServer).SignatureVerify(0, Request.UniqueIdentifier, 3, new byte[0], new byte[0], Request.UniqueID, null, null);
					break;
				// This branch also catches pkvrFailure and any result value added later, so every
				// result that is neither success nor key-not-found is reported with the same code.
				default:
					(Sender as TElKMIPServer).SignatureVerify(0, Request.UniqueIdentifier, 2, new byte[0], new byte[0], Request.UniqueID, null, null);
					break;
				}
			}
			else
				(Sender as TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
		}
		else
		{
			OperationStatus = (Sender as TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
		}
	}
	/// <summary>
	///  The event is fired when the server receives a HASH request.
	/// </summary>
	/// <remarks>
	///  <para>The event is fired when the server receives a HASH request. The
	///  implementation must create a hash and respond with a HASH response or a
	///  FAILURE response.</para>
	/// </remarks>
	protected internal void DoCustomHash(System.Object Sender, long ConnectionId, TElKMIPHashRequest Request, ref int OperationStatus)
	{
		TElKMIPSimpleServer pThis = this;
		int HashAlg;
		bool Reject = false;
		byte[] Correlation;
		Reject = false;
		// Hashing needs no key, so no unique identifier is passed to the before hook or the hash
		// step.
		HashAlg = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(Request.CryptographicParameters.HashAlgorithm);
		Correlation = Request.CorrelationValue;
		pThis.DoBeforeHash(Sender, ConnectionId, HashAlg, ref Correlation, ref Reject);
		if (!Reject)
		{
			// A non-zero preset means a hash step that does nothing ends in a failure response.
			OperationStatus = 5;
			byte[] Hash = null;
			pThis.DoHash(Sender, ConnectionId, HashAlg, Request.Data, Request.InitIndicator, Request.FinalIndicator, ref Correlation, ref Hash, ref OperationStatus);
			// The after hook can replace the digest or change the status before the response is
			// chosen.
			pThis.DoAfterHash(Sender, ConnectionId, ref Correlation, ref Hash, ref OperationStatus);
			if (OperationStatus == 0)
				(Sender as TElKMIPServer).Hash(0, Hash, Correlation, Request.UniqueID, null, null);
			else
				(Sender as TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
		}
		else
		{
			// Rejection is handled the same way as in the other operations, and OperationStatus
			// takes the return value of FailureResponse.
			OperationStatus = (Sender as TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
		}
	}
	/// <summary>
	///  The event is fired when the server receives a MAC request.
	/// </summary>
	/// <remarks>
	///  <para>The event is fired when the server receives a MAC request. The
	///  implementation must create a mac and respond with a MAC response or a
	///  FAILURE response.</para>
	/// </remarks>
	protected internal void DoCustomMAC(System.Object Sender, long ConnectionId, TElKMIPMACRequest Request, ref int OperationStatus)
	{
		TElKMIPSimpleServer pThis = this;
		int HMACAlg;
		bool Reject = false;
		byte[] Correlation;
		Reject = false;
		Correlation = Request.CorrelationValue;
		// The HMAC algorithm comes from the CryptographicAlgorithm field, not from HashAlgorithm
		// as in signing and hashing.
		HMACAlg = SBKMIPCommon.__Global.HMACAlgorithmFromKMIP(Request.CryptographicParameters.CryptographicAlgorithm);
		pThis.DoBeforeMAC(Sender, ConnectionId, Request.UniqueIdentifier, HMACAlg, ref Correlation, ref Reject);
		if (!Reject)
		{
			// The non-zero preset again turns an unhandled MAC step into a failure response.
			OperationStatus = 5;
			byte[] MAC = null;
			pThis.DoMAC(Sender, ConnectionId, Request.UniqueIdentifier, HMACAlg, Request.Data, Request.InitIndicator, Request.FinalIndicator, ref Correlation, ref MAC, ref OperationStatus);
			// The MAC and the status that the after hook leaves behind decide between the MAC
			// response and the failure response.
			pThis.DoAfterMAC(Sender, ConnectionId, Request.UniqueIdentifier, ref Correlation, ref MAC, ref OperationStatus);
			if (OperationStatus == 0)
				(Sender as TElKMIPServer).MAC(0, Request.UniqueIdentifier, MAC, Correlation, Request.UniqueID, null, null);
			else
				(Sender as TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus, Request.UniqueID);
		}
		else
		{
			OperationStatus = (Sender as TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
		}
	}
	/// <summary>
	///  The event is fired when the server receives a MAC VERIFY request.
	/// </summary>
	/// <remarks>
	///  <para>The event is fired when the server receives a MAC VERIFY request from
	///  the client. The implementation must verify the request and respond with a
	///  MAC VERIFY response or a failure response.</para>
	/// </remarks>
	protected internal void DoCustomVerifyMAC(System.Object Sender, long ConnectionId, TElKMIPMACVerifyRequest Request, ref int OperationStatus)
	{
		TElKMIPSimpleServer pThis = this;
		int HMACAlg;
		byte[] Correlation;
		bool Reject = false;
		Correlation = Request.CorrelationValue;
		HMACAlg = SBKMIPCommon.__Global.HMACAlgorithmFromKMIP(Request.CryptographicParameters.CryptographicAlgorithm);
		pThis.DoBeforeVerifyMAC(Sender, ConnectionId, Request.UniqueIdentifier, HMACAlg, ref Correlation, ref Reject);
		if (!Reject)
		{
			OperationStatus = 5;
			// Verified starts false, so unless a handler sets it, a successful status still
			// reports a MAC mismatch.
			bool Verified = false;
			pThis.DoVerifyMAC(Sender, ConnectionId, Request.UniqueIdentifier, HMACAlg, Request.Data, Request.MacData, Request.InitIndicator, Request.FinalIndicator, ref Correlation, ref Verified, ref OperationStatus);
			pThis.DoAfterVerifyMAC(Sender, ConnectionId, Request.UniqueIdentifier, ref Correlation, ref Verified, ref OperationStatus);
			if (OperationStatus == 0)
			{
				// A true Verified value maps to response code 1 and a false one maps to 2. No
				// key-not-found code is used here, unlike signature verification.
				if (Verified)
					(Sender as TElKMIPServer).MACVerify(0, Request.UniqueIdentifier, 1, new byte[0], Request.UniqueID, null, null);
				else
					(Sender as TElKMIPServer).MACVerify(0, Request.UniqueIdentifier, 2, new byte[0], Request.UniqueID, null, null);
			}
			else
				(Sender as TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus,
					Request.UniqueID);
		}
		else
		{
			OperationStatus = (Sender as TElKMIPServer).FailureResponse(Request.Operation, 12, "Rejected by user", Request.UniqueID, null);
		}
	}
	/// <summary>
	///  The event is fired when the server receives an RNG RETRIEVE request.
	/// </summary>
	/// <remarks>
	///  <para>This event is fired when the server receives an RNG RETRIEVE request
	///  from the client. The implementation must retrieve a sequence of
	///  pseudo-random bytes of required length and pass them to the server using the
	///  RNGRETRIEVE method. Alternatively, it may abandon or defer processing of the
	///  request and sent a failure response, if appropriate.</para>
	/// </remarks>
	protected internal void DoCustomRNGRetrieve(System.Object Sender, long ConnectionId, TElKMIPRNGRetrieveRequest Request, ref int OperationStatus)
	{
		TElKMIPSimpleServer pThis = this;
		byte[] RandomData = null;
		// RNG retrieval has no before hook and no rejection path. The status preset is the only
		// default, so with no handler the request ends in a failure response.
		OperationStatus = 5;
		// The requested DataLength is passed to the handler unchanged, and the bytes it returns
		// are sent as they are.
		pThis.DoRNGRetrieve(Sender, ConnectionId, Request.DataLength, ref RandomData, ref OperationStatus);
		if (OperationStatus == 0)
			(Sender as TElKMIPServer).RNGRetrieve(0, RandomData, Request.UniqueID, null, null);
		else
			(Sender as TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus,
				Request.UniqueID);
	}
	/// <summary>
	///  The event is fired when the server receives an RNG SEED request.
	/// </summary>
	/// <remarks>
	///  <para>The event is fired when the server receives an RNG SEED request. The
	///  implementation must seed its RNG and create an RNG SEED response or send a
	///  failure response.</para>
	/// </remarks>
	protected internal void DoCustomRNGSeed(System.Object Sender, long ConnectionId, TElKMIPRNGSeedRequest Request, ref int OperationStatus)
	{
		OperationStatus = 5;
		// Available starts at 0 and is sent in the RNG SEED response unless the handler changes
		// it.
		int Available = 0;
		// The handler field is called directly rather than through a Do method. If no handler is
		// assigned, the status stays 5 and a failure response is sent.
		if (FOnRNGSeed != null)
			FOnRNGSeed(Sender, ConnectionId, Request.Data, ref Available, ref OperationStatus);
		if (OperationStatus == 0)
			(Sender as TElKMIPServer).RNGSeed(0, Available, Request.UniqueID, null, null);
		else
			(Sender as TElKMIPServer).BaseFailureResponse(Request.Operation, OperationStatus,
				Request.UniqueID);
	}
	/// <summary>
	///  Handles a CREATE SPLIT KEY request.
	/// </summary>
	/// <remarks>
	///  <para>The operation is not supported; the server always sends a failure response.</para>
	/// </remarks>
	protected internal void DoCustomCreateSplitKey(System.Object Sender, long ConnectionId, TElKMIPCreateSplitKeyRequest Request, ref int OperationStatus)
	{
		// Every CREATE SPLIT KEY request fails with status 5, and no hook is consulted.
		OperationStatus = (Sender as TElKMIPServer).FailureResponse(Request.Operation, 5, "Operation not supported", Request.UniqueID, null);
	}
	/// <summary>
	///  Handles a JOIN SPLIT KEY request.
	/// </summary>
	/// <remarks>
	///  <para>The operation is not supported; the server always sends a failure response.</para>
	/// </remarks>
	protected internal void DoCustomJoinSplitKey(System.Object Sender, long ConnectionId, TElKMIPJoinSplitKeyRequest Request, ref int OperationStatus)
	{
		// JOIN SPLIT KEY is refused in the same way as CREATE SPLIT KEY.
		OperationStatus = (Sender as TElKMIPServer).FailureResponse(Request.Operation, 5, "Operation not supported", Request.UniqueID, null);
	}
	protected internal bool GetActive()
	{
		// Active is read live from the current transport object, which SetUseHTTP can replace.
		bool result = FKMIPTransport.Active;

		return result;
	}

	protected internal int GetBoundPort()
	{
		int result = FKMIPTransport.BoundPort;

		return result;
	}

	/// <summary>
	/// AuthRealm and the HTTP options that follow are kept only in fields. Start copies them onto
	/// the transport when the transport is HTTP, so changes made while the server runs do not reach
	/// the running transport.
	/// </summary>
	protected internal string GetAuthRealm()
	{
		string result = FAuthRealm;

		return result;
	}

	protected internal void SetAuthRealm(string Value)
	{
		FAuthRealm = Value;
	}

	protected internal bool GetAllowKeepAlive()
	{
		bool result = FAllowKeepAlive;

		return result;
	}

	protected internal void SetAllowKeepAlive(bool Value)
	{
		FAllowKeepAlive = Value;
	}

	protected internal bool GetAuthBasic()
	{
		bool result = FAuthBasic;

		return result;
	}

	protected internal void SetAuthBasic(bool Value)
	{
		FAuthBasic = Value;
	}

	protected internal bool GetAuthDigest()
	{
		bool result = FAuthDigest;

		return result;
	}

	protected internal void SetAuthDigest(bool Value)
	{
		FAuthDigest = Value;
	}

	protected internal int GetAuthDigestExpire()
	{
		int result = FAuthDigestExpire;

		return result;
	}

	protected internal void SetAuthDigestExpire(int Value)
	{
		FAuthDigestExpire = Value;
	}

	protected internal bool GetAllowWebSockets()
	{
		bool result = FAllowWebSockets;

		return result;
	}

	protected internal void SetAllowWebSockets(bool Value)
	{
		FAllowWebSockets = Value;
	}

	protected internal bool GetAllowCustomRequests()
	{
		bool result = FAllowCustomRequests;

		return result;
	}

	protected internal void SetAllowCustomRequests(bool Value)
	{
		FAllowCustomRequests = Value;
	}

	protected internal bool GetAllowOptionsResponseWithoutAuth()
	{
		bool result = FAllowOptionsResponseWithoutAuth;

		return result;
	}

	protected internal void SetAllowOptionsResponseWithoutAuth(bool Value)
	{
		FAllowOptionsResponseWithoutAuth = Value;
	}

	protected internal bool GetUseHTTP()
	{
		bool result = FUseHTTP;

		return result;
	}

	protected internal void SetUseHTTP(bool Value)
	{
		// The transport type can change only while the server is stopped.
		TElKMIPSimpleServer pThis = this;
		if (!FKMIPTransport.Active)
		{
			// CreateTransport is called only when the value actually changes, so setting the
			// current value again keeps the existing transport object.
			if (FUseHTTP != Value)
			{
				FUseHTTP = Value;

				pThis.CreateTransport();
			}
		}
		else
			throw new System.Exception("Cannot be changed while the server is active");
	}

	protected internal string GetHost()
	{
		string result = FKMIPTransport.Host;

		return result;
	}

	protected internal void SetHost(string Value)
	{
		// Host and the other forwarding setters write to the current transport object and do not
		// change any field of this class.
		FKMIPTransport.Host = Value;
	}

	protected internal bool GetDualStack()
	{
		bool result = FKMIPTransport.DualStack;

		return result;
	}

	protected internal void SetDualStack(bool Value)
	{
		FKMIPTransport.DualStack = Value;
	}

	protected internal TElSessionPool GetSessionPool()
	{
		TElSessionPool result = FKMIPTransport.SessionPool;

		return result;
	}

	protected internal void SetSessionPool(TElSessionPool Value)
	{
		FKMIPTransport.SessionPool = Value;
	}

	protected internal bool GetUseChunkedTransfer()
	{
		bool result = FUseChunkedTransfer;

		return result;
	}

	protected internal void SetUseChunkedTransfer(bool Value)
	{
		FUseChunkedTransfer = Value;
	}

	protected internal bool GetUseCompression()
	{
		bool result = FUseCompression;

		return result;
	}

	protected internal void SetUseCompression(bool Value)
	{
		FUseCompression = Value;
	}

	protected internal int GetCompressionLevel()
	{
		int result = FCompressionLevel;

		return result;
	}

	/// <summary>
	/// The value is stored without a range check and reaches the transport only at Start. It
	/// defaults to 6.
	/// </summary>
	protected internal void SetCompressionLevel(int Value)
	{
		FCompressionLevel = Value;
	}

	protected internal int GetTimeout()
	{
		int result = FKMIPTransport.Timeout;

		return result;
	}

	protected internal void SetTimeout(int Value)
	{
		FKMIPTransport.Timeout = Value;
	}

	protected internal int GetSessionTimeout()
	{
		int result = FKMIPTransport.SessionTimeout;

		return result;
	}

	protected internal void SetSessionTimeout(int Value)
	{
		FKMIPTransport.SessionTimeout = Value;
	}

	protected internal int GetHandshakeTimeout()
	{
		int result = FKMIPTransport.HandshakeTimeout;

		return result;
	}

	protected internal void SetHandshakeTimeout(int Value)
	{
		FKMIPTransport.HandshakeTimeout = Value;
	}

	protected internal TElSSLRemoteSigningParams GetRemoteSigningParams()
	{
		TElSSLRemoteSigningParams result = FKMIPTransport.RemoteSigningParams;

		return result;
	}

	protected internal void SetCACertificate(TElX509CertificateEx Value)
	{
		// The early return for the same reference matters: without it, the free that follows would
		// destroy Value itself before it could be cloned.
		if (FCACertificate == Value)
			return;

		// The held certificate is released first, so passing null simply clears it.
		FreeAndNilTyped(ref FCACertificate);
		if (Value != null)
		{
			// A new certificate with no owner receives a clone of Value, so the server keeps its
			// own copy and the caller keeps ownership of the object it passed.
			FCACertificate = new TElX509CertificateEx((TSBComponentBase)null);
			Value.Clone(FCACertificate, true);
		}
	}

	protected internal int GetIncomingSpeedLimit()
	{
		int result = FKMIPTransport.IncomingSpeedLimit;

		return result;
	}

	protected internal void SetIncomingSpeedLimit(int Value)
	{
		FKMIPTransport.IncomingSpeedLimit = Value;
	}

	protected internal int GetOutgoingSpeedLimit()
	{
		int result = FKMIPTransport.OutgoingSpeedLimit;

		return result;
	}

	protected internal void SetOutgoingSpeedLimit(int Value)
	{
		FKMIPTransport.OutgoingSpeedLimit = Value;
	}

	protected internal bool GetUseIPv6()
	{
		bool result = FKMIPTransport.UseIPv6;

		return result;
	}

	protected internal void SetUseIPv6(bool Value)
	{
		FKMIPTransport.UseIPv6 = Value;
	}

	protected internal bool GetUseTLS()
	{
		bool result = FKMIPTransport.UseTLS;

		return result;
	}

	protected internal void SetUseTLS(bool Value)
	{
		FKMIPTransport.UseTLS = Value;
	}

	protected internal bool GetSSLClientAuthentication()
	{
		bool result = FKMIPTransport.SSLClientAuthentication;

		return result;
	}

	protected internal void SetSSLClientAuthentication(bool Value)
	{
		FKMIPTransport.SSLClientAuthentication = Value;
	}

	protected internal TSBAuthenticationLevel GetSSLAuthenticationLevel()
	{
		TSBAuthenticationLevel result = FKMIPTransport.SSLAuthenticationLevel;

		return result;
	}

	protected internal void SetSSLAuthenticationLevel(TSBAuthenticationLevel Value)
	{
		FKMIPTransport.SSLAuthenticationLevel = Value;
	}

	protected internal bool GetSSLForceCertificateChain()
	{
		bool result = FKMIPTransport.SSLForceCertificateChain;

		return result;
	}

	protected internal void SetSSLForceCertificateChain(bool Value)
	{
		FKMIPTransport.SSLForceCertificateChain = Value;
	}

	protected internal TElSessionPool GetSSLSessionPool()
	{
		TElSessionPool result = FKMIPTransport.SSLSessionPool;

		return result;
	}

	protected internal void SetSSLSessionPool(TElSessionPool Value)
	{
		FKMIPTransport.SSLSessionPool = Value;
	}

	protected internal TElCustomCertStorage GetCertStorage()
	{
		TElCustomCertStorage result = FKMIPTransport.CertStorage;

		return result;
	}

	protected internal void SetCertStorage(TElCustomCertStorage Value)
	{
		FKMIPTransport.CertStorage = Value;
	}

	protected internal TElCustomCertStorage GetClientCertStorage()
	{
		TElCustomCertStorage result = FKMIPTransport.ClientCertStorage;

		return result;
	}

	protected internal void SetClientCertStorage(TElCustomCertStorage Value)
	{
		FKMIPTransport.ClientCertStorage = Value;
	}

	protected internal short GetSSLVersions()
	{
		short result = FKMIPTransport.SSLVersions;

		return result;
	}

	protected internal void SetSSLVersions(short Value)
	{
		FKMIPTransport.SSLVersions = Value;
	}

	protected internal TElServerSSLExtensions GetSSLExtensions()
	{
		TElServerSSLExtensions result = FKMIPTransport.SSLExtensions;

		return result;
	}

	protected internal bool GetSSLCipherSuite(short Index)
	{
		// Cipher suite enablement is read through the transport's indexer, with Index as the key.
		bool result = FKMIPTransport[Index];

		return result;
	}

	protected internal void SetSSLCipherSuite(short Index, bool Value)
	{
		FKMIPTransport[Index] = Value;
	}

	protected internal int GetSSLCipherSuitePriority(short Index)
	{
		// Priorities are kept per cipher suite index on the transport, separate from whether each
		// suite is enabled.
		int result = FKMIPTransport.get_SSLCipherSuitePriorities(Index);

		return result;
	}

	protected internal void SetSSLCipherSuitePriority(short Index, int Value)
	{
		FKMIPTransport.set_SSLCipherSuitePriorities(Index, Value);
	}

	protected internal bool GetSSLCompressionAlgorithm(short Index)
	{
		bool result = FKMIPTransport.get_SSLCompressionAlgorithms(Index);

		return result;
	}

	protected internal void SetSSLCompressionAlgorithm(short Index, bool Value)
	{
		FKMIPTransport.set_SSLCompressionAlgorithms(Index, Value);
	}

	protected internal bool GetECCurves(int Index)
	{
		// EC curve flags use an int index, while the cipher suite and compression accessors use
		// short.
		bool result = FKMIPTransport.get_ECCurves(Index);

		return result;
	}

	protected internal void SetECCurves(int Index, bool Value)
	{
		FKMIPTransport.set_ECCurves(Index, Value);
	}

	protected internal short GetSSLOptions()
	{
		short result = FKMIPTransport.SSLOptions;

		return result;
	}

	protected internal void SetSSLOptions(short Value)
	{
		FKMIPTransport.SSLOptions = Value;
	}

	protected internal TSBRenegotiationAttackPreventionMode GetRenegotiationAttackPreventionMode()
	{
		TSBRenegotiationAttackPreventionMode result = FKMIPTransport.RenegotiationAttackPreventionMode;

		return result;
	}

	protected internal void SetRenegotiationAttackPreventionMode(TSBRenegotiationAttackPreventionMode Value)
	{
		FKMIPTransport.RenegotiationAttackPreventionMode = Value;
	}

	/// <summary>
	///  Creates an instance of the class.
	/// </summary>
	public TElKMIPSimpleServer(TSBComponentBase AOwner)
	{
		TElKMIPSimpleServer pThis = this;
		FUseHTTP = false;
		FStoreFileName = "";
		FReadOnly = false;
		// A major and minor version of 0 and 0 marks the server as not yet initialized, and Start
		// checks for that.
		FMajorProtocolVersion = 0;
		FMinorProtocolVersion = 0;
		FNonce = null;
		// The three saving lists are created here, emptied by InitServer and freed in Destroy.
		FSavingEncryptList = new TElKMIPSavingEncryptList();
		FSavingSignList = new TElKMIPSavingSignList();
		FSavingHashList = new TElKMIPSavingHashList();
		FCACertificate = null;
		// The transport is cleared first so that CreateTransport, the last step, builds it from
		// the FUseHTTP value set above.
		FKMIPTransport = null;
		// This default realm reaches the transport only through Start.
		FAuthRealm = "SecureBlackbox";
		FAllowKeepAlive = true;
		FAuthBasic = false;
		FAuthDigest = false;
		FAuthDigestExpire = 20;
		FAllowWebSockets = false;
		FAllowCustomRequests = false;
		FAllowOptionsResponseWithoutAuth = false;
		FUseChunkedTransfer = false;
		FUseCompression = false;
		// These HTTP defaults take effect only if an HTTP transport is in use when Start runs.
		FCompressionLevel = 6;
		// The transport must exist before any forwarding accessor is used, because those accessors
		// dereference FKMIPTransport without a null check.
		pThis.CreateTransport();
	}

	/// <summary>
	///  Creates an instance of the class.
	/// </summary>
	public TElKMIPSimpleServer() : this(null)
	{
	}

	/// <summary>
	/// FreeAndNil takes its argument as ref object, and C# ref parameters must match the declared
	/// type exactly, so the item passes through an object local and is written back afterwards.
	/// </summary>
	private static void FreeAndNilTyped<T>(ref T Item) where T : class
	{
		object Obj = Item;
		SBUtils.__Global.FreeAndNil(ref Obj);
		// The item is assigned whatever the local holds after the call, converted back with as.
		Item = Obj as T;
	}

	public override void Destroy()
	{
		// The lists and the cloned CA certificate are released first, then the transport, and the
		// base class is destroyed last.
		FreeAndNilTyped(ref FSavingEncryptList);
		FreeAndNilTyped(ref FSavingSignList);
		FreeAndNilTyped(ref FSavingHashList);
		FreeAndNilTyped(ref FCACertificate);
		FreeAndNilTyped(ref FKMIPTransport);
		base.Destroy();
	}

	/// <summary>
	///  Initializes KMIP server.
	/// </summary>
	/// <remarks>
	///  <para>This method initializes server with the specified parameters. It must be called before the server is started.</para>
	/// </remarks>
	/// <param name="StoreFileName">The full path to file to store keys.</param>
	/// <param name="MajorProtocolVersion">Major KMIP protocol version.</param>
	/// <param name="MinorProtocolVersion">Minor KMIP protocol version.</param>
	/// <param name="Nonce">Nonce used by the server.</param>
	public void InitServer(string StoreFileName, int MajorProtocolVersion, int MinorProtocolVersion, TElKMIPNonce Nonce = null)
	{
		TElKMIPSimpleServer pThis = this;
		// Logging runs only when a dumper exists and its level is not ddlNone. It has no effect on
		// the initialization that follows.
		if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
		{
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Server initialization");
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Store File name: " + StoreFileName);
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Protocol version: " + SBStrUtils.__Global.IntToStr(MajorProtocolVersion) + "." + SBStrUtils.__Global.IntToStr(MinorProtocolVersion));
			if (Nonce != null)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Nonce ID:");
				// The length argument becomes 0 when the ID is null, so a nonce without an ID is
				// logged as empty instead of causing a null access.
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", Nonce.ID, 0, (Nonce.ID != null) ? Nonce.ID.Length : 0);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", "Nonce Value:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "InitServer", Nonce.Value, 0, (Nonce.Value != null) ? Nonce.Value.Length : 0);
			}
		}
		// The store file name is only recorded here; nothing in this method opens or checks the
		// file.
		FStoreFileName = StoreFileName;
		FMajorProtocolVersion = MajorProtocolVersion;
		FMinorProtocolVersion = MinorProtocolVersion;
		// The nonce is stored by reference.
		FNonce = Nonce;
		// Re-initializing clears all three saving lists.
		FSavingEncryptList.Clear();
		FSavingSignList.Clear();
		FSavingHashList.Clear();
	}

	/// <summary>
	///  Starts KMIP server on the specified port.
	/// </summary>
	/// <remarks>
	///  <para>This method starts the server on a specified port. It must be used only after the server is initialized.</para>
	/// </remarks>
	/// <param name="ListenPort">Port number to listen.</param>
	public void Start(int ListenPort)
	{
		TElKMIPSimpleServer pThis = this;
		if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
		{
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "Start", "Start server");
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "Start", "ListenPort: " + SBStrUtils.__Global.IntToStr(ListenPort));
		}
		// The check fails only when both versions are 0. For example, InitServer(path, 1, 0)
		// passes because the major version is non-zero.
		if ((FMajorProtocolVersion == 0) && (FMinorProtocolVersion == 0))
			throw new EElKMIPError("Server must be initialized");
		// If the transport is already active, Start does nothing and raises no error, so the new
		// ListenPort is ignored.
		if (!FKMIPTransport.Active)
		{
			// HTTP settings are copied here at every start, so changes made to the fields while
			// the server was stopped take effect on the next Start.
			if (FKMIPTransport is TElKMIPHTTPServerTransport)
			{
				(FKMIPTransport as TElKMIPHTTPServerTransport).AuthRealm = FAuthRealm;
				(FKMIPTransport as TElKMIPHTTPServerTransport).AuthBasic = FAuthBasic;
				(FKMIPTransport as TElKMIPHTTPServerTransport).AllowKeepAlive = FAllowKeepAlive;
				(FKMIPTransport as TElKMIPHTTPServerTransport).AuthDigest = FAuthDigest;
				(FKMIPTransport as TElKMIPHTTPServerTransport).AuthDigestExpire = FAuthDigestExpire;
				(FKMIPTransport as TElKMIPHTTPServerTransport).AllowWebSockets = FAllowWebSockets;
				(FKMIPTransport as TElKMIPHTTPServerTransport).AllowCustomRequests = FAllowCustomRequests;
				(FKMIPTransport as TElKMIPHTTPServerTransport).AllowOptionsResponseWithoutAuth = FAllowOptionsResponseWithoutAuth;
				(FKMIPTransport as TElKMIPHTTPServerTransport).UseChunkedTransfer = FUseChunkedTransfer;
				(FKMIPTransport as TElKMIPHTTPServerTransport).UseCompression = FUseCompression;
				(FKMIPTransport as TElKMIPHTTPServerTransport).CompressionLevel = FCompressionLevel;
			}
			FKMIPTransport.Start(ListenPort);
		}
	}

	/// <summary>
	///  Stops the server.
	/// </summary>
	public void Stop()
	{
		TElKMIPSimpleServer pThis = this;
		if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pThis.InternalObjectID, "KMIPServer", "SBKMIPSimpleServer", "TElKMIPSimpleServer", "Stop", "Stop server");
		// Stop goes straight to the transport, and it also runs when the server was never
		// initialized.
		FKMIPTransport.Stop();
	}

	public string GetRequestHeader(long ConnectionId, string Header)
	{
		string result;
		// Headers exist only for an HTTP transport. With any other transport, the request header
		// lookup returns an empty string.
		if (FKMIPTransport is TElKMIPHTTPServerTransport)
			result = (FKMIPTransport as TElKMIPHTTPServerTransport).GetRequestHeader(ConnectionId, Header);
		else
			result = "";

		return result;
	}

	public string GetResponseHeader(long ConnectionId, string Header)
	{
		string result;
		// A non-HTTP transport gives an empty string, the same result as a header that is not
		// present.
		if (FKMIPTransport is TElKMIPHTTPServerTransport)
			result = (FKMIPTransport as TElKMIPHTTPServerTransport).GetResponseHeader(ConnectionId, Header);
		else
			result = "";

		return result;
	}

	public bool SetResponseHeader(long ConnectionId, string Header, string Value)
	{
		bool result;
		// This returns false for a non-HTTP transport; otherwise it returns the HTTP transport's
		// own result.
		if (FKMIPTransport is TElKMIPHTTPServerTransport)
			result = (FKMIPTransport as TElKMIPHTTPServerTransport).SetResponseHeader(ConnectionId, Header, Value);
		else
			result = false;

		return result;
	}
}
}

/*
 * Lists the callbacks a KMIP server raises: connection and TLS lifecycle, HTTP-style and
 * KMIP-level authentication, raw request and response bytes, and one group of callbacks per
 * key-management operation. Many operations come as a trio: a Before callback that takes an Action
 * array, the operation callback with an OperationStatus array, and an After callback with an
 * OperationStatus array again. Every array parameter is a reference type, so values the
 * implementer stores in it are visible to the server after the call. Every callback except
 * FireAccept and FireNotification takes a connection ID first.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IKmipEvents {
		/// <summary>
		/// This signature matches the authentication callback in IHttpServerEvents2 and
		/// ITimestampServerEvents, so one method can implement all three.
		/// </summary>
		void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);
		void FireHeadersPrepared(long ConnectionId);
		/// <summary>
		/// Among the connection callbacks, only Accept lacks a connection ID; it sees the remote
		/// address and port and can set Accept.
		/// </summary>
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireConnect(long ConnectionId, string RemoteAddress, int Port);
		void FireDisconnect(long ConnectionId);
		void FireTLSCertValidate(long ConnectionId, bool[] Accept);
		void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
		void FireTLSEstablished(long ConnectionId);
		void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
		void FireTLSShutdown(long ConnectionId);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireNotification(string EventID, string EventParam);
		/// <summary>
		/// Unlike the two-argument error callbacks elsewhere, this one adds a connection ID and
		/// Fatal and Remote flags; it matches ISocketEvents.
		/// </summary>
		void FireError(long ConnectionID, int Code, bool Fatal, bool Remote, string Description);
		/// <summary>
		/// FireRequest and FireResponse expose the raw request and response bytes for one
		/// connection.
		/// </summary>
		void FireRequest(long ConnectionId, byte[] RequestData);
		void FireResponse(long ConnectionId, byte[] ResponseData);
		/// <summary>
		/// This is a KMIP-level credential check, separate from the HTTP-style FireAuthAttempt
		/// above, with its own writable Accept.
		/// </summary>
		void FireKMIPAuthAttempt(long ConnectionId, string Username, string Password, bool[] Accept);
		/// <summary>
		/// The writable flag is named Reject, the opposite sense of the Accept and Allow flags
		/// elsewhere, so the implementer sets it to refuse.
		/// </summary>
		void FireOperationAttempt(long ConnectionId, string Operation, string Username, bool[] Reject);
		/// <summary>
		/// Generate trio: Before sees the public key ID, the operation callback writes CertId, and
		/// After can still change CertId and the status.
		/// </summary>
		void FireBeforeGenerate(long ConnectionId, string PublicKeyId, int[] Action);
		void FireGenerate(long ConnectionId, string PublicKeyId, string[] CertId, int[] OperationStatus);
		void FireAfterGenerate(long ConnectionId, string[] CertId, int[] OperationStatus);
		/// <summary>
		/// KeyAlgorithm and KeyLength are arrays here, so the handler can alter them, whereas
		/// FireGenerateKey receives them by value.
		/// </summary>
		void FireBeforeGenerateKey(long ConnectionId, string[] KeyAlgorithm, int[] KeyLength, int[] Action);
		void FireGenerateKey(long ConnectionId, string KeyAlgorithm, int KeyLength, string Group, string[] KeyId, int[] OperationStatus);
		void FireAfterGenerateKey(long ConnectionId, string[] KeyId, int[] OperationStatus);
		/// <summary>
		/// This works the same way as FireBeforeGenerateKey, with Scheme and SchemeParams also
		/// writable.
		/// </summary>
		void FireBeforeGenerateKeyPair(long ConnectionId, string[] KeyAlgorithm, int[] KeyLength, string[] Scheme, string[] SchemeParams, int[] Action);
		/// <summary>
		/// The key-pair operation writes both PrivateKeyId and PublicKeyId;
		/// FireAfterGenerateKeyPair can change both again.
		/// </summary>
		void FireGenerateKeyPair(long ConnectionId, string KeyAlgorithm, int KeyLength, string Scheme, string SchemeParams, string Group, string[] PrivateKeyId, string[] PublicKeyId, int[] OperationStatus);
		void FireAfterGenerateKeyPair(long ConnectionId, string[] PrivateKeyId, string[] PublicKeyId, int[] OperationStatus);
		/// <summary>
		/// In the Add and AddKey trios, Group is an array in every stage, so any stage can change
		/// it.
		/// </summary>
		void FireBeforeAdd(long ConnectionID, string[] Group, int[] Action);
		void FireAdd(long ConnectionId, string[] Group, string[] CertId, int[] OperationStatus);
		void FireAfterAdd(long ConnectionID, string[] Group, string[] CertId, int[] OperationStatus);
		void FireBeforeAddKey(long ConnectionID, string[] Group, int[] Action);
		void FireAddKey(long ConnectionId, string[] Group, string[] KeyId, int[] OperationStatus);
		void FireAfterAddKey(long ConnectionID, string[] Group, string[] KeyId, int[] OperationStatus);
		/// <summary>
		/// The list criteria are passed by value to all three List callbacks.
		/// </summary>
		void FireBeforeList(long ConnectionId, int ObjectType, int ObjectStatus, bool OnlyFreshObject, int[] Action);
		/// <summary>
		/// OffsetItems and MaximumItems appear only in the operation callback, which fills
		/// ObjectIds and LocatedItems.
		/// </summary>
		void FireList(long ConnectionId, int ObjectType, int ObjectStatus, bool OnlyFreshObject, int OffsetItems, int MaximumItems, string[] ObjectIds, int[] LocatedItems, int[] OperationStatus);
		void FireAfterList(long ConnectionId, int ObjectType, int ObjectStatus, bool OnlyFreshObject, string[] ObjectIds, int[] OperationStatus);
		void FireBeforeReadObject(long ConnectionId, string ObjectId, int[] Action);
		/// <summary>
		/// ObjectType is writable here but passed by value to FireAfterReadObject.
		/// </summary>
		void FireReadObject(long ConnectionId, string ObjectId, int[] ObjectType, int[] OperationStatus);
		void FireAfterReadObject(long ConnectionId, string ObjectId, int ObjectType, int[] OperationStatus);
		void FireBeforeRemoveObject(long ConnectionId, string ObjectId, int[] Action);
		void FireRemoveObject(long ConnectionId, string ObjectId, int[] OperationStatus);
		void FireAfterRemoveObject(long ConnectionID, string ObjectId, int[] OperationStatus);
		/// <summary>
		/// From this trio on through VerifyHash, CorrelationValue is an array in every stage, so
		/// each stage can replace it.
		/// </summary>
		void FireBeforeEncrypt(long ConnectionId, string ObjectId, string[] CorrelationValue, int[] Action);
		/// <summary>
		/// InitIndicator and FinalIndicator accompany Data. RandomIV is an input, and IV is
		/// writable here, unlike FireDecrypt, where IV is a plain string input.
		/// </summary>
		void FireEncrypt(long ConnectionId, string ObjectId, byte[] Data, bool InitIndicator, bool FinalIndicator, string BlockCipherMode, int TagLength, string PaddingMethod, bool RandomIV, string[] IV, string[] CorrelationValue, int[] OperationStatus);
		void FireAfterEncrypt(long ConnectionId, string ObjectId, byte[] EncryptedData, string[] CorrelationValue, int[] OperationStatus);
		void FireBeforeDecrypt(long ConnectionId, string ObjectId, string[] CorrelationValue, int[] Action);
		void FireDecrypt(long ConnectionId, string ObjectId, byte[] Data, string IV, bool InitIndicator, bool FinalIndicator, string BlockCipherMode, int TagLength, string PaddingMethod, string[] CorrelationValue, int[] OperationStatus);
		void FireAfterDecrypt(long ConnectionId, string ObjectId, byte[] DecryptedData, string[] CorrelationValue, int[] OperationStatus);
		/// <summary>
		/// InputIsHash is passed to all three Sign callbacks.
		/// </summary>
		void FireBeforeSign(long ConnectionId, string ObjectId, string Algorithm, string HashAlgorithm, bool InputIsHash, string[] CorrelationValue, int[] Action);
		void FireSign(long ConnectionId, string ObjectId, string Algorithm, string HashAlgorithm, bool InputIsHash, byte[] Data, bool InitIndicator, bool FinalIndicator, string[] CorrelationValue, int[] OperationStatus);
		void FireAfterSign(long ConnectionId, string ObjectId, bool InputIsHash, byte[] SignatureData, string[] CorrelationValue, int[] OperationStatus);
		void FireBeforeVerify(long ConnectionId, string ObjectId, string HashAlgorithm, bool InputIsHash, string[] CorrelationValue, int[] Action);
		/// <summary>
		/// The Verify operation writes ValidationResult, and FireAfterVerify can overwrite it.
		/// </summary>
		void FireVerify(long ConnectionId, string ObjectId, string HashAlgorithm, bool InputIsHash, byte[] Data, byte[] SignatureData, bool InitIndicator, bool FinalIndicator, int[] ValidationResult, string[] CorrelationValue, int[] OperationStatus);
		void FireAfterVerify(long ConnectionId, string ObjectId, bool InputIsHash, int[] ValidationResult, string[] CorrelationValue, int[] OperationStatus);
		void FireBeforeHash(long ConnectionId, string ObjectId, string HashAlgorithm, string[] CorrelationValue, int[] Action);
		void FireHash(long ConnectionId, string ObjectId, string HashAlgorithm, byte[] Data, bool InitIndicator, bool FinalIndicator, string[] CorrelationValue, int[] OperationStatus);
		void FireAfterHash(long ConnectionId, string ObjectId, byte[] HashedData, string[] CorrelationValue, int[] OperationStatus);
		void FireBeforeVerifyHash(long ConnectionId, string ObjectId, string HashAlgorithm, string[] CorrelationValue, int[] Action);
		/// <summary>
		/// VerifyHash takes MACData alongside Data and writes IsValid, which FireAfterVerifyHash
		/// can change again.
		/// </summary>
		void FireVerifyHash(long ConnectionId, string ObjectId, string HashAlgorithm, byte[] Data, byte[] MACData, bool InitIndicator, bool FinalIndicator, bool[] IsValid, string[] CorrelationValue, int[] OperationStatus);
		void FireAfterVerifyHash(long ConnectionId, string ObjectId, bool[] IsValid, string[] CorrelationValue, int[] OperationStatus);
		/// <summary>
		/// In the DeriveKey callbacks, ObjectIds is a single string, not an array.
		/// </summary>
		void FireBeforeDeriveKey(long ConnectionId, int ObjectType, string ObjectIds, string DerivationMethod, int[] Action);
		void FireDeriveKey(long ConnectionId, int ObjectType, string ObjectIds, string DerivationMethod, byte[] InitializationVector, byte[] DerivationData, string[] NewKeyId, int[] OperationStatus);
		void FireAfterDeriveKey(long ConnectionId, string[] NewKeyId, int[] OperationStatus);
		/// <summary>
		/// ReKey, RekeyKeyPair and ReCertify share one shape: an old ID, then an Offset and Group
		/// in the operation callback, with the new ID or IDs written by the operation and After
		/// callbacks.
		/// </summary>
		void FireBeforeReKey(long ConnectionId, string OldKeyId, int[] Action);
		void FireReKey(long ConnectionId, string OldKeyId, int Offset, string Group, string[] NewKeyId, int[] OperationStatus);
		void FireAfterReKey(long ConnectionId, string[] NewKeyId, int[] OperationStatus);
		void FireBeforeRekeyKeyPair(long ConnectionId, string OldPrivateKeyId, int[] Action);
		void FireRekeyKeyPair(long ConnectionId, string OldPrivateKeyId, int Offset, string Group, string[] NewPrivateKeyId, string[] NewPublicKeyId, int[] OperationStatus);
		void FireAfterRekeyKeyPair(long ConnectionId, string[] NewPrivateKeyId, string[] NewPublicKeyId, int[] OperationStatus);
		void FireBeforeReCertify(long ConnectionId, string OldCertId, int[] Action);
		void FireReCertify(long ConnectionId, string OldCertId, int Offset, string Group, string[] NewCertId, int[] OperationStatus);
		void FireAfterReCertify(long ConnectionId, string[] NewCertId, int[] OperationStatus);
		/// <summary>
		/// In the ObtainLease trio, LeaseTime and LastChangeDate are writable in both the operation
		/// and After callbacks.
		/// </summary>
		void FireBeforeObtainLease(long ConnectionId, string ObjectId, int[] Action);
		void FireObtainLease(long ConnectionId, string ObjectId, int[] LeaseTime, string[] LastChangeDate, int[] OperationStatus);
		void FireAfterObtainLease(long ConnectionId, string ObjectId, int[] LeaseTime, string[] LastChangeDate, int[] OperationStatus);
		/// <summary>
		/// RevokeObject, ListAttributes, DeleteAttribute, Check and the remaining operations below
		/// have no Before or After callback declared.
		/// </summary>
		void FireRevokeObject(long ConnectionId, string ObjectId, int ReasonCode, string ReasonMessage, int[] OperationStatus);
		void FireListAttributes(long ConnectionId, string ObjectId, string[] AttributeNames, int[] OperationStatus);
		/// <summary>
		/// Browsing is bracketed by FireBeforeBrowse and FireAfterBrowse, with FireReadAttribute
		/// declared between them; it writes AttributeValue.
		/// </summary>
		void FireBeforeBrowse(long ConnectionId, string ObjectId, int[] Action);
		void FireReadAttribute(long ConnectionId, string ObjectId, string AttributeName, string[] AttributeValue, int[] OperationStatus);
		void FireAfterBrowse(long ConnectionId, string ObjectId, int[] OperationStatus);
		/// <summary>
		/// Editing is bracketed the same way, with FireSetAttribute receiving the new value by
		/// value.
		/// </summary>
		void FireBeforeEdit(long ConnectionId, string ObjectId, int[] Action);
		void FireSetAttribute(long ConnectionId, string ObjectId, string AttributeName, string AttributeValue, int[] OperationStatus);
		void FireAfterEdit(long ConnectionId, string ObjectId, int[] OperationStatus);
		void FireDeleteAttribute(long ConnectionId, string ObjectId, string AttributeName, string[] AttributeValue, int[] OperationStatus);
		/// <summary>
		/// Check writes UsageLimitsCount as a long array, while FireGetUsageAllocation receives its
		/// count as an int.
		/// </summary>
		void FireCheck(long ConnectionId, string ObjectId, long[] UsageLimitsCount, int[] CryptographicUsageMask, int[] LeaseTime, int[] OperationStatus);
		void FireGetUsageAllocation(long ConnectionId, string ObjectId, int UsageLimitsCount, int[] OperationStatus);
		void FireActivateObject(long ConnectionId, string ObjectId, int[] OperationStatus);
		void FireArchiveObject(long ConnectionId, string ObjectId, int[] OperationStatus);
		void FireRecoverObject(long ConnectionId, string ObjectId, int[] OperationStatus);
		void FireValidateChain(long ConnectionId, string ObjectIds, int[] Validity, int[] OperationStatus);
		/// <summary>
		/// Cancel and Poll take an AsyncCorrelationValue string; Cancel also writes a
		/// CancellationResult.
		/// </summary>
		void FireCancel(long ConnectionId, string AsyncCorrelationValue, int[] CancellationResult, int[] OperationStatus);
		void FirePoll(long ConnectionId, string AsyncCorrelationValue, int[] OperationStatus);
		void FireRNGGenerate(long ConnectionId, int DataLength, int[] OperationStatus);
		/// <summary>
		/// RNGSeed gets the seed bytes and writes back how many were used.
		/// </summary>
		void FireRNGSeed(long ConnectionId, byte[] Data, int[] BytesUsed, int[] OperationStatus);
	}
}

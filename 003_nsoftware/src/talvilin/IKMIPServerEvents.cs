/*
 * Callbacks for a KMIP server. The declaration groups them as connection and authentication
 * events, TLS events, shared error and traffic events, then KMIP operations, most of them declared
 * as Before, main and After triads. Nearly every operation callback takes an int[] errorCode.
 * Arrays are reference types, so a handler writes results into their elements and the caller reads
 * them back. The first argument is a long named connectionID up to the remove-object calls and
 * operationid from the encryption calls onward.
 */
namespace talvilin
{


public interface IKMIPServerEvents
{
	/// <summary>
	/// The handler can set validCredentials. Compare FireKMIPAuthAttempt, which takes only clientID
	/// and password.
	/// </summary>
	void FireAuthAttempt(long ConnectionID, string eventOrReq, string opName, string userInfo, string authInfo, string password, bool[] validCredentials);
	void FireHeadersPrepared(long ConnectionID);
	/// <summary>
	/// Takes no ConnectionID, only the client address and port; the handler can write into Accept.
	/// </summary>
	void FireAccept(string ClientAddress, int ClientPort, bool[] Accept);
	void FireConnect(long ConnectionID, string Address, int Port);
	void FireDisconnect(long ConnectionID);

	// TLS events
	void FireTLSCertValidate(long connectionID, bool[] isOk);
	/// <summary>
	/// The handler can write AcceptCertificate, whereas FireTLSEstablished and FireTLSShutdown take
	/// only the connection ID.
	/// </summary>
	void FireTLSHandshake(long connectionID, string hint, bool[] AcceptCertificate);
	void FireTLSEstablished(long connectionID);
	/// <summary>
	/// Identity and PSK are both string arrays, so the handler can supply each of them.
	/// </summary>
	void FireTLSPSK(long connectionID, string hint, string[] Identity, string[] PSK);
	void FireTLSShutdown(long connectionID);
	/// <summary>
	/// The handler can write into the data array, the only array parameter of this call.
	/// </summary>
	void FireExternalSign(long connectionID, string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireNotification(string eventID, string eventParam);

	// -- Unified interface events --
	void FireError(long connectionID, int errorCode, bool isClientError, bool isCritical, string description);
	void FireRequest(long connectionID, byte[] request);
	void FireResponse(long connectionID, byte[] response);

	// -- KMIP Service events --
	void FireKMIPAuthAttempt(long connectionID, string clientID, string password, bool[] accept);
	void FireOperationAttempt(long connectionID, string clientID, string operation, bool[] accept);
	/// <summary>
	/// Each call of the Generate triad takes int[] errorCode, so any stage can write an error code
	/// for the caller to read.
	/// </summary>
	void FireBeforeGenerate(long connectionID, string templateName, int[] errorCode);
	/// <summary>
	/// ID is a string array here, so the handler can write it; FireAfterGenerate also takes it as
	/// string[].
	/// </summary>
	void FireGenerate(long connectionID, string templateName, string[] ID, int[] errorCode);
	void FireAfterGenerate(long connectionID, string[] ID, int[] errorCode);
	/// <summary>
	/// This is the only Before call that exposes a writable int[] algorithm.
	/// </summary>
	void FireBeforeGenerateKey(long connectionID, string[] ID, int[] errorCode, int[] algorithm);
	/// <summary>
	/// The algorithm comes both as an int and as the algorithmOid string, as in the key pair,
	/// derive, rekey and recertify calls.
	/// </summary>
	void FireGenerateKey(long connectionID, string templateName, int algorithm, string algorithmOid, string[] ID, int[] errorCode);
	void FireAfterGenerateKey(long connectionID, string[] ID, int[] errorCode);
	/// <summary>
	/// Besides publicID and privateID, the handler can write privateUsage and
	/// checkpointPrivateUsage.
	/// </summary>
	void FireBeforeGenerateKeyPair(long connectionID, string[] publicID, int[] errorCode, string[] privateID, string[] privateUsage, int[] checkpointPrivateUsage);
	/// <summary>
	/// Here publicID and privateID are plain strings, while the usage lists are arrays.
	/// FireAfterGenerateKeyPair takes the IDs as string[] instead.
	/// </summary>
	void FireGenerateKeyPair(long connectionID, string templateName, int algorithm, string algorithmOid, string publicID, string privateID, string[] publicUsage, string[] privateUsage, int[] errorCode);
	void FireAfterGenerateKeyPair(long connectionID, string[] publicID, string[] privateID, int[] errorCode);
	void FireBeforeAdd(long connectionID, string[] ID, int[] errorCode);
	/// <summary>
	/// cert is a string array too, so the handler can write into cert as well as ID.
	/// </summary>
	void FireAdd(long connectionID, string[] cert, string[] ID, int[] errorCode);
	/// <summary>
	/// attrString is a string array, so the handler can write attribute text along with ID.
	/// </summary>
	void FireAfterAdd(long connectionID, string[] ID, string[] attrString, int[] errorCode);
	void FireBeforeAddKey(long connectionID, string[] ID, int[] errorCode);
	void FireAddKey(long connectionID, string[] key, string[] ID, int[] errorCode);
	void FireAfterAddKey(long connectionID, string[] ID, string[] attrString, int[] errorCode);
	/// <summary>
	/// checkpointStage and offset are plain values here. FireList adds offsetValue and maxItems,
	/// plus writable ID and infoIndex slots.
	/// </summary>
	void FireBeforeList(long connectionID, int objectType, int checkpointStage, bool offset, int[] errorCode);
	void FireList(long connectionID, int objectType, int stage, bool offset, int offsetValue, int maxItems, string[] ID, int[] infoIndex, int[] errorCode);
	void FireAfterList(long connectionID, int objectType, int checkpointStage, bool offset, string[] ids, int[] errorCode);
	void FireBeforeReadObject(long connectionID, string ID, int[] errorCode);
	/// <summary>
	/// objectType is writable here but is a plain int in FireAfterReadObject.
	/// </summary>
	void FireReadObject(long connectionID, string ID, int[] objectType, int[] errorCode);
	void FireAfterReadObject(long connectionID, string ID, int objectType, int[] errorCode);
	void FireBeforeRemoveObject(long connectionID, string ID, int[] errorCode);
	void FireRemoveObject(long connectionID, string ID, int[] errorCode);
	void FireAfterRemoveObject(long connectionID, string ID, int[] errorCode);
	/// <summary>
	/// cipheringData is a writable string[] in the Before and After calls. In FireEncrypt it is a
	/// plain string, paired with hadCipheringData.
	/// </summary>
	void FireBeforeEncrypt(long operationid, string ID, string[] cipheringData, int[] errorCode);
	/// <summary>
	/// result and attrString are the writable arrays. useDefault and iV are bools passed by value.
	/// </summary>
	void FireEncrypt(long operationid, string ID, byte[] plainData, bool useDefault, bool iV, string algorithm, int mode, string cipheringData, bool hadCipheringData, string[] attrString, string[] result, int[] errorCode);
	void FireAfterEncrypt(long operationid, string ID, byte[] plainData, string[] cipheringData, int[] errorCode);
	void FireBeforeDecrypt(long operationid, string ID, string[] cipheringData, int[] errorCode);
	/// <summary>
	/// Mirrors FireEncrypt with cipherText in place of plainData, but attrString here is a plain
	/// string rather than an array.
	/// </summary>
	void FireDecrypt(long operationid, string ID, byte[] cipherText, string cipheringData, bool useDefault, bool iV, string algorithm, int mode, string attrString, string[] result, int[] errorCode);
	void FireAfterDecrypt(long operationid, string ID, byte[] cipherText, string[] cipheringData, int[] errorCode);
	void FireBeforeSign(long operationid, string ID, string cert, string algorithm, bool hashOnly, string[] cipheringData, int[] errorCode);
	/// <summary>
	/// fromHash and cipheringDataPresent are passed by value. This call has no result slot, while
	/// FireAfterSign carries a byte[] result.
	/// </summary>
	void FireSign(long operationid, string ID, string cert, string algorithm, bool hashOnly, byte[] inputData, bool fromHash, bool cipheringDataPresent, string[] cipheringData, int[] errorCode);
	void FireAfterSign(long operationid, string ID, bool fromHash, byte[] result, string[] cipheringData, int[] errorCode);
	void FireBeforeVerify(long operationid, string ID, string cert, bool hashOnly, string[] cipheringData, int[] errorCode);
	/// <summary>
	/// pos and attrString are writable and are also declared on FireAfterVerify, where verified is
	/// a plain bool.
	/// </summary>
	void FireVerify(long operationid, string ID, string cert, bool hashOnly, byte[] data, byte[] signature, bool fromHash, bool p7, int[] pos, string[] attrString, int[] errorCode);
	void FireAfterVerify(long operationid, string ID, bool verified, int[] pos, string[] attrString, int[] errorCode);
	void FireBeforeHash(long operationid, string ID, string hashingAlgorithm, string[] cipheringData, int[] errorCode);
	void FireHash(long operationid, string ID, string algorithm, byte[] data, bool useDefault, bool cipheringDataPresent, string[] cipheringData, int[] errorCode);
	void FireAfterHash(long operationid, string ID, byte[] hash, string[] cipheringData, int[] errorCode);
	void FireBeforeVerifyHash(long operationid, string ID, string hashingAlgorithm, string[] cipheringData, int[] errorCode);
	/// <summary>
	/// Unlike FireVerify, the outcome here is a writable bool[] result, and FireAfterVerifyHash
	/// takes verified as a bool[] as well.
	/// </summary>
	void FireVerifyHash(long operationid, string ID, string algorithm, byte[] data, byte[] hash, bool useDefault, bool cipheringDataPresent, bool[] result, string[] cipheringData, int[] errorCode);
	void FireAfterVerifyHash(long operationid, string ID, bool[] verified, string[] cipheringData, int[] errorCode);
	void FireBeforeDeriveKey(long operationid, int algorithm, string sourceID, string destinationID, int[] errorCode);
	/// <summary>
	/// derivationParameters and iV are byte arrays, and attrString is a writable string array.
	/// </summary>
	void FireDeriveKey(long operationid, int algorithm, string algorithmOid, string ID, byte[] derivationParameters, byte[] iV, string[] attrString, int[] errorCode);
	void FireAfterDeriveKey(long operationid, string[] ID, int[] errorCode);
	void FireBeforeReKey(long operationid, string sourceID, int[] errorCode);
	void FireReKey(long operationid, string ID, int algorithm, string algorithmOid, string[] attrString, int[] errorCode);
	void FireAfterReKey(long operationid, string[] ID, int[] errorCode);
	void FireBeforeRekeyKeyPair(long operationid, string sourceID, int[] errorCode);
	/// <summary>
	/// Attributes come as two string arrays, attrEntries and attrValues, instead of one attrString.
	/// </summary>
	void FireRekeyKeyPair(long operationid, string ID, int algorithm, string algorithmOid, string[] attrEntries, string[] attrValues, int[] errorCode);
	/// <summary>
	/// Both publicId and privateId are writable string arrays, as in FireAfterGenerateKeyPair.
	/// </summary>
	void FireAfterRekeyKeyPair(long operationid, string[] publicId, string[] privateId, int[] errorCode);
	void FireBeforeReCertify(long operationid, string sourceID, int[] errorCode);
	void FireReCertify(long operationid, string ID, int algorithm, string algorithmOid, string[] attrString, int[] errorCode);
	void FireAfterReCertify(long operationid, string[] ID, int[] errorCode);
	void FireBeforeObtainLease(long operationid, string ID, int[] errorCode);
	/// <summary>
	/// leaseTime and days are writable here and again in FireAfterObtainLease, so either call can
	/// set them.
	/// </summary>
	void FireObtainLease(long operationid, string ID, int[] errorCode, string[] leaseTime, int[] days);
	void FireAfterObtainLease(long operationid, string ID, int[] errorCode, string[] leaseTime, int[] days);
	/// <summary>
	/// No Before or After call is declared for revocation; reason and MessageText are passed by
	/// value.
	/// </summary>
	void FireRevokeObject(long operationid, string ID, int reason, string MessageText, int[] errorCode);

	// browsing and editing attributes events
	void FireListAttributes(long operationid, string ID, string[] attributeList, int[] errorCode);
	void FireBeforeBrowse(long operationid, string ID, int[] errorCode);
	void FireReadAttribute(long operationid, string ID, string name, string[] value, int[] errorCode);
	void FireAfterBrowse(long operationid, string ID, int[] errorCode);
	void FireBeforeEdit(long operationid, string ID, int[] errorCode);
	/// <summary>
	/// Only FireSetAttribute takes value as a plain string; the read and delete calls take it as
	/// string[].
	/// </summary>
	void FireSetAttribute(long operationid, string ID, string name, string value, int[] errorCode);
	void FireAfterEdit(long operationid, string ID, int[] errorCode);
	void FireDeleteAttribute(long operationid, string ID, string name, string[] value, int[] errorCode);

	// other events
	void FireCheck(long operationid, string procName, long[] parameters, int[] batchItemStatus, int[] batchItemRef, int[] errorCode);
	void FireGetUsageAllocation(long operationid, string ID, int objectType, int[] errorCode);
	void FireActivateObject(long operationid, string ID, int[] errorCode);
	void FireArchiveObject(long operationid, string ID, int[] errorCode);
	void FireRecoverObject(long operationid, string ID, int[] errorCode);
	/// <summary>
	/// certcount is an int array that the handler can write alongside errorCode.
	/// </summary>
	void FireValidateChain(long operationId, string ID, int[] certcount, int[] errorCode);
	/// <summary>
	/// The item is named by the string oid, and cancelResult is writable alongside errorCode.
	/// </summary>
	void FireCancel(long operationid, string oid, int[] cancelResult, int[] errorCode);
	void FirePoll(long operationid, string userInfo, int[] errorCode);

	// RNG events
	void FireRNGGenerate(long operationid, int bytesNeeded, int[] errorCode);
	/// <summary>
	/// utilizedBytes is a writable int array next to the seedBuffer bytes and errorCode.
	/// </summary>
	void FireRNGSeed(long operationid, byte[] seedBuffer, int[] utilizedBytes, int[] errorCode);
}
}

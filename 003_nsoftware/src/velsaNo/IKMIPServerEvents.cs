/*
 * Declares the callbacks a key-management server raises for each connection: accept and connect,
 * TLS stages, two kinds of authentication attempt, raw request and response bytes, and a group of
 * hooks for each operation it handles. Most operations come as Before, main and After methods
 * sharing parameter names such as objectIdentifier, and most hooks carry an int array result slot.
 * Because every method returns void, the handler passes results, identifiers and verdicts back by
 * writing into array parameters; plain parameters are input only. Parameter names are camelCase,
 * unlike the other event interfaces in this namespace.
 */
namespace velsaNo {
  public interface IKMIPServerEvents {
    /// <summary>
    /// Receives relying-party, response and assertion IDs with the user name and its format; cancel
    /// is the handler's writable flag. FireKMIPAuthAttempt below receives a user name and password
    /// instead and returns an allow flag.
    /// </summary>
    void FireAuthAttempt(long connectionId, string relyingPartyId, string responseId, string assertionId, string userNameFormat, string userName, bool[] cancel);
    void FireHeadersPrepared(long connectionId);
    /// <summary>
    /// The only connection hook here without a connectionId: the peer is known by address and port
    /// alone, and accept takes the handler's verdict.
    /// </summary>
    void FireAccept(string address, int port, bool[] accept);
    void FireConnect(long connectionId, string address, int port);
    void FireDisconnect(long connectionId);
    /// <summary>
    /// No certificate data is passed, only the connection and the writable accept flag.
    /// </summary>
    void FireTLSCertValidate(long connectionId, bool[] accept);
    void FireTLSHandshake(long connectionId, string host, bool[] allow);
    void FireTLSEstablished(long connectionId);
    /// <summary>
    /// hint is input; identity and pSK are arrays the handler fills in.
    /// </summary>
    void FireTLSPSK(long connectionId, string hint, string[] identity, string[] pSK);
    void FireTLSShutdown(long connectionId);
    void FireExternalSign(long connectionId, string certificate, string hashAlgorithm, string pKeyAlgorithm, string data, string[] signature);
    void FireNotification(string eventId, string eventParam);
    /// <summary>
    /// fatal and remote are separate flags, so any combination of the two can be reported.
    /// </summary>
    void FireError(long connectionId, int errorCode, bool fatal, bool remote, string message);
    /// <summary>
    /// Raw bytes of an incoming request for this connection; FireResponse passes the outgoing bytes
    /// the same way.
    /// </summary>
    void FireRequest(long connectionId, byte[] value);
    void FireResponse(long connectionId, byte[] value);
    void FireKMIPAuthAttempt(long connectionId, string userName, string password, bool[] allow);
    void FireOperationAttempt(long connectionId, string operationName, string objectIdentifier, bool[] allow);
    void FireBeforeGenerate(long connectionId, string operationName, int[] result);
    /// <summary>
    /// objectIdentifier is an array here and in FireAfterGenerate, so the handler can set or
    /// replace the identifier of the new object.
    /// </summary>
    void FireGenerate(long connectionId, string operationName, string[] objectIdentifier, int[] result);
    void FireAfterGenerate(long connectionId, string[] objectIdentifier, int[] result);
    /// <summary>
    /// cryptoAttrsIndex is a writable int slot alongside the identifier.
    /// </summary>
    void FireBeforeGenerateKey(long connectionId, string[] objectIdentifier, int[] cryptoAttrsIndex, int[] result);
    /// <summary>
    /// Each call carries one attrType and attrValue pair, so a key with several attributes needs
    /// one call per pair.
    /// </summary>
    void FireGenerateKey(long connectionId, string operationName, int attrType, string attrValue, string[] objectIdentifier, int[] result);
    void FireAfterGenerateKey(long connectionId, string[] objectIdentifier, int[] result);
    /// <summary>
    /// The private and public halves of a pair get separate identifier slots, and the same holds
    /// for the two methods that follow.
    /// </summary>
    void FireBeforeGenerateKeyPair(long connectionId, string[] privateObjectIdentifier, int[] privateCryptoAttrsIndex, string[] publicObjectIdentifier, string[] publicCryptoAttrsIndex, int[] result);
    /// <summary>
    /// lookupAttr and lookupVal are an extra name and value pair passed in next to the attribute
    /// being set.
    /// </summary>
    void FireGenerateKeyPair(long connectionId, string operationName, int attrType, string attrValue, string lookupAttr, string lookupVal, string[] privateObjectIdentifier, string[] publicObjectIdentifier, int[] result);
    void FireAfterGenerateKeyPair(long connectionId, string[] privateObjectIdentifier, string[] publicObjectIdentifier, int[] result);
    void FireBeforeAdd(long connectionId, string[] objectIdentifier, int[] result);
    /// <summary>
    /// Both objectType and objectIdentifier are writable, so the handler can report what kind of
    /// object it stored as well as its identifier.
    /// </summary>
    void FireAdd(long connectionId, string[] objectType, string[] objectIdentifier, int[] result);
    void FireAfterAdd(long connectionId, string[] objectType, string[] objectIdentifier, int[] result);
    void FireBeforeAddKey(long connectionId, string[] objectIdentifier, int[] result);
    void FireAddKey(long connectionId, string[] objectType, string[] objectIdentifier, int[] result);
    void FireAfterAddKey(long connectionId, string[] objectType, string[] objectIdentifier, int[] result);
    /// <summary>
    /// objectTypeCount is a count of requested types, and cryptoAttributesPresent says whether
    /// crypto attributes came with the request.
    /// </summary>
    void FireBeforeList(long connectionId, int offset, int objectTypeCount, bool cryptoAttributesPresent, int[] result);
    /// <summary>
    /// objectsToReturn is the requested number and objectsReturned the handler's writable count;
    /// FireAfterList then receives objectsReturned as a plain int.
    /// </summary>
    void FireList(long connectionId, int offset, int objectsToReturn, bool storageStatusMaskPresent, int objectIdentifierIndex, int cryptoAttributesIndex, string[] objectIdentifier, int[] objectsReturned, int[] result);
    void FireAfterList(long connectionId, int offset, int objectsReturned, bool cryptoAttributesPresent, string[] objectIdentifier, int[] result);
    void FireBeforeReadObject(long connectionId, string issuerName, int[] result);
    /// <summary>
    /// certificateLen is writable here but arrives as a plain int in FireAfterReadObject.
    /// </summary>
    void FireReadObject(long connectionId, string operationName, int[] certificateLen, int[] result);
    void FireAfterReadObject(long connectionId, string issuerName, int certificateLen, int[] result);
    void FireBeforeRemoveObject(long connectionId, string objectIdentifier, int[] result);
    void FireRemoveObject(long connectionId, string objectIdentifier, int[] result);
    void FireAfterRemoveObject(long connectionId, string objectIdentifier, int[] result);
    /// <summary>
    /// cryptParams is writable, so the handler can adjust the parameters before FireEncrypt runs.
    /// </summary>
    void FireBeforeEncrypt(long connectionId, string objectIdentifier, string[] cryptParams, int[] result);
    /// <summary>
    /// data, the algorithm, its block length and mode, and the storeIV flag are inputs; iV and
    /// encryptedData are the arrays the handler fills with the outputs.
    /// </summary>
    void FireEncrypt(long connectionId, string objectIdentifier, byte[] data, bool dataIsProcessed, bool deterministic, string encryptionAlg, int encryptionAlgBlockLen, string encryptionMode, bool storeIV, string[] iV, string[] encryptedData, int[] result);
    /// <summary>
    /// Receives the ciphertext bytes and a writable responseCryptParams slot.
    /// </summary>
    void FireAfterEncrypt(long connectionId, string objectIdentifier, byte[] ciphertext, string[] responseCryptParams, int[] result);
    void FireBeforeDecrypt(long connectionId, string objectIdentifier, string[] cryptParams, int[] result);
    /// <summary>
    /// dataIsProcessedSpecified says whether dataIsProcessed was given at all; iVLenOrCounter is
    /// one int that holds either an IV length or a counter, and decryptedData is the writable
    /// output.
    /// </summary>
    void FireDecrypt(long connectionId, string objectIdentifier, byte[] ciphertext, string encryptionAlg, bool dataIsProcessed, bool dataIsProcessedSpecified, string encryptionMode, int iVLenOrCounter, string iV, string[] decryptedData, int[] result);
    void FireAfterDecrypt(long connectionId, string objectIdentifier, byte[] plaintext, string[] responseCryptParams, int[] result);
    void FireBeforeSign(long connectionId, string objectIdentifier, string digestAlg, string signingAlg, bool dataIsProcessed, string[] cryptoAlgs, int[] result);
    /// <summary>
    /// tbs holds the bytes to sign and signature is the writable output; deterministicDSA comes
    /// before its Specified flag here.
    /// </summary>
    void FireSign(long connectionId, string objectIdentifier, string digestAlg, string signingAlg, bool dataIsProcessed, byte[] tbs, bool deterministicDSA, bool deterministicDSASpecified, string[] signature, int[] result);
    void FireAfterSign(long connectionId, string objectIdentifier, bool isData, byte[] tbs, string[] responseSigningAlg, int[] result);
    void FireBeforeVerify(long connectionId, string objectIdentifier, string digestAlg, bool dataIsProcessed, string[] cryptoAlgs, int[] result);
    /// <summary>
    /// The Specified flag comes before deterministicECDSA here but after it in FireVerifyHash, so
    /// positional arguments must follow each signature's own order. signatureValidity and
    /// signatureAlgorithm are writable.
    /// </summary>
    void FireVerify(long connectionId, string objectIdentifier, string digestAlg, bool dataIsProcessed, byte[] tbs, byte[] signature, bool deterministicECDSASpecified, bool deterministicECDSA, int[] signatureValidity, string[] signatureAlgorithm, int[] result);
    void FireAfterVerify(long connectionId, string objectIdentifier, bool isData, int[] signatureValidity, string[] signatureAlgorithm, int[] result);
    void FireBeforeHash(long connectionId, string objectIdentifier, string digestAlg, string[] digestAlgorithm, int[] result);
    /// <summary>
    /// Here result is the byte array of data and _result is the int status slot, unlike the other
    /// hooks, where result is the int slot.
    /// </summary>
    void FireHash(long connectionId, string objectIdentifier, string digestAlg, byte[] result, bool dataIsProcessed, bool special, string[] digestAlgorithm, int[] _result);
    void FireAfterHash(long connectionId, string objectIdentifier, byte[] data, string[] digestAlgorithm, int[] result);
    void FireBeforeVerifyHash(long connectionId, string objectIdentifier, string digestAlg, string[] digestAlgorithm, int[] result);
    /// <summary>
    /// hashResult is a writable bool that carries the outcome of the check.
    /// </summary>
    void FireVerifyHash(long connectionId, string objectIdentifier, string digestAlg, byte[] tbs, byte[] signature, bool deterministicECDSA, bool deterministicECDSASpecified, bool[] hashResult, string[] digestAlgorithm, int[] result);
    void FireAfterVerifyHash(long connectionId, string objectIdentifier, bool[] hashResult, string[] digestAlgorithm, int[] result);
    void FireBeforeDeriveKey(long connectionId, int certIndex, string derivationMethod, string derivationParameter, int[] result);
    /// <summary>
    /// derKeyDataOrIdentifier is one writable slot that carries either derived key data or an
    /// identifier.
    /// </summary>
    void FireDeriveKey(long connectionId, int certIndex, string derivationMethod, string derivationParameter, byte[] initVector, byte[] derKeyData, string[] derKeyDataOrIdentifier, int[] result);
    void FireAfterDeriveKey(long connectionId, string[] derKeyDataOrIdentifier, int[] result);
    void FireBeforeReKey(long connectionId, string oldObjectIdentifier, int[] result);
    /// <summary>
    /// The old identifier is input and newObjectIdentifier receives the replacement; the
    /// RekeyKeyPair and ReCertify groups follow the same pattern.
    /// </summary>
    void FireReKey(long connectionId, string oldObjectIdentifier, int attrType, string attrValue, string[] newObjectIdentifier, int[] result);
    void FireAfterReKey(long connectionId, string[] newObjectIdentifier, int[] result);
    void FireBeforeRekeyKeyPair(long connectionId, string oldObjectIdentifier, int[] result);
    void FireRekeyKeyPair(long connectionId, string oldObjectIdentifier, int attrType, string attrValue, string[] privateObjectIdentifier, string[] publicObjectIdentifier, int[] result);
    void FireAfterRekeyKeyPair(long connectionId, string[] privateObjectIdentifier, string[] publicObjectIdentifier, int[] result);
    void FireBeforeReCertify(long connectionId, string oldObjectIdentifier, int[] result);
    void FireReCertify(long connectionId, string oldObjectIdentifier, int attrType, string attrValue, string[] newObjectIdentifier, int[] result);
    void FireAfterReCertify(long connectionId, string[] newObjectIdentifier, int[] result);
    void FireBeforeObtainLease(long connectionId, string objectIdentifier, int[] result);
    /// <summary>
    /// result comes before the two output slots here, unlike most hooks, where it comes last;
    /// outLastChangeDate and outTTL are writable.
    /// </summary>
    void FireObtainLease(long connectionId, string objectIdentifier, int[] result, string[] outLastChangeDate, int[] outTTL);
    void FireAfterObtainLease(long connectionId, string objectIdentifier, int[] result, string[] outLastChangeDate, int[] outTTL);
    /// <summary>
    /// Revoke has a single hook with one attribute pair and no Before or After methods.
    /// </summary>
    void FireRevokeObject(long connectionId, string objectIdentifier, int attrType, string attrValue, int[] result);
    void FireListAttributes(long connectionId, string objectIdentifier, string[] attributeName, int[] result);
    void FireBeforeBrowse(long connectionId, string objectIdentifier, int[] result);
    /// <summary>
    /// Identifies the object by objectStorageID where the browse hooks around it use
    /// objectIdentifier.
    /// </summary>
    void FireReadAttribute(long connectionId, string objectStorageID, string attributeName, string[] attributeValue, int[] result);
    void FireAfterBrowse(long connectionId, string objectIdentifier, int[] result);
    void FireBeforeEdit(long connectionId, string objectIdentifier, int[] result);
    void FireSetAttribute(long connectionId, string objectIdentifier, string attributeName, string attributeValue, int[] result);
    void FireAfterEdit(long connectionId, string objectIdentifier, int[] result);
    /// <summary>
    /// currentAttributeValue is an array, so the handler can write the current value back.
    /// </summary>
    void FireDeleteAttribute(long connectionId, string objectIdentifier, string attributeName, string[] currentAttributeValue, int[] result);
    /// <summary>
    /// usageMask, attrType, result and act are all writable arrays; usageMask is long, so the mask
    /// can use more than 32 bits.
    /// </summary>
    void FireCheck(long connectionId, string objectIdentifier, long[] usageMask, int[] attrType, int[] result, int[] act);
    void FireGetUsageAllocation(long connectionId, string objectIdentifier, int maxUsageCount, int[] result);
    void FireActivateObject(long connectionId, string objectIdentifier, int[] result);
    void FireArchiveObject(long connectionId, string objectIdentifier, int[] result);
    void FireRecoverObject(long connectionId, string objectIdentifier, int[] result);
    /// <summary>
    /// Takes two int slots, result and result1; FireCancel does the same.
    /// </summary>
    void FireValidateChain(long connectionId, string objectIdentifier, int[] result, int[] result1);
    void FireCancel(long connectionId, string operationName, int[] result, int[] result1);
    void FirePoll(long connectionId, string operationName, int[] result);
    void FireRNGGenerate(long connectionId, int requiredBytes, int[] result);
    /// <summary>
    /// This hook has result1 and result2 and no slot named result.
    /// </summary>
    void FireRNGSeed(long connectionId, byte[] seedValue, int[] result1, int[] result2);
  }
}

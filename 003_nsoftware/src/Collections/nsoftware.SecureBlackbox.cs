/*
 * Declares the event contracts for the Collections namespace: interfaces made of Fire-prefixed
 * methods, and delegate types for single handlers. No state or logic lives here; each member fixes
 * what data goes to a receiver and what the receiver can hand back. Interface methods return
 * results through array parameters such as bool[] Accept or int[] OperationStatus: arrays are
 * passed as references, so a value the implementer writes into an element is visible to the caller
 * after the call. Delegates do the same with ref parameters. Many interfaces repeat Error,
 * Notification and TLS members with slightly different parameter lists, so each implementer has to
 * match the exact signatures of its own interface.
 */
using Core;
namespace Collections {
  using System;
  using System.IO;
  using System.ComponentModel;
  /// <summary>
  /// Server-side event set in which every member except FireAccept and FireNotification takes a
  /// long connection identifier first. An implementer can use that identifier to tell apart events
  /// from concurrent connections that reach the same object.
  /// </summary>
  public interface IOperationEvents2 {
    /// <summary>
    /// The decision goes back through Allow, not through a return value. Username and Password
    /// arrive as plain strings, together with the HTTP method and URI of the request.
    /// </summary>
    void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

    void FireHeadersPrepared(long ConnectionId);
    /// <summary>
    /// Runs before any connection identifier exists, so the only context is the remote address and
    /// port. The outcome goes back through Accept.
    /// </summary>
    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
    void FireConnect(long ConnectionId, string RemoteAddress, int Port);
    void FireDisconnect(long ConnectionId);

    void FireTLSCertValidate(long ConnectionId, bool[] Accept);

    /// <summary>
    /// Writing true into Abort is the receiver's way to signal that the handshake for ServerName
    /// should stop.
    /// </summary>
    void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);
    void FireTLSEstablished(long ConnectionId);

    /// <summary>
    /// Both PSK and CipherSuite are arrays, so the receiver supplies the key and the suite that
    /// match the Identity it was given.
    /// </summary>
    void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);
    void FireTLSShutdown(long ConnectionId);

    /// <summary>
    /// Pars and Data come in as strings. The receiver places the produced signature into
    /// SignedData, so the result travels back as text.
    /// </summary>
    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);
    /// <summary>
    /// Besides the code and description, Fatal and Remote flags tell whether the error ends the
    /// connection and which side reported it.
    /// </summary>
    void FireError(long ConnectionID, int Code, bool Fatal, bool Remote, string Description);
    void FireRequest(long ConnectionId, byte[] RequestData);
    void FireResponse(long ConnectionId, byte[] ResponseData);

    /// <summary>
    /// Same shape as FireAuthAttempt, but without HTTP context, and the flag is named Accept
    /// instead of Allow.
    /// </summary>
    void FireKMIPAuthAttempt(long ConnectionId, string Username, string Password, bool[] Accept);
    /// <summary>
    /// Reject has the opposite sense to the Accept slots elsewhere: writing true refuses the named
    /// Operation for Username.
    /// </summary>
    void FireOperationAttempt(long ConnectionId, string Operation, string Username, bool[] Reject);
    /// <summary>
    /// Key-management operations are declared in Before, main and After groups. Before members
    /// expose an int[] Action slot; main and After members expose an int[] OperationStatus slot for
    /// the result code.
    /// </summary>
    void FireBeforeGenerate(long ConnectionId, string PublicKeyId, int[] Action);
    void FireGenerate(long ConnectionId, string PublicKeyId, string[] CertId, int[] OperationStatus);
    void FireAfterGenerate(long ConnectionId, string[] CertId, int[] OperationStatus);
    /// <summary>
    /// KeyAlgorithm and KeyLength are arrays here but plain values in FireGenerateKey, so this is
    /// the point where the receiver can still change them.
    /// </summary>
    void FireBeforeGenerateKey(long ConnectionId, string[] KeyAlgorithm, int[] KeyLength, int[] Action);
    void FireGenerateKey(long ConnectionId, string KeyAlgorithm, int KeyLength, string Group, string[] KeyId, int[] OperationStatus);
    void FireAfterGenerateKey(long ConnectionId, string[] KeyId, int[] OperationStatus);
    /// <summary>
    /// Extends the BeforeGenerateKey pattern with writable Scheme and SchemeParams, for key pairs.
    /// </summary>
    void FireBeforeGenerateKeyPair(long ConnectionId, string[] KeyAlgorithm, int[] KeyLength, string[] Scheme, string[] SchemeParams, int[] Action);
    void FireGenerateKeyPair(long ConnectionId, string KeyAlgorithm, int KeyLength, string Scheme, string SchemeParams, string Group, string[] PrivateKeyId, string[] PublicKeyId, int[] OperationStatus);
    void FireAfterGenerateKeyPair(long ConnectionId, string[] PrivateKeyId, string[] PublicKeyId, int[] OperationStatus);
    /// <summary>
    /// In the Add events Group is writable at every stage, and the identifier of the stored object
    /// comes back through CertId or KeyId.
    /// </summary>
    void FireBeforeAdd(long ConnectionID, string[] Group, int[] Action);
    void FireAdd(long ConnectionId, string[] Group, string[] CertId, int[] OperationStatus);
    void FireAfterAdd(long ConnectionID, string[] Group, string[] CertId, int[] OperationStatus);
    void FireBeforeAddKey(long ConnectionID, string[] Group, int[] Action);
    void FireAddKey(long ConnectionId, string[] Group, string[] KeyId, int[] OperationStatus);
    void FireAfterAddKey(long ConnectionID, string[] Group, string[] KeyId, int[] OperationStatus);
    /// <summary>
    /// ObjectType, ObjectStatus and OnlyFreshObject describe the filter. The receiver can only act
    /// on the request here, through Action.
    /// </summary>
    void FireBeforeList(long ConnectionId, int ObjectType, int ObjectStatus, bool OnlyFreshObject, int[] Action);
    /// <summary>
    /// OffsetItems and MaximumItems bound the page to return. ObjectIds is a single string slot
    /// rather than a list, and LocatedItems receives the count found.
    /// </summary>
    void FireList(long ConnectionId, int ObjectType, int ObjectStatus, bool OnlyFreshObject, int OffsetItems, int MaximumItems, string[] ObjectIds, int[] LocatedItems, int[] OperationStatus);
    void FireAfterList(long ConnectionId, int ObjectType, int ObjectStatus, bool OnlyFreshObject, string[] ObjectIds, int[] OperationStatus);
    void FireBeforeReadObject(long ConnectionId, string ObjectId, int[] Action);
    void FireReadObject(long ConnectionId, string ObjectId, int[] ObjectType, int[] OperationStatus);
    void FireAfterReadObject(long ConnectionId, string ObjectId, int ObjectType, int[] OperationStatus);
    void FireBeforeRemoveObject(long ConnectionId, string ObjectId, int[] Action);
    void FireRemoveObject(long ConnectionId, string ObjectId, int[] OperationStatus);
    void FireAfterRemoveObject(long ConnectionID, string ObjectId, int[] OperationStatus);
    /// <summary>
    /// CorrelationValue is writable in all three Encrypt stages, so a value set here can be carried
    /// into the later calls for the same operation.
    /// </summary>
    void FireBeforeEncrypt(long ConnectionId, string ObjectId, string[] CorrelationValue, int[] Action);
    /// <summary>
    /// Each Data chunk comes with InitIndicator and FinalIndicator flags. When RandomIV is true,
    /// the IV slot is where the receiver returns the vector it used.
    /// </summary>
    void FireEncrypt(long ConnectionId, string ObjectId, byte[] Data, bool InitIndicator, bool FinalIndicator, string BlockCipherMode, int TagLength, string PaddingMethod, bool RandomIV, string[] IV, string[] CorrelationValue, int[] OperationStatus);
    void FireAfterEncrypt(long ConnectionId, string ObjectId, byte[] EncryptedData, string[] CorrelationValue, int[] OperationStatus);
    void FireBeforeDecrypt(long ConnectionId, string ObjectId, string[] CorrelationValue, int[] Action);
    /// <summary>
    /// Unlike FireEncrypt, IV is an input string here, not a slot to fill.
    /// </summary>
    void FireDecrypt(long ConnectionId, string ObjectId, byte[] Data, string IV, bool InitIndicator, bool FinalIndicator, string BlockCipherMode, int TagLength, string PaddingMethod, string[] CorrelationValue, int[] OperationStatus);
    void FireAfterDecrypt(long ConnectionId, string ObjectId, byte[] DecryptedData, string[] CorrelationValue, int[] OperationStatus);
    /// <summary>
    /// InputIsHash tells whether the data to sign is already a digest under HashAlgorithm or still
    /// needs hashing.
    /// </summary>
    void FireBeforeSign(long ConnectionId, string ObjectId, string Algorithm, string HashAlgorithm, bool InputIsHash, string[] CorrelationValue, int[] Action);
    void FireSign(long ConnectionId, string ObjectId, string Algorithm, string HashAlgorithm, bool InputIsHash, byte[] Data, bool InitIndicator, bool FinalIndicator, string[] CorrelationValue, int[] OperationStatus);
    void FireAfterSign(long ConnectionId, string ObjectId, bool InputIsHash, byte[] SignatureData, string[] CorrelationValue, int[] OperationStatus);
    void FireBeforeVerify(long ConnectionId, string ObjectId, string HashAlgorithm, bool InputIsHash, string[] CorrelationValue, int[] Action);
    /// <summary>
    /// The verdict is written into ValidationResult as an integer, while SignatureData arrives as
    /// bytes beside the signed Data.
    /// </summary>
    void FireVerify(long ConnectionId, string ObjectId, string HashAlgorithm, bool InputIsHash, byte[] Data, byte[] SignatureData, bool InitIndicator, bool FinalIndicator, int[] ValidationResult, string[] CorrelationValue, int[] OperationStatus);
    void FireAfterVerify(long ConnectionId, string ObjectId, bool InputIsHash, int[] ValidationResult, string[] CorrelationValue, int[] OperationStatus);
    void FireBeforeHash(long ConnectionId, string ObjectId, string HashAlgorithm, string[] CorrelationValue, int[] Action);
    void FireHash(long ConnectionId, string ObjectId, string HashAlgorithm, byte[] Data, bool InitIndicator, bool FinalIndicator, string[] CorrelationValue, int[] OperationStatus);
    void FireAfterHash(long ConnectionId, string ObjectId, byte[] HashedData, string[] CorrelationValue, int[] OperationStatus);
    void FireBeforeVerifyHash(long ConnectionId, string ObjectId, string HashAlgorithm, string[] CorrelationValue, int[] Action);
    /// <summary>
    /// Compares MACData against Data and reports the outcome through the bool IsValid slot, unlike
    /// the integer ValidationResult used by FireVerify.
    /// </summary>
    void FireVerifyHash(long ConnectionId, string ObjectId, string HashAlgorithm, byte[] Data, byte[] MACData, bool InitIndicator, bool FinalIndicator, bool[] IsValid, string[] CorrelationValue, int[] OperationStatus);
    void FireAfterVerifyHash(long ConnectionId, string ObjectId, bool[] IsValid, string[] CorrelationValue, int[] OperationStatus);
    /// <summary>
    /// ObjectIds is one string even though the name is plural, and the object kind is given as an
    /// integer ObjectType.
    /// </summary>
    void FireBeforeDeriveKey(long ConnectionId, int ObjectType, string ObjectIds, string DerivationMethod, int[] Action);
    /// <summary>
    /// The receiver returns the identifier of the derived key through NewKeyId, using the given
    /// InitializationVector and DerivationData.
    /// </summary>
    void FireDeriveKey(long ConnectionId, int ObjectType, string ObjectIds, string DerivationMethod, byte[] InitializationVector, byte[] DerivationData, string[] NewKeyId, int[] OperationStatus);
    void FireAfterDeriveKey(long ConnectionId, string[] NewKeyId, int[] OperationStatus);
    void FireBeforeReKey(long ConnectionId, string OldKeyId, int[] Action);
    /// <summary>
    /// ReKey, RekeyKeyPair and ReCertify take the old identifier, an Offset and a Group, and return
    /// the new identifiers through array slots.
    /// </summary>
    void FireReKey(long ConnectionId, string OldKeyId, int Offset, string Group, string[] NewKeyId, int[] OperationStatus);
    void FireAfterReKey(long ConnectionId, string[] NewKeyId, int[] OperationStatus);
    void FireBeforeRekeyKeyPair(long ConnectionId, string OldPrivateKeyId, int[] Action);
    void FireRekeyKeyPair(long ConnectionId, string OldPrivateKeyId, int Offset, string Group, string[] NewPrivateKeyId, string[] NewPublicKeyId, int[] OperationStatus);
    void FireAfterRekeyKeyPair(long ConnectionId, string[] NewPrivateKeyId, string[] NewPublicKeyId, int[] OperationStatus);
    void FireBeforeReCertify(long ConnectionId, string OldCertId, int[] Action);
    void FireReCertify(long ConnectionId, string OldCertId, int Offset, string Group, string[] NewCertId, int[] OperationStatus);
    void FireAfterReCertify(long ConnectionId, string[] NewCertId, int[] OperationStatus);
    void FireBeforeObtainLease(long ConnectionId, string ObjectId, int[] Action);
    /// <summary>
    /// LeaseTime and LastChangeDate are slots the receiver fills. FireAfterObtainLease passes the
    /// same slots again, so they can still be changed at that stage.
    /// </summary>
    void FireObtainLease(long ConnectionId, string ObjectId, int[] LeaseTime, string[] LastChangeDate, int[] OperationStatus);
    void FireAfterObtainLease(long ConnectionId, string ObjectId, int[] LeaseTime, string[] LastChangeDate, int[] OperationStatus);
    /// <summary>
    /// From here on, most operations are single events with no Before or After partner, and each
    /// reports only through OperationStatus plus any result slots.
    /// </summary>
    void FireRevokeObject(long ConnectionId, string ObjectId, int ReasonCode, string ReasonMessage, int[] OperationStatus);
    void FireListAttributes(long ConnectionId, string ObjectId, string[] AttributeNames, int[] OperationStatus);
    /// <summary>
    /// FireBeforeBrowse and FireAfterBrowse, like FireBeforeEdit and FireAfterEdit, have no middle
    /// event of the same name. Attribute work is declared through separate events.
    /// </summary>
    void FireBeforeBrowse(long ConnectionId, string ObjectId, int[] Action);
    void FireReadAttribute(long ConnectionId, string ObjectId, string AttributeName, string[] AttributeValue, int[] OperationStatus);
    void FireAfterBrowse(long ConnectionId, string ObjectId, int[] OperationStatus);
    void FireBeforeEdit(long ConnectionId, string ObjectId, int[] Action);
    void FireSetAttribute(long ConnectionId, string ObjectId, string AttributeName, string AttributeValue, int[] OperationStatus);
    void FireAfterEdit(long ConnectionId, string ObjectId, int[] OperationStatus);
    /// <summary>
    /// Unlike FireSetAttribute, AttributeValue here is a slot, so the receiver can return the value
    /// that was removed.
    /// </summary>
    void FireDeleteAttribute(long ConnectionId, string ObjectId, string AttributeName, string[] AttributeValue, int[] OperationStatus);
    /// <summary>
    /// UsageLimitsCount is a long array here, while FireGetUsageAllocation takes an int count.
    /// </summary>
    void FireCheck(long ConnectionId, string ObjectId, long[] UsageLimitsCount, int[] CryptographicUsageMask, int[] LeaseTime, int[] OperationStatus);
    void FireGetUsageAllocation(long ConnectionId, string ObjectId, int UsageLimitsCount, int[] OperationStatus);
    void FireActivateObject(long ConnectionId, string ObjectId, int[] OperationStatus);
    void FireArchiveObject(long ConnectionId, string ObjectId, int[] OperationStatus);
    void FireRecoverObject(long ConnectionId, string ObjectId, int[] OperationStatus);
    void FireValidateChain(long ConnectionId, string ObjectIds, int[] Validity, int[] OperationStatus);
    /// <summary>
    /// Cancel and Poll identify the earlier asynchronous request by AsyncCorrelationValue, not by
    /// an object identifier.
    /// </summary>
    void FireCancel(long ConnectionId, string AsyncCorrelationValue, int[] CancellationResult, int[] OperationStatus);
    void FirePoll(long ConnectionId, string AsyncCorrelationValue, int[] OperationStatus);
    void FireRNGGenerate(long ConnectionId, int DataLength, int[] OperationStatus);
    /// <summary>
    /// The receiver writes into BytesUsed how much of the seed Data it consumed.
    /// </summary>
    void FireRNGSeed(long ConnectionId, byte[] Data, int[] BytesUsed, int[] OperationStatus);
  }
  /// <summary>
  /// Signature validation events keyed by an index and an EntityLabel. The Cancel slots give the
  /// receiver a way to stop processing partway through.
  /// </summary>
  public interface ISignatureValidationEvents {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
    /// <summary>
    /// ValidateSig and ValidateChain let the receiver choose, for each signature found, which
    /// checks run. CertFound reports whether the signing certificate was found.
    /// </summary>
    void FireSignatureFound(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);
    /// <summary>
    /// The Label attribute attaches the name SignatureValidity to the ValidationResult parameter
    /// without changing its type.
    /// </summary>
    void FireSignatureValidated(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [Label("SignatureValidity")] int ValidationResult, bool[] Cancel);
    void FireTimestampFound(int Index, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    /// <summary>
    /// Carries two separate verdicts, one for the timestamp signature and one for its chain, and
    /// gives ChainValidationDetails as a further integer.
    /// </summary>
    void FireTimestampValidated(int Index, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, [Label("SignatureValidity")] int ValidationResult, [Label("ChainValidity")] int ChainValidationResult, int ChainValidationDetails, bool[] Cancel);
    void FireChainValidated(int SigIndex, string EntityLabel, string SubjectRDN, [Label("ChainValidity")] int ValidationResult, int ValidationDetails, bool[] Cancel);
    void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
    /// <summary>
    /// Offered before a chain element is downloaded from Location. The receiver steers what happens
    /// through Action.
    /// </summary>
    void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
    void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);

    /// <summary>
    /// In this interface the TLS events identify the peer by host name and IP rather than by a
    /// connection identifier.
    /// </summary>
    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);

    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
    void FireTLSShutdown(string Host);
    void FireTLSCertNeeded(string Host, string CANames);
  }

  /// <summary>
  /// IBasicEvents and IStatusEvents3 have identical members. A single public class method can
  /// therefore implement both interfaces.
  /// </summary>
  public interface IBasicEvents {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
  }
  /// <summary>
  /// Only reports the Cert, CACert and Location strings, with no way to reply. Contrast this with
  /// the Action slot in FireChainElementDownload.
  /// </summary>
  public delegate void ChainElementDownloadHandler(object Sender, string Cert, string CACert, string Location);
  public delegate void SignatureValidatedHandler2(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [Label("SignatureValidity")] int ValidationResult);
  public interface IStatusEvents3 {
    void FireError(int ErrorCode, string Description);

    void FireNotification(string EventID, string EventParam);
  }
  /// <summary>
  /// The ref flags play the role of the bool array slots in FireTimestampFound, in delegate form.
  /// </summary>
  public delegate void TimestampFoundHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateTimestamp, ref bool ValidateChain);
  /// <summary>
  /// Validity, ValidationDetails and DoContinue are all ref, so the handler can rewrite the verdict
  /// and decide whether processing continues.
  /// </summary>
  public delegate void ChainValidatedHandler(object Sender, string Cert, string CACert, ref int Validity, ref int ValidationDetails, ref bool DoContinue);
  /// <summary>
  /// The handler chooses a DataSource, can point LocalPath at a local file, or can set Skip to
  /// leave out FileName.
  /// </summary>
  public delegate void FileSourceHandler(object Sender, string FileName, long FileSize, ref int DataSource, ref string LocalPath, ref bool Skip);
  /// <summary>
  /// Adds formatting and signing events on top of IMessageEvents, so an implementer also has to
  /// provide every IMessageEvents member.
  /// </summary>
  public interface IFormattingEvents : IMessageEvents {
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
    /// <summary>
    /// Text is writable, so the receiver can replace the text at the given Level and Path.
    /// FireFormatElement does the same for the whitespace around tags.
    /// </summary>
    void FireFormatText(string[] Text, int TextType, int Level, string Path);
    void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
    /// <summary>
    /// The receiver can put its own reply into TimestampResponse and set SuppressDefault to stand
    /// in for the normal request to the TSA.
    /// </summary>
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
  }
  /// <summary>
  /// A slimmer variant of ISignatureValidationEvents: it has no index or entity label, and
  /// FireSignatureValidated has no Cancel slot.
  /// </summary>
  public interface ISignatureEventSink {
    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
    void FireError(int ErrorCode, string Description);

    void FireTimestampFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateTimestamp, bool[] ValidateChain);
    void FireTimestampValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);
    /// <summary>
    /// Only reports whether a recipient certificate was found and takes no decision back.
    /// </summary>
    void FireRecipientFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound);
    void FireNotification(string EventID, string EventParam);
  }
  public delegate void UserChangedHandler(object Sender, int UserIndex, string UserName, int ChangeType);
  public delegate void RecipientFoundHandler(object Sender, byte[] RecipientHash, bool CertFound);
  /// <summary>
  /// Client-side TLS events keyed by host. Here FireTLSPSK has only a Hint input and no key slot,
  /// unlike the server-side form in IOperationEvents2.
  /// </summary>
  public interface ITlsConnectionEvents2 {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);

    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);

    void FireTLSPSK(string Host, string Hint);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
    void FireTLSShutdown(string Host);
    void FireRequest(byte[] RequestData);
    void FireResponse(byte[] ResponseData);
  }
  /// <summary>
  /// The receiver answers through the Password slot, or sets Cancel to decline supplying one for
  /// NeededFor.
  /// </summary>
  public interface IPasswordEvents3 {
    void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
    void FireError(int ErrorCode, string Description);

    void FireNotification(string EventID, string EventParam);
  }
  public delegate void AcceptHandler3(object Sender, ref bool Accept);
  /// <summary>
  /// AuthRes and RemainingAuthMethods are both ref, so the handler sets the result of the attempt
  /// and the methods still left.
  /// </summary>
  public delegate void AuthAttemptHandler(object Sender, string UserID, string AuthMethod, ref int AuthRes, ref string RemainingAuthMethods);
  /// <summary>
  /// Unlike most delegates here, it takes no Sender argument.
  /// </summary>
  public delegate void TlsCertNeededHandler2(string Host, string CANames);
  /// <summary>
  /// Events around user authentication: start, each attempt, custom methods, result and token
  /// verification, each with the user ID.
  /// </summary>
  public interface IAuthenticationEvents {
    void FireError(int ErrorCode, string Description);
    void FireAuthStart(string UserID, string[] AuthMethods);
    void FireAuthAttemptStart(string UserID, string AuthMethod, string RemainingAuthMethods);
    /// <summary>
    /// AuthMethodPars and AuthMethodData are slots the receiver fills for a custom AuthMethod.
    /// </summary>
    void FireCustomAuthStart(string UserID, string AuthMethod, string[] AuthMethodPars, string[] AuthMethodData);
    /// <summary>
    /// The receiver can override the attempt's result and the remaining methods through the AuthRes
    /// and RemainingAuthMethods slots.
    /// </summary>
    void FireAuthAttemptResult(string UserID, string AuthMethod, int[] AuthRes, string[] RemainingAuthMethods);
    /// <summary>
    /// The receiver checks AuthToken and reports the verdict through Valid.
    /// </summary>
    void FireAuthVerify(string UserID, string AuthMethod, string AuthToken, string AuthMethodData, bool[] Valid);

    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// Inherits every ISignatureValidationEvents member, so an implementer must also provide all of
  /// those along with these five.
  /// </summary>
  public interface IExtendedSignatureEvents : ISignatureValidationEvents {
    void FireLoaded(bool[] Cancel);
    void FireChainElementStore(int ElementKind, byte[] Body, string[] URI);
    /// <summary>
    /// The receiver sets the Base64 slot to tell how the object fetched for URI is encoded.
    /// </summary>
    void FireObjectNeeded(string URI, string AContentType, bool[] Base64);
    void FireHTTPHeaderFieldNeeded(string FieldName, string[] FieldValues);
    /// <summary>
    /// Here b64 is an input flag. The verdict on whether Hash matches the object goes back through
    /// Valid.
    /// </summary>
    void FireObjectValidate(string URI, string AContentType, string HashAlgorithm, byte[] Hash, bool b64, bool[] Valid);
  }
  /// <summary>
  /// Its Error member carries Fatal and Remote flags but no connection identifier, unlike
  /// IOperationEvents2.
  /// </summary>
  public interface IErrorTlsEvents {
    void FireError(int ErrorCode, bool Fatal, bool Remote, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);

    void FireTLSPSK(string Host, string Hint);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
    void FireTLSShutdown(string Host);
    void FireNotification(string EventID, string EventParam);
  }

  /// <summary>
  /// Has neither a Sender argument nor any way to reply.
  /// </summary>
  public delegate void ChainElementNeededHandler(int ElementKind, string Cert, string CACert);
  public delegate void FilenameHandler2(object Sender, string Filename);
  /// <summary>
  /// Same members as ITlsConnectionEvents2 without FireRequest and FireResponse. Differences in
  /// parameter names do not change the signatures.
  /// </summary>
  public interface IExternalSignEvents3 {
    void FireError(int ErrorCode, string Description);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);

    void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);

    void FireTLSPSK(string Host, string Hint);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
    void FireTLSShutdown(string Host);
  }
  public interface IDecryptionEvents2 {
    void FireChainValidated(string SubjectRDN, int ValidationResult, int ValidationDetails);
    void FireDecryptionInfoNeeded(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID);
    void FireError(int ErrorCode, string Description);

    /// <summary>
    /// Mirror of FireExternalSign: EncryptedData comes in as a string and the receiver places the
    /// recovered result into Data.
    /// </summary>
    void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);
    void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
    void FireSignatureValidated(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult);
    void FireNotification(string EventID, string EventParam);
  }
  /// <summary>
  /// Takes a bool array for Abort instead of a ref parameter, and has no Sender.
  /// </summary>
  public delegate void TlsEstablishedHandler2(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
  /// <summary>
  /// Builds on IChainEvents and adds only a load notification, with a Cancel slot.
  /// </summary>
  public interface IDocumentLoadedEvents : IChainEvents {
    void FireDocumentLoaded(bool[] Cancel);
  }
  public delegate void SignatureFoundHandler(object Sender, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, ref bool ValidateSignature, ref bool ValidateChain);
  public delegate void CancelHandler(object Sender, ref bool Cancel);
  /// <summary>
  /// Besides TLS and signing events, the receiver can open URL itself and report so through
  /// Handled. During FireWait it sees TimeLeft and can set Stop.
  /// </summary>
  public interface ILaunchBrowserEvents {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);

    void FireTLSPSK(string Host, string Hint);
    void FireTLSHandshake(string Host, bool[] Abort);
    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
    void FireTLSShutdown(string Host);
    void FireLaunchBrowser(string URL, bool[] Handled);
    void FireWait(int TimeLeft, bool[] Stop);
  }
  /// <summary>
  /// Document-level events that combine chain validation, timestamping, signing and TLS members in
  /// one interface.
  /// </summary>
  public interface IDocumentProcessingEvents {
    void FireError(int ErrorCode, string Description);
    /// <summary>
    /// Both the SpecifiedChecksum and the ActualChecksum are passed in, along with IsSigned, so the
    /// receiver can compare them and set Cancel before processing goes on.
    /// </summary>
    void FireStart(int SpecifiedChecksum, int ActualChecksum, bool IsSigned, bool[] Cancel);

    void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireNotification(string EventID, string EventParam);

    void FireChainElementNeeded(int ElementKind, string Cert, string CACert);
    void FireChainElementDownload(int ElementKind, string Cert, string CACert, string Location, int[] Action);
    void FireChainValidationProgress(string ValidationEventType, string Cert, string CACert, int[] Action);
    void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);

    void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    void FireTLSCertNeeded(string Host, string CANames);
    void FireTLSHandshake(string Host, bool[] Abort);

    void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnID, bool[] Abort);
    void FireTLSShutdown(string Host);
  }
}

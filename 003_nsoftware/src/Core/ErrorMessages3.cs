/*
 * Holds user-facing error texts, password and PIN prompts, and message templates as public string
 * constants on one class, with no methods and no instance state. Every member is a const, so each
 * is implicitly static and is read through the type name. Most values are complete sentences.
 * Values ending in ": " read as unfinished until a value is appended. Members named with "Format"
 * carry numbered placeholders for composite formatting. Const strings are copied into each
 * assembly compiled against them, so an edited value reaches other assemblies only after those are
 * rebuilt.
 */
namespace Core {
    /// <summary>
    /// The class is neither static nor sealed, so it can be instantiated or derived from, but
    /// nothing is gained by doing so. C# refuses to reach a const through an instance, so callers
    /// must write ErrorMessages3.ConnectionFailed. Because every member is a compile-time constant,
    /// these values can also appear in switch case labels, attribute arguments and other constant
    /// expressions, where a static readonly field would be rejected.
    /// </summary>
    public class ErrorMessages3 {
        /// <summary>
        /// The texts in this opening block name an operation or a condition and carry no detail
        /// about the cause. Any error code, path or inner reason has to travel separately, for
        /// example through an exception's inner exception, or be built from one of the Format
        /// members in the later block.
        /// </summary>
        public const string AbortOperationFailed = "Abort operation failed";
        public const string AcctOperationFailed = "Acct operation failed";
        /// <summary>
        /// This text and ServerAlreadyActive are the "already in that state" counterparts of
        /// ClientNotConnected and ServerNotActive further down. A guard in front of a connect or
        /// start call and a guard in front of an operation that needs a live connection therefore
        /// each have their own wording.
        /// </summary>
        public const string ComponentAlreadyConnected = "The component is already connected";
        public const string ServerAlreadyActive = "The server is already in active state";
        public const string AsicContainerLoadFailed = "Failed to load the ASiC container";
        public const string AsicContainerCompressFailed = "Failed to compress the ASiC container";
        /// <summary>
        /// The text states that the ASiC-S container form takes exactly one input document. The
        /// constant carries only the wording. Nothing in this class counts documents or checks the
        /// container form, so the limit it describes is held only by code that raises it.
        /// </summary>
        public const string AsicSingleDocumentOnly = "ASiC-S can only be used with a single input document";
        public const string AsyncReplyLoadFailed = "Failed to load the asynchronous reply";
        /// <summary>
        /// This and AsyncPreSigningSignatureTypeInvalid cover the asynchronous signing path. One
        /// says timestamping cannot be applied at this stage. The other limits pre-signing output
        /// to the BES and EPES forms. Together with NoSignatureForAsyncCompletion,
        /// PresignedDataNotFound, AsyncDocumentIdEmpty and InvalidAsyncDocumentId, they describe a
        /// pre-signing step that a later completion step must find again.
        /// </summary>
        public const string AsyncSigningTimestampUnsupported = "Asynchronous signing cannot apply timestamping on this stage";
        /// <summary>
        /// Unlike the texts about no common method or no more methods to try, this one says that
        /// each supported method was attempted and none succeeded. Keep the three distinct so a
        /// report can tell an exhausted list apart from an empty intersection.
        /// </summary>
        public const string AuthenticationFailedAllMethods = "Authentication has failed as none of the supported methods succeeded";
        /// <summary>
        /// The leading S on this name and the next two is used as it stands. The string values
        /// themselves carry no such prefix and are plain sentences.
        /// </summary>
        public const string SBaseDirectoryListingFailed = "Failed to list the base directory";
        public const string SBaseDirectoryNotSet = "Base directory not set";
        public const string SBadCredentials = "Bad credentials";
        public const string CancelledByUser = "Cancelled by the user";
        /// <summary>
        /// This text and the next describe two different prior states that block encryption: the
        /// input is already encrypted, or the input is already signed. Which constant is raised
        /// tells the caller which of the two conditions was met.
        /// </summary>
        public const string CannotEncryptAlreadyEncryptedFile = "Cannot encrypt already encrypted file";
        public const string CannotEncryptSignedFile = "Cannot encrypt a signed file";
        public const string AsyncPreSigningSignatureTypeInvalid = "Asynchronous pre-signing can only produce BES and EPES signatures";
        /// <summary>
        /// These three texts refuse a removal because something depends on the item: a secret key
        /// tied to a public key, or a signature tied to a subkey or a user. Each names the
        /// dependency, so the message shows what must go first before the removal can succeed.
        /// </summary>
        public const string CannotRemovePublicKeysWithSecretKey = "Cannot remove public keys with an associated secret key";
        public const string CannotRemoveSubkeysWithSignature = "Cannot remove subkeys with an associated signature";
        public const string CannotRemoveUsersWithSignature = "Cannot remove users with an associated signature";
        public const string CannotUpgradeToSignatureLevel = "Cannot upgrade to the specified signature level";
        public const string CccOperationFailed = "CCC operation failed";
        public const string CertificateNotFound = "Certificate not found";
        public const string CertificateRequired = "Certificate is required";
        /// <summary>
        /// This is one of several index range texts, alongside those for signature, signature line,
        /// user and property indexes. None of them carries the offending index or the valid range.
        /// PartIndexOutOfRangeFormat further down is the only one that takes both numbers as
        /// arguments.
        /// </summary>
        public const string CertificateIndexOutOfBounds = "Certificate index is out of bounds";
        public const string CertificateChainValidationUnsupported = "Certificate chain validation is not supported";
        public const string ChangeDirectoryFailed = "Change directory operation failed";
        public const string CommandExecutionFailed = "Command execution failed";
        /// <summary>
        /// The text reports a busy condition rather than a failure: another operation is already in
        /// progress. It does not say which operation holds the component.
        /// </summary>
        public const string OtherOperationInProgress = "Other operation is in progress";
        public const string ConflictResolutionModeUnsupported = "The selected conflict resolution mode is not supported by this operation";
        public const string ConnectionFailed = "Connection failed";
        public const string ConnectionReadFailed = "Failed to read data from the connection";
        public const string ConnectionWriteFailed = "Failed to write data to the connection";
        public const string ConnectionLost = "Connection lost";
        public const string CrlError = "CRL error";
        public const string CrlGenerationFailed = "CRL generation failed";
        /// <summary>
        /// From here through VerifyDataFailed the texts form a "data" family. A matching "file"
        /// family follows after GeneralError. The pairs differ only in the object named. For
        /// example, the encrypt pair reads "Failed to encrypt data" and "Failed to encrypt the
        /// file", so choosing the wrong member changes only the noun shown to the user.
        /// </summary>
        public const string DecryptDataFailed = "Failed to decrypt data";
        public const string DecryptAndVerifyDataFailed = "Failed to decrypt and verify data";
        public const string EncryptDataFailed = "Failed to encrypt data";
        public const string EncryptAndSignDataFailed = "Failed to encrypt and sign data";
        public const string DataFileNotFound = "Data file does not exist";
        public const string GetRequestFailed = "GET request failed";
        public const string LoadDataFailed = "Failed to load data";
        public const string PostDataFailed = "Failed to post data";
        public const string PutDataFailed = "Failed to put data";
        public const string ReceiveDataFailed = "Failed to receive data";
        public const string RequestDataFailed = "Failed to request data";
        public const string SendDataFailed = "Failed to send data";
        public const string SignDataFailed = "Failed to sign data";
        public const string VerifyDataFailed = "Failed to verify data";
        /// <summary>
        /// This text and ForceCompleteChainValidationForLtv name two separate settings that must
        /// both be on when creating an LTV signature. Each has its own message, so a caller can
        /// report exactly which of the two switches was left off.
        /// </summary>
        public const string DeepValidationRequiredForLtv = "DeepValidation must be switched on when creating LTV signatures";
        /// <summary>
        /// This value is a lowercase single word rather than a sentence, and it is not phrased as
        /// an error. Any comparison of this constant with a user name taken from elsewhere succeeds
        /// under ordinal equality only for this exact spelling and case.
        /// </summary>
        public const string AnonymousUserName = "anonymous";
        public const string DeleteDirectoryFailed = "Delete directory operation failed";
        public const string DeleteFileFailed = "Delete file operation failed";
        public const string EnumerateDirectoryFailed = "Failed to enumerate directory";
        public const string DirectoryExistsFailed = "Directory exists operation failed";
        public const string DisconnectFailed = "Disconnect failed";
        /// <summary>
        /// These six texts report a document's encryption or signing state either way: already
        /// encrypted or not encrypted, cannot be encrypted or signed, not signed or signed. The
        /// same text can therefore answer a guard that expects one state and a guard that expects
        /// the opposite one.
        /// </summary>
        public const string DocumentAlreadyEncrypted = "The document is already encrypted";
        public const string DocumentNotEncrypted = "The document is not encrypted";
        public const string DocumentCannotBeEncrypted = "The document cannot be encrypted";
        public const string DocumentCannotBeSigned = "The document cannot be signed";
        public const string DocumentNotSigned = "The document is not signed";
        public const string DocumentIsSigned = "The document is signed";
        /// <summary>
        /// This text, ConnectionNotFoundById and ConnectionIdNotSpecified cover the three failure
        /// cases of a connection ID. The ID is already used, no connection has it, or no ID was
        /// given at all. Duplicates get their own message so they are not reported as a failed
        /// lookup.
        /// </summary>
        public const string ConnectionIdAlreadyExists = "Connection with the specified ID already exists";
        /// <summary>
        /// Two forms of the same condition exist. This plain text has no subject.
        /// XmlElementHasNoIdPrefix, near the end of the first block, ends in ": " so the element's
        /// name or path can be appended. The same split holds for XmlElementNotFound and
        /// XmlElementNotFoundPrefix.
        /// </summary>
        public const string XmlElementHasNoId = "XML element has no ID";
        public const string XmlElementNotFound = "XML element not found";
        /// <summary>
        /// The text tells the caller that Content-Type is empty until one of the three named
        /// multipart save calls has been made. This is the one message here that states an order of
        /// calls, and it names those methods verbatim, so renaming them leaves this text out of
        /// date.
        /// </summary>
        public const string ContentTypeEmptyCallFirst = "Content-Type is empty. Call SaveMultipartToBytes/SaveMultipartToFile/SaveMultipartToStream first";
        public const string MultipartMessageHasNoParts = "MultipartMessage does not contain any parts";
        /// <summary>
        /// The text states a dependency between two settings: external generation is accepted only
        /// when external signing is also enabled. ExternalSigningFailed, near the end of the class,
        /// covers the case where the external step itself fails.
        /// </summary>
        public const string ExternalGenerationRequiresExternalSigning = "External generation requires external signing to be enabled too";
        public const string GeneralError = "General error";
        public const string ContentTypeMustNotBeEmpty = "Content-Type must not be empty";
        public const string CompressFileFailed = "Failed to compress the file";
        public const string DecompressFileFailed = "Failed to decompress the file";
        public const string DecryptFileFailed = "Failed to decrypt the file";
        public const string DecryptAndVerifyFileFailed = "Failed to decrypt and verify the file";
        public const string DownloadFileFailed = "Failed to download the file";
        public const string EncryptFileFailed = "Failed to encrypt the file";
        public const string EncryptAndSignFileFailed = "Failed to encrypt and sign the file";
        public const string FileExistsFailed = "File exists operation failed";
        public const string LoadFileFailed = "Failed to load the file";
        public const string FileNotEncrypted = "The file is not encrypted";
        public const string FileNotFound = "The file was not found";
        public const string FileNotSigned = "The file is not signed";
        public const string SaveFileFailed = "Failed to save the file";
        public const string SignFileFailed = "Failed to sign the file";
        public const string CountersignFileFailed = "Failed to countersign the file";
        public const string UploadFileFailed = "Failed to upload the file";
        public const string VerifyFileFailed = "Failed to verify the file";
        public const string DownloadFilesFailed = "Failed to download the files";
        public const string UploadFilesFailed = "Failed to upload the files";
        public const string EncryptFolderFailed = "Failed to encrypt the folder";
        /// <summary>
        /// This value has the same text as EncryptAndSignFileFailed. Any caller that compares
        /// message strings cannot tell which of the two constants produced a given message.
        /// </summary>
        public const string EncryptAndSignFileError = "Failed to encrypt and sign the file";
        public const string SignFolderFailed = "Failed to sign the folder";
        public const string ForceCompleteChainValidationForLtv = "ForceCompleteChainValidation is required to be set when creating an LTV signature";
        /// <summary>
        /// The value ends in ": " and reads complete only with a font name appended. For example,
        /// FontNotFoundPrefix + "Arial" gives "Font not found: Arial". Without an appended name the
        /// message ends in a colon and a space.
        /// </summary>
        public const string FontNotFoundPrefix = "Font not found: ";
        public const string GetCurrentDirectoryFailed = "Get current directory operation failed";
        public const string GetFileSizeFailed = "Get file size operation failed";
        public const string HttpProxyUnusable = "Cannot use the HTTP proxy server";
        public const string CannotUpdateSignatureType = "Cannot update this type of signature";
        public const string InconsistentState = "Inconsistent state";
        public const string InputFileNotFound = "The input file does not exist";
        public const string InvalidAttributeName = "Invalid attribute name";
        public const string InvalidAttributeValue = "Invalid attribute value";
        /// <summary>
        /// Three pairs follow: authentication type, binding name and SAML binding type. In each
        /// pair the first text is a complete sentence and the second ends in ": ", for appending
        /// the rejected value. For example, InvalidBindingNameValue + "Redirect" gives "Invalid
        /// binding name: Redirect".
        /// </summary>
        public const string InvalidAuthenticationType = "Invalid authentication type";
        public const string InvalidAuthenticationTypeName = "Invalid authentication type: ";
        public const string InvalidBindingName = "Invalid binding name";
        public const string InvalidBindingNameValue = "Invalid binding name: ";
        public const string InvalidSamlBindingType = "Invalid SAML binding type";
        public const string InvalidSamlBindingTypeName = "Invalid SAML binding type: ";
        public const string InvalidCadesLevel = "Invalid CAdES level";
        public const string InvalidCommandCode = "Invalid command code";
        public const string ConnectionNotFoundById = "Cannot find a connection with the specified connectionID";
        /// <summary>
        /// This "either, but not both" text answers the case where a filename and a stream are both
        /// set. NoDataFilenameOrStream, further down, answers the case where neither is set. The
        /// same pairing exists for input and output, so between them every wrong combination of the
        /// two sources has its own wording.
        /// </summary>
        public const string DataFilenameOrStreamExclusive = "Either data filename or data stream should be specified, but not both";
        /// <summary>
        /// One text covers two different causes, a key of the wrong length or an unsuitable
        /// encryption method. A reader of the message cannot tell from it which of the two applied.
        /// </summary>
        public const string InvalidEncryptionKeyLengthOrMethod = "Encryption key has invalid length, or invalid encryption method is used";
        public const string EncryptionMethodNoGcmSupport = "The chosen encryption method does not support GCM";
        public const string EncryptionTypeIncompatibleWithFormat = "Selected encryption type cannot be used with the document format";
        public const string InvalidEntityLabel = "Invalid entity label";
        public const string InvalidJadesSignedDataType = "Invalid JAdES signed data type";
        public const string InputFilenameOrStreamExclusive = "Either input filename or input stream should be specified, but not both";
        public const string InvalidMailAddress = "Invalid mail address";
        public const string InvalidMailEncoding = "Invalid mail encoding";
        public const string InvalidKey = "Invalid key";
        public const string InvalidKeyData = "Invalid key data";
        public const string InvalidKeyIndex = "Invalid key index";
        public const string InvalidKeyType = "Invalid key type";
        public const string LevelIncompatibleWithSignatureType = "The selected level cannot be used with the signature type";
        public const string InvalidObjectIdentifier = "Invalid object identifier (OID)";
        public const string OutputFilenameOrStreamExclusive = "Either output filename or output stream should be specified, but not both";
        public const string InvalidParentEntity = "Invalid parent entity";
        /// <summary>
        /// This text extends the "either, but not both" pattern to choosing where new XML goes: a
        /// parent entity or an XML element, never both.
        /// </summary>
        public const string ParentEntityOrXmlElementExclusive = "Either parent entity or XML element should be specified, but not both";
        public const string InvalidPassword = "Invalid password";
        /// <summary>
        /// The text groups two conditions under one message: a password length that was never set,
        /// and one that is negative. It says nothing about zero.
        /// </summary>
        public const string PasswordLengthNotSet = "The password length is not set or is negative";
        public const string InvalidParameter = "Invalid parameter";
        public const string InvalidLockedKey = "Invalid locked key";
        public const string InvalidPort = "Invalid port";
        public const string InvalidRevocationReason = "Invalid reason for revocation";
        public const string InvalidRandomDataSource = "Invalid source of random data";
        public const string UnsupportedEndpointOrNoIdpService = "Endpoint of unsupported type encountered or cannot find appropriate IdP service";
        public const string InvalidConfiguration = "Invalid configuration";
        public const string KeyAlgorithmNoSigning = "The selected key algorithm does not support signing";
        public const string SignatureIndexOutOfBounds = "Signature index is out of bounds";
        public const string SignatureLineIndexOutOfBounds = "Signature line index is out of bounds";
        public const string SignatureTypeIncompatibleWithFormat = "Selected signature type cannot be used with the document format";
        public const string CannotSignBinaryWithStatementType = "Cannot sign the binary with this statement type";
        public const string CannotTimestampBinaryWithTimestampType = "Cannot timestamp the binary with this timestamp type";
        public const string InvalidSigningKey = "Invalid signing key";
        public const string InvalidState = "Invalid state";
        public const string InvalidSubkeyIndex = "Invalid subkey index";
        public const string InvalidTimestampType = "Invalid timestamp type";
        public const string InvalidUserIndex = "Invalid user index";
        public const string InvalidUserCertificationType = "Invalid user certification type";
        public const string InvalidUserData = "Invalid user data";
        public const string InvalidValidToDateTime = "Invalid valid to datetime value";
        /// <summary>
        /// The parenthesised part gives the concrete cause behind the invalid virtual timestamp
        /// settings: the hash algorithm could not be overridden. It is the one "Invalid ..." text
        /// in this block that carries its own reason.
        /// </summary>
        public const string InvalidVirtualTimestampSettings = "Invalid virtual timestamp settings (failed to override hash algorithm)";
        public const string InvalidXadesLevel = "Invalid XAdES level";
        public const string InvalidXadesVersion = "Invalid XAdES version";
        public const string InvalidAsyncDocumentId = "Invalid async document ID";
        public const string KeyGenerationFailed = "Failed to generate a key";
        public const string KeyNotFoundInKeyring = "Key not found in keyring";
        public const string KeyringLoadFailed = "Failed to load the keyring";
        public const string KeyHasNoUserName = "No user name is included in the key";
        public const string KmipRequestFailed = "KMIP request failed";
        public const string LevelNotSet = "The level is not set";
        public const string ListDirectoryFailed = "List directory operation failed";
        public const string CertificateLoadFailed = "Failed to load the certificate";
        public const string PrivateKeyLoadFailed = "Failed to load the private key";
        public const string CertificateStorageLoadFailed = "Failed to load the certificate storage";
        public const string MailAssembleFailed = "Failed to assemble the mail message";
        public const string DecryptMessageFailed = "Failed to decrypt the message";
        public const string MailParseFailed = "Failed to parse the mail message";
        public const string MakeDirectoryFailed = "Make directory operation failed";
        public const string LoadMessageFailed = "Failed to load the message";
        public const string SaveMessageFailed = "Failed to save the message";
        public const string SendMessageFailed = "Failed to send the message";
        public const string SignMessageFailed = "Failed to sign the message";
        public const string MultipartHeaderParseFailed = "Failed to parse the header of a multipart message";
        public const string MultipartParseFailed = "Failed to parse the multipart message";
        public const string MultipleEndpointsUnsupported = "Multiple endpoints of the same kind are not supported";
        public const string AddressNotSpecified = "No address specified";
        public const string AttributeNameNotSpecified = "No attribute name specified";
        public const string AttributeValueNotSpecified = "No attribute value specified";
        public const string AuthenticationMethodsNotSpecified = "No authentication method(s) specified";
        /// <summary>
        /// The name is used as written. The text reports an empty intersection, meaning client and
        /// server share no authentication method. That is a different condition from
        /// AuthenticationFailedAllMethods, where methods were tried and failed.
        /// </summary>
        public const string NoCommobribeMexationMethods = "No authentication methods supported by both the client and the server";
        public const string CaCertificateNotProvided = "No CA certificate provided";
        public const string CaCertificateHasNoPrivateKey = "The CA certificate does not have an associated private key";
        public const string CertificateNotProvided = "No certificate provided";
        public const string CertificateHasNoPrivateKey = "The certificate does not have an associated private key";
        public const string NothingToExport = "No certificate or certificate request object attached: nothing to export";
        public const string NoEncryptionCertificateOrSymmetricKey = "No encryption certificate or symmetric key provided";
        public const string NoCommandSupplied = "No command was supplied";
        public const string CrlNotProvided = "No CRL is provided";
        public const string NoCurrentMailbox = "No current mailbox";
        /// <summary>
        /// This text and the later "Neither ..." texts for input and output are the "none set" side
        /// of the exclusive-source rule. Their wording differs slightly ("have been provided" for
        /// both nouns), which matters only to callers that match on exact message text.
        /// </summary>
        public const string NoDataFilenameOrStream = "Neither data filename nor a data stream have been provided";
        public const string DecryptionCertificateNotFound = "No decryption certificate found";
        public const string DestinationFilenameNotSet = "The destination filename is not set";
        public const string DestinationUrlNotSet = "The destination URL is not set";
        public const string DecryptionKeyNotProvided = "No decryption key provided";
        public const string EncryptionCertificatesNotProvided = "No encryption certificate(s) provided";
        public const string EncryptionKeyNotProvided = "No encryption key provided";
        public const string FilenameNotSet = "The filename is not set";
        /// <summary>
        /// This text and SenderAddressRequiredForMultipleFrom state two mail header rules. At least
        /// one From address is required. Once there is more than one From address, a non-empty
        /// Sender address becomes required too. A single From address does not trigger the second
        /// message.
        /// </summary>
        public const string FromAddressEmpty = "The From address is empty; at least one address is required";
        public const string BaseUrlNotProvided = "No base URL provided";
        public const string NoSignatureForAsyncCompletion = "No signature found to complete the asynchronous signing";
        public const string NoInputData = "No input data";
        public const string NoInputFilenameOrStream = "Neither input filename nor an input stream have been provided";
        public const string InputStreamNotProvided = "No input stream provided";
        public const string KeyNotProvided = "No key provided";
        public const string KeyDecryptionCertificateNotProvided = "No key decryption certificate has been provided";
        public const string KeyDecryptionKeyEmpty = "Key decryption key is empty";
        public const string KeyEncryptionCertificateNotProvided = "No key encryption certificate has been provided";
        public const string KeyEncryptionKeyEmpty = "Key encryption key is empty";
        public const string KeyDataEmpty = "Key data is empty";
        public const string KeySecretEmpty = "Key secret is empty";
        public const string LocalDirectoryNameEmpty = "Local directory name is empty";
        public const string LocalFilenameEmpty = "Local filename is empty";
        public const string LocalPathEmpty = "Local path is empty";
        public const string LocalStreamNotProvided = "No local stream has been provided";
        public const string LockedCertificateNotAssigned = "The locked certificate is not assigned";
        public const string LockStringNotSpecified = "No lock string specified";
        public const string MailAddressRequired = "A mail address is required";
        public const string MailMessageNotProvided = "No mail message has been provided";
        public const string NoMoreAuthenticationMethods = "No more authentication methods to try";
        public const string OcspResponseNotProvided = "No OCSP response has been provided";
        public const string NoopOperationFailed = "NOOP operation failed";
        public const string NoOutputFilenameOrStream = "Neither output filename nor output stream have been provided";
        public const string OutputStreamNotProvided = "No output stream provided";
        public const string NoPartsInMultipartMessage = "No parts in multipart message";
        /// <summary>
        /// Four texts state that an operation needs an object pinned first: a certificate, a
        /// certificate request, a client entry or a key. Each names the kind of object, so the
        /// message tells the caller what to pin before retrying.
        /// </summary>
        public const string CertificateMustBePinned = "This operation requires a certificate to be pinned";
        public const string CertificateRequestMustBePinned = "This operation requires a certificate request to be pinned";
        public const string ClientEntryMustBePinned = "This operation requires a client entry to be pinned";
        public const string KeyMustBePinned = "This operation requires a key to be pinned";
        /// <summary>
        /// Creating an EPES signature needs three separate values, and each has its own text:
        /// PolicyHash, PolicyHashAlgorithm and PolicyID. InvalidPolicyId covers the case where a
        /// PolicyID is present but its value is rejected.
        /// </summary>
        public const string EpesPolicyHashRequired = "PolicyHash is required to create an EPES signature";
        public const string EpesPolicyHashAlgorithmRequired = "PolicyHashAlgorithm is required to create an EPES signature";
        public const string EpesPolicyIdRequired = "PolicyID is required to create an EPES signature";
        public const string InvalidPolicyId = "Invalid PolicyID value";
        public const string PublicKeyNotAvailable = "No public key is available";
        public const string RecipientCertificateNotProvided = "No recipient certificate provided";
        public const string RemoteDirectoryEmpty = "The remote directory is empty";
        public const string RemoteFilenameEmpty = "The remote filename is empty";
        public const string RemotePathEmpty = "The remote path is empty";
        public const string RequestHeadersNotProvided = "No request headers provided";
        public const string SecretKeyNotAvailable = "No secret key is available";
        public const string SenderAddressRequiredForMultipleFrom = "A non-empty Sender address is required in case of several From addresses";
        public const string SignatureFilenameNotSpecified = "No signature filename is specified";
        public const string SignatureStreamNotProvided = "No signature stream is provided";
        public const string SignatureTypeNotSpecified = "No signature type is specified";
        public const string SigningCertificateNotProvided = "No signing certificate is provided";
        public const string SigningKeyNotProvided = "No signing key provided";
        public const string NoSourceDataFiles = "No source data files";
        public const string SourceFilenameEmpty = "The source filename is empty";
        public const string LinkPathEmpty = "The link path is empty";
        public const string KeyIdNotFound = "No key found with the specified key ID";
        public const string TargetPathEmpty = "The target path is empty";
        public const string SourceFolderNameEmpty = "The source folder name is empty";
        public const string SourceUrlEmpty = "The source URL is empty";
        public const string SshPrivateKeyMissing = "No SSH private key";
        public const string SshPublicKeyMissing = "No SSH public key";
        public const string StorageFilenameEmpty = "The storage filename is empty";
        public const string SubkeyIdNotFound = "No subkey found with the specified key ID";
        public const string TimestampServerNotSpecified = "No timestamp server specified";
        public const string UniqueIdentifierNotSpecified = "No unique identified specified";
        public const string UrlEmpty = "The URL is empty";
        public const string NoUsableOcspResponders = "No usable OCSP responders identified";
        public const string UserNotFoundByName = "The user with the specified name was not found";
        public const string UserListEmpty = "The user list is empty";
        public const string UserNameEmpty = "The user name is empty";
        public const string AsyncDocumentIdEmpty = "Async document ID is empty";
        public const string PresignedDataNotFound = "No presigned data found";
        public const string ClientNotConnected = "The client is not connected";
        public const string ServerNotActive = "The server is not active";
        public const string SignatureNotJades = "The signature is not a JAdES signature";
        public const string SignatureNotXades = "The signature is not a XAdES signature";
        /// <summary>
        /// These three texts reject an object found by unique identifier because of what it is, not
        /// because it is missing. It is not a certificate, it is not a key, or it is in neither the
        /// pre-active nor the active state. UniqueIdentifierNotSpecified covers the case where no
        /// identifier was given.
        /// </summary>
        public const string ObjectNotCertificate = "Object with the specified unique identifier is not certificate";
        public const string ObjectNotKey = "Object with the specified unique identifier is not key";
        public const string ObjectNotPreActiveOrActive = "Object with the specified unique identifier not in pre-active or active state";
        public const string OcspError = "OCSP error";
        public const string OcspResponseRetrievalFailed = "Failed to retrieve an OCSP response";
        public const string OfficeFileLoadFailed = "Failed to load the Office file";
        public const string OperationFailed = "Operation failed";
        public const string OperationNotSupportedOnSubkey = "The operation is not supported on a subkey";
        public const string OutputFileAlreadyExists = "The output file with this name already exists";
        public const string Pkcs1RequiresRsaCertificate = "PKCS#1 signature requires an RSA certificate";
        public const string PrivateKeyNotFound = "Private key not found";
        public const string PropertyIsReadOnly = "The property is read-only";
        public const string KeyringFileNotAccessible = "The keyring file does not exist or cannot be accessed";
        public const string KeyFileNotAccessible = "The key file does not exist or cannot be accessed";
        public const string KeyPassphraseInvalid = "The key passphrase is not set or is invalid";
        /// <summary>
        /// The read-password texts from here to ReadPasswordVault are phrased as prompts naming
        /// what is being unlocked, not as failures. The write-password prompts further down name
        /// the format being written. Callers that list only failure texts should not treat these as
        /// errors.
        /// </summary>
        public const string ReadPasswordCertificateFile = "Read password for certificate file";
        public const string ReadPasswordJksFile = "Read password for JKS file";
        public const string ReadPasswordKeyFile = "Read password for key file";
        public const string ReadPasswordPemFile = "Read password for PEM file";
        public const string ReadPasswordPfxFile = "Read password for PFX file";
        public const string ReadPasswordJsonFile = "Read password for JSON file";
        public const string ReadPasswordVault = "Read password for vault";
        public const string RenameOperationFailed = "Rename operation failed";
        public const string ReadRequestDataFailed = "Failed to read the request data";
        public const string ProcessRequestFailed = "Failed to process the request";
        public const string CanonicalizationMethodRequired = "Requires an explicit canonicalization method";
        public const string ReadResponseDataFailed = "Failed to read the response data";
        public const string WriteResponseDataFailed = "Failed to write the response data";
        /// <summary>
        /// The SAMP abbreviation in this and the next text is used as it stands. The two describe
        /// the opposite directions of metadata file handling: IdP metadata is loaded from a file,
        /// and SP metadata is saved to a file.
        /// </summary>
        public const string SampIdpMetadataLoadFailed = "Failed to load the SAMP IdP metadata from a file";
        public const string SampSpMetadataSaveFailed = "Failed to save the SAMP SP metadata to a file";
        public const string StatementTypeMismatch = "The type of the provided statement does not match the operation";
        public const string ServerListenerError = "Server listener error";
        public const string NoActiveSession = "No active session available";
        public const string SessionAlreadyOpen = "Session already open";
        public const string SessionNotFound = "Session not found";
        public const string PlaceholderText = "";
        public const string SignatureFileNotFound = "The signature file does not exist";
        public const string SignatureDataLoadFailed = "Failed to load signature data";
        public const string SignatureTypeNotSet = "The signature type is not set";
        public const string SignatureTypeUnsupportedWithDc = "The signature type is not supported with DC";
        /// <summary>
        /// The text states a capacity rule for some storage types: they hold at most one
        /// certificate. Adding a second certificate to such a storage is the case this message
        /// names.
        /// </summary>
        public const string StorageSingleCertificateOnly = "Storage of this type can only contain one certificate";
        public const string SlotNotFoundOrEmpty = "The slot has not been found or is empty";
        public const string SoapServiceFailed = "SOAP service failed";
        public const string SourceFileNotFound = "The source file does not exist";
        public const string SourceFolderNotFound = "The source folder does not exist";
        public const string ServerStartFailed = "Failed to start the server";
        public const string ServerStopFailed = "Failed to stop the server";
        public const string StorageAlreadyOpen = "The storage is already open";
        public const string StorageTypeFeatureUnsupported = "The storage type does not support this feature";
        public const string StorageSignInFailed = "Failed to sign in to the storage";
        public const string StorageNotOpened = "The storage is not opened";
        public const string CertificateStorageOpenFailed = "Failed to open the certificate storage";
        public const string CertificateImportFailed = "Failed to import a certificate";
        public const string CertificateStorageCreateFailed = "Failed to create new certificate storage";
        public const string TempFileCreateFailed = "Failed to create a temporary file";
        public const string TimestampingFailed = "Timestamping failed";
        public const string TlsConnectionError = "TLS connection error";
        public const string TrustedKeysLoadFailed = "Failed to loaded the trusted keys";
        public const string UnexpectedHttpStatusCode = "Unexpected HTTP status code";
        public const string UnknownObjectType = "Unknown object type";
        public const string UnrecognizedObjectFormat = "Unrecognized object format";
        public const string UnsupportedAsyncSignMethod = "Unsupported async sign method";
        public const string UnsupportedAttributeName = "Unsupported attribute name";
        public const string UnsupportedAuthCommand = "Unsupported auth command";
        public const string UnsupportedAuthenticationType = "Unsupported authentication type";
        public const string UnsupportedBackgroundImageType = "Unsupported background image type";
        public const string UnsupportedSshBaseConfiguration = "Unsupported SSH base configuration";
        public const string UnsupportedBaseTlsConfiguration = "Unsupported base TLS configuration";
        public const string UnsupportedCanonicalizationMethod = "Unsupported canonicalization method";
        public const string UnsupportedCaseConversion = "Unsupported case conversion";
        public const string UnsupportedCertificateStorageFormat = "Unsupported certificate storage format";
        public const string UnsupportedCertificateFormat = "Unsupported certificate format";
        public const string UnsupportedCertificateOrRequestFormat = "Unsupported certificate or certificate request format";
        public const string UnsupportedPfxParameters = "Unsupported PFX parameters";
        public const string UnsupportedCopyMode = "Unsupported copy mode";
        public const string UnsupportedCrlFormat = "Unsupported CRL format";
        public const string UnsupportedDocumentFormat = "Unsupported document format";
        public const string UnsupportedVaultFormat = "Unsupported vault format";
        public const string UnsupportedInputIsHashMode = "Unsupported InputIsHash mode";
        /// <summary>
        /// This text and TransportTypeTtlvOnly cover two failure paths: an encoding unknown in
        /// general, and an encoding that is valid but not allowed by the chosen transport, which
        /// accepts only TTLV.
        /// </summary>
        public const string UnsupportedKmipEncoding = "Unsupported KMIP encoding";
        public const string TransportTypeTtlvOnly = "The chosen transport type only supports TTLV encoding";
        public const string UnsupportedQualifiedStatements = "Unsupported qualified statements";
        public const string UnsupportedEncryptionAlgorithm = "Unsupported encryption algorithm";
        public const string UnsupportedEncryptionType = "Unsupported encryption type";
        public const string UnsupportedExternalCryptoMode = "Unsupported external crypto mode";
        public const string UnsupportedExtractionMode = "Unsupported extraction mode";
        public const string UnsupportedFeatureOrOperation = "Unsupported feature or operation";
        public const string UnsupportedFileOperation = "Unsupported file operation";
        public const string UnsupportedOAuthGrantType = "Unsupported OAuth grant type";
        public const string UnsupportedHashAlgorithm = "Unsupported hash algorithm";
        public const string UnsupportedHttpMultipartMode = "Unsupported HTTP multipart mode";
        public const string UnsupportedHttpVersion = "Unsupported HTTP version";
        public const string UnsupportedJadesVersion = "Unsupported JAdES version";
        public const string UnsupportedJadesSignedDataType = "Unsupported JAdES signed data type";
        public const string UnsupportedKeepAlivePolicy = "Unsupported keep-alive policy";
        public const string UnsupportedKeyAlgorithm = "Unsupported key algorithm";
        public const string UnsupportedKeyFileFormat = "Unsupported key file format";
        public const string UnsupportedKeyType = "Unsupported key type";
        public const string UnsupportedLevel = "Unsupported level";
        public const string UnsupportedLocation = "Unsupported location";
        public const string UnsupportedMailMessagePriority = "Unsupported mail message priority";
        public const string OperationNotSupported = "Operation not supported";
        public const string OperationNotSupportedForSignatureType = "The operation is not supported for this signature type";
        public const string UnsupportedVersion = "Unsupported version";
        public const string UnsupportedStrength = "Unsupported strength";
        public const string UnsupportedRenegotiationMode = "Unsupported renegotiation attack prevention mode";
        public const string UnsupportedSignatureCompliance = "Unsupported signature compliance";
        public const string UnsupportedSignatureFormat = "Unsupported signature format";
        public const string UnsupportedSignatureLevel = "Unsupported signature level";
        public const string UnsupportedSignatureMethodType = "Unsupported signature method type";
        public const string UnsupportedSignatureSizeEstimationStrategy = "Unsupported signature size estimation strategy";
        public const string UnsupportedSignatureType = "Unsupported signature type";
        public const string UnsupportedSshVersion = "Unsupported SSH version";
        public const string UnsupportedSpecialCharacter = "Unsupported special character";
        public const string UnsupportedStaticDnsMode = "Unsupported static DNS mode";
        public const string UnsupportedStorageLocation = "Unsupported storage location";
        public const string UnsupportedTimestampType = "Unsupported timestamp type";
        public const string UnsupportedTlsMode = "Unsupported TLS mode";
        public const string UnsupportedTransferMode = "Unsupported transfer mode";
        public const string UnsupportedTransferType = "Unsupported transfer type";
        public const string UnsupportedUserPrefix = "Unsupported user: ";
        public const string UnsupportedWidgetBackgroundStyle = "Unsupported widget background style";
        public const string UnsupportedXadesForm = "Unsupported XAdES form";
        public const string UnsupportedXadesVersion = "Unsupported XAdES version";
        public const string UnsupportedFilterParameter = "Unsupported filter parameter";
        /// <summary>
        /// These two texts are mirror images: automating is refused in virtual mode, and the
        /// virtual form of an operation is refused in automated mode. The two modes therefore
        /// exclude each other, whichever one was entered first.
        /// </summary>
        public const string AutomateInVirtualModeForbidden = "Cannot automate an operation when working in virtual mode";
        public const string VirtualInAutomatedModeForbidden = "Cannot virtual an operation when working in automated mode";
        public const string UserIndexOutOfBounds = "User index is out of bounds";
        /// <summary>
        /// The separator text contains the literal characters | and &amp;. Neither is special to
        /// composite formatting, so this value can be passed through string.Format unchanged
        /// without escaping.
        /// </summary>
        public const string SeparatorAndOrExclusive = "Either | or & should be used as separator, but not both";
        public const string UserNotFound = "User not found";
        public const string WritePasswordJksFile = "Write password for JKS file";
        public const string WritePasswordPemFile = "Write password for PEM file";
        public const string WritePasswordPfxFile = "Write password for PFX file";
        public const string WritePasswordDerFile = "Write password for DER file";
        public const string WritePasswordJsonFile = "Write password for JSON file";
        public const string ReadPasswordAppleStorage = "Read password for Apple storage";
        public const string WritePasswordAppleStorage = "Write password for Apple storage";
        public const string WritePasswordAppleCertificateAdd = "Write password for adding certificate to Apple storage";
        public const string WrongOcspListStructure = "Wrong OCSP list structure";
        public const string XmlElementHasNoIdPrefix = "XML element has no ID: ";
        public const string XmlElementNotFoundPrefix = "XML element not found: ";
        public const string XmlNoEncryptedDataElement = "XML document contains no xenc:EncryptedData element";
        public const string XmlNodeNotFoundPrefix = "XML node not found: ";

        /// <summary>
        /// The members from here to the next blank line are composite format strings with {0}, {1}
        /// and so on. For example, string.Format(AssembleMessageErrorFormat, 12) gives "Failed to
        /// assemble a message with error code 12". Supplying fewer arguments than the highest index
        /// plus one throws FormatException, and extra arguments are ignored.
        /// </summary>
        public const string AssembleMessageErrorFormat = "Failed to assemble a message with error code {0}";
        public const string ParseMessageErrorFormat = "Failed to parse a message with error code {0}";
        /// <summary>
        /// This template takes three arguments in order: the part, the total shown after the slash,
        /// and the error code. For example, string.Format(GetTextFromPartErrorFormat, 2, 5, 7)
        /// gives "Failed to get text from part 2/5 with error code 7".
        /// </summary>
        public const string GetTextFromPartErrorFormat = "Failed to get text from part {0}/{1} with error code {2}";
        /// <summary>
        /// Status comes first and reason second. Swapping the arguments swaps which label each
        /// value appears under in the output.
        /// </summary>
        public const string TimestampingStatusReasonFormat = "Timestamping failed. Status: {0}. Reason: {1}";
        /// <summary>
        /// The "0x" is literal text, so the argument is printed as given after it. Passing the
        /// string "FF" gives "Timestamping failed: 0xFF". Passing the integer 255 with no format
        /// specifier gives "Timestamping failed: 0x255", with decimal digits behind a hexadecimal
        /// prefix.
        /// </summary>
        public const string TimestampingFailedHexFormat = "Timestamping failed: 0x{0}";
        public const string AuthMethodUnsupportedFormat = "The following authentication method is not supported: {0}";
        public const string SaslMethodUnsupportedFormat = "The following SASL method is not supported: {0}";
        public const string ExportSshKeyFailedFormat = "Failed to export ssh key: {0}";
        public const string SocketBindingFailedFormat = "Socket binding failed with error code {0}";
        public const string UnexpectedHttpStatusCodeFormat = "Unexpected HTTP status code: {0}";
        /// <summary>
        /// Three SOAP failure texts exist: the plain SoapServiceFailed in the first block, this
        /// template with a code only, and the next template with a code and a message. Each
        /// template needs exactly the arguments it numbers, one here and two in the next.
        /// </summary>
        public const string SoapServiceFailedCodeFormat = "SOAP service failed, code: {0}";
        public const string SoapServiceFailedCodeMessageFormat = "SOAP service failed, code: {0}, message: {1}";
        public const string SignatureAlreadyTimestampedFormat = "Signature {0} already timestamped";
        /// <summary>
        /// The first argument is the offending OID and the second is the attribute list, in that
        /// order. The unsigned-attribute twin below takes the same order. For example, arguments
        /// "1.2.3" and "signed" yield "Invalid OID (1.2.3) specified in the signed attributes
        /// (signed)".
        /// </summary>
        public const string InvalidSignedAttributeOidFormat = "Invalid OID ({0}) specified in the signed attributes ({1})";
        public const string InvalidSignedAttributeValueFormat = "Invalid value specified in the signed attribute ({0})";
        public const string InvalidUnsignedAttributeOidFormat = "Invalid OID ({0}) specified in the unsigned attributes ({1})";
        public const string InvalidUnsignedAttributeValueFormat = "Invalid value specified in the unsigned attribute ({0})";
        /// <summary>
        /// The first argument is the attribute's OID and the second is the signature it already
        /// appears in. The duplicate is reported by naming both values.
        /// </summary>
        public const string AttributeOidAlreadyExistsFormat = "Attribute with OID ({0}) already exists in signature ({1})";
        public const string InvalidNameValuePairFormat = "Invalid name and value pair: {0}";
        /// <summary>
        /// The first argument is the requested part index and the second is the largest index
        /// allowed. For example, arguments 5 and 3 put 5 after the colon and 3 at the end of the
        /// message.
        /// </summary>
        public const string PartIndexOutOfRangeFormat = "Part index if out of range: {0}. Max part index is {1}";
        public const string UnsupportedDsnReturnInfoFormat = "Unsupported value for DSN return info: {0}";
        public const string UnsupportedDsnOptionsFormat = "Unsupported DSN options value: {0}";
        /// <summary>
        /// The \" escapes put literal double quotes around the parameter name. For example,
        /// string.Format(InvalidParameterValueFormat, "Level") gives: Invalid value of parameter
        /// "Level".
        /// </summary>
        public const string InvalidParameterValueFormat = "Invalid value of parameter \"{0}\"";
        /// <summary>
        /// Only {0}, the entity label, is a placeholder. The parenthesised examples use round
        /// brackets, which composite formatting leaves alone. The text separates upgradable labels
        /// (top-level S0, S1 and colon-joined countersignature labels) from inner timestamp
        /// signatures, which cannot be upgraded.
        /// </summary>
        public const string UpgradeSignatureEntityLabelFormat = "Failed to upgrade signature with entity label {0}. Upgrading inner timestamp signatures is not supported. Only top-level signatures (S0, S1, ...) or countersignatures (S0:S0, S0:S1, S0:S0:S1, ...) can be upgraded.";

        /// <summary>
        /// Archive texts start here. This first one states an order rule: the archive method must
        /// be chosen before the archive is opened. ArchiveAlreadyOpen and ArchiveNotOpened cover
        /// the two wrong states for open and for use.
        /// </summary>
        public const string ChangeArchiveMethodForOpenedArchive = "Cannot change archive method for opened archive";
        public const string ArchiveFileNotFound = "The archive file does not exist";
        public const string ArchiveAlreadyOpen = "The archive is already open";
        public const string ArchiveEntryIsDirectory = "The archive entry is a directory";
        public const string ArchiveTypeNotModifying = "This type of archive is not modifying";
        /// <summary>
        /// The two texts that follow describe limits of some archive types: a single file only, and
        /// no folders. ArchiveTypeNotModifying, just above, covers archive types that accept no
        /// changes at all.
        /// </summary>
        public const string ArchiveTypeSingleFileOnly = "This type of archive can contain only one file";
        public const string ArchiveTypeNoFolders = "This type of archive cannot contain folders";
        public const string ArchiveNotOpened = "The archive is not opened";
        public const string OpenArchiveFailed = "Failed to open the archive";
        public const string CreateArchiveFailed = "Failed to create the archive";
        public const string UnsupportedArchiveType = "Unsupported archive type";
        public const string UnsupportedSource = "Unsupported source";
        public const string UnsupportedAction = "Unsupported action";
        public const string CannotDeleteArchiveFile = "Cannot delete file in archive";
        public const string CannotModifyArchiveFile = "Cannot modify file in archive";
        public const string ArchiveFileNameExists = "The archive already contains file with this name";
        public const string ArchiveFilesNotSet = "Not set files for archive";
        public const string ArchiveFileNotFoundInArchive = "The specified file was not found in archive";
        public const string CannotUpdateNewArchiveFile = "Cannot update new file in archive";
        public const string InvalidArchive = "Invalid archive";
        public const string ArchiveSigningNotImplemented = "Archive signing not yet implemented";

        /// <summary>
        /// These two texts stand alone between the archive and cloud blocks. They cover a missing
        /// file stream and a path that was rejected, and neither names the value involved.
        /// </summary>
        public const string FileStreamNotProvided = "No file stream provided";
        public const string InvalidPath = "Invalid path";

        /// <summary>
        /// Cloud texts start here. This first one states an order rule: the cloud type must be set
        /// before a connection is opened. The AWS texts that follow reject a protocol or auth type
        /// that is not supported.
        /// </summary>
        public const string CannotChangeCloudTypeForOpenedConnection = "Cannot change cloud type for opened connection";
        public const string UnsupportedCloudType = "Unsupported cloud type";
        public const string UnsupportedAwsProtocol = "Unsupported AWS protocol";
        public const string UnsupportedAwsAuthType = "Unsupported AWS auth type";
        /// <summary>
        /// This value is a lowercase token joined by an underscore rather than a sentence. Any
        /// comparison against text received from elsewhere succeeds under ordinal equality only
        /// with this exact spelling and case.
        /// </summary>
        public const string InvalidGrantValue = "invalid_grant";
        public const string InnerAuthorizationUnsupported = "Inner authorization is not supported";
        public const string ContainersUnsupportedInCloudType = "The containers is not supported in selected cloud type";

        /// <summary>
        /// Key storage texts start here. The first one states that an existing key's algorithm is
        /// fixed, so a different algorithm needs a new key.
        /// </summary>
        public const string CannotChangeKeyAlgorithm = "Cannot change algorithm for existing key";
        public const string KeyExportFailed = "Failed to export a key";
        public const string KeyImportFailed = "Failed to import a key";
        public const string WrongInputDataFormat = "Wrong input data format";
        public const string KeyStorageOpenFailed = "Failed to open the key storage";
        public const string KeyStorageCloseFailed = "Failed to close the key storage";

        /// <summary>
        /// Hashing texts start here. Together, HashFunctionNotInitialized and
        /// CannotChangeEncodingForInitializedFunction imply an order: input and output encodings
        /// are set before the function is initialized, and hashing is possible only after
        /// initialization.
        /// </summary>
        public const string ModuleNotFound = "The module has not been found";
        public const string HashFunctionNotInitialized = "The hash function is not initialized";
        public const string UnsupportedInputEncoding = "Unsupported input encoding";
        public const string UnsupportedOutputEncoding = "Unsupported output encoding";
        public const string CannotChangeEncodingForInitializedFunction = "Cannot change encoding for initialized function";

        public const string InvalidJsonValue = "Invalid JSON value";
        public const string PartialHashingJsonUnsupported = "Partial hashing is not yet implemented for JSON encoding";
        public const string InvalidSchemeValue = "Invalid scheme value";
        public const string InvalidSchemeParamsValue = "Invalid scheme params value";
        public const string EncryptionJsonUnsupported = "Encryption is not yet implemented for JSON encoding";
        public const string DecryptionJsonUnsupported = "Decryption is not yet implemented for JSON encoding";
        /// <summary>
        /// The text covers a conflict between two sources of the same choice: the mode inside the
        /// encryption algorithm and the mode set in a property. The next two texts reject non-empty
        /// associated data for an unsuitable mode or key type. Empty associated data is not covered
        /// by either message.
        /// </summary>
        public const string EncryptionModeMismatch = "The mode in the encryption algorithm differs from that specified in the property";
        public const string UnsupportedModeForAssociatedData = "Unsupported mode for not empty associated data";
        public const string UnsupportedKeyTypeForAssociatedData = "Unsupported key type for not empty associated data";
        public const string PartialEncryptingJsonUnsupported = "Partial encrypting is not yet implemented for JSON encoding";
        public const string PartialDecryptingJsonUnsupported = "Partial decrypting is not yet implemented for JSON encoding";
        /// <summary>
        /// This text and the next mirror the hashing rule for encryption and decryption. Each
        /// direction reports its own missing initialization, so a caller sees which of the two was
        /// not started.
        /// </summary>
        public const string EncryptionNotInitialized = "Encryption is not initialized";
        public const string DecryptionNotInitialized = "Decryption is not initialized";

        /// <summary>
        /// These two generic texts name no value or property. InvalidParameterValueFormat, in the
        /// template block, is the form that carries a name.
        /// </summary>
        public const string InvalidValue = "Invalid value";
        public const string InvalidPropertyName = "Invalid property name";

        /// <summary>
        /// SAML document texts start here. DocumentNotOpened, DocumentAlreadyOpened and
        /// NewDocumentNotCreated cover the wrong states for reading, reopening and building a
        /// document.
        /// </summary>
        public const string InvalidSamlIdFormat = "Invalid SAML ID format";
        public const string InvalidInputData = "Invalid input data";
        public const string DataNotLoaded = "Data is not loaded";
        public const string DocumentNotOpened = "The document is not opened";
        public const string DocumentAlreadyOpened = "The document is already opened";
        public const string NewDocumentNotCreated = "New document is not created";
        public const string InvalidOutputContentType = "Invalid output content type";
        public const string InvalidAssertionType = "Invalid assertion type";
        /// <summary>
        /// One text covers two causes: no document has been created, or the selected output type
        /// does not accept assertions. The message cannot show which one applied.
        /// </summary>
        public const string AssertionsNotSupportedForOutputType = "Document not created or assertions are not supported for selected output type";
        public const string AssertionIssuerNotSet = "Assertion issuer is not set";

        public const string OnlyDetachedSignaturesSupported = "Only detached signatures are supported";

        public const string UnsupportedKeyParameter = "Unsupported key parameter";

        /// <summary>
        /// This is a prompt rather than a failure, asking for a PKCS#11 token PIN. It is phrased
        /// like the read-password prompts above.
        /// </summary>
        public const string ReadPkcs11PinPrompt = "Read PIN for PKCS#11 token";
        public const string ExternalSigningFailed = "External signing failed";
        public const string SigningCertificateNotFound = "Signing certificate not found";
        public const string WrongRequestFilterStringFormat = "Wrong request filter string format";
        /// <summary>
        /// CurveNotSet is the missing-value case and UnsupportedCurve is the rejected-value case. A
        /// caller can report whether a curve was never chosen or the chosen curve is not accepted.
        /// </summary>
        public const string CurveNotSet = "Curve is not set";
        public const string UnsupportedCurve = "Unsupported curve";
        public const string KeyCertificateNotProvided = "No key certificate has been provided";
        public const string KeyCryptoKeyNotProvided = "No key crypto key has been provided";
        public const string PropertyIndexOutOfBound = "Property index out of bound";
        /// <summary>
        /// The text reports transparent color coordinates outside the image bounds. It carries
        /// neither the coordinates nor the bounds.
        /// </summary>
        public const string TransparentColorOutOfBounds = "Transparent color coordinates is out of bounds";
        public const string UserIdNotSet = "The user ID is not set";
        /// <summary>
        /// The authentication state texts run through CannotContinueAuthWithEmptyMethods. They
        /// cover a state value that is rejected, a current method that does not match, an unset
        /// state or method, and an attempt to continue with an empty method list, which is
        /// different from running out of methods after trying them.
        /// </summary>
        public const string InvalidAuthenticationStateValue = "Invalid authentication state value";
        public const string IncorrectCurrentAuthenticationMethod = "Incorrect current authentication method";
        public const string AuthenticationStateNotSet = "Authentication state is not set";
        public const string AuthenticationMethodNotSet = "Authentication method is not set";
        public const string CannotContinueAuthWithEmptyMethods = "Can't continue authentication with empty authentication methods list";
        /// <summary>
        /// The text requires at least one mask option. Zero selected options is the case it
        /// describes.
        /// </summary>
        public const string MaskOptionRequired = "Need set at least one mask option";
        public const string AttributesNotSet = "Attributes not set";
        /// <summary>
        /// Entry and field lookups by name fail with "not found". EntryNameAlreadyExists covers the
        /// duplicate case when adding, and UserNameAlreadyExists plays the same role for users.
        /// </summary>
        public const string EntryNotFoundByName = "The entry with the specified name was not found";
        public const string FieldNotFoundByName = "The field with the specified name was not found";
        public const string EntryNameAlreadyExists = "The entry with this name already exists";
        public const string EncryptionKeyNotSet = "Encryption key not set";
        public const string InvalidEncryptionKey = "Invalid encryption key";
        /// <summary>
        /// NewPasswordNotSet and NewKeyNotSet cover a replacement value that is missing.
        /// EncryptionKeyNotSet and InvalidEncryptionKey, just above, are the missing and rejected
        /// cases for the current key.
        /// </summary>
        public const string NewPasswordNotSet = "New password not set";
        public const string NewKeyNotSet = "New key not set";
        public const string NotSupportedOnPlatform = "Not supported on this platform";
        public const string CannotChangeUsername = "Cannot change username";
        public const string UserNameAlreadyExists = "The user with this name already exists";
        public const string InvalidComponentState = "Invalid component state";
        public const string InvalidExtensionName = "Invalid extension name";
        public const string InvalidExtensionValue = "Invalid extension value";
        public const string InvalidDerivationAlgorithm = "Invalid derivation algorithm";
        /// <summary>
        /// Four texts cover a two-mode component. It is not in edit mode or view mode when one is
        /// required, or it is already in the mode being entered. Each wrong transition therefore
        /// gets its own wording.
        /// </summary>
        public const string ComponentNotInEditMode = "The component is not in edit mode";
        public const string ComponentNotInViewMode = "The component is not in view mode";
        public const string ComponentAlreadyInEditMode = "The component is already in edit mode";
        public const string ComponentAlreadyInViewMode = "The component is already in view mode";
        /// <summary>
        /// The text states a once-per-session rule: a second signing of the same document within
        /// one session is the case it reports.
        /// </summary>
        public const string DocumentAlreadySignedThisSession = "The document has already been signed once during this session";
        public const string UnsupportedTextEncoding = "Unsupported text encoding";
        /// <summary>
        /// The static DNS texts that follow cover three cases: the feature is disabled for the
        /// component, the IP addresses are badly formed, and no domain name was given.
        /// UnsupportedStaticDnsMode, in the first block, rejects the mode itself.
        /// </summary>
        public const string StaticDnsDisabled = "Static DNS is disabled for this component";
        public const string InvalidStaticIpFormat = "Invalid static IP addresses format";
        public const string DomainNameNotSpecified = "No domain name specified";
        public const string IosKeychainsInFilesUnsupported = "iOS does not support keychains located in files";
        /// <summary>
        /// The text reports that a collection already holds duplicate names. It describes the state
        /// of the collection rather than a single rejected addition.
        /// </summary>
        public const string CollectionHasNonUniqueNames = "Collection already contains non-unique names";
        public const string ConnectionIdNotSpecified = "ConnectionId not specified";
        public const string UnableToLoadJwKeys = "Unable to load JW keys from the provided value";
        public const string InvalidScopeDefinition = "Invalid scope definition";
        /// <summary>
        /// The text rejects an SSH key object that is not an OpenSSH certificate, as opposed to a
        /// missing key, which SshPrivateKeyMissing and SshPublicKeyMissing cover.
        /// </summary>
        public const string SshKeyNotOpenSshCertificate = "The SSH key object is not an OpenSSH certificate";
    }
}
